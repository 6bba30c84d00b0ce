/*
 * Drives simulated CX3 devices through the system page, the auto-numbering routine, the EEPROM
 * commands, the advanced dummy page and the command log, asserting on the CPU status word and the
 * values read back. Each test builds a Cx3Device from a script, starting from Cx3Device.Can plus
 * extra lines. It disposes the device at the end of its using block. The two helpers wrap the
 * view-model construction and the status read that most tests repeat.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Configuratore_XC3.Model.Common;
using Configuratore_XC3.Model.Node;
using Configuratore_XC3.Model.Tree;
using Configuratore_XC3.ViewModel;
using GenericNet.Model.Network;
using GenericNet.Model.Node;
using GenericNet.Model.Tree;
using GenericNet.Model.User_interface;
using GenericNet.ViewModel;
using Xunit;

namespace GenericNet.Tests
{
    public class SystemTests
    {
        /// <summary>
        /// Each call builds the page over the device's serial object, with a fresh UserManagement,
        /// Class_CPU and Class_network, so no state is shared between pages.
        /// </summary>
        private static SystemViewModel Page(Cx3Device dev)
        {
            return new SystemViewModel(dev.Sc, new UserManagement(), new Class_CPU(), false, new Class_network());
        }

        /// <summary>
        /// Item2 of the status read is parsed as hexadecimal, so an answer of "0070" gives 112,
        /// which the tests compare with 0x0070.
        /// </summary>
        private static int Status(Cx3Device dev)
        {
            return Convert.ToInt32(dev.Sc.StatusRead(false).Item2, 16);
        }

        [Fact]
        public void ExchangeAndPlcCommandsChangeTheCpuState()
        {
            using (var dev = new Cx3Device(Cx3Device.Can))
            {
                SystemViewModel page = Page(dev);

                // The exchange is started and the PLC connected before the status is read, and
                // both are undone before the second read; the two expected words belong to those
                // two states.
                page.ExChangeIOR();
                page.ConnectPLC();
                Assert.Equal(0x0070, Status(dev));
                Assert.Equal("48", dev.Sc.cmd_ExchangeStop(false));
                page.ExChangeIOS();
                page.DisconnectPLC();
                Assert.Equal(0x0020, Status(dev));
            }
        }

        [Fact]
        public void RefreshAlarmsShowsEachAlarmBitOfTheStatusWord()
        {
            using (var dev = new Cx3Device(Cx3Device.Can + "status 0005\nplc 1\nrun 1\n"))
            {
                SystemViewModel page = Page(dev);

                // The status word 0005 and the plc and run lines seed the device, and each alarm
                // key then shows an icon name ending in 0.png or 1.png.
                page.RefreshAlarms();
                Assert.EndsWith("0.png", page.DeviceAlarms["Nodes alive"]);
                Assert.EndsWith("1.png", page.DeviceAlarms["Nodes communication problems"]);
                Assert.EndsWith("0.png", page.DeviceAlarms["Nodes HW errors"]);
                Assert.EndsWith("0.png", page.DeviceAlarms["PLC Communication (Activated)"]);
                Assert.EndsWith("0.png", page.DeviceAlarms["Nodes communication enabled"]);

                // The status is changed through a raw command rather than a view-model call, and
                // the exchange and PLC are stopped. The next refresh shows the icons flip from the
                // state before.
                dev.Sc.send_cmd("S 000A : SetStatus");
                dev.Sc.cmd_ExchangeStop(false);
                dev.Sc.Disconnect_PLC(false);
                page.RefreshAlarms();
                Assert.EndsWith("1.png", page.DeviceAlarms["Nodes alive"]);
                Assert.EndsWith("0.png", page.DeviceAlarms["CPU power"]);
                Assert.EndsWith("1.png", page.DeviceAlarms["PLC Communication (Not Activated)"]);
                Assert.EndsWith("1.png", page.DeviceAlarms["Nodes communication enabled"]);
            }
        }

        [Fact]
        public void AutoNumSpixRenumbersThenStoresAndRestarts()
        {
            using (var dev = new Cx3Device(Cx3Device.Can + "run 1\n"))
            {
                TreeUtils tree = new TreeUtils();
                // The enumeration is cleared and parameter H000D on node 1 is set to 99, so the
                // renumbering has a known wrong value to overwrite.
                dev.Sc.AutoEnumeration_clear(false);
                dev.Sc.WriteParam("1", "H000D", "99", false);

                // The first call, with the last flag false, finishes with Item1 0 and Cmd_End set.
                // It leaves the parameter at 0010, and status bit 0x0040 stays clear.
                var before = tree.AutoNumSpix(dev.Sc, 1, "", false, false);
                Assert.Equal(0, before.Item1);
                Assert.True(tree.Cmd_End);
                Assert.Equal("0010", dev.Sc.ReadParam("1", "H000D", false).Item1);
                Assert.Equal(0, Status(dev) & 0x0040);
                Assert.Contains("02000000080000000000004000 ", dev.Sc.send_cmd("0: Tree"));

                // Only the call with the last flag true returns (10, "Finish AutoNum") and sets
                // bit 0x0040; masking with 0x0040 checks that one bit alone.
                var after = tree.AutoNumSpix(dev.Sc, 1, "", false, true);
                Assert.Equal(Tuple.Create(10, "Finish AutoNum"), after);
                Assert.Equal(0x0040, Status(dev) & 0x0040);
            }
        }

        [Fact]
        public void AutoNumSpixWaitsWhileTheCpuIsBusy()
        {
            using (var dev = new Cx3Device(Cx3Device.Can + "status 0100\n"))
            {
                TreeUtils tree = new TreeUtils();
                dev.Sc.AutoEnumeration_clear(false);

                // With the device seeded at status 0100, the call stops at step "Stopping PLC"
                // with Item1 0 and Cmd_End false, and the tree keeps a different string from the
                // finished case.
                Assert.Equal(Tuple.Create(0, "Stopping PLC"), tree.AutoNumSpix(dev.Sc, 0, "", false, false));
                Assert.False(tree.Cmd_End);
                Assert.Contains("02000000080000000000000000 ", dev.Sc.send_cmd("0: Tree"));
                // Passing the previous step text back in still does not reach "Finish AutoNum"
                // while the seeded status stays in place.
                Assert.NotEqual("Finish AutoNum", tree.AutoNumSpix(dev.Sc, 0, "Stopping PLC", false, true).Item2);
            }
            // A device with no script that answers "?" makes the routine return a non-zero Item1.
            using (var dev = new Cx3Device(null))
            {
                dev.Answer("?");
                Assert.NotEqual(0, new TreeUtils().AutoNumSpix(dev.Sc, 0, "", false, false).Item1);
            }
        }

        [Fact]
        public void EepromStoreLoadSendRestoreFormatAndReboot()
        {
            using (var dev = new Cx3Device(Cx3Device.Can + "dummy 0003 0008 0000 0001\n"))
            {
                Class_CPU cpu = new Class_CPU();
                SerialTests.Connect(dev, cpu, new Class_network(), out string answer);
                var dict = dev.Sc.ReadParam_CPU(cpu, false);

                // The image saved and then loaded is decoded and checked against the dummy line of
                // the script and the device's stored name, serial number and address.
                Assert.True(dev.Sc.EEPROM_save(false));
                Class_params image = dev.Sc.EEPROM_load(new Class_params(), false);
                Assert.True(image.decode());
                Assert.Equal(4, image.CxPars.iTree);
                Assert.Equal(2, image.CxPars.tree_conf[3].myOwnAddr);
                Assert.Equal(3, image.CxPars.Dummy_conf[0].Addr);
                Assert.Equal(0xC0A8010Au, image.CxPars.IPadd);
                Assert.Equal("LINE-1", image.CxPars.Cx3_ExtName.Trim());
                Assert.Equal(123456u, image.CxPars.Board_SNnumber);

                dict["IpAddress"] = "10.0.0.9";
                dev.Sc.writeParam_CPU(cpu, dict, false);
                image.CxConfig[image.CxConfig.Length - 1] = 0x5A;
                Assert.True(dev.Sc.EEPROM_send(image, false));
                Assert.Equal("192.168.1.10", dev.Sc.ReadParam_CPU(cpu, false)["IpAddress"]);
                Assert.Equal(0x5A, dev.Sc.EEPROM_load(new Class_params(), false).CxConfig.Last());

                dev.Sc.writeParam_CPU(cpu, dict, false);
                Assert.True(dev.Sc.EEPROM_FactoryRestore(false));
                Assert.Equal("192.168.1.10", dev.Sc.ReadParam_CPU(cpu, false)["IpAddress"]);

                Assert.True(dev.Sc.EEPROM_Format(false));
                // Formatting is checked through status bit 0x0200 alone, masked out of the word.
                Assert.Equal(0x0200, Status(dev) & 0x0200);
                Assert.True(dev.Sc.reboot_CPU(false));
            }
        }

        [Fact]
        public void DummiesAddedOnTheAdvancedPageReachTheTree()
        {
            using (var dev = new Cx3Device(Cx3Device.Can))
            {
                Class_CPU cpu = new Class_CPU();
                SerialTests.Connect(dev, cpu, new Class_network(), out string answer);
                var page = new AdvancedViewModel(dev.Sc, new UserManagement(), false, "User", new MainViewModel(), null);

                // The address and bit counts are set as text, as the page's input fields hold
                // them, before AddDummy puts one row in TableDummy.
                page.Addr = "2";
                page.NbitsinpContent = "8";
                page.NbitsiOutContent = "0";
                page.AddDummy();
                Assert.Equal("2", page.TableDummy.Single()[0].Addr);
                // LoadDummy sends the table to the device, and the tree read back is turned into
                // the dummy string by the CPU object.
                page.LoadDummy();

                string tree = dev.Sc.send_cmd("0: Tree");
                Assert.Equal("0002000800000001", cpu.GetDummyString(tree, dev.Port, cpu, new Class_network(), new System.Collections.ObjectModel.ObservableCollection<TreeViewItemNode>(), new Class_node(), new TreeViewItemNode()));
            }
        }

        [Fact]
        public void AdvancedPageShownAfterATreeReadListsItsDummies()
        {
            MainViewModel main = new MainViewModel();
            var page = new AdvancedViewModel(main.serialCommunication, main.userManagement, false, main.LoggedUser, main, main.dummyNodes);
            main.PageViewModels.AddRange(new IPageViewModel[] { main, page });
            Assert.Empty(page.TableDummy);

            // a tree read (HomeViewModel.GetTreeData) gives the dummies of the tree as a new list
            main.dummyNodes = new List<DummyNode> { new DummyNode { Addr = "5", AddrHoleContent = "0", NBitsInp = "16", NBitsOut = "0" } };
            main.ChangePageCommand.Execute(page);

            Assert.Equal("5", page.TableDummy.Single()[0].Addr);
        }

        [Fact]
        public void CommandsWithLogOnWriteTheSystemLog()
        {
            string log = Path.Combine(Directory.GetCurrentDirectory(), "system_log.txt");
            // The log in the working directory is deleted first, so the text checked afterwards
            // comes only from this save. File.Delete does not throw when the file is missing.
            File.Delete(log);
            using (var dev = new Cx3Device(Cx3Device.Can))
            {
                dev.Sc.EEPROM_save(true);
            }
            Assert.Contains("C 0001 : EE-Store", File.ReadAllText(log));
        }
    }
}
