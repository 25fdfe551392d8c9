namespace Updater
{
    partial class frmMain
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            this.bgwSoftwareUpdate = new System.ComponentModel.BackgroundWorker();
            this.btnCheckForUpdate = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // bgwSoftwareUpdate
            // 
            this.bgwSoftwareUpdate.WorkerReportsProgress = true;
            this.bgwSoftwareUpdate.WorkerSupportsCancellation = true;
            this.bgwSoftwareUpdate.DoWork += new System.ComponentModel.DoWorkEventHandler(this.bgwSoftwareUpdate_DoWork);
            this.bgwSoftwareUpdate.ProgressChanged += new System.ComponentModel.ProgressChangedEventHandler(this.bgwSoftwareUpdate_ProgressChanged);
            this.bgwSoftwareUpdate.RunWorkerCompleted += new System.ComponentModel.RunWorkerCompletedEventHandler(this.bgwSoftwareUpdate_RunWorkerCompleted);
            // 
            // btnCheckForUpdate
            // 
            this.btnCheckForUpdate.Location = new System.Drawing.Point(13, 13);
            this.btnCheckForUpdate.Name = "btnCheckForUpdate";
            this.btnCheckForUpdate.Size = new System.Drawing.Size(108, 23);
            this.btnCheckForUpdate.TabIndex = 0;
            this.btnCheckForUpdate.Text = "Check for Update";
            this.btnCheckForUpdate.UseVisualStyleBackColor = true;
            this.btnCheckForUpdate.Click += new System.EventHandler(this.btnCheckForUpdate_Click);
            // 
            // frmMain
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(133, 47);
            this.Controls.Add(this.btnCheckForUpdate);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "frmMain";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Software Update";
            this.WindowState = System.Windows.Forms.FormWindowState.Minimized;
            this.Load += new System.EventHandler(this.frmMain_Load);
            this.ResumeLayout(false);
        }

        #endregion

        private System.ComponentModel.BackgroundWorker bgwSoftwareUpdate;
        private System.Windows.Forms.Button btnCheckForUpdate;
    }
}
