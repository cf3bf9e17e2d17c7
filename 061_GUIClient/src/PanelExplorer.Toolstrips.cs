/*
 * Builds the explorer window's toolbars and handles their button clicks. One strip holds
 * application-level buttons: customer site, common users, panel selection, connected devices,
 * scheduler, monitor, options, help, smart message, about and quit. Another holds per-device
 * plugin commands built through small factory helpers that tag each item with a DeviceCommandType.
 * Whether each button is shown and enabled depends on the app type value, the authorizationManager
 * permissions and commandLineArgs flags such as ReadOnlyMode and OfflineMode, and the panelsButton
 * field set while building the toolbar is later disabled by panelsBtn_Click, so the toolbar must
 * exist before that handler runs.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.ServiceModel;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Windows.Forms;
using GUIClient.Api;
using GUIClient.Forms;
using GUIClient.Services;
using LicensingModels;
using RalroLin.Api;
using RalroLin.Contract.CommunicationManager;
using UdPluginApi;
using UdPluginApi.Data;
using UdPluginApi.Framework;
using UdPluginApi.Plugin;
using UdPluginApi.Utilities;
using ZalvaRel;
using ZalvaRel.Extensions;
using ZalvaRel.IoC;
using ILog = RalroLin.Api.ILog;

namespace GUIClient
{
    internal partial class PanelExplorer : Form, ICommunicationServiceCallback, IPanelExplorer, ISmartMessageReader
    {
        #region Help Menu

        /// <summary>
        /// Appends the application buttons in a fixed order; each one follows the same pattern of
        /// adding the item, then setting its tooltip, image-and-text style and image-above-text
        /// layout through the returned index.
        /// </summary>
        private void AddPanelManagerToolStripItems(ToolStrip toolStrip)
        {
            // Three feature flags derived from appType.Value below; all start false, so an
            // unexpected value shows none of the optional buttons.
            bool appTypeMonitor = false;
            bool appTypeServer = false;
            bool appTypeConfigurator = false;

            // "2" turns on all three flags, "3" only the configurator flag, and "1" or any other
            // value leaves all three false, so only "2" ever adds the scheduler and monitor
            // buttons.
            switch (this.appType.Value)
            {
                case "2":
                    appTypeMonitor = true;
                    appTypeServer = true;
                    appTypeConfigurator = true;
                    break;
                case "3":
                    appTypeConfigurator = true;
                    break;
                case "1":
                default:
                    break;
            }

            // ToolStripItemCollection.Add returns the new item's index, which the following lines
            // use to configure it.
            var customerIndex = toolStrip.Items.Add(new ToolStripButton(Properties.Resources.CustomerSite, Properties.Resources.CustomerImage, customerBtn_Click));

            toolStrip.Items[customerIndex].ToolTipText = Properties.Resources.CustomerSite;
            toolStrip.Items[customerIndex].DisplayStyle = ToolStripItemDisplayStyle.ImageAndText;
            toolStrip.Items[customerIndex].TextImageRelation = TextImageRelation.ImageAboveText;
            // Without ManagementAccess the customer button is both hidden and disabled; checks
            // made while building the toolbar pass false as the second argument, whereas the click
            // handlers pass true.
            bool isManagementAuthorized = this.authorizationManager.IsAuthorized(UdPermissionType.ManagementAccess, false);
            toolStrip.Items[customerIndex].Enabled = isManagementAuthorized;
            toolStrip.Items[customerIndex].Visible = isManagementAuthorized;

            int buttonIndex;
            // Common users appears only for configurator-capable app types, and even then is
            // hidden and disabled unless IsCommonUsersAuthorized approves with the database
            // factory, authorization manager and command-line arguments.
            if (appTypeConfigurator)
            {
                bool isAuthorized = IsCommonUsersAuthorized(this.appDbFactory, this.authorizationManager, this.commandLineArgs);
                buttonIndex = toolStrip.Items.Add(new ToolStripButton(Properties.Resources.CommonUsersMenuName, Properties.Resources.CommonUsersImage, CommonUsersClick));
                toolStrip.Items[buttonIndex].ToolTipText = Properties.Resources.CommonUsersMenuName;
                toolStrip.Items[buttonIndex].DisplayStyle = ToolStripItemDisplayStyle.ImageAndText;
                toolStrip.Items[buttonIndex].TextImageRelation = TextImageRelation.ImageAboveText;
                toolStrip.Items[buttonIndex].Enabled = isAuthorized;
                toolStrip.Items[buttonIndex].Visible = isAuthorized;
            }

            // New separator after Common users
            toolStrip.Items.Add(new ToolStripSeparator());

            var panelsIndex = toolStrip.Items.Add(new ToolStripButton(Properties.Resources.Panels, Properties.Resources.PanelsImage, panelsBtn_Click));

            toolStrip.Items[panelsIndex].ToolTipText = Properties.Resources.Panels;
            toolStrip.Items[panelsIndex].DisplayStyle = ToolStripItemDisplayStyle.ImageAndText;
            toolStrip.Items[panelsIndex].TextImageRelation = TextImageRelation.ImageAboveText;
            // Panel selection and connected devices stay visible but are disabled when either
            // ReadOnlyMode or commandLineArgs.Enabled is set.
            bool deviceSelectionEnabled = !this.commandLineArgs.ReadOnlyMode && !this.commandLineArgs.Enabled;
            toolStrip.Items[panelsIndex].Enabled = deviceSelectionEnabled;
            // Kept so panelsBtn_Click can disable this button while a background selection runs.
            this.panelsButton = toolStrip.Items[panelsIndex];

            var connecteddevicesIndex = toolStrip.Items.Add(new ToolStripButton(Properties.Resources.Connected, Properties.Resources.ConnectedImage, ConnectedDevicesBtn_Click));
            toolStrip.Items[connecteddevicesIndex].ToolTipText = Properties.Resources.Connected;
            toolStrip.Items[connecteddevicesIndex].DisplayStyle = ToolStripItemDisplayStyle.ImageAndText;
            toolStrip.Items[connecteddevicesIndex].TextImageRelation = TextImageRelation.ImageAboveText;
            toolStrip.Items[connecteddevicesIndex].Enabled = deviceSelectionEnabled;

            toolStrip.Items.Add(new ToolStripSeparator());

            if (appTypeServer)
            {
                // The tooltip uses the separate SchedulerHint resource rather than the caption.
                buttonIndex = toolStrip.Items.Add(new ToolStripButton(Properties.Resources.Scheduler, Properties.Resources.SchedulerImage, btnScheduler_Click));

                toolStrip.Items[buttonIndex].ToolTipText = Properties.Resources.SchedulerHint;
                toolStrip.Items[buttonIndex].DisplayStyle = ToolStripItemDisplayStyle.ImageAndText;
                toolStrip.Items[buttonIndex].TextImageRelation = TextImageRelation.ImageAboveText;
                // Enabled needs three things: not read-only, not offline, and the scheduler
                // permission. Visibility needs only the permission, so in read-only or offline
                // mode an authorized user sees the button greyed out.
                toolStrip.Items[buttonIndex].Enabled = !this.commandLineArgs.ReadOnlyMode &&
                                                       !this.commandLineArgs.OfflineMode &&
                                                       this.authorizationManager.IsAuthorized(UdPermissionType.ManagementAccessSchedulerApplication, false);

                toolStrip.Items[buttonIndex].Visible = this.authorizationManager.IsAuthorized(UdPermissionType.ManagementAccessSchedulerApplication, false);
            }

            if (appTypeMonitor)
            {
                buttonIndex = toolStrip.Items.Add(new ToolStripButton(Properties.Resources.Monitor, Properties.Resources.ServersImage, btnMonitor_Click));
                toolStrip.Items[buttonIndex].ToolTipText = Properties.Resources.MonitorHint;
                toolStrip.Items[buttonIndex].DisplayStyle = ToolStripItemDisplayStyle.ImageAndText;
                toolStrip.Items[buttonIndex].TextImageRelation = TextImageRelation.ImageAboveText;
                // Same rule as the scheduler button, keyed on the monitor-flows permission.
                toolStrip.Items[buttonIndex].Enabled = !this.commandLineArgs.ReadOnlyMode &&
                                                       !this.commandLineArgs.OfflineMode &&
                                                       this.authorizationManager.IsAuthorized(UdPermissionType.ManagementAccessMonitorFlowsApplication, false);
                toolStrip.Items[buttonIndex].Visible = this.authorizationManager.IsAuthorized(UdPermissionType.ManagementAccessMonitorFlowsApplication, false);
            }

            // The separator is added only when at least one of the two optional buttons could have
            // been added, so app types "1" and "3" do not get two separators in a row.
            if (appTypeServer || appTypeMonitor)
            {
                toolStrip.Items.Add(new ToolStripSeparator());
            }

            // Options, help, smart message, about and quit are added for every app type and
            // permission set.
            buttonIndex = toolStrip.Items.Add(new ToolStripButton(Properties.Resources.ConfigOptions, Properties.Resources.parameter, OptionsBtn_Click));
            toolStrip.Items[buttonIndex].ToolTipText = Properties.Resources.ConfigOptions;
            toolStrip.Items[buttonIndex].DisplayStyle = ToolStripItemDisplayStyle.ImageAndText;
            toolStrip.Items[buttonIndex].TextImageRelation = TextImageRelation.ImageAboveText;

            buttonIndex = toolStrip.Items.Add(new ToolStripButton(Properties.Resources.AppHelp, Properties.Resources.HelpImage, helpBtn_Click));
            toolStrip.Items[buttonIndex].ToolTipText = Properties.Resources.AppHelp;
            toolStrip.Items[buttonIndex].DisplayStyle = ToolStripItemDisplayStyle.ImageAndText;
            toolStrip.Items[buttonIndex].TextImageRelation = TextImageRelation.ImageAboveText;

            // The smart message item is built by GetSmartMessageToolStripItem, and its Text at
            // build time is copied into the tooltip once.
            ToolStripItem smartMessage = GetSmartMessageToolStripItem();
            buttonIndex = toolStrip.Items.Add(smartMessage);
            toolStrip.Items[buttonIndex].ToolTipText = smartMessage.Text;
            toolStrip.Items[buttonIndex].DisplayStyle = ToolStripItemDisplayStyle.ImageAndText;
            toolStrip.Items[buttonIndex].TextImageRelation = TextImageRelation.ImageAboveText;

            buttonIndex = toolStrip.Items.Add(new ToolStripButton(Properties.Resources.AppAbout, Properties.Resources.about, aboutBtn_Click));
            toolStrip.Items[buttonIndex].ToolTipText = Properties.Resources.AppAbout;
            toolStrip.Items[buttonIndex].DisplayStyle = ToolStripItemDisplayStyle.ImageAndText;
            toolStrip.Items[buttonIndex].TextImageRelation = TextImageRelation.ImageAboveText;

            buttonIndex = toolStrip.Items.Add(new ToolStripButton(Properties.Resources.AppQuit, Properties.Resources.CloseImage, quitBtn_Click));
            toolStrip.Items[buttonIndex].ToolTipText = Properties.Resources.AppQuit;
            toolStrip.Items[buttonIndex].DisplayStyle = ToolStripItemDisplayStyle.ImageAndText;
            toolStrip.Items[buttonIndex].TextImageRelation = TextImageRelation.ImageAboveText;
        }

        #endregion

        #region Toolstrip

        /// <summary>
        /// Builds the device command strip by collecting items in a list and adding them with a
        /// single AddRange at the end; the list order is the display order.
        /// </summary>
        private void AddPluginStripPermanentItems(ToolStrip toolStrip)
        {
            var items = new List<ToolStripItem>();

            CreateSimpleMenuButton(items, Properties.Resources.AddNewImage,
                                   AddNewPanelAsyncEvent,
                                   Properties.Resources.New, Properties.Resources.AddNewPanel,
                                   DeviceCommandType.PluginAddCommand);

            CreateSimpleMenuButton(items, Properties.Resources.ImportImage,
                                   ImportDeviceAsyncEvent,
                                   Properties.Resources.Import, Properties.Resources.ReadFromFile,
                                   DeviceCommandType.PluginImportCommand);

            // Discovery may add zero items, so positions after it are not fixed; each item's Tag
            // carries its command type instead.
            CreateDiscoveryMenuButton(this.plugins, items, Properties.Resources.CreateNewConnectionImage,
                                      DiscoveryAsyncEvent,
                                      Properties.Resources.Discover, Properties.Resources.DiscoverHint);

            items.Add(new ToolStripSeparator());

            // The returned item is kept only so it can be disabled in read-only mode; the other
            // buttons are left enabled here.
            var connectButton = CreateSimpleMenuButton(items, Properties.Resources.ConnectionsImage,
                                                       ConnectSelectedDeviceAsyncEvent,
                                                       Properties.Resources.Connection, null,
                                                       DeviceCommandType.PanelConnectCommand);

            if (this.commandLineArgs.ReadOnlyMode)
            {
                connectButton.Enabled = false;
            }

            CreateSimpleMenuButton(items, Properties.Resources.DisconnectImage,
                                   DisconnectSelectedDeviceAsyncEvent,
                                   Properties.Resources.Disconnect, null,
                                   DeviceCommandType.PanelDisconnectCommand);

            CreateSimpleMenuButton(items, Properties.Resources.CredentialsImage,
                                   EditSelectedDeviceCredentialsAsyncEvent,
                                   Properties.Resources.PanelCredentialsMenuText,
                                   Properties.Resources.PanelCredentialsMenuHint,
                                   DeviceCommandType.PanelCredentialsCommand);

            CreateSimpleMenuButton(items, Properties.Resources.EditTagsImage,
                                   EditSelectedDeviceAssigments,
                                   Properties.Resources.PanelAssignments,
                                   Properties.Resources.PanelAssignments,
                                   DeviceCommandType.PanelAssignmentsCommand);

            CreateSimpleMenuButton(items, Properties.Resources.RemoveImage,
                                   ConfirmAndDeleteSelectedDevice,
                                   Properties.Resources.Delete, Properties.Resources.RemovePanel,
                                   DeviceCommandType.PanelDeleteCommand);

            CreateSimpleMenuButton(items, Properties.Resources.ExportImage,
                                   ExportSelectedDevice,
                                   Properties.Resources.Export, Properties.Resources.StoreInFile,
                                   DeviceCommandType.PanelExportCommand);

            CreateSimpleMenuButton(items, Properties.Resources.RestorePontsImage,
                                   SelectedRestorePoints,
                                   Properties.Resources.RestorePoints, null,
                                   DeviceCommandType.PanelRestorePointCommand);

            // Compare is tagged BrowsePanelDataAccess rather than a compare-specific command type.
            CreateSimpleMenuButton(items, Properties.Resources.CompareImage,
                                   SelectedCompare,
                                   Properties.Resources.Compare, null,
                                   DeviceCommandType.BrowsePanelDataAccess);

            // Tagged PanelConnectCommand, the same command type as the connect button above.
            CreateSimpleMenuButton(items, Properties.Resources.connectionsTestImage,
                                   SelectedConnectionTestAsyncEvent,
                                   Properties.Resources.ConnectionTest, null,
                                   DeviceCommandType.PanelConnectCommand);

            toolStrip.Items.AddRange(items.ToArray());
        }

        #endregion

        #region Context menu manipulation


        /// <summary>
        /// Menu-item counterpart of CreateSimpleMenuButton: builds a ToolStripMenuItem with the
        /// image before the text, wraps the parameterless action in a Click handler and tags the
        /// item with the command type. It returns nothing, so the caller reaches the item only
        /// through the list.
        /// </summary>
        private static void CreateSimpleContextMenu(IList<ToolStripItem> items, Image image, Action action, string caption, string toolTip, DeviceCommandType commandType)
        {
            var button = new ToolStripMenuItem(caption, image,
                (s, a) => { action(); })
            {
                // Text and image for menu buttons
                DisplayStyle = ToolStripItemDisplayStyle.ImageAndText,
                TextImageRelation = TextImageRelation.ImageBeforeText,
                ToolTipText = toolTip,
                Tag = commandType
            };

            items.Add(button);
        }

        /// <summary>
        /// Builds a toolbar button with the image above the caption, wraps the parameterless action
        /// so sender and event args are ignored, stores the DeviceCommandType in Tag, appends the
        /// button to items and returns it so the caller can adjust it further.
        /// </summary>
        private static ToolStripItem CreateSimpleMenuButton(IList<ToolStripItem> items, Image image, Action action, string caption, string toolTip, DeviceCommandType commandType)
        {
            var button = new ToolStripButton(caption, image,
                (s, a) => { action(); })
            {
                // Text and image for menu buttons
                DisplayStyle = ToolStripItemDisplayStyle.ImageAndText,
                TextImageRelation = TextImageRelation.ImageAboveText,
                ToolTipText = toolTip,
                Tag = commandType
            };

            items.Add(button);
            return button;
        }

        /// <summary>
        /// Adds at most one discovery control. It adds nothing when no running plugin offers
        /// discovery and a plain button for a single candidate; otherwise it adds a drop-down with
        /// one entry per plugin, merging asynchronous probes of the same family into one entry.
        /// </summary>
        private static void CreateDiscoveryMenuButton(IRunningPlugins plugins, IList<ToolStripItem> items, Image image, Action<PluginData> action, string caption, string toolTip)
        {
            ToolStripItem button = null;
            // A plugin qualifies only if it resolves IUdProbe and that probe reports
            // DiscoverSupported.
            var probePlugins = plugins.Where(
                    p => p.TryResolve<IUdProbe>(out var probe) && probe.DiscoverSupported)
                                     .ToArray();
            switch (probePlugins.Length)
            {
                // Returning here skips the styling and items.Add below, so no discovery button
                // exists at all.
                case 0:
                    return;
                case 1:
                    button = new ToolStripButton(caption, image,
                        (s, a) => { action(probePlugins[0]); });
                    break;
                default:
                    // Maps a probe family to the menu entry already created for it, so later async
                    // plugins of the same family join that entry.
                    var dictionary = new Dictionary<Guid, ToolStripMenuItem>();
                    var menuitems = new List<ToolStripItem>();
                    foreach (var plugin in probePlugins)
                    {
                        var family = plugin.ProbeFamily;
                        // Only async probes are grouped; a synchronous probe always gets its own
                        // entry.
                        bool isAsync = plugin.TryResolve<IUdAsyncProbe>(out var probe) && probe != null;
                        if (isAsync && dictionary.TryGetValue(family, out var menu))
                        {
                            // Merged entries show the names joined by a bullet. For example, async
                            // plugins A and B in family F give the text "A • B", yet clicking that
                            // entry still calls action with A, the plugin that created it.
                            menu.Text = $"{menu.Text} • {plugin.Resolve<IUdPluginInfo>().GetDisplayName()}";
                        }
                        else
                        {
                            // Each entry's handler and Tag carry the plugin of that iteration.
                            var selectedPlugin = plugin;
                            var menuitem = new ToolStripMenuItem(plugin.Resolve<IUdPluginInfo>().GetDisplayName(), null,
                                (s, a) => action(selectedPlugin)) { Tag = selectedPlugin };
                            // Guid.Empty is never registered, so async plugins without a family
                            // are not merged with each other.
                            if (isAsync && family != Guid.Empty) dictionary.Add(family, menuitem);
                            menuitems.Add(menuitem);
                        }
                    }
                    // Grouping can shrink several probes to one entry, for example two async
                    // plugins of the same family, and then a plain button is used. The first
                    // plugin always creates an entry, so probePlugins[0] is the plugin behind that
                    // sole entry.
                    if (menuitems.Count == 1)
                    {
                        button = new ToolStripButton(caption, image,
                            (s, a) => { action(probePlugins[0]); });
                        break;
                    }
                    // With two or more entries a drop-down button is used, with its arrow hidden
                    // so it looks like the other buttons. Each entry's Tag holds its plugin, while
                    // the button's own Tag is set below.
                    button = new ToolStripDropDownButton(caption, image, menuitems.ToArray()) { ShowDropDownArrow = false };
                    break;
            }

            // Text and image for menu buttons
            button.DisplayStyle = ToolStripItemDisplayStyle.ImageAndText;
            button.TextImageRelation = TextImageRelation.ImageAboveText;
            button.ToolTipText = toolTip;
            // The button's Tag is PluginDiscoverCommand whichever kind of button was chosen.
            button.Tag = DeviceCommandType.PluginDiscoverCommand;

            items.Add(button);
        }

        #endregion

        #region DisplayConnectedDevices

        /// <summary>
        /// Passes the result of panelList.CloneMap() to ConnectedDevices.Display; unlike the hide
        /// and remove methods below, it does no thread marshalling itself.
        /// </summary>
        internal void DisplayConnectedDevices()
        {
            ConnectedDevices.Display(this.panelList.CloneMap());
        }
        /// <summary>
        /// Hides the connected-devices view on the UI thread, blocking a caller on another thread
        /// with a synchronous Invoke until it is done.
        /// </summary>
        internal void HideConnectedDevices()
        {
            MethodInvoker hideMethod = delegate ()
            {
                ConnectedDevices.Hide();
            };

            if (InvokeRequired)
            {
                Invoke(hideMethod);
                return;
            }
            hideMethod.Invoke();
        }

        /// <summary>
        /// Removes one device from the connected-devices view by identifier, marshalled through the
        /// InvokeIfRequired helper rather than the explicit InvokeRequired check used in
        /// HideConnectedDevices.
        /// </summary>
        internal void RemoveConnectedDevice(Guid deviceIdentifier)
        {
            Action removeDevice = delegate ()
            {
                ConnectedDevices.DeviceRemove(deviceIdentifier);
            };

            this.InvokeIfRequired(removeDevice);
        }
        #endregion

        #region Processes start

        /// <summary>
        /// Starts the communication monitor, or brings its main window to the front if one already
        /// runs in this Windows session; the permission is checked again here with true as the
        /// second argument.
        /// </summary>
        private void btnMonitor_Click(object sender, EventArgs e)
        {
            if (!this.authorizationManager.IsAuthorized(UdPermissionType.ManagementAccessMonitorFlowsApplication, true))
            {
                return;
            }
            try
            {
                // Filtering by SessionId means a monitor started by another logged-on user is not
                // focused in place of starting one for this session.
                int currentSession = Process.GetCurrentProcess().SessionId;
                Process[] existingMonitors = Process.GetProcessesByName("CommunicationMonitor")
                    .Where(p => p.SessionId == currentSession).ToArray();
                if (existingMonitors.Length > 0)
                {
                    // If several processes match, only the first is activated.
                    SetForegroundWindow(existingMonitors[0].MainWindowHandle);
                }
                else
                {
                    string arguments = String.Empty;
                    // Credentials are passed only when authorization is enabled, and both values
                    // go through QuoteArgument so spaces and quotes survive command-line parsing;
                    // for example, a user name a b becomes -user "a b".
                    if (this.authorizationManager.IsAuthorizationEnabled)
                    {
                        arguments = $" -user {QuoteArgument(this.authorizationManager.GetUserName())} /hash={QuoteArgument(this.authorizationManager.GetUserHash())}";
                    }

                    // The child process runs with the client's startup folder as its working
                    // directory.
                    var startInfo = new ProcessStartInfo("CommunicationMonitor.exe", arguments)
                    {
                        WorkingDirectory = Application.StartupPath
                    };
                    Process.Start(startInfo);
                }
            }
            catch (Exception ex)
            {
                // Any failure, including a missing executable, is swallowed: it is written only
                // when the failure log is on, and the user sees nothing.
                if (this.failureLog.LogOn)
                {
                    this.failureLog.Write($"GUIClient.PanelExplorer.btnMonitor_Click( {sender}, {e} ) FAILED. Exception: {ex}");
                }
            }
        }

        /// <summary>
        /// Same flow as btnMonitor_Click for the scheduler, except that the lookup matches every
        /// process named Scheduler regardless of session.
        /// </summary>
        private void btnScheduler_Click(object sender, EventArgs e)
        {
            if (!this.authorizationManager.IsAuthorized(UdPermissionType.ManagementAccessSchedulerApplication, true))
            {
                return;
            }
            try
            {
                Process[] processes = Process.GetProcessesByName("Scheduler");

                if (processes.Length > 0)
                {
                    SetForegroundWindow(processes[0].MainWindowHandle);
                }
                else
                {
                    string arguments = String.Empty;
                    if (this.authorizationManager.IsAuthorizationEnabled)
                    {
                        arguments = $" -user {QuoteArgument(this.authorizationManager.GetUserName())} /hash={QuoteArgument(this.authorizationManager.GetUserHash())}";
                    }

                    var startInfo = new ProcessStartInfo("Scheduler.exe", arguments)
                    {
                        WorkingDirectory = Application.StartupPath
                    };
                    Process.Start(startInfo);
                }
            }
            catch (Exception ex)
            {
                // As with the monitor, errors are logged only when the failure log is on and are
                // otherwise dropped.
                if (this.failureLog.LogOn)
                {
                    this.failureLog.Write($"GUIClient.PanelExplorer.btnScheduler_Click( {sender}, {e} ) FAILED. Exception: {ex}");
                }
            }
        }

        /// <summary>
        /// Quotes one command-line argument so that standard Windows argument parsing returns the
        /// original text. Backslashes before a quote are doubled and the quote is escaped, trailing
        /// backslashes are doubled so they do not escape the closing quote, and the result is
        /// wrapped in quotes; a null value gives "".
        /// </summary>
        private static string QuoteArgument(string value)
        {
            // For example, a"b becomes a\"b, and x\"y becomes x\\\"y, because the one backslash is
            // doubled and a new backslash escapes the quote.
            string escaped = Regex.Replace(value ?? string.Empty, @"(\\*)""", @"$1$1\""");
            // For example, c:\dir\ becomes c:\dir\\, so the final "c:\dir\\" parses back to
            // c:\dir\.
            escaped = Regex.Replace(escaped, @"(\\+)$", @"$1$1");
            return "\"" + escaped + "\"";
        }
        #endregion

        #region Tool Strip Events

        /// <summary>
        /// Opens the connected-devices view for the current panel list.
        /// </summary>
        private void ConnectedDevicesBtn_Click(object sender, EventArgs e)
        {
            this.DisplayConnectedDevices();
        }

        /// <summary>
        /// Opens the options dialog pre-filled with current values. On OK it writes back a changed
        /// anonymization period or idle timeout, the server settings in standalone mode, and the
        /// user preferences.
        /// </summary>
        private void OptionsBtn_Click(object sender, EventArgs e)
        {
            using var optionsForm = new ConfigOptionsForm(this.userSettings, this.helpFile,
                                                          this.plugins, this.environmentInfo,
                                                          this.failureLog, this.authorizationManager, this.supportedUILanguages);
            // These flags track whether the two application-level settings changed, since only
            // userSettings has its own Modified flag.
            bool anonymizationModified = false;
            bool idleTimoutModified = false;
            // The period is nullable, and the comparison below counts a change from null to a
            // value, or from a value to null, as a change.
            int? anonymizationPeriod = this.applicationSettings.GetAnonymizationPeriod();
            int idleTimeoutHours = this.applicationSettings.GetIdleTimeoutHours();
            optionsForm.AnonymizationPeriod = anonymizationPeriod;
            optionsForm.CheckForUpdate = this.userSettings.CheckForUpdate;
            optionsForm.IdleTimeout = idleTimeoutHours;

            // Server lists and the TDA75xx settings are edited only in standalone environments.
            if (this.environmentInfo.IsStandalone)
            {
                optionsForm.SetConfiguredModemServers(this.serviceSettings.ModemServers);
                optionsForm.SetConfiguredTCPServers(this.serviceSettings.TcpServers);
                optionsForm.SetConfiguredOHServers(this.serviceSettings.OHServers);
                optionsForm.SetConfiguredSafetelSettings(this.serviceSettings.TDA75xx);
            }

            // Cancelling or closing the dialog leaves every setting untouched.
            if (optionsForm.ShowDialog() == DialogResult.OK)
            {
                if (anonymizationPeriod != optionsForm.AnonymizationPeriod)
                {
                    anonymizationModified = true;
                    this.applicationSettings.SetAnonymizationPeriod(optionsForm.AnonymizationPeriod);
                }

                if (idleTimeoutHours != optionsForm.IdleTimeout)
                {
                    idleTimoutModified = true;
                    this.applicationSettings.SetIdleTimeoutHours(optionsForm.IdleTimeout);
                }

                if (this.environmentInfo.IsStandalone)
                {
                    this.serviceSettings.ModemServers = optionsForm.GetConfiguredModemServers();
                    this.serviceSettings.TcpServers = optionsForm.GetConfiguredTCPServers();
                    this.serviceSettings.OHServers = optionsForm.GetConfiguredOHServers();
                    // Unlike the other three, TDA75xx is updated by passing the existing settings
                    // object to the form rather than by assigning a returned value.
                    optionsForm.GetConfiguredSafetelSettings(this.serviceSettings.TDA75xx);

                    // Show Last login and password previously set. Turn off this settings
                    // but not in AppServer !
                    this.userSettings.UserCulture = optionsForm.SelectedLang;
                    // Standalone mode always turns ShowLastLogin off, whatever the dialog shows;
                    // other environments take the dialog's choice.
                    this.userSettings.ShowLastLogin = false;
                }
                else
                {
                    this.userSettings.UserCulture = optionsForm.SelectedLang;
                    this.userSettings.ShowLastLogin = optionsForm.ShowLastLogin;
                }

                this.userSettings.CheckForUpdate = optionsForm.CheckForUpdate;
                // A restart request from the dialog is recorded by setting Modified, which feeds
                // the warning check below.
                if (optionsForm.RestartIsNeeded)
                {
                    this.userSettings.Modified = true;
                }

                // The warning shows whenever userSettings.Modified is true at this point, not only
                // when this dialog changed something.
                if (this.userSettings.Modified || anonymizationModified || idleTimoutModified)
                {
                    MessageBox.Show(Properties.Resources.RestartApplicationToApplySettingsChange,
                                    Properties.Resources.WarningTitle,
                                    MessageBoxButtons.OK,
                                    MessageBoxIcon.Warning);
                }
            }
        }

        /// <summary>
        /// Starts a process whose file name is the help provider's HelpNamespace. A failure goes to
        /// the failure log when that log is on, and is always added to the event log as an error.
        /// </summary>
        private void helpBtn_Click(object sender, EventArgs e)
        {
            var myProcess = new Process();
            myProcess.StartInfo.FileName = this.helpProvider1.HelpNamespace;
            try
            {
                myProcess.Start();
            }
            catch (Exception ex)
            {
                if (this.failureLog.LogOn)
                {
                    this.failureLog.Write($"GUIClient.PanelExplorer.helpBtn_Click( {sender}, {e} ) FAILED. Exception: {ex}");
                }
                this.log.Add(new LogEvent(983127, Program.ApplicationPlugin, UdLogSeverity.Error, ex));
            }
        }

        /// <summary>
        /// Shows the About dialog modally, centred on this window, with environment, app type,
        /// plugin components and license limits.
        /// </summary>
        private void aboutBtn_Click(object sender, EventArgs e)
        {
            var aboutForm = new About(this.environmentInfo, this.failureLog, this.appType, this.pluginComponents, this.licenseLimits)
            {
                StartPosition = FormStartPosition.CenterParent
            };
            aboutForm.ShowDialog();
        }

        /// <summary>
        /// Closes this form, which goes through the normal form-closing events.
        /// </summary>
        private void quitBtn_Click(object sender, EventArgs e)
        {
            Close();
        }

        #endregion

        /// <summary>
        /// Read-only command-line mode maps to ReadAccess; every other case gets FullAccess.
        /// </summary>
        private AccessType DeviceAccessType
        {
            get
            {
                AccessType deviceAccessType = AccessType.FullAccess;
                if (this.commandLineArgs.ReadOnlyMode) deviceAccessType = AccessType.ReadAccess;
                return deviceAccessType;
            }
        }

        #region Panel selection

        /// <summary>
        /// Lets the user pick panels in a modal dialog, then applies the change in the background.
        /// The button is disabled, the running task is kept in selectPanelsActive, and
        /// SelectPanelsCompleted is queued on the UI thread when the task ends, whether it
        /// succeeded or failed.
        /// </summary>
        private void panelsBtn_Click(object sender, EventArgs e)
        {
            new Dbg();
            // The keys of the current panel map form the old selection, passed to the dialog as
            // its starting state and to AsyncSelectPanels along with the new selection; the dialog
            // also receives MAX_SELECTED_PANELS.
            var oldSelectedPanels = new List<int>(this.panelList.CloneMap().Keys);
            using var selectPanelDlg = new SelectPanelDlg(this.helpFile, this.appDbFactory, this.plugins,
                                                          this.failureLog, this.authorizationManager,
                                                          oldSelectedPanels, MAX_SELECTED_PANELS)
            {
                StartPosition = FormStartPosition.CenterParent
            };

            // Cancel returns before the button is disabled, so nothing changes.
            if (selectPanelDlg.ShowDialog() != DialogResult.OK)
            {
                return;
            }

            List<int> newSelectedPanels = selectPanelDlg.SelectedDevices;
            this.panelsButton.Enabled = false;
            // Task.Run moves the work off the UI thread, so anything touching controls from inside
            // it must be marshalled; that is why errors and completion go through Invoke and
            // BeginInvoke.
            this.selectPanelsActive = Task.Run(async () =>
            {
                try
                {
                    await AsyncSelectPanels(oldSelectedPanels, newSelectedPanels);
                }
                catch (Exception ex)
                {
                    if (this.failureLog.LogOn)
                    {
                        this.failureLog.Write($"GUIClient.PanelExplorer.panelsBtn_Click( {sender}, {e} ) FAILED. Exception: {ex}");
                    }
                    // The user sees only the exception message; the full exception goes to the
                    // failure log when that log is on.
                    AsyncSelectPanelShowError(ex.Message);
                }
                finally
                {
                    // The field is cleared before completion is queued, so SelectPanelsCompleted
                    // runs with no active selection recorded.
                    this.selectPanelsActive = null;
                    BeginInvoke(new Action(SelectPanelsCompleted));
                }
            });
        }

        /// <summary>
        /// Shows an error box owned by this form, using a synchronous Invoke when called off the UI
        /// thread, so the background task waits until the user dismisses it.
        /// </summary>
        private void AsyncSelectPanelShowError(string message)
        {
            new Dbg();
            Action showError = delegate ()
            {
                MessageBox.Show(this, message, Properties.Resources.ErrorTitle, MessageBoxButtons.OK, MessageBoxIcon.Error);
            };

            if (InvokeRequired)
            {
                Invoke(showError);
                return;
            }
            showError.Invoke();
        }

        #endregion
    }
}
