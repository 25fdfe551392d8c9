using Terminal.Properties;
namespace Terminal
{
    partial class frmMain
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
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(frmMain));
            this.txtTerminal = new TerminalControl();
            this.tstMain = new System.Windows.Forms.ToolStrip();
            this.btnSettings = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            this.btnWakeup = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator2 = new System.Windows.Forms.ToolStripSeparator();
            this.btnCopy = new System.Windows.Forms.ToolStripButton();
            this.btnPaste = new System.Windows.Forms.ToolStripButton();
            this.btnPasteDate = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator3 = new System.Windows.Forms.ToolStripSeparator();
            this.btnUpdateFirmware = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator4 = new System.Windows.Forms.ToolStripSeparator();
            this.btnCaptureStart = new System.Windows.Forms.ToolStripButton();
            this.btnCaptureStop = new System.Windows.Forms.ToolStripButton();
            this.btnCaptureOpen = new System.Windows.Forms.ToolStripButton();
            this.lblCaptureStatus = new System.Windows.Forms.ToolStripLabel();
            this.toolStripSeparator5 = new System.Windows.Forms.ToolStripSeparator();
            this.stsMain = new CustomStatusStrip();
            this.lblConnectionStatus = new System.Windows.Forms.ToolStripStatusLabel();
            this.lblSep0 = new System.Windows.Forms.ToolStripStatusLabel();
            this.toolStripStatusLabel1 = new System.Windows.Forms.ToolStripStatusLabel();
            this.lblCOMport = new CustomToolStripStatusLabel();
            this.lblws1 = new System.Windows.Forms.ToolStripStatusLabel();
            this.toolStripStatusLabel2 = new System.Windows.Forms.ToolStripStatusLabel();
            this.lblBaudRate = new CustomToolStripStatusLabel();
            this.lblws2 = new System.Windows.Forms.ToolStripStatusLabel();
            this.lblSep1 = new System.Windows.Forms.ToolStripStatusLabel();
            this.toolStripStatusLabel3 = new System.Windows.Forms.ToolStripStatusLabel();
            this.lblDate = new CustomToolStripStatusLabel();
            this.lblws3 = new System.Windows.Forms.ToolStripStatusLabel();
            this.toolStripStatusLabel4 = new System.Windows.Forms.ToolStripStatusLabel();
            this.lblTime = new CustomToolStripStatusLabel();
            this.lblws4 = new System.Windows.Forms.ToolStripStatusLabel();
            this.lblSep2 = new System.Windows.Forms.ToolStripStatusLabel();
            this.toolStripStatusLabel5 = new System.Windows.Forms.ToolStripStatusLabel();
            this.lblLog = new System.Windows.Forms.ToolStripStatusLabel();
            this.lblLogFolder = new System.Windows.Forms.ToolStripStatusLabel();
            this.lblws5 = new System.Windows.Forms.ToolStripStatusLabel();
            this.lblSep3 = new System.Windows.Forms.ToolStripStatusLabel();
            this.toolStripStatusLabel6 = new System.Windows.Forms.ToolStripStatusLabel();
            this.lblConfiguration = new CustomToolStripStatusLabel();
            this.lblSep4 = new System.Windows.Forms.ToolStripStatusLabel();
            this.toolStripStatusLabel7 = new System.Windows.Forms.ToolStripStatusLabel();
            this.lblSerialNumber = new CustomToolStripStatusLabel();
            this.tmrTimeCounter = new System.Windows.Forms.Timer(this.components);
            this.bgwUpdate = new System.ComponentModel.BackgroundWorker();
            this.ofdUpdate = new System.Windows.Forms.OpenFileDialog();
            this.imlConnectionStatus = new System.Windows.Forms.ImageList(this.components);
            this.toolStripSeparator6 = new System.Windows.Forms.ToolStripSeparator();
            this.tstMain.SuspendLayout();
            this.stsMain.SuspendLayout();
            this.SuspendLayout();
            // 
            // txtTerminal
            // 
            this.txtTerminal.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.txtTerminal.BackColor = System.Drawing.Color.White;
            this.txtTerminal.EnableHistory = true;
            this.txtTerminal.Font = new System.Drawing.Font("Courier New", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.txtTerminal.ForeColor = System.Drawing.Color.Black;
            this.txtTerminal.HistorySize = 20;
            this.txtTerminal.LocalEcho = false;
            this.txtTerminal.Location = new System.Drawing.Point(4, 28);
            this.txtTerminal.Multiline = true;
            this.txtTerminal.Name = "txtTerminal";
            this.txtTerminal.ScrollBars = System.Windows.Forms.ScrollBars.Both;
            this.txtTerminal.Serial = null;
            this.txtTerminal.Size = new System.Drawing.Size(776, 508);
            this.txtTerminal.TabIndex = 0;
            this.txtTerminal.WordWrap = false;
            // 
            // tstMain
            // 
            this.tstMain.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
            this.tstMain.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripSeparator6,
            this.btnSettings,
            this.toolStripSeparator1,
            this.btnWakeup,
            this.toolStripSeparator2,
            this.btnCopy,
            this.btnPaste,
            this.btnPasteDate,
            this.toolStripSeparator3,
            this.btnUpdateFirmware,
            this.toolStripSeparator4,
            this.btnCaptureStart,
            this.btnCaptureStop,
            this.btnCaptureOpen,
            this.lblCaptureStatus,
            this.toolStripSeparator5});
            this.tstMain.Location = new System.Drawing.Point(0, 0);
            this.tstMain.Name = "tstMain";
            this.tstMain.RenderMode = System.Windows.Forms.ToolStripRenderMode.System;
            this.tstMain.Size = new System.Drawing.Size(784, 25);
            this.tstMain.TabIndex = 1;
            // 
            // btnSettings
            // 
            this.btnSettings.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.btnSettings.Image = global::Terminal.Properties.Resources.Settings_16;
            this.btnSettings.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.btnSettings.Name = "btnSettings";
            this.btnSettings.Size = new System.Drawing.Size(23, 22);
            this.btnSettings.Text = "Settings";
            this.btnSettings.Click += new System.EventHandler(this.btnSettings_Click);
            // 
            // toolStripSeparator1
            // 
            this.toolStripSeparator1.Name = "toolStripSeparator1";
            this.toolStripSeparator1.Size = new System.Drawing.Size(6, 25);
            // 
            // btnWakeup
            // 
            this.btnWakeup.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.btnWakeup.Image = global::Terminal.Properties.Resources.WakeUp_16;
            this.btnWakeup.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.btnWakeup.Name = "btnWakeup";
            this.btnWakeup.Size = new System.Drawing.Size(23, 22);
            this.btnWakeup.Text = "Wake up";
            this.btnWakeup.Click += new System.EventHandler(this.btnWakeup_Click);
            // 
            // toolStripSeparator2
            // 
            this.toolStripSeparator2.Name = "toolStripSeparator2";
            this.toolStripSeparator2.Size = new System.Drawing.Size(6, 25);
            // 
            // btnCopy
            // 
            this.btnCopy.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.btnCopy.Image = global::Terminal.Properties.Resources.Copy_16;
            this.btnCopy.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.btnCopy.Name = "btnCopy";
            this.btnCopy.Size = new System.Drawing.Size(23, 22);
            this.btnCopy.Text = "Copy";
            this.btnCopy.Click += new System.EventHandler(this.btnCopy_Click);
            // 
            // btnPaste
            // 
            this.btnPaste.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.btnPaste.Image = global::Terminal.Properties.Resources.Paste_16;
            this.btnPaste.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.btnPaste.Name = "btnPaste";
            this.btnPaste.Size = new System.Drawing.Size(23, 22);
            this.btnPaste.Text = "Paste";
            this.btnPaste.Click += new System.EventHandler(this.btnPaste_Click);
            // 
            // btnPasteDate
            // 
            this.btnPasteDate.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.btnPasteDate.Image = global::Terminal.Properties.Resources.PasteDate_16;
            this.btnPasteDate.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.btnPasteDate.Name = "btnPasteDate";
            this.btnPasteDate.Size = new System.Drawing.Size(23, 22);
            this.btnPasteDate.Text = "Paste Date";
            this.btnPasteDate.Click += new System.EventHandler(this.btnPasteDate_Click);
            // 
            // toolStripSeparator3
            // 
            this.toolStripSeparator3.Name = "toolStripSeparator3";
            this.toolStripSeparator3.Size = new System.Drawing.Size(6, 25);
            // 
            // btnUpdateFirmware
            // 
            this.btnUpdateFirmware.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.btnUpdateFirmware.Image = global::Terminal.Properties.Resources.FirmwareUpdate_16;
            this.btnUpdateFirmware.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.btnUpdateFirmware.Name = "btnUpdateFirmware";
            this.btnUpdateFirmware.Size = new System.Drawing.Size(23, 22);
            this.btnUpdateFirmware.Text = "Update Firmware";
            this.btnUpdateFirmware.Click += new System.EventHandler(this.btnUpdateFirmware_Click);
            // 
            // toolStripSeparator4
            // 
            this.toolStripSeparator4.Name = "toolStripSeparator4";
            this.toolStripSeparator4.Size = new System.Drawing.Size(6, 25);
            // 
            // btnCaptureStart
            // 
            this.btnCaptureStart.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.btnCaptureStart.Image = global::Terminal.Properties.Resources.CaptureStart_16;
            this.btnCaptureStart.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.btnCaptureStart.Name = "btnCaptureStart";
            this.btnCaptureStart.Size = new System.Drawing.Size(23, 22);
            this.btnCaptureStart.Text = "Start Capture";
            this.btnCaptureStart.Click += new System.EventHandler(this.btnCaptureStart_Click);
            // 
            // btnCaptureStop
            // 
            this.btnCaptureStop.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.btnCaptureStop.Image = global::Terminal.Properties.Resources.CaptureStop_16;
            this.btnCaptureStop.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.btnCaptureStop.Name = "btnCaptureStop";
            this.btnCaptureStop.Size = new System.Drawing.Size(23, 22);
            this.btnCaptureStop.Text = "Stop Capture";
            this.btnCaptureStop.Click += new System.EventHandler(this.btnCaptureStop_Click);
            // 
            // btnCaptureOpen
            // 
            this.btnCaptureOpen.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.btnCaptureOpen.Image = global::Terminal.Properties.Resources.Open_16;
            this.btnCaptureOpen.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.btnCaptureOpen.Name = "btnCaptureOpen";
            this.btnCaptureOpen.Size = new System.Drawing.Size(23, 22);
            this.btnCaptureOpen.Text = "Open Capture";
            this.btnCaptureOpen.Click += new System.EventHandler(this.btnCaptureOpen_Click);
            // 
            // lblCaptureStatus
            // 
            this.lblCaptureStatus.Name = "lblCaptureStatus";
            this.lblCaptureStatus.Size = new System.Drawing.Size(83, 22);
            this.lblCaptureStatus.Text = "Not Capturing";
            // 
            // toolStripSeparator5
            // 
            this.toolStripSeparator5.Name = "toolStripSeparator5";
            this.toolStripSeparator5.Size = new System.Drawing.Size(6, 25);
            // 
            // stsMain
            // 
            this.stsMain.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.lblConnectionStatus,
            this.lblSep0,
            this.toolStripStatusLabel1,
            this.lblCOMport,
            this.lblws1,
            this.toolStripStatusLabel2,
            this.lblBaudRate,
            this.lblws2,
            this.lblSep1,
            this.toolStripStatusLabel3,
            this.lblDate,
            this.lblws3,
            this.toolStripStatusLabel4,
            this.lblTime,
            this.lblws4,
            this.lblSep2,
            this.toolStripStatusLabel5,
            this.lblLog,
            this.lblLogFolder,
            this.lblws5,
            this.lblSep3,
            this.toolStripStatusLabel6,
            this.lblConfiguration,
            this.lblSep4,
            this.toolStripStatusLabel7,
            this.lblSerialNumber});
            this.stsMain.Location = new System.Drawing.Point(0, 537);
            this.stsMain.Name = "stsMain";
            this.stsMain.ShowItemToolTips = true;
            this.stsMain.Size = new System.Drawing.Size(784, 24);
            this.stsMain.TabIndex = 4;
            this.stsMain.Text = "statusStrip1";
            // 
            // lblConnectionStatus
            // 
            this.lblConnectionStatus.AutoSize = false;
            this.lblConnectionStatus.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.lblConnectionStatus.Name = "lblConnectionStatus";
            this.lblConnectionStatus.Size = new System.Drawing.Size(18, 19);
            this.lblConnectionStatus.Text = "toolStripStatusLabel1";
            // 
            // lblSep0
            // 
            this.lblSep0.AutoSize = false;
            this.lblSep0.BorderSides = System.Windows.Forms.ToolStripStatusLabelBorderSides.Left;
            this.lblSep0.Name = "lblSep0";
            this.lblSep0.Size = new System.Drawing.Size(4, 19);
            // 
            // toolStripStatusLabel1
            // 
            this.toolStripStatusLabel1.AutoSize = false;
            this.toolStripStatusLabel1.AutoToolTip = true;
            this.toolStripStatusLabel1.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.toolStripStatusLabel1.Image = global::Terminal.Properties.Resources.Port;
            this.toolStripStatusLabel1.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.toolStripStatusLabel1.Name = "toolStripStatusLabel1";
            this.toolStripStatusLabel1.Size = new System.Drawing.Size(16, 19);
            this.toolStripStatusLabel1.Text = "Port:";
            this.toolStripStatusLabel1.ToolTipText = "Port";
            // 
            // lblCOMport
            // 
            this.lblCOMport.AutoSize = false;
            this.lblCOMport.AutoToolTip = true;
            this.lblCOMport.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this.lblCOMport.Font = new System.Drawing.Font("Courier New", 8F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblCOMport.Name = "lblCOMport";
            this.lblCOMport.Overflow = System.Windows.Forms.ToolStripItemOverflow.Never;
            this.lblCOMport.Size = new System.Drawing.Size(45, 20);
            this.lblCOMport.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // lblws1
            // 
            this.lblws1.AutoSize = false;
            this.lblws1.Name = "lblws1";
            this.lblws1.Size = new System.Drawing.Size(8, 19);
            // 
            // toolStripStatusLabel2
            // 
            this.toolStripStatusLabel2.AutoSize = false;
            this.toolStripStatusLabel2.AutoToolTip = true;
            this.toolStripStatusLabel2.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.toolStripStatusLabel2.Image = global::Terminal.Properties.Resources.Baud;
            this.toolStripStatusLabel2.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.toolStripStatusLabel2.Name = "toolStripStatusLabel2";
            this.toolStripStatusLabel2.Size = new System.Drawing.Size(16, 19);
            this.toolStripStatusLabel2.Text = "Baud:";
            this.toolStripStatusLabel2.ToolTipText = "Baud";
            // 
            // lblBaudRate
            // 
            this.lblBaudRate.AutoSize = false;
            this.lblBaudRate.AutoToolTip = true;
            this.lblBaudRate.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this.lblBaudRate.Font = new System.Drawing.Font("Courier New", 8F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblBaudRate.Name = "lblBaudRate";
            this.lblBaudRate.Overflow = System.Windows.Forms.ToolStripItemOverflow.Never;
            this.lblBaudRate.Size = new System.Drawing.Size(45, 20);
            this.lblBaudRate.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // lblws2
            // 
            this.lblws2.AutoSize = false;
            this.lblws2.Name = "lblws2";
            this.lblws2.Size = new System.Drawing.Size(8, 19);
            // 
            // lblSep1
            // 
            this.lblSep1.AutoSize = false;
            this.lblSep1.BorderSides = System.Windows.Forms.ToolStripStatusLabelBorderSides.Left;
            this.lblSep1.Name = "lblSep1";
            this.lblSep1.Size = new System.Drawing.Size(4, 19);
            // 
            // toolStripStatusLabel3
            // 
            this.toolStripStatusLabel3.AutoSize = false;
            this.toolStripStatusLabel3.AutoToolTip = true;
            this.toolStripStatusLabel3.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.toolStripStatusLabel3.Image = global::Terminal.Properties.Resources.Date;
            this.toolStripStatusLabel3.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.toolStripStatusLabel3.Name = "toolStripStatusLabel3";
            this.toolStripStatusLabel3.Size = new System.Drawing.Size(16, 19);
            this.toolStripStatusLabel3.Text = "Date:";
            this.toolStripStatusLabel3.ToolTipText = "Instrument Date";
            // 
            // lblDate
            // 
            this.lblDate.AutoSize = false;
            this.lblDate.AutoToolTip = true;
            this.lblDate.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this.lblDate.Font = new System.Drawing.Font("Courier New", 8F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblDate.Name = "lblDate";
            this.lblDate.Overflow = System.Windows.Forms.ToolStripItemOverflow.Never;
            this.lblDate.Size = new System.Drawing.Size(85, 20);
            this.lblDate.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // lblws3
            // 
            this.lblws3.AutoSize = false;
            this.lblws3.Name = "lblws3";
            this.lblws3.Size = new System.Drawing.Size(8, 19);
            // 
            // toolStripStatusLabel4
            // 
            this.toolStripStatusLabel4.AutoSize = false;
            this.toolStripStatusLabel4.AutoToolTip = true;
            this.toolStripStatusLabel4.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.toolStripStatusLabel4.Image = global::Terminal.Properties.Resources.Time;
            this.toolStripStatusLabel4.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.toolStripStatusLabel4.Name = "toolStripStatusLabel4";
            this.toolStripStatusLabel4.Size = new System.Drawing.Size(16, 19);
            this.toolStripStatusLabel4.Text = "Time:";
            this.toolStripStatusLabel4.ToolTipText = "Instrument Time";
            // 
            // lblTime
            // 
            this.lblTime.AutoSize = false;
            this.lblTime.AutoToolTip = true;
            this.lblTime.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this.lblTime.Font = new System.Drawing.Font("Courier New", 8F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblTime.Name = "lblTime";
            this.lblTime.Overflow = System.Windows.Forms.ToolStripItemOverflow.Never;
            this.lblTime.Size = new System.Drawing.Size(65, 20);
            this.lblTime.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // lblws4
            // 
            this.lblws4.AutoSize = false;
            this.lblws4.Name = "lblws4";
            this.lblws4.Size = new System.Drawing.Size(8, 19);
            // 
            // lblSep2
            // 
            this.lblSep2.AutoSize = false;
            this.lblSep2.BorderSides = System.Windows.Forms.ToolStripStatusLabelBorderSides.Left;
            this.lblSep2.Name = "lblSep2";
            this.lblSep2.Size = new System.Drawing.Size(4, 19);
            // 
            // toolStripStatusLabel5
            // 
            this.toolStripStatusLabel5.AutoSize = false;
            this.toolStripStatusLabel5.Name = "toolStripStatusLabel5";
            this.toolStripStatusLabel5.Size = new System.Drawing.Size(26, 19);
            this.toolStripStatusLabel5.Text = "Log:";
            // 
            // lblLog
            // 
            this.lblLog.AutoSize = false;
            this.lblLog.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.lblLog.Image = global::Terminal.Properties.Resources.Log;
            this.lblLog.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.lblLog.IsLink = true;
            this.lblLog.Name = "lblLog";
            this.lblLog.Size = new System.Drawing.Size(16, 19);
            this.lblLog.ToolTipText = "Open current Log";
            this.lblLog.Click += new System.EventHandler(this.lblLog_Click);
            // 
            // lblLogFolder
            // 
            this.lblLogFolder.AutoSize = false;
            this.lblLogFolder.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.lblLogFolder.Image = global::Terminal.Properties.Resources.LogFolder;
            this.lblLogFolder.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.lblLogFolder.IsLink = true;
            this.lblLogFolder.Name = "lblLogFolder";
            this.lblLogFolder.Size = new System.Drawing.Size(16, 19);
            this.lblLogFolder.ToolTipText = "Open Log folder";
            this.lblLogFolder.Click += new System.EventHandler(this.lblLogFolder_Click);
            // 
            // lblws5
            // 
            this.lblws5.AutoSize = false;
            this.lblws5.Name = "lblws5";
            this.lblws5.Size = new System.Drawing.Size(4, 19);
            // 
            // lblSep3
            // 
            this.lblSep3.AutoSize = false;
            this.lblSep3.BorderSides = System.Windows.Forms.ToolStripStatusLabelBorderSides.Left;
            this.lblSep3.Name = "lblSep3";
            this.lblSep3.Size = new System.Drawing.Size(4, 19);
            // 
            // toolStripStatusLabel6
            // 
            this.toolStripStatusLabel6.AutoSize = false;
            this.toolStripStatusLabel6.AutoToolTip = true;
            this.toolStripStatusLabel6.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.toolStripStatusLabel6.Image = global::Terminal.Properties.Resources.Configuration;
            this.toolStripStatusLabel6.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.toolStripStatusLabel6.Name = "toolStripStatusLabel6";
            this.toolStripStatusLabel6.Size = new System.Drawing.Size(16, 19);
            this.toolStripStatusLabel6.Text = "Configuration:";
            this.toolStripStatusLabel6.ToolTipText = "Instrument Configuration";
            // 
            // lblConfiguration
            // 
            this.lblConfiguration.AutoSize = false;
            this.lblConfiguration.AutoToolTip = true;
            this.lblConfiguration.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this.lblConfiguration.Font = new System.Drawing.Font("Courier New", 8F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblConfiguration.Name = "lblConfiguration";
            this.lblConfiguration.Overflow = System.Windows.Forms.ToolStripItemOverflow.Never;
            this.lblConfiguration.Size = new System.Drawing.Size(60, 20);
            this.lblConfiguration.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // lblSep4
            // 
            this.lblSep4.AutoSize = false;
            this.lblSep4.Name = "lblSep4";
            this.lblSep4.Size = new System.Drawing.Size(4, 19);
            // 
            // toolStripStatusLabel7
            // 
            this.toolStripStatusLabel7.AutoSize = false;
            this.toolStripStatusLabel7.AutoToolTip = true;
            this.toolStripStatusLabel7.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.toolStripStatusLabel7.Image = global::Terminal.Properties.Resources.Serial;
            this.toolStripStatusLabel7.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.toolStripStatusLabel7.Name = "toolStripStatusLabel7";
            this.toolStripStatusLabel7.Size = new System.Drawing.Size(16, 19);
            this.toolStripStatusLabel7.Text = "Serial number:";
            this.toolStripStatusLabel7.ToolTipText = "Instrument Serial Number";
            // 
            // lblSerialNumber
            // 
            this.lblSerialNumber.AutoSize = false;
            this.lblSerialNumber.AutoToolTip = true;
            this.lblSerialNumber.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this.lblSerialNumber.Font = new System.Drawing.Font("Courier New", 8F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblSerialNumber.Name = "lblSerialNumber";
            this.lblSerialNumber.Overflow = System.Windows.Forms.ToolStripItemOverflow.Never;
            this.lblSerialNumber.Size = new System.Drawing.Size(85, 20);
            this.lblSerialNumber.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // tmrTimeCounter
            // 
            this.tmrTimeCounter.Enabled = true;
            this.tmrTimeCounter.Interval = 500;
            this.tmrTimeCounter.Tick += new System.EventHandler(this.tmrTimeCounter_Tick);
            // 
            // bgwUpdate
            // 
            this.bgwUpdate.WorkerReportsProgress = true;
            this.bgwUpdate.WorkerSupportsCancellation = true;
            this.bgwUpdate.DoWork += new System.ComponentModel.DoWorkEventHandler(this.bgwUpdate_DoWork);
            this.bgwUpdate.ProgressChanged += new System.ComponentModel.ProgressChangedEventHandler(this.bgwUpdate_ProgressChanged);
            this.bgwUpdate.RunWorkerCompleted += new System.ComponentModel.RunWorkerCompletedEventHandler(this.bgwUpdate_RunWorkerCompleted);
            // 
            // ofdUpdate
            // 
            this.ofdUpdate.Filter = "All Program Files|*.app;*.run;*.ahx;*.APP;*.RUN;*.AHX|APP Files|*.app;*.APP|RUN F" +
    "iles|*.run;*.RUN|AHX Files|*.ahx;*.AHX";
            // 
            // imlConnectionStatus
            // 
            this.imlConnectionStatus.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imlConnectionStatus.ImageStream")));
            this.imlConnectionStatus.TransparentColor = System.Drawing.Color.Magenta;
            this.imlConnectionStatus.Images.SetKeyName(0, "Connect_grey_16x_24.bmp");
            this.imlConnectionStatus.Images.SetKeyName(1, "Disconnect_16x_24.bmp");
            // 
            // toolStripSeparator6
            // 
            this.toolStripSeparator6.Name = "toolStripSeparator6";
            this.toolStripSeparator6.Size = new System.Drawing.Size(6, 25);
            // 
            // frmMain
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(784, 561);
            this.Controls.Add(this.stsMain);
            this.Controls.Add(this.tstMain);
            this.Controls.Add(this.txtTerminal);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "frmMain";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Terminal";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.frmMain_FormClosing);
            this.Load += new System.EventHandler(this.frmMain_Load);
            this.tstMain.ResumeLayout(false);
            this.tstMain.PerformLayout();
            this.stsMain.ResumeLayout(false);
            this.stsMain.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private TerminalControl txtTerminal;
        private System.Windows.Forms.ToolStrip tstMain;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator1;
        private System.Windows.Forms.ToolStripButton btnWakeup;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator2;
        private System.Windows.Forms.ToolStripButton btnCopy;
        private System.Windows.Forms.ToolStripButton btnPaste;
        private System.Windows.Forms.ToolStripButton btnPasteDate;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator3;
        private System.Windows.Forms.ToolStripButton btnSettings;
        private CustomStatusStrip stsMain;
        private System.Windows.Forms.ToolStripStatusLabel lblConnectionStatus;
        private System.Windows.Forms.ToolStripStatusLabel lblSep0;
        private System.Windows.Forms.ToolStripStatusLabel toolStripStatusLabel1;
        private CustomToolStripStatusLabel lblCOMport;
        private System.Windows.Forms.ToolStripStatusLabel lblws1;
        private System.Windows.Forms.ToolStripStatusLabel toolStripStatusLabel2;
        private CustomToolStripStatusLabel lblBaudRate;
        private System.Windows.Forms.ToolStripStatusLabel lblws2;
        private System.Windows.Forms.ToolStripStatusLabel lblSep1;
        private System.Windows.Forms.ToolStripStatusLabel toolStripStatusLabel3;
        private CustomToolStripStatusLabel lblDate;
        private System.Windows.Forms.ToolStripStatusLabel lblws3;
        private System.Windows.Forms.ToolStripStatusLabel toolStripStatusLabel4;
        private CustomToolStripStatusLabel lblTime;
        private System.Windows.Forms.ToolStripStatusLabel lblws4;
        private System.Windows.Forms.ToolStripStatusLabel lblSep2;
        private System.Windows.Forms.ToolStripStatusLabel toolStripStatusLabel5;
        private System.Windows.Forms.ToolStripStatusLabel lblLog;
        private System.Windows.Forms.ToolStripStatusLabel lblws5;
        private System.Windows.Forms.ToolStripStatusLabel lblSep3;
        private System.Windows.Forms.ToolStripStatusLabel toolStripStatusLabel6;
        private CustomToolStripStatusLabel lblConfiguration;
        private System.Windows.Forms.ToolStripStatusLabel lblSep4;
        private System.Windows.Forms.ToolStripStatusLabel toolStripStatusLabel7;
        private CustomToolStripStatusLabel lblSerialNumber;
        private System.Windows.Forms.ToolStripStatusLabel lblLogFolder;
        private System.Windows.Forms.Timer tmrTimeCounter;
        private System.Windows.Forms.ToolStripButton btnUpdateFirmware;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator4;
        private System.Windows.Forms.ToolStripButton btnCaptureStart;
        private System.Windows.Forms.ToolStripButton btnCaptureStop;
        private System.Windows.Forms.ToolStripButton btnCaptureOpen;
        private System.Windows.Forms.ToolStripLabel lblCaptureStatus;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator5;
        private System.ComponentModel.BackgroundWorker bgwUpdate;
        private System.Windows.Forms.OpenFileDialog ofdUpdate;
        private System.Windows.Forms.ImageList imlConnectionStatus;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator6;
    }
}
