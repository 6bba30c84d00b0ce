/*
 * Compares two trees of TreeViewItemNode by the name prefixes of their non-"Dummy" children, and
 * separately checks whether their "Dummy" nodes line up. It also reads the live I/O status of a
 * selected node over a serial_communication link into observable tables, and drives the CPU
 * through stop, auto-enumeration, store, EEPROM save and run steps. The device sequences share
 * Cmd_End and suspend: each step calls WaitForCpuOKStatus, which sets Cmd_End from the status word
 * it reads, and the next step runs only if Cmd_End is true. The tree comparisons share the
 * instance lists lst_node1/lst_node2 and lst_dummy1/lst_dummy2, so calls on one instance must not
 * overlap.
 */
using System;
using System.Windows.Shapes;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Threading;
using System.Threading;
using System.IO;
using System.Linq;
using System.Collections.Generic;
using System.Reflection;
using GenericNet.Model.Network;
using GenericNet.Model.Node;
using GenericNet.Model.Serial_communication;
using Configuratore_XC3.Model.Tree;
using Configuratore_XC3.Model.Common;


namespace GenericNet.Model.Tree
{
    public class TreeUtils
    {
        public string path_tree;                // Path where trees are store
        public int NbitII;                      // Bit per input
        public int NbitI;                       // Bit input globally
        public int NbitOI;                      // Bit per output
        public int NbitO;                       // Bit output globally

        /// <summary>
        /// WaitForCpuOKStatus reads the status only while this is zero or below, and each call
        /// lowers it by 200, down to a floor of -100000. For example, a value of 1000 makes the
        /// next five calls skip the read (1000, 800, 600, 400, 200), and the sixth call reads
        /// again.
        /// </summary>
        public long suspend = 0;                // For suspend the configurator when some jobs are elaborating
        /// <summary>
        /// Set to false at the start of every WaitForCpuOKStatus call and set to true only when the
        /// status word has bits 8 and 9 clear, so a skipped read leaves it false.
        /// </summary>
        public bool Cmd_End = false;            // Boolean for confirm that the configurator can go on     

        private serial_communication scG;
        /// <summary>
        /// Stopped by WaitForCpuOKStatus once the status word shows bits 8 and 9 clear.
        /// </summary>
        public DispatcherTimer dispatcherTimer = new DispatcherTimer();
        Class_utility utils = new Class_utility();

        /// <summary>
        /// Full names of "Dummy" nodes that GetRecursiveDummy collects from the first and second
        /// tree, in pre-order; compare_lst_dummy clears them before each walk.
        /// </summary>
        private List<string> lst_dummy1 = new List<string>();
        private List<string> lst_dummy2 = new List<string>();
        /// <summary>
        /// Name prefixes (the text before the first '_') of one level's non-"Dummy" children. Every
        /// CompareRecursiveTree and CompareTreeNodes call clears and refills them, so after a
        /// recursive comparison they hold the level that was visited last.
        /// </summary>
        private List<string> lst_node1 = new List<string>();
        private List<string> lst_node2 = new List<string>();

        /// <summary>
        /// Comparison between ComboBox trees
        /// </summary>
        /// <param name="context"> TreeView 1</param>
        /// <param name="context2"> TreeView 2</param>
        /// <returns></returns>
        /// false : they are different
        private bool CompareRecursiveTree(TreeViewItemNode tn1, TreeViewItemNode tn2)
        {
            //Check if both roots are missing
            if (tn1 == null && tn2 == null)
            {
                return true;
            }
            else
            {
                // The shared lists are reset on every level, so the caller's lists are overwritten
                // once the recursion starts.
                lst_node1.Clear();
                lst_node2.Clear();
                List<TreeViewItemNode> children1 = new List<TreeViewItemNode>();
                List<TreeViewItemNode> children2 = new List<TreeViewItemNode>();


                for (int i = 0; i < tn1.Children.Count; i++)
                {
                    // A child is skipped when the part of its name before the first '_' contains
                    // "Dummy", so both "Dummy_4" and "IoDummy_1" are ignored. Only that prefix is
                    // compared, so "DI8_2" and "DI8_7" count as the same node.
                    if (!tn1.Children[i].Name.Split('_')[0].Contains("Dummy"))
                    {
                        lst_node1.Add(tn1.Children[i].Name.Split('_')[0]);
                        children1.Add(tn1.Children[i]);
                    }
                }

                for (int i = 0; i < tn2.Children.Count; i++)
                {
                    if (!tn2.Children[i].Name.Split('_')[0].Contains("Dummy"))
                    {
                        lst_node2.Add(tn2.Children[i].Name.Split('_')[0]);
                        children2.Add(tn2.Children[i]);
                    }
                }

                // The trees differ as soon as a level has a different number of kept children,
                // before any name is looked at.
                if (lst_node1.Count() != lst_node2.Count()) { return false; }

                else
                {
                    // Names are compared position by position, so the same children in a different
                    // order make the trees unequal.
                    for (int j = 0; j < lst_node1.Count(); j++)
                    {
                        if (lst_node1[j] != lst_node2[j])
                        {
                            return false;
                        }
                    }
                    // Recursion starts only after the whole level matched. children1 and children2
                    // have equal length here because the counts were checked above, and each pair
                    // is compared depth-first, stopping at the first mismatch.
                    for (int i = 0; i < children1.Count; i++)
                    {
                        if (!CompareRecursiveTree(children1[i], children2[i]))
                        {
                            return false;
                        }
                    }
                    return true;
                }
            }
        }
        /// <summary>
        /// Compare 2 tree for checking syntax errors 
        /// </summary>
        /// <param name="tv1"></param>
        /// (NodeReading) Tree written by SSXi
        /// <param name="tv2"></param>
        /// (NodeWriting) Tree writen by user
        /// <returns>
        /// Tuple<bool,string,string,int,int>
        /// 1 : True -> Trees are identical
        /// False -> Trees are different
        /// 2 : string[0] -> Node fw
        /// 3 : string[1] -> Node user
        /// 4 : int[0] -> Position error fw
        /// 5 : int[1] -> Position error user
        /// </returns>
        public Tuple<bool, string[], int[]> CompareTreeNodes(TreeViewItemNode tv1, TreeViewItemNode tv2)
        {
            // These defaults are returned when the trees match: both names empty and both
            // positions 0.
            string[] lst_node_string = new string[2];
            lst_node_string[0] = "";
            lst_node_string[1] = "";
            int[] lst_node_err = new int[2];
            lst_node_err[0] = 0;
            lst_node_err[1] = 0;
            try
            {
                TreeViewItemNode tn1 = tv1;
                TreeViewItemNode tn2 = tv2;
                // Two null roots count as identical. A single null root makes the Children access
                // below throw, and the catch turns that into an "ERROR" result.
                if (tn1 == null && tn2 == null)
                {
                    // Do nothing
                    return Tuple.Create(true, lst_node_string, lst_node_err);
                }

                lst_node1.Clear();
                lst_node2.Clear();
                List<TreeViewItemNode> children1 = new List<TreeViewItemNode>();
                List<TreeViewItemNode> children2 = new List<TreeViewItemNode>();
                // Same filtering as CompareRecursiveTree, applied to the first level only, keeping
                // the name prefixes and the matching child nodes in parallel lists.
                for (int i = 0; i < tn1.Children.Count; i++)
                {
                    if (!tn1.Children[i].Name.Split('_')[0].Contains("Dummy"))
                    {
                        lst_node1.Add(tn1.Children[i].Name.Split('_')[0]);
                        children1.Add(tn1.Children[i]);
                    }
                }

                for (int i = 0; i < tn2.Children.Count; i++)
                {
                    if (!tn2.Children[i].Name.Split('_')[0].Contains("Dummy"))
                    {
                        lst_node2.Add(tn2.Children[i].Name.Split('_')[0]);
                        children2.Add(tn2.Children[i]);
                    }
                }

                // On a count mismatch, the first extra name of the longer list is reported against
                // "Missing node", with its index as the position. For example, prefixes [A, B]
                // against [A, B, C] give names ("Missing node", "C") and positions (0, 2); the
                // unused position stays 0.
                if (lst_node1.Count() != lst_node2.Count())
                {
                    if (lst_node1.Count() < lst_node2.Count())
                    {
                        lst_node_string[0] = "Missing node";
                        lst_node_string[1] = lst_node2[lst_node1.Count()];
                        lst_node_err[1] = lst_node1.Count();
                        return Tuple.Create(false, lst_node_string, lst_node_err);
                    }

                    else
                    {
                        // Here the first tree has more kept children: [A, B, C] against [A, B]
                        // gives names ("C", "Missing node") and positions (2, 0).
                        lst_node_string[0] = lst_node1[lst_node2.Count()];
                        lst_node_err[0] = lst_node2.Count();
                        lst_node_string[1] = "Missing node";
                        return Tuple.Create(false, lst_node_string, lst_node_err);
                    }
                }

                else
                {
                    /// lst_node1.Count() == lst_node2.Count()
                    ///                 
                    for (int j = 0; j < lst_node1.Count(); j++)
                    {
                        // The first differing name reports both names with the same index j in
                        // both position slots.
                        if (lst_node1[j] != lst_node2[j])
                        {
                            lst_node_string[0] = lst_node1[j];
                            lst_node_err[0] = j;
                            lst_node_string[1] = lst_node2[j];
                            lst_node_err[1] = j;
                            return Tuple.Create(false, lst_node_string, lst_node_err);
                        }
                    }

                    // A deeper mismatch is reported only as the top-level child pair under which
                    // it occurs, with index i. The names are re-read from the nodes because the
                    // recursive call has overwritten lst_node1 and lst_node2.
                    for (int i = 0; i < children1.Count; i++)
                    {
                        /// recursion function started
                        
                        if (!CompareRecursiveTree(children1[i], children2[i]))
                        {
                            lst_node_string[0] = children1[i].Name.Split('_')[0];
                            lst_node_err[0] = i;
                            lst_node_string[1] = children2[i].Name.Split('_')[0];
                            lst_node_err[1] = i;
                            return Tuple.Create(false, lst_node_string, lst_node_err);
                        }
                    }
                    return Tuple.Create(true, lst_node_string, lst_node_err);
                }
            }
            catch (Exception)
            {
                // Any exception, such as the one from a single null root, yields false with
                // "ERROR" in both name slots and the positions left at their defaults.
                lst_node_string[0] = "ERROR";
                lst_node_string[1] = "ERROR";
                return Tuple.Create(false, lst_node_string, lst_node_err);
            }            
        }
        

        /// <summary>
        /// Check Status Node
        /// </summary>
        /// <param name="statusTableDI"></param>
        /// <param name="statusTableDO"></param>
        /// <param name="statusTableAnalog"></param>
        /// <param name="_selected_object"></param>
        /// <param name="Items"></param>
        /// <param name="Items2"></param>
        /// <param name="ItemsAn"></param>
        /// <param name="node"></param>
        /// <param name="sc"></param>
        /// <param name="net"></param>
        /// <param name="header1"></param>
        /// <param name="header2"></param>
        /// <param name="ch1"></param>
        /// <param name="ch2"></param>
        /// <returns></returns>
        public Tuple<int, TreeUtils> getStatusNode(ObservableCollection<List<Class_DigitalInput>> statusTableDI, ObservableCollection<List<Class_DigitalOutput>> statusTableDO, ObservableCollection<List<AnalogReadValues>> statusTableAnalog,
            string _selected_object, List<Class_DigitalInput> Items, List<Class_DigitalOutput> Items2, List<AnalogReadValues> ItemsAn, Class_node node,
                                            serial_communication sc, Class_network net, string header1, string header2, string ch1, string ch2)
        {
            // Sized from NbitI only as a starting value; every matching branch below replaces it
            // with the array returned by the device read.
            bool[] Array_from_list = new bool[NbitI];
            int nbitInput = 0;
            int nbitOutput = 0;
            // Returned as Item1 and set only by the digital-output branches, from get_info_DO's
            // second item; for input or analog nodes it stays 0.
            int i = 0;
            int posspix = 0;

            // The three tables are emptied first, so a selection that matches no branch leaves
            // them empty and returns (0, this).
            statusTableDI.Clear();
            statusTableDO.Clear();
            statusTableAnalog.Clear();

            // One instance of each type is created only to call its read method; every row below
            // uses a fresh object.
            Class_DigitalInput DigitalInput = new Class_DigitalInput();
            Class_DigitalOutput DigitalOutput = new Class_DigitalOutput();
            AnalogReadValues anaRead = new AnalogReadValues();

            PropertyInfo prop = _selected_object.GetType().GetProperty("Header");

            try
            {
                // The branches are separate ifs, not else-ifs, so a selection string containing
                // several of these markers fills the tables once per match, each time from its own
                // device read.
                if (_selected_object.Contains("3200-DC"))              // DI 32
                {
                    Array_from_list = DigitalInput.getStatusDI(_selected_object, this, node, sc, net);

                    // Each bit becomes its own one-element list in statusTableDI, named by its
                    // 1-based input number and 0-based bit; index 2, for example, gives "In 3\nBit
                    // 2". PictureID is 1 for a false bit and 0 for a true one.
                    for (int j = 0; j < Array_from_list.Length; j++)
                    {
                        // The Items argument is replaced by a fresh list on each pass, so the
                        // caller's list object is never filled.
                        Items = new List<Class_DigitalInput>();
                        Class_DigitalInput d = new Class_DigitalInput();                // creation of an object "Class_DigitalInput"
                        {
                            d.Name = string.Format("In {0}\nBit {1}", j + 1, j);
                        };
                        if (!Array_from_list[j])
                            d.PictureID = 1;                                      // bit = 0 ---> red light
                        else d.PictureID = 0;                                    // bit = 1 ---> green light
                        Items.Add(d);

                        statusTableDI.Add(Items);                                   // collection which contains the elements d
                    }
                }
                if (_selected_object.Contains("0800-DC"))              // DI 8
                {
                    Array_from_list = DigitalInput.getStatusDI(_selected_object, this, node, sc, net);

                    for (int j = 0; j < Array_from_list.Length; j++)
                    {
                        Items = new List<Class_DigitalInput>();
                        Class_DigitalInput d = new Class_DigitalInput();                // creation of an object "Class_DigitalInput"
                        {
                            d.Name = string.Format("In {0}\nBit {1}", j + 1, j);
                        };
                        if (!Array_from_list[j])
                            d.PictureID = 1;                                      // bit = 0 ---> red light
                        else d.PictureID = 0;                                    // bit = 1 ---> green light
                        Items.Add(d);

                        statusTableDI.Add(Items);                                   // collection which contains the elements d
                    }
                }
                if (_selected_object.Contains("0400-DC"))              // DI 4
                {
                    Array_from_list = DigitalInput.getStatusDI(_selected_object, this, node, sc, net);

                    for (int j = 0; j < Array_from_list.Length; j++)
                    {
                        Items = new List<Class_DigitalInput>();
                        Class_DigitalInput d = new Class_DigitalInput();                // creation of an object "Class_DigitalInput"
                        {
                            d.Name = string.Format("In {0}\nBit {1}", j + 1, j);
                        };
                        if (!Array_from_list[j])
                            d.PictureID = 1;                                      // bit = 0 ---> red light
                        else d.PictureID = 0;                                    // bit = 1 ---> green light
                        Items.Add(d);

                        statusTableDI.Add(Items);                                   // collection which contains the elements d
                    }
                }
                // Output branches read through get_info_DO, which returns the output bits and an
                // integer kept in i. Each row also gets NameButton "SEND_BUTTON" plus the bit
                // index, e.g. "SEND_BUTTON0" for the first bit.
                if (_selected_object.Contains("0008-DL"))               // DO 8C
                {
                    /// Extract_port_DO
                    Tuple<bool[], int> get_info_DO = DigitalOutput.get_info_DO(_selected_object, sc, node, net, this);

                    /// Take info output statuses
                    Array_from_list = get_info_DO.Item1;

                    // If several output markers match, each branch overwrites i, so the last
                    // branch to run decides the returned value.
                    i = get_info_DO.Item2;

                    for (int j = 0; j < Array_from_list.Length; j++)
                    {
                        Items2 = new List<Class_DigitalOutput>();
                        Class_DigitalOutput d = new Class_DigitalOutput();                // creation of an object "Class_DigitalOutput"
                        {
                            d.Name = string.Format("Out {0}\nBit {1}", j + 1, j);
                            d.NameButton = "SEND_BUTTON" + j;
                        };
                        if (!Array_from_list[j])
                            d.PictureID = 1;                                      // bit = 0 ---> red light
                        else d.PictureID = 0;                                    // bit = 1 ---> green light
                        Items2.Add(d);

                        statusTableDO.Add(Items2);                                   // collection which contains the elements d
                    }
                }

                if (_selected_object.Contains("0004-DL"))               // DO 4C
                {
                    /// Extract_port_DO
                    Tuple<bool[], int> get_info_DO = DigitalOutput.get_info_DO(_selected_object, sc, node, net, this);

                    /// Take info output statuses
                    Array_from_list = get_info_DO.Item1;

                    i = get_info_DO.Item2;

                    for (int j = 0; j < Array_from_list.Length; j++)
                    {
                        Items2 = new List<Class_DigitalOutput>();
                        Class_DigitalOutput d = new Class_DigitalOutput();                // creation of an object "Class_DigitalOutput"
                        {
                            d.Name = string.Format("Out {0}\nBit {1}", j + 1, j);
                            d.NameButton = "SEND_BUTTON" + j;
                        };
                        if (!Array_from_list[j])
                            d.PictureID = 1;                                      // bit = 0 ---> red light
                        else d.PictureID = 0;                                    // bit = 1 ---> green light
                        Items2.Add(d);

                        statusTableDO.Add(Items2);                                   // collection which contains the elements d
                    }
                }

                if (_selected_object.Contains("AVF"))               // DO AVF
                {
                    /// Extract_port_DO
                    Tuple<bool[], int> get_info_DO = DigitalOutput.get_info_DO(_selected_object, sc, node, net, this);

                    /// Take info output statuses
                    Array_from_list = get_info_DO.Item1;

                    i = get_info_DO.Item2;

                    for (int j = 0; j < Array_from_list.Length; j++)
                    {
                        Items2 = new List<Class_DigitalOutput>();
                        Class_DigitalOutput d = new Class_DigitalOutput();                // creation of an object "Class_DigitalOutput"
                        {
                            d.Name = string.Format("Out {0}\nBit {1}", j + 1, j);
                            d.NameButton = "SEND_BUTTON" + j;
                        };
                        if (!Array_from_list[j])
                            d.PictureID = 1;                                      // bit = 0 ---> red light
                        else d.PictureID = 0;                                    // bit = 1 ---> green light
                        Items2.Add(d);

                        statusTableDO.Add(Items2);                                   // collection which contains the elements d
                    }
                }
                if (_selected_object.Contains("AV3"))               // DO AV3
                {
                    /// Extract_port_DO
                    Tuple<bool[], int> get_info_DO = DigitalOutput.get_info_DO(_selected_object, sc, node, net, this);

                    /// Take info output statuses
                    Array_from_list = get_info_DO.Item1;

                    i = get_info_DO.Item2;

                    for (int j = 0; j < Array_from_list.Length; j++)
                    {
                        Items2 = new List<Class_DigitalOutput>();
                        Class_DigitalOutput d = new Class_DigitalOutput();                // creation of an object "Class_DigitalOutput"
                        {
                            d.Name = string.Format("Out {0}\nBit {1}", j + 1, j);
                            d.NameButton = "SEND_BUTTON" + j;
                        };
                        if (!Array_from_list[j])
                            d.PictureID = 1;                                       // bit = 0 ---> red light
                        else d.PictureID = 0;                                      // bit = 1 ---> green light
                        Items2.Add(d);

                        statusTableDO.Add(Items2);                               // collection which contains the elements d
                    }
                }
                if (_selected_object.Contains("CXA-25"))              // DO CXA25
                {
                    /// Extract_port_DO
                    Tuple<bool[], int> get_info_DO = DigitalOutput.get_info_DO(_selected_object, sc, node, net, this);

                    /// Take info output statuses
                    Array_from_list = get_info_DO.Item1;

                    i = get_info_DO.Item2;

                    for (int j = 0; j < Array_from_list.Length; j++)
                    {
                        Items2 = new List<Class_DigitalOutput>();
                        Class_DigitalOutput d = new Class_DigitalOutput();                // creation of an object "Class_DigitalOutput"
                        {
                            d.Name = string.Format("Out {0}\nBit {1}", j + 1, j);
                            d.NameButton = "SEND_BUTTON" + j;
                        };
                        if (!Array_from_list[j])
                            d.PictureID = 1;                                       // bit = 0 ---> red light
                        else d.PictureID = 0;                                      // bit = 1 ---> green light
                        Items2.Add(d);

                        statusTableDO.Add(Items2);                               // collection which contains the elements d
                    }
                }
                if (_selected_object.Contains("CXA-37"))              // DO CXA37
                {
                    /// Extract_port_DO
                    Tuple<bool[], int> get_info_DO = DigitalOutput.get_info_DO(_selected_object, sc, node, net, this);

                    /// Take info output statuses
                    Array_from_list = get_info_DO.Item1;

                    i = get_info_DO.Item2;

                    for (int j = 0; j < Array_from_list.Length; j++)
                    {
                        Items2 = new List<Class_DigitalOutput>();
                        Class_DigitalOutput d = new Class_DigitalOutput();                // creation of an object "Class_DigitalOutput"
                        {
                            d.Name = string.Format("Out {0}\nBit {1}", j + 1, j);
                            d.NameButton = "SEND_BUTTON" + j;
                        };
                        if (!Array_from_list[j])
                            d.PictureID = 1;                                       // bit = 0 ---> red light
                        else d.PictureID = 0;                                      // bit = 1 ---> green light
                        Items2.Add(d);

                        statusTableDO.Add(Items2);                               // collection which contains the elements d
                    }
                }

                if (_selected_object.Contains("AVH"))               // DO AVH
                {
                    /// Extract_port_DO
                    Tuple<bool[], int> get_info_DO = DigitalOutput.get_info_DO(_selected_object, sc, node, net, this);

                    /// Take info output statuses
                    Array_from_list = get_info_DO.Item1;

                    i = get_info_DO.Item2;

                    for (int j = 0; j < Array_from_list.Length; j++)
                    {
                        Items2 = new List<Class_DigitalOutput>();
                        Class_DigitalOutput d = new Class_DigitalOutput();                // creation of an object "Class_DigitalOutput"
                        {
                            d.Name = string.Format("Out {0}\nBit {1}", j + 1, j);
                            d.NameButton = "SEND_BUTTON" + j;
                        };
                        if (!Array_from_list[j])
                            d.PictureID = 1;                                       // bit = 0 ---> red light
                        else d.PictureID = 0;                                      // bit = 1 ---> green light
                        Items2.Add(d);

                        statusTableDO.Add(Items2);                               // collection which contains the elements d
                    }
                }

                // The analog branch takes the node position from the text after the first '_', so
                // "X-AL_3" gives posspix 3. A missing or non-numeric part throws, and the
                // exception reaches the caller.
                if (_selected_object.Contains("-AL"))                // Analog node (reading and writing)
                {
                    string OutputAnalog, InputAnalog;
                    string analogValues = "";
                    string[] firstValues, secondValues;

                    posspix = Convert.ToInt32(_selected_object.Split('_')[1]);

                    int offset_CFG = 13;
                    int lunghezza_CFG = 4;

                    // Four registers starting at offset 13 are read, and the four results are
                    // copied in order into DAC0_CFG, DAC1_CFG, ADC0_CFG and ADC1_CFG of
                    // net.spix[posspix].
                    node.RegsToread(offset_CFG, lunghezza_CFG);

                    node.node_info = node.ReadRegAnalog(sc, net, posspix);

                    /// Update CFG of node
                    net.spix[posspix].DAC0_CFG = node.node_info[0].RegVal;
                    net.spix[posspix].DAC1_CFG = node.node_info[1].RegVal;
                    net.spix[posspix].ADC0_CFG = node.node_info[2].RegVal;
                    net.spix[posspix].ADC1_CFG = node.node_info[3].RegVal;

                    Tuple<int, int> check_size_reg = null;
                    // Returns the input and output bit counts that both analog reads below take as
                    // arguments; the zeros passed in are only starting values.
                    check_size_reg = utils.checkSizeConfiguration(node, sc, net, nbitInput, nbitOutput, posspix);

                    nbitInput = check_size_reg.Item1;
                    nbitOutput = check_size_reg.Item2;

                    // ------------------------------------------------------------------------------- //

                    /// I nostri Canali sono IN - IN
                    if (ch1.Contains("IN") && ch2.Contains("IN"))
                    {
                        analogValues = anaRead.getInputValuesAN
                        (_selected_object, sc, node, net, this, nbitInput, nbitOutput);
                    }

                    /// Canale 1 out, Canale 2 in 
                    if(ch1.Contains("OUT") && ch2.Contains("IN"))
                    {
                        // Mixed channels read both directions and keep field 1 of the first read
                        // and field 2 of the second, each prefixed by ';'. If the reads split into
                        // ["", "56", "78"] and ["", "12", "34"], the result is ";56;34". When ch1
                        // and ch2 match none of the four pairs, analogValues stays "" and a single
                        // row without a Measure is produced.
                        OutputAnalog = anaRead.getOutputValuesAN
                        (_selected_object, sc, node, net, this, nbitInput, nbitOutput);
                        firstValues = OutputAnalog.Split(';');

                        InputAnalog = anaRead.getInputValuesAN
                        (_selected_object, sc, node, net, this, nbitInput, nbitOutput);
                        secondValues = InputAnalog.Split(';');

                        analogValues = ";" + firstValues[1] + ";" + secondValues[2];
                    }
                    /// Canale 1 in, Canale 2 out
                    if (ch1.Contains("IN") && ch2.Contains("OUT"))
                    {
                        InputAnalog = anaRead.getInputValuesAN
                        (_selected_object, sc, node, net, this, nbitInput, nbitOutput);
                        firstValues = InputAnalog.Split(';');

                        OutputAnalog = anaRead.getOutputValuesAN
                        (_selected_object, sc, node, net, this, nbitInput, nbitOutput);
                        secondValues = OutputAnalog.Split(';');

                        analogValues = ";" + firstValues[1] + ";" + secondValues[2];
                    }
                    /// I nostri Canali sono OUT - OUT
                    if (ch1.Contains("OUT") && ch2.Contains("OUT"))
                    {
                        analogValues = anaRead.getOutputValuesAN
                        (_selected_object, sc, node, net, this, nbitInput, nbitOutput);
                    }

                    // ------------------------------------------------------------------------------- //

                    string[] tstor1;

                    // Zeroes the node's input and output byte buffers over ByteInput's length
                    // before the rows are built.
                    for (int j = 0; j < node.ByteInput.Length; j++)
                    {
                        node.ByteInput[j] = 0;
                        node.ByteOutput[j] = 0;
                    }

                    // Each ';'-separated field becomes one row carrying header1 as Offset and
                    // header2 as Lunghezza. Empty fields, such as the one before a leading ';',
                    // leave Measure unset, so ";56;34" gives three rows with measures unset, "56"
                    // and "34".
                    tstor1 = analogValues.Split(';');

                    for (int j = 0; j < tstor1.Count(); j++)
                    {
                        AnalogReadValues RegReadingAnalog = new AnalogReadValues();      // creating an object "RegReadingAnalog"
                        ItemsAn = new List<AnalogReadValues>();
                        {
                            RegReadingAnalog.Offset = header1;
                            RegReadingAnalog.Lunghezza = header2;
                            if (tstor1[j] != "")
                                RegReadingAnalog.Measure = tstor1[j];
                        };

                        ItemsAn.Add(RegReadingAnalog);
                        if (ItemsAn != null)
                            statusTableAnalog.Add(ItemsAn);
                    }
                }
                // Returns the i captured from get_info_DO (0 when no output branch ran) together
                // with this instance.
                return Tuple.Create(i, this);
            }
            catch (Exception)
            {
                // Exceptions from any device read propagate unchanged, and the tables may already
                // be partly filled.
                throw;
            }
        }

        /// <summary>
        /// Auto No. and Forced No. Spix.
        /// </summary>
        /// <param name="sc"></param>
        /// <param name="Type"></param>
        /// <param name="Message_status"></param>
        /// <param name="check_log"></param>
        /// <param name="after_refresh"></param>
        /// <returns>err code and message for trace AutoNum</returns>
        public Tuple<int, string> AutoNumSpix(serial_communication sc, int Type, string Message_status, bool check_log, bool after_refresh)
        {
            // Return codes: 0 when no step threw, which also covers steps skipped because Cmd_End
            // was false. Codes -1 and 1 to 7 name the step whose call threw, in the order stop,
            // restore, clear, request, status wait, store, EEPROM save, run. Code 10 means the
            // second phase completed.
            int err_code = 0;   // OK, no errors.

            ///// Set CPU in STOP (KO=0 => Auto Num. OK !)
            if (!after_refresh)
            {
                // The first phase (after_refresh false) stops the exchange, optionally restores
                // registers, then clears and requests auto-enumeration. The second phase
                // (after_refresh true) waits, stores, saves to EEPROM and sets the CPU to run.
                try
                {
                    sc.cmd_ExchangeStop(check_log);
                    System.Threading.Thread.Sleep(1000);
                    // Message_status is a by-value string parameter, so the texts set here reach
                    // the caller only through Item2. It is set after the stop call, so an
                    // exception from cmd_ExchangeStop returns the caller's own text.
                    Message_status = "Stopping PLC";
                    WaitForCpuOKStatus(sc, check_log);
                }
                catch (Exception)
                {
                    err_code = -1;
                    return Tuple.Create(err_code, Message_status);
                }
                ///// Forced restore Spix.
                if (Type == 1)
                {
                    // Only Type 1 restores registers. Whichever wait ran last, this one or the
                    // stop wait, decides through Cmd_End whether the clear step runs.
                    try
                    {
                        sc.RegsRestore(check_log);
                        System.Threading.Thread.Sleep(500);
                        Message_status = "Regs restoring..";
                        WaitForCpuOKStatus(sc, check_log);
                    }
                    catch (Exception)
                    {
                        err_code = 1;
                        return Tuple.Create(err_code, Message_status);
                    }
                }

                // Each later step runs only if the preceding wait saw the status bits clear. Only
                // one wait is done per step, so a busy status skips all remaining steps and
                // returns code 0 with the last message.
                if (Cmd_End)
                {
                    try
                    {
                        sc.AutoEnumeration_clear(check_log);
                        System.Threading.Thread.Sleep(1000);
                        WaitForCpuOKStatus(sc, check_log);
                    }
                    catch (Exception)
                    {
                        err_code = 2;
                        return Tuple.Create(err_code, Message_status);
                    }
                }

                if (Cmd_End)
                {
                    try
                    {
                        sc.req_AutoEnumeration(check_log);
                        // The longer pauses (3000 ms here, 4000 ms for the EEPROM save) run before
                        // the status read, so each step blocks the calling thread for at least
                        // that long.
                        System.Threading.Thread.Sleep(3000);
                        WaitForCpuOKStatus(sc, check_log);
                    }
                    catch (Exception)
                    {
                        err_code = 3;
                        return Tuple.Create(err_code, Message_status);
                    }
                }
            }

            /// After configuration is updated or not (refresh)
            if (after_refresh)
            {
                /// Status read
                try
                {
                    // The second phase starts with an unconditional wait, so its later steps
                    // depend on the status read here rather than on anything left over from the
                    // first phase.
                    System.Threading.Thread.Sleep(3000);
                    WaitForCpuOKStatus(sc, check_log);
                }
                catch (Exception)
                {
                    err_code = 4;
                    return Tuple.Create(err_code, Message_status);
                }

                /// Store configuration automatically
                if (Cmd_End)
                {
                    try
                    {
                        sc.store_autoenumeration(check_log);
                        System.Threading.Thread.Sleep(2000);
                        WaitForCpuOKStatus(sc, check_log);
                    }
                    catch (Exception)
                    {
                        err_code = 5;
                        return Tuple.Create(err_code, Message_status);
                    }
                }

                /// Save regs in EEPROM
                if (Cmd_End)
                {
                    try
                    {
                        sc.EEPROM_save(check_log);
                        System.Threading.Thread.Sleep(4000);
                        WaitForCpuOKStatus(sc, check_log);
                    }
                    catch (Exception)
                    {
                        err_code = 6;
                        return Tuple.Create(err_code, Message_status);
                    }
                }
                /// Set CPU in RUN (CPU_KO = 1! auto num. OK.. Syntax ERR OK)
                if (Cmd_End)
                {
                    try
                    {
                        sc.cmd_ExchangeRun(check_log);
                        System.Threading.Thread.Sleep(500);
                        WaitForCpuOKStatus(sc, check_log);
                    }
                    catch (Exception)
                    {
                        err_code = 7;
                        return Tuple.Create(err_code, Message_status);
                    }
                }
                // Code 10 and "Finish AutoNum" are set only when the run step's wait also found
                // the status clear.
                if (Cmd_End)
                {
                    Message_status = "Finish AutoNum";
                    err_code = 10;
                }
            }
            return Tuple.Create(err_code, Message_status);
        }

        /// <summary>
        /// Function to wait for status Run
        /// </summary>
        /// <param name="sc"></param>
        /// <param name="check_log"></param>
        /// <returns></returns>
        public bool WaitForCpuOKStatus(serial_communication sc, bool check_log)
        {
            // Starts as false, so a skipped or busy read returns false.
            Cmd_End = false;
            /// suspend per System.Windows.Dispatcher.Invok e .. in Async..
            if (suspend <= 0)
            {
                Tuple<string, string> status_stop = sc.StatusRead(check_log);

                // Item2 of StatusRead is parsed as hexadecimal. A non-hex string throws here and
                // reaches the caller; in AutoNumSpix that becomes the current step's error code.
                long status_string_val = long.Parse(status_stop.Item2, System.Globalization.NumberStyles.HexNumber);
                // 768 is 0x300, so bits 8 and 9 are tested. "0100" gives 256 and counts as busy (1
                // s pause, returns false); "0000" gives 0 and ends the wait (returns true, timer
                // stopped).
                if ((status_string_val & 768) != 0)
                {
                    Cmd_End = false;        /// Pause
                    System.Threading.Thread.Sleep(1000);
                }
                else
                {
                    Cmd_End = true;
                    dispatcherTimer.Stop();
                }
            }
            // The countdown runs on every call, whether or not the status was read, and the floor
            // stops repeated calls from driving it further negative.
            suspend -= 200;
            if (suspend < -100000)
                suspend = -100000;

            return Cmd_End;
        }

        private void dispatcherTimer_Tick(object sender, EventArgs e)
        {

        }


        /// <summary>
        /// Returns true only when both trees hold the same number of "Dummy" nodes and at least one
        /// of them has a different full name at the same pre-order position. Two null roots,
        /// unequal counts, all names equal, or any exception give false.
        /// </summary>
        public bool compare_lst_dummy(TreeViewItemNode tv1, TreeViewItemNode tv2)
        {
            try
            {
                TreeViewItemNode node1 = tv1;
                TreeViewItemNode node2 = tv2;
                if (node1 == null && node2 == null)
                {
                    // Do nothing
                    return false;
                }
                lst_dummy1.Clear();
                lst_dummy2.Clear();
                GetRecursiveDummy(node1, node2);

                return check_lst_dummy();
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Walks both trees in parallel, pre-order, adding a node's full name whenever it contains
        /// "Dummy" anywhere. Unlike the comparisons above, it tests the whole name rather than the
        /// prefix, and the roots are included.
        /// </summary>
        public void GetRecursiveDummy(TreeViewItemNode tn1, TreeViewItemNode tn2)
        {
            if (tn1 == null && tn2 == null)
            {                
            } 
            else
            {
                if (tn1 != null && tn1.Name.Contains("Dummy"))
                {
                    lst_dummy1.Add(tn1.Name);
                }

                if (tn2 != null && tn2.Name.Contains("Dummy"))
                {
                    lst_dummy2.Add(tn2.Name);
                }

                // each tree gives its own dummies: a child the other tree lacks is paired with null
                int count1 = tn1 == null ? 0 : tn1.Children.Count;
                int count2 = tn2 == null ? 0 : tn2.Children.Count;
                // With child counts 3 and 1, the pairs are (a0, b0), (a1, null) and (a2, null), so
                // the extra subtrees still add their dummies to lst_dummy1.
                for (int i = 0; i < Math.Max(count1, count2); i++)
                {
                    GetRecursiveDummy(i < count1 ? tn1.Children[i] : null, i < count2 ? tn2.Children[i] : null);
                }            
            }
        }

        /// <summary>
        /// Gives false when the counts differ. With equal counts it gives true if any position
        /// holds different names, so ["Dummy_1","Dummy_2"] against ["Dummy_1","Dummy_3"] is true
        /// and identical lists are false.
        /// </summary>
        public bool check_lst_dummy()
        {
            int count_lst_dummy1 = lst_dummy1.Count();
            int count_lst_dummy2 = lst_dummy2.Count();
            int countMax = 0;
            bool differentIDD1_IDD2 = false;

            if (count_lst_dummy1 != count_lst_dummy2)
            { return false; } 

            else 
            {
                countMax = count_lst_dummy1;
             
                for(int i = 0; i < countMax; i++)
                {
                    // A position where either name is null is not counted as a difference.
                    if (lst_dummy1[i] != null && lst_dummy2[i] != null)
                    {
                        if (lst_dummy1[i] != lst_dummy2[i])
                            differentIDD1_IDD2 = true;
                    }                   
                }
                return differentIDD1_IDD2;
            }
        }

        /// <summary>
        /// Stops the exchange and waits for the status. If that first wait saw bits 8 and 9 clear,
        /// it pauses 400 ms and reads the status once more. Exceptions from the stop phase are
        /// rethrown to the caller, and the second wait's exceptions are not caught.
        /// </summary>
        public void load_configuration_regs(serial_communication sc, Class_network net)
        {
            Class_node n = new Class_node();
            int tcount = 0;

            Tuple<int, string> AutoNumStatus;

            /// stop for start autoenumeration
            try
            {
                sc.cmd_ExchangeStop(false);
                System.Threading.Thread.Sleep(1000);
                WaitForCpuOKStatus(sc, false);
            }
            catch (Exception)
            {
                tcount = 0;
                throw;
            }
            
            if (Cmd_End)
            {
                System.Threading.Thread.Sleep(400);
                WaitForCpuOKStatus(sc, false);
            }
          
        }
        

    }
}
