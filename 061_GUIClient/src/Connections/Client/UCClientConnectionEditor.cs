/*
 * A WinForms user control that edits a connection described by a serial number and a passcode
 * typed into two text boxes, plus a port taken from the default parameters. Initialize should run
 * before ConnectionString or IsValid are read, because both pass dallatraResourcePort to
 * UCClientConnectionData. Validity is judged only by whether that constructor throws. Accept
 * defers entirely to UCClientConnectionData.IsSupported.
 */
using System;
using System.Windows.Forms;
using RalroLin.Api;
using RalroLin.Connection;
using RalroLin.Connection.Data;
using UdPluginApi.Utilities;

namespace GUIClient.Connections.Client
{
    public partial class UCClientConnectionEditor : UserControl, IClientConnectionEditor
    {
        /// <summary>
        /// Key under which OnChange handlers are stored in the inherited Events list; static, so
        /// all instances share one key.
        /// </summary>
        private static object OnChangeEventKey = new object();
        private readonly IUdFailureLog failureLog;
        /// <summary>
        /// Set only by Initialize; stays 0 until then and is passed to UCClientConnectionData as
        /// is.
        /// </summary>
        private int dallatraResourcePort;

        public UCClientConnectionEditor(IUdFailureLog failureLog)
        {
            this.failureLog = failureLog;
            this.InitializeComponent();
        }

        /// <summary>
        /// Handlers live in the control's EventHandlerList, keyed by OnChangeEventKey, rather than
        /// in a delegate field.
        /// </summary>
        public event EventHandler OnChange
        {
            add
            {
                base.Events.AddHandler(UCClientConnectionEditor.OnChangeEventKey, value);
            }
            remove
            {
                base.Events.RemoveHandler(UCClientConnectionEditor.OnChangeEventKey, value);
            }
        }

        public bool IsValid
        {
            get
            {
                try
                {
                    // The object is discarded; building it is the whole check, and any exception
                    // means the input is invalid.
                    new UCClientConnectionData(textBoxUCSerialNumber.Text, textBoxUCPasscode.Text, dallatraResourcePort);
                    return true;
                }
                catch (Exception ex)
                {
                    // The exception is swallowed whether or not it is logged, so callers see only
                    // false.
                    if (failureLog.LogOn)
                    {
                        failureLog.Write(string.Format("GUIClient.Connections.Client.UCClientConnectionEditor.IsValid FAILED. Exception: {0}", ex));
                    }

                    return false;
                }
            }
        }

        Uri IClientConnectionEditor.ConnectionString
        {
            get
            {
                // Nothing is caught here, so invalid input throws to the caller; check IsValid
                // first.
                return new UCClientConnectionData(textBoxUCSerialNumber.Text, textBoxUCPasscode.Text, dallatraResourcePort).Uri;
            }
            set
            {
                // Parsing may throw before either text box changes, and dallatraResourcePort keeps
                // its Initialize value.
                UCClientConnectionData uCClientConnectionData = new UCClientConnectionData(value);
                textBoxUCSerialNumber.Text = uCClientConnectionData.SerialNumber;
                textBoxUCPasscode.Text = uCClientConnectionData.PassCode;
            }
        }

        bool IClientConnectionEditor.OHCallback
        {
            // Always reports false, whatever is assigned.
            get
            {
                return false;
            }
            set
            {
                value = false;
            }
        }

        void IClientConnectionEditor.Initialize(DefaultParameters defaultParameters)
        {
            dallatraResourcePort = defaultParameters.DallatraResourcePort;
        }

        public bool Accept(Uri connectionString)
        {
            return UCClientConnectionData.IsSupported(connectionString);
        }

        private void Changed(object sender, EventArgs args)
        {
        }
    }
}
