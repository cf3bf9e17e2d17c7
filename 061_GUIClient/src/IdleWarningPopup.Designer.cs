using System.ComponentModel;
using System.Windows.Forms;

namespace GUIClient
{
    internal partial class IdleWarningPopup
    {
        private IContainer components = null;
        private Label labelTimeLeft;
        private PictureBox pictureBox;
        private Label labelWarning;
        private Button buttonProlong;
        private Button buttonDisconnect;
        private Timer timerLeft;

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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(IdleWarningPopup));
            this.pictureBox = new System.Windows.Forms.PictureBox();
            this.labelWarning = new System.Windows.Forms.Label();
            this.buttonProlong = new System.Windows.Forms.Button();
            this.buttonDisconnect = new System.Windows.Forms.Button();
            this.labelTimeLeft = new System.Windows.Forms.Label();
            this.timerLeft = new System.Windows.Forms.Timer(this.components);
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox)).BeginInit();
            this.SuspendLayout();
            // 
            // pictureBox
            // 
            resources.ApplyResources(this.pictureBox, "pictureBox");
            this.pictureBox.Name = "pictureBox";
            this.pictureBox.TabStop = false;
            // 
            // labelWarning
            // 
            resources.ApplyResources(this.labelWarning, "labelWarning");
            this.labelWarning.Name = "labelWarning";
            // 
            // buttonProlong
            // 
            resources.ApplyResources(this.buttonProlong, "buttonProlong");
            this.buttonProlong.DialogResult = System.Windows.Forms.DialogResult.Yes;
            this.buttonProlong.Name = "buttonProlong";
            this.buttonProlong.UseVisualStyleBackColor = true;
            // 
            // buttonDisconnect
            // 
            resources.ApplyResources(this.buttonDisconnect, "buttonDisconnect");
            this.buttonDisconnect.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.buttonDisconnect.Name = "buttonDisconnect";
            this.buttonDisconnect.UseVisualStyleBackColor = true;
            // 
            // labelTimeLeft
            // 
            resources.ApplyResources(this.labelTimeLeft, "labelTimeLeft");
            this.labelTimeLeft.ForeColor = System.Drawing.SystemColors.GrayText;
            this.labelTimeLeft.Name = "labelTimeLeft";
            // 
            // timerLeft
            // 
            this.timerLeft.Tick += new System.EventHandler(this.timerLeft_Tick);
            // 
            // IdleWarningPopup
            // 
            this.AcceptButton = this.buttonProlong;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.buttonDisconnect;
            this.Controls.Add(this.labelTimeLeft);
            this.Controls.Add(this.buttonDisconnect);
            this.Controls.Add(this.buttonProlong);
            this.Controls.Add(this.labelWarning);
            this.Controls.Add(this.pictureBox);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "IdleWarningPopup";
            this.Shown += new System.EventHandler(this.IdleWarningPopup_Shown);
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion
    }
}
