/*
 * Drives a device over a serial port using an ASCII command protocol. Each request is one text
 * string: a one-hex-digit command code, fixed-width hex fields and a trailing " : label" text.
 * Each reply is read back as text and decoded at fixed character offsets. OpenPort must succeed
 * before any command can work, and send_cmd and send_cmd_Long are the only methods that exchange
 * data; these two, OpenPort and ClosePort share one lock around the port. The higher-level methods
 * cover auto-enumeration, EEPROM, I/O exchange, register and CPU configuration. Each builds its
 * request with the Str2Hex/Str4Hex/Str8Hex helpers, passes it to one of the two send methods and,
 * when asked, appends the request (and sometimes the reply) to system_log.txt. Most of them report
 * success simply as "a non-empty reply arrived".
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO.Ports;
using System.Linq;
using System.Threading;
using Configuratore_XC3.Model.Node;
using Configuratore_XC3.Model.Common;
using System.Windows;
using log4net;
using System.Reflection;

namespace GenericNet.Model.Serial_communication
{
   public class serial_communication
    {
        /// <summary>
        /// log4net logger for this class; only send_cmd uses it, writing each request and each
        /// reply at Debug level.
        /// </summary>
        private static readonly ILog logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
       /// <summary>
       /// Node index put into the auto-enumeration request; within this class it is only ever set
       /// to 0, so req_AutoEnumeration sends the node field 0000.
       /// </summary>
       private int AutoNumStartNode = 0;
       /// <summary>
       /// The single port shared by every command; OpenPort replaces its settings each time it is
       /// called.
       /// </summary>
       private SerialPort comPort = new SerialPort();

      //---Connessione seriale
        public bool OpenPort(Dictionary<string, string> dictS, string comPorta)
        {
            // Expects the keys baud_rate and data_bit as decimal integers, and bit_stop and parity
            // as StopBits/Parity enum member names such as One or None. A missing key, an
            // unparsable value or a failed Open makes the method return false.
            lock (_lockSerial)
            {
                try
                {
                   

                    // Closing first lets the settings below be changed on a port that was already
                    // open; if a later step then fails, the port is left closed.
                    if (comPort.IsOpen)
                        comPort.Close();

                    comPort.BaudRate = int.Parse(dictS["baud_rate"]);
                    comPort.DataBits = int.Parse(dictS["data_bit"]);
                    comPort.StopBits = (StopBits)Enum.Parse(typeof(StopBits), dictS["bit_stop"]);
                    comPort.Parity = (Parity)Enum.Parse(typeof(Parity), dictS["parity"]);
                    comPort.PortName = comPorta;

                    comPort.Open();
                }
                catch (Exception )
                {
                    return false;
                }
                return true;
            }
        }

       /// <summary>
       /// Closes the port under the same lock as the transfers, so it cannot cut into a running
       /// exchange. An already closed port counts as success; only an exception from Close returns
       /// false.
       /// </summary>
       public bool ClosePort()
        {
            lock (_lockSerial)
            {
                try
                {
                    if (comPort.IsOpen)
                        comPort.Close();

                  
                }
                catch (Exception )
                {
                    return false;
                }
                return true;
            }
        }

        /// <summary>
        /// Reads the live name from the port, unlike the string properties below.
        /// </summary>
        public string PortName
        {
            get { return comPort.PortName; }
        }

        /// <summary>
        /// BaudRate, ParityCM, StopBits, DataBits, flow and response are independent stored
        /// strings; assigning them does not reconfigure comPort, which only OpenPort does.
        /// </summary>
        public string BaudRate
        {
            get;
            set;
        }

        public string ParityCM
        {
            get;
            set;
        }

        public string StopBits
        {
            get;
            set;
        }

        public string DataBits
        {
            get;
            set;
        }

        public string flow
        {
            get;
            set;
        }

       public string response
       {
           get;
           set;
       }

        //-----IN SERIALE
       public string send_cmd(string cmd)
        {
            // The lock is held for the whole request/reply exchange so concurrent callers cannot
            // mix their bytes. Multi-step operations elsewhere, such as a register read followed
            // by a status read, take it once per step.
            lock (_lockSerial)
            {
                string buf = "";
                int cnt = 0;

                logger.Debug("TxBuf: " + cmd);

                try
                {
                    // Drops any bytes left over from an earlier exchange, so the reply read below
                    // belongs to this request.
                    comPort.DiscardInBuffer();

                    // The text is written exactly as given; no line terminator is appended here.
                    comPort.Write(cmd);

                    while (true)
                    {
                        
                        // Polls every 100 ms and returns only the first non-empty chunk. Anything
                        // arriving later stays in the input buffer and is discarded by the next
                        // request's DiscardInBuffer.
                        buf = comPort.ReadExisting();
                        if (buf.Length == 0)
                        {
                            //no answer within 5 s: the reply stays empty
                            cnt += 1;
                            // The count must exceed 50, so the wait ends after 51 empty polls with
                            // 100 ms pauses between them.
                            if (cnt > 50) { break; }
                            Thread.Sleep(100);
                        }
                        else
                        {
                            break;
                        }
                    }

                    logger.Debug("RxBuf: " + buf);

                    return (buf);
                }
                catch (Exception)
                {
                    // Any port error, for example writing while the port is not open, yields
                    // whatever was read so far. That is usually the empty string, which callers
                    // treat as no reply.
                    return (buf);
                }
            }
        }


       /// <summary>
       /// Variant for long replies such as the EEPROM dump. It waits for the first data exactly
       /// like send_cmd, then keeps collecting further chunks.
       /// </summary>
       public string send_cmd_Long(string cmd)
        {
            lock (_lockSerial)
            {
                string buf="";
                int cnt=0;

                try
                {
                    comPort.DiscardInBuffer();

                    comPort.Write(cmd);

                    while (true)
                    {
                        buf = comPort.ReadExisting();
                        if (buf.Length == 0)
                        {
                            cnt += 1;
                            // If no data at all arrives within 51 polls, the empty string is
                            // returned directly.
                            if (cnt > 50) { return (buf); }
                            Thread.Sleep(100);
                        }
                        else
                        { 
                             // From here on, cnt counts consecutive empty 100 ms polls instead of
                             // the initial wait.
                             cnt = 0;
                             // Appends chunks until the buffer holds at least 14834 characters, or
                             // until more than 10 polls in a row (about 1.1 s) bring nothing. Any
                             // non-empty chunk resets the silence counter. The length test only
                             // stops the loop, so the last chunk can push the buffer past 14834.
                             while ((buf.Length < (14834))){
                            Thread.Sleep(100);
                            string part = comPort.ReadExisting();
                            buf += part;
                            cnt = (part.Length == 0) ? cnt + 1 : 0;
                            if (cnt > 10) { break; }
                             }
                           
                            // Both branches return the buffer unchanged, so a short reply reaches
                            // the caller as it is.
                            if(buf.Length==(14834)) {
                                return (buf);
                            }else{
                            return (buf);
                            }
                        }
                    }
                }
                catch (Exception)
                {
                    return (buf);
                }
            }
		 
        }
 
      /// <summary>
      /// Sends "1" directly followed by the 4-digit node index with no space, e.g. "10000 :
      /// AutoNum" while AutoNumStartNode is 0. Success means some reply text arrived; its content
      /// is not checked.
      /// </summary>
      public bool req_AutoEnumeration(bool check_log)
        {
            try
            {
                string rxBuf;
                
                string nodeIdx = Str4Hex(AutoNumStartNode);
                string txBuf = "1" + nodeIdx + " : AutoNum";
                
                rxBuf = send_cmd(txBuf);
                // As in the other commands below, logging needs check_log and appends the request
                // text to system_log.txt in the directory captured when the object was created.
                if (check_log) utils.write_log(current_path + "\\system_log.txt", txBuf);


                return rxBuf.Length > 0;
            }
            catch (Exception) { return false; }
        }


      /// <summary>
      /// Sends "20000 : AutoNumClear" and resets AutoNumStartNode to 0 even when no reply comes
      /// back, so the local index does not depend on the device answering.
      /// </summary>
      public bool AutoEnumeration_clear(bool check_log)
        {
            try
            {
                string rxBuf;
                string nodeIdx = Str4Hex(0);
                string txBuf = "2" + nodeIdx + " : AutoNumClear";

                rxBuf = send_cmd(txBuf);
                if (check_log) utils.write_log(current_path + "\\system_log.txt", txBuf);

                AutoNumStartNode = 0;

                return rxBuf.Length > 0;
            }
            catch (Exception) { return false; }
        }


     /// <summary>
     /// Sends "3 0000 : AutoNumStore", the same text ConfirmWrite sends, but this method offers
     /// logging and returns a success result.
     /// </summary>
     public bool store_autoenumeration(bool check_log)
        {
            try
            {
                string rxBuf;
                string nodeIdx = Str4Hex(0);
                string txBuf = "3 " + nodeIdx + " : AutoNumStore";

                rxBuf = send_cmd(txBuf);
                if (check_log) utils.write_log(current_path + "\\system_log.txt", txBuf);

                return rxBuf.Length > 0;
            }
            catch (Exception) { return false; }
        }


        /// <summary>
        /// The EEPROM commands share code C and differ by the 4-digit field: 0001 store (this
        /// method), 0002 load, 0003 send and 0004 factory restore. Success means only that some
        /// reply arrived.
        /// </summary>
        public bool EEPROM_save(bool check_log)
        {
            try
            {
                string rxBuf;
                string nodeIdx = Str4Hex(1);
                string txBuf = "C " + nodeIdx + " : EE-Store";

                rxBuf = send_cmd(txBuf);
                if (check_log) utils.write_log(current_path + "\\system_log.txt", txBuf);

                return rxBuf.Length > 0;
            }
            catch (Exception) { return false; }
        }



        /// <summary>
        /// Requests the configuration dump with "C 0002" through send_cmd_Long and decodes it into
        /// CxConfig.CxConfig. Characters 2–5 are a hex field read into res, characters 6–9 give
        /// endsize, and from character 10 on every two hex characters form one byte, endsize - 1
        /// bytes in all. For example endsize "0004" reads three bytes from characters 10–15. An
        /// empty reply, a reply too short for the declared size, or endsize 0 (array length -1
        /// throws) all leave CxConfig.CxConfig null. The passed-in object is returned with its
        /// array replaced or nulled.
        /// </summary>
        public Class_params EEPROM_load(Class_params CxConfig,bool check_log)
        {
            try
            {
                string rxBuf;
                string nodeIdx = Str4Hex(2);
                string txBuf = "C " + nodeIdx + " : EE-Load";

                rxBuf = send_cmd_Long(txBuf);
                if (check_log) utils.write_log(current_path + "\\system_log.txt", txBuf);
                // Unlike most commands, the whole reply is logged here as well.
                if (check_log) utils.write_log(current_path + "\\system_log.txt", rxBuf);

                int pntr = 0;

                if (rxBuf.Length > 0)
                {
                    int res = Convert.ToInt16(rxBuf.Substring(2, 4), 16);
                    
                    int endsize = Convert.ToInt16(rxBuf.Substring(6, 4), 16);
                    CxConfig.CxConfig = new Byte[endsize-1];
                    for (int i = 0; i < endsize-1; i = i + 1)
                        CxConfig.CxConfig[i] = Convert.ToByte(rxBuf.Substring(10 + 2 * i, 2), 16);


                    return CxConfig;
                }
                else
                {
                CxConfig.CxConfig = null;
                return CxConfig;
                }
            }
            catch (Exception) { CxConfig.CxConfig = null; return CxConfig; }
        }


        /// <summary>
        /// Builds "C 0003", then the byte count as 4 hex digits with no separating space, then
        /// every byte as 2 hex digits. Bytes {0x01, 0xAB} give "C 0003000201AB : EE-Send". A null
        /// array throws and returns false.
        /// </summary>
        public bool EEPROM_send(Class_params CxConfig, bool check_log)
        {
            try
            {
                string rxBuf;
                string nodeIdx = Str4Hex(3);
                string txBuf = "C " + nodeIdx;
                txBuf += Str4Hex(CxConfig.CxConfig.Length);

                for (int i = 0; i < CxConfig.CxConfig.Length; i++)
                {
                    txBuf += Str2Hex(CxConfig.CxConfig[i]);
                }

                txBuf += " : EE-Send";

                rxBuf = send_cmd(txBuf);
                if (check_log) utils.write_log(current_path + "\\system_log.txt", txBuf);

                return rxBuf.Length > 0;
            }
            catch (Exception) { return false; }
        }

        /// <summary>
        /// Sends "C 0004 : EE-FactoryRestore"; any non-empty reply counts as success.
        /// </summary>
        public bool EEPROM_FactoryRestore(bool check_log)
        {
            try
            {
                string rxBuf;
                string nodeIdx = Str4Hex(4);
                string txBuf = "C " + nodeIdx + " : EE-FactoryRestore";

                rxBuf = send_cmd(txBuf);
                if (check_log) utils.write_log(current_path + "\\system_log.txt", txBuf);

                return rxBuf.Length > 0;
            }
            catch (Exception) { return false; }
        }

        /// <summary>
        /// Uses command E with field 0002; reboot_CPU below uses E with field 0001.
        /// </summary>
        public bool EEPROM_Format(bool check_log)
        {
            try
            {
                string rxBuf;
                string nodeIdx = Str4Hex(2);
                string txBuf = "E " + nodeIdx + " : EE-Format";

                rxBuf = send_cmd(txBuf);
                if (check_log) utils.write_log(current_path + "\\system_log.txt", txBuf);

                return rxBuf.Length > 0;
            }
            catch (Exception) { return false; }
        }

        /// <summary>
        /// Sends "E 0001 : Cx3 - Reboot" and returns true if any reply arrives before send_cmd
        /// gives up waiting.
        /// </summary>
        public bool reboot_CPU(bool check_log)
        {
            try
            {
                string rxBuf;
                string txBuf = "E ";
                txBuf += Str4Hex(1);
                txBuf += " : Cx3 - Reboot";
                rxBuf = send_cmd(txBuf);
                if (check_log)
                {
                    utils.write_log(current_path + "\\system_log.txt", txBuf);
                }
                if (rxBuf.Length > 0) return true; else return false;

            }
            catch (Exception) { return false; }
        }


        /// <summary>
        /// Sends the G register-clear request for node 0000; it matches RegsRestore except for an
        /// extra " :" in the label text.
        /// </summary>
        public bool Restore_configuration_node(bool check_log)
        {
            try
            {
                string rxBuf;
                string txBuf = "G ";
                txBuf += Str4Hex(0);
                txBuf += " : : NodeRegistersClear";
                rxBuf = send_cmd(txBuf);
                if (check_log)
                {
                    utils.write_log(current_path + "\\system_log.txt", txBuf);
                }

                return rxBuf.Length > 0;

            }
            catch (Exception) { return false; }
        }



        /// <summary>
        /// Sends the dummy-node table with command F and field 0002, followed by the row count.
        /// Each row is then one carriage-return-terminated line: the 2-hex DUMMY device id, then
        /// Addr, NBitsInp, NBitsOut and AddrHoleContent as 4 hex digits each. Only the first
        /// element of each inner list is sent. An empty inner list, or a value outside the Int16
        /// range, throws and returns false; an empty table sends just the header with count 0000.
        /// </summary>
        public bool Add_dummy(ObservableCollection<List<Configuratore_XC3.Model.Common.DummyNode>> TableDummy, bool check_log)
        {
            try
            {
                string rxBuf;
                string txBuf = "F ";
                txBuf += Str4Hex(2);
                txBuf += Str4Hex(TableDummy.Count);
                // Carriage returns separate the header and the rows inside a single write; the
                // label follows the last row.
                txBuf += "\r";
                for (int i = 0; i < TableDummy.Count; i++)
                {
                    txBuf += Str2Hex((int)GenericNet.Model.Network.EN_SPIX_ID_DEVICE.DUMMY);
                    txBuf += Str4Hex(Convert.ToInt16(TableDummy[i][0].Addr));
                    txBuf += Str4Hex(Convert.ToInt16(TableDummy[i][0].NBitsInp));
                    txBuf += Str4Hex(Convert.ToInt16(TableDummy[i][0].NBitsOut));
                    txBuf += Str4Hex(Convert.ToInt16(TableDummy[i][0].AddrHoleContent));
                    txBuf += "\r";
                }
                txBuf += " : Dummys-Send";

                rxBuf = send_cmd(txBuf);
                if (check_log) utils.write_log(current_path + "\\system_log.txt", txBuf);

                return rxBuf.Length > 0;
            }
            catch (Exception) { return false; }
        }


        /// <summary>
        /// Clears node registers with "G 0000 : NodeRegistersClear"; success means a non-empty
        /// reply.
        /// </summary>
        public bool RegsRestore(bool check_log)
        {
            try
            {
                string rxBuf, txBuf;
                string node = Str4Hex(0);
                txBuf = "G " + node + " : NodeRegistersClear";
                rxBuf = send_cmd(txBuf);
                if (check_log) utils.write_log(current_path + "\\system_log.txt", txBuf);


                return rxBuf.Length > 0;
            }
            catch (Exception) { return false; }
        }




        //----------------------------------- Stop/Start IO-exchange
        public string cmd_ExchangeRun(bool check_log)
        {
            // Command B selects the I/O exchange mode through its 4-digit field: 0001 run (here),
            // 0000 stop, 0002 disconnect PLC and 0003 connect PLC. This method returns the raw
            // reply, or the empty string on an exception.
            try
            {
                string rxBuf, txBuf;
                string node = Str4Hex(1);
                txBuf = "B " + node + " : ExChange";

                rxBuf = send_cmd(txBuf);
                if (check_log) utils.write_log(current_path + "\\system_log.txt", txBuf);
                return rxBuf;
            }
            catch (Exception)
            {
                return "";
            }
        }

        public string cmd_ExchangeStop(bool check_log)
        {
            try
            {
                string rxBuf, txBuf;
                string node = Str4Hex(0);
                txBuf = "B " + node + " : ExChangeIO";
                rxBuf = send_cmd(txBuf);
                if (check_log) utils.write_log(current_path + "\\system_log.txt", txBuf);

                // Only a reply whose first character is the hex digit B (11) is decoded.
                // Characters 2–5 are read as a 16-bit hex value and returned in decimal, so "B
                // 0010…" gives "16"; the round trip through Str4Hex leaves a 16-bit value
                // unchanged. No reply, another header or a parse error all return "0".
                if (rxBuf.Length > 0)
                {
                    int pntr=0;
                    int state = Convert.ToInt16(rxBuf.Substring(0, 1), 16);
                    if (state == 11)
                    {
                        pntr = Convert.ToInt16(rxBuf.Substring(2, 4), 16);
                        pntr = Convert.ToInt16(Str4Hex(pntr), 16);
                        return pntr.ToString();
                    }
                    else {
                        return "0";
                    }
                }
                else
                {
                    return "0";
                }
            }
            catch (Exception)
            {
                return "0";
            }
        }

        /// <summary>
        /// Same request as the stop, but with field 0002; the raw reply is returned for the caller
        /// to interpret.
        /// </summary>
        public string Disconnect_PLC(bool check_log)
        {
            try
            {
                string rxBuf, txBuf;
                string node = Str4Hex(2);
                txBuf = "B " + node + " : ExChangeIO";
                rxBuf = send_cmd(txBuf);
                if (check_log) utils.write_log(current_path + "\\system_log.txt", txBuf);
                return rxBuf;
            }
            catch (Exception)
            {
                return "";
            }
        }

        /// <summary>
        /// Field 0003 of command B; returns the raw reply, or the empty string on an exception.
        /// </summary>
        public string Connect_PLC(bool check_log)
        {
            try
            {
                string rxBuf, txBuf;
                string node = Str4Hex(3);
                txBuf = "B " + node + " : ExChangeIO";
                rxBuf = send_cmd(txBuf);
                if (check_log) utils.write_log(current_path + "\\system_log.txt", txBuf);
                return rxBuf;
            }
            catch (Exception)
            {
                return "";
            }
        }
        //---------------------------------------------------

        public Tuple<string, string> ReadParam(string node, string register, bool check_log)
        {
            // Reads one register in two steps: a RegRead request, then, after 10 ms, a separate
            // StatusRead that supplies the result. The values decoded from the RegRead reply stay
            // local. The returned tuple is StatusRead's (value, pointer field) pair.
            string rxBuf, txBuf, node_b, add_h;
            int msg = 0x0;
            int err = 0x0;
            int pntr = 0;
            int NodeRd = 0;
            int AddRd = 0;
            int ValRd = 0;
            int add = 0;
            string val = "";

            // node must be a decimal string. Convert.ToInt32 throws for anything else, and because
            // this parsing is outside any try block the exception reaches the caller.
            node_b = Str4Hex(Convert.ToInt32(node));

            // register must contain an H. The text before the first & is split on H, and the part
            // after the first H is read as hex: "H001A&x" gives "001A", which is 26 and is sent as
            // 001A. A register without an H throws IndexOutOfRangeException to the caller.
            register = register.Split('&')[0].Split('H')[1];
            int num = int.Parse(register, System.Globalization.NumberStyles.HexNumber);

            add_h = Str4Hex(num);

            // Request format: "5 nnnn rrrr : RegRead", with node and register as 4 hex digits
            // each.
            txBuf = "5 " + node_b + " " + add_h + " : RegRead";

            rxBuf = send_cmd(txBuf);

            if (check_log) utils.write_log(current_path + "\\system_log.txt", txBuf);
            if (check_log) utils.write_log(current_path + "\\system_log.txt", rxBuf);

            if (rxBuf.Length > 0)
            {
                try
                {
                    // Replies are decoded at fixed positions. The first character is the hex
                    // command echo, and characters 2–5, 7–10, 12–15 and 17–20 are 4-digit hex
                    // fields. A reply shorter than 21 characters therefore throws inside the try
                    // and is ignored here.
                    msg = Convert.ToInt16(rxBuf.Substring(0, 1), 16);
                    if (msg == 0x05)
                    {
                        pntr = Convert.ToInt16(rxBuf.Substring(2, 4), 16);
                        NodeRd = Convert.ToInt16(rxBuf.Substring(7, 4), 16);
                        AddRd = Convert.ToInt16(rxBuf.Substring(12, 4), 16);
                        ValRd = Convert.ToInt16(rxBuf.Substring(17, 4), 16);

                        val = Str4Hex(ValRd);
                    } 
                }
                catch (Exception)
                {
                }
            }
            // Short pause before the status request that returns the read result.
            Thread.Sleep(10);
            return StatusRead(check_log);
        }


        /// <summary>
        /// Fills each entry of nodo_rg from node ind_add, using the entry's array index as the
        /// register number. For each index it sends "5 node index : RegRead" and then "6 :
        /// StatusRead". When the status reply starts with 6, its fields at 7, 12 and 17 go into
        /// Add, RegN and RegVal, and NodeIdx takes the Add value held by entry 0. A status reply
        /// that fails to parse ends the loop and returns the array as filled so far; an empty reply
        /// leaves that entry unchanged.
        /// </summary>
        public GenericNet.Model.Node.Class_node.StrNodoRegValues[] ReadAllParam(GenericNet.Model.Node.Class_node.StrNodoRegValues[] nodo_rg, bool check_log,int ind_add)
        {
            //Reads all the registers of one node
            string rxBuf, txBuf, node_b, add_h;
            int msg = 0x0;
            int err = 0x0;
            int pntr = 0;
            int NodeRd = 0;
            int AddRd = 0;
            int ValRd = 0;
            int add = 0;
            string val = "";
            for (int i = 0; i < nodo_rg.Count(); i++)
            {
                //Build the string to the node
                node_b = Str4Hex(ind_add);

                //Build the string to the register
                //Indexing
                add_h = Str4Hex(i);

                txBuf = "5 " + node_b + " " + add_h + " : RegRead";

                rxBuf = send_cmd(txBuf);
                if (check_log) utils.write_log(current_path + "\\system_log.txt", txBuf);
                if (check_log) utils.write_log(current_path + "\\system_log.txt", rxBuf);

                // This status request has one space before the colon, where StatusRead uses two;
                // the reply is decoded the same way, and this exchange is not logged.
                txBuf = "6 : StatusRead";
                rxBuf = send_cmd(txBuf);

                if (rxBuf.Length > 0)
                {
                    try
                    {
                        msg = Convert.ToInt16(rxBuf.Substring(0, 1), 16);
                        if (msg == 0x6)
                        {                            
                            pntr = Convert.ToInt16(rxBuf.Substring(2, 4), 16);
                            nodo_rg[i].Add = Convert.ToInt16(rxBuf.Substring(7, 4), 16);
                            nodo_rg[i].RegN = Convert.ToInt16(rxBuf.Substring(12, 4), 16);
                            nodo_rg[i].RegVal = Convert.ToInt16(rxBuf.Substring(17, 4), 16);
                            nodo_rg[i].NodeIdx = nodo_rg[0].Add;

                        }
                    }
                    catch (Exception)
                    {
                        return nodo_rg;
                    }
                }
            }

            return nodo_rg;
        }

        /// <summary>
        /// Writes each entry with "4 node index value : RegWrite". The node comes from the entry's
        /// Add, the register from its array index, and the value from RegVal as 4 hex digits.
        /// Replies are neither checked nor logged.
        /// </summary>
        public void WriteAllRegisters(GenericNet.Model.Node.Class_node.StrNodoRegValues[] nodo_rg)
        {
            //Writes all the registers of one node
            string rxBuf, txBuf, node_b, add_h, val_b;
            int msg = 0x0;
            int err = 0x0;
            int pntr = 0;
            int NodeRd = 0;
            int AddRd = 0;
            int ValRd = 0;
            int add = 0;
            string val = "";
            for (int i = 0; i < nodo_rg.Count(); i++)
            {
                //Build the string to the node
                node_b = Str4Hex(nodo_rg[i].Add);

                //Build the string to the register
                //Indexing
                add_h = Str4Hex(i);


                val_b = Str4Hex(nodo_rg[i].RegVal);

                txBuf = "4 " + node_b + " " + add_h + " " + val_b + " : RegWrite";

                rxBuf = send_cmd(txBuf);
            }
        }



        /// <summary>
        /// Sends "X : ver" and returns the raw reply text, which is empty if nothing arrived;
        /// nothing is logged.
        /// </summary>
        public string getVersion()
        {
            string rxBuf, txBuf;
            txBuf = "X : ver";
            rxBuf = send_cmd(txBuf);
            return rxBuf;
        }





        /// <summary>
        /// Sends "6  : StatusRead". If the reply starts with 6, it returns Item1 = the value from
        /// characters 17–20 and Item2 = the pointer field from characters 2–5, both re-encoded as 4
        /// hex digits. Every other outcome returns ("0", ""), so a real value of "0" is told apart
        /// from a failed read only by Item2 being non-empty.
        /// </summary>
        public Tuple<string,string> StatusRead(bool check_log)
        {
            string rxBuf, txBuf;

            int msg = 0;
            int err = 0;
            int pntr = 0;
            int NodeRd = 0;
            int AddRd = 0;
            int ValRd = 0;
            string NodeVal = "";
            string RegVal = "";
            txBuf = "6  : StatusRead";
            rxBuf = send_cmd(txBuf);

            if (check_log) utils.write_log(current_path + "\\system_log.txt", txBuf);
            if (check_log) utils.write_log(current_path + "\\system_log.txt", rxBuf);
            if (rxBuf.Length > 0)
            {
                try
                {
                    msg = Convert.ToInt16(rxBuf.Substring(0, 1), 16);
                    if (msg == 6)
                    {
                        pntr = Convert.ToInt16(rxBuf.Substring(2, 4), 16);
                        NodeRd = Convert.ToInt16(rxBuf.Substring(7, 4), 16);
                        AddRd = Convert.ToInt16(rxBuf.Substring(12, 4), 16);
                        ValRd = Convert.ToInt16(rxBuf.Substring(17, 4), 16);

                        NodeVal = Str4Hex(pntr);
                        RegVal = Str4Hex(ValRd);
                        return Tuple.Create(RegVal, NodeVal);

                    }
                    else
                    {
                        return Tuple.Create("0",NodeVal);
                    }
                }
                catch (Exception)
                {
                    return Tuple.Create("0", NodeVal);
                }
            }
            else return Tuple.Create("0", NodeVal);
        }


        /// <summary>
        /// Writes one register with "4 nnnn rrrr vvvv : RegWrite". node and register are parsed as
        /// in ReadParam, and the same exceptions reach the caller. Returns the decimal value from
        /// characters 17–20 when the reply starts with 4, otherwise the empty string.
        /// </summary>
        public string WriteParam(string node, string register, string value, bool check_log)
        {
            string rxBuf, txBuf, node_b, add_h, val_b;
            int msg = 0x0;
            int err = 0x0;
            int pntr = 0;
            int NodeRd = 0;
            int AddRd = 0;
            int ValRd = 0;


            node_b = Str4Hex(Convert.ToInt32(node));
            register = register.Split('&')[0].Split('H')[1];
            int num = int.Parse(register, System.Globalization.NumberStyles.HexNumber);
            add_h = Str4Hex(num);

            // value must be a decimal integer; only its low 4 hex digits are sent, so "70000"
            // (0x11170) goes out as 1170.
            val_b = Str4Hex(Convert.ToInt64(value));

            txBuf = "4 " + node_b + " " + add_h + " " + val_b + " : RegWrite";

            rxBuf = send_cmd(txBuf);
            if (check_log) utils.write_log(current_path + "\\system_log.txt", txBuf);
            if (check_log) utils.write_log(current_path + "\\system_log.txt", rxBuf);

            if (rxBuf.Length > 0)
            {
                try
                {
                    msg = Convert.ToInt16(rxBuf.Substring(0, 1), 16);
                    if (msg == 0x04)
                    {
                        pntr = Convert.ToInt16(rxBuf.Substring(2, 4), 16);
                        NodeRd = Convert.ToInt16(rxBuf.Substring(7, 4), 16);
                        AddRd = Convert.ToInt16(rxBuf.Substring(12, 4), 16);
                        ValRd = Convert.ToInt16(rxBuf.Substring(17, 4), 16);
                        return ValRd.ToString();
                    }
                }
                catch (Exception)
                {
                }
            }
            return "";
        }



        /// <summary>
        /// Reads the CPU configuration with "D 0001 : nCx Config Read" and copies the fields both
        /// into CPU and into a name/value dictionary. The dictionary is empty when no reply arrives
        /// or the header is not D followed by 1. It is null when any decoding step throws, which
        /// discards the fields already added.
        /// </summary>
        public Dictionary<string, string> ReadParam_CPU(GenericNet.Model.Node.Class_CPU CPU, bool check_log)
        {
            string rxBuf, txBuf;

            int msg = 0;
            int err = 0;
            int pntr = 0;
            int cmd = 0;
            int addr = 0;

            Dictionary<string, string> dict = new Dictionary<string, string>();
            string SWdip="", IpString, rot_str, ipsub_str,ipgate_str;

            string cx_type = "";

            // This CPU type string decides how the SWdip code is turned into text below; the match
            // is a case-insensitive substring test.
            cx_type = Configuratore_XC3.Model.Cpu.Type;


            txBuf = "D ";
            txBuf += Str4Hex(1);
            txBuf += " : nCx Config Read";
            rxBuf = send_cmd(txBuf);
            if (check_log) utils.write_log(current_path + "\\system_log.txt", txBuf);
            if (check_log) utils.write_log(current_path + "\\system_log.txt", rxBuf);

            if (rxBuf.Length > 0)
            {
                try
                {
                    pntr = 0;
                    // pntr walks the reply: header 0–1, addr 2–5, IP 6–13, SWdip 14–17, SWrot1
                    // 18–21, SWrot10 22–25, SWbut 26–29 and SWaddr 30–33, ending at 34.
                    msg = Convert.ToInt16(rxBuf.Substring(pntr, 1), 16);
                    pntr += 1;
                    cmd = Convert.ToInt16(rxBuf.Substring(pntr, 1), 16);
                    pntr += 1;

                    if ((msg == 13) && (cmd == 1))
                    {
                        addr = Convert.ToInt16(rxBuf.Substring(pntr, 4), 16);
                        pntr += 4;
                        IpString = utils.getIpFromHex(rxBuf.Substring(pntr,8));
                        pntr += 8;
                        dict.Add("IpAddress", IpString);
                        
                        CPU._SWdip = Convert.ToUInt16(rxBuf.Substring(pntr,4),16);

                        // For CANOPEN, DEVICENET and PROFIBUS types, the SWdip code is mapped to
                        // text through the tables below, with N.A. for unlisted codes. Any other
                        // type stores the number itself.
                        if (cx_type.ToUpper().Contains("CANOPEN"))
                        {
                            if (CPU._SWdip == 0) dict.Add("SWdip", "1");
                            else if (CPU._SWdip == 1) dict.Add("SWdip", "800");
                            else if (CPU._SWdip == 2) dict.Add("SWdip", "500");
                            else if (CPU._SWdip == 3) dict.Add("SWdip", "250");
                            else if (CPU._SWdip == 4) dict.Add("SWdip", "125");
                            else if (CPU._SWdip == 5) dict.Add("SWdip", "100");
                            else if (CPU._SWdip == 6) dict.Add("SWdip", "50");
                            else if (CPU._SWdip == 7) dict.Add("SWdip", "20");
                            else if (CPU._SWdip == 8) dict.Add("SWdip", "10");
                            else if (CPU._SWdip == 15) dict.Add("SWdip", "Auto");
                            else dict.Add("SWdip", "N.A.");
                        }

                        if (cx_type.ToUpper().Contains("DEVICENET"))
                        {    if (CPU._SWdip == 0) dict.Add("SWdip","500");
                            else if (CPU._SWdip == 1) dict.Add("SWdip","250"); 
                            else if (CPU._SWdip == 2) dict.Add("SWdip","125");
                            else if (CPU._SWdip == 15) dict.Add("SWdip","AUTO");
                            else dict.Add("SWdip","N.A.");
                        }

                        if (cx_type.ToUpper().Contains("PROFIBUS"))
                        {
                            if (CPU._SWdip == 0) dict.Add("SWdip", "Auto");
                            else if (CPU._SWdip == 1) dict.Add("SWdip", "9.6"); 
                            else if (CPU._SWdip == 2) dict.Add("SWdip", "19.2"); 
                            else if (CPU._SWdip == 3) dict.Add("SWdip", "93.75"); 
                            else if (CPU._SWdip == 4) dict.Add("SWdip", "187.5");
                            else if (CPU._SWdip == 6) dict.Add("SWdip", "500"); 
                            else if (CPU._SWdip == 7) dict.Add("SWdip", "1.5");
                            else if (CPU._SWdip == 8) dict.Add("SWdip", "3");
                            else if (CPU._SWdip == 9) dict.Add("SWdip", "6");
                            else if (CPU._SWdip == 10) dict.Add("SWdip", "12");
                            else if (CPU._SWdip == 11) dict.Add("SWdip", "31.25");
                            else if (CPU._SWdip == 12) dict.Add("SWdip", "45.45");
                            else dict.Add("SWdip", "N.A.");
                        }

                        if (!cx_type.ToUpper().Contains("DEVICENET") && !cx_type.ToUpper().Contains("CANOPEN") && !cx_type.ToUpper().Contains("PROFIBUS"))
                            dict.Add("SWdip", CPU._SWdip.ToString());

                        pntr += 4;
                        CPU._SWrot1 = Convert.ToUInt16(rxBuf.Substring(pntr,4),16);
                        dict.Add("SWrot1", CPU._SWrot1.ToString());

                        pntr += 4;
                        CPU._SWrot10 = Convert.ToUInt16(rxBuf.Substring(pntr,4),16);
                        dict.Add("SWrot10", CPU._SWrot10.ToString());

                        pntr += 4;
                        CPU._SWbut = Convert.ToUInt16(rxBuf.Substring(pntr,4),16);
                        dict.Add("SWbut", CPU._SWbut.ToString());

                        pntr += 4;
                        CPU._SWaddr = Convert.ToUInt16(rxBuf.Substring(pntr,4),16);
                        dict.Add("SWaddr", CPU._SWaddr.ToString());
                        pntr += 4;

                        // The optional blocks start exactly where the mandatory part ends. Over 34
                        // characters adds subnet 34–41, gateway 42–49, ExtName 50–65, Flags 66–69,
                        // ProcImg_NOut 70–73 and ProcImg_NInp 74–77, ending at 78. A reply longer
                        // than 34 but shorter than 78 throws from Substring, and the method then
                        // returns null.
                        if (rxBuf.Length > 34)
                        {
                            ipsub_str = utils.getIpFromHex(rxBuf.Substring(pntr, 8));
                            dict.Add("IpSubnetMask", ipsub_str);
                            pntr += 8;
                            ipgate_str = utils.getIpFromHex(rxBuf.Substring(pntr, 8));
                            dict.Add("IpGateway", ipgate_str);
                            pntr += 8;
                            CPU._ExtName = utils.StrNStrg(rxBuf.Substring(pntr, 16), 16);
                            dict.Add("ExtName", CPU._ExtName.Trim());
                            pntr += 16;
                            CPU._Flags = Convert.ToUInt16(rxBuf.Substring(pntr, 4), 16);
                            dict.Add("Flags", CPU._Flags.ToString());
                            pntr += 4;
                            CPU._ProcImg_NOut = Convert.ToUInt16(rxBuf.Substring(pntr, 4), 16);
                            dict.Add("ProcImg_NOut", CPU._ProcImg_NOut.ToString());
                            pntr += 4;
                            CPU._ProcImg_NInp = Convert.ToUInt16(rxBuf.Substring(pntr, 4), 16);
                            dict.Add("ProcImg_NInp", CPU._ProcImg_NInp.ToString());
                            pntr += 4;

                            // Over 78 characters adds Oem_Pwd at 78–93 and the 8-digit serial
                            // number at 94–101; over 102 adds the 17-character MAC text at
                            // 102–118.
                            if (rxBuf.Length > 78) 
                            {
                                CPU._Oem_Pwd = utils.StrNStrg(rxBuf.Substring(pntr, 16), 16);
                                dict.Add("Oem_Pwd", CPU._Oem_Pwd.ToString());
                                pntr += 16;
                                CPU._Board_SN_number = Convert.ToUInt32(rxBuf.Substring(pntr, 8), 16);
                                dict.Add("Board_SN_number", CPU._Board_SN_number.ToString());
                                pntr += 8;
                                if (rxBuf.Length > 102)
                                {
                                    CPU._Board_MacAddress = utils.StrNStrg(rxBuf.Substring(pntr, 17), 17);
                                    dict.Add("Board_MacAddress", CPU._Board_MacAddress);
                                    pntr += 17;
                                }
                            }  
                        }  
                    }                   
                    return dict;
                }
                catch (Exception)
                {
                    return null;
                }
            } return dict;
        }


        public string UlongToIPString(ulong IP)
        {
         
            ulong octet1 = (IP >> 24) & 0xFF;
            ulong octet2 = (IP >> 16) & 0xFF;
            ulong octet3 = (IP >> 8) & 0xFF;
            ulong octet4 = (IP >> 0) & 0xFF;
            return octet1.ToString() + "." + octet2.ToString() + "." + octet3.ToString() + "." + octet4.ToString();
        }

        /// <summary>
        /// Replaces one octet of a 32-bit address held as a decimal string; cnt 0 is the most
        /// significant octet and 3 the least. For example OriginalIp "3232235521" (0xC0A80001) with
        /// ottetto "5" and cnt 3 gives 0xC0A80005. Convert.ToByte throws for text outside 0–255,
        /// which the catch turns into 0; any cnt outside 0–3 also gives 0.
        /// </summary>
        public ulong IpToUlong(string ottetto, string OriginalIp, int cnt)
        {
            ulong aL;
            // Parsed before the try, so a non-numeric OriginalIp throws to the caller instead of
            // returning 0.
            ulong IP = Convert.ToUInt64(OriginalIp);

            try
            {
                //OCTET
                aL = Convert.ToByte(ottetto);

                if (aL > 255 || aL < 0) return 0;

                if (cnt == 0) return (IP & 0x00FFFFFF) | (aL << 24);
                if (cnt == 1) return (IP & 0xFF00FFFF) | (aL << 16);
                if (cnt == 2) return (IP & 0xFFFF00FF) | (aL << 8);
                if (cnt == 3) return (IP & 0xFFFFFF00) | (aL << 0);
                else return 0;
            }
            catch (Exception)
            {
                return 0;
            }
        }

        /// <summary>
        /// Writes the CPU configuration as "D 0002" followed by: IP, subnet and gateway as 8 hex
        /// digits each; ExtName padded to 16 characters; Flags, ProcImg_NOut and ProcImg_NInp as 4
        /// hex digits each; Oem_Pwd; and the serial number as 8 hex digits. This is the order
        /// ReadParam_CPU decodes, minus the address and switch fields. Flags and Oem_Pwd come from
        /// CPU and the rest from dict. A missing key or malformed number throws to the caller,
        /// because the request is built outside any try.
        /// </summary>
        public bool writeParam_CPU(GenericNet.Model.Node.Class_CPU CPU, Dictionary<string, string> dict, bool check_log)
        {
            string rxBuf, txBuf;

            int msg = 0;
            int err = 0;
            int pntr = 0;
            string cx_type = "";

            Class_utility utility = new Class_utility();


            txBuf = "D ";
            txBuf += Str4Hex(2);
            cx_type = Configuratore_XC3.Model.Cpu.Type;

            string str_temp = "";
            for (int i = 0; i < 4; i++)
            {
                str_temp += Str2Hex(Convert.ToInt16(dict["IpAddress"].Split('.')[i]));
            }
            txBuf += str_temp;

            str_temp = "";
            for (int i = 0; i < 4; i++)
            {
                str_temp += Str2Hex(Convert.ToInt16(dict["IpSubnetMask"].Split('.')[i]));
            }
            txBuf += str_temp;

            str_temp = "";
            for (int i = 0; i < 4; i++)
            {
                str_temp += Str2Hex(Convert.ToInt16(dict["IpGateway"].Split('.')[i]));
            }
            txBuf += str_temp;
            str_temp = "";
            // StrNStrg is asked for length 16, and the result is also cut to 16 characters, so the
            // name field keeps its fixed width.
            txBuf += utility.StrNStrg(dict["ExtName"].Trim(), 16).Substring(0, 16);
            txBuf += Str4Hex(CPU._Flags);
            txBuf += Str4Hex(Convert.ToInt32(dict["ProcImg_NOut"]));
            txBuf += Str4Hex(Convert.ToInt32(dict["ProcImg_NInp"]));
            txBuf += utility.StrNStrg(CPU._Oem_Pwd, 16);
            txBuf += Str8Hex(Convert.ToUInt64(dict["Board_SN_number"]));

            txBuf += " : nCx Config Write";
            rxBuf = send_cmd(txBuf);
            if (check_log) utility.write_log(current_path + "\\system_log.txt", txBuf);
            if (check_log) utility.write_log(current_path + "\\system_log.txt", rxBuf);

            if (rxBuf.Length > 0)
            {
                try
                {
                    pntr = 0;
                    msg = Convert.ToInt16(rxBuf.Substring(pntr, 1), 16);
                    pntr += 1;
                    err = Convert.ToInt16(rxBuf.Substring(pntr, 1), 16);
                    pntr += 1;

                    // Only the header matters for the result: it must be D followed by 2.
                    if ((msg == 13) && (err == 2))
                    {
                        int addr = Convert.ToInt16(rxBuf.Substring(pntr, 4), 16);
                        pntr += 4;
                    }
                }
                catch (Exception)
                {
                }
            }
            // the CPU acknowledges the write with D2
            return (msg == 13) && (err == 2);
        }


        /// <summary>
        /// Formats as at least 8 uppercase hex digits and strips the 0x prefix, so 0x1A gives
        /// 0000001A. The formatted text is already 10 characters long, so the padding loop never
        /// adds anything, and values above 32 bits keep all their digits.
        /// </summary>
        public string Str8Hex(ulong Num)
        {
            try
            {
                string str;
                str = string.Format("0x{0:X8}", Num);
                for (int i = 0; i < 8; i++)
                {
                    if (str.Length < 8)
                        str = "0" + str;
                }
                return str.Replace("0x", "");
            }
            catch (Exception)
            {
                return "";
            }
        }

        /// <summary>
        /// Returns exactly 4 uppercase hex digits, keeping the low ones: 26 gives 001A and 0x12345
        /// gives 2345. -1 gives FFFF, because a negative long formats as 16 two's-complement
        /// digits.
        /// </summary>
        public string Str4Hex(long Num)
        {
            try
            {
                string str = Num.ToString("X4");
                if (str.Length > 4) str = str.Substring(str.Length - 4, 4);
                if (str.Length < 4) str = "0" + str;
                if (str.Length < 4) str = "0" + str;
                if (str.Length < 4) str = "0" + str;
                str = str.Substring(0, 4);
                return (str);
            }
            catch (Exception )
            {
                return "";
            }
        }

        /// <summary>
        /// Pads or trims any text to 4 characters without checking that it is hex: "A" becomes 000A
        /// and "12345" becomes 2345. For empty input the three pads reach only length 3, Substring
        /// throws, and the result is the empty string.
        /// </summary>
        public string Str4Hex(string str)
        {
            try
            {
                if (str.Length > 4) str = str.Substring(str.Length - 4, 4);
                if (str.Length < 4) str = "0" + str;
                if (str.Length < 4) str = "0" + str;
                if (str.Length < 4) str = "0" + str;
                str = str.Substring(0, 4);
                return (str);
            }
            catch (Exception)
            {
                return "";
            }
        }

        /// <summary>
        /// Writes the magnitude in hexadecimal, with a "-" sign for negatives. The whole part comes
        /// first, then up to maxDecimals fraction digits, each taken by multiplying the remainder
        /// by 16. For example 10.5 gives "A.8", and 0.1 with 2 digits gives "0.19". Values above
        /// ulong.MaxValue give the sign followed by the infinity text.
        /// </summary>
        public string DoubleToHex(double value, int maxDecimals)
        {
            string sResult;
            sResult = string.Empty;

            if (value < 0.0)
            {
                sResult += "-";
                value = -value;
            }

            if (value > ulong.MaxValue)
            {
                sResult += double.PositiveInfinity.ToString();
                return (sResult);
            }
            else
            {
                ulong wholePart = (ulong)value;
                sResult += wholePart.ToString("X");

                value -= wholePart;
                if (value == 0.0)
                {
                    return(sResult);
                }
                else
                {
                    sResult += ".";

                    while (value != 0.0 && maxDecimals != 0)
                    {
                        value *= 16.0;
                        byte ib = (byte)value;
                        sResult += ib.ToString("X");
                        value -= ib;
                        maxDecimals--;
                    }
                    return(sResult);
                }
            }
        }


        /// <summary>
        /// Gives two uppercase hex digits for 0–255, e.g. 10 gives 0A. Larger values keep their
        /// first two digits (300 is 12C and gives 12), and negatives format as 8 digits, so -1
        /// gives FF.
        /// </summary>
        public string Str2Hex(int num)
        {
             string str = "";
            try
            {
               str = num.ToString("X2");
                if (str.Length < 2) str = "0" + str;
                
                str = str.Substring(0, 2);
            }
            catch (Exception)
            {
                return "";
            }
            return str;
        }



        /// <summary>
        /// Sends the same text as store_autoenumeration, without logging, and ignores the reply.
        /// </summary>
        public void ConfirmWrite()
        {
            string sMsg, rxBuf;
            sMsg = "3 0000 : AutoNumStore";
            send_cmd(sMsg);
        }


 
        /// <summary>
        /// Sends "A offset value count : IOWriteOut", with bit offset and bit count as 4 hex
        /// digits. The value goes through DoubleToHex with two fraction digits and then the string
        /// form of Str4Hex: 10.5 becomes "A.8" and is sent as "0A.8", and 1.25 becomes "1.4" and
        /// then "01.4". After a reply it waits 150 ms and decodes the header, but returns nothing
        /// in any case.
        /// </summary>
        public void cmd_IOWriteOut(bool check_log, double value, int bitOffset, int bitCount)
        {
            string rxBuf, txBuf;
            int num = 0;
            int msg, err, pntr;
            string offset = Str4Hex(bitOffset);
            string val = DoubleToHex(value, 2);
            val = Str4Hex(val);

            string StrLenth = Str4Hex(bitCount);
            txBuf = "A " + offset  + " " + val + " " + StrLenth + " : IOWriteOut";
            rxBuf = send_cmd(txBuf);
            if (check_log) utils.write_log(current_path + "\\system_log.txt", txBuf);
            if (check_log) utils.write_log(current_path + "\\system_log.txt", rxBuf);

            if (rxBuf.Length > 0)
            {
                Thread.Sleep(150);
                try
                {
                    msg = Convert.ToInt16(rxBuf.Substring(0, 1), 16);
                    if ((msg == 0x0A) && (rxBuf.Length >= 5))
                    {
                        pntr = Convert.ToInt16(rxBuf.Substring(2, 4), 16);
                    }
                }
                catch (Exception)
                {
                }
            }

        }

        /// <summary>
        /// Utility used for log writing and for the hex-to-IP and fixed-length string conversions
        /// in ReadParam_CPU; writeParam_CPU creates its own instance.
        /// </summary>
        private Class_utility utils = new Class_utility();
        /// <summary>
        /// Captured once when the object is created, so later changes of the working directory do
        /// not move system_log.txt.
        /// </summary>
        string current_path = System.IO.Directory.GetCurrentDirectory();

       /// <summary>
       /// Guards comPort. OpenPort, ClosePort and both send methods each take it for the length of
       /// one call.
       /// </summary>
       private object _lockSerial = new object();

    }
}
