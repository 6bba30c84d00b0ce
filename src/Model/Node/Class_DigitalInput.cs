/*
 * Reads a node's digital input states over the serial link and returns a chosen slice of them as
 * booleans. getStatusDI sends one query, rebuilds nodo.DigitalIOStatus as a bit string from the
 * reply's hex payload, then picks LenghtDigitalStatus characters counted back from the end of that
 * string. The node's status string is replaced on each call.
 */
namespace GenericNet.Model.Node  
{  
    using System;  
    using Configuratore_XC3.Model.Common;  
    using Serial_communication;  
    using Model.Serial_communication;  
    using Node;  
    using Network;  
    using Tree;  
    
    
    public class Class_DigitalInput  
    {  
        //------------------------------------  
        //Public properties  
        //------------------------------------  
        public Int32 PictureID {get;set; }  
        public String Name {get;set;}  
        public string PictureString  
        {  
            get  
            {  
                return GenericUtility.getCurrentPath() + @"\Images\" + this.PictureID.ToString() + ".png";  
            }  
        }  

        //------------------------------------  
        //Private fields  
        //------------------------------------  
        private Configuratore_XC3.Model.Common.Class_utility utils = new Configuratore_XC3.Model.Common.Class_utility();  
        //------------------------------------  
        //Public methods  
        //------------------------------------ 

        #region DI panel
        /// <summary>  
        /// Return array of boolean which contains the status of Digital inputs  
        /// </summary>  
        public bool[] getStatusDI(string _selected_object, TreeUtils ct, Class_node nodo, serial_communication sc, Class_network net)  
        {  
            String dataString;  
            String returnvalue;  
            int ritorno, rr;  
            int inode, RIds;  
            int nterm = 0;  
            // Sized before the reply arrives; any entry whose character is not '0' or '1' stays
            // false.
            bool[] retvector = new bool[Convert.ToInt32(nodo.LenghtDigitalStatus)]; 

            // Takes the text between the first '_' and the next space, so a selection like "Node_3
            // A" gives terminal 3; a name without '_' throws IndexOutOfRangeException.
            String[] n1 = _selected_object.Split('_')[1].Split(' ');  
            nterm = Convert.ToInt32(n1[0]);  

            dataString = "8 : IOReadInp";  
            returnvalue = sc.send_cmd(dataString);  

            ritorno = Convert.ToInt16(returnvalue.Substring(0, 1), 16);  
            
            if (ritorno == 8) //IOReadInpRET  
            {  
                rr = Convert.ToInt16(returnvalue.Substring(2, 4), 16);  
                inode = Convert.ToInt16(returnvalue.Substring(7, 4), 16);  

                //Convert hex answer in to a binary string  
                nodo.DigitalIOStatus = "";  
                string lstr = "";  
                // Walks two-character hex pairs from the end of the reply back to index 12, so the
                // last pair becomes the start of the bit string; a 16-character reply is read at
                // 14, then at 12.
                for (int i = returnvalue.Length - 2; i >= 12; i -= 2)  
                {  
                    lstr = returnvalue.Substring(i, 2);  
                    nodo.DigitalIOStatus += this.utils.getBinaryFrom2Hex(lstr);  
                    lstr = "";  
                }  
            }  
            else throw new Exception("IOReadInp failed: " + returnvalue);  

            char c;  
            int pos;  

            // Counts back from the string's end: with 16 bits, FirstDigitalStatus 2 and
            // LenghtDigitalStatus 3, it reads indices 13, 12 and 11 into entries 0, 1 and 2.
            pos = nodo.DigitalIOStatus.Length - 1 - Convert.ToInt32(nodo.FirstDigitalStatus);  
            for (int i = 0; i < Convert.ToInt32(nodo.LenghtDigitalStatus); i++)  
            {  
                c = nodo.DigitalIOStatus[pos - i];  
                if (c == '0') retvector[i] = false;  
                else if (c == '1') retvector[i] = true;  
            }  

            // Terminal 0 leaves the tree helper's bit counts unchanged.
            if (nterm != 0)  
            {  
                ct.NbitII = net.spix[nterm].obitIN;  
                ct.NbitI = net.spix[nterm].bitIN;  
                ct.NbitO = net.spix[nterm].bitOUT;  
                ct.NbitOI = net.spix[nterm].obitOUT;  
            }  

            return retvector;  
        }  
        #endregion  

    }  
}  
