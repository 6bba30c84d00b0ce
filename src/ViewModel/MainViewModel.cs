/*
 * Serves as the main window's view model, holding the page list, the current page and objects the
 * pages share. It is also the Topology page, keeping the device tree and a reference tree imported
 * from file. It exports the device tree or imports the reference tree as XML or CSV, as
 * TreeXmlIsChecked chooses, and compares the two first roots into CompareResult text. Property
 * setters raise PropertyChanged so bound views refresh.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows.Input;
using Configuratore_CX3.ViewModel;
using Configuratore_XC3.Model.Common;
using Configuratore_XC3.Model.IOFile;
using Configuratore_XC3.Model.Tree;
using Configuratore_XC3.ViewModel;
using GenericNet.Model.Network;
using GenericNet.Model.Node;
using GenericNet.Model.Serial_communication;
using GenericNet.Model.Tree;
using GenericNet.Model.User_interface;
using GenericNet.Model.XML;

namespace GenericNet.ViewModel
{
    /// <summary>
    /// The main window: the pages and the current one, what the pages share, and the Topology page (device and reference tree)
    /// </summary>
    public class MainViewModel : ObservableObject, IPageViewModel
    {
        /// <summary>
        /// These are public fields, not properties, so replacing one raises no change notification.
        /// </summary>
        public serial_communication serialCommunication = new serial_communication();
        public UserManagement userManagement = new UserManagement();
        public Class_CPU CPU = new Class_CPU();
        public Class_network network = new Class_network();

        // filled by MainView.init_logic: Home, Topology (this), System, Advanced, Communication, Tutorial
        public List<IPageViewModel> PageViewModels { get; } = new List<IPageViewModel>();

        private IPageViewModel _CurrentPageViewModel;
        public IPageViewModel CurrentPageViewModel
        {
            get { return _CurrentPageViewModel; }
            set
            {
                // Only the page equal to the new value is marked active and every other page
                // inactive; a value not in PageViewModels leaves all pages inactive but still
                // becomes current.
                foreach (IPageViewModel page in PageViewModels) page.IsActive = page == value;
                _CurrentPageViewModel = value;
                RaisePropertyChangedEvent("CurrentPageViewModel");
            }
        }

        public ICommand ChangePageCommand
        {
            // Each get builds a new command whose parameter is cast to IPageViewModel, so any
            // other non-null parameter throws InvalidCastException, and null clears the current
            // page.
            get { return new DelegateCommand(page => CurrentPageViewModel = (IPageViewModel)page); }
        }

        public string Name
        {
            // Returns "Topology", the page name of this view model.
            get { return "Topology"; }
        }

        private bool _IsActive = false;
        public bool IsActive
        {
            get { return _IsActive; }
            set
            {
                _IsActive = value;
                RaisePropertyChangedEvent("IsActive");
            }
        }

        private string _LoggedUser = "User";
        public string LoggedUser
        {
            get { return _LoggedUser; }
            set
            {
                _LoggedUser = value;
                RaisePropertyChangedEvent("LoggedUser");
            }
        }

        // dummy nodes of the CPU, as read with the tree (Class_CPU.GetDummyString)
        public List<DummyNode> dummyNodes = new List<DummyNode>();

        /// <summary>
        /// CompareTrees and ExportTree read this collection, and CompareTrees uses only Tree[0] as
        /// the root.
        /// </summary>
        private ObservableCollection<TreeViewItemNode> _Tree = new ObservableCollection<TreeViewItemNode>();
        public ObservableCollection<TreeViewItemNode> Tree
        {
            get { return _Tree; }
            set
            {
                _Tree = value;
                RaisePropertyChangedEvent("Tree");
            }
        }

        #region Topology
        /// <summary>
        /// Each import replaces this whole collection, not its contents, so the setter notifies the
        /// view.
        /// </summary>
        private ObservableCollection<TreeViewItemNode> _TreeRef = new ObservableCollection<TreeViewItemNode>();
        public ObservableCollection<TreeViewItemNode> TreeRef
        {
            get { return _TreeRef; }
            set
            {
                _TreeRef = value;
                RaisePropertyChangedEvent("TreeRef");
            }
        }

        // the file the Topology page exports the device tree to or imports the reference tree from, as XML or else CSV
        public string TreeFileName { get; set; }
        /// <summary>
        /// True by default, which selects XML; false selects CSV, for export and import alike.
        /// </summary>
        private bool _TreeXmlIsChecked = true;
        public bool TreeXmlIsChecked
        {
            get { return _TreeXmlIsChecked; }
            set
            {
                _TreeXmlIsChecked = value;
                RaisePropertyChangedEvent("TreeXmlIsChecked");
            }
        }

        private string _CompareResult = "";
        public string CompareResult
        {
            get { return _CompareResult; }
            set
            {
                _CompareResult = value;
                RaisePropertyChangedEvent("CompareResult");
            }
        }

        public ICommand ExportTreeCommand
        {
            get { return new DelegateCommand(ExportTree); }
        }

        public ICommand ImportTreeCommand
        {
            get { return new DelegateCommand(ImportTree); }
        }

        public ICommand CompareTreesCommand
        {
            get { return new DelegateCommand(CompareTrees); }
        }

        public void ExportTree()
        {
            // With no device tree nothing is written, and the message goes to CompareResult, which
            // also serves as the page's status text.
            if (Tree.Count == 0)
            {
                CompareResult = "Read the device tree first";
                return;
            }
            if (TreeXmlIsChecked) new XML_library().exportToXml(Tree, TreeFileName);
            else new Class_IOFile().ExportToCSV(Tree, TreeFileName);
        }

        public void ImportTree()
        {
            // The importer is given a fresh empty collection, and whatever it returns becomes
            // TreeRef.
            TreeRef = TreeXmlIsChecked ? new XML_library().Import_XML_tree(TreeFileName, new ObservableCollection<TreeViewItemNode>())
                : new Class_IOFile().Import_CSV_tree(TreeFileName, new ObservableCollection<TreeViewItemNode>());
        }

        public void CompareTrees()
        {
            // Both trees need at least one root, because the comparison indexes element 0 of each.
            if (Tree.Count == 0 || TreeRef.Count == 0)
            {
                CompareResult = "Read the device tree and import a reference tree first";
                return;
            }
            // Only the first root of each tree is compared, device first and reference second.
            var result = new TreeUtils().CompareTreeNodes(Tree[0], TreeRef[0]);
            // When the trees differ, the message reads element 0 of Item2 and Item3 as the device
            // side and element 1 as the reference side.
            CompareResult = result.Item1 ? "The trees are equal"
                : "Device: " + result.Item2[0] + " (position " + result.Item3[0] + ") - reference: " + result.Item2[1] + " (position " + result.Item3[1] + ")";
        }
        #endregion
    }
}
