/*
 * Runs the serial layer against a CX3 simulator reached through Cx3Device. Each test opens a
 * device with a config text, usually the shared Can setup plus a few extra lines, talks to it
 * through dev.Sc, and disposes it, which closes the port and stops the processes. Many tests call
 * Connect first, so the CPU and network are set before parameter, password or status reads. Other
 * tests write with one command and read back with another, or use Answer to make the port return a
 * fixed text, so that replies which don't match the command fail instead of being taken as data.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Configuratore_XC3.Model;
using Configuratore_XC3.Model.Common;
using Configuratore_XC3.Model.Node;
using Configuratore_XC3.Model.Tree;
using Configuratore_XC3.ViewModel;
using GenericNet.Model.Network;
using GenericNet.Model.Node;
using GenericNet.Model.Serial_communication;
using GenericNet.Model.Tree;
using GenericNet.Model.User_interface;
using GenericNet.ViewModel;
using Xunit;

namespace GenericNet.Tests
{
    public class SerialTests
    {
        // what the program does on connect: scan the tree with the serial settings of serial_param.xml
        public static TreeViewItemNode Connect(Cx3Device dev, Class_CPU cpu, Class_network net, out string answer)
        {
            // Item1 of Connect is the root of the scanned tree, and the raw answer comes back
            // through the out parameter for GetDummyString.
            return cpu.Connect(dev.Sc, dev.Port, cpu, net, new Class_node(), out answer).Item1;
        }

        [Fact]
        public void ConnectScansTheTreeAndSetsTheCpu()
        {
            // The extra dummy line gives the simulated CPU a dummy entry for GetDummyString to
            // read.
            using (var dev = new Cx3Device(Cx3Device.Can + "dummy 0005 0010 0000 0000\n"))
            {
                Class_CPU cpu = new Class_CPU();
                string answer;
                TreeViewItemNode tree = Connect(dev, cpu, new Class_network(), out answer);

                Assert.Equal("CX03 - CPU : CanOpen", tree.Name);
                Assert.Equal(new[] { "Master_0", "ME3-0800-DC_1", "CX99-0-0_2" }, tree.Children.Select(c => c.Name));
                Assert.Equal("ME3-0004-DL_3", tree.Children[2].Children[0].Name);
                // Connect also sets the static Cpu.Type and Cpu.NumberOfNodes, which keep their
                // values across tests in the same process.
                Assert.Equal("CX03 - CPU : CanOpen", Cpu.Type);
                Assert.Equal(4, Cpu.NumberOfNodes);
                System.IO.File.AppendAllText("nodes_name.xml", ""); // the name list read at the scan is closed again
                // The dummy string is the four fields of the dummy line joined without spaces:
                // 0005 0010 0000 0000 becomes 0005001000000000.
                Assert.Equal("0005001000000000", cpu.GetDummyString(answer, dev.Port, cpu, new Class_network(), new ObservableCollection<TreeViewItemNode>(), new Class_node(), tree));
            }
        }

        [Fact]
        public void AnalogModulesAreNamedAsAnalogNodes()
        {
            // Card 21 is the one whose type must contain ETHERCAT; the two nodes after the Master
            // are the modules to be given analog names.
            using (var dev = new Cx3Device("card 21\nnode FE 0000 0000 0000 0000 0000 C000\nnode 04 0000 0010 0010 0000 0000 C000\nnode 03 0000 0010 0000 0010 0000 C000\n"))
            {
                TreeViewItemNode tree = Connect(dev, new Class_CPU(), new Class_network(), out string answer);

                // Skip(1) passes over Master_0; the analog names still carry the _position suffix.
                Assert.Equal(new[] { "2^2-AL_1", "2IN-AL_2" }, tree.Children.Skip(1).Select(c => c.Name));
                Assert.Contains("ETHERCAT", Cpu.Type.ToUpper());
            }
        }

        [Fact]
        public void ReadParamReadsBackWhatWriteParamWrote()
        {
            using (var dev = new Cx3Device(Cx3Device.Can + "status 0001\n"))
            {
                // The first read returns the 0010 that the Can config's reg line sets for node 1,
                // register 000D.
                Assert.Equal("0010", dev.Sc.ReadParam("1", "H000D", false).Item1);
                // WriteParam takes a decimal value and returns it as written.
                Assert.Equal("200", dev.Sc.WriteParam("1", "H000D", "200", false));

                // 200 in decimal reads back as 00C8 in hex, and Item2 carries the status word from
                // the reply.
                Assert.Equal(Tuple.Create("00C8", "0021"), dev.Sc.ReadParam("1", "H000D", false));
            }
        }

        [Fact]
        public void ReadParamGivesNoStatusWhenTheCpuAnswersSomethingElse()
        {
            using (var dev = new Cx3Device(null))
            {
                dev.Answer("?");
                // When the reply doesn't match the command, ReadParam gives value 0 with an empty
                // status, and WriteParam gives an empty string instead of the value.
                Assert.Equal(Tuple.Create("0", ""), dev.Sc.ReadParam("1", "H000D", false));
                Assert.Equal("", dev.Sc.WriteParam("1", "H000D", "200", false));
            }
        }

        [Fact]
        public void CommandsReportAFailureWhenNothingIsSent()
        {
            // With no open port nothing is sent, so EEPROM_save returns false.
            Assert.False(new serial_communication().EEPROM_save(false));
        }

        [Fact]
        public void EepromLoadOfAMalformedImageFails()
        {
            using (var dev = new Cx3Device(null))
            {
                // The 14824 zeros are two hex digits for each of the 7412 bytes of CxConfig, but
                // the XXXX characters are not hex, so the loaded CxConfig is null.
                dev.Answer("C20000XXXX" + new string('0', 14824));
                Assert.Null(dev.Sc.EEPROM_load(new Class_params { CxConfig = new byte[7412] }, false).CxConfig);
            }
        }

        [Fact]
        public void AnalogRegistersAreReadAndNameTheBoard()
        {
            using (var dev = new Cx3Device(Cx3Device.Can + "reg 000A 000D 1234\nreg 0005 000F 8000\nreg 0006 000D 9000\n"))
            {
                Class_node node = new Class_node();
                // RegsToread sets which register ReadRegAnalog fetches, here 0x0D.
                node.RegsToread(0x0D, 4);
                var regs = node.ReadRegAnalog(dev.Sc, new Class_network(), 10);
                // The result carries the node index, 10 (0x0A), and the register value, 0x1234, as
                // set by the reg 000A 000D 1234 line.
                Assert.Equal(10, regs[0].NodeIdx);
                Assert.Equal(0x1234, regs[0].RegVal);

                Class_utility util = new Class_utility();
                // Neither node's registers name a board yet, so the result is empty; after 32768
                // (0x8000) is written to H0010 of node 5, it names ME3-D000-AL.
                Assert.Equal("", util.check_analog_configuration(dev.Sc, false, "5"));
                Assert.Equal("", util.check_analog_configuration(dev.Sc, false, "6"));
                dev.Sc.WriteParam("5", "H0010", "32768", false);
                Assert.Equal("ME3-D000-AL", util.check_analog_configuration(dev.Sc, false, "5"));
            }
        }

        // the status table of a node, as handle_selection_tree and refresh_IO read it
        private static ObservableCollection<List<Class_DigitalInput>> InputStatus(Cx3Device dev, Class_network net, Class_node node)
        {
            // getStatusNode adds one row per input bit to the first collection; the output and
            // analog collections passed here are thrown away.
            var di = new ObservableCollection<List<Class_DigitalInput>>();
            new TreeUtils().getStatusNode(di, new ObservableCollection<List<Class_DigitalOutput>>(), new ObservableCollection<List<AnalogReadValues>>(),
                "ME3-0800-DC_1", null, null, null, node, dev.Sc, net, "", "", "", "");
            return di;
        }

        [Fact]
        public void GetStatusNodeShowsInputsAndOutputsAndFollowsTheirChanges()
        {
            using (var dev = new Cx3Device(Cx3Device.Can + "outputs 00 05\n"))
            {
                Class_network net = new Class_network();
                Connect(dev, new Class_CPU(), net, out string answer);
                Class_utility util = new Class_utility();
                // Both values are the decimal forms of node 1's registers H0006 and H0004, which
                // the Can config sets to 0 and 8.
                Class_node node = new Class_node
                {
                    FirstDigitalStatus = util.getDecimalsFromHex(dev.Sc.ReadParam("1", "H0006", false).Item1),
                    LenghtDigitalStatus = util.getDecimalsFromHex(dev.Sc.ReadParam("1", "H0004", false).Item1)
                };

                Assert.Equal(new[] { 0, 1, 0, 1, 1, 0, 1, 0 }, InputStatus(dev, net, node).Select(r => r[0].PictureID));
                dev.Sc.send_cmd("I 0F : SetInputs");
                // The second read shows the pattern set by SetInputs, so the status is read again
                // on each call rather than kept from before.
                Assert.Equal(new[] { 0, 0, 0, 0, 1, 1, 1, 1 }, InputStatus(dev, net, node).Select(r => r[0].PictureID));

                var outputs = new ObservableCollection<List<Class_DigitalOutput>>();
                // The output node's status bits are set by hand to start at bit 8 and span 4 bits.
                Class_node output = new Class_node { FirstDigitalStatus = "8", LenghtDigitalStatus = "4" };
                new TreeUtils().getStatusNode(new ObservableCollection<List<Class_DigitalInput>>(), outputs, new ObservableCollection<List<AnalogReadValues>>(),
                    "ME3-0004-DL_3", null, null, null, output, dev.Sc, net, "", "", "", "");
                Assert.Equal(new[] { 0, 1, 0, 1 }, outputs.Select(r => r[0].PictureID));
                // Button names count from 0, so the fourth output row is SEND_BUTTON3.
                Assert.Equal("SEND_BUTTON3", outputs[3][0].NameButton);
            }
            // a CPU that answers another command's reply: the read fails instead of showing the last status again
            using (var dev = new Cx3Device(null))
            {
                dev.Answer("6 0000 0000 0000 0000");
                Class_node node = new Class_node { FirstDigitalStatus = "0", LenghtDigitalStatus = "8", DigitalIOStatus = new string('1', 16) };
                Assert.ThrowsAny<Exception>(() => InputStatus(dev, new Class_network(), node));
                Assert.ThrowsAny<Exception>(() => new TreeUtils().getStatusNode(new ObservableCollection<List<Class_DigitalInput>>(), new ObservableCollection<List<Class_DigitalOutput>>(),
                    new ObservableCollection<List<AnalogReadValues>>(), "ME3-0004-DL_3", null, null, null, node, dev.Sc, new Class_network(), "", "", "", ""));
            }
        }

        [Fact]
        public void WriteDoTogglesOneOutputOrSetsThemAll()
        {
            using (var dev = new Cx3Device(Cx3Device.Can))
            {
                Class_DigitalOutput outputs = new Class_DigitalOutput();
                bool[] state = new bool[4];

                // A channel number toggles that one output and updates state: channel 1 reads back
                // as 02 (bit 1), and a second call clears it; ALL gives 0F for all four bits and
                // ALLN clears them.
                outputs.write_DO("1", dev.Sc, state, 0);
                // IOReadOut returns the output image, and its last field is the output byte.
                Assert.Equal("9 0004 0001 02", dev.Sc.send_cmd("9 : IOReadOut"));
                Assert.Equal(new[] { false, true, false, false }, state);
                outputs.write_DO("1", dev.Sc, state, 0);
                Assert.Equal("9 0004 0001 00", dev.Sc.send_cmd("9 : IOReadOut"));
                outputs.write_DO("ALL", dev.Sc, state, 0);
                Assert.Equal("9 0004 0001 0F", dev.Sc.send_cmd("9 : IOReadOut"));
                outputs.write_DO("ALLN", dev.Sc, state, 0);
                Assert.Equal("9 0004 0001 00", dev.Sc.send_cmd("9 : IOReadOut"));
                Assert.All(state, s => Assert.False(s));
            }
        }

        [Fact]
        public void IoWriteOutWritesAnAnalogOutputValue()
        {
            using (var dev = new Cx3Device("card 01\nnode 04 0000 0000 0010 0000 0000 C000\n"))
            {
                // 5 V on an 8-bit channel at bit 8, as WriteAnalogChannels computes it
                dev.Sc.cmd_IOWriteOut(false, Convert.ToUInt32(5.0 * 255 / 10), 8, 8);

                // 5.0 * 255 / 10 is 127.5, which Convert.ToUInt32 rounds to the even 128, so the
                // channel reads back as 0080.
                Assert.Equal("9 0010 0002 0080", dev.Sc.send_cmd("9 : IOReadOut"));
            }
        }

        [Fact]
        public void CustomerLoginAndOemPasswordCheck()
        {
            using (var dev = new Cx3Device(Cx3Device.Can + "pwd secret\n"))
            {
                Class_CPU cpu = new Class_CPU();
                Connect(dev, cpu, new Class_network(), out string answer);
                UserManagement users = new UserManagement();
                Class_utility util = new Class_utility();
                var dict = dev.Sc.ReadParam_CPU(cpu, false);

                // A Customer login needs no password and gives LEVEL_1.
                Assert.True(users.Connect_user("Customer", "", dev.Sc));
                Assert.Equal((int)Class_user.Level.LEVEL_1, users.userLevel);
                Assert.True(util.checkPwd(dict, cpu, false, "secret", dev.Sc));
                Assert.False(util.checkPwd(dict, cpu, false, "guess", dev.Sc));
                // Without the parameter dictionary the check fails even with the right password.
                Assert.False(util.checkPwd(null, cpu, false, "secret", dev.Sc));
            }
            using (var dev = new Cx3Device(Cx3Device.Can))
            {
                Class_CPU cpu = new Class_CPU();
                Connect(dev, cpu, new Class_network(), out string answer);
                // The Can config sets no pwd, so with an empty dictionary any password passes.
                Assert.True(new Class_utility().checkPwd(new Dictionary<string, string>(), cpu, false, "anything", dev.Sc));
            }
        }

        [Fact]
        public void SavePasswordWritesTheNewOemPassword()
        {
            using (var dev = new Cx3Device(Cx3Device.Can + "pwd secret\n"))
            {
                Class_CPU cpu = new Class_CPU();
                Connect(dev, cpu, new Class_network(), out string answer);
                var dict = dev.Sc.ReadParam_CPU(cpu, false);

                new Class_utility().SavePassword(dict, cpu, dev.Sc, "changed", false);

                // Oem_Pwd is compared after Trim, and the IP address read afterwards shows that
                // the other fields kept their values.
                Assert.Equal("changed", dev.Sc.ReadParam_CPU(cpu, false)["Oem_Pwd"].Trim());
                Assert.Equal("192.168.1.10", dev.Sc.ReadParam_CPU(cpu, false)["IpAddress"]);
            }
        }

        [Fact]
        public void ReadParamCpuDecodesTheSwitchesOfEachBus()
        {
            using (var dev = new Cx3Device(Cx3Device.Can.Replace("card 01", "card 02")))
            {
                Class_CPU cpu = new Class_CPU();
                Connect(dev, cpu, new Class_network(), out string answer);
                var dict = dev.Sc.ReadParam_CPU(cpu, false);

                // On card 02 SWdip reads as 250 although the config sets swdip 0001, while on card
                // 21 it reads 1, so the switch fields are decoded by bus; the serial number is sn
                // 0001E240 in decimal, 123456.
                Assert.Equal("250", dict["SWdip"]);
                Assert.Equal("2", dict["SWrot1"]);
                Assert.Equal("123456", dict["Board_SN_number"]);
            }
            using (var dev = new Cx3Device(Cx3Device.Can.Replace("card 01", "card 21")))
            {
                Class_CPU cpu = new Class_CPU();
                Connect(dev, cpu, new Class_network(), out string answer);
                var dict = dev.Sc.ReadParam_CPU(cpu, false);
                Assert.Equal("1", dict["SWdip"]);

                dict["IpAddress"] = "10.0.0.7";
                dict["ExtName"] = "LINE-2";
                dict["ProcImg_NOut"] = "8";
                // The edited dictionary is written in one call; ProcImg_NOut is given in decimal
                // and reads back in the same form.
                dev.Sc.writeParam_CPU(cpu, dict, false);

                var back = dev.Sc.ReadParam_CPU(cpu, false);
                Assert.Equal("10.0.0.7", back["IpAddress"]);
                Assert.Equal("LINE-2", back["ExtName"]);
                Assert.Equal("8", back["ProcImg_NOut"]);
                // The MAC address, which the write did not change, reads back as the config set
                // it.
                Assert.Equal("00:11:22:33:44:55", back["Board_MacAddress"]);

                // the name field holds 16 characters; a longer name must not shift the fields behind it
                dict["ExtName"] = "CONVEYOR-LINE-0012";
                dev.Sc.writeParam_CPU(cpu, dict, false);
                back = dev.Sc.ReadParam_CPU(cpu, false);
                // CONVEYOR-LINE-0012 has 18 characters and comes back cut to its first 16.
                Assert.Equal("CONVEYOR-LINE-00", back["ExtName"]);
                Assert.Equal("8", back["ProcImg_NOut"]);
            }
        }

        [Fact]
        public void CommunicationPageReadsAndSavesTheCpuParameters()
        {
            // a save before any CPU data was read has nothing to write
            new CommunicationViewModel(new ObservableCollection<Dictionary<string, string>>(), new Class_network(), new UserManagement(), new serial_communication(), "User", new MainViewModel()).saveParam();

            // Card 21 with flags 0006; the page reads the protocol as ETHERCAT and shows its IP
            // fields as read-only.
            using (var dev = new Cx3Device(Cx3Device.Can.Replace("card 01", "card 21") + "flags 0006\n"))
            {
                Class_network net = new Class_network();
                Connect(dev, new Class_CPU(), net, out string answer);
                var page = new CommunicationViewModel(new ObservableCollection<Dictionary<string, string>>(), net, new UserManagement(), dev.Sc, "User", new MainViewModel());

                // readParam splits the IP address into four fields and shows NBytesOutput as 16,
                // the decimal of nout 0010.
                page.readParam();
                Assert.Equal("ETHERCAT", page.CurrentProtocol);
                Assert.Equal(new[] { "192", "168", "1", "10" }, new[] { page.IP1, page.IP2, page.IP3, page.IP4 });
                Assert.Equal("16", page.NBytesOutput);
                Assert.True(page.ReadOnlyIpFields);

                page.IP4 = "20";
                page.NBytesInput = "4";
                // saveParam writes the edited fields; the next readParam shows them, and Flags
                // stays at 6 as the config set it.
                page.saveParam();

                page.readParam();
                Assert.Equal("20", page.IP4);
                Assert.Equal("4", page.NBytesInput);
                Assert.Equal("CPU data loaded", page.FeedbackText);
                Assert.Equal("6", dev.Sc.ReadParam_CPU(new Class_CPU(), false)["Flags"]);

                page.NBytesInput = "four";
                page.saveParam();
                // A byte count that is not a number stops the save with this message, and nothing
                // is written.
                Assert.Equal("CPU data not saved: the numbers of bytes must be numbers", page.FeedbackText);

                // a CPU that answers the write with its parameters, not with the D2 acknowledge: nothing is reported saved
                string parameters = dev.Sc.send_cmd("D 0001 : nCx Config Read");
                using (var faulty = new Cx3Device(null))
                {
                    faulty.Answer(parameters);
                    var other = new CommunicationViewModel(new ObservableCollection<Dictionary<string, string>>(), net, new UserManagement(), faulty.Sc, "User", new MainViewModel());
                    other.readParam();
                    other.saveParam();
                    Assert.Equal("Error: CPU data not saved", other.FeedbackText);
                }
            }
        }
    }
}
