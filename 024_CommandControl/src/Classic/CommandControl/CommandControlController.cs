using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Linq;
using System.Threading;
using Classic.Utilities;
using Classic.Utilities.Common;
using Classic.Utilities.Configuration;
using UdPluginApi;
using UdPluginApi.Events;
using UdPluginApi.Utilities;
using ZalvaRel.Configuration;

namespace Classic.CommandControl
{
    /// <summary>
    /// The command and control session of one Classic panel: it holds the panel's status devices
    /// and their records, polls the selected device type's flags on a one-shot timer that re-arms
    /// itself, and passes flag changes, clock drift, live events and warnings to the host through
    /// the callback fields. Joined from SYTELOR's CommandControlController (017) onto this family's
    /// panel interface (Classic.Utilities.IPanelConnection) and status device definitions.
    /// </summary>
    public class CommandControlController : ICommandController, IPanelStatusObserver
    {
        private const int LogCategoryId = 12649216;

        private readonly IUdFailureLog failureLog;

        public EventHandler<EventUdFileParameters> DeviceReportCallback;

        public EventHandler<EventUdDeviceControlProgressChangedParameters> DeviceControlProgressChangedCallback;

        public EventHandler<EventUdDeviceLog> DeviceLogCallback;

        public EventHandler<EventUdDeviceFlagsChangedParameters> UpdateFlagsCallback;

        public EventHandler<EventUdDeviceTimeChangedParameters> UpdateTimeCallback;

        public EventHandler<EventUdDeviceLiveLogChangedParameters> UpdateLiveLogCallback;

        public EventHandler<EventUdDeviceControlViewChangedParameters> DeviceControlViewActionCallback;

        private readonly IPanelConnection panelConnection;

        private readonly int deviceIdentifier;

        private readonly IDbConnection dbConnection;

        private readonly IFlagsUpdater flagsUpdater;

        private readonly List<StatusDeviceData> statusDevices;

        private ATSDevices selectedDeviceType = ATSDevices.NoneDevice;

        private readonly List<int> requestedDevices = new List<int>();

        private int? pendingDeviceIndex;

        /// <summary>
        /// Indicates that system time of connection device was updated at least after this date.
        /// </summary>
        private DateTime lastTimeCheck = DateTime.MinValue;

        private readonly TimeSpan timeCheckInterval = TimeSpan.FromMinutes(10);

        private Timer refreshTimer;

        private volatile bool stopped = true;

        private int statusRefreshDueTime = 500;

        /// <summary>
        /// The walk test the view started, until command and control stops or another starts.
        /// </summary>
        private WalkTestController walkTest;

        /// <summary>
        /// Reads the panel model and firmware from the database and builds the status device lists
        /// up front, so an unsupported firmware fails here rather than on the first poll.
        /// </summary>
        public CommandControlController(IUdFailureLog failureLog, IPanelConnection panelConnection, int deviceIdentifier, IDbConnection dbConnection)
        {
            this.failureLog = failureLog;
            this.panelConnection = panelConnection;
            this.flagsUpdater = panelConnection.CreateFlagsUpdater();
            this.deviceIdentifier = deviceIdentifier;
            this.dbConnection = dbConnection;
            DeviceItemData data;
            using (IDbCommand cmd = dbConnection.CreateCommand())
            {
                data = PanelModelData.GetPanelData(cmd, deviceIdentifier);
            }

            string controlDefinition = PanelModelData.ValueOf((PanelModel)data.Model).GetControlDefinition(data.FwVersion);
            if (controlDefinition == null)
            {
                throw new NotSupportedException(string.Format(CultureInfo.CurrentCulture, StringResources.Get(492851235), data.FwVersion));
            }

            this.statusDevices = new DeviceConfigReader(controlDefinition).GetDevices();
            foreach (StatusDeviceData statusDeviceData in this.statusDevices.Where(d => d.TableName != null))
            {
                this.LoadDeviceList(statusDeviceData);
            }
        }

        /// <summary>
        /// Delay in milliseconds between two flag reads of one poll.
        /// </summary>
        public int DelayBetweenFlag { get; set; }

        /// <summary>
        /// Delay in milliseconds between polls.
        /// </summary>
        public int StatusRefreshDueTime
        {
            get { return this.statusRefreshDueTime; }
            set { this.statusRefreshDueTime = value; }
        }

        /// <summary>
        /// One record per configured row of the device's table (Status bit 1 set), by index.
        /// </summary>
        private void LoadDeviceList(StatusDeviceData statusDeviceData)
        {
            statusDeviceData.DeviceList = new List<RecordData>();
            using (IDbCommand cmd = this.dbConnection.CreateCommand())
            {
                // Column and table names come from the device definitions, as in CommandControl.
                cmd.CommandText = string.Format("SELECT {0},{1} FROM {2} WHERE Status & 1 = 1 AND NodeId = @NodeId", statusDeviceData.IndexField, statusDeviceData.NameField, statusDeviceData.TableName);
                IDbDataParameter parameter = cmd.CreateParameter();
                parameter.ParameterName = "@NodeId";
                parameter.DbType = DbType.Int32;
                parameter.Value = this.deviceIdentifier;
                cmd.Parameters.Add(parameter);
                using (IDataReader reader = cmd.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        statusDeviceData.DeviceList.Add(new RecordData { Index = Convert.ToInt32(reader.GetValue(0)), Name = Convert.ToString(reader.GetValue(1)), Enable = true, Show = true });
                    }
                }
            }
        }

        /// <summary>
        /// The indexes of the panel's configured areas.
        /// </summary>
        public int[] GetAllAreas()
        {
            return this.GetDeviceIndexes(ATSDevices.AreasDev);
        }

        private int[] GetDeviceIndexes(ATSDevices deviceType)
        {
            lock (this.requestedDevices)
            {
                if (this.requestedDevices.Count > 0 && deviceType == this.selectedDeviceType)
                {
                    return this.requestedDevices.ToArray();
                }
            }
            StatusDeviceData device = this.statusDevices.FirstOrDefault(d => d.Id == (int)deviceType);
            if (device == null || device.DeviceList == null)
            {
                return new int[0];
            }
            return device.DeviceList.Where(r => r.Enable).Select(r => r.Index).ToArray();
        }

        /// <summary>
        /// Switches the device type the poll walks.
        /// </summary>
        public void RequestDeviceFlags(int selectedDeviceType)
        {
            this.selectedDeviceType = (ATSDevices)selectedDeviceType;
            this.flagsUpdater.ResetErrors(this.selectedDeviceType);
        }

        /// <summary>
        /// Action type 0 runs a command and re-reads the first target device on the next poll. Type
        /// 1 only changes which devices are polled. Any other type runs the command directly.
        /// </summary>
        public void PerformOperation(int deviceType, int commandId, int[] deviceList, int actionType, params object[] args)
        {
            if (deviceType == (int)ATSDevices.Transit)
            {
                this.PerformWalkTestOperation(commandId, deviceList, actionType, args);
                return;
            }
            if (deviceType == (int)ATSDevices.Log)
            {
                switch (commandId)
                {
                    case 4:
                        commandId = (int)SetOperation.DisableLiveEventsLog;
                        break;
                    case 5:
                        commandId = (int)SetOperation.EnableLiveEventsLog;
                        break;
                    case 3:
                    case 6:
                    case 7:
                        this.Warn(new NotSupportedException(ATSDevices.Log + "/" + commandId));
                        return;
                }
                this.PerformSetOperation((SetOperation)commandId, args);
                return;
            }
            if (actionType == 1)
            {
                lock (this.requestedDevices)
                {
                    this.requestedDevices.Clear();
                    this.requestedDevices.AddRange(deviceList);
                }
                this.RequestDeviceFlags(deviceType);
                this.ScheduleRefresh(200);
                return;
            }
            this.panelConnection.PerformOperation((ATSDevices)deviceType, commandId, deviceList, this.Info, this.Warn, args);
            if (actionType == 0 && deviceList != null && deviceList.Length > 0)
            {
                this.pendingDeviceIndex = deviceList[0];
            }
            if (deviceType == (int)ATSDevices.PanelDev && commandId == 1)
            {
                // Forces the next poll to read the panel time again.
                this.lastTimeCheck = DateTime.MinValue;
                this.ScheduleRefresh(200);
            }
        }

        /// <summary>
        /// The walk test, as the view offers it (device kind Transit; command 10 the user walk test, 11 the
        /// engineer's, as the view's router opens its form): action 0 starts it on the selected areas, which opens
        /// its form; the form's actions (WalkTestAction) go to the running walk test, whose replies reach the form
        /// as view changes. A failure is reported as a warning.
        /// </summary>
        private void PerformWalkTestOperation(int commandId, int[] areas, int actionType, object[] args)
        {
            try
            {
                if (actionType == 0)
                {
                    this.StopWalkTest();
                    this.walkTest = new WalkTestController(this.panelConnection, this.deviceIdentifier, (SetOperation)commandId, areas ?? new int[0], this.DeviceControlViewActionCallback, this.DeviceLogCallback);
                    this.walkTest.Device = ATSDevices.Transit;
                    Exception error = ((IPanelTask)this.walkTest).HandleLoad();
                    if (error != null)
                    {
                        this.Warn(error);
                    }
                    return;
                }
                if (this.walkTest != null)
                {
                    this.walkTest.PerformOperation((WalkTestAction)actionType, args);
                }
            }
            catch (Exception ex)
            {
                this.Warn(ex);
            }
        }

        /// <summary>
        /// The view's log and live-log commands (device kind Log) are the panel's set operations by number, as its
        /// review commands send them (SetOperation), with the command's first argument as the value; its menu's stop
        /// and enable live log (4 and 5) are the live log's off and on, and its log options, disable log and copy log
        /// (3, 6 and 7) have no set operation and are refused. An operation the panel link doesn't perform, or a
        /// failure, is reported as a warning.
        /// </summary>
        private void PerformSetOperation(SetOperation operation, object[] args)
        {
            try
            {
                if (!this.panelConnection.PerformSetOperation(operation, args != null && args.Length > 0 ? args[0] : null))
                {
                    this.Warn(new NotSupportedException(ATSDevices.Log + "/" + operation));
                }
            }
            catch (Exception ex)
            {
                this.Warn(ex);
            }
        }

        private void StopWalkTest()
        {
            WalkTestController running = Interlocked.Exchange(ref this.walkTest, null);
            if (running != null)
            {
                // The walk test's own stop: its poll timer ends and its panel control is released.
                running.PerformOperation(WalkTestAction.Stop);
            }
        }

        void ICommandController.Start()
        {
            this.stopped = false;
            this.ScheduleRefresh(this.StatusRefreshDueTime);
        }

        /// <summary>
        /// Sets a flag (a pending timer still fires once, sees the flag and does not re-arm) and ends the walk
        /// test.
        /// </summary>
        void ICommandController.Stop()
        {
            this.stopped = true;
            this.StopWalkTest();
        }

        void ICommandController.Reconnect(string login)
        {
        }

        private void ScheduleRefresh(int dueTime)
        {
            if (this.refreshTimer != null)
            {
                return;
            }
            Timer timer = new Timer(this.OnRefreshTimer);
            if (Interlocked.CompareExchange<Timer>(ref this.refreshTimer, timer, null) != null)
            {
                timer.Dispose();
                return;
            }
            timer.Change(dueTime, Timeout.Infinite);
        }

        /// <summary>
        /// One poll: the panel time every ten minutes, then the flags of the selected type's
        /// devices, the device just commanded first. A timeout ends polling until the next request.
        /// </summary>
        private void OnRefreshTimer(object state)
        {
            Interlocked.Exchange<Timer>(ref this.refreshTimer, null);
            if (this.stopped)
            {
                return;
            }
            DateTime now = DateTime.Now;
            if (now - this.lastTimeCheck > this.timeCheckInterval)
            {
                this.lastTimeCheck = now;
                object obj = this.panelConnection.PerformGetOperation(GetOperation.DateTimeOperation);
                if (obj is DateTime)
                {
                    this.UpdateTime((DateTime)obj - now);
                }
            }
            ATSDevices deviceType = this.selectedDeviceType;
            if (deviceType != ATSDevices.NoneDevice)
            {
                if (this.pendingDeviceIndex != null)
                {
                    if (!this.RefreshDeviceFlags(deviceType, this.pendingDeviceIndex.Value))
                    {
                        return;
                    }
                    this.pendingDeviceIndex = null;
                }
                foreach (int index in this.GetDeviceIndexes(deviceType))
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
                    if (!this.RefreshDeviceFlags(deviceType, index))
                    {
                        return;
                    }
                    if (this.DelayBetweenFlag > 0)
                    {
                        Thread.Sleep(this.DelayBetweenFlag);
                    }
                }
            }
            if (!this.stopped)
            {
                this.ScheduleRefresh(this.StatusRefreshDueTime);
            }
        }

        /// <summary>
        /// Returns false only on a timeout, which aborts the current poll.
        /// </summary>
        private bool RefreshDeviceFlags(ATSDevices deviceType, int deviceIndex)
        {
            try
            {
                IDictionary<string, bool> statusFlags = this.flagsUpdater.GetStatusFlags(deviceType, deviceIndex, this.Info, this.Warn);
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
            catch (Exception ex2)
            {
                if (this.failureLog.LogOn)
                {
                    this.failureLog.Write(string.Format("Get flags error: Type {0}, Untis {1} {2}", deviceType, deviceIndex, ex2));
                }
                this.Warn(ex2);
            }
            return true;
        }

        public void UpdateDeviceFlags(int deviceType, int deviceIndex, IDictionary<string, bool> deviceFlags)
        {
            if (this.UpdateFlagsCallback != null)
            {
                this.UpdateFlagsCallback(this, new EventUdDeviceFlagsChangedParameters(this.deviceIdentifier, deviceType, deviceIndex, deviceFlags));
            }
        }

        public void UpdateTime(TimeSpan timeSpan)
        {
            if (this.UpdateTimeCallback != null)
            {
                this.UpdateTimeCallback(this, new EventUdDeviceTimeChangedParameters(this.deviceIdentifier, timeSpan, 0, 0, 0, 0, 0));
            }
        }

        /// <summary>
        /// A live event of the panel goes to the host's live log.
        /// </summary>
        public bool LogEvent(DateTime timeStamp, int uniqueId, int type, int eventId, int eventSource, int sourceId, string eventText, int? area, long? details)
        {
            if (this.UpdateLiveLogCallback != null)
            {
                this.UpdateLiveLogCallback(this, new EventUdDeviceLiveLogChangedParameters(this.deviceIdentifier, timeStamp, uniqueId, type, eventId, eventSource, sourceId, eventText, area, details));
            }
            return true;
        }

        /// <summary>
        /// Also reports progress 50 with the message, but only while a log callback is attached.
        /// </summary>
        public void Warn(Exception warning)
        {
            if (this.DeviceLogCallback != null)
            {
                this.DeviceLogCallback(this, new EventUdDeviceLog(this.deviceIdentifier, UdLogSeverity.Warning, LogCategoryId, warning.Message));
                if (this.DeviceControlProgressChangedCallback != null)
                {
                    this.DeviceControlProgressChangedCallback(this, new EventUdDeviceControlProgressChangedParameters(this.deviceIdentifier, 50, warning.Message, UdLogSeverity.Warning));
                }
            }
        }

        public void Info(int code, string message)
        {
            if (this.DeviceLogCallback != null)
            {
                this.DeviceLogCallback(this, new EventUdDeviceLog(this.deviceIdentifier, UdLogSeverity.Information, code, message));
            }
        }
    }
}
