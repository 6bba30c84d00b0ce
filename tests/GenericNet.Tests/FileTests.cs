/*
 * Round-trips the device tree and the dummy grid rows through the XML and CSV formats of
 * XML_library and Class_IOFile. It also checks TreeUtils.CompareTreeNodes, whose Item1 says
 * whether two trees match, Item2 gives the first differing names and Item3 their positions. Each
 * tree comes from DeviceTree, which parses CpuTreeTests.TreeAnswer again, so every call returns an
 * independent copy that a test can change. Each test instance works in its own temp folder, which
 * the constructor creates and Dispose deletes with its files after each test.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using Configuratore_XC3.Model.IOFile;
using Configuratore_XC3.Model.Tree;
using GenericNet.Model.Network;
using GenericNet.Model.Node;
using GenericNet.Model.Tree;
using GenericNet.Model.XML;
using Xunit;

namespace GenericNet.Tests
{
    public class FileTests : IDisposable
    {
        /// <summary>
        /// The GUID in the folder name keeps test instances from sharing files.
        /// </summary>
        private readonly string dir = Path.Combine(Path.GetTempPath(), "genericnet-" + Guid.NewGuid().ToString("N"));

        public FileTests()
        {
            Directory.CreateDirectory(dir);
        }

        public void Dispose()
        {
            Directory.Delete(dir, true);
        }

        /// <summary>
        /// The root is wrapped in a one-element collection because the export and compare calls
        /// take a list of roots.
        /// </summary>
        public static ObservableCollection<TreeViewItemNode> DeviceTree()
        {
            Class_CPU cpu = new Class_CPU();
            cpu.DataTree = new TreeViewItemNode();
            return new ObservableCollection<TreeViewItemNode> { cpu.check_response(CpuTreeTests.TreeAnswer, cpu, new Class_network(), new Class_node()).Item1 };
        }

        [Fact]
        public void TreeExportedToXmlImportsAsTheSameTree()
        {
            var tree = DeviceTree();
            // The name holds quotes, an ampersand and angle brackets, so the XML export has to
            // escape them and the import has to restore the exact text.
            tree[0].Children[2].Name = "Line 'A' & <B>_2";
            string file = Path.Combine(dir, "tree.xml");
            new XML_library().exportToXml(tree, file);

            var imported = new XML_library().Import_XML_tree(file, new ObservableCollection<TreeViewItemNode>());

            Assert.Equal(tree[0].Name, imported[0].Name);
            Assert.Equal("Line 'A' & <B>_2", imported[0].Children[2].Name);
            Assert.Equal("ME3-0004-DL_3", imported[0].Children[2].Children[0].Name);
            // CompareTreeNodes checks the whole hierarchy, including the nodes that the name
            // asserts above do not reach.
            Assert.True(new TreeUtils().CompareTreeNodes(tree[0], imported[0]).Item1);
        }

        [Fact]
        public void TreeExportedToCsvImportsWithTheSameNodes()
        {
            var tree = DeviceTree();
            string file = Path.Combine(dir, "tree.csv");
            new Class_IOFile().ExportToCSV(tree, file);

            var imported = new Class_IOFile().Import_CSV_tree(file, new ObservableCollection<TreeViewItemNode>());
            File.AppendAllText(file, ""); // the import closes the file again

            // Each CSV line is the parent's address, an asterisk and the node name; root children
            // carry N0 and the module behind the bridge carries N2. No line is written for the
            // root itself.
            Assert.Equal(new[] { "N0*Master_0", "N0*ME3-0800-DC_1", "N0*CX99-0-0_2", "N2*ME3-0004-DL_3" }, File.ReadAllLines(file));
            Assert.Equal(3, imported[0].Children.Count);
            Assert.Equal("ME3-0004-DL_3", imported[0].Children[2].Children[0].Name);
            Assert.True(new TreeUtils().CompareTreeNodes(tree[0], imported[0]).Item1);
        }

        [Fact]
        public void CompareTreeNodesNamesTheFirstDifference()
        {
            var device = DeviceTree()[0];
            var missing = DeviceTree()[0];
            missing.Children.RemoveAt(2);
            var different = DeviceTree()[0];
            different.Children[1].Name = "ME3-0400-DC_1";
            var deeper = DeviceTree()[0];
            deeper.Children[2].Children[0].Children.Add(new TreeViewItemNode { Name = "ME3-0400-DC_4" });

            var same = new TreeUtils().CompareTreeNodes(device, DeviceTree()[0]);
            // The argument order matters: Item2 lists the first tree's name before the second
            // tree's, so a node absent on one side shows as Missing node on that side.
            var lessInDevice = new TreeUtils().CompareTreeNodes(missing, device);
            var lessInReference = new TreeUtils().CompareTreeNodes(device, missing);
            var other = new TreeUtils().CompareTreeNodes(device, different);
            var behindBridge = new TreeUtils().CompareTreeNodes(device, deeper);

            Assert.True(same.Item1);
            Assert.False(lessInDevice.Item1);
            Assert.Equal(new[] { "Missing node", "CX99-0-0" }, lessInDevice.Item2);
            Assert.Equal(new[] { "CX99-0-0", "Missing node" }, lessInReference.Item2);
            Assert.False(other.Item1);
            // The names are compared without their _position suffix: ME3-0800-DC_1 against
            // ME3-0400-DC_1 is reported as the bare models, both at position 1.
            Assert.Equal(new[] { "ME3-0800-DC", "ME3-0400-DC" }, other.Item2);
            Assert.Equal(new[] { 1, 1 }, other.Item3);
            Assert.False(behindBridge.Item1);
            // A difference below the bridge is reported at the bridge itself: CX99-0-0 at position
            // 2 on both sides, because the bridges' child lists differ.
            Assert.Equal(new[] { "CX99-0-0", "CX99-0-0" }, behindBridge.Item2);
            Assert.Equal(new[] { 2, 2 }, behindBridge.Item3);

            // one TreeUtils compares again and again, as the dummy lists of two trees
            TreeUtils utils = new TreeUtils();
            utils.CompareTreeNodes(device, missing);
            // The mismatch found just before does not carry over, because equal trees compared on
            // the same instance still match.
            Assert.True(utils.CompareTreeNodes(device, DeviceTree()[0]).Item1);
            var dummy = DeviceTree()[0];
            dummy.Children.Add(new TreeViewItemNode { Name = "Dummy_4" });
            var otherDummy = DeviceTree()[0];
            otherDummy.Children.Add(new TreeViewItemNode { Name = "Dummy_5" });
            // compare_lst_dummy returns true when the dummy nodes of two trees differ: Dummy_4
            // against Dummy_5 is true, a tree against itself is false, and a tree with fewer real
            // nodes is also true.
            Assert.True(utils.compare_lst_dummy(dummy, otherDummy));
            Assert.False(utils.compare_lst_dummy(dummy, dummy));
            var fewer = DeviceTree()[0];
            fewer.Children.RemoveAt(2);
            fewer.Children.Add(new TreeViewItemNode { Name = "Dummy_5" });
            Assert.True(utils.compare_lst_dummy(dummy, fewer));

            // dummies take no position: a tree with one in between equals the tree without it
            var withDummy = DeviceTree()[0];
            withDummy.Children.Insert(1, new TreeViewItemNode { Name = "Dummy_4" });
            Assert.True(utils.CompareTreeNodes(withDummy, device).Item1);
            // The check is done in both argument orders, so the dummy can sit on either side.
            Assert.True(utils.CompareTreeNodes(device, withDummy).Item1);
        }

        [Fact]
        public void TreeExportedForExcelAndBuiltFromItsNodes()
        {
            string file = Path.Combine(dir, "tree.txt");
            // Passing 0 selects the Excel text layout instead of the address*name CSV: a NODO line
            // for the root and for each bridge, followed by the names under it.
            new Class_IOFile().ExportToCSV(DeviceTree(), file, 0);

            Assert.Equal(new[] { "NODO: CX03 - CPU : CanOpen", "Master_0", "ME3-0800-DC_1", "NODO: CX99-0-0_2", "ME3-0004-DL_3" }, File.ReadAllLines(file));

            // The keys are node names in order. The CPU key becomes the root, each key with a
            // non-empty value becomes a branch directly under the root, and each key with an empty
            // value goes under the last branch before it, which is why ME3-0800-DC_5 ends up under
            // CX99-0-0_4.
            var built = new Class_IOFile().BuildNode_fromExcel(new Dictionary<string, string>
            {
                { "CPU", "1" }, { "ME3-0800-DC_1", "" }, { "CX99-0-0_2", "2" }, { "ME3-0004-DL_3", "" }, { "CX99-0-0_4", "3" }, { "ME3-0800-DC_5", "" }
            });
            Assert.Equal(new[] { "ME3-0800-DC_1", "CX99-0-0_2", "CX99-0-0_4" }, built[0].Children.Select(c => c.Name));
            Assert.Equal("ME3-0004-DL_3", built[0].Children[1].Children.Single().Name);
            Assert.Equal("ME3-0800-DC_5", built[0].Children[2].Children.Single().Name);
        }

        [Fact]
        public void DummyGridExportedToXmlAndCsvImportsTheSameRows()
        {
            // Each row is one semicolon-separated dummy entry; both formats must return the same
            // strings in the same order.
            var rows = new List<string> { "3;1;8;0", "5;1;0;16" };
            string xml = Path.Combine(dir, "dummy.xml");
            string csv = Path.Combine(dir, "dummy.csv");

            new XML_library().exportFromGridToXml(rows, xml);
            new Class_IOFile().ExportGridToExcel(rows, csv);

            Assert.Equal(rows, new XML_library().ImpotGridFromXML(xml));
            Assert.Equal(rows, new Class_IOFile().Import_CSV_DG(csv));
        }
    }
}
