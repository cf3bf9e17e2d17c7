using System;
using System.Diagnostics.CodeAnalysis;
using System.Windows.Forms;
using GUIClient.Properties;
using RalroLin.Api;
using RalroLin.Connection;
using RalroLin.Connection.Data;
using UdPluginApi.Utilities;

namespace GUIClient.Connections.Client
{
    internal class TcpIpClientConnectionEditor : UserControl, IClientConnectionEditor
    {
        readonly IUdFailureLog failureLog;
        private System.ComponentModel.IContainer components;

        internal TcpIpClientConnectionEditor(IUdFailureLog failureLog, bool atHoc)
        {
            this.failureLog = failureLog;
            InitializeComponent();
            if (atHoc)
            {
                checkBoxOHCallback.Visible = false;
            }
        }

        #region IClientConnectionEditor Members

        public event EventHandler OnChange;

        Uri IClientConnectionEditor.ConnectionString
        {
            get
            {
                var port = Convert.ToInt32(numericUpDownTcpPort.Value);
                return new TcpIpClientConnectionData(textBoxTcpHost.Text, port).Uri;
            }
            set
            {
                var data = new TcpIpClientConnectionData(value);

                textBoxTcpHost.Text = data.Address;
                numericUpDownTcpPort.Value = data.Port;
            }
        }

        bool IClientConnectionEditor.OHCallback
        {
            get
            {
                return checkBoxOHCallback.Checked;
            }
            set
            {
                if (value)
                {
                    textBoxTcpHost.Visible = false;
                    numericUpDownTcpPort.Visible = false;
                }
                checkBoxOHCallback.Checked = value;
            }
        }

        public bool IsValid
        {
            get
            {
                try
                {
                    int port = Convert.ToInt32(numericUpDownTcpPort.Value);
                    new TcpIpClientConnectionData(textBoxTcpHost.Text, port);
                    return port > 0;
                }
                catch (Exception e)
                {
                    if (failureLog.LogOn)
                        failureLog.Write($"GUIClient.Connections.Client.TcpIpClientConnectionEditor.IsValid FAILED. Exception: {e}");
                    return false;
                }
            }
        }

        public bool Accept(Uri connectionString)
        {
            return TcpIpClientConnectionData.IsSupported(connectionString);
        }

        void IClientConnectionEditor.Initialize(DefaultParameters defaultParameters)
        {
            numericUpDownTcpPort.Minimum = 0;
            numericUpDownTcpPort.Maximum = 65535;
            numericUpDownTcpPort.Value = defaultParameters.ClientTcpPort;
        }
        #endregion

        private void Changed(object sender, EventArgs args)
        {
            if (OnChange != null) OnChange(this, EventArgs.Empty);
        }

        private void checkBoxOHCallback_CheckedChanged(object sender, EventArgs e)
        {
            if (checkBoxOHCallback.Checked)
            {
                if (textBoxTcpHost.Text == String.Empty)
                {
                    textBoxTcpHost.Text = "oh_";
                }
                textBoxTcpHost.Visible = false;
                numericUpDownTcpPort.Visible = false;
            }
            else
            {
                if (textBoxTcpHost.Text.Equals("oh_"))
                {
                    textBoxTcpHost.Text = String.Empty;
                }
                textBoxTcpHost.Visible = true;
                numericUpDownTcpPort.Visible = true;
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null) components.Dispose();
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(TcpIpClientConnectionEditor));
            this.numericUpDownTcpPort = new System.Windows.Forms.NumericUpDown();
            this.labelTcpPort = new System.Windows.Forms.Label();
            this.textBoxTcpHost = new System.Windows.Forms.TextBox();
            this.labelTcpHost = new System.Windows.Forms.Label();
            this.checkBoxOHCallback = new System.Windows.Forms.CheckBox();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownTcpPort)).BeginInit();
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
            // checkBoxOHCallback
            // 
            resources.ApplyResources(this.checkBoxOHCallback, "checkBoxOHCallback");
            this.checkBoxOHCallback.Name = "checkBoxOHCallback";
            this.checkBoxOHCallback.UseVisualStyleBackColor = true;
            this.checkBoxOHCallback.CheckedChanged += new System.EventHandler(this.checkBoxOHCallback_CheckedChanged);
            // 
            // TcpIpClientConnectionEditor
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.checkBoxOHCallback);
            this.Controls.Add(this.numericUpDownTcpPort);
            this.Controls.Add(this.labelTcpPort);
            this.Controls.Add(this.textBoxTcpHost);
            this.Controls.Add(this.labelTcpHost);
            this.Name = "TcpIpClientConnectionEditor";
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownTcpPort)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        private NumericUpDown numericUpDownTcpPort;
        private System.Windows.Forms.Label labelTcpPort;
        private TextBox textBoxTcpHost;
        private System.Windows.Forms.Label labelTcpHost;
        private CheckBox checkBoxOHCallback;
    }
}
