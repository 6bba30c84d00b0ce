using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using GenericNet.Model.Serial_communication;
using GenericNet.Model.XML;

namespace GenericNet.Tests
{
    /// <summary>
    /// A CX3 stand-in for one test: socat makes a pty pair, the simulator answers on one end with the given config,
    /// and Sc is open on the other end (Port) with the program's serial settings
    /// </summary>
    public sealed class Cx3Device : IDisposable
    {
        // card 01 (CAN): Master, an 8-input module, a bridge and a 4-output module behind it, as CpuTreeTests.TreeAnswer
        public const string Can = @"
card 01
node FE 0000 0000 0000 0000 0000 C000
node 02 0000 0008 0000 0000 0000 4000
node 83 0000 0000 0000 0008 0000 C000
node 05 0002 0000 0004 0000 0000 0000
reg 0001 0004 0008
reg 0001 0006 0000
reg 0003 0005 0004
reg 0003 0007 0000
reg 0001 000D 0010
inputs A5
ip 192.168.1.10
mask 255.255.255.0
gateway 192.168.1.1
name LINE-1
nout 0010
ninp 0020
swdip 0001
swrot1 0002
swrot10 0001
sn 0001E240
mac 00:11:22:33:44:55
version CX3 FW: v 1 2.05 build
";

        public readonly string Port;
        public readonly string Device;
        public readonly serial_communication Sc = new serial_communication();
        /// <summary>
        /// A fresh GUID folder per instance keeps the pty links and config of tests running in
        /// parallel apart.
        /// </summary>
        private readonly string dir = Path.Combine(Path.GetTempPath(), "cx3-" + Guid.NewGuid().ToString("N"));
        private readonly Process socat;
        private readonly Process simulator;
        private FileStream fake;

        // without a config no simulator starts: the test itself answers on Device
        public Cx3Device(string config)
        {
            Directory.CreateDirectory(dir);
            string cfg = Path.Combine(dir, "cpu.cfg");
            Device = Path.Combine(dir, "cx3");
            Port = Path.Combine(dir, "com");
            socat = Process.Start(new ProcessStartInfo("socat", "pty,raw,echo=0,link=" + Device + " pty,raw,echo=0,link=" + Port) { UseShellExecute = false });
            // Polls for up to 200 × 50 ms = 10 s until socat has created both links.
            for (int i = 0; i < 200 && !(File.Exists(Device) && File.Exists(Port)); i++) Thread.Sleep(50);
            if (config != null)
            {
                File.WriteAllText(cfg, config);
                // The paths are quoted so that a temp path with spaces still reaches the simulator
                // as three arguments.
                simulator = Process.Start(new ProcessStartInfo("mono", "\"" + Simulator() + "\" \"" + Device + "\" \"" + cfg + "\"")
                {
                    UseShellExecute = false,
                    RedirectStandardOutput = true
                });
                // This blocks until the simulator has opened its end of the pty, so commands sent
                // afterwards are not lost.
                if (simulator.StandardOutput.ReadLine() != "ready")
                {
                    Dispose();
                    throw new InvalidOperationException("the CX3 simulator did not start");
                }
            }
            // The port is opened in both modes; without a config, Answer must be called before
            // anything is sent.
            Sc.OpenPort(new XML_library().readXML(Directory.GetCurrentDirectory(), "serial_param.xml"), Port);
        }

        // without a simulator: answers each command with the same text, as a faulty CPU would
        public void Answer(string answer)
        {
            fake = new FileStream(Device, FileMode.Open, FileAccess.ReadWrite, FileShare.ReadWrite, 1);
            new Thread(() =>
            {
                byte[] b = new byte[256];
                try
                {
                    while (fake.Read(b, 0, b.Length) > 0)
                    {
                        // There is one answer per read chunk, not per command, so a command
                        // arriving in two reads gets two answers.
                        fake.Write(System.Text.Encoding.ASCII.GetBytes(answer), 0, answer.Length);
                        fake.Flush();
                    }
                }
                catch (Exception) { }
            }) { IsBackground = true }.Start();
        }

        private static string Simulator()
        {
            string d = AppDomain.CurrentDomain.BaseDirectory;
            while (!Directory.Exists(Path.Combine(d, "stubs"))) d = Path.GetDirectoryName(d.TrimEnd('/'));
            // This needs the Release net48 build of the simulator under the stubs folder found
            // above.
            return Path.Combine(d, "stubs", "cx3-simulator", "bin", "Release", "net48", "cx3-simulator.exe");
        }

        public void Dispose()
        {
            Sc.ClosePort();
            if (fake != null) fake.Dispose();
            foreach (Process p in new[] { simulator, socat })
            {
                if (p != null && !p.HasExited)
                {
                    p.Kill();
                    p.WaitForExit();
                }
            }
            // This also removes the config file and the pty links socat left in the folder.
            Directory.Delete(dir, true);
        }
    }
}
