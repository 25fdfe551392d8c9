/*
 * Runs an updater window driven by four command-line arguments: update server base address,
 * application name, installed version and a silent flag. One BackgroundWorker carries three stages
 * in turn: "Check" reads the server's index file, "Download" fetches the package into a
 * per-release folder under the user's application data, and "Prepare" checks its MD5 and unzips
 * it. Each stage's RunWorkerCompleted handler starts the next stage, so the chain continues only
 * while each step succeeds. Arguments, progress and results travel as object arrays whose first
 * element names the stage. Each non-silent stage gets its own progress dialog, which the
 * completion handler closes.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using System.IO;
using System.IO.Compression;
using System.Security.Cryptography;
using System.Net;
using System.Threading;
using System.Net.Cache;
using Terminal;

namespace Updater
{
    public partial class frmMain : Form
    {
        #region Fields

        /// <summary>
        /// Joined to file names by plain concatenation, so it must end with the separator the
        /// server expects, such as a trailing slash.
        /// </summary>
        private string _SoftwareUpdateServer;
        private string _ApplicationName;
        /// <summary>
        /// Parsed once in the constructor; the version read from the index file is compared against
        /// it.
        /// </summary>
        private Version _CurrentVersion;
        /// <summary>
        /// Applies only to the check started on Load; the button always runs a visible check.
        /// </summary>
        private bool _Silent;
        /// <summary>
        /// Replaced by a new dialog before each visible stage and closed when that stage completes;
        /// it stays null during a silent check.
        /// </summary>
        private frmAsync _FrmAsync;

        #endregion

        #region Constructors

        /// <summary>
        /// Expects at least four arguments; with fewer, the form closes and the application exits,
        /// and the fields are left unset.
        /// </summary>
        public frmMain(string[] args)
        {
            InitializeComponent();

            if (args == null || (args != null && args.Length < 4))
            {
                Close();
                Application.Exit();

                return;
            }

            _SoftwareUpdateServer = args[0];
            _ApplicationName = args[1];
            // Version throws on text it cannot parse, so a malformed third argument stops
            // construction.
            _CurrentVersion = new Version(args[2]);
            // The comparison ignores case, so "silent" or "SILENT" also count; any other text
            // means a visible check.
            _Silent = (string.Compare(args[3], "Silent", true) == 0);
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Only a Unix platform ID needs a closer look: it is reported as Mac when all four macOS
        /// top-level folders exist, otherwise as Linux. A MacOSX ID maps straight to Mac, and any
        /// other ID falls back to Windows.
        /// </summary>
        private Platform GetPlatform()
        {
            Platform Platform = Platform.Windows;

            System.PlatformID Platfm = System.Environment.OSVersion.Platform;

            if (Platfm == System.PlatformID.Unix)
            {
                if (Directory.Exists("/Applications")
                        && Directory.Exists("/System")
                        && Directory.Exists("/Users")
                        && Directory.Exists("/Volumes"))
                {
                    Platform = Platform.Mac;
                }
                else
                {
                    Platform = Platform.Linux;
                }
            }
            else if (Platfm == System.PlatformID.MacOSX)
            {
                Platform = Platform.Mac;
            }

            return Platform;
        }

        /// <summary>
        /// Returns false for any failure, such as a missing file, rather than throwing.
        /// </summary>
        private bool VerifyMD5(string _FilePath, string _Hash)
        {
            bool Value = true;

            try
            {
                string MD5 = null;

                using (System.Security.Cryptography.MD5 hasher = System.Security.Cryptography.MD5.Create())
                {
                    using (Stream stream = File.OpenRead(_FilePath))
                    {
                        // Produces 32 lowercase hex digits with the dashes removed. The comparison
                        // below is case-sensitive, so the expected hash must also be lowercase.
                        MD5 = BitConverter.ToString(hasher.ComputeHash(stream)).Replace("-", "").ToLower();
                    }
                }

                Value = (String.Compare(MD5, _Hash) == 0);
            }
            catch (Exception)
            {
                Value = false;
            }

            return Value;
        }

        /// <summary>
        /// Divides by 1024 until the value drops below 1024 or the GB suffix is reached, keeping at
        /// most one decimal. For example, 1536 becomes "1.5KB", 1024 becomes "1KB", and 5,000,000
        /// becomes "4.8MB". Sizes beyond the GB range stay in GB, so 2 TiB prints as "2048GB".
        /// </summary>
        private string GetLenghtString(long _Length)
        {
            string[] Sizes = { "B", "KB", "MB", "GB" };

            double Len = _Length;
            long Indx = 0;

            // Magnitudes
            while (Len >= 1024 && Indx + 1 < Sizes.Length)
            {
                Indx++;
                Len = Len / 1024;
            }

            // Return the size with suffix
            return string.Format("{0:0.#}{1}", Len, Sizes[Indx]);
        }

        #endregion

        #region Events

        private void frmMain_Load(object sender, EventArgs e)
        {
            Check(_Silent);
        }

        private void btnCheckForUpdate_Click(object sender, EventArgs e)
        {
            Check(false);
        }

        /// <summary>
        /// The worker starts before ShowDialog blocks, and the dialog's modal loop delivers
        /// progress reports until the completion handler closes it. A silent check opens no dialog
        /// and reports no progress.
        /// </summary>
        private void Check(bool Silent)
        {
            if (!Silent)
            {
                _FrmAsync = new frmAsync("Software update", "", false);

                bgwSoftwareUpdate.RunWorkerAsync(new object[] { "Check", "Normal" });

                _FrmAsync.ShowDialog();
            }
            else
            {
                bgwSoftwareUpdate.RunWorkerAsync(new object[] { "Check", "Silent" });
            }
        }

        #endregion

        private void bgwSoftwareUpdate_DoWork(object sender, DoWorkEventArgs e)
        {
            #region Check for Update

            // Element 0 of the argument array names the stage. The other elements depend on the
            // stage: the mode for Check; release, file name and hash for Download; file path and
            // hash for Prepare.
            string Evt = (string)((object[])e.Argument)[0];

            if (string.Compare(Evt, "Check") == 0)
            {
                bool Silent = (string.Compare((string)((object[])e.Argument)[1], "Silent", true) == 0);

                if (!Silent)
                {
                    bgwSoftwareUpdate.ReportProgress(1, new object[] { "Check", "Checking for update" });
                }

                bool Success = true;
                string SoftwareVersionData = null;
                Platform Platform = GetPlatform();

                string filePlatform;
                switch (Platform)
                {
                    case Platform.Mac:
                        filePlatform = "_MAC";
                        break;
                    case Platform.Windows:
                        filePlatform = "";
                        break;
                    case Platform.Linux:
                        filePlatform = "_LINUX";
                        break;
                    default:
                        filePlatform = "";
                        break;
                }

                // For example, an application "Foo" on Linux requests
                // "Foo_Index_LINUX.txt?NoCache=<random hex>"; Windows uses no suffix. The random
                // query value, the cache policy and the two headers all keep proxies and local
                // caches from serving an old index.
                WebRequest Request = WebRequest.Create(_SoftwareUpdateServer + string.Format("{0}_Index{1}.txt?NoCache={2}", _ApplicationName, filePlatform, Guid.NewGuid().ToString("N")));
                Request.CachePolicy = new HttpRequestCachePolicy(HttpRequestCacheLevel.NoCacheNoStore);
                Request.Headers.Add("pragma", "no-cache");
                Request.Headers.Add("cache-control", "no-cache");

                try
                {
                    using (WebResponse resp = Request.GetResponse())
                    {
                        using (Stream str = resp.GetResponseStream())
                        {
                            // An answer without a length (sent in chunks) is read to its end.
                            MemoryStream Whole = new MemoryStream();
                            if (resp.ContentLength < 0) str.CopyTo(Whole);
                            // When the length is known, the buffer is filled by the loop below,
                            // which keeps reading until the buffer is full or the stream ends
                            // early. When the length is unknown, the buffer is the full copy, and
                            // the loop exits at once because the stream is already read to its
                            // end.
                            byte[] Buffer = (resp.ContentLength < 0) ? Whole.ToArray() : new byte[resp.ContentLength];

                            int Offset = 0;
                            int Read;
                            while (Offset < Buffer.Length && (Read = str.Read(Buffer, Offset, Buffer.Length - Offset)) > 0)
                            {
                                Offset += Read;
                            }
                            str.Flush();

                            SoftwareVersionData = Encoding.ASCII.GetString(Buffer);
                        }

                        resp.Close();
                    }

                    Request.Abort();
                }
                catch (WebException)
                {
                    // Only a WebException marks the check as failed.
                    Success = false;
                }

                if (Success)
                {
                    // Only the first non-empty line counts, in the form "<package file name>
                    // <md5>". Environment.NewLine is "\n" on Unix, so a line from a file with CRLF
                    // endings can keep a trailing "\r"; Trim on the hash token below strips it.
                    string[] SoftwareVersionFile = SoftwareVersionData.Split(Environment.NewLine.ToCharArray(), StringSplitOptions.RemoveEmptyEntries);
                    string[] UpdateInformation = SoftwareVersionFile[0].Split(" ".ToCharArray(), StringSplitOptions.RemoveEmptyEntries);
                    // The package name is split on underscores after its last extension is
                    // removed. For example, "Foo_5_Setup_1.2.0.zip" gives Foo, 5, Setup, 1.2.0:
                    // element 1 is the release and element 3 the version. The name needs an
                    // extension, or the last dot segment of the version would be taken as one.
                    string[] UpdateDetails = Path.GetFileNameWithoutExtension(UpdateInformation[0]).Split("_".ToCharArray(), StringSplitOptions.RemoveEmptyEntries);

                    // The result holds, in order: stage, success, silent, version, release,
                    // package file name and hash. The completion handler reads it by these
                    // positions.
                    e.Result = new object[] { "Check", Success, Silent, UpdateDetails[3], UpdateDetails[1], UpdateInformation[0], UpdateInformation[1].Trim() };
                }
                else
                {
                    e.Result = new object[] { "Check", Success, Silent };
                }
            }
            #endregion

            #region Download

            else if (string.Compare(Evt, "Download") == 0)
            {
                // The -1 sizes make the dialog show an indeterminate "Downloading update..." until
                // real byte counts arrive.
                bgwSoftwareUpdate.ReportProgress(1, new object[] { "Download", (long)-1, (long)-1 });

                bool _Success = true;

                string Release = (string)((object[])e.Argument)[1];
                string _FileName = (string)((object[])e.Argument)[2];
                string _MD5 = (string)((object[])e.Argument)[3];

                string _Url = _SoftwareUpdateServer + string.Format("{0}?NoCache={1}", _FileName, Guid.NewGuid().ToString("N"));

                WebClient _Client = new WebClient();

                bool _DownloadDone = false;

                int _Timeout = 60000;

                // Shared by the progress throttle and the timeout loop. Because each progress
                // report resets it, the 60-second timeout counts from the last report, not from
                // the start of the download.
                DateTime _Elapsed = DateTime.Now;

                // assign a handler for the DownloadProgressChanged event
                _Client.DownloadProgressChanged += new DownloadProgressChangedEventHandler((_s, _e) =>
                {
                    // display the progress
                    if (!_DownloadDone)
                    {
                        // Limits progress reports to at most one per second.
                        if (DateTime.Now.Subtract(_Elapsed).TotalMilliseconds > 1000)
                        {
                            bgwSoftwareUpdate.ReportProgress(1, new object[] { "Download", _e.BytesReceived, _e.TotalBytesToReceive });

                            _Elapsed = DateTime.Now;
                        }
                    }
                });

                // assign a handler for the DownloadFileCompleted event
                _Client.DownloadFileCompleted += new AsyncCompletedEventHandler((_s, _e) =>
                {
                    // Runs on another thread; the polling loop below watches this captured flag.
                    _DownloadDone = true;

                    if (_e.Error != null)
                    {
                        _Success = false;
                    }
                });

                string _FilePath = null;

                try
                {
                    // Each release gets its own folder, which is emptied by deleting and
                    // recreating it. This leaves the later extraction with no leftover files to
                    // collide with.
                    string FolderPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), Application.ProductName, "Updates", Release);

                    if (Directory.Exists(FolderPath))
                    {
                        Directory.Delete(FolderPath, true);
                    }

                    Thread.Sleep(1000);

                    Directory.CreateDirectory(FolderPath);

                    _FilePath = Path.Combine(FolderPath, string.Format("Release.upd"));

                    _Client.DownloadFileAsync(new Uri(_Url), _FilePath);
                }
                catch (WebException)
                {
                    _DownloadDone = true;
                    _Success = false;
                }

                // Polls every 200 ms until the completion handler sets the flag or 60 seconds pass
                // with no progress report.
                while (!_DownloadDone && DateTime.Now.Subtract(_Elapsed).TotalMilliseconds < _Timeout)
                {
                    Thread.Sleep(200);
                }

                // A download that stalled past the timeout is stopped and counts as failed.
                if (!_DownloadDone)
                {
                    _Client.CancelAsync();
                    _Success = false;
                }

                // The path is null when setup failed before it was assigned, and the completion
                // handler treats a null or empty path as a failed download.
                e.Result = new object[] { "Download", _Success, _FilePath, _MD5 };
            }
            #endregion

            #region Prepare

            else if (string.Compare(Evt, "Prepare") == 0)
            {
                bool _Success = true;

                bgwSoftwareUpdate.ReportProgress(1, new object[] { "Prepare", "Verifying download" });

                string _FilePath = (string)((object[])e.Argument)[1];
                string _MD5 = (string)((object[])e.Argument)[2];
                string _FolderPath = null;

                // A wrong or missing hash skips extraction and reports failure.
                _Success = VerifyMD5(_FilePath, _MD5);

                if (_Success)
                {
                    bgwSoftwareUpdate.ReportProgress(1, new object[] { "Prepare", "Extracting Update" });

                    try
                    {
                        _FolderPath = Path.GetDirectoryName(_FilePath);

                        // Extracts next to the package, into the release folder. The package
                        // itself is then deleted, so only the extracted files remain there.
                        ZipFile.ExtractToDirectory(_FilePath, _FolderPath);

                        Thread.Sleep(1000);

                        File.Delete(_FilePath);
                    }
                    catch (Exception)
                    {
                        _Success = false;
                    }
                }

                // The folder path stays null when verification fails.
                e.Result = new object[] { "Prepare", _Success, _FolderPath };
            }
            #endregion
        }

        private void bgwSoftwareUpdate_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            string Evt = (string)((object[])e.UserState)[0];

            // Every report first resets the dialog to an indeterminate, non-cancellable state.
            // Only a download report with known sizes switches it to a percentage bar that can be
            // cancelled.
            _FrmAsync.AutoProgress = true;
            _FrmAsync.AllowCancel = false;

            #region Check for Update

            if (string.Compare(Evt, "Check") == 0)
            {
                string Message = (string)((object[])e.UserState)[1];

                _FrmAsync.Description = Message;
            }
            #endregion

            #region Download

            else if (string.Compare(Evt, "Download") == 0)
            {
                long BytesReceived = (long)((object[])e.UserState)[1];
                long TotalBytesToReceive = (long)((object[])e.UserState)[2];

                // Without a known size (-1) no percentage can be shown.
                if (BytesReceived == -1 || TotalBytesToReceive <= 0)
                {
                    _FrmAsync.Description = "Downloading update...";
                }
                else
                {
                    _FrmAsync.AutoProgress = false;
                    _FrmAsync.AllowCancel = true;

                    // Rounded down. For example, 1,572,864 of 10,485,760 bytes gives 15, shown as
                    // "Downloading 1.5MB of 10MB. [15.0%]".
                    int Percentage = Convert.ToInt32(Math.Floor((double)BytesReceived / TotalBytesToReceive * 100));

                    _FrmAsync.Description = string.Format("Downloading {0} of {1}. [{2:0.0}%]", GetLenghtString(BytesReceived), GetLenghtString(TotalBytesToReceive), Percentage);
                    _FrmAsync.Progress = Percentage;
                }
            }
            #endregion

            #region Prepare

            else if (string.Compare(Evt, "Prepare") == 0)
            {
                string Message = (string)((object[])e.UserState)[1];

                _FrmAsync.Description = Message;
            }
            #endregion
        }

        private void bgwSoftwareUpdate_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // The worker is no longer busy when this handler runs, so the next stage can be
            // started from here. Closing the current dialog first ends its ShowDialog.
            string Evt = (string)((object[])e.Result)[0];

            if (_FrmAsync != null)
            {
                _FrmAsync.Close();
            }

            #region Check for Update

            if (string.Compare(Evt, "Check") == 0)
            {
                bool Success = (bool)((object[])e.Result)[1];
                bool Silent = (bool)((object[])e.Result)[2];

                if (Success)
                {
                    string AvailableVersionString = (string)((object[])e.Result)[3];
                    string Release = (string)((object[])e.Result)[4];
                    string FileName = (string)((object[])e.Result)[5];
                    string MD5 = (string)((object[])e.Result)[6];

                    // Compare versions
                    Version CurrentVersion = _CurrentVersion;
                    // Versions compare by number, not text. For example, 1.10.0 is newer than
                    // 1.2.0, and "1.2.0" counts as newer than an installed "1.2" because an unset
                    // build number compares lower.
                    Version AvailableVersion = new Version(AvailableVersionString);

                    // When a newer version exists, the question is asked even in silent mode. The
                    // silent flag only hides the "no updates" and "unable to check" messages.
                    if (AvailableVersion.CompareTo(CurrentVersion) > 0)
                    {
                        string Message = string.Format("Update found.\nInstalled version: {0}.\nLatest version: {1}.\n\nContinue with update?", CurrentVersion, AvailableVersion);

                        if (MessageBox.Show(this, Message, "Software update", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == System.Windows.Forms.DialogResult.Yes)
                        {
                            _FrmAsync = new frmAsync("Software update", "", false);

                            bgwSoftwareUpdate.RunWorkerAsync(new object[] { "Download", Release, FileName, MD5 });

                            _FrmAsync.ShowDialog();
                        }
                    }
                    else
                    {
                        if (!Silent)
                        {
                            string Message = string.Format("There are no updates available.\nInstalled version: {0}.", CurrentVersion);

                            MessageBox.Show(this, Message, "Software update", MessageBoxButtons.OK, MessageBoxIcon.Information);
                        }

                        CloseApplication();
                    }
                }
                else
                {
                    if (!Silent)
                    {
                        string Message = "Unable to check for updates.\nInternet access may be unavailable.";

                        MessageBox.Show(this, Message, "Software update", MessageBoxButtons.OK, MessageBoxIcon.Information);
                    }

                    CloseApplication();
                }
            }
            #endregion

            #region Download

            else if (string.Compare(Evt, "Download") == 0)
            {
                // Element 1 is the success flag, and elements 2 and 3 are the package path and the
                // hash handed on to Prepare.
                if ((bool)((object[])e.Result)[1])
                {
                    string FilePath = (string)((object[])e.Result)[2];
                    string MD5 = (string)((object[])e.Result)[3];

                    if (!string.IsNullOrEmpty(FilePath))
                    {
                        _FrmAsync = new frmAsync("Software update", "", false);

                        bgwSoftwareUpdate.RunWorkerAsync(new object[] { "Prepare", FilePath, MD5 });

                        _FrmAsync.ShowDialog();
                    }
                    else
                    {
                        string Message = "Unable to download update.\nInternet access may be unavailable.";

                        MessageBox.Show(this, Message, "Software update", MessageBoxButtons.OK, MessageBoxIcon.Information);

                        CloseApplication();
                    }
                }
                else
                {
                    string Message = "Unable to download update.\nInternet access may be unavailable.";

                    MessageBox.Show(this, Message, "Software update", MessageBoxButtons.OK, MessageBoxIcon.Information);

                    CloseApplication();
                }
            }

            #endregion

            #region Prepare

            else if (string.Compare(Evt, "Prepare") == 0)
            {
                if ((bool)((object[])e.Result)[1])
                {
                    string FolderPath = (string)((object[])e.Result)[2];

                    if (!string.IsNullOrEmpty(FolderPath))
                    {
                        // Nothing runs unless the user agrees here.
                        if (MessageBox.Show(this, string.Format("New version downloaded and verified.\n{0} needs to shut down to start the update.\nContinue?", _ApplicationName), "Software update", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == System.Windows.Forms.DialogResult.Yes)
                        {
                            Platform Platform = GetPlatform();

                            string fileExt;
                            switch (Platform)
                            {
                                case Platform.Mac:
                                    fileExt = "dmg";
                                    break;
                                case Platform.Windows:
                                    fileExt = "msi";
                                    break;
                                case Platform.Linux:
                                    fileExt = "";
                                    break;
                                default:
                                    fileExt = "";
                                    break;
                            }

                            System.Diagnostics.Process Process = new System.Diagnostics.Process();
                            // Starts the installer named after the application with the platform's
                            // extension in the release folder, for example "Foo.msi" on Windows or
                            // "Foo.dmg" on Mac. On Linux the extension is empty.
                            Process.StartInfo = new System.Diagnostics.ProcessStartInfo(Path.Combine(FolderPath, _ApplicationName + "." + fileExt));
                            Process.Start();

                            Thread.Sleep(250);

                            // The installer starts first; after a 250 ms pause, the running
                            // application is ended and then this updater closes.
                            CloseMainApplication();
                            CloseApplication();
                        }
                    }
                }
                else
                {
                    string Message = "Unable to verify and extract update package.\nThe downloaded file may have been corrupted";

                    MessageBox.Show(this, Message, "Software update", MessageBoxButtons.OK, MessageBoxIcon.Information);

                    CloseApplication();
                }
            }
            else
            {
                // Reached by any result whose stage name matches none of the three stages.
                string Message = "Unable to verify and extract update package.\nThe downloaded file may have been corrupted";

                MessageBox.Show(this, Message, "Software update", MessageBoxButtons.OK, MessageBoxIcon.Information);

                CloseApplication();
            }

            #endregion
        }

        private void CloseApplication()
        {
            // Under Mono the quit that Close and Exit post ends only the innermost message loop, so a
            // timer closes the form from its own loop once no dialog around this call is open.
            System.Windows.Forms.Timer _CloseTimer = new System.Windows.Forms.Timer() { Interval = 100 };
            _CloseTimer.Tick += new EventHandler((_s, _e) =>
            {
                // Waits until no form is modal, including the dialog just closed by the completion
                // handler, which stays modal until its ShowDialog returns. The timer disposes
                // itself so it fires its close only once.
                if (!Application.OpenForms.Cast<Form>().Any(_Form => _Form.Modal))
                {
                    _CloseTimer.Dispose();
                    Close();
                    Application.Exit();
                }
            });
            _CloseTimer.Start();
        }

        private void CloseMainApplication()
        {
            // Matches processes by name, which excludes the file extension, so every running
            // process named exactly like the application is ended.
            foreach (System.Diagnostics.Process Process in System.Diagnostics.Process.GetProcessesByName(_ApplicationName))
            {
                Process.Kill();
            }
        }

        /// <summary>
        /// Windows is the first member, so it is also the default value of the type, matching the
        /// fallback in GetPlatform.
        /// </summary>
        public enum Platform { Windows, Linux, Mac }
    }
}
