/*
 * A WinForms user control that edits a UDP/IP client connection made of a host name and transmit
 * and receive ports. Initialize limits both port spinners to 0–65535 and loads the default ports.
 * The ConnectionString getter builds UdpIpClientConnectionData from the current values and returns
 * its Uri, while the setter parses a Uri back into the controls. Every edit to the host or either
 * port reaches Changed through designer-wired handlers, which raises OnChange. IsValid tries the
 * same construction and returns false on any exception, logging it when logging is on.
 */
using System;
using System.Windows.Forms;
using RalroLin.Api;
using RalroLin.Connection;
using RalroLin.Connection.Data;
using UdPluginApi.Utilities;

namespace GUIClient.Connections.Client
{
    internal partial class UdpIpClientConnectionEditor : UserControl, IClientConnectionEditor
    {
        private readonly IUdFailureLog failureLog;

        internal UdpIpClientConnectionEditor(IUdFailureLog failureLog)
        {
            this.failureLog = failureLog;
            this.InitializeComponent();
        }

        /// <summary>
        /// Raised through Changed. Assignments made by the ConnectionString setter or Initialize
        /// also raise it when they alter a value.
        /// </summary>
        public event EventHandler OnChange;

        Uri IClientConnectionEditor.ConnectionString
        {
            get
            {
                // NumericUpDown.Value is a decimal, so it is converted to the int the data
                // constructor expects.
                int transmitPort = Convert.ToInt32(numericUpDownUdpTransmitPort.Value);
                int listenPort = Convert.ToInt32(numericUpDownUdpReceivePort.Value);
                // Nothing is caught here, so a bad host or port throws to the caller; check
                // IsValid first.
                return new UdpIpClientConnectionData(textBoxUdpHost.Text, transmitPort, listenPort).Uri;
            }
            set
            {
                UdpIpClientConnectionData clientConnectionData = new UdpIpClientConnectionData(value);
                textBoxUdpHost.Text = clientConnectionData.Address;
                // Assigning a Value outside Minimum..Maximum throws ArgumentOutOfRangeException,
                // and by then the host text has already been replaced.
                numericUpDownUdpTransmitPort.Value = clientConnectionData.TransmitPort;
                numericUpDownUdpReceivePort.Value = clientConnectionData.ListenPort;
            }
        }

        /// <summary>
        /// Plain auto-property: returns whatever was last assigned, false by default.
        /// </summary>
        bool IClientConnectionEditor.OHCallback { get; set; }

        public bool IsValid
        {
            get
            {
                try
                {
                    int transmitPort = Convert.ToInt32(this.numericUpDownUdpTransmitPort.Value);
                    int listenPort = Convert.ToInt32(this.numericUpDownUdpReceivePort.Value);
                    // The result is discarded; an exception from the constructor is what marks the
                    // input invalid.
                    new UdpIpClientConnectionData(this.textBoxUdpHost.Text, transmitPort, listenPort);
                    return true;
                }
                catch (Exception ex)
                {
                    // The exception is swallowed either way, so callers only see false.
                    if (failureLog.LogOn)
                    {
                        failureLog.Write(string.Format("GUIClient.Connections.Client.UdpIpClientConnectionEditor.IsValid FAILED. Exception: {0}", ex));
                    }

                    return false;
                }
            }
        }

        public bool Accept(Uri connectionString)
        {
            return UdpIpClientConnectionData.IsSupported(connectionString);
        }

        void IClientConnectionEditor.Initialize(DefaultParameters defaultParameters)
        {
            // The range is set before Value because a Value outside the current range throws; a
            // default of 5000 would fail against the stock Maximum of 100.
            this.numericUpDownUdpTransmitPort.Minimum = 0;
            this.numericUpDownUdpTransmitPort.Maximum = 65535;
            this.numericUpDownUdpTransmitPort.Value = defaultParameters.ClientUdpTxPort;
            this.numericUpDownUdpReceivePort.Minimum = 0;
            this.numericUpDownUdpReceivePort.Maximum = 65535;
            this.numericUpDownUdpReceivePort.Value = defaultParameters.ClientUdpRxPort;
        }

        private void Changed(object sender, EventArgs args)
        {
            // Sender becomes this editor and args are replaced with Empty, so listeners cannot
            // tell which control changed.
            this.OnChange?.Invoke(this, EventArgs.Empty);
        }
    }
}
