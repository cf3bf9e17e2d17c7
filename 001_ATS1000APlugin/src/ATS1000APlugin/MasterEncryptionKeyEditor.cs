using System;
using System.Windows.Forms;
using UdPluginApi.Framework;

namespace ATS1000APlugin
{
    /// <seealso cref="System.Windows.Forms.Form" />
    public partial class MasterEncryptionKeyEditor : Form
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="MasterEncryptionKeyEditor"/> class.
        /// </summary>
        /// <param name="deviceId">The device identifier.</param>
        /// <param name="model">The model.</param>
        private MasterEncryptionKeyEditor(string deviceId, ConfigurationParameters model)
        {
            InitializeComponent();
            Initialize(deviceId, model);
            // Sets the OK button's initial state. TextChanged may not fire for the initial values,
            // so without this call OK could stay enabled for invalid data.
            this.Controls_Changed();
        }

        /// <summary>
        /// Shows the editor for the specified device identifier.
        /// </summary>
        /// <param name="deviceId">The device identifier.</param>
        /// <param name="mek">The MEK.</param>
        /// <returns>System.String[].</returns>
        internal static string[] Edit(string deviceId, string mek)
        {
            ConfigurationParameters model = new ConfigurationParameters(mek);
            using (MasterEncryptionKeyEditor mekEditor = new MasterEncryptionKeyEditor(deviceId, model))
            {
                // Returns null on cancel or close. Callers must handle null before reading the
                // array.
                if (mekEditor.ShowDialog() != DialogResult.OK)
                {
                    return null;
                }
                // Order is fixed: second-line value, third-line value, then serial. This matches
                // how Initialize reads the model.
                return new[] { mekEditor.newDevineMek.Text, mekEditor.newLocalizedMek.Text, mekEditor.newSerial.Text };
            }
        }

        /// <summary>
        /// Initializes the specified device identifier.
        /// </summary>
        /// <param name="deviceId">The device identifier.</param>
        /// <param name="model">The model.</param>
        private void Initialize(string deviceId, ConfigurationParameters model)
        {
            labeDeviceIdValue.Text = deviceId;
            newDevineMek.Text = model.ConnectionLine2();
            newLocalizedMek.Text = model.ConnectionLine3();
            newSerial.Text = model.ConnectionLine4();
        }

        /// <summary>
        /// Enables the OK button when all entered values are valid.
        /// </summary>
        private void Controls_Changed()
        {
            // Both key boxes are checked by the second-line rule and the serial by the fourth-line
            // rule. OK is enabled only when all three pass.
            buttonOk.Enabled = ConfigurationParameters.ValidateSecondLine(newDevineMek.Text) && ConfigurationParameters.ValidateSecondLine(newLocalizedMek.Text) && ConfigurationParameters.ValidateFourthLine(newSerial.Text);
        }
        /// <summary>
        /// Handles the TextChanged event of the input boxes.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
        private void Controls_Changed(object sender, EventArgs e)
        {
            Controls_Changed();
        }

        /// <summary>
        /// Releases the unmanaged resources used by the <see cref="T:System.Windows.Forms.Control" /> and its child controls and optionally releases the managed resources.
        /// </summary>
        /// <param name="disposing">true to release both managed and unmanaged resources; false to release only unmanaged resources.</param>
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
