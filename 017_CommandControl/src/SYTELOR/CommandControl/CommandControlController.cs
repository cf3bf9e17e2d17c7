/*
 * Polls a panel connection for device status flags on a self-rescheduling one-shot timer and
 * forwards results, log lines, time offsets and event data through its public callback fields. The
 * constructor resolves the panel model's control definition from the database and fills each
 * device list with positions 1..max, enabling those that have a database row. PerformOperation
 * either sends a command to the panel or records which devices, type and arguments the next pass
 * should query. Start arms the timer, and each pass checks the clock, queries infrastructure, the
 * selected devices and optional modules, then re-arms itself unless stopped or a query timed out.
 */
using SYTELOR.Config;
using SYTELOR.Config.Resources;
using SYTELOR.Utilities;
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Linq;
using System.Threading;

using UdPluginApi;
using UdPluginApi.Events;
using UdPluginApi.Utilities;
using ZalvaRel.Configuration;
using UdPluginApi.Data;

namespace SYTELOR.CommandControl
{
    public class CommandControlController : ICommandController, ILiveEventListener, IPanelStatusObserver
    {
        private readonly IUdFailureLog failureLog;

        public EventHandler<EventUdFileParameters> DeviceReportCallback;

        public EventHandler<EventUdDeviceControlProgressChangedParameters> DeviceControlProgressChangedCallback;

        public EventHandler<EventUdDeviceLog> DeviceLogCallback;

        public EventHandler<EventUdDeviceFlagsChangedParameters> UpdateFlagsCallback;

        public EventHandler<EventUdDeviceTimeChangedParameters> UpdateTimeCallback;

        public EventHandler<EventUdDeviceControlViewChangedParameters> DeviceControlViewActionCallback;

        private readonly IPanelConnection panelConnection;

        private readonly int deviceIdentifier;

        private readonly IDbConnection dbConnection;

        private CDC4Devices selectedDeviceType;

        private readonly ControlLoader controlLoader;

        private readonly IFlagsUpdater flagsUpdater;

        /// <summary>
        /// Device indexes the poll loop queries, replaced by each actionType 1 request; while it is
        /// empty, IsDeviceListChanged reports no change.
        /// </summary>
        private readonly List<int> requestedDevices;

        /// <summary>
        /// Copy of the arguments from the last actionType 1 request; for device type 1004 the first
        /// is the query parameter and the rest are module indexes, and its reference is compared
        /// during polling to notice a newer request.
        /// </summary>
        private object[] requestedArgs;

        /// <summary>
        /// Device index from the last actionType 0 operation, refreshed at the start of the next
        /// pass's device loop and then cleared.
        /// </summary>
        private int? pendingDeviceIndex;

        /// <summary>
        /// Time of the last live event; a refresh pass skips polling while this is less than two
        /// seconds old.
        /// </summary>
        private DateTime? lastEventTime;

        /// <summary>
        /// Indicates that system time of connection device was updated at least after this date.
        /// </summary>
        private DateTime lastTimeCheck = DateTime.Now;

        /// <summary>
        /// One-shot timer for the next refresh pass; it is non-null only while a pass is armed,
        /// which lets ScheduleRefresh keep a single pending pass.
        /// </summary>
        protected Timer refreshTimer;

        /// <summary>
        /// Set by Stop and checked between the steps of a pass, so a pass ends early and does not
        /// re-arm the timer.
        /// </summary>
        protected bool stopped;

        protected List<int> devIndex = new List<int>();

        private int statusRefreshDueTime = 550;

        /// <summary>
        /// Check connection device system time not more often then this interval.
        /// </summary>
        private readonly TimeSpan timeCheckInterval = TimeSpan.FromMinutes(10);

        /// <summary>
        /// Reads the panel's model and firmware version from the database, picks the matching
        /// control definition and loader, and fills the device lists; throws NotSupportedException
        /// when that firmware has no control definition.
        /// </summary>
        public CommandControlController(IUdFailureLog failureLog, IPanelConnection panelConnection, int deviceIdentifier, IDbConnection dbProvider)
        {
            this.failureLog = failureLog;
            this.panelConnection = panelConnection;
            this.flagsUpdater = panelConnection.CreateFlagsUpdater();
            this.deviceIdentifier = deviceIdentifier;
            this.dbConnection = dbProvider;
            this.selectedDeviceType = CDC4Devices.SYTELOR_df;
            this.requestedDevices = new List<int>();
            DeviceItemData data;
            using (IDbCommand cmd = dbProvider.CreateCommand())
            {
                data = global::SYTELOR.Utilities.Configuration.PanelModelData.GetPanelData(cmd, deviceIdentifier);
            }

            string controlDefinition = global::SYTELOR.Utilities.Configuration.PanelModelData.ValueOf((global::SYTELOR.Utilities.Configuration.PanelModel)data.Model).GetControlDefinition(data.FwVersion);
            if (controlDefinition == null)
            {
                throw new NotSupportedException(string.Format(CultureInfo.CurrentCulture, S.LivePanelModel_NoXmlAvailableForFirmwareRevision, data.FwVersion));
            }

            ILoaderContext xmlLoader = global::SYTELOR.Utilities.Configuration.PanelModelData.ValueOf((global::SYTELOR.Utilities.Configuration.PanelModel)data.Model).GetLoaderContext(data.FwVersion);
            this.controlLoader = new ControlLoader(xmlLoader, controlDefinition);
            DeviceInfo deviceInfo = new DeviceInfo(data);
            this.LoadDeviceLists(this.controlLoader.SelectDeviceList(), deviceInfo);
        }

        public int StatusRefreshDueTime
        {
            get
            {
                return this.statusRefreshDueTime;
            }
            set
            {
                // Clamps to 500..5000 ms: setting 100 gives 500, 8000 gives 5000, and 1200 stays
                // 1200; the initial 550 is assigned to the field without passing through this
                // setter.
                this.statusRefreshDueTime = Math.Max(500, Math.Min(value, 5000));
            }
        }

        /// <summary>
        /// The indexes of the panel's configured areas (written after Classic's controller, for arm all and disarm
        /// all).
        /// </summary>
        public int[] GetAllAreas()
        {
            // Returns the indexes of enabled AreasDev entries, or an empty array when that list or
            // its DeviceList is absent; disabled positions are left out.
            global::SYTELOR.Utilities.StatusDeviceData areas = this.controlLoader.SelectDeviceList().FirstOrDefault(d => d.Id == (int)CDC4Devices.AreasDev);
            return areas == null || areas.DeviceList == null ? new int[0] : areas.DeviceList.Where(r => r.Enable).Select(r => r.Index).ToArray();
        }

        public void RequestDeviceFlags(int selectedDeviceType)
        {
            // Changes the type the poll loop compares against; a running pass that notices the
            // change re-arms itself at 200 ms.
            this.selectedDeviceType = (CDC4Devices)selectedDeviceType;
            this.flagsUpdater.ResetErrors(this.selectedDeviceType);
        }

        public void PerformOperation(int deviceType, int commandId, int[] deviceList, int actionType, params object[] args)
        {
            // actionType 0 sends the command and marks its first device for an early refresh, 1
            // only stores a status request for the poll loop, and any other value sends the
            // command without marking a device.
            if (actionType == 0 || actionType == 1)
            {
                if (actionType != 1)
                {
                    this.panelConnection.PerformOperation((CDC4Devices)deviceType, commandId, deviceList,
                        this.Info, this.Warn, args);
                    // deviceList must hold at least one element here, or the indexing throws.
                    this.pendingDeviceIndex = deviceList[0];
                }
                else
                {
                    // Clone gives a new array reference, so a pass still iterating the previous
                    // arguments sees requestArgs != requestedArgs and restarts.
                    this.requestedArgs = (object[])args.Clone();
                    this.requestedDevices.Clear();
                    this.requestedDevices.AddRange(deviceList);
                    this.RequestDeviceFlags(deviceType);
                    // The 200 ms due time takes effect only when no timer is armed, because
                    // ScheduleRefresh leaves an existing timer alone.
                    this.ScheduleRefresh(200);
                }
            }
            else
            {
                this.panelConnection.PerformOperation((CDC4Devices)deviceType, commandId, deviceList,
                     this.Info, this.Warn, args);
                if (deviceType == 1 && commandId == 1)
                {
                    // MinValue forces the ten-minute clock check to run on the next pass.
                    this.lastTimeCheck = DateTime.MinValue;
                    this.ScheduleRefresh(200);
                }
            }
        }

        private void LoadDeviceLists(List<global::SYTELOR.Utilities.StatusDeviceData> list, DeviceInfo deviceInfo)
        {
            foreach (global::SYTELOR.Utilities.StatusDeviceData statusDeviceData in list)
            {
                // Entries without a table name get no DeviceList from this loop.
                if (statusDeviceData.TableName != null)
                {
                    this.LoadDeviceList(statusDeviceData, deviceInfo);
                }
            }
        }

        private void LoadDeviceList(global::SYTELOR.Utilities.StatusDeviceData statusDeviceDataItem, DeviceInfo deviceInfo)
        {
            // Builds one record per position 1..max, with max taken from DeviceInfo under the enum
            // name of the list's Id; for example, max 4 with rows for 1 and 3 gives four records,
            // 1 and 3 enabled and named, 2 and 4 disabled with empty names.
            statusDeviceDataItem.DeviceList = new List<global::SYTELOR.Utilities.RecordData>();
            string name = Enum.GetName(typeof(CDC4Devices), statusDeviceDataItem.Id);
            int max = 0;
            string text;
            deviceInfo.GetDeviceRange(name, out text, out max);
            statusDeviceDataItem.Min = 1;
            statusDeviceDataItem.Max = max;
            string s;
            // Without a name field the query selects by position only; otherwise it also selects
            // the name column, in both cases for this device identifier.
            if (string.IsNullOrWhiteSpace(statusDeviceDataItem.NameField))
            {
                s = string.Format(PanelConstants.AvailableItemsAsPosition, statusDeviceDataItem.IndexField, statusDeviceDataItem.TableName, this.deviceIdentifier);
            }
            else
            {
                s = string.Format(PanelConstants.AvailableItemsAsNameWithPosition, statusDeviceDataItem.IndexField, statusDeviceDataItem.NameField, statusDeviceDataItem.TableName, this.deviceIdentifier);
            }

            List<object[]> rows = DBMgr.GetArray(this.dbConnection.CreateCommand(), s);
            for (int i = 1; i <= statusDeviceDataItem.Max; i++)
            {
                global::SYTELOR.Utilities.RecordData recordData = new global::SYTELOR.Utilities.RecordData
                {
                    Index = i,
                    Name = string.Empty,
                    Enable = false,
                    Show = true
                };
                foreach (object[] row in rows)
                {
                    // row[0] is unboxed straight to int, so the index column must come back as an
                    // Int32.
                    if (i == (int)row[0])
                    {
                        recordData.Name = row[1].ToString();
                        recordData.Enable = true;
                        break;
                    }
                }
                statusDeviceDataItem.DeviceList.Add(recordData);
            }
        }

        /// <summary>
        /// Clears stopped and arms the first pass at StatusRefreshDueTime; this also resumes
        /// polling after a timeout has ended the chain.
        /// </summary>
        void ICommandController.Start()
        {
            this.stopped = false;
            this.ScheduleRefresh(this.StatusRefreshDueTime);
        }

        void ICommandController.Stop()
        {
            // Only sets the flag: an armed timer still fires, but its pass frees the timer slot
            // and returns at the first check.
            this.stopped = true;
        }

        void ICommandController.Reconnect(string ipString)
        {
        }

        void ILiveEventListener.SetEventData(object[] data)
        {
            // The data goes to the control-view callback as a ShowParameters action, and the
            // timestamp pauses flag polling for two seconds.
            this.UpdateDeviceControlViewActionCallback(data);
            this.lastEventTime = new DateTime?(DateTime.Now);
        }

        void IPanelStatusObserver.Warn(Exception warning)
        {
            if (this.DeviceLogCallback != null)
            {
                // This explicit implementation only logs, whereas the public Warn also reports
                // progress.
                this.DeviceLogCallback(this, new EventUdDeviceLog(this.deviceIdentifier, UdLogSeverity.Warning, 12649216, warning.Message));
            }
        }

        private void ScheduleRefresh(int dueTime)
        {
            // Only one pass is armed at a time; a request made while a timer exists is ignored,
            // whatever its due time.
            if (this.refreshTimer != null)
            {
                return;
            }
            // The single-argument Timer constructor passes the timer itself as state, which
            // OnRefreshTimer uses to recognise which timer fired.
            Timer timer = new Timer(this.OnRefreshTimer);
            // A period of -1 makes it fire once; each pass re-arms explicitly.
            timer.Change(dueTime, -1);
            // Installs the timer only if the slot is still empty; the thread that loses the race
            // disposes its extra timer.
            if (Interlocked.CompareExchange<Timer>(ref this.refreshTimer, timer, null) != null)
            {
                timer.Dispose();
            }
        }

        private void OnRefreshTimer(object state)
        {
            Timer timer = (Timer)state;
            // Clears the slot only if it still holds this timer, freeing it for the next
            // ScheduleRefresh; a stale timer returns without doing any work.
            if (Interlocked.CompareExchange<Timer>(ref this.refreshTimer, null, timer) != timer)
            {
                return;
            }
            if (this.stopped)
            {
                return;
            }
            DateTime now = DateTime.Now;
            // Check does the panel connection support the system time getter and whether its time was updated quite long time ago.
            if (now - this.lastTimeCheck > timeCheckInterval)
            {
                this.lastTimeCheck = now;
                object obj = this.panelConnection.PerformGetOperation(GetOperation.DateTimeOperation);
                if (obj is DateTime)
                {
                    DateTime dt = (DateTime)obj;
                    this.UpdateTime(dt - now);
                }
            }

            if (this.stopped)
            {
                return;
            }
            // Live events arrived within the last two seconds, so this pass skips polling and
            // retries after the normal delay.
            if (this.lastEventTime != null && DateTime.Now.Subtract(this.lastEventTime.Value) < TimeSpan.FromSeconds(2.0))
            {
                this.ScheduleRefresh(this.StatusRefreshDueTime);
                return;
            }

            //Infrastructure always exists. Make a hard check before query it as well.
            if (!this.RefreshDeviceFlags(CDC4Devices.SYTELOR_Infrastructure, 16, 0))
            {
                // A timeout ends the pass without re-arming, so polling stays off until Start or
                // PerformOperation calls ScheduleRefresh again.
                return;
            }
            if (this.stopped)
            {
                return;
            }
            // The type is captured once, so a RequestDeviceFlags call during the loop shows up as
            // a mismatch with the field.
            CDC4Devices deviceType = this.selectedDeviceType;
            int[] deviceIndexes = this.GetDeviceIndexes(deviceType);
            foreach (int deviceIndex in deviceIndexes)
            {
                if (this.stopped)
                {
                    return;
                }
                if (deviceType != this.selectedDeviceType)
                {
                    this.ScheduleRefresh(200);
                    return;
                }
                // The lists are compared only by count; a different count restarts the pass after
                // 200 ms.
                if (this.IsDeviceListChanged(deviceIndexes))
                {
                    this.ScheduleRefresh(200);
                    return;
                }
                // A device touched by a direct operation is refreshed before the next listed
                // device and then cleared.
                if (this.pendingDeviceIndex != null)
                {
                    if (!this.RefreshDeviceFlags(deviceType, this.pendingDeviceIndex.Value, 0))
                    {
                        return;
                    }
                    this.pendingDeviceIndex = null;
                }
                if (!this.RefreshDeviceFlags(deviceType, deviceIndex, 0))
                {
                    return;
                }
            }
            object[] requestArgs = this.requestedArgs;
            // Module queries need a parameter plus at least one module: args {5, 2, 3} query
            // modules 2 and 3 with parameter 5.
            if ((int)deviceType == 1004 && requestArgs != null && requestArgs.Length > 1)
            {
                int parameter = (int)requestArgs[0];
                for (int j = 1; j < requestArgs.Length; j++)
                {
                    int moduleIndex = (int)requestArgs[j];
                    if (this.stopped)
                    {
                        return;
                    }
                    if (deviceType != this.selectedDeviceType || this.IsDeviceListChanged(deviceIndexes) || requestArgs != this.requestedArgs)
                    {
                        this.ScheduleRefresh(200);
                        return;
                    }
                    if (!this.RefreshDeviceFlags(CDC4Devices.SYTELOR_Scr_Module, moduleIndex, parameter))
                    {
                        return;
                    }
                }
            }
            if (this.stopped)
            {
                return;
            }
            // On normal completion the timer is re-armed after the configured delay.
            this.ScheduleRefresh(this.StatusRefreshDueTime);
        }

        /// <summary>
        /// Queries one device's flags and publishes them; it returns false only on
        /// TimeoutException, so the caller ends the pass, while other errors are logged and warned
        /// but let polling continue.
        /// </summary>
        private bool RefreshDeviceFlags(CDC4Devices deviceType, int deviceIndex, int param)
        {
            try
            {
                IDictionary<string, bool> statusFlags = this.flagsUpdater.GetStatusFlags(deviceType, deviceIndex, param, this.Info, this.Warn);
                this.UpdateDeviceFlags((int)deviceType, deviceIndex, statusFlags);
            }
            catch (TimeoutException ex)
            {
                if (this.failureLog.LogOn)
                {
                    this.failureLog.Write(string.Format("Get flags timeout: Type {0}, Untis {1} {2}", deviceType, deviceIndex, ex));
                }
                this.Warn(ex);
                return false;
            }
            catch (Exception ex)
            {
                if (this.failureLog.LogOn)
                {
                    this.failureLog.Write(string.Format("Get flags error: Type {0}, Untis {1} {2}", deviceType, deviceIndex, ex));
                }
                this.Warn(ex);
            }
            return true;
        }

        /// <summary>
        /// Reports a change only while a request is active and the given array's length differs
        /// from the requested count; lists of equal length with different indexes count as
        /// unchanged.
        /// </summary>
        private bool IsDeviceListChanged(int[] currentDeviceList)
        {
            if (this.requestedDevices.Count == 0)
            {
                return false;
            }
            if (currentDeviceList.Length == this.requestedDevices.Count)
            {
                return false;
            }
            return true;
        }

        private int[] GetDeviceIndexes(CDC4Devices deviceType)
        {
            // Returns a snapshot array of the requested indexes taken under a lock on the list, so
            // later edits do not alter a running loop.
            lock (this.requestedDevices)
            {
                if (this.requestedDevices != null)
                {
                    return this.requestedDevices.ToArray();
                }
            }
            List<global::SYTELOR.Utilities.StatusDeviceData> statusDeviceData = this.controlLoader.SelectDeviceList();
            global::SYTELOR.Utilities.StatusDeviceData selectedDeviceData = null;
            foreach (global::SYTELOR.Utilities.StatusDeviceData deviceData in statusDeviceData)
            {
                if (deviceData.Id == (int)deviceType)
                {
                    selectedDeviceData = deviceData;
                    break;
                }
            }
            if (selectedDeviceData == null)
            {
                return new int[0];
            }
            List<int> list = new List<int>();
            foreach (global::SYTELOR.Utilities.RecordData recordData in selectedDeviceData.DeviceList)
            {
                list.Add(recordData.Index);
            }
            return list.ToArray();
        }

        public void UpdateDeviceFlags(int deviceType, int deviceIndex, IDictionary<string, bool> deviceFlags)
        {
            // Subscriber exceptions are caught, logged when the failure log is on, and raised as a
            // warning so polling continues.
            try
            {
                if (this.UpdateFlagsCallback != null)
                {
                    this.UpdateFlagsCallback(this, new EventUdDeviceFlagsChangedParameters(this.deviceIdentifier, deviceType, deviceIndex, deviceFlags));
                }

            }
            catch (Exception scdError)
            {
                if (this.failureLog.LogOn)
                {
                    this.failureLog.Write(string.Format("Change flags error: Type {0}, Untis {1}, flags {2} {3}.", deviceType, deviceIndex, deviceFlags, scdError));
                }
                this.Warn(scdError);
            }
        }

        public void UpdateDeviceControlViewActionCallback(object[] data)
        {
            try
            {
                if (this.DeviceControlViewActionCallback != null)
                {
                    this.DeviceControlViewActionCallback(this, new EventUdDeviceControlViewChangedParameters(this.deviceIdentifier, 0, 0, ControlViewAction.ShowParameters, 0, data));
                }

            }
            catch (Exception scdError)
            {
                if (this.failureLog.LogOn)
                {
                    this.failureLog.Write(string.Format("Show parameters error: {0}.", data, scdError));
                }
                this.Warn(scdError);
            }
        }

        /// <summary>
        /// Logs the message as a warning with the fixed code and, only when a log subscriber
        /// exists, also posts progress 50 with the same text.
        /// </summary>
        public void Warn(Exception warning)
        {
            if (this.DeviceLogCallback != null)
            {
                this.DeviceLogCallback(this,
                    new EventUdDeviceLog(this.deviceIdentifier, UdLogSeverity.Warning, 12649216, warning.Message));
                if (this.DeviceControlProgressChangedCallback != null)
                {
                    this.DeviceControlProgressChangedCallback(this,
                        new EventUdDeviceControlProgressChangedParameters(this.deviceIdentifier, 50, warning.Message, UdLogSeverity.Warning));
                }
            }
        }

        /// <summary>
        /// string.Format runs before logging, so placeholders in message that args do not cover
        /// throw FormatException here.
        /// </summary>
        public void Info(int code, string message, object[] args)
        {
            if (this.DeviceLogCallback != null)
            {
                this.DeviceLogCallback(this,
                    new EventUdDeviceLog(this.deviceIdentifier, UdLogSeverity.Information, code, string.Format(message, args)));
            }
        }

        public void Info(int code, string message)
        {
            if (this.DeviceLogCallback != null)
            {
                this.DeviceLogCallback(this,
                    new EventUdDeviceLog(this.deviceIdentifier, UdLogSeverity.Information, code, message));
            }
        }

        public void UpdateTime(TimeSpan timeSpan)
        {
            if (this.UpdateTimeCallback != null)
            {
                // Only the offset is filled; the remaining numeric fields are passed as zero.
                this.UpdateTimeCallback(this, new EventUdDeviceTimeChangedParameters(this.deviceIdentifier, timeSpan, 0, 0, 0, 0, 0));
            }
        }
    }
}
