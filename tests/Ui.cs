using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Threading;
using System.Windows.Forms;

namespace Tests
{
    /// <summary>
    /// Drives windows from tests: runs a body on a window thread, waits while pumping messages,
    /// reaches private members, and answers dialogs as a user would.
    /// </summary>
    public static class Ui
    {
        private const BindingFlags Members = BindingFlags.Instance | BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.Public;

        /// <summary>
        /// Folder of a stand-in for xdg-open that records what the programs open.
        /// </summary>
        public static readonly String Opened = Path.Combine(Path.GetTempPath(), "opened" + Guid.NewGuid().ToString("N"));

        static Ui()
        {
            Directory.CreateDirectory(Opened);
            File.WriteAllText(Path.Combine(Opened, "xdg-open"), "#!/bin/sh\necho \"$1\" >> \"" + Path.Combine(Opened, "opened.txt") + "\"\n");
            Process.Start("chmod", "+x " + Path.Combine(Opened, "xdg-open")).WaitForExit();
            Environment.SetEnvironmentVariable("PATH", Opened + ":" + Environment.GetEnvironmentVariable("PATH"));
        }

        public static String[] OpenedPaths()
        {
            String _File = Path.Combine(Opened, "opened.txt");
            return File.Exists(_File) ? File.ReadAllLines(_File) : new String[0];
        }

        public static void Run(Action Body)
        {
            Exception _Error = null;
            Thread _Thread = new Thread(() =>
            {
                try { Body(); }
                catch (Exception _E) { _Error = _E; }
            });
            _Thread.SetApartmentState(ApartmentState.STA);
            _Thread.Start();
            _Thread.Join();
            if (_Error != null) ExceptionDispatchInfo.Capture(_Error).Throw();
        }

        public static Boolean WaitUntil(Func<Boolean> Condition, int Milliseconds = 15000)
        {
            Stopwatch _Watch = Stopwatch.StartNew();
            while (_Watch.ElapsedMilliseconds < Milliseconds)
            {
                Application.DoEvents();
                if (Condition()) return true;
                Thread.Sleep(20);
            }
            return false;
        }

        public static void Wait(int Milliseconds)
        {
            WaitUntil(() => false, Milliseconds);
        }

        public static T Get<T>(Object Instance, String Name)
        {
            return (T)Instance.GetType().GetField(Name, Members).GetValue(Instance);
        }

        public static Object Call(Object Instance, String Name, params Object[] Arguments)
        {
            return Instance.GetType().GetMethod(Name, Members).Invoke(Instance, Arguments);
        }

        public static void Click(Object Instance, String Handler)
        {
            Call(Instance, Handler, null, EventArgs.Empty);
        }

        /// <summary>
        /// Answers the next shown window that Match accepts with Act. A timer looks for it, so
        /// modal windows are answered too.
        /// </summary>
        public static void Answer(Func<Form, Boolean> Match, Action<Form> Act)
        {
            System.Windows.Forms.Timer _Timer = new System.Windows.Forms.Timer() { Interval = 100 };
            _Timer.Tick += (_s, _e) =>
            {
                Form _Form = Application.OpenForms.Cast<Form>().LastOrDefault(_F => _F.Visible && Match(_F));
                if (_Form == null) return;
                _Timer.Dispose();
                Act(_Form);
            };
            _Timer.Start();
        }

        public static void Answer<TForm>(Action<TForm> Act) where TForm : Form
        {
            Answer(_F => _F is TForm, _F => Act((TForm)_F));
        }

        /// <summary>
        /// Answers the next message box with Result, and adds its text to Texts.
        /// </summary>
        public static void AnswerMessage(List<String> Texts, DialogResult Result = DialogResult.OK)
        {
            Answer(_F => _F.GetType().Name == "MessageBoxForm", _F =>
            {
                Texts.Add(Get<String>(_F, "msgbox_text"));
                _F.DialogResult = Result;
            });
        }

        /// <summary>
        /// Answers the next file dialog with the file at Path.
        /// </summary>
        public static void AnswerFile(String Path)
        {
            Answer(_F => _F.GetType().Name == "DialogForm", _F =>
            {
                FileDialog _Dialog = Get<FileDialog>(_F, "owner");
                Get<ComboBox>(_Dialog, "fileNameComboBox").Text = Path;
                Get<Button>(_Dialog, "openSaveButton").PerformClick();
            });
        }
    }
}
