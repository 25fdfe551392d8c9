using System;
using System.Collections.Concurrent;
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

        /// <summary>
        /// Runs Body on the one window thread of the tests. As in a program, every window lives on
        /// one thread, where background workers also report back.
        /// </summary>
        public static void Run(Action Body)
        {
            Exception _Error = null;
            ManualResetEvent _Done = new ManualResetEvent(false);
            Work.Add(() =>
            {
                try { Body(); }
                catch (Exception _E) { _Error = _E; }
                _Done.Set();
            });
            _Done.WaitOne();
            if (_Error != null) ExceptionDispatchInfo.Capture(_Error).Throw();
        }

        private static readonly BlockingCollection<Action> Work = StartWindowThread();

        private static BlockingCollection<Action> StartWindowThread()
        {
            BlockingCollection<Action> _Work = new BlockingCollection<Action>();
            Thread _Thread = new Thread(() =>
            {
                SynchronizationContext.SetSynchronizationContext(new WindowsFormsSynchronizationContext());
                foreach (Action _Action in _Work.GetConsumingEnumerable()) _Action();
            }) { IsBackground = true };
            _Thread.SetApartmentState(ApartmentState.STA);
            _Thread.Start();
            return _Work;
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

        /// <summary>
        /// Pumps messages while the delayed status updates of a form that closed itself while
        /// loading fire into it and fail; a program has ended by then.
        /// </summary>
        public static void Drain(int Milliseconds = 3200)
        {
            Stopwatch _Watch = Stopwatch.StartNew();
            while (_Watch.ElapsedMilliseconds < Milliseconds)
            {
                try { Application.DoEvents(); }
                catch (InvalidOperationException) { }
                Thread.Sleep(20);
            }
        }

        /// <summary>
        /// Closes Form once its delayed status updates (3 s at the most) have run, so that none
        /// fires into a later test after the form is gone.
        /// </summary>
        public static void CloseWindow(Form Form)
        {
            Wait(3200);
            Form.Close();
        }

        public static T Get<T>(Object Instance, String Name)
        {
            Type _Type = Instance.GetType();
            while (_Type.GetField(Name, Members) == null) _Type = _Type.BaseType;
            return (T)_Type.GetField(Name, Members).GetValue(Instance);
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
