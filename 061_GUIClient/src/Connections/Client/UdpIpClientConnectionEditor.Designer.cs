namespace GUIClient.Connections.Client
{
    internal partial class UdpIpClientConnectionEditor
    {
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.NumericUpDown numericUpDownUdpReceivePort;
        private System.Windows.Forms.Label labelUdpReceivePort;
        private System.Windows.Forms.NumericUpDown numericUpDownUdpTransmitPort;
        private System.Windows.Forms.Label labelUdpTransmitPort;
        private System.Windows.Forms.TextBox textBoxUdpHost;
        private System.Windows.Forms.Label labelUdpHost;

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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(UdpIpClientConnectionEditor));
            this.numericUpDownUdpReceivePort = new System.Windows.Forms.NumericUpDown();
            this.labelUdpReceivePort = new System.Windows.Forms.Label();
            this.numericUpDownUdpTransmitPort = new System.Windows.Forms.NumericUpDown();
            this.labelUdpTransmitPort = new System.Windows.Forms.Label();
            this.textBoxUdpHost = new System.Windows.Forms.TextBox();
            this.labelUdpHost = new System.Windows.Forms.Label();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownUdpReceivePort)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownUdpTransmitPort)).BeginInit();
            this.SuspendLayout();
            // 
            // numericUpDownUdpReceivePort
            // 
            resources.ApplyResources(this.numericUpDownUdpReceivePort, "numericUpDownUdpReceivePort");
            this.numericUpDownUdpReceivePort.Name = "numericUpDownUdpReceivePort";
            this.numericUpDownUdpReceivePort.ValueChanged += new System.EventHandler(this.Changed);
            // 
            // labelUdpReceivePort
            // 
            resources.ApplyResources(this.labelUdpReceivePort, "labelUdpReceivePort");
            this.labelUdpReceivePort.Name = "labelUdpReceivePort";
            // 
            // numericUpDownUdpTransmitPort
            // 
            resources.ApplyResources(this.numericUpDownUdpTransmitPort, "numericUpDownUdpTransmitPort");
            this.numericUpDownUdpTransmitPort.Name = "numericUpDownUdpTransmitPort";
            this.numericUpDownUdpTransmitPort.ValueChanged += new System.EventHandler(this.Changed);
            // 
            // labelUdpTransmitPort
            // 
            resources.ApplyResources(this.labelUdpTransmitPort, "labelUdpTransmitPort");
            this.labelUdpTransmitPort.Name = "labelUdpTransmitPort";
            // 
            // textBoxUdpHost
            // 
            resources.ApplyResources(this.textBoxUdpHost, "textBoxUdpHost");
            this.textBoxUdpHost.Name = "textBoxUdpHost";
            this.textBoxUdpHost.TextChanged += new System.EventHandler(this.Changed);
            // 
            // labelUdpHost
            // 
            resources.ApplyResources(this.labelUdpHost, "labelUdpHost");
            this.labelUdpHost.Name = "labelUdpHost";
            // 
            // UdpIpClientConnectionEditor
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.numericUpDownUdpReceivePort);
            this.Controls.Add(this.labelUdpReceivePort);
            this.Controls.Add(this.numericUpDownUdpTransmitPort);
            this.Controls.Add(this.labelUdpTransmitPort);
            this.Controls.Add(this.textBoxUdpHost);
            this.Controls.Add(this.labelUdpHost);
            this.Name = "EditorUdpIp";
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownUdpReceivePort)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownUdpTransmitPort)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
