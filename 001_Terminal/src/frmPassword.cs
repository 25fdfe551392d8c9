using System;
using System.Windows.Forms;

namespace Terminal
{
    /// <summary>
    /// Asks for a password with a masked entry.
    /// </summary>
    public partial class frmPassword : Form
    {
        public frmPassword()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The entry starts with DefaultPassword. Returns what was entered on OK, and an empty
        /// string on cancel.
        /// </summary>
        public static String ShowForm(String Message, String Title, String DefaultPassword)
        {
            using (frmPassword _Form = new frmPassword())
            {
                _Form.Text = Title;
                _Form.lblMessage.Text = Message;
                _Form.txtPassword.Text = DefaultPassword;
                return _Form.ShowDialog() == DialogResult.OK ? _Form.txtPassword.Text : String.Empty;
            }
        }
    }
}
