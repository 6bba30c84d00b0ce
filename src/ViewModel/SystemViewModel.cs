/*
 * Backs the System page: each button command sends one request to the CPU over the shared serial
 * link and reports the outcome by message box or log. Autonumbering buttons store a command number
 * in _selectedSpixCmd and call ShowSpixCmdPopup, which either opens a confirmation popup whose OK
 * runs ExecuteSpixCmd or runs it at once for higher user levels; ExecuteSpixCmd dispatches the
 * command and clears the number. LoadCX3 replaces and decodes the held configuration image that
 * SendCX3 sends. Formatting starts a worker thread that polls status and then closes the format
 * popup.
 */
using GenericNet.ViewModel;
using Configuratore_CX3.ViewModel;
using System.Collections.Generic;
using System.Windows.Controls;
using log4net;
using System;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows.Forms;
using System.IO.Ports;
using System.Windows.Input;
using Configuratore_XC3.Model.Common;

namespace Configuratore_XC3.ViewModel
{
    class SystemViewModel : ObservableObject, GenericNet.ViewModel.IPageViewModel
    {
        /// <summary>
        /// Backing fields for the two visibility properties; their getters overwrite them from the
        /// user level on every read.
        /// </summary>
        public bool _ButtonVisibilityLevel2;
        public bool _ButtonVisibilityLevel3;
        /// <summary>
        /// Pending autonumbering command: 1 to 6 as set by the button commands, 0 once
        /// ExecuteSpixCmd has run.
        /// </summary>
        private int _selectedSpixCmd;
        private GenericNet.Model.User_interface.UserManagement user_obj_local;
        private GenericNet.Model.Node.Class_CPU CPU;
        public bool _enableLog;
        /// <summary>
        /// Logger named after the declaring class, SystemViewModel.
        /// </summary>
        private static readonly log4net.ILog logger = log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
        /// <summary>
        /// Null until RefreshAlarms first builds it.
        /// </summary>
        public Dictionary<string, string> _deviceAlarms;


        /// <summary>
        /// Fixed page name returned for IPageViewModel.
        /// </summary>
        public string Name
        {
            get { return "System"; }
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
                // the user level may have changed since the page was last shown
                RaisePropertyChangedEvent("ButtonVisibilityLevel2");
            }
        }
        private bool _IsActive = false;

        /// <summary>
        /// The constructor replaces this initial instance with the one passed in, as it does for
        /// network below.
        /// </summary>
        GenericNet.Model.Serial_communication.serial_communication serialCommunication = new GenericNet.Model.Serial_communication.serial_communication();
        /// <summary>
        /// Configuration image sent by SendCX3; LoadCX3 swaps in a new instance only after a
        /// successful read.
        /// </summary>
        Configuratore_XC3.Model.Node.Class_params CxConfig = new Configuratore_XC3.Model.Node.Class_params();
        GenericNet.Model.Network.Class_network network = new GenericNet.Model.Network.Class_network();

        /// <summary>
        /// This contains the constructor of the system control module, that initialize:
        /// - the serial communication to the CPU
        /// - the CPU device
        /// - the log configuration
        /// - the network
        /// </summary>
        public SystemViewModel(GenericNet.Model.Serial_communication.serial_communication serial, GenericNet.Model.User_interface.UserManagement user_obj, GenericNet.Model.Node.Class_CPU cpu, bool log, GenericNet.Model.Network.Class_network network)
        {
            // Only stores the shared objects; no serial traffic happens here.
            serialCommunication = serial;
            CPU = cpu;
            user_obj_local = user_obj;
            EnableLog = log;
            this.network = network;

        }
        /// <summary>
        /// Forwarded as the log flag to every serial and tree call below.
        /// </summary>
        public bool EnableLog
        {
            get { return _enableLog; }
            set
            {

                _enableLog = value;
                RaisePropertyChangedEvent("EnableLog");
            }
        }

        public Dictionary<string, string> DeviceAlarms
        {
            get { return _deviceAlarms; }
            set
            {
                _deviceAlarms = value;
                RaisePropertyChangedEvent("DeviceAlarms");
            }
        }

        #region VISIBILITYBUTTON
        /// <summary>
        /// These contain the level of the user that is using the configuratore
        /// </summary>
        public bool ButtonVisibilityLevel2
        {
            get
            {
                // check_lvl receives both current flags and the user level and returns the pair.
                // Because the getter recomputes on each read, a change of user level shows up at
                // the next read, and a value set through the setter lasts only until then.
                Tuple<bool, bool> lvl_visibility = user_obj_local.check_lvl(_ButtonVisibilityLevel2, _ButtonVisibilityLevel3, user_obj_local.userLevel);
                _ButtonVisibilityLevel2 = lvl_visibility.Item1;
                return _ButtonVisibilityLevel2;
            }
            set
            {
                _ButtonVisibilityLevel2 = value;
                RaisePropertyChangedEvent("ButtonVisibilityLevel2");
            }
        }

        /// <summary>
        /// Same as ButtonVisibilityLevel2 but keeps the second item of the pair.
        /// </summary>
        public bool ButtonVisibilityLevel3
        {
            get
            {
                Tuple<bool, bool> lvl_visibility = user_obj_local.check_lvl(_ButtonVisibilityLevel2, _ButtonVisibilityLevel3, user_obj_local.userLevel);
                _ButtonVisibilityLevel3 = lvl_visibility.Item2;
                return _ButtonVisibilityLevel3;
            }
            set
            {
                _ButtonVisibilityLevel3 = value;
                RaisePropertyChangedEvent("ButtonVisibilityLevel3");
            }
        }
        #endregion

        #region COMMBUTTON

        /// <summary>
        /// It contains all the commands defining all the buttons, displayed in the 
        /// configuration page, used to execute the corresponding action 
        /// </summary>

        public ICommand ButtonExChangeR
        {
            get
            {
                // Each read builds a new DelegateCommand bound to the method; no command state is
                // kept between reads.
                return new DelegateCommand(ExChangeIOR);
            }
        }

        public ICommand ButtonExChangeS
        {
            get
            {
                return new DelegateCommand(ExChangeIOS);
            }
        }

        public ICommand ButtonDisconnectPLC
        {
            get
            {
                return new DelegateCommand(DisconnectPLC);
            }
        }

        public ICommand ButtonConnectPLC
        {
            get
            {
                return new DelegateCommand(ConnectPLC);
            }
        }
        public ICommand ButtonAutoNumClear
        {
            get
            {
                // Numbers 1 to 6 select the cases of ExecuteSpixCmd: clear, enumerate, store,
                // restore, factory registers, full AutoSpix.
                return new DelegateCommand(() => { _selectedSpixCmd = 1; ShowSpixCmdPopup(); });
            }
        }

        public ICommand ButtonAutoNum
        {
            get
            {
                return new DelegateCommand(() => { _selectedSpixCmd = 2; ShowSpixCmdPopup(); });
            }
        }

        public ICommand ButtonNodesRegStore
        {
            get
            {
                return new DelegateCommand(() => { _selectedSpixCmd = 3; ShowSpixCmdPopup(); });
            }
        }

        public ICommand ButtonNumRestore
        {
            get
            {
                return new DelegateCommand(() => { _selectedSpixCmd = 4; ShowSpixCmdPopup(); });
            }
        }

        public ICommand ButtonRegFactory
        {
            get
            {
                return new DelegateCommand(() => { _selectedSpixCmd = 5; ShowSpixCmdPopup(); });
            }
        }

        public ICommand ButtonAutoSpix
        {
            get
            {
                return new DelegateCommand(() => { _selectedSpixCmd = 6; ShowSpixCmdPopup(); });
            }
        }

        public ICommand ButtonAutoRestoreSpix
        {
            get
            {
                // Unlike the numbered commands, this runs RestoreSpix directly with no
                // confirmation step.
                return new DelegateCommand(RestoreSpix);
            }
        }

        public ICommand ButtonCX3Store
        {
            get
            {
                return new DelegateCommand(StoreCX3);
            }
        }

        public ICommand ButtonCX3Load
        {
            get
            {
                return new DelegateCommand(LoadCX3);
            }
        }

        public ICommand ButtonCX3Send
        {
            get
            {
                return new DelegateCommand(SendCX3);
            }
        }

        public ICommand ButtonCX3FactoryRestore
        {
            get
            {
                return new DelegateCommand(FactoryRestoreCX3);
            }
        }

        public ICommand ButtonCX3Reboot
        {
            get
            {
                return new DelegateCommand(RebootCX3);
            }
        }

        public ICommand ButtonCX3Format
        {
            get
            {
                return new DelegateCommand(FormatCX3);
            }
        }

        public ICommand ButtonRefreshDeviceAlarms
        {
            get
            {
                return new DelegateCommand(RefreshAlarms);
            }
        }
        /// <summary>
        /// It contains the command for showing up the window in 
        /// which it is asked to confirm the format of the CPU
        /// </summary>
        public bool _FormatPopupIsOpen;
        /// <summary>
        /// Opened by FormatCX3 and closed by checkFormatComplete on its worker thread; setting the
        /// same value again raises no event.
        /// </summary>
        public bool FormatPopupIsOpen
        {
            get
            {
                return _FormatPopupIsOpen;
            }
            set
            {
                if (_FormatPopupIsOpen == value)
                {
                    return;
                }
                _FormatPopupIsOpen = value;
                RaisePropertyChangedEvent("FormatPopupIsOpen");
            }
        }
        /// <summary>
        /// It contains the command for showing up the window in 
        /// which it is asked to confirm the auto enumeration comand sent to the Spix
        /// </summary>
        public bool _spixCmdPopupIsOpen;
        /// <summary>
        /// Opened by ShowSpixCmdPopup for users below level 3 and closed at the start of
        /// ExecuteSpixCmd.
        /// </summary>
        public bool SpixCmdPopupIsOpen
        {
            get
            {
                return _spixCmdPopupIsOpen;
            }
            set
            {
                if (_spixCmdPopupIsOpen == value)
                {
                    return;
                }
                _spixCmdPopupIsOpen = value;
                RaisePropertyChangedEvent("SpixCmdPopupIsOpen");
            }
        }

        public void ShowSpixCmdPopup() //no virtual needed because DelegateCommand is the caller and does not know about the runtime type
        {
            // if users are manager, no confirmation is requested
            if (user_obj_local.userLevel < (int)GenericNet.Model.User_interface.Class_user.Level.LEVEL_3)
            {
                // The command number stays pending until the popup's OK runs ExecuteSpixCmd; if no
                // OK comes, it stays set until the next button overwrites it.
                SpixCmdPopupIsOpen = true;
            }
            else
            {
                ExecuteSpixCmd();
            }
        }
        public ICommand SpixCmdPopupOk
        {
            get
            {
                // OK button of the popup: runs whatever command number was stored before the popup
                // opened.
                return new DelegateCommand(ExecuteSpixCmd);
            }
        }


        #endregion

        #region PLCBUTTON

        /// <summary>
        /// The reply is read as hex: its first character must have value 11 (B) for success. A
        /// null, empty or other reply, a non-hex first character, or a reply too short for the four
        /// digits at index 2 all end at the error message.
        /// </summary>
        public void ExChangeIOR()
        {
            string sCmd = serialCommunication.cmd_ExchangeRun(EnableLog);
            try
            {
                if (sCmd.Length > 0)
                {
                    int sack = Convert.ToInt16(sCmd.Substring(0, 1), 16);
                    if (sack == 11)
                    {
                        int errType = Convert.ToInt16(sCmd.Substring(2, 4), 16);
                        logger.Debug("Run PLC");
                        return;
                    }
                }
            }
            catch (Exception)
            {

            }
            MessageBox.Show("Error in the run command");
        }

        /// <summary>
        /// Uses the same reply parsing as ExChangeIOR, but no outcome produces a message: a
        /// non-empty reply logs the stop unless its parsing throws, and the exception is swallowed.
        /// </summary>
        public void ExChangeIOS()
        {
            string sCmd = serialCommunication.cmd_ExchangeStop(EnableLog);
            try
            {
                if (sCmd.Length > 0)
                {
                    int sack = Convert.ToInt16(sCmd.Substring(0, 1), 16);
                    if (sack == 11)
                    {
                        int errType = Convert.ToInt16(sCmd.Substring(2, 4), 16);
                    }
                    logger.Debug("Stop PLC");
                }
            }
            catch (Exception)
            {

            }
        }

        /// <summary>
        /// Same acknowledgement check as ExChangeIOR: only a reply whose first hex digit is 11
        /// returns quietly; everything else shows the error.
        /// </summary>
        public void DisconnectPLC()
        {
            string sCmd = serialCommunication.Disconnect_PLC(EnableLog);
            try
            {
                if (sCmd.Length > 0)
                {
                    int sack = Convert.ToInt16(sCmd.Substring(0, 1), 16);
                    if (sack == 11)
                    {
                        int errType = Convert.ToInt16(sCmd.Substring(2, 4), 16);
                        logger.Debug("Disconnect PLC");
                        return;
                    }
                }
            }
            catch (Exception)
            {

            }
            MessageBox.Show("Error in the PLC disconnect command");
        }

        /// <summary>
        /// Same acknowledgement rule as DisconnectPLC.
        /// </summary>
        public void ConnectPLC()
        {
            string sCmd = serialCommunication.Connect_PLC(EnableLog);
            try
            {
                if (sCmd.Length > 0)
                {
                    int sack = Convert.ToInt16(sCmd.Substring(0, 1), 16);
                    if (sack == 11)
                    {
                        int errType = Convert.ToInt16(sCmd.Substring(2, 4), 16);
                        logger.Debug("Connect PLC");
                        return;
                    }
                }
            }
            catch (Exception)
            {

            }
            MessageBox.Show("Error in the PLC connect command");

        }

        #endregion

        #region AUTO_NUM_CMD


        /// <summary>
        /// Executes all the auto enumeration commands
        /// </summary>
        public void ExecuteSpixCmd() //no virtual needed because DelegateCommand is the caller and does not know about the runtime
        {
            // Closed first, so the popup ends closed both after OK and when the command ran
            // without confirmation.
            SpixCmdPopupIsOpen = false;

            switch (_selectedSpixCmd)
            {
                case 1:
                    AutoNumClear();
                    break;
                case 2:
                    AutoNum();
                    break;
                case 3:
                    AutoNumStore();
                    break;
                case 4:
                    AutoNumRestore();
                    break;
                case 5:
                    RegFactory();
                    break;
                case 6:
                    AutoSpix();
                    break;
                default:
                    break;
            }

            // Cleared so that a later OK with nothing pending falls into the default case and does
            // nothing.
            _selectedSpixCmd = 0;
        }

        /// <summary>
        /// It executes the Auto-numeration without the automatic factory register
        /// </summary>
        public void AutoNum()
        {
            // Only success is shown to the user; a failure goes to the log alone, as in the other
            // numbered commands below.
            bool done = serialCommunication.req_AutoEnumeration(EnableLog);
            if (done == true)
            {
                MessageBox.Show("Enumeration operation succesfully done");
                logger.Debug("Autonumeration operation succesfully done");
            }
            else { logger.Debug("ERROR: Autoenumeration failed"); }
        }

        /// <summary>
        /// It executes the auto-numeration clean
        /// </summary>
        public void AutoNumClear()
        {
            bool done = serialCommunication.AutoEnumeration_clear(EnableLog);
            if (done == true)
            {
                MessageBox.Show("Cleaning enumeration operation succesfully done");
                logger.Debug("Clear: autonum clean done");
            }
            else
            {
                logger.Debug("Clear. autoenumeration");
                logger.Debug("ERROR: Autoenumeration clear failed");
            }
        }

        /// <summary>
        /// It saves on the EEPROM of the CPU the last Auto-numeration executed
        /// </summary>
        public void AutoNumStore()
        {
            bool done = serialCommunication.store_autoenumeration(EnableLog);
            if (done == true)
            {
                MessageBox.Show("Auto enumeration store operation succesfully done");
                logger.Debug("Store: autonum store done");
            }
            else
            {
                logger.Debug("ERROR: Store autoenumeration failed");
            }
        }

        /// <summary>
        /// It initialize all the nodes of the last Auto-numeration saved on the CPU
        /// </summary>
        public void AutoNumRestore()
        {

            bool done = serialCommunication.Restore_configuration_node(EnableLog);
            if (done == true)
            {
                MessageBox.Show("Auto enumeration restore operation succesfully done");
                logger.Debug("Restore: autonum restore done");
            }
            else
            {
                logger.Debug("ERROR: Restore autoenumeration failed");
            }
        }

        /// <summary>
        /// It executes the Auto-numeration with the automatic factory register
        /// </summary>
        public void RegFactory()
        {
            bool done = serialCommunication.RegsRestore(EnableLog);
            if (done == true)
            {
                MessageBox.Show("Restoring of factory registers succesfully done");
                logger.Debug("Reg factory restore done");
            }
            else
            {
                logger.Debug("ERROR: Restore factory registers failed");
            }

        }

        /// <summary>
        /// It executes all the auto enumeration operations, which are :
        /// auto enumeration clear
        /// auto enumeration with last dectected nodes
        /// auto enumeration factory registers
        /// </summary>
        public void AutoSpix()
        {

            // Runs AutoNumSpix twice with the current spixType: first with afterRefresh false,
            // then, once WaitForCpuOKStatus reports true, with afterRefresh true. The wait polls
            // once a second with no time limit and blocks the calling thread meanwhile. Any
            // exception from either pass shows the error message instead of the success one.
            bool afterRefresh;
            try
            {
                GenericNet.Model.Tree.TreeUtils treeUtils = new GenericNet.Model.Tree.TreeUtils();

                afterRefresh = false;
                treeUtils.AutoNumSpix(serialCommunication, spixType, "", EnableLog, afterRefresh); // clear

                afterRefresh = true;
                while (!treeUtils.WaitForCpuOKStatus(serialCommunication, EnableLog)) System.Threading.Thread.Sleep(1000);
                treeUtils.AutoNumSpix(serialCommunication, spixType, "", EnableLog, afterRefresh);
                logger.Debug("Autoenumeration");
                MessageBox.Show("AutoEnumeration of the Spix succesfully done");

            }
            catch (Exception)
            {
                MessageBox.Show("Error in the AutoEnumeration of the Spix");
            }

        }

        // the auto enumeration of AutoSpix with the factory registers restored first (AutoNumSpix type 1)
        public void RestoreSpix()
        {
            // spixType is 1 only while this AutoSpix runs; since AutoSpix catches every exception,
            // the reset to 0 always follows, and later AutoSpix runs use type 0.
            spixType = 1;
            AutoSpix();
            spixType = 0;
        }
        /// <summary>
        /// Type passed to AutoNumSpix: 0 normally, 1 during RestoreSpix.
        /// </summary>
        private int spixType = 0;

        #endregion

        #region cmd_CX3

        public void StoreCX3()
        {
            // A failure shows an error message; success both shows a message and logs.
            bool done = serialCommunication.EEPROM_save(EnableLog);
            if (done == false)
            {
                MessageBox.Show("Error in the configuration storing operation");
                return;
            }
            MessageBox.Show("Store succesfully executed");
            logger.Debug("Saving configuration on CPU");
        }

        /// <summary>
        /// Reads into a fresh Class_params, decodes it so that CxPars matches the new bytes, then
        /// refreshes the CPU object from the device.
        /// </summary>
        public void LoadCX3()
        {
            // loaded into a new image: a failed load keeps the configuration held before
            Configuratore_XC3.Model.Node.Class_params loaded = serialCommunication.EEPROM_load(new Configuratore_XC3.Model.Node.Class_params(), EnableLog);
            if (loaded == null || loaded.CxConfig == null)
            {
                MessageBox.Show("Error in the loading configuration operation");
                return;
            }
            CxConfig = loaded;
            CxConfig.decode();
            serialCommunication.ReadParam_CPU(CPU, EnableLog);
            MessageBox.Show("Load succesfully executed");
            logger.Debug("Loading configuration from CPU");


        }

        public void SendCX3()
        {
            // Sends whatever image CxConfig holds, either the one from the last successful LoadCX3
            // or the initial instance; after success the CPU object is read again.
            bool done = serialCommunication.EEPROM_send(CxConfig, EnableLog);
            if (done == false)
            {
                MessageBox.Show("Error in the sending configuration operation");
                return;
            }
            serialCommunication.ReadParam_CPU(CPU, EnableLog);
            MessageBox.Show("Send succesfully executed");
            logger.Debug("Sending configuration on CPU");
        }

        public void FactoryRestoreCX3()
        {
            // Success shows a message; failure is only logged.
            bool done = serialCommunication.EEPROM_FactoryRestore(EnableLog);
            if (done == true)
            {
                MessageBox.Show("Factory restore operation succesfully done");
            }
            else
            {
                logger.Debug("Factory Restore configuration");
            }
        }

        public void RebootCX3()
        {
            bool done = serialCommunication.reboot_CPU(EnableLog);
            if (done == true)
            {
                MessageBox.Show("Reboot operation succesfully done");
            }
            else
            {
                logger.Debug("Reboot CPU");
            }
        }

        public void FormatCX3()
        {
            // On success the popup opens and a worker thread takes over; this method returns at
            // once, and the thread closes the popup when formatting ends.
            bool done = serialCommunication.EEPROM_Format(EnableLog);
            if (done == true)
            {
                FormatPopupIsOpen = true;
                logger.Debug("Formatting CPU...will start checking status after 90 seconds");
                // A new Thread is a foreground thread by default, so it keeps the process alive
                // until its polling loop ends.
                Thread formatChecker = new Thread(checkFormatComplete);
                formatChecker.Start();


            }
            else
            {
                logger.Debug("Format CPU failed");
            }
        }

        public void checkFormatComplete()
        {
            Class_utility cutility = new Class_utility();

            // Waits 90 seconds before the first status read, then reads every 5 seconds. Each
            // status hex character is expanded by getBinaryFromSingleHex and the results are
            // joined; the character at index 6 of that string is the format flag, and polling
            // continues while it is '1'. The polling has no upper limit.
            Thread.Sleep(90000);
            logger.Debug("Formatting CPU...Check response every 5 seconds");

            Tuple<string, string> StatusCx_result;
            char FormatStatus = '1';
            while (FormatStatus == '1')
            {
                Thread.Sleep(5000);
                StatusCx_result = serialCommunication.StatusRead(EnableLog);
                string hex = StatusCx_result.Item2;
                string binAlarmsnodes = "";

                foreach (char c in hex)
                {
                    binAlarmsnodes += cutility.getBinaryFromSingleHex(c);

                }
                if (binAlarmsnodes.Length > 6)      // no status read: ask again
                    FormatStatus = binAlarmsnodes[6];
            }

            logger.Debug("Format Completed");
            // Set from the worker thread, so the change event is raised on that thread.
            FormatPopupIsOpen = false;
        }




        #endregion

        #region DEVICE_ALARMS

        /// <summary>
        /// Only a SystemException from StatusRead is caught; it shows a not-connected warning and
        /// leaves DeviceAlarms as it was. An empty status string also returns without a change.
        /// </summary>
        public void RefreshAlarms()
        {
            Tuple<string, string> StatusCx_result;

            Class_utility cutility = new Class_utility();
            ItemDeviceAlarm alarmItem = new ItemDeviceAlarm();

            try
            {
                StatusCx_result = serialCommunication.StatusRead(EnableLog);
            }
            catch (SystemException)
            {
                MessageBox.Show("Warning, not connected to CPU");
                logger.Debug("ERROR: CPU alarms refresh failed");
                return;
            }
            logger.Debug("CPU alarms refreshed");

            //data byte hex string
            string hex = StatusCx_result.Item2;
            if (hex == "")
                return;
            // hex to binary
            string binAlarmsnodes = Convert.ToString((Convert.ToInt32(hex, 16)), 2);
            // reverse the string to make it LSB and filter empty bytes
            var result = binAlarmsnodes = cutility.format_binary8(binAlarmsnodes);
            // Splitting on the captured group yields each digit separated by empty strings;
            // dropping the empties and reversing puts the last character first. For a formatted
            // string 00000101 this gives result_str[0] = 1, [1] = 0, [2] = 1. Indices 0 to 6 are
            // read below, so at least seven digits are needed.
            string[] result_str = Regex.Split(result, "(0|1)").Where(p => !string.IsNullOrEmpty(p)).Reverse().ToArray();

            // A new dictionary on each refresh; the keys are the display names and the values the
            // picture strings.
            DeviceAlarms = new Dictionary<string, string>();

            // alarmItem is reused: PictureID is set first, then Name is assigned inside the Add
            // call and PictureString is read for the value. A set bit maps to picture 0, a clear
            // bit to picture 1.
            if (result_str[0] == "1")
            {
                alarmItem.PictureID = 0;
                DeviceAlarms.Add(alarmItem.Name = "Nodes alive", alarmItem.PictureString);
            }
            else
            {
                alarmItem.PictureID = 1;
                DeviceAlarms.Add(alarmItem.Name = "Nodes alive", alarmItem.PictureString);
            }

            if (result_str[1] == "1")
            {
                alarmItem.PictureID = 0;
                DeviceAlarms.Add(alarmItem.Name = "Nodes communication problems", alarmItem.PictureString);
            }
            else
            {
                alarmItem.PictureID = 1;
                DeviceAlarms.Add(alarmItem.Name = "Nodes communication problems", alarmItem.PictureString);
            }

            if (result_str[2] == "1")
            {
                alarmItem.PictureID = 0;
                DeviceAlarms.Add(alarmItem.Name = "Nodes HW errors", alarmItem.PictureString);
            }
            else
            {
                alarmItem.PictureID = 1;
                DeviceAlarms.Add(alarmItem.Name = "Nodes HW errors", alarmItem.PictureString);
            }

            if (result_str[3] == "1")
            {
                alarmItem.PictureID = 0;
                DeviceAlarms.Add(alarmItem.Name = "CPU power", alarmItem.PictureString);
            }
            else
            {
                alarmItem.PictureID = 1;
                DeviceAlarms.Add(alarmItem.Name = "CPU power", alarmItem.PictureString);
            }

            // Bits 4 and 5 are read as a pair: both 1 gives picture 0, both 0 gives picture 3, bit
            // 4 clear with bit 5 set gives picture 1, and bit 4 set with bit 5 clear adds no PLC
            // entry.
            if (result_str[4] == "1" && result_str[5] == "1")
            {
                alarmItem.PictureID = 0;
                DeviceAlarms.Add(alarmItem.Name = "PLC Communication (Activated)", alarmItem.PictureString);
            }
            else if (result_str[4] == "0" && result_str[5] == "0")
            {
                alarmItem.PictureID = 3;
                DeviceAlarms.Add(alarmItem.Name = "PLC Communication (Activated but not present)", alarmItem.PictureString);
            }
            else if (result_str[5] == "1")
            {
                alarmItem.PictureID = 1;
                DeviceAlarms.Add(alarmItem.Name = "PLC Communication (Not Activated)", alarmItem.PictureString);
            }

            // Bit 6 follows the same picture rule as bits 0 to 3.
            if (result_str[6] == "1")
            {
                alarmItem.PictureID = 0;
                DeviceAlarms.Add(alarmItem.Name = "Nodes communication enabled", alarmItem.PictureString);
            }
            else
            {
                alarmItem.PictureID = 1;
                DeviceAlarms.Add(alarmItem.Name = "Nodes communication enabled", alarmItem.PictureString);
            }


        }
        #endregion

    }
}
