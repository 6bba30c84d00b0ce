/*
 * Reads the device's live input or output process bytes over the serial link and turns them into
 * text for display. Each method takes a node index from the selected item's text and sends one
 * read command. It copies the hex byte payload of a matching reply into the node's input or output
 * byte array. When the index is not zero it loads that node's bit widths into the tree helper, and
 * then IolistUpdate builds the returned text from those bytes and widths.
 */
using GenericNet.Model.Network;
using GenericNet.Model.Serial_communication;
using GenericNet.Model.Tree;
using System;

namespace GenericNet.Model.Node
{
    public class AnalogReadValues
    {
        public string Offset { get; set; }
        public string Lunghezza { get; set; }
        public string Measure { get; set; }
        public string header1 { get; set; }
        public string header2 { get; set; }
        

        public string getInputValuesAN(object _selected_object, serial_communication sc, Class_node nodo, Class_network net, TreeUtils ct, int BitSizeL, int BitSizeL2)
        {
            
            string current_node;
            string val;
            string command1; int answr1; int numBit; int NumByt;
            bool[] tmp = new bool[ct.NbitI];

            Tuple<bool[], string> ioList;
            int nodeIdx = 0;
            // Nodo selezionato

            string[] vect = _selected_object.ToString().Split('_')[1].Split(' ');
            // The node index is the text after the first underscore of the selected item's
            // ToString, up to the first space, so "Name_3 x" gives 3; text without an underscore
            // makes Split('_')[1] throw.
            nodeIdx = Convert.ToInt32(vect[0]);

            command1 = "8 : IOReadInp";

            current_node = sc.send_cmd(command1);

            // The first reply character, read as hex, echoes the command number; any other value
            // leaves ByteInput as it was, and IolistUpdate then works on the previous bytes.
            answr1 = Convert.ToInt16(current_node.Substring(0, 1), 16);

            if (answr1 == 8)
            {
                // Reply layout: chars 2-5 hold the bit count, chars 7-10 the byte count, and the
                // payload starts at 12 with two hex chars per byte; "8 0010 0002 A5FF" gives 16
                // bits, 2 bytes, ByteInput[0]=0xA5 and ByteInput[1]=0xFF.
                numBit = Convert.ToInt16(current_node.Substring(2, 4), 16);
                NumByt = Convert.ToInt16(current_node.Substring(7, 4), 16);
                int updt = 12;
                for (int idx = 0; idx <= NumByt - 1; idx++)
                {
                    nodo.ByteInput[idx] = Convert.ToByte(current_node.Substring(updt, 2), 16);
                    updt = updt + 2;
                }
            }

            // Index 0 keeps whatever widths ct already holds; otherwise the widths of that
            // net.spix entry feed IolistUpdate.
            if (nodeIdx != 0)
            {
                ct.NbitII = net.spix[nodeIdx].obitIN;
                ct.NbitI = net.spix[nodeIdx].bitIN;
                ct.NbitO = net.spix[nodeIdx].bitOUT;
                ct.NbitOI = net.spix[nodeIdx].obitOUT;

            }
            ioList = nodo.IolistUpdate(ct, nodo, net, BitSizeL, BitSizeL2);

            return ioList.Item2;
        }

        public string getOutputValuesAN(object _selected_object, serial_communication sc, Class_node nodo, Class_network net, TreeUtils ct, int BitSizeL, int BitSizeL2)
        {
            string current_node;
            string val;
            string command1; int answr1; int numBit; int NumByt;
            bool[] tmp = new bool[ct.NbitI];
            Tuple<bool[], string> ioList;
            int nodeIdx = 0;
            // Nodo selezionato

            string[] vect = _selected_object.ToString().Split('_')[1].Split(' ');
            nodeIdx = Convert.ToInt32(vect[0]);

            command1 = "9 : IOReadOut";

            current_node = sc.send_cmd(command1);

            answr1 = Convert.ToInt16(current_node.Substring(0, 1), 16);

            // Same reply layout as the input read, but with command number 9 and the payload going
            // to ByteOutput.
            if (answr1 == 9)
            {
                numBit = Convert.ToInt16(current_node.Substring(2, 4), 16);
                NumByt = Convert.ToInt16(current_node.Substring(7, 4), 16);
                int updt = 12;
                for (int idx = 0; idx <= NumByt - 1; idx++)
                {
                    nodo.ByteOutput[idx] = Convert.ToByte(current_node.Substring(updt, 2), 16);
                    updt = updt + 2;
                }
            }

            if (nodeIdx != 0)
            {
                ct.NbitII = net.spix[nodeIdx].obitIN;
                ct.NbitI = net.spix[nodeIdx].bitIN;
                ct.NbitO = net.spix[nodeIdx].bitOUT;
                ct.NbitOI = net.spix[nodeIdx].obitOUT;

            }
            ioList = nodo.IolistUpdate(ct,nodo,net, BitSizeL, BitSizeL2);
            return ioList.Item2;
        }

    }
    

}
