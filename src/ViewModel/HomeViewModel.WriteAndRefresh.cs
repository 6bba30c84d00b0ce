/*
 * Writes parameter values from the rows of Registers to a node over serialCommunication, reads CPU
 * parameters back into those rows, and keeps the node tree up to date. multipleWrite walks up to
 * conta rows starting at the ref index currentRegister, checks each value, and packs the values
 * into binary text. It sends that text as a decimal number through WriteParam, and most branches
 * return after a single write. WriteParamCPU only checks one row and stores it in dict_param_CPU,
 * and ReadParamCPU fills selected rows from one ReadParam_CPU dictionary. For the tree,
 * Refresh_tree starts a thread that runs GetTreeData under refreshTreeLock, and timerTree_Tick
 * shows the latest result under the same lock before starting the next refresh.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Configuratore_CX3.ViewModel;
using Configuratore_XC3.ViewModel;
using System.Windows;
using log4net;
using GenericNet.Model.Node;
using System.Diagnostics;
using System.Collections.ObjectModel;
using Configuratore_XC3.Model.Common;
using Configuratore_XC3.Model.Tree;
using GenericNet.Model.Serial_communication;
using System.Windows.Input;
using GenericNet.Model.Network;
using System.Windows.Threading;
using System.Threading;
using GenericNet.Model.XML;
using System.Dynamic;
using System.Windows.Controls;

namespace GenericNet.ViewModel
{
	public partial class HomeViewModel : ObservableObject, IPageViewModel
	{
		/// <summary>
		/// Advances currentRegister by ref, so the caller can see which row the call stopped on.
		/// The loop counter aux1 counts rows, and read-only rows still use up one of the conta
		/// turns. A call either returns right after one WriteParam in a branch, or finishes the
		/// loop and writes the accumulated config or write to the last row it visited.
		/// </summary>
		public void multipleWrite(string nodo_sel, int i, string register, int conta, ref int currentRegister)
		{
			string config = "";             // Save the nodes configuration in binary
			string loc_message1 = "";
			string write = "";              // Value written in the register
			string[] writeArray = new string[conta];
			string ParamCPU = "";
			int aux1 = 0;
			XML_library XMLLibrary = new XML_library();
			Class_utility class_utility = new Class_utility();
			string loc_message = "";
			// Holds 16 bit characters for the Safe rows: index aux1 is a row's state bit and index
			// aux1 + 8 is its enable bit, so these rows must have aux1 below 8.
			string[] check_speed = new string[16];
			for (int t = 0; t < 16; t++) check_speed[t] = "0";
			for (aux1 = 0; aux1 < conta; aux1++)
			{
				if (Registers[currentRegister][0].operation_type == "R")
				{
					currentRegister = currentRegister + 1;
					continue;
				}

				// Covers ComboBox rows outside maintenance; the label decides whether the row is a
				// single bit or an encoded value.
				if (Registers[currentRegister][0].type_control == "ComboBox" && Registers[currentRegister][0].maintenance == "NO")
				{
					// A label has the form "A;B": a value equal to B becomes "0" and a value equal
					// to A becomes "1", and any other value keeps its text.
					if (Registers[currentRegister][0].label != "")
					{
						if (Registers[currentRegister][0].value == Registers[currentRegister][0].label.Split(';')[1])
						{
							Registers[currentRegister][0].value = "0";
						}
						else if (Registers[currentRegister][0].value == Registers[currentRegister][0].label.Split(';')[0])
							Registers[currentRegister][0].value = "1";

						// Prepending places earlier rows to the right, so the first row ends up as
						// the least significant bit of write.
						write = Registers[currentRegister][0].value + write;
						if (!nodeSelected.Contains("CPU") && !Registers[currentRegister][0].code_register.Contains("H000D"))   //fare bit assignment su IN_PRG_254
						{
							write = write + Registers[currentRegister][0].value;
							config = "";
							// Read-modify-write: the cached hex content of the register is turned
							// into binary, and only the one bit owned by this row is replaced
							// before the single write and return.
							string param_val = registersValue[Registers[currentRegister][0].code_register];
							string binary_format0 = Convert.ToString(Convert.ToInt32(param_val, 16), 2).PadLeft(12, '0');
							string[] array0 = new string[16];
							// Splitting on the captured group "(0|1)" keeps the separators, so
							// after the empty strings are dropped each character becomes its own
							// array element.
							array0 = Regex.Split(class_utility.format_binary(binary_format0), "(0|1)").Where(p => !String.IsNullOrEmpty(p)).ToArray();
							for (int i1 = 0; i1 < array0.Count(); i1++)
							{
								// With 16 elements, index 15 - splitting is bit number splitting
								// counted from the right; for example, splitting "3" replaces
								// index 12.
								if (i1 == 15 - Convert.ToInt32(Registers[currentRegister][0].splitting))
								{
									array0[i1] = Registers[currentRegister][0].value;
								}
								config = config + array0[i1];
							}
							loc_message = serialCommunication.WriteParam(nodo_sel, Registers[currentRegister][0].code_register, Convert.ToInt32(config, 2).ToString(), EnableLog);
							return;
						}
						else
						{
							// On the CPU node, or for H000D, the bits are only collected in
							// config; the write happens after the loop, on the last row.
							config = write;
							currentRegister = currentRegister + 1;
							continue;
						}
					}
					else
					{
						// With no label, the selected item becomes the value, and cntInterno 1 or
						// 3 chooses the converter that produces the bits in write.
						Registers[currentRegister][0].value = Registers[currentRegister][0].GetItemSel;
						if (Registers[currentRegister][0].cntInterno == 1)
							write = class_utility.convertDutyCycle(Registers[currentRegister][0].value);
						if (Registers[currentRegister][0].cntInterno == 3)
							write = class_utility.convertActivationTime(Registers[currentRegister][0].value);

						// Except for H000D, a flag bit goes in front: "1" when the value is "ON"
						// and "0" otherwise, followed by the earlier config and this row's bits.
						if (register != "H000D")
						{
							if (Registers[currentRegister][0].value == "ON")
								config = "1" + config + write;
							else
								config = "0" + config + write;
						}
						else
						{
							config = config + write;
						}
						currentRegister = currentRegister + 1;
						continue;
					}

					loc_message = serialCommunication.WriteParam(nodo_sel, Registers[currentRegister][0].code_register, Convert.ToInt32(config, 2).ToString(), EnableLog);

					config = "";

					currentRegister = currentRegister + 1;

				}

				else if (Registers[currentRegister][0].list_value[0] != "" && Registers[currentRegister][0].label == "" && Registers[currentRegister][0].maintenance == "YES"
					&& !Registers[currentRegister][0].range.Contains("CHECK") && !Registers[currentRegister][0].range.Contains("RADIO"))
				{
					if (Registers[currentRegister][0].GetItemSel == "Safe OFF")
					{
						check_speed[aux1 + 8] = "1";
						check_speed[aux1] = "0";
					}
					else if (Registers[currentRegister][0].GetItemSel == "Safe ON")
					{
						check_speed[aux1 + 8] = "1";
						check_speed[aux1] = "1";
					}
					else if (Registers[currentRegister][0].GetItemSel == "Disable")
					{
						// "Disable" clears only the enable bit and leaves the state bit as an
						// earlier row set it.
						check_speed[aux1 + 8] = "0";
					}
					// The eighth row writes all 16 bits. Prepending makes index 0 the least
					// significant bit; for example, only row 0 on "Safe ON" sets bits 0 and 8 and
					// sends 257.
					if (aux1 == 7)
					{
						for (int i1 = 0; i1 < check_speed.Count(); i1++)
						{
							config = check_speed[i1] + config;
						}

						loc_message = serialCommunication.WriteParam(nodo_sel, Registers[currentRegister][0].code_register, Convert.ToInt32(config, 2).ToString(), EnableLog);
					}
					currentRegister = currentRegister + 1;
				}
				else if (Registers[currentRegister][0].type_control == "TextBox" && Registers[currentRegister][0].range != "" && nodo_sel == "0")   //tipica CPU
				{
					string[] writeString = new string[10];
					ParamCPU = class_utility.ToBin(Convert.ToInt32(Registers[currentRegister][0].value), 8);
					// The characters are reversed here and then prepended one by one in the loop,
					// which restores the original order, so write ends up as the row's 8-character
					// pattern.
					string[] array = Regex.Split(ParamCPU, "(0|1)").Where(p => !String.IsNullOrEmpty(p)).ToArray().Reverse().ToArray();
					for (int j = 0; j <= 7; j++)
					{
						writeString[j] = writeString[j] + array[j];
						write = writeString[j] + write;

					}
					writeArray[aux1] = write;
					write = "";
					// Rows are joined in order with the first row most significant; for example,
					// conta 2 with values 1 and 2 gives "0000000100000010", which is sent as 258.
					if (aux1 == conta - 1)
					{
						for (int input = 0; input < conta; input++)
							write += writeArray[input];

						loc_message = serialCommunication.WriteParam(nodo_sel, Registers[currentRegister][0].code_register, Convert.ToInt32(write, 2).ToString(), EnableLog);
						return;
					}
					currentRegister = currentRegister + 1;
				}
				else if (!Registers[currentRegister][0].value.Contains("Activation") && !Registers[currentRegister][0].value.Contains("Enabling") && nodo_sel != "0") // range value (1, 3, ecc...)
				{
					bool check;
					int registerPosition = 0;
					// A range whose first field contains "ON" accepts only 0 or 1.
					if (Registers[currentRegister][0].range.Split(';')[0].Contains("ON"))
						check = util.check_limits(Convert.ToInt32(Registers[currentRegister][0].value), 0, 1);
					else
					{
						bool check1 = util.isNumber(Registers[currentRegister][0].value);
						if (!check1)
						{
							MessageBox.Show("Warning: Value is not a number!!");
							return;
						}
						// For H0011 and H0012 the range holds "lo-hi;lo-hi": the first pair
						// applies when the channel is 0-10 and the second when it is 4-20. For
						// example, with range "0-10;4-20" and Channel1Analog containing "4-20", an
						// H0012 value must fall within 4 to 20.
						if ((Channel0Analog.Contains("0-10") && Registers[currentRegister][0].code_register == "H0011") ||
							(Channel1Analog.Contains("0-10") && Registers[currentRegister][0].code_register == "H0012"))
						{
							check = util.check_limits(Convert.ToDouble(Registers[currentRegister][0].value), Convert.ToDouble(Registers[currentRegister][0].range.Split(';')[0].Split('-')[0]), Convert.ToDouble(Registers[currentRegister][0].range.Split(';')[0].Split('-')[1]));
						}
						else if ((Channel0Analog.Contains("4-20") && Registers[currentRegister][0].code_register == "H0011") ||
							(Channel1Analog.Contains("4-20") && Registers[currentRegister][0].code_register == "H0012"))
						{
							check = util.check_limits(Convert.ToDouble(Registers[currentRegister][0].value), Convert.ToDouble(Registers[currentRegister][0].range.Split(';')[1].Split('-')[0]), Convert.ToDouble(Registers[currentRegister][0].range.Split(';')[1].Split('-')[1]));
						}
						else if (Registers[currentRegister][0].mappatura != "" && Registers[currentRegister][0].mappatura != null)
							check = true;
						else
							check = util.check_limits(Convert.ToInt32(Registers[currentRegister][0].value), Convert.ToDouble(Registers[currentRegister][0].range.Split(';')[0]), Convert.ToDouble(Registers[currentRegister][0].range.Split(';')[1]));
					}
					if (check)
					{
						ParamCPU = Convert.ToString(Convert.ToInt32(Registers[currentRegister][0].value), 2);
						ParamCPU = class_utility.ToBin(Convert.ToInt32(Registers[currentRegister][0].value), 8);
						write += ParamCPU;

						// The third ';' field of rule is compared with the value of row
						// currentRegister - aux1, the first row of this call. On a mismatch the
						// rows are reloaded from XML, and the index is saved and restored around
						// the reload. This path does not return, so it continues into the
						// start/end and prescaling handling below.
						if (Registers[currentRegister][0].rule != "")
						{
							loc_message1 = Registers[currentRegister][0].rule;
							if (loc_message1.Split(';')[2] != Registers[currentRegister - aux1][0].value)
							{
								registerPosition = currentRegister;
								Registers = XMLLibrary.Reload_parameters(Registers, "ANALOG", _selected_object.ToString(), currentLevelUser);
								currentRegister = registerPosition;
							}
						}
						else
						{
							Tuple<String, String> outTuple;
							String codeReg = "";
							// H0011 and H0012 are read live from the node, while the other
							// registers use the cached hex text in registersValue.
							if (Registers[currentRegister][0].code_register == "H0011" || Registers[currentRegister][0].code_register == "H0012")
							{
								outTuple = serialCommunication.ReadParam(nodo_sel, Registers[currentRegister][0].code_register, EnableLog);
								codeReg = outTuple.Item1;
							}

							else
							{
								codeReg = registersValue[Registers[currentRegister][0].code_register];
							}
							string binaryCode = Convert.ToString(Convert.ToInt32(codeReg, 16), 2).PadLeft(12, '0');
							string regConfig = Convert.ToString(Convert.ToInt32(Registers[currentRegister][0].value), 2);
							string[] configReg = Regex.Split(util.format_binary4(regConfig), "(0|1)").Where(p => !String.IsNullOrEmpty(p)).ToArray();
							string[] configReg_tot = Regex.Split(util.format_binary8(binaryCode), "(0|1)").Where(p => !String.IsNullOrEmpty(p)).ToArray();
							string output = "";
							// For the analog registers, searchRegisters finds the row of the
							// matching H000D or H000E. The rows 3 and 4 after it give the signal
							// range and the resolution used to scale the value.
							if (Registers[currentRegister][0].code_register == "H0011" || Registers[currentRegister][0].code_register == "H0012")
							{
								Dictionary<string, int> registerDictionary = new Dictionary<string, int>();
								List<string> _registerList = new List<string>();
								if (Registers[currentRegister][0].code_register == "H0011")
									_registerList.Add("H000D");
								if (Registers[currentRegister][0].code_register == "H0012")
									_registerList.Add("H000E");
								registerDictionary = util.searchRegisters(_registerList, Registers);
								string temp;
								foreach (KeyValuePair<string, int> registerEntry in registerDictionary)
								{
									if (Registers[registerEntry.Value + 3][0].value.Contains("4-20"))
										if (Registers[registerEntry.Value + 4][0].value.Contains("8 bit"))
											regConfig = Convert.ToString((255 * ((Convert.ToInt32(Registers[currentRegister][0].value)) - 4)) / 16, 2);
										else
											regConfig = Convert.ToString((4095 * ((Convert.ToInt32(Registers[currentRegister][0].value)) - 4)) / 16, 2);
									else
										if (Registers[registerEntry.Value + 4][0].value.Contains("8 bit"))
										regConfig = Convert.ToString((255 * Convert.ToInt32(Registers[currentRegister][0].value)) / 10, 2);
									else
										regConfig = Convert.ToString((4095 * Convert.ToInt32(Registers[currentRegister][0].value)) / 10, 2);
								}
								// The leading (most significant) character of the current register
								// content is kept, and the rest is replaced by the scaled value.
								temp = configReg_tot[0];
								configReg_tot = Regex.Split(class_utility.format_binary(regConfig), "(0|1)").Where(p => !String.IsNullOrEmpty(p)).ToArray();
								configReg_tot[0] = temp;
								for (int j = 0; j < configReg_tot.Count(); j++)
								{
									output += configReg_tot[j];
								}
							}
							else
							{
								// The value's bits overwrite the current content starting at index
								// 15 minus their count. For example, with 16 characters and 4
								// value bits, indexes 11 to 14 are replaced and index 15 keeps its
								// old bit.
								for (int j = 0, k = 0; k < configReg_tot.Count(); k++)
								{
									if (k >= 15 - configReg.Count() && j < configReg.Count())
									{
										configReg_tot[k] = configReg[j];
										j++;
									}
									output += configReg_tot[k];
								}
							}
							loc_message = serialCommunication.WriteParam(nodo_sel, Registers[currentRegister][0].code_register, Convert.ToInt32(output, 2).ToString(), EnableLog);
							return;

						}
					}
					else
					{
						// An out-of-range value stops the whole batch with nothing written for
						// this row.
						MessageBox.Show("Value out of range in parameter: " + Registers[currentRegister][0].description_register);
						return;
					}

					// When the previous row is H0011 or H0012 and holds "1", the row right after
					// it is forced to "0" for a 0-10 channel and "1" otherwise.
					List<string> _registerStartEndPrescaling = new List<string>();
					Dictionary<string, int> registerStartEndPrescaling = new Dictionary<string, int>();
					_registerStartEndPrescaling.Add("H0011");
					_registerStartEndPrescaling.Add("H0012");
					registerStartEndPrescaling = class_utility.searchRegisters(_registerStartEndPrescaling, Registers);
					foreach (KeyValuePair<string, int> registerEntry in registerStartEndPrescaling)
					{
						if (currentRegister - 1 == registerEntry.Value)
						{
							if (Registers[currentRegister - 1][0].value == "1")
							{
								if (currentRegister == registerEntry.Value + 1)
								{
									if (registerEntry.Key == "H0011")
									{
										if (Channel0Analog.Contains("0-10"))
											Registers[currentRegister][0].value = "0";
										else
											Registers[currentRegister][0].value = "1";
									}
									if (registerEntry.Key == "H0012")
									{
										if (Channel1Analog.Contains("0-10"))
											Registers[currentRegister][0].value = "0";
										else
											Registers[currentRegister][0].value = "1";
									}
								}
							}
						}
					}
					// Prescaling without a write: the value is read as hex, scaled by the
					// constants, and stored back as decimal text, and the loop then moves on. For
					// example, "10" (16) gives 1775.61 and then "1776". Math.Round rounds
					// midpoints to even.
					if (Registers[currentRegister][0].convert == "YES") // Prescaling
					{
						String hexString = Registers[currentRegister][0].value;
						Int32 bitRis = Int32.Parse(hexString, System.Globalization.NumberStyles.HexNumber);
						Double _value = Math.Round(Convert.ToDouble(bitRis) * 3300 / 36900 * 1240.909090909091, 2);
						Registers[currentRegister][0].value = Math.Round(_value, 0).ToString();

					}
					else
					{
						// Other rows are checked as "lo;hi", padded to 16 bits, written once, and
						// the call returns.
						config = "";
						bool check1 = util.isNumber(Registers[currentRegister][0].value);
						if (!check1)
						{
							MessageBox.Show("Warning: Value is not a number!!");
							return;
						}
						check = util.check_limits(Convert.ToDouble(Registers[currentRegister][0].value), Convert.ToDouble(Registers[currentRegister][0].range.Split(';')[0]), Convert.ToDouble(Registers[currentRegister][0].range.Split(';')[1]));
						if (check)
						{
							config = Convert.ToString(Convert.ToInt32(Registers[currentRegister][0].value), 2).PadLeft(16, '0');
							loc_message = serialCommunication.WriteParam(nodo_sel, Registers[currentRegister][0].code_register, Convert.ToInt32(config, 2).ToString(), EnableLog);
							config = "";
							return;
						}
						else
						{
							MessageBox.Show("Warning: Value out of range!!");
							return;
						}
					}
					currentRegister = currentRegister + 1;
				}
				else
				{
					bool check;
					// CHECK ranges turn the checklist into bit text in item order, with the first
					// item leftmost, and skip the range check.
					if (Registers[currentRegister][0].range.Contains("CHECK"))
					{
						string checkBoxString = "";
						foreach (CheckedListItem<string> item in Registers[currentRegister][0].dictReg_chk)
						{
							if (item.IsChecked)
								checkBoxString += "1";
							else
								checkBoxString += "0";
						}
						check = true;
						write = checkBoxString;
					}
					else if (Registers[currentRegister][0].convert == "YES")
					{
						check = util.check_limits(Convert.ToDouble(Registers[currentRegister][0].value), Convert.ToDouble(Registers[currentRegister][0].range.Split(';')[0]), Convert.ToDouble(Registers[currentRegister][0].range.Split(';')[1]));
					}
					else
						check = util.check_limits(Convert.ToDouble(Registers[currentRegister][0].value), Convert.ToDouble(Registers[currentRegister][0].range.Split(';')[0]), Convert.ToDouble(Registers[currentRegister][0].range.Split(';')[1]));

					if (check)
					{
						if (Registers[currentRegister][0].convert == "YES") // Prescaling
						{
							// On the CPU node a prescaling row adds one bit to config that is the
							// inverse of write ("1" gives "0"), and the final write happens after
							// the loop.
							if (nodo_sel == "0")
							{
								if (write == "1")    //parametro del CPU
									config += "0";
								else
									config += "1";
								currentRegister = currentRegister + 1;
								continue;
							}
							else
							{
								// On other nodes the value is scaled by the constants, rounded to
								// a whole number, and stored back as decimal text before the
								// register write below.
								Double _value = Math.Round(Convert.ToDouble(Registers[currentRegister][0].value) * 3300 / 36300 * 1240.909090909091, 2);
								Registers[currentRegister][0].value = Math.Round(_value, 0).ToString();

								String hexString = Registers[currentRegister][0].value;
								Int32 bitRis = Int32.Parse(hexString, System.Globalization.NumberStyles.HexNumber);
							}
						}

						// Read-modify-write of the bit at index 15 - splitting. For CHECK rows
						// write can hold several characters, so the result grows; for example, 16
						// characters with splitting 0 and write "101" give 18.
						config = "";
						string param_val = registersValue[Registers[currentRegister][0].code_register];
						string binary_format0 = Convert.ToString(Convert.ToInt32(param_val, 16), 2).PadLeft(12, '0');
						string[] array0 = new string[16];
						array0 = Regex.Split(class_utility.format_binary(binary_format0), "(0|1)").Where(p => !String.IsNullOrEmpty(p)).ToArray();
						for (int i1 = 0; i1 < array0.Count(); i1++)
						{
							if (i1 == 15 - Convert.ToInt32(Registers[currentRegister][0].splitting))
							{
								//process value received into register
								array0[i1] = write;
							}
							config = config + array0[i1];
						}

						loc_message = serialCommunication.WriteParam(nodo_sel, Registers[currentRegister][0].code_register, Convert.ToInt32(config, 2).ToString(), EnableLog);
						// For H0008 the index also moves past the row that was just written.
						if (Registers[currentRegister][0].code_register == "H0008")
							currentRegister = currentRegister + 1;
						return;
					}
				}
			}
			// The loop leaves currentRegister one past the last row, so stepping back addresses
			// the row that receives the accumulated bits. write is used only when nothing was
			// collected in config.
			currentRegister = currentRegister - 1;
			if (config == "")
			{
				loc_message = serialCommunication.WriteParam(nodo_sel, Registers[currentRegister][0].code_register, Convert.ToInt32(write, 2).ToString(), EnableLog);
			}
			else
			{
				loc_message = serialCommunication.WriteParam(nodo_sel, Registers[currentRegister][0].code_register, Convert.ToInt32(config, 2).ToString(), EnableLog);
			}
		}

		/// <summary>
		/// Builds one bit-text entry for an analog register and adds it to binaryAn, then returns
		/// the same dictionary; currentRegister is not changed. The rows at startIndex + 2, + 3 and
		/// + 4 give the value, the signal range and the resolution.
		/// </summary>
		public Dictionary<string, string> multipleWriteAn(string nodo_sel, int i, string register, int conta, int startIndex, Dictionary<string, string> binaryAn, ref int currentRegister)		//scrittura dei registri analogici
		{
			string configAn = "";             // Save the nodes configuration in binary
			string writeAn = "";              // Value written in the register

			// The range bit is "0" when the text contains "0-10" and "1" for anything else.
			if (Registers[startIndex + 3][0].value.Contains("0-10")) // Il -> Vdem
				configAn = "0";
			else
				configAn = "1";
			// PadLeft does not truncate, so a value above 255 produces more than 8 characters.
			writeAn = Convert.ToString(Convert.ToInt32(Registers[startIndex + 2][0].value), 2).PadLeft(8, '0');

			if (Registers[currentRegister][0].code_register == "H000F" || Registers[currentRegister][0].code_register == "H000D" ||
				Registers[currentRegister][0].code_register == "H0010" || Registers[currentRegister][0].code_register == "H000E")
			{
				// Only "8 bit" and "12 bit" add an entry; any other text adds nothing. For
				// example, 12 bit on 4-20 with value 5 gives "1111000000000101". Dictionary.Add
				// throws if the register code is already present.
				switch (Registers[startIndex + 4][0].value)
				{
					case "8 bit":
						binaryAn.Add(Registers[currentRegister][0].code_register, "100" + configAn + "0000" + writeAn);
						break;
					case "12 bit":
						binaryAn.Add(Registers[currentRegister][0].code_register, "111" + configAn + "0000" + writeAn);
						break;
					default:
						break;
				}
			}
			return binaryAn;
		}

		public void SaveToEEPROM()
		{
			Boolean returnSave = false;
			// A false result shows a message and logs the failure; otherwise only the success is
			// logged.
			returnSave = serialCommunication.EEPROM_save(EnableLog);
			if (returnSave == false)
			{
				MessageBox.Show("Error in the configuration storing operation");
				logger.Debug("ERROR: Failed to save CPU configuration on EEPROM");
				return;
			}
			logger.Debug("CPU configuration succesfully stored on EEPROM");
		}

		/// <summary>
		/// Reads all CPU parameters once and then fills only the selected rows whose code_register
		/// is "USB". cnt and i move together, one row per turn. A rule that is missing from dict
		/// throws KeyNotFoundException.
		/// </summary>
		public void ReadParamCPU()
		{
			Dictionary<string, string> dict = new Dictionary<string, string>();
			dict = serialCommunication.ReadParam_CPU(CPU, EnableLog);
			Tuple<String, String> outTuple;
			String type = "";
			type = Configuratore_XC3.Model.Cpu.Type;
			int cnt = 0;
			for (int i = 0; i < Registers.Count;)
			{
				if (cnt == -1)
					cnt = 0;
				if (Registers[cnt][0].IsSelected)
				{
					if (Registers[cnt][0].code_register == "USB")
					{
						if (Registers[cnt][0].splitting == "Board_SN_number")
							Registers[cnt][0].value = dict["Board_SN_number"].ToString();
						else if (Registers[cnt][0].description_register == "HW version")
						{
							string outString = serialCommunication.getVersion();
							// The hardware version is the first four characters of the formatted
							// binary of H0009, read as a number; for example, a string that starts
							// with "0011" gives 3.
							outTuple = serialCommunication.ReadParam("0", "H0009", EnableLog);
							Registers[cnt][0].value = outTuple.Item1;
							var tmpreg = Convert.ToString(Convert.ToInt32(Registers[cnt][0].value, 16), 2);
							tmpreg = util.format_binary(tmpreg);
							string[] array = Regex.Split(tmpreg, "(0|1)").Where(p => !String.IsNullOrEmpty(p)).ToArray();
							string aux = array[0] + array[1] + array[2] + array[3];
							Registers[cnt][0].value = Convert.ToInt32(aux, 2).ToString();
						}
						else if (Registers[cnt][0].description_register == "FW version")
						{
							var outString = (serialCommunication.getVersion());
							// The firmware version is the fourth space-separated token after the
							// first ':' in the version string.
							Registers[cnt][0].value = (outString.Split(':')[1].Split(' ')[3]);
						}
						else if (Registers[cnt][0].description_register == "Timeout")
						{
							var TimeoutValue = registersValue["H000B"];
							string Config = Convert.ToString(Convert.ToInt32(TimeoutValue, 16), 2);
							// The characters are reversed, so index 4 is the fifth bit from the
							// least significant end. The checkbox is checked when that bit is 0.
							string[] configReg = Regex.Split(util.format_binary8(Config), "(0|1)").Where(p => !String.IsNullOrEmpty(p)).Reverse().ToArray();
							if (configReg[4] == "0")
							{
								Registers[cnt][0].dictReg_chk[0].IsChecked = true;
							}
							else
							{
								Registers[cnt][0].dictReg_chk[0].IsChecked = false;
							}
						}
						else if (Registers[cnt][0].rule != "") //IP & SPEED
						{
							if (Registers[cnt][0].rule == "SWrot1")
							{
								// The two switch values are joined as text, for example "1" and
								// "2" give "12". The continue repeats the increments done at the
								// bottom of the loop.
								Registers[cnt][0].value = dict["SWrot10"] + dict[Registers[cnt][0].rule];       //"SWrot10" è il parametro più significativo che forma il nodo-ID
								cnt++;
								i++;
								continue;
							}
							else if (Registers[cnt][0].rule == "SWdip")
							{
								// A dip-switch value of "0" selects the default speed of the node
								// type; any other value is shown as it is, in Kbit/s.
								if (dict["SWdip"] == "0")
								{
									if (type.ToUpper().Contains("CANOPEN"))
									{
										Registers[cnt][0].GetItemSel = "1";
										Registers[cnt][0].unit = "Mbit/s";
									}
									if (type.ToUpper().Contains("DEVICENET"))
									{
										Registers[cnt][0].GetItemSel = "500";
										Registers[cnt][0].unit = "kbit/s";
									}
								}
								else
								{
									Registers[cnt][0].GetItemSel = dict["SWdip"];
									Registers[cnt][0].unit = "Kbit/s";
								}
							}
							else
							{
								if (Registers[cnt][0].list_value[0] != "") //SPEED
								{
									string speed = util.SpeedFromRange(dict[Registers[cnt][0].rule], Type_node);
									Registers[cnt][0].GetItemSel = speed;
								}
								else
									Registers[cnt][0].value = dict[Registers[cnt][0].rule];
							}
						}
						else
							Registers[cnt][0].value = "";
					}
				}
				cnt++;
				i++;
			}
		}

		/// <summary>
		/// Checks one row and stores its value in dict_param_CPU, keyed by rule when the row is
		/// selected and by label otherwise. Returns 1 only after an IP format error or a failed
		/// range check in the generic branch; every other path returns 0.
		/// </summary>
		public int WriteParamCPU(int currentRegister)
		{
			string write = "";              // Value written in the register
			bool check = false;

			if (Registers[currentRegister][0].IsSelected)
			{
				if (Registers[currentRegister][0].operation_type == "W" && Registers[currentRegister][0].code_register == "USB" && Registers[currentRegister][0].value != "")
				{
					// When the length check fails, nothing is stored and no message is shown.
					if (Registers[currentRegister][0].range.Contains("16 char"))
					{
						check = util.check_lenght(Registers[currentRegister][0].value);
						if (check)
						{
							write = Registers[currentRegister][0].value;
							dict_param_CPU[Registers[currentRegister][0].rule] = write;
						}
					}
					else if (Registers[currentRegister][0].rule.ToUpper().Contains("IP") && !Registers[currentRegister][0].rule.ToUpper().Contains("SW"))
					{
						check = util.check_IP(Registers[currentRegister][0].value);
						if (check)
						{
							// A field outside 0 to 255 only shows a message and ends the field
							// loop. check stays true, so the value is still stored below.
							for (int r = 0; r < 4; r++)
							{
								if (Convert.ToInt16(Registers[currentRegister][0].value.Split('.')[r]) >= 0 && Convert.ToInt16(Registers[currentRegister][0].value.Split('.')[r]) <= 255)
								{ continue; }
								else
								{
									MessageBox.Show("The Ip value is not valid, each field must be between 0 and 255");
									break;
								}
							}
						}
						else
						{
							MessageBox.Show("Warning: IP not valid!!");
							return 1;
						}
					}
					else
					{
						// An empty range skips the limit check.
						if (Registers[currentRegister][0].range != "")
							check = util.check_limits(Convert.ToDouble(Registers[currentRegister][0].value), Convert.ToDouble(Registers[currentRegister][0].range.Split(';')[0]), Convert.ToDouble(Registers[currentRegister][0].range.Split(';')[1]));
						else
							check = true;
						if (check)
						{
							write = Registers[currentRegister][0].value;
							dict_param_CPU[Registers[currentRegister][0].rule] = write;
						}
						else
						{
							MessageBox.Show("Error: Value not valid!!");
							return 1;
						}
					}


					if (check)
					{
						write = Registers[currentRegister][0].value;
						dict_param_CPU[Registers[currentRegister][0].rule] = write;
					}
				}
			}
			else
			{
				if (Registers[currentRegister][0].operation_type == "W" && Registers[currentRegister][0].code_register == "USB" && Registers[currentRegister][0].value != "")
				{
					// Unselected rows are parsed as integers and stored under their label; a
					// failed check stores nothing and still returns 0.
					check = util.check_limits(Convert.ToInt32(Registers[currentRegister][0].value), Convert.ToDouble(Registers[currentRegister][0].range.Split(';')[0]), Convert.ToDouble(Registers[currentRegister][0].range.Split(';')[1]));
					if (check)
					{
						write = Registers[currentRegister][0].value;
						dict_param_CPU[Registers[currentRegister][0].label] = write;
					}
				}
			}
			return 0;
		}

		/// <summary>
		/// Generate a tree node structure. Following the tree the required parameters are collected from digi via port
		/// </summary>
		public void ManualRefreshTree()
		{
			// Both steps run on the calling thread without taking refreshTreeLock.
			GetTreeData();
			CopyDataToGraphicTree();
		}

		public void Refresh_tree()
		{
			// Each call starts a new thread; an overlapping call skips its work inside
			// LaunchRefreshTree.
			Thread refreshingThread = new Thread(LaunchRefreshTree);

			refreshingThread.Start();
		}

		private void LaunchRefreshTree()
		{
			// TryEnter does not wait, so when another refresh is still loading data this one is
			// only logged.
			if (Monitor.TryEnter(refreshTreeLock))
			{
				try
				{
					GetTreeData();
				}
				catch (Exception e)
				{
					logger.Error("Tree refresh error: " + e.Message);
					return;
				}
				finally
				{
					// The finally block runs even after the return in catch, so the lock is always
					// released and timerTree restarts its interval after every attempt, failed
					// ones included.
					Monitor.Exit(refreshTreeLock);  // Uscita dalla sezione critica

					timerTree.Stop();
					timerTree.Start();
				}
			}
			else
			{
				logger.Debug("Refresh tree skipped, another refresh is still running.");
			}
		}

		private void GetTreeData()
		{
			Tuple<TreeViewItemNode, Class_node> outTuple;
			string type;
			// Connect returns the tree and the node data and reports the network type through
			// type, which the dummy string query then needs.
			outTuple = CPU.Connect(serialCommunication, _selectedSerial, CPU, networkSpix, nodo, out type);
			treeData = outTuple.Item1;
			nodeData = outTuple.Item2;
			string[] dummyString = CPU.GetDummyString(type, _selectedSerial, CPU, networkSpix, new ObservableCollection<TreeViewItemNode>(), nodo, treeData).Split(' ');
			List<DummyNode> dummyList = new List<DummyNode>();
			for (int i = 0; i < dummyString.Count(); i++)
			{
				// Each 16-character token holds four 4-digit hex fields; for example,
				// "0001000800100000" gives Addr 1, NBitsInp 8, NBitsOut 16 and AddrHoleContent 0.
				// Tokens of any other length are ignored.
				if (dummyString[i].Length == 16)
				{
					DummyNode dummy = new DummyNode();
					dummy.Addr = Convert.ToInt32(dummyString[i].Substring(0, 4), 16).ToString();
					dummy.NBitsInp = Convert.ToInt32(dummyString[i].Substring(4, 4), 16).ToString();
					dummy.NBitsOut = Convert.ToInt32(dummyString[i].Substring(8, 4), 16).ToString();
					dummy.AddrHoleContent = Convert.ToInt32(dummyString[i].Substring(12, 4), 16).ToString();
					dummyList.Add(dummy);
				}
			}
			mainViewModel.dummyNodes = dummyList;
			RenameTreeNodes(treeData, false, "");
		}

		private void CopyDataToGraphicTree()
		{
			if (treeData != null && nodeData != null)
			{
				// The UI collection is replaced only when it is empty or the tree has changed,
				// while the bit values are updated on every call.
				if (TreeNodes == null || TreeNodes.Count() == 0 || !_treeViewItemNode.IsEqual(treeData))
				{
					// Update the Object tree in UI
					TreeNodes = new ObservableCollection<TreeViewItemNode>(new TreeViewItemNode[] { treeData });
					_treeViewItemNode = treeData;
					mainViewModel.Tree = TreeNodes;
				}
				UpdateNbitValuesShown(nodeData);

				// A successful copy clears the not-connected state and the refresh counter.
				conta_refresh = 0;
				NotConnected = false;
				modifiedAnalogicBoard = false;

				// The feedback text is shown only for refreshes that were not automatic.
				if (!AutoRefreshTree)
				{
					logger.Debug("Tree refreshed");
					writeFeedback = "Tree refreshed";
					StartTimerResetWriteRegResult();
				}
			}
		}
		/// <summary>
		/// reload the Status during the disconnect from network
		/// </summary>
		public void refresh_status()
		{
			timer.Interval = TimeSpan.FromMilliseconds(period_refresh);
			// Each call adds one more Tick handler, so calling it twice makes refresh_IO run twice
			// per tick.
			timer.Tick += new EventHandler(timer_Tick);
			timer.Start();
		}

		public void refreshTreeTimer()
		{
			timerTree.Interval = TimeSpan.FromMilliseconds(period_refresh);
			// As with timer, calling this again adds a further handler to timerTree.
			timerTree.Tick += new EventHandler(timerTree_Tick);
			timerTree.Start();
		}

		private void timer_Tick(object sender, EventArgs e)
		{
			refresh_IO();
		}

		private void timerTree_Tick(object sender, EventArgs e)
		{
			// shows the last refresh, unless the refresh thread is still replacing treeData and nodeData
			if (Monitor.TryEnter(refreshTreeLock))
			{
				try
				{
					CopyDataToGraphicTree();
				}
				finally
				{
					Monitor.Exit(refreshTreeLock);
				}
			}
			// The next refresh starts even when the copy was skipped; LaunchRefreshTree then
			// restarts timerTree.
			Refresh_tree();
		}

		private void timer_cpu_Tick(object sender, EventArgs e)
		{

		}
	}
}
