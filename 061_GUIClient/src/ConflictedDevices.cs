using System;
using System.Drawing;
using System.Windows.Forms;
using RalroLin.Api;
using RalroLin.Contract.CommunicationManager;
using UdPluginApi;
using UdPluginApi.Plugin;
using ZalvaRel.IoC;

namespace GUIClient
{
    /// <summary>
    /// Resolves a panel whose account code differs from the database's: keep the database code
    /// (written to the panel), keep the panel's code (written to the database), or give both a new
    /// code.
    /// </summary>
    internal sealed class ConflictedDevices : Form
    {
        private readonly ServiceDeviceInfo deviceInfo;
        private readonly RadioButton databaseCodeButton;
        private readonly RadioButton panelCodeButton;
        private readonly RadioButton newCodeButton;
        private readonly TextBox databaseCodeTextBox;
        private readonly TextBox panelCodeTextBox;
        private readonly TextBox newCodeTextBox;

        internal ConflictedDevices(IRunningPlugins plugins, ServiceDeviceInfo deviceInfo, string databaseCode)
        {
            this.deviceInfo = deviceInfo;

            var plugin = plugins.GetPlugin(deviceInfo.PluginType);
            this.Text = plugin == null ? deviceInfo.Model : plugin.Resolve<IUdPluginInfo>().GetDisplayName();
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.StartPosition = FormStartPosition.CenterParent;
            this.MinimizeBox = false;
            this.MaximizeBox = false;
            this.ClientSize = new Size(420, 200);

            var details = new Label
            {
                Location = new Point(12, 9),
                Size = new Size(396, 36),
                Text = $"{deviceInfo.Model} {deviceInfo.Version} {deviceInfo.DisplayIdentifier}",
            };

            this.databaseCodeButton = new RadioButton { Location = new Point(12, 50), AutoSize = true, Text = "Database" };
            this.databaseCodeTextBox = new TextBox { Location = new Point(150, 48), Width = 258, ReadOnly = true, Text = databaseCode ?? string.Empty };
            this.panelCodeButton = new RadioButton { Location = new Point(12, 80), AutoSize = true, Text = Properties.Resources.Panel };
            this.panelCodeTextBox = new TextBox { Location = new Point(150, 78), Width = 258, ReadOnly = true, Text = deviceInfo.CustomIdentifier ?? string.Empty };
            this.newCodeButton = new RadioButton { Location = new Point(12, 110), AutoSize = true, Text = Properties.Resources.New };
            this.newCodeTextBox = new TextBox { Location = new Point(150, 108), Width = 258 };

            bool hasDatabaseCode = !string.IsNullOrEmpty(databaseCode);
            this.databaseCodeButton.Enabled = hasDatabaseCode;
            this.databaseCodeButton.Checked = hasDatabaseCode;
            this.panelCodeButton.Checked = !hasDatabaseCode;

            var okButton = new Button { Text = "OK", DialogResult = DialogResult.OK, Location = new Point(252, 160) };
            var cancelButton = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel, Location = new Point(333, 160) };
            this.AcceptButton = okButton;
            this.CancelButton = cancelButton;

            this.Controls.AddRange(new Control[]
            {
                details,
                this.databaseCodeButton, this.databaseCodeTextBox,
                this.panelCodeButton, this.panelCodeTextBox,
                this.newCodeButton, this.newCodeTextBox,
                okButton, cancelButton,
            });
        }

        /// <summary>
        /// Where the chosen account code is to be written.
        /// </summary>
        internal UdAccVerificationAction Action =>
            this.databaseCodeButton.Checked ? UdAccVerificationAction.AccountCodeToPanel
            : this.panelCodeButton.Checked ? UdAccVerificationAction.AccountCodeToDatabase
            : UdAccVerificationAction.AccountCodeToBoth;

        /// <summary>
        /// The device with the chosen account code.
        /// </summary>
        internal ServiceDeviceInfo resolvedDeviceInfo
        {
            get
            {
                this.deviceInfo.CustomIdentifier = this.BuildAccCode();
                return this.deviceInfo;
            }
        }

        /// <summary>
        /// The chosen account code.
        /// </summary>
        internal string BuildAccCode()
        {
            return this.databaseCodeButton.Checked ? this.databaseCodeTextBox.Text
                : this.panelCodeButton.Checked ? this.panelCodeTextBox.Text
                : this.newCodeTextBox.Text;
        }
    }
}
