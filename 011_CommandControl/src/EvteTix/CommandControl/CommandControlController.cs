using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Threading;
using EvteTix.Config;
using EvteTix.Utilities;
using UdPluginApi;
using UdPluginApi.Data;
using UdPluginApi.Events;
using UdPluginApi.Framework;
using UdPluginApi.Utilities;
using ZalvaRel.Configuration;

namespace EvteTix.CommandControl
{
    /// <summary>
    /// The command and control session of one panel: it holds the panel's status devices and their
    /// records, reads their flags from the panel for the reports, polls the selected entity while
    /// started, and passes the panel's status pushes to the host through the callback fields.
    /// Written after SYTELOR's CommandControlController (017), on this family's panel interface.
    /// </summary>
    public class CommandControlController : ICommandController, IPanelStatusObserver
    {
        public EventHandler<EventUdFileParameters> DeviceReportCallback;
        public EventHandler<EventUdDeviceControlProgressChangedParameters> DeviceControlProgressChangedCallback;
        public EventHandler<EventUdDeviceLog> DeviceLogCallback;
        public EventHandler<EventUdDeviceFlagsChangedParameters> UpdateFlagsCallback;
        public EventHandler<EventUdDeviceTimeChangedParameters> UpdateTimeCallback;
        public EventHandler<EventUdDeviceLiveLogChangedParameters> UpdateLiveLogCallback;
        public EventHandler<EventUdDeviceControlViewChangedParameters> DeviceControlViewActionCallback;

        private const int LogCategoryId = 12649216;

        private readonly IUdFailureLog failureLog;
        private readonly IActiveSystemControl panelConnection;
        private readonly int deviceIdentifier;
        private readonly List<StatusDeviceData> statusDevices;
        private ATSDevices selectedDevice = (ATSDevices)(-1);
        private Timer refreshTimer;
        private volatile bool stopped = true;

        /// <summary>
        /// The login the session was last reconnected under.
        /// </summary>
        public string UserLogin { get; private set; }

        /// <summary>
        /// Reads the panel's model and firmware from the database and loads its status devices and
        /// their records, so an unsupported firmware fails here.
        /// </summary>
        public CommandControlController(IUdFailureLog failureLog, IActiveSystemControl panelConnection, int deviceIdentifier, IUdDbConnectionFactory dbConnectionFactory)
        {
            this.failureLog = failureLog;
            this.panelConnection = panelConnection;
            this.deviceIdentifier = deviceIdentifier;
            this.statusDevices = CommandControlView.LoadStatusDevices(failureLog, deviceIdentifier, dbConnectionFactory);

            DeviceItemData panelData;
            using (IDbConnection conn = dbConnectionFactory.CreateConnection())
            using (IDbCommand cmd = conn.CreateCommand())
            {
                panelData = PanelModelData.GetPanelData(cmd, deviceIdentifier);
            }

            var pd = PanelModelData.ValueOf((PanelModel)panelData.Model);
            var ctx = pd.GetLoaderContext(panelData.FwVersion);
            var entities = new EntitiesDefinition(pd.GetEntitiesDefinition(panelData.FwVersion), ctx, StringResolver.GetString(1527010506));
            foreach (StatusDeviceData statusDeviceData in statusDevices.Where(d => d.TableName != null))
            {
                this.LoadDeviceList(statusDeviceData, entities, dbConnectionFactory);
            }
        }

        /// <summary>
        /// One record per index from 1 to the entity's limit; indexes with no database row stay
        /// disabled with an empty name.
        /// </summary>
        private void LoadDeviceList(StatusDeviceData statusDeviceData, EntitiesDefinition entities, IUdDbConnectionFactory dbConnectionFactory)
        {
            string deviceName;
            int max;
            entities.GetDeviceInfo((ATSDevices)statusDeviceData.Id, out deviceName, out max);
            statusDeviceData.Min = 1;
            statusDeviceData.Max = max;
            statusDeviceData.DeviceList = new List<RecordData>();

            string command = string.Format(StringResolver.GetString(1527011881), new object[] { statusDeviceData.IndexField, statusDeviceData.NameField, statusDeviceData.TableName, this.deviceIdentifier });
            List<object[]> rows;
            using (var conn = dbConnectionFactory.CreateConnection())
            using (var cmd = conn.CreateCommand())
            {
                rows = DBMgr.GetArray(cmd, command);
            }

            for (int i = 1; i <= max; i++)
            {
                var record = new RecordData { Index = i, Name = string.Empty, Enable = false, Show = true };
                object[] row = rows.FirstOrDefault(r => Convert.ToInt32(r[0]) == i);
                if (row != null)
                {
                    record.Name = row[1].ToString();
                    record.Enable = true;
                }

                statusDeviceData.DeviceList.Add(record);
            }
        }

        /// <summary>
        /// The status device of this entity, or null when the panel has none.
        /// </summary>
        public StatusDeviceData GetDevice(ATSDevices device)
        {
            return statusDevices.FirstOrDefault(d => d.Id == (int)device);
        }

        /// <summary>
        /// The flags of every configured record of the entity, read from the panel and keyed by the
        /// record's index; null when the entity has no records.
        /// </summary>
        internal ZoneStateMap GetDevices(ATSDevices device)
        {
            StatusDeviceData data = GetDevice(device);
            if (data == null || data.DeviceList == null)
            {
                return null;
            }

            int[] indexes = data.DeviceList.Where(r => r.Enable).Select(r => r.Index).ToArray();
            IList<IDictionary<string, bool>> states = panelConnection.UpdateDeviceStatuses(indexes.Select(i => new KeyValuePair<int, int>((int)device, i)).ToArray());
            var map = new ZoneStateMap();
            for (int i = 0; i < indexes.Length && i < states.Count; i++)
            {
                map.Add(indexes[i], states[i]);
            }

            return map;
        }

        /// <summary>
        /// The status devices whose report element is among the requested ones.
        /// </summary>
        internal StatusDeviceData[] GetMainDevices(DiagnosticReportElement reportElements)
        {
            return statusDevices.Where(d => d.ReportId != 0 && ((int)reportElements & d.ReportId) == d.ReportId).ToArray();
        }

        public DateTime GetServerDateTimeUTC()
        {
            return DateTime.UtcNow;
        }

        /// <summary>
        /// The entity whose flags the poll reads from now on.
        /// </summary>
        public void RequestDeviceFlags(ATSDevices device)
        {
            selectedDevice = device;
        }

        void ICommandController.Start()
        {
            stopped = false;
            refreshTimer = new Timer(Refresh, null, 500, Timeout.Infinite);
        }

        void ICommandController.Stop()
        {
            stopped = true;
            Timer timer = refreshTimer;
            if (timer != null)
            {
                timer.Dispose();
            }
        }

        void ICommandController.Reconnect(string login)
        {
            UserLogin = login;
        }

        /// <summary>
        /// Reads the selected entity's flags and passes them on, then re-arms unless stopped.
        /// </summary>
        private void Refresh(object state)
        {
            if (stopped)
            {
                return;
            }

            try
            {
                ZoneStateMap map = GetDevices(selectedDevice);
                if (map != null)
                {
                    foreach (KeyValuePair<int, IDictionary<string, bool>> item in map)
                    {
                        UpdateDeviceFlags((int)selectedDevice, item.Key, item.Value);
                    }
                }
            }
            catch (Exception ex)
            {
                Warn(ex);
            }

            if (!stopped)
            {
                refreshTimer.Change(550, Timeout.Infinite);
            }
        }

        public void UpdateDeviceFlags(int deviceType, int deviceIndex, IDictionary<string, bool> deviceFlags)
        {
            UpdateFlagsCallback?.Invoke(this, new EventUdDeviceFlagsChangedParameters(deviceIdentifier, deviceType, deviceIndex, deviceFlags));
        }

        public void UpdateAlarms(PanelStatusEvent[] alarms)
        {
        }

        public void UpdateTime(TimeSpan timeSpan, int startMonth, int startWeek, int endMonth, int endWeek, int utc)
        {
            UpdateTimeCallback?.Invoke(this, new EventUdDeviceTimeChangedParameters(deviceIdentifier, timeSpan, startMonth, startWeek, endMonth, endWeek, utc));
        }

        public bool LogEvent(DateTime timeStamp, int uniqueId, int type, int eventId, int eventSource, int sourceId, string eventText, int? area, long? details)
        {
            UpdateLiveLogCallback?.Invoke(this, new EventUdDeviceLiveLogChangedParameters(deviceIdentifier, timeStamp, uniqueId, type, eventId, eventSource, sourceId, eventText, area, details));
            return true;
        }

        public void Cancelled(Exception reason)
        {
            stopped = true;
            Warn(reason);
        }

        public void Warn(Exception warning)
        {
            if (failureLog.LogOn)
            {
                failureLog.Write(warning.ToString());
            }

            DeviceLogCallback?.Invoke(this, new EventUdDeviceLog(deviceIdentifier, UdLogSeverity.Warning, LogCategoryId, warning.Message));
        }

        public void Restarted()
        {
        }

        /// <summary>
        /// Runs a device operation from the view (PanelPlugin.PerformOperation) through its control:
        /// an output test through OutputTestControl and the PIR camera window's requests (its
        /// boards, pictures, status, the boards' picture deletion) through PirCamController, each kept
        /// under its device type and command until the view closes it; the reset code (no device's
        /// operation 5) and the power-down commands (General's 3 and 4) through the session's
        /// engineer-reset control. Any other operation reads the devices' flags again from the panel.
        /// </summary>
        public void PerformOperation(ATSDevices device, int operation, int[] indexes, IActiveSystemControl control, ServiceActions action, object[] args)
        {
            DeviceLogCallback?.Invoke(this, new EventUdDeviceLog(deviceIdentifier, UdLogSeverity.Info, LogCategoryId, string.Format("{0} {1} {2}", device, operation, action)));

            if (device == ATSDevices.OutputTest)
            {
                PerformControl(device, operation, action, args, () =>
                {
                    var test = new OutputTestControl(failureLog, control, deviceIdentifier, indexes ?? new int[0], DeviceLogCallback, DeviceControlViewActionCallback);
                    return new RunningControl { Control = test, Actions = test.HandleServiceAction };
                });
            }
            else if (device == ATSDevices.PIRCam && operation == (int)CameraOperationMode.Standard)
            {
                PerformControl(device, operation, action, args, () =>
                {
                    var camera = new PirCamController(failureLog, control, deviceIdentifier, indexes ?? new int[0], DeviceLogCallback, DeviceControlViewActionCallback);
                    return new RunningControl { Control = camera, Actions = camera.HandleServiceAction };
                });
            }
            else if ((device == CommandControlView.NoneDevice && operation == 5) || (device == ATSDevices.General && (operation == 3 || operation == 4)))
            {
                PerformEngineerReset(device, operation, control, indexes ?? new int[0], args ?? new object[0]);
            }
            else
            {
                control.RequestStatus((int)device, indexes ?? new int[0]);
            }
        }

        /// <summary>
        /// A control the view sends actions to: its start and release (IErrorHolder) and its action
        /// handler.
        /// </summary>
        private sealed class RunningControl
        {
            internal IErrorHolder Control;
            internal Action<ServiceActions, object[]> Actions;
        }

        private readonly Dictionary<KeyValuePair<ATSDevices, int>, RunningControl> runningControls = new Dictionary<KeyValuePair<ATSDevices, int>, RunningControl>();

        private IControlEngineerReset engineerReset;

        /// <summary>
        /// The command's control is begun on the panel when the view first asks for it; a start
        /// the panel refuses forgets the control and passes the refusal on.
        /// </summary>
        private void PerformControl(ATSDevices device, int operation, ServiceActions action, object[] args, Func<RunningControl> create)
        {
            var key = new KeyValuePair<ATSDevices, int>(device, operation);
            RunningControl running;
            bool created = false;

            lock (runningControls)
            {
                if (!runningControls.TryGetValue(key, out running))
                {
                    runningControls[key] = running = create();
                    created = true;
                }

                if (action == ServiceActions.Close)
                {
                    runningControls.Remove(key);
                }
            }

            if (created)
            {
                try
                {
                    running.Control.LastException();
                }
                catch
                {
                    lock (runningControls)
                    {
                        runningControls.Remove(key);
                    }

                    throw;
                }
            }

            running.Actions(action, args ?? new object[0]);
        }

        /// <summary>
        /// The engineer reset on the session's engineer-reset control (the one GetResetCode began,
        /// or a new one): with the view's code, or, powering down without waiting (General's 4),
        /// with the code the control gives; otherwise its result is read and logged.
        /// </summary>
        private void PerformEngineerReset(ATSDevices device, int operation, IActiveSystemControl control, int[] indexes, object[] args)
        {
            using (IControlEngineerReset reset = Interlocked.Exchange(ref engineerReset, null) ?? control.BeginControl<IControlEngineerReset>(indexes))
            {
                reset.DoReset(args.Length > 0 ? Convert.ToInt32(args[0]) : reset.GetResetCode());
                if (operation != 4)
                {
                    bool done = reset.GetResetResult();
                    DeviceLogCallback?.Invoke(this, new EventUdDeviceLog(deviceIdentifier, done ? UdLogSeverity.Info : UdLogSeverity.Warning, LogCategoryId, string.Format("{0} {1} {2}", device, operation, done)));
                }
            }
        }

        /// <summary>
        /// The panel's engineer reset code, from the session's engineer-reset control, which is kept
        /// for the reset the view then sends with its code; a session that refuses the control
        /// refuses the code.
        /// </summary>
        public int GetResetCode()
        {
            IControlEngineerReset reset = panelConnection.BeginControl<IControlEngineerReset>(new int[0]);
            Interlocked.Exchange(ref engineerReset, reset)?.Dispose();
            return reset.GetResetCode();
        }

        /// <summary>
        /// The status devices and their records, as an XML file (DocumentType.DeviceReport).
        /// </summary>
        public void RequestDeviceReport()
        {
            SendReport(DocumentType.DeviceReport);
        }

        public void RequestDiagnosticsDataReport()
        {
            SendReport(DocumentType.DiagnosticsData);
        }

        private void SendReport(DocumentType documentType)
        {
            var document = new System.Xml.Linq.XElement("devices",
                statusDevices.Select(d => new System.Xml.Linq.XElement("device",
                    new System.Xml.Linq.XAttribute("id", d.Id),
                    new System.Xml.Linq.XAttribute("name", d.Name ?? string.Empty),
                    (d.DeviceList ?? new List<RecordData>()).Where(r => r.Enable).Select(r => new System.Xml.Linq.XElement("record",
                        new System.Xml.Linq.XAttribute("index", r.Index),
                        new System.Xml.Linq.XAttribute("name", r.Name ?? string.Empty))))));

            byte[] content = System.Text.Encoding.UTF8.GetBytes(document.ToString());

            DeviceReportCallback?.Invoke(this, new EventUdFileParameters(0, deviceIdentifier, content, ContentType.Xml, documentType));
        }
    }
}
