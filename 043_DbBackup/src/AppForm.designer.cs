namespace DbBackup
{
    partial class AppForm
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.StatusStrip statusStrip;
        private System.Windows.Forms.ToolStripStatusLabel toolStripStatusLabelProgress;
        private System.Windows.Forms.TabControl tabControl;
        private System.Windows.Forms.TabPage tabPageBackup;
        private System.Windows.Forms.TabPage tabPageRestore;
        private System.Windows.Forms.Button buttonBackup;
        private System.Windows.Forms.TextBox textBoxBackupConfirmPassword;
        private System.Windows.Forms.Label labelBackupConfirmPassword;
        private System.Windows.Forms.TextBox textBoxBackupPassword;
        private System.Windows.Forms.Label labelBackupPassword;
        private System.Windows.Forms.Button buttonBackupBrowse;
        private System.Windows.Forms.TextBox textBoxBackupFile;
        private System.Windows.Forms.Label labelBackupFile;
        private System.Windows.Forms.Button buttonRestore;
        private System.Windows.Forms.TextBox textBoxRestorePassword;
        private System.Windows.Forms.Label labelRestorePassword;
        private System.Windows.Forms.Button buttonRestoreBrowse;
        private System.Windows.Forms.TextBox textBoxRestoreFile;
        private System.Windows.Forms.Label labelRestoreFile;
        private System.Windows.Forms.ToolStripProgressBar toolStripProgressBar;
        private System.Windows.Forms.ToolStripStatusLabel toolStripStatusLabelPercent;
        private System.Windows.Forms.CheckBox checkBoxDryRun;
        private System.Windows.Forms.Timer timer;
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

        #region Código generado por el Diseñador de Windows Forms

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(AppForm));
            this.statusStrip = new System.Windows.Forms.StatusStrip();
            this.toolStripStatusLabelProgress = new System.Windows.Forms.ToolStripStatusLabel();
            this.toolStripProgressBar = new System.Windows.Forms.ToolStripProgressBar();
            this.toolStripStatusLabelPercent = new System.Windows.Forms.ToolStripStatusLabel();
            this.tabControl = new System.Windows.Forms.TabControl();
            this.tabPageBackup = new System.Windows.Forms.TabPage();
            this.buttonBackup = new System.Windows.Forms.Button();
            this.textBoxBackupConfirmPassword = new System.Windows.Forms.TextBox();
            this.labelBackupConfirmPassword = new System.Windows.Forms.Label();
            this.textBoxBackupPassword = new System.Windows.Forms.TextBox();
            this.labelBackupPassword = new System.Windows.Forms.Label();
            this.buttonBackupBrowse = new System.Windows.Forms.Button();
            this.textBoxBackupFile = new System.Windows.Forms.TextBox();
            this.labelBackupFile = new System.Windows.Forms.Label();
            this.tabPageRestore = new System.Windows.Forms.TabPage();
            this.checkBoxDryRun = new System.Windows.Forms.CheckBox();
            this.buttonRestore = new System.Windows.Forms.Button();
            this.textBoxRestorePassword = new System.Windows.Forms.TextBox();
            this.labelRestorePassword = new System.Windows.Forms.Label();
            this.buttonRestoreBrowse = new System.Windows.Forms.Button();
            this.textBoxRestoreFile = new System.Windows.Forms.TextBox();
            this.labelRestoreFile = new System.Windows.Forms.Label();
            this.timer = new System.Windows.Forms.Timer(this.components);
            this.statusStrip.SuspendLayout();
            this.tabControl.SuspendLayout();
            this.tabPageBackup.SuspendLayout();
            this.tabPageRestore.SuspendLayout();
            this.SuspendLayout();
            // 
            // statusStrip
            // 
            this.statusStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripStatusLabelProgress,
            this.toolStripProgressBar,
            this.toolStripStatusLabelPercent});
            resources.ApplyResources(this.statusStrip, "statusStrip");
            this.statusStrip.Name = "statusStrip";
            // 
            // toolStripStatusLabelProgress
            // 
            this.toolStripStatusLabelProgress.Name = "toolStripStatusLabelProgress";
            resources.ApplyResources(this.toolStripStatusLabelProgress, "toolStripStatusLabelProgress");
            // 
            // toolStripProgressBar
            // 
            this.toolStripProgressBar.Name = "toolStripProgressBar";
            resources.ApplyResources(this.toolStripProgressBar, "toolStripProgressBar");
            // 
            // toolStripStatusLabelPercent
            // 
            this.toolStripStatusLabelPercent.Name = "toolStripStatusLabelPercent";
            resources.ApplyResources(this.toolStripStatusLabelPercent, "toolStripStatusLabelPercent");
            // 
            // tabControl
            // 
            this.tabControl.Controls.Add(this.tabPageBackup);
            this.tabControl.Controls.Add(this.tabPageRestore);
            resources.ApplyResources(this.tabControl, "tabControl");
            this.tabControl.Name = "tabControl";
            this.tabControl.SelectedIndex = 0;
            // 
            // tabPageBackup
            // 
            this.tabPageBackup.Controls.Add(this.buttonBackup);
            this.tabPageBackup.Controls.Add(this.textBoxBackupConfirmPassword);
            this.tabPageBackup.Controls.Add(this.labelBackupConfirmPassword);
            this.tabPageBackup.Controls.Add(this.textBoxBackupPassword);
            this.tabPageBackup.Controls.Add(this.labelBackupPassword);
            this.tabPageBackup.Controls.Add(this.buttonBackupBrowse);
            this.tabPageBackup.Controls.Add(this.textBoxBackupFile);
            this.tabPageBackup.Controls.Add(this.labelBackupFile);
            resources.ApplyResources(this.tabPageBackup, "tabPageBackup");
            this.tabPageBackup.Name = "tabPageBackup";
            this.tabPageBackup.UseVisualStyleBackColor = true;
            // 
            // buttonBackup
            // 
            resources.ApplyResources(this.buttonBackup, "buttonBackup");
            this.buttonBackup.Name = "buttonBackup";
            this.buttonBackup.UseVisualStyleBackColor = true;
            this.buttonBackup.Click += new System.EventHandler(this.buttonBackup_ClickAsync);
            // 
            // textBoxBackupConfirmPassword
            // 
            resources.ApplyResources(this.textBoxBackupConfirmPassword, "textBoxBackupConfirmPassword");
            this.textBoxBackupConfirmPassword.Name = "textBoxBackupConfirmPassword";
            this.textBoxBackupConfirmPassword.UseSystemPasswordChar = true;
            this.textBoxBackupConfirmPassword.TextChanged += new System.EventHandler(UpdateBackupAction);
            // 
            // labelBackupConfirmPassword
            // 
            resources.ApplyResources(this.labelBackupConfirmPassword, "labelBackupConfirmPassword");
            this.labelBackupConfirmPassword.Name = "labelBackupConfirmPassword";
            // 
            // textBoxBackupPassword
            // 
            resources.ApplyResources(this.textBoxBackupPassword, "textBoxBackupPassword");
            this.textBoxBackupPassword.Name = "textBoxBackupPassword";
            this.textBoxBackupPassword.UseSystemPasswordChar = true;
            this.textBoxBackupPassword.TextChanged += new System.EventHandler(UpdateBackupAction);
            // 
            // labelBackupPassword
            // 
            resources.ApplyResources(this.labelBackupPassword, "labelBackupPassword");
            this.labelBackupPassword.Name = "labelBackupPassword";
            // 
            // buttonBackupBrowse
            // 
            resources.ApplyResources(this.buttonBackupBrowse, "buttonBackupBrowse");
            this.buttonBackupBrowse.Name = "buttonBackupBrowse";
            this.buttonBackupBrowse.UseVisualStyleBackColor = true;
            this.buttonBackupBrowse.Click += new System.EventHandler(this.buttonBackupBrowse_Click);
            // 
            // textBoxBackupFile
            // 
            resources.ApplyResources(this.textBoxBackupFile, "textBoxBackupFile");
            this.textBoxBackupFile.Name = "textBoxBackupFile";
            this.textBoxBackupFile.TextChanged += new System.EventHandler(UpdateBackupAction);
            // 
            // labelBackupFile
            // 
            resources.ApplyResources(this.labelBackupFile, "labelBackupFile");
            this.labelBackupFile.Name = "labelBackupFile";
            // 
            // tabPageRestore
            // 
            this.tabPageRestore.Controls.Add(this.checkBoxDryRun);
            this.tabPageRestore.Controls.Add(this.buttonRestore);
            this.tabPageRestore.Controls.Add(this.textBoxRestorePassword);
            this.tabPageRestore.Controls.Add(this.labelRestorePassword);
            this.tabPageRestore.Controls.Add(this.buttonRestoreBrowse);
            this.tabPageRestore.Controls.Add(this.textBoxRestoreFile);
            this.tabPageRestore.Controls.Add(this.labelRestoreFile);
            resources.ApplyResources(this.tabPageRestore, "tabPageRestore");
            this.tabPageRestore.Name = "tabPageRestore";
            this.tabPageRestore.UseVisualStyleBackColor = true;
            // 
            // checkBoxDryRun
            // 
            resources.ApplyResources(this.checkBoxDryRun, "checkBoxDryRun");
            this.checkBoxDryRun.Name = "checkBoxDryRun";
            this.checkBoxDryRun.UseVisualStyleBackColor = true;
            // 
            // buttonRestore
            // 
            resources.ApplyResources(this.buttonRestore, "buttonRestore");
            this.buttonRestore.Name = "buttonRestore";
            this.buttonRestore.UseVisualStyleBackColor = true;
            this.buttonRestore.Click += new System.EventHandler(this.buttonRestore_ClickAsync);
            // 
            // textBoxRestorePassword
            // 
            resources.ApplyResources(this.textBoxRestorePassword, "textBoxRestorePassword");
            this.textBoxRestorePassword.Name = "textBoxRestorePassword";
            this.textBoxRestorePassword.UseSystemPasswordChar = true;
            this.textBoxRestorePassword.TextChanged += new System.EventHandler(UpdateRestoreAction);
            // 
            // labelRestorePassword
            // 
            resources.ApplyResources(this.labelRestorePassword, "labelRestorePassword");
            this.labelRestorePassword.Name = "labelRestorePassword";
            // 
            // buttonRestoreBrowse
            // 
            resources.ApplyResources(this.buttonRestoreBrowse, "buttonRestoreBrowse");
            this.buttonRestoreBrowse.Name = "buttonRestoreBrowse";
            this.buttonRestoreBrowse.UseVisualStyleBackColor = true;
            this.buttonRestoreBrowse.Click += new System.EventHandler(this.buttonRestoreBrowse_Click);
            // 
            // textBoxRestoreFile
            // 
            resources.ApplyResources(this.textBoxRestoreFile, "textBoxRestoreFile");
            this.textBoxRestoreFile.Name = "textBoxRestoreFile";
            this.textBoxRestoreFile.TextChanged += new System.EventHandler(UpdateRestoreAction);
            // 
            // labelRestoreFile
            // 
            resources.ApplyResources(this.labelRestoreFile, "labelRestoreFile");
            this.labelRestoreFile.Name = "labelRestoreFile";
            // 
            // timer
            // 
            this.timer.Enabled = true;
            this.timer.Interval = 300;
            this.timer.Tick += new System.EventHandler(this.timer_Tick);
            // 
            // AppForm
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.tabControl);
            this.Controls.Add(this.statusStrip);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;
            this.Name = "AppForm";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.AppForm_FormClosing);
            this.statusStrip.ResumeLayout(false);
            this.statusStrip.PerformLayout();
            this.tabControl.ResumeLayout(false);
            this.tabPageBackup.ResumeLayout(false);
            this.tabPageBackup.PerformLayout();
            this.tabPageRestore.ResumeLayout(false);
            this.tabPageRestore.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion
    }
}
