/*
 * Reads a CPU's parameters over the serial link and writes them into the first register of each
 * selected row whose code is "USB", then returns the same collection. Most values come from the
 * dictionary returned by ReadParam_CPU, looked up by each register's rule. Hardware version,
 * firmware version and timeout are read instead from a separate register read, the version string
 * and the caller's dict_readRegs map. Rows that are unselected or not "USB" are left untouched.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text.RegularExpressions;
using Configuratore_XC3.ViewModel;

namespace GenericNet.Model.Node
{
    public partial class Class_node
    {
        /// <summary>
        /// Registers is dynamic, so its members are bound at runtime and the object must convert to
        /// ObservableCollection&lt;List&lt;Register&gt;&gt; on return. Only element [0] of each
        /// inner list is read or written.
        /// </summary>
        public ObservableCollection<List<Register>> ReadParamCPU(dynamic Registers, Model.Serial_communication.serial_communication sc, Class_CPU CPU, bool check_log, Dictionary<string, string> dict_readRegs, string Type_node)
        {
            Dictionary<string, string> dict = sc.ReadParam_CPU(CPU, check_log);
            Tuple<string, string> tup;
            Configuratore_XC3.Model.Common.Class_utility util = new Configuratore_XC3.Model.Common.Class_utility();

            // SWdip units depend on this static CPU type; Type_node is used only by
            // SpeedFromRange.
            string Type = Configuratore_XC3.Model.Cpu.Type;

            int i = 0;
            // n only counts passes. i is the index actually used, and each pass advances it by
            // exactly one, either at the end of the body or just before the continue in the SWrot1
            // branch.
            for (int n = 0; n < Registers.Count; n++)
            {
                if (i == -1) i = 0;
                if (Registers[i][0].IsSelected)
                {
                    if (Registers[i][0].code_register == "USB")
                    {
                        if (Registers[i][0].splitting == "Board_SN_number")
                        {
                            Registers[i][0].value = dict["Board_SN_number"];
                        }
                        else if (Registers[i][0].description_register == "HW version")
                        {
                            String version = sc.getVersion();
                            tup = sc.ReadParam("0", "H0009", check_log);
                            Registers[i][0].value = tup.Item1;
                            String brevision = Convert.ToString(Convert.ToInt32(Registers[i][0].value, 16), 2);
                            brevision = util.format_binary(brevision);
                            // Splitting on a capturing group keeps each 0 or 1 as its own element
                            // between empty strings, so dropping the empties leaves one digit per
                            // element.
                            String[] binary_revision = Regex.Split(brevision, "(0|1)").Where(p => !string.IsNullOrEmpty(p)).ToArray();
                            // The first four digits, read back as base 2, form the version: a
                            // formatted string starting 0101 gives "5".
                            String HWvers = binary_revision[0] + binary_revision[1] + binary_revision[2] + binary_revision[3];
                            Registers[i][0].value = Convert.ToInt32(HWvers, 2).ToString();
                        }
                        else if (Registers[i][0].description_register == "FW version")
                        {
                            String version = sc.getVersion();
                            // Takes the fourth space-separated piece after the first colon. A
                            // space right after the colon yields an empty first piece, so "FW: v 1
                            // 2.3" gives "2.3".
                            Registers[i][0].value = version.Split(':')[1].Split(' ')[3];
                        }
                        else if (Registers[i][0].description_register == "Timeout")
                        {
                            String value_reg_timeout = dict_readRegs["H000B"];
                            string binary_timeout = Convert.ToString(Convert.ToInt32(value_reg_timeout, 16), 2);
                            // Reversing puts the rightmost digit at index 0, so index 4 is the
                            // fifth digit from the right. For example, hex "10" is 16, binary
                            // 10000, and that digit is 1, which clears the checkbox.
                            String[] binary_value_reg_timeout = Regex.Split(util.format_binary8(binary_timeout), "(0|1)").Where(p => !string.IsNullOrEmpty(p)).Reverse().ToArray();
                            if (binary_value_reg_timeout[4] == "0")
                            {
                                Registers[i][0].dictReg_chk[0].IsChecked = true;
                            }
                            else
                            {
                                Registers[i][0].dictReg_chk[0].IsChecked = false;
                            }
                        }
                        else if (Registers[i][0].rule != "")
                        {
                            if (Registers[i][0].rule == "SWrot1")
                            {
                                // The strings are concatenated with the tens value first, so "1"
                                // and "5" give "15".
                                Registers[i][0].value = dict["SWrot10"] + dict[Registers[i][0].rule]; i++;
                                continue;
                            }

                            if (Registers[i][0].rule == "SWdip")
                            {
                                Registers[i][0].GetItemSel = dict["SWdip"];
                                if (Type.ToUpper().Contains("DEVICENET") || Type.ToUpper().Contains("CANOPEN"))
                                {
                                    if (dict["SWdip"] == "1")
                                    {
                                        Registers[i][0].unit = "Mbit/s";
                                    }
                                    else
                                    {
                                        Registers[i][0].unit = "Kbit/s";
                                    }
                                }

                                if (Type.ToUpper().Contains("PROFIBUS"))
                                {
                                    // For Profibus only these listed rates are in Mbit/s.
                                    if (dict["SWdip"] == "1.5" || dict["SWdip"] == "3" || dict["SWdip"] == "6" || dict["SWdip"] == "12" || dict["SWdip"] == "31.25" || dict["SWdip"] == "45.45")
                                    {
                                        Registers[i][0].unit = "Mbit/s";
                                    }
                                    else
                                    {
                                        Registers[i][0].unit = "Kbit/s";
                                    }
                                }
                                // This runs after the bus-type checks, so N.A. or Auto ends with
                                // no unit whatever the type.
                                if (dict["SWdip"] == "N.A." || dict["SWdip"] == "Auto")
                                {
                                    Registers[i][0].unit = "";
                                }
                            }
                            else if (Registers[i][0].list_value[0] != "")
                            {
                                // A non-empty first list entry marks a choice-list register, so
                                // the raw value is mapped through SpeedFromRange and set as the
                                // selected item.
                                string value = util.SpeedFromRange(dict[Registers[i][0].rule], Type_node);
                                Registers[i][0].GetItemSel = value;
                            }
                            else
                            {
                                // Each dict lookup throws KeyNotFoundException if ReadParam_CPU
                                // returned no entry for the rule.
                                Registers[i][0].value = dict[Registers[i][0].rule];
                            }
                        }
                        else
                        {
                            // USB registers with no rule and no handled description are blanked.
                            Registers[i][0].value = "";
                        }
                    }
                }
                i++;
            }
            return Registers;

        }
    }
}
