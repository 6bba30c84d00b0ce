using Configuratore_XC3.Model.Common;
using Configuratore_XC3.ViewModel;
using GenericNet.Model.Network;
using GenericNet.Model.Serial_communication;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;

namespace GenericNet.Model.Node
{
    public partial class Class_node
    {
        public StrNodoRegValues[] ReadRegAnalog(serial_communication sc, Class_network net, int index_node)
        {
            string result = "";
            string strtosend = "";
            string idx_hex_servonode = "";
            string idx_hex_myreg = "";
            int typestatus = 0;
            //network node
            try
            {
                for (int i = 0; i < 4; i++)
                {
                    idx_hex_servonode = sc.Str4Hex(index_node);
                    idx_hex_myreg = sc.Str4Hex(i + Offset);
                    strtosend = "5 " + idx_hex_servonode + " " + idx_hex_myreg + " : RegRead"; //"5 0001 0030 : RegRead
                    result = sc.send_cmd(strtosend);        //send command to serial port
                    strtosend = "6 : StatusRead";
                    result = sc.send_cmd(strtosend);
                    typestatus = Convert.ToInt16(result.Substring(0, 1), 16);
                    if (typestatus == 6)
                    {
                        node_info[i].status = Convert.ToInt16(result.Substring(2, 4), 16);
                        node_info[i].Add = Convert.ToInt16(result.Substring(7, 4), 16);
                        node_info[i].RegN = Convert.ToInt16(result.Substring(12, 4), 16);
                        node_info[i].RegVal = Convert.ToInt16(result.Substring(17, 4), 16);
                        node_info[i].NodeIdx = Convert.ToInt32(idx_hex_servonode);
                    }
                }
                return node_info;
            }
            catch (Exception)
            {
                return (null);
            }
        }

        public void RegsToread(int offs, int len)
        {
            Offset = offs;
        }


        public Tuple<ObservableCollection<List<Register>>, int> SingleHexToHuman(ObservableCollection<List<Register>> Registers, Dictionary<string, string> dict_readRegs, int SelectedIndex)
        {
            Class_utility cu = new Class_utility();

            // Binary BITS_PARTIZIONATI
            if (Registers[SelectedIndex][0].range.Contains("ON") && Registers[SelectedIndex][0].list_value[0] != "") // 1. numero di bit nel registro
            {
                string binary_b = "";
                try
                {
                    binary_b = Convert.ToString(Convert.ToInt32(dict_readRegs[Registers[SelectedIndex][0].code_register], 16), 2);   // hex to bin
                }
                catch (Exception) { }

                // 1. Formatto a 8-bit, tolgo x bit
                if (Registers[SelectedIndex][0].format != null && Registers[SelectedIndex][0].format != "")
                    binary_b = cu.format_binary8(binary_b);
                else
                    binary_b = cu.format_binary(binary_b);
                string[] binary_b_array = System.Text.RegularExpressions.Regex.Split(binary_b, "(0|1)").Where(p => !string.IsNullOrEmpty(p)).ToArray();
                // 2. Splitting registro
                string[] range_splitted = Registers[SelectedIndex][0].splitting.Split(';');
                // 3. new array to match visible bits
                string[] binary_c = new string[15];
                int j = 0;
                // if there is range on register, we need to check which bits are to be shown (e.g. bit(0;1)) - only 0,1,2
                if (Registers[SelectedIndex][0].convert == "NO")
                {
                    for (int i = 0; i < range_splitted.Count(); i++)
                    {
                        binary_c[j] = binary_b_array[i];
                        j++;
                    }
                }
                else
                {
                    for (int i = binary_b_array.Count() - 1; i >= range_splitted.Count(); i--)
                    {
                        binary_c[j] = binary_b_array[i];
                        j++;
                    }
                    
                }
                List<String> listreg = cu.get_list_keys(Registers, SelectedIndex);
                int registerSize = 0;
                registerSize = listreg.Count() + (16 - listreg.Count());

                for (int i = 0; i <= listreg.Count() - 1; i++)
                {
                    if (!listreg[i].Contains("spare"))
                    {
                        if (binary_b_array[i] == "1" && binary_b_array[i] != null)
                        {
                            if (listreg[i].Contains("Node OK") || listreg[i].Contains("Node Runn") || listreg[i].Contains("INPUT"))
                                Registers[SelectedIndex][0].dictReg[listreg[i]] = (GenericUtility.getCurrentPath() + "\\Images\\0.png");
                            else
                                Registers[SelectedIndex][0].dictReg[listreg[i]] = (GenericUtility.getCurrentPath() + "\\Images\\1.png");
                        }
                        else if (binary_b_array[i] != null)
                        {
                            if (listreg[i].Contains("Node OK") || listreg[i].Contains("Node Runn"))
                                Registers[SelectedIndex][0].dictReg[listreg[i]] = (GenericUtility.getCurrentPath() + "\\Images\\2.png");
                            else
                                Registers[SelectedIndex][0].dictReg[listreg[i]] = (GenericUtility.getCurrentPath() + "\\Images\\2.png");
                        }
                    }
                }

                SelectedIndex++;
            }

            else if (Registers[SelectedIndex][0].range.Contains("CHECK") && Registers[SelectedIndex][0].list_value[0] != "") // 1. numero di bit nel registro
            {
                string binary_b = "";
                try
                {
                    binary_b = Convert.ToString(Convert.ToInt32(dict_readRegs[Registers[SelectedIndex][0].code_register], 16), 2);   // hex to bin
                }
                catch (Exception) { }
                
                if (Registers[SelectedIndex][0].format != null)
                    binary_b = cu.format_binary8(binary_b);
                else
                    binary_b = cu.format_binary(binary_b);

                string[] binary_b_array;
                binary_b_array = System.Text.RegularExpressions.Regex.Split(binary_b, "(0|1)").Where(p => !string.IsNullOrEmpty(p)).ToArray();
                binary_b_array = binary_b_array.Reverse().ToArray();
                // 2. Splitting registro
                string[] range_splitted = Registers[SelectedIndex][0].splitting.Split(';');
                // 3. new array to match visible bits
                string[] binary_c = new string[15];
                int j = 0;
                // if there is range on register, we need to check which bits are to be shown (e.g. bit(0;1)) - only 0,1,2
                if (Registers[SelectedIndex][0].convert == "NO")
                {
                    for (int i = 0; i < range_splitted.Count(); i++)
                    {
                        binary_c[j] = binary_b_array[i];
                        j++;
                    }
                }
                else
                {
                    for (int i = binary_b_array.Count() - 1; i >= range_splitted.Count(); i--)
                    {
                        binary_c[j] = binary_b_array[i];
                        j++;
                    }

                }
                int bit_size = Registers[SelectedIndex][0].dictReg_chk.Count;
                if (bit_size != 0)
                {
                    for (int i = 0; i < bit_size; i++)
                    {
                        if (binary_b_array[i] == "1" && binary_b_array[i] != null)
                        {
                            Registers[SelectedIndex][0].dictReg_chk[i].IsChecked = true;
                        }
                        else if (binary_b_array[i] != null)
                        {
                            Registers[SelectedIndex][0].dictReg_chk[i].IsChecked = false;
                        }
                    }
                }
                SelectedIndex++;
            }

            else if (Registers[SelectedIndex][0].range.Contains("RADIO") && Registers[SelectedIndex][0].list_value[0] != "") // 1. numero di bit nel registro
            {
                string binary_b = "";
                try
                {
                    binary_b = Convert.ToString(Convert.ToInt32(dict_readRegs[Registers[SelectedIndex][0].code_register], 16), 2);   // hex to bin
                }
                catch (Exception) { }

                if (Registers[SelectedIndex][0].format != null)
                    binary_b = cu.format_binary8(binary_b);
                else
                    binary_b = cu.format_binary(binary_b);
                if (binary_b == "1" && binary_b != null)
                {
                    Registers[SelectedIndex][0].dictReg_radio[0].IsChecked = true;
                }
                else if (binary_b != null)
                {
                    Registers[SelectedIndex][0].dictReg_radio[0].IsChecked = false;
                }
                SelectedIndex++;
            }

            else
            {
                if (Registers[SelectedIndex][0].convert.Contains("YES"))
                {
                    int i = int.Parse(dict_readRegs[Registers[SelectedIndex][0].code_register], NumberStyles.HexNumber);
                    double j = Math.Round((Convert.ToDouble(i) * 3.3 / 4095 * 11), 2);
                    Registers[SelectedIndex][0].value = j.ToString();
                    SelectedIndex++;
                }
                else
                {
                    if (SelectedIndex != 0)
                    {
                        if (dict_readRegs.ContainsKey(Registers[SelectedIndex][0].code_register))
                        {
                            if (Registers[SelectedIndex][0].range.Contains("-"))
                            {
                                string tempString = Convert.ToString(int.Parse(dict_readRegs[Registers[SelectedIndex][0].code_register], NumberStyles.HexNumber), 2);
                                Registers[SelectedIndex][0].value = GetIntegerFromBinaryString(tempString, 16).ToString();
                            }
                            else
                            {
                                Registers[SelectedIndex][0].value = int.Parse(dict_readRegs[Registers[SelectedIndex][0].code_register], NumberStyles.HexNumber).ToString();
                            }
                        }
                    }
                    else
                    {
                        Registers[0][0].value = Registers[0][0].board_name;
                        Registers[0][0].GetItemSel = Registers[0][0].board_name;
                    }

                    SelectedIndex++;

                }
            }

            Tuple<ObservableCollection<List<Register>>, int> tuple2 = Tuple.Create(Registers, SelectedIndex);

            return tuple2;
        }

        /// <summary>
        /// Get a signed integer from a binary string
        /// </summary>
        /// <param name="binary">the binary string (eg. "11111111111111111111111111010111")</param>
        /// <param name="bitCount">the number of bits. If it matches the length of the string, we have a two's complement number (negative)</param>
        /// <returns>Int32</returns>

        private static int GetIntegerFromBinaryString(string binary, int bitCount)
        {
            if (binary.Length == bitCount && binary[0] == '1')
                return System.Convert.ToInt32(binary.PadLeft(32, '1'), 2);
            return System.Convert.ToInt32(binary, 2);
        }
    }
}
