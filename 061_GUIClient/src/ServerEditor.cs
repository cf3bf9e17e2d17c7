/*
 * Provides a dialog that edits one server's settings, for a TCP, modem or OH server. The
 * constructor removes the tab pages that don't match the requested server type, then fills the
 * plugin list and default values, and finally sets which controls are enabled. Each tab page's Tag
 * holds a TabExpansion with a validator and a builder. The Value getter uses the selected tab to
 * build a settings object, and the setter dispatches on the runtime type through valueSetup to
 * fill the controls. Every change event calls UpdateControls, so OK stays enabled only while the
 * current tab's validator passes. The field pluginParameters carries plugin-specific text between
 * plugin selection, configuration and the built settings.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Linq;
using System.IO.Ports;
using System.Windows.Forms;
using RalroLin;
using ZalvaRel;
using ZalvaRel.IoC;
using ZalvaRel.Settings;
using System.Configuration;
using UdPluginApi.Plugin;

namespace GUIClient {
    //============================================================================
    //
    // P U B L I C    I N T E R F A C E
    //
    //============================================================================

    internal partial class ServerEditor : Form {
        /// <summary>
        /// The order matters. Controls must exist before anything touches them, and tabs are pruned
        /// by server type first. InitializeCustomData sets the tab Tags that UpdateControls reads
        /// through the selected tab.
        /// </summary>
        internal ServerEditor(RalroLin.Api.IRunningPlugins plugins, ServerType serverType) {
            this.plugins = plugins;
            InitializeComponent();
            
            server = serverType;
            AdjustServerInitialiation();
            UpdateModemContextMenu();
            InitializeCustomData();
            UpdateControls();
        }

        /// <summary>
        /// The getter returns a new settings object each time, built by the selected tab's
        /// GetConfiguration.
        /// </summary>
        internal ServerSettings Value {
            get {
                var tabExpansion = (ServerEditor.TabExpansion) tabControl.SelectedTab.Tag;
                return tabExpansion.GetConfiguration();
            }

            // The lookup uses the exact runtime type, so a settings subclass or an unlisted type
            // throws KeyNotFoundException.
            set {
                valueSetup[value.GetType()](this, value);
            }
        }

        /// <summary>
        /// Returns null while nothing is selected. Every item is cast to PluginData, including
        /// plugins.None when it was added.
        /// </summary>
        RalroLin.Api.PluginData SelectedPluginData {
            get {
                if (comboBoxPlugin.SelectedIndex < 0) {
                    return null;
                }
                return (RalroLin.Api.PluginData)comboBoxPlugin.Items[comboBoxPlugin.SelectedIndex];
            }            
        }

        //============================================================================
        //
        // P R I V A T E
        //
        //============================================================================

        private const string GenericModemInitializationString = @"AT&FX1&C1&D2S6=6&K3S7=50S0=0";
        private const string VirtualModemInitializationString = @"AT#VIRTUAL";
        private static readonly IDictionary<Type,Action<ServerEditor,ServerSettings>> valueSetup = new Dictionary<Type,Action<ServerEditor,ServerSettings>> {
            {typeof(TcpServerSettings), SetupTcpSettings},
            {typeof(ModemServerSettings), SetupModemSettings},
            {typeof(OHServerSettings), SetupOHSettings}
        };

        /// <summary>
        /// With None, AdjustServerInitialiation removes no page, so all three tabs stay available.
        /// </summary>
        internal enum ServerType { None, Tcp, OH, Modem }
        private class TabExpansion {
            internal readonly Func<bool> IsConfigurationValid;
            internal readonly Func<ServerSettings> GetConfiguration;
            internal TabExpansion(Func<bool> isConfigurationValid,Func<ServerSettings> getConfiguration) {
                IsConfigurationValid = isConfigurationValid;
                GetConfiguration = getConfiguration;
            }
        }
        readonly RalroLin.Api.IRunningPlugins plugins;
        readonly ServerType server;
        /// <summary>
        /// Holds the selected plugin's parameter text. It is reset on each plugin change, replaced
        /// by ConfigurePluginProbe, and loaded by SetupPluginConfiguration.
        /// </summary>
        string pluginParameters;

        static void SetupTcpSettings(ServerEditor me, ServerSettings settings) {
            me.SetupTcpConfiguration((TcpServerSettings) settings);
        }

        static void SetupModemSettings(ServerEditor me, ServerSettings settings) {
            me.SetupModemConfiguration((ModemServerSettings) settings);
        }

        static void SetupOHSettings(ServerEditor me, ServerSettings settings) {
            me.SetupOHConfiguration((OHServerSettings) settings);
        }

        /// <summary>
        /// Requires 2 to 45 characters, a leading "AT" or "at", and only characters from 0x20 to
        /// 0x7F. For example, "ATZ" passes, while "At", "" and any string with a tab fail.
        /// </summary>
        static bool IsHayesCommandValid(string command) {
            return
                command.Length >= 2 &&
                command.Length <= 45 &&
                (command[0] == 'A' && command[1] == 'T' || command[0] == 'a' && command[1] == 't') &&
                Array.TrueForAll(command.ToCharArray(), c => 0x20 <= c && c <= 0x7F)
            ;
        }

        /// <summary>
        /// The cases only remove pages, so the remaining page becomes the selected tab and its Tag
        /// decides validation.
        /// </summary>
        void AdjustServerInitialiation() {
            switch (server) {
                case ServerType.Modem:
                    tabControl.TabPages.Remove(tabPageTcp);
                    tabControl.TabPages.Remove(tabPageOH);
                    break;
                case ServerType.Tcp:
                    tabControl.TabPages.Remove(tabPageModem);
                    tabControl.TabPages.Remove(tabPageOH);
                    break;
                case ServerType.OH:
                    tabControl.TabPages.Remove(tabPageModem);
                    tabControl.TabPages.Remove(tabPageTcp);
                    break;
            }
        }

        void InitializeCustomData() {
            // Tab page expansion data.
            tabPageTcp.Tag = new TabExpansion(IsCurrentTcpConfigurationValid, GetCurrentTcpConfiguration);
            // The Tags are set before the assignments below, because those assignments raise
            // change events that call UpdateControls, which casts SelectedTab.Tag.
            tabPageModem.Tag = new TabExpansion(IsCurrentModemConfigurationValid, GetCurrentModemConfiguration);
            tabPageOH.Tag = new TabExpansion(IsCurrentOHConfigurationValid, GetCurrentOHConfiguration);
            // Add the "(None)" pseudo-plugin in any cases except TCP and OH servers.
            if (server != ServerType.Tcp && server != ServerType.OH) {
                // The "(None)" item is offered only for Modem and None server types.
                comboBoxPlugin.Items.Add(plugins.None);
            }
            // Add the only valid plugins satisfying the server type condition.
            comboBoxPlugin.Items.AddRange(
                plugins.Where(p => {
                    // A plugin qualifies only if it resolves a non-null IUdProbe.
                    IUdProbe probe;
                    if (!p.TryResolve(out probe) || null == probe) {
                        return false;
                    }
                    if (server == ServerType.OH) {
                        IUdDefaultParameters defaultParameters;
                        defaultParameters = p.TryResolve(out defaultParameters)? defaultParameters : null;
                        // For OH servers the plugin must also expose default parameters whose
                        // "oh-callback-supported" value equals "true" exactly; the ordinal
                        // comparison rejects "True".
                        if (null == defaultParameters || !StringComparer.Ordinal.Equals("true", defaultParameters["oh-callback-supported"])) {
                            return false;
                        }
                    }
                    return true;
                }).ToArray()
            );
            // Make sure it works for any culture any of the numbers.
            numericUpDownPort.Minimum = decimal.Zero;
            // The port range is 0 to 65535, with 32000 as the default.
            numericUpDownPort.Maximum = new decimal(0xffff);
            numericUpDownPort.Value = new decimal(32000);
            comboBoxSerialPort.Items.AddRange(SerialPort.GetPortNames());
            comboBoxBaudRate.Items.AddRange(new[] { "115200", "57600", "38400", "19200", "9600", "4800", "300" });
            // Index 0 selects 115200 baud.
            comboBoxBaudRate.SelectedIndex = 0;
            comboBoxParity.SelectedIndex = 0;
            comboBoxStopBits.SelectedIndex = 0;

            tbAppHost.Text = string.Empty;
            tbPanelHost.Text = string.Empty;

            textBoxInitializationStrings.Text = GenericModemInitializationString;
            // Select the default plugin.
            if (0 < comboBoxPlugin.Items.Count) {
                // This raises SelectedPluginChanged, which loads that plugin's default parameters.
                // For TCP or OH with no qualifying plugin the list stays empty and nothing is
                // selected.
                comboBoxPlugin.SelectedIndex = 0;
            }
        }

        internal void SetupModemGroups(IEnumerable<string> groupNames) {
            // Drops null and empty names and removes duplicates case-insensitively, so "Net" and
            // "NET" give one entry.
            var uniqueGroupsOnly = new HashSet<string>(groupNames.Where(x => !string.IsNullOrEmpty(x)), StringComparer.InvariantCultureIgnoreCase);
            comboBoxNetworkId.Items.Clear();
            comboBoxNetworkId.Items.AddRange(uniqueGroupsOnly.ToArray());
        }
        
        void UpdateModemContextMenu() { 
            var list = new List<ToolStripItem>();
            // GetSection returns null when the section is absent, which makes this line throw
            // NullReferenceException.
            var modems = ((ModemInitializationStringsSection)ConfigurationManager.GetSection("modemInitializationStrings")).Modems;
            foreach (ModemElement modem in modems)  {
                list.Add(new ToolStripMenuItem(modem.Name, null, CreateHandlerToSetModemInitializationString(modem.InitializationString)));
            }
            buttonModemTemplates.Text = "9";
            // The separator sits after the two fixed items and before the configured entries, so
            // it shows only when at least one entry exists.
            modemToolStripMenuItemSeparator.Visible  = list.Count > 0;
            modemContextMenuStrip.Items.AddRange(list.ToArray());
        }

        /// <summary>
        /// Each call captures its own string, so every menu item keeps its own initialization text.
        /// </summary>
        EventHandler CreateHandlerToSetModemInitializationString(string initializationString) {
            return (s, a) => { textBoxInitializationStrings.Text = initializationString; };
        }

        void UpdateControls() {
            buttonOk.Enabled = ((TabExpansion) tabControl.SelectedTab.Tag).IsConfigurationValid();
            var selectedPluginData = SelectedPluginData;
            IUdProbe pluginProbe;
            // Calling Configure(null, null) acts as a capability test: the button is enabled only
            // when that call returns non-null text.
            buttonConfigurePlugin.Enabled = null != selectedPluginData && selectedPluginData.TryResolve(out pluginProbe) ? null != pluginProbe.Configure(null, null) : false;
        }

        bool IsCurrentTcpConfigurationValid() {
            // The TCP tab only needs a selected plugin; the port bounds are already enforced by
            // the NumericUpDown.
            return 0 <= comboBoxPlugin.SelectedIndex;
        }
        bool IsCurrentOHConfigurationValid() {
            // The OH tab checks only the two host fields, not whether a plugin is selected.
            return !string.IsNullOrEmpty(tbAppHost.Text) && !string.IsNullOrEmpty(tbPanelHost.Text);
        }

        /// <summary>
        /// Every line of the text box is checked, including empty ones. A blank line, such as one
        /// left by a trailing newline, fails IsHayesCommandValid and keeps OK disabled.
        /// </summary>
        bool IsCurrentModemConfigurationValid() {
            int baudRate;
            return
                0 <= comboBoxPlugin.SelectedIndex &&
                !string.IsNullOrEmpty(comboBoxSerialPort.Text) &&
                int.TryParse(comboBoxBaudRate.Text, out baudRate) && 0 < baudRate &&
                0 <= comboBoxParity.SelectedIndex &&
                0 <= comboBoxStopBits.SelectedIndex &&
                Array.TrueForAll(textBoxInitializationStrings.Lines.ToArray(), IsHayesCommandValid)
            ;
        }


        void GetCurrentPluginConfiguration(ServerSettings settings) {
            settings.Description = textBoxDescription.Text;
            // An empty selection is stored as Guid.Empty.
            settings.PluginType = comboBoxPlugin.SelectedIndex < 0 ? Guid.Empty : ((RalroLin.Api.PluginData)comboBoxPlugin.Items[comboBoxPlugin.SelectedIndex]).PluginType;
            settings.PluginParameters = pluginParameters;
        }

        TcpServerSettings GetCurrentTcpConfiguration() {
            var settings = new TcpServerSettings();
            GetCurrentPluginConfiguration(settings);
            settings.Port = Convert.ToInt32(numericUpDownPort.Value);
            return settings;
        }

        ModemServerSettings GetCurrentModemConfiguration() {
            var settings = new ModemServerSettings();
            GetCurrentPluginConfiguration(settings);
            settings.SerialPort = comboBoxSerialPort.Text;
            // int.Parse is reached only after the validator's TryParse passes when OK is used.
            // Reading Value directly with non-numeric text throws FormatException.
            settings.BaudRate = int.Parse(comboBoxBaudRate.Text);
            // The parity items must stay in the order of the Parity enum, because the index is
            // cast directly.
            settings.Parity = (Parity)comboBoxParity.SelectedIndex;
            // The stop-bit items map by index + 1: index 0 gives StopBits.One and index 1 gives
            // StopBits.Two.
            settings.StopBits = (StopBits)(comboBoxStopBits.SelectedIndex + 1);
            settings.InitString = new List<string>(
                textBoxInitializationStrings.Text.Split(new[] { Environment.NewLine }, StringSplitOptions.RemoveEmptyEntries));
            settings.NetworkId = comboBoxNetworkId.Text;
            return settings;
        }

        OHServerSettings GetCurrentOHConfiguration() {
            var settings = new OHServerSettings();
            GetCurrentPluginConfiguration(settings);
            settings.AppHost = tbAppHost.Text;
            settings.PanelHost = tbPanelHost.Text;
            // The application port is a fixed value, not read from any control.
            settings.AppPort = "9996";
            return settings;
        }

        void SetupPluginConfiguration(ServerSettings settings) {
            textBoxDescription.Text = settings.Description;
            int selectedPluginIndex = -1;
            // Takes the first item whose PluginType matches. With no match the index stays -1 and
            // the selection is cleared.
            for (int i = 0; i < comboBoxPlugin.Items.Count; i++) {
                if (((RalroLin.Api.PluginData)comboBoxPlugin.Items[i]).PluginType == settings.PluginType) {
                    selectedPluginIndex = i;
                    break;
                }
            }
            comboBoxPlugin.SelectedIndex = selectedPluginIndex;
            // This must follow the selection change, because SelectedPluginChanged overwrites
            // pluginParameters with the plugin's defaults.
            pluginParameters = settings.PluginParameters;
        }

        void SetupTcpConfiguration(TcpServerSettings settings) {
            SetupPluginConfiguration(settings);
            numericUpDownPort.Text = settings.Port.ToString();
            tabControl.SelectedTab = tabPageTcp;
            UpdateControls();
        }

        void SetupModemConfiguration(ModemServerSettings settings) {
            SetupPluginConfiguration(settings);
            comboBoxSerialPort.Text = settings.SerialPort;
            comboBoxBaudRate.SelectedIndex = -1;
            comboBoxBaudRate.Text = settings.BaudRate.ToString();
            comboBoxParity.SelectedIndex = (int)settings.Parity;
            // Reverses the index + 1 mapping used in GetCurrentModemConfiguration.
            comboBoxStopBits.SelectedIndex = (int)settings.StopBits - 1;
            // Joins with Environment.NewLine, matching the split used when the settings are read
            // back.
            textBoxInitializationStrings.Text = string.Join(Environment.NewLine, settings.InitString.ToArray());
            comboBoxNetworkId.Text = settings.NetworkId;
            tabControl.SelectedTab = tabPageModem;
            UpdateControls();
        }

        void SetupOHConfiguration(OHServerSettings settings) {
            SetupPluginConfiguration(settings);
            tbAppHost.Text = settings.AppHost;
            tbPanelHost.Text = settings.PanelHost;
            tabControl.SelectedTab = tabPageOH;
            UpdateControls();
        }

        void ValueChanged(object sender, EventArgs e) {
            UpdateControls();
        }

        void SelectedPluginChanged(object sender, EventArgs e) {
            UpdateControls();
            var selectedPluginData = SelectedPluginData;
            IUdProbe pluginProbe;
            // Loads the new plugin's default parameters from Configure(null, null), or null when
            // no probe resolves.
            pluginParameters = null != selectedPluginData && selectedPluginData.TryResolve(out pluginProbe) ? pluginProbe.Configure(null, null) : null;
        }

        void ServerTypeChanged(object sender, TabControlEventArgs e) {
            UpdateControls();
        }

        void ConfigurePluginProbe(object sender, EventArgs e) {
            // Passes the description and the current parameters, and keeps whatever text the
            // plugin returns. The button is enabled only when a probe resolved, so
            // SelectedPluginData is set here.
            pluginParameters = SelectedPluginData.Resolve<IUdProbe>().Configure(textBoxDescription.Text,pluginParameters );
        }

        void SelectModemInitializationString(object sender, EventArgs e) {
            // Opens the template menu just below the button's lower-left corner, using coordinates
            // relative to the button.
            modemContextMenuStrip.Show(buttonModemTemplates, new Point(0, buttonModemTemplates.Height));
        }

        void SelectGenericModemInitializationString(object sender, EventArgs e) {
            textBoxInitializationStrings.Text = GenericModemInitializationString;
        }

        void SelectVirtualModemInitializationString(object sender, EventArgs e) {
            textBoxInitializationStrings.Text = VirtualModemInitializationString;
        }
    }
}
