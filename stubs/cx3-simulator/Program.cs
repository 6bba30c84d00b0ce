// Stand-in for the CX3 CPU (not the device's firmware): answers GenericNet's serial text protocol from in-memory state.
// Usage: mono cx3-simulator.exe <pty-path> <config-file>; prints "ready" on stdout once the pty is open.
// Config: one "key value" per line, '#' starts a comment; numbers are hex without 0x, IPs dotted decimal.
//   card 21                      CPU card code (01 CAN, 02 DeviceNet, 11 Profibus, 21 EtherCAT, ...)
//   node ID ADDR BITIN BITOUT OBITIN OBITOUT ALIVE   one line per tree record, in tree order (ADDR = myOwnAddr)
//   reg NODE REG VALUE           register value (node 0000 is the CPU); unknown registers read 0000
//   dummy ADDR NBITSIN NBITSOUT HOLE
//   inputs 0F A5 ...             input image bytes (padded with 00 to the nodes' total bitIN)
//   outputs 00 00 ...            initial output image (padded with 00 to the nodes' total bitOUT)
//   ip/mask/gateway a.b.c.d   name TEXT   pwd TEXT   mac AA:BB:CC:DD:EE:FF   version CX3 FW: v 1 2.05 build
//   flags nout ninp swdip swrot1 swrot10 swbut swaddr sn status   (hex)      run 0|1   plc 0|1
// Status word = configured status, with bits 4-6 and 9 computed: 0x0030 PLC connected (0x0020 alone: disconnected),
//   0x0040 exchange running, 0x0200 for 2 s after EE-Format.
// Tree tail = status word, a space, dummy count (4 hex), then the dummies (ADDR NBITSIN NBITSOUT HOLE, 16 hex each) joined by spaces.
// Extra commands for tests: "I <hex bytes> : SetInputs" -> "I pppp"; "S ssss : SetStatus" -> "S pppp".
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;

class Node { public int Id, Addr, BitIn, BitOut, OBitIn, OBitOut, Alive; }
class Dummy { public int Addr, NIn, NOut, Hole; }

class Cx3
{
    string[] cfg;
    int card = 0x21, status, flags, nout, ninp, swdip, swrot1, swrot10, swbut, swaddr, lastNode, lastReg, lastVal;
    uint ip, mask, gw, sn;
    string name, pwd, mac, version = "CX3 FW: v 1 1.00 build";
    bool numbered = true, run, plc;
    DateTime formatUntil = DateTime.MinValue;
    List<Node> nodes = new List<Node>();
    List<Dummy> dummies = new List<Dummy>();
    Dictionary<int, int> regs = new Dictionary<int, int>();
    byte[] inputs = new byte[0], outputs = new byte[0], eeprom = new byte[0];

    public Cx3(string[] lines) { cfg = lines; Load(2); eeprom = BuildImage(); }

    static int H(string s) { return Convert.ToInt32(s, 16); }
    static string H4(int v) { return (v & 0xFFFF).ToString("X4"); }
    static string Fix(string s, int n) { return s.PadRight(n).Substring(0, n); }
    static uint Ip(string s) { return s.Split('.').Aggregate(0u, (a, o) => (a << 8) | byte.Parse(o)); }
    static byte[] Bytes(IEnumerable<string> hex) { return hex.Select(b => Convert.ToByte(b, 16)).ToArray(); }
    static byte[] Pad(byte[] b, int bits) { var r = new byte[Math.Max(b.Length, (bits + 7) / 8)]; b.CopyTo(r, 0); return r; }

    // level 0: registers only; 1: registers and CPU parameters; 2: everything
    void Load(int level)
    {
        regs.Clear();
        if (level >= 1) { ip = mask = gw = sn = 0; flags = nout = ninp = swdip = swrot1 = swrot10 = swbut = swaddr = 0; name = pwd = ""; mac = "00:00:00:00:00:00"; }
        if (level == 2) { nodes.Clear(); dummies.Clear(); }
        foreach (var raw in cfg)
        {
            var line = raw.Split('#')[0].Trim();
            if (line == "") continue;
            var f = line.Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
            string key = f[0].ToLowerInvariant(), val = line.Substring(f[0].Length).Trim();
            if (key == "reg") regs[H(f[1]) << 16 | H(f[2])] = H(f[3]);
            if (level < 1) continue;
            switch (key)
            {
                case "ip": ip = Ip(val); break;
                case "mask": mask = Ip(val); break;
                case "gateway": gw = Ip(val); break;
                case "name": name = val; break;
                case "pwd": pwd = val; break;
                case "flags": flags = H(val); break;
                case "nout": nout = H(val); break;
                case "ninp": ninp = H(val); break;
                case "sn": sn = Convert.ToUInt32(val, 16); break;
                case "swdip": swdip = H(val); break;
                case "swrot1": swrot1 = H(val); break;
                case "swrot10": swrot10 = H(val); break;
                case "swbut": swbut = H(val); break;
                case "swaddr": swaddr = H(val); break;
                case "mac": mac = val; break;
            }
            if (level < 2) continue;
            switch (key)
            {
                case "card": card = H(val); break;
                case "status": status = H(val); break;
                case "run": run = val == "1"; break;
                case "plc": plc = val == "1"; break;
                case "version": version = val; break;
                case "inputs": inputs = Bytes(f.Skip(1)); break;
                case "outputs": outputs = Bytes(f.Skip(1)); break;
                case "node":
                    nodes.Add(new Node { Id = H(f[1]), Addr = H(f[2]), BitIn = H(f[3]), BitOut = H(f[4]), OBitIn = H(f[5]), OBitOut = H(f[6]), Alive = H(f[7]) });
                    break;
                case "dummy": dummies.Add(new Dummy { Addr = H(f[1]), NIn = H(f[2]), NOut = H(f[3]), Hole = H(f[4]) }); break;
            }
        }
        if (level == 2)
        {
            inputs = Pad(inputs, nodes.Sum(n => n.BitIn));
            outputs = Pad(outputs, nodes.Sum(n => n.BitOut));
        }
    }

    int Status()
    {
        int s = status & ~0x0270;
        s |= plc ? 0x0030 : 0x0020;
        if (run) s |= 0x0040;
        if (DateTime.UtcNow < formatUntil) s |= 0x0200;
        return s;
    }

    int Reg(int node, int reg) { int v; return regs.TryGetValue(node << 16 | reg, out v) ? v : 0; }

    string Image(char c, byte[] img, int bits)
    {
        return c + " " + H4(bits) + " " + H4(img.Length) + " " + string.Concat(img.Select(b => b.ToString("X2")));
    }

    string Tree()
    {
        var sb = new StringBuilder("0" + card.ToString("X2") + " " + H4(nodes.Count) + " ");
        foreach (var n in nodes)
            sb.Append(n.Id.ToString("X2") + H4(n.Addr) + H4(n.BitIn) + H4(n.BitOut) + H4(n.OBitIn) + H4(n.OBitOut)
                      + H4(numbered ? n.Alive : n.Alive & ~0x4000) + " ");
        sb.Append(H4(Status()) + " " + H4(dummies.Count));
        return sb + string.Join(" ", dummies.Select(d => H4(d.Addr) + H4(d.NIn) + H4(d.NOut) + H4(d.Hole)));
    }

    // EEPROM image: the layout Class_params.decode reads (7290 bytes, little endian), zero-padded to 7412 bytes
    // because serial_communication.send_cmd_Long waits for an EE-Load answer of exactly 14834 characters
    byte[] BuildImage()
    {
        var ms = new MemoryStream();
        var w = new BinaryWriter(ms);
        w.Write(0x33584358u); w.Write(1u);
        w.Write((ushort)card); w.Write((ushort)Reg(0, 9));
        w.Write((ushort)nodes.Count); w.Write((ushort)nodes.Sum(n => n.BitOut)); w.Write((ushort)nodes.Sum(n => n.BitIn));
        for (int i = 0; i < 511; i++)
        {
            var n = i < nodes.Count ? nodes[i] : new Node();
            w.Write((byte)n.Id);
            foreach (var v in new[] { n.Addr, 0, n.BitIn, n.BitOut, n.OBitIn, n.OBitOut }) w.Write((ushort)v);
        }
        w.Write((ushort)dummies.Count);
        for (int i = 0; i < 63; i++)
        {
            var d = i < dummies.Count ? dummies[i] : null;
            w.Write((byte)(d != null ? 0xFD : 0));
            foreach (var v in d != null ? new[] { d.Addr, d.Hole, d.NIn, d.NOut } : new int[4]) w.Write((ushort)v);
        }
        w.Write(ip); w.Write(mask); w.Write(gw); w.Write((uint)flags);
        w.Write(Encoding.ASCII.GetBytes(Fix(name, 16)));
        w.Write((ushort)nout); w.Write((ushort)ninp); w.Write((ushort)swaddr); w.Write((ushort)swdip);
        w.Write(Encoding.ASCII.GetBytes(Fix(pwd, 16)));
        w.Write(sn);
        w.Write(new byte[7412 - 7290]);
        return ms.ToArray();
    }

    // EE-Send: the CPU takes over the dummies and the communication parameters of the image it received
    void ApplyImage(byte[] b)
    {
        if (b.Length < 7290) return;
        var r = new BinaryReader(new MemoryStream(b));
        r.BaseStream.Position = 18 + 511 * 13;
        int count = r.ReadUInt16();
        dummies.Clear();
        for (int i = 0; i < 63; i++)
        {
            r.ReadByte();
            var d = new Dummy { Addr = r.ReadUInt16(), Hole = r.ReadUInt16(), NIn = r.ReadUInt16(), NOut = r.ReadUInt16() };
            if (i < count) dummies.Add(d);
        }
        ip = r.ReadUInt32(); mask = r.ReadUInt32(); gw = r.ReadUInt32(); flags = (int)r.ReadUInt32();
        name = Encoding.ASCII.GetString(r.ReadBytes(16)).TrimEnd(' ', '\0');
        nout = r.ReadUInt16(); ninp = r.ReadUInt16(); swaddr = r.ReadUInt16(); swdip = r.ReadUInt16();
        pwd = Encoding.ASCII.GetString(r.ReadBytes(16)).TrimEnd(' ', '\0');
        sn = r.ReadUInt32();
    }

    public string Handle(string cmd)
    {
        string p = H4(Status());
        var f = cmd.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
        string sub = cmd.Length >= 6 ? cmd.Substring(2, 4) : "";
        switch (cmd[0])
        {
            case '0': return Tree();
            case '1': numbered = true; return "1 " + p;
            case '2': numbered = false; return "2 " + p;
            case '3': return "3 " + p;
            case 'G': Load(0); return "G " + p;
            case '4':
                regs[H(f[1]) << 16 | H(f[2])] = H(f[3]);
                return "4 " + p + " " + H4(H(f[1])) + " " + H4(H(f[2])) + " " + H4(H(f[3]));
            case '5':
                lastNode = H(f[1]); lastReg = H(f[2]); lastVal = Reg(lastNode, lastReg);
                return "5 " + p + " " + H4(lastNode) + " " + H4(lastReg) + " " + H4(lastVal);
            case '6': return "6 " + p + " " + H4(lastNode) + " " + H4(lastReg) + " " + H4(lastVal);
            case '8': return Image('8', inputs, nodes.Sum(n => n.BitIn));
            case '9': return Image('9', outputs, nodes.Sum(n => n.BitOut));
            case 'A':
                {
                    int off = H(f[1]), val = H(f[2]), len = H(f[3]);
                    for (int k = 0; k < len; k++)
                    {
                        int bit = off + k;
                        if (bit / 8 >= outputs.Length) Array.Resize(ref outputs, bit / 8 + 1);
                        if ((val >> k & 1) != 0) outputs[bit / 8] |= (byte)(1 << bit % 8);
                        else outputs[bit / 8] &= (byte)~(1 << bit % 8);
                    }
                    return "A " + p;
                }
            case 'B':
                if (sub == "0000") run = false;
                else if (sub == "0001") run = true;
                else if (sub == "0002") plc = false;
                else if (sub == "0003") plc = true;
                else return "?";
                return "B " + H4(Status());
            case 'C':
                if (sub == "0001") { eeprom = BuildImage(); return "C1" + p; }
                if (sub == "0002")
                    return "C2" + "0000" + H4(eeprom.Length + 1) + string.Concat(eeprom.Select(b => b.ToString("X2")));
                if (sub == "0003")
                {
                    int len = H(cmd.Substring(6, 4)), end = cmd.LastIndexOf(" : ");
                    var img = new byte[len];
                    Array.Copy(eeprom, img, Math.Min(eeprom.Length, len));
                    for (int i = 0; 10 + 2 * i + 2 <= end && i < len; i++) img[i] = Convert.ToByte(cmd.Substring(10 + 2 * i, 2), 16);
                    eeprom = img;
                    ApplyImage(img);
                    return "C3" + p;
                }
                if (sub == "0004") { Load(1); return "C4" + p; }
                return "?";
            case 'E':
                if (sub == "0002") { formatUntil = DateTime.UtcNow.AddSeconds(2); return "E2" + H4(Status()); }
                if (sub == "0001") return "E1" + p;
                return "?";
            case 'D':
                if (sub == "0001")
                    return "D1" + "0000" + ip.ToString("X8") + H4(swdip) + H4(swrot1) + H4(swrot10) + H4(swbut) + H4(swaddr)
                        + mask.ToString("X8") + gw.ToString("X8") + Fix(name, 16) + H4(flags) + H4(nout) + H4(ninp)
                        + Fix(pwd, 16) + sn.ToString("X8") + Fix(mac, 17);
                if (sub == "0002")
                {
                    ip = Convert.ToUInt32(cmd.Substring(6, 8), 16);
                    mask = Convert.ToUInt32(cmd.Substring(14, 8), 16);
                    gw = Convert.ToUInt32(cmd.Substring(22, 8), 16);
                    name = cmd.Substring(30, 16).TrimEnd();
                    flags = H(cmd.Substring(46, 4));
                    nout = H(cmd.Substring(50, 4));
                    ninp = H(cmd.Substring(54, 4));
                    pwd = cmd.Substring(58, 16).TrimEnd();
                    sn = Convert.ToUInt32(cmd.Substring(74, 8), 16);
                    return "D2" + "0000";
                }
                return "?";
            case 'F':
                if (sub != "0002") return "?";
                dummies = cmd.Split('\r').Where(r => r.StartsWith("FD") && r.Length >= 18)
                    .Select(r => new Dummy { Addr = H(r.Substring(2, 4)), NIn = H(r.Substring(6, 4)), NOut = H(r.Substring(10, 4)), Hole = H(r.Substring(14, 4)) })
                    .ToList();
                return "F2" + p;
            case 'I':
                inputs = Pad(Bytes(f.Skip(1).TakeWhile(t => t != ":")), nodes.Sum(n => n.BitIn));
                return "I " + p;
            case 'S': status = H(f[1]); return "S " + H4(Status());
            case 'X': return version;
        }
        return "?";
    }
}

static class Program
{
    static readonly object lk = new object();
    static readonly StringBuilder buf = new StringBuilder();
    static DateTime last = DateTime.UtcNow;

    static int Main(string[] args)
    {
        if (args.Length != 2) { Console.Error.WriteLine("usage: cx3-simulator <pty-path> <config-file>"); return 2; }
        Cx3 cpu;
        FileStream rd, wr;
        try
        {
            cpu = new Cx3(File.ReadAllLines(args[1]));
            rd = new FileStream(args[0], FileMode.Open, FileAccess.Read, FileShare.ReadWrite, 1);
            wr = new FileStream(args[0], FileMode.Open, FileAccess.Write, FileShare.ReadWrite, 1);
        }
        catch (Exception e) { Console.Error.WriteLine("cx3-simulator: " + e.Message); return 1; }

        new Thread(() =>
        {
            var b = new byte[8192];
            try
            {
                int n;
                while ((n = rd.Read(b, 0, b.Length)) > 0)
                    lock (lk) { buf.Append(Encoding.ASCII.GetString(b, 0, n)); last = DateTime.UtcNow; Monitor.Pulse(lk); }
            }
            catch (Exception e) { Console.Error.WriteLine("cx3-simulator: read: " + e.Message); }
            Environment.Exit(1);
        }) { IsBackground = true }.Start();

        Console.WriteLine("ready");
        Console.Out.Flush();
        while (true)
        {
            string cmd;
            lock (lk)
            {
                // a command is complete once it ends in ": Name" and the line has been quiet for 30 ms
                while (buf.Length == 0 || (DateTime.UtcNow - last).TotalMilliseconds < (Complete(buf.ToString()) ? 30 : 500))
                    Monitor.Wait(lk, 10);
                cmd = buf.ToString();
                buf.Clear();
            }
            string ans;
            try { ans = cpu.Handle(cmd); }
            catch (Exception e) { Console.Error.WriteLine("cx3-simulator: " + e.Message + " in: " + cmd); ans = "?"; }
            if (ans == "") ans = "?";
            var bytes = Encoding.ASCII.GetBytes(ans);
            wr.Write(bytes, 0, bytes.Length);
            wr.Flush();
        }
    }

    static bool Complete(string s)
    {
        int c = s.LastIndexOf(':');
        return c >= 0 && s.Substring(c + 1).Trim().Length > 0 && char.IsLetterOrDigit(s[s.Length - 1]);
    }
}
