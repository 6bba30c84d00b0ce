/*
 * Checks how XML_library builds a parameter table from its register configuration for a board
 * type, node and user level, and how Class_node turns hex register values into the values shown in
 * that table. Table reads the configuration into regP on the same XML_library instance before
 * calling Add_parameters, then marks the first Register of every row as selected. The assembly
 * attribute turns off parallel running across all test collections in this assembly.
 * Class_utility's number check and node naming, and the register names and flags that
 * Class_node.LoadNode sets for each device type, are checked as well.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Configuratore_XC3.Model.Common;
using Configuratore_XC3.ViewModel;
using GenericNet.Model.Node;
using GenericNet.Model.XML;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace GenericNet.Tests
{
    public class ParameterTests
    {
        /// <summary>
        /// The node may be given with or without its _position suffix, and the tests below use both
        /// forms; level is the user level that filters the rows.
        /// </summary>
        public static ObservableCollection<List<Register>> Table(string type, string node, int level)
        {
            XML_library xml = new XML_library();
            xml.regP = xml.Read_param_configuration();
            ObservableCollection<List<Register>> table = xml.Add_parameters(new ObservableCollection<List<Register>>(), type, node, level, 0);
            foreach (List<Register> row in table) row[0].IsSelected = true;
            return table;
        }

        /// <summary>
        /// Single throws when the description is missing or appears on more than one row, so either
        /// case fails the test at this point.
        /// </summary>
        private static Register Row(ObservableCollection<List<Register>> table, string description)
        {
            return table.Single(r => r[0].description_register == description)[0];
        }

        [Fact]
        public void AddParametersTakesTheRowsOfTheSelectedBoardForTheUserLevel()
        {
            var di = Table("DI", "ME3-0800-DC_1", 1);
            // Every row belongs to ME3-0800-DC even though the node name carries _1, so the suffix
            // plays no part in the lookup.
            Assert.All(di, r => Assert.Equal("ME3-0800-DC", r[0].board_name));
            Assert.Equal("ComboBox", Row(di, "Device").type_control);
            Assert.Equal("TextBox", Row(di, "Antibouncing time").type_control);
            Assert.False(Row(di, "Antibouncing time").onlyread);
            // Input bits is read-only, while Antibouncing time can be edited.
            Assert.True(Row(di, "Input bits").onlyread);
            Assert.Equal("TreeView", Row(di, "Node status").type_control);
            Assert.Equal(8, Row(di, "Node status").dictReg_vis.Count);

            var customer = Table("CPU", "CX03", 1);
            var factory = Table("CPU", "CX03", 2);
            // Serial number is left out at level 1 and is editable at level 2, so the level both
            // filters the rows and sets whether they can be edited.
            Assert.DoesNotContain(customer, r => r[0].description_register == "Serial number");
            Assert.False(Row(factory, "Serial number").onlyread);
            Assert.Equal("CheckBox", Row(customer, "Timeout").type_control);
            Assert.Equal("Timeout enabled", Row(customer, "Timeout").dictReg_chk[0].Item);

            var analog = Table("ANALOG", "ME3-00R0-AL", 1);
            Assert.Equal("RadioBox", Row(analog, "Type of channel 1").type_control);
            // A type and board that don't go together, here DO with the 8-input board, give no
            // rows at all.
            Assert.Empty(Table("DO", "ME3-0800-DC", 2));
        }

        [Fact]
        public void ReloadParametersAddsTheRowsOfTheBoardOnce()
        {
            var table = Table("ANALOG", "ME3-C000-AL_4", 1);
            int rows = table.Count;

            // Reload_parameters appends a new copy of the board's rows after the existing ones, so
            // the count doubles and the new rows start at index rows.
            var reloaded = new XML_library().Reload_parameters(table, "ANALOG", "ME3-C000-AL_4", 1);

            Assert.Equal(2 * rows, reloaded.Count);
            var added = new ObservableCollection<List<Register>>(reloaded.Skip(rows));
            Assert.False(Row(added, "Filter channel 1").onlyread);
            Assert.True(Row(added, "Input bits").onlyread);
            // In the reloaded rows, the range value holds all the choices joined by semicolons.
            Assert.Equal("0-10V;4-20mA", Row(added, "Range channel 1").value);
            Assert.Equal(2, Row(added, "Node status").dictReg.Count);
        }

        [Fact]
        public void UtilityChecksNumbersAndNamesNodes()
        {
            Class_utility util = new Class_utility();
            Assert.True(util.check_number("12.5"));
            Assert.False(util.check_number("twelve"));
            // EXP_5 and CX99-0-0_2 are both named as the CX99-0-0 board, with different text in
            // the parentheses.
            Assert.Equal("CX99-0-0 (SEO)", util.checkNameNode("EXP_5"));
            Assert.Equal("CX99-0-0 (SEX)", util.checkNameNode("CX99-0-0_2"));
        }

        [Fact]
        public void SingleHexToHumanShowsBitsNumbersAndConvertedValues()
        {
            var table = Table("ANALOG", "ME3-C000-AL_4", 1);
            Class_node node = new Class_node();
            // The values are keyed by code_register, written as H plus four hex digits, and each
            // value is four hex digits.
            var values = new Dictionary<string, string> { { "H000B", "0080" }, { "H0014", "0100" } };
            int status = table.IndexOf(table.Single(r => r[0].description_register == "Node status"));
            int p24 = table.IndexOf(table.Single(r => r[0].description_register == "P24 value"));

            // Item2 is the index of the next row to decode: row 0 gives 1, and the Node status row
            // gives status + 1.
            Assert.Equal(1, node.SingleHexToHuman(table, values, 0).Item2);
            // Row 0 takes the board name rather than a number.
            Assert.Equal("ME3-C000-AL", table[0][0].value);
            Assert.Equal(status + 1, node.SingleHexToHuman(table, values, status).Item2);
            // Each Node status entry maps to an image path; here the path for Node OK ends in 0
            // and the path for Node Running ends in 2.
            Assert.EndsWith("0.png", table[status][0].dictReg["Node OK"]);
            Assert.EndsWith("2.png", table[status][0].dictReg["Node Running"]);
            node.SingleHexToHuman(table, values, p24);
            // The comma is replaced because the decimal separator follows the current culture.
            Assert.Equal("2.27", table[p24][0].value.Replace(',', '.'));

            // A hand-built row with range -100;100 and convert NO shows its value signed: FFFE is
            // 65534 as unsigned and -2 as 16-bit two's complement.
            var signed = new ObservableCollection<List<Register>> { table[0], new List<Register> { new Register(true) { code_register = "H0020", range = "-100;100", list_value = new[] { "" }, convert = "NO" } } };
            node.SingleHexToHuman(signed, new Dictionary<string, string> { { "H0020", "FFFE" } }, 1);
            Assert.Equal("-2", signed[1][0].value);
        }

        [Fact]
        public void MultipleHexToHumanSplitsOneRegisterIntoItsRows()
        {
            Class_node node = new Class_node();
            var analog = Table("ANALOG", "ME3-00R0-AL_2", 1);
            int first = analog.IndexOf(analog.First(r => r[0].code_register == "H000D"));
            // One register value fills the 5 rows starting at first, and Item2 is first + 5, the
            // row after the last one filled; Filter channel 1 shows 127, the low byte 7F of B07F.
            var result = node.MultipleHexToHuman(0, analog, first, new Dictionary<string, string> { { "H000D", "B07F" } }, 5, 0, "");
            Assert.Equal(first + 5, result.Item2);
            Assert.False(Row(analog, "Type of channel 1").dictReg_radio[0].IsChecked);
            Assert.Equal("Enabled", Row(analog, "Channel 1").value);
            Assert.Equal("127", Row(analog, "Filter channel 1").value);
            Assert.Equal("4-20mA", Row(analog, "Range channel 1").GetItemSel);
            Assert.Equal("12 bit", Row(analog, "Resolution channel 1").GetItemSel);

            var outputs = Table("DO", "ME3-0004-DL_3", 1);
            first = outputs.IndexOf(outputs.First(r => r[0].code_register == "H000E"));
            node.MultipleHexToHuman(0, outputs, first, new Dictionary<string, string> { { "H000E", "0301" } }, 8, 0, "");
            // 0301 on H000E fills the three rows starting at first with Safe ON, Safe OFF and
            // Disable, read through GetItemSel.
            Assert.Equal(new[] { "Safe ON", "Safe OFF", "Disable" }, outputs.Skip(first).Take(3).Select(r => r[0].GetItemSel));
            first = outputs.IndexOf(outputs.First(r => r[0].code_register == "H000C"));
            node.MultipleHexToHuman(0, outputs, first, new Dictionary<string, string> { { "H000C", "0001" } }, 2, 0, "");
            // 0001 on H000C enables only the first of the two rows.
            Assert.Equal(new[] { "Enabled", "Disabled" }, outputs.Skip(first).Take(2).Select(r => r[0].value));

            var valves = Table("DO", "CXA-25P_5", 1);
            first = valves.IndexOf(valves.First(r => r[0].code_register == "H0015"));
            node.MultipleHexToHuman(0, valves, first, new Dictionary<string, string> { { "H0015", "0003" } }, 2, 0, "");
            // On the valve board, 0003 on H0015 makes the second row show 37.5.
            Assert.Equal("37.5", valves[first + 1][0].GetItemSel);
        }

        [Fact]
        public void LoadNodeNamesTheRegistersOfEachDeviceType()
        {
            Class_node node = new Class_node();
            // After LoadNode, _RegsDescr holds one name per register and _RegsFlags one flag per
            // register for the device ID given, and both match the device type loaded last.
            node.LoadNode(1, new Model.Network.Class_network.spix_member { ID = Model.Network.EN_SPIX_ID_DEVICE.SDI8 });
            Assert.Equal((int)Class_node.eKreg_SDI.REGISTERS_NUMBER, node._RegsDescr.Length);
            Assert.Equal("ID", node._RegsDescr[0]);
            Assert.Equal("ANTIBOUNCING_TIME", node._RegsDescr[(int)Class_node.eKreg_SDI.K_TBL_SLAVE_ANTIBOUNCING_TIME]);
            Assert.Equal(2, node._RegsFlags[(int)Class_node.eKreg_common.K_TBL_REG_STATUS]);
            Assert.Equal(2, node._RegsFlags[(int)Class_node.eKreg_SDI.K_TBL_M24_1_VALUE]);

            node.LoadNode(2, new Model.Network.Class_network.spix_member { ID = Model.Network.EN_SPIX_ID_DEVICE.X2P });
            Assert.Equal("PWM_FREQ_VNQ", node._RegsDescr[(int)Class_node.eKreg_X2P.K_TBL_PWM_FREQ]);
            Assert.Equal("MAPPING_CHANNEL_30", node._RegsDescr.Last());
            Assert.Equal(4, node._RegsFlags[(int)Class_node.eKreg_X2P.K_TBL_MAPPING_CHANNEL_0]);

            node.LoadNode(3, new Model.Network.Class_network.spix_member { ID = Model.Network.EN_SPIX_ID_DEVICE.SAIO });
            Assert.Equal("ADC 0 CONFIG", node._RegsDescr[(int)Class_node.eKreg_SAIO.K_TBL_SLAVE_ANI0_CFG]);
            Assert.Equal(16, node._RegsFlags[(int)Class_node.eKreg_SAIO.K_TBL_SLAVE_ANI1_Coff]);

            // An ID cast from 0x70 still gives the common register names, with the status flag at
            // 2.
            node.LoadNode(4, new Model.Network.Class_network.spix_member { ID = (Model.Network.EN_SPIX_ID_DEVICE)0x70 });
            Assert.Equal("HWFW_REV", node._RegsDescr[(int)Class_node.eKreg_common.K_TBL_REG_HWFW_REV]);
            Assert.Equal(2, node._RegsFlags[(int)Class_node.eKreg_common.K_TBL_REG_STATUS]);
        }
    }
}
