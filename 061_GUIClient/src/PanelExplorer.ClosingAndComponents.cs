/*
 * Shuts down the main window and handles its timers, toolbar and status-bar events. On closing, it
 * first makes a final restore-point backup and comparison report for the command-line panel, then
 * cancels the close while a selection dialog is open, a device operation is running, or the user
 * declines the no-site warning. It then saves the layout and device ids and pumps the message loop
 * while an async routine closes each panel, disconnects and unselects devices, unregisters from
 * live services and logs the close. In standalone mode the communication service is stopped when
 * no other GUI remains connected. Most handlers work on a copy of panelList and skip remote calls
 * once commServiceInFault is set.
 */
using System;
using System.IO;
using System.Configuration;
using System.Data;
using System.Windows.Forms;
using System.Threading;
using System.Threading.Tasks;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.Drawing;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UdPluginApi;
using UdPluginApi.Data;
using UdPluginApi.Events;
using UdPluginApi.Framework;
using UdPluginApi.Plugin;
using ZalvaRel;
using ZalvaRel.Extensions;
using RalroLin;
using RalroLin.Api;
using LicensingModels;
using ConfigurationConfig;
using ServicesManager;
using GUIClient.Api;
using GUIClient.Controls;
using GUIClient.Connections;
using GUIClient.Connections.Client;
using GUIClient.Extensions;

namespace GUIClient
{
    /// <summary>
    /// Main Application Window
    /// </summary>
    internal partial class PanelExplorer : Form, ICommunicationServiceCallback, IPanelExplorer, ISmartMessageReader
    {

        private void PanelExplorer_FormClosing(object sender, FormClosingEventArgs e)
        {
            // NOTE: Use copied data, because underline panelList is modified while closing a panel. 
            IDictionary<Int32, SysPanelData> panels = panelList.CloneMap();

            // The catch blocks only log and show messages and never set e.Cancel, so the window
            // still closes after a failure, and the finally block runs on every path, including
            // the early returns that cancel closing.
            try
            {
                // The final restore point is made only in command-line, non-read-only runs, and
                // only when the resolved panel id is among the open panels. It runs before the
                // cancel checks below, so it happens even if closing is then refused.
                if ((commandLineArgs.Enabled) && (!commandLineArgs.ReadOnlyMode))
                {   // da uzmem panel Id
                    int? panelId = commandLineArgs.GetPanelId(appDbFactory);

                    if ((panelId.HasValue) && (panels.ContainsKey(panelId.Value)))
                    {
                        // da go mahnam prozorecot kako ne bi se vidi dodavanje na restore point
                        this.WindowState = FormWindowState.Minimized;
                        this.ShowInTaskbar = false;

                        // The wait dialog stays up through the backup and the report, and the
                        // logged event carries the panel's id and name from the copy.
                        waitDlg.Start(Properties.Resources.RPFinalCreate);
                        log.Add(new LogEvent(983121, Program.ApplicationPlugin, UdLogSeverity.Information, Properties.Resources.RPFinalCreate)
                        {
                            ObjectIndex = panelId.Value,
                            ObjectName = panels[panelId.Value].Name
                        });

                        // ReadPanelCode returns an empty string for a missing row, a null column
                        // or a read error. In each of those cases the backup name uses
                        // commandLineArgs.PanelCode instead.
                        string panelCode = ReadPanelCode(panelId.Value);
                        BackupDevice(panelId.Value, String.Format(Properties.Resources.FinalBackup, String.IsNullOrEmpty(panelCode)?commandLineArgs.PanelCode:panelCode), UdRestoreType.Auto);

                        // The value is copied into a plain int so the authorization lambda
                        // captures that int rather than the nullable variable.
                        int panelId1 = panelId.Value;
                        IUdContext ctx = contextFactory.Standard(
                            panelId.Value,   // to what device request will be sent?
                            x => IsAuthorizedInDevice(panelId1, x), // function that returns if device is logged
                            authorizationManager.GetUserName() // who is logged in service?
                        );

                        waitDlg.SetMessage(Properties.Resources.ComparisonReport);
                        // The comparison report is built with a context bound to this panel and
                        // the signed-in user, and it is prepared for the current session
                        // identifier.
                        var comparisonReport = new RestorePointComparisonReport(appDbFactory, ctx);
                        comparisonReport.PrepareReports(appSession.SessionIdentifier);
                        waitDlg.Stop();
                    }
                }// Enabled && !ReadOnlyMode

                // Closing is refused while the panel-selection dialog is active. Setting e.Cancel
                // and returning still runs the finally block, where the e.Cancel check keeps the
                // session open.
                if (selectPanelsActive != null)
                {
                    e.Cancel = true;
                    return;
                }

                foreach (var panel in panels)
                {
                    // A single panel with an in-progress asynchronous operation is enough to block
                    // closing, and the user is told why.
                    if (panel.Value.AsyncState == UdAsyncState.InProgress)
                    {
                        // don't allow exit if any device is reconfigured within validation mode
                        MessageBox.Show(Properties.Resources.OperationInProgress);

                        e.Cancel = true;
                        return;
                    }
                }

                Configuration dotsConfig = ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None);

                // The ids of all panels open at close are copied into user settings in the
                // dictionary's key order.
                userSettings.DeviceIds = new int[panels.Keys.Count];
                panels.Keys.CopyTo(userSettings.DeviceIds, 0);

                bool anyWithoutSite = false;
                // Users with access to all panels skip the site check. For everyone else, the
                // first panel without a site stops the scan and triggers a Yes/No warning whose
                // default button is No, and answering No cancels the close.
                if (!authorizationManager.AllPanelAccess)
                {
                    foreach (KeyValuePair<int, SysPanelData> pair in panels)
                    {
                        if (pair.Value.Site == null)
                        {
                            anyWithoutSite = true;
                            break;
                        }
                    }
                }
                if (anyWithoutSite && MessageBox.Show(this, Properties.Resources.NoSiteAssigned, Properties.Resources.WarningTitle, MessageBoxButtons.YesNo, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button2) == DialogResult.No)
                {
                    e.Cancel = true;
                    return;
                }                

                try
                {
                    // The docking layout goes to panelsLocation.xml in the settings folder. Only
                    // an IOException is absorbed here; any other failure falls through to the
                    // general catch below.
                    dockingManager.SaveConfigToFile(Path.Combine(environmentInfo.SettingsLocation, "panelsLocation.xml"));
                }
                catch (IOException ex)
                {
                    if (failureLog.LogOn)
                    {
                        failureLog.Write(string.Format("GUIClient.PanelExplorer.PanelExplorer_FormClosing( {0}, {1} ) FAILED. IOException: {2}", sender, e, ex));
                    }

                    // NOTE: It is not daramatical
                    // I don't show this point hard too to user
                }

                // This handler is synchronous, so it cannot await. Application.DoEvents keeps the
                // UI thread pumping, which lets the async routine's continuations, which return to
                // this thread, run; a plain Wait would block the thread they need. A faulted or
                // canceled task only ends the loop, and its exception is not rethrown here.
                Task closingTask = PanelExplorer_FormClosingAsync(panels);
                while (!closingTask.IsCompleted && !closingTask.IsCanceled && !closingTask.IsFaulted)
                {
                    Application.DoEvents();
                }
            }
            catch (CommunicationException ex)
            {
                // The service error is shown only while the service is not yet flagged as faulted,
                // so one outage does not produce repeated messages.
                if (!commServiceInFault)
                {
                    if (failureLog.LogOn)
                    {
                        failureLog.Write(string.Format("GUIClient.PanelExplorer.PanelExplorer_FormClosing( {0}, {1} ) FAILED. CommunicationException: {2}", sender, e, ex));
                    }

                    MessageBox.Show(this, Properties.Resources.CommServiceNotFound, Properties.Resources.ErrorTitle, MessageBoxButtons.OK, MessageBoxIcon.Error);
                }                    
            }
            catch (Exception ex)
            {
                if (failureLog.LogOn)
                {
                    failureLog.Write(string.Format("GUIClient.PanelExplorer.PanelExplorer_FormClosing( {0}, {1} ) FAILED. Exception: {2}", sender, e, ex));
                }

                MessageBox.Show(ex.Message);
            }
            finally
            {
                // NOTE: Store before disconnection
                if (environmentInfo.IsStandalone && userSettings.Modified)
                {
                    var loc = settingsLocations.Service;

                    serviceSettings.Store();
                }

                // NOTE: Stop Winch and NetMaster only if UDE - GUI is started as standAlone exe
                //       If it is MOS, only commServiceFactory needs to be stopped
                if (environmentInfo.IsStandalone)
                {
                    // The loop waits the same way as above. The service is stopped only when the
                    // check finished normally and reported no connected GUIs; a faulted or
                    // canceled check leaves it running.
                    Task<bool> noClientsTask = PanelExplorer_NoClientsConnectedToService();
                    while (!noClientsTask.IsCompleted && !noClientsTask.IsCanceled && !noClientsTask.IsFaulted)
                    {
                        Application.DoEvents();
                    }

                    if (noClientsTask.IsCompleted && !noClientsTask.IsFaulted && !noClientsTask.IsCanceled && noClientsTask.Result)
                    {
                        // NOTE: Stop CommunicationService if there are no other connected GUIs
                        commServiceFactory.Stop();
                    }
                }

                // Session end and device cleanup happen only when no step canceled the close, so a
                // refused close keeps the session usable.
                if (!e.Cancel)
                {
                    appSession.End();
                    ConnectedDevices.Done();
                }
            }
        }
        /// <summary>
        /// Mutable holder for a device's connection settings: its identifier, a use-default flag,
        /// the connection Uri and the service identifier.
        /// </summary>
        internal class DeviceConnectParams
        {
            internal int DeviceIdentifier { get; set; }

            internal bool UseDefault { get; set; }

            internal Uri ConnectionString { get; set; }

            internal int ServiceIdentifier { get; set; }

            public DeviceConnectParams()
            {
            }

            public DeviceConnectParams(int deviceIdentifier, bool useDefault, Uri connectionString, int serviceIdentifier)
            {
                this.DeviceIdentifier = deviceIdentifier;
                this.UseDefault = useDefault;
                this.ConnectionString = connectionString;
                this.ServiceIdentifier = serviceIdentifier;
            }
        }
        /// <summary>
        /// Returns true when the count of GUIs connected to the start service is zero. When the
        /// service is already flagged as faulted, the count stays 0 with no query, so the caller
        /// treats a faulted service as having no clients.
        /// </summary>
        private async Task<bool> PanelExplorer_NoClientsConnectedToService()
        {
            Int32 result = 0;
            
            if (!commServiceInFault)
                result = await serviceManager.NumOfGUIConncted(startServiceId);
            
            return (result == 0);
        }

        /// <summary>
        /// Works through the copy passed in, one panel at a time. For each panel it closes it and
        /// releases its lock locally, then makes the remote calls. Each remote call has its own
        /// try, so a CommunicationException on one panel does not stop the rest. Unregistering from
        /// services and the activity record come only after every panel is handled.
        /// </summary>
        private async Task PanelExplorer_FormClosingAsync(IDictionary<Int32, SysPanelData> panelList)
        {
            new Dbg();

            foreach (KeyValuePair<int, SysPanelData> item in panelList)
            {
                item.Value.Close();
                deviceLocker.ReleaseDevice(item.Key);
                try
                {
                    // Disconnection is attempted only for online panels and only while the service
                    // is not flagged as faulted.
                    if ((!commServiceInFault) && (item.Value.IsOnline()))
                        await DisconnectDeviceAsync(item.Key, false);
                }
                catch (CommunicationException e)
                {
                    if (!commServiceInFault)
                    {
                        if (failureLog.LogOn)
                        {
                            failureLog.Write(string.Format("GUIClient.PanelExplorer.PanelExplorer_FormClosingAsync() FAILED. CommunicationException: {0}", e));
                        }

                        MessageBox.Show(this, Properties.Resources.CommServiceNotFound, Properties.Resources.ErrorTitle, MessageBoxButtons.OK, MessageBoxIcon.Error);
                    }                    
                }

                #region ADD Change of workspace
                try
                {
                    // Unselection runs whether or not the disconnect above succeeded.
                    await UnselectDeviceForAllServicesAsync(item.Key);
                }
                catch (CommunicationException e)
                {
                    if (!commServiceInFault)
                    {
                        if (failureLog.LogOn)
                        {
                            failureLog.Write(string.Format("GUIClient.PanelExplorer.PanelExplorer_FormClosingAsync() FAILED. CommunicationException: {0}", e));
                        }

                        MessageBox.Show(this, Properties.Resources.CommServiceNotFound, Properties.Resources.ErrorTitle, MessageBoxButtons.OK, MessageBoxIcon.Error);
                    }
                }
                #endregion
            }

            if (!commServiceInFault)
            {
                // Only services reported alive are unregistered, awaited in sequence.
                foreach (ICommunicationServiceClientData svc in serviceManager)
                {
                    if (svc.Alive)
                    {
                        await ClientUnregisterAsync(svc);
                    }
                }
            }

            String userName = authorizationManager.GetUserName();
            if (!String.IsNullOrEmpty(userName))
            {
                // NOTE: Connection can be closed or this operation can just wait until it is closed timeout time.
                // It does not matter because for validation purposes this event is not crucial 
                activityLogger.StoreEvent(new ActivityEvent(
                    userName,
                    Environment.MachineName,
                    (Int32)ActivityType.FromApplicationClose
                ));
            }

        }

        /// <summary>
        /// The selected tab is null when no tabs remain, and then the panel toolbar is emptied.
        /// Every tab's Tag must hold a boxed Int32 panel id, because the cast below throws for
        /// anything else.
        /// </summary>
        private void tabControl1_SelectedIndexChanged(object sender, EventArgs e)
        {
            // NOTE: For eliminate some strane problem (when second panel of cluster is disconnect from it's service)
            if (this.tabControl1.SelectedTab == null)
            {
                this.openPanelToolStrip.Items.Clear();
                return;
            }

            Int32 panelId = (Int32)this.tabControl1.SelectedTab.Tag;
            UpdatePanelToolStrip(panelId);
            panelsControl.SelectPanel(panelId);
        }


        private void UpdatePanelToolStrip(Int32 panelId)
        {
            // A null entry for the id leaves the toolbar as it is.
            SysPanelData panelData = panelList[panelId];
            if (panelData != null)
                SelectToolBarMenu(panelData.DeviceBinData.ToolBarMenu);
        }


        /// <summary>
        /// Iterates a copy because SetCommunicationService may change panelList. Each panel on the
        /// old service has its progress finished, its async state reset and its state set to Error,
        /// and is then moved to newServiceId. The moves are awaited one after another.
        /// </summary>
        private async Task CleanUpPanelList(Int32 serviceId, Int32 newServiceId)
        {
            foreach (SysPanelData panel in panelList.CloneMap().Values)
            {
                if (panel.CommServiceId == serviceId)
                {
                    panel.Progress.Finish();
                    panel.AsyncState = UdAsyncState.None;
                    panel.DeviceState = UdDeviceState.Error;

                    await SetCommunicationService(panel.Id.Value, newServiceId);
                }
            }
        }

        /// <summary>
        /// Asks each panel's plugin, through a fixed task id, for a related device id, passing the
        /// panel id as JSON. For example, panel 7 is sent as "7", a reply "12" adds 7→12, and an
        /// empty reply adds nothing. A plugin exception is swallowed, which drops only that panel.
        /// Names are fetched once per distinct related id, and the UI update is marshalled with
        /// InvokeIfRequired so this can run off the UI thread.
        /// </summary>
        private void UpdatePanelGroups(IDictionary<Int32, SysPanelData> panels)
        {
            // NOTE:
            // Not all GUIS can have support for GGT
            Guid findKeyCorrectionTask = new Guid("80675B3A-A335-4912-9E44-C4B6BCEECEE3");

            Dictionary<int, int> memberMapping = new Dictionary<int, int>();
            foreach (KeyValuePair<int, SysPanelData> pair in panels)
            {
                try
                {
                    string result = udQuery.Run(pair.Value.PluginData.PluginType, findKeyCorrectionTask, Newtonsoft.Json.JsonConvert.SerializeObject(pair.Key));
                    if (!string.IsNullOrEmpty(result))
                    {
                        int id = Newtonsoft.Json.JsonConvert.DeserializeObject<int>(result);
                        memberMapping.Add(pair.Key, id);
                    }
                }
                catch (Exception)
                {
                    // do nothing
                    // sometimes plugin fails and both file opening and generator build is broken
                }
            }

            IDictionary<int, string> groupNames = SysPanelData.GetDeviceNames(appDbFactory, memberMapping.Values.Distinct());

            this.InvokeIfRequired(delegate
            {
                panelsControl.UpdateGroups(groupNames, memberMapping);
            });
        }
 
        /// <summary>
        /// Malo status za sostojbata na na panelite da se izvrsuva samo vo vreme ogranicen interval
        /// </summary>
        private  void panelProgressTimer_Tick(object sender, EventArgs e)
        {
            // The tick only starts progressTimerService; no panel data is read here.
            progressTimerService.Start();
        }
        /// <summary>
        /// Returns without touching the UI once the progress timer is disabled, for example after
        /// FormClosed. Otherwise each panel's account code, progress or state is pushed to the list
        /// control, and a missing code is shown as null.
        /// </summary>
        private void panelProgressTimer_Complete(IDictionary<Int32, SysPanelData> panels, IDictionary<Int32, String> codes)
        {
            if (!panelProgressTimer.Enabled)
                return;
            
            foreach (var panelPair in panels)
            {
                SysPanelData panel = panelPair.Value;

                DeviceBin binData = panel.DeviceBinData;
                Boolean isActive = panel.IsActive;
                UdDeviceState state = panel.DeviceState;

                // In command-line online mode, the "OEP" status file is written whenever the
                // command-line panel is online with no async operation. This is checked on every
                // completion for every panel, so the file can be written repeatedly.
                if (commandLineArgs.Enabled == true && commandLineArgs.OnlineMode == true)
                {
                    int? panelId = commandLineArgs.GetPanelId(appDbFactory);
                    if ((panelId.HasValue) && (state == UdDeviceState.Online) && (panel.Id == panelId) && (panel.AsyncState == UdAsyncState.None))
                    {
                        statusFileMaker.MakeStatusFile("OEP", null);
                    }
                }

                String code;
                panelsControl.UpdatePanelAccountCodeInListView(panelPair.Key, codes.TryGetValue(panelPair.Key, out code) ? code : null);

                // Active panels show progress with the device name; inactive ones show their
                // device state and async state.
                if (isActive)
                {
                    IUdDeviceEvents udDevice = panel.DeviceBinData.UdDevice;

                    panelsControl.UpdatePanelListItemProgress(
                        panelPair.Key, 
                        udDevice.Name, 
                        panel.Progress.Progress
                        );
                }
                else
                {
                    panelsControl.UpdatePanelListItemState(panelPair.Key, state, panelPair.Value.AsyncState);
                }
            }
        }

        /// <summary>
        /// Disables all three timers so no tick runs against a closed form. Setting
        /// commServiceInFault makes the flag-guarded branches in this class skip remote calls and
        /// suppress service error messages from then on.
        /// </summary>
        private void PanelExplorer_FormClosed(object sender, FormClosedEventArgs e)
        {
            timerStatus.Enabled = false;
            panelProgressTimer.Enabled = false;
            logTimer.Enabled = false;

            if (!commServiceInFault)
                commServiceInFault = true;
        }

        // NOTE: View -> WorkingPanels
        private void toolStripButton1_Click(object sender, EventArgs e)
        {
            // Brings the working-panels content forward, using the localized Panel resource as its
            // key.
            dockingManager.ShowContent(dockingManager.Contents[Properties.Resources.Panel]);
        }

        // NOTE: View -> Application Log
        private void toolStripButton1_Click_1(object sender, EventArgs e)
        {
            // Brings the application-log content forward, using the localized AppLog resource as
            // its key.
            dockingManager.ShowContent(dockingManager.Contents[Properties.Resources.AppLog]);
        }

        private void errorEventStatus_Click(object sender, EventArgs e)
        {
            // Opens the log, selects its first item, clears the unread-error flag and shows the
            // last error.
            dockingManager.ShowContent(dockingManager.Contents[Properties.Resources.AppLog]);
            appLogControl.SelectFirstItem();
            LogUnReadEvent = false;
            appLogControl.ShowLastError();
        }

        /// <summary>
        /// The tooltip is rebuilt on every hover, so it always shows the current last error.
        /// </summary>
        private void errorEventStatus_MouseEnter(object sender, EventArgs e)
        {
            (sender as ToolStripStatusLabel).ToolTipText = appLogControl.GetLastErrorMessage();
        }

        private void logTimer_Tick(object sender, EventArgs e)
        {
            try
            {
                // The log refresh runs on a thread-pool thread so the UI tick does not block on
                // it, and its errors are only logged.
                ThreadPool.QueueUserWorkItem(delegate(object _)
                {
                    try
                    {
                        appLog.UpdateEventList();
                    }
                    catch (Exception ex)
                    {
                        if (failureLog.LogOn)
                        {
                            failureLog.Write(string.Format("GUIClient.PanelExplorer.logTimer_Tick 1 ERROR {0}", ex));
                        }
                    }
                });

                // Each log tick also starts the release-devices check.
                releaseDevicesCheckTimerService.Start();
            }
            catch (Exception ex)
            {
                // A failure in scheduling is treated as fatal. Disabling the timer first stops
                // further ticks, then the error is reported, the user is told, and the application
                // exits.
                logTimer.Enabled = false;
                Error(ex);
                if (failureLog.LogOn)
                {
                    failureLog.Write(string.Format("GUIClient.PanelExplorer.logTimer_Tick( {0}, {1} ) FAILED. Exception: {2}", sender, e, ex));
                }

                MessageBox.Show(ex.Message + "\n" + Properties.Resources.AppTermination, "", MessageBoxButtons.OK, MessageBoxIcon.Error);
                Application.Exit();
            }
        }

        private void ReleaseDevices(IEnumerable<Int32> panelsToRelease)
        {
            new Dbg();

            // Does nothing once logTimer is disabled, which happens after FormClosed or after a
            // fatal tick error.
            if (!logTimer.Enabled)
                return;

            bool anyPanelRemoved = false;
            foreach (Int32 id in panelsToRelease)
            {
                // The flag becomes true as soon as the sequence yields any id, so an empty
                // sequence skips the refresh below.
                anyPanelRemoved = true;

                // Close tab Of panel
                CloseDevice(id);

                // release lock
                deviceLocker.ReleaseDevice(id);

                // Da go prekine TCP-konekcijata za bazata (ako e aktivna)
                // za panelot sto bi navleguvale promeni u/ili podatoci
                ClientConnections.Abort(id);

                // For each id the steps run in order: close the tab, drop the lock, abort the
                // database connections, then unselect the device on the services. The catches here
                // keep one failing id from stopping the rest.
                try
                {
                    // NOTE: If service is not connected then AssignedClient = NULL ref, not commServiceFactory.ClientId
                    UnselectDeviceForAllServicesAsync(id);
                }
                catch (CommunicationException e)
                {
                    if (!commServiceInFault)
                    {
                        if (failureLog.LogOn)
                        {
                            failureLog.Write(string.Format("GUIClient.PanelExplorer.ReleaseDevicesCheck() FAILED. CommunicationException: {0}", e));
                        }

                        MessageBox.Show(this, Properties.Resources.CommServiceNotFound, Properties.Resources.ErrorTitle, MessageBoxButtons.OK, MessageBoxIcon.Error);
                    }                  
                }
                catch (Exception e)
                {
                    if (failureLog.LogOn)
                    {
                        failureLog.Write(string.Format("GUIClient.PanelExplorer.ReleaseDevicesCheck() FAILED. Exception: {0}", e));
                    }

                    MessageBox.Show(e.Message);
                }
            }
            
            // The list is refreshed from a new copy of panelList, and all tab pages are cleared,
            // not only those of the released ids.
            if (anyPanelRemoved)
            {
                // Refresh Panel list
                panelsControl.FillPanelListControl(panelList.CloneMap(), 0);

                // Remove tabs of panels
                tabControl1.TabPages.Clear();
            }
        }

        #region IPanelExplorer Members

        /// <summary>
        /// The loaded settings are cast directly, so a plugin returning another type throws
        /// InvalidCastException.
        /// </summary>
        public IPluginSettingsData GetPluginSettings(Int32 DeviceId)
        {
            return (IPluginSettingsData)GetPlugin(DeviceId).LoadPluginSettings();
        }

        #endregion

        #region PanelCode

        /// <summary>
        /// The database is queried with a parameter, and a null or DBNull value returns an empty
        /// string. Every exception is logged and also returns an empty string, so callers cannot
        /// tell a missing code from a read failure.
        /// </summary>
        private string ReadPanelCode(int deviceId)
        {
            try
            {
                using (IDbConnection conn = appDbFactory.CreateConnection())
                using (IDbCommand cmd = conn.CreateCommand())
                {
                    cmd.CommandText = "SELECT [PANEL_CODE] FROM [SYS_PANEL_CODE] WHERE [PANEL_ID] = @ID";
                    cmd.AddParameter("@ID", DbType.Int32).Value = deviceId;

                    #region Return panel code

                    Object code = cmd.ExecuteScalar();
                    if ((code == null) || (code == DBNull.Value))
                        return String.Empty;

                    return code.ToString();

                    #endregion
                }
            }
            catch (Exception ex)
            {
                if (failureLog.LogOn)
                {
                    failureLog.Write(string.Format("GUIClient.PanelExplorer.ReadPanelCode( {0} ) FAILED. Exception: {1}", deviceId, ex));
                }

                return String.Empty; // do not disturb
            }
        }

        #endregion

        /// <summary>
        /// The event arguments are ignored. Every change reloads all panels from the database into
        /// a copy and redraws the whole list.
        /// </summary>
        private void OnDeviceChanged(Object sender, EventUdDeviceIdParameters args)
        {
            IDictionary<Int32, SysPanelData> panels = panelList.CloneMap();
            SysPanelData.RefreshPanelData(appDbFactory, panels);

            panelsControl.FillPanelListControl(panels, 0);
        }

        private void toolStripButton2_Click(object sender, EventArgs e)
        {
            // Brings the scheduler content forward, using a fixed "TaskScheduler" key rather than
            // a resource.
            dockingManager.ShowContent(dockingManager.Contents["TaskScheduler"]);
        }

        private void tsChangePas_Click(object sender, EventArgs e)
        {
            // The password dialog is offered only when a user id is known, and the form repaints
            // only when the change succeeds.
            Int32? loggedUser = authorizationManager.UserIdentifier;
            if ((loggedUser.HasValue) && (authorizationManager.ChangePassword(loggedUser, false)))
            {
                this.Refresh();
            }
        }

        protected override void Dispose( bool disposing )
        {
            // Disposes the designer container, which owns the timers, image list, tooltip and
            // context menu created in InitializeComponent.
            if( disposing && (components != null) )
            {
                components.Dispose();
            }
            base.Dispose( disposing );
        }

        #region Windows Form Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(PanelExplorer));
            this.appMainToolStrip = new System.Windows.Forms.ToolStrip();
            this.toolStripLabel2 = new System.Windows.Forms.ToolStripLabel();
            this.workingPanelsBtn = new System.Windows.Forms.ToolStripButton();
            this.toolStripButton1 = new System.Windows.Forms.ToolStripButton();
            this.tsChangePas = new System.Windows.Forms.ToolStripButton();
            this.statusStrip1 = new System.Windows.Forms.StatusStrip();
            this.toolStripStatusLabel1 = new System.Windows.Forms.ToolStripStatusLabel();
            this.toolStripStatusUnassignedDevice = new System.Windows.Forms.ToolStripStatusLabel();
            this.errorEventStatus = new System.Windows.Forms.ToolStripStatusLabel();
            this.splitContainer1 = new System.Windows.Forms.SplitContainer();
            this.splitContainer2 = new System.Windows.Forms.SplitContainer();
            this.tabControl1 = new GUIClient.TabControlEx();
            this.openPanelToolStrip = new System.Windows.Forms.ToolStrip();
            this.imageList1 = new System.Windows.Forms.ImageList(this.components);
            this.TreeNoSelection = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.addDBToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.panelProgressTimer = new System.Windows.Forms.Timer(this.components);
            this.timerStatus = new System.Windows.Forms.Timer(this.components);
            this.helpProvider1 = new System.Windows.Forms.HelpProvider();
            this.toolTip1 = new System.Windows.Forms.ToolTip(this.components);
            this.logTimer = new System.Windows.Forms.Timer(this.components);
            this.appMainToolStrip.SuspendLayout();
            this.statusStrip1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer1)).BeginInit();
            this.splitContainer1.Panel1.SuspendLayout();
            this.splitContainer1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer2)).BeginInit();
            this.splitContainer2.Panel2.SuspendLayout();
            this.splitContainer2.SuspendLayout();
            this.TreeNoSelection.SuspendLayout();
            this.SuspendLayout();
            // 
            // appMainToolStrip
            // 
            this.appMainToolStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripLabel2,
            this.workingPanelsBtn,
            this.toolStripButton1,
            this.tsChangePas});
            resources.ApplyResources(this.appMainToolStrip, "appMainToolStrip");
            this.appMainToolStrip.Name = "appMainToolStrip";
            this.helpProvider1.SetShowHelp(this.appMainToolStrip, ((bool)(resources.GetObject("appMainToolStrip.ShowHelp"))));
            // 
            // toolStripLabel2
            // 
            this.toolStripLabel2.Name = "toolStripLabel2";
            resources.ApplyResources(this.toolStripLabel2, "toolStripLabel2");
            // 
            // workingPanelsBtn
            // 
            this.workingPanelsBtn.Image = global::GUIClient.Properties.Resources.panelSet;
            resources.ApplyResources(this.workingPanelsBtn, "workingPanelsBtn");
            this.workingPanelsBtn.Name = "workingPanelsBtn";
            this.workingPanelsBtn.Click += new System.EventHandler(this.toolStripButton1_Click);
            // 
            // toolStripButton1
            // 
            this.toolStripButton1.Image = global::GUIClient.Properties.Resources.ApplicationLog;
            resources.ApplyResources(this.toolStripButton1, "toolStripButton1");
            this.toolStripButton1.Name = "toolStripButton1";
            this.toolStripButton1.Click += new System.EventHandler(this.toolStripButton1_Click_1);
            // 
            // tsChangePas
            // 
            this.tsChangePas.Image = global::GUIClient.Properties.Resources.PasswordImage;
            resources.ApplyResources(this.tsChangePas, "tsChangePas");
            this.tsChangePas.Name = "tsChangePas";
            this.tsChangePas.Click += new System.EventHandler(this.tsChangePas_Click);
            // 
            // statusStrip1
            // 
            this.statusStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripStatusLabel1,
            this.toolStripStatusUnassignedDevice,
            this.errorEventStatus});
            resources.ApplyResources(this.statusStrip1, "statusStrip1");
            this.statusStrip1.Name = "statusStrip1";
            this.helpProvider1.SetShowHelp(this.statusStrip1, ((bool)(resources.GetObject("statusStrip1.ShowHelp"))));
            this.statusStrip1.ShowItemToolTips = true;
            // 
            // toolStripStatusLabel1
            // 
            this.toolStripStatusLabel1.Name = "toolStripStatusLabel1";
            resources.ApplyResources(this.toolStripStatusLabel1, "toolStripStatusLabel1");
            // 
            // toolStripStatusUnassignedDevice
            // 
            this.toolStripStatusUnassignedDevice.AutoToolTip = true;
            this.toolStripStatusUnassignedDevice.Name = "toolStripStatusUnassignedDevice";
            resources.ApplyResources(this.toolStripStatusUnassignedDevice, "toolStripStatusUnassignedDevice");
            // 
            // errorEventStatus
            // 
            this.errorEventStatus.Name = "errorEventStatus";
            resources.ApplyResources(this.errorEventStatus, "errorEventStatus");
            this.errorEventStatus.Click += new System.EventHandler(this.errorEventStatus_Click);
            this.errorEventStatus.MouseEnter += new System.EventHandler(this.errorEventStatus_MouseEnter);
            // 
            // splitContainer1
            // 
            resources.ApplyResources(this.splitContainer1, "splitContainer1");
            this.splitContainer1.Name = "splitContainer1";
            // 
            // splitContainer1.Panel1
            // 
            this.splitContainer1.Panel1.Controls.Add(this.splitContainer2);
            this.helpProvider1.SetShowHelp(this.splitContainer1.Panel1, ((bool)(resources.GetObject("splitContainer1.Panel1.ShowHelp"))));
            this.helpProvider1.SetShowHelp(this.splitContainer1.Panel2, ((bool)(resources.GetObject("splitContainer1.Panel2.ShowHelp"))));
            this.splitContainer1.Panel2Collapsed = true;
            this.helpProvider1.SetShowHelp(this.splitContainer1, ((bool)(resources.GetObject("splitContainer1.ShowHelp"))));
            // 
            // splitContainer2
            // 
            resources.ApplyResources(this.splitContainer2, "splitContainer2");
            this.splitContainer2.Name = "splitContainer2";
            // 
            // splitContainer2.Panel1
            // 
            this.helpProvider1.SetShowHelp(this.splitContainer2.Panel1, ((bool)(resources.GetObject("splitContainer2.Panel1.ShowHelp"))));
            this.splitContainer2.Panel1Collapsed = true;
            // 
            // splitContainer2.Panel2
            // 
            this.splitContainer2.Panel2.Controls.Add(this.tabControl1);
            this.splitContainer2.Panel2.Controls.Add(this.openPanelToolStrip);
            this.helpProvider1.SetShowHelp(this.splitContainer2.Panel2, ((bool)(resources.GetObject("splitContainer2.Panel2.ShowHelp"))));
            this.helpProvider1.SetShowHelp(this.splitContainer2, ((bool)(resources.GetObject("splitContainer2.ShowHelp"))));
            // 
            // tabControl1
            // 
            resources.ApplyResources(this.tabControl1, "tabControl1");
            this.tabControl1.DrawMode = System.Windows.Forms.TabDrawMode.OwnerDrawFixed;
            this.tabControl1.Name = "tabControl1";
            this.tabControl1.SelectedIndex = 0;
            this.helpProvider1.SetShowHelp(this.tabControl1, ((bool)(resources.GetObject("tabControl1.ShowHelp"))));
            this.tabControl1.SizeMode = System.Windows.Forms.TabSizeMode.Fixed;
            this.tabControl1.Tag = "";
            this.tabControl1.SelectedIndexChanged += new System.EventHandler(this.tabControl1_SelectedIndexChanged);
            // 
            // openPanelToolStrip
            // 
            resources.ApplyResources(this.openPanelToolStrip, "openPanelToolStrip");
            this.openPanelToolStrip.Name = "openPanelToolStrip";
            this.helpProvider1.SetShowHelp(this.openPanelToolStrip, ((bool)(resources.GetObject("openPanelToolStrip.ShowHelp"))));
            // 
            // imageList1
            // 
            this.imageList1.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageList1.ImageStream")));
            this.imageList1.TransparentColor = System.Drawing.Color.Transparent;
            this.imageList1.Images.SetKeyName(0, "ok.ico");
            this.imageList1.Images.SetKeyName(1, "marker.ico");
            this.imageList1.Images.SetKeyName(2, "redbull.gif");
            this.imageList1.Images.SetKeyName(3, "sync.gif");
            this.imageList1.Images.SetKeyName(4, "panel.gif");
            this.imageList1.Images.SetKeyName(5, "panelSet.png");
            this.imageList1.Images.SetKeyName(6, "ApplicationLog.png");
            this.imageList1.Images.SetKeyName(7, "yellowbull.gif");
            this.imageList1.Images.SetKeyName(8, "SchedulerImage.png");
            // 
            // TreeNoSelection
            // 
            this.TreeNoSelection.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.addDBToolStripMenuItem});
            this.TreeNoSelection.Name = "TreeNoSelection";
            this.helpProvider1.SetShowHelp(this.TreeNoSelection, ((bool)(resources.GetObject("TreeNoSelection.ShowHelp"))));
            resources.ApplyResources(this.TreeNoSelection, "TreeNoSelection");
            // 
            // addDBToolStripMenuItem
            // 
            this.addDBToolStripMenuItem.Name = "addDBToolStripMenuItem";
            resources.ApplyResources(this.addDBToolStripMenuItem, "addDBToolStripMenuItem");
            // 
            // panelProgressTimer
            // 
            this.panelProgressTimer.Interval = 1000;
            this.panelProgressTimer.Tick += new System.EventHandler(this.panelProgressTimer_Tick);
            // 
            // logTimer
            // 
            this.logTimer.Interval = 2000;
            this.logTimer.Tick += new System.EventHandler(this.logTimer_Tick);
            // 
            // PanelExplorer
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.splitContainer1);
            this.Controls.Add(this.statusStrip1);
            this.Controls.Add(this.appMainToolStrip);
            this.helpProvider1.SetHelpKeyword(this, resources.GetString("$this.HelpKeyword"));
            this.helpProvider1.SetHelpNavigator(this, ((System.Windows.Forms.HelpNavigator)(resources.GetObject("$this.HelpNavigator"))));
            this.Name = "PanelExplorer";
            this.helpProvider1.SetShowHelp(this, ((bool)(resources.GetObject("$this.ShowHelp"))));
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.PanelExplorer_FormClosing);
            this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.PanelExplorer_FormClosed);
            this.Load += new System.EventHandler(this.PanelExplorer_Load);
            this.appMainToolStrip.ResumeLayout(false);
            this.appMainToolStrip.PerformLayout();
            this.statusStrip1.ResumeLayout(false);
            this.statusStrip1.PerformLayout();
            this.splitContainer1.Panel1.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer1)).EndInit();
            this.splitContainer1.ResumeLayout(false);
            this.splitContainer2.Panel2.ResumeLayout(false);
            this.splitContainer2.Panel2.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer2)).EndInit();
            this.splitContainer2.ResumeLayout(false);
            this.TreeNoSelection.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion
        /// <summary>
        /// Static map from each device command to the permission it needs, shared by all instances.
        /// Commands that are not listed have no entry, so a lookup must handle a missing key.
        /// </summary>
        private static readonly IDictionary<DeviceCommandType, UdPermissionType> accessRights =
            new Dictionary<DeviceCommandType, UdPermissionType>
            {
                { DeviceCommandType.EditPanelConfigurationDataAccess, UdPermissionType.BrowseDevice },
                { DeviceCommandType.ExportPanelAccess, UdPermissionType.DeviceReconfigureAllow },
                { DeviceCommandType.BrowsePanelDataAccess, UdPermissionType.BrowseData },
                { DeviceCommandType.PanelCreateAccess, UdPermissionType.DeviceCreateAllow },
                { DeviceCommandType.PanelRemoveAccess, UdPermissionType.DeviceRemoveAllow },
                { DeviceCommandType.PanelConnectAccess, UdPermissionType.DeviceConnectAllow },
                { DeviceCommandType.RunSchedulerAccess, UdPermissionType.RunScheduler }
            };

    }
}
