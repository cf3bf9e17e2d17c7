/*
 * Drives the panel explorer's tool strip, device editors, progress display and startup. On load it
 * picks the device ids to show from the command-line panel or the saved user settings and filters
 * them by authorization. It then docks the panels and log views, looks up the preferred, PSTN and
 * TDA75 communication services, and registers the client with every service. CreateDeviceBinData
 * builds one bundle per device: plugin context, menus and device instance, with the device's
 * events wired back into this form. Menu state comes from EnableToolStripItem, and timers started
 * at load re-check the session every minute and react to account expiry.
 */
#nullable enable

using Crownwood.Magic.Docking;
using ServicesManager;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Configuration;
using System.Data;
using System.Drawing;
using System.IO;
using System.Linq;
using System.ServiceModel;
using System.Threading;
using System.Threading.Tasks;
using System.Timers;
using System.Windows.Forms;
using ConfigurationConfig.Api;
using GUIClient.Api;
using GUIClient.CommonUsers;
using GUIClient.Extensions;
using GUIClient.Properties;
using RalroLin.Api;
using RalroLin.Connection.Data;
using RalroLin.Contract.CommunicationManager;
using UdPluginApi.Framework;
using UdPluginApi.Utilities;
using UdPluginApi.Plugin;
using UdPluginApi.Data;
using UdPluginApi;
using UdPluginApi.Events;
using ZalvaRel.Extensions;
using ZalvaRel.IoC;

namespace GUIClient
{
    internal partial class PanelExplorer : Form, ICommunicationServiceCallback, IPanelExplorer, ISmartMessageReader
    {
        /// <summary>
        /// Sets Enabled (clickable) and Available (shown) for one tool strip item from the
        /// DeviceCommandType flags in its Tag. Panel state, command-line modes and per-site
        /// permissions are combined here. The final Available is enabled || available, so an
        /// enabled item is always shown.
        /// </summary>
        void EnableToolStripItem(ToolStripItem item, SysPanelData? selectedPanel)
        {
            // Items whose Tag is not a DeviceCommandType, such as separators, keep whatever state
            // they already have.
            if (!(item.Tag is DeviceCommandType))
            {
                return;
            }

            DeviceCommandType? commandType = (DeviceCommandType?)item.Tag;
            bool isPanelSelected = (selectedPanel != null);

            // An item with no state flag stays enabled and shown even when no panel is selected.
            bool enabled = true;
            bool available = true;

            // This check stands apart from the else-if chain below, so a later matching branch
            // overwrites its result. Example: IsWorking|Offline first sets enabled = !working,
            // then the Offline branch replaces it with !working && online.
            if ((commandType & DeviceCommandType.IsWorking) == DeviceCommandType.IsWorking)
            {
                enabled = isPanelSelected && !selectedPanel!.IsWorking();
                available = isPanelSelected;
            }

            // Only the first matching flag among IsNotWorking, Offline, Online and Credentials
            // applies, so the order of these branches is their priority.
            if ((commandType & DeviceCommandType.IsNotWorking) == DeviceCommandType.IsNotWorking)
            {
                enabled = isPanelSelected && selectedPanel!.IsWorking();
                available = isPanelSelected;
            }
            else if ((commandType & DeviceCommandType.Offline) == DeviceCommandType.Offline)
            {
                enabled = isPanelSelected && !selectedPanel!.IsWorking() && selectedPanel.IsOnline();
                available = isPanelSelected;
            }
            else if ((commandType & DeviceCommandType.Online) == DeviceCommandType.Online)
            {
                enabled = isPanelSelected && !selectedPanel!.IsWorking() && !selectedPanel.IsOnline();
                available = isPanelSelected;
            }
            else if ((commandType & DeviceCommandType.Credentials) == DeviceCommandType.Credentials)
            {
                // The credentials command depends on the selected panel's plugin, probed through
                // AreCredentialsSupported.
                enabled = isPanelSelected && AreCredentialsSupported(selectedPanel!, plugins);
                available = isPanelSelected;
            }

            // A running async operation only greys the item out; available is left alone, so the
            // item stays visible.
            if ((commandType & DeviceCommandType.AsyncInProgress) == DeviceCommandType.AsyncInProgress)
            {
                if (isPanelSelected && selectedPanel!.AsyncState == UdAsyncState.InProgress)
                {
                    enabled = false;
                }
            }

            // Each of the three mode flags both disables and hides the item while the matching
            // command-line mode is on.
            if ((commandType & DeviceCommandType.ArgsEnabled) == DeviceCommandType.ArgsEnabled)
            {
                if (commandLineArgs.Enabled)
                {
                    enabled = false;
                    available = false;
                }
            }

            if ((commandType & DeviceCommandType.ReadOnlyMode) == DeviceCommandType.ReadOnlyMode)
            {
                if (commandLineArgs.ReadOnlyMode)
                {
                    enabled = false;
                    available = false;
                }
            }

            if ((commandType & DeviceCommandType.OfflineMode) == DeviceCommandType.OfflineMode)
            {
                if (commandLineArgs.OfflineMode)
                {
                    enabled = false;
                    available = false;
                }
            }

            // The site is looked up only for a selected panel that has an id; otherwise a null
            // site is passed to every permission check below.
            int? site = null;
            if (isPanelSelected)
            {
                if (selectedPanel!.Id != null)
                {
                    site = DeviceSiteMapping.GetSite(appDbFactory, selectedPanel.Id.Value);
                }
            }

            // Each access-right entry whose key bits are all present in commandType must be
            // authorized at the site, and any failure hides and disables the item. Once both
            // values are false, the remaining entries are skipped.
            foreach (KeyValuePair<DeviceCommandType, UdPermissionType> right in accessRights)
            {
                if (enabled || available)
                {
                    if ((commandType & right.Key) == right.Key)
                    {
                        if (!authorizationManager.IsAuthorized(right.Value, false, site))
                        {
                            enabled = false;
                            available = false;
                        }
                    }
                }
            }

            item.Enabled = enabled;
            // Example: a working panel with the IsWorking flag ends with enabled false and
            // available true, so the item shows greyed out.
            item.Available = enabled || available;
        }

        /// <summary>
        /// Looks up the plugin for the selected panel's type and returns false when no plugin is
        /// running for it.
        /// </summary>
        private static bool AreCredentialsSupported(SysPanelData selectedPanel, IRunningPlugins plugins)
        {
            PluginData? plugin = plugins.GetPlugin(selectedPanel.PanelType);

            if (plugin == null)
            {
                return false;
            }

            IUdActivator? activator = plugin.Resolve<IUdActivator>();
            // A non-null result from Configure with all-null arguments is what counts as
            // credentials support.
            return (activator.Configure(null, null, null) != null);
        }

        /// <summary>
        /// Refreshes the tool strip for the new selection, then installs that panel's own context
        /// menu. When the selection is null, the context menu already set is left in place.
        /// </summary>
        void PanelSelected(SysPanelData? panelData)
        {
            UpdateToolStripState(panelData);

            if (panelData != null)
            {
                panelsControl.SetContextMenu(panelData.DeviceBinData.ContextMenu);
            }
        }

        /// <summary>
        /// async void wrapper so the double click can be subscribed as an event handler.
        /// PanelDblClickAsync catches its own exceptions.
        /// </summary>
        async void PanelDblClickAsyncEvent(SysPanelData panelData)
        {
            await PanelDblClickAsync(panelData);
        }

        /// <summary>
        /// Opens the device editor (command 0) for a double-clicked panel. Panels without an id are
        /// ignored.
        /// </summary>
        async Task PanelDblClickAsync(SysPanelData panelData)
        {
            if ((panelData == null) || !panelData.Id.HasValue)
            {
                return;
            }

            int deviceIdentifier = panelData.Id.Value;

            //Double click (ViewCore) executes editor for panel
            if (!IsAuthorizedInDevice(panelData.Id.Value, UdPermissionType.UEExecuteCommand)
                && !IsAuthorizedInDevice(deviceIdentifier, UdPermissionType.UEReadCore)
                && !IsAuthorizedInDevice(deviceIdentifier, UdPermissionType.UEWriteCore))
            {
                // Reached only when the user lacks all three permissions (execute, read core,
                // write core) at the device's site; any one of them is enough to open the editor.
                MessageBox.Show(Resources.ErrorNoAccessToBrowseDevice, Resources.WarningTitle, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }

            try
            {
                // In read-only mode the device must already exist; otherwise there is nothing to
                // open.
                if (commandLineArgs.ReadOnlyMode && !PanelExist(deviceIdentifier))
                {
                    MessageBox.Show(Resources.NoPanelMessage, Resources.MINETECMultiuserDownloader, MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return;
                }
                // The read-only flag is pushed to the device before ExecuteCommand so the editor
                // opens in that mode.
                panelData.DeviceBinData.UdDevice.ReadOnly = commandLineArgs.ReadOnlyMode;
                // Command and control on the device's service is stopped before the editor opens.
                // This is skipped when load found no communication service and set
                // commServiceInFault.
                if (!commServiceInFault)
                {
                    var communicationService = await GetCommunicationServiceAsync(deviceIdentifier);
                    await communicationService.StopCommandAndControlAsync(appSession.SessionIdentifier, deviceIdentifier);
                }
                // ExecuteCommand runs on the UI thread, and the panel control is activated only
                // when it returns true.
                this.InvokeIfRequired(() =>
                {
                    if (panelData.DeviceBinData.UdDevice.ExecuteCommand(0))
                    {
                        ActivatePanelControl(deviceIdentifier, false);
                    }
                });
            }
            catch (Exception e)
            {
                // Failures go to the failure log, when it is on, and to the application log; the
                // user sees no message.
                if (failureLog.LogOn)
                {
                    failureLog.Write($"GUIClient.PanelExplorer.PanelDblClick( {panelData} ) FAILED. Exception: {e}");
                }
                log.Add(new LogEvent(
                    15471872,
                    log.DefaultComponent,
                    UdLogSeverity.Error,
                    e));
            }
        }

        /// <summary>
        /// Callback handed to ProgressControl.Start. It reruns a command on the device, but only
        /// while the device still has an open tab page and a panelList entry.
        /// </summary>
        void ShowCommand(int devId, int command)
        {
            SysPanelData panelData;

            if (FindPanelTabPage(devId) != null)
            {
                panelData = panelList[devId];
                if (panelData != null)
                {
                    this.InvokeIfRequired(() =>
                    {
                        if (panelData.DeviceBinData.UdDevice.ExecuteCommand(command))
                        {
                            ActivatePanelControl(devId, true);
                        }
                    });
                }
            }
        }

        /// <summary>
        /// Updates a device's progress control from a progress event. Ids with no SysPanelData in
        /// panelList are ignored because the pattern match fails.
        /// </summary>
        public void ShowProgressControl(EventUdProgressParameters args)
        {
            if (panelList[args.DeviceIdentifier] is SysPanelData panelData)
            {
                ProgressControl progress = panelData.Progress;
                // The control is started and activated only on the first active event; later
                // events just update it.
                if (args.Active && !progress.Active)
                {
                    progress.Start(args.Name, args.DeviceIdentifier, ShowCommand, CancelCommandAsyncEvent, args.CompleteCommandIdentifier);
                    ActivatePanelControl(args.DeviceIdentifier, false);
                }

                // Values 0 to 99 update the control and 100 finishes it; other values do nothing
                // beyond the start step. Hang shows the message and finishes, while NoAck shows
                // the message and keeps the control running.
                if (args.Progress >= 0 && args.Progress < 100)
                {
                    switch (args.ErrorState)
                    {
                        case UdProgressError.Hang:
                            progress.SetupMessageException(args.Message);
                            progress.Finish();
                            break;
                        case UdProgressError.NoAck:
                            progress.SetupMessageException(args.Message);
                            break;
                        default:
                            progress.SetupProgress(args.Progress, args.Message);
                            break;
                    }
                }
                else if (args.Progress == 100)
                {
                    progress.Finish();
                }
            }
        }

        /// <summary>
        /// Startup sequence, run as an async void Load handler. The synchronization context is
        /// stored before the first await.
        /// </summary>
        async void PanelExplorer_Load(object sender, EventArgs e)
        {
            synchronizationContext = SynchronizationContext.Current;
            try
            {
                // Without parsed command-line arguments the process exits with code -1.
                if (commandLineArgs == null)
                {
                    System.Environment.Exit(-1);
                }

                WindowState = FormWindowState.Minimized;
                ShowInTaskbar = false;

                helpProvider1.HelpNamespace = helpFile.Location;
                timerStatus.Enabled = true;

                // In command-line mode the list holds exactly the panel the arguments resolve to,
                // or is empty. Otherwise only a standalone install or app type "3" loads the saved
                // device ids, and other cases leave selectedPanelList as it was.
                if (commandLineArgs.Enabled)
                {
                    if (commandLineArgs.GetPanelId(appDbFactory) is int panelDevId)
                    {
                        selectedPanelList = new int[] { panelDevId };
                    }
                    else
                    {
                        selectedPanelList = Array.Empty<int>();
                    }
                }
                else
                {
                    if (environmentInfo.IsStandalone || (appType.Value == "3"))
                    {
                        selectedPanelList = userSettings.DeviceIds;
                    }
                }

                // Devices the user is not authorized for are dropped; a null list is left null.
                if (selectedPanelList != null)
                {
                    selectedPanelList = authorizationManager.FilterDeviceList(selectedPanelList).ToArray();
                }

                panelList = new PanelList();

                AddPanelManagerToolStripItems(appMainToolStrip);

                // The panels view docks left and the application log docks bottom, each with fixed
                // auto-hide, display and floating sizes.
                Content content = dockingManager.Contents.Add(panelsControl as Control, Resources.Panel, imageList1, 5);
                content.FullTitle = Resources.WorkingPanelsView;
                content.AutoHideSize = new Size(300, 300);
                content.DisplaySize = new Size(300, 300);
                content.FloatingSize = new Size(400, 300);

                dockingManager.InnerControl = splitContainer1;
                dockingManager.OuterControl = statusStrip1;
                dockingManager.AddContentWithState(content, State.DockLeft);

                content = dockingManager.Contents.Add(appLogControl, Resources.AppLog, imageList1, 6);
                content.FullTitle = Resources.ApplicationLogView;
                content.AutoHideSize = new Size(300, 300);
                content.DisplaySize = new Size(300, 300);
                content.FloatingSize = new Size(800, 200);
                dockingManager.AddContentWithState(content, State.DockBottom);

                selectingServiceInProgress = true;
                Tuple<ICommunicationService, int>? selectedServiceResult = await serviceManager.GetPreferedServiceAsync();
                // A missing result becomes 0, which is treated below as "no communication
                // service".
                startServiceId = selectedServiceResult?.Item2 ?? 0;
                selectingServiceInProgress = false;

                // With no service, command-line mode writes an "OFC" status file, a fatal event is
                // logged, and commServiceInFault is set. An error box is then shown, but startup
                // carries on.
                if (startServiceId == 0)
                {
                    if (commandLineArgs.Enabled)
                    {
                        statusFileMaker.MakeStatusFile("OFC", Resources.CommServiceNotFound);
                    }

                    CloseConnectingToService();

                    log.Add(new LogEvent(983128, Program.ApplicationPlugin, UdLogSeverity.Fatal, Resources.CommServiceNotFound));
                    commServiceInFault = true;
                    MessageBox.Show(this, Resources.CommServiceNotFound, Resources.ErrorTitle, MessageBoxButtons.OK, MessageBoxIcon.Error);
                }

                oHServices = new OHServicesSelection();
                oHServices.SetupOHServicesList(await serviceManager.GetServicesWithOHDefinedAsync());

                // The PSTN service is looked up for GetDefaultNetworkId's result, which is empty
                // unless a command-line panel has a default modem connection. Like TDA75 below, a
                // missing service gives id 0.
                Tuple<ICommunicationService, int>? selectedPSTNServiceResult =
                    await GetCommunicationServiceWithPSTNAsync(GetDefaultNetworkId(), false);
                startPSTNServiceId = selectedPSTNServiceResult?.Item2 ?? 0;
                Tuple<ICommunicationService, int>? selectedTDA75ServiceResult =
                    await GetCommunicationServiceWithTDA75Async(false);
                startTDA75ServiceId = selectedTDA75ServiceResult?.Item2 ?? 0;

                // The connection string comes from the application config entry named in the user
                // settings. A missing entry passes an empty string to
                // GetInformativeConnectionString.
                var info = ConfigurationManager.ConnectionStrings[userSettings.DatabaseConnection];
                string connectionString = appEnvironment.GetInformativeConnectionString(info?.ConnectionString ?? string.Empty);
                // Registers with all services concurrently and passes on only the first non-empty
                // error, or null when every registration returned empty.
                var errors = (await Task.WhenAll(serviceManager.Select(x => ClientRegisterAsync(x, connectionString))))
                    .Where(x => !string.IsNullOrEmpty(x))
                    .FirstOrDefault();
                CompleteAllClientRegister(errors);

                toolStripStatusUnassignedDevice.Visible = false;
                errorEventStatus.Visible = LogUnReadEvent;
                // One-shot timer: the first check comes after 60 s, and period -1 means it never
                // repeats by itself, so KeepAliveTimerRefresh re-arms it.
                keepAliveTimer = new System.Threading.Timer(this.KeepAliveTimerRefresh, null, 60000, -1);

                // The expiry timer runs only with authorization enabled, and it then relies on
                // UserIdentifier having a value.
                if (authorizationManager.IsAuthorizationEnabled)
                {
                    authorizationTimer = authorizationTimerFactory.Start(
                        new ElapsedEventHandler(this.UserExpired),
                        new ElapsedEventHandler(this.UserPreExpire),
                        authorizationManager.UserIdentifier!.Value);
                }
                else
                {
                    tsChangePas.Visible = false; // Impossibile cambiare Password dalla UI
                }
            }
            catch (Exception ex)
            {
                // A failure in any step above skips all the steps after it; it is logged and
                // shown, yet the layout load below still runs.
                if (failureLog.LogOn)
                {
                    failureLog.Write($"GUIClient.PanelExplorer.PanelExplorer_Load( {sender}, {e} ) FAILED. Exception: {ex}");
                }
                MessageBox.Show(this, ex.Message, Resources.ErrorTitle, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }

            try
            {
                // The dock layout is restored from panelsLocation.xml in the settings folder.
                // Failures are only logged, so a missing file keeps the layout built above.
                string layoutFile = Path.Combine(environmentInfo.SettingsLocation, "panelsLocation.xml");
                dockingManager.LoadConfigFromFile(layoutFile);
            }
            catch (Exception ex)
            {
                if (failureLog.LogOn)
                {
                    failureLog.Write($"GUIClient.PanelExplorer.PanelExplorer_Load( {sender}, {e} ) FAILED. Exception: {ex}");
                }
            }
        }

        /// <summary>
        /// Returns the network id of the command-line panel's first default connection (DEF=1)
        /// whose URI is a supported modem connection. Returns an empty string outside command-line
        /// mode, without a panel id, or when no row qualifies.
        /// </summary>
        string GetDefaultNetworkId()
        {
            if (commandLineArgs.Enabled)
            {
                if (commandLineArgs.GetPanelId(appDbFactory) is int panelDevId)
                {
                    using (IDbConnection connection = appDbFactory.CreateConnection())
                    {
                        using (IDbCommand command = connection.CreateCommand())
                        {
                            command.CommandText = "SELECT URI FROM CONNECTIONS WHERE DEVICE_ID=@PANEL AND DEF=1";
                            command.AddParameter("@PANEL", DbType.Int32).Value = panelDevId;
                            using (var reader = command.ExecuteReader())
                            {
                                while (reader.Read())
                                {
                                    try
                                    {
                                        // The Uri constructor throws on malformed text; the catch
                                        // logs it and the loop moves to the next row.
                                        Uri uri = new Uri(reader.GetString(0));
                                        if (ModemClientConnectionData.IsSupported(uri))
                                        {
                                            return new ModemClientConnectionData(uri).NetworkId;
                                        }
                                    }
                                    catch (Exception ex)
                                    {
                                        if (failureLog.LogOn)
                                        {
                                            failureLog.Write($"GUIClient.PanelExplorer.GetDefaultNetworkId() FAILED. Exception: {ex}");
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            return string.Empty;
        }

        /// <summary>
        /// Marshals to the UI thread, shows the expiry error, and closes the form once the user
        /// dismisses the box.
        /// </summary>
        void UserExpired(object sender, ElapsedEventArgs args)
        {
            void f() => this.InvokeIfRequired(() =>
            {
                MessageBox.Show(this, Resources.ErrorUserAccountHasExpired, string.Empty, MessageBoxButtons.OK, MessageBoxIcon.Error);
                this.InvokeIfRequired(Close);
            });
            this.InvokeIfRequired(f);
        }

        /// <summary>
        /// Same marshalling as UserExpired, but it only warns and leaves the form open.
        /// </summary>
        void UserPreExpire(object sender, ElapsedEventArgs args)
        {
            void f() => this.InvokeIfRequired(() =>
            {
                MessageBox.Show(this, Resources.ErrorUserAccountWillExpire, string.Empty, MessageBoxButtons.OK, MessageBoxIcon.Error);
            });
            this.InvokeIfRequired(f);
        }

        /// <summary>
        /// Runs on a thread-pool thread. When the session keep-alive fails, the form is closed on the
        /// UI thread, and the timer is re-armed only while the form stays open (the close may be
        /// cancelled).
        /// </summary>
        void KeepAliveTimerRefresh(Object? state)
        {
            if (!appSession.KeepAlive())
            {
                this.InvokeIfRequired(() =>
                {
                    MessageBox.Show(Resources.ErrorClientIsNotResponding, "", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    Close();
                });
                if (IsDisposed)
                    return;
            }
            // Re-arming with period -1 keeps the timer one-shot, so the next check is scheduled
            // only after this one ends and checks never overlap.
            keepAliveTimer!.Change(60000, -1);
        }

        /// <summary>
        /// Looks up the device's site on every call, so each check uses the current mapping; a
        /// device with no site passes null.
        /// </summary>
        bool IsAuthorizedInDevice(int device, UdPermissionType permission)
        {
            int? site = DeviceSiteMapping.GetSite(appDbFactory, device);
            return authorizationManager.IsAuthorized(permission, false, site);
        }

        /// <summary>
        /// Builds a device's bundle: context, context and toolbar menus, and the device instance
        /// with its events wired to this form. panelGuid is used only in the failure log message.
        /// </summary>
        DeviceBin CreateDeviceBinData(Guid panelGuid, int panelId)
        {
            DeviceBin result = new DeviceBin();

            int deviceIdentifier = panelId;
            // The context's permission callback checks against this device's site at the moment it
            // is called, not when the context is built.
            IUdContext udContext = contextFactory.Standard(deviceIdentifier, (permission) => IsAuthorizedInDevice(panelId, permission), authorizationManager.GetUserName());
            result.UdContext = udContext;

            // One click handler serves both the context menu and the toolbar menu.
            EventHandler deviceClickHandler = CreateDeviceMenuClickHandler(result);

            IUdCommandInfo[] commandInfo = udContext.Resolve<IUdActivator>().GetCommandsInfo();
            IUdResourceDataProvider resourceDataProvider = udContext.Resolve<IUdResourceDataProvider>();

            result.ContextMenu = CreateContextMenu(resourceDataProvider, deviceIdentifier, commandInfo, deviceClickHandler);
            result.ToolBarMenu = CreateToolBarMenu(resourceDataProvider, deviceIdentifier, commandInfo, deviceClickHandler);

            // The device instance is created after the menus, and each of its events is routed to
            // a handler on this form.
            result.UdDevice = udContext.Resolve<IUdActivator>().CreateInstance(udContext);
            result.UdDevice.OnConnectionStringChanged += OnConnectionStringChangedInfoAsync;
            result.UdDevice.OnSelectedDeviceFlagsChanged += OnSelectedDeviceFlagsChangedAsync;
            result.UdDevice.OnDevicePerformOperation += OnDevicePerformOperationAsync;
            result.UdDevice.OnDeviceReconnectControl += OnDeviceReconnectControlAsync;
            result.UdDevice.OnDevicePerformReport += OnDevicePerformReportAsync;
            result.UdDevice.OnExecuteCommand += OnExecuteCommandAsync;
            result.UdDevice.OnConfigurationChanged += OnConfigurationChanged;
            result.UdDevice.RequestResetCode = GetDeviceResetCode;

            // The initial Stopped state is reported on a thread-pool thread with result passed as
            // the state object, so it may run after this method returns. Errors are only logged.
            ThreadPool.QueueUserWorkItem((_) =>
            {
                try
                {
                    CommandStateChangedHandler((_ as DeviceBin)!, UdDeviceState.Stopped);
                }
                catch (Exception ex)
                {
                    if (failureLog.LogOn)
                    {
                        failureLog.Write($"GUIClient.PanelExplorer.CreateDeviceBinData( {panelGuid}, {panelId} ) FAILED. Exception: {ex}");
                    }
                }
            }, result);

            return result;
        }

        /// <summary>
        /// Stores activity-log entries for a configuration change, only when a user name is
        /// available. A null EntityIndex stores nothing, an empty list stores one entry with index
        /// 0, and otherwise one entry is stored per index.
        /// </summary>
        void OnConfigurationChanged(object? sender, EventUdConfigurationChanged e)
        {
            string? user = authorizationManager.GetUserName();
            if (!string.IsNullOrEmpty(user))
            {
                SysPanelData panel = GetPanelData(e.PanelId);
                string? site = panel.Site?.Name;
                string? customer = panel.Customer?.Name;
                if (e.EntityIndex != null)
                {
                    if (e.EntityIndex.Count > 0)
                    {
                        foreach (int entityIndex in e.EntityIndex)
                        {
                            activityLogger.StoreEvent(new ActivityEvent(user!, Environment.MachineName, panel.Name, panel.AccountSnapshot,
                                e.EntityType, entityIndex, e.ActionType, site, customer));
                        }
                    }
                    else
                    {
                        activityLogger.StoreEvent(new ActivityEvent(user!, Environment.MachineName, panel.Name, panel.AccountSnapshot,
                            e.EntityType, 0, e.ActionType, site, customer));
                    }
                }
            }
        }

        /// <summary>
        /// Shows the common-user editor modally and disposes it when it closes.
        /// </summary>
        void CommonUsersClick(object? sender, EventArgs empty)
        {
            using (var form = new CommonUserEditorForm(
                userSettings, applicationTypeId, customerSitePresenter,
                appDbFactory, contextFactory, plugins, appSession,
                failureLog, authorizationManager, environmentInfo,
                log, serviceManager))
            {
                form.ShowDialog();
            }
        }

        /// <summary>
        /// Allows the common-users feature only when the command-line arguments enable it, the user
        /// has read-core permission with a null site, and a customer is set. A customer without
        /// Details is a global manager and is always allowed; otherwise the customer's own
        /// CommonUsers setting decides.
        /// </summary>
        private static bool IsCommonUsersAuthorized(
            IUdDbConnectionFactory appDbFactory,
            IAuthorizationManager authorizationManager,
            ICommandLineArgs cmdArgs)
        {
            if (!cmdArgs.ShouldCommonUsersBeEnabled)
            {
                return false;
            }

            if (!authorizationManager.IsAuthorized(UdPermissionType.UEReadCore, false, null)
                || (authorizationManager.Customer == null))
            {
                return false;
            }

            if (authorizationManager.Customer.Details == null)
            {
                /* Manager global.
                 * Has permission to see common users for any customer. */
                return true;
            }
            // else, in other cases we must ensure that the associated customer supports common users
            var customer = ConfigurationConfig.Customers.CustomerData.GetCustomerData(
                appDbFactory, authorizationManager.Customer.Details.Id, true, true);
            // A customer that cannot be loaded denies the feature.
            if (customer == null)
            {
                // Not expected.
                return false;
            }
            return customer.CommonUsers.Enabled;
        }
    }
}
