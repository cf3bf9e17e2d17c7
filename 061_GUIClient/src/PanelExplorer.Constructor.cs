/*
 * Builds and wires the main explorer form and reacts to callbacks from the communication services.
 * The constructor stores every injected service, then creates the timer services, panel list,
 * docking and log controls. It picks the window title and log-event filter from the app type,
 * starts the service manager and sets up the connected-devices view; if any of that fails,
 * CloseConnectingToService runs and the exception is rethrown. At runtime the form shares a
 * panelList map keyed by device identifier: service callbacks look panels up in it and forward
 * flag, time, live-log and control-view changes to the device, while ArrivalAsync locks, adds and
 * selects newly reported devices before posting a DeviceArrived event. Idle handling, log-event
 * filters and tool strip enabling also read that map.
 */
using System;
using System.Configuration;
using System.Threading;
using RalroLin.Api;
using ZalvaRel.Extensions;
using ZalvaRel.IoC;
using UdPluginApi;
using UdPluginApi.Plugin;
using UdPluginApi.Framework;
using UdPluginApi.Data;
using System.Windows.Forms;
using RalroLin.Contract.CommunicationManager;
using UdPluginApi.Events;
using Crownwood.Magic.Common;
using Crownwood.Magic.Docking;
using System.ServiceModel;
using System.Collections.Generic;
using System.Drawing;
using System.Net.NetworkInformation;
using GUIClient.CommonUsers;
using UdPluginApi.Utilities;
using System.Reflection;
using System.Data;
using System.Linq;
using System.Security.Cryptography;
using System.Runtime.InteropServices;
using LicensingModels;
using GUIClient.Extensions;
using RalroLin;
using ConfigurationConfig.Api;
using ServicesManager;
using GUIClient.Api;
using GUIClient.Controls;
using System.Threading.Tasks;

namespace GUIClient
{
    internal partial class PanelExplorer : Form, ICommunicationServiceCallback, IPanelExplorer, ISmartMessageReader
    {
        /// <summary>
        /// The field assignments sit outside the try, so the catch block can rely on failureLog and
        /// commandLineArgs. Everything inside the try builds UI and connections. On any exception
        /// it is written to the failure log when logging is on, CloseConnectingToService is called,
        /// and the exception is rethrown to the caller.
        /// </summary>
        internal PanelExplorer(
            UdPluginApi.Utilities.Dbg.ITraceFactory traceFactory,
            ICommServiceFactory commServiceFactory,
            IUserSettings userSettings,
            IServiceSettings serviceSettings,
            IHelpFile helpFile,
            ConfigurationConfig.Api.ICustomerSitePresenter customerSitePresenter,
            IApplicationEnvironmentInfo appEnvironment,
            IContextFactory contextFactory,
            IRunningPlugins plugins,
            IApplicationSession appSession,
            IDeviceLocker deviceLocker,
            IUdDbConnectionFactory appDbFactory,
            IUdFailureLog failureLog,
            IAuthorizationManager authorizationManager,
            IUdEnvironmentInfo environmentInfo,
            IAppType appType,
            ISettingsLocations settingsLocations,
            IActivityLogger activityLogger,
            IUdAuthorizationParametersHelper authorizationHelper,
            ICommandLineArgs commandLineArgs,
            ISupportedUILanguages supportedUILanguages,
            IAppLog appLog,
            IEnumerable<Assembly> pluginComponents,
            IUdQuery udQuery,
            IAuthorizationTimerFactory authorizationTimerFactory,
            IApplicationTypeId applicationTypeId,
            IModelLimits licenseLimits,
            IWaitMode waitMode,
            IStatusFileMaker statusFileMaker,
            IIdleDetector idleDetector,
            IApplicationSettings applicationSettings)
        {
            this.commServiceFactory = commServiceFactory;
            this.userSettings = userSettings;
            this.serviceSettings = serviceSettings;
            this.helpFile = helpFile;
            this.customerSitePresenter = customerSitePresenter;
            this.appEnvironment = appEnvironment;
            this.contextFactory = contextFactory;
            this.plugins = plugins;
            this.appSession = appSession;
            this.deviceLocker = deviceLocker;
            this.appDbFactory = appDbFactory;
            this.failureLog = failureLog;
            this.authorizationManager = authorizationManager;
            this.environmentInfo = environmentInfo;
            this.appType = appType;
            this.settingsLocations = settingsLocations;
            this.activityLogger = activityLogger;
            this.authorizationHelper = authorizationHelper;
            this.commandLineArgs = commandLineArgs;
            this.supportedUILanguages = supportedUILanguages;
            // log and appLog both hold the same IAppLog instance; the rest of the class uses
            // either name for it.
            this.log = this.appLog = appLog;
            this.pluginComponents = pluginComponents;
            this.udQuery = udQuery;
            this.authorizationTimerFactory = authorizationTimerFactory;
            this.applicationTypeId = applicationTypeId;
            this.licenseLimits = licenseLimits;
            this.waitMode = waitMode;
            this.statusFileMaker = statusFileMaker;
            this.idleDetector = idleDetector;
            this.applicationSettings = applicationSettings;
            try
            {
                // Both timer services are handed this form while it is still being built, before
                // InitializeComponent has created any of its controls.
                progressTimerService = new ProgressTimerService(appDbFactory, failureLog, appLog, this);
                releaseDevicesCheckTimerService = new ReleaseDevicesCheckTimerService(this);
         

                InitializeComponent();

                Text = Properties.Resources.MINETECMultiuserDownloader;
                // The wait dialog is started on the current synchronization context with
                // CancelConnectingToService as its cancel callback. ShowMsg later replaces its
                // text while the services connect.
                waitDlg.Start(SynchronizationContext.Current, CancelConnectingToService);

                toolStripStatusUnassignedDevice.Image = Properties.Resources.WarningSmall;
                errorEventStatus.Image = SystemIcons.Error.ToBitmap();

            // Docking manager for this form, drawn in the IDE visual style.
            dockingManager = new DockingManager(this, VisualStyle.IDE);
                panelsControl = new WorkingPanelsControl(this.helpFile, this.failureLog, imageList1);
                // Selection, double-click and filter-text events of the panel list are routed back
                // into this form's handlers.
                panelsControl.OnIndexChanged += PanelSelected;
                panelsControl.OnDblClick += PanelDblClickAsyncEvent;

                // Permanent items are added before UpdateToolStripState(null) runs. With a null
                // panel, that call runs EnableToolStripItem on every item of the main strip.
                AddPluginStripPermanentItems(panelsControl.MainToolStrip);
                UpdateToolStripState(null);
                panelsControl.OnFilterTextChanged += filterTextBox_TextChanged;

                appLogControl = new ApplicationLogCtrl(plugins, failureLog, appLog, helpFile);

                // Every application-log change is handed to the log control. Which events count as
                // valid is decided by the IsValidEvent handler that the switch below attaches.
                appLog.LogChanged += appLogControl.LogChanged;

                // A null app type becomes an empty string and falls to the default branch. "1" and
                // "3" both use IsValidGUIEventSUDL with different titles. "2" keeps the title set
                // above and uses IsValidGUIEventMUDL. Any other value rejects every event.
                string appTypeValue = appType.Value ?? "";
                switch (appTypeValue)
                {
                    case "1":
                        this.Text = Properties.Resources.MINETECStandaloneDownloader;
                        appLog.IsValidEvent += IsValidGUIEventSUDL;
                        break;
                    case "2":
                        appLog.IsValidEvent += IsValidGUIEventMUDL;
                        break;
                    case "3":
                        this.Text = Properties.Resources.ATS8520Downloader;
                        appLog.IsValidEvent += IsValidGUIEventSUDL;
                        break;
                    default:
                        this.Text = Properties.Resources.MINETECStandaloneDownloader;
                        appLog.IsValidEvent += (ev) => false;
                        break;
                }

                logTimer.Enabled = true;

                // The manager is created as an active configurator client with a callback object
                // that wraps this form. ShowMsg is passed in so that messages during connection
                // end up in the wait dialog.
                serviceManager = new GuiServiceManager(traceFactory, this.appEnvironment, this.appSession, this.appDbFactory, this.failureLog, log, RalroLin.Contract.CommunicationManager.ClientType.ConfiguratorActive, null, new ComunicationServiceCallback(log, this), ShowMsg);
                // Init reads the executable's configuration and registers InnerChannel_Faulted for
                // channel faults. Only ServiceLimitReached is acted on, by logging an error, and
                // construction carries on in that case too.
                ServicesManager.ServiceinitResult r = serviceManager.Init(appType, ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None), InnerChannel_Faulted);

                if (r == ServicesManager.ServiceinitResult.ServiceLimitReached)
                {
                    log.Add(new LogEvent((int)LogEntry.Code.CommServicesLimitReached, Program.ApplicationPlugin, UdLogSeverity.Error, Properties.Resources.CommServicesLimitReached));
                }

              
                // The connected-devices view is handed this form plus callbacks for importing,
                // assigning, cancelling discovery, resolving, the online check and both limit
                // notifications.
                ConnectedDevices.Init(helpFile, appDbFactory, plugins, appSession, deviceLocker, failureLog, authorizationManager, log, this, ImportNewDevice, AssignDevice, CancelDiscoveryEvent, ResolveDeviceAsyncEvent, IsDeviceOnLine, LimitOfDevicesReached, LimitOfSelectedPanelsReached);

                // The waiting message, with the panel code formatted into it, is logged only when
                // a panel code was given on the command line and wait mode is on.
                if (!string.IsNullOrEmpty(commandLineArgs.PanelCode) && waitMode.Value)
                {
                    log.Add(new LogEvent(983130, log.DefaultComponent, UdLogSeverity.Information, String.Format(Properties.Resources.WaitingForPanel, commandLineArgs.PanelCode)));
                }

                // Closing a device tab closes that device's plugin view through
                // tabControl1_OnTabPageRemove.
                tabControl1.OnTabPageRemove += tabControl1_OnTabPageRemove;

                // With authorization on, the logged-in user name is appended to whichever title
                // the switch chose.
                if (authorizationManager.IsAuthorizationEnabled)
                    Text = $"{Text} - {Properties.Resources.Logged}: {authorizationManager.GetUserName()}";
            }
            catch (Exception e)
            {
                if (this.failureLog.LogOn)
                {
                    this.failureLog.Write($"GUIClient.PanelExplorer.PanelExplorer( {commandLineArgs} ) FAILED. Exception: {e}");
                }
                CloseConnectingToService();
                throw e;
            }
        }

        /// <summary>
        /// Snapshots panelList and does nothing visible if no panel in it is online. Otherwise the
        /// other open forms are closed first, so the modal popup is the only dialog owned by this
        /// form. Any answer other than Yes, including closing the popup, disconnects the devices.
        /// The idle detector is reset in every case.
        /// </summary>
        private void ShowIdleWarningPopup()
        {
            bool panelsOnlineExists = panelList.CloneMap().Any(x => x.Value.IsOnline());
            if (panelsOnlineExists)
            {
                CloseFormsExceptMain();
                using (var dlg = new IdleWarningPopup(applicationSettings))
                {
                    var result = dlg.ShowDialog(this);
                    if (result != DialogResult.Yes)
                        DisconnectAllDevices();
                }
            }

            // Reset timer after the popup is closed, in case the user did not interact with it.
            // The idle detector will timeout again and throw the warning dialog.
            idleDetector.Reset();
        }

        /// <summary>
        /// OpenForms is copied into a list before closing, because closing a form removes it from
        /// the live collection being enumerated. An exception from one Close is swallowed, so the
        /// remaining forms are still closed.
        /// </summary>
        private void CloseFormsExceptMain()
        {
            foreach (Form form in Application.OpenForms.Cast<Form>().ToList())
            {
                if (form != this)
                {
                    try
                    {
                        form.Close();
                    }
                    catch (System.Exception)
                    {

                    }
                }
            }
        }

        /// <summary>
        /// Each panel in a snapshot of panelList is queued as its own thread-pool work item, with
        /// the key/value pair as the state object. Disconnects therefore run in parallel, and this
        /// method returns before any of them finishes. Offline panels are skipped, and so is every
        /// panel while commServiceInFault is set. A failing disconnect is ignored.
        /// </summary>
        private void DisconnectAllDevices()
        {
            new ZalvaRel.Dbg(null);

            foreach (var panel in panelList.CloneMap())
            {
                ThreadPool.QueueUserWorkItem(async (o) =>
                {
                    new ZalvaRel.Dbg($"disconnect {o}");
                    try
                    {
                        var item = (KeyValuePair<int, SysPanelData>)o;
                        if (!commServiceInFault && item.Value.IsOnline()) // if communicator is not faulted and the panel is online (assigned) -> disconnect the device
                            await DisconnectDeviceAsync(item.Key, true);
                    }
                    catch (System.Exception)
                    {
                        // Nothing more to do if it fails.
                    }
                }, panel);
            }
        }

        /// <summary>
        /// Prefixes the connecting-to-service text, so a message "x" is shown as that text, a
        /// newline, then "x".
        /// </summary>
        private void ShowMsg(string msg)
        {
            waitDlg.SetMessage($"{Properties.Resources.ConnectingToService}\n{msg}");
        }

        /// <summary>
        /// The tab number is used as the panelList key. If a panel with bin data is found, the
        /// IUdGuiProvider resolved from its context's plugin data closes the device's view. Any
        /// exception is only written to the failure log.
        /// </summary>
        private void tabControl1_OnTabPageRemove(int obj)
        {
            try
            {
                SysPanelData panel = panelList[obj];
                if (panel != null)
                {
                    DeviceBin bin = panel.DeviceBinData;
                    if (bin != null)
                    {
                        bin.UdContext.GetPluginData().Resolve<IUdGuiProvider>().CloseView(bin.UdDevice);
                    }
                }
            }
            catch (Exception ex)
            {
                if (failureLog.LogOn)
                {
                    failureLog.Write($"GUIClient.PanelExplorer.tabControl1_OnTabPageRemove( {obj} ) FAILED. Exception: {ex}");
                }
            }
        }

        /// <summary>
        /// Task identifier 0 never counts. Otherwise the task must be a local write-users task, or
        /// the event's panel must be in panelList and the task a write-users task from elsewhere.
        /// The panelList test runs before the second CommonUserService call, so events for unknown
        /// panels skip that call.
        /// </summary>
        private bool IsWriteCommonUsersEvent(LogEvent ev)
        {
            return (ev.TaskIdentifier != 0) && (CommonUserService.IsLocalWriteUserTask(ev.TaskIdentifier) || ((panelList[ev.ObjectIndex] != null) && CommonUserService.IsOtherWriteUserTask(appDbFactory, plugins, failureLog, environmentInfo, ev.TaskIdentifier)));
        }

        /// <summary>
        /// Checks run in order. Events stamped before session start are rejected even if they are
        /// write-users events. Write-users events then pass regardless of the log limit. Example: a
        /// software event with ObjectIndex 0 under HideSoftwareEvents is rejected. With ObjectIndex
        /// 5 it reaches the final test and passes only if panel 5 is in panelList and either the
        /// session matches or the event is a software event.
        /// </summary>
        private bool IsValidGUIEventMUDL(LogEvent ev)
        {
            // earlier events than session start event are not wanted
            if (ev.Timestamp < appLog.SessionTimeStamp)
                return false;

            // write common users events are wanted if from current session
            if (IsWriteCommonUsersEvent(ev))
                return true;

            // limiting software events
            if (ev.LogType == LogEventType.Software)
            {
                if (appLog.LogLimit == LogLimitationType.HideSoftwareEvents && ev.ObjectIndex == 0)
                    return false;
                if (appLog.LogLimit == LogLimitationType.HideAllEvents)
                    return false;
            }

            // device events are wanted and software events if none / not used session log / aggregated session log (same that session log) / session log
            return ((panelList[ev.ObjectIndex] != null || ev.ObjectIndex == 0 || IsWantedEventCode(ev.Code)) && (ev.SessionId == appSession.SessionIdentifier || ev.LogType == LogEventType.Software));
        }

        /// <summary>
        /// Codes 0 and WakeupMessageSend let an event through even when its object index is not a
        /// known panel. Every other code returns false.
        /// </summary>
        private bool IsWantedEventCode(int code)
        {
            switch (code)
            {
                case 0:
                case (int)LogEntry.Code.WakeupMessageSend:
                    {
                        return true;
                    }
                default:
                    {
                        break;
                    }
            }

            return false;
        }

        /// <summary>
        /// The session time test here is strict. An event stamped exactly at session start is
        /// rejected here but passes IsValidGUIEventMUDL. The result is kept in a flag, so
        /// write-users events still need a later timestamp. There is no panel or session-id check.
        /// Example: a non-software event after session start passes under HideAllEvents, while the
        /// same event typed Software fails.
        /// </summary>
        private bool IsValidGUIEventSUDL(LogEvent ev)
        {
            bool valid = ev.Timestamp > appLog.SessionTimeStamp;

            // write common users events are wanted if from current session
            if (IsWriteCommonUsersEvent(ev))
                return valid;

            // limiting software events
            if (appLog.LogLimit == LogLimitationType.HideSoftwareEvents && ev.ObjectIndex == 0 && ev.LogType == LogEventType.Software)
                valid = false;
            if (appLog.LogLimit == LogLimitationType.HideAllEvents && ev.LogType == LogEventType.Software)
                valid = false;

            return valid;
        }

        /// <summary>
        /// Exceptions reported through this callback are passed to the application log control.
        /// </summary>
        public void Error(Exception ex)
        {
            appLogControl.Exception(ex);
        }

   

        /// <summary>
        /// async void wrapper around CancelDiscoveryAsync, passed to ConnectedDevices.Init as a
        /// callback.
        /// </summary>
        public async void CancelDiscoveryEvent(List<ServiceDeviceInfo> devices)
        {
            await CancelDiscoveryAsync(devices);
        }

        /// <summary>
        /// One TaskCompletionSource per device is completed in finally whether the cancel worked or
        /// not. The returned WhenAll task therefore completes only after every queued item has
        /// finished, and it never faults; errors only reach the failure log.
        /// RunContinuationsAsynchronously stops awaiting code from running inline on the completing
        /// pool thread. An empty list gives an already completed task.
        /// </summary>
        public Task CancelDiscoveryAsync(List<ServiceDeviceInfo> devices)
        {
            List<Task> tasks = new List<Task>();

            foreach (ServiceDeviceInfo device in devices)
            {
                TaskCompletionSource<DBNull> tcs = new TaskCompletionSource<DBNull>(TaskCreationOptions.RunContinuationsAsynchronously);
               
                tasks.Add(tcs.Task);
                ThreadPool.QueueUserWorkItem(async _ =>
                {
                    try
                    {
                        // After ConfigureAwait(false) the rest of the work stays on pool threads.
                        // The log entry reads the address through a cast to
                        // ICommunicationServiceClientData.
                        ICommunicationService csService = await GetCommunicationServiceAsync(device.ServiceIdentifier).ConfigureAwait(false);
                        await csService.CancelDiscoverDeviceAsync(appSession.SessionIdentifier, device.DeviceSystemIdentifier, device.ConnectionString).ConfigureAwait(false);
                        log.Add(new LogEvent((int)LogEntry.Code.CancelDiscover, Program.ApplicationPlugin, UdLogSeverity.None, $"Cancel discovery on: {((ICommunicationServiceClientData)csService).Address}"));
                    }
                    catch (Exception ex)
                    {
                        if (failureLog.LogOn)
                        {
                            failureLog.Write($"GUIClient.PanelExplorer.CancelDiscoveryAsync( {devices} ) FAILED. Exception: {ex}");
                        }
                        tcs.TrySetResult(DBNull.Value);
                    }
                    finally
                    {
                        tcs.TrySetResult(DBNull.Value);
                    }
                });
            }

            return Task.WhenAll(tasks);
        }

        /// <summary>
        /// Only valid-code, no-code and reverify statuses are processed. A device missing from
        /// panelList is adopted only if this session requested it and its panel data loads. It is
        /// then locked, added, bound to its service, selected on each defined service, listed and
        /// queried. If the lock fails, the method returns without raising DeviceArrived. In
        /// command-line mode the event may be suppressed, and offline mode disconnects the device
        /// first.
        /// </summary>
        public async System.Threading.Tasks.Task ArrivalAsync(ServiceDeviceInfo info)
        {
            new ZalvaRel.Dbg(info.DisplayIdentifier ?? "");

            if (info.PanelCodeStatus == UdAccVerificationStatus.ValidPanelCode || info.PanelCodeStatus == UdAccVerificationStatus.NoPanelCode || info.PanelCodeStatus == UdAccVerificationStatus.AccessPinCodeReverify)
            {
                if (panelList[info.DeviceIdentifier] == null)
                {
                    if (info.RequestingClientIdentifier == appSession.SessionIdentifier)
                    {
                        // A null result, meaning no panel data for this identifier, skips adoption
                        // entirely.
                        SysPanelData panel = SysPanelData.GetPanelData(appDbFactory, plugins, info.DeviceIdentifier);
                        if (panel != null)
                        {
                            panel.DeviceBinData = CreateDeviceBinData(panel.PanelType, info.DeviceIdentifier);
                            try
                            {
                                // The lock must succeed before the panel enters panelList. It is
                                // taken at base-data edit level under the current user and machine
                                // name.
                                if (!deviceLocker.LockDevice(appSession, EditLevel.BaseData, info.DeviceIdentifier, authorizationManager.GetUserName(), Environment.MachineName))
                                {
                                    return;
                                }
                                panelList.Add(info.DeviceIdentifier, panel);
                                await SetCommunicationService(info.DeviceIdentifier, info.ServiceIdentifier);
                                // RegistrationCounter is set to the number of defined services
                                // before the loop selects the device with full access on each one
                                // of them.
                                panel.RegistrationCounter = serviceManager.NumberOfDefinedServices;

                                foreach (ServicesManager.ICommunicationServiceClientData csService in serviceManager)
                                {
                                    await SelectDeviceOnServiceAsync(info.DeviceIdentifier, RalroLin.Contract.CommunicationManager.AccessType.FullAccess, csService);
                                }
                                
                                // The panel list is rebuilt from a fresh snapshot with the new
                                // device selected, and then its device info is fetched.
                                panelsControl.FillPanelListControl(panelList.CloneMap(), info.DeviceIdentifier);
                                await GetDeviceInfoAsync(panel);

                                //new device - seems that it is unassigned
                                if(info.PanelCodeStatus == UdAccVerificationStatus.AccessPinCodeReverify && info.NewDeviceArrived )
                                {
                                    // The status on the shared info object is switched to
                                    // ValidPanelCode before the background work re-identifies the
                                    // device and then runs a full upload. Because of that switch,
                                    // the later reverify checks in this method are skipped, and
                                    // the command-line filter treats the device as having a panel
                                    // code.
                                    RemoveConnectedDevice(info.DeviceSystemIdentifier);

                                    ICommunicationService csserviceM = await GetCommunicationServiceAsync(info.DeviceIdentifier);
                                    ICommunicationService csserviceMulti = csserviceM;
                                    info.PanelCodeStatus = UdAccVerificationStatus.ValidPanelCode; 
                                    ThreadPool.QueueUserWorkItem(async _ =>
                                    {
                                        try
                                        {
                                            await csserviceMulti.ResolveDeviceAsync(appSession.SessionIdentifier, info, UdAccVerificationAction.ReidentifyDevice).ConfigureAwait(false);
                                            await csserviceMulti.ExecuteFullUploadAsync(appSession.SessionIdentifier, info.DeviceIdentifier).ConfigureAwait(false);
                                        }
                                        catch (Exception ex)
                                        {
                                            if (failureLog.LogOn)
                                            {
                                                failureLog.Write($"GUIClient.PanelExplorer.ArrivalAsync 1 ERROR {ex}");
                                            }
                                        }
                                    });
                                }
                                else if(info.NewDeviceArrived)
                                {
                                    // A new device with any other accepted status only gets a
                                    // background full upload. Failures there are only logged.
                                    ICommunicationService csserviceM = await GetCommunicationServiceAsync(info.DeviceIdentifier);
                                    ICommunicationService csserviceMulti = csserviceM;
                                    ThreadPool.QueueUserWorkItem(async _ =>
                                    {
                                        try
                                        {
                                            await csserviceMulti.ExecuteFullUploadAsync(appSession.SessionIdentifier, info.DeviceIdentifier).ConfigureAwait(false);
                                        }
                                        catch (Exception ex)
                                        {
                                            if (failureLog.LogOn)
                                            {
                                                failureLog.Write($"GUIClient.PanelExplorer.ArrivalAsync 2 ERROR {ex}");
                                            }
                                        }
                                    });
                                }
                            }
                            catch (AggregateException ae)
                            {
                                // Flatten unwraps nested aggregates. Only the first inner
                                // exception is logged and shown to the user.
                                AggregateException flattenedException = ae.Flatten();

                                Exception ex = flattenedException.InnerException ?? flattenedException.InnerExceptions.FirstOrDefault();
                                if (failureLog.LogOn)
                                {
                                    failureLog.Write($"GUIClient.PanelExplorer.Arrival( {info} ) FAILED. Exception: {ex}");
                                }

                                MessageBox.Show(ex.Message);
                            }
                            catch (Exception e)
                            {
                                if (failureLog.LogOn)
                                {
                                    failureLog.Write($"GUIClient.PanelExplorer.Arrival( {info} ) FAILED. Exception: {e}");
                                }
                            
                                MessageBox.Show(e.Message);
                            }
                        }
                    }
                    // A status that is still reverify here was not reset by the adoption branch.
                    // The connected-devices entry is removed, and if the panel is now in
                    // panelList, the block below removes it again and re-identifies it.
                    if (info.PanelCodeStatus == UdAccVerificationStatus.AccessPinCodeReverify)
                    {
                        RemoveConnectedDevice(info.DeviceSystemIdentifier);
                    }

                }
                // Covers panels already known and ones adopted just above. With reverify status
                // the panel is re-identified in the background after its status is set to
                // ValidPanelCode. Unlike the new-device path, no full upload follows.
                if (panelList[info.DeviceIdentifier] != null)
                {
                    try
                    {
                        if(info.PanelCodeStatus == UdAccVerificationStatus.AccessPinCodeReverify)
                        {
                            RemoveConnectedDevice(info.DeviceSystemIdentifier);
                            ICommunicationService csservice2 = await GetCommunicationServiceAsync(info.DeviceIdentifier);
                            info.PanelCodeStatus = UdAccVerificationStatus.ValidPanelCode;
                            ICommunicationService csserviceMulti = csservice2;
                            ThreadPool.QueueUserWorkItem(async _ =>
                            {
                                try
                                {
                                    await csserviceMulti.ResolveDeviceAsync(appSession.SessionIdentifier, info, UdAccVerificationAction.ReidentifyDevice).ConfigureAwait(false);
                                }
                                catch (Exception ex)
                                {
                                    if (failureLog.LogOn)
                                    {
                                        failureLog.Write($"GUIClient.PanelExplorer.ArrivalAsync 3 ERROR {ex}");
                                    }
                                }
                            });
                        }
                    }
                    catch (CommunicationException ce)
                    {
                        // While commServiceInFault is set, a CommunicationException here is
                        // dropped silently. Otherwise it is logged and a service-not-found error
                        // box is shown.
                        if(!commServiceInFault)
                        {
                            if (failureLog.LogOn)
                            {
                                failureLog.Write($"GUIClient.PanelExplorer.Arrival( {info}  FAILED. CommunicationException: {ce}");
                            }

                            MessageBox.Show(this, Properties.Resources.CommServiceNotFound, Properties.Resources.ErrorTitle, MessageBoxButtons.OK, MessageBoxIcon.Error);
                        }
                    }
                    catch (Exception e)
                    {
                        if (failureLog.LogOn)
                        {
                            failureLog.Write($"GUIClient.PanelExplorer.Arrival( {info} ) FAILED. Exception: {e}");
                        }
                        
                        MessageBox.Show(e.Message);
                    }
                }
            }

            // The filter is skipped when panelList holds exactly this device. Otherwise the event
            // is suppressed in two cases. Example: with no panels yet, a device whose custom
            // identifier is "B" while the command line asks for "A" returns early. A device with
            // no panel code returns early only when other panels already exist.
            if (commandLineArgs.Enabled)
            {
                IDictionary<int, SysPanelData> clonedPanels = panelList.CloneMap();
                if (!(clonedPanels.Count == 1 && clonedPanels.ContainsKey(info.DeviceIdentifier)))
                {
                    bool hasPanels = clonedPanels.Count > 0;
                    bool hasPanelCode = info.PanelCodeStatus != UdAccVerificationStatus.NoPanelCode;
                    if ((hasPanelCode && !string.IsNullOrEmpty(info.CustomIdentifier))
                        && (!info.CustomIdentifier.Equals(commandLineArgs.PanelCode, StringComparison.InvariantCultureIgnoreCase) && !hasPanels))
                    {
                        return;
                    }
                    else if ((!hasPanelCode) && hasPanels)
                    {
                        return;
                    }
                }
            }

            // If we are running in a limited mode for connections, we start off in offline mode
            if (commandLineArgs.Enabled && commandLineArgs.OfflineMode)
            {
                // Offline command-line mode disconnects the device before the event is posted, so
                // subscribers see it already offline.
                await DisconnectDeviceAsync(info.DeviceIdentifier, true);
            }

            // Posts to the synchronization context current at this point. The panelList snapshot
            // is taken when the posted callback runs, not now.
            SynchronizationContext.Current.Post(_ => DeviceArrived?.Invoke(this, new DeviceArrivedEventArgs(info, panelList.CloneMap())), null);
        }

        /// <summary>
        /// Flag changes reach the device only if its identifier is in panelList; unknown
        /// identifiers are ignored, and the forwarded sender is null.
        /// </summary>
        public void DeviceFlagsChanged(int deviceIdentifier, int deviceType, int deviceIndex, IDictionary<string, bool> deviceFlags)
        {
            SysPanelData panel = panelList[deviceIdentifier];
            if (panel != null)
            {
                panel.DeviceBinData.UdDevice.UpdateDeviceFlags(null, new EventUdDeviceFlagsChangedParameters(deviceIdentifier, deviceType, deviceIndex, deviceFlags));
            }
        }

        /// <summary>
        /// Same lookup rule as DeviceFlagsChanged; the time span, daylight-saving month and week
        /// bounds, and utc value are passed through unchanged.
        /// </summary>
        public void DeviceTimeChanged(int deviceIdentifier, TimeSpan timeSpan, int startMonth, int startWeek, int endMonth, int endWeek, int utc)
        {
            SysPanelData panel = panelList[deviceIdentifier];
            if (panel != null)
            {
                panel.DeviceBinData.UdDevice.UpdateDeviceTime(null, new EventUdDeviceTimeChangedParameters(deviceIdentifier, timeSpan, startMonth, startWeek, endMonth, endWeek, utc));
            }
        }

        /// <summary>
        /// Live-log entries for identifiers missing from panelList are dropped; area and details
        /// stay nullable as received.
        /// </summary>
        public void DeviceLiveLogChanged(int deviceIdentifier, DateTime timeStamp, int uniqueId, int category, int eventId, int eventSource, int sourceId, string sourceName, int? area, long? details)
        {
            SysPanelData panel = panelList[deviceIdentifier];
            if (panel != null)
            {
                panel.DeviceBinData.UdDevice.UpdateDeviceLiveLog(null, new EventUdDeviceLiveLogChangedParameters(deviceIdentifier, timeStamp, uniqueId, category, eventId, eventSource, sourceId, sourceName, area, details));
            }
        }

        /// <summary>
        /// The raw action integer is cast to ControlViewAction before the view-state update is
        /// forwarded. Unknown identifiers are ignored.
        /// </summary>
        public void DeviceControlViewChanged(int deviceIdentifier, int deviceType, int command, int action, int step, object[] objectValue, int resultType, byte[] file)
        {
            SysPanelData panel = panelList[deviceIdentifier];

            if (panel != null)
            {
                panel.DeviceBinData.UdDevice.UpdateDeviceViewState(null, new EventUdDeviceControlViewChangedParameters(deviceIdentifier, deviceType, command, (ControlViewAction)action, step, objectValue, resultType, file));
            }
        }

        /// <summary>
        /// Counts rows in the devices table with this id. The result is true only when exactly one
        /// row matches; zero rows or several give false.
        /// </summary>
        private bool PanelExist(int panelId)
        {
            using (IDbConnection conn = appDbFactory.CreateConnection())
            using (IDbCommand command = conn.CreateCommand())
            {
                command.CommandText = $"SELECT COUNT(*) FROM $DEVICES$ WHERE ID = {panelId}";
                return (int)command.ExecuteScalar() == 1;
            }
        }

        /// <summary>
        /// In command-line online mode, writes an "OC" status file when the given panel is the
        /// command-line panel and is online. The enabling work is then passed to InvokeIfRequired.
        /// A null panel updates the main strip and nothing else.
        /// </summary>
        private void UpdateToolStripState(SysPanelData selectedPanel)
        {
            if (commandLineArgs.OnlineMode && selectedPanel?.Id != null && selectedPanel?.Id == commandLineArgs.GetPanelId(appDbFactory) && selectedPanel.IsOnline())
            {
                statusFileMaker.MakeStatusFile("OC");
            }
            Action updateItems = () =>
            {
                bool updateMainToolStrip = false;
                if (selectedPanel == null)
                {
                    // there is no panel select, either all is disable or there is some online or offline cell plugin 
                    // if selected panel is null disable all selected items
                    updateMainToolStrip = true;
                }
                else
                {
                    // selected panel should not be the most current selected panel then items in panel explorer
                    // the panel can be show in background in the log screen etc...
                    if (panelsControl.SelectedPanel != null)
                    {
                        // The main strip follows only the panel currently selected in the list.
                        // Example: passing panel 7 while panel 3 is selected leaves the main strip
                        // alone, and so does having no list selection at all.
                        updateMainToolStrip = selectedPanel.Id == panelsControl.SelectedPanel.Id;
                    }
                }

                ToolStrip strip = panelsControl.MainToolStrip;
                if (updateMainToolStrip && strip != null)
                {
                    foreach (ToolStripItem item in strip.Items)
                    {
                        EnableToolStripItem(item, selectedPanel);
                    }
                }
                // The panel's own context menu and toolbar items are refreshed whenever it has bin
                // data, even if it is not the selected panel.
                if (selectedPanel?.DeviceBinData != null)
                {
                    if (selectedPanel.DeviceBinData.ContextMenu != null)
                    {
                        foreach (ToolStripItem item in selectedPanel.DeviceBinData.ContextMenu)
                        {
                            EnableToolStripItem(item, selectedPanel);
                        }
                    }
                    if (selectedPanel.DeviceBinData.ToolBarMenu != null)
                    {
                        foreach (ToolStripItem item in selectedPanel.DeviceBinData.ToolBarMenu)
                        {
                            EnableToolStripItem(item, selectedPanel);
                        }
                    }
                }
            };

            this.InvokeIfRequired(updateItems);
        }
    }
}
