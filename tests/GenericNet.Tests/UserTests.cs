/*
 * Checks user login levels, the button flags that each level gets, the fields returned for a new
 * dummy, and the decoding of a hand-built EEPROM image. The image test writes values at computed
 * byte offsets and expects decode to read them back into CxPars.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Configuratore_XC3.Model;
using Configuratore_XC3.Model.Node;
using GenericNet.Model.Serial_communication;
using GenericNet.Model.User_interface;
using Xunit;

namespace GenericNet.Tests
{
    public class UserTests
    {
        [Fact]
        public void FactoryLoginNeedsTheConfiguredPassword()
        {
            UserManagement users = new UserManagement();

            // A wrong password returns false and leaves the level at LEVEL_0; only the configured
            // password raises it to LEVEL_2.
            Assert.False(users.Connect_user("Factory", "not-the-password", new serial_communication()));
            Assert.Equal((int)Class_user.Level.LEVEL_0, users.userLevel);
            Assert.True(users.Connect_user("Factory", "factory-test", new serial_communication()));
            Assert.Equal((int)Class_user.Level.LEVEL_2, users.userLevel);
        }

        [Fact]
        public void CheckLvlShowsTheButtonsOfEachLevel()
        {
            UserManagement users = new UserManagement();

            Assert.Equal(Tuple.Create(false, false), users.check_lvl(true, true, (int)Class_user.Level.LEVEL_1));
            Assert.Equal(Tuple.Create(true, false), users.check_lvl(false, true, (int)Class_user.Level.LEVEL_2));
            Assert.Equal(Tuple.Create(true, true), users.check_lvl(false, false, (int)Class_user.Level.LEVEL_3));
        }

        [Fact]
        public void AddItemReturnsTheDummyFields()
        {
            // NumberOfNodes is static state on Cpu and is set before AddItem, so its value carries
            // over to any later test in the same run.
            Cpu.NumberOfNodes = 4;

            var added = new DummyUtils().AddItem("3", "1", "8", "0", new List<string>());

            Assert.Equal(new[] { "3", "1", "8", "0" }, added);
        }

        [Fact]
        public void DecodeReadsTheFieldsOfAnEepromImage()
        {
            byte[] image = new byte[7412];
            int p = 18;
            // The first record starts at offset 18. It has 0x02 in its first byte, ushort 5 one
            // byte in and ushort 8 five bytes in, and decode must return these as myOwnAddr and
            // bitIN.
            image[p] = 0x02; BitConverter.GetBytes((ushort)5).CopyTo(image, p + 1); BitConverter.GetBytes((ushort)8).CopyTo(image, p + 5);
            // This skips 511 records of 13 bytes: 18 + 6643 = 6661, where the ushort dummy count 1
            // is written, and the dummy's Addr 3 goes three bytes further on.
            p = 18 + 511 * 13;
            BitConverter.GetBytes((ushort)1).CopyTo(image, p);
            image[p + 2] = 0xFD; BitConverter.GetBytes((ushort)3).CopyTo(image, p + 3);
            // This skips the count and 63 records of 9 bytes: 6661 + 569 = 7230. The four address
            // bytes go there low byte first, so a little-endian read gives 0xC0A8010A.
            p += 2 + 63 * 9;
            new byte[] { 10, 1, 168, 192 }.CopyTo(image, p);
            System.Text.Encoding.ASCII.GetBytes("CX3-LINE-4      ").CopyTo(image, p + 16);
            // The name takes 16 space-padded bytes at 7246, which the test trims. The serial
            // number goes at 7230 + 56 = 7286.
            BitConverter.GetBytes(123456u).CopyTo(image, p + 16 + 16 + 8 + 16);

            Class_params pars = new Class_params { CxConfig = image };

            Assert.True(pars.decode());
            Assert.Equal(5, pars.CxPars.tree_conf[0].myOwnAddr);
            Assert.Equal(8, pars.CxPars.tree_conf[0].bitIN);
            Assert.Equal(1, pars.CxPars.iDummys);
            Assert.Equal(3, pars.CxPars.Dummy_conf[0].Addr);
            Assert.Equal(0xC0A8010Au, pars.CxPars.IPadd);
            Assert.Equal("CX3-LINE-4", pars.CxPars.Cx3_ExtName.Trim());
            Assert.Equal(123456u, pars.CxPars.Board_SNnumber);
        }
    }
}
