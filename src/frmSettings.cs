/*
 * Lets the user view and change three saved add-in options: pinging before the live content loads,
 * showing the local loading page, and debug logging. Load copies the stored values into the check
 * boxes. Save writes them back and persists them before closing, while Cancel closes without
 * writing, so any changes are discarded.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;

namespace Conferences
{
    public class frmSettings : Form
    {
        private System.Windows.Forms.Button btnSave;
        private System.Windows.Forms.CheckBox chkPing;
        private System.Windows.Forms.Button btnCancel;
        private System.Windows.Forms.CheckBox chkDebug;
        private System.Windows.Forms.CheckBox chkLoading;

        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        public frmSettings()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The values are read when the form loads, so the check boxes show the settings as they
        /// are stored at that moment.
        /// </summary>
        private void frmSettings_Load(object sender, EventArgs e)
        {
            chkPing.Checked = Properties.Settings.Default.usePing;
            chkLoading.Checked = Properties.Settings.Default.useLoading;
            chkDebug.Checked = Properties.Settings.Default.useDebug;
        }

        private void btnSave_Click(object sender, EventArgs e)
        {
            Properties.Settings.Default.usePing = chkPing.Checked;
            Properties.Settings.Default.useLoading = chkLoading.Checked;
            Properties.Settings.Default.useDebug = chkDebug.Checked;

            // Without Save the new values would last only for this process. frmBrowser reads these
            // settings each time it checks them, so changes apply without a restart.
            Properties.Settings.Default.Save();
            this.Close();
        }

        private void btnCancel_Click(object sender, EventArgs e)
        {
            this.Close();
        }

        #region Windows Form Designer generated code
        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // The components container owns nothing here except what the designer adds, and it is
            // disposed only when disposing is true.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Required method for Designer support.
        /// </summary>
        private void InitializeComponent()
        {
            this.btnSave = new System.Windows.Forms.Button();
            this.chkPing = new System.Windows.Forms.CheckBox();
            this.btnCancel = new System.Windows.Forms.Button();
            this.chkDebug = new System.Windows.Forms.CheckBox();
            this.chkLoading = new System.Windows.Forms.CheckBox();
            this.SuspendLayout();
            // 
            // btnSave
            // 
            this.btnSave.Location = new System.Drawing.Point(11, 84);
            this.btnSave.Margin = new System.Windows.Forms.Padding(2);
            this.btnSave.Name = "btnSave";
            this.btnSave.Size = new System.Drawing.Size(96, 28);
            this.btnSave.TabIndex = 2;
            this.btnSave.Text = "Save";
            this.btnSave.UseVisualStyleBackColor = true;
            this.btnSave.Click += new System.EventHandler(this.btnSave_Click);
            // 
            // chkPing
            // 
            this.chkPing.AutoSize = true;
            this.chkPing.Location = new System.Drawing.Point(11, 12);
            this.chkPing.Margin = new System.Windows.Forms.Padding(2);
            this.chkPing.Name = "chkPing";
            this.chkPing.Size = new System.Drawing.Size(224, 17);
            this.chkPing.TabIndex = 6;
            this.chkPing.Text = "Use ping for checking internet connection";
            this.chkPing.UseVisualStyleBackColor = true;
            // 
            // btnCancel
            // 
            this.btnCancel.Location = new System.Drawing.Point(175, 84);
            this.btnCancel.Margin = new System.Windows.Forms.Padding(2);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(96, 28);
            this.btnCancel.TabIndex = 7;
            this.btnCancel.Text = "Cancel";
            this.btnCancel.UseVisualStyleBackColor = true;
            this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
            // 
            // chkDebug
            // 
            this.chkDebug.AutoSize = true;
            this.chkDebug.Location = new System.Drawing.Point(11, 54);
            this.chkDebug.Margin = new System.Windows.Forms.Padding(2);
            this.chkDebug.Name = "chkDebug";
            this.chkDebug.Size = new System.Drawing.Size(107, 17);
            this.chkDebug.TabIndex = 8;
            this.chkDebug.Text = "Use debug mode";
            this.chkDebug.UseVisualStyleBackColor = true;
            // 
            // chkLoading
            // 
            this.chkLoading.AutoSize = true;
            this.chkLoading.Location = new System.Drawing.Point(11, 33);
            this.chkLoading.Margin = new System.Windows.Forms.Padding(2);
            this.chkLoading.Name = "chkLoading";
            this.chkLoading.Size = new System.Drawing.Size(271, 17);
            this.chkLoading.TabIndex = 9;
            this.chkLoading.Text = "Show loading indicator before live content connects";
            this.chkLoading.UseVisualStyleBackColor = true;
            // 
            // frmSettings
            // 
            this.AcceptButton = this.btnSave;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(294, 123);
            this.Controls.Add(this.chkLoading);
            this.Controls.Add(this.chkDebug);
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.chkPing);
            this.Controls.Add(this.btnSave);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Margin = new System.Windows.Forms.Padding(2);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "frmSettings";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Settings";
            this.Load += new System.EventHandler(this.frmSettings_Load);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
        #endregion
    }
}
