/*
 * Edits a UCx40 client connection through a WinForms control whose only visible field is the
 * serial number. The connection string round-trips through UCx40ClientConnectionData: the getter
 * builds it from the control values and the setter parses it back into them. Initialize fills
 * fixed or default values for the hidden fields and makes them read-only. Edits to host, port or
 * serial number raise OnChange.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;

using RalroLin.Connection;
using RalroLin.Connection.Data;
using UdPluginApi.Utilities;
using RalroLin.Api;

namespace GUIClient.Connections.Client
{
	internal partial class UCx40ClientConnectionEditor : UserControl, IClientConnectionEditor
	{
		private const bool detailsView = false;
		private readonly IUdFailureLog failureLog;

		internal UCx40ClientConnectionEditor(IUdFailureLog failureLog)
		{
			this.failureLog = failureLog;

			InitializeComponent();

			// These hides must follow InitializeComponent, because the controls do not exist
			// before it runs.
			labelTcpHost.Visible = false;
			labelTcpPort.Visible = false;
			labelInitString.Visible = false;
			labelRingTime.Visible = false;

			textBoxTcpHost.Visible = false;
			numericUpDownTcpPort.Visible = false;
			textBoxInitString.Visible = false;
			numericUpDownRingTime.Visible = false;

			// An increment of 0 makes the up/down arrows leave the value unchanged.
			numericUpDownRingTime.Increment = 0;
		}

		public event EventHandler OnChange;
		Uri IClientConnectionEditor.ConnectionString
		{
			get
			{
				int port = System.Convert.ToInt32(this.numericUpDownTcpPort.Value);
				int ringTime = System.Convert.ToInt32(this.numericUpDownRingTime.Value);
				return new UCx40ClientConnectionData(this.textBoxTcpHost.Text, port, this.textBoxInitString.Text, ringTime, this.textBoxSerialNumber.Text).Uri;
			}
			set
			{
				// NumericUpDown throws if a parsed value falls outside its range; ring time has a
				// designer minimum of 10.
				UCx40ClientConnectionData connection = new UCx40ClientConnectionData(value);
				this.textBoxTcpHost.Text = connection.Address;
				this.numericUpDownTcpPort.Value = connection.Port;
				this.textBoxInitString.Text = connection.InitString;
				this.numericUpDownRingTime.Value = connection.RingTime;
				this.textBoxSerialNumber.Text = connection.SerialNumber;
			}
		}
        bool IClientConnectionEditor.OHCallback
        {
            get { return false; }
            set { }
        } 
        
        public bool IsValid
		{
			get
			{
				try
				{
					int port = System.Convert.ToInt32(this.numericUpDownTcpPort.Value);
					int ringTime = System.Convert.ToInt32(this.numericUpDownRingTime.Value);
					// Building the data object acts as the validation step: any exception it
					// throws makes the editor invalid, and an unused result is expected.
					var conn = new UCx40ClientConnectionData(this.textBoxTcpHost.Text, port, this.textBoxInitString.Text, ringTime, this.textBoxSerialNumber.Text);
					// A port of 0 counts as invalid even when construction succeeds.
					return port > 0;
				}
				catch (Exception x)
				{
					if (this.failureLog.LogOn)
					{
						this.failureLog.Write(String.Format("GUIClient.Connections.Client.TcpIpClientConnectionEditor.IsValid FAILED. Exception: {0}", x));
					}
					return false;
				}
			}
		}
		public bool Accept(Uri connectionString)
		{
			return UCx40ClientConnectionData.IsSupported(connectionString);
		}

        void IClientConnectionEditor.Initialize(DefaultParameters defaultParameters)
		{
			// The host and port are fixed values rather than defaults taken from
			// defaultParameters.
			this.textBoxTcpHost.Text = "10.254.0.1";
			this.numericUpDownTcpPort.Minimum = 0;
			this.numericUpDownTcpPort.Maximum = UInt16.MaxValue;
			this.numericUpDownTcpPort.Value = 9004;

			this.textBoxInitString.Text = defaultParameters.UCx40InitString;
			this.numericUpDownRingTime.Value = (decimal)defaultParameters.UCx40RingTime;
			this.textBoxSerialNumber.Text = null;

			this.textBoxTcpHost.ReadOnly = true;
			this.numericUpDownTcpPort.ReadOnly = true;
			this.numericUpDownTcpPort.Increment = 0;

			this.textBoxInitString.ReadOnly = true;
			this.numericUpDownRingTime.ReadOnly = true;
        }

		private void Changed(object sender, EventArgs args)
		{
			// Init string and ring time are not wired to this handler, so their changes raise no
			// OnChange.
			this.OnChange?.Invoke(this, EventArgs.Empty);
		}
    }
}
