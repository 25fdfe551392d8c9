using System;
using System.Windows.Forms;

namespace Updater
{
    static class EntryPoint
    {
        /// <summary>
        /// Runs the update window with SERVER_URL APP VERSION Silent|Normal. With fewer than four
        /// arguments the form closes itself in its constructor, and nothing is run.
        /// </summary>
        [STAThread]
        static void Main(string[] args)
        {
            Application.EnableVisualStyles();
            frmMain _Form = new frmMain(args);
            if (!_Form.IsDisposed)
            {
                Application.Run(_Form);
            }
        }
    }
}
