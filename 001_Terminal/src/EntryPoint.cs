using System;
using System.Windows.Forms;

namespace Terminal
{
    static class EntryPoint
    {
        /// <summary>
        /// Runs the terminal window. The arguments are the version shown in the title, then
        /// optionally the port name and the baud rate.
        /// </summary>
        [STAThread]
        static void Main(string[] args)
        {
            Application.EnableVisualStyles();
            Application.Run(new frmMain(args));
        }
    }
}
