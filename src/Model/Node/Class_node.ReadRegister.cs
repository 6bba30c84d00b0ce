/*
 * Reads a node's digital I/O states and its selected parameter registers for the configurator.
 * IolistUpdate walks the node's ByteInput and ByteOutput arrays bit by bit, starting at offsets
 * taken from the TreeUtils object. It returns single bits as a bool array and multi-bit groups as
 * a ';'-separated string of decimal values. readRegister walks the register list and reads each
 * selected non-USB register over the serial link through ReadParam. It stores each returned text
 * by register code in the dictionary and sets each register's onlyread flag from its rule string.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using Configuratore_XC3;
using GenericNet.Model.Network;
using GenericNet.Model.Serial_communication;
using GenericNet.Model.Tree;
using Configuratore_XC3.ViewModel;

namespace GenericNet.Model.Node
{
    /// <summary>
    /// creo la classe nodo per la memorizzazione delle informazioni di ogni nodo individuato
    /// </summary>
    public partial class Class_node
    {
        public string[] _RegsDescr;
        public ushort[] _RegsValue;
        public ushort[] _RegsFlags;
        private int NodeAdd;
        private byte Cmd;
        private int Reg;
        private Int64 Val;




        #region Attributes

        public String Name { get; set; }
        public String NameShort { get; set; }
        public String Description { get; set; }
        public Int16 Spix_Npartecipant { get; set; }
        public Int16 N_Modules { get; set; }
        public int NBitsInput { get; set; }
        public int NbitsOutput { get; set; }
        public Int32 numTotalNodes { get; set; }
        public String DigitalIOStatus  { get; set; }
        public String FirstDigitalStatus  { get; set; }
        public String LenghtDigitalStatus  { get; set; }

        #endregion

        /// <summary>
        /// aggiornamento IOLIST
        /// </summary>
        /// <param name="ct"></param>
        /// <param name="nodo"></param>
        /// <param name="net"></param>
        /// <param name="size"></param>
        /// <param name="size2"></param>
        // ritorna array di input e output in formato bool e converto lo stato dei digitali in string
        public Tuple<bool[], string> IolistUpdate(TreeUtils ct, Class_node nodo, Class_network net, int size, int size2)
        {
            int j = 0;
            int tempOs = 0;
            // count and count2 are absolute bit positions into the input and output byte arrays;
            // they start at the offsets from ct and advance as bits are consumed.
            int count = ct.NbitII;
            int count2 = ct.NbitOI;
            int tempDstat = 0;
            string temp = "";
            int val = 0;
            // tempOs keeps the caller's size because the input loop overwrites size for its second
            // group; size is restored from it before the output loop.
            tempOs = size;
            byte ts, th;
            bool[] ch = null;
            // ch takes the NbitO size whenever there are outputs, otherwise the NbitI size; with
            // no bits at all it stays null and both loops are skipped.
            if (ct.NbitI > 0) ch = new bool[ct.NbitI];
            if (ct.NbitO > 0) ch = new bool[ct.NbitO];
            //eseguo se ci sono input 
            while (!(j > ct.NbitI - 1))
            {
                // A size of 1 returns each input bit on its own in ch; any other size packs that
                // many consecutive bits into one integer per group.
                if (size == 1)
                    {
                        // The bit position splits into a byte index and a mask: for count = 10,
                        // byte 10>>3 = 1 and mask 1<<(10&7) = 4.
                        th = nodo.ByteInput[count>>3];
                        ts = Convert.ToByte(1 << (count & 0x07));
                        if ((th & ts) == 0x00)
                            ch[j] = false;
                        else
                            ch[j] = true;
                        count++;
                        j++;
                    }
                    else
                    {
                        // Bits are packed LSB-first, so bit i of the group becomes bit i of
                        // tempDstat; bits 1,0,1 give 1 + 4 = 5.
                        tempDstat = 0;
                        for (int i = 0; !(i > size - 1); i++)
                        {
                            th = nodo.ByteInput[(count + i)>>3];
                            ts = Convert.ToByte(1 << ((count + i) & 0x07));
                            if ((th & ts) == 0x00)
                                val = 0;
                            else
                                val = 1;
                            tempDstat = tempDstat | (val << i);
                        }
                        // Every group is appended with a leading ';', so the string starts with a
                        // separator, e.g. ";5;12".
                        temp = temp + ";" + tempDstat.ToString();
                        j += size;
                        count += size;
                        // The next group covers the remaining inputs: with NbitI = 10 and size 3,
                        // the first group takes 3 bits and the second takes 10 - 3 = 7, after
                        // which j reaches 10 and the loop ends.
                        size = ct.NbitI - size;
                    } 
               
            }

            //eseguo se ci sono output 
            j = 0;
            size = tempOs;
            tempDstat = 0;
            // With no inputs, the first output group uses the caller's size and later groups use
            // tempOs, which now holds the original size2; with inputs, size2 is used first and
            // later groups fall back to the original size.
            if (ct.NbitI == 0)
            {
                tempOs = size2;
                size2 = size;
            }
            while (!(j > ct.NbitO - 1))
            {
                // Single-bit outputs are written into ch from index 0, the same array the input
                // bits use.
                if (size2 == 1)
                {
                    th = nodo.ByteOutput[count2>>3];
                    ts = Convert.ToByte(1 << (count2 & 0x07));
                    if ((th & ts) == 0x00)
                        ch[j] = false;
                    else
                        ch[j] = true;
                    count2++;
                    j++;
                }
                else
                {
                    tempDstat = 0;
                    for (int i = 0; !(i > size2 - 1); i++)
                    {
                        th = nodo.ByteOutput[(count2 + i)>>3];
                        ts = Convert.ToByte(1 << ((count2 + i) & 0x07));
                        if ((th & ts) == 0x00)
                            val = 0;
                        else
                            val = 1;
                        tempDstat = tempDstat | (val << i);
                    }
                    // Output group values are appended to the same string, after any input group
                    // values.
                    temp = temp + ";" + tempDstat.ToString();
                    count2 += size2;
                    j += size2;
                }
                // This reset runs after every pass, single-bit ones included, so size2 switches to
                // tempOs after the first output iteration.
                size2 = tempOs;
            }

            // Item1 carries the single-bit states and Item2 the ';'-prefixed group values.
            return Tuple.Create(ch, temp);
        }


        //read register
        public Tuple<ObservableCollection<List<Register>>, Dictionary<string, string>> readRegister(ObservableCollection<List<Register>> Registers, Dictionary<string, string> registersValue, serial_communication serialCommunication, Object _selected_object, int currentLevelUser, Boolean check_log, Boolean enableWrite)
        {
            //Indica se devo saltare i registri
            Boolean skip = false;
            enableWrite = false;

            // j is the register actually processed and can run ahead of i, because rule handling
            // may consume extra registers; i only bounds the number of passes.
            int j = 0;

            for (int i = 0; i < Registers.Count; i++)
            {

                // Stops once j has passed the last register, which can happen before i reaches
                // Count.
                if (j == Registers.Count)
                {
                    break;
                }

                // Only the first Register of each list is consulted; unselected entries and those
                // with code USB are stepped over without a read.
                if (Registers[j][0].IsSelected && Registers[j][0].code_register.ToUpper() != "USB"){
                    /////////////////////////////////////SERIALE

                    string nodeIndex;

                    // The node index comes from the selected object's Name property via
                    // reflection: a name containing CPU maps to node 0; otherwise the second
                    // '_'-separated part is used, so Node_3 gives "3".
                    if (_selected_object.GetType().GetProperty("Name").GetValue(_selected_object).ToString().Contains("CPU"))
                    {
                        nodeIndex = "0";
                    }
                    else
                    {
                        nodeIndex = _selected_object.GetType().GetProperty("Name").GetValue(_selected_object).ToString().Split('_')[1]; 
                    } 
                        Tuple<String, String> readValue = serialCommunication.ReadParam(nodeIndex, Registers[j][0].code_register, check_log);

                        // An empty Item2 counts as no reply: one retry follows after 100 ms, and
                        // if that is also empty the error is shown and the loop stops, returning
                        // what was read so far.
                        if (readValue.Item2 == "")
                        { 
                            
                             System.Threading.Thread.Sleep(100);
                            readValue = serialCommunication.ReadParam(nodeIndex, Registers[j][0].code_register, check_log); 
                            
                            if (readValue.Item2 == "") 
                            {//se non reagisce la pesa, errore critico interrompo tutto!
                                MessageBox.Show("Error communication!!");
                                break;
                            }
                        }

                        // A code already in the dictionary is not stored again, since
                        // Dictionary.Add throws on a duplicate key.
                        if (!registersValue.ContainsKey(Registers[j][0].code_register))
                        {
                            //Controllo sul registro esistente
                            if (Registers[j][0].rule != "")
                            {
                                //in questa casistica non ho la regole H0X00;PARAM!!! quindi si va per casistica
                                //getto semplicemente lo start + lenght letto!
                                if (Registers[j][0].rule.Split(';')[1] == "")
                                {

                                    // startAddress is the value read earlier for the register
                                    // named in the rule, and the loop collects startAddress - 1
                                    // fields, e.g. 4 gives fields 0 to 2; that rule key must
                                    // already be in the dictionary or the indexer throws
                                    // KeyNotFoundException.
                                    int startAddress = Convert.ToInt32(registersValue[Registers[j][0].rule.Split(';')[0]]);
                                    string temp_RulreReg = "";

                                    // Once a rule-driven register with an empty value has been
                                    // handled, later registers of this kind are only marked
                                    // read-only and nothing is collected.
                                    if (skip)
                                    {
                                        Registers[j][0].onlyread = true;
                                    }
                                    else
                                    {
                                        for (int flPt = 0; flPt < startAddress - 1; flPt++)
                                        {
                                            // With a stored value, the field list is rebuilt from
                                            // it; with none, each pass instead stores the current
                                            // reading and moves j on to read the next register in
                                            // the list.
                                            if (Registers[j][0].value != "")
                                            {
                                                temp_RulreReg = temp_RulreReg + Registers[j][0].value.Split(';')[flPt] + ";";
                                            }
                                            else
                                            {
                                                if (Registers[j][0].rule.Split(';')[0] != "" && skip == false)
                                                {
                                                    // Users at level 2 or 3 get write access on these
                                                    // registers.
                                                    if (currentLevelUser == 2 || currentLevelUser == 3)
                                                        Registers[j][0].onlyread = false;

                                                    registersValue.Add(Registers[j][0].code_register, readValue.Item1);
                                                    j++;
                                                    readValue = serialCommunication.ReadParam(nodeIndex, Registers[j][0].code_register, check_log);
                                                }

                                            }
                                        }

                                        // The register j now points at is stored; if it had no
                                        // value, skip is set so that following rule registers of
                                        // this kind become read-only.
                                        registersValue.Add(Registers[j][0].code_register, readValue.Item1);
                                        if (Registers[j][0].value == "")
                                            skip = true;

                                        // value is replaced by the collected fields, each followed
                                        // by ';', or by an empty string if none were collected.
                                        Registers[j][0].value = temp_RulreReg;

                                    }

                                }
                                else
                                {
                                    // The three-part rule 'code;description;value' makes this
                                    // register read-only when a register with that code and
                                    // description currently holds that value.
                                    for (int flcont = 0; flcont < Registers.Count; flcont++)
                                    {
                                        if (Registers[flcont][0].code_register == Registers[j][0].rule.Split(';')[0] && Registers[flcont][0].description_register == Registers[j][0].rule.Split(';')[1])
                                        {
                                            if (Registers[flcont][0].value == Registers[j][0].rule.Split(';')[2])
                                            {
                                                Registers[j][0].onlyread = true;
                                                
                                            }
                                        }
                                    }
                                    registersValue.Add(Registers[j][0].code_register, readValue.Item1);

                                }


                            }
                            else
                                registersValue.Add(Registers[j][0].code_register, readValue.Item1);

                        }


                        // Advances past the register just handled; the for loop's i advances
                        // separately.
                        j++;


                        // H000F and H0010 are read only when absent from the dictionary, so at
                        // most once per call, after the first selected register.
                        if (!registersValue.ContainsKey("H000F"))
                        {
                            readValue = serialCommunication.ReadParam(nodeIndex, "H000F", check_log);
                            registersValue.Add("H000F", readValue.Item1);
                        }
                        if (!registersValue.ContainsKey("H0010"))
                        {
                            readValue = serialCommunication.ReadParam(nodeIndex, "H0010", check_log);
                            registersValue.Add("H0010", readValue.Item1);
                        }

                }
                else
                    j++;
            }

            // Both returned objects are the same instances that were passed in, updated in place.
            return Tuple.Create(Registers, registersValue);
        }





    }//CHIUSURA CLASSE NODO   

}
