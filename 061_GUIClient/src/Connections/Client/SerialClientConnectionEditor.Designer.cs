using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.IO.Ports;
using System.Text;
using System.Windows.Forms;
using System.Drawing;
using RalroLin.Api;
using RalroLin.Connection;
using RalroLin.Connection.Data;
using UdPluginApi.Utilities;
using GUIClient.Properties;

namespace GUIClient.Connections.Client
{
    internal class SerialClientConnectionEditor : UserControl, IClientConnectionEditor
    {
        readonly IUdFailureLog failureLog;
        readonly bool requireSerialPort;
        private System.ComponentModel.IContainer components;

        internal SerialClientConnectionEditor(IUdFailureLog failureLog, bool requireSerialPort)
        {
            this.failureLog = failureLog;
            this.requireSerialPort = requireSerialPort;
            InitializeComponent();
            var serialPortNames = SerialPort.GetPortNames();
            Array.Sort(serialPortNames, StringComparer.CurrentCulture);
            comboBoxSerialPort.Items.AddRange(serialPortNames);
        }

        #region IClientConnectionEditor Members

        public event EventHandler OnChange;

        Uri IClientConnectionEditor.ConnectionString
        {
            get
            {
                var port = comboBoxSerialPort.Text;
                var baudRate = int.Parse(comboBoxBaudRate.Text);
                var parity = (Parity) comboBoxParity.SelectedIndex;
                var stopBits = (StopBits) (comboBoxStopBits.SelectedIndex + 1);
                return new SerialClientConnectionData(port, baudRate, 8, parity, stopBits).Uri;
            }
            set
            {
                var data = new SerialClientConnectionData(value);

                comboBoxBaudRate.Text = data.BaudRate.ToString();
                comboBoxParity.SelectedIndex = (int) data.Parity;
                comboBoxStopBits.SelectedIndex = (int) data.StopBits - 1;

                var port = data.Port;

                if (!string.IsNullOrEmpty(port) && comboBoxSerialPort.Items.IndexOf(port) < 0)
                {
                    comboBoxSerialPort.Items.Add(port);
                }

                comboBoxSerialPort.Text = port;
            }
        }

        public bool IsValid
        {
            get
            {
                try
                {
                    var port = comboBoxSerialPort.Text;
                    int baudRate = int.Parse(comboBoxBaudRate.Text);
                    var parity = (Parity) comboBoxParity.SelectedIndex;
                    var stopBits = (StopBits) (comboBoxStopBits.SelectedIndex + 1);
                    new SerialClientConnectionData(port, baudRate, 8, parity, stopBits);
                    return !string.IsNullOrEmpty(port) || !requireSerialPort;
                }
                catch (Exception e)
                {
                    if (failureLog.LogOn)
                        failureLog.Write($"GUIClient.Connections.Client.SerialClientConnectionEditor.IsValid FAILED. Exception: {e}");
                    return false;
                }
            }
        }

        public bool Accept(Uri connectionString)
        {
            return SerialClientConnectionData.IsSupported(connectionString);
        }

        void IClientConnectionEditor.Initialize(DefaultParameters defaultParameters)
        {
            comboBoxBaudRate.Items.AddRange(new object[]
                 {
                     "115200",
                     "57600",
                     "38400",
                     "19200",
                     "9600",
                     "4800",
                     "300"
                 });
            comboBoxBaudRate.Text = defaultParameters.SerialPortBaudRate;
            comboBoxParity.SelectedIndex = 0;
            comboBoxStopBits.SelectedIndex = 0;
        }

        bool IClientConnectionEditor.OHCallback
        {
            get { return false; }
            set { value = false; }
        }

        #endregion

        private void Changed(object sender, EventArgs args)
        {
            if (OnChange != null) OnChange(this, EventArgs.Empty);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null) components.Dispose();
            base.Dispose(disposing);
        }

        [SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity")]
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SerialClientConnectionEditor));
            this.comboBoxSerialPort = new System.Windows.Forms.ComboBox();
            this.labelSerialPort = new System.Windows.Forms.Label();
            this.labelStopBits = new System.Windows.Forms.Label();
            this.comboBoxStopBits = new System.Windows.Forms.ComboBox();
            this.labelBaudRate = new System.Windows.Forms.Label();
            this.comboBoxBaudRate = new System.Windows.Forms.ComboBox();
            this.labelParity = new System.Windows.Forms.Label();
            this.comboBoxParity = new System.Windows.Forms.ComboBox();
            this.SuspendLayout();
            // 
            // comboBoxSerialPort
            // 
            resources.ApplyResources(this.comboBoxSerialPort, "comboBoxSerialPort");
            this.comboBoxSerialPort.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBoxSerialPort.FormattingEnabled = true;
            this.comboBoxSerialPort.Name = "comboBoxSerialPort";
            this.comboBoxSerialPort.SelectedIndexChanged += new System.EventHandler(this.Changed);
            // 
            // labelSerialPort
            // 
            resources.ApplyResources(this.labelSerialPort, "labelSerialPort");
            this.labelSerialPort.Name = "labelSerialPort";
            // 
            // labelStopBits
            // 
            resources.ApplyResources(this.labelStopBits, "labelStopBits");
            this.labelStopBits.Name = "labelStopBits";
            // 
            // comboBoxStopBits
            // 
            resources.ApplyResources(this.comboBoxStopBits, "comboBoxStopBits");
            this.comboBoxStopBits.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBoxStopBits.FormattingEnabled = true;
            this.comboBoxStopBits.Items.AddRange(new object[] {
            resources.GetString("comboBoxStopBits.Items"),
            resources.GetString("comboBoxStopBits.Items1")});
            this.comboBoxStopBits.Name = "comboBoxStopBits";
            this.comboBoxStopBits.SelectedIndexChanged += new System.EventHandler(this.Changed);
            // 
            // labelBaudRate
            // 
            resources.ApplyResources(this.labelBaudRate, "labelBaudRate");
            this.labelBaudRate.Name = "labelBaudRate";
            // 
            // comboBoxBaudRate
            // 
            resources.ApplyResources(this.comboBoxBaudRate, "comboBoxBaudRate");
            this.comboBoxBaudRate.FormattingEnabled = true;
            this.comboBoxBaudRate.Name = "comboBoxBaudRate";
            this.comboBoxBaudRate.SelectedIndexChanged += new System.EventHandler(this.Changed);
            this.comboBoxBaudRate.TextUpdate += new System.EventHandler(this.Changed);
            // 
            // labelParity
            // 
            resources.ApplyResources(this.labelParity, "labelParity");
            this.labelParity.Name = "labelParity";
            // 
            // comboBoxParity
            // 
            resources.ApplyResources(this.comboBoxParity, "comboBoxParity");
            this.comboBoxParity.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBoxParity.FormattingEnabled = true;
            this.comboBoxParity.Items.AddRange(new object[] {
            resources.GetString("comboBoxParity.Items"),
            resources.GetString("comboBoxParity.Items1"),
            resources.GetString("comboBoxParity.Items2"),
            resources.GetString("comboBoxParity.Items3"),
            resources.GetString("comboBoxParity.Items4")});
            this.comboBoxParity.Name = "comboBoxParity";
            this.comboBoxParity.SelectedIndexChanged += new System.EventHandler(this.Changed);
            // 
            // SerialClientConnectionEditor
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.comboBoxSerialPort);
            this.Controls.Add(this.labelSerialPort);
            this.Controls.Add(this.labelStopBits);
            this.Controls.Add(this.comboBoxStopBits);
            this.Controls.Add(this.labelBaudRate);
            this.Controls.Add(this.comboBoxBaudRate);
            this.Controls.Add(this.labelParity);
            this.Controls.Add(this.comboBoxParity);
            this.Name = "EditorSerial";
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        private System.Windows.Forms.ComboBox comboBoxSerialPort;
        private System.Windows.Forms.Label labelSerialPort;
        private System.Windows.Forms.Label labelStopBits;
        private System.Windows.Forms.ComboBox comboBoxStopBits;
        private System.Windows.Forms.Label labelBaudRate;
        private System.Windows.Forms.ComboBox comboBoxBaudRate;
        private System.Windows.Forms.Label labelParity;
        private System.Windows.Forms.ComboBox comboBoxParity;
    }
}
