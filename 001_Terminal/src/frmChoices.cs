/*
 * Builds a modal choice dialog from an Options description and returns the Values of the chosen
 * items. The private constructor fills the flow panel either with one drop-down list or with one
 * check box or radio button per item, and each button carries its item in Tag. ShowForm runs the
 * dialog and, on OK, GetSelectedValues reads the choices back from the drop-down or from the
 * buttons' Tags before the form is disposed.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace Terminal
{
    /// <summary>
    /// Lets the user pick from a list: radio buttons for one choice, check boxes when Multiple is
    /// set, or a drop-down list when DropDown is set.
    /// </summary>
    public partial class frmChoices : Form
    {
        public class Options
        {
            public String Title { get; set; }
            public String Header { get; set; }
            public Boolean Multiple { get; set; }
            public Boolean DropDown { get; set; }
            public List<Items> ChoiceItems { get; set; }

            public class Items
            {
                public Object Value { get; set; }
                public Boolean Selected { get; set; }
                public String Description { get; set; }
            }
        }

        private ComboBox _DropDown;

        private frmChoices(Options Options, Boolean AllowCancel, Int32 Width)
        {
            InitializeComponent();
            Text = Options.Title;
            // 24 is the panel padding of 9 plus the control margin of 3 on each side, so with a
            // Width of 248 the header wraps at 224 pixels.
            lblHeader.MaximumSize = new Size(Width - 24, 0);
            lblHeader.Text = Options.Header;
            btnCancel.Visible = AllowCancel;
            if (Options.DropDown)
            {
                _DropDown = new ComboBox() { DropDownStyle = ComboBoxStyle.DropDownList, Width = Width - 24, DisplayMember = "Description" };
                _DropDown.Items.AddRange(Options.ChoiceItems.ToArray());
                // When no item is marked Selected, FirstOrDefault gives null and nothing is
                // preselected; when several are marked, the first one wins.
                _DropDown.SelectedItem = Options.ChoiceItems.FirstOrDefault(_I => _I.Selected);
                pnlChoices.Controls.Add(_DropDown);
            }
            else
            {
                foreach (Options.Items _Item in Options.ChoiceItems)
                {
                    // Radio buttons that share the panel form one group, so only one of them stays
                    // checked.
                    ButtonBase _Button = Options.Multiple ? (ButtonBase)new CheckBox() { Checked = _Item.Selected } : new RadioButton() { Checked = _Item.Selected };
                    _Button.Text = _Item.Description;
                    _Button.Tag = _Item;
                    _Button.AutoSize = true;
                    pnlChoices.Controls.Add(_Button);
                }
            }
            // The height fits every choice plus the button strip, so the dialog grows with the
            // number of items.
            ClientSize = new Size(Width, pnlChoices.PreferredSize.Height + pnlButtons.Height);
        }

        /// <summary>
        /// Returns the Values of the chosen items, or null when the dialog is cancelled. AllowCancel
        /// shows a Cancel button; without it the window's close box still cancels.
        /// </summary>
        public static List<Object> ShowForm(Options Options, Boolean AllowCancel, Int32 Width)
        {
            using (frmChoices _Form = new frmChoices(Options, AllowCancel, Width))
            {
                // The values are read inside the using block, while the controls still exist.
                return _Form.ShowDialog() == DialogResult.OK ? _Form.GetSelectedValues() : null;
            }
        }

        private List<Object> GetSelectedValues()
        {
            if (_DropDown != null)
            {
                return new List<Object>() { ((Options.Items)_DropDown.SelectedItem).Value };
            }
            // The header label is not a ButtonBase, so OfType skips it, and the results keep the
            // panel's item order.
            return pnlChoices.Controls.OfType<ButtonBase>()
                .Where(_B => (_B is CheckBox && ((CheckBox)_B).Checked) || (_B is RadioButton && ((RadioButton)_B).Checked))
                .Select(_B => ((Options.Items)_B.Tag).Value).ToList();
        }
    }
}
