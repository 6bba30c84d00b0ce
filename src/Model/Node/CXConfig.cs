/*
 * Turns a raw configuration image held in a byte array into the structured CxPaarm record. decode
 * walks the array with one running offset and reads each field in a fixed order and width: a
 * header, a table of tree node entries, a dummy count and table, then network, flag, name, process
 * image, switch, password and serial number fields. The layout exists only as that order, so the
 * byte array must be filled before decode runs, and adding or resizing any read shifts every later
 * field.
 */
using System;
using System.Linq;
using System.Text;

namespace Configuratore_XC3.Model.Node
{
    [Serializable]
    public class Class_params
    {
        public struct stc_spix_Master_Reg
        {
            public UInt16 Bus_NetId;
            public UInt16 Bus_Speed;
            public UInt16 Bus_Mode;
            public UInt16 Bus_ModeInp;
            public UInt16 Bus_ModeOut;
        };

        /// <summary>
        /// One tree node entry; decode reads it as 13 bytes: a one-byte ID followed by six 16-bit
        /// values in this order.
        /// </summary>
        public struct stc_spix_autn_rv
        {
            public byte ID;   //	/* Node ID */
            public UInt16 myOwnAddr;    //	/* Assigned network address  */
            public UInt16 AddrHole;     //	/* Free addr hole preceding */
            public UInt16 bitIN;        //	/* Total input bits used */
            public UInt16 bitOUT;       //	/* Total output bits used */
            public UInt16 obitIN;       //	/* Total input bits from node */
            public UInt16 obitOUT;      //	/* Total output bits from node */
        };

        /// <summary>
        /// One dummy entry; decode reads it as 9 bytes: a one-byte ID followed by four 16-bit
        /// values.
        /// </summary>
        public struct stc_spix_autn_dmy
        {
            public byte ID;       //      /* Node ID */
            public UInt16 Addr;         //	/* Assigned network address  */
            public UInt16 AddrHole;     //	/* Free addr hole preceding */
            public UInt16 bitIN;        //	/* Total input bits used */
            public UInt16 bitOUT;       //	/* Total output bits used */
        };

        public struct CxPaarm
        {
            public UInt32 FileTag;
            public UInt32 FileVersion;
            public UInt16 nCx_Type;
            public UInt16 nCx_FwHw;
            public UInt16 iTree;
            public UInt16 iTreeNOut;
            public UInt16 iTreeNInp;
            public stc_spix_autn_rv[] tree_conf;
            public UInt16 iDummys;
            public stc_spix_autn_dmy[] Dummy_conf;
            public UInt32 IPadd;
            public UInt32 IPmsk;
            public UInt32 IPgtw;
            public UInt32 Cx3_Flags;
            public string Cx3_ExtName;
            public UInt16 Cx3_ProcImg_NOut;
            public UInt16 Cx3_ProcImg_NInp;
            public UInt16 IaddSwt;
            public UInt16 IdipSwt;
            public string Cx3_OemPwd;
            public UInt32 Board_SNnumber;
        };
        /// <summary>
        /// Raw image read by decode; it must hold at least 7290 bytes, the offset decode reaches
        /// after its last field, or the reads throw.
        /// </summary>
        public byte[] CxConfig;

        public UInt16[,] CxConfigRegs;

        public CxPaarm CxPars;

        /// <summary>
        /// Returns true once every read succeeds; a null or short array ends in an exception from
        /// BitConverter or the indexer, never a false result. BitConverter reads multi-byte values
        /// in the machine's byte order.
        /// </summary>
        public bool decode()
        {
            int iCpu = 0;
            // The arrays get 512 and 64 slots, but the loops fill only the first 511 and 63; the
            // last slot of each stays a default struct.
            int iTreeNodMax = 512;
            int iDummyMax = 64;
            CxPars = new CxPaarm();
            int i;
            iCpu = 0;
            //CX3 data
            CxPars.FileTag = BitConverter.ToUInt32(CxConfig, iCpu); iCpu += 4;
            CxPars.FileVersion = BitConverter.ToUInt32(CxConfig, iCpu); iCpu += 4;
            CxPars.nCx_Type = BitConverter.ToUInt16(CxConfig, iCpu); iCpu += 2;
            CxPars.nCx_FwHw = BitConverter.ToUInt16(CxConfig, iCpu); iCpu += 2;
            CxPars.iTree = BitConverter.ToUInt16(CxConfig, iCpu); iCpu += 2;
            CxPars.iTreeNOut = BitConverter.ToUInt16(CxConfig, iCpu); iCpu += 2;
            CxPars.iTreeNInp = BitConverter.ToUInt16(CxConfig, iCpu); iCpu += 2;

            CxPars.tree_conf = new stc_spix_autn_rv[iTreeNodMax];
            CxPars.tree_conf[iTreeNodMax - 1] = new stc_spix_autn_rv();
            // All 511 entries are read whatever iTree says: 511 * 13 = 6643 bytes, taking the
            // offset from 18 to 6661.
            for (i = 0; i < (iTreeNodMax - 1); i++)
            {
                CxPars.tree_conf[i].ID = CxConfig[iCpu]; iCpu++;
                CxPars.tree_conf[i].myOwnAddr = BitConverter.ToUInt16(CxConfig, iCpu); iCpu += 2;
                CxPars.tree_conf[i].AddrHole = BitConverter.ToUInt16(CxConfig, iCpu); iCpu += 2;
                CxPars.tree_conf[i].bitIN = BitConverter.ToUInt16(CxConfig, iCpu); iCpu += 2;
                CxPars.tree_conf[i].bitOUT = BitConverter.ToUInt16(CxConfig, iCpu); iCpu += 2;
                CxPars.tree_conf[i].obitIN = BitConverter.ToUInt16(CxConfig, iCpu); iCpu += 2;
                CxPars.tree_conf[i].obitOUT = BitConverter.ToUInt16(CxConfig, iCpu); iCpu += 2;
            }

            CxPars.Dummy_conf = new stc_spix_autn_dmy[iDummyMax];
            CxPars.Dummy_conf[iDummyMax - 1] = new stc_spix_autn_dmy();

            // The dummy count sits between the two tables at offset 6661; 63 entries of 9 bytes
            // follow whatever the count is, ending at 6663 + 567 = 7230.
            CxPars.iDummys = BitConverter.ToUInt16(CxConfig, iCpu); iCpu += 2;
            for (i = 0; i < (iDummyMax - 1); i++)
            {
                CxPars.Dummy_conf[i].ID = CxConfig[iCpu]; iCpu++;
                CxPars.Dummy_conf[i].Addr = BitConverter.ToUInt16(CxConfig, iCpu); iCpu += 2;
                CxPars.Dummy_conf[i].AddrHole = BitConverter.ToUInt16(CxConfig, iCpu); iCpu += 2;
                CxPars.Dummy_conf[i].bitIN = BitConverter.ToUInt16(CxConfig, iCpu); iCpu += 2;
                CxPars.Dummy_conf[i].bitOUT = BitConverter.ToUInt16(CxConfig, iCpu); iCpu += 2;
            }

            CxPars.IPadd = BitConverter.ToUInt32(CxConfig, iCpu); iCpu += 4;
            CxPars.IPmsk = BitConverter.ToUInt32(CxConfig, iCpu); iCpu += 4;
            CxPars.IPgtw = BitConverter.ToUInt32(CxConfig, iCpu); iCpu += 4;
            CxPars.Cx3_Flags = BitConverter.ToUInt32(CxConfig, iCpu); iCpu += 4;
            // Fixed 16-byte text field; any padding bytes in it stay as characters in the decoded
            // string.
            CxPars.Cx3_ExtName = System.Text.Encoding.UTF8.GetString(CxConfig, iCpu, 16); iCpu += 16;
            CxPars.Cx3_ProcImg_NOut = BitConverter.ToUInt16(CxConfig, iCpu); iCpu += 2;
            CxPars.Cx3_ProcImg_NInp = BitConverter.ToUInt16(CxConfig, iCpu); iCpu += 2;
            CxPars.IaddSwt = BitConverter.ToUInt16(CxConfig, iCpu); iCpu += 2;
            CxPars.IdipSwt = BitConverter.ToUInt16(CxConfig, iCpu); iCpu += 2;
            CxPars.Cx3_OemPwd = System.Text.Encoding.UTF8.GetString(CxConfig, iCpu, 16); iCpu += 16;
            // Last field: 7230 + 12 (IP fields) + 4 + 16 + 8 + 16 + 4 brings the offset to 7290.
            CxPars.Board_SNnumber = BitConverter.ToUInt32(CxConfig, iCpu); iCpu += 4;

            return true;
        }

    }
}
