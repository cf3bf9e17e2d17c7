// Joined from EvteTix 012 (ConfigurationControl/DGP/DGPSensor.designer.cs) with DGPSensor.cs.
namespace ZENBEZA.ConfigurationControl.DGP
{
    partial class DGPSensor
    {
        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DGPSensor));
            this.Clear = new System.Windows.Forms.Button();
            this.OKBtn = new System.Windows.Forms.Button();
            this.sensorLabel = new System.Windows.Forms.TextBox();
            this.sensorType = new System.Windows.Forms.TextBox();
            this.lblSensorType = new System.Windows.Forms.Label();
            this.lblSensorName = new System.Windows.Forms.Label();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.Cancel = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // Clear
            // 
            this.Clear.DialogResult = System.Windows.Forms.DialogResult.No;
            resources.ApplyResources(this.Clear, "btnClear");
            this.Clear.Name = "btnClear";
            this.Clear.UseVisualStyleBackColor = true;
            this.Clear.Click += new System.EventHandler(this.BtnClear_Click);
            // 
            // OKBtn
            // 
            this.OKBtn.DialogResult = System.Windows.Forms.DialogResult.OK;
            resources.ApplyResources(this.OKBtn, "btnOK");
            this.OKBtn.Name = "btnOK";
            this.OKBtn.UseVisualStyleBackColor = true;
            this.OKBtn.Click += new System.EventHandler(this.BtnOK_Click);
            // 
            // sensorLabel
            // 
            resources.ApplyResources(this.sensorLabel, "sensorLabel");
            this.sensorLabel.Name = "sensorLabel";
            this.sensorLabel.TextChanged += new System.EventHandler(this.SensorDataText_Changed);
            this.sensorLabel.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.SensorLabel_KeyPress);
            // 
            // sensorType
            // 
            resources.ApplyResources(this.sensorType, "sensorType");
            this.sensorType.Name = "sensorType";
            this.sensorType.ReadOnly = true;
            this.sensorType.TabStop = false;
            // 
            // lblSensorType
            // 
            resources.ApplyResources(this.lblSensorType, "lblSensorType");
            this.lblSensorType.Name = "lblSensorType";
            // 
            // lblSensorName
            // 
            resources.ApplyResources(this.lblSensorName, "lblSensorName");
            this.lblSensorName.Name = "lblSensorName";
            // 
            // groupBox1
            // 
            resources.ApplyResources(this.groupBox1, "groupBox1");
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.TabStop = false;
            // 
            // Cancel
            // 
            this.Cancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            resources.ApplyResources(this.Cancel, "Cancel");
            this.Cancel.Name = "Cancel";
            this.Cancel.UseVisualStyleBackColor = true;
            // 
            // DGPSensor
            // 
            this.AcceptButton = this.OKBtn;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.Cancel;
            this.Controls.Add(this.Cancel);
            this.Controls.Add(this.lblSensorName);
            this.Controls.Add(this.lblSensorType);
            this.Controls.Add(this.sensorType);
            this.Controls.Add(this.sensorLabel);
            this.Controls.Add(this.OKBtn);
            this.Controls.Add(this.Clear);
            this.Controls.Add(this.groupBox1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
            this.Name = "DGPSensor";
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        protected System.Windows.Forms.Button OKBtn;
        protected System.Windows.Forms.Button Clear;
        protected System.Windows.Forms.TextBox sensorLabel;
        protected System.Windows.Forms.TextBox sensorType;
        private System.Windows.Forms.Label lblSensorType;
        private System.Windows.Forms.Label lblSensorName;
        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.Button Cancel;
    }
}
