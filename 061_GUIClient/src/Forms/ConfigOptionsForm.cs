using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using ConfigurationConfig.Api;
using GUIClient.Api;
using RalroLin.Api;
using UdPluginApi.Framework;
using UdPluginApi.Utilities;
using ZalvaRel.Settings;

namespace GUIClient.Forms
{
    /// <summary>
    /// The client options: language, update check, idle timeout and anonymization period; in a
    /// standalone client also the communication service's modem, TCP and OH servers and the
    /// Safetel TDA75xx settings.
    /// </summary>
    internal sealed class ConfigOptionsForm : Form
    {
        private readonly IUserSettings userSettings;
        private readonly IRunningPlugins plugins;
        private readonly IUdFailureLog failureLog;
        private readonly string initialLanguage;

        private readonly ComboBox languageComboBox;
        private readonly NumericUpDown checkForUpdateUpDown;
        private readonly NumericUpDown idleTimeoutUpDown;
        private readonly CheckBox anonymizationCheckBox;
        private readonly NumericUpDown anonymizationUpDown;
        private readonly CheckBox showLastLoginCheckBox;
        private readonly ListBox modemServersList;
        private readonly ListBox tcpServersList;
        private readonly ListBox ohServersList;
        private readonly PropertyGrid safetelGrid;
        private readonly SafetelOptions safetelOptions = new SafetelOptions();

        internal ConfigOptionsForm(IUserSettings userSettings, IHelpFile helpFile, IRunningPlugins plugins, IUdEnvironmentInfo environmentInfo,
            IUdFailureLog failureLog, IAuthorizationManager authorizationManager, ISupportedUILanguages supportedUILanguages)
        {
            this.userSettings = userSettings;
            this.plugins = plugins;
            this.failureLog = failureLog;
            this.initialLanguage = userSettings.UserCulture ?? string.Empty;

            this.Text = Properties.Resources.ConfigOptions;
            this.StartPosition = FormStartPosition.CenterParent;
            this.MinimizeBox = false;
            this.MaximizeBox = false;
            this.ClientSize = new Size(560, environmentInfo.IsStandalone ? 520 : 230);

            var helpProvider = new HelpProvider { HelpNamespace = helpFile.Location };
            helpProvider.SetShowHelp(this, true);

            var general = new TableLayoutPanel { Dock = DockStyle.Top, Height = 180, ColumnCount = 2, Padding = new Padding(8) };
            general.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 220));
            general.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100));

            this.languageComboBox = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList, Width = 200 };
            this.languageComboBox.Items.Add(string.Empty);
            this.languageComboBox.Items.AddRange(supportedUILanguages.Cast<object>().ToArray());
            this.languageComboBox.SelectedItem = this.languageComboBox.Items.Contains(this.initialLanguage) ? this.initialLanguage : string.Empty;

            this.checkForUpdateUpDown = new NumericUpDown { Minimum = 0, Maximum = 365, Width = 80 };
            this.idleTimeoutUpDown = new NumericUpDown { Minimum = 2, Maximum = 24, Width = 80 };
            this.anonymizationCheckBox = new CheckBox { AutoSize = true };
            this.anonymizationUpDown = new NumericUpDown { Minimum = 1, Maximum = 120, Width = 80, Enabled = false };
            this.anonymizationCheckBox.CheckedChanged += (sender, e) => this.anonymizationUpDown.Enabled = this.anonymizationCheckBox.Checked;
            this.showLastLoginCheckBox = new CheckBox { AutoSize = true, Checked = userSettings.ShowLastLogin, Enabled = !environmentInfo.IsStandalone };

            AddRow(general, "UI language", this.languageComboBox);
            AddRow(general, "Check for update", this.checkForUpdateUpDown);
            AddRow(general, "Idle timeout (hours)", this.idleTimeoutUpDown);
            var anonymizationPanel = new FlowLayoutPanel { AutoSize = true };
            anonymizationPanel.Controls.Add(this.anonymizationCheckBox);
            anonymizationPanel.Controls.Add(this.anonymizationUpDown);
            AddRow(general, "Anonymize after (days)", anonymizationPanel);
            AddRow(general, "Show last login", this.showLastLoginCheckBox);

            var buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, FlowDirection = FlowDirection.RightToLeft, Height = 36 };
            var cancelButton = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel };
            var okButton = new Button { Text = "OK" };
            okButton.Click += this.OkButton_Click;
            buttons.Controls.Add(cancelButton);
            buttons.Controls.Add(okButton);
            this.AcceptButton = okButton;
            this.CancelButton = cancelButton;

            this.modemServersList = new ListBox { Dock = DockStyle.Fill };
            this.tcpServersList = new ListBox { Dock = DockStyle.Fill };
            this.ohServersList = new ListBox { Dock = DockStyle.Fill };
            this.safetelGrid = new PropertyGrid { Dock = DockStyle.Fill, SelectedObject = this.safetelOptions };

            if (environmentInfo.IsStandalone)
            {
                var tabs = new TabControl { Dock = DockStyle.Fill };
                tabs.TabPages.Add(CreateServersPage("Modem", this.modemServersList, ServerEditor.ServerType.Modem, this));
                tabs.TabPages.Add(CreateServersPage("TCP", this.tcpServersList, ServerEditor.ServerType.Tcp, this));
                tabs.TabPages.Add(CreateServersPage("OH", this.ohServersList, ServerEditor.ServerType.OH, this));
                var safetelPage = new TabPage("TDA75xx");
                safetelPage.Controls.Add(this.safetelGrid);
                tabs.TabPages.Add(safetelPage);
                this.Controls.Add(tabs);
            }

            this.Controls.Add(general);
            this.Controls.Add(buttons);
        }

        internal int? AnonymizationPeriod
        {
            get => this.anonymizationCheckBox.Checked ? (int?)this.anonymizationUpDown.Value : null;
            set
            {
                this.anonymizationCheckBox.Checked = value.HasValue;
                if (value.HasValue)
                    this.anonymizationUpDown.Value = Math.Min(this.anonymizationUpDown.Maximum, Math.Max(this.anonymizationUpDown.Minimum, value.Value));
            }
        }

        internal int CheckForUpdate
        {
            get => (int)this.checkForUpdateUpDown.Value;
            set => this.checkForUpdateUpDown.Value = Math.Min(this.checkForUpdateUpDown.Maximum, Math.Max(this.checkForUpdateUpDown.Minimum, value));
        }

        internal int IdleTimeout
        {
            get => (int)this.idleTimeoutUpDown.Value;
            set => this.idleTimeoutUpDown.Value = Math.Min(this.idleTimeoutUpDown.Maximum, Math.Max(this.idleTimeoutUpDown.Minimum, value));
        }

        /// <summary>
        /// The chosen UI culture name, or null for the system's.
        /// </summary>
        internal string SelectedLang
        {
            get
            {
                var selected = this.languageComboBox.SelectedItem as string;
                return string.IsNullOrEmpty(selected) ? null : selected;
            }
        }

        internal bool ShowLastLogin => this.showLastLoginCheckBox.Checked;

        /// <summary>
        /// A new UI language takes effect only after a restart.
        /// </summary>
        internal bool RestartIsNeeded => (this.SelectedLang ?? string.Empty) != this.initialLanguage;

        internal void SetConfiguredModemServers(List<ModemServerSettings> servers) => Fill(this.modemServersList, servers);

        internal void SetConfiguredTCPServers(List<TcpServerSettings> servers) => Fill(this.tcpServersList, servers);

        internal void SetConfiguredOHServers(List<OHServerSettings> servers) => Fill(this.ohServersList, servers);

        internal List<ModemServerSettings> GetConfiguredModemServers() => this.modemServersList.Items.Cast<ServerItem>().Select(i => (ModemServerSettings)i.Settings).ToList();

        internal List<TcpServerSettings> GetConfiguredTCPServers() => this.tcpServersList.Items.Cast<ServerItem>().Select(i => (TcpServerSettings)i.Settings).ToList();

        internal List<OHServerSettings> GetConfiguredOHServers() => this.ohServersList.Items.Cast<ServerItem>().Select(i => (OHServerSettings)i.Settings).ToList();

        internal void SetConfiguredSafetelSettings(SafetelSettings settings)
        {
            this.safetelOptions.Host = settings.Host;
            this.safetelOptions.Port = settings.Port;
            this.safetelOptions.Login = settings.Login;
            this.safetelOptions.Password = settings.Password;
            this.safetelOptions.Certificate = settings.Certificate;
            this.safetelOptions.LoginTimeout = settings.LoginTimeout;
            this.safetelOptions.ConnectTimeout = settings.ConnectTimeout;
            this.safetelOptions.QuitTimeout = settings.QuitTimeout;
            this.safetelOptions.PingInterval = settings.Ping;
            this.safetelOptions.PingTimeout = settings.Pong;
            this.safetelGrid.Refresh();
        }

        /// <summary>
        /// Copies the edited Safetel options into the given settings.
        /// </summary>
        internal void GetConfiguredSafetelSettings(SafetelSettings settings)
        {
            settings.Host = this.safetelOptions.Host;
            settings.Port = this.safetelOptions.Port;
            settings.Login = this.safetelOptions.Login;
            settings.Password = this.safetelOptions.Password;
            settings.Certificate = this.safetelOptions.Certificate;
            settings.LoginTimeout = this.safetelOptions.LoginTimeout;
            settings.ConnectTimeout = this.safetelOptions.ConnectTimeout;
            settings.QuitTimeout = this.safetelOptions.QuitTimeout;
            settings.Ping = this.safetelOptions.PingInterval;
            settings.Pong = this.safetelOptions.PingTimeout;
        }

        private void OkButton_Click(object sender, EventArgs e)
        {
            if (this.safetelGrid.Parent != null)
            {
                try
                {
                    this.safetelOptions.Validate();
                }
                catch (ArgumentOutOfRangeException ex)
                {
                    MessageBox.Show(this, ex.ParamName, Properties.Resources.ErrorTitle, MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return;
                }
            }

            this.DialogResult = DialogResult.OK;
        }

        private static void AddRow(TableLayoutPanel table, string label, Control control)
        {
            table.Controls.Add(new Label { Text = label, AutoSize = true, Anchor = AnchorStyles.Left });
            table.Controls.Add(control);
        }

        private static void Fill<T>(ListBox list, IEnumerable<T> servers) where T : ServerSettings
        {
            list.Items.Clear();
            foreach (var server in servers ?? Enumerable.Empty<T>())
                list.Items.Add(new ServerItem(server));
        }

        private static TabPage CreateServersPage(string title, ListBox list, ServerEditor.ServerType type, ConfigOptionsForm owner)
        {
            var page = new TabPage(title);
            var buttons = new FlowLayoutPanel { Dock = DockStyle.Right, FlowDirection = FlowDirection.TopDown, Width = 90 };
            var add = new Button { Text = "Add" };
            var edit = new Button { Text = "Edit" };
            var remove = new Button { Text = "Remove" };
            add.Click += (sender, e) => owner.EditServer(list, type, null);
            edit.Click += (sender, e) => { if (list.SelectedItem is ServerItem item) owner.EditServer(list, type, item); };
            list.DoubleClick += (sender, e) => { if (list.SelectedItem is ServerItem item) owner.EditServer(list, type, item); };
            remove.Click += (sender, e) => { if (list.SelectedIndex >= 0) list.Items.RemoveAt(list.SelectedIndex); };
            buttons.Controls.AddRange(new Control[] { add, edit, remove });
            page.Controls.Add(list);
            page.Controls.Add(buttons);
            return page;
        }

        /// <summary>
        /// Edits a server in the ServerEditor; a null item adds a new one.
        /// </summary>
        private void EditServer(ListBox list, ServerEditor.ServerType type, ServerItem item)
        {
            try
            {
                using (var editor = new ServerEditor(this.plugins, type))
                {
                    if (item != null)
                        editor.Value = item.Settings;
                    if (editor.ShowDialog(this) != DialogResult.OK)
                        return;

                    if (item != null)
                        list.Items[list.Items.IndexOf(item)] = new ServerItem(editor.Value);
                    else
                        list.Items.Add(new ServerItem(editor.Value));
                }
            }
            catch (Exception ex)
            {
                if (this.failureLog.LogOn)
                    this.failureLog.Write($"GUIClient.ConfigOptionsForm.EditServer( {type} ) FAILED. Exception: {ex}");
                MessageBox.Show(this, ex.Message, Properties.Resources.ErrorTitle, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        private sealed class ServerItem
        {
            internal ServerItem(ServerSettings settings)
            {
                this.Settings = settings;
            }

            internal ServerSettings Settings { get; }

            public override string ToString() => this.Settings.Description ?? string.Empty;
        }
    }
}
