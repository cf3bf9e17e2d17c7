// Joined from IXRIREL 001 (ATS1000APlugin/MasterEncryptionKeyEditor.Designer.cs); its layout resources are missing (blank placeholder resx).
namespace BraleNixAPlugin
{
    partial class MasterEncryptionKeyEditor
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            var resources = new System.ComponentModel.ComponentResourceManager(typeof(MasterEncryptionKeyEditor));
            this.buttonCancel = new System.Windows.Forms.Button();
            this.buttonOk = new System.Windows.Forms.Button();
            this.newLocalizedMek = new System.Windows.Forms.TextBox();
            this.newDevineMek = new System.Windows.Forms.TextBox();
            this.labelCardMirror = new System.Windows.Forms.Label();
            this.labeDeviceIdValue = new System.Windows.Forms.TextBox();
            this.label5 = new System.Windows.Forms.Label();
            this.newSerial = new System.Windows.Forms.TextBox();
            this.label6 = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // buttonCancel
            // 
            resources.ApplyResources(this.buttonCancel, "buttonCancel");
            this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.UseVisualStyleBackColor = true;
            // 
            // buttonOk
            // 
            resources.ApplyResources(this.buttonOk, "buttonOk");
            this.buttonOk.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.buttonOk.Name = "buttonOk";
            this.buttonOk.UseVisualStyleBackColor = true;
            // 
            // newLocalizedMek
            // 
            resources.ApplyResources(this.newLocalizedMek, "newLocalizedMek");
            this.newLocalizedMek.Name = "newLocalizedMek";
            this.newLocalizedMek.TextChanged += new System.EventHandler(this.Controls_Changed);
            // 
            // newDevineMek
            // 
            resources.ApplyResources(this.newDevineMek, "newDevineMek");
            this.newDevineMek.Name = "newDevineMek";
            this.newDevineMek.TextChanged += new System.EventHandler(this.Controls_Changed);
            // 
            // labelCardMirror
            // 
            resources.ApplyResources(this.labelCardMirror, "labelCardMirror");
            this.labelCardMirror.Name = "labelCardMirror";
            // 
            // labeDeviceIdValue
            // 
            resources.ApplyResources(this.labeDeviceIdValue, "labeDeviceIdValue");
            this.labeDeviceIdValue.Name = "labeDeviceIdValue";
            this.labeDeviceIdValue.ReadOnly = true;
            // 
            // label5
            // 
            resources.ApplyResources(this.label5, "label5");
            this.label5.Name = "label5";
            // 
            // newSerial
            // 
            resources.ApplyResources(this.newSerial, "newSerial");
            this.newSerial.Name = "newSerial";
            this.newSerial.TextChanged += new System.EventHandler(this.Controls_Changed);
            // 
            // label6
            // 
            resources.ApplyResources(this.label6, "label6");
            this.label6.Name = "label6";
            // 
            // MasterEncryptionKeyEditor
            // 
            this.AcceptButton = this.buttonOk;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.buttonCancel;
            this.Controls.Add(this.newSerial);
            this.Controls.Add(this.label6);
            this.Controls.Add(this.buttonCancel);
            this.Controls.Add(this.buttonOk);
            this.Controls.Add(this.newLocalizedMek);
            this.Controls.Add(this.newDevineMek);
            this.Controls.Add(this.labelCardMirror);
            this.Controls.Add(this.labeDeviceIdValue);
            this.Controls.Add(this.label5);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "MasterEncryptionKeyEditor";
            this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.Button buttonCancel;
        private System.Windows.Forms.Button buttonOk;
        private System.Windows.Forms.TextBox newLocalizedMek;
        private System.Windows.Forms.TextBox newDevineMek;
        private System.Windows.Forms.Label labelCardMirror;
        private System.Windows.Forms.TextBox labeDeviceIdValue;
        private System.Windows.Forms.Label label5;
        private System.Windows.Forms.TextBox newSerial;
        private System.Windows.Forms.Label label6;
    }
}
