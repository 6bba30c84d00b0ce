using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Timers;

using Configuratore_CX3.ViewModel;
using Configuratore_XC3.Model.Common;
using Configuratore_XC3.ViewModel;
using GenericNet.Model.Node;
using GenericNet.Model.Serial_communication;
using log4net;
using System.IO.Ports;
using System.Data;
using Newtonsoft.Json;
using System.Windows.Threading;

namespace GenericNet.ViewModel
{
    public partial class HomeViewModel : ObservableObject, IPageViewModel
    {
        #region public methods
        /// <summary>
        /// Converts the cached hex values in registersValue into display values for the selected
        /// registers. z is the register index and advances by what SingleHexToHuman or
        /// MultipleHexToHuman returns. key only bounds the number of passes.
        /// </summary>
        public void HexToHumanReadable()
        {
            Tuple<int, int> tupla;
            int regToConcatenate = 0;
            int count_register = 0;
            string nodo_sel = "";
            Configuratore_XC3.Model.Common.Class_utility utility = new Configuratore_XC3.Model.Common.Class_utility();
            int count = 0;
            int z = 0;
            error_writing_found = false;


            for (int key = 0; key < Registers.Count; key++)
            {
                // z at -1 or past the end stops the conversion and re-enables writing.
                if (z == -1 || z == Registers.Count)
                {
                    z = 0;
                    enableWrite = true;
                    break;
                }
                if (Registers[z][0].IsSelected)
                {
                    if (z == Registers.Count)
                    {
                        z = 0;
                        valueFilterGlobalDO = "";
                        return;
                    }
                    // conta_rec gives the size of the group starting at z in Item2. One register
                    // goes through SingleHexToHuman, and larger groups go through
                    // MultipleHexToHuman.
                    tupla = utility.conta_rec(z, Registers);
                    regToConcatenate = tupla.Item1;
                    count_register = tupla.Item2;

                 

                    try
                    {
                        // If reading Name fails, for instance when the name has no '_' part, the
                        // exception is swallowed. The pass then ends without moving z, so the same
                        // register is tried again on the next pass.
                        if (_selected_object.GetType().GetProperty("Name").GetValue(_selected_object).ToString().Contains("CPU"))
                        {
                            nodo_sel = "0";
                        }
                        else
                        {
                            nodo_sel = _selected_object.GetType().GetProperty("Name").GetValue(_selected_object).ToString().Split('_')[1];
                        }
                    }
                    catch (Exception)
                    {
                        continue;
                    }

                   
                    if (count_register <= 1)
                    {
                        // Registers is replaced by the list each call returns, so later steps must
                        // read Registers again rather than keep an older reference.
                        Registers = utility.check_rules(z, Registers, z);
                        var res = nodo.SingleHexToHuman(Registers, registersValue, z);
                        Registers = res.Item1;
                        z = res.Item2;

                        
                    }
                    else

                    {
                        Registers = utility.check_rules(z, Registers, z);
                        // globIndex records where the group being converted starts.
                        globIndex = z;
                        var res = nodo.MultipleHexToHuman(key, Registers, z, registersValue, count_register, count, valueFilterGlobalDO);
                        Registers = res.Item1;
                        z = res.Item2;


                    }

                }
                else z++;
            }
            // enableWrite is also set when the loop ends by running out of passes.
            enableWrite = true;
            setHeaderAnalogStatusGrid();
        }


        /// <summary>
        /// Builds the channel names shown in the analog status grid. Only nodes whose nodeSelected
        /// contains "-AL" are handled.
        /// </summary>
        public void setHeaderAnalogStatusGrid()
        {
            int countTime = 0;

            for (int i = 0; i < Registers.Count; i++)
            {
                if (i < Registers.Count && nodeSelected.Contains("-AL"))
                {
                    // The name is set only while it is empty, so the first direction found wins.
                    // dictReg_radio[0] checked means IN, and button visibility and grid editing
                    // follow the direction.
                    if (Registers[i][0].description_register == "Type of channel 1")
                    {
                        if (Registers[i][0].dictReg_radio[0].IsChecked)
                        {
                            if (Channel0Analog == "")
                            {
                                Channel0Analog = "channel 1 IN";
                                countTime = 0;
                                ButtonVisibilityAN = false;
                                EnableEditGridAN1Glob = true;
                            }
                        }
                        else
                        {
                            if (Channel0Analog == "")
                            {
                                Channel0Analog = "channel 1 OUT";
                                countTime = 0;
                                ButtonVisibilityAN = true;
                                EnableEditGridAN1Glob = false;
                            }
                        }
                      
                    }

                    if (Registers[i][0].description_register == "Type of channel 2")
                    {
                        if (Registers[i][0].dictReg_radio[0].IsChecked)
                        {
                            if (Channel1Analog == "")
                            {
                                Channel1Analog = "channel 2 IN";
                                countTime = 0;
                                ButtonVisibilityAN = false;
                                EnableEditGridAN2Glob = true;
                            }
                        }
                        else
                        {
                            if (Channel1Analog == "")
                            {
                                Channel1Analog = "channel 2 OUT";
                                countTime = 0;
                                ButtonVisibilityAN = true;
                                EnableEditGridAN2Glob = false;
                            }
                        }

                    }


                    // The mode registers add the unit to the name: H000F and H0010 for inputs,
                    // H000D and H000E for outputs. A refinement needs countTime above 1, so the
                    // first two such registers met after a reset only increment it. Each
                    // refinement resets it to 0.
                    if (Registers[i][0].code_register == "H000F")
                    {
                        if (countTime > 1 && Registers[i][0].GetItemSel != "")
                        {
                            if (Registers[i][0].GetItemSel.Contains("0-10"))
                            {
                                Channel0Analog = "channel 1 IN 0-10V";
                                countTime = 0;
                            }
                            else
                            {
                                Channel0Analog = "channel 1 IN 4-20mA";
                                countTime = 0;
                            }
                        }
                        else countTime++;
                    }
                    if (Registers[i][0].code_register == "H000D")
                    {
                        if (countTime > 1 && Registers[i][0].GetItemSel != "")
                        {
                            if (Registers[i][0].GetItemSel.Contains("0-10"))
                            {
                                Channel0Analog = "channel 1 OUT 0-10V";
                                countTime = 0;
                            }
                            else
                            {
                                Channel0Analog = "channel 1 OUT 4-20mA";
                                countTime = 0;
                            }
                        }
                        else countTime++;
                    }
                    if (Registers[i][0].code_register == "H0010")
                    {
                        if (countTime > 1 && Registers[i][0].GetItemSel != "")
                        {
                            if (Registers[i][0].GetItemSel != null)
                                if (Registers[i][0].GetItemSel.Contains("0-10"))
                                {
                                    Channel1Analog = "channel 2 IN 0-10V";
                                    countTime = 0;
                                }
                                else
                                {
                                    Channel1Analog = "channel 2 IN 4-20mA";
                                    countTime = 0;
                                }
                        }
                        else countTime++;
                    }
                    if (Registers[i][0].code_register == "H000E")
                    {
                        if (countTime > 1 && Registers[i][0].GetItemSel != "")
                        {
                            if (Registers[i][0].GetItemSel.Contains("0-10"))
                            {
                                Channel1Analog = "channel 2 OUT 0-10V";
                                countTime = 0;
                            }
                            else
                            {
                                Channel1Analog = "channel 2 OUT 4-20mA";
                                countTime = 0;
                            }
                        }
                        else countTime++;
                    }

                }
            }
            // The names are pushed to the grid even when they are still empty.
            statusGridAN.Ch0Name = Channel0Analog;
            statusGridAN.Ch1Name = Channel1Analog;
        }

        public void showWriteRegPopup()
        {
            
            // The Factory user writes at once, and any other user gets the confirmation popup
            // first.
            if (mainViewModel.LoggedUser == "Factory")
            {
                writeRegister();
            }
            else
            {
                WriteRegPopupIsOpen = true;
            }
        }

        /// <summary>
        /// Writes all selected writable registers of the current node, then confirms, saves to
        /// EEPROM and reloads the selection. Automatic status refresh is switched off first.
        /// </summary>
        public void writeRegister()

        {
            int regToConcatenate = 0;
            int i = 0;
            Tuple<int, int> tupla;
            string nodo_sel = "";
            Configuratore_XC3.Model.Common.Class_utility utility = new Configuratore_XC3.Model.Common.Class_utility();
            List<string> registri = new List<string>();
            Dictionary<string, int> registersList = new Dictionary<string, int>();
            Dictionary<string, string> concatenatedValue = new Dictionary<string, string>();
            string valoreUsato = "";

            int z = 0;

            WriteRegPopupIsOpen = false;
            writeFeedback = "";

            AutoRefreshStatus = false;

            try
            {

                z = 0;

                // For each board, two register codes are written as packed analog words through
                // multipleWriteAn, and only when Channel0Analog has the matching direction.
                // registersList maps each code to its index in Registers.
                if (Registers[0][0].board_name == "ME3-C000-AL")
                {
                    
                    if (Channel0Analog.Contains("IN"))
                    {

                        registri.Add("H0010");
                        registri.Add("H000F");
                        registersList = utility.searchRegisters(registri, Registers);
                    }
                }

                if (Registers[0][0].board_name == "ME3-D000-AL")
                {
                 
                    if (Channel0Analog.Contains("IN"))
                    {

                        registri.Add("H0010");
                        registri.Add("H000F");
                        registersList = utility.searchRegisters(registri, Registers);
                    }
                }

                if (Registers[0][0].board_name == "ME3-E000-AL")
                      {
                    
                    if (Channel0Analog.Contains("IN"))
                    {

                        registri.Add("H0022");
                        registri.Add("H0023");
                        registersList = utility.searchRegisters(registri, Registers);
                    }
                }

                if (Registers[0][0].board_name == "ME3-00Z0-AL")
                {
                    if (Channel0Analog.Contains("IN"))
                    {

                        registri.Add("H0022");
                        registri.Add("H0023");
                        registersList = utility.searchRegisters(registri, Registers);
                    }
                }

                if (Registers[0][0].board_name == "ME3-00K0-AL")
                {
                    if (Channel0Analog.Contains("IN"))
                    {

                        registri.Add("H0020");
                        registri.Add("H0021");
                        registersList = utility.searchRegisters(registri, Registers);
                    }
                }

                if (Registers[0][0].board_name == "ME3-00V0-AL")
                {
                  
                    if (Channel0Analog.Contains("IN"))
                    {

                        registri.Add("H0020");
                        registri.Add("H0021");
                        registersList = utility.searchRegisters(registri, Registers);
                    }

                }

                if (Registers[0][0].board_name == "ME3-00Y0-AL")
                {
                    if (Channel0Analog.Contains("IN"))
                    {

                        registri.Add("H0022");
                        registri.Add("H0023");
                        registersList = utility.searchRegisters(registri, Registers);
                    }
                }


                if (Registers[0][0].board_name == "ME3-00R0-AL")
                {

                    if (Channel0Analog.Contains("OUT"))
                    {

                        registri.Add("H001A");
                        registri.Add("H001B");
                        registersList = utility.searchRegisters(registri, Registers);
                    }
                }

                if (Registers[0][0].board_name == "ME3-00U0-AL")
                {
                    if (Channel0Analog.Contains("OUT"))
                    {

                        registri.Add("H001A");
                        registri.Add("H001B");
                        registersList = utility.searchRegisters(registri, Registers);
                    }
                }

                if (Registers[0][0].board_name == "ME3-00T0-AL")
                {


                    if (Channel0Analog.Contains("OUT"))
                    {
                        registri.Add("H0018");
                        registri.Add("H0019");
                        registersList = utility.searchRegisters(registri, Registers);
                    }
                }

                // key runs up to Count inclusive so that one pass is left for the finishing block
                // when z reaches Count. z can advance by a whole group in one pass.
                for (int key = 0; key <= Registers.Count; key++)
                {
                    if ((z) == Registers.Count)
                    {
                        z = 0;
                        // error_writing_found is set by singleWrite when a value is rejected.
                        if (!error_writing_found)
                        {
                            writeFeedback = "The node's parameters have been succesfully overwritten";
                            logger.Debug("Registers succesfully overwritten");
                            StartTimerResetWriteRegResult();
                        }
                        else
                        {
                            writeFeedback = "Error writing on the node";
                            logger.Debug("ERROR: Write to register has failed");
                            StartTimerResetWriteRegResult();
                        }

                        // CPU parameters are not sent one by one. The whole dict_param_CPU goes in
                        // one call here, before ConfirmWrite and the EEPROM save.
                        if (nodo_sel == "0")
                            serialCommunication.writeParam_CPU(CPU, dict_param_CPU, EnableLog);

                        serialCommunication.ConfirmWrite();
                        System.Threading.Thread.Sleep(100);

                        SaveToEEPROM();

                        handle_selection_tree();

                        return;
                    }

                    if (z < Registers.Count)
                    {
                        if (Registers[z][0].IsSelected)
                        {
                            if (Registers[z][0].operation_type == "W")
                            {
                                try
                                {
                                    // The node number is the part after the first '_' in the
                                    // object name. A name without it falls back to "0", the CPU.
                                    nodo_sel = _selected_object.GetType().GetProperty("Name").GetValue(_selected_object).ToString().Split('_')[1];
                                }
                                catch (Exception)
                                {
                                    nodo_sel = "0";
                                }

                             

                                tupla = utility.conta_rec(z, Registers);
                                regToConcatenate = tupla.Item1;
                                i = tupla.Item2;

                                // The group starting at H0015 counts one register less, so a
                                // two-register group then goes through singleWrite, which handles
                                // H0015 itself.
                                if (Registers[z][0].code_register == "H0015")
                                    i--;

                                if (nodo_sel == "0" && Registers[z][0].code_register.Contains("USB"))
                                {
                                    // A return of 1 leaves the loop. The finishing block with the
                                    // EEPROM save is then skipped, and only the ConfirmWrite after
                                    // the loop runs.
                                    if (WriteParamCPU(z) == 1)
                                    {
                                        break;
                                    }
                                    dict_param_CPU[Registers[z][0].rule] = Registers[z][0].value;
                                    z++;

                                }
                                else
                                {
                                    if (i <= 1)
                                    {
                                        if (!registers[z][0].onlyread)
                                        {
                                            if (!utility.check_empty(Registers[z][0].value))
                                            {
                                                System.Windows.MessageBox.Show("Warning: the value is empty");
                                            }
                                            else
                                            {
                                                singleWrite(nodo_sel, key, z);
                                            }
                                        }
                   
                                        z++;
                                    }
                                    else if (i > 1)
                                    {
                                        if (!registers[z][0].onlyread)
                                        {

                                            if (!utility.check_empty(Registers[z][0].value))
                                            {
                                                System.Windows.MessageBox.Show("Warning: the value is empty");
                                            }
                                            else

                                            {
                                                bool found = false;
                                                // The codes collected above are packed instead of
                                                // going through multipleWrite. A code is removed
                                                // once handled, so it is packed only once. The break
                                                // right after Remove is required, because changing a
                                                // Dictionary while enumerating it throws on the next
                                                // step.
                                                foreach (KeyValuePair<string, int> reg in registersList)
                                                {

                                                    if (reg.Key == Registers[z][0].code_register)
                                                    {
                                                        found = true;
                                                        concatenatedValue = multipleWriteAn(nodo_sel, key, Registers[z][0].code_register, i, reg.Value, concatenatedValue, ref z);
                                                        // Only a dictionary holding a single entry is sent,
                                                        // as the integer parsed from its bit string.
                                                        if (concatenatedValue.Count == 1)
                                                        {
                                                            foreach (KeyValuePair<string, string> reg2 in concatenatedValue)
                                                            {
                                                                serialCommunication.WriteParam(nodo_sel, reg2.Key, Convert.ToInt32(reg2.Value, 2).ToString(), EnableLog);
                                                            }
                                                        }
                                                        registersList.Remove(reg.Key);
                                                        break;
                                                    }
                                                }
                                                if (found == false)
                                                {
                                                    try
                                                    {
                                                        // Registers whose label contains "bit" send a
                                                        // '*'-joined text made of the node name, value,
                                                        // code, the previously used filter and the filter
                                                        // from two registers back. valoreUsato carries the
                                                        // filter into the next call. A filter out of range
                                                        // ends the whole write without confirming or saving.
                                                        if (Registers[z][0].label.Contains("bit"))
                                                        {
                                                            if (util.check_limits(Convert.ToDouble(Registers[z - 2][0].value), Convert.ToDouble(Registers[z - 2][0].range.Split(';')[0]), Convert.ToDouble(Registers[z - 2][0].range.Split(';')[1])))
                                                            {
                                                                SetPropertiesBoadAn(nodeSelected.Split('_')[0] + "*" + Registers[z][0].value + "*" + Registers[z][0].code_register + "*" + valoreUsato + "*" + Registers[z - 2][0].value);
                                                                valoreUsato = Registers[z - 2][0].value;
                                                            }
                                                            else
                                                            {
                                                                System.Windows.MessageBox.Show("Filter input channel out of range");
                                                                return;
                                                            }
                                                        }
                                                        else
                                                            multipleWrite(nodo_sel, key, Registers[z][0].code_register, i, ref z);
                                                    }
                                                    catch (Exception error)
                                                    {
                                                        // Any exception in a group write is shown and ends
                                                        // the loop, which skips the save.
                                                        System.Windows.MessageBox.Show(error.ToString());
                                                        break;
                                                    }

                                                }
                                            }
                                        }
                                   
                                        z++;
                                    }
                                }
                            }
                            else z++;
                        }
                        else z++;
                    }
                }

                serialCommunication.ConfirmWrite();
            }

            catch (Exception)
            {
                // After an exception, the register at z is named, and nothing is confirmed or
                // saved.
                MessageBox.Show("Error in writing phase....check configuration parameters XML file!!. Error in variable: " + Registers[z][0].description_register);

            }
        }

        private void StartTimerResetWriteRegResult()
        {
            // System.Timers.Timer fires on a thread-pool thread after 13 s. AutoReset defaults to
            // true, so the handler stops the timer to make it fire once. Each call creates its own
            // timer.
            var timer = new System.Timers.Timer();
            timer.Elapsed += new ElapsedEventHandler(delayResetWriteRegisterResult_Elapsed);
            timer.Interval = 13000;
            timer.Start();
        }

        private void delayResetWriteRegisterResult_Elapsed(object sender, ElapsedEventArgs e)
        {
            var timer = (System.Timers.Timer)sender;
            timer.Stop();
            writeFeedback = "";
        }

        /// <summary>
        /// Writes one register as decimal text. Combo values are mapped first, and other values are
        /// range-checked, converted and written. A rejected value sets error_writing_found, except
        /// for ON;OFF ranges.
        /// </summary>
        public void singleWrite(string nodo_sel, int i, int currentRegister)
        {
            if (Registers[currentRegister][0].type_control == "ComboBox")
            {
                if (Registers[currentRegister][0].label != "")
                {
                    // "ON" or the first label text become "1", and "OFF" or the second become "0".
                    // Anything else ends without writing.
                    if (Registers[currentRegister][0].value == "ON" || Registers[currentRegister][0].value == Registers[currentRegister][0].label.Split(';')[0])
                    {
                        Registers[currentRegister][0].value = "1";
                    }
                    if (Registers[currentRegister][0].value == "OFF" || Registers[currentRegister][0].value == Registers[currentRegister][0].label.Split(';')[1])
                    {
                        Registers[currentRegister][0].value = "0";
                    }

                    if (Registers[currentRegister][0].value != "0" && Registers[currentRegister][0].value != "1")
                    {
                        return;
                    }
                }
                else
                    Registers[currentRegister][0].value = Registers[currentRegister][0].GetItemSel;

                if (Registers[currentRegister][0].code_register == "H0015")
                {

                    // convertDutyCycle returns binary digits. A result of "101" also switches the
                    // register before this one to "OFF", and any other result switches it to "ON".
                    // The 13 zeros only pad, so "101" is sent as 5.
                    string duty_cycle_Value = util.convertDutyCycle(Registers[currentRegister][0].value);

                    if (duty_cycle_Value == "101")
                    {
                        Registers[currentRegister - 1][0].value = "OFF";
                    }
                    else
                    {
                        Registers[currentRegister - 1][0].value = "ON";
                    }
                    if (Registers[currentRegister - 1][0].value == "OFF")
                        duty_cycle_Value = "0000000000000" + duty_cycle_Value;
                    else
                        duty_cycle_Value = "0000000000000" + duty_cycle_Value;
                    serialCommunication.WriteParam(nodo_sel, Registers[currentRegister][0].code_register, Convert.ToInt32(duty_cycle_Value, 2).ToString(), EnableLog);

                }
                else
                {
                    // Other combo registers are sent with their text as it is.
                    serialCommunication.WriteParam(nodo_sel, Registers[currentRegister][0].code_register, Registers[currentRegister][0].value, EnableLog);

                }
            }
            else
            {
                bool ret;

                if (!Registers[currentRegister][0].value.Contains("Attivazione"))
                {
                    // Ranges starting with "ON" take the value as binary digits without a limit
                    // check, so "10" is sent as "2".
                    if (Registers[currentRegister][0].range.Split(';')[0].Contains("ON"))
                    {

                        ret = true;
                        Registers[currentRegister][0].value = Convert.ToInt32(Registers[currentRegister][0].value, 2).ToString();

                    }
                    else
                    {
                        if (Registers[currentRegister][0].convert == "YES")
                        {

                            bool isNumeric = util.isNumber(Registers[currentRegister][0].value);
                            if (!isNumeric)
                            {
                                System.Windows.MessageBox.Show("Warning: Value is not a number!!");
                                return;

                            }
                            ret = util.check_limits(Convert.ToDouble(Registers[currentRegister][0].value), Convert.ToDouble(Registers[currentRegister][0].range.Split(';')[0]), Convert.ToDouble(Registers[currentRegister][0].range.Split(';')[1]));
                        }
                        else
                        {
                            bool isNumeric = util.isNumber(Registers[currentRegister][0].value);
                            if (!isNumeric)
                            {
                                System.Windows.MessageBox.Show("Warning: Value is not a number!!");
                                return;
                            }
                            ret = util.check_limits(Convert.ToDouble(Registers[currentRegister][0].value), Convert.ToDouble(Registers[currentRegister][0].range.Split(';')[0]), Convert.ToDouble(Registers[currentRegister][0].range.Split(';')[1]));
                        }
                    }
                    if (ret)
                    {
                        if (Registers[currentRegister][0].convert == "YES")
                        {
                            // Scaling: 10 * 3300 / 36300 * 1240.909... rounds to 1128. Math.Round
                            // without a mode rounds halves to even.
                            double tmp_d = Math.Round((Convert.ToDouble(Registers[currentRegister][0].value) * 3300.0 / 36300.0) * 1240.909090909091, 2);
                            Registers[currentRegister][0].value = Math.Round(tmp_d, 0).ToString();
                            Int32.Parse(Registers[currentRegister][0].value, System.Globalization.NumberStyles.HexNumber).ToString();
                        }

                        serialCommunication.WriteParam(nodo_sel, Registers[currentRegister][0].code_register, Registers[currentRegister][0].value, EnableLog);
                    }
                    else
                    {
                        // Ranges containing "ON;OFF" fail silently and do not mark the write as
                        // failed.
                        if (!Registers[currentRegister][0].range.Contains("ON;OFF"))
                        {
                            System.Windows.MessageBox.Show("Warning....Value not correct in " + Registers[currentRegister][0].description_register);
                            error_writing_found = true;
                        }
                    }

                }
                else
                {
                    if (Registers[currentRegister][0].range.Contains("CHECK"))
                    {

                        string valueTmp = "";
                        // Prepending makes the first checkbox the least significant digit, so
                        // [checked, unchecked, unchecked] gives "001", sent as 1. This is the
                        // opposite of the order multipleWrite uses.
                        foreach (CheckedListItem<string> chb in Registers[currentRegister][0].dictReg_chk)
                        {
                            if (chb.IsChecked)
                                valueTmp = "1" + valueTmp;
                            else
                                valueTmp = "0" + valueTmp;
                        }

                        ret = true;
                        Registers[currentRegister][0].value = valueTmp;
                    }
                    else
                    {
                        if (Registers[currentRegister][0].convert == "YES")
                            ret = util.check_limits(Convert.ToDouble(Registers[currentRegister][0].value), Convert.ToDouble(Registers[currentRegister][0].range.Split(';')[0]), Convert.ToDouble(Registers[currentRegister][0].range.Split(';')[1]));
                        else
                            ret = util.check_limits(Convert.ToDouble(Registers[currentRegister][0].value), Convert.ToDouble(Registers[currentRegister][0].range.Split(';')[0]), Convert.ToDouble(Registers[currentRegister][0].range.Split(';')[1]));
                    }

                    if (ret)
                    {
                        if (Registers[currentRegister][0].convert == "YES")
                        {
                            double tmp_d = Math.Round((Convert.ToDouble(Registers[currentRegister][0].value) * 3300.0 / 36300.0) * 1240.909090909091, 2);
                            Registers[currentRegister][0].value = Math.Round(tmp_d, 0).ToString();
                            Int32.Parse(Registers[currentRegister][0].value, System.Globalization.NumberStyles.HexNumber).ToString();
                            serialCommunication.WriteParam(nodo_sel, Registers[currentRegister][0].code_register, Registers[currentRegister][0].value, EnableLog);
                        }
                        else
                        {
                            // Without conversion the value is read as binary digits, and anything
                            // else throws FormatException.
                            int tmp_d = Convert.ToInt32(Registers[currentRegister][0].value, 2);
                            serialCommunication.WriteParam(nodo_sel, Registers[currentRegister][0].code_register, tmp_d.ToString(), EnableLog);
                        }
                    }
                }
            }
        }

        #endregion
    }
}
