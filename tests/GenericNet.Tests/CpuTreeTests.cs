/*
 * Checks that Class_CPU.check_response turns the CPU's tree answer into a TreeViewItemNode
 * hierarchy and fills the network data, that check_nodo finds a node by its N-prefixed address,
 * and that an unknown card code gives no tree. Each test builds its own Class_CPU and gives it an
 * empty DataTree before parsing.
 */
using System.Linq;
using Configuratore_XC3.Model.Tree;
using GenericNet.Model.Network;
using GenericNet.Model.Node;
using Xunit;

namespace GenericNet.Tests
{
    /// <summary>
    /// TreeAnswer is public because FileTests builds its device tree from the same answer.
    /// </summary>
    public class CpuTreeTests
    {
        // card 01 (CAN), 4 nodes: Master and an 8-input module on the CPU, a bridge, and a 4-output module behind the bridge
        public const string TreeAnswer = "001 0004 " +
            "FE00000000000000000000C000 " +
            "02000000080000000000004000 " +
            "8300000000000000080000C000 " +
            "05000200000004000000000000 " +
            "0000 0000";

        [Fact]
        public void CheckResponseBuildsTreeFromTheCpuAnswer()
        {
            Class_CPU cpu = new Class_CPU();
            Class_network net = new Class_network();
            cpu.DataTree = new TreeViewItemNode();

            var result = cpu.check_response(TreeAnswer, cpu, net, new Class_node());

            TreeViewItemNode root = result.Item1;
            Assert.Equal("CX03 - CPU : CanOpen", root.Name);
            // Children are named by model plus an underscore and their place in the answer, so
            // ME3-0004-DL_3 keeps index 3 although it sits under the bridge rather than the root.
            Assert.Equal(new[] { "Master_0", "ME3-0800-DC_1", "CX99-0-0_2" }, root.Children.Select(c => c.Name));
            Assert.Equal("ME3-0004-DL_3", root.Children[2].Children.Single().Name);
            // The colours differ by node: LightGreen for the Master and the bridge, Yellow for the
            // input module, and White for the module behind the bridge.
            Assert.Equal(new[] { "LightGreen", "Yellow", "LightGreen" }, root.Children.Select(c => c.BackgroundColor));
            Assert.Equal("White", root.Children[2].Children[0].BackgroundColor);
            // Item2 holds the process image sizes: 8 input bits from the input module and 4 output
            // bits from the module behind the bridge.
            Assert.Equal(8, result.Item2.NBitsInput);
            Assert.Equal(4, result.Item2.NbitsOutput);
            // The Master counts as a node, so the four answer entries give num_nodes 4, and spix
            // index 3 is the output module.
            Assert.Equal(4, net.num_nodes);
            Assert.Equal(EN_SPIX_ID_DEVICE.SDO4, net.spix[3].ID);
        }

        [Fact]
        public void CheckNodoFindsTheNodeOfAnAddressOrNone()
        {
            Class_CPU cpu = new Class_CPU();
            cpu.DataTree = new TreeViewItemNode();
            TreeViewItemNode root = cpu.check_response(TreeAnswer, cpu, new Class_network(), new Class_node()).Item1;

            // N2 is the address of the third entry, the bridge at root.Children[2]; a four-node
            // answer has no N7, so the result is null.
            Assert.Same(root.Children[2], cpu.check_nodo("N2", root, 0, root, false));
            Assert.Null(cpu.check_nodo("N7", root, 0, root, false));
        }

        [Fact]
        public void CheckResponseGivesNoTreeForAnUnknownCard()
        {
            Class_CPU cpu = new Class_CPU();
            cpu.DataTree = new TreeViewItemNode();

            // For an unknown card the result is null instead of a tuple, and type_node is set to
            // _NOTPRESENT.
            Assert.Null(cpu.check_response("099 0000 ", cpu, new Class_network(), new Class_node()));
            Assert.Equal(Class_CPU.EN_CPU_COMM_BUS._NOTPRESENT.ToString(), cpu.type_node);

            // DecodeCardType_sub can also be called on its own with a bus value, and it sets the
            // description without parsing an answer.
            cpu.DecodeCardType_sub(Class_CPU.EN_CPU_COMM_BUS.SERCOS, cpu);
            Assert.Equal("CX10 - CPU Cx3 Sercos", cpu.description_node);
        }
    }
}
