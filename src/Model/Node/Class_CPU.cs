/*
 * Talks to the CPU board over a serial port and decodes its topology reply into the network model
 * and a display tree. Connect opens the port, sends the tree request and hands the reply to
 * check_response. check_response decodes the card type from the first four characters and the node
 * count from the next four, then reads fixed-width hex records from position 9. extract_info walks
 * those records recursively to fill net.spix and hang items under DataTree, and extract_nbits_net
 * re-parses the same records to total input and output bits. GetDummyString repeats the header and
 * record parsing without a tree and returns the text that follows the records.
 */
using Configuratore_XC3.Model.Tree;
using GenericNet.Model.Network;
using GenericNet.Model.Serial_communication;
using GenericNet.Model.Tree;
using GenericNet.Model.XML;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Windows.Forms;


namespace GenericNet.Model.Node
{


    /// <summary>
    /// Questa classe rappresenta il CPU scheda madre dove si configurano i nodi
    /// </summary>
    public class Class_CPU : Class_node
    {
        // Informazioni base per la gestione del nodo

        public int identificativo;
        /// <summary>
        /// Holds the enum name chosen by DecodeCardType_sub; check_response and GetDummyString
        /// treat "_NOTPRESENT" as no card present.
        /// </summary>
        public string type_node;
        /// <summary>
        /// Used as the root tree label, stored under key N0 and copied to Cpu.Type.
        /// </summary>
        public string name_node;
        public string description_node;


        /// <summary>
        /// Positions of buses in a tab set; these are not the EN_CPU_COMM_BUS codes, e.g. CAN is 2
        /// here but 0x01 there.
        /// </summary>
        public enum En_TAB
        {
            ETHERCAT = 0
            , ETHERNETIP = 1
            , CAN = 2
            , PROFIBUS = 3
            , PROFINET = 4
            , DEVICENET = 5
        }

        /// <summary>
        /// Bus codes of the CPU card; DecodeCardType maps a reply prefix whose three digits match
        /// the hex value, so "021 " becomes ETHERCAT (0x21).
        /// </summary>
        public enum EN_CPU_COMM_BUS
        {
            _NOTPRESENT = 0x00
        , ETHERCAT = 0x21
        , PROFINET = 0x22
        , ETHERNETIP = 0x23
        , POWERLINK = 0x24
        , CAN = 0x01
        , DEVICENET = 0x02
        , PROFIBUS = 0x11
        , MODBUS = 0x31
        , CCLINK = 0x41
        , SERCOS = 0x51
        }


        // Identificativo del nodo
        // 0xAABB
        // AA = Protocollo
        // AA = 0x00 : CPU
        // AA = 0x01 : CAN
        // AA = 0x02 : DeviceNet
        // AA = 0x11 : ProfibusDP
        // AA = 0x21 : EtherCAT
        // AA = 0x22 : ProfiNet
        // AA = 0x23 : EtherNet/IP

        // BB = 0xAA : CPU
        // BB = 0xBB : MasterNode
        // BB = 0xCC : RemoteIO
        // BB = 0xDD : Static
        // BB = 0xEE : DInamic

        // CPU (Scheda passata)
        public ulong _IpAdd;                            // IP Address  : 11111111222222223333333344444444  --> 255    255    255    255    -->  11111111:222222:222222:333333:333333:444444:444444
        public ulong _IPmsk;                            // Ipm Mask    : 11111111222222224444444455555555  --> 255    255    255    255
        public ulong _IPgwy;                            // IP Gateway  : 11111111222222225555555566666666  --> 255    255    255    255
        public string _ExtName;                     // Name 32 characters             11111111  --> Reserved 

        public string _Oem_Pwd;                     // Password 32 character (<4 -> non abilitata)
        public ushort _Flags;                           // Flag generali,  Flag[0] : ...
        public ushort _ProcImg_NOut;
        public ushort _ProcImg_NInp;

        public ulong _Board_SN_number;              //             4B = S/N
        public string _Board_MacAddress;            //             6B = Mac-address

        public ushort _SWaddr;
        public ushort _SWdip;
        public ushort _SWrot1;
        public ushort _SWrot10;

        public ushort _SWbut;

        /// <summary>
        /// Parent addresses (the digits of each N key) of the records placed by extract_info. Being
        /// an instance field, it keeps growing across recursive calls and across repeated decoding
        /// on the same object. Its last two entries decide when tr2 jumps back to a root child.
        /// </summary>
        private List<int> lst_index = new List<int>();
        
        /// <summary>
        /// Root of the display tree; check_response and GetDummyString dereference it, so it must
        /// be set first, as Connect does.
        /// </summary>
        private TreeViewItemNode _DataTree;
        public TreeViewItemNode DataTree
        {
            get
            {
                return _DataTree; 
            }
            set 
            {
                _DataTree = value;
            }
        }


        /// <summary>
        /// Passed on to extract_info and extract_info_dummy as their res argument.
        /// </summary>
        public ObservableCollection<TreeViewItemNode> _firstGeneration;

        /// <summary>
        /// Opens the port with the chosen serial type, sends the tree request and passes the reply
        /// to check_response; the raw reply also goes back to the caller through serialResponse.
        /// </summary>
        public Tuple<TreeViewItemNode, Class_node> Connect(serial_communication sc, string _selectedSerialType, Class_CPU processor, Class_network net,Class_node nodo, out string serialResponse)
        {
            // A fresh root on each call, so items from an earlier connection do not carry over;
            // lst_index is not reset here.
            DataTree = new TreeViewItemNode();

            string currentExcecutablePath = Directory.GetCurrentDirectory();

            XML_library xml_lib = new XML_library();
            // Serial settings come from serial_param.xml in the current working directory.
            Dictionary<string, string> info = xml_lib.readXML(currentExcecutablePath, "serial_param.xml");

            bool isOpen = sc.OpenPort(info, _selectedSerialType.ToString());

            serialResponse = sc.send_cmd("0: Tree");

            return check_response(serialResponse,processor,net, nodo);
        }

        /// <summary>
        /// Returns the root tree item paired with the node holding the bit totals. It returns null
        /// when the reply is empty, does not start with "0", or names an unknown card. Example
        /// header "021 0003 " gives ETHERCAT and 3 nodes, with a separator at index 8 and the first
        /// record at index 9.
        /// </summary>
        public Tuple<TreeViewItemNode, Class_node> check_response(string response,Class_CPU processor, Class_network net, Class_node nodo)
        {
            int index_node = 0;
            Dictionary<string, string> node_tree = new Dictionary<string, string>();
            Dictionary<string, string> node_list = new Dictionary<string, string>();
                   
            List <TreeViewItemNode> res = new List<TreeViewItemNode>();
            Tuple<TreeViewItemNode, Class_node> firstGeneration = null;
            Tuple<TreeViewItemNode, Class_node> tr = null;

            if (response.Length > 0)
            {
                if (response.Substring(0, 1) == "0")
                {
                    DecodeCardType(response.Substring(0, 4), processor);
                    if (processor.type_node != EN_CPU_COMM_BUS._NOTPRESENT.ToString())
                    {
                        // Four hex chars after the four-char card prefix; this count bounds every
                        // record loop below.
                        net.num_nodes = Convert.ToInt16(response.Substring(4, 4), 16);
                        Configuratore_XC3.Model.Cpu.Type = processor.name_node;
                        Configuratore_XC3.Model.Cpu.NumberOfNodes = net.num_nodes;

                        // N0 is the root key: records whose address is 0 are placed directly under
                        // DataTree.
                        node_tree.Add("N0", processor.name_node);
                        DataTree.Name = processor.name_node;

                        index_node = 9;
                        nodo.numTotalNodes = 0;
                        // Both passes start at record 0 and index 9 on the same reply and write
                        // the same parsed values into net.spix; the first builds the tree, the
                        // second sums the bits.
                        firstGeneration = extract_info(0, index_node, "N0", node_tree, DataTree, net, nodo, response, _firstGeneration, DataTree);
                        Class_node addbit = extract_nbits_net(0, index_node, "N0", node_tree, DataTree, net, nodo, response, _firstGeneration, DataTree);

                        tr = Tuple.Create(firstGeneration.Item1, addbit);
                    }
                    
                }
            }
            return tr;
        }

        

        /// <summary>
        /// Parses records from start onward into net.spix and places each one as a tree item named
        /// Name_index. NNG is the parent key being filled, tr stays the root, and tr2 is the item
        /// receiving children. A record's key is "N" plus its myOwnAddr and is matched against the
        /// numeric suffix of item names, so it refers to the record index of its parent. On a key's
        /// first sighting, check_nodo finds that parent and the method recurses on the same record
        /// with that key as NNG.
        /// </summary>
        public Tuple<TreeViewItemNode, Class_node> extract_info(int start, int index_node, string NNG, Dictionary<string, string> node_tree, TreeViewItemNode tr, Class_network net, Class_node nodo, string response, ObservableCollection<TreeViewItemNode> res, TreeViewItemNode tr2)
        {
            int cmp = 0;
            bool exit = false;
            bool out_rc = false;
            string nodeToCheck;
            List<string> struct_nodes = new List<string>();
            int index = 0;
            int id_n = 0;
            int first = 0;
            string id, id2;
            id = ""; id2 = "";

            for (int idx = start; idx < net.num_nodes; idx++)

            {
                // Start of this record, kept so that the new-key branch can re-parse it in the
                // recursive call.
                index = index_node;

                // Record layout in hex: 2 chars of ID, then 4 each for address, bitIN, bitOUT,
                // obitIN, obitOUT and Alive, then one separator, 27 chars in all.
                net.spix[idx].ID = (EN_SPIX_ID_DEVICE)Convert.ToInt32(response.Substring(index_node, 2), 16);
                index_node += 2;
                net.spix[idx].myOwnAddr = Convert.ToInt16(response.Substring(index_node, 4), 16);
                index_node += 4;
                net.spix[idx].bitIN = Convert.ToInt16(response.Substring(index_node, 4), 16);
                index_node += 4;
                net.spix[idx].bitOUT = Convert.ToInt16(response.Substring(index_node, 4), 16);
                index_node += 4;
                net.spix[idx].obitIN = Convert.ToInt16(response.Substring(index_node, 4), 16);
                index_node += 4;
                net.spix[idx].obitOUT = Convert.ToInt16(response.Substring(index_node, 4), 16);
                index_node += 4;
                // If Alive is missing or not hex, the exception is swallowed: Alive keeps its
                // previous value and index_node does not advance by 4, so that record takes 23
                // chars.
                try
                {
                    net.spix[idx].Alive = Convert.ToInt16(response.Substring(index_node, 4), 16);
                    index_node += 4;
                }
                catch (Exception e) {; }
                index_node += 1;

                DecodeNodeType(idx, net);

                nodeToCheck = "N" + net.spix[idx].myOwnAddr;

                string backgroundColor = getBackgroundColor(net, idx);
                string foregroundColor = getForegroundColor(net, idx);


                if (node_tree.Keys.Contains(nodeToCheck) == true)
                {

                    // A known key adds an item only when it is the parent key of this call;
                    // records with other known keys add nothing here.
                    if (nodeToCheck == NNG)
                    {
                        if (idx != 1000)
                            first = idx;
                        // tr2 equal to the root means children go straight under the root, as
                        // happens for key N0.
                        if (tr2 == tr)
                        {
                            tr.Children.Add(new TreeViewItemNode { Name = net.spix[idx].Name + "_" + idx, BackgroundColor = backgroundColor, ForegroundColor = foregroundColor });

                            struct_nodes.Add(net.spix[idx].Name + "_" + idx);

                            lst_index.Add(Int32.Parse(extract(nodeToCheck)));

                        }
                        else
                        {
                            tr2.Children.Add(new TreeViewItemNode { Name = net.spix[idx].Name + "_" + idx, BackgroundColor = backgroundColor, ForegroundColor = foregroundColor });

                            struct_nodes.Add(net.spix[idx].Name + "_" + idx);
                            lst_index.Add(Int32.Parse(extract(nodeToCheck)));

                            // For the records that follow, if the new parent address is lower than
                            // the previous one, tr2 is reset to the root child at that position.
                            // For example, lst_index ending in 3, 1 moves tr2 to tr.Children[1],
                            // which relies on root children being in address order.
                            if (lst_index[lst_index.Count() - 1] < lst_index[lst_index.Count() - 2])
                            {
                                tr2 = tr.Children[lst_index[lst_index.Count() - 1]];
                            }
                        }
                    }
                }
                else
                {
                    // First sighting of this key: registering it in node_tree lets later records
                    // with the same address take the branch above.
                    struct_nodes.Add(net.spix[idx].Name + "_" + idx);
                    lst_index.Add(Int32.Parse(extract(nodeToCheck)));
                    node_tree.Add(nodeToCheck, net.spix[idx].Name + "_" + idx);

                    // id_n becomes the position in struct_nodes whose index suffix equals this
                    // address, and it is passed to check_nodo as test.
                    for (int i = 0; i < struct_nodes.Count(); i++)
                    {
                        if ("N" + struct_nodes[i].Split('_')[1] == nodeToCheck)
                        {
                            id_n = i;
                            break;
                        }
                    }

                    // Finds the item whose name suffix equals this address, starting from the
                    // current tr2.
                    tr2 = check_nodo(nodeToCheck, tr, id_n, tr2, out_rc);                   
                    index_node += 1;
                    // Rewinds to the record start, so the recursive call parses this same record
                    // again and now finds its key equal to NNG.
                    index_node = index;

                    // Both branches pass a key equal to nodeToCheck, since NNG is chosen only when
                    // the two match.
                    if (nodeToCheck != NNG)
                    {
                        extract_info(idx, index_node, nodeToCheck, node_tree, tr, net, nodo, response, res, tr2);
                    }
                    else
                    {        
                        extract_info(idx, index_node, NNG, node_tree, tr, net, nodo, response, res, tr2);
                    }
                                           
                    // Returns right after the recursion, because the remaining records were
                    // handled inside it.
                    return Tuple.Create(tr, nodo);
                }
            }            


            // Written only by the call whose loop reaches the last record.
            nodo.numTotalNodes = net.num_nodes;
            return Tuple.Create(tr, nodo);
        }

        /// <summary>
        /// Decodes the same header and records as check_response without building a tree, and
        /// returns the text after the records. It returns "" for an empty reply, a reply not
        /// starting with "0", or an unknown card. It clears the caller's _tree collection and
        /// renames DataTree, so DataTree must already exist.
        /// </summary>
        public string GetDummyString(string response, string _selectedSerialType, Class_CPU processor, Class_network net, ObservableCollection<TreeViewItemNode> _tree,Class_node nodo, TreeViewItemNode item_current)
        {
            string currentExcecutablePath = Directory.GetCurrentDirectory();
            Dictionary<string, string> info = new Dictionary<string, string>();
            Dictionary<string, string> node_tree = new Dictionary<string, string>();
            List<string> struct_nodes = new List<string>();
                        
            int index_node = 0;

            if (response.Length > 0)
            {
                if (response.Substring(0, 1) == "0")
                {
                    DecodeCardType(response.Substring(0, 4), processor);
                    if (processor.type_node != EN_CPU_COMM_BUS._NOTPRESENT.ToString())
                    {
                        net.num_nodes = Convert.ToInt16(response.Substring(4, 4), 16);
                        _tree.Clear();
                        node_tree.Add("N0", processor.name_node);
                        DataTree.Name = processor.name_node;

                        index_node = 9;
                        string out_resp =  extract_info_dummy(0, index_node, "N0", node_tree, DataTree, net,nodo, response, _firstGeneration, DataTree);
                        return out_resp;
                    }
                    else
                        return "";
                }
                else
                    return "";
            }
            else
                return "";
        }

        /// <summary>
        /// Parses every record from start into net.spix with names and descriptions, then skips 8
        /// more characters and one separator. It returns the rest only if more than 4 characters
        /// remain. In a 100-char reply with records ending at 60, the index becomes 69 and the last
        /// 31 chars are returned; records ending at 87 give index 96 and return "".
        /// </summary>
        public string extract_info_dummy(int start, int index_node, string NNG, Dictionary<string, string> node_tree, TreeViewItemNode tr, Class_network net, Class_node nodo, string response, ObservableCollection<TreeViewItemNode> res, TreeViewItemNode tr2)
        {
            List<string> struct_nodes = new List<string>();
            for (int idx = start; idx < net.num_nodes; idx++)
            {               
                net.spix[idx].ID = (EN_SPIX_ID_DEVICE)Convert.ToInt32(response.Substring(index_node, 2), 16);
                index_node += 2;
                net.spix[idx].myOwnAddr = Convert.ToInt16(response.Substring(index_node, 4), 16);
                index_node += 4;
                net.spix[idx].bitIN = Convert.ToInt16(response.Substring(index_node, 4), 16);
                index_node += 4;
                net.spix[idx].bitOUT = Convert.ToInt16(response.Substring(index_node, 4), 16);
                index_node += 4;
                net.spix[idx].obitIN = Convert.ToInt16(response.Substring(index_node, 4), 16);
                index_node += 4;
                net.spix[idx].obitOUT = Convert.ToInt16(response.Substring(index_node, 4), 16);
                index_node += 4;
                try
                {
                    net.spix[idx].Alive = Convert.ToInt16(response.Substring(index_node, 4), 16);
                    index_node += 4;
                }
                catch (Exception e) { ; }
                index_node += 1;

                DecodeNodeType(idx, net);
            }
            index_node = index_node + 8;

            index_node = index_node + 1;
            if (response.Length - index_node > 4)
            {
                return response.Substring(index_node, (response.Length - index_node));      
            }            
            else
                return "";
                       
        }

        /// <summary>
        /// Searches for the item whose name suffix after the first underscore, prefixed with "N",
        /// equals NN. Direct children of trT2 are checked first, so "N1" under a root with A_0 and
        /// B_1 returns B_1. Failing that, it descends into the first child that has children of its
        /// own and recurses. It returns the first match found, or null.
        /// </summary>
        public TreeViewItemNode check_nodo(string NN, TreeViewItemNode trT,  int test, TreeViewItemNode trT2, bool sup)
        {
            bool b_find = false;
            for (int i = 0; i < trT2.Children.Count(); i++)
            {
                string nodeToCheck = trT2.Children[i].Name;
                if ("N" + nodeToCheck.Split('_')[1] == NN)
                {
                    
                    b_find = true;
                    test = i;
                    trT2 = trT2.Children[i];
                    return trT2;
                }
            }
           

            // cmp ends as the child count of the first child that has children, or 0 when none
            // has, and selects the branch below.
            int cmp = 0;

            foreach (TreeViewItemNode val in trT2.Children)
            {
                cmp = val.Children.Count();
                if (cmp > 0)
                {
                    trT2 = val;
                    break;
                }
            }

            foreach (TreeViewItemNode val in trT2.Children)
            {
                // When no child has children, each child of trT2 is searched in turn and the first
                // non-null result wins. Otherwise only the first child of the chosen subtree is
                // tried, and its result is returned whatever it is.
                if (cmp == 0)
                {
                    trT2 = check_nodo(NN, val, test, val,sup);
                }
                else
                    return check_nodo(NN, val, test, trT2,sup);

                if (trT2 != null)
                {
                    return trT2;
                }
            }
            return null;
        }

        /// <summary>
        /// DUMMY nodes are always LightGray. For other nodes, Alive with 0x4000 and 0x8000 gives
        /// LightGreen, 0x4000 alone gives Yellow, and no 0x4000 gives White. So 0xC000 is
        /// LightGreen and 0x8000 alone is White.
        /// </summary>
        public string getBackgroundColor(Class_network net, int index)
        {
            if (net.spix[index].ID == EN_SPIX_ID_DEVICE.DUMMY)
            {
                return "LightGray";
            }

            if ((net.spix[index].Alive & 0x4000) == 0x4000)    //Check is Profile loaded
            {
                if ((net.spix[index].Alive & 0x8000) == 0x8000)    //Check is Online
                {
                    return "LightGreen";
                }
                else
                    return "Yellow";
            }
            else
            {
                return "White";
            }
        }

        /// <summary>
        /// Returns Black for every node.
        /// </summary>
        public string getForegroundColor(Class_network net, int index)
        {
            return "Black";

        }

        /// <summary>
        /// "N12" gives "12"; a string with no digits gives "", and Int32.Parse in extract_info
        /// throws on that.
        /// </summary>
        public string extract(string a)
        {
            // Reading each character from the input
            // string and forming a new string with only
            // numeric characters
            string s = "";
            for (int i = 0; i < a.Length; i++) {
                if (Char.IsDigit(a[i]))
                    s += a[i];
            }
            // Returning the new formed string
            return s;
        }

        /// <summary>
        /// Parses from the first digit to the end, so "N12" gives 12. Without any digit, IndexOfAny
        /// returns -1 and Substring(0, -1) throws; a non-digit after the first digit makes
        /// int.Parse throw.
        /// </summary>
        public int extract_index_node(string str)
        {
            // take the index of the first digit
            int lenght = str.IndexOfAny("0123456789".ToCharArray());

            // add the digits to str1 from str
            string str1 = str.Substring(0, lenght);

            // string to integer
            int var = int.Parse(str.Substring(lenght));

            return var;
        }

        /// <summary>
        /// Only the first four characters count, three digits and a trailing space; any other text,
        /// including one without the space, yields _NOTPRESENT.
        /// </summary>
        public void DecodeCardType(string cpu_type, Class_CPU processor)
        {
            EN_CPU_COMM_BUS element;

            switch (cpu_type.Substring(0, 4))
            {
                case "001 ":
                    element = EN_CPU_COMM_BUS.CAN;
                    break;
                case "002 ":
                    element = EN_CPU_COMM_BUS.DEVICENET;
                    break;
                case "011 ":
                    element = EN_CPU_COMM_BUS.PROFIBUS;
                    break;
                case "021 ":
                    element = EN_CPU_COMM_BUS.ETHERCAT;
                    break;
                case "022 ":
                    element = EN_CPU_COMM_BUS.PROFINET;
                    break;
                case "023 ":
                    element = EN_CPU_COMM_BUS.ETHERNETIP;
                    break;
                case "024 ":
                    element = EN_CPU_COMM_BUS.POWERLINK;
                    break; ;
                case "031 ":
                    element = EN_CPU_COMM_BUS.MODBUS;
                    break;
                case "041 ":
                    element = EN_CPU_COMM_BUS.CCLINK;
                    break;
                case "051 ":
                    element = EN_CPU_COMM_BUS.SERCOS;
                    break;
                default:
                    element = EN_CPU_COMM_BUS._NOTPRESENT;
                    break;

            }
            DecodeCardType_sub(element, processor);
        }

        /// <summary>
        /// Writes the enum name into type_node and fixed display strings into name_node and
        /// description_node; the default case stores "_NOTPRESENT", which makes check_response
        /// stop.
        /// </summary>
        public void DecodeCardType_sub(EN_CPU_COMM_BUS element, Class_CPU processor)
        {
            switch (element)
            {
                case EN_CPU_COMM_BUS.CAN:
                    processor.type_node = EN_CPU_COMM_BUS.CAN.ToString();
                    processor.name_node = "CX03 - CPU : CanOpen";
                    processor.description_node = "CX03 - CPU Cx3 CanOpen";
                    break;
                case EN_CPU_COMM_BUS.DEVICENET:
                    processor.type_node = EN_CPU_COMM_BUS.DEVICENET.ToString();
                    processor.name_node = "CX02 - CPU : Devicenet";
                    processor.description_node = "CX02 - CPU Cx3 Devicenet";
                    break;
                case EN_CPU_COMM_BUS.PROFIBUS:
                    processor.type_node = EN_CPU_COMM_BUS.PROFIBUS.ToString();
                    processor.name_node = "CX01 - CPU : Profibus";
                    processor.description_node = "CX01 - CPU Cx3 Profibus";
                    break;
                case EN_CPU_COMM_BUS.ETHERCAT:
                    processor.type_node = EN_CPU_COMM_BUS.ETHERCAT.ToString();
                    processor.name_node = "CX05 - CPU : Ethercat";
                    processor.description_node = "CX05 - CPU Cx3 Ethercat";
                    break;
                case EN_CPU_COMM_BUS.PROFINET:
                    processor.type_node = EN_CPU_COMM_BUS.PROFINET.ToString();
                    processor.name_node = "CX06 - CPU : ProfiNet";
                    processor.description_node = "CX06 - CPU Cx3 ProfiNet";
                    break;
                case EN_CPU_COMM_BUS.ETHERNETIP:
                    processor.type_node = EN_CPU_COMM_BUS.ETHERNETIP.ToString();
                    processor.name_node = "CX04 - CPU : Ethernet IP";
                    processor.description_node = "CX04 - CPU Cx3 Ethernet IP";
                    break;
                case EN_CPU_COMM_BUS.POWERLINK:
                    processor.type_node = EN_CPU_COMM_BUS.POWERLINK.ToString();
                    processor.name_node = "CX07 - CPU : PowerLink";
                    processor.description_node = "CX07 - CPU Cx3 PowerLink";
                    break;
                case EN_CPU_COMM_BUS.MODBUS:
                    processor.type_node = EN_CPU_COMM_BUS.MODBUS.ToString();
                    processor.name_node = "CX08 - CPU : ModBus";
                    processor.description_node = "CX08 - CPU Cx3 ModBus";
                    break;
                case EN_CPU_COMM_BUS.CCLINK:
                    processor.type_node = EN_CPU_COMM_BUS.CCLINK.ToString();
                    processor.name_node = "CX09 - CPU : CC-Link";
                    processor.description_node = "CX09 - CPU Cx3 CC-Link";
                    break;
                case EN_CPU_COMM_BUS.SERCOS:
                    processor.type_node = EN_CPU_COMM_BUS.SERCOS.ToString();
                    processor.name_node = "CX10 - CPU : Sercos";
                    processor.description_node = "CX10 - CPU Cx3 Sercos";
                    break;
                default:
                    processor.type_node = EN_CPU_COMM_BUS._NOTPRESENT.ToString();
                    processor.name_node = "No Card : ????";
                    processor.description_node = "No Card : ????";
                    break;
            }
        }

        /// <summary>
        /// Sets Name from nodes_name.xml, looked up by the ID's enum name and trimmed, plus a fixed
        /// Description; the three analog module types use fixed names instead. An ID not listed
        /// leaves Name and Description unchanged. A listed key missing from the file makes the
        /// dictionary lookup throw. The XML file is read again on every call, so once per record.
        /// </summary>
        public void DecodeNodeType(int Idx, Class_network net)
        {

            Dictionary<string, string> loc_name = new Dictionary<string, string>();
            loc_name = loadNameFromXML(loc_name);

            switch (net.spix[Idx].ID)
            {
                case EN_SPIX_ID_DEVICE.MST:
                    net.spix[Idx].Name = loc_name["MST"].Trim();
                    net.spix[Idx].Description = "Master of SPI expantion";
                    break;
                case EN_SPIX_ID_DEVICE.DUMMY:
                    net.spix[Idx].Name = loc_name["DUMMY"].Trim();
                    net.spix[Idx].Description = "Dummy : Ghost Node for reserve position";
                    break;
                case EN_SPIX_ID_DEVICE.AVF:
                    net.spix[Idx].Name = loc_name["AVF"].Trim();
                    net.spix[Idx].Description = "S.F - Series F Valves : 24 Output Adapter Module";
                    break;
                case EN_SPIX_ID_DEVICE.AVH:
                    net.spix[Idx].Name = loc_name["AVH"].Trim();
                    net.spix[Idx].Description = "S.H - Series H Valves : 32 Output Adapter Module";
                    break;
                case EN_SPIX_ID_DEVICE.AV3:
                    net.spix[Idx].Name = loc_name["AV3"].Trim();
                    net.spix[Idx].Description = "S.3 - Series 3 Valves : 22 Output Adapter Module";
                    break;
                case EN_SPIX_ID_DEVICE.SDI8:
                    net.spix[Idx].Name = loc_name["SDI8"].Trim();
                    net.spix[Idx].Description = "8IN-D - M8, 8 ch Digital Input Module";
                    break;
                case EN_SPIX_ID_DEVICE.SDI4:
                    net.spix[Idx].Name = loc_name["SDI4"].Trim();
                    net.spix[Idx].Description = "4IN-D - M12, 4 ch Digital Input Module";
                    break;
                case EN_SPIX_ID_DEVICE.SDO4:
                    net.spix[Idx].Name = loc_name["SDO4"].Trim();
                    net.spix[Idx].Description = "4OUT-D - M12, 2+2 ch Digital Output Module ( Dual )";
                    break;
                case EN_SPIX_ID_DEVICE.SAIO:
                    net.spix[Idx].Name = "2^2-AL";
                    net.spix[Idx].Description = "2^2-A - M12, 2 ch Analog Input or Output Module";
                    break;
                case EN_SPIX_ID_DEVICE.SAI2:
                    net.spix[Idx].Name = "2IN-AL";
                    net.spix[Idx].Description = "2IN-A - M12, 2 ch Analog Input Module";
                    break;
                case EN_SPIX_ID_DEVICE.SAO2:
                    net.spix[Idx].Name = "2OUT-AL";
                    net.spix[Idx].Description = "2OUT-A - M12, 2 ch Analog Output Module";
                    break;
                case EN_SPIX_ID_DEVICE.SEO:
                    net.spix[Idx].Name = loc_name["SEO"].Trim();
                    net.spix[Idx].Description = "IN-EXP - Start SPI-Ethernet Network Module";
                    break;
                case EN_SPIX_ID_DEVICE.SEX:
                    net.spix[Idx].Name = loc_name["SEX"].Trim();
                    net.spix[Idx].Description = "CX99 - Expantion Bridge Module";
                    break;
                case EN_SPIX_ID_DEVICE.X2P:
                    net.spix[Idx].Name = loc_name["X2P"].Trim();
                    net.spix[Idx].Description = "CXA-25 - Sub-D 25 Adapter Bridge Module (24 OUT)";
                    break;
                case EN_SPIX_ID_DEVICE.X3P:
                    net.spix[Idx].Name = loc_name["X3P"].Trim();
                    net.spix[Idx].Description = "CXA-37 - Sub-D 37 Adapter Bridge Module (32 OUT)";
                    break;
            }
        }
        /// <summary>
        /// The passed dictionary is replaced, not filled. The file is read from the executable's
        /// folder, whereas Connect reads serial_param.xml from the current working directory.
        /// </summary>
        public Dictionary<string, string> loadNameFromXML(Dictionary<string, string> dict)
        {
            XML_library m_xml_library = new XML_library();


            string executablePath = Path.GetDirectoryName(Application.ExecutablePath);

            dict = m_xml_library.readXML(executablePath, "nodes_name.xml");

            return dict;
        }

        /// <summary>
        /// Resets both totals, then parses every record from start with the same layout as
        /// extract_info and adds each record's bitIN and bitOUT; nodes with 8 and 16 input bits
        /// give NBitsInput 24.
        /// </summary>
        public Class_node extract_nbits_net(int start, int index_node, string NNG, Dictionary<string, string> node_tree, TreeViewItemNode tr, Class_network net, Class_node nodo, string response, ObservableCollection<TreeViewItemNode> res, TreeViewItemNode tr2)
        {
            int cmp = 0;
            bool exit = false;
            bool out_rc = false;
            string val;
            List<string> struct_nodes = new List<string>();
            
            int index = 0; 
            int first = 0;
            string id = "";

            nodo.NBitsInput = 0;
            nodo.NbitsOutput = 0;

            for (int idx = start; idx < net.num_nodes; idx++)

            {
                index = index_node;

                net.spix[idx].ID = (EN_SPIX_ID_DEVICE)Convert.ToInt32(response.Substring(index_node, 2), 16);
                index_node += 2;
                net.spix[idx].myOwnAddr = Convert.ToInt16(response.Substring(index_node, 4), 16);
                index_node += 4;
                net.spix[idx].bitIN = Convert.ToInt16(response.Substring(index_node, 4), 16);
                index_node += 4;
                net.spix[idx].bitOUT = Convert.ToInt16(response.Substring(index_node, 4), 16);
                index_node += 4;
                net.spix[idx].obitIN = Convert.ToInt16(response.Substring(index_node, 4), 16);
                index_node += 4;
                net.spix[idx].obitOUT = Convert.ToInt16(response.Substring(index_node, 4), 16);
                index_node += 4;

                try
                {
                    net.spix[idx].Alive = Convert.ToInt16(response.Substring(index_node, 4), 16);
                    index_node += 4;
                }
                catch (Exception e) { ; }
                index_node += 1;

                DecodeNodeType(idx, net);

                // Only bitIN and bitOUT are summed; the obit fields are stored in net.spix but not
                // totalled.
                nodo.NBitsInput = nodo.NBitsInput + net.spix[idx].bitIN;
                nodo.NbitsOutput = nodo.NbitsOutput + net.spix[idx].bitOUT;
            }

            return nodo;
        }

        /// <summary>
        /// Closes the serial port that Connect opened.
        /// </summary>
        public void Disconnect(serial_communication sc)
        {
            sc.ClosePort();
        }


    }
}
