/*
 * Opens frmMain and its dialogs against the instrument script and checks the status bar, typing,
 * settings, copy and paste, the date window, the time picker and the choice and password dialogs.
 * Open starts the form with a version, port and baud rate, then waits until the serial-number
 * label shows the number the instrument reports. Keys are fed by calling the control's key
 * handlers directly. Screen checks wait for their text, because replies arrive after the call
 * returns.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using Terminal;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The Terminal's window jobs, through frmMain and its dialogs against the instrument stand-in.
    /// </summary>
    public class TerminalWindowTests
    {
        /// <summary>
        /// The arguments are version, port and baud rate, and the version shows in the title as
        /// "9.9 - Terminal"; Serial is the number the instrument should report, "1234" when the
        /// script gets no --serial.
        /// </summary>
        internal static frmMain Open(Instrument Instrument, String Serial = "1234")
        {
            frmMain _Form = new frmMain(new[] { "9.9", Instrument.PortName, "9600" });
            _Form.Show();
            Assert.True(Ui.WaitUntil(() => Label(_Form, "lblSerialNumber") == Serial));
            return _Form;
        }

        private static String Label(frmMain Form, String Name)
        {
            return Ui.Get<ToolStripItem>(Form, Name).Text;
        }

        internal static TerminalControl Screen(frmMain Form)
        {
            return Ui.Get<TerminalControl>(Form, "txtTerminal");
        }

        private static void Key(TerminalControl Terminal, Keys Key, Char Character)
        {
            // Calls OnKeyDown, then OnKeyPress, the order WinForms uses for a typed key; keys with
            // no character, such as arrows, are sent below through OnKeyDown alone.
            Ui.Call(Terminal, "OnKeyDown", new KeyEventArgs(Key));
            Ui.Call(Terminal, "OnKeyPress", new KeyPressEventArgs(Character));
        }

        private static int Count(String Text, String Part)
        {
            // Regex.Escape makes any regex characters in Part match literally; matches are counted
            // without overlap.
            return Regex.Matches(Text, Regex.Escape(Part)).Count;
        }

        [Fact]
        public void StartsWithAPortAndFillsTheStatusBar()
        {
            Ui.Run(() =>
            {
                using (Instrument _Instrument = new Instrument("--config LV --serial 42", false))
                {
                    frmMain _Form = Open(_Instrument, "42");
                    Assert.Equal("9.9 - Terminal", _Form.Text);
                    Assert.Equal(_Instrument.PortName, Label(_Form, "lblCOMport"));
                    Assert.Equal("9600", Label(_Form, "lblBaudRate"));
                    Assert.Equal("LV", Label(_Form, "lblConfiguration"));
                    // The date label must read today in the "MMM/d/yyyy" pattern, such as
                    // "Feb/3/2031".
                    Assert.Equal(DateTime.Now.ToString("MMM/d/yyyy"), Label(_Form, "lblDate"));
                    String _Time = Label(_Form, "lblTime");
                    // A change of the time label within 3 seconds shows its clock is running.
                    Assert.True(Ui.WaitUntil(() => Label(_Form, "lblTime") != _Time, 3000));
                    ToolStripStatusLabel _Connection = Ui.Get<ToolStripStatusLabel>(_Form, "lblConnectionStatus");
                    Assert.Equal("Connected", _Connection.ToolTipText);
                    Assert.NotNull(_Connection.Image);
                    Ui.CloseWindow(_Form);
                }
            });
        }

        [Fact]
        public void StatusBarKeepsNotAvailableWithoutAMenu()
        {
            Ui.Run(() =>
            {
                using (Instrument _Instrument = new Instrument())
                {
                    // Asleep, the instrument answers "?" and shows no menu.
                    Assert.True(_Instrument.Device.Sleep());
                    _Instrument.Serial.Close();
                    frmMain _Form = new frmMain(new[] { "9.9", _Instrument.PortName, "9600" });
                    _Form.Show();
                    // With no menu in the reply, the labels keep "N/A".
                    Assert.True(Ui.WaitUntil(() => Label(_Form, "lblSerialNumber") == "N/A"));
                    Assert.Equal("N/A", Label(_Form, "lblDate"));
                    Assert.Equal("N/A", Label(_Form, "lblConfiguration"));
                    Ui.CloseWindow(_Form);
                }
            });
        }

        [Fact]
        public void StartsWithoutAPortFromTheSettings()
        {
            Ui.Run(() =>
            {
                using (Instrument _Instrument = new Instrument("", false))
                {
                    // Started with no port argument, the form asks through the settings dialog,
                    // and this answer supplies the port name.
                    Ui.Answer<frmSettings>(_Settings =>
                    {
                        ((frmSettings.Settings)Ui.Get<PropertyGrid>(_Settings, "pgdSettings").SelectedObject).Com.PortName = _Instrument.PortName;
                        _Settings.DialogResult = DialogResult.OK;
                    });
                    frmMain _Form = new frmMain(new[] { "9.9" });
                    _Form.Show();
                    Assert.True(Ui.WaitUntil(() => Label(_Form, "lblSerialNumber") == "1234"));
                    Assert.Equal(_Instrument.PortName, Label(_Form, "lblCOMport"));
                    Ui.CloseWindow(_Form);
                }
            });
        }

        [Fact]
        public void ClosesWithABusyMessageWhenNoPortOpens()
        {
            Ui.Run(() =>
            {
                List<String> _Messages = new List<String>();
                // Cancelling the settings dialog leaves no port, and the form closes after a "COM
                // port is busy" message.
                Ui.Answer<frmSettings>(_Settings => _Settings.DialogResult = DialogResult.Cancel);
                Ui.AnswerMessage(_Messages);
                frmMain _Form = new frmMain(new[] { "9.9" });
                _Form.Show();
                // The form may be disposed or only hidden, and either counts as closed.
                Assert.True(Ui.WaitUntil(() => _Form.IsDisposed || !_Form.Visible));
                Ui.Drain();
                Assert.Contains("COM port is busy", _Messages.Single());

                Ui.AnswerMessage(_Messages);
                // A port path that cannot be opened ends the same way and adds a second busy
                // message.
                _Form = new frmMain(new[] { "9.9", "/tmp/no-such-port", "9600" });
                _Form.Show();
                Assert.True(Ui.WaitUntil(() => _Form.IsDisposed || !_Form.Visible));
                Ui.Drain();
                Assert.Equal(2, _Messages.Count(_M => _M.Contains("COM port is busy")));
            });
        }

        [Fact]
        public void SettingsButtonReopensThePort()
        {
            Ui.Run(() =>
            {
                using (Instrument _Instrument = new Instrument("", false))
                {
                    frmMain _Form = Open(_Instrument);
                    // The dialog's settings object is edited before OK, so the form reopens its
                    // port at 19200.
                    Ui.Answer<frmSettings>(_Settings =>
                    {
                        ((frmSettings.Settings)Ui.Get<PropertyGrid>(_Settings, "pgdSettings").SelectedObject).Com.BaudRate = 19200;
                        _Settings.DialogResult = DialogResult.OK;
                    });
                    Ui.Click(_Form, "btnSettings_Click");
                    SerialCommunication _Serial = Ui.Get<SerialCommunication>(_Form, "_Serial");
                    Assert.Equal(SerialCommunication.BaudRates.n019200, _Serial.iBaudRate);
                    Assert.True(_Serial.IsOpen);
                    // The label may change after the port reopens, so it is waited for.
                    Assert.True(Ui.WaitUntil(() => Label(_Form, "lblBaudRate") == "19200"));

                    // Cancel leaves the settings and the port as they were.
                    Ui.Answer<frmSettings>(_Settings =>
                    {
                        ((frmSettings.Settings)Ui.Get<PropertyGrid>(_Settings, "pgdSettings").SelectedObject).Com.BaudRate = 38400;
                        _Settings.DialogResult = DialogResult.Cancel;
                    });
                    Ui.Click(_Form, "btnSettings_Click");
                    // The form's _Settings still reads 19200, so edits made in a cancelled dialog
                    // never reach it.
                    Assert.Equal(19200, Ui.Get<frmSettings.Settings>(_Form, "_Settings").Com.BaudRate);
                    Assert.Equal(SerialCommunication.BaudRates.n019200, _Serial.iBaudRate);
                    Ui.CloseWindow(_Form);
                }
            });
        }

        [Fact]
        public void TypingGoesToTheInstrument()
        {
            Ui.Run(() =>
            {
                using (Instrument _Instrument = new Instrument("", false))
                {
                    frmMain _Form = Open(_Instrument);
                    TerminalControl _Terminal = Screen(_Form);
                    // "1" then Enter picks the first menu entry, which answers with the "Change
                    // [N] ? " prompt.
                    Key(_Terminal, Keys.D1, '1');
                    Key(_Terminal, Keys.Return, '\r');
                    Assert.True(Ui.WaitUntil(() => _Terminal.Text.EndsWith("Change [N] ? ")));
                    // Ctrl+C goes out as character 3 and is echoed as "^C" on a line of its own.
                    Key(_Terminal, Keys.C | Keys.Control, '\u0003');
                    Assert.True(Ui.WaitUntil(() => _Terminal.Text.EndsWith("^C\r\n")));
                    // Ctrl+A is sent with no check on the screen.
                    Key(_Terminal, Keys.A | Keys.Control, '\u0001');

                    // Left raises no key press, and the next character still goes out. The
                    // instrument's backspace removes the echoed character.
                    Ui.Call(_Terminal, "OnKeyDown", new KeyEventArgs(Keys.Left));
                    Key(_Terminal, Keys.X, 'x');
                    // The x showing right after "^C\r\n" proves the Left key neither sent a
                    // character nor swallowed the next one.
                    Assert.True(Ui.WaitUntil(() => _Terminal.Text.EndsWith("^C\r\nx")));
                    Key(_Terminal, Keys.Back, '\b');
                    Assert.True(Ui.WaitUntil(() => _Terminal.Text.EndsWith("^C\r\n")));

                    // Up resends the last line from the history.
                    Ui.Call(_Terminal, "OnKeyDown", new KeyEventArgs(Keys.Up));
                    // Up resends "1", the last line typed; Down then brings another "1", so the
                    // text ends in "11".
                    Assert.True(Ui.WaitUntil(() => _Terminal.Text.EndsWith("^C\r\n1")));
                    Ui.Call(_Terminal, "OnKeyDown", new KeyEventArgs(Keys.Down));
                    Assert.True(Ui.WaitUntil(() => _Terminal.Text.EndsWith("^C\r\n11")));

                    // End of file characters are dropped and the bell is not printed.
                    _Terminal.PrintMessage("a\u001Ab");
                    _Terminal.PrintMessage("\u0007c");
                    Assert.True(Ui.WaitUntil(() => _Terminal.Text.EndsWith("11abc")));

                    // The caret starts at the end so PageUp can move it back, and PageDown must
                    // return it there.
                    _Terminal.SelectionStart = _Terminal.Text.Length;
                    Ui.Call(_Terminal, "OnKeyDown", new KeyEventArgs(Keys.PageUp));
                    Assert.True(_Terminal.SelectionStart < _Terminal.Text.Length);
                    Ui.Call(_Terminal, "OnKeyDown", new KeyEventArgs(Keys.PageDown));
                    Assert.Equal(_Terminal.Text.Length, _Terminal.SelectionStart);
                    Ui.CloseWindow(_Form);
                }
            });
        }

        [Fact]
        public void WakeUpSendsThreeCtrlC()
        {
            Ui.Run(() =>
            {
                using (Instrument _Instrument = new Instrument("", false))
                {
                    frmMain _Form = Open(_Instrument);
                    // The form's own DeviceHelper puts the instrument to sleep, so the button
                    // starts from the state the form tracks.
                    Assert.True(Ui.Get<DeviceHelper>(_Form, "_DeviceHelper").Sleep());
                    Ui.Click(_Form, "btnWakeup_Click");
                    // The screen must end with the sleeping "?" followed by echoed "^C" lines.
                    Assert.True(Ui.WaitUntil(() => Screen(_Form).Text.EndsWith("?^C\r\n^C\r\n")));
                    Ui.CloseWindow(_Form);
                }
            });
        }

        [Fact]
        public void CopiesAndPastesText()
        {
            Ui.Run(() =>
            {
                using (Instrument _Instrument = new Instrument("", false))
                {
                    frmMain _Form = Open(_Instrument);
                    TerminalControl _Terminal = Screen(_Form);
                    // Selects an eight-character word from the banner shown at connect.
                    _Terminal.Select(_Terminal.Text.IndexOf("RentaTor"), 8);
                    Ui.Click(_Form, "btnCopy_Click");
                    Assert.Equal("RentaTor", ControlHelper.GetFromClipBoard());
                    _Terminal.Select(0, 0);
                    // With an empty selection, copy takes the whole screen text.
                    Ui.Click(_Form, "btnCopy_Click");
                    Assert.Equal(_Terminal.Text, ControlHelper.GetFromClipBoard());

                    ControlHelper.SendToClipboard("pasted text");
                    // Paste sends the clipboard text to the instrument, which echoes it onto the
                    // screen.
                    Ui.Click(_Form, "btnPaste_Click");
                    Assert.True(Ui.WaitUntil(() => _Terminal.Text.EndsWith("pasted text")));
                    Ui.CloseWindow(_Form);
                }
            });
        }

        [Fact]
        public void PastesEachDateOnce()
        {
            Ui.Run(() =>
            {
                using (Instrument _Instrument = new Instrument("", false))
                {
                    frmMain _Form = Open(_Instrument);
                    TerminalControl _Terminal = Screen(_Form);
                    // Runs twice so the date window is opened, used, closed and opened again;
                    // _Window is also the number of pastes expected so far.
                    for (int _Window = 1; _Window <= 2; _Window++)
                    {
                        Ui.Click(_Form, "btnPasteDate_Click");
                        // Two clicks still leave a single frmDateTime open, as Single checks.
                        Ui.Click(_Form, "btnPasteDate_Click");
                        frmDateTime _Dates = Application.OpenForms.OfType<frmDateTime>().Single();
                        // The date comes from dtpDate and the time from tmpTime, whose own date is
                        // ignored: Feb 3 2031 and 04:05:06 give "02/03/2031 04:05:06".
                        Ui.Get<DateTimePicker>(_Dates, "dtpDate").Value = new DateTime(2031, 2, 3);
                        Ui.Get<TimePicker>(_Dates, "tmpTime").Value = new DateTime(2000, 1, 1, 4, 5, 6);
                        Ui.Wait(700);
                        Ui.Get<Button>(_Dates, "btnPaste").PerformClick();
                        // Each round adds exactly one pasted date, so the count equals the round
                        // number.
                        Assert.True(Ui.WaitUntil(() => Count(_Terminal.Text, "02/03/2031 04:05:06") == _Window));
                        _Dates.Close();
                        // Closing the window clears its single instance, so the next round opens a
                        // new one.
                        Assert.False(frmDateTime.HasInstance);
                    }
                    Ui.Wait(1000);
                    // After one more second the count is still two, so no paste arrives late or
                    // twice.
                    Assert.Equal(2, Count(_Terminal.Text, "02/03/2031 04:05:06"));
                    Ui.CloseWindow(_Form);
                }
            });
        }

        [Fact]
        public void TimePickerValueFollowsItsFields()
        {
            Ui.Run(() =>
            {
                Form _Form = new Form();
                TimePicker _Picker = new TimePicker();
                _Form.Controls.Add(_Picker);
                _Form.Show();
                // Only the time of day is kept: Value reports today's date with 23:59:58.
                _Picker.Value = new DateTime(2000, 1, 1, 23, 59, 58);
                Assert.True(Ui.WaitUntil(() => _Picker.Value.TimeOfDay == new TimeSpan(23, 59, 58)));
                Assert.Equal(DateTime.Today, _Picker.Value.Date);
                Assert.Equal("23:59:58", _Picker.Text);
                // A field emptied or pasted into through its context menu reads as its minimum.
                Ui.Get<TextBox>(_Picker, "txtMinute").Text = String.Empty;
                Ui.Get<TextBox>(_Picker, "txtSecond").Text = "ab";
                // An emptied minute and "ab" in the seconds both read as 0, so 23:59:58 becomes
                // 23:00:00.
                Assert.True(Ui.WaitUntil(() => _Picker.Text == "23:00:00"));
                Assert.Equal(new TimeSpan(23, 0, 0), _Picker.Value.TimeOfDay);
                _Picker.SetToCurrentTime();
                // SetToCurrentTime is checked against the clock with two seconds of slack, since
                // the picker keeps ticking.
                Assert.True(Ui.WaitUntil(() => Math.Abs((_Picker.Value - DateTime.Now).TotalSeconds) < 2));
                _Form.Close();
                // Its clock stops with the control.
                Assert.False(Ui.Get<Timer>(_Picker, "_tmrTimeTracker").Enabled);
            });
        }

        [Fact]
        public void ChoicesReturnTheChosenValuesOrNull()
        {
            Ui.Run(() =>
            {
                // Three items, the first and third marked Selected; the answers below read back
                // the values of the selected items.
                frmChoices.Options _Options = new frmChoices.Options()
                {
                    Title = "Pick",
                    Header = "Choose",
                    ChoiceItems = new List<frmChoices.Options.Items>()
                    {
                        new frmChoices.Options.Items() { Value = 1, Selected = true, Description = "One" },
                        new frmChoices.Options.Items() { Value = 2, Selected = false, Description = "Two" },
                        new frmChoices.Options.Items() { Value = 3, Selected = true, Description = "Three" }
                    }
                };
                Ui.Answer<frmChoices>(_Choices => _Choices.DialogResult = DialogResult.Cancel);
                // Cancel returns null whatever is selected.
                Assert.Null(frmChoices.ShowForm(_Options, true, 248));

                _Options.Multiple = true;
                Ui.Answer<frmChoices>(_Choices => _Choices.DialogResult = DialogResult.OK);
                // With Multiple on, OK returns the values of every selected item in list order: 1
                // and 3.
                Assert.Equal(new Object[] { 1, 3 }, frmChoices.ShowForm(_Options, false, 248));

                _Options.Multiple = false;
                _Options.DropDown = true;
                _Options.ChoiceItems[0].Selected = false;
                Ui.Answer<frmChoices>(_Choices => _Choices.DialogResult = DialogResult.OK);
                // As a single-choice drop-down with the first item deselected, OK returns only the
                // value still selected, 3.
                Assert.Equal(new Object[] { 3 }, frmChoices.ShowForm(_Options, true, 248));

                Ui.Answer<frmPassword>(_Password => _Password.DialogResult = DialogResult.Cancel);
                // Cancel gives an empty string, while OK on an untouched box returns the default
                // text passed in.
                Assert.Equal(String.Empty, frmPassword.ShowForm("Password?", "Title", "default"));
                Ui.Answer<frmPassword>(_Password => _Password.DialogResult = DialogResult.OK);
                Assert.Equal("default", frmPassword.ShowForm("Password?", "Title", "default"));
            });
        }
    }
}
