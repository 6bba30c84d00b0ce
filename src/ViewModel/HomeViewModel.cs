/*
 * Backs the Home page: the constructor keeps the shared serial link, user management, CPU and
 * network objects, and most bound setters raise their change notification on assignment. Selecting
 * a tree node runs handle_selection_tree, and the two auto-refresh switches start refresh work or
 * stop their DispatcherTimers. Commands work through serialCommunication: Login joins the user
 * table with the CPU password check, WriteDO writes outputs then rereads the I/O, and AutoNumber
 * renumbers around a tree reload. SetPropertiesBoadAn builds an analog channel configuration word
 * from grid rows, writes it and renames the matching node of treeData after the board read back.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using System.Windows.Threading;
using Configuratore_CX3.ViewModel;
using Configuratore_XC3.Model.Common;
using Configuratore_XC3.Model.Tree;
using Configuratore_XC3.ViewModel;
using GenericNet.Model.Network;
using GenericNet.Model.Node;
using GenericNet.Model.Serial_communication;
using GenericNet.Model.Tree;
using GenericNet.Model.User_interface;

namespace GenericNet.ViewModel
{
    public partial class HomeViewModel : ObservableObject, IPageViewModel
    {
        #region shared objects
        /// <summary>
        /// Set only by the constructor; the commands below hand serialCommunication to every device
        /// read and write they make.
        /// </summary>
        public MainViewModel mainViewModel;
        public serial_communication serialCommunication;
        public UserManagement userManagement;
        public Class_CPU CPU;
        public Class_network networkSpix;
        private Class_node nodo = new Class_node();
        private TreeUtils _treeUtils = new TreeUtils();
        private Class_utility util = new Class_utility();
        private CommunicationViewModel comm;
        #endregion

        #region state
        private object _selected_object;
        private string nodeSelected = "";
        private int type_module = 0;
        /// <summary>
        /// Starts at the Customer level before any login; Login overwrites it with
        /// userManagement.userLevel, which is LEVEL_0 after a failed attempt.
        /// </summary>
        private int currentLevelUser = (int)Class_user.Level.LEVEL_1;
        private Dictionary<string, string> registersValue = new Dictionary<string, string>();
        public Dictionary<string, string> dict_param_CPU;
        private ObservableCollection<Dictionary<string, string>> _DataCPU = new ObservableCollection<Dictionary<string, string>>();
        /// <summary>
        /// Root of the tree renamed by SetPropertiesBoadAn; while null, a new board configuration
        /// is still written but no node is renamed.
        /// </summary>
        private TreeViewItemNode treeData;
        private Class_node nodeData;
        private TreeViewItemNode _treeViewItemNode = new TreeViewItemNode();
        private string _selectedSerial = "";
        private bool enableWrite = false;
        private bool error_writing_found = false;
        /// <summary>
        /// Set once a node has been renamed after an analog board write; nothing here clears it.
        /// </summary>
        private bool modifiedAnalogicBoard = false;
        private bool enableNewPwd = false;
        private bool clearStatus = false;
        private int conta_refresh = 0;
        private int globIndex = 0;
        private int Num_index_sel_node = 0;
        private int period_refresh = 2000;
        private string valueFilterGlobalDO = "";
        private string Channel0Analog = "";
        private string Channel1Analog = "";
        private string headerAN1 = "";
        private string headerAN2 = "";
        private string valoreCH1 = "";
        private string valoreCH2 = "";
        private bool EnableEditGridAN1Glob = false;
        private bool EnableEditGridAN2Glob = false;
        /// <summary>
        /// timer serves AutoRefreshStatus and timerTree serves AutoRefreshTree; switching either
        /// off stops its timer and removes its Tick handler.
        /// </summary>
        private DispatcherTimer timer = new DispatcherTimer();
        private DispatcherTimer timerTree = new DispatcherTimer();

        private List<Class_DigitalInput> Items = new List<Class_DigitalInput>();
        private List<Class_DigitalOutput> Items2 = new List<Class_DigitalOutput>();
        private List<AnalogReadValues> ItemsAn = new List<AnalogReadValues>();
        /// <summary>
        /// One row per output; WriteDO reads a row as on when the PictureID of its first element is
        /// 0.
        /// </summary>
        private ObservableCollection<List<Class_DigitalInput>> statusTableDI = new ObservableCollection<List<Class_DigitalInput>>();
        private ObservableCollection<List<Class_DigitalOutput>> statusTableDO = new ObservableCollection<List<Class_DigitalOutput>>();
        private ObservableCollection<List<AnalogReadValues>> statusTableAnalog = new ObservableCollection<List<AnalogReadValues>>();
        private ClassStatusGrid statusGridAN = new ClassStatusGrid();
        private ObservableCollection<List<Register>> registers = new ObservableCollection<List<Register>>();
        #endregion

        /// <summary>
        /// Only stores the references: no timer starts and nothing is sent on the serial link until
        /// a property or command is used.
        /// </summary>
        public HomeViewModel(MainViewModel mainViewModel, serial_communication serialCommunication, UserManagement userManagement, Class_CPU CPU, Class_network networkSpix)
        {
            this.mainViewModel = mainViewModel;
            this.serialCommunication = serialCommunication;
            this.userManagement = userManagement;
            this.CPU = CPU;
            this.networkSpix = networkSpix;
        }

        /// <summary>
        /// Fixed name this page model reports through IPageViewModel.
        /// </summary>
        public string Name
        {
            get { return "Home"; }
        }

        private bool _IsActive = true;
        public bool IsActive
        {
            get { return _IsActive; }
            set { _IsActive = value; RaisePropertyChangedEvent("IsActive"); }
        }

        #region bound properties
        public ObservableCollection<List<Register>> Registers
        {
            get { return registers; }
            set { registers = value; RaisePropertyChangedEvent("Registers"); }
        }

        public object SelectedNode
        {
            get { return _selected_object; }
            set
            {
                _selected_object = value;
                RaisePropertyChangedEvent("SelectedNode");
                // A null selection only clears the bound value; handle_selection_tree runs for
                // non-null ones, after the change event, so bindings already see the new node.
                if (value != null) handle_selection_tree();
            }
        }

        private ObservableCollection<TreeViewItemNode> _TreeNodes = new ObservableCollection<TreeViewItemNode>();
        public ObservableCollection<TreeViewItemNode> TreeNodes
        {
            get { return _TreeNodes; }
            set { _TreeNodes = value; RaisePropertyChangedEvent("TreeNodes"); }
        }

        public ObservableCollection<List<Class_DigitalInput>> StatusTableDI
        {
            get { return statusTableDI; }
        }

        public ObservableCollection<List<Class_DigitalOutput>> StatusTableDO
        {
            get { return statusTableDO; }
        }

        public ObservableCollection<List<AnalogReadValues>> StatusTableAnalog
        {
            get { return statusTableAnalog; }
        }

        private ObservableCollection<List<ClassStatusGrid>> _StatusGrid = new ObservableCollection<List<ClassStatusGrid>>();
        public ObservableCollection<List<ClassStatusGrid>> StatusGrid
        {
            get { return _StatusGrid; }
            set { _StatusGrid = value; RaisePropertyChangedEvent("StatusGrid"); }
        }

        private bool _EnableLog = false;
        public bool EnableLog
        {
            get { return _EnableLog; }
            set { _EnableLog = value; RaisePropertyChangedEvent("EnableLog"); }
        }

        private bool _AutoRefreshStatus = false;
        public bool AutoRefreshStatus
        {
            get { return _AutoRefreshStatus; }
            set
            {
                _AutoRefreshStatus = value;
                RaisePropertyChangedEvent("AutoRefreshStatus");
                // Switching on hands over to refresh_status; switching off stops timer and
                // detaches timer_Tick, and removing a handler that is not attached does nothing,
                // so repeated false assignments are harmless.
                if (value) refresh_status();
                else
                {
                    timer.Stop();
                    timer.Tick -= timer_Tick;
                }
            }
        }

        private bool _AutoRefreshTree = false;
        public bool AutoRefreshTree
        {
            get { return _AutoRefreshTree; }
            set
            {
                _AutoRefreshTree = value;
                RaisePropertyChangedEvent("AutoRefreshTree");
                // Same pattern as AutoRefreshStatus, with refreshTreeTimer, timerTree and
                // timerTree_Tick.
                if (value) refreshTreeTimer();
                else
                {
                    timerTree.Stop();
                    timerTree.Tick -= timerTree_Tick;
                }
            }
        }

        private Cursor _Cursor = Cursors.Arrow;
        public Cursor Cursor
        {
            get { return _Cursor; }
            set { _Cursor = value; RaisePropertyChangedEvent("Cursor"); }
        }

        private string _Type_node = "";
        public string Type_node
        {
            get { return _Type_node; }
            set { _Type_node = value; RaisePropertyChangedEvent("Type_node"); }
        }

        private string _NodeNameLabel = "";
        public string NodeNameLabel
        {
            get { return _NodeNameLabel; }
            set { _NodeNameLabel = value; RaisePropertyChangedEvent("NodeNameLabel"); }
        }

        private string _DisplayedImagePath = "";
        public string DisplayedImagePath
        {
            get { return _DisplayedImagePath; }
            set { _DisplayedImagePath = value; RaisePropertyChangedEvent("DisplayedImagePath"); }
        }

        private string _writeFeedback = "";
        public string writeFeedback
        {
            get { return _writeFeedback; }
            set { _writeFeedback = value; RaisePropertyChangedEvent("writeFeedback"); }
        }

        private string _message_offset = "";
        public string message_offset
        {
            get { return _message_offset; }
            set { _message_offset = value; RaisePropertyChangedEvent("message_offset"); }
        }

        private string _NBitsInput = "";
        public string NBitsInput
        {
            get { return _NBitsInput; }
            set { _NBitsInput = value; RaisePropertyChangedEvent("NBitsInput"); }
        }

        private string _NbitsOutput = "";
        public string NbitsOutput
        {
            get { return _NbitsOutput; }
            set { _NbitsOutput = value; RaisePropertyChangedEvent("NbitsOutput"); }
        }

        /// <summary>
        /// Starts true; while it is true, Login skips the CPU password check for a Customer.
        /// </summary>
        private bool _NotConnected = true;
        public bool NotConnected
        {
            get { return _NotConnected; }
            set { _NotConnected = value; RaisePropertyChangedEvent("NotConnected"); }
        }

        private bool _ButtonEnabledDO = false;
        public bool ButtonEnabledDO
        {
            get { return _ButtonEnabledDO; }
            set { _ButtonEnabledDO = value; RaisePropertyChangedEvent("ButtonEnabledDO"); }
        }

        private bool _ButtonVisibilityDO = false;
        public bool ButtonVisibilityDO
        {
            get { return _ButtonVisibilityDO; }
            set { _ButtonVisibilityDO = value; RaisePropertyChangedEvent("ButtonVisibilityDO"); }
        }

        private bool _ButtonVisibilityAN = false;
        public bool ButtonVisibilityAN
        {
            get { return _ButtonVisibilityAN; }
            set { _ButtonVisibilityAN = value; RaisePropertyChangedEvent("ButtonVisibilityAN"); }
        }

        private bool _ButtonVisibilityRefresh = false;
        public bool ButtonVisibilityRefresh
        {
            get { return _ButtonVisibilityRefresh; }
            set { _ButtonVisibilityRefresh = value; RaisePropertyChangedEvent("ButtonVisibilityRefresh"); }
        }

        private bool _ButtonVisibilityHandlePassword = false;
        public bool ButtonVisibilityHandlePassword
        {
            get { return _ButtonVisibilityHandlePassword; }
            set { _ButtonVisibilityHandlePassword = value; RaisePropertyChangedEvent("ButtonVisibilityHandlePassword"); }
        }

        public bool ButtonVisibilityLevel2
        {
            // Computed on every read from check_lvl with the current userLevel and no backing
            // field, so nothing announces a change by itself; Login raises its event after
            // changing the level.
            get { return userManagement.check_lvl(false, false, userManagement.userLevel).Item1; }
        }

        private bool _WriteRegPopupIsOpen = false;
        public bool WriteRegPopupIsOpen
        {
            get { return _WriteRegPopupIsOpen; }
            set { _WriteRegPopupIsOpen = value; RaisePropertyChangedEvent("WriteRegPopupIsOpen"); }
        }

        private bool _HandlePwdIsOpen = false;
        public bool HandlePwdIsOpen
        {
            get { return _HandlePwdIsOpen; }
            set { _HandlePwdIsOpen = value; RaisePropertyChangedEvent("HandlePwdIsOpen"); }
        }

        private string _SelectedUser = "Customer";
        public string SelectedUser
        {
            get { return _SelectedUser; }
            set { _SelectedUser = value; RaisePropertyChangedEvent("SelectedUser"); }
        }

        /// <summary>
        /// Plain auto property with no change event; Login reads it and uses an empty string when
        /// it is null.
        /// </summary>
        public string Password { get; set; }

        private string _Pwd_register = "";
        public string Pwd_register
        {
            get { return _Pwd_register; }
            set { _Pwd_register = value; RaisePropertyChangedEvent("Pwd_register"); }
        }
        #endregion
        #region tree and analog board helpers
        /// <summary>
        /// Copies the node's bit counts into the two text properties bound to the view.
        /// </summary>
        private void UpdateNbitValuesShown(Class_node nodeData)
        {
            NBitsInput = nodeData.NBitsInput.ToString();
            NbitsOutput = nodeData.NbitsOutput.ToString();
        }

        /// <summary>
        /// Names the analog nodes of the tree after their board (ME3-...-AL), read from their configuration registers;
        /// with modified the node with the index of newName takes newName
        /// </summary>
        private void RenameTreeNodes(TreeViewItemNode node, bool modified, string newName)
        {
            // Walks every descendant depth first, recursing into each child whether or not it was
            // renamed; names are read as prefix_index and only prefixes containing -AL are
            // touched. Example: a child A-AL_5 with modified false gets the board read for index
            // 5, so board B gives B_5; with modified true and newName B_5, only children with
            // index 5 take that name.
            foreach (TreeViewItemNode child in node.Children)
            {
                string[] parts = child.Name.Split('_');
                if (parts[0].Contains("-AL"))
                {
                    if (!modified)
                    {
                        // Each analog node costs one configuration read over the serial link; an
                        // empty answer keeps the old name.
                        string board = util.check_analog_configuration(serialCommunication, EnableLog, parts[1]);
                        if (board != "") child.Name = board + "_" + parts[1];
                    }
                    else if (newName.Split('_')[1] == parts[1])
                        child.Name = newName;
                }
                RenameTreeNodes(child, modified, newName);
            }
        }

        /// <summary>
        /// Writes an analog channel configuration register of the selected node from its rows
        /// (properties: board*resolution*register*previous filter*filter), then names the node after its new board
        /// </summary>
        public void SetPropertiesBoadAn(string properties)
        {
            string[] p = properties.Split('*');
            // nodeSelected is read as name_index, the form RenameTreeNodes matches on; the part
            // after the first underscore addresses the node.
            string index = nodeSelected.Split('_')[1];
            // searchRegisters maps the register name in p[2] to its row in Registers; the 4-20
            // flag is taken from the row three below it.
            int start = util.searchRegisters(new List<string> { p[2] }, Registers)[p[2]];
            // Builds a binary word: 1, two resolution bits (16 gives 10, 12 gives 01, anything
            // else 00), one bit set when row start+3 shows 4-20, four zeros, then the filter in 8
            // bits. For 16 bit, 4-20 and filter 5 this is 1 10 1 0000 00000101, i.e. 0xD005 or
            // 53253. PadLeft never cuts, so a filter above 255 makes the string longer than 16
            // digits.
            string config = "1" + (p[1].Contains("16") ? "10" : p[1].Contains("12") ? "01" : "00")
                + (Registers[start + 3][0].value.Contains("4-20") ? "1" : "0") + "0000"
                + Convert.ToString(Convert.ToInt32(p[4]), 2).PadLeft(8, '0');
            // The word goes as a decimal string to register p[2] of the selected node.
            serialCommunication.WriteParam(index, p[2], Convert.ToInt32(config, 2).ToString(), EnableLog);
            // Reads the board name back after the write, so the tree shows what the device now
            // reports rather than what was requested.
            string board = util.check_analog_configuration(serialCommunication, EnableLog, index);
            // With no board name or no tree nothing is renamed and modifiedAnalogicBoard keeps its
            // value.
            if (board != "" && treeData != null)
            {
                RenameTreeNodes(treeData, true, board + "_" + index);
                modifiedAnalogicBoard = true;
            }
        }
        #endregion

        #region commands of the Home page
        /// <summary>
        /// Each read of these properties builds a new DelegateCommand around the named method.
        /// </summary>
        public ICommand ButtonConnect { get { return new DelegateCommand(ManualRefreshTree); } }
        public ICommand ButtonLogin { get { return new DelegateCommand(Login); } }
        public ICommand ButtonWrite { get { return new DelegateCommand(showWriteRegPopup); } }
        public ICommand WriteRegPopupOk { get { return new DelegateCommand(writeRegister); } }
        public ICommand ButtonHandlePwd { get { return new DelegateCommand(() => HandlePwdIsOpen = true); } }
        public ICommand ButtonSavePwd { get { return new DelegateCommand(SavePassword); } }
        public ICommand AutoNumPopupOk { get { return new DelegateCommand(AutoNumber); } }
        public ICommand ButtonWriteAnalog { get { return new DelegateCommand(WriteAnalogChannels); } }
        /// <summary>
        /// The command parameter is a StatusGrid row; its position becomes the output index, so the
        /// first row writes index 0 and a row not found in StatusGrid sends -1.
        /// </summary>
        public ICommand ButtonDO { get { return new DelegateCommand(row => WriteDO(StatusGrid.IndexOf((List<ClassStatusGrid>)row).ToString())); } }
        public ICommand ButtonDOAllOn { get { return new DelegateCommand(() => WriteDO("ALL")); } }
        public ICommand ButtonDOAllOff { get { return new DelegateCommand(() => WriteDO("ALLN")); } }

        public string SelectedSerial
        {
            get { return _selectedSerial; }
            set { _selectedSerial = value; RaisePropertyChangedEvent("SelectedSerial"); }
        }

        /// <summary>
        /// Logs in the user chosen in the login popup; a Customer of a connected CPU also needs the CPU's OEM password when it has one
        /// </summary>
        public void Login()
        {
            // Connect_user decides first; a null Password is sent as an empty string.
            bool logged = userManagement.Connect_user(SelectedUser, Password ?? "", serialCommunication);
            // Only a Customer, and only while a CPU is connected, must also pass checkPwd against
            // the parameters just read from the CPU; other users and offline logins rely on
            // Connect_user alone.
            if (logged && SelectedUser == "Customer" && !NotConnected)
                logged = util.checkPwd(serialCommunication.ReadParam_CPU(CPU, EnableLog), CPU, EnableLog, Password ?? "", serialCommunication);
            // Any failure drops to LEVEL_0, the unlogged level, whatever Connect_user had set.
            if (!logged) userManagement.userLevel = (int)Class_user.Level.LEVEL_0;
            currentLevelUser = userManagement.userLevel;
            // The main window shows the chosen user only after success, otherwise the generic
            // User.
            mainViewModel.LoggedUser = logged ? SelectedUser : "User";
            RaisePropertyChangedEvent("ButtonVisibilityLevel2");
            writeFeedback = logged ? "Logged in as " + SelectedUser : "Login failed";
        }

        /// <summary>
        /// Toggles one output of the selected node (its index), or sets them all on (ALL) or off (ALLN)
        /// </summary>
        public void WriteDO(string index)
        {
            // Snapshot of the outputs taken before the write: one flag per StatusTableDO row, true
            // where the first cell's PictureID is 0; write_DO gets it with an index that is a row
            // number, ALL or ALLN.
            bool[] outputs = StatusTableDO.Select(o => o[0].PictureID == 0).ToArray();
            new Class_DigitalOutput().write_DO(index, serialCommunication, outputs, Num_index_sel_node);
            // Rereads the I/O so the tables show the device's state after the write.
            refresh_IO();
        }

        /// <summary>
        /// Auto-numbering of the SPIX nodes: stop and renumber, read the new tree, then store and restart
        /// </summary>
        public void AutoNumber()
        {
            // First pass with the last argument false and no prior text; its Item2 is carried into
            // the second pass.
            Tuple<int, string> result = _treeUtils.AutoNumSpix(serialCommunication, 0, "", EnableLog, false);
            // The tree is reloaded between the passes so it shows the new numbering before the
            // second pass runs.
            ManualRefreshTree();
            result = _treeUtils.AutoNumSpix(serialCommunication, 0, result.Item2, EnableLog, true);
            // Only the second pass's message reaches the user.
            writeFeedback = result.Item2;
        }
        #endregion
    }
}
