namespace TorreMex {
    partial class TorreMex {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing) {
            if (disposing && (components != null)) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent() {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(TorreMex));
            this.btnUninstall = new System.Windows.Forms.Button();
            this.btnCancel = new System.Windows.Forms.Button();
            this.m_lblConfirmMsg = new System.Windows.Forms.Label();
            this.m_lblProcessing = new System.Windows.Forms.Label();
            this.m_progDeleteFiles = new System.Windows.Forms.ProgressBar();
            this.m_lblPercentage = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // btnUninstall
            // 
            this.btnUninstall.Location = new System.Drawing.Point(224, 86);
            this.btnUninstall.Name = "btnUninstall";
            this.btnUninstall.Size = new System.Drawing.Size(75, 23);
            this.btnUninstall.TabIndex = 0;
            this.btnUninstall.Text = "Uninstall";
            this.btnUninstall.UseVisualStyleBackColor = true;
            this.btnUninstall.Click += new System.EventHandler(this.OnUninstallClick);
            // 
            // btnCancel
            // 
            this.btnCancel.Location = new System.Drawing.Point(305, 86);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(75, 23);
            this.btnCancel.TabIndex = 1;
            this.btnCancel.Text = "Cancel";
            this.btnCancel.UseVisualStyleBackColor = true;
            this.btnCancel.Click += new System.EventHandler(this.OnCancelClick);
            // 
            // m_lblConfirmMsg
            // 
            this.m_lblConfirmMsg.AutoEllipsis = true;
            this.m_lblConfirmMsg.AutoSize = true;
            this.m_lblConfirmMsg.Location = new System.Drawing.Point(12, 12);
            this.m_lblConfirmMsg.Name = "m_lblConfirmMsg";
            this.m_lblConfirmMsg.Size = new System.Drawing.Size(50, 13);
            this.m_lblConfirmMsg.TabIndex = 2;
            this.m_lblConfirmMsg.Text = "Message";
            // 
            // m_lblProcessing
            // 
            this.m_lblProcessing.AutoSize = true;
            this.m_lblProcessing.Location = new System.Drawing.Point(12, 51);
            this.m_lblProcessing.Name = "m_lblProcessing";
            this.m_lblProcessing.Size = new System.Drawing.Size(55, 13);
            this.m_lblProcessing.TabIndex = 4;
            this.m_lblProcessing.Text = "Preparing:";
            // 
            // m_progDeleteFiles
            // 
            this.m_progDeleteFiles.Cursor = System.Windows.Forms.Cursors.WaitCursor;
            this.m_progDeleteFiles.Location = new System.Drawing.Point(122, 51);
            this.m_progDeleteFiles.Margin = new System.Windows.Forms.Padding(25, 5, 5, 5);
            this.m_progDeleteFiles.Name = "m_progDeleteFiles";
            this.m_progDeleteFiles.Size = new System.Drawing.Size(256, 13);
            this.m_progDeleteFiles.Step = 1;
            this.m_progDeleteFiles.TabIndex = 5;
            // 
            // m_lblPercentage
            // 
            this.m_lblPercentage.AutoSize = true;
            this.m_lblPercentage.Location = new System.Drawing.Point(73, 51);
            this.m_lblPercentage.Name = "m_lblPercentage";
            this.m_lblPercentage.Size = new System.Drawing.Size(21, 13);
            this.m_lblPercentage.TabIndex = 6;
            this.m_lblPercentage.Text = "0%";
            // 
            // TorreMex
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(392, 121);
            this.Controls.Add(this.m_lblPercentage);
            this.Controls.Add(this.m_progDeleteFiles);
            this.Controls.Add(this.m_lblProcessing);
            this.Controls.Add(this.m_lblConfirmMsg);
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.btnUninstall);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "TorreMex";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "DalraTor MBA Prep Courseware Uninstaller";
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

        private System.Windows.Forms.Button btnUninstall;
        private System.Windows.Forms.Button btnCancel;
        private System.Windows.Forms.Label m_lblConfirmMsg;
        private System.Windows.Forms.Label m_lblProcessing;
        private System.Windows.Forms.ProgressBar m_progDeleteFiles;
        private System.Windows.Forms.Label m_lblPercentage;
    }
}
