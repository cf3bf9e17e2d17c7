/*
 * Main monitoring window that shows communication services, the devices they serve and a
 * filterable event log, and receives service callbacks as an ICommunicationClient. The callback
 * attribute disables the synchronization context and allows concurrent calls, so callbacks and
 * timer work arrive off the UI thread and view changes are marshalled with InvokeIfRequired. The
 * constructor wires logs, the view and the service manager in that order. A one-shot threading
 * timer then re-arms itself to refresh services, while the UI logTimer pulls log updates and polls
 * the panel list. Closing asks for confirmation, unregisters from the services and stores an
 * activity event.
 */
using System;
using System.Linq;
using System.Text;
using System.Threading;
using System.Net;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using System.ServiceModel;
using System.Diagnostics;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;

using UdPluginApi.Framework;
using ZalvaRel.Settings;

using RalroLin.Api;
using RalroLin.Connection.Data;
using RalroLin.Contract.CommunicationManager;

using UdPluginApi;
using UdPluginApi.Utilities.Dbg;
using UdPluginApi.Utilities;

using ZalvaRel;
using ZalvaRel.Extensions;

using ConfigurationConfig.Api;

using ClientConnectionData = RalroLin.Connection.Data.ClientConnectionData;
using ServiceDeviceInfo = RalroLin.Contract.CommunicationManager.ServiceDeviceInfo;
using ICommunicationService = RalroLin.Contract.CommunicationManager.ICommunicationService;
using ICommunicationServiceClientData = ServicesManager.ICommunicationServiceClientData;
using StatusEventArgs = ServicesManager.StatusEventArgs;
using ServiceStatus = ServicesManager.ServiceStatus;

namespace CommunicationMonitor
{
    [CallbackBehavior(ConcurrencyMode = ConcurrencyMode.Multiple, UseSynchronizationContext = false)]
    internal partial class MainForm : Form, ICommunicationClient
    {
        /// <summary>
        /// Maps a device identifier to its panel entry. It is replaced wholesale from
        /// panelListProbe on logTimer ticks and read by RefreshPanelItem and RefreshPanels.
        /// </summary>
        private IDictionary<int, IOwnerPanel> panelList = new Dictionary<int, IOwnerPanel>();
        /// <summary>
        /// Serialises UpdateServices between the refresh button, F5 and the service timer thread.
        /// </summary>
        private object refreshLocker = new object();
        /// <summary>
        /// Snapshot behind the virtual lvLog. It is null until the first UpdateLogView, and its
        /// Count is what lvLog.VirtualListSize is set to.
        /// </summary>
        private List<LogEvent> FilteredLogList;
        private readonly IDeviceLocker deviceLocker;
        private readonly IUdFailureLog failureLog;
        private readonly IUdSysConfig config;
        private readonly IActivityLogger activityLogger;
        private readonly ISupportedUILanguages supportedUILanguages;
        private readonly IAppLog appLog;
        private readonly ILog log;
        private readonly IUserService userService;
        private readonly IAuthorizationManager authorizationManager;
        private readonly ListViewItemComparer panelComparer;
        private readonly ListViewItemComparer serviceComparer;
        private readonly PanelListProbe panelListProbe;
        private IMonitorServiceManager serviceManager;
        /// <summary>
        /// One-shot timer created with an infinite period; ServiceUpdateTimerRefresh and the
        /// options dialog re-arm it.
        /// </summary>
        protected System.Threading.Timer serviceUpdateTimer;
        private readonly IDisposable authorizationTimer;
        private readonly LogReader logReader;
        #region Filtering Logs
        /// <summary>
        /// None shows every log entry; Applied shows only entries whose ObjectIdentifier matches
        /// filterValue.
        /// </summary>
        private FilterType selectedFilter { get; set; }

        private string filterValue { get; set; }
        #endregion

        /// <summary>
        /// InitializeComponent must run before the log handlers, the debug log tab and
        /// InitializeView touch controls. InitializeService comes last because its first refresh
        /// fills the lists those steps prepared.
        /// </summary>
        internal MainForm(ITraceFactory traceFactory, IApplicationEnvironmentInfo appEnvironment, IApplicationSession appSession, 
            IUdDbConnectionFactory appDbFactory, IDeviceLocker deviceLocker, IFailureLogReader failureLogReader, IUdFailureLog failureLog, IUdSysConfig config, IAppType appType, IActivityLogger activityLogger, 
            ISupportedUILanguages supportedUILanguages, bool monitorDebugLog
            , IAppLog appLog, IUserService userService, IAuthorizationTimerFactory authorizationTimerFactory, IAuthorizationManager authorizationManager)
        {
            this.deviceLocker = deviceLocker;
            this.failureLog = failureLog;
            this.config = config;
            this.activityLogger = activityLogger;
            this.supportedUILanguages = supportedUILanguages;
            // Both fields hold the same application log: log is used to add entries, appLog for
            // the list and its events.
            this.log = this.appLog = appLog;
            this.userService = userService;
            this.authorizationManager = authorizationManager;
            this.panelListProbe = new PanelListProbe(appSession, 300000);
            this.panelComparer = new ListViewItemComparer(failureLog);
            this.serviceComparer = new ListViewItemComparer(failureLog);

            InitializeComponent();

            appLog.LogChanged += UpdateLogView;
            appLog.IsValidEvent += IsValidMonitorEvent;

            // Without debug monitoring no LogReader is created and its tab is removed;
            // logTimer_Tick and MainForm_FormClosed check logReader for null.
            if (monitorDebugLog)
            {
                logReader = new LogReader(failureLogReader, lvDebugLog);
            }
            else
            {
                tabControl.TabPages.Remove(pageDebugLog);
            }
            logTimer.Enabled = true;

            InitializeView();

            InitializeService(traceFactory, appEnvironment, appSession, appDbFactory, appType);

            #region SV3000-524 GUI: Authorization
            // With authorization on, the title gains the user name, and a timer calls
            // UserPreExpire and UserExpired for this user.
            if (authorizationManager.IsAuthorizationEnabled)
            {
                Text = String.Format("{0} - {1}: {2}", Text, Properties.Resources.Logged, authorizationManager.GetUserName());
                authorizationTimer = authorizationTimerFactory.Start(UserExpired, UserPreExpire, authorizationManager.UserIdentifier.Value);
            }
            #endregion
        }

        /// <summary>
        /// Rebuilds the filtered snapshot and resizes the virtual list on the UI thread, then
        /// invalidates it so visible rows are fetched again. appLog.LogChanged and the filter
        /// buttons call it.
        /// </summary>
        private void UpdateLogView()
        {
            Action del = () =>
            {
                FilteredLogList = GetFilteredLogList();
                lvLog.VirtualListSize = FilteredLogList.Count;
                lvLog.Invalidate();
            };
            this.InvokeIfRequired(del);
        }

        /// <summary>
        /// Returns a new list sorted newest first. With a filter, ObjectIdentifier is compared
        /// whole and case-insensitively, so "p12" keeps entries for "P12" but not for "P120".
        /// </summary>
        private List<LogEvent> GetFilteredLogList()
        {
            if (selectedFilter == FilterType.None)
                return appLog.LogList.OrderByDescending<LogEvent, DateTime>(x => x.Timestamp).ToList<LogEvent>();
            else
                return appLog.LogList.Where<LogEvent>(o => string.Compare(o.ObjectIdentifier, filterValue, true) == 0).OrderByDescending<LogEvent, DateTime>(x => x.Timestamp).ToList<LogEvent>();
        }
        #region SV3000-524 GUI: Authorization
        /// <summary>
        /// Called from a timer thread. It shows the expiry message on the UI thread and then closes
        /// the form, and FormClosing skips the confirmation for an expired user.
        /// </summary>
        private void UserExpired(object sender, System.Timers.ElapsedEventArgs args)
        {
            Action del = () =>
            {
                MessageBox.Show(this, Properties.Resources.ErrorUserAccountHasExpired, string.Empty, MessageBoxButtons.OK, MessageBoxIcon.Error);
                this.InvokeIfRequired(() => { this.Close(); });
            };
            this.InvokeIfRequired(del);
        }
        private void UserPreExpire(object sender, System.Timers.ElapsedEventArgs args)
        {
            Action del = () =>
            {
                MessageBox.Show(this, Properties.Resources.ErrorUserAccountWillExpire, string.Empty, MessageBoxButtons.OK, MessageBoxIcon.Error);
            };
            this.InvokeIfRequired(del);
        }
        #endregion

        private void tsExit_Click(object sender, EventArgs e)
        {
            Close();
        }

        /// <summary>
        /// Creates the service manager with this form as callback client and ServiceStatusChanged
        /// as the status handler. The refresh interval is read in seconds and raised to at least
        /// 10, and the first timer refresh is set one interval later. An immediate refresh runs
        /// right away. Example: a configured 5 becomes 10, so the timer first fires after 10000 ms.
        /// </summary>
        private void InitializeService(ITraceFactory traceFactory, IApplicationEnvironmentInfo appEnvironment, IApplicationSession appSession,
            IUdDbConnectionFactory appDbFactory, IAppType app)
        {
            serviceManager = new MonitorServiceManager(traceFactory, appEnvironment, appSession, appDbFactory, failureLog, app, this, log, ServiceStatusChanged);
            Program.Settings = new MonitorSettings();
            Program.Settings.UpdateInterval = config.GetInt(SysConfig.MONITOR_REFRESH_DELAY, SysConfig.MONITOR_REFRESH_DELAY_DEFAULT);
            if (Program.Settings.UpdateInterval < 10)
            {
                Program.Settings.UpdateInterval = 10;
            }
            serviceUpdateTimer = new System.Threading.Timer(ServiceUpdateTimerRefresh, null, 1000 * Program.Settings.UpdateInterval, Timeout.Infinite);

            UpdateServices();
        }

        /// <summary>
        /// The timer is re-armed only after UpdateServices returns, so the next refresh starts a
        /// full interval after this one ends.
        /// </summary>
        private void ServiceUpdateTimerRefresh(object state)
        {
            UpdateServices();

            serviceUpdateTimer.Change(Program.Settings.UpdateInterval * 1000, Timeout.Infinite);
        }

        /// <summary>
        /// Predicate handed to appLog.IsValidEvent that accepts only the Event and Work log types.
        /// </summary>
        public bool IsValidMonitorEvent(LogEvent ev)
        {
            return ev.LogType == LogEventType.Event || ev.LogType == LogEventType.Work;
        }

        /// <summary>
        /// Sorts both lists by their first column and loads the warning and error images that lvLog
        /// rows use as indexes 0 and 1. The last call syncs the toolbar buttons with the initial
        /// tab.
        /// </summary>
        private void InitializeView()
        {
            Text = Properties.Resources.MonitorProductTitle;

            helpProvider.HelpNamespace = Program.HelpFilePath;

            lvPanels.ListViewItemSorter = panelComparer;
            panelComparer.SetColumn(0);
            lvPanels.SetSortIcon(0, panelComparer.SortOrder);
            lvPanels.Sort();

            lvServices.ListViewItemSorter = serviceComparer;
            serviceComparer.SetColumn(0);
            lvServices.SetSortIcon(0, serviceComparer.SortOrder);
            lvServices.Sort();

            // Log List Image List
            var img = new ImageList();
            img.Images.Add(SystemIcons.Warning);
            img.Images.Add(SystemIcons.Error);
            lvLog.SmallImageList = img;

            tabControl_SelectedIndexChanged(this, EventArgs.Empty);
        }

        /// <summary>
        /// lvLog is virtual, so Items[index] goes through listViewLog_RetrieveVirtualItem, and its
        /// Tag is the LogEvent set there.
        /// </summary>
        private void lvLog_MouseDoubleClick(object sender, MouseEventArgs e)
        {
            if (lvLog.SelectedIndices.Count == 1)
            {
                var index = lvLog.SelectedIndices[0];
                var ev = (LogEvent)lvLog.Items[index].Tag;
                MessageBox.Show(ev.Message, ev.Severity.ToString() + " " + ev.Timestamp.ToLocalTime());
            }
        }

        /// <summary>
        /// The comparer takes the clicked column, and its SortOrder drives the header icon before
        /// the list is re-sorted.
        /// </summary>
        private void lvPanels_ColumnClick(object sender, ColumnClickEventArgs e)
        {
            panelComparer.SetColumn(e.Column);
            lvPanels.SetSortIcon(e.Column, panelComparer.SortOrder);
            lvPanels.Sort();
        }

        private void lvServices_ColumnClick(object sender, ColumnClickEventArgs e)
        {
            serviceComparer.SetColumn(e.Column);
            lvServices.SetSortIcon(e.Column, serviceComparer.SortOrder);
            lvServices.Sort();
        }

        /// <summary>
        /// A logged-in user whose account has expired closes without a prompt; anyone else may
        /// cancel here. After that the form unregisters from the services and, when a user name is
        /// known, stores an activity event for that user and machine.
        /// </summary>
        private async void MainForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            if (authorizationManager.UserIdentifier.HasValue)
            {
                if (!userService.IsExpired(authorizationManager.UserIdentifier))
                {
                    if (MessageBox.Show(Properties.Resources.CloseConfirmation, Properties.Resources.QuestionTitle, MessageBoxButtons.YesNo,
                        MessageBoxIcon.Question) == DialogResult.No)
                    {
                        e.Cancel = true;
                        return;
                    }
                }
            }
            else
            {
                if (MessageBox.Show(Properties.Resources.CloseConfirmation, Properties.Resources.QuestionTitle, MessageBoxButtons.YesNo,
                    MessageBoxIcon.Question) == DialogResult.No)
                {
                    e.Cancel = true;
                    return;
                }
            }

            await serviceManager.UnregisterAsync();

            if (!String.IsNullOrEmpty(authorizationManager.GetUserName()))
            {
                var ev = new ActivityEvent(authorizationManager.GetUserName(), Environment.MachineName, 103);
                activityLogger.StoreEvent(ev);
            }

        }

        /// <summary>
        /// Needs a single selected service; the manager restarts it.
        /// </summary>
        private async void miRestart_Click(object sender, EventArgs e)
        {
            var service = GetSelectedService();
            if (service != null)
            {
                var question = string.Format(Properties.Resources.RestartServiceQuestion,
                    service.ServiceName);
                // The status is tested first, so the question is asked only for a Working
                // service.
                if (service.Status == ServiceStatus.Working && MessageBox.Show(question, Properties.Resources.QuestionTitle,
                    MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
                {
                    await serviceManager.RestartServiceAsync(service);
                }
            }
        }

        /// <summary>
        /// Status callback from the service manager: it logs the transition and rebuilds
        /// lvServices, which also drops device rows of failed services.
        /// </summary>
        private void ServiceStatusChanged(object sender, StatusEventArgs args)
        {
            log.Add(new LogEvent(983217, log.DefaultComponent, UdLogSeverity.Debug, 
                string.Format("Service {0} status changed from {1} to {2}", (sender as ICommunicationServiceClientData).ServiceName, args.FromStatus, args.ToStatus)));
            UpdateServicesView();
        }

        /// <summary>
        /// The context menu shares this handler, so it first checks that the panels tab is active;
        /// each selected device is cancelled in turn, awaiting one before the next.
        /// </summary>
        private async void tsCancel_Click(object sender, EventArgs e)
        {
            if (tabControl.SelectedTab != pagePanels)
                return;

            var selectedDevices = GetSelectedDevices();
            foreach (var item in selectedDevices)
            {
                await serviceManager.CancelAsync(item.Info);
            }
        }

        /// <summary>
        /// Shared by the toolbar, the context menu and double-click; details open only for a single
        /// selected device.
        /// </summary>
        private void tsDetails_Click(object sender, EventArgs e)
        {
            if (tabControl.SelectedTab != this.pagePanels)
                return;

            var item = GetSelectedDevice();
            if (item != null)
            {
                DetailsForm.DisplayDialog(item);
            }
        }

        private void tsRefresh_Click(object sender, EventArgs e)
        {
            UpdateServices();
        }

        /// <summary>
        /// Refreshes the manager's services and then rebuilds the view under refreshLocker.
        /// Exceptions are caught here, so the timer thread still reaches its re-arm. Nothing
        /// happens before serviceManager exists.
        /// </summary>
        private void UpdateServices()
        {
            if (serviceManager != null)
            {
                try
                {
                    lock (refreshLocker)
                    {
                        serviceManager.UpdateServices();
                        UpdateServicesView();
                    }
                }
                catch (Exception)
                {
                }
            }
        }

        private void tsAbout_Click(object sender, EventArgs e)
        {
            AboutForm.DisplayDialog();
        }

        /// <summary>
        /// On OK the timer is re-armed with the current UpdateInterval, so the next refresh comes
        /// one full interval from now.
        /// </summary>
        private void tsOptions_Click(object sender, EventArgs e)
        {
            if (OptionsForm.DisplayDialog(failureLog, config, supportedUILanguages) == DialogResult.OK)
            {
                serviceUpdateTimer.Change(Program.Settings.UpdateInterval * 1000, Timeout.Infinite);
            }
        }

        private void lvPanels_MouseDoubleClick(object sender, MouseEventArgs e)
        {
            tsDetails_Click(sender, EventArgs.Empty);
        }

        /// <summary>
        /// Details, Cancel and Disconnect act on device rows, so they are enabled only on the
        /// panels tab.
        /// </summary>
        private void tabControl_SelectedIndexChanged(object sender, EventArgs e)
        {
            tsDetails.Enabled = tabControl.SelectedTab == pagePanels;
            tsCancel.Enabled = tabControl.SelectedTab == pagePanels;
            tsDisconnect.Enabled = tabControl.SelectedTab == pagePanels;
        }

        /// <summary>
        /// Keeps the service menu closed unless one service row is selected.
        /// </summary>
        private void serviceContextMenu_Opening(object sender, CancelEventArgs e)
        {
            if (GetSelectedService() == null)
            {
                e.Cancel = true;
            }
        }

        /// <summary>
        /// Opening is cancelled when nothing is selected. Otherwise the first selected device
        /// decides: Offline enables only Release, and any other state enables every item except
        /// Release. Example: with an Online device first, Details, Disconnect and Cancel are on and
        /// Release is off.
        /// </summary>
        private void contextMenuStrip_Opening(object sender, CancelEventArgs e)
        {
            if (GetSelectedDevices().Length == 0)
            {
                e.Cancel = true;
                return;
            }

            var sDevice = GetSelectedDevices();
            bool showLocked = true;
            if (sDevice[0].Info.DeviceState != UdPluginApi.UdDeviceState.Offline) //means locked if not disconnected
                showLocked = false;

            foreach (var item in contextMenuStrip.Items)
            {
                ((ToolStripItem)item).Enabled = !showLocked;
            }

            contextMenuStrip.Items.Find("cmiRelease", false)[0].Enabled = showLocked;

        }

        /// <summary>
        /// The log reloads are queued on the thread pool so the UI thread is not blocked. The panel
        /// list probe is polled on the UI thread, and a fresh list replaces panelList before
        /// RefreshPanels reconciles the rows.
        /// </summary>
        private void logTimer_Tick(object sender, EventArgs e)
        {
            ThreadPool.QueueUserWorkItem(o =>
            {
                appLog.UpdateEventList();
            });
            if (logReader != null)
            {
                ThreadPool.QueueUserWorkItem(o =>
                {
                    logReader.Update();
                });
            }

            if (panelListProbe.RefreshRequired())
            {
                panelList = panelListProbe.GetPanelList();
                RefreshPanels();
            }
        }

        /// <summary>
        /// Works only from the panels tab; each selected device is disconnected through the manager
        /// in turn, on the UI thread.
        /// </summary>
        private void tsDisconnect_Click(object sender, EventArgs e)
        {
            Action del = () =>
            {
                if (tabControl.SelectedTab != pagePanels)
                    return;

                var selectedDevices = GetSelectedDevices();
                foreach (var item in selectedDevices)
                {
                    serviceManager.Disconnect(item.Info);
                }
            };
            this.InvokeIfRequired(del);
        }

        /// <summary>
        /// Starts a process for the help file path; any failure to start it is ignored.
        /// </summary>
        private void tsHelp_Click(object sender, EventArgs e)
        {
            var pStart = new Process();
            try
            {
                pStart.StartInfo.FileName = helpProvider.HelpNamespace;
                pStart.Start();
            }
            catch { }
        }

        #region Filtering
        private void tsFilter_Click(object sender, EventArgs e)
        {
            SetFilterState(FilterType.Applied);
            UpdateLogView();

        }

        private void tsFilterClear_Click(object sender, EventArgs e)
        {
            SetFilterState(FilterType.None);
            UpdateLogView();
        }

        /// <summary>
        /// Keeps the two buttons mutually exclusive and records the filter. Clearing empties both
        /// filterValue and the text box. Applying copies the box text and disables the box until
        /// the filter is cleared. Example: typing 12 and pressing Enter applies "12" and locks the
        /// box.
        /// </summary>
        private void SetFilterState(FilterType sender)
        {
            tsFilterClear.Checked = sender == FilterType.None;
            tsFilter.Checked = sender == FilterType.Applied;
            if (sender == FilterType.None)
                this.filterValue = tbPanelId.Text = string.Empty;
            else
                this.filterValue = tbPanelId.Text;
            this.tbPanelId.Enabled = sender == FilterType.None;
            this.selectedFilter = sender;
        }

        /// <summary>
        /// Keys.Enter and Keys.Return share one value, so both tests match the same key.
        /// </summary>
        private void tbPanelId_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Enter || e.KeyCode == Keys.Return)
            {
                this.tsFilter_Click(this, EventArgs.Empty);
            }
        }
        #endregion

        /// <summary>
        /// F5 on the tabs acts like the refresh button.
        /// </summary>
        private void tabControl_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.F5)
            {
                tsRefresh_Click(sender, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Restarts the selected service's modems rather than the service itself.
        /// </summary>
        private async void miRestartModems_Click(object sender, EventArgs e)
        {
            var service = GetSelectedService();
            if (service != null)
            {
                var question = string.Format(Properties.Resources.RestartServiceModemsQuestion,
                    service.ServiceName);
                // Same rule as the service restart: only a Working service, and only after the
                // user confirms.
                if (service.Status == ServiceStatus.Working && MessageBox.Show(question, Properties.Resources.QuestionTitle,
                    MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
                {
                    await serviceManager.RestartModemsAsync(service);
                }
            }
        }

        /// <summary>
        /// Lets a logged-in user change the password, and the form repaints after a successful
        /// change.
        /// </summary>
        private void tsChangePass_Click(object sender, EventArgs e)
        {
            #region SV3000-524 GUI: Authorization
            if (authorizationManager.UserIdentifier.HasValue)
            {
                if (authorizationManager.ChangePassword(authorizationManager.UserIdentifier, false))
                {
                    this.Refresh();
                }
            }
            #endregion
        }

        /// <summary>
        /// Marks each selected device for release by the device locker; the context menu enables
        /// Release only when the first selected device is Offline.
        /// </summary>
        private void cmiRelease_Click(object sender, EventArgs e)
        {
            Action del = () =>
            {
                if (tabControl.SelectedTab != pagePanels)
                    return;

                var selectedDevices = GetSelectedDevices();
                foreach (var item in selectedDevices)
                {
                    deviceLocker.MarkDeviceToBeReleased(item.Info.DeviceIdentifier);
                }
            };
            this.InvokeIfRequired(del);
        }

        /// <summary>
        /// Finds a service row by exact, case-sensitive title and returns the manager's service for
        /// that row's ServiceId. The result is null when no row matches or the row's Tag is not
        /// service data. Invoke blocks until the lookup has run on the UI thread, so the result is
        /// set before the method returns.
        /// </summary>
        private ICommunicationService GetServiceByText(string title)
        {
            ICommunicationService service = null;
            Action del = () =>
            {
                foreach (ListViewItem item in lvServices.Items)
                {
                    if (StringComparer.Ordinal.Equals(item.Text, title))
                    {
                        var instance = item.Tag as ICommunicationServiceClientData;
                        if (instance == null)
                            break;

                        service = serviceManager.GetCommunicationServiceById(instance.ServiceId);
                        break;
                    }
                }
            };
            if (InvokeRequired)
            {
                this.Invoke(del);
            }
            else
            {
                del();
            }
            return service;
        }

        private void controlModemsToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (lvServices.SelectedItems.Count != 1)
            {
                return;
            }

            string title;
            var selectedItem = lvServices.SelectedItems[0];
            title = selectedItem.Text;
            // The form gets a lookup delegate instead of a service, so each call resolves the
            // service again by title; the first call here checks that one exists before the form
            // opens.
            Func<ICommunicationService> getService = () => GetServiceByText(title);
            if (getService() == null)
            {
                return;
            }
            using (var form = new ModemControlForm(failureLog, title, getService))
            {
                form.ShowDialog();
            }
        }

        /// <summary>
        /// Debug log rows carry a tuple of id, date, app type and text, and only such rows open a
        /// detail box.
        /// </summary>
        private void lvDebugLog_DoubleClick(object sender, EventArgs e)
        {
            if (lvDebugLog.SelectedItems.Count == 1)
            {
                if (lvDebugLog.SelectedItems[0].Tag is Tuple<long, DateTime, SessionType, string> tuple)
                {
                    var msgBuilder = new StringBuilder();
                    msgBuilder.Append("ID:\t").Append(tuple.Item1).AppendLine();
                    msgBuilder.Append("Date:\t").Append(tuple.Item2.ToString("F")).AppendLine();
                    msgBuilder.Append("App:\t").Append(tuple.Item3.ToString()).AppendLine();
                    msgBuilder.AppendLine();
                    msgBuilder.Append(tuple.Item4);

                    MessageBox.Show(msgBuilder.ToString(), "DebugLog", MessageBoxButtons.OK, MessageBoxIcon.Information);
                }
            }
        }

        /// <summary>
        /// Stops log ticks, then waits while the debug log reader holds its lock, pumping messages
        /// every 100 ms so the UI thread keeps working during the wait.
        /// </summary>
        private void MainForm_FormClosed(object sender, FormClosedEventArgs e)
        {
            logTimer.Enabled = false;
            if (logReader != null)
            {
                while (logReader.IsLocked())
                {
                    Thread.Sleep(100);
                    Application.DoEvents();
                }
            }
        }
    }
}
