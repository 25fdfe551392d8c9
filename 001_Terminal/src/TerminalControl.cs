/*
 * A Windows Forms text box that works as a serial terminal: key presses become writes through the
 * attached SerialCommunication, and text that object reports is printed into the box. Every
 * printed character also goes into an in-memory log, which is flushed to a timestamped file, and
 * into each active capture buffer, which is flushed to its own file. Key handling is split in two:
 * OnKeyDown only sets flags, and OnKeyPress, raised by the framework or called directly with a
 * zero character, acts on those flags and then clears all of them. OnCreateControl must run before
 * logging, capture or history work, because it creates those buffers and the log path.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;

namespace Terminal
{
    public class TerminalControl : System.Windows.Forms.TextBox
    {

        public bool ShowSettingsOnStartup { get; private set; } = true;

        public event EventHandler<CaptureErrorEventArgs> CaptureError;

        public bool UseRentaTorSettings { get; private set; } = true;

        public bool ShowCaptureFolderTypeWarning { get; private set; } = true;

        public bool CheckForUpdatesOnStartup { get; private set; } = true;

        /// <summary>
        /// Enter keeps _History.Count at or below this value, and the count includes the line being
        /// typed, so a value of 5 keeps four finished lines; with the default 0 every finished line
        /// is dropped at once.
        /// </summary>
        public int HistorySize { get; set; }
        public bool EnableHistory { get; set; }
        /// <summary>
        /// When true, each typed character is printed through PrintMessage before it is sent.
        /// </summary>
        public bool LocalEcho { get; set; }
        /// <summary>
        /// The text sent for the Enter key: a single carriage return with no line feed.
        /// </summary>
        private string _LFCR = "\r";

        public string LogFilePath { get; private set; }

        /// <summary>
        /// UpdateLog flushes the log buffer to file once it holds more than this many characters.
        /// </summary>
        private int _LogBufferSize = 100;

        /// <summary>
        /// UpdateCaptures flushes a capture buffer once it holds more than this many characters.
        /// </summary>
        private int _CaptureBufferSize = 10;

        /// <summary>
        /// These key flags are set in OnKeyDown, read in the next OnKeyPress, and reset at its end.
        /// </summary>
        private bool _Enter;

        private bool _ControlC;

        private bool _ControlOther;

        private bool _Up;

        private bool _Down;

        private bool _PageUp;

        private bool _PageDown;

        /// <summary>
        /// Set for Alt combinations and Left/Right arrows, so the following key press sends
        /// nothing.
        /// </summary>
        private bool _Ignore;

        /// <summary>
        /// Index of the last recalled history line; Up and Down move it and wrap, Enter advances
        /// it.
        /// </summary>
        private int _HistoryPosition;

        /// <summary>
        /// The last entry is the line being typed; earlier entries are finished lines, oldest
        /// first.
        /// </summary>
        private List<StringBuilder> _History;

        private SerialCommunication _Serial;
        [System.ComponentModel.Browsable(false)]
        public SerialCommunication Serial
        {
            get
            {
                return _Serial;
            }

            set
            {
                // Subscribing here is what routes received text from the port to PrintMessage.
                _Serial = value;
                if (_Serial != null)
                    _Serial.MessageReceived += _Serial_MessageReceived;
            }
        }


        /// <summary>
        /// ASCII character 26; PrintMessage drops it instead of printing it.
        /// </summary>
        private byte EOF = 0x1A;


        private StringBuilder _sbLog;

        /// <summary>
        /// Appends text, or with _Remove set drops the last character, keeping the log in step with
        /// backspaces shown on screen; the same change is then applied to every capture.
        /// </summary>
        private void UpdateLog(string _Text = null, bool _Remove = false)
        {
            if (_Remove)
            {
                if (_sbLog.Length > 0)
                    _sbLog.Remove(_sbLog.Length - 1, 1);
            }
            else
                _sbLog.Append(_Text);

            // For example, a buffer that reaches 101 characters is appended to the log file and
            // replaced by an empty one.
            if (_sbLog.Length > _LogBufferSize)
                SaveLog();

            UpdateCaptures(_Text, _Remove);
        }

        /// <summary>
        /// Appends rather than overwrites, so repeated flushes build one file per control instance.
        /// </summary>
        public void SaveLog()
        {
            using (var sw = new StreamWriter(LogFilePath, true))
            {
                sw.Write(_sbLog.ToString());
                sw.Flush();
                sw.Close();
            }
            _sbLog = new StringBuilder();
        }

        /// <summary>
        /// Keyed by capture file path; each value holds text not yet written to that file.
        /// </summary>
        private Dictionary<string, StringBuilder> _Captures { get; set; }

        public string[] ActiveCaptures
        {
            get
            {
                return _Captures.Select(_S => _S.Key).ToArray();
            }
        }

        /// <summary>
        /// Every path started in this session; StopCapture leaves it here, and only a failed
        /// capture is removed.
        /// </summary>
        private List<string> _SessionCaptures;

        public string[] SessionCaptures
        {
            get
            {
                return _SessionCaptures.ToArray();
            }
        }

        /// <summary>
        /// Starting a path that is already active keeps its existing buffer instead of replacing
        /// it.
        /// </summary>
        public void StartCapture(string _CaptureFilePath)
        {
            if (!_Captures.ContainsKey(_CaptureFilePath))
                _Captures.Add(_CaptureFilePath, new StringBuilder());
            if (!_SessionCaptures.Contains(_CaptureFilePath))
                _SessionCaptures.Add(_CaptureFilePath);
        }

        /// <summary>
        /// Any text still buffered is written before the capture ends; an unknown path does
        /// nothing.
        /// </summary>
        public void StopCapture(string _CaptureFilePath)
        {
            if (_Captures.ContainsKey(_CaptureFilePath))
            {
                SaveCapture(_CaptureFilePath, _Captures[_CaptureFilePath]);
                _Captures.Remove(_CaptureFilePath);
            }
        }

        private void UpdateCaptures(string _Text = null, bool _Remove = false)
        {
            try
            {
                // A copy is walked, because restoring a failed capture changes the dictionary.
                foreach (KeyValuePair<string, StringBuilder> sb in _Captures.ToList())
                {
                    if (_Remove)
                    {
                        if (sb.Value.Length > 0)
                            sb.Value.Remove(sb.Value.Length - 1, 1);
                    }
                    else
                        sb.Value.Append(_Text);

                    // Each capture is flushed on its own, once it holds more than
                    // _CaptureBufferSize characters.
                    if (sb.Value.Length > _CaptureBufferSize)
                        SaveCapture(sb.Key, sb.Value);
                }
            }
            catch (InvalidOperationException ex)
            {
            }
        }

        /// <summary>
        /// The buffer is cleared only after a successful write; any failure switches the capture to
        /// a restore file instead.
        /// </summary>
        private void SaveCapture(string _FilePath, StringBuilder _sbCapture)
        {
            try
            {
                using (var sw = new StreamWriter(_FilePath, true))
                {
                    sw.Write(_sbCapture.ToString());
                    sw.Flush();
                    sw.Close();
                }

                _sbCapture.Clear();
            }
            catch (Exception ex)
            {
                RestoreCaptureFromLog(_FilePath);
            }
        }

        /// <summary>
        /// Flushes every active capture, whatever its size.
        /// </summary>
        public void SaveCaptures()
        {
            // A copy is walked, because restoring a failed capture changes the dictionary.
            foreach (KeyValuePair<string, StringBuilder> sb in _Captures.ToList())
                SaveCapture(sb.Key, sb.Value);
        }

        /// <summary>
        ///  Restore log when file error occurs
        /// </summary>
        private void RestoreCaptureFromLog(string _CaptureFilePath)
        {
            // save log and start new log
            string RestorePath = Path.Combine(new DirectoryInfo(Path.GetDirectoryName(LogFilePath)).Parent.FullName, "CaptureRestore");
            // The restore folder sits beside the Logs folder, directly under the folder that holds
            // it.
            if (!Directory.Exists(RestorePath))
                Directory.CreateDirectory(RestorePath);

            // The name is the prefix, a timestamp and the original file name, so each failure gets
            // its own file.
            var RolloverFile = string.Format("CaptureRestore_{0}_{1}", DateTime.Now.ToString("yyyy-MM-dd@HH-mm-ss"), Path.GetFileName(_CaptureFilePath));
            var RolloverPath = Path.Combine(RestorePath, RolloverFile);

            // The failed path is dropped from both lists so no further writes go to it.
            if (_Captures.ContainsKey(_CaptureFilePath))
                _Captures.Remove(_CaptureFilePath);
            if (_SessionCaptures.Contains(_CaptureFilePath))
                _SessionCaptures.Remove(_CaptureFilePath);

            // The log is flushed first so the copy holds everything printed so far; the copy then
            // becomes the new capture file and later text is appended to it.
            SaveLog();
            File.Copy(LogFilePath, RolloverPath);

            System.Threading.Thread.Sleep(100);

            StartCapture(RolloverPath);

            // Listeners receive both the failed path and the path now in use.
            CaptureError?.Invoke(this, new CaptureErrorEventArgs(_CaptureFilePath, RolloverPath));

        }

        public event EventHandler<MessagePrintedEventArgs> MessagePrinted;

        public class CaptureErrorEventArgs : EventArgs
        {
            public string OriginalPath { get; set; }
            public string RestoredPath { get; set; }
            public CaptureErrorEventArgs(string OriginalPath, string RestoredPath)
            {
                this.OriginalPath = OriginalPath;
                this.RestoredPath = RestoredPath;
            }
        }
        public class MessagePrintedEventArgs : EventArgs
        {
            public string Message { get; set; }
        }

        /// <summary>
        /// Invoke runs this on the UI thread and waits; PrintMessage queues its work again with
        /// BeginInvoke, so MessagePrinted is raised before the text appears in the box.
        /// </summary>
        private void _Serial_MessageReceived(object sender, SerialCommunication.SerialData e)
        {
            Invoke(new MethodInvoker(() =>
                {
                    PrintMessage(e.Message);
                    MessagePrinted?.Invoke(this, new MessagePrintedEventArgs() {  Message = e.Message});
                }));
        }

        /// <summary>
        /// Here we set the text according to the messages recieved from the calls to the WriteAndRead function
        /// The ditinctions are made to make sure that anything recieved from the microcontroller that needs to be intrepeted by the terminal gets done so
        /// INPORTANT
        /// most of this beheviour has been observed to prodic the desired effects on common serial termnial apps EG: ZOC
        /// </summary>
        public void PrintMessage(string _Message)
        {
            // BeginInvoke lets callers on any thread use this method; the text is added later on
            // the UI thread, in call order.
            BeginInvoke(new MethodInvoker(() =>
            {
                char c;
                // catch back spaces, but make sure previous character ('\r\n') is stepped back twice
                if (_Message.Contains("\b"))
                {
                    foreach (char C_loopVariable in _Message)
                    {
                        c = C_loopVariable;
                        // For example, with text ending "ab\r\n", one backspace selects both line
                        // break characters, deletes them and removes two characters from the log.
                        if (c == '\b')
                        {
                            if (Text.Length > 0)
                            {
                                Select(Text.Length - 1, 1);
                                if (Text.Length > 1)
                                {
                                    if (Text[Text.Length - 1] == '\r' | Text[Text.Length - 1] == '\n')
                                    {
                                        if (Text[Text.Length - 2] == '\r' | Text[Text.Length - 2] == '\n')
                                        {
                                            // Both line break characters go from the log too.
                                            Select(Text.Length - 2, 2);
                                            UpdateLog(null, true);
                                        }
                                    }
                                }
                                SelectedText = string.Empty;
                                // Removes one character from the log to match the character
                                // deleted on screen.
                                UpdateLog(null, true);
                            }
                        }
                        // End of file and bell characters are handled as in the branches below.
                        else if (c == (char)7)
                        {
                            // Character 7 sounds the system beep and is never printed.
                            System.Media.SystemSounds.Beep.Play();
                        }
                        else if (c != (char)EOF)
                        {
                            AppendText(c.ToString());
                            UpdateLog(c.ToString(), false);
                        }
                    }
                    // Leaves the caret at the end so later typing and scrolling follow the newest
                    // text.
                    Select(Text.Length, 0);
                    ScrollToCaret();
                }
                // ignore ascii control char 26 which continuously is recieved form microcontroller
                else if (_Message.Contains((char)EOF))
                {
                    // No backspace here, but character 26 must be filtered out character by
                    // character.
                    foreach (char C_loopVariable in _Message)
                    {
                        c = C_loopVariable;
                        if (c == (char)7)
                        {
                            System.Media.SystemSounds.Beep.Play();
                        }
                        else if (c != (char)EOF)
                        {
                            AppendText(c.ToString());
                            UpdateLog(c.ToString(), false);
                        }
                    }
                    Select(Text.Length, 0);
                    ScrollToCaret();
                }
                // interpret the beep char
                else if (_Message.Contains((char)7) == true)
                {
                    // Only beeps need handling; the other characters are printed one at a time.
                    foreach (char C_loopVariable in _Message)
                    {
                        c = C_loopVariable;
                        if (c == (char)7)
                        {
                            System.Media.SystemSounds.Beep.Play();
                        }
                        else
                        {
                            AppendText(c.ToString());
                            UpdateLog(c.ToString(), false);
                        }
                    }
                }
                else
                {
                    // With no special characters the whole message goes to the box and the log in
                    // one step.
                    AppendText(_Message);
                    UpdateLog(_Message, false);
                }
            }));

        }
        protected override void OnCreateControl()
        {
            base.OnCreateControl();

            // At design time no buffers or log file are created.
            if (!DesignMode)
            {
                _Captures = new Dictionary<string, StringBuilder>();
                _SessionCaptures = new List<string>();
                _sbLog = new StringBuilder();
                _History = new List<StringBuilder>();
                // The single empty entry is the line the user is about to type.
                _History.Add(new StringBuilder());
                // Logs go to the application data folder, under the product name, in a Logs
                // folder, one file per control named with its creation time.
                string logPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), Application.ProductName, "Logs");
                if (!Directory.Exists(logPath))
                    Directory.CreateDirectory(logPath);
                LogFilePath = Path.Combine(logPath, string.Format("Log_{0}.txt", DateTime.Now.ToString("yyyy-MM-dd@HH-mm-ss")));
            }
        }
        protected override void Dispose(bool disposing)
        {
            // A control whose handle was never created has no log to save.
            if (!DesignMode && _sbLog != null)
            {
                SaveLog();
                // ActiveCaptures returns a copied array, so StopCapture can remove entries during
                // this loop.
                foreach (string path in ActiveCaptures)
                    StopCapture(path);
            }

            base.Dispose(disposing);
        }
        /// <summary>
        /// Clears only the displayed text; the log and capture buffers are kept.
        /// </summary>
        public new void Clear()
        {
            base.Clear();
        }

        /// <summary>
        /// Edits the line being typed: a backspace removes its last character instead of being
        /// stored.
        /// </summary>
        private void UpdateHistory(char _Char)
        {
            StringBuilder currentHistory = _History[_History.Count - 1];
            if (_Char == '\b')
            {
                if (currentHistory.Length > 0)
                    currentHistory.Remove(currentHistory.Length - 1, 1);
            }
            else
                currentHistory.Append(_Char);
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            // Marking every key as handled stops the box from editing itself; text only appears
            // through PrintMessage.
            e.Handled = true;
            // Keys that set _Ignore below raise no key press to clear it, so each new key clears it.
            _Ignore = false;
            // Disgard keys for serial terminal
            if (e.KeyData == (Keys.C | Keys.Control))
                _ControlC = true;
            else if (e.Control)
                _ControlOther = true;
            else if (e.KeyData == Keys.Down)
            {
                // Without an earlier line in the history there is nothing to resend.
                if (EnableHistory && _History.Count > 1)
                {
                    // Arrow and page keys raise no key press, so OnKeyPress is called directly
                    // with character 0.
                    _Down = true;
                    OnKeyPress(new KeyPressEventArgs((char)0));
                }
            }
            else if (e.KeyData == Keys.Up)
            {
                if (EnableHistory && _History.Count > 1)
                {
                    _Up = true;
                    OnKeyPress(new KeyPressEventArgs((char)0));
                }
            }
            else if (e.KeyData == Keys.PageUp)
            {
                _PageUp = true;
                OnKeyPress(new KeyPressEventArgs((char)0));
            }
            else if (e.KeyData == Keys.PageDown)
            {
                _PageDown = true;
                OnKeyPress(new KeyPressEventArgs((char)0));
            }
            else if (e.Alt || e.KeyData == Keys.Left || e.KeyData == Keys.Right)
                _Ignore = true;
            else if (e.KeyCode == Keys.Return)
                _Enter = true;

        }

        /// <summary>
        /// Raised once per key press, including ignored ones, with the flags as they stood.
        /// </summary>
        public event EventHandler<SerialKeyPressEventArgs> SerialKeyPressed;

        public class SerialKeyPressEventArgs : EventArgs
        {
            public bool ControlC { get; set; }
            public bool ControlOther { get; set; }
            public bool Enter { get; set; }
            public bool Ignore { get; set; }
            public char KeyChar { get; set; }
            public bool PageUp { get; set; }
            public bool PageDown { get; set; }
        }

        protected override void OnKeyPress(KeyPressEventArgs e)
        {
            e.Handled = true;
            // The serial object must be set before keys are pressed; the port is reopened if it
            // was closed.
            _Serial.Open();

            // Special key operations
            if (!_Ignore)
            {
                // Example: with history ["ls", "pwd", ""] and position 2, Up gives "pwd", then
                // "ls", then wraps to index Count - 2 and gives "pwd" again.
                if (_Up)
                {
                    _HistoryPosition -= 1;
                    if (_HistoryPosition < 0)
                        _HistoryPosition = _History.Count - 2;

                    // Keeps the index at zero or above when no finished line exists.
                    if (_HistoryPosition < 0)
                        _HistoryPosition = 0;

                    var str = _History[_HistoryPosition].ToString();
                    // The recalled line is sent without a line feed and copied into the current
                    // entry, so a later Enter stores it again.
                    SendCommand("" + str);
                    _History[_History.Count - 1].Clear();
                    foreach (char c in str)
                        UpdateHistory(c);
                }
                else if (_Down)
                {
                    // Reaching the current entry's index wraps to 0: with Count 3 and position 1,
                    // Down moves to 2 and then to 0, giving "ls".
                    _HistoryPosition += 1;
                    if (_HistoryPosition >= _History.Count - 1)
                        _HistoryPosition = 0;

                    var str = _History[_HistoryPosition].ToString();
                    SendCommand("" + str);
                    _History[_History.Count - 1].Clear();
                    foreach (char c in str)
                        UpdateHistory(c);
                }
                else if (_ControlC)
                    SendCommand(Encoding.ASCII.GetString(new byte[] { 3 }));
                else if (_ControlOther)
                    SendCommand(e.KeyChar.ToString());
                else if (_Enter) // Enter key
                {
                    SendCommand(_LFCR);
                    // Only a non-empty line starts a new history entry; blank Enters leave the
                    // history unchanged.
                    if (EnableHistory && _History[_History.Count - 1].Length > 0)
                    {
                        _History.Add(new StringBuilder());
                        _HistoryPosition++;
                        // When the list grows past HistorySize the oldest line goes, and the
                        // position shifts back to stay on the same entry.
                        if (_History.Count > HistorySize)
                        {
                            _History.RemoveAt(0);
                            _HistoryPosition--;
                        }
                    }
                }
                
                else if (_PageUp)
                {
                    int CharHeight = TextRenderer.MeasureText("M" + "\r\n" + "M" + "\r\n" + "M" + "\r\n" + "M", Font).Height / 4;
                    int PageSize = (int)(Height / (double)CharHeight);
                    int CursorPageOffset = GetLineFromCharIndex(SelectionStart);
                    int NewPageStart = Math.Max(0, CursorPageOffset - PageSize);
                    int NewSelStart = GetFirstCharIndexFromLine(NewPageStart);
                    SelectionStart = NewSelStart;
                    ScrollToCaret();
                }
                else if (_PageDown)
                {
                    int LineCount = this.Lines.Length;
                    int CharHeight = TextRenderer.MeasureText("M" + "\r\n" + "M" + "\r\n" + "M" + "\r\n" + "M", Font).Height / 4;
                    int PageSize = (int)(Height / (double)CharHeight);
                    int CursorPageOffset = GetLineFromCharIndex(SelectionStart);
                    // The target is clamped to the last line; on that line the caret goes to the
                    // end of the text instead of its start.
                    int NewPageStart = Math.Min(LineCount - 1, CursorPageOffset + PageSize);
                    int NewSelStart;
                    if (NewPageStart < LineCount - 1)
                        NewSelStart = GetFirstCharIndexFromLine(NewPageStart);
                    else
                        NewSelStart = Text.Length;
                    SelectionStart = NewSelStart;
                    ScrollToCaret();
                }
                else
                {
                    // An ordinary character is echoed if asked, sent, and added to the line being
                    // typed.
                    if (LocalEcho)
                        PrintMessage(e.KeyChar.ToString());
                    SendCommand(e.KeyChar.ToString());
                    UpdateHistory(e.KeyChar);

                }
            }
            SerialKeyPressed?.Invoke(this, new SerialKeyPressEventArgs() { ControlC = _ControlC, ControlOther = _ControlOther, Enter = _Enter, Ignore = _Ignore, KeyChar = e.KeyChar, PageUp = _PageUp, PageDown = _PageDown });
                        // All flags are reset so the next key starts from a clean state.
                        _ControlC = false;
            _ControlOther = false;
            _Enter = false;
            _Ignore = false;
            _Up = false;
            _Down = false;
            _PageUp = false;
            _PageDown = false;
        }
        /// <summary>
        /// Writes straight through SerialCommunication.Write; a line feed is added only on request,
        /// so Enter sends only _LFCR.
        /// </summary>
        public async void SendCommand(string Character, bool AppendLineFeed = false)
        {
            _Serial.Write(Character, AppendLineFeed);
        }
        /// <summary>
        /// Adds text to the box only, without logging, capturing or sending it.
        /// </summary>
        public void SendText(string Character)
        {
            AppendText(Character);
        }
    }
}
