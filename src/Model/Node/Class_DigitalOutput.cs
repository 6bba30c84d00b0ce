/*
 * Reads and writes a node's digital outputs over the serial link. get_info_DO follows the same
 * steps as the input read: it sends an output query, rebuilds nodo.DigitalIOStatus from the hex
 * reply, and returns the chosen slice of bits together with the selected terminal's obitOUT value.
 * write_DO keeps a caller-owned boolean array in step with the device: it changes entries in that
 * array and sends one IOWriteOut command for each change, without reading the replies. The
 * index_sel value passed to write_DO offsets every terminal number it sends.
 */
namespace GenericNet.Model.Node  
{  
    using System;  
    using System.Linq;  
    using Configuratore_XC3.Model.Common;  
    using Serial_communication;  
    using Model.Serial_communication;  
    using Node;  
    using Network;  
    using Tree;  
    
    /// <summary>
    /// Inherits Class_node, yet both methods work on the node passed in as nodo or on the caller's
    /// array, not on this instance's inherited members.
    /// </summary>
    public class Class_DigitalOutput : Class_node  
    {  
        //------------------------------------  
        //Public properties  
        //------------------------------------  
        public Int32 PictureID { get; set; }  
        public String Name { get; set; }  
        public String NameButton { get; set; }  
        public string PictureString  
        {  
            get  
            {  
                return GenericUtility.getCurrentPath() + @"\Images\" + this.PictureID.ToString() + ".png";  
            }  
        }  

        //------------------------------------  
        //Public field  
        //------------------------------------  
        public String tipo = "IN";  
        //------------------------------------  
        //Private fields  
        //------------------------------------  
        private Configuratore_XC3.Model.Common.Class_utility utils = new Configuratore_XC3.Model.Common.Class_utility();  
        //------------------------------------  
        //Public methods  
        //------------------------------------  
        #region DO panel
        public Tuple<bool[], Int32> get_info_DO(Object _selected_object, serial_communication sc, Class_node nodo, Class_network net, TreeUtils ct)  
        {  
            string dataString;  
            string returnvalue;  
            int ritorno, rr;  
            int inode, RIds;  
            int nterm = 0;  
            bool[] retvector = new bool[Convert.ToInt32(nodo.LenghtDigitalStatus)];  
            Tuple<bool[], string> ret;  
            // Same parsing as for inputs, applied to the selected object's ToString(): "Node_3 A"
            // gives terminal 3.
            String[] n1 = _selected_object.ToString().Split('_')[1].Split(' ');  
            nterm = Convert.ToInt32(n1[0]);  

            dataString = "9 : IOReadOut";  
            returnvalue = sc.send_cmd(dataString);  

            // Only a reply whose first character is hex 9 is accepted; anything else throws.
            ritorno = Convert.ToInt16(returnvalue.Substring(0, 1), 16);  
            
            if (ritorno == 9) //IOReadOutRET  
            {  
                rr = Convert.ToInt16(returnvalue.Substring(2, 4), 16);  
                inode = Convert.ToInt16(returnvalue.Substring(7, 4), 16);  

                //Convert hex answer in to a binary string  
                nodo.DigitalIOStatus = "";  
                string lstr = "";  
                for (int i = returnvalue.Length - 2; i >= 12; i -= 2)  
                {  
                    lstr = returnvalue.Substring(i, 2);  
                    nodo.DigitalIOStatus += this.utils.getBinaryFrom2Hex(lstr);  
                    lstr = "";  
                }  
            }  
            else throw new Exception("IOReadOut failed: " + returnvalue);  
            
            char c;  
            int pos;  

            pos = nodo.DigitalIOStatus.Length - 1 - Convert.ToInt32(nodo.FirstDigitalStatus);  
            for (int i = 0; i < Convert.ToInt32(nodo.LenghtDigitalStatus); i++)  
            {  
                c = nodo.DigitalIOStatus[pos - i];  
                if (c == '0') retvector[i] = false;  
                else if (c == '1') retvector[i] = true;  
            }  

            if (nterm != 0)  
            {  
                ct.NbitII = net.spix[nterm].obitIN;  
                ct.NbitI = net.spix[nterm].bitIN;  
                ct.NbitO = net.spix[nterm].bitOUT;  
                ct.NbitOI = net.spix[nterm].obitOUT;  
            }  

            // Unlike the bit-count copy above, this reads net.spix[nterm].obitOUT even when nterm
            // is 0, so spix must have an entry at index 0.
            return Tuple.Create(retvector, Convert.ToInt32(net.spix[nterm].obitOUT));  
        } 

        /// <summary>
        /// Changes the caller's array in place and returns that same array. index "ALL" sets every
        /// entry true and "ALLN" sets every entry false, each sending one command per entry; any
        /// other index must parse as an integer and flips only that one entry.
        /// </summary>
        public bool[] write_DO(string index, serial_communication sc, bool[] ret_vect_status_nodes, int index_sel)  
        {  
            string returnvalue = "";  
            string dataString, strTerminalNode, strBitOutput, strBitOutputValue;  
            int ritorno, rr;  
            int nbitOut = 0;  
            
            //------------------  
            if (index == "ALL")  
            {  
                //!!!!!!!!!!!!!NB: l'indice deve riferirsi al ritorno degli ingressi  
                for (int i = 0; i < ret_vect_status_nodes.Count(); i++)  
                {  
                    ret_vect_status_nodes[i] = true;  
                    nbitOut = 1;  

                    // Terminal numbers run from index_sel upward, one per array entry: with
                    // index_sel 16 and four entries, commands go to 16, 17, 18 and 19.
                    strTerminalNode = sc.Str4Hex(index_sel + i);  
                    strBitOutput = sc.Str4Hex(nbitOut);  
                    strBitOutputValue = sc.Str4Hex(1);  
                    // All three branches use the same command layout: terminal, new bit value,
                    // then a fixed 1, each formatted by sc.Str4Hex.
                    dataString = "A " + strTerminalNode + " " + strBitOutput + " " + strBitOutputValue + " : IOWriteOut";  

                    // The reply is kept only in returnvalue and never checked, so a failed write
                    // still leaves the array entry changed.
                    returnvalue = sc.send_cmd(dataString);  
                }  
            }  
            else if (index == "ALLN")  
            {  
                for (int i = 0; i < ret_vect_status_nodes.Count(); i++)  
                {  
                    ret_vect_status_nodes[i] = false;  
                    nbitOut = 0;  

                    strTerminalNode = sc.Str4Hex(index_sel + i);  
                    strBitOutput = sc.Str4Hex(nbitOut);  
                    strBitOutputValue = sc.Str4Hex(1);  
                    dataString = "A " + strTerminalNode + " " + strBitOutput + " " + strBitOutputValue + " : IOWriteOut";  

                    returnvalue = sc.send_cmd(dataString);  
                }  
            }  
            else  
            {  
                // Toggles the entry: a false entry sends 1 and becomes true, and a true entry
                // sends 0 and becomes false. With index "2" and index_sel 16, the command targets
                // terminal 18.
                if (ret_vect_status_nodes[Convert.ToInt32(index)] ==false)   
                {  
                    nbitOut = 1;  
                }  
                else  
                {  
                    nbitOut = 0;  
                }  
      
                ret_vect_status_nodes[Convert.ToInt32(index)] = Convert.ToBoolean(nbitOut); //lastato invertito  

                strTerminalNode = sc.Str4Hex(index_sel + Convert.ToInt32(index));  
                strBitOutput = sc.Str4Hex(nbitOut);  
                strBitOutputValue = sc.Str4Hex(1);  
                dataString = "A " + strTerminalNode + " " + strBitOutput + " " + strBitOutputValue + " : IOWriteOut";  

                returnvalue = sc.send_cmd(dataString);  
            }  
            //------------------  
            return ret_vect_status_nodes;  
        } 
        #endregion  

    }  

}  
