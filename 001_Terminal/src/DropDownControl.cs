using System;
using System.Drawing;
using System.Windows.Forms;

namespace Terminal
{
    /// <summary>
    /// Base of controls that show their Text in an anchor box of AnchorSize and drop a control
    /// down below it when clicked, like a combo box.
    /// </summary>
    public class DropDownControl : UserControl
    {
        private ToolStripDropDown _DropDown;
        private Size _AnchorSize = new Size(121, 21);

        /// <summary>
        /// Size of the box shown while the control is closed.
        /// </summary>
        public Size AnchorSize
        {
            get { return _AnchorSize; }
            set
            {
                _AnchorSize = value;
                Size = value;
            }
        }

        /// <summary>
        /// Moves DropDownItem off this control into the drop-down, and shrinks the control to the
        /// anchor box.
        /// </summary>
        public void InitializeDropDown(Control DropDownItem)
        {
            Controls.Remove(DropDownItem);
            ToolStripControlHost _Host = new ToolStripControlHost(DropDownItem) { Margin = Padding.Empty, Padding = Padding.Empty, AutoSize = false, Size = DropDownItem.Size };
            _DropDown = new ToolStripDropDown() { Padding = Padding.Empty };
            _DropDown.Items.Add(_Host);
            Size = AnchorSize;
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            Rectangle _Box = new Rectangle(0, 0, AnchorSize.Width - 1, AnchorSize.Height - 1);
            e.Graphics.FillRectangle(SystemBrushes.Window, _Box);
            e.Graphics.DrawRectangle(SystemPens.ControlDark, _Box);
            Rectangle _Button = new Rectangle(AnchorSize.Width - AnchorSize.Height, 1, AnchorSize.Height - 1, AnchorSize.Height - 2);
            ControlPaint.DrawComboButton(e.Graphics, _Button, ButtonState.Normal);
            TextRenderer.DrawText(e.Graphics, Text, Font, new Rectangle(2, 0, _Button.Left - 2, AnchorSize.Height), ForeColor, TextFormatFlags.VerticalCenter);
        }

        protected override void OnTextChanged(EventArgs e)
        {
            base.OnTextChanged(e);
            Invalidate();
        }

        protected override void OnClick(EventArgs e)
        {
            base.OnClick(e);
            if (_DropDown != null) _DropDown.Show(this, new Point(0, AnchorSize.Height));
        }
    }
}
