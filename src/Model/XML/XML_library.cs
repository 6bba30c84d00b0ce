/*
 * Loads, saves and converts the XML files behind a configuration tree, a four-column grid and a
 * register catalogue. Read_param_configuration fills the shared regP array from
 * parameters_cfg_reg.xml by calling the five section readers in a fixed order, and each reader
 * appends at the shared index field. Add_parameters then scans regP for one section and board,
 * builds Register or temp_params_offline rows with a read-only flag and a control kind for the
 * current user, and writes the edit state back into regP. exportToXml and saveNode write nested
 * node elements that BuildNodes reads back through Import_XML_tree, and the grid and name/value
 * exporters each have a matching importer. Add_parameters finds nothing until
 * Read_param_configuration has run, because unfilled regP slots have a null code_register and are
 * skipped.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text;
using System.Xml;
using System.Xml.Serialization;
using System.Xml.Linq;
using System.IO;
using System.Security;
using System.Windows;
using Configuratore_XC3.Model.Tree;
using Configuratore_XC3.Model.Common;
using Configuratore_XC3.ViewModel;

namespace GenericNet.Model.XML
{
    /// <summary>
    /// Holds three pieces of state that outlive a single call: the dictXML dictionary filled by
    /// readXML, the regP catalogue, and the index cursor into it. The other methods work only on
    /// their arguments and on files.
    /// </summary>
    public class XML_library
    {
        /// <summary>
        /// Public folder and file name fields; readXML takes parameters with the same names, so
        /// inside it those parameters hide these fields.
        /// </summary>
        public string path_XML = "";
        public string name_file ="";
        /// <summary>
        /// Filled by readXML and returned by reference. Entries from an earlier call stay in it, so
        /// a later file that repeats an element name makes Add throw.
        /// </summary>
        Dictionary<string, string> dictXML = new Dictionary<string, string>();

        #region VARIABILI

        /// <summary>
        /// Fixed catalogue of 10000 register slots, filled from slot 0 upward by the Read_*
        /// methods. Unused slots keep default values with null strings, which is how Add_parameters
        /// tells them apart from real entries.
        /// </summary>
        public Parameters_register[] regP = new Parameters_register[10000];
        /// <summary>
        /// Next free slot in regP. Each Read_* method continues from wherever the previous one
        /// stopped, and Read_param_configuration does not reset it, so a second load appends after
        /// the first.
        /// </summary>
        public int index = 0;
        Dictionary<string, Parameters_register> dict_param =new Dictionary<string, Parameters_register> { };
        
        /// <summary>
        /// One register definition from parameters_cfg_reg.xml. It is a struct, so assigning
        /// through regP[index].field changes the array element in place; a copy taken into a local
        /// variable would not.
        /// </summary>
        public struct Parameters_register
        {
            /// <summary>
            /// Section tag set by the reader that filled the slot: "DI", "DO", "ANALOG",
            /// "EXPANSION" or "CPU". Add_parameters compares it with its type argument.
            /// </summary>
            public string type_node;
            /// <summary>
            /// Attribute value of the Type_board element that holds this register. Add_parameters
            /// matches it with Contains, not equality.
            /// </summary>
            public string board_name;
            public string code_register;
            public string description_register;
            /// <summary>
            /// Raw ';'-separated value list from List_value. Add_parameters splits it into the
            /// row's list_value array.
            /// </summary>
            public string list_value;
            /// <summary>
            /// Numeric text from the level_operator element. It is compared with the user level
            /// through Convert.ToInt32, so a missing element (null) counts as 0.
            /// </summary>
            public string level_operation { get; set; }
            public string operation_type { get; set; }
            /// <summary>
            /// Stays null for any section reader that does not read label; the type-control chain
            /// in Add_parameters tests it against null.
            /// </summary>
            public string label;
            /// <summary>
            /// Range text; the rows test it with Contains for "ON", "CHECK" and "RADIO", and with
            /// equality for "" and "ON;OFF".
            /// </summary>
            public string range;
            public string unit;
            public string enable_write { get; set; }
            public string enable_read { get; set; }
            public string type_control { get; set; }
            /// <summary>
            /// Path of the edit icon, set by Add_parameters only for writable registers.
            /// </summary>
            public string img_edit;
            /// <summary>
            /// Written back by Add_parameters each time the register is shown, so it reflects the
            /// last user level and mode it was evaluated for.
            /// </summary>
            public bool onlyread;
            public string splitting { get; set; }
            public string rule { get; set; }
            public string convert { get; set; }
            public string compara { get; set; }
            public string format { get; set; }
            public string mappatura { get; set; }
            /// <summary>
            /// Filled only by Read_DO, through Convert.ToInt32; it stays 0 for the other sections.
            /// </summary>
            public int cntInterno { get; set; }
            public string maintenance { get; set; }
        }

        #endregion
        /// <summary>
        /// Empty instance method. Because it has a void return type and its casing differs from the
        /// class name, it is not a constructor and runs only if someone calls it.
        /// </summary>
        public void XML_Library()
        {
        }

        /// <summary>
        /// Flattens a simple XML file into element-name/text pairs. Each text node is stored under
        /// the name of the element most recently opened, so &lt;a&gt;&lt;b&gt;1&lt;/b&gt;&lt;/a&gt;
        /// gives {"b": "1"}; element nesting is lost and end elements are ignored.
        /// </summary>
        public Dictionary<string, string> readXML(string path_XML, string name_file)
        {
            // Remembers the last start tag seen; text that follows a closing tag is still filed
            // under that last tag.
            string strElementName = "";

            // read config file
            XmlTextReader reader = new XmlTextReader(path_XML + "\\" + name_file);
            // A null resolver stops the reader from fetching external DTDs or entities named in
            // the file.
            reader.XmlResolver = null;
            while (reader.Read())
            {
                switch (reader.NodeType)
                {
                    case XmlNodeType.Element:
                        // Only the tag name is kept; attributes of the element are not read.
                        strElementName = reader.Name;
                        break;

                    case XmlNodeType.Text:
                        // Add throws ArgumentException if the same element name carries text
                        // twice, for example <a>x<b>1</b>y</a>, where "y" is filed under "b" a
                        // second time.
                        dictXML.Add(strElementName, reader.Value);
                        break;
                    case XmlNodeType.EndElement:
                        break;
                }
            }
            reader.Close();
            // Returns the field itself, not a copy, so the caller sees later changes made through
            // this instance.
            return dictXML;
        }

        /// <summary>
        /// Writes the tree as &lt;Configuration&gt; containing one &lt;node text='...'&gt; element
        /// per top-level item, with saveNode writing the levels below. The format matches what
        /// BuildNodes reads, since each element's first attribute carries the node name.
        /// </summary>
        public void exportToXml(ObservableCollection<TreeViewItemNode> tv, string filename)
        {
            // The 'false' argument overwrites any existing file; the writer is closed only at the
            // end, so an exception part-way leaves the file open and incomplete.
            StreamWriter sr = new StreamWriter(filename, false, Encoding.UTF8);

            sr.WriteLine("<?xml version=\"1.0\" encoding=\"utf-8\" ?>");
            sr.WriteLine("<Configuration>");

            // root node
            foreach (var node in tv)
            {
                // SecurityElement.Escape turns <, >, &, " and ' into entities, so names with
                // apostrophes do not break the single-quoted attribute.
                sr.WriteLine("<node text='" + SecurityElement.Escape(node.Name) + "'>");
                // Only children that are TreeViewItemNode instances are written; any other child
                // objects are skipped.
                TreeViewItemNode[] tnc = node.Children.OfType<TreeViewItemNode>().ToArray();
                // Top-level nodes always get an open and a close tag, even with no children;
                // saveNode uses the self-closing form for leaves below this level.
                saveNode(tnc, sr);
                sr.WriteLine("</node>");
            }
            
            sr.WriteLine("</Configuration>");
            sr.Close();

        }

        /// <summary>
        /// Writes one DummyNode per grid row, with four child elements whose text attribute carries
        /// the row's fields in order. ImpotGridFromXML reads this layout back.
        /// </summary>
        public void exportFromGridToXml(List<string> table_grid, string filename)
        {

            string Addr;
            string AddContenHole;
            string Nbit_input;
            string NBit_output;

            StreamWriter sr = new StreamWriter(filename, false, Encoding.UTF8);
            
            sr.WriteLine("<?xml version=\"1.0\" encoding=\"utf-8\" ?>");
            sr.WriteLine("<DUMMY>");

            // Each row must hold at least four ';'-separated fields, otherwise array[3] throws
            // IndexOutOfRangeException; fields after the fourth are dropped. For "10;0;8;8" the
            // node gets Addr 10, AddContentHole 0, NBitInp 8 and NBitOut 8.
            for (int i = 0; i < (table_grid.Count); i++)
            {
                string[] array = table_grid[i].Split(';');

                sr.WriteLine("<DummyNode>");
                Addr = array[0];
                // Field text goes into the attribute without escaping, so grid values must not
                // contain apostrophes, ampersands or '<' for the file to load again.
                sr.WriteLine("<Addr text='" + Addr + "'></Addr>");
                AddContenHole = array[1];
                sr.WriteLine("<AddContentHole text='" + AddContenHole + "'></AddContentHole>");
                Nbit_input = array[2];
                sr.WriteLine("<NBitInp text='" + Nbit_input + "'></NBitInp>");
                NBit_output = array[3];
                sr.WriteLine("<NBitOut text='" + NBit_output + "'></NBitOut>");
                sr.WriteLine("</DummyNode>");
            }
            
            sr.WriteLine("</DUMMY>");
            sr.Close();

        }

        /// <summary>
        /// Reads a file written by exportFromGridToXml back into "Addr;Hole;In;Out" strings. The
        /// four columns are gathered into separate lists across all DummyNode elements and then
        /// joined by position.
        /// </summary>
        public List<string> ImpotGridFromXML(string filename)
        {
            List<string> lst_Conf = new List<string>() { };
            List<string> lst_Addr = new List<string>() { };
            List<string> lst_AddrHole = new List<string>() { };
            List<string> lst_NbitInp = new List<string>() { };
            List<string> lst_NbitOut = new List<string>() { };
            // XElement.Load returns the root element, so Elements("DummyNode") looks only at
            // direct children of the root.
            var doc = XElement.Load(filename);
            foreach (var vauData in doc.Elements("DummyNode"))
            {
                foreach (var AddressXml in vauData.Elements("Addr"))
                {

                    // Attribute("text") is null on an element without that attribute, and .Value
                    // on it then throws.
                    lst_Addr.Add(AddressXml.Attribute("text").Value);
                }

                foreach (var AddressXml in vauData.Elements("AddContentHole"))
                {

                    lst_AddrHole.Add(AddressXml.Attribute("text").Value);
                }
                foreach (var AddressXml in vauData.Elements("NBitInp"))
                {

                    lst_NbitInp.Add(AddressXml.Attribute("text").Value);
                }
                foreach (var AddressXml in vauData.Elements("NBitOut"))
                {

                    lst_NbitOut.Add(AddressXml.Attribute("text").Value);
                }
            }

            // The Addr count drives the join, so every DummyNode needs one of each of the four
            // elements; if another column is shorter, indexing it throws. A node with Addr 10,
            // hole 0, inputs 8 and outputs 8 becomes "10;0;8;8".
            for (int i = 0; i < lst_Addr.Count; i++)
            {
                lst_Conf.Add(lst_Addr[i] + ";" + lst_AddrHole[i] + ";" + lst_NbitInp[i] + ";" + lst_NbitOut[i]);
            }
            return lst_Conf;
        }

        /// <summary>
        /// Recursive writer for every level below the top: a node with children gets an open tag,
        /// its children and a close tag, while a leaf becomes a self-closing &lt;node
        /// text='...'/&gt;.
        /// </summary>
        private void saveNode(TreeViewItemNode[] tnc, StreamWriter sr)
        {

            foreach (TreeViewItemNode node in tnc)
            {

                // Children.Count includes children of any type, but the recursion keeps only
                // TreeViewItemNode ones, so a node whose children are all other types still gets
                // an empty open/close pair.
                if (node.Children.Count > 0)
                {
                    sr.WriteLine("<node text='" + SecurityElement.Escape(node.Name) + "'>");

                    saveNode(node.Children.OfType<TreeViewItemNode>().ToArray(), sr);
                    sr.WriteLine("</node>");
                }
                else
                    sr.WriteLine("<node text='" + SecurityElement.Escape(node.Name) + "'/>");
            }
        }

        #region Import XML configuration
        /// <summary>
        /// Turns the child nodes of an XML element into TreeViewItemNode children of treeNode,
        /// depth first. Each new node goes into lst_items before its own children, so the list
        /// holds every created node in document pre-order, and the caller can take the first
        /// top-level node as lst_items[0].
        /// </summary>
        public TreeViewItemNode BuildNodes(TreeViewItemNode treeNode, XElement element, List<TreeViewItemNode> lst_items)
        {
            foreach (XNode node in element.Nodes())
            {
                switch (node.NodeType)
                {
                    case XmlNodeType.Element:
                        // The child's name comes from its first attribute, whatever that attribute
                        // is called; an element with no attributes makes FirstAttribute null and
                        // this line throws.
                        XElement childElement = node as XElement;
                        TreeViewItemNode child = new TreeViewItemNode();
                        child.Name = childElement.FirstAttribute.Value; //localized name
                        treeNode.Children.Add(child);
                        lst_items.Add(child);
                        // Recursion depth follows the XML nesting depth, with no limit.
                        BuildNodes(child, childElement, lst_items);
                        break;
                    // Non-whitespace text inside an element becomes a leaf node named by the text.
                    // XDocument.Load without PreserveWhitespace drops indentation-only text, so
                    // files written by exportToXml produce no text nodes.
                    case XmlNodeType.Text:
                        XText textNode = node as XText;
                        TreeViewItemNode t = new TreeViewItemNode();
                        t.Name = textNode.Value;
                        treeNode.Children.Add(t);
                        lst_items.Add(t);
                        break;
                }
            }
            // Returns the same treeNode it was given, now with children added.
            return treeNode;
        }

        /// <summary>
        /// Handles one level exactly as BuildNodes does and hands every deeper level to BuildNodes,
        /// so its result and the order of lst_items match a direct BuildNodes call.
        /// </summary>
        public TreeViewItemNode ImportFromExcel(TreeViewItemNode treeNode, XElement element, List<TreeViewItemNode> lst_items)
        {
            foreach (XNode node in element.Nodes())
            {
                switch (node.NodeType)
                {
                    case XmlNodeType.Element:
                        XElement childElement = node as XElement;
                        TreeViewItemNode child = new TreeViewItemNode();
                        child.Name = childElement.FirstAttribute.Value; //localized name
                        treeNode.Children.Add(child);
                        lst_items.Add(child);
                        BuildNodes(child, childElement, lst_items);
                        break;
                    case XmlNodeType.Text:
                        XText textNode = node as XText;
                        TreeViewItemNode t = new TreeViewItemNode();
                        t.Name = textNode.Value;
                        treeNode.Children.Add(t);
                        lst_items.Add(t);
                        break;
                }
            }
            return treeNode;
        }

        #endregion
        #region Import configuration for parameters

        /// <summary>
        /// Loads parameters_cfg_reg.xml from the process working directory, which can differ from
        /// the executable folder, and fills regP section by section: DI, DO, ANALOG, EXPANSIONS and
        /// CPU. Returns the regP field itself.
        /// </summary>
        public Parameters_register[] Read_param_configuration()
        {
            
            // One list is shared by all five readers; each reader after the first clears it before
            // refilling it with its own board names.
            List<string> lst_types_nodes = new List<string> { };

            var currentDirectory = System.IO.Directory.GetCurrentDirectory();
            XDocument xdoc = XDocument.Load(currentDirectory + "\\parameters_cfg_reg.xml");

            // Passed by value, so each reader works on its own copy; Read_DO and the later readers
            // set it to 0 again themselves.
            int index_type_node = 0;
            
            // Call order fixes the slot layout in regP: all DI entries first, then DO, ANALOG,
            // EXPANSION and CPU, each continuing from index.
            Read_DI(xdoc, index_type_node, lst_types_nodes);
            Read_DO(xdoc, index_type_node, lst_types_nodes);
            Read_AN(xdoc, index_type_node, lst_types_nodes);
            Read_EXP(xdoc, index_type_node, lst_types_nodes);
            Read_CPU(xdoc, index_type_node, lst_types_nodes);

            return regP;

        }

        // Digital input
        public void Read_DI(XDocument xdoc, int index_type_node, List<string> lst_types_nodes)
        {

            // Collects the value of every attribute on every DI Type_board element, in document
            // order. Board names are later matched to boards by position, so each Type_board must
            // carry exactly one attribute or the names drift onto the wrong boards.
            var card_type = xdoc.Descendants("DI")
                          .Descendants("Type_board")
                          .SelectMany(list_nodes => list_nodes.Attributes(),
                                        (list_nodes, attribute) => attribute.Value);

            // Deferred LINQ query: one entry per Type_board, each holding that board's Register
            // descendants. Its enumeration order matches card_type, which is what keeps board_name
            // aligned.
            var SchemaType = from nodes in xdoc.Descendants("DI").Descendants("Type_board")
                             select new
                             {
                                 lst_values = ((from lista in nodes.Descendants("Register")
                                                select new
                                                {                                                    
                                                    // The explicit (string) cast on XElement gives null
                                                    // when the child element is missing, so absent
                                                    // fields end up as null in regP rather than throwing
                                                    // here.
                                                    register_code = (string)lista.Element("Register_code"),
                                                    register_description = (string)lista.Element("Register_description"),
                                                    List_value = (string)lista.Element("List_value"),
                                                    Range = (string)lista.Element("Range"),
                                                    Unit = (string)lista.Element("Unit"),
                                                    level_operator = (string)lista.Element("level_operator"),
                                                    operation_type = (string)lista.Element("operation_type"),
                                                    enable_write = (string)lista.Element("enable_write"),
                                                    enable_read = (string)lista.Element("enable_read"),
                                                    splitting = (string)lista.Element("split"),
                                                    rule = (string)lista.Element("rule"),
                                                    convert = (string)lista.Element("convert"),
                                                    compara = (string)lista.Element("compara"),
                                                    format = (string)lista.Element("format"),
                                                    label = (string)lista.Element("label")
                                                }))
                             };

            // Unlike the other readers, this one does not clear the list first; it relies on
            // Read_param_configuration passing an empty one.
            foreach (var list_nodename in card_type)
            {
                lst_types_nodes.Add(list_nodename);
            }

            // Example: two Type_board elements with 3 and 2 Register children fill five
            // consecutive slots, the first three named after board 0 and the last two after board
            // 1.
            foreach (var result_tmp in SchemaType)
            {
                foreach (var result in result_tmp.lst_values)
                {
                    // There is no bounds check; a catalogue with more than 10000 registers in
                    // total makes regP[index] throw IndexOutOfRangeException.
                    regP[index].board_name = lst_types_nodes[index_type_node];
                    regP[index].type_node = "DI";
                    regP[index].code_register = result.register_code;
                    regP[index].description_register = result.register_description;
                    regP[index].list_value = result.List_value;
                    regP[index].range = result.Range;
                    regP[index].unit = result.Unit;
                    regP[index].level_operation = result.level_operator;
                    regP[index].operation_type = result.operation_type;
                    regP[index].enable_write = result.enable_write;
                    regP[index].enable_read = result.enable_read;
                    regP[index].splitting = result.splitting;
                    regP[index].rule = result.rule;
                    regP[index].convert = result.convert;
                    regP[index].compara = result.compara;
                    regP[index].format = result.format;
                    regP[index].label = result.label;
                    index++;
                }
                // Advances once per Type_board, even a board with no registers, so the next board
                // still picks up its own name.
                index_type_node++;
            }


        }
        
        // Digital Output
        public void Read_DO(XDocument xdoc, int index_type_node, List<string> lst_types_nodes)
        {
            
            // Same layout as the DI reader, applied to the DO section; this is the only reader
            // that also reads mappatura, cntInterno and maintenance.
            var card_type = xdoc.Descendants("DO")
                          .Descendants("Type_board")
                          .SelectMany(list_nodes => list_nodes.Attributes(),
                                        (list_nodes, attribute) => attribute.Value);
            
            var SchemaType = from nodes in xdoc.Descendants("DO").Descendants("Type_board")
                             select new
                             {
                                 lst_values = ((from lista in nodes.Descendants("Register")
                                                select new
                                                {
                                                    register_code = (string)lista.Element("Register_code"),
                                                    register_description = (string)lista.Element("Register_description"),
                                                    List_value = (string)lista.Element("List_value"),
                                                    Range = (string)lista.Element("Range"),
                                                    Unit = (string)lista.Element("Unit"),
                                                    level_operator = (string)lista.Element("level_operator"),
                                                    operation_type = (string)lista.Element("operation_type"),
                                                    enable_write = (string)lista.Element("enable_write"),
                                                    enable_read = (string)lista.Element("enable_read"),
                                                    splitting = (string)lista.Element("split"),
                                                    rule = (string)lista.Element("rule"),
                                                    convert = (string)lista.Element("convert"),
                                                    compara = (string)lista.Element("compara"),
                                                    format = (string)lista.Element("format"),
                                                    mappatura= (string)lista.Element("mappatura"),
                                                    label = (string)lista.Element("label"),
                                                    cntInterno= (string)lista.Element("cntInterno"),
                                                    maintenance= (string)lista.Element("maintenance"),
                                                }))
                             };
            
             // Drops the DI names so that position 0 of the list is the first DO board.
             lst_types_nodes.Clear();
            foreach (var list_nodename in card_type)
            {
                lst_types_nodes.Add(list_nodename);
            }
            // Restarts board numbering for this section; without it the first DO board would take
            // a name past the end of the DO list.
            index_type_node = 0;
            foreach (var result_tmp in SchemaType)
            {
                foreach (var result in result_tmp.lst_values)
                {
                    regP[index].board_name = lst_types_nodes[index_type_node];
                    regP[index].type_node = "DO";
                    regP[index].code_register = result.register_code;
                    regP[index].description_register = result.register_description;
                    regP[index].list_value = result.List_value;
                    regP[index].range = result.Range;
                    regP[index].unit = result.Unit;
                    regP[index].level_operation = result.level_operator;
                    regP[index].operation_type = result.operation_type;
                    regP[index].enable_write = result.enable_write;
                    regP[index].enable_read = result.enable_read;
                    regP[index].splitting = result.splitting;
                    regP[index].rule = result.rule;
                    regP[index].convert = result.convert;
                    regP[index].compara = result.compara;
                    regP[index].format = result.format;
                    regP[index].mappatura = result.mappatura;
                    regP[index].label = result.label;
                    // Convert.ToInt32 gives 0 for a missing element (null) but throws
                    // FormatException on non-numeric text.
                    regP[index].cntInterno = Convert.ToInt32(result.cntInterno);
                    regP[index].maintenance = result.maintenance;

                    index++;
                }
                index_type_node++;
            }
            
            
        }

        // Analog
        public void Read_AN(XDocument xdoc, int index_type_node, List<string> lst_types_nodes)
        {
            // Same pattern for the ANALOG section; slots are tagged "ANALOG", and format and
            // maintenance are read, but mappatura and cntInterno are not.
            var card_type = xdoc.Descendants("ANALOG")
                          .Descendants("Type_board")
                          .SelectMany(list_nodes => list_nodes.Attributes(),
                                        (list_nodes, attribute) => attribute.Value);

            var SchemaType = from nodes in xdoc.Descendants("ANALOG").Descendants("Type_board")
                             select new
                             {
                                 lst_values = ((from lista in nodes.Descendants("Register")
                                                select new
                                                {
                                                    register_code = (string)lista.Element("Register_code"),
                                                    register_description = (string)lista.Element("Register_description"),
                                                    List_value = (string)lista.Element("List_value"),
                                                    Range = (string)lista.Element("Range"),
                                                    Unit = (string)lista.Element("Unit"),
                                                    level_operator = (string)lista.Element("level_operator"),
                                                    operation_type = (string)lista.Element("operation_type"),
                                                    enable_write = (string)lista.Element("enable_write"),
                                                    enable_read = (string)lista.Element("enable_read"),
                                                    splitting = (string)lista.Element("split"),
                                                    rule = (string)lista.Element("rule"),
                                                    convert = (string)lista.Element("convert"),
                                                    compara = (string)lista.Element("compara"),
                                                    format = (string)lista.Element("format"),
                                                    label = (string)lista.Element("label"),
                                                    maintenance = (string)lista.Element("maintenance"),
                                                }))
                             };
            // Clears the previous section's names so positions restart at this section's first
            // Type_board.
            lst_types_nodes.Clear();
            foreach (var list_nodename in card_type)
            {
                lst_types_nodes.Add(list_nodename);
            }
            index_type_node = 0;
            foreach (var result_tmp in SchemaType)
            {
                foreach (var result in result_tmp.lst_values)
                {
                    regP[index].board_name = lst_types_nodes[index_type_node];
                    regP[index].type_node = "ANALOG";
                    regP[index].code_register = result.register_code;
                    regP[index].description_register = result.register_description;
                    regP[index].list_value = result.List_value;
                    regP[index].range = result.Range;
                    regP[index].unit = result.Unit;
                    regP[index].level_operation = result.level_operator;
                    regP[index].operation_type = result.operation_type;
                    regP[index].enable_write = result.enable_write;
                    regP[index].enable_read = result.enable_read;
                    regP[index].splitting = result.splitting;
                    regP[index].rule = result.rule;
                    regP[index].convert = result.convert;
                    regP[index].compara = result.compara;
                    regP[index].format = result.format;
                    regP[index].label = result.label;
                    regP[index].maintenance = result.maintenance;

                    index++;
                }
                index_type_node++;
            }
        }

        // Expension
        public void Read_EXP(XDocument xdoc, int index_type_node, List<string> lst_types_nodes)
        {
            

            // Same pattern for the EXPANSIONS section. Slots are tagged "EXPANSION" (singular),
            // which is the value Add_parameters must receive as type. Format, maintenance,
            // mappatura and cntInterno are not read.
            var card_type = xdoc.Descendants("EXPANSIONS")
                          .Descendants("Type_board")
                          .SelectMany(list_nodes => list_nodes.Attributes(),
                                        (list_nodes, attribute) => attribute.Value);

            var SchemaType = from nodes in xdoc.Descendants("EXPANSIONS").Descendants("Type_board")
                             select new
                             {
                                 lst_values = ((from lista in nodes.Descendants("Register")
                                                select new
                                                {
                                                    register_code = (string)lista.Element("Register_code"),
                                                    register_description = (string)lista.Element("Register_description"),
                                                    List_value = (string)lista.Element("List_value"),
                                                    Range = (string)lista.Element("Range"),
                                                    Unit = (string)lista.Element("Unit"),
                                                    level_operator = (string)lista.Element("level_operator"),
                                                    operation_type = (string)lista.Element("operation_type"),
                                                    enable_write = (string)lista.Element("enable_write"),
                                                    enable_read = (string)lista.Element("enable_read"),
                                                    splitting = (string)lista.Element("split"),
                                                    rule = (string)lista.Element("rule"),
                                                    convert = (string)lista.Element("convert"),
                                                    compara = (string)lista.Element("compara"),
                                                    label = (string)lista.Element("label")
                                                }))
                             };
            // Reuses the shared list for this section's names only.
            lst_types_nodes.Clear();
            foreach (var list_nodename in card_type)
            {
                lst_types_nodes.Add(list_nodename);
               
            }
            index_type_node = 0;
            foreach (var result_tmp in SchemaType)
            {
                foreach (var result in result_tmp.lst_values)
                {
                    
                    regP[index].board_name = lst_types_nodes[index_type_node];
                    regP[index].type_node = "EXPANSION";
                    regP[index].code_register = result.register_code;
                    regP[index].description_register = result.register_description;
                    regP[index].list_value = result.List_value;
                    regP[index].range = result.Range;
                    regP[index].unit = result.Unit;
                    regP[index].level_operation = result.level_operator;
                    regP[index].operation_type = result.operation_type;
                    regP[index].enable_write = result.enable_write;
                    regP[index].enable_read = result.enable_read;
                    regP[index].splitting = result.splitting;
                    regP[index].rule = result.rule;
                    regP[index].convert = result.convert;
                    regP[index].compara = result.compara;
                    regP[index].label = result.label;

                    index++;
                }
                index_type_node++;
            }

        }

        // CPU
        public void Read_CPU(XDocument xdoc, int index_type_node, List<string> lst_types_nodes)
        {


            // Same pattern for the CPU section, tagged "CPU"; maintenance is read but format is
            // not.
            var card_type = xdoc.Descendants("CPU")
                          .Descendants("Type_board")
                          .SelectMany(list_nodes => list_nodes.Attributes(),
                                        (list_nodes, attribute) => attribute.Value);

            var SchemaType = from nodes in xdoc.Descendants("CPU").Descendants("Type_board")
                             select new
                             {
                                 lst_values = ((from lista in nodes.Descendants("Register")
                                                select new
                                                {
                                                    register_code = (string)lista.Element("Register_code"),
                                                    register_description = (string)lista.Element("Register_description"),
                                                    List_value = (string)lista.Element("List_value"),
                                                    Range = (string)lista.Element("Range"),
                                                    Unit = (string)lista.Element("Unit"),
                                                    level_operator = (string)lista.Element("level_operator"),
                                                    operation_type = (string)lista.Element("operation_type"),
                                                    enable_write = (string)lista.Element("enable_write"),
                                                    enable_read = (string)lista.Element("enable_read"),
                                                    splitting = (string)lista.Element("split"),
                                                    rule = (string)lista.Element("rule"),
                                                    convert = (string)lista.Element("convert"),
                                                    compara = (string)lista.Element("compara"),
                                                    label = (string)lista.Element("label"),
                                                    maintenance = (string)lista.Element("maintenance"),
                                                }))
                             };

            // Reuses the shared list for the CPU board names only.
            lst_types_nodes.Clear();
            foreach (var list_nodename in card_type)
            {
                lst_types_nodes.Add(list_nodename);
            }
            index_type_node = 0;
            foreach (var result_tmp in SchemaType)
            {
                foreach (var result in result_tmp.lst_values)
                {
                    regP[index].board_name = lst_types_nodes[index_type_node];
                    regP[index].type_node = "CPU";
                    regP[index].code_register = result.register_code;
                    regP[index].description_register = result.register_description;
                    regP[index].list_value = result.List_value;
                    regP[index].range = result.Range;
                    regP[index].unit = result.Unit;
                    regP[index].level_operation = result.level_operator;
                    regP[index].operation_type = result.operation_type;
                    regP[index].enable_write = result.enable_write;
                    regP[index].enable_read = result.enable_read;
                    regP[index].splitting = result.splitting;
                    regP[index].rule = result.rule;
                    regP[index].convert = result.convert;
                    regP[index].compara = result.compara;
                    regP[index].label = result.label;
                    regP[index].maintenance = result.maintenance;

                    index++;
                }
                index_type_node++;
            }
        }

        #endregion

        #region Version XML Parameters

        /// <summary>
        /// Static helper that loads parameters_cfg_reg.xml from the working directory on its own,
        /// independent of regP, and returns a display string. It uses the first element named
        /// xmlVersion anywhere in the document, in document order, and falls back to "N/A" when
        /// there is none.
        /// </summary>
        public static string Read_XML_Version()
        {

            var currentDirectory = System.IO.Directory.GetCurrentDirectory();
            XDocument xdoc = XDocument.Load(currentDirectory + "\\parameters_cfg_reg.xml");

            // Matches the local name only, because XName compares to a plain string without a
            // namespace; an xmlVersion element in a namespace would not match.
            var xmlVersion = xdoc.Descendants().Where(n => n.Name == "xmlVersion").FirstOrDefault();
            if (xmlVersion != null)
                return "XML Version: " + xmlVersion.Value;
            else
                return "XML Version: N/A";


        }
        #endregion

        #region Addparameters in the table with lookup, edit only
        /// <summary>
        /// Adds one table row for each regP entry whose section equals type, whose board_name
        /// contains the normalised selection, and which the user may see. off_line picks the row
        /// class: 0 builds Register rows, any other value builds temp_params_offline rows.
        /// TableParam is handled through dynamic, so its Add must accept the list type built in
        /// each branch, and that is checked only at run time.
        /// </summary>
        public dynamic Add_parameters(object TableParam, string type, string nodo_sel, int level_current_user, int off_line)
        {
            // Reduces a tree label to the board-name fragment used in the catalogue. The tests run
            // in sequence on the already-replaced value, so when two fragments match, the later
            // line wins.
            if (nodo_sel.Contains("ME3-0800-DC")) { nodo_sel = "ME3-0800-DC"; }
            if (nodo_sel.Contains("ME3-0400-DC")) { nodo_sel = "ME3-0400-DC"; }
            if (nodo_sel.Contains("ME3-3200-DC")) { nodo_sel = "ME3-3200-DC"; }
            if (nodo_sel.Contains("ME3-0004-DL")) { nodo_sel = "ME3-0004-DL"; }

            if (nodo_sel.Contains("AVF")) { nodo_sel = "AVF"; }
            if (nodo_sel.Contains("AVH")) { nodo_sel = "AVH"; }
            if (nodo_sel.Contains("AV3")) { nodo_sel = "AV3"; }

            if (nodo_sel.Contains("CXA-25")) { nodo_sel = "CXA-25P"; }
            if (nodo_sel.Contains("CXA-37")) { nodo_sel = "CXA-37P"; }

            if (nodo_sel.Contains("ME3-C000-AL")) { nodo_sel = "ME3-C000-AL"; }
            if (nodo_sel.Contains("ME3-D000-AL")) { nodo_sel = "ME3-D000-AL"; }
            if (nodo_sel.Contains("ME3-E000-AL")) { nodo_sel = "ME3-E000-AL"; }
            if (nodo_sel.Contains("ME3-00U0-AL")) { nodo_sel = "ME3-00U0-AL"; }
            if (nodo_sel.Contains("ME3-00R0-AL")) { nodo_sel = "ME3-00R0-AL"; }
            if (nodo_sel.Contains("ME3-00T0-AL")) { nodo_sel = "ME3-00T0-AL"; }
            if (nodo_sel.Contains("ME3-00Z0-AL")) { nodo_sel = "ME3-00Z0-AL"; }
            if (nodo_sel.Contains("ME3-00K0-AL")) { nodo_sel = "ME3-00K0-AL"; }
            if (nodo_sel.Contains("ME3-00V0-AL")) { nodo_sel = "ME3-00V0-AL"; }
            if (nodo_sel.Contains("ME3-00Y0-AL")) { nodo_sel = "ME3-00Y0-AL"; }

            // Any selection still containing "-SL" at this point is mapped to one fixed name,
            // overriding earlier replacements.
            if (nodo_sel.Contains("-SL")) { nodo_sel = "ME3-0000-SL"; }

            // Each of these fragments maps to a full catalogue board name. Matching is later done
            // with board_name.Contains(nodo_sel), so the replacement must be a substring of the
            // stored name.
            if (nodo_sel.Contains("CX99")) { nodo_sel = "CX99-0-0"; }
            if (nodo_sel.Contains("CX01")) { nodo_sel = "CX01-0-0 Profibus (CPU)"; }
            if (nodo_sel.Contains("CX02")) { nodo_sel = "CX02-0-0 DeviceNet (CPU)"; }
            if (nodo_sel.Contains("CX03")) { nodo_sel = "CX03-0-0 CanOpen (CPU)"; }
            if (nodo_sel.Contains("CX04")) { nodo_sel = "CX04-0-0 Ethernet-IP (CPU)"; }
            if (nodo_sel.Contains("CX06")) { nodo_sel = "CX06-0-0 ProfiNet (CPU)"; }
            if (nodo_sel.Contains("CX05")) { nodo_sel = "CX05-0-0 EtherCat (CPU)"; }
            
            // Walks all 10000 slots, including empty ones; their null code_register ends the &&
            // chain before board_name.Contains is called on null.
            for (int i = 0; i < regP.Count(); i++)
            {
                if (off_line == 0)
                {
                    // A fresh row object is built for every slot, even slots that are filtered out
                    // below; only matching ones reach the table.
                    Register tmpV = new Register(false);
                    // Holds up to 100 split values; a List_value with more than 100 ';'-separated
                    // parts overflows this array.
                    tmpV.list_value = new string[100];
                    tmpV.dictReg = new Dictionary<string, string>();
                    tmpV.dictReg_vis = new Dictionary<string, string>();
                    tmpV.dictReg_chk = new ObservableCollection<CheckedListItem<string>>();
                    tmpV.dictReg_radio = new ObservableCollection<RadioListItem<string>>();

                    // Visible when the user level is at least the register's level, or when
                    // enable_read is 1 at any level. Convert.ToInt32 treats a missing level or
                    // flag (null) as 0, so a register with no level_operator is visible to every
                    // level from 0 up.
                    if (regP[i].code_register != null && regP[i].type_node == type && regP[i].board_name.Contains(nodo_sel)
                        && (level_current_user >= Convert.ToInt32(regP[i].level_operation) || Convert.ToInt32(regP[i].enable_read) == 1))
                    {


                        tmpV.board_name = regP[i].board_name;
                        tmpV.code_register = regP[i].code_register;
                        tmpV.description_register = regP[i].description_register;
                        tmpV.value = regP[i].list_value;
                        tmpV.unit = regP[i].unit;

                        tmpV.level_operation = regP[i].level_operation;
                        tmpV.operation_type = regP[i].operation_type;
                        tmpV.label = regP[i].label;
                        tmpV.enable_write = regP[i].enable_write;
                        tmpV.enable_read = regP[i].enable_read;
                        tmpV.splitting = regP[i].splitting;
                        tmpV.rule = regP[i].rule;
                        tmpV.convert = regP[i].convert;
                        tmpV.compara = regP[i].compara;
                        tmpV.format = regP[i].format;
                        tmpV.mappatura = regP[i].mappatura;
                        tmpV.cntInterno = regP[i].cntInterno;
                        tmpV.maintenance = regP[i].maintenance;

                        // range is read with Contains in the loop below, so a register with a
                        // List_value but no Range element (null range) throws
                        // NullReferenceException there.
                        tmpV.range = regP[i].range;

                        // Split(';') is recomputed on every pass; the result is the same each
                        // time. Example with value "A;B;spare" and range "ON;OFF": A and B go into
                        // dictReg and dictReg_vis, while "spare" goes only into dictReg_vis.
                        for (int j = 0; j < tmpV.value.Split(';').Count(); j++)
                        {
                            tmpV.list_value[j] = tmpV.value.Split(';')[j];
                            // dictReg holds only real channels and dictReg_vis holds every entry
                            // for display, all pointing to the same 1.png icon. Dictionary.Add
                            // throws if the same value appears twice in one list.
                            if (regP[i].range.Contains("ON") && !tmpV.list_value[j].Contains("spare"))
                            {
                                tmpV.dictReg.Add(tmpV.list_value[j], GenericUtility.getCurrentPath() + "\\Images\\1.png");
                                tmpV.dictReg_vis.Add(tmpV.list_value[j], GenericUtility.getCurrentPath() + "\\Images\\1.png");
                            }
                            else if (regP[i].range.Contains("ON") && tmpV.list_value[j].Contains("spare"))
                                tmpV.dictReg_vis.Add(tmpV.list_value[j], GenericUtility.getCurrentPath() + "\\Images\\1.png");
                            else if (regP[i].range.Contains("CHECK"))
                            {
                                // For CHECK and RADIO ranges each value becomes an unchecked list
                                // item; these tests come after the "ON" ones, so a range
                                // containing both uses the ON handling.
                                CheckedListItem<string> chk = new CheckedListItem<string>();
                                chk.Item = tmpV.list_value[j];
                                chk.IsChecked = false;
                                tmpV.dictReg_chk.Add(chk);
                            }
                            else if (regP[i].range.Contains("RADIO"))
                            {
                                RadioListItem<string> rd = new RadioListItem<string>();
                                rd.Item = tmpV.list_value[j];
                                rd.IsChecked = false;
                                tmpV.dictReg_radio.Add(rd);
                            }
                        }

                        // Level 1 with enable_read 1 is always read-only. Otherwise only "W"
                        // registers at or below the user's level become editable and get the edit
                        // icon. The result is stored in regP too, so the catalogue keeps the last
                        // state computed.
                        if (Convert.ToInt32(regP[i].enable_read) == 1 && level_current_user == 1)
                        {
                            regP[i].onlyread = true;
                        }
                        else
                        {
                            if (tmpV.operation_type == "W" && level_current_user >=
                                                       Convert.ToInt32(regP[i].level_operation))
                            {
                                // The icon path is kept on the catalogue entry as well as on the
                                // row; an entry once marked editable keeps this path after later
                                // calls set onlyread back to true.
                                regP[i].img_edit = GenericUtility.getCurrentPath() + "\\Images\\edit_field.png";
                                tmpV.img_edit = regP[i].img_edit;
                                regP[i].onlyread = false;
                            }
                            else
                            {
                                regP[i].onlyread = true;
                            }
                        }
                        // The chain below is applied in order and the first match wins: empty
                        // range with values gives ComboBox, a range without values gives TextBox,
                        // "ON;OFF" with a value gives TreeView whether or not a label is set, and
                        // CHECK or RADIO with values gives CheckBox or RadioBox. A row matching
                        // none keeps its default type_control. Each row is added as a one-element
                        // List<Register>.
                        tmpV.onlyread = regP[i].onlyread;

                        // setto il tipo di controllo che verrà visualizzato nella ListBox
                        if (tmpV.range == "" && tmpV.list_value[0] != "")
                            tmpV.type_control = "ComboBox";
                        else if (tmpV.range != "" && tmpV.list_value[0] == "")
                            tmpV.type_control = "TextBox";
                        else if (tmpV.range == "ON;OFF" && tmpV.value != "" && tmpV.label == null)
                            tmpV.type_control = "TreeView";
                        else if (tmpV.range == "ON;OFF" && tmpV.value != "" && tmpV.label != null)
                            tmpV.type_control = "TreeView";
                        else if ((tmpV.range == "CHECK") && tmpV.list_value[0] != "")
                            tmpV.type_control = "CheckBox";
                        else if ((tmpV.range == "RADIO") && tmpV.list_value[0] != "")
                            tmpV.type_control = "RadioBox";

                        ((dynamic)TableParam).Add(new List<Register>() { tmpV });


                    }


                }
                else
                {
                    // Offline rows use temp_params_offline, whose dictReg_chk is keyed by string
                    // instead of holding check items.
                    temp_params_offline tmpV = new temp_params_offline(false);
                    Class_lstCheck tmpChk = new Class_lstCheck();
                    List<temp_params_offline> l = new List<temp_params_offline>();
                    tmpV.list_value = new string[100];
                    tmpV.dictReg = new Dictionary<string, string>();
                    tmpV.dictReg_vis = new Dictionary<string, string>();
                    tmpV.dictReg_chk = new Dictionary<string, Class_lstCheck>();

                    // Same visibility test as the online branch, written with the comparison
                    // turned around.
                    if (regP[i].code_register != null && regP[i].type_node == type && regP[i].board_name.Contains(nodo_sel)
                        && ((Convert.ToInt32(regP[i].level_operation) <= level_current_user) || Convert.ToInt32(regP[i].enable_read) == 1))
                    {
                        // A level-1 user on a register with both enable flags set gets this
                        // branch; onlyread here depends on whether rule equals "", and a null rule
                        // counts as not equal.
                        if (Convert.ToInt32(regP[i].enable_write) == 1 && Convert.ToInt32(regP[i].enable_read) == 1 && level_current_user == 1)
                        {
                            tmpV.board_name = regP[i].board_name;
                            tmpV.code_register = regP[i].code_register;
                            tmpV.description_register = regP[i].description_register;
                            tmpV.value = regP[i].list_value;
                            // Same split as the online branch, filling dictReg and dictReg_vis for
                            // "ON" ranges; CHECK values get no entries in this mode.
                            for (int j = 0; j < tmpV.value.Split(';').Count(); j++)
                            {
                                tmpV.list_value[j] = tmpV.value.Split(';')[j];
                                if (regP[i].range.Contains("ON") && !tmpV.list_value[j].Contains("spare"))
                                {
                                    tmpV.dictReg.Add(tmpV.list_value[j], GenericUtility.getCurrentPath() + "\\Images\\1.png");
                                    tmpV.dictReg_vis.Add(tmpV.list_value[j], GenericUtility.getCurrentPath() + "\\Images\\1.png");

                                }
                                else if (regP[i].range.Contains("ON") && tmpV.list_value[j].Contains("spare"))
                                    tmpV.dictReg_vis.Add(tmpV.list_value[j], GenericUtility.getCurrentPath() + "\\Images\\1.png");
                                else if (regP[i].range.Contains("CHECK"))
                                {
                                }
                            }

                            // Only the fields needed offline are copied; label, mappatura,
                            // cntInterno and maintenance stay at their defaults on these rows.
                            tmpV.range = regP[i].range;
                            tmpV.unit = regP[i].unit;
                            tmpV.level_operation = regP[i].level_operation;
                            tmpV.operation_type = regP[i].operation_type;
                            if (regP[i].rule == "")
                                regP[i].onlyread = true;
                            else
                            {
                                if (level_current_user == 1)
                                    regP[i].onlyread = true;
                                else
                                    regP[i].onlyread = false;
                            }
                            tmpV.onlyread = regP[i].onlyread;

                            tmpV.enable_write = regP[i].enable_write;
                            tmpV.enable_read = regP[i].enable_read;
                            tmpV.splitting = regP[i].splitting;
                            tmpV.rule = regP[i].rule;
                            tmpV.convert = regP[i].convert;
                            tmpV.compara = regP[i].compara;
                            tmpV.format = regP[i].format;
                            
                            // setto il tipo di controllo che verrà visualizzato nella ListBox
                            if (tmpV.range == "" && tmpV.list_value[0] != "")
                                tmpV.type_control = "ComboBox";
                            else if (tmpV.range != "" && tmpV.list_value[0] == "")
                                tmpV.type_control = "TextBox";
                            else if (tmpV.range == "ON;OFF" && tmpV.value != "" && tmpV.label == null)
                                tmpV.type_control = "TreeView";
                            else if (tmpV.range == "ON;OFF" && tmpV.value != "" && tmpV.label != null)
                                tmpV.type_control = "TreeView";
                            else if ((tmpV.range == "CHECK") && tmpV.list_value[0] != "")
                                tmpV.type_control = "CheckBox";
                            else if ((tmpV.range == "RADIO") && tmpV.list_value[0] != "")
                                tmpV.type_control = "RadioBox";

                            // Runs the same control-kind chain as the online branch before this
                            // line, then adds the row wrapped in a new one-element list.
                            l.Add(tmpV);

                            ((dynamic)TableParam).Add(l);
                        }
                        else
                        {
                            // Every other visible register: editable only if operation_type is
                            // "W", whatever the user level, since the level was already checked by
                            // the visibility test.
                            tmpV.board_name = regP[i].board_name;
                            tmpV.code_register = regP[i].code_register;
                            tmpV.description_register = regP[i].description_register;
                            tmpV.value = regP[i].list_value;
                            for (int j = 0; j < tmpV.value.Split(';').Count(); j++)
                            {
                                tmpV.list_value[j] = tmpV.value.Split(';')[j];
                                if (regP[i].range.Contains("ON") && !tmpV.list_value[j].Contains("spare"))
                                {
                                    tmpV.dictReg.Add(tmpV.list_value[j], GenericUtility.getCurrentPath() + "\\Images\\1.png");
                                    tmpV.dictReg_vis.Add(tmpV.list_value[j], GenericUtility.getCurrentPath() + "\\Images\\1.png");

                                }
                                else if (regP[i].range.Contains("ON") && tmpV.list_value[j].Contains("spare"))
                                    tmpV.dictReg_vis.Add(tmpV.list_value[j], GenericUtility.getCurrentPath() + "\\Images\\1.png");
                                else if (regP[i].range.Contains("CHECK"))
                                {
                                }
                            }

                            tmpV.range = regP[i].range;
                            tmpV.unit = regP[i].unit;
                            tmpV.level_operation = regP[i].level_operation;
                            tmpV.operation_type = regP[i].operation_type;
                            // Starts read-only and becomes editable only for "W"; regP keeps the
                            // result as in the online branch.
                            regP[i].onlyread = true;
                            if (tmpV.operation_type == "W")
                            {
                                regP[i].img_edit = GenericUtility.getCurrentPath() + "\\Images\\edit_field.png";
                                tmpV.img_edit = regP[i].img_edit;

                                regP[i].onlyread = false;
                            }
                            tmpV.onlyread = regP[i].onlyread;

                            tmpV.enable_write = regP[i].enable_write;
                            tmpV.enable_read = regP[i].enable_read;
                            tmpV.splitting = regP[i].splitting;
                            tmpV.rule = regP[i].rule;
                            tmpV.convert = regP[i].convert;
                            tmpV.compara = regP[i].compara;
                            tmpV.format = regP[i].format;
                            // setto il tipo di controllo che verrà visualizzato nella ListBox
                            if (tmpV.range == "" && tmpV.list_value[0] != "")
                                tmpV.type_control = "ComboBox";
                            else if (tmpV.range != "" && tmpV.list_value[0] == "")
                                tmpV.type_control = "TextBox";
                            else if (tmpV.range == "ON;OFF" && tmpV.value != "" && tmpV.label == null)
                                tmpV.type_control = "TreeView";
                            else if (tmpV.range == "ON;OFF" && tmpV.value != "" && tmpV.label != null)
                                tmpV.type_control = "TreeView";
                            else if ((tmpV.range == "CHECK") && tmpV.list_value[0] != "")
                                tmpV.type_control = "CheckBox";
                            else if ((tmpV.range == "RADIO") && tmpV.list_value[0] != "")
                                tmpV.type_control = "RadioBox";
                            // Control kind is chosen by the same ordered chain as above; the row
                            // goes in as a one-element list.
                            l.Add(tmpV);

                            ((dynamic)TableParam).Add(l);
                        }
                    }
                }
            }
            // Returns the same object it was given, now with rows appended.
            return TableParam;
        }

        /// <summary>
        /// Appends a rebuilt copy of every existing row whose board name contains the normalised
        /// selection and whose level is at or below level, keeping the original rows. Unlike
        /// Add_parameters it filters neither by section type nor by enable_read.
        /// </summary>
        public ObservableCollection<List<Register>> Reload_parameters(ObservableCollection<List<Register>> TableParam, string type, string nodo_sel, int level)
        {
            // This mapping differs from Add_parameters: here some boards are found by short
            // fragments instead of full board names, and these tests also run in sequence so that
            // a later match wins.
            if (nodo_sel.Contains("8IN")) { nodo_sel = "ME3-0800-DC"; }
            if (nodo_sel.Contains("4IN")) { nodo_sel = "ME3-0400-DC"; }
            if (nodo_sel.Contains("32IN")) { nodo_sel = "ME3-3200-DC"; }
            if (nodo_sel.Contains("4OUT")) { nodo_sel = "ME3-0004-DL"; }

            if (nodo_sel.Contains("AVF")) { nodo_sel = "AVF"; }
            if (nodo_sel.Contains("AVH")) { nodo_sel = "AVH"; }
            if (nodo_sel.Contains("AV3")) { nodo_sel = "AV3"; }

            if (nodo_sel.Contains("25P")) { nodo_sel = "CXA-25P"; }
            if (nodo_sel.Contains("37P")) { nodo_sel = "CXA-37P"; }

            if (nodo_sel.Contains("ME3-C000-AL")) { nodo_sel = "ME3-C000-AL"; }
            if (nodo_sel.Contains("ME3-D000-AL")) { nodo_sel = "ME3-D000-AL"; }
            if (nodo_sel.Contains("ME3-E000-AL")) { nodo_sel = "ME3-E000-AL"; }
            if (nodo_sel.Contains("ME3-00U0-AL")) { nodo_sel = "ME3-00U0-AL"; }
            if (nodo_sel.Contains("ME3-00R0-AL")) { nodo_sel = "ME3-00R0-AL"; }
            if (nodo_sel.Contains("ME3-00T0-AL")) { nodo_sel = "ME3-00T0-AL"; }
            if (nodo_sel.Contains("ME3-00Z0-AL")) { nodo_sel = "ME3-00Z0-AL"; }
            if (nodo_sel.Contains("ME3-00K0-AL")) { nodo_sel = "ME3-00K0-AL"; }
            if (nodo_sel.Contains("ME3-00V0-AL")) { nodo_sel = "ME3-00V0-AL"; }
            if (nodo_sel.Contains("ME3-00Y0-AL")) { nodo_sel = "ME3-00Y0-AL"; }

            // "EXP" is tested first, and "CX99" only when it is absent, so an expansion selection
            // that also contains "CX99" maps to the "(SEO)" name.
            if (nodo_sel.Contains("EXP")) { nodo_sel = "CX99-0-0 (SEO)"; }
            else if (nodo_sel.Contains("CX99")) { nodo_sel = "CX99-0-0 (SEX)"; }
            if (nodo_sel.Contains("CX01")) { nodo_sel = "CX01-0-0 Profibus (CPU)"; }
            if (nodo_sel.Contains("CX02")) { nodo_sel = "CX02-0-0 DeviceNet (CPU)"; }
            if (nodo_sel.Contains("CX03")) { nodo_sel = "CX03-0-0 CanOpen (CPU)"; }
            if (nodo_sel.Contains("CX04")) { nodo_sel = "CX04-0-0 Ethernet-IP (CPU)"; }
            if (nodo_sel.Contains("CX06")) { nodo_sel = "CX06-0-0 ProfiNet (CPU)"; }
            if (nodo_sel.Contains("CX05")) { nodo_sel = "CX05-0-0 EtherCat (CPU)"; }

            // Captured before the loop because TableParam.Add grows the collection; reading Count
            // on every pass would revisit the rows just appended and never stop.
            int rows = TableParam.Count;        // the reloaded rows are added after these
            for (int i = 0; i < rows; i++)
            {
                // Each row list must hold at least one Register, since only element [0] is read.
                Register tmpV = new Register(false);
                List<Register> l = new List<Register>();
                tmpV.list_value = new string[100];
                tmpV.dictReg = new Dictionary<string, string>();
                tmpV.dictReg_vis = new Dictionary<string, string>();

                // level_operation goes through Convert.ToInt32, so null counts as 0 and
                // non-numeric text throws FormatException.
                if (TableParam[i][0].code_register != null && TableParam[i][0].board_name.Contains(nodo_sel) && (Convert.ToInt32(TableParam[i][0].level_operation) <= level))
                {
                    tmpV.board_name = TableParam[i][0].board_name;
                    tmpV.code_register = TableParam[i][0].code_register;
                    tmpV.description_register = TableParam[i][0].description_register;
                    // Rebuilds the ';' text from the stored 100-slot array, skipping unused null
                    // slots; for ["A","B",null,...] the value becomes "A;B".
                    tmpV.value = string.Join(";", TableParam[i][0].list_value.Where(v => v != null));
                    for (int j = 0; j < tmpV.value.Split(';').Count(); j++)
                    {
                        tmpV.list_value[j] = tmpV.value.Split(';')[j];
                        // Same ON/spare split as Add_parameters; CHECK and RADIO lists are not
                        // rebuilt here.
                        if (TableParam[i][0].range.Contains("ON") && !tmpV.list_value[j].Contains("spare"))
                        {
                            tmpV.dictReg.Add(tmpV.list_value[j], GenericUtility.getCurrentPath() + "\\Images\\1.png");
                            tmpV.dictReg_vis.Add(tmpV.list_value[j], GenericUtility.getCurrentPath() + "\\Images\\1.png");
                        }
                        else if (TableParam[i][0].range.Contains("ON") && tmpV.list_value[j].Contains("spare"))
                            tmpV.dictReg_vis.Add(tmpV.list_value[j], GenericUtility.getCurrentPath() + "\\Images\\1.png");
                    }
                    tmpV.range = TableParam[i][0].range;
                    tmpV.unit = TableParam[i][0].unit;
                    tmpV.level_operation = TableParam[i][0].level_operation;
                    tmpV.operation_type = TableParam[i][0].operation_type;
                    // Starts read-only; only "W" registers become editable, whatever the caller's
                    // level.
                    tmpV.onlyread = true;
                    if (tmpV.operation_type == "W")
                    {
                        tmpV.img_edit = GenericUtility.getCurrentPath() + "\\Images\\edit_field.png";
                        tmpV.onlyread = false;
                    }

                    tmpV.enable_write = TableParam[i][0].enable_write;
                    tmpV.enable_read = TableParam[i][0].enable_read;
                    tmpV.splitting = TableParam[i][0].splitting;
                    tmpV.rule = TableParam[i][0].rule;
                    tmpV.convert = TableParam[i][0].convert;
                    tmpV.compara = TableParam[i][0].compara;
                    tmpV.format = TableParam[i][0].format;
                    // setto il tipo di controllo che verrà visualizzato nella ListBox
                    if (tmpV.range == "" && tmpV.list_value[0] != "")
                        tmpV.type_control = "ComboBox";
                    else if (tmpV.range != "" && tmpV.list_value[0] == "")
                        tmpV.type_control = "TextBox";
                    else if (tmpV.range == "ON;OFF" && tmpV.value != "")
                        tmpV.type_control = "TreeView";
                    else if (tmpV.range == "CHECK" && tmpV.value == "")
                        tmpV.type_control = "CheckBox";

                    // The ordered chain above has four cases; "ON;OFF" ignores the label, and
                    // CHECK is chosen only when the value is empty.
                    l.Add(tmpV);

                    // Each rebuilt row lands after all the original rows, as a new one-element
                    // list.
                    TableParam.Add(l);
                }
            }
            return TableParam;
        }
        #endregion

        #region parameters export - import parameters
        /// <summary>
        /// Writes each dictionary entry as a &lt;name_register&gt; element followed by its
        /// &lt;value_register&gt; element, both as direct children of &lt;Parameters_registers&gt;.
        /// import_parameters_from_XML depends on this strict alternation to pair them again. Always
        /// returns true; any I/O error surfaces as an exception instead.
        /// </summary>
        public bool export_parameters_to_XML(Dictionary<string, string> dict_params, string filename)
        {

            // Existing files are overwritten; the writer is closed only if every write succeeds.
            StreamWriter sr = new StreamWriter(filename, false, Encoding.UTF8);
            sr.WriteLine("<?xml version=\"1.0\" encoding=\"utf-8\" ?>");
            sr.WriteLine("<Parameters_registers>");

            // Keys and values go into single-quoted attributes without escaping, so they must not
            // contain apostrophes, ampersands or '<' for the file to load again.
            foreach(KeyValuePair<string, string> kvp in dict_params){
                sr.WriteLine("<name_register text='" + kvp.Key + "'/>");
                sr.WriteLine("<value_register text='" + kvp.Value + "'/>");

            }

            sr.WriteLine("</Parameters_registers>");
            sr.Close();


            return true;


        }

        /// <summary>
        /// Produces the same file layout as export_parameters_to_XML, so import_parameters_from_XML
        /// reads output from either one.
        /// </summary>
        public bool export_parameters_to_XML_all(Dictionary<string, string> dict_params, string filename)
        {

            StreamWriter sr = new StreamWriter(filename, false, Encoding.UTF8);

            sr.WriteLine("<?xml version=\"1.0\" encoding=\"utf-8\" ?>");
            sr.WriteLine("<Parameters_registers>");

            foreach (KeyValuePair<string, string> kvp in dict_params)
            {
                sr.WriteLine("<name_register text='" + kvp.Key + "'/>");
                sr.WriteLine("<value_register text='" + kvp.Value + "'/>");

            }

            sr.WriteLine("</Parameters_registers>");
            sr.Close();


            return true;


        }
        /// <summary>
        /// Rebuilds a name-to-value dictionary by pairing each value_register with the
        /// name_register read just before it. A name without a following value keeps null as its
        /// value.
        /// </summary>
        public Dictionary<string, string> import_parameters_from_XML(string filename)
        {
            Dictionary<string, string> dictPar = new Dictionary<string, string> { };
            String el = "";
            // XDocument.Load throws on a file that is not well-formed XML, such as one whose
            // exported values held an unescaped apostrophe.
            XDocument xdoc = XDocument.Load(filename);
            var doc = xdoc.Root;
            // Only direct children of the root are examined, in document order; that order is what
            // pairs each value with its name.
            foreach (XNode node in doc.Nodes())
            {
                switch (node.NodeType)
                {
                    case XmlNodeType.Element:
                        XElement childElement = node as XElement;
                        // add name register
                        if (childElement.ToString().Contains("name_register"))
                        {
                            // Dictionary.Add throws ArgumentException when the same register name
                            // occurs twice in the file.
                            dictPar.Add(childElement.FirstAttribute.Value, null);
                            el = childElement.FirstAttribute.Value;
                        }
                        // The test runs on the element's full serialized text, not only its name,
                        // so it matches wherever that word appears in the markup.
                        if (childElement.ToString().Contains("value_register"))
                        {
                            // Writes under the last name seen; a second value before the next name
                            // replaces the first one.
                            dictPar[el] = childElement.FirstAttribute.Value;
                        }
                        break;

                    case XmlNodeType.Text:
                        break;
                }
            }

            return dictPar;
        }

        #region Import XML configuration

        /// <summary>
        /// Loads a tree file and replaces the contents of Tree_ref with its first top-level node,
        /// which carries the whole subtree built under it. Tree_ref is changed in place and also
        /// returned.
        /// </summary>
        public ObservableCollection<TreeViewItemNode> Import_XML_tree(string fileName, ObservableCollection<TreeViewItemNode> Tree_ref)
        {
            // The list is in pre-order, so its first element is the first child of the document
            // root: for a file written by exportToXml, that is the first <node> under
            // <Configuration>.
            List<TreeViewItemNode> items = BuildTreeFromXml(XDocument.Load(fileName));
            // Emptied only after the file has loaded and parsed, so a load failure leaves the old
            // tree in place.
            Tree_ref.Clear();
            foreach (TreeViewItemNode item in items)
            {
                Tree_ref.Add(item);
                // Stops after one item; further top-level nodes in the file are not added. An
                // empty root leaves Tree_ref empty.
                break;
            }


            return Tree_ref;
        }


        /// <summary>
        /// Builds the nodes under a throwaway parent that is never returned; callers get only the
        /// flat pre-order list, in which top-level nodes still carry their children.
        /// </summary>
        List<TreeViewItemNode> BuildTreeFromXml(System.Xml.Linq.XDocument doc)
        {
            List<TreeViewItemNode> ls_items = new List<TreeViewItemNode> { };
            TreeViewItemNode t = new TreeViewItemNode();
            // The root element itself does not become a node; only its content does, and every
            // element inside it must carry at least one attribute.
            BuildNodes(t, doc.Root, ls_items);

            return ls_items;

        }

        #endregion
        #endregion
    }
}
