/*
 * Starts the Python instrument script on a fresh pseudo-terminal path and, when asked, opens a
 * SerialCommunication and a DeviceHelper on it as the form does. Each instance uses a random
 * eight-character suffix for the port and the received folder. Dispose closes the connection, ends
 * the process and removes the port path.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Threading;
using Terminal;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    /// <summary>
    /// Runs the instrument stand-in (stubs/instrument.py) on a pseudo-terminal of its own, and
    /// joins SerialCommunication and DeviceHelper to it as frmMain does.
    /// </summary>
    public sealed class Instrument : IDisposable
    {
        /// <summary>
        /// Found once, when the type is first used; every script launch depends on it.
        /// </summary>
        public static readonly String Root = FindRoot();
        public String PortName { get; private set; }
        public String Received { get; private set; }
        public SerialCommunication Serial { get; private set; }
        public DeviceHelper Device { get; private set; }
        private Process _Process;

        /// <summary>
        /// Options are passed through as extra script arguments, such as "--config LV --serial 42";
        /// with Connect false, Serial and Device stay null so a form can own the port.
        /// </summary>
        public Instrument(String Options = "", Boolean Connect = true)
        {
            String _Name = Guid.NewGuid().ToString("N").Substring(0, 8);
            PortName = "/tmp/ttyTest" + _Name;
            Received = Path.Combine(Path.GetTempPath(), "received" + _Name);
            _Process = Process.Start(new ProcessStartInfo("/usr/bin/python3",
                String.Format("\"{0}\" {1} --received {2} {3}", Path.Combine(Root, "stubs", "instrument.py"), PortName, Received, Options))
            { UseShellExecute = false, RedirectStandardOutput = true });
            // Blocks until the script writes its first line, so the port is not opened before the
            // script has started.
            _Process.StandardOutput.ReadLine();
            if (Connect)
            {
                Serial = new SerialCommunication(PortName, SerialCommunication.BaudRates.n009600, System.IO.Ports.Parity.None, SerialCommunication.DataBits.n8, System.IO.Ports.StopBits.One, 20, "\r");
                Serial.iEncoding = Encoding.GetEncoding(1250);
                Device = new DeviceHelper(Serial);
            }
        }

        public String ReceivedFile(String Name)
        {
            return Path.Combine(Received, Name);
        }

        public void Dispose()
        {
            if (Serial != null) Serial.Close();
            // Kill only if the script has not ended by itself; WaitForExit ensures it is gone
            // before the port path is deleted.
            if (!_Process.HasExited) _Process.Kill();
            _Process.WaitForExit();
            File.Delete(PortName);
        }

        private static String FindRoot()
        {
            // Walks up from the test binaries until a folder holds stubs/instrument.py;
            // TrimEnd('/') makes GetDirectoryName step to the parent rather than return the same
            // folder.
            String _Folder = AppDomain.CurrentDomain.BaseDirectory;
            while (!File.Exists(Path.Combine(_Folder, "stubs", "instrument.py"))) _Folder = Path.GetDirectoryName(_Folder.TrimEnd('/'));
            return _Folder;
        }
    }
}
