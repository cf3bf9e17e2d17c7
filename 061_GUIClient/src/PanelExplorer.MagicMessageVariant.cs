/*
 * Holds the panel explorer's window placement, single-instance activation and device selection
 * logic. WindowRect captures a form's bounds and state, and ShowWindow puts them back on screen;
 * MagicMessageReceived brings the window to the front on the UI thread. Two timer helpers snapshot
 * the panel map and do database or release work on the thread pool, guarded by a processing flag.
 * UpdatePanels reloads panels from the database, unselects the previous devices, and waits on a
 * semaphore while WaitFirstPanelToSelect and AsyncSelectPanels select and verify the new ones
 * through every communication service. It then stores the new map and fills the device view.
 */
using ConfigurationConfig.Api;
using MagicLibrary;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using RalroLin;
using RalroLin.Api;
using RalroLin.Contract.CommunicationManager;
using RalroLin.Contract.PanelManager;
using UdPluginApi.Data;
using UdPluginApi.Framework;
using UdPluginApi.Plugin;
using UdPluginApi.Utilities;
using ZalvaRel;
using ZalvaRel.Extensions;
using ZalvaRel.IoC;

namespace GUIClient {
    partial class PanelExplorer : Form, Api.IPanelExplorer, Api.ICommunicationServiceCallback, Api.ISmartMessageReader {
        // Commissioning Tool does not use info messages
        private UdLogSeverity tempSeverity = UdLogSeverity.Information;

        #region WindowRect
        /// <summary>
        /// Rectangle structure.
        /// </summary>
        protected struct WindowRect {
            private Rectangle rect;
            private FormWindowState windowState;

            private WindowRect(Rectangle r, FormWindowState ws) {
                this.rect = r;
                this.windowState = ws;
            }

            public Rectangle Bounds { get { return this.rect; } }
            /// <summary>
            /// Despite its name this returns the full stored state, which can also be Normal or
            /// Minimized.
            /// </summary>
            public FormWindowState Maximized { get { return this.windowState; } }

            public static WindowRect FromForm(Form form) {
                FormWindowState winstate = FormWindowState.Normal;
                Rectangle rect = new Rectangle();
                // Restoring a visible minimized form first makes Bounds report its real position
                // and size instead of the minimized rectangle.
                if (form.Visible && form.WindowState == FormWindowState.Minimized) {
                    // need to restore so we don't get back the minimal default rect size
                    // and if we have never displayed the window then the coordinates are 0,0 not screen.Location
                    // we still store FormWindowState.Minimized, but we should never display it that way
                    form.WindowState = FormWindowState.Normal;
                    form.Show();
                }
                // Minimized can only be captured here when the form was not visible, because a
                // visible one was restored above.
                winstate = form.WindowState;
                // Every branch reads form.Bounds, so the captured rectangle does not depend on the
                // state.
                switch (winstate) {
                    case FormWindowState.Minimized:
                    // FormWindowState.Minimized, the form is not visible, nor restored yet when the app closes
                    case FormWindowState.Maximized:
                        rect = form.Bounds;
                        break;
                    default:
                        rect = form.Bounds;
                        break;
                }
                return new WindowRect(rect, winstate);
            }
        }

        protected void ShowWindow(WindowRect windowRec) {
            // An empty rectangle, such as a default WindowRect, leaves the start position and
            // bounds untouched.
            if (!windowRec.Bounds.IsEmpty) {
                this.StartPosition = FormStartPosition.Manual;
                // Bounds that do not overlap the screen holding the form are not applied and the
                // form is centered instead, e.g. a rectangle at x 5000 on a screen 1920 pixels
                // wide.
                if (!windowRec.Bounds.IntersectsWith(Screen.FromControl(this).Bounds)) {
                    this.CenterToScreen();
                }
                else { this.Bounds = windowRec.Bounds; }
            }
            // A stored Minimized state is skipped, so the form keeps its current state in that
            // case.
            if (windowRec.Maximized != FormWindowState.Minimized) { this.WindowState = windowRec.Maximized; }
        }
        #endregion

        #region MagicMessage
        /// <summary>
        /// Every MagicMessage sent to us from the log will arrive via this function. 
        /// (MagicMessage's are only used by the main() application thread for single instance launching. 
        /// MagicPoster is not thread safe, so you cannot receive these via your Windows message loop.)
        /// Do whatever you need to do to respond to this message in a thread safe way.
        /// </summary>
        /// <param name="data">The full file path to a Log Manager Stream file (read this using LogStreamReader class), OR
        /// The full folder path to a Log Manager Folder stream.</param>
        public void MagicMessageReceived(string data) {
            this.PostMagicMessage(data);
        }

        private void PostMagicMessage(string data) {
            // Calls from other threads are re-posted to the UI thread with BeginInvoke and return
            // at once; the posted call then does the work.
            if (this.InvokeRequired) {
                this.BeginInvoke(new MagicPoster.d(this.PostMagicMessage), data);
                return;
            }
            bool oldTopMost = this.TopMost;
            bool oldAlwaysOnTop = this.mbAlwaysOnTop;
            try {
                if (!this.Visible) {
                    this.Show();
                    this.Update();
                }
                this.WindowState = FormWindowState.Normal;
                this.Activate();
                // Switching TopMost off and on around BringToFront pushes the form above other
                // windows. The finally block restores both flags to their earlier values, so the
                // on-top change only lasts for this call.
                this.TopMost = false;
                this.BringToFront();
                this.TopMost = true;
                this.mbAlwaysOnTop = false;
            }
            catch (Exception ex) {
                // Failures are logged with event id 0, and the finally block still restores the
                // flags.
                this.log.Add(new LogEvent(0, this.log.DefaultComponent, UdLogSeverity.Error, ex));
            }
            finally {
                this.TopMost = oldTopMost;
                this.mbAlwaysOnTop = oldAlwaysOnTop;
            }
        }

        #endregion MagicMessage

        #region Timer services
        private class ReleaseDevicesCheckTimerService {
            private readonly PanelExplorer parent;

            /// <summary>
            /// Makes Start return without queueing while a run is in progress; Execute clears it in
            /// its finally block, so a later Start can run again even after a failure.
            /// </summary>
            private bool processing;

            internal ReleaseDevicesCheckTimerService(PanelExplorer parent) {
                this.parent = parent;
            }

            internal void Start() {
                if(this.processing) {
                    return;
                }
                this.processing = true;
                // The worker reads a copy of the panel map, so changes to panelList during the run
                // do not affect it.
                var data = this.parent.panelList.CloneMap();
                ThreadPool.QueueUserWorkItem(this.Execute, data);
            }

            private void Execute(object state) {
                try {
                    var data = state as IDictionary<int, SysPanelData>;
                    // Only the panel ids go to the device locker; the release itself is run
                    // through InvokeIfRequired.
                    var toRelease = this.parent.deviceLocker.SelectDevicesToBeReleased(data.Keys);
                    this.parent.InvokeIfRequired(() => this.parent.ReleaseDevices(toRelease));
                }
                catch(Exception) { }
                finally {
                    this.processing = false;
                }
            }
        }

        private class ProgressTimerService {
            private readonly IUdDbConnectionFactory appDbFactory;
            private readonly IUdFailureLog failureLog;
            private readonly ILog log;
            private readonly PanelExplorer parent;

            private bool processing;

            internal ProgressTimerService(IUdDbConnectionFactory appDbFactory, IUdFailureLog failureLog, ILog log, PanelExplorer parent) {
                this.appDbFactory = appDbFactory;
                this.failureLog = failureLog;
                this.log = log;
                this.parent = parent;
            }

            internal void Start() {
                if(this.processing) {
                    return;
                }
                this.processing = true;
                var data = this.parent.panelList.CloneMap();
                ThreadPool.QueueUserWorkItem(this.Execute, data);
            }

            private void Execute(object state) {
                try {
                    var panels = state as IDictionary<int, SysPanelData>;
                    // Account codes are read for every id in the snapshot. Completion is handed to
                    // InvokeIfRequired, while UpdatePanelGroups runs on this worker thread; any
                    // exception is discarded.
                    var codes = SysPanelData.GetPanelAccountCodes(this.appDbFactory, this.failureLog, this.log, panels.Keys);
                    this.parent.InvokeIfRequired(() => this.parent.panelProgressTimer_Complete(panels, codes));
                    this.parent.UpdatePanelGroups(panels);
                }
                catch(Exception) { }
                finally {
                    this.processing = false;
                }
            }
        }
        #endregion

        #region UpdatePanels
        /// <summary>
        /// Compare the panelList to the oldData, saving information to a new SysPanelData structure,
        /// copy the necessary information back to the panelList, and refresh panelView.
        /// Functionality Reviewed Oct 31, 2007
        /// </summary>
        private void UpdatePanels(IList<int> oldSelectedPanel) {
            try {
                // With no communication service enumerated, or if enumeration throws, the whole
                // update is skipped.
                if (!this.serviceManager.GetEnumerator().MoveNext()) return;
            }
            catch (Exception) { return; }

            // Fetch the selected panel(s).
            int[] newSelectedDevices = this.panelView.GetSelectedPanels();

            // Panels from the database are added to a copy of the current map. An id already
            // present in the copy is overwritten with the fresh data.
            Dictionary<int, SysPanelData> newPanels = this.panelList.CloneMap();
            List<int> needInitPanels = new List<int>();

            var data = SysPanelData.GetPanelIds(this.appDbFactory);
            var panelsLock = new object();
            // Panels load in parallel; the lock guards the dictionary and the list, while
            // DeviceSiteMapping.Include is called outside it. An id for which GetPanelData returns
            // null keeps its old entry in the copy.
            Parallel.ForEach(data, id => {
                var panel = SysPanelData.GetPanelData(this.appDbFactory, this.plugins, id);
                if (panel != null) {
                    lock (panelsLock) {
                        newPanels[id] = panel;
                    }
                    DeviceSiteMapping.Include(id, panel.Site?.Id);
                    // Collects loaded ids that were not in the previous selection, e.g. an old
                    // selection of 1 and 2 with database ids 1, 2 and 3 gives just 3.
                    if (!oldSelectedPanel.Contains(id)) {
                        lock (panelsLock) {
                            needInitPanels.Add(id);
                        }
                    }
                }
            });

            // Specs PRD 5.1.4
            // Initialize new devices for map processing
            Task.Run(async () => await this.DeviceMapSendRequestEvent(needInitPanels));

            DateTime lastCommunication = DateTime.UtcNow;

            // Read the currently selected panel's event log. This function determines the
            // icon for each panel.
            if (newSelectedDevices.Count() > 0) {
                // Close the devices
                foreach (var id in oldSelectedPanel) {
                    this.CloseDevice(id);
                }
                // Release the devices
                foreach (var id in oldSelectedPanel) {
                    this.deviceLocker.ReleaseDevice(id);
                }
                // unselect devices in order to avoid reading data from just removed presentations
                var communicationException = 0;
                // Old devices are closed and released, then unselected on every service. The
                // unselect calls run in parallel and the method blocks until all of them end; a
                // failure is logged for its device and does not stop the others.
                async Task UnselectDeviceAsync(int panelId) {
                    try {
                        await this.UnselectDeviceForAllServicesAsync(panelId);
                    }
                    catch (AggregateException ae) {
                        var firstInnerException = ae.Flatten();
                        var ex = firstInnerException.InnerException ?? firstInnerException.InnerExceptions.FirstOrDefault();
                        if (ex is CommunicationException cex) {
                            if (this.failureLog.LogOn) {
                                this.failureLog.Write($"GUIClient.PanelExplorer.AsyncSelectPanels( {oldSelectedPanel}, {newSelectedDevices} ) FAILED. CommunicationException: {cex}");
                            }
                            Interlocked.Increment(ref communicationException);
                        }
                        else {
                            if (this.failureLog.LogOn) {
                                this.failureLog.Write($"GUIClient.PanelExplorer.AsyncSelectPanels( {oldSelectedPanel}, {newSelectedDevices} ) FAILED. Exception: {ex}");
                            }
                            this.AsyncSelectPanelShowError(ex.Message);
                        }
                    }
                    catch (CommunicationException cex) {
                        if (this.failureLog.LogOn) {
                            this.failureLog.Write($"GUIClient.PanelExplorer.AsyncSelectPanels( {oldSelectedPanel}, {newSelectedDevices} ) FAILED. CommunicationException: {cex}");
                        }
                        Interlocked.Increment(ref communicationException);
                    }
                    catch (Exception ex) {
                        if (this.failureLog.LogOn) {
                            this.failureLog.Write($"GUIClient.PanelExplorer.AsyncSelectPanels( {oldSelectedPanel}, {newSelectedDevices} ) FAILED. Exception: {ex}");
                        }
                        this.AsyncSelectPanelShowError(ex.Message);
                    }
                }
                var unselectTasks = new List<Task>();
                foreach (var id in oldSelectedPanel) {
                    unselectTasks.Add(Task.Run(async () => await UnselectDeviceAsync(id)));
                }
                Task.WaitAll(unselectTasks.ToArray());

            } 

            // Check if the panels are available (communicating)
            DateTime failIfEarlierThan = DateTime.UtcNow.AddSeconds(-2 * this.selectPanelTimer.Interval / 1000.0);
            // The cutoff is two timer periods back, e.g. an Interval of 5000 ms gives now minus 10
            // seconds; verify results older than that count as not communicating.
            bool fResult = false;
            // If the semaphore is not acquired within 90 seconds, selection is skipped and treated
            // as failed. Release is called only when acquired. Cancellation throws here, before
            // the try.
            bool acquired = this.semaphore.Wait(TimeSpan.FromSeconds(90), this.cancellationTokenSource.Token);
            try {
                // Selection runs only when the semaphore was acquired, so a 90-second timeout
                // gives false and the error branch below.
                fResult = acquired && WaitFirstPanelToSelect(newSelectedDevices, failIfEarlierThan);
            }
            catch (OperationCanceledException) {
                // On cancellation the method returns before panelList is replaced, so the old map
                // and view stay as they were.
                return;
            }
            catch (Exception) {
                fResult = false;
            }
            finally {
                if (acquired) {
                    this.semaphore.Release();
                }
            }
            if (fResult) {
                // this triggers scheduler events refresh
                while (!this.initScheduleComplete) {
                    Thread.Sleep(250);
                }
            }
            else {
                this.BeginShowEventLog();
                // The message text depends on whether the failure log is switched on.
                this.log.Add(new LogEvent(LogMessageEventIds.DevicesNotResponding, this.log.DefaultComponent, UdLogSeverity.Error, this.failureLog.LogOn ? Properties.Resources.DevicesNotResponding : Properties.Resources.DevicesNotRespondingNoFailureLog));
            }

            // The new map is stored whether or not selection succeeded.
            this.panelList.Replace(newPanels);
            this.panelView.Update(this.panelList);

            // Fetch newly selected device data first (before older devices are closed)
            // For better GUI responsiveness
            foreach (int id in newSelectedDevices) {
                // With several selected panels, the name label and title end up showing the last
                // one.
                SysPanelData newData = this.panelList[id];
                if (newData != null) {
                    // A cached view is only made current; otherwise the view is built from the
                    // panel data.
                    if (this.deviceView.CachedPanels && this.deviceView.IsCached(id)) {
                        this.deviceView.MakeCurrent(id);
                    }
                    else {
                        this.deviceView.Setup(id, newData);
                    }
                    this.labelPanelName.Text = newData.Name + " : " + newData.Description;
                    this.labelPanelName.BackColor = Color.White;
                    this.UpdateTitleBar();
                }
            }

            this.openBuildMessageTimer.Enabled = false;
            if (newSelectedDevices.Count() == 0) {
                // With no selection the device view is cleared, the log reset, and the build
                // message timer is enabled and its handler also run at once.
                this.deviceView.Setup(0, null);
                this.toolSyncTime.Enabled = false;
                this.UpdateTitleBar();
                this.log.Reset();
                this.labelPanelName.BackColor = Color.White;
                this.openBuildMessageTimer.Enabled = true;
                this.openBuildMessageTimer_Elapsed(null, null);
            }
        }

        private bool WaitFirstPanelToSelect(int[] newSelectedPanels, DateTime failIfEarlierThan) {
            // The out array from AsyncSelectPanels holds the ids that passed verification, even
            // though the variable below is named failedIndex.
            int[] panelIndex = newSelectedPanels;
            if (panelIndex.Length == 0) {
                // When no panels are selected, load event list asynchronously
                Task.Run(() => this.ListenerForEventData(0));
            }
            while (panelIndex.Length != 0) {
                int[] failedIndex;
                // If every id passes, the method returns true. Otherwise the loop retries with the
                // subset that passed and returns false once that subset is empty, e.g. panels 4
                // and 7 where only 7 passes retry with 7 alone.
                bool fResult = this.AsyncSelectPanels(panelIndex, out failedIndex, failIfEarlierThan);
                // Unload the services for the first panel that did not select
                // successfully
                // running it not on UI may improve mainform responsiveness a bit
                if (failedIndex.Length > 0) {
                    // Starts the event listener for the first id of the returned array without
                    // waiting for it.
                    _ = Task.Run(() => this.ListenerForEventData(failedIndex[0]));
                }

                if (fResult) {
                    panelIndex = failedIndex;

                    // Load the event lists asynchronously for a successfully selected panel
                    // not to wait until $LogTable synchronization is done
                    _ = Task.Run(() => this.ListenerForEventData(panelIndex[0]));
                    return true;
                }
                panelIndex = failedIndex;
            }
            return false;
        }

        private async Task ListenerForEventData(int id) {
            // An id of 0 resolves to the preferred service.
            var service = await this.GetCommunicationServiceAsync(id);
            if(service != null) {
                // The listener call is started and not awaited.
                _ = service.ListenerForEventDataAsync(this.appSession.SessionIdentifier);
            }
        }

        // Unselects a device on all communication services
        private async Task UnselectDeviceForAllServicesAsync(int panelId) {
            // EntryPointNotFoundException is ignored here and for each service; any other
            // exception reaches the caller.
            try {
                await this.serviceManager.StopListenerForEventDataAsync(panelId);
            }
            catch (EntryPointNotFoundException) { }
            foreach (var service in this.serviceManager) {
                var client = service.Service;
                if (client == null) continue;
                try {
                    await client.UnSelectDeviceAsync(this.appSession.SessionIdentifier, panelId);
                }
                catch (EntryPointNotFoundException) { }
            }
        }

        private bool AsyncSelectPanels(int[] newSelectedPanels, out int[] selectedIndex, DateTime failIfEarlierThan) {
            List<int> selected = new List<int>();
            var tasks = new List<Task>();

            int communicationException = 0;

            // second - fire selectDevices and wait for responses

            foreach (var panelId in newSelectedPanels) {
                // Each panel gets its own local function capturing that panelId, and its task
                // starts as soon as it is added.
                async Task SelectDeviceAsync() {
                    try {
                        var results = await this.VerifyAllCommunicationServicesAsync();
                        // A service counts as bad when its stored verify result is older than 20
                        // seconds or does not list this panel. Bad services are reloaded before
                        // the verify tasks started by VerifyAllCommunicationServicesAsync are
                        // awaited.
                        var badServices = results.Where(t => (DateTime.UtcNow - t.Item2.Timestamp > TimeSpan.FromSeconds(20)) ||
                                                              !t.Item2.VerifyCommunicationServiceResult.ActiveCommunicationServices.Contains(panelId)).Select(t => t.Item2);
                        var badServicesIds = badServices.Select(t => t.Service.GetServiceId());
                        var badServicesNames = badServices.Select(t => t.Service.GetAssociatedPluginData().GetDescription());
                        this.failureLog.Write($"SelectDevice and Verify results badServices.Count = {badServices.Count()}, ids: {string.Join($", ", badServicesIds)}, names: {string.Join($", ", badServicesNames)}");
                        await Task.WhenAll(badServices.Select(t => t.Service.ReloadCommunicationServicesAsync(this.appSession.SessionIdentifier)));
                        // wait until SelectDevice is finished
                        await results.Select(t => t.Item1).WhenAll();

                    }
                    catch (AggregateException ae) {
                        var firstInnerException = ae.Flatten();
                        var ex = firstInnerException.InnerException ?? firstInnerException.InnerExceptions.FirstOrDefault();
                        if (ex is CommunicationException cex) {
                            if (this.failureLog.LogOn) {
                                this.failureLog.Write($"GUIClient.PanelExplorer.AsyncSelectPanels( {panelId} ) FAILED. CommunicationException: {cex}");
                            }
                            Interlocked.Increment(ref communicationException);
                        }
                        else {
                            if (this.failureLog.LogOn) {
                                this.failureLog.Write($"GUIClient.PanelExplorer.AsyncSelectPanels( {panelId} ) FAILED. Exception: {ex}");
                            }
                            this.AsyncSelectPanelShowError(ex.Message);
                        }
                    }
                    catch (CommunicationException cex) {
                        if (this.failureLog.LogOn) {
                            this.failureLog.Write($"GUIClient.PanelExplorer.AsyncSelectPanels( {panelId} ) FAILED. CommunicationException: {cex}");
                        }
                        Interlocked.Increment(ref communicationException);
                    }
                    catch (Exception ex) {
                        if (this.failureLog.LogOn) {
                            this.failureLog.Write($"GUIClient.PanelExplorer.AsyncSelectPanels( {panelId} ) FAILED. Exception: {ex}");
                        }
                        this.AsyncSelectPanelShowError(ex.Message);
                    }
                }

                tasks.Add(SelectDeviceAsync());
            }

            try {
                // An OperationCanceledException thrown directly for the token is swallowed, while
                // one found inside an AggregateException is logged as a warning and rethrown.
                Task.WaitAll(tasks.ToArray(), this.cancellationTokenSource.Token);
            }
            catch (ObjectDisposedException) { }
            catch (OperationCanceledException) { }
            catch (AggregateException ex) {
                if (ex.Flatten().InnerExceptions.OfType<OperationCanceledException>().Any()) {
                    this.log.Add(new LogEvent(LogMessageEventIds.AsyncSelectPanelsCanceled, this.log.DefaultComponent, UdLogSeverity.Warning, Properties.Resources.AsyncSelectPanelsCanceled));
                    throw new OperationCanceledException();
                }
            }

            // Each panel whose selection hit a communication failure adds one, e.g. three panels
            // with three failures log an error, one or two failures log a warning.
            if (communicationException == newSelectedPanels.Count()) {
                this.log.Add(new LogEvent(LogMessageEventIds.AllCommServicesNotResponding, this.log.DefaultComponent, UdLogSeverity.Error, Properties.Resources.AllCommServicesNotResponding));
            }
            else if (communicationException > 0) {
                this.log.Add(new LogEvent(LogMessageEventIds.NotAllCommServicesResponding, this.log.DefaultComponent, UdLogSeverity.Warning, Properties.Resources.NotAllCommServicesResponding));
            }

            // first - verify all communication data
            Task<IVerifyCommunicationServiceResult>[] verifyTasks = this.VerifyAllCommunicationServices();

            // Polls every 250 ms until each verify task has completed, been canceled or faulted;
            // TaskStatus values from RanToCompletion upward are the final states.
            while (!verifyTasks.All(t => t.Status >= TaskStatus.RanToCompletion)) {
                Thread.Sleep(250);
            }

            bool selectedAll = true;
            List<int> failedIndex = new List<int>();

            foreach (var panelId in newSelectedPanels) {
                selectedAll = true;

                foreach (var verifyTask in verifyTasks) {
                    // A panel fails when any verify result that completed without an exception
                    // omits it or is older than failIfEarlierThan. Faulted tasks are only logged
                    // and canceled ones are ignored.
                    if (verifyTask.IsCompleted && verifyTask.Exception == null && verifyTask.Result != null && (!verifyTask.Result.ActiveCommunicationServices.Contains(panelId) || verifyTask.Result.Timestamp < failIfEarlierThan)) {
                        selectedAll = false;
                        break;
                    }
                    else if(verifyTask.Status == TaskStatus.Faulted && verifyTask.Exception != null) {
                        this.log.Add(new LogEvent(LogMessageEventIds.AsyncSelectPanelsFailure, this.log.DefaultComponent, UdLogSeverity.Error, verifyTask.Exception));
                    }
                }
                if (selectedAll) {
                    selected.Add(panelId);
                    continue;
                }
                failedIndex.Add(panelId);
            }
            selectedIndex = selected.ToArray();
            // True only if every requested id passed, in which case the out array holds every
            // input id.
            return selectedIndex.Length == newSelectedPanels.Length;
        }

        private Task<IVerifyCommunicationServiceResult>[] VerifyAllCommunicationServices() {
            var result = new List<Task<IVerifyCommunicationServiceResult>>();
            foreach (var service in this.serviceManager) {
                var client = service.Service;
                // Services without a client are skipped, so the array can be empty; with no verify
                // tasks every panel passes the check in AsyncSelectPanels.
                if (client == null) continue;
                result.Add(client.VerifyCommunicationServiceAsync(this.appSession.SessionIdentifier));
            }
            return result.ToArray();
        }

        private async Task<IEnumerable<Tuple<Task<IVerifyCommunicationServiceResult>, ServiceManager.CommunicationServiceClientData>>> VerifyAllCommunicationServicesAsync() {
            var result = new List<Tuple<Task<IVerifyCommunicationServiceResult>, ServiceManager.CommunicationServiceClientData>>();
            var all = await this.serviceManager.GetAllServicesAsync();
            foreach (var service in all) {
                // Entries with no tuple or no client are skipped; each task is paired with its
                // service data so that bad services can be reloaded.
                if (service == null || service.Item2 == null) continue;
                var task = service.Item2.VerifyCommunicationServiceAsync(this.appSession.SessionIdentifier);
                result.Add(Tuple.Create(task, service.Item1));
            }
            return result;
        }

        // Stores Panel Data in the Device View
        private void Update(int id, SysPanelData data) {
            // A null data argument leaves the view and label unchanged.
            if (data != null) {
                this.deviceView.Setup(id, data);
                this.labelPanelName.Text = data.Name + " : " + data.Description;
                this.labelPanelName.BackColor = Color.White;
                this.panelView.PanelListUpdate(ref data);
            }
        }
        #endregion

        private async Task ReinitializeSelectedPanelsAsync() {
            foreach (var id in this.panelView.GetSelectedPanels()) {
                var service = await this.GetCommunicationServiceAsync(id);
                if(service != null) {
                    // Selected panels are handled one at a time, and a panel with no service is
                    // skipped.
                    service.Reinitialize(this.appSession.SessionIdentifier, id);
                    this.deviceView.Update(id, Interl.GetCSI(), Interl.GetValidationKey(), this.log.Version, this.log.Build);
                    SysPanelData.UpdateToLatestProgramNumber(this.appDbFactory, this.panelList[id]);
                }
            }
        }

        private async Task ReinitializeSelectedPanelsAsync(Action<int> preAction, Action<int> postAction) {
            foreach (var id in this.panelView.GetSelectedPanels()) {
                // preAction and postAction run for every selected id, even when no service is
                // found for it.
                preAction(id);
                var service = await this.GetCommunicationServiceAsync(id);
                if (service != null) {
                    service.Reinitialize(this.appSession.SessionIdentifier, id);
                    this.deviceView.Update(id, Interl.GetCSI(), Interl.GetValidationKey(), this.log.Version, this.log.Build);
                    SysPanelData.UpdateToLatestProgramNumber(this.appDbFactory, this.panelList[id]);
                }
                postAction(id);
            }
        }
    }
}
