/*
 * Implements a drop-down time picker: hour, minute and second text boxes with plus and minus
 * buttons, and a check box that shows the running clock. A half-second tracker timer rebuilds the
 * control's Text as HH:mm:ss. It takes the clock when the box is checked and joins the three
 * fields otherwise, and Value parses that Text back into a time on today's date. Holding a button
 * starts a repeat timer that steps its field, wrapping at the field's limits and speeding up the
 * longer it is held. Key presses are limited to digits and backspace, and each text change is
 * checked against the range stored in the box's Tag. Button steps, accepted key presses and the
 * Value setter uncheck the clock box.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace Terminal
{
    public partial class TimePicker : DropDownControl
    {
        #region Private Members
        /// <summary>
        /// Clock reading taken on the previous tracker tick; the next tick shows it in the check
        /// box caption before reading the clock again.
        /// </summary>
        private System.DateTime _CurrentTime;
        /// <summary>
        /// Fires every 500 ms once the control has loaded outside the designer, rebuilding Text on
        /// each tick.
        /// </summary>
        private Timer _tmrTimeTracker;

        /// <summary>
        /// Number of steps taken during the current press; it sets the repeat speed and is reset to
        /// zero on press, release and leave.
        /// </summary>
        private int _RepeatCount;
        /// <summary>
        /// Repeat timer for held buttons; its Tag holds the button being pressed so the tick knows
        /// which field to change.
        /// </summary>
        private Timer _tmrMultiClick;

        /// <summary>
        /// Stored first in each button's Tag to choose whether a step adds or subtracts one.
        /// </summary>
        private enum ClickDirection
        {
            Up,
            Down
        }
        #endregion

        #region Constructors
        public TimePicker()
        {
            InitializeComponent();

            // InitializeComponent must run first so that pnlDropDown exists before it is handed to
            // the base drop-down setup.
            base.InitializeDropDown(pnlDropDown);

        }
        #endregion

        #region Control Events
        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);

            // In the designer no timers or handlers are attached, so nothing ticks at design time
            // and Value returns the current time.
            if (!this.DesignMode)
            {
                // Both timers belong to components, so they are disposed with the control.
                _tmrTimeTracker = new System.Windows.Forms.Timer(components) { Interval = 500 };
                _tmrTimeTracker.Tick += new EventHandler(_tmrTimeTracker_Tick);
                _CurrentTime = DateTime.Now;
                // Calling the handler once fills the caption and Text right away instead of after
                // the first 500 ms interval.
                _tmrTimeTracker_Tick(_tmrTimeTracker, null);
                _tmrTimeTracker.Enabled = true;

                // A new Timer starts disabled, so this one runs only between a button press and
                // its release or leave.
                _tmrMultiClick = new Timer(components) { Interval = 1000 };
                _tmrMultiClick.Tick += new EventHandler(_tmrMultiClick_Tick);

                //buttons used to increase/decreasr the timer values        
                btnHourUp.Tag = new object[] { ClickDirection.Up, txtHour, 0, 23, null };
                // Each button Tag holds the step direction, the text box it changes and that box's
                // inclusive minimum and maximum, in the order the repeat tick reads them.
                btnHourDown.Tag = new object[] { ClickDirection.Down, txtHour, 0, 23, null };
                btnMinuteUp.Tag = new object[] { ClickDirection.Up, txtMinute, 0, 59, txtHour };
                btnMinuteDown.Tag = new object[] { ClickDirection.Down, txtMinute, 0, 59, txtHour };
                btnSecondUp.Tag = new object[] { ClickDirection.Up, txtSecond, 0, 59, txtMinute };
                btnSecondDown.Tag = new object[] { ClickDirection.Down, txtSecond, 0, 59, txtMinute };

                //used to validate any keystroke entered directly into the test boxes
                txtHour.Tag = new object[] { 0, 23 };
                // Each box's Tag holds its inclusive minimum and maximum, read by both the key
                // press and the text change handlers.
                txtMinute.Tag = new object[] { 0, 59 };
                txtSecond.Tag = new object[] { 0, 59 };

                // Text pasted or cut through the context menu raises no key press, so it is
                // checked when it changes.
                txtHour.TextChanged += new EventHandler(txt_TextChanged);
                txtMinute.TextChanged += new EventHandler(txt_TextChanged);
                txtSecond.TextChanged += new EventHandler(txt_TextChanged);
            }
        }

        /// <summary>
        /// Copies the previously read time into the caption and then reads the clock, so the
        /// caption lags the clock by up to one interval. With the box checked Text copies that
        /// caption; otherwise the fields are joined, giving "12:00:00" for the designer defaults.
        /// </summary>
        private void _tmrTimeTracker_Tick(object sender, EventArgs e)
        {
            chkUseCurrentTime.Text = _CurrentTime.ToString("HH:mm:ss");
            _CurrentTime = DateTime.Now;

            if (chkUseCurrentTime.Checked)
            {
                this.Text = chkUseCurrentTime.Text;
            }
            else
            {
                this.Text = string.Format("{0}:{1}:{2}", txtHour.Text, txtMinute.Text, txtSecond.Text);
            }
        }
        /// <summary>
        /// Records the pressed button for the tick, resets speed and count, then steps once at once
        /// so a single click changes the value by exactly one.
        /// </summary>
        private void btn_MouseDown(object sender, MouseEventArgs e)
        {
            _tmrMultiClick.Tag = sender;
            _tmrMultiClick.Interval = 500;
            _RepeatCount = 0;
            _tmrMultiClick_Tick(_tmrMultiClick, null);
            _tmrMultiClick.Enabled = true;
        }

        private void btn_MouseUp(object sender, MouseEventArgs e)
        {
            _tmrMultiClick.Enabled = false;
            _tmrMultiClick.Interval = 500;
            _RepeatCount = 0;
        }

        /// <summary>
        /// Stops repeating as soon as the pointer leaves the button, even while the mouse button is
        /// still down.
        /// </summary>
        private void btn_MouseLeave(object sender, EventArgs e)
        {
            _tmrMultiClick.Enabled = false;
            _tmrMultiClick.Interval = 500;
            _RepeatCount = 0;

        }

        /// <summary>
        /// Reads the direction, target box and limits from the Tag of the button held in the
        /// timer's Tag, so all six buttons share this handler.
        /// </summary>
        private void _tmrMultiClick_Tick(object sender, EventArgs e)
        {
            System.Windows.Forms.Control parms = (System.Windows.Forms.Control)((System.Windows.Forms.Timer)sender).Tag;
            ClickDirection dir = (ClickDirection)(((object[])parms.Tag)[0]);
            TextBox txt = (TextBox)((object[])parms.Tag)[1];
            int minVal = (int)((object[])parms.Tag)[2];
            int maxVal = (int)((object[])parms.Tag)[3];
            TextBox childTxt = (TextBox)((object[])parms.Tag)[4];

            this.chkUseCurrentTime.Checked = false;

            // Relies on the box holding a number; txt_TextChanged replaces any other text with the
            // field's minimum.
            int val = Convert.ToInt32(txt.Text);
            if (dir == ClickDirection.Up)
            {
                val = val + 1;
            }
            else
            {
                val = val - 1;
            }

            // Values wrap. Stepping up from 23 hours gives 24, which is above the maximum and
            // becomes 0, and stepping down from 0 gives -1, which becomes 23.
            if (val > maxVal)
            {
                val = minVal;
            }

            if (val < minVal)
            {
                val = maxVal;
            }

            txt.Text = val.ToString("00");

            //trick to shift focus to somethign else so the Hour texbox won't actually the focus and highlight the value
            this.pnlDropDown.Focus();

            _RepeatCount++;

            //we try to simulate the way the clock in windows works when you are holding down the auto increment/decrement button
            //at first, it waits a little, then goes slightly faster
            //then goes even faster
            //goes really fast        
            if (_RepeatCount > 3)
            {
                _tmrMultiClick.Interval = 250;
            }
            else
            {
                _tmrMultiClick.Interval = 500;
            }
            // The step made on press brings the count to 1, and steps 2 and 3 keep 500 ms. From
            // the fourth step the delay is 250 ms, and from the fourteenth it is 100 ms, because
            // this test overrides the one above.
            if (_RepeatCount > 13)
            {
                _tmrMultiClick.Interval = 100;
            }
        }


        #endregion

        #region Public Members
        /// <summary>
        /// The currently selected time.
        /// </summary>
        [DefaultValue("2000-01-01 12:00:00")]
        public DateTime Value
        {
            // Parses Text rather than the fields, so "07:30:15" splits into three parts and yields
            // 07:30:15 today. Text is rebuilt only on tracker ticks, so a value just set appears
            // here after the next tick.
            get
            {
                if (!this.DesignMode)
                {
                    string[] p = this.Text.Split(":".ToCharArray(), StringSplitOptions.RemoveEmptyEntries);
                    return new DateTime(DateTime.Today.Year, DateTime.Today.Month, DateTime.Today.Day, Convert.ToInt32(p[0]), Convert.ToInt32(p[1]), Convert.ToInt32(p[2]));
                }
                else
                {
                    return DateTime.Now;
                }
            }
            set
            {
                // Unchecking first makes the next tick build Text from these fields instead of the
                // clock.
                this.chkUseCurrentTime.Checked = false;
                this.txtHour.Text = value.Hour.ToString("00");
                this.txtMinute.Text = value.Minute.ToString("00");
                this.txtSecond.Text = value.Second.ToString("00");

            }
        }

        /// <summary>
        /// Sets the current time to the computer's current time.
        /// </summary>
        public void SetToCurrentTime()
        {
            // The fields receive the current time, then checking the box makes Text follow the
            // clock from the next tick on.
            Value = DateTime.Now;
            chkUseCurrentTime.Checked = true;
        }

        #endregion
        /// <summary>
        /// Every key is marked handled, so the box never inserts text itself and this handler
        /// rewrites Text instead. Backspace drops the last digit and pads to two, turning "12" into
        /// "01". A digit is appended and kept only if the result fits the range. In the hour box
        /// "02" plus 3 reads as 23 and becomes "23", while "12" plus any digit reads as 120 or more
        /// and is ignored.
        /// </summary>
        private void txt_KeyPress(object sender, KeyPressEventArgs e)
        {
            e.Handled = true;

            char[] validKeys = new char[] { '0', '1', '2', '3', '4', '5', '6', '7', '8', '9' };
            TextBox txt = (TextBox)sender;

            if (e.KeyChar == 8) //backspace
            {
                if (txt.Text.Length > 0)
                {
                    this.chkUseCurrentTime.Checked = false;
                    txt.Text = txt.Text.Substring(0, txt.Text.Length - 1);
                    if (txt.Text.Length == 1)
                    {
                        txt.Text = "0" + txt.Text;
                    }
                    txt.SelectionStart = txt.Text.Length;
                }


            }
            else if (validKeys.Contains(e.KeyChar))
            {
                int minVal = (int)((object[])txt.Tag)[0];
                int maxVal = (int)((object[])txt.Tag)[1];
                int val1 = string.IsNullOrEmpty(txt.Text) ? 0 : Convert.ToInt32(txt.Text);
                int val2 = Convert.ToInt32(txt.Text + e.KeyChar.ToString());
                if (val2 >= minVal)
                {
                    if (val2 <= maxVal)
                    {
                        this.chkUseCurrentTime.Checked = false;

                        // Keeps two digits when the old value was zero: "00" plus 5 gives val1 0
                        // and val2 5, so the text becomes "05".
                        txt.Text = (val1==0? "0":string.Empty) +  val2.ToString();
                        if (txt.Text.Length == 1)
                        {
                            txt.Text = "0" + txt.Text;
                        }

                        txt.SelectionStart = txt.Text.Length;
                    }
                }
            }



        }

        /// <summary>
        /// Also runs after this class's own writes. Rewriting with the minimum raises it once more
        /// with an in-range value, so it settles; a blank box or "75" in the minute box becomes
        /// "00".
        /// </summary>
        private void txt_TextChanged(object sender, EventArgs e)
        {
            TextBox txt = (TextBox)sender;
            int minVal = (int)((object[])txt.Tag)[0];
            int maxVal = (int)((object[])txt.Tag)[1];
            int val;
            // Anything but a number within the field's range is replaced with the minimum.
            if (!int.TryParse(txt.Text, out val) || val < minVal || val > maxVal)
            {
                txt.Text = minVal.ToString("00");
            }
        }

        #region Private Methods
        /// <summary>
        /// Moves the selection start to the end of the text after clicks and key events, where
        /// txt_KeyPress appends digits.
        /// </summary>
        private void ClearSelection(object txt)
        {
            TextBox t = (TextBox)txt;
            t.SelectionStart = t.Text.Length;
        }

        private void txt_MouseUp(object sender, MouseEventArgs e)
        {
            ClearSelection(sender);
        }

        private void txt_KeyUp(object sender, KeyEventArgs e)
        {
            ClearSelection(sender);
        }

        private void txt_KeyDown(object sender, KeyEventArgs e)
        {
            ClearSelection(sender);
        }

        private void txt_MouseDown(object sender, MouseEventArgs e)
        {
            ClearSelection(sender);
        }

        #endregion
    }
    #region Visual Studio Generated Code
    partial class TimePicker
    {
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            // components holds the image list and both timers created in OnLoad, so disposing it
            // releases them with the control.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(TimePicker));
            this.btnHourUp = new System.Windows.Forms.Button();
            this.imlSymbols = new System.Windows.Forms.ImageList(this.components);
            this.btnHourDown = new System.Windows.Forms.Button();
            this.txtHour = new System.Windows.Forms.TextBox();
            this.txtMinute = new System.Windows.Forms.TextBox();
            this.btnMinuteDown = new System.Windows.Forms.Button();
            this.btnMinuteUp = new System.Windows.Forms.Button();
            this.label1 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.txtSecond = new System.Windows.Forms.TextBox();
            this.btnSecondDown = new System.Windows.Forms.Button();
            this.btnSecondUp = new System.Windows.Forms.Button();
            this.chkUseCurrentTime = new System.Windows.Forms.CheckBox();
            this.pnlDropDown = new System.Windows.Forms.Panel();
            this.pnlDropDown.SuspendLayout();
            this.SuspendLayout();

            //
            // btnHourUp
            //
            this.btnHourUp.ImageIndex = 0;
            this.btnHourUp.ImageList = this.imlSymbols;
            this.btnHourUp.Location = new System.Drawing.Point(4, 4);
            this.btnHourUp.Name = "btnHourUp";
            this.btnHourUp.Size = new System.Drawing.Size(40, 23);
            this.btnHourUp.TabIndex = 0;
            this.btnHourUp.TabStop = false;
            this.btnHourUp.UseVisualStyleBackColor = true;
            this.btnHourUp.MouseDown += new System.Windows.Forms.MouseEventHandler(this.btn_MouseDown);
            this.btnHourUp.MouseLeave += new System.EventHandler(this.btn_MouseLeave);
            this.btnHourUp.MouseUp += new System.Windows.Forms.MouseEventHandler(this.btn_MouseUp);
            //
            // imlSymbols
            //
            this.imlSymbols.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imlSymbols.ImageStream")));
            this.imlSymbols.TransparentColor = System.Drawing.Color.Magenta;
            this.imlSymbols.Images.SetKeyName(0, "Add_grey_16x_24.bmp");
            this.imlSymbols.Images.SetKeyName(1, "Remove_16_24.bmp");
            //
            // btnHourDown
            //
            this.btnHourDown.ImageIndex = 1;
            this.btnHourDown.ImageList = this.imlSymbols;
            this.btnHourDown.Location = new System.Drawing.Point(4, 53);
            this.btnHourDown.Name = "btnHourDown";
            this.btnHourDown.Size = new System.Drawing.Size(40, 23);
            this.btnHourDown.TabIndex = 0;
            this.btnHourDown.TabStop = false;
            this.btnHourDown.UseVisualStyleBackColor = true;
            this.btnHourDown.MouseDown += new System.Windows.Forms.MouseEventHandler(this.btn_MouseDown);
            this.btnHourDown.MouseLeave += new System.EventHandler(this.btn_MouseLeave);
            this.btnHourDown.MouseUp += new System.Windows.Forms.MouseEventHandler(this.btn_MouseUp);
            //
            // txtHour
            //
            this.txtHour.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.txtHour.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
            this.txtHour.Location = new System.Drawing.Point(4, 27);
            this.txtHour.Name = "txtHour";
            this.txtHour.Size = new System.Drawing.Size(40, 26);
            this.txtHour.TabIndex = 1;
            this.txtHour.TabStop = false;
            this.txtHour.Text = "12";
            this.txtHour.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            this.txtHour.KeyDown += new System.Windows.Forms.KeyEventHandler(this.txt_KeyDown);
            this.txtHour.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.txt_KeyPress);
            this.txtHour.KeyUp += new System.Windows.Forms.KeyEventHandler(this.txt_KeyUp);
            this.txtHour.MouseDown += new System.Windows.Forms.MouseEventHandler(this.txt_MouseDown);
            this.txtHour.MouseUp += new System.Windows.Forms.MouseEventHandler(this.txt_MouseUp);
            //
            // txtMinute
            //
            this.txtMinute.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.txtMinute.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
            this.txtMinute.Location = new System.Drawing.Point(57, 27);
            this.txtMinute.Name = "txtMinute";
            this.txtMinute.Size = new System.Drawing.Size(40, 26);
            this.txtMinute.TabIndex = 4;
            this.txtMinute.TabStop = false;
            this.txtMinute.Text = "00";
            this.txtMinute.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            this.txtMinute.KeyDown += new System.Windows.Forms.KeyEventHandler(this.txt_KeyDown);
            this.txtMinute.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.txt_KeyPress);
            this.txtMinute.KeyUp += new System.Windows.Forms.KeyEventHandler(this.txt_KeyUp);
            this.txtMinute.MouseDown += new System.Windows.Forms.MouseEventHandler(this.txt_MouseDown);
            this.txtMinute.MouseUp += new System.Windows.Forms.MouseEventHandler(this.txt_MouseUp);
            //
            // btnMinuteDown
            //
            this.btnMinuteDown.ImageIndex = 1;
            this.btnMinuteDown.ImageList = this.imlSymbols;
            this.btnMinuteDown.Location = new System.Drawing.Point(57, 53);
            this.btnMinuteDown.Name = "btnMinuteDown";
            this.btnMinuteDown.Size = new System.Drawing.Size(40, 23);
            this.btnMinuteDown.TabIndex = 2;
            this.btnMinuteDown.TabStop = false;
            this.btnMinuteDown.UseVisualStyleBackColor = true;
            this.btnMinuteDown.MouseDown += new System.Windows.Forms.MouseEventHandler(this.btn_MouseDown);
            this.btnMinuteDown.MouseLeave += new System.EventHandler(this.btn_MouseLeave);
            this.btnMinuteDown.MouseUp += new System.Windows.Forms.MouseEventHandler(this.btn_MouseUp);
            //
            // btnMinuteUp
            //
            this.btnMinuteUp.ImageIndex = 0;
            this.btnMinuteUp.ImageList = this.imlSymbols;
            this.btnMinuteUp.Location = new System.Drawing.Point(57, 4);
            this.btnMinuteUp.Name = "btnMinuteUp";
            this.btnMinuteUp.Size = new System.Drawing.Size(40, 23);
            this.btnMinuteUp.TabIndex = 3;
            this.btnMinuteUp.TabStop = false;
            this.btnMinuteUp.UseVisualStyleBackColor = true;
            this.btnMinuteUp.MouseDown += new System.Windows.Forms.MouseEventHandler(this.btn_MouseDown);
            this.btnMinuteUp.MouseLeave += new System.EventHandler(this.btn_MouseLeave);
            this.btnMinuteUp.MouseUp += new System.Windows.Forms.MouseEventHandler(this.btn_MouseUp);
            //
            // label1
            //
            this.label1.AutoSize = true;
            this.label1.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
            this.label1.Location = new System.Drawing.Point(44, 30);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(13, 20);
            this.label1.TabIndex = 5;
            this.label1.Text = ":";
            //
            // label2
            //
            this.label2.AutoSize = true;
            this.label2.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
            this.label2.Location = new System.Drawing.Point(97, 30);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(13, 20);
            this.label2.TabIndex = 6;
            this.label2.Text = ":";
            //
            // txtSecond
            //
            this.txtSecond.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.txtSecond.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
            this.txtSecond.Location = new System.Drawing.Point(110, 27);
            this.txtSecond.Name = "txtSecond";
            this.txtSecond.Size = new System.Drawing.Size(40, 26);
            this.txtSecond.TabIndex = 9;
            this.txtSecond.TabStop = false;
            this.txtSecond.Text = "00";
            this.txtSecond.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            this.txtSecond.KeyDown += new System.Windows.Forms.KeyEventHandler(this.txt_KeyDown);
            this.txtSecond.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.txt_KeyPress);
            this.txtSecond.KeyUp += new System.Windows.Forms.KeyEventHandler(this.txt_KeyUp);
            this.txtSecond.MouseDown += new System.Windows.Forms.MouseEventHandler(this.txt_MouseDown);
            this.txtSecond.MouseUp += new System.Windows.Forms.MouseEventHandler(this.txt_MouseUp);
            //
            // btnSecondDown
            //
            this.btnSecondDown.ImageIndex = 1;
            this.btnSecondDown.ImageList = this.imlSymbols;
            this.btnSecondDown.Location = new System.Drawing.Point(110, 53);
            this.btnSecondDown.Name = "btnSecondDown";
            this.btnSecondDown.Size = new System.Drawing.Size(40, 23);
            this.btnSecondDown.TabIndex = 7;
            this.btnSecondDown.TabStop = false;
            this.btnSecondDown.UseVisualStyleBackColor = true;
            this.btnSecondDown.MouseDown += new System.Windows.Forms.MouseEventHandler(this.btn_MouseDown);
            this.btnSecondDown.MouseLeave += new System.EventHandler(this.btn_MouseLeave);
            this.btnSecondDown.MouseUp += new System.Windows.Forms.MouseEventHandler(this.btn_MouseUp);
            //
            // btnSecondUp
            //
            this.btnSecondUp.ImageIndex = 0;
            this.btnSecondUp.ImageList = this.imlSymbols;
            this.btnSecondUp.Location = new System.Drawing.Point(110, 4);
            this.btnSecondUp.Name = "btnSecondUp";
            this.btnSecondUp.Size = new System.Drawing.Size(40, 23);
            this.btnSecondUp.TabIndex = 8;
            this.btnSecondUp.TabStop = false;
            this.btnSecondUp.UseVisualStyleBackColor = true;
            this.btnSecondUp.MouseDown += new System.Windows.Forms.MouseEventHandler(this.btn_MouseDown);
            this.btnSecondUp.MouseLeave += new System.EventHandler(this.btn_MouseLeave);
            this.btnSecondUp.MouseUp += new System.Windows.Forms.MouseEventHandler(this.btn_MouseUp);
            //
            // chkUseCurrentTime
            //
            this.chkUseCurrentTime.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
            this.chkUseCurrentTime.Location = new System.Drawing.Point(20, 78);
            this.chkUseCurrentTime.Name = "chkUseCurrentTime";
            this.chkUseCurrentTime.Size = new System.Drawing.Size(112, 23);
            this.chkUseCurrentTime.TabIndex = 11;
            this.chkUseCurrentTime.TabStop = false;
            this.chkUseCurrentTime.Text = "12:00:00";
            this.chkUseCurrentTime.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.chkUseCurrentTime.UseVisualStyleBackColor = true;
            //
            // pnlDropDown
            //
            this.pnlDropDown.Controls.Add(this.btnHourUp);
            this.pnlDropDown.Controls.Add(this.chkUseCurrentTime);
            this.pnlDropDown.Controls.Add(this.btnHourDown);
            this.pnlDropDown.Controls.Add(this.txtHour);
            this.pnlDropDown.Controls.Add(this.txtSecond);
            this.pnlDropDown.Controls.Add(this.btnMinuteUp);
            this.pnlDropDown.Controls.Add(this.btnSecondDown);
            this.pnlDropDown.Controls.Add(this.btnMinuteDown);
            this.pnlDropDown.Controls.Add(this.btnSecondUp);
            this.pnlDropDown.Controls.Add(this.txtMinute);
            this.pnlDropDown.Controls.Add(this.label1);
            this.pnlDropDown.Controls.Add(this.label2);
            this.pnlDropDown.Location = new System.Drawing.Point(0, 0);
            this.pnlDropDown.Name = "pnlDropDown";
            this.pnlDropDown.Size = new System.Drawing.Size(154, 104);
            this.pnlDropDown.TabIndex = 13;
            //
            // TimePicker
            //
            this.AnchorSize = new System.Drawing.Size(154, 21);
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.pnlDropDown);
            this.Name = "TimePicker";
            this.Size = new System.Drawing.Size(154, 104);
            this.pnlDropDown.ResumeLayout(false);
            this.pnlDropDown.PerformLayout();
            this.ResumeLayout(false);

        }
        #endregion

        private System.Windows.Forms.Button btnHourUp;
        private System.Windows.Forms.ImageList imlSymbols;

        private System.Windows.Forms.Button btnHourDown;
        private System.Windows.Forms.TextBox txtHour;
        private System.Windows.Forms.TextBox txtMinute;
        private System.Windows.Forms.Button btnMinuteDown;
        private System.Windows.Forms.Button btnMinuteUp;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.TextBox txtSecond;
        private System.Windows.Forms.Button btnSecondDown;
        private System.Windows.Forms.Button btnSecondUp;
        /// <summary>
        /// When checked, each tracker tick copies the clock into Text; its caption shows the time
        /// read on the previous tick.
        /// </summary>
        private System.Windows.Forms.CheckBox chkUseCurrentTime;
        /// <summary>
        /// Holds every editor and takes focus after each button step so that the stepped box is not
        /// highlighted.
        /// </summary>
        private System.Windows.Forms.Panel pnlDropDown;

        #endregion
    }
}
