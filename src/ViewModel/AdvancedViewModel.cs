/*
 * Backs the Advanced page, which keeps a table of dummy nodes, each with an address, an
 * AddrHoleContent value and input and output bit counts. The user can add, remove, clear, import,
 * export and send these nodes. Rows typed into the Addr and bit-count fields pass through
 * DummyUtils.AddItem and, if accepted, join TableDummy as one-element lists. Files are written and
 * read as lines of the form Addr;AddrHoleContent;NBitsInp;NBitsOut through XML_library or
 * Class_IOFile. TableDummy is built lazily from mainViewModel.dummyNodes and rebuilt when the page
 * is activated after that list has been replaced, while the load action sends the whole table over
 * the serial link, at once for level 3 users and after a confirmation popup for the others.
 */
using System.Windows.Input;
using System.Collections.ObjectModel;
using System.Collections.Generic;
using System;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Xml.Serialization;
using Newtonsoft.Json;
using Configuratore_XC3.Model.Common;
using Configuratore_XC3.Model.IOFile;
using Configuratore_XC3.Model.Node;
using GenericNet.Model.Network;
using GenericNet.Model.Serial_communication;
using GenericNet.Model.User_interface;
using GenericNet.Model.XML;
using GenericNet.ViewModel;
using log4net;


namespace Configuratore_XC3.ViewModel
{
    /// <summary>
    /// Setters that must refresh the view call RaisePropertyChangedEvent with the property name
    /// written as a string, so renaming a bound property also means renaming that string.
    /// </summary>
    public class AdvancedViewModel : Configuratore_CX3.ViewModel.ObservableObject, IPageViewModel
    {
        private static readonly ILog logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        /// <summary>
        /// Received from the constructor and used only by LoadDummy.
        /// </summary>
        private serial_communication serialCommunication; //seriale per comunicare con centrale
        /// <summary>
        /// Supplies userLevel to the button visibility properties and to the level check in
        /// ShowLoadPopup.
        /// </summary>
        private UserManagement user_obj_local; //dichiaro classe manage id

        /// <summary>
        /// Last list adopted from mainViewModel; IsActive compares its reference with
        /// mainViewModel.dummyNodes to notice that a new list has been read.
        /// </summary>
        public List<DummyNode> dummyNode;
        public bool _enableLog;
        public bool _ButtonVisibilityLevel2;
        public bool _ButtonVisibilityLevel3;
        //variabile per le tabelle dei dummy
        private ObservableCollection<List<DummyNode>> tableDummy;
        public bool _visibilityExportPopupDummy;
        public bool _visibilityImportPopupDummy;
        /// <summary>
        /// Validates every row before it enters the table, both for manual adds and for imported
        /// lines.
        /// </summary>
        DummyUtils dummyUtils = new DummyUtils();
        /// <summary>
        /// Index written by the view; the SelectedDummy setter removes that row at once.
        /// </summary>
        private int _selectedDummy;
        /// <summary>
        /// Format choices from the export and import popups; the export and import methods show one
        /// file dialog per flag that is set.
        /// </summary>
        private bool _SaveXMLIsChecked;
        private bool _SaveCSVIsChecked;
        private bool _OpenXMLIsChecked;
        private bool _OpenCSVIsChecked;
        public bool _loadPopupIsOpen;
        private bool _IsActive = false;
        /// <summary>
        /// Must be non-null: the constructor writes LoggedUser on it, and IsActive and TableDummy
        /// read dummyNodes from it.
        /// </summary>
        public MainViewModel mainViewModel = null;
        public HomeViewModel homeViewModel = null;

        /// <summary>
        /// Raw text of the input fields; the properties show a null field as an empty string.
        /// </summary>
        public string addr = null;
        public string addholeContent = null;
        public string nbitsinpContent = null;
        public string nbitsoutContent = null;

        /// <summary>
        /// Status line shown to the user; each completed action replaces it with this prefix
        /// followed by a description.
        /// </summary>
        public string _currentOperator = "Current operation: ";
        /// <summary>
        /// Stores the shared services and the starting dummy list, setting EnableLog through its
        /// property so its change event fires; the table is built later, on the first read of
        /// TableDummy.
        /// </summary>
        public AdvancedViewModel(serial_communication serialCommunication, UserManagement userManagement,
            bool enableLog, string loggedUser, MainViewModel mainViewModel, List<DummyNode> dummyList) //costruttore classe (classe serve per dichiarare variabili e inizializzarle)
        {
            this.mainViewModel = mainViewModel;
            this.mainViewModel.LoggedUser = loggedUser;
            this.serialCommunication = serialCommunication;
            user_obj_local = userManagement;
            EnableLog = enableLog;
            dummyNode = dummyList;
        }


        public string Name //questo nome deve coincidere con quello inserito nel binding
        {
            get
            {
                return "Advanced";
            }
        }

        public bool IsActive
        {
            get
            {
                return _IsActive;
            }
            set
            {
                _IsActive = value;
                RaisePropertyChangedEvent("IsActive");
                // shown after a tree read: the table lists the dummies read with the tree
                if (value && dummyNode != mainViewModel.dummyNodes)
                {
                    dummyNode = mainViewModel.dummyNodes;
                    // Setting the property to null raises its change event, and the binding's next
                    // read finds the field null and rebuilds the rows from the newly adopted list.
                    TableDummy = null;
                }
            }
        }
        

        public bool EnableLog //questa variabile viene utilizzata per il log dell'app, serve per fare partire il log
        {
            get { return _enableLog; }
            set
            {
                _enableLog = value;
                RaisePropertyChangedEvent("EnableLog");
            }
        }

        /// <summary>
        /// check_value_dummy compares the raw addr field, not this property, so a null field there
        /// is compared as null rather than as an empty string.
        /// </summary>
        public string Addr
        {
            get
            {
                if (addr != null)
                    return addr;
                else
                    return "";
            }
            set
            {
                addr = value;
                RaisePropertyChangedEvent("Addr");
            }
        }

        public string AdholeContent
        {
            get
            {
                // Every read stores and returns "1", whatever was last set, so a manual add always
                // passes "1" to AddItem.
                addholeContent = "1";
                return addholeContent;
            }
            set
            {
                addholeContent = value;
                RaisePropertyChangedEvent("AdholeContent");
            }
        }

        public string NbitsinpContent
        {
            get
            {
                if (nbitsinpContent != null)
                    return nbitsinpContent;
                else
                    return "";

            }
            set
            {
                nbitsinpContent = value;
                RaisePropertyChangedEvent("NbitsinpContent");
            }
        }
        public string NbitsiOutContent
        {
            get
            {
                if (nbitsoutContent != null)
                    return nbitsoutContent;
                else
                    return "";

            }
            set
            {
                nbitsoutContent = value;
                RaisePropertyChangedEvent("NbitsiOutContent");
            }
        }

        public bool ButtonVisibilityLevel2
        {
            get
            {
                Tuple<bool, bool> lvl_visibility;
                // check_lvl receives both current flags and the user's level and returns the pair
                // to use; this getter keeps Item1, so a value written through the setter lasts
                // only until the next read.
                lvl_visibility = user_obj_local.check_lvl(_ButtonVisibilityLevel2, _ButtonVisibilityLevel3, user_obj_local.userLevel);
                _ButtonVisibilityLevel2 = lvl_visibility.Item1;
                return _ButtonVisibilityLevel2;

            }
            set
            {
                _ButtonVisibilityLevel2 = value;
                RaisePropertyChangedEvent("ButtonVisibilityLevel2");
            }
        }

        public bool ButtonVisibilityLevel3
        {
            get
            {
                Tuple<bool, bool> lvl_visibility;
                // Same check as in ButtonVisibilityLevel2, keeping Item2 instead.
                lvl_visibility = user_obj_local.check_lvl(_ButtonVisibilityLevel2, _ButtonVisibilityLevel3, user_obj_local.userLevel);
                _ButtonVisibilityLevel3 = lvl_visibility.Item2;
                return _ButtonVisibilityLevel3;
            }
            set
            {
                _ButtonVisibilityLevel3 = value;
                RaisePropertyChangedEvent("ButtonVisibilityLevel3");
            }
        }


        //metodi per bindare i dati del file XML nelle tabelle del pannello advanced

        public ObservableCollection<List<DummyNode>> TableDummy
        {
            get
            {
                // Built once and then reused: each node of mainViewModel.dummyNodes becomes its
                // own row, so three nodes give three one-element rows, and a null list gives an
                // empty table.
                if (tableDummy == null)
                {
                    tableDummy = new ObservableCollection<List<DummyNode>>();
                    if (mainViewModel.dummyNodes != null)
                    {
                        foreach (var itemDummy in mainViewModel.dummyNodes)
                        {
                            List<DummyNode> s = new List<DummyNode>();
                            s.Add(itemDummy);
                            tableDummy.Add(s);
                        }
                    }
                }
                return tableDummy;
            }
            set
            {
                tableDummy = value;
                RaisePropertyChangedEvent("TableDummy");
            }
        }



        public string CurrentOperator
        {
            get { return _currentOperator; }
            set
            {
                _currentOperator = value;
                RaisePropertyChangedEvent("CurrentOperator");
            }
        }


        public bool VisibilityExportPopupDummy
        {
            get { return _visibilityExportPopupDummy; }
            set
            {
                // Returning early on an equal value keeps a change event from firing when nothing
                // changed.
                if (_visibilityExportPopupDummy == value) return;
                _visibilityExportPopupDummy = value;
                RaisePropertyChangedEvent("VisibilityExportPopupDummy");
            }
        }

        public bool VisibilityImportPopupDummy
        {
            get { return _visibilityImportPopupDummy; }
            set
            {
                if (_visibilityImportPopupDummy == value) return;
                _visibilityImportPopupDummy = value;
                RaisePropertyChangedEvent("VisibilityImportPopupDummy");
            }
        }

        public int SelectedDummy
        {
            get
            {
                return _selectedDummy;
            }
            set
            {
                _selectedDummy = value;
                // Selecting a row deletes it immediately; RemoveDummy ignores any index outside
                // the table, such as -1.
                RemoveDummy(_selectedDummy);
            }
        }

        public bool ButtonSaveXMLIsChecked
        {
            get { return _SaveXMLIsChecked; }
            // These four flag setters raise no change event, so the view is not told when code
            // changes them.
            set
            {
                _SaveXMLIsChecked = value;
            }
        }
        public bool ButtonSaveCSVIsChecked
        {
            get { return _SaveCSVIsChecked; }
            set
            {
                _SaveCSVIsChecked = value;
            }
        }
        public bool ButtonOpenXMLIsChecked
        {
            get { return _OpenXMLIsChecked; }
            set
            {
                _OpenXMLIsChecked = value;
            }
        }
        public bool ButtonOpenCSVIsChecked
        {
            get { return _OpenCSVIsChecked; }
            set
            {
                _OpenCSVIsChecked = value;
            }
        }

        public bool LoadPopupIsOpen
        {
            get
            {
                return _loadPopupIsOpen;
            }
            set
            {
                if (_loadPopupIsOpen == value) return;
                _loadPopupIsOpen = value;
                RaisePropertyChangedEvent("LoadPopupIsOpen");
            }
        }

        public ICommand ButtonAdd
        {
            get
            {
                // Each read of a command property creates a new DelegateCommand bound to its
                // method.
                return new DelegateCommand(AddDummy);
            }
        }

        public ICommand ButtonLoad
        {
            get
            {
                return new DelegateCommand(ShowLoadPopup);
            }
        }

        public ICommand LoadPopupOk
        {
            get
            {
                return new DelegateCommand(LoadDummy);
            }
        }

        /// <summary>
        /// Users at level 3 or above send at once; lower levels see the popup, whose OK command,
        /// LoadPopupOk, then calls LoadDummy.
        /// </summary>
        public void ShowLoadPopup()
        {
            if (user_obj_local.userLevel >= (int)Class_user.Level.LEVEL_3)
            {
                LoadDummy();
            }
            else
            {
                LoadPopupIsOpen = true;
            }
        }

        public ICommand ButtonSave
        {
            get
            {
                return new DelegateCommand(SaveDummy);
            }
        }
        public ICommand ButtonOpenExportPopup
        {
            get
            {
                return new DelegateCommand(ExportPopup);
            }
        }

        public ICommand ButtonImport
        {
            get
            {
                return new DelegateCommand(ImportDummy);
            }
        }
        public ICommand ButtonOpenImportPopup
        {
            get
            {
                return new DelegateCommand(ImportPopup);
            }
        }

        public ICommand ButtonClearDummy
        {
            get
            {
                return new DelegateCommand(ClearDummy);
            }
        }

        public void AddDummy()
        {
            // An address already in the table is refused with a message box before AddItem is
            // asked to validate the values.
            if (check_value_dummy() == false)
            {
                List<string> result = new List<string>(); //definisco result in modo che raccolga la stringa dei dummy
                AdholeContent = "1";

                // AddItem returns the accepted values in the order Addr, AddrHoleContent,
                // NBitsInp, NBitsOut, which is how indexes 0 to 3 are read below; an empty result
                // means refused, and the fields then keep what was typed.
                result = dummyUtils.AddItem(Addr, AdholeContent, NbitsinpContent, NbitsiOutContent, result);

                if (result.Count != 0)
                {
                    DummyNode a = new DummyNode();
                    a.Addr = result[0];
                    a.AddrHoleContent = result[1];
                    a.NBitsInp = result[2];
                    a.NBitsOut = result[3];
                    List<DummyNode> s = new List<DummyNode>();
                    s.Add(a);
                    TableDummy.Add(s);

                    // Clears the entry fields for the next row; AdholeContent still reads back as
                    // "1" through its getter.
                    Addr = "";
                    AdholeContent = "";
                    NbitsinpContent = "";
                    NbitsiOutContent = "";

                    CurrentOperator = "Current operation: Dummy node added";
                    logger.Debug("Dummy node added");
                }
            }
            else
            {
                System.Windows.Forms.MessageBox.Show("The specified address already exists, please insert a different one");
                logger.Debug("ERROR: adding a Dummy failed");
            }

        }
        //metodo che chiama il send alla classe serial_communication


        public void LoadDummy()
        {
            Class_network network = new Class_network(); //network contiene la serial di comunicazione
            LoadPopupIsOpen = false;
            serialCommunication.Add_dummy(TableDummy, EnableLog);
            CurrentOperator = "Current operation: List dummy nodes loaded";
            logger.Debug("Dummy configuration loaded");
        }


        /// <summary>
        /// Opens the export popup; ExportDummyNodes hides it again as soon as a format is checked.
        /// A false result, from no format chosen or a cancelled dialog, leaves the status line
        /// unchanged.
        /// </summary>
        public void SaveDummy()
        {
            VisibilityExportPopupDummy = true;
            if (!ExportDummyNodes())
                return;
            CurrentOperator = "Current operation: List dummy nodes saved";
            logger.Debug("Dummy configuration saved");
        }
        //metodo per importare i nodi dummy
        public void ImportDummy()
        {
            if (!ImportDG())
                return;
            CurrentOperator = "Current operation: List dummy nodes imported";
            logger.Debug("Import dummy configuration");
        }
        //metodo per il controllo del valore inserito

        public bool check_value_dummy()
        {
            for (int i = 0; i < TableDummy.Count(); i++)
            {
                if (TableDummy[i][0] != null)
                {
                    if (addr == TableDummy[i][0].Addr.ToString())
                    {
                       return true; //ritorno true se i valori sono uguali nella tabella overo l'elemento è già  stato inserito
                    }

                }
            }
            return false;
        }

        public void ImportPopup()
        {
            VisibilityImportPopupDummy = true;
        }

        public void ExportPopup()
        {
            VisibilityExportPopupDummy = true;
        }

        public void RemoveDummy(int indexDummy)
        {
            // Bounds check so that no selection, reported as -1, or a stale index removes nothing.
            if (indexDummy > -1 && indexDummy < TableDummy.Count)
            {
                TableDummy.RemoveAt(indexDummy);
                CurrentOperator = "Current operation: dummy nodes deleted";
                logger.Debug("Delete dummy configuration");
            }
        }

        /// <summary>
        /// With both formats checked, two save dialogs open in turn and the second one's answer and
        /// file name decide what happens, with both writers using that name; with neither checked
        /// no dialog opens, the popup stays visible and false is returned.
        /// </summary>
        private bool ExportDummyNodes()
        {
            var dlg = new Microsoft.Win32.SaveFileDialog();
            dlg.FileName = "c:\\"; // Default file name

            Nullable<bool> result = false;
            XML_library file_xml = new XML_library(); //inizializzo classe xml
            Class_IOFile ioFile = new Class_IOFile();
            if (_SaveXMLIsChecked == true) //parte se il controllo del button XML è impostato su true
            {
                VisibilityExportPopupDummy = false;
                dlg.DefaultExt = ".xml";
                dlg.Filter = "XML documents (.xml)|*.xml";
                result = dlg.ShowDialog();
            }
            if (_SaveCSVIsChecked == true)
            {
                VisibilityExportPopupDummy = false;
                dlg.DefaultExt = ".csv";
                dlg.Filter = "CSV documents (.cvs)|*.csv";
                result = dlg.ShowDialog();
            }

            // Process save file dialog box results
            if (result == true)
            {
                // Save document
                string filename = dlg.FileName;

                if (_SaveXMLIsChecked == true)
                {
                    // Both formats receive the same Addr;AddrHoleContent;NBitsInp;NBitsOut lines
                    // from insert_info_from_list.
                    List<string> xmlRows = insert_info_from_list();
                    file_xml.exportFromGridToXml(xmlRows, filename);
                }
                if (_SaveCSVIsChecked == true)
                {
                    List<string> csvRows = insert_info_from_list();
                    ioFile.ExportGridToExcel(csvRows, filename);
                }
                logger.Debug("Export dummy configuration");
            }
            return result == true;
        }

        /// <summary>
        /// Works like ExportDummyNodes but with open dialogs; a confirmed file replaces the whole
        /// table instead of adding to it.
        /// </summary>
        private bool ImportDG()
        {
            var dlg = new Microsoft.Win32.OpenFileDialog();
            dlg.FileName = "c:\\"; // Default file name

            Nullable<bool> result = false;
            List<string> tmp = new List<string>();

            XML_library file_xml = new XML_library();
            Class_IOFile ioFile = new Class_IOFile();
            if (_OpenXMLIsChecked == true)
            {
                VisibilityImportPopupDummy = false;
                dlg.DefaultExt = ".xml";
                dlg.Filter = "XML documents (.xml)|*.xml";
                result = dlg.ShowDialog();
            }
            if (_OpenCSVIsChecked == true)
            {
                VisibilityImportPopupDummy = false;
                dlg.DefaultExt = ".csv";
                dlg.Filter = "CSV documents (.cvs)|*.csv";
                result = dlg.ShowDialog();
            }

            // Process open file dialog box results
            if (result == true)
            {
                string filename = dlg.FileName;
                if (_OpenXMLIsChecked == true)
                {
                    // The table is emptied before the file is read, so if reading throws, the
                    // previous rows are already gone.
                    TableDummy.Clear();
                    tmp = file_xml.ImpotGridFromXML(filename);
                    extract_info_from_list(tmp);
                }
                if (_OpenCSVIsChecked == true)
                {
                    TableDummy.Clear();
                    tmp = ioFile.Import_CSV_DG(filename);
                    extract_info_from_list(tmp);
                }
            }
            return result == true;
        }



        /// <summary>
        /// Each non-null line must hold at least four fields separated by ';', or the indexing
        /// throws; for example "12;1;8;16" reaches AddItem as Addr "12", AddrHoleContent "1",
        /// NBitsInp "8" and NBitsOut "16". Null lines are skipped.
        /// </summary>
        public void extract_info_from_list(List<string> lst)
        {
            List<string> tmp = new List<string>();

            for (int i = 0; i < lst.Count; i++)
            {
                if (lst[i] != null)
                {
                    tmp.Clear();
                    tmp = dummyUtils.AddItem(lst[i].Split(';')[0], lst[i].Split(';')[1], lst[i].Split(';')[2], lst[i].Split(';')[3], tmp);
                    if (tmp.Count == 0)     // line refused by AddItem, which told the user why
                        continue;
                    DummyNode a = new DummyNode();
                    a.Addr = tmp[0];
                    a.AddrHoleContent = tmp[1];
                    a.NBitsInp = tmp[2];
                    a.NBitsOut = tmp[3];
                    List<DummyNode> s = new List<DummyNode>();
                    s.Add(a);
                    TableDummy.Add(s);
                }
            }
        }

        /// <summary>
        /// Builds one line per row in table order, skipping rows whose node is null;
        /// extract_info_from_list reads this same format back.
        /// </summary>
        public List<string> insert_info_from_list()
        {
            List<string> result = new List<string>();

            for (int i = 0; i < tableDummy.Count; i++)
            {

                if (TableDummy[i][0] != null)
                {
                    result.Add(TableDummy[i][0].Addr + ";" + TableDummy[i][0].AddrHoleContent + ";" + TableDummy[i][0].NBitsInp + ";" + TableDummy[i][0].NBitsOut);
                }
            }
            return result;
        }

        /// <summary>
        /// Empties the rows in place, so the view keeps the same bound collection, while
        /// mainViewModel.dummyNodes is left untouched.
        /// </summary>
        public void ClearDummy()
        {
            tableDummy.Clear();
            CurrentOperator = "Current operation: Dummy table erased";
            logger.Debug("Dummy table erased");
        }
    }
}
