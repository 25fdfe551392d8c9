/*
 * Drives frmMain's firmware update, capture, session-log and close actions against the Python
 * instrument process, and checks what lands in its received folder, on the terminal screen and in
 * message boxes. Each test builds an Instrument without its own connection, so the form alone
 * holds the port. The form is opened through TerminalWindowTests.Open and closed before the
 * instrument is disposed. Dialog answers are arranged before the click that raises them, and
 * StartCapture and SendEnter bundle the steps the capture tests repeat.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Terminal;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Firmware updates, captures, the session log and closing, through frmMain.
    /// </summary>
    public class FirmwareWindowTests
    {
        /// <summary>
        /// Fills the password dialog's text box with Password and accepts it; each update click is
        /// preceded by one of these so the prompt gets that password.
        /// </summary>
        private static void AnswerPassword(String Password)
        {
            Ui.Answer<frmPassword>(_Password =>
            {
                Ui.Get<TextBox>(_Password, "txtPassword").Text = Password;
                _Password.DialogResult = DialogResult.OK;
            });
        }

        [Fact]
        public void UpdatesFirmwareFromARunFile()
        {
            Ui.Run(() =>
            {
                using (Instrument _Instrument = new Instrument("", false))
                {
                    frmMain _Form = TerminalWindowTests.Open(_Instrument);
                    byte[] _Data;
                    // MakeProgram returns the program file's path and, through _Data, the bytes
                    // the instrument is expected to end up with as image.bin.
                    String _Program = UploadTests.MakeProgram(0x401B, 2000, 500, 0, out _Data);
                    List<String> _Messages = new List<String>();
                    // This password lets the update run; the later "wrong" run shows that a
                    // refused password ends in "Unable to start update".
                    AnswerPassword("admin");
                    Ui.AnswerFile(_Program);
                    Ui.Answer<frmChoices>(_Choices => _Choices.DialogResult = DialogResult.OK);
                    Ui.AnswerMessage(_Messages);
                    Ui.Click(_Form, "btnUpdateFirmware_Click");

                    // The received image must match _Data byte for byte.
                    Assert.Equal(_Data, File.ReadAllBytes(_Instrument.ReceivedFile("image.bin")));
                    // The stand-in reports MMP-ITP, so the update formats and then starts the profiler.
                    Assert.Contains("Ctrl+C", _Messages.Single());
                    // The restart text is waited for rather than read at once, as it may reach the
                    // screen after the click returns.
                    Assert.True(Ui.WaitUntil(() => TerminalWindowTests.Screen(_Form).Text.Contains("Starting ...")));
                    // After the update the form's connection is at 9600 baud, the rate Open
                    // started it with.
                    Assert.Equal(SerialCommunication.BaudRates.n009600, Ui.Get<SerialCommunication>(_Form, "_Serial").iBaudRate);

                    AnswerPassword("wrong");
                    Ui.AnswerFile(_Program);
                    Ui.Answer<frmChoices>(_Choices => _Choices.DialogResult = DialogResult.OK);
                    Ui.AnswerMessage(_Messages);
                    Ui.Click(_Form, "btnUpdateFirmware_Click");
                    // _Messages keeps growing across the three attempts, so each check reads the
                    // newest entry with Last.
                    Assert.Contains("Unable to start update", _Messages.Last());

                    // A program file that is gone when the upload starts ends the same way.
                    AnswerPassword("admin");
                    Ui.AnswerFile(_Program);
                    Ui.Answer<frmChoices>(_Choices =>
                    {
                        // Deleting the file inside the choices answer removes it after it was
                        // picked but before the upload reads it.
                        File.Delete(_Program);
                        _Choices.DialogResult = DialogResult.OK;
                    });
                    Ui.AnswerMessage(_Messages);
                    Ui.Click(_Form, "btnUpdateFirmware_Click");
                    // Three messages in all, one per attempt, so each attempt shows exactly one
                    // box.
                    Assert.Equal(3, _Messages.Count);
                    Assert.Contains("Unable to start update", _Messages.Last());
                    Ui.CloseWindow(_Form);
                    // The third attempt already removed the file; File.Delete on a missing path
                    // does not throw.
                    File.Delete(_Program);
                }
            });
        }

        [Fact]
        public void UpdatesFirmwareFromAnAhxFile()
        {
            Ui.Run(() =>
            {
                using (Instrument _Instrument = new Instrument("--config LV", false))
                {
                    frmMain _Form = TerminalWindowTests.Open(_Instrument);
                    // Appending ".ahx" to a fresh temp name gives a unique path with that
                    // extension; only the appended path is written.
                    String _Program = Path.GetTempFileName() + ".ahx";
                    // Three records written one per line; the instrument must receive them
                    // unchanged as records.txt.
                    String[] _Records = { "S00600004844521B", "S1130000A5A5A5A5A5A5A5A5A5A5A5A5A5A5A5A5E3", "S9030000FC" };
                    File.WriteAllLines(_Program, _Records);
                    List<String> _Messages = new List<String>();
                    AnswerPassword("admin");
                    Ui.AnswerFile(_Program);
                    Ui.AnswerMessage(_Messages);
                    // Unlike the run-file flow, no choices dialog is answered for this file.
                    Ui.Click(_Form, "btnUpdateFirmware_Click");

                    // Comparing the line arrays checks both the content and the record order.
                    Assert.Equal(_Records, File.ReadAllLines(_Instrument.ReceivedFile("records.txt")));
                    Assert.Equal("Update complete. The system will now restart.", _Messages.Single());
                    Ui.CloseWindow(_Form);
                    File.Delete(_Program);
                }
            });
        }

        /// <summary>
        /// Answers the save dialog with Path, clears the drive warning when one is expected, and
        /// picks the ExistingChoice-th option, counted from 1, in the "File already exists" dialog
        /// before clicking start; in CapturesWhatTheTerminalShows 1 appends and 2 overwrites.
        /// </summary>
        private static void StartCapture(frmMain Form, String Path, int? ExistingChoice = null)
        {
            Ui.AnswerFile(Path);
            // GetPathRoot gives the path's root, "/" for "/tmp/x.txt"; the warning is answered
            // only when that drive is not reported as Fixed.
            if (new DriveInfo(System.IO.Path.GetPathRoot(Path)).DriveType != DriveType.Fixed)
            {
                // The folder is not on a fixed drive here: continue past the warning.
                Ui.Answer(_F => _F is frmChoices && _F.Text == "File Location Warning", _Choices =>
                {
                    // The last radio button is the option that goes on past the warning.
                    Ui.Get<FlowLayoutPanel>(_Choices, "pnlChoices").Controls.OfType<RadioButton>().Last().Checked = true;
                    _Choices.DialogResult = DialogResult.OK;
                });
            }
            if (ExistingChoice.HasValue)
            {
                Ui.Answer(_F => _F is frmChoices && _F.Text == "File already exists", _Choices =>
                {
                    // ElementAt(ExistingChoice - 1) turns the 1-based choice into a list index, so
                    // 2 selects the second radio button.
                    Ui.Get<FlowLayoutPanel>(_Choices, "pnlChoices").Controls.OfType<RadioButton>().ElementAt(ExistingChoice.Value - 1).Checked = true;
                    _Choices.DialogResult = DialogResult.OK;
                });
            }
            Ui.Click(Form, "btnCaptureStart_Click");
        }

        /// <summary>
        /// Sends an empty line and returns only once the reply is complete, so a capture or log
        /// read afterwards holds the whole menu.
        /// </summary>
        private static void SendEnter(frmMain Form)
        {
            TerminalControl _Terminal = TerminalWindowTests.Screen(Form);
            // Splitting on "Main Menu" yields one piece more than the text has occurrences; only
            // the growth of this count matters, so the extra piece cancels out.
            int _Menus = _Terminal.Text.Split(new[] { "Main Menu" }, StringSplitOptions.None).Length;
            TerminalWindowTests.Screen(Form).SendCommand(String.Empty, true);
            // Both conditions are needed: a new "Main Menu" can arrive before the rest of the
            // menu, and "? " alone may still be the old prompt.
            Assert.True(Ui.WaitUntil(() => _Terminal.Text.Split(new[] { "Main Menu" }, StringSplitOptions.None).Length > _Menus && _Terminal.Text.EndsWith("? ")));
        }

        [Fact]
        public void CapturesWhatTheTerminalShows()
        {
            Ui.Run(() =>
            {
                using (Instrument _Instrument = new Instrument("", false))
                {
                    frmMain _Form = TerminalWindowTests.Open(_Instrument);
                    ToolStripItem _Status = Ui.Get<ToolStripItem>(_Form, "lblCaptureStatus");
                    String _Capture = Path.GetTempFileName() + ".txt";
                    List<String> _Messages = new List<String>();

                    Ui.AnswerMessage(_Messages);
                    Ui.Click(_Form, "btnCaptureOpen_Click");
                    // Opening before any capture has started yields only this message.
                    Assert.Equal("There is no active capture to open", _Messages.Single());

                    StartCapture(_Form, _Capture);
                    Assert.Equal("Capturing", _Status.Text);
                    // The tooltip carries the full capture path while the text shows the state.
                    Assert.Equal(_Capture, _Status.ToolTipText);
                    SendEnter(_Form);
                    // The same file cannot be chosen while it is being captured.
                    Ui.AnswerMessage(_Messages);
                    // No answer is arranged for "File already exists" here; the test expects the
                    // in-use message instead.
                    StartCapture(_Form, _Capture);
                    Assert.Equal("The selected file is in use by an active capture", _Messages.Last());
                    Ui.Click(_Form, "btnCaptureStop_Click");
                    Assert.Equal("Not capturing", _Status.Text);
                    // _First holds the whole first capture and is used below to tell append from
                    // overwrite.
                    String _First = File.ReadAllText(_Capture);
                    Assert.Contains("Main Menu", _First);

                    // Append keeps what the file held; overwrite starts it anew.
                    StartCapture(_Form, _Capture, 1);
                    SendEnter(_Form);
                    Ui.Click(_Form, "btnCaptureStop_Click");
                    // Append: the old text must be a prefix of the new file, and the file must
                    // have grown by the second menu.
                    Assert.StartsWith(_First, File.ReadAllText(_Capture));
                    Assert.True(File.ReadAllText(_Capture).Length > _First.Length);
                    StartCapture(_Form, _Capture, 2);
                    Ui.Click(_Form, "btnCaptureStop_Click");
                    // Overwrite with nothing sent before the stop: the file may be missing or hold
                    // no menu text, and both pass.
                    Assert.False(File.Exists(_Capture) && File.ReadAllText(_Capture).Contains("Main Menu"));

                    // Open saves the newest capture and opens it with the desktop's program.
                    StartCapture(_Form, _Capture, 1);
                    SendEnter(_Form);
                    Ui.Click(_Form, "btnCaptureOpen_Click");
                    // Open is checked by the path appearing among those handed to the desktop, and
                    // by then the file must hold the captured menu.
                    Assert.True(Ui.WaitUntil(() => Ui.OpenedPaths().Contains(_Capture)));
                    Assert.Contains("Main Menu", File.ReadAllText(_Capture));
                    Ui.CloseWindow(_Form);
                    File.Delete(_Capture);
                }
            });
        }

        [Fact]
        public void RestoresACaptureWhosePathFails()
        {
            Ui.Run(() =>
            {
                using (Instrument _Instrument = new Instrument("", false))
                {
                    frmMain _Form = TerminalWindowTests.Open(_Instrument);
                    // A fresh folder per run, named from a GUID without dashes, so deleting it
                    // touches nothing else.
                    String _Folder = Path.Combine(Path.GetTempPath(), "capture" + Guid.NewGuid().ToString("N"));
                    Directory.CreateDirectory(_Folder);
                    String _Capture = Path.Combine(_Folder, "lost.txt");
                    List<String> _Messages = new List<String>();
                    StartCapture(_Form, _Capture);
                    // Removing the folder while the capture runs makes its next write fail.
                    Directory.Delete(_Folder, true);
                    Ui.AnswerMessage(_Messages);
                    SendEnter(_Form);
                    // The failure is reported through one message raised as the reply arrives, so
                    // the test waits for it.
                    Assert.True(Ui.WaitUntil(() => _Messages.Count == 1));

                    String _Restored = Ui.Get<ToolStripItem>(_Form, "lblCaptureStatus").ToolTipText;
                    String _Log = TerminalWindowTests.Screen(_Form).LogFilePath;
                    Assert.Equal(Path.Combine(Path.GetDirectoryName(Path.GetDirectoryName(_Log)), "CaptureRestore"), Path.GetDirectoryName(_Restored));
                    Assert.Contains(_Capture, _Messages[0]);
                    // The message names both the lost path and the path its text went to.
                    Assert.Contains(_Restored, _Messages[0]);
                    Assert.Contains("RentaTor Research Laboratories", File.ReadAllText(_Restored));

                    // Saving the captures before opening one restores a failed capture too.
                    Ui.Click(_Form, "btnCaptureStop_Click");
                    Directory.CreateDirectory(_Folder);
                    StartCapture(_Form, Path.Combine(_Folder, "again.txt"));
                    Directory.Delete(_Folder, true);
                    Ui.AnswerMessage(_Messages);
                    // No terminal output follows this deletion: clicking Open alone finds the
                    // failed path, restores it and reports it, giving two messages in all.
                    Ui.Click(_Form, "btnCaptureOpen_Click");
                    Assert.Equal(2, _Messages.Count);
                    // The status tooltip now names the new restored file, and that file is the one
                    // opened.
                    _Restored = Ui.Get<ToolStripItem>(_Form, "lblCaptureStatus").ToolTipText;
                    Assert.True(Ui.WaitUntil(() => Ui.OpenedPaths().Contains(_Restored)));
                    Ui.CloseWindow(_Form);
                }
            });
        }

        [Fact]
        public void KeepsASessionLogAndClosesThePort()
        {
            Ui.Run(() =>
            {
                using (Instrument _Instrument = new Instrument("", false))
                {
                    frmMain _Form = TerminalWindowTests.Open(_Instrument);
                    String _Log = TerminalWindowTests.Screen(_Form).LogFilePath;
                    // The session log lives in Terminal/Logs under the user's application data
                    // folder.
                    Assert.Equal(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "Terminal", "Logs"), Path.GetDirectoryName(_Log));

                    Ui.Click(_Form, "lblLog_Click");
                    Assert.True(Ui.WaitUntil(() => Ui.OpenedPaths().Contains(_Log)));
                    // The log already holds the menu shown at connect time.
                    Assert.Contains("Main Menu", File.ReadAllText(_Log));
                    Ui.Click(_Form, "lblLogFolder_Click");
                    Assert.True(Ui.WaitUntil(() => Ui.OpenedPaths().Contains(Path.GetDirectoryName(_Log))));

                    // The form's connection is taken before closing so it can be checked after the
                    // form is gone.
                    SerialCommunication _Serial = Ui.Get<SerialCommunication>(_Form, "_Serial");
                    SendEnter(_Form);
                    Ui.CloseWindow(_Form);
                    Assert.False(_Serial.IsOpen);
                    // Split pieces minus one counts the menus: the one shown at connect plus the
                    // one from SendEnter make exactly two, so output received just before closing
                    // is saved and the file holds this session alone.
                    Assert.Equal(2, File.ReadAllText(_Log).Split(new[] { "Main Menu" }, StringSplitOptions.None).Length - 1);
                    // A terminal that never got a window closes without a log to save.
                    new TerminalControl().Dispose();
                }
            });
        }
    }
}
