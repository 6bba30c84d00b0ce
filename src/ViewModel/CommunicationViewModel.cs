/*
 * Backs the communication settings page: it reads the CPU's parameter dictionary over the serial
 * link, spreads it into bindable fields, and writes edited values back. readParam refreshes the
 * shared CpuParameters dictionary through getCpuParameters, then uses the protocol found in
 * Model.Cpu.Type to set field visibility and baud-rate units before filling the IP octets,
 * switches, name and byte counts. saveParam validates those fields, merges them into the same
 * dictionary, sends it with writeParam_CPU and then persists it with EEPROM_save. Saving needs a
 * prior successful read, because the dictionary must hold "Oem_Pwd". The user level from
 * UserManagement decides button visibility and whether saving goes straight through or asks for
 * confirmation in a popup first.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Net.NetworkInformation;
using System.Windows.Input;
using System.Windows.Forms;
using System.Reflection;
using log4net;
using GenericNet.Model.Network;
using GenericNet.Model.Node;
using GenericNet.Model.Serial_communication;
using GenericNet.Model.User_interface;
using GenericNet.ViewModel;
using Configuratore_CX3.ViewModel;
using Configuratore_XC3.Model.Common;

namespace Configuratore_XC3.ViewModel
{
    /// <summary>
    /// ViewModel of the Communication Page.
    /// </summary>
    public class CommunicationViewModel : ObservableObject, IPageViewModel
    {
        // Attributes
        public ObservableCollection<Dictionary<string, string>> _DataCPU; //collezione di dizionari . from de serialized objects
        public Dictionary<string, string> _dictcpu; //contiene {name:valore} letti dalla CPU                                            
        private UserManagement user_obj_local; //livelli UserManagement
        public string _IP1;
        public string _IP2;
        public string _IP3;
        public string _IP4;
        public string _IPM1;
        public string _IPM2;
        public string _IPM3;
        public string _IPM4;
        public string _IPG1;
        public string _IPG2;
        public string _IPG3;
        public string _IPG4;
        public string _SWdip;
        public string _SWrot1;
        public string _SWrot10;
        public string _ExtName;
        public string _serialNumber;
        public string _nBytesOutput;
        public string _nBytesInput;
        public string _currentProtocol;
        public bool _buttonVisibilityLevel3;
        public bool _enableLog;
        public bool _saveParamPopupIsOpen;

        /// <summary>
        /// Backing flag for the page-activation state. The setter also raises change events for
        /// both level-dependent properties, so bindings call their getters again and recompute
        /// visibility.
        /// </summary>
        private bool _IsActive = false;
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
                RaisePropertyChangedEvent("ButtonVisibilitySave");
                RaisePropertyChangedEvent("ButtonVisibilityLevel3");
            }
        }

        public string Name
        {
            get { return "Communication"; }
        }

        /// <summary>
        /// Parameter dictionary shared by the read and save paths. getCpuParameters replaces it on
        /// each read, readParam reads it by key, clearParameters empties it, and saveParam
        /// overwrites keys in it before sending the whole dictionary back to the CPU.
        /// </summary>
        Dictionary<string, string> CpuParameters = new Dictionary<string, string>();
        serial_communication serialCommunication = new serial_communication();
        /// <summary>
        /// Used only by saveParam to carry the password and flags to writeParam_CPU. Reads use a
        /// fresh Class_CPU each time.
        /// </summary>
        Class_CPU CPU = new Class_CPU();
        public MainViewModel mainViewModel = null;
        Class_network net = new Class_network();
        /// <summary>
        /// Unit label shown beside the baud-rate switch value. readParam recomputes it from SWdip
        /// for serial protocols.
        /// </summary>
        public string _BaudRateMeasure = "Kbit/s";
        public string _MAC = "No MAC address";
        public bool _buttonVisibilityLevel2 = false;
        private bool _visibilityIPFields = false;
        private bool _VisibilitySerialFields = false;
        private bool _ButtonVisibilitySave =true;
        private bool _visibilityRotaryAddress = true;
        private bool _ReadOnlyIpFields = false;
        private string _FeedbackText = "";

        private static readonly ILog logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// The order matters here: serialCommunication must be assigned before getCpuParameters
        /// reads from it, and that read runs with EnableLog still false. mvm must not be null, or
        /// setting LoggedUser throws. The bound fields stay empty until readParam runs.
        /// </summary>
        public CommunicationViewModel(ObservableCollection<Dictionary<string, string>> dict, Class_network netG,
            UserManagement user_obj, serial_communication sc, string userStr, MainViewModel mvm)
        {
            _DataCPU = dict;
            net = netG;
            user_obj_local = user_obj;
            serialCommunication = sc;
            getCpuParameters();
            mainViewModel = mvm;
            mainViewModel.LoggedUser = userStr;
        }

        // Properties
        public ObservableCollection<Dictionary<string, string>> DataCPU
        {
            get { return _DataCPU; }

            set
            {
                // A null collection clears every displayed field and empties CpuParameters before
                // the new value is stored. After that, saveParam returns early because the
                // "Oem_Pwd" key is gone.
                if(value == null) clearParameters();
                _DataCPU = value;
                RaisePropertyChangedEvent("DataCPU");
            }
        }


        public string IP1
        {
            get { return _IP1; }

            set
            {
                _IP1 = value;
                RaisePropertyChangedEvent("IP1");
            }
        }

        public string IP2
        {
            get { return _IP2; }

            set
            {
                _IP2 = value;
                RaisePropertyChangedEvent("IP2");
            }
        }

        public string IP3
        {
            get { return _IP3; }

            set
            {
                _IP3 = value;
                RaisePropertyChangedEvent("IP3");
            }
        }

        public string IP4
        {
            get { return _IP4; }

            set
            {
                _IP4 = value;
                RaisePropertyChangedEvent("IP4");
            }
        }

        public string IPM1
        {
            get { return _IPM1; }

            set
            {
                _IPM1 = value;
                RaisePropertyChangedEvent("IPM1");
            }
        }


        public string IPM2
        {
            get { return _IPM2; }

            set
            {
                _IPM2 = value;
                RaisePropertyChangedEvent("IPM2");
            }
        }


        public string IPM3
        {
            get { return _IPM3; }

            set
            {
                _IPM3 = value;
                RaisePropertyChangedEvent("IPM3");
            }
        }


        public string IPM4
        {
            get { return _IPM4; }

            set
            {
                _IPM4 = value;
                RaisePropertyChangedEvent("IPM4");
            }
        }

        public string IPG1
        {
            get { return _IPG1; }

            set
            {
                _IPG1 = value;
                RaisePropertyChangedEvent("IPG1");
            }
        }

        public string IPG2
        {
            get { return _IPG2; }

            set
            {
                _IPG2 = value;
                RaisePropertyChangedEvent("IPG2");
            }
        }

        public string IPG3
        {
            get { return _IPG3; }

            set
            {
                _IPG3 = value;
                RaisePropertyChangedEvent("IPG3");
            }
        }

        public string IPG4
        {
            get { return _IPG4; }

            set
            {
                _IPG4 = value;
                RaisePropertyChangedEvent("IPG4");
            }
        }

        public string SWdip
        {
            get { return _SWdip; }

            set
            {
                _SWdip = value;
                RaisePropertyChangedEvent("SWdip");
                
            }
        }

        public string BaudRateMeasure
        {
            get { return _BaudRateMeasure; }

            set
            {
                _BaudRateMeasure = value;
                RaisePropertyChangedEvent("BaudRateMeasure");
            }
        }

        public string SWrot1
        {
            get { return _SWrot1; }

            set
            {
                _SWrot1 = value;
                RaisePropertyChangedEvent("SWrot1");
            }
        }

        public string SWrot10
        {
            // The getter joins the tens digit with the units digit as text. For example, _SWrot10
            // "3" and SWrot1 "5" give "35". The setter stores only the tens part, and saveParam
            // writes the raw _SWrot10 field, not this combined value.
            get { return _SWrot10 + SWrot1; }
            set
            {
                _SWrot10 = value;
                RaisePropertyChangedEvent("SWrot10");
            }
        }

        public string ExtName
        {
            get { return _ExtName; }

            set
            {
                _ExtName = value;
                RaisePropertyChangedEvent("ExtName");
            }
        }

        public string SerialNumber
        {
            get { return _serialNumber; }

            set
            {
                _serialNumber = value;
                RaisePropertyChangedEvent("SerialNumber");
            }
        }

        public string MAC
        {
            get { return _MAC; }

            set
            {
                _MAC = value;
                RaisePropertyChangedEvent("MAC");
            }
        }


        public string NBytesOutput
        {
            get { return _nBytesOutput; }
            set
            {
                _nBytesOutput = value;
                RaisePropertyChangedEvent("NBytesOutput");
            }
        }

        public string NBytesInput
        {
            get { return _nBytesInput; }
            set
            {
                _nBytesInput = value;
                RaisePropertyChangedEvent("NBytesInput");
            }
        }
        public string CurrentProtocol
        {
            get { return _currentProtocol; }
            set
            {
                _currentProtocol = value;
                RaisePropertyChangedEvent("CurrentProtocol");
            }
        }

        public bool ButtonVisibilityLevel2
        {
            get
            {
                // check_lvl receives the current flags and the user level. This property shows the
                // negation of Item1, so any value set through the setter is overwritten on the
                // next read.
                Tuple<bool, bool> lvl = user_obj_local.check_lvl(_buttonVisibilityLevel2, _buttonVisibilityLevel3, user_obj_local.userLevel);
                _buttonVisibilityLevel2 = !lvl.Item1;
                return _buttonVisibilityLevel2;
            }

            set    //set == tasto institore impostazioni
            {
                _buttonVisibilityLevel2 = value;
                
                RaisePropertyChangedEvent("ButtonVisibilityLevel2");
            }
        }

        public bool ButtonVisibilityLevel3
        {
            get
            {
                Tuple<bool, bool> lvl = user_obj_local.check_lvl(_buttonVisibilityLevel2, _buttonVisibilityLevel3, user_obj_local.userLevel);
                // Unlike level 2, this takes Item2 from check_lvl as it is, without negation.
                _buttonVisibilityLevel3 = lvl.Item2;
                return _buttonVisibilityLevel3;
            }

            set    //set == tasto salva impostazioni
            {
                _buttonVisibilityLevel3 = value;

                RaisePropertyChangedEvent("ButtonVisibilityLevel3");
            }
        }

        public bool EnableLog
        {   // enableLog == attivazione o meno log
            get { return _enableLog; }
            set
            {
                _enableLog = value;
                RaisePropertyChangedEvent("EnableLog");
            }
        }

        public bool VisibilityIPFields
        {
            get { return _visibilityIPFields; }
            
            set
            {
                _visibilityIPFields = value;
                RaisePropertyChangedEvent("VisibilityIPFields");
            }
        }

        public bool VisibilitySerialFields
        {
            get { return _VisibilitySerialFields; }
            set
            {
                _VisibilitySerialFields = value;
                RaisePropertyChangedEvent("VisibilitySerialFields");
            }
        }

        public bool ButtonVisibilitySave
        {
            get
            {
                // The same field is passed for both flags. Item1 is used directly here, while
                // ButtonVisibilityLevel2 uses its negation.
                Tuple<bool, bool> lvl = user_obj_local.check_lvl(_ButtonVisibilitySave, _ButtonVisibilitySave, user_obj_local.userLevel);
                _ButtonVisibilitySave = lvl.Item1;
                return _ButtonVisibilitySave;
            }
            set
            {
                _ButtonVisibilitySave = value;
                RaisePropertyChangedEvent("ButtonVisibilitySave");
            }
        }

        public bool VisibilityRotaryAddress
        {
            get { return _visibilityRotaryAddress; }
            set
            {
                _visibilityRotaryAddress = value;
                RaisePropertyChangedEvent("VisibilityRotaryAddress");
            }
        }

        public bool ReadOnlyIpFields
        {
            get { return _ReadOnlyIpFields; }
            set
            {
                _ReadOnlyIpFields = value;
                RaisePropertyChangedEvent("ReadOnlyIpFields");
            }
        }

        // DataContext = e.g. binded to textbox "FeedbackMessage"
        public string FeedbackText
        {
            get { return _FeedbackText; }
            set
            {
                _FeedbackText = value;
                RaisePropertyChangedEvent("FeedbackText");

            }

        }

        public bool SaveParamPopupIsOpen
        {
            get { return _saveParamPopupIsOpen; }
            set
            {
                // Returning when the value is unchanged avoids raising a redundant change event.
                // saveParam sets this to false on every call.
                if (_saveParamPopupIsOpen == value) return;
                _saveParamPopupIsOpen = value;
                RaisePropertyChangedEvent("SaveParamPopupIsOpen");
            }
        }


        // Commands for the buttons of Communication View (xaml binds the buttons to these commands) 
        #region Command
        public ICommand ButtonRead
        {
            get
            {
                // Each read of a command property builds a new DelegateCommand around the method.
                return new DelegateCommand(readParam);
            }

        }

        public ICommand ButtonSave
        {
            get
            {
                
                return new DelegateCommand(ShowSaveParamPopup);
            }

        }

        /// <summary>
        /// Users at LEVEL_3 or above save immediately. Lower levels only open the confirmation
        /// popup, whose OK button goes through SaveParamPopupOk to the same saveParam.
        /// </summary>
        public void ShowSaveParamPopup()
        {
            if ((user_obj_local.userLevel >= (int)Class_user.Level.LEVEL_3))
            {
                saveParam();
            }
            else
            {
                SaveParamPopupIsOpen = true;
            }

            return;
        }

        public ICommand SaveParamPopupOk
        {
            get
            {
                
                return new DelegateCommand(saveParam);
            }

        }

        #endregion Command

        /// <summary>
        /// Method that handles the read of the parameters. 
        /// </summary>
        public void readParam()
        {
            try
            {
                // An empty type string means no CPU is connected. Throwing here sends control to
                // the catch block, so the user sees the same reload warning as for any other
                // failure.
                string cpu = Model.Cpu.Type;
                if (cpu == "") { throw new Exception("WARNING: CPU cannot be reloaded from Communication page because there's no connection"); }
                else
                {
                    // The dictionary is refreshed before any protocol branch, so the SWdip checks
                    // below see the values just read.
                    getCpuParameters();
                    // The protocol checks are independent ifs, not else-ifs, so a type string
                    // containing several keywords runs each matching block, and the last one wins.
                    // DeviceNet and Profibus leave VisibilityRotaryAddress as an earlier read left
                    // it.
                    if (cpu.ToUpper().Contains("DEVICENET"))
                    {
                        CurrentProtocol = "DEVICENET";
                        VisibilityIPFields = false;
                        VisibilitySerialFields = true;
                        ReadOnlyIpFields = true;
                        // For DeviceNet, "N.A." blanks the unit label; any other switch value is
                        // shown in Kbit/s.
                        if (CpuParameters["SWdip"] == "N.A.") BaudRateMeasure = "";
                        else BaudRateMeasure = "Kbit/s";
                    }

                    if (cpu.ToUpper().Contains("ETHERCAT"))
                    {
                        CurrentProtocol = "ETHERCAT";
                        VisibilityRotaryAddress = false;
                        VisibilityIPFields = true;
                        VisibilitySerialFields = false;
                        // IP fields are editable unless the logged-user string contains "User" (a
                        // case-sensitive substring match).
                        if (mainViewModel.LoggedUser.Contains("User")) ReadOnlyIpFields = true;
                        else ReadOnlyIpFields = false;
                    }

                    if (cpu.ToUpper().Contains("PROFIBUS"))
                    {
                        CurrentProtocol = "PROFIBUS";
                        VisibilityIPFields = false;
                        VisibilitySerialFields = true;
                        ReadOnlyIpFields = true;
                        // For Profibus, "N.A." and "Auto" get no unit. The listed rates are in
                        // Mbit/s and every other value is in Kbit/s. For example, "12" shows
                        // Mbit/s and "500" shows Kbit/s.
                        if (CpuParameters["SWdip"] == "N.A." || CpuParameters["SWdip"] == "Auto") BaudRateMeasure = "";
                        else if (CpuParameters["SWdip"] == "1.5" || CpuParameters["SWdip"] == "3" || CpuParameters["SWdip"] == "6" ||
                            CpuParameters["SWdip"] == "12" || CpuParameters["SWdip"] == "31.25" || CpuParameters["SWdip"] == "45.45")
                            BaudRateMeasure = "Mbit/s";
                        else BaudRateMeasure = "Kbit/s";
                    }

                    if (cpu.ToUpper().Contains("PROFINET"))
                    {
                        CurrentProtocol = "PROFINET";
                        VisibilityRotaryAddress = false;
                        VisibilityIPFields = true;
                        VisibilitySerialFields = false;
                        if (mainViewModel.LoggedUser.Contains("User")) ReadOnlyIpFields = true;
                        else ReadOnlyIpFields = false;
                    }

                    if (cpu.ToUpper().Contains("ETHERNET"))
                    {
                        CurrentProtocol = "ETHERNET-IP";
                        VisibilityRotaryAddress = false;
                        VisibilityIPFields = true;
                        VisibilitySerialFields = false;
                        if (mainViewModel.LoggedUser.Contains("User")) ReadOnlyIpFields = true;
                        else ReadOnlyIpFields = false;
                    }

                    if (cpu.ToUpper().Contains("CANOPEN"))
                    {
                        CurrentProtocol = "CANOPEN";
                        VisibilityIPFields = false;
                        VisibilitySerialFields = true;
                        VisibilityRotaryAddress = true;
                        ReadOnlyIpFields = true;
                        // For CANopen, only "1" is in Mbit/s; "N.A." and "Auto" get no unit, and
                        // the rest are in Kbit/s.
                        if (CpuParameters["SWdip"] == "1") BaudRateMeasure = "Mbit/s";
                        else if(CpuParameters["SWdip"] == "N.A." || CpuParameters["SWdip"] == "Auto") BaudRateMeasure = "";
                        else BaudRateMeasure = "Kbit/s";
                    }

                    IP1 = CpuParameters["IpAddress"].Split('.')[0];
                    IP2 = CpuParameters["IpAddress"].Split('.')[1];
                    IP3 = CpuParameters["IpAddress"].Split('.')[2];
                    IP4 = CpuParameters["IpAddress"].Split('.')[3];
                    IPM1 = CpuParameters["IpSubnetMask"].Split('.')[0];
                    IPM2 = CpuParameters["IpSubnetMask"].Split('.')[1];
                    IPM3 = CpuParameters["IpSubnetMask"].Split('.')[2];
                    IPM4 = CpuParameters["IpSubnetMask"].Split('.')[3];

                    IPG1 = CpuParameters["IpGateway"].Split('.')[0];
                    IPG2 = CpuParameters["IpGateway"].Split('.')[1];
                    IPG3 = CpuParameters["IpGateway"].Split('.')[2];
                    IPG4 = CpuParameters["IpGateway"].Split('.')[3];

                    SWdip = CpuParameters["SWdip"];
                    SWrot1 = CpuParameters["SWrot1"];
                    // SWrot1 is set before SWrot10, so the SWrot10 change event fires when the
                    // combined getter already sees the new units digit.
                    SWrot10 = CpuParameters["SWrot10"];
                    ExtName = CpuParameters["ExtName"].Trim();
                    SerialNumber = CpuParameters["Board_SN_number"];
                    // The MAC is shown only when the protocol branch above made the IP fields
                    // visible. This depends on those branches running first.
                    if (VisibilityIPFields)
                    {
                        MAC = CpuParameters["Board_MacAddress"];
                    }
                    else
                    {
                        MAC = "No MAC address";
                    }

                    NBytesOutput = CpuParameters["ProcImg_NOut"];
                    NBytesInput = CpuParameters["ProcImg_NInp"];                  
                    logger.Debug("CPU data loaded");
                    FeedbackText = "CPU data loaded";
                }


            }
            catch (Exception e)
            {
                // Every failure in the read path, such as no connection, a missing key or a
                // malformed address, produces this single message, log line and feedback text.
                MessageBox.Show("WARNING: An error occured during reload, check the CPU connection");
                logger.Debug("WARNING: An error occured during reload, check the CPU connection");
                FeedbackText = "WARNING: An error occured during reload, check the CPU connection";
            }
        }

        /// <summary>
        /// Method that handles the reading of CPU parameters from the CPU.
        /// </summary>
        public void getCpuParameters()
        {
            // parse and save parameters
            Class_CPU CPUreload = new Class_CPU();
            try
            {
                // On any exception the dictionary is replaced by an empty one. readParam lookups
                // then throw, and saveParam stops at its "Oem_Pwd" check.
                CpuParameters = serialCommunication.ReadParam_CPU(CPUreload, EnableLog);


            }
            catch (Exception e)
            {
                CpuParameters = new Dictionary<string, string>();
            }

        }

        /// <summary>
        /// Method that handles the parameters saving operation. Writes data to the CPU and stores it.
        /// </summary>
        public void saveParam()
        {
            // The popup is closed first so that it closes even when validation returns early.
            SaveParamPopupIsOpen = false;
            Class_utility utility = new Class_utility();

            try
            {
                if (!CpuParameters.ContainsKey("Oem_Pwd"))      // no CPU parameters read: nothing to save
                    return;
                // Byte counts must parse as integers from 0 to 128. A value out of range, such as
                // "200", clears that field and returns without writing or setting any feedback
                // text. Non-numeric text throws a FormatException and is reported by the catch
                // block.
                if (Convert.ToInt32(NBytesOutput) > 128 || Convert.ToInt32(NBytesOutput) < 0)
                {
                    NBytesOutput = "";
                    return;
                }
                if (Convert.ToInt32(NBytesInput) > 128 || Convert.ToInt32(NBytesInput) < 0)
                {
                    NBytesInput = "";
                    return;
                }
            }
            catch (Exception e)
            {
                FeedbackText = "CPU data not saved: the numbers of bytes must be numbers";
                return;
            }

            // The byte counts enter the dictionary before the address checks, so if an address
            // check fails, the dictionary already holds them even though nothing was sent to the
            // CPU.
            CpuParameters["ProcImg_NOut"] = NBytesOutput;
            CpuParameters["ProcImg_NInp"] = NBytesInput;

            if (utility.check_IP(IP1 + "." + IP2 + "." + IP3 + "." + IP4) && (Convert.ToInt16(IP1) >= 0) && (Convert.ToInt16(IP1) <= 255) && (Convert.ToInt16(IP2) >= 0) && (Convert.ToInt16(IP2) <= 255) &&
                (Convert.ToInt16(IP3) >= 0) && (Convert.ToInt16(IP3) <= 255) && (Convert.ToInt16(IP4) >= 0) && (Convert.ToInt16(IP4) <= 255))
            {
                CpuParameters["IpAddress"] = IP1 + "." + IP2 + "." + IP3 + "." + IP4;
            }
            else
            {    
                // A failed check returns before anything is sent. The subnet mask and gateway
                // below follow the same pattern.
                MessageBox.Show("The Ip is not valid, each field must be between 0 and 255");
                return;
            }


            if (utility.check_IP(IPM1 + "." + IPM2 + "." + IPM3 + "." + IPM4) && (Convert.ToInt16(IPM1) >= 0) && (Convert.ToInt16(IPM1) <= 255) && (Convert.ToInt16(IPM2) >= 0) && (Convert.ToInt16(IPM2) <= 255) &&
                (Convert.ToInt16(IPM3) >= 0) && (Convert.ToInt16(IPM3) <= 255) && (Convert.ToInt16(IPM4) >= 0) && (Convert.ToInt16(IPM4) <= 255))
            {
                CpuParameters["IpSubnetMask"] = IPM1 + "." + IPM2 + "." + IPM3 + "." + IPM4;
            }
            else
            {
                MessageBox.Show("The Ip is not valid, each field must be between 0 and 255");
                return;
            }


            if (utility.check_IP(IPG1 + "." + IPG2 + "." + IPG3 + "." + IPG4) && (Convert.ToInt16(IPG1) >= 0) && (Convert.ToInt16(IPG1) <= 255) && (Convert.ToInt16(IPG2) >= 0) && (Convert.ToInt16(IPG2) <= 255) &&
                (Convert.ToInt16(IPG3) >= 0) && (Convert.ToInt16(IPG3) <= 255) && (Convert.ToInt16(IPG4) >= 0) && (Convert.ToInt16(IPG4) <= 255))
            {
                CpuParameters["IpGateway"] = IPG1 + "." + IPG2 + "." + IPG3 + "." + IPG4;
            }
            else
            {
                MessageBox.Show("The Ip is not valid, each field must be between 0 and 255");
                return;
            }


            CpuParameters["SWrot1"] = SWrot1;
            // The raw tens digit is stored, not the combined SWrot10 getter value.
            CpuParameters["SWrot10"] = _SWrot10;
            CpuParameters["ExtName"] = ExtName.Trim();
            CpuParameters["Board_SN_number"] = SerialNumber;
            if (VisibilityIPFields)
            {
                // The same visibility rule as in readParam decides whether the shown MAC or the
                // fixed placeholder text is written.
                CpuParameters["Board_MacAddress"] = MAC;
            }
            else
            {
                CpuParameters["Board_MacAddress"] = "No MAC address";
            }
            // The password and flags come from the dictionary read earlier. The flags must parse
            // as an unsigned 16-bit number, or the conversion throws.
            CPU._Oem_Pwd = CpuParameters["Oem_Pwd"];
            CPU._Flags = Convert.ToUInt16(CpuParameters["Flags"]);
            // write data in the CPU's memory 
            bool written = serialCommunication.writeParam_CPU(CPU, CpuParameters, EnableLog);

            //store config
            if (!StoreCX3() || !written)
            {
                FeedbackText = "Error: CPU data not saved";
                return;
            }

            logger.Debug("CPU data saved");
            FeedbackText = "CPU data saved";

        }

        /// <summary>
        /// Calls EEPROM_save and shows a message box when it fails. The log line runs in both
        /// cases, and the result is returned to saveParam.
        /// </summary>
        public bool StoreCX3()
        {
            // Store configuration - version with a button
            bool isStored = serialCommunication.EEPROM_save(EnableLog);
            if (!isStored)
            {
                MessageBox.Show("Error in the configuration storing operation");
            }
            logger.Debug("Saving configuration on CPU");
            // end store config for cx3
            return isStored;
        }

        /// <summary>
        /// Blanks every displayed value and empties the shared dictionary. BaudRateMeasure,
        /// CurrentProtocol and the visibility flags keep their values. Because SWrot1 is cleared
        /// before SWrot10, the combined getter returns an empty string.
        /// </summary>
        public void clearParameters()
        {
            SWdip= "";
            IP1 = "";
            IP2 = "";
            IP3 = "";
            IP4 = "";
            IPM1 = "";
            IPM2 = "";
            IPM3 = "";
            IPM4 = "";
            IPG1 = "";
            IPG2 = "";
            IPG3 = "";
            IPG4 = "";
            SWrot1 = "";
            SWrot10 = "";
            ExtName = "";
            SerialNumber = "";
            MAC = "";
            NBytesOutput = "";
            NBytesInput = "";
            CpuParameters.Clear();
        }
            
    }
}
