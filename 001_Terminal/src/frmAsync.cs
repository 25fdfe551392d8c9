using System;
using System.Windows.Forms;

namespace Terminal
{
    /// <summary>
    /// Progress dialog for work that runs in the background. It has no close box: its caller closes
    /// it when the work ends. Cancel only raises the Cancel event.
    /// </summary>
    public partial class frmAsync : Form
    {
        public event EventHandler Cancel;

        public frmAsync(String Title, String Description, Boolean AllowCancel)
        {
            // The title comes first: Mono sizes a window without a control box by its title then.
            Text = Title;
            InitializeComponent();
            this.Description = Description;
            this.AllowCancel = AllowCancel;
        }

        public String Description
        {
            get { return lblDescription.Text; }
            set { lblDescription.Text = value; }
        }

        /// <summary>
        /// Percentage shown by the bar, 0 to 100.
        /// </summary>
        public Int32 Progress
        {
            get { return pgbProgress.Value; }
            set { pgbProgress.Value = value; }
        }

        /// <summary>
        /// True shows a moving bar for work whose progress is not known.
        /// </summary>
        public Boolean AutoProgress
        {
            get { return pgbProgress.Style == ProgressBarStyle.Marquee; }
            set { pgbProgress.Style = value ? ProgressBarStyle.Marquee : ProgressBarStyle.Continuous; }
        }

        public Boolean AllowCancel
        {
            get { return btnCancel.Enabled; }
            set { btnCancel.Enabled = value; }
        }

        private void btnCancel_Click(object sender, EventArgs e)
        {
            if (Cancel != null) Cancel(this, EventArgs.Empty);
        }
    }
}
