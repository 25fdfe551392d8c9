/*
 * Runs the Updater's frmMain against a local python3 http.server and checks the texts of the
 * message boxes it shows. Each test starts an UpdateServer in a using block. RunUpdater then
 * builds the form on the shared window thread through Ui.Run. It queues one answer per expected
 * box and waits until the form disposes itself or a No leaves it open. AnswerInTurn makes the
 * queued answers apply in order even though all their timers start together. The last test instead
 * runs the built Updater.exe under mono as a separate process.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Windows.Forms;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The Updater's jobs through its frmMain, against a static update server on 127.0.0.1 that
    /// serves a folder laid out by stubs/make_update.py.
    /// </summary>
    public class UpdaterTests
    {
        /// <summary>
        /// Passed to make_update.py and as the Updater's second argument; the install test also
        /// gives this name to a running process and expects that process to end.
        /// </summary>
        private const String App = "updtestapp";

        /// <summary>
        /// Lays out a package folder, picks a free port, serves the folder from a python3 child
        /// process, and kills that process on Dispose.
        /// </summary>
        private sealed class UpdateServer : IDisposable
        {
            public String Url { get; private set; }
            private Process _Process;

            /// <summary>
            /// With Md5 null, no --md5 argument is passed; RefusesAPackageWithAWrongMd5 passes a
            /// digest that the package does not match.
            /// </summary>
            public UpdateServer(String Release, String Version, String Md5 = null)
            {
                String _Folder = Path.Combine(Path.GetTempPath(), "updates" + Guid.NewGuid().ToString("N"));
                // Run waits for the script to exit, so the folder is complete before the server
                // starts serving it.
                Run("python3", String.Format("\"{0}\" {1} {2} {3} {4} {5}", Path.Combine(Instrument.Root, "stubs", "make_update.py"), App, Release, Version, _Folder, Md5 == null ? "" : "--md5 " + Md5));
                int _Port = FreePort();
                Url = String.Format("http://127.0.0.1:{0}/", _Port);
                _Process = Process.Start(new ProcessStartInfo("python3", String.Format("-m http.server {0} --bind 127.0.0.1 --directory {1}", _Port, _Folder)) { UseShellExecute = false, RedirectStandardError = true, RedirectStandardOutput = true });
                Stopwatch _Watch = Stopwatch.StartNew();
                // Until the server listens, DownloadString throws WebException and the loop
                // retries every 100 ms. It stops at the first answer or after 10 s; if none comes,
                // the constructor still returns and the test fails later.
                while (_Watch.ElapsedMilliseconds < 10000)
                {
                    try { new WebClient().DownloadString(Url); break; }
                    catch (WebException) { System.Threading.Thread.Sleep(100); }
                }
            }

            public void Dispose()
            {
                // Safe to reach twice: the test that disposes early is disposed again by its using
                // block, and then HasExited is true and WaitForExit returns at once.
                if (!_Process.HasExited) _Process.Kill();
                _Process.WaitForExit();
            }
        }

        private static int FreePort()
        {
            // Port 0 lets the system choose an unused loopback port; the listener is stopped so
            // the port can be handed to another listener.
            TcpListener _Listener = new TcpListener(IPAddress.Loopback, 0);
            _Listener.Start();
            int _Port = ((IPEndPoint)_Listener.LocalEndpoint).Port;
            _Listener.Stop();
            return _Port;
        }

        private static void Run(String Program, String Arguments)
        {
            Process.Start(new ProcessStartInfo(Program, Arguments) { UseShellExecute = false, RedirectStandardOutput = true }).WaitForExit();
        }

        /// <summary>
        /// Runs the Updater's window with the given arguments, answers its message boxes in turn,
        /// and returns their texts once the window has closed, or after Seconds.
        /// </summary>
        private static List<String> RunUpdater(String[] Arguments, DialogResult[] Answers, int Seconds = 30, Action<Updater.frmMain> WhileOpen = null)
        {
            List<String> _Messages = new List<String>();
            Ui.Run(() =>
            {
                Updater.frmMain _Form = new Updater.frmMain(Arguments);
                // Every answer is queued before Show, so a box raised while the form loads is
                // still caught.
                for (int _Turn = 0; _Turn < Answers.Length; _Turn++) AnswerInTurn(_Messages, Answers[_Turn], _Turn);
                _Form.Show();
                // A window answered No stays open; otherwise it closes itself at the end.
                int _Expected = WhileOpen == null ? Answers.Length : 1;
                // Without WhileOpen, Answers {Yes, Yes} gives _Expected 2, and since Answers[1] is
                // Yes only disposal ends the wait. With WhileOpen, _Expected is 1, so Answers {No,
                // No} ends it after the first box and the second turn waits for WhileOpen. With no
                // answers, _Expected is 0 and only disposal or the timeout ends it.
                Ui.WaitUntil(() => _Form.IsDisposed || (_Expected > 0 && _Messages.Count == _Expected && Answers[_Expected - 1] == DialogResult.No), Seconds * 1000);
                if (WhileOpen != null && !_Form.IsDisposed) WhileOpen(_Form);
                if (!_Form.IsDisposed) _Form.Close();
                // Late status updates of the closed form throw InvalidOperationException; Drain
                // swallows them here so they do not reach the next test.
                Ui.Drain(1000);
            });
            return _Messages;
        }

        private static void AnswerInTurn(List<String> Messages, DialogResult Answer, int Turn)
        {
            // The Count == Turn test keeps turn 1 from taking the first box: until turn 0 has
            // added its text, Count is 0 and only turn 0 matches.
            Ui.Answer(_F => _F.GetType().Name == "MessageBoxForm" && Messages.Count == Turn, _F =>
            {
                Messages.Add(Ui.Get<String>(_F, "msgbox_text"));
                _F.DialogResult = Answer;
            });
        }

        [Fact]
        public void FindsDownloadsAndInstallsANewerVersion()
        {
            using (UpdateServer _Server = new UpdateServer("R7", "2.1.0"))
            {
                String _Folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "Updater", "Updates", "R7");
                String _Running = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"), App);
                Directory.CreateDirectory(Path.GetDirectoryName(_Running));
                // A copy of /bin/sleep running for 60 s gives a process with the program's name.
                // _App.WaitForExit(5000) later shows that the install ended it well before its 60
                // s ran out.
                File.Copy("/bin/sleep", _Running);
                Process _App = Process.Start(_Running, "60");

                // The server offers 2.1.0 and the caller reports 2.0.9. The first Yes accepts the
                // update and the second Yes goes on after the download check.
                List<String> _Messages = RunUpdater(new[] { _Server.Url, App, "2.0.9", "Normal" }, new[] { DialogResult.Yes, DialogResult.Yes });
                Assert.Contains("Update found", _Messages[0]);
                Assert.Contains("Latest version: 2.1.0.", _Messages[0]);
                Assert.Contains("New version downloaded and verified", _Messages[1]);
                Assert.True(Ui.WaitUntil(() => File.Exists(Path.Combine(_Folder, "installed.txt")), 10000));
                Assert.True(File.Exists(Path.Combine(_Folder, App + ".")));
                Assert.True(_App.WaitForExit(5000));
            }
        }

        [Fact]
        public void EndsTheProgramAfterAnUpdateFromTheWindow()
        {
            using (UpdateServer _Server = new UpdateServer("R9", "2.1.0"))
            {
                // As in Main: a Silent start checks with the window up, and Yes, Yes ends Run.
                List<String> _Messages = new List<String>();
                // Stays true unless the 30 s limit fires, so the assert shows that the form ended
                // Application.Run itself.
                Boolean _Ended = true;
                Ui.Run(() =>
                {
                    Updater.frmMain _Form = new Updater.frmMain(new[] { _Server.Url, App, "2.0", "Silent" });
                    AnswerInTurn(_Messages, DialogResult.Yes, 0);
                    AnswerInTurn(_Messages, DialogResult.Yes, 1);
                    // A Run left running is ended after 30 s, through a quit that needs no main form.
                    ApplicationContext _Context = new ApplicationContext(_Form);
                    System.Windows.Forms.Timer _Limit = new System.Windows.Forms.Timer() { Interval = 30000 };
                    _Limit.Tick += (_s, _e) => { _Ended = false; _Limit.Dispose(); _Context.MainForm = null; Application.ExitThread(); };
                    _Limit.Start();
                    // Returns when the context's main form closes, or when the limit calls
                    // ExitThread.
                    Application.Run(_Context);
                    // Stops the limit when the form ended first, so it cannot fire during a later
                    // test.
                    _Limit.Dispose();
                });
                Assert.Contains("New version downloaded and verified", _Messages[1]);
                Assert.True(_Ended);
            }
        }

        [Fact]
        public void RefusesAPackageWithAWrongMd5()
        {
            using (UpdateServer _Server = new UpdateServer("R8", "3.0", "0123456789abcdef0123456789abcdef"))
            {
                List<String> _Messages = RunUpdater(new[] { _Server.Url, App, "2.0", "Silent" }, new[] { DialogResult.Yes, DialogResult.OK });
                Assert.Contains("Update found", _Messages[0]);
                Assert.Contains("Unable to verify and extract update package", _Messages[1]);
            }
        }

        [Fact]
        public void ReportsNoUpdateOrNoServerUnlessSilent()
        {
            using (UpdateServer _Server = new UpdateServer("R7", "2.0.0"))
            {
                // Single also asserts that exactly one box was shown when server and caller both
                // have 2.0.0.
                Assert.Contains("There are no updates available", RunUpdater(new[] { _Server.Url, App, "2.0.0", "Normal" }, new[] { DialogResult.OK }).Single());
                Assert.Empty(RunUpdater(new[] { _Server.Url, App, "2.0.0", "Silent" }, new DialogResult[0]));

                // An index sent in chunks, without a length, is read as well.
                String _Chunked = String.Format("http://127.0.0.1:{0}/", FreePort());
                // Serves the first request only, with chunked transfer and so without a
                // Content-Length. Its one index line names 2.0.0, the caller's own version, so "no
                // updates" is the expected answer.
                HttpListener _Listener = new HttpListener();
                _Listener.Prefixes.Add(_Chunked);
                _Listener.Start();
                _Listener.BeginGetContext(_Result =>
                {
                    HttpListenerResponse _Response = _Listener.EndGetContext(_Result).Response;
                    _Response.SendChunked = true;
                    byte[] _Index = System.Text.Encoding.ASCII.GetBytes(App + "_R7_LINUX_2.0.0.zip 0123\n");
                    _Response.OutputStream.Write(_Index, 0, _Index.Length);
                    _Response.Close();
                }, null);
                Assert.Contains("There are no updates available", RunUpdater(new[] { _Chunked, App, "2.0.0", "Normal" }, new[] { DialogResult.OK }).Single());
                _Listener.Close();
            }
            using (UpdateServer _Server = new UpdateServer("R7", "2.0.0"))
            {
                String _Gone = _Server.Url;
                // The server is stopped, so its URL now points at a port with nothing behind it.
                _Server.Dispose();
                Assert.Contains("Unable to check for updates", RunUpdater(new[] { _Gone, App, "1.0", "Normal" }, new[] { DialogResult.OK }).Single());
                Assert.Empty(RunUpdater(new[] { _Gone, App, "1.0", "Silent" }, new DialogResult[0]));
            }
        }

        [Fact]
        public void CheckButtonChecksAgain()
        {
            using (UpdateServer _Server = new UpdateServer("R7", "2.1.0"))
            {
                // The Silent start finds 2.1.0 and the first No leaves the window open. WhileOpen
                // then clicks the check button, and its second "Update found" box is answered No
                // by turn 1.
                List<String> _Messages = RunUpdater(new[] { _Server.Url, App, "2.0", "Silent" }, new[] { DialogResult.No, DialogResult.No }, 30,
                    _Form => Ui.Click(_Form, "btnCheckForUpdate_Click"));
                Assert.Equal(2, _Messages.Count(_M => _M.Contains("Update found")));
            }
        }

        [Fact]
        public void EndsQuietlyWithFewerThanFourArguments()
        {
            // Passes only two arguments to the built Updater.exe. The test then expects exit code
            // 0 within 20 s and no "Exception" on standard error.
            Process _Updater = Process.Start(new ProcessStartInfo("mono", "\"" + Path.Combine(Instrument.Root, "002_Updater", "bin", "Debug", "net48", "Updater.exe") + "\" http://127.0.0.1:1/ Terminal")
            { UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardError = true });
            // ReadToEnd blocks until the child closes standard error, so the error text is
            // complete before the exit is checked.
            String _Errors = _Updater.StandardError.ReadToEnd();
            Assert.True(_Updater.WaitForExit(20000));
            Assert.Equal(0, _Updater.ExitCode);
            Assert.DoesNotContain("Exception", _Errors);
        }
    }
}
