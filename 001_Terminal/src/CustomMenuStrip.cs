/*
 * A menu strip that acts on the first click even while its window is inactive. When base handling
 * answers WM_MOUSEACTIVATE with activate-and-eat, the answer becomes plain activate, so the click
 * is not discarded.
 */
using System;
using System.Windows.Forms;


namespace Terminal
{
    public class CustomMenuStrip : MenuStrip
    {
        internal const UInt32 WM_MOUSEACTIVATE = 0x21;
        internal const UInt32 MA_ACTIVATEANDEAT = 0x0002;
        internal const UInt32 MA_ACTIVATE = 0x0001;


        protected override void WndProc(ref Message m)
        {
            base.WndProc(ref m);

            if (m.Msg == WM_MOUSEACTIVATE && m.Result == (IntPtr)MA_ACTIVATEANDEAT)
            {
                m.Result = (IntPtr)MA_ACTIVATE;
            }
        }
    }
}
