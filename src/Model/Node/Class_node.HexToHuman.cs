/*
 * Reads node registers over the serial command interface and turns hex register values into
 * display state on Register rows; the hex values are held in a dictionary keyed by register code.
 * ReadRegAnalog fills the shared node_info array from four consecutive registers starting at
 * Offset, which RegsToread sets beforehand. SingleHexToHuman decodes one row, and
 * MultipleHexToHuman decodes a group of rows that share one register. Both return the updated
 * collection with the index of the next row, so a caller walks the collection by feeding the
 * returned index back in. GetIntegerFromBinaryString supplies two's-complement decoding for ranges
 * that allow negative values.
 */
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
        /// <summary>
        /// For each of four registers, sends a RegRead for node index_node and register i + Offset,
        /// then a StatusRead. The StatusRead reply is parsed at fixed character positions: one type
        /// digit, then four four-digit hex fields each preceded by one separator character. Entries
        /// are updated only when the type digit is 6, so other replies leave node_info[i] as it
        /// was. Any failure, such as a short reply or a non-hex character, abandons the loop and
        /// returns null rather than a partly filled array.
        /// </summary>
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
                        node_info[i].NodeIdx = Convert.ToInt32(idx_hex_servonode, 16);
                    }
                }
                return node_info;
            }
            catch (Exception)
            {
                return (null);
            }
        }

        /// <summary>
        /// Sets the base register that ReadRegAnalog adds to its loop index, so it must be called
        /// before ReadRegAnalog; only offs is kept.
        /// </summary>
        public void RegsToread(int offs, int len)
        {
            Offset = offs;
        }


        /// <summary>
        /// Decodes the row at SelectedIndex according to its range keyword. "ON" maps each bit to
        /// an image path, "CHECK" sets checkboxes, "RADIO" sets a radio button, and anything else
        /// becomes a text value. Every branch advances SelectedIndex by exactly one, so the
        /// returned index points at the next row. A row whose first list_value is empty falls
        /// through to the value branch even when its range names a keyword.
        /// </summary>
        public Tuple<ObservableCollection<List<Register>>, int> SingleHexToHuman(ObservableCollection<List<Register>> Registers, Dictionary<string, string> dict_readRegs, int SelectedIndex)
        {
            Class_utility cu = new Class_utility();

            // Binary BITS_PARTIZIONATI
            if (Registers[SelectedIndex][0].range.Contains("ON") && Registers[SelectedIndex][0].list_value[0] != "") // 1. numero di bit nel registro
            {
                string binary_b = "";
                try
                {
                    // A missing register code or a non-hex value is swallowed here and leaves
                    // binary_b empty before it is formatted.
                    binary_b = Convert.ToString(Convert.ToInt32(dict_readRegs[Registers[SelectedIndex][0].code_register], 16), 2);   // hex to bin
                }
                catch (Exception) { }

                // 1. Formatto a 8-bit, tolgo x bit
                if (Registers[SelectedIndex][0].format != null && Registers[SelectedIndex][0].format != "")
                    binary_b = cu.format_binary8(binary_b);
                else
                    binary_b = cu.format_binary(binary_b);
                // Splitting on the capturing group "(0|1)" returns each digit as its own element
                // between empty strings. Dropping the empties leaves one string per bit, most
                // significant first: "0101" becomes ["0","1","0","1"].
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
                // listreg holds the row's bit labels; label i is paired with element i of the
                // unreversed array, so the first label matches the leftmost formatted digit.
                List<String> listreg = cu.get_list_keys(Registers, SelectedIndex);

                for (int i = 0; i <= listreg.Count() - 1; i++)
                {
                    // Labels containing "spare" keep whatever image they already had.
                    if (!listreg[i].Contains("spare"))
                    {
                        if (binary_b_array[i] == "1" && binary_b_array[i] != null)
                        {
                            // A set bit shows 0.png for the status-style labels Node OK, Node Runn
                            // and INPUT, and 1.png for the rest; a clear bit shows 2.png.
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
                
                // Unlike the ON branch, an empty format string still selects format_binary8 here;
                // only null selects format_binary.
                if (Registers[SelectedIndex][0].format != null)
                    binary_b = cu.format_binary8(binary_b);
                else
                    binary_b = cu.format_binary(binary_b);

                string[] binary_b_array;
                binary_b_array = System.Text.RegularExpressions.Regex.Split(binary_b, "(0|1)").Where(p => !string.IsNullOrEmpty(p)).ToArray();
                // Reversing puts the least significant bit at index 0, so checkbox i follows bit
                // i. For a formatted string ending in "101", boxes 0 and 2 are checked and box 1
                // is cleared.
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
                // The number of checkboxes, not the register width, sets how many bits are
                // applied.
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
                // The radio button is checked only when the whole formatted string equals "1"; any
                // other string clears it.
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
                // "YES" scales the raw reading as value × 3.3 / 4095 × 11, rounded to two
                // decimals: hex "0800" (2048) gives 18.15. Unlike the other branches, a register
                // code missing from dict_readRegs throws KeyNotFoundException out of this method.
                if (Registers[SelectedIndex][0].convert.Contains("YES"))
                {
                    int i = int.Parse(dict_readRegs[Registers[SelectedIndex][0].code_register], NumberStyles.HexNumber);
                    double j = Math.Round((Convert.ToDouble(i) * 3.3 / 4095 * 11), 2);
                    Registers[SelectedIndex][0].value = j.ToString();
                    SelectedIndex++;
                }
                else
                {
                    // Row 0 is not decoded from a register; it shows the board name as both its
                    // text and its selection.
                    if (SelectedIndex != 0)
                    {
                        // When the register was not read, the row keeps its previous value but the
                        // index still advances.
                        if (dict_readRegs.ContainsKey(Registers[SelectedIndex][0].code_register))
                        {
                            // A range containing "-" is treated as signed 16-bit: "FFD7" becomes
                            // 1111111111010111, which GetIntegerFromBinaryString sign-extends to
                            // -41. Otherwise the hex is shown as an unsigned decimal.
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

            return Tuple.Create(Registers, SelectedIndex);
        }

        /// <summary>
        /// Shows the value of a register that several rows share (the inverse of multipleWrite and multipleWriteAn):
        /// each row takes its field of the register, starting at bit "splitting"
        /// </summary>
        public Tuple<ObservableCollection<List<Register>>, int> MultipleHexToHuman(int key, ObservableCollection<List<Register>> Registers, int SelectedIndex, Dictionary<string, string> dict_readRegs, int count_register, int count, string valueFilterGlobalDO)
        {
            Class_utility cu = new Class_utility();
            // The register is looked up once, through the group's first row. An absent code yields
            // 0, so every row of the group decodes the all-zero pattern instead of throwing.
            int first = SelectedIndex;
            int regValue = 0;
            if (dict_readRegs.ContainsKey(Registers[first][0].code_register))
                regValue = int.Parse(dict_readRegs[Registers[first][0].code_register], NumberStyles.HexNumber);
            // Only the low 16 bits are kept. The substring arithmetic below treats this string as
            // 16 characters with bit 15 at position 0, so a field of width w starting at bit lsb
            // begins at character 16 - lsb - w.
            string binary = cu.format_binary(Convert.ToString(regValue & 0xFFFF, 2));

            // Walks count_register rows from first and stops early at the end of the collection;
            // the returned index is the row after the group.
            for (; SelectedIndex < first + count_register && SelectedIndex < Registers.Count; SelectedIndex++)
            {
                Register row = Registers[SelectedIndex][0];
                int lsb = 0;
                // A splitting that does not parse as an integer leaves lsb at 0.
                int.TryParse(row.splitting, out lsb);
                // item collects text for selection-style rows and is copied to value and
                // GetItemSel at the end. For labels containing "bit", bit 14 wins over bit 13:
                // 0x6000 gives "16 bit", 0x2000 gives "12 bit", and neither gives "8 bit". Other
                // labelled rows take the first ';'-separated label when bit lsb is set and the
                // second when it is clear.
                string item = null;

                if (row.range.Contains("CHECK"))
                {
                    // Checkbox i reads bit lsb + i, and a RADIO row reads bit lsb alone.
                    for (int i = 0; i < row.dictReg_chk.Count; i++)
                        row.dictReg_chk[i].IsChecked = ((regValue >> (lsb + i)) & 1) == 1;
                }
                else if (row.range.Contains("RADIO"))
                    row.dictReg_radio[0].IsChecked = ((regValue >> lsb) & 1) == 1;
                else if (row.label != null && row.label.Contains("bit"))
                    item = (regValue & 0x4000) != 0 ? "16 bit" : (regValue & 0x2000) != 0 ? "12 bit" : "8 bit";
                else if (row.label != null && row.label != "")
                    row.value = row.label.Split(';')[((regValue >> lsb) & 1) == 1 ? 0 : 1];
                else if (row.maintenance == "YES" && row.list_value[0] != "")
                {
                    // Each row of a maintenance group is one channel, numbered from the group's
                    // first row. Bit channel + 8 enables the channel and bit channel gives its
                    // state. For channel 2, 0x0404 sets bits 10 and 2, giving "Safe ON"; with
                    // 0x0004, bit 10 is clear, giving "Disable".
                    int channel = SelectedIndex - first;
                    item = ((regValue >> (channel + 8)) & 1) == 0 ? "Disable" : ((regValue >> channel) & 1) == 1 ? "Safe ON" : "Safe OFF";
                }
                else if (row.list_value[0] != "")
                {
                    // The field is 4 bits wide when cntInterno is 3 and 3 bits when it is 1.
                    // Otherwise the width is the bit length of the highest list index: five
                    // non-null entries give index 4, "100", width 3.
                    int width = row.cntInterno == 3 ? 4 : row.cntInterno == 1 ? 3 : Convert.ToString(row.list_value.Count(v => v != null) - 1, 2).Length;
                    // With lsb 4 and width 3 the substring starts at character 9 and covers bits 6
                    // down to 4.
                    string field = binary.Substring(16 - lsb - width, width);
                    // For cntInterno 3 the four bits go through convertBinaryActivationTimeToIndex
                    // instead of being read as a plain binary index.
                    int index = row.cntInterno == 3 ? Convert.ToInt32(cu.convertBinaryActivationTimeToIndex(field)) : Convert.ToInt32(field, 2);
                    item = row.list_value[index];
                }
                else if (row.convert == "YES")
                    row.value = Math.Round(Convert.ToDouble(regValue) * 3.3 / 4095 * 11, 2).ToString();
                else
                {
                    // The field width is the bit length of the absolute last value in range:
                    // "0;100" gives 100, "1100100", width 7.
                    int width = Convert.ToString(Convert.ToInt32(Math.Abs(Convert.ToDouble(row.range.Split(';').Last()))), 2).Length;
                    // The field covers characters 16 - lsb - width to 15 - lsb, that is bits lsb +
                    // width - 1 down to lsb. Its result is handled as a decimal number string. For
                    // a signed range it is re-encoded in binary and sign-extended at width bits,
                    // so 200 at width 8 ("11001000") becomes -56.
                    string field = cu.getValueFromBinary(binary, 16 - lsb - width, 15 - lsb);
                    row.value = row.range.Contains("-") ? GetIntegerFromBinaryString(Convert.ToString(Convert.ToInt32(field), 2), width).ToString() : field;
                }

                // Selection-style rows get the decoded text in both value and GetItemSel, so the
                // shown selection matches the text.
                if (item != null)
                {
                    row.value = item;
                    row.GetItemSel = item;
                }
            }

            return Tuple.Create(Registers, SelectedIndex);
        }

        /// <summary>
        /// Get a signed integer from a binary string
        /// </summary>
        /// <param name="binary">the binary string (eg. "11111111111111111111111111010111")</param>
        /// <param name="bitCount">the number of bits. If it matches the length of the string, we have a two's complement number (negative)</param>
        /// <returns>Int32</returns>

        private static int GetIntegerFromBinaryString(string binary, int bitCount)
        {
            // Convert.ToString(x, 2) drops leading zeros, so only a string of exactly bitCount
            // digits can carry a set sign bit. Padding that string with '1' to 32 digits
            // sign-extends it. Shorter strings, or ones starting with '0', are read as positive.
            if (binary.Length == bitCount && binary[0] == '1')
                return System.Convert.ToInt32(binary.PadLeft(32, '1'), 2);
            return System.Convert.ToInt32(binary, 2);
        }
    }
}
