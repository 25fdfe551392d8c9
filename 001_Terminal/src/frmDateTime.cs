using System;
using System.Windows.Forms;

namespace Terminal
{
    /// <summary>
    /// Date and time window, one at a time. Paste raises DateTimePasted with the chosen date and
    /// time. Closing the window clears the instance and the event's handlers.
    /// </summary>
    public partial class frmDateTime : Form
    {
        public class DateTimePastedEventArgs : EventArgs
        {
            public DateTime Value { get; private set; }

            public DateTimePastedEventArgs(DateTime Value)
            {
                this.Value = Value;
            }
        }

        public static event EventHandler<DateTimePastedEventArgs> DateTimePasted;

        private static frmDateTime _Instance;

        public static Boolean HasInstance
        {
            get { return _Instance != null; }
        }

        public frmDateTime()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Shows the window, or brings the open one forward.
        /// </summary>
        public static void ShowForm(IWin32Window Owner)
        {
            if (_Instance == null)
            {
                _Instance = new frmDateTime();
                _Instance.Show(Owner);
            }
            else
            {
                _Instance.Activate();
            }
        }

        private void btnPaste_Click(object sender, EventArgs e)
        {
            DateTime _Value = dtpDate.Value.Date + tmpTime.Value.TimeOfDay;
            if (DateTimePasted != null) DateTimePasted(this, new DateTimePastedEventArgs(_Value));
        }

        private void btnClose_Click(object sender, EventArgs e)
        {
            Close();
        }

        private void frmDateTime_FormClosed(object sender, FormClosedEventArgs e)
        {
            _Instance = null;
            DateTimePasted = null;
        }
    }
}
