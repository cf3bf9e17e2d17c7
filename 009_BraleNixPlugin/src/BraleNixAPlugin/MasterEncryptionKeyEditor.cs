// Joined from IXRIREL 001 (ATS1000APlugin/MasterEncryptionKeyEditor.cs), with BraleNix's connection
// parameters: the device class (DevicePlugin's key change and stored-parameter change) edits the
// password, the PIN and the account code of a connection string, in that order.
using System;
using System.Windows.Forms;

namespace BraleNixAPlugin
{
    /// <seealso cref="System.Windows.Forms.Form" />
    public partial class MasterEncryptionKeyEditor : Form
    {
        private MasterEncryptionKeyEditor(string deviceId, ConfigurationParameters model)
        {
            InitializeComponent();
            Initialize(deviceId, model);
            // Sets the OK button's initial state. TextChanged may not fire for the initial values,
            // so without this call OK could stay enabled for invalid data.
            this.Controls_Changed();
        }

        /// <summary>
        /// Shows the editor for the device; null when it is cancelled, else the password, the PIN
        /// and the account code.
        /// </summary>
        internal static string[] Edit(string deviceId, string connection)
        {
            ConfigurationParameters model = new ConfigurationParameters(connection);
            using (MasterEncryptionKeyEditor mekEditor = new MasterEncryptionKeyEditor(deviceId, model))
            {
                if (mekEditor.ShowDialog() != DialogResult.OK)
                {
                    return null;
                }
                return new[] { mekEditor.newDevineMek.Text, mekEditor.newLocalizedMek.Text, mekEditor.newSerial.Text };
            }
        }

        private void Initialize(string deviceId, ConfigurationParameters model)
        {
            labeDeviceIdValue.Text = deviceId;
            newDevineMek.Text = model.GetPassword();
            newLocalizedMek.Text = model.GetPin();
            newSerial.Text = model.GetAccountCode();
        }

        /// <summary>
        /// Enables the OK button when all entered values are valid.
        /// </summary>
        private void Controls_Changed()
        {
            buttonOk.Enabled = ConfigurationParameters.IsValidPassword(newDevineMek.Text) && ConfigurationParameters.IsValidPin(newLocalizedMek.Text) && ConfigurationParameters.IsValidAccountCode(newSerial.Text);
        }

        private void Controls_Changed(object sender, EventArgs e)
        {
            Controls_Changed();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                components?.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
