/*
 * Gathers helper routines for a device configuration tool. They pad strings and bit strings and
 * convert between hex, binary and decimal text. Fixed tables translate between UI values (baud
 * rates, duty cycles, activation times) and register codes, and simple checks cover IP text,
 * numbers, limits and length. Several methods work on a parameter table, an ObservableCollection
 * of Register lists in which each row's first Register carries the code, value, rule and label;
 * searchRegisters locates rows by code for getMeasureConvertedAN. Other methods use a
 * serial_communication object to read four registers that classify an analog module, or to read
 * and write the CPU password.
 */
using GenericNet.Model.Network;
using GenericNet.Model.Node;
using GenericNet.Model.Serial_communication;
using GenericNet.Model.XML;
using System.Collections.Generic;
using System;
using System.Windows;
using System.IO;
using System.Collections.ObjectModel;
using Configuratore_XC3.ViewModel;
using System.Linq;
using System.Text.RegularExpressions;
using System.Globalization;
using GenericNet.ViewModel;

namespace Configuratore_XC3.Model.Common
{
    /// <summary>
    /// Keeps no fields, so every method works only on its arguments and whatever the passed objects
    /// expose; one instance can serve any number of callers.
    /// </summary>
    class Class_utility
    {
        /*funzione che a una stringa fornita in input aggiunge altri caratteri fino ad arrivare alla lunghezza fornita in input */
        /*esempio: StrNStrg('C', 3) -> output del metodo sara 'C  ' */
        public string StrNStrg(string str, int n)
        {
            // Adds spaces on the right one at a time. A string already at or beyond n comes back
            // unchanged, because the loop never runs.
            while (str.Length < n)
                str += " ";
            return str;
        }
        /*metodo per ottenere il nome del file immagine in base nodo del sistema selezionato */
        public string GetImage(string element)
        { 
            string ImageName = "";
            // The tests run in order and the first substring match wins, so a name matching
            // several groups gets the earlier image. A name matching none returns the empty
            // string, not a path. Each path is the application's current path plus the Images
            // subfolder and a fixed file name.
            if(element.Contains("CX01") || element.Contains("CX02") || element.Contains("CX03"))
                ImageName = GenericUtility.getCurrentPath() + "\\Images\\Cpu-bus.jpg";
            else if (element.Contains("CX04") || element.Contains("CX05") || element.Contains("CX06"))
                ImageName = GenericUtility.getCurrentPath() + "\\Images\\Cpu-eth.jpg";
            else if (element.Contains("CX-03"))
                ImageName = GenericUtility.getCurrentPath() + "\\Images\\Cpu-eth.jpg";
            else if (element.Contains("CXA-25"))
                ImageName = GenericUtility.getCurrentPath() + "\\Images\\Cxa-25P.jpg";
            else if (element.Contains("CXA-37"))
                ImageName = GenericUtility.getCurrentPath() + "\\Images\\Cxa-37P.jpg";

            return ImageName;
        }
        /*check delle regole dei parametri*/
        public ObservableCollection<List<ViewModel.Register>> check_rules(int ind_interno, ObservableCollection<List<ViewModel.Register>> TableParam, int SelectedIndex)
        {
            string sScope;
            string[] words = new string[10];

            GenericNet.Model.XML.XML_library X = new GenericNet.Model.XML.XML_library(); 
            for (int i = 0; i <= TableParam.Count; i++)
            {

                // Every pass of the loop reads the row at SelectedIndex, so the result depends
                // only on that row's first register.
                if (TableParam[SelectedIndex][0].rule != "")
                {
                    sScope = TableParam[SelectedIndex][0].rule;
                    // The rule is a semicolon-separated list. Only its third field, at index 2, is
                    // compared below, so a rule with one or two fields never changes the row.
                    words = sScope.Split(';');



                    if (words.Count() > 2)
                    {
                        // Example: a rule "a;b;X" with value "Y" has a third field that differs
                        // from the value, so the row becomes read-only unless its value contains
                        // "Activation". Nothing here ever sets onlyread back to false.
                        if (sScope.Split(';')[2] != TableParam[SelectedIndex][0].value)
                        {
                          if (!TableParam[SelectedIndex][0].value.Contains("Activation"))  
                                TableParam[SelectedIndex][0].onlyread = true;
                        }
                    }
                }
            }
            // Returns the same collection object it received, after changing the row in place.
            return TableParam;
        }
        /*metodo per la selezione di tutti i parametri*/
        public ObservableCollection<List<ViewModel.Register>> SelectAllRegister(ObservableCollection<List<ViewModel.Register>> TableParam)
        {
            for (int i = 0; i < TableParam.Count; i++)
            {
                // Flips each row's flag rather than forcing it to true. Rows that were selected
                // become unselected, and two calls bring the table back to its first state.
                if (!TableParam[i][0].IsSelected)
                    TableParam[i][0].IsSelected = true;
                else
                    TableParam[i][0].IsSelected = false;
            }

            return TableParam;
        }
        /*metodo per ottenere il valore della velocita' di trasmissione da mostrare nell'interfaccia */
        /*esempio: se il valore presente a registro fosse "1" per device net, il metodo ritorna 250 perche' a  */
        /*tale identificatore corrisponde tale baudrate */
        public string SpeedFromRange(string value, string Type_node)
        {
            // The type text is upper-cased, so the match ignores case. DeviceNet is tested before
            // CANopen, so a type naming both uses the DeviceNet table.
            if (Type_node.ToUpper().Contains("DEVICENET"))
            {
                switch (value)
                {
                    case "0":
                        return "500";
                    case "1":
                        return "250";
                    case "2":
                        return "125";
                }
            }
            else if (Type_node.ToUpper().Contains("CANOPEN"))
            {
                // Codes 1 to 8 map to falling rates, from 800 down to 10. Example: type "CANopen"
                // with value "3" returns "250".
                switch (value)
                {
                    case "0":
                        return "1"; //autobaud
                    case "1":
                        return "800";
                    case "2":
                        return "500";
                    case "3":
                        return "250";
                    case "4":
                        return "125";
                    case "5":
                        return "100";
                    case "6":
                        return "50";
                    case "7":
                        return "20";
                    case "8":
                        return "10";
                }
            }

            // An unknown type, or a code outside its table (such as "3" for DeviceNet), gives the
            // empty string.
            return "";
        }
        /*metodo per il check dell'indirizzo ip*/
        public bool check_IP(string IP)
        {
            // Null, empty and whitespace-only input are rejected before Split, which would throw
            // on null.
            if (String.IsNullOrWhiteSpace(IP))
            {
                return false;
            }

            // Exactly four dot-separated parts are needed, so "1.2.3" and "1.2.3.4.5" both fail
            // here.
            string[] splitValues = IP.Split('.');
            if (splitValues.Length != 4)
            {
                return false;
            }

            byte tempForParsing;

            return splitValues.All(r => byte.TryParse(r, out tempForParsing));
        }
        /*metodo per il check della lunghezza del parametro*/
        public bool check_lenght(string value)
        {
            // Leading and trailing spaces are not counted, so a 20-character value made of 16
            // characters plus padding passes. Null input throws on Trim.
            if (value.Trim().Length <= 16)
                return true;
            return false;
        }
        /*metodo di confronto tra i registri. Ritorna una tupla di due righe con i numeri di registri progressivi che hanno lo stesso codice */
        public Tuple<int, int> conta_rec(int ind_sel, ObservableCollection<List<ViewModel.Register>> TableParam) //indice selezionato, lista registri
        {
            int j = 0;
            int i = 0;
            string cod = "";
            // The code to look for comes from the first register of the selected row, so that row
            // always counts itself at least once.
            cod = TableParam[ind_sel][0].code_register;
            foreach (List<ViewModel.Register> rec in TableParam)
            {
                // Scans every register in every row, not just each row's first one, and adds one
                // for each equal code. The count ends up in the second item of the returned tuple.
                for (int k = 0; k < rec.Count; k++)
                {
                    if (rec[k].code_register == cod)
                    {
                        i = i + 1;
                    }
                }
            }
            return Tuple.Create(j, i);
        }
        /*metodo che ricava la lista delle chiavi di registro */
        /*principalmente sono 50 chiavi perche' ci sono 50 registri */
        /*in alcuni casi potrebbero essere di meno per alcuni parametri */
        public List<string> get_list_keys(dynamic TableParam, int SelectedIndex)
        {
            List<string> l = new List<string>();
            // Keys are copied in the dictionary's enumeration order. TableParam is dynamic, so a
            // row type without dictReg_vis fails only at run time.
            foreach (var j in TableParam[SelectedIndex][0].dictReg_vis.Keys)
            {
                l.Add(j);
            }
            return l;
        }
        /*metodo che ricava la lista delle chiavi di registro per i parametri di check box */
        /*principalmente sono 50 chiavi perche' ci sono 50 registri */
        /*in alcuni casi potrebbero essere di meno per alcuni parametri */
        public List<string> get_list_keys_chk(dynamic TableParam, int SelectedIndex)
        {
            List<string> l = new List<string>();
            // Same approach as get_list_keys, reading dictReg_chk, the dictionary for check-box
            // parameters.
            foreach (var j in TableParam[SelectedIndex][0].dictReg_chk.Keys)
            {
                l.Add(j);
            }
            return l;
        }
        /* metodo per la formattazione binaria a 16 bit */
        public string format_binary(string bin)
        {
            int counter;
            int N = 16;
            int max_length = bin.Length;
            // The number of zeros to add is 16 minus the current length. Example: "101" gets 13
            // zeros and becomes "0000000000000101". Input longer than 16 gives a negative count
            // and comes back untruncated.
            counter = N - max_length;
            for (int i = 0; i < counter; i++)
            {
                bin = "0" + bin; // " bin " and not bin, because binary is read from right hand side
            }
            return bin;
        }
        /* metodo per la formattazione binaria a 14 bit */
        public string format_binary14(string bin)
        {
            int counter;
            int N = 14;
            int max_length = bin.Length;
            // Same left-padding as format_binary, with a width of 14.
            counter = N - max_length;
            for (int i = 0; i < counter; i++)
            {
                bin = "0" + bin; // " bin " and not bin, because binary is read from right hand side
            }
            return bin;
        }
        /* metodo per la formattazione binaria a 8 bit */
        public string format_binary8(string bin)
        {
            int counter;
            int N = 8;
            int max_length = bin.Length;
            // Same left-padding as format_binary, with a width of 8. Example: "11" becomes
            // "00000011".
            counter = N - max_length;
            for (int i = 0; i < counter; i++)
            {
                bin = "0" + bin; // " bin " and not bin, because binary is read from right hand side
            }
            return bin;
        }
        /* metodo per la formattazione binaria a 4 bit */
        public string format_binary4(string bin)
        {
            int counter;
            int N = 4;
            int max_length = bin.Length;
            // Same left-padding as format_binary, with a width of 4, the width of one hex digit.
            counter = N - max_length;
            for (int i = 0; i < counter; i++)
            {
                bin = "0" + bin; // " bin " and not bin, because binary is read from right hand side
            }
            return bin;
        }
        /*metodo per estrarre la parte numerica di un testo in input */
        public string extract(string a)
        {
            string temp = "";
            for (int i = 0; i < a.Length; i++)
            {
                // Keeps every digit character in order and drops everything else, so "AB12C3"
                // gives "123". Input without digits gives the empty string.
                if (char.IsDigit(a[i]))
                    temp += a[i];
            }
            return temp;
        }
        /*metodo per il log del sistema */
        public void write_log(string file_log, string buffer)
        {
            try
            {

                // AppendText creates the file if it is missing and writes at the end otherwise.
                // Each entry is the buffer followed by a dashed separator line.
                StreamWriter sw = System.IO.File.AppendText(file_log);
                sw.WriteLine(buffer);
                sw.WriteLine("---------------------");
                sw.Close();
            }
            catch (Exception)
            {
            }
        }
        /*check dei valori numerici ammissibili */
        public bool check_number(string value) {
            try
            {
                double d;
                // Parses with the invariant culture, so "1.5" is accepted while "1,5" is read with
                // the comma as a group separator. NumberStyles.Any also lets through signs,
                // exponents, currency symbols and surrounding whitespace.
                return double.TryParse(value, NumberStyles.Any, NumberFormatInfo.InvariantInfo, out d);
            }catch(Exception ex)
            {
                return false;
            }
        }
        /*check campo vuoto */
        public bool check_empty(string value)
        {
            // Only the exact empty string returns false. Whitespace counts as filled, and null
            // also returns true because null does not equal "".
            if (value == "")
                return false;
            return true;
        }
        /*check limiti massimi e minimi per il valore numerico */
        public bool check_limits(double value, double min, double max)
        {
            // Both bounds are inclusive: value 10 with min 0 and max 10 passes. A NaN value fails
            // both comparisons and returns false.
            if (value >= min && value <= max)
                return true;
            return false;
        }
        /*funzione di controllo delle configurazioni analogiche */
        public string check_analog_configuration(serial_communication sc, bool check_log, string progressive_node)
        {
            // Records one entry per configured channel: the key names the register's role, and the
            // value holds the state of the fourth bit. A register whose first bit is clear adds no
            // key, and the key count then picks the branch at the end.
            Dictionary<string, bool> analog_config = new Dictionary<string, bool>();
           
            // Item1 of the reply is taken to be a hex string. Convert.ToInt32 with base 16 throws
            // on any non-hex character.
            Tuple<string, string> tp_= sc.ReadParam(progressive_node, "H000D",check_log);
            string esit_ReadRegister = tp_.Item1;
            // Each hex digit becomes four binary digits. Example: "9000" becomes
            // "1001000000000000".
            string esit = string.Join(String.Empty, esit_ReadRegister.Select(c => Convert.ToString(Convert.ToInt32(c.ToString(), 16), 2).PadLeft(4, '0')));

            // Splitting on the capture group "(0|1)" keeps each matched digit and yields empty
            // strings between them. Removing the empties leaves one array entry per bit, with
            // index 0 the most significant.
            var s = Regex.Split(format_binary(esit), "(0|1)")
                .Where(p => !string.IsNullOrEmpty(p)).ToArray();

            for (int i = 0; i < (s.Count()); i++)
            {
                // Only indexes 0 and 3 matter. With the first bit set, indexes 1 and 2 pass
                // through and the loop stops at index 3. Example: "9000" gives bits 1,0,0,1, so
                // output0 is true, and "8000" gives output0 false.
                if (i == 0 && s[i] == "0")  //per guarda al primo bit, se 0 --> configurazione non analogica --> esco
                {
                    break;
                }
                else if (i == 3) //guardo al quarto bit che determina ingresso/uscita (0/1) 
                {
                    if (s[i] == "1")
                    {
                        analog_config.Add("output0", true); //configurazione con uscita
                        break;
                    }
                    else
                    {
                        analog_config.Add("output0", false); //configurazione con ingresso
                        break;
                    }
                }
            }

            // The same decoding is repeated for H000E, stored under output1.
            tp_ = sc.ReadParam(progressive_node, "H000E",check_log);
            esit_ReadRegister = tp_.Item1;
            esit = string.Join(String.Empty, esit_ReadRegister.Select(c => Convert.ToString(Convert.ToInt32(c.ToString(), 16), 2).PadLeft(4, '0')));

            s = Regex.Split(format_binary(esit), "(0|1)")
                .Where(p => !string.IsNullOrEmpty(p)).ToArray();

            for (int i = 0; i < (s.Count()); i++)
            {
                if (i == 0 && s[i] == "0")  //per guarda al primo bit, se 0 --> configurazione non analogica --> esco
                {
                    break;
                }
                else if (i == 3) //guardo al quarto bit che determina ingresso/uscita (0/1) 
                {
                    if (s[i] == "1")
                    {
                        analog_config.Add("output1", true); //configurazione con uscita
                        break;
                    }
                    else
                    {
                        analog_config.Add("output1", false); //configurazione con ingresso
                        break;
                    }
                }
            }

            // The same decoding for H000F, stored under input0. The true and false meanings are
            // the same as for the output registers.
            tp_ = sc.ReadParam(progressive_node, "H000F",check_log);
            esit_ReadRegister = tp_.Item1;
            esit = string.Join(String.Empty, esit_ReadRegister.Select(c => Convert.ToString(Convert.ToInt32(c.ToString(), 16), 2).PadLeft(4, '0')));

            s = Regex.Split(format_binary(esit), "(0|1)")
                .Where(p => !string.IsNullOrEmpty(p)).ToArray();

            for (int i = 0; i < (s.Count()); i++)
            {
                if (i == 0 && s[i] == "0")  //per guarda al primo bit, se 0 --> configurazione non analogica --> esco
                {
                    break;
                }
                else if (i == 3) //guardo al quarto bit che determina ingresso/uscita (0/1) 
                {
                    if (s[i] == "1")
                    {
                        analog_config.Add("input0", true); //configurazione con uscita
                        break;
                    }
                    else
                    {
                        analog_config.Add("input0", false); //configurazione con ingresso
                        break;
                    }
                }
            }

            // The same decoding for H0010, stored under input1. The four registers are read one
            // after another over the serial link.
            tp_ = sc.ReadParam(progressive_node, "H0010",check_log);
            esit_ReadRegister = tp_.Item1;
            esit = string.Join(String.Empty, esit_ReadRegister.Select(c => Convert.ToString(Convert.ToInt32(c.ToString(), 16), 2).PadLeft(4, '0')));

            s = Regex.Split(format_binary(esit), "(0|1)")
                .Where(p => !string.IsNullOrEmpty(p)).ToArray();

            for (int i = 0; i < (s.Count()); i++)
            {
                if (i == 0 && s[i] == "0")  //per guarda al primo bit, se 0 --> configurazione non analogica --> esco
                {
                    break;
                }
                else if (i == 3) //guardo al quarto bit che determina ingresso/uscita (0/1) 
                {
                    if (s[i] == "1")
                    {
                        analog_config.Add("input1", true); //configurazione con uscita
                        break;
                    }
                    else
                    {
                        analog_config.Add("input1", false); //configurazione con ingresso
                        break;
                    }
                }
            }

            // No register had its first bit set, so no analog configuration is reported.
            if (analog_config.Count == 0)
                return "";

            // Both input registers were configured and neither output was. Both true, both false
            // and a mix each give one of three fixed model strings.
            if(! analog_config.ContainsKey("output0") && ! analog_config.ContainsKey("output1") && analog_config.Count == 2)
            {
                if ( analog_config["input0"] &&  analog_config["input1"])
                    return "ME3-C000-AL";
                if (! analog_config["input0"] && ! analog_config["input1"])
                    return "ME3-D000-AL";
                if(( analog_config["input0"] && ! analog_config["input1"])|| (! analog_config["input0"] &&  analog_config["input1"]))
                    return "ME3-E000-AL";

                return "";
            }
            else if(! analog_config.ContainsKey("input0") && ! analog_config.ContainsKey("input1") && analog_config.Count == 2)
            {

                // Both output registers were configured and neither input was. The same three
                // cases choose among the output model strings.
                if ( analog_config["output0"] &&  analog_config["output1"])
                    return "ME3-00R0-AL";
                if (! analog_config["output0"] && ! analog_config["output1"])
                    return "ME3-00T0-AL";
                if ((analog_config["output0"] && ! analog_config["output1"]) || (! analog_config["output0"] && analog_config["output1"]))
                    return "ME3-00U0-AL";

                return "";
            }
            else if(analog_config.ContainsKey("input0") && analog_config.ContainsKey("output1"))
            {
                // One input and one output: the two flags give four combinations, each with its
                // own model string. A mix of output0 with input1, or three or four configured
                // registers, ends at the final empty return.
                if (analog_config["output1"] && analog_config["input0"])
                    return "ME3-00Z0-AL";
                if(! analog_config["output1"] && ! analog_config["input0"])
                    return "ME3-00K0-AL";
                if (analog_config["output1"] && ! analog_config["input0"])
                    return "ME3-00V0-AL";
                if (! analog_config["output1"] && analog_config["input0"])
                    return "ME3-00Y0-AL";

                return "";
            }

            return "";
        }
        /*metodo che converte un intero in binario senza specificare il buffer */
        public string ToBin(int value, int len)
        {
            // Builds the string from the most significant bit down by recursing on value >> 1.
            // Example: ToBin(5, 4) gives "0101". The innermost call has a null prefix, so string
            // concatenation starts from the single character. A len below 2 returns just the
            // lowest bit.
            return (len > 1 ? ToBin(value >> 1, len - 1) : null) + "01"[value & 1];
        }
        /*metodo che normalizza il nome del nodo. Tutti gli sfregi ed identificatori dovuti ad errori sono rimossi
         * e normalizzati per poter permettere una comunicazione seriale corretta. Altrimenti se non normalizzato l'applicativo
         * potrebbe non riconoscere il nodo. */
        public string checkNameNode(string nodo_sel)
        {
            // The tests run in order on the current value of nodo_sel, and every match replaces
            // the whole string. A later test therefore sees the replaced text, not the original.
            // For most inputs, the last test that matches still decides the result.
            if (nodo_sel.Contains("8IN"))
            {
                nodo_sel = "ME3-0800-DC";
            }
            if (nodo_sel.Contains("4IN"))
            {
                nodo_sel = "ME3-0400-DC";
            }
            if (nodo_sel.Contains("32IN"))
            {
                nodo_sel = "ME3-3200-DC";
            }
            if (nodo_sel.Contains("4OUT"))
            {
                nodo_sel = "ME3-0004-DL";
            }
            if (nodo_sel.Contains("AVF"))
            {
                nodo_sel = "AVF";
            }
            if (nodo_sel.Contains("AVH"))
            {
                nodo_sel = "AVH";
            }
            if (nodo_sel.Contains("AV3"))
            {
                nodo_sel = "AV3";
            }
            if (nodo_sel.Contains("25P"))
            {
                nodo_sel = "CXA-25P";
            }
            if (nodo_sel.Contains("37P"))
            {
                nodo_sel = "CXA-37P";
            }
            if (nodo_sel.Contains("ME3-C000-AL"))
            {
                nodo_sel = "ME3-C000-AL";
            }
            if (nodo_sel.Contains("ME3-D000-AL"))
            {
                nodo_sel = "ME3-D000-AL";
            }
            if (nodo_sel.Contains("ME3-E000-AL"))
            {
                nodo_sel = "ME3-E000-AL";
            }
            if (nodo_sel.Contains("ME3-00U0-AL"))
            {
                nodo_sel = "ME3-00U0-AL";
            }
            if (nodo_sel.Contains("ME3-00R0-AL"))
            {
                nodo_sel = "ME3-00R0-AL";
            }
            if (nodo_sel.Contains("ME3-00T0-AL"))
            {
                nodo_sel = "ME3-00T0-AL";
            }
            if (nodo_sel.Contains("ME3-00Z0-AL"))
            {
                nodo_sel = "ME3-00Z0-AL";
            }
            if (nodo_sel.Contains("ME3-00K0-AL"))
            {
                nodo_sel = "ME3-00K0-AL";
            }
            if (nodo_sel.Contains("ME3-00V0-AL"))
            {
                nodo_sel = "ME3-00V0-AL";
            }
            if (nodo_sel.Contains("ME3-00Y0-AL"))
            {
                nodo_sel = "ME3-00Y0-AL";
            }

            // This pair is an if/else, so a name containing both tokens takes the first branch,
            // and the second token is checked only when the first is absent.
            if (nodo_sel.Contains("EXP"))
            {
                nodo_sel = "CX99-0-0 (SEO)";
            }
            else if (nodo_sel.Contains("CX99"))
            {
                nodo_sel = "CX99-0-0 (SEX)";
            }
            // The CPU tests run last and each one overwrites, so a name that still contains one of
            // these tokens always ends as the matching full CPU label.
            if (nodo_sel.Contains("CX01"))
            {
                nodo_sel = "CX01-0-0 Profibus (CPU)";
            }
            if (nodo_sel.Contains("CX02"))
            {
                nodo_sel = "CX02-0-0 DeviceNet (CPU)";
            }
            if (nodo_sel.Contains("CX03"))
            {
                nodo_sel = "CX03-0-0 CanOpen (CPU)";
            }
            if (nodo_sel.Contains("CX04"))
            {
                nodo_sel = "CX04-0-0 Ethernet-IP (CPU)";
            }
            if (nodo_sel.Contains("CX06"))
            {
                nodo_sel = "CX06-0-0 ProfiNet (CPU)";
            }
            if (nodo_sel.Contains("CX05"))
            {
                nodo_sel = "CX05-0-0 EtherCat (CPU)";
            }
            return nodo_sel;
        }
        /*metodo utilizzato per la ricerca dei registri, partendo da una lista di registri che si vuole cercare, in una determinata
         * lista */
        public Dictionary<string, int> searchRegisters(List<string> registers, dynamic TableParam)
        {
            // indProg is the row index, advanced once per row whatever matched, so the stored
            // values are positions in TableParam.
            int indProg = 0;
            Dictionary<string, int> indexRegisters = new Dictionary<string, int>();
            foreach (var x in TableParam)
            {
                foreach (string reg in registers)
                {
                    // Only the first register of each row is compared. The ContainsKey guard keeps
                    // the first row found for each code, so duplicates later in the table are
                    // ignored.
                    if (x[0].code_register == reg)
                    {
                        if (! indexRegisters.ContainsKey(reg))
                            indexRegisters.Add(reg, indProg);
                    }
                }
                indProg++;
            }
            // Requested codes that no row matches are simply missing, so callers that index the
            // result by such a code throw KeyNotFoundException.
            return indexRegisters;
        }
        /*il metodo prende in input un parametro risoluzione sia per ch1 sia per ch2 e lo normalizza correttamente in base
         * alla seriale che ritorna un tipo di valore errato */
        public Tuple<string, string> checkResolution(string ResControlCH1, string ResControlCH2, ObservableCollection<List<ViewModel.Register>> TableParam, string reg1, string reg2)
        {
            int tmpRes1 = 0;
            int tmpRes2 = 0;
            bool intro1 = false;
            bool intro2 = false;

            // Looks only at rows whose first register has the fixed code or the caller's code and
            // whose label contains "bit". When several rows qualify, the last one scanned sets the
            // value.
            for (int i = 0; i < TableParam.Count; i++)
            {
                if((TableParam[i][0].code_register == "H000D" || TableParam[i][0].code_register == reg1) && TableParam[i][0].label.Contains("bit"))
                {
                    intro1 = true;
                    // A value containing "12" maps to 1, and anything else maps to 0. Example: "12
                    // bit" gives 1 and "8 bit" gives 0.
                    if (TableParam[i][0].value.Contains("12"))
                        tmpRes1 = 1;
                    else
                        tmpRes1 = 0;
                }
                if ((TableParam[i][0].code_register == "H0010" || TableParam[i][0].code_register == reg2) && TableParam[i][0].label.Contains("bit"))
                {
                    intro2 = true;
                    if (TableParam[i][0].value.Contains("12"))
                        tmpRes2 = 1;
                    else
                        tmpRes2 = 0;
                }
            }

            // The caller's string is parsed only when a matching row was found. A non-numeric
            // string then throws FormatException. Example: ResControlCH1 "0" with a "12 bit" row
            // becomes "1".
            if(intro1)
            {
                if(tmpRes1 != Convert.ToInt32(ResControlCH1))
                    ResControlCH1 = tmpRes1.ToString();
            }
            if (intro2)
            {
                if (tmpRes2 != Convert.ToInt32(ResControlCH2))
                    ResControlCH2 = tmpRes2.ToString();
            }

            return Tuple.Create(ResControlCH1, ResControlCH2);
        }

        public bool isNumber(string valore)
        {
            try
            {
                // Parses with the current culture, unlike check_number, which uses the invariant
                // one. Null converts to 0 and so counts as a number.
                Convert.ToDouble(valore);
                return true;
            }
            catch(Exception ex)
            {
                return false;
            }
        }
        /*metodo di conversione del dutyCycle */
        public string convertDutyCycle(string value)
        {
            // Two scales share each 3-bit code, such as "12.5" and "20" for "001". Matching is on
            // exact text, so "12,5", "020" and any other unknown value fall to "000", the same
            // code as "0".
            if (value == "0")
            {
                return "000";
            }
            else if (value == "12.5" || value == "20")
            {
                return "001";
            }
            else if (value == "25" || value == "40")
            {
                return "010";
            }
            else if (value == "37.5" || value == "60")
            {
                return "011";
            }
            else if (value == "50" || value == "80")
            {
                return "100";
            }
            else if (value == "62.5" || value == "100")
            {
                return "101";
            }
            else if (value == "75")
            {
                return "110";
            }
            else if (value == "87.5")
            {
                return "111";
            }
            else
                return "000";
        }
        /*metodo di ricavo della frequenza dal duty cycle in tabella di verita' */
        public string getFrequencyFromDutyCycle(string value)
        {
            // Values up to "25" return themselves, and every value from "37.5" up returns "50".
            // Unknown text returns "0".
            if (value == "0")
            {
                return "0";
            }
            else if (value == "12.5")
            {
                return "12.5";
            }
            else if (value == "25")
            {
                return "25";
            }
            else if (value == "37.5")
            {
                return "50";
            }
            else if (value == "50")
            {
                return "50";
            }
            else if (value == "62.5")
            {
                return "50";
            }
            else if (value == "75")
            {
                return "50";
            }
            else if (value == "87.5")
            {
                return "50";
            }
            else
                return "0";
        }
        /*metodo di conversione dell'activation time */
        public string convertActivationTime(string value)
        {
            // Maps sixteen fixed values, in rising order, to 4-bit codes 0000 to 1111. Example:
            // "50" gives "0111". An unknown value gives "0000", the same as "0".
            if (value == "0")
            {
                return "0000";
            }
            else if (value == "3")
            {
                return "0001";
            }
            else if (value == "5")
            {
                return "0010";
            }
            else if (value == "10")
            {
                return "0011";
            }
            else if (value == "15")
            {
                return "0100";
            }
            else if (value == "20")
            {
                return "0101";
            }
            else if (value == "30")
            {
                return "0110";
            }
            else if (value == "50")
            {
                return "0111";
            }
            else if (value == "80")
            {
                return "1000";
            }
            else if (value == "110")
            {
                return "1001";
            }
            else if (value == "140")
            {
                return "1010";
            }
            else if (value == "170")
            {
                return "1011";
            }
            else if (value == "200")
            {
                return "1100";
            }
            else if (value == "230")
            {
                return "1101";
            }
            else if (value == "260")
            {
                return "1110";
            }
            else if (value == "300")
            {
                return "1111";
            }
            else
                return "0000";
        }
        /*metodo di conversione dell'activation time per indice */
        public string convertBinaryActivationTimeToIndex(string value)
        {
            // Turns a 4-bit code into its decimal index, so convertActivationTime followed by this
            // method turns "50" into "7". Any other text, including a code without leading zeros
            // such as "111", gives "0".
            if (value == "0000")
            {
                return "0";
            }
            else if (value == "0001")
            {
                return "1";
            }
            else if (value == "0010")
            {
                return "2";
            }
            else if (value == "0011")
            {
                return "3";
            }
            else if (value == "0100")
            {
                return "4";
            }
            else if (value == "0101")
            {
                return "5";
            }
            else if (value == "0110")
            {
                return "6";
            }
            else if (value == "0111")
            {
                return "7";
            }
            else if (value == "1000")
            {
                return "8";
            }
            else if (value == "1001")
            {
                return "9";
            }
            else if (value == "1010")
            {
                return "10";
            }
            else if (value == "1011")
            {
                return "11";
            }
            else if (value == "1100")
            {
                return "12";
            }
            else if (value == "1101")
            {
                return "13";
            }
            else if (value == "1110")
            {
                return "14";
            }
            else if (value == "1111")
            {
                return "15";
            }
            else
                return "0";
        }
        /*metodo di conversione del valore dell'activation time da binario a indice */
        public string getValueFromBinary(string valueBin, int min, int max)
        {
            string valore = "";
            // Splitting on the "(0|1)" capture and dropping the empties leaves one entry per
            // binary digit.
            var s = Regex.Split(valueBin, "(0|1)")
                   .Where(p => !string.IsNullOrEmpty(p)).ToArray();

            // A max beyond the last index returns "0" before any indexing. This guard does not
            // cover min.
            if (max > s.Count() - 1)
                return "0";

            // Takes the bits from min to max inclusive, counting from the left. Example:
            // "0000000001110000" with min 8 and max 11 collects "0111", which parses in base 2 to
            // "7".
            for (int i = min; i <= max; i++)
            {
                valore += s[i];
            }
            valore = Convert.ToInt32(valore, 2).ToString();
            return valore;
        }
        /*metodo di conversione singolo valore esadecimale in binario */
        public string getBinaryFromSingleHex(char valueHex)
        {
            string valBin = "";
            // Only digits and uppercase A to F are matched. A lowercase letter or any other
            // character returns the empty string.
            if (valueHex == '0')
                valBin = "0000";
            else if (valueHex == '1')
                valBin = "0001";
            else if (valueHex == '2')
                valBin = "0010";
            else if (valueHex == '3')
                valBin = "0011";
            else if (valueHex == '4')
                valBin = "0100";
            else if (valueHex == '5')
                valBin = "0101";
            else if (valueHex == '6')
                valBin = "0110";
            else if (valueHex == '7')
                valBin = "0111";
            else if (valueHex == '8')
                valBin = "1000";
            else if (valueHex == '9')
                valBin = "1001";
            else if (valueHex == 'A')
                valBin = "1010";
            else if (valueHex == 'B')
                valBin = "1011";
            else if (valueHex == 'C')
                valBin = "1100";
            else if (valueHex == 'D')
                valBin = "1101";
            else if (valueHex == 'E')
                valBin = "1110";
            else if (valueHex == 'F')
                valBin = "1111";

            return valBin;
        }
        /*metodo di conversione da due valori esadecimali in binario */
        public string getBinaryFrom2Hex(string valueHex)
        {
            string valueBin = "";
            foreach (char c in valueHex)
            {
                // Works on a string of any length, not only two digits. Example: "A5" gives
                // "10100101", while "a5" gives just "0101" because the lowercase digit adds
                // nothing.
                valueBin += getBinaryFromSingleHex(c);
            }
            return valueBin;
        }
        /*metodo di conversione da valore esadecimale in decimale */
        public string getDecimalsFromHex(string valueHex)
        {
            // HexNumber accepts no "0x" prefix or sign. Example: "FF" gives "255". Text that is
            // not hex throws FormatException.
            int valueDec = int.Parse(valueHex, System.Globalization.NumberStyles.HexNumber);
            return Convert.ToString(valueDec);
        }
        /*metodo per ricavare l'indirizzo ip da una stringa */
        public string getIpFromHex(string valueHex)
        {
            string ip = "";
            int ip1 = Convert.ToInt32(valueHex.Substring(0, 2), 16);
            int ip2 = Convert.ToInt32(valueHex.Substring(2, 2), 16);
            int ip3 = Convert.ToInt32(valueHex.Substring(4, 2), 16);
            int ip4 = Convert.ToInt32(valueHex.Substring(6, 2), 16);
            ip = Convert.ToString(ip1) + "." + Convert.ToString(ip2) + "." + Convert.ToString(ip3) + "." + Convert.ToString(ip4);
            return ip;
        }
        /*metodo per il check della stringa password */
        public bool checkPwd(Dictionary<string, string> dict_param_CPU, Class_CPU CPU, bool check_log, string Password, serial_communication sc)
        {
            // The dictionary passed in is only tested for null; a null gives false before anything
            // is read from the device.
            if (dict_param_CPU == null)
                return false;

            // The dictionary is replaced by a fresh read from the CPU, so the comparison always
            // uses the device's stored password. The new value stays local and does not reach the
            // caller's variable.
            dict_param_CPU = sc.ReadParam_CPU(CPU, check_log);
            // A blank stored password, after trimming, accepts any input, including an empty one.
            if (dict_param_CPU["Oem_Pwd"].Trim() == "")
                return true;

            // Only the stored value is trimmed, so a typed password with surrounding spaces does
            // not match.
            if (dict_param_CPU["Oem_Pwd"].Trim() == Password)
            {
                return true;
            }
            else
            {
                return false;
            }
        }
        /*metodo per la scrittura della password */
        public void SavePassword(Dictionary<string, string> dict_param_CPU, Class_CPU CPU, serial_communication sc, string Pwd_register, bool check_log)
        {
            // The new password is stored on the CPU object first, even when nothing is written to
            // the device afterwards.
            CPU._Oem_Pwd = Pwd_register;

            if (dict_param_CPU != null)
            {
                // Writes only when a dictionary is given. ConfirmWrite runs after the parameter
                // write.
                sc.writeParam_CPU(CPU, dict_param_CPU, check_log);
                 sc.ConfirmWrite();
            }
        }
        /*metodo per la selezione della risoluzione ADC e DAC */
        public Tuple<int,int> checkSizeConfiguration(Class_node node, serial_communication sc, Class_network net, int NbitSize, int NbitSize2, int indice)
        {
            // ADC0 is decoded only when its configuration word is nonzero. With bit 0x8000 set,
            // 0x4000 gives 16 bits, otherwise 0x2000 gives 12, otherwise 8; with 0x8000 clear it
            // is 8. Example: 0xA000 has 0x8000 and 0x2000 set but not 0x4000, so it gives 12.
            if (net.spix[indice].ADC0_CFG != 0)
            {
                if ((net.spix[indice].ADC0_CFG & 0x8000) == 0x8000)
                {
                    if ((net.spix[indice].ADC0_CFG & 0x4000) == 0x4000)
                    {
                        NbitSize = 16;
                    }
                    else if ((net.spix[indice].ADC0_CFG & 0x2000) == 0x2000)
                    {
                        NbitSize = 12;
                    }
                    else
                        NbitSize = 8;
                }
                else
                    NbitSize = 8;
            }
            // Channel two changes only when ADC1 has 0x8000 set, using the same ladder. Otherwise
            // the caller's NbitSize2 stays.
            if ((net.spix[indice].ADC1_CFG & 0x8000) == 0x8000)
            {
                if ((net.spix[indice].ADC1_CFG & 0x4000) == 0x4000)
                {
                    NbitSize2 = 16;
                }
                else if ((net.spix[indice].ADC1_CFG & 0x2000) == 0x2000)
                {
                    NbitSize2 = 12;
                }
                else
                    NbitSize2 = 8;
            }
            // DAC0 is used only when it is nonzero and NbitSize is still 0. A size set from ADC0,
            // or a nonzero value passed in, is kept.
            if (net.spix[indice].DAC0_CFG != 0 && NbitSize == 0)
            {
                if ((net.spix[indice].DAC0_CFG & 0x8000) == 0x8000)
                {
                    if ((net.spix[indice].DAC0_CFG & 0x4000) == 0x4000)
                    {
                        NbitSize = 16;
                    }
                    else if ((net.spix[indice].DAC0_CFG & 0x2000) == 0x2000)
                    {
                        NbitSize = 12;
                    }
                    else
                        NbitSize = 8;
                }
                else
                    NbitSize = 8;
            }
            // Unlike DAC0, DAC1 is not gated on an earlier result. With 0x8000 set, it overwrites
            // any size that ADC1 gave to channel two.
            if ((net.spix[indice].DAC1_CFG & 0x8000) == 0x8000)
            {
                if ((net.spix[indice].DAC1_CFG & 0x4000) == 0x4000)
                {
                    NbitSize2 = 16;
                }
                else if ((net.spix[indice].DAC1_CFG & 0x2000) == 0x2000)
                {
                    NbitSize2 = 12;
                }
                else
                    NbitSize2 = 8;
            }

            return Tuple.Create(NbitSize, NbitSize2);
        }
        /*metodo per la conversione delle misure analogiche */
        public Tuple<string, string> getMeasureConvertedAN(string ch1, string ch2, List<string> lstRegs, ObservableCollection<List<ViewModel.Register>> registers,
            ObservableCollection<List<GenericNet.Model.Node.AnalogReadValues>> DataItemsAn, string headerAN1, string headerAN2, GenericNet.ViewModel.HomeViewModel.AnalogValues anVal, string valoreCH1, string valoreCH2)
        {
            // Each branch adds a register code to the caller's lstRegs, finds that code's row with
            // searchRegisters, and reads the resolution text four rows further on. A table without
            // the code throws KeyNotFoundException.
            if (ch1.Contains("IN 0-10"))
            {
                lstRegs.Add("H000F");
                var responsedictReg_vis = searchRegisters(lstRegs, registers);
                // The "12" and "8" tests are separate ifs, so a value containing both is converted
                // twice and the 8-bit formula runs last.
                if (registers[responsedictReg_vis["H000F"] + 4][0].value.Contains("12"))
                {
                    // For a 12-bit reading, the measure is divided by 16 and then scaled to 0 to
                    // 10. Example: 32760 / 16 = 2047.5, and 2047.5 * 10 / 4095 = 5.0. The result
                    // is rounded to two decimals and stored as text.
                    anVal.header1 = Math.Round(Convert.ToDouble(DataItemsAn[1][0].Measure) / 16 * 10 / 4095, 2).ToString();
                    // The header text is parsed back with the same culture it was written in.
                    // Readings above 10 on an input channel show a warning box, though the value
                    // is still returned.
                    if (Convert.ToDouble(anVal.header1) > 10)
                        MessageBox.Show("Warning: Input voltage dangerous on channel1!");
                }
                if (registers[responsedictReg_vis["H000F"] + 4][0].value.Contains("8"))
                {
                    // An 8-bit reading scales directly: a measure of 255 gives 10.
                    anVal.header1 = Math.Round(Convert.ToDouble(DataItemsAn[1][0].Measure) * 10 / 255, 2).ToString();
                    if (Convert.ToDouble(anVal.header1) > 10)
                        MessageBox.Show("Warning: Input voltage dangerous on channel1!");
                }
            }
            // Output channels use the register code H000D and the same formulas, but show no
            // warning.
            if(ch1.Contains("OUT 0-10"))
            {
                int progr = 4;
                lstRegs.Add("H000D");
                var responsedictReg_vis = searchRegisters(lstRegs, registers);
                if (registers[responsedictReg_vis["H000D"]+progr][0].value.Contains("12"))
                {
                    anVal.header1 = Math.Round(Convert.ToDouble(DataItemsAn[1][0].Measure) / 16 * 10 / 4095, 2).ToString();
                }
                if (registers[responsedictReg_vis["H000D"] + progr][0].value.Contains("8"))
                {
                    anVal.header1 = Math.Round(Convert.ToDouble(DataItemsAn[1][0].Measure) * 10 / 255, 2).ToString();
                }
            }
            if (ch1.Contains("IN 4-20"))
            {
                lstRegs.Add("H000F");
                var responsedictReg_vis = searchRegisters(lstRegs, registers);
                if (registers[responsedictReg_vis["H000F"] + 4][0].value.Contains("12"))
                {
                    // For the current range, the reading is scaled to a 16-wide span and offset by
                    // 4. Example: a measure of 65520 gives 4095 after dividing by 16, and 4095 *
                    // 16 / 4095 + 4 = 20.
                    anVal.header1 = Math.Round((Convert.ToDouble(DataItemsAn[1][0].Measure) / 16 * 16 / 4095) + 4, 2).ToString();
                    if (Convert.ToDouble(anVal.header1) > 20)
                        MessageBox.Show("Warning: Input current dangerous on channel1!");
                }
                if (registers[responsedictReg_vis["H000F"] + 4][0].value.Contains("8"))
                {
                    // 8-bit current example: 128 * 16 / 255 = 8.03, plus 4 gives 12.03.
                    anVal.header1 = Math.Round((Convert.ToDouble(DataItemsAn[1][0].Measure) * 16 / 255) + 4, 2).ToString();
                    if (Convert.ToDouble(anVal.header1) > 20)
                        MessageBox.Show("Warning: Input current dangerous on channel1!");
                }
            }
            if (ch1.Contains("OUT 4-20"))
            {
                lstRegs.Add("H000D");
                var responsedictReg_vis = searchRegisters(lstRegs, registers);
                if (registers[responsedictReg_vis["H000D"] + 4][0].value.Contains("12"))
                {
                    anVal.header1 = Math.Round((Convert.ToDouble(DataItemsAn[1][0].Measure) / 16 * 16 / 4095) + 4, 2).ToString();
                }
                if (registers[responsedictReg_vis["H000D"] + 4][0].value.Contains("8"))
                {
                    anVal.header1 = Math.Round((Convert.ToDouble(DataItemsAn[1][0].Measure) * 16 / 255) + 4, 2).ToString();
                }
            }
            // Channel two repeats the channel one logic with register codes H0010 for inputs and
            // H000E for outputs, reads its measure from DataItemsAn[2], and writes header2.
            if (ch2.Contains("IN 0-10"))
            {
                lstRegs.Add("H0010");
                var responsedictReg_vis = searchRegisters(lstRegs, registers);
                if (registers[responsedictReg_vis["H0010"] + 4][0].value.Contains("12"))
                {
                    anVal.header2 = Math.Round(Convert.ToDouble(DataItemsAn[2][0].Measure) / 16 * 10 / 4095, 2).ToString();
                    if (Convert.ToDouble(anVal.header2) > 10)
                        MessageBox.Show("Warning: Input voltage dangerous on channel2!");
                }

                if (registers[responsedictReg_vis["H0010"] + 4][0].value.Contains("8"))
                {
                    anVal.header2 = Math.Round(Convert.ToDouble(DataItemsAn[2][0].Measure) * 10 / 255, 2).ToString();
                    if (Convert.ToDouble(anVal.header2) > 10)
                        MessageBox.Show("Warning: Input voltage dangerous on channel2!");
                }
            }
            if (ch2.Contains("OUT 0-10"))
            {
                lstRegs.Add("H000E");
                var responsedictReg_vis = searchRegisters(lstRegs, registers);
                if (registers[responsedictReg_vis["H000E"] + 4][0].value.Contains("12"))
                {
                    anVal.header2 = Math.Round(Convert.ToDouble(DataItemsAn[2][0].Measure) / 16 * 10 / 4095, 2).ToString();
                }

                if (registers[responsedictReg_vis["H000E"] + 4][0].value.Contains("8"))
                {
                    anVal.header2 = Math.Round(Convert.ToDouble(DataItemsAn[2][0].Measure) * 10 / 255, 2).ToString();
                }
            }
            if (ch2.Contains("IN 4-20"))
            {
                lstRegs.Add("H0010");
                var responsedictReg_vis = searchRegisters(lstRegs, registers);
                if (registers[responsedictReg_vis["H0010"] + 4][0].value.Contains("12"))
                {
                    anVal.header2 = Math.Round((Convert.ToDouble(DataItemsAn[2][0].Measure) / 16 * 16 / 4095) + 4, 2).ToString();
                    if (Convert.ToDouble(anVal.header2) > 20)
                        MessageBox.Show("Warning: Input current dangerous on channel2!");
                }

                if (registers[responsedictReg_vis["H0010"] + 4][0].value.Contains("8"))
                {
                    anVal.header2 = Math.Round((Convert.ToDouble(DataItemsAn[2][0].Measure) * 16 / 255) + 4, 2).ToString();
                    if (Convert.ToDouble(anVal.header2) > 20)
                        MessageBox.Show("Warning: Input current dangerous on channel2!");
                }
            }
            if (ch2.Contains("OUT 4-20"))
            {
                lstRegs.Add("H000E"); 
                var responsedictReg_vis = searchRegisters(lstRegs, registers);
                if (registers[responsedictReg_vis["H000E"] + 4][0].value.Contains("12"))
                {
                    anVal.header2 = Math.Round((Convert.ToDouble(DataItemsAn[2][0].Measure) / 16 * 16 / 4095) + 4, 2).ToString();
                }

                if (registers[responsedictReg_vis["H000E"] + 4][0].value.Contains("8"))
                {
                    anVal.header2 = Math.Round((Convert.ToDouble(DataItemsAn[2][0].Measure) * 16 / 255) + 4, 2).ToString();
                }
            }

            // When a channel's text matches none of the four ranges, its header keeps the value
            // that anVal already held.
            return Tuple.Create(anVal.header1, anVal.header2);
        }
        /*metodo che ritorna la stringa reversata */
        public string reverseString(string stringToReverse)
        {
            // Reverses UTF-16 code units, so "abc" becomes "cba" and an empty string stays empty.
            char[] charArray = stringToReverse.ToCharArray();
            Array.Reverse(charArray);
            return new string(charArray);
        }
    }
}
