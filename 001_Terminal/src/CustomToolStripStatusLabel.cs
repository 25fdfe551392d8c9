/*
 * A status label that paints its own text, starting at the label's top-left corner. Text longer
 * than the label's width ends in an ellipsis. The default margin leaves a gap of 4 pixels at the
 * top.
 */
using System.Drawing;
using System.Windows.Forms;


namespace Terminal
{
    public class CustomToolStripStatusLabel : ToolStripStatusLabel
    {
        public CustomToolStripStatusLabel() : base()
        {
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            TextFormatFlags Flags = TextFormatFlags.EndEllipsis;
            Rectangle Rectangle = new Rectangle(0, 0, Bounds.Width, Bounds.Height);
            TextRenderer.DrawText(e.Graphics, Text, Font, Rectangle, ForeColor, Flags);
        }

        protected override Padding DefaultMargin
        {
            get
            {
                return new Padding(0, 4, 0, 0);
            }
        }
    }
}
