/*
 * Saves and loads the device tree and the register grid as text files. The tree export writes one
 * N<number>*<name> line per node in depth-first order. The import reopens that file in nested
 * calls that hang each line under the node its prefix points to, below a new CPU root. The grid
 * export writes one tagged block per semicolon-separated row, which Import_CSV_DG turns back into
 * row strings. The index and lst_index fields are shared by the nested calls and keep their values
 * between imports.
 */
using Configuratore_XC3.Model.Common;
using Configuratore_XC3.Model.Node;
using Configuratore_XC3.Model.Tree;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;

namespace Configuratore_XC3.Model.IOFile
{
    class Class_IOFile
    {        
        #region Function Export CSV Tree Node
        /// <summary>
        /// Top-level nodes are the children of tv[0], which must exist, and each is written as
        /// N0*&lt;name&gt; before its descendants; the file is overwritten and begins with a UTF-8
        /// byte order mark.
        /// </summary>
        public void ExportToCSV(ObservableCollection<TreeViewItemNode> tv,string filename)
        {
            StreamWriter sw = new StreamWriter(filename, false, System.Text.Encoding.UTF8);                                  
            string node;
            node = "";
            foreach (TreeViewItemNode tnc in tv[0].Children)
            {
                node = "N0*" + tnc.Name + "\n";
                sw.Write(node);                                              
                saveNodeCSV(tnc,ref node, 0,sw);
            }            
            sw.Close();            
        }

        // one line a child: N<index of its parent>*<name>, as Import_CSV_tree reads it back
        private void saveNodeCSV(TreeViewItemNode tnc, ref string csvData, int depth,StreamWriter sr)
        {
            foreach (var items in tnc.Children)
            {
                // The number is the parent name's segment after the first underscore, so parent
                // Slot_3 with child Card_A writes N3*Card_A; a parent name without an underscore
                // throws IndexOutOfRangeException.
                csvData = "N" + tnc.Name.Split('_')[1] + "*" + items.Name + "\n";
                sr.Write(csvData);
                if (items.Children.Count > 0)
                    saveNodeCSV(items, ref csvData, (depth + 1), sr);
            }
        }
        #endregion

        #region Function Export CSV and Exel from Tree to Grid
        /// <summary>
        /// Unlike the tree export, each node of tv itself opens a NODO: line; type 0 writes nested
        /// NODO blocks through saveNodeExel, and any other type writes the
        /// N&lt;number&gt;*&lt;name&gt; lines.
        /// </summary>
        public void ExportToCSV(ObservableCollection<TreeViewItemNode> tv, string filename, int type)
        {
            StreamWriter sw = new StreamWriter(filename);
            string node="";             
            foreach (TreeViewItemNode tnc in tv)
            {
                node = "NODO: " + tnc.Name + "\n";
                sw.Write(node);
                foreach (TreeViewItemNode n in tnc.Children)
                {
                    if (type == 0)
                        saveNodeExel(new TreeViewItemNode[] { n }, ref node, 0, sw);
                    else
                        saveNodeCSV(n,ref node, 0,sw);
                }                                            
            }            
            sw.Close();
        }

        #endregion

        #region ExportGrid to Excel
        /// <summary>
        /// Each row needs at least four ';'-separated fields: row 10;20;8;4 becomes a DummyNode
        /// block with the lines Addr 10, AddContentHole 20, NBitInp 8 and NBitOut 4, all inside one
        /// DUMMY element.
        /// </summary>
        public void ExportGridToExcel(List<string> table_grid, string filename)
        {
            string reg1 = "";
            string reg2 = "";
            string nbitInp = "";
            string nbitOut = "";
            StreamWriter sr = new StreamWriter(filename);
            sr.WriteLine("<DUMMY>");            
            for (int i = 0; i < table_grid.Count; i++)
            {
                sr.WriteLine("<DummyNode>");
                reg1 = table_grid[i].Split(';')[0];
                sr.WriteLine("Addr" + " " + reg1);
                reg2 = table_grid[i].Split(';')[1];
                sr.WriteLine("AddContentHole" + " " + reg2);
                nbitInp = table_grid[i].Split(';')[2];
                sr.WriteLine("NBitInp" + " " + nbitInp);
                nbitOut = table_grid[i].Split(';')[3];
                sr.WriteLine("NBitOut" + " " + nbitOut);
                sr.WriteLine("</DummyNode>");
            }
            sr.WriteLine("</DUMMY>");
            sr.Close();

        }
        #endregion

        #region Import from CSF grid
        /// <summary>
        /// Turns each block written by ExportGridToExcel back into an a;b;c;d string, in file
        /// order; an empty file gives an empty list.
        /// </summary>
        public List<string> Import_CSV_DG(string fileName)
        {
            string reg1 = "";
            string reg2 = "";
            string nbitInp = "";
            string nbitOut = "";
            List<string> lst = new List<string>();            
            StreamReader sr = new StreamReader(fileName);
            string line = "";
            while(line!=null)
            {                
                line = sr.ReadLine();
                if(line!=null)
                {
                    DummyUtils du = new DummyUtils();
                    // Each value is the token after the first space, so a value containing spaces
                    // is cut short and a tag line without a space throws IndexOutOfRangeException.
                    if (line.Contains("Addr"))
                    {
                        reg1 = line.Split(' ')[1];
                    }
                    if (line.Contains("AddContentHole"))
                    {
                        reg2 = line.Split(' ')[1];                        
                    }
                    if (line.Contains("NBitInp"))
                    {
                        nbitInp = line.Split(' ')[1];
                    }
                    if (line.Contains("NBitOut"))
                    {
                        nbitOut = line.Split(' ')[1];
                        
                    }
                    // The row is built at the closing tag from the latest four values, so a block
                    // missing a tag reuses that tag's value from the block before.
                    if (line.Contains("/DummyNode"))
                    {
                        lst.Add(reg1 + ";" + reg2 + ";" + nbitInp + ";" + nbitOut);
                    }
                }                                                                                                                  
            }
            sr.Close();
            return lst;
        }

        #endregion

        #region Private Save Node Exel
        /// <summary>
        /// Nodes with children write NODO: &lt;name&gt; and recurse, while leaves write their bare
        /// name: node A with leaf B and child C holding leaf D gives NODO: A, B, NODO: C, D.
        /// </summary>
        private void saveNodeExel(TreeViewItemNode[] tnc, ref string csvData, int depth, StreamWriter sr)
        {
            foreach (var items in tnc)
            {
                if (items.Children.Count > 0)
                {
                    csvData = "NODO: " + items.Name + "\n";
                    sr.Write(csvData);
                    csvData = "/NODO \n";
                    saveNodeExel(items.Children.OfType<TreeViewItemNode>().ToArray(), ref csvData, (depth + 1), sr);
                }
                else
                {
                    csvData = items.Name + "\n";                    
                    sr.Write(csvData);
                }
            } 
        }

        #endregion       

        #region Function to build Tree Node from csv Node Tree
        /// <summary>
        /// Builds one root named after the dictionary's first key and reads entries in enumeration
        /// order. A value equal to the counter j, starting at 1, opens a father under the root, and
        /// later entries go under that father; before any father, entries become leaves of the
        /// root. Example {CPU:1, A:x, Rack:2, B:y}: CPU matches j=1 but is the first entry, so only
        /// j moves to 2; A becomes a root leaf; Rack opens a father and j becomes 3; B goes under
        /// Rack. An empty dictionary makes First throw.
        /// </summary>
        public ObservableCollection<TreeViewItemNode> BuildNode_fromExcel(Dictionary<string,string> dict)
        {            
            Dictionary<string, string> dict_first = new Dictionary<string, string>();       //holds the first group (father containing the child node)
            TreeViewItemNode first_tvin = new TreeViewItemNode();
            bool b_find_node = false;
            int j = 1;                      //index for the register number to built 
            int index = 0;                  //count how many child node of type father build
            var firstEntry = dict.First();        //first element of Dictionary (node that is a leafe)
            string key = firstEntry.Key;
            dict_first.Add(key, dict[key]);           //insert the 1st item in a temporary dictionary because there'is at least one son (the first item of the dictionary)                                   
            TreeViewItemNode firstItem = new TreeViewItemNode { Name = key };           //insert the 1st item in the Treeview
            TreeViewItemNode tmp = null;

            ///create node father> one for each  FATHER
            ///create node son    > one  for each  SON 
            TreeViewItemNode tv = new TreeViewItemNode();
            foreach (var node in dict)                      //tree analyzing
            {

                // j moves on at every match, so numbers must come in the order 1, 2, 3; a value
                // ahead of j, such as 3 while j is 2, counts as a son.
                if (node.Value == (j).ToString())           //found the node number (father)
                {
                    b_find_node = false;                    //defalut setting to father node
                    string tmp_s = dict_first.FirstOrDefault(x => x.Value == node.Value).Key;       //search the node in the sub-dictionary in order to understand if is a Father or not    (default=null)                   

                    // When no first-entry key holds this number, tmp_s becomes the number's own
                    // text, so any key other than that text opens a father.
                    if (tmp_s == null) tmp_s = (j).ToString();                                                       
                    if (node.Key != tmp_s)            //this is a father node
                    {
                        tmp = new TreeViewItemNode { Name = node.Key };
                        firstItem.Children.Add(tmp);                //each father is inserted when it is found
                        b_find_node = true;                        
                        j++;
                    }
                    else
                        j++;                //see next node number
                    
                }
                else                        //only for sons
                {
                    if(b_find_node)         /////// Father - Node
                    {
                        if(node.Key!="")
                        {
                            TreeViewItemNode Father_Node = new TreeViewItemNode { Name = node.Key };
                            tmp.Children.Add(Father_Node);
                        }                        
                    }
                    else                     //////// Leaf - Node
                    {
                        if (node.Key != "") 
                        {
                            TreeViewItemNode Leaf_Node = new TreeViewItemNode { Name = node.Key };
                            firstItem.Children.Add(Leaf_Node);
                            index++;
                        }                                                                   
                    }
                }
            }
            ObservableCollection<TreeViewItemNode> res = new ObservableCollection<TreeViewItemNode>(
                new[] { firstItem });

            return res;
        }

        #endregion

        #region Import CSV NODETREE
        public ObservableCollection<TreeViewItemNode> _firstGeneration;

        /// <summary>
        /// Position, among the names attached in one call, of the node whose children a nested call
        /// loads; it is 1000 until the first new prefix is matched and is not reset afterwards.
        /// </summary>
        Int32 index = 1000;
        /// <summary>
        /// Parent number of every attached line in reading order, parsed from its prefix through
        /// Class_utility.extract; it only grows, also across imports.
        /// </summary>
        List<int> lst_index = new List<int>();        
        
        /// <summary>
        /// Starts from a fresh CPU root with N0 as the only known prefix, so N0 lines become the
        /// root's children; the result is also kept in _firstGeneration.
        /// </summary>
        public ObservableCollection<TreeViewItemNode> Import_CSV_tree(string fileName, ObservableCollection<TreeViewItemNode> tree)
        {            
            
            Dictionary<string, string> TV = new Dictionary<string, string>();
            string[] strArray = new string[100];
            string str;


            Dictionary<string, string> node_tree = new Dictionary<string, string>();            
            node_tree.Add("N0", "FATHER");

            TreeViewItemNode tr = new TreeViewItemNode();
            tr.Name = ("CPU");
            
            str = "";
            int indice_linea = 0;
             // Passing the root as both tr and tr2 marks the top level, where children are added
             // to the root itself.
             _firstGeneration = LoadTreeviewData(tr, node_tree, "N0", indice_linea, _firstGeneration, tr, fileName);
            return _firstGeneration;
        }

        /// <summary>
        /// Each call reopens the file, skips its first indice_linea lines and attaches every line
        /// whose prefix equals NNG, to the root at the top level and to tr2 below it. A prefix not
        /// yet in node_tree is registered and handed to a nested call; node_tree is shared, so this
        /// call skips that prefix afterwards. Nodes are added into tr in place, so nested return
        /// values are not needed.
        /// </summary>
        public ObservableCollection<TreeViewItemNode> LoadTreeviewData(TreeViewItemNode tr, Dictionary<string, string> node_tree, string NNG, int indice_linea, ObservableCollection<TreeViewItemNode> res, TreeViewItemNode tr2, string fileName)
        {
            StreamReader sr = new StreamReader(fileName);
            
            string input;
            input = "";
            int k = 0;
            string str;           
            List<string> str1 = new List<string>();
            int n = 0;
            bool var_exit = false;
            //********Control the iteration of while Loop for records
            Class_utility c_utility = new Class_utility();
            while ((input = sr.ReadLine()) != null)
            {
                // n counts lines read, so lines before indice_linea are passed over unparsed.
                if (indice_linea <= n)
                {
                    str = input.Split('*')[0];

                    if (node_tree.Keys.Contains(str))
                    {
                        if (str == NNG)
                        {
                            if (index != 1000)
                                k = index;
                            if (tr2 == tr)
                            {
                                tr.Children.Add(new TreeViewItemNode { Name = input.Split('*')[1] });
                                str1.Add(input.Split('*')[1]);
                                lst_index.Add(Int32.Parse(c_utility.extract(input.Split('*')[0])));                                
                            }
                            else
                            {
                                tr2.Children.Add(new TreeViewItemNode { Name = input.Split('*')[1] });
                                str1.Add(input.Split('*')[1]);
                                lst_index.Add(Int32.Parse(c_utility.extract(input.Split('*')[0])));
                                // If this line's parent number is below the previous line's, tr2
                                // moves to the root's child at that number, used as a position in
                                // tr.Children.
                                if (lst_index[lst_index.Count() - 1] < lst_index[lst_index.Count() - 2])
                                    tr2 = tr.Children[lst_index[lst_index.Count() - 1]];                                
                            }                            
                                                        
                            n++;
                        }
                        else
                        {                                                        
                            /// Continue the program execution                 
                            n++;
                        }

                    }
                    else
                    {
                        // Registering the prefix first means the nested call, on meeting this same
                        // line, sees a known prefix equal to its NNG and attaches the node.
                        node_tree.Add(str, input.Split('*')[1]);
                        // The loop variable shadows the field, hence this.index below. It finds
                        // the first name attached in this call whose segment after the underscore,
                        // prefixed with N, equals the new prefix: Slot_1 matches N1. With no match
                        // the field keeps its previous value.
                        for (int index = 0; index < str1.Count(); index++)
                        {
                            if (("N" + str1[index].Split('_')[1]) == str)
                            {                                
                                this.index = index;
                                break;
                            }
                        }
                        indice_linea = indice_linea + 1;
                        LoadTreeviewData(tr, node_tree, str, indice_linea, res, tr.Children[this.index], fileName);
                        

                    }
                }
                else
                {
                    n++;
                }

            }
            sr.Close();
            // The incoming res is replaced by a one-element collection around the root.
            res = new ObservableCollection<TreeViewItemNode>(
            new[] { tr });
            return res;
        }

        #endregion

    }


}
