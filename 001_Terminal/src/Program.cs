/*
 * Hosts a serial terminal window for an instrument. It opens a serial port from command-line
 * arguments or from a settings dialog, then hands that port to the terminal control and to a
 * device helper. It reads the terminal text to fill status-bar labels for port, baud rate, device
 * clock, configuration and serial number. Status refreshes are queued on one-shot UI timers after
 * actions that make the device print, and a half-second timer advances the shown clock from the
 * last parsed time. Firmware updates run on a background worker that reports to a modal progress
 * dialog, and capture buttons start, stop and open text captures.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using System.Text;
using System.Threading;
using System.IO.Ports;
using System.IO;
using System.Diagnostics;
using Terminal.Properties;
using System.ComponentModel;

namespace Terminal
{
    public partial class frmMain : Form
    {
        #region private Fields...
        /// <summary>
        /// Command-line arguments kept for the Load handler: index 0 is the version shown in the
        /// title, and indexes 1 and 2, when present, are the port name and the integer baud rate.
        /// </summary>
        private string[] args;
        /// <summary>
        /// The single port object shared by the terminal control, the device helper, the status bar
        /// and the settings dialog. It is reconfigured in place by Reset, not replaced.
        /// </summary>
        private SerialCommunication _Serial;
        private DeviceHelper _DeviceHelper;
        private frmSettings.Settings _Settings;
        private frmAsync _FrmAsync;
        /// <summary>
        /// Last admin password that was entered, offered again as the default the next time an
        /// update is started.
        /// </summary>
        private string _AdminPassword;
        /// <summary>
        /// Device time parsed from the terminal text. Together with _TimeCounter, which measures
        /// how long ago it was parsed, it lets the clock tick between reads.
        /// </summary>
        private DateTime? _DeviceLastTime;
        private Stopwatch _TimeCounter;
        /// <summary>
        /// Baud rate preselected in the upload-speed list. The user's choice is passed to the
        /// worker and is not stored back here.
        /// </summary>
        private SerialCommunication.BaudRates _DownloadBaudRate = SerialCommunication.BaudRates.n115200;
        #endregion
        public frmMain(string[] args)
        {
            this.args = args;
            InitializeComponent();
        }

        /// <summary>
        /// Runs Method once on the UI thread after Delay milliseconds: the tick handler disables
        /// the timer before calling Method, so it never fires twice. With 2000 the call happens
        /// about two seconds later.
        /// </summary>
        private void RunCodeWithDelay(Int32 Delay, Action Method)
        {
            System.Windows.Forms.Timer _Timer = new System.Windows.Forms.Timer() { Interval = Delay };
            _Timer.Tick += (_s, _e) =>
            {
                _Timer.Enabled = false;
                Method();
            };
            _Timer.Enabled = true;
        }

        private void UpdateStatusBar()
        {
            // BeginInvoke queues the work on the UI thread, so this can be called from worker
            // threads as well as from handlers.
            BeginInvoke((MethodInvoker)(() =>
            {
                lblCOMport.Text = _Serial.iPortName;
                lblBaudRate.Text = ((int)_Serial.iBaudRate).ToString();
                Boolean _Found;
                // The parsing below works on one copy of the terminal text. Each block uses the
                // last occurrence of its marker, so the newest device output wins.
                String _Buffer = txtTerminal.Text;

                //DateTime...
                _Found = false;
                String _ToFind = "Main Menu\r\n";
                if (_Buffer.Contains(_ToFind))
                {
                    try
                    {
                        String _DataString = _Buffer.Substring(_Buffer.LastIndexOf(_ToFind) + _ToFind.Length);
                        // After the last menu marker, skip past the first underline line, join the
                        // lines, keep 30 characters and split on spaces. Words w0..w4 become
                        // "w4-w1-w2 w3" for DateTime.Parse. Text shorter than 30 characters, or
                        // too few words, throws and is treated as not found.
                        String[] _DateTimeArray = _DataString.Substring(_DataString.IndexOf("___\r\n") + 5).Replace("\r\n", string.Empty).Trim().Substring(0,30).Trim().Split(" ".ToCharArray(), StringSplitOptions.RemoveEmptyEntries);
                        // Two seconds are added to the parsed time.
                        DateTime _DateTime = DateTime.Parse(String.Format("{0}-{1}-{2} {3}", _DateTimeArray[4], _DateTimeArray[1], _DateTimeArray[2], _DateTimeArray[3])).AddSeconds(2);
                        lblDate.Text = _DateTime.ToString("MMM/d/yyyy");
                        lblTime.Text = _DateTime.ToString("HH:mm:ss");
                        _DeviceLastTime = _DateTime;
                        // Restarting the stopwatch anchors the ticking clock to the moment this
                        // time was read.
                        _TimeCounter = new Stopwatch();
                        _TimeCounter.Restart();
                        _Found = true;
                    }
                    catch (Exception) { _Found = false; }
                }
                // When nothing is parsed, a label that already shows a value keeps it. Only an
                // empty or "N/A" label is reset, and in that case the clock stops.
                if (!_Found)
                {
                    if ((String.Compare(lblDate.Text, "N/A") == 0) || String.IsNullOrEmpty(lblDate.Text))
                    {
                        lblDate.Text = "N/A";
                        lblTime.Text = "N/A";
                        _TimeCounter = null;
                    }
                }

                //Configuration...
                _Found = false;
                String _ToFind2 = "___________\r\nConfig";
                if (_Buffer.Contains(_ToFind2))
                {
                    try
                    {
                        String _DataString = _Buffer.Substring(_Buffer.LastIndexOf(_ToFind2) + _ToFind2.Length);
                        // Takes the text after the first ": " that follows the marker, up to the
                        // next space. For example "Config: ABC x" gives "ABC". If there is no
                        // space, Substring throws and the label is left as it was.
                        _DataString = _DataString.Substring(_DataString.IndexOf(": ") + 2);
                        _DataString = _DataString.Substring(0, _DataString.IndexOf(" "));
                        lblConfiguration.Text = _DataString;
                        _Found = true;
                    }
                    catch (Exception) { _Found = false; }
                }
                if (!_Found)
                {
                    if ((String.Compare(lblConfiguration.Text, "N/A") == 0) || String.IsNullOrEmpty(lblConfiguration.Text))
                    {
                        lblConfiguration.Text = "N/A";
                    }
                }

                //Serial Number...
                _Found = false;
                String _ToFind3 = "RentaTor Research Laboratories";
                if (_Buffer.Contains(_ToFind3))
                {
                    try
                    {
                        String _DataString = _Buffer.Substring(_Buffer.LastIndexOf(_ToFind3) + _ToFind3.Length);
                        // Skips the rest of the banner line and the next line, so the third line
                        // holds the serial number.
                        _DataString = _DataString.Substring(_DataString.IndexOf("\r\n") + 2);
                        _DataString = _DataString.Substring(_DataString.IndexOf("\r\n") + 2);
                        _DataString = _DataString.Substring(0, _DataString.IndexOf("\r\n")).Replace("S/N:", string.Empty).Trim();
                        // Values of 20 characters or more are rejected, so a mis-parsed long line
                        // does not fill the label.
                        if (_DataString.Length < 20)
                        {
                            lblSerialNumber.Text = _DataString;
                            _Found = true;
                        }
                    }
                    catch (Exception) { _Found = false; }
                }
                if (!_Found)
                {
                    if ((String.Compare(lblSerialNumber.Text, "N/A") == 0) || String.IsNullOrEmpty(lblSerialNumber.Text))
                    {
                        lblSerialNumber.Text = "N/A";
                    }
                }
            }));
        }

        private void tmrTimeCounter_Tick(object sender, EventArgs e)
        {
            // Runs every 500 ms (designer interval). Image 0 is the connected icon and image 1 the
            // disconnected one.
            lblConnectionStatus.Image = imlConnectionStatus.Images[_Serial.IsOpen ? 0 : 1];
            lblConnectionStatus.ToolTipText = _Serial.IsOpen ? "Connected" : "Disconnected";
            if ((_TimeCounter != null) && _TimeCounter.IsRunning)
            {
                // The shown clock is the last parsed device time plus the time since it was
                // parsed. For example 10:00:00 read 90 s ago shows 10:01:30.
                DateTime _DateTime = _DeviceLastTime.Value.Add(_TimeCounter.Elapsed);
                lblDate.Text = _DateTime.ToString("MMM/d/yyyy");
                lblTime.Text = _DateTime.ToString("HH:mm:ss");
            }
        }

        private Boolean ShowSettings()
        {
            // ShowForm returns an array whose element 0 is the DialogResult and whose element 1 is
            // the edited settings. The settings are only read after OK.
            Object[] _Result = frmSettings.ShowForm(_Settings);
            DialogResult _DialogResult = (DialogResult)_Result[0];
            if (_DialogResult == DialogResult.OK)
            {
                _Settings = (frmSettings.Settings)_Result[1];
                // Reopens the port with the new parameters and keeps the current response delay
                // and line terminator.
                _Serial.Reset(_Settings.Com.PortName, (SerialCommunication.BaudRates)_Settings.Com.BaudRate,
                    (Parity)Enum.Parse(typeof(Parity), _Settings.Com.Parity, true), (SerialCommunication.DataBits)_Settings.Com.DataBits,
                    (StopBits)_Settings.Com.StopBits, _Serial.ResponseDelay, _Serial.LineFeed);
                RunCodeWithDelay(2000, () =>
                {
                    UpdateStatusBar();
                });
            }
            return _DialogResult == DialogResult.OK;
        }

        /// <summary>
        /// Closes the main window with a message when the port could not be opened. A null port is
        /// skipped.
        /// </summary>
        private void CheckPortConnection()
        {
            if (_Serial != null)
            {
                if (!_Serial.IsOpen)
                {
                    MessageBox.Show(this, "The selected COM port is busy.\nIt may be in use by another program", "Serial communication error", MessageBoxButtons.OK, MessageBoxIcon.Hand);
                    Close();
                }
            }
        }

        private void frmMain_Load(object sender, EventArgs e)
        {
            // args[0] is read unconditionally, so the program expects at least the version
            // argument.
            var Version=args[0];
            //Serial communication
            if (args.Length > 1)
            {
                var port = args[1];
                // The integer baud rate is cast directly to the enum, so for example "9600"
                // becomes the enum member with that value.
                var baud = (SerialCommunication.BaudRates)Convert.ToInt32(args[2]);
                // 8 data bits, no parity, one stop bit, a response delay of 20 and a carriage
                // return as the line terminator.
                _Serial = new SerialCommunication(
                                port,
                                baud,
                                Parity.None,
                                SerialCommunication.DataBits.n8,
                                StopBits.One,
                                20,
                                "\r");
                //Settings
                _Settings = new frmSettings.Settings(
                    new frmSettings.ComSettings(_Serial.iPortName, (Int32)_Serial.iBaudRate, _Serial.iParity.ToString(), (Int32)_Serial.iDataBits, (Int32)_Serial.iStopBits, "None", false, false),
                    new frmSettings.GeneralSettings(true)
                );
            }
            else
            {
                //Serial communication
                _Serial = new SerialCommunication(
                                "COM1",
                                SerialCommunication.BaudRates.n009600,
                                Parity.None,
                                SerialCommunication.DataBits.n8,
                                StopBits.One,
                                20,
                                "\r");
                //Settings
                _Settings = new frmSettings.Settings(
                    new frmSettings.ComSettings(_Serial.iPortName, (Int32)_Serial.iBaudRate, _Serial.iParity.ToString(), (Int32)_Serial.iDataBits, (Int32)_Serial.iStopBits, "None", false, false),
                    new frmSettings.GeneralSettings(true)
                );
                // Cancel leaves the port closed, so the connection check below shows the busy
                // message and closes the window. Closing here, before the message, would dispose
                // the form under Mono, and the message could not be shown.
                ShowSettings();
            }
            Text = String.Format("{0} - Terminal", Version);
            //Encoding
            _Serial.iEncoding = Encoding.GetEncoding(1250);

            //Terminal
            txtTerminal.Serial = _Serial;

            //Device Helper
            _DeviceHelper = new DeviceHelper(_Serial);

            //Coonection check
            CheckPortConnection();

            //SerialKeyPressed
            txtTerminal.SerialKeyPressed += TxtTerminal_SerialKeyPressed;

            //CaptureError
            txtTerminal.CaptureError += TxtTerminal_CaptureError;

            //Check status
            txtTerminal.SendCommand(String.Empty, true);
            RunCodeWithDelay(2000, () =>
            {
                UpdateStatusBar();
            });
        }

        private void TxtTerminal_CaptureError(object sender, TerminalControl.CaptureErrorEventArgs e)
        {
            // From now on the capture tooltip points at the file that replaced the unavailable
            // one.
            lblCaptureStatus.ToolTipText = String.Format("{0}", e.RestoredPath);
            String _Message = String.Format("The path to capture file: \"{0}\" is unavailable. A new capture file was automatically created with the entire session content and saved to: \"{1}\"", e.OriginalPath, e.RestoredPath);
            MessageBox.Show(this, _Message, "Capture File Error", MessageBoxButtons.OK, MessageBoxIcon.Warning);
        }
        private void TxtTerminal_SerialKeyPressed(object sender, TerminalControl.SerialKeyPressEventArgs e)
        {
            // Enter and Ctrl+C can make the device print menus, so the status bar is parsed again
            // after the device has had two seconds to reply.
            if (e.ControlC || e.Enter)
            {
                RunCodeWithDelay(2000, () =>
                {
                    UpdateStatusBar();
                });
            }
        }
        private void frmMain_FormClosing(object sender, FormClosingEventArgs e)
        {
            if (_Serial != null)
            {
                if (_Serial.IsOpen) { _Serial.Close(); }
            }
        }
        private void btnSettings_Click(object sender, EventArgs e)
        {
            ShowSettings();
        }
        private void btnWakeup_Click(object sender, EventArgs e)
        {
            // Waking the device runs on its own thread so the window stays responsive. The status
            // bar is read after three seconds.
            Thread _Thread = new Thread(() =>
            {
                _DeviceHelper.WakeUp_Fast();
            });
            _Thread.Start();
            RunCodeWithDelay(3000, UpdateStatusBar);
        }
        private void btnCopy_Click(object sender, EventArgs e)
        {
            // Copies the selection if there is one, otherwise the whole terminal text.
            ControlHelper.SendToClipboard(txtTerminal.SelectionLength > 0 ? txtTerminal.SelectedText : txtTerminal.Text);
        }
        private void btnPaste_Click(object sender, EventArgs e)
        {
            txtTerminal.PrintMessage(ControlHelper.GetFromClipBoard());
        }
        private void btnPasteDate_Click(object sender, EventArgs e)
        {
            if (!frmDateTime.HasInstance)
            {
                // The handler is attached to the static DateTimePasted event only while no date
                // form instance exists. Each pasted value is sent as a command in MM/dd/yyyy
                // HH:mm:ss form.
                frmDateTime.DateTimePasted += (_s, _e) => 
                {
                    txtTerminal.SendCommand(_e.Value.ToString("MM/dd/yyyy HH:mm:ss"), true);
                };
            }
            frmDateTime.ShowForm(this);
        }
        private void btnUpdateFirmware_Click(object sender, EventArgs e)
        {
            StartUpdate();
        }
        private void StartUpdate()
        {
            String _AdminPassword = frmPassword.ShowForm("Please provide the admin password required to perform the firmware update.", "Firmware Update", this._AdminPassword);
            // An empty or cancelled password stops the update before any file is chosen.
            if (!String.IsNullOrEmpty(_AdminPassword))
            {
                this._AdminPassword = _AdminPassword;
                if (ofdUpdate.ShowDialog() == DialogResult.OK)
                {
                    // The check is on whether the extension contains "ahx". Other files ask for an
                    // upload speed, and .ahx files use a fixed 57600.
                    if (!Path.GetExtension(ofdUpdate.FileName).ToLower().Contains("ahx")) //.app, .run
                    {
                        List<frmChoices.Options.Items> _Choices = new List<frmChoices.Options.Items>();
                        // Lists every value of the BaudRates enum, showing its integer value and
                        // preselecting _DownloadBaudRate.
                        foreach (SerialCommunication.BaudRates _BaudRate in Enum.GetValues(typeof(SerialCommunication.BaudRates)))
                        {
                            _Choices.Add(new frmChoices.Options.Items()
                            {
                                Description = ((Int32)_BaudRate).ToString(),
                                Value = _BaudRate,
                                Selected = _BaudRate == _DownloadBaudRate
                            });
                        }
                        List<Object> _Selects = frmChoices.ShowForm(new frmChoices.Options()
                        {
                            Title = "Upload Speed",
                            Header = "Select the baud rate for the firmware update.",
                            Multiple = false,
                            ChoiceItems = _Choices,
                            DropDown = true
                        }, true, 248);
                        // A null result means the choice dialog was cancelled, and no update
                        // starts.
                        if (_Selects != null)
                        {
                            SerialCommunication.BaudRates _BaudRate = (SerialCommunication.BaudRates)_Selects[0];
                            _FrmAsync = new frmAsync("Firmware update", String.Empty, false);
                            _FrmAsync.Cancel += (_s, _e) => 
                            {
                                _DeviceHelper.CancelEvent();
                            };
                            // The array order (password, path, baud rate) must match the unpacking
                            // in bgwUpdate_DoWork. ShowDialog then blocks until RunWorkerCompleted
                            // closes the dialog.
                            bgwUpdate.RunWorkerAsync(new Object[] { _AdminPassword, ofdUpdate.FileName, _BaudRate });
                            _FrmAsync.ShowDialog();
                        }
                    }
                    else //.ahx
                    {
                        _FrmAsync = new frmAsync("Firmware update", String.Empty, false);
                        _FrmAsync.Cancel += (_s, _e) =>
                        {
                            _DeviceHelper.CancelEvent();
                        };
                        bgwUpdate.RunWorkerAsync(new Object[] { _AdminPassword, ofdUpdate.FileName, SerialCommunication.BaudRates.n057600 });
                        _FrmAsync.ShowDialog();
                    }
                }
            }
        }
        private void bgwUpdate_DoWork(object sender, DoWorkEventArgs e)
        {
            String _AdminPassword = (String)((Object[])e.Argument)[0];
            String _FilePath = (String)((Object[])e.Argument)[1];
            SerialCommunication.BaudRates _BaudRate = (SerialCommunication.BaudRates)((Object[])e.Argument)[2];
            Boolean _Success = true;
            Boolean _PicoDos = false;
            // Extension tests ignore case, so ".APP" counts as an app file.
            Boolean _IsApp = String.Compare(Path.GetExtension(_FilePath), ".app", true) == 0;
            // The configuration label is read here, on the worker thread. If it lacks "MMP", the
            // file name is checked next. A .app file clears the flag whatever the two checks
            // found.
            Boolean _IsMCC24MMPSys = lblConfiguration.Text.ToUpper().Contains("MMP");
            Boolean _IsCF2 = String.Compare(Path.GetExtension(_FilePath), ".ahx", true) == 0;
            if (!_IsMCC24MMPSys)
            {
                _IsMCC24MMPSys = Path.GetFileName(_FilePath).ToUpper().Contains("MMP");
            }
            if (_IsApp)
            {
                _IsMCC24MMPSys = false;
            }
            // Progress state is a two-element array: a flag, then either transfer data (true) or a
            // status message (false).
            bgwUpdate.ReportProgress(1, new Object[] { false, "Preparing update." });

            _DeviceHelper.WakeUp(3);
            if (_Success)
            {
                _Success = _DeviceHelper.EnterPicoDos(_AdminPassword, false);
                // Set even when entering fails, and cleared only after a successful upload. A
                // failure with this flag set is reported as a password problem.
                _PicoDos = true;
            }
            // The handler writes to the captured local _Success, so a transfer error fails the
            // steps below. It is removed after the upload, so a later update adds its own alone.
            EventHandler<DeviceHelper.DataTransferEventArgs> _UploadProgress = (_s, _e) =>
            {
                if (_e.Error)
                {
                    _Success = false;
                }
                else
                {
                    bgwUpdate.ReportProgress(1, new Object[] { true, _e });
                }
            };
            _DeviceHelper.UploadProgress += _UploadProgress;
            if (_Success)
            {
                // .ahx files go through UploadProgram_TT8 and every other extension through
                // UploadProgram_CF2.
                if (_IsCF2)
                {
                    _Success = _DeviceHelper.UploadProgram_TT8(_FilePath, _BaudRate);
                }
                else
                {
                    _Success = _DeviceHelper.UploadProgram_CF2(_FilePath, _BaudRate);
                }
            }
            _DeviceHelper.UploadProgress -= _UploadProgress;
            if (_Success)
            {
                _PicoDos = false;
            }
            if (_IsMCC24MMPSys)
            {
                if (_Success)
                {
                    bgwUpdate.ReportProgress(1, new Object[] { false, "Formatting and saving..." });
                    // Only for MMP systems, after a successful upload, with a 30000 timeout.
                    _Success = _DeviceHelper.SendS(DeviceHelper.States.Pico, 30000);
                }
            }
            // The order (success, PicoDos, app, MMP, .ahx) is read by index in
            // bgwUpdate_RunWorkerCompleted.
            e.Result = new Object[] { _Success, _PicoDos, _IsApp, _IsMCC24MMPSys, _IsCF2 };
        }
        private void bgwUpdate_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            Boolean _Feedback = (Boolean)((Object[])e.UserState)[0];
            // Status messages show automatic progress with cancel disabled. Transfer reports show
            // real progress and allow cancelling.
            _FrmAsync.AutoProgress = !_Feedback;
            _FrmAsync.AllowCancel = _Feedback;
            if (_Feedback)
            {
                DeviceHelper.DataTransferEventArgs _FeedBackArg = (DeviceHelper.DataTransferEventArgs)((Object[])e.UserState)[1];
                _FrmAsync.Description = String.Format("{0} of {1}. [{2:0}%]", _FeedBackArg.TransferedBytesString, _FeedBackArg.TotalBytesString, _FeedBackArg.PercentComplete);
                // For 42.7 percent the bar shows 42 (floor), while the text's {2:0} format rounds
                // to "43%".
                _FrmAsync.Progress = Convert.ToInt32(Math.Floor(_FeedBackArg.PercentComplete));
            }
            else
            {
                String _Message = (String)((Object[])e.UserState)[1];
                _FrmAsync.Description = _Message;
            }
        }
        private void bgwUpdate_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // A worker that failed with an error has no result, and is reported as an update that
            // could not start.
            Boolean _Success = e.Error == null && (Boolean)((Object[])e.Result)[0];
            Boolean _PicoDos = e.Error != null || (Boolean)((Object[])e.Result)[1];
            // Closing the modal dialog releases the ShowDialog call in StartUpdate.
            if (_FrmAsync != null)
            {
                _FrmAsync.Close();
            }
            // The nested delays refresh the status bar about 2.25 seconds after completion.
            RunCodeWithDelay(250, () =>
            {
                RunCodeWithDelay(2000, () =>
                {
                    UpdateStatusBar();
                });
            });
            if (_Success)
            {
                // These fields are read only on success, when the worker finished without error
                // and filled its result.
                Boolean _IsApp = (Boolean)((Object[])e.Result)[2];
                Boolean _IsMCC24MMPSys = (Boolean)((Object[])e.Result)[3];
                Boolean _IsCF2 = (Boolean)((Object[])e.Result)[4];
                // Files that are not .app or .ahx and not MMP, such as a plain .run file, count as
                // others.
                Boolean _IsOthers = !_IsCF2 && !_IsApp && !_IsMCC24MMPSys;
                String _Message = _IsApp ? "Update complete. The system will now restart." : 
                    _IsMCC24MMPSys ? "Update complete. The system will now restart.\nPlease remember to type Ctrl+C during the\nauto-deployment count down." : 
                    _IsCF2 ? "Update complete. The system will now restart." : _IsOthers ? "Update complete." : String.Empty;
                MessageBox.Show(this, _Message, "Firmware Update", MessageBoxButtons.OK, MessageBoxIcon.Information);
                // App and other files get SendG, and MMP systems get SendAutoExec. For .ahx files
                // only the message is shown.
                if (_IsApp || _IsOthers)
                {
                    _DeviceHelper.SendG();
                }
                else if (_IsMCC24MMPSys)
                {
                    _DeviceHelper.SendAutoExec();
                }
            }
            else
            {
                // A failure after a successful upload clears the PicoDos flag and shows no message
                // here.
                if (_PicoDos)
                {
                    String _Message = String.Format("{0}", "Unable to start update.\nPlease check the administrator password.");
                    MessageBox.Show(this, _Message, "Update incomplete", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                }
            }
            // Focus returns to the terminal after a short delay, once the message boxes and the
            // dialog have closed.
            RunCodeWithDelay(250, () =>
            {
                txtTerminal.Focus();
            });
        }

        private void btnCaptureStart_Click(object sender, EventArgs e)
        {
            Boolean _Cancel = false;
            // OverwritePrompt is off because an existing file is handled below with an append or
            // overwrite choice.
            SaveFileDialog _ObjSave = new SaveFileDialog()
            {
                Filter = "Text Files|*.txt",
                OverwritePrompt = false
            };
            if (_ObjSave.ShowDialog() == DialogResult.OK)
            {
                // UNC paths and drives that are not fixed trigger a warning, unless the terminal
                // has that warning turned off. Choice 1 or a cancelled dialog cancels the capture.
                if (txtTerminal.ShowCaptureFolderTypeWarning &&
                    (new Uri(_ObjSave.FileName).IsUnc || (new DriveInfo(Path.GetPathRoot(_ObjSave.FileName)).DriveType != DriveType.Fixed)))
                {
                    List<Object> _Choices = frmChoices.ShowForm(new frmChoices.Options()
                    {
                        Title = "File Location Warning",
                        Header = "The selected path apperas to be a network or removable drive. Data loss may occur if the path becomes unavailable during capture.",
                        Multiple = false,
                        ChoiceItems = new List<frmChoices.Options.Items>()
                        {
                            new frmChoices.Options.Items()
                            {
                                Value = 1,
                                Selected = true,
                                Description = "Cancel and select a different path."
                            },
                            new frmChoices.Options.Items()
                            {
                                Value = 2,
                                Selected = false,
                                Description = "Continue with file capture. Not recommended."
                            }
                        }
                    }, true, 380);
                    if (_Choices == null)
                    {
                        _Cancel = true;
                    }
                    else
                    {
                        if (Convert.ToInt32(_Choices[0]) == 1)
                        {
                            _Cancel = true;
                        }
                        else
                        {
                            Convert.ToInt32(_Choices[0]);
                        }
                    }
                }
                if (!_Cancel)
                {
                    // A file already used by an active capture is refused with a message and is
                    // not opened twice.
                    if (!txtTerminal.ActiveCaptures.Contains(_ObjSave.FileName))
                    {
                        if (File.Exists(_ObjSave.FileName))
                        {
                            List<Object> _Choices = frmChoices.ShowForm(new frmChoices.Options()
                            {
                                Title = "File already exists",
                                Header = "Please choose how to proceed:",
                                Multiple = false,
                                ChoiceItems = new List<frmChoices.Options.Items>()
                                {
                                    new frmChoices.Options.Items()
                                    {
                                        Value = 1,
                                        Selected = true,
                                        Description = "Append new capture to end of file."
                                    },
                                    new frmChoices.Options.Items()
                                    {
                                        Value = 2,
                                        Selected = false,
                                        Description = "Override file with new capture."
                                    }
                                }
                            }, false, 248);
                            if (_Choices == null)
                            {
                                _Cancel = true;
                            }
                            else
                            {
                                // Choice 1 appends to the existing file. Any other choice deletes
                                // it first, so the capture starts from an empty file.
                                if (Convert.ToInt32(_Choices[0]) != 1)
                                {
                                    File.Delete(_ObjSave.FileName);

                                }
                            }
                        }
                        if (!_Cancel)
                        {
                            // Start and Stop are toggled so that only one capture is started from
                            // this window at a time.
                            txtTerminal.StartCapture(_ObjSave.FileName);
                            btnCaptureStart.Enabled = false;
                            btnCaptureStop.Enabled = true;
                            lblCaptureStatus.Text = "Capturing";
                            lblCaptureStatus.BackColor = Color.Yellow;
                            lblCaptureStatus.ToolTipText = String.Format("{0}", _ObjSave.FileName);
                        }
                    }
                    else
                    {
                        if (!_Cancel)
                        {
                            MessageBox.Show(this, "The selected file is in use by an active capture", "Active Capture", MessageBoxButtons.OK, MessageBoxIcon.Information);
                        }

                    }

                }
            }
        }

        private void btnCaptureStop_Click(object sender, EventArgs e)
        {
            // Stops the first active capture, which is the one started by btnCaptureStart_Click.
            txtTerminal.StopCapture(txtTerminal.ActiveCaptures[0]);
            btnCaptureStart.Enabled = true;
            btnCaptureStop.Enabled = false;
            lblCaptureStatus.Text = "Not capturing";
            lblCaptureStatus.BackColor = SystemColors.Control;
            lblCaptureStatus.ToolTipText = String.Empty;
        }

        private void btnCaptureOpen_Click(object sender, EventArgs e)
        {
            if (txtTerminal.SessionCaptures.Length > 0)
            {
                // Captures are saved before the newest session capture, the last array element, is
                // opened with the shell.
                txtTerminal.SaveCaptures();
                Process _Process = new Process();
                _Process.StartInfo = ControlHelper.GetOpenStartInfo(txtTerminal.SessionCaptures[txtTerminal.SessionCaptures.Length - 1]);
                _Process.Start();
            }
            else
            {
                MessageBox.Show(this, "There is no active capture to open", "Open Capture", MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
        }

        private void lblLog_Click(object sender, EventArgs e)
        {
            // The log is saved first so the opened file holds the current session.
            txtTerminal.SaveLog();
            Process _Process = new Process();
            _Process.StartInfo = ControlHelper.GetOpenStartInfo(txtTerminal.LogFilePath);
            _Process.Start();
        }

        private void lblLogFolder_Click(object sender, EventArgs e)
        {
            // Saves the log, then opens the folder that contains it instead of the file.
            txtTerminal.SaveLog();
            Process _Process = new Process();
            _Process.StartInfo = ControlHelper.GetOpenStartInfo(Path.GetDirectoryName(txtTerminal.LogFilePath));
            _Process.Start();
        }
    }
}
