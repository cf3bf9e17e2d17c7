namespace GUIClient.Connections.Client
{
	partial class UCx40ClientConnectionEditor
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

		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(UCx40ClientConnectionEditor));
			this.numericUpDownTcpPort = new System.Windows.Forms.NumericUpDown();
			this.labelTcpPort = new System.Windows.Forms.Label();
			this.textBoxTcpHost = new System.Windows.Forms.TextBox();
			this.labelTcpHost = new System.Windows.Forms.Label();
			this.numericUpDownRingTime = new System.Windows.Forms.NumericUpDown();
			this.labelRingTime = new System.Windows.Forms.Label();
			this.textBoxInitString = new System.Windows.Forms.TextBox();
			this.labelInitString = new System.Windows.Forms.Label();
			this.textBoxSerialNumber = new System.Windows.Forms.TextBox();
			this.labelSerialNumber = new System.Windows.Forms.Label();
			((System.ComponentModel.ISupportInitialize)(this.numericUpDownTcpPort)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.numericUpDownRingTime)).BeginInit();
			this.SuspendLayout();
			// 
			// numericUpDownTcpPort
			// 
			resources.ApplyResources(this.numericUpDownTcpPort, "numericUpDownTcpPort");
			this.numericUpDownTcpPort.Name = "numericUpDownTcpPort";
			this.numericUpDownTcpPort.ValueChanged += new System.EventHandler(this.Changed);
			// 
			// labelTcpPort
			// 
			resources.ApplyResources(this.labelTcpPort, "labelTcpPort");
			this.labelTcpPort.Name = "labelTcpPort";
			// 
			// textBoxTcpHost
			// 
			resources.ApplyResources(this.textBoxTcpHost, "textBoxTcpHost");
			this.textBoxTcpHost.Name = "textBoxTcpHost";
			this.textBoxTcpHost.TextChanged += new System.EventHandler(this.Changed);
			// 
			// labelTcpHost
			// 
			resources.ApplyResources(this.labelTcpHost, "labelTcpHost");
			this.labelTcpHost.Name = "labelTcpHost";
			// 
			// numericUpDownRingTime
			// 
			resources.ApplyResources(this.numericUpDownRingTime, "numericUpDownRingTime");
			this.numericUpDownRingTime.Minimum = new decimal(new int[] { 10, 0, 0, 0 });
			this.numericUpDownRingTime.Name = "numericUpDownRingTime";
			this.numericUpDownRingTime.Value = new decimal(new int[] { 10, 0, 0, 0 });
			// 
			// labelRingTime
			// 
			resources.ApplyResources(this.labelRingTime, "labelRingTime");
			this.labelRingTime.Name = "labelRingTime";
			// 
			// textBoxInitString
			// 
			resources.ApplyResources(this.textBoxInitString, "textBoxInitString");
			this.textBoxInitString.Name = "textBoxInitString";
			// 
			// labelInitString
			// 
			resources.ApplyResources(this.labelInitString, "labelInitString");
			this.labelInitString.Name = "labelInitString";
			// 
			// textBoxSerialNumber
			// 
			resources.ApplyResources(this.textBoxSerialNumber, "textBoxSerialNumber");
			this.textBoxSerialNumber.Name = "textBoxSerialNumber";
			this.textBoxSerialNumber.TextChanged += new System.EventHandler(this.Changed);
			// 
			// labelSerialNumber
			// 
			resources.ApplyResources(this.labelSerialNumber, "labelSerialNumber");
			this.labelSerialNumber.Name = "labelSerialNumber";
			// 
			// UCx40ClientConnectionEditor
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.textBoxSerialNumber);
			this.Controls.Add(this.labelSerialNumber);
			this.Controls.Add(this.numericUpDownRingTime);
			this.Controls.Add(this.labelRingTime);
			this.Controls.Add(this.textBoxInitString);
			this.Controls.Add(this.labelInitString);
			this.Controls.Add(this.numericUpDownTcpPort);
			this.Controls.Add(this.labelTcpPort);
			this.Controls.Add(this.textBoxTcpHost);
			this.Controls.Add(this.labelTcpHost);
			this.Name = "UCx40ClientConnectionEditor";
			((System.ComponentModel.ISupportInitialize)(this.numericUpDownTcpPort)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.numericUpDownRingTime)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();
		}

		private System.Windows.Forms.NumericUpDown numericUpDownTcpPort;
		private System.Windows.Forms.Label labelTcpPort;
		private System.Windows.Forms.TextBox textBoxTcpHost;
		private System.Windows.Forms.Label labelTcpHost;
		private System.Windows.Forms.NumericUpDown numericUpDownRingTime;
		private System.Windows.Forms.Label labelRingTime;
		private System.Windows.Forms.TextBox textBoxInitString;
		private System.Windows.Forms.Label labelInitString;
		private System.Windows.Forms.TextBox textBoxSerialNumber;
		private System.Windows.Forms.Label labelSerialNumber;
	}
}
