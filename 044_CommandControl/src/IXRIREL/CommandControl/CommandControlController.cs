using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Linq;
using System.Threading;
using IXRIREL.Utilities;
using UdPluginApi;
using UdPluginApi.Events;
using UdPluginApi.Framework;
using UdPluginApi.Utilities;
using ZalvaRel.Configuration;

namespace IXRIREL.CommandControl
{
    /// <summary>
    /// The command and control session of one panel (ATS1000A's PanelDevicePlugin creates it): it
    /// holds the panel's status devices from its control definition and their records from the
    /// database, polls the selected device type's flags while started, takes the panel's status
    /// pushes as its observer and hands everything to the host through the callback fields; the
    /// diagnostic report (CommandControlReporter) reads its snapshots. Joined from EvteTix's
    /// CommandControlController (011, itself after SYTELOR's, 017) with the members IXRIREL's
    /// callers use.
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
        private readonly ICollection<string> diagnosticsItems;
        private ATSDevices selectedDevice = (ATSDevices)(-1);
        private DateTime snapshotTime = DateTime.Now;
        private Timer refreshTimer;
        private volatile bool stopped = true;
        private readonly Dictionary<KeyValuePair<int, int>, Action<ServiceActions, object[]>> runningControls = new Dictionary<KeyValuePair<int, int>, Action<ServiceActions, object[]>>();

        /// <summary>
        /// The login (PIN) the session runs under.
        /// </summary>
        public string UserLogin { get; set; }

        /// <summary>
        /// Reads the panel's model and firmware from the database, its control definition and its
        /// records, so a firmware without a control definition fails here.
        /// </summary>
        public CommandControlController(IUdFailureLog failureLog, IActiveSystemControl panelConnection, int deviceIdentifier, IUdDbConnectionFactory dbConnectionFactory)
        {
            this.failureLog = failureLog;
            this.panelConnection = panelConnection;
            this.deviceIdentifier = deviceIdentifier;

            DeviceItemData panelData;
            using (IDbConnection conn = dbConnectionFactory.CreateConnection())
            using (IDbCommand cmd = conn.CreateCommand())
            {
                panelData = PanelModelData.GetPanelData(cmd, deviceIdentifier);
            }

            PanelModelData model = PanelModelData.ValueOf((PanelModel)panelData.Model);
            string controlDefinition = model.GetControlDefinition(panelData.FwVersion);
            if (controlDefinition == null)
            {
                throw new NotSupportedException(string.Format(CultureInfo.CurrentCulture, "Panel needs a newer firmware: {0}", panelData.FwVersion));
            }

            var definition = new ControlDefinition(controlDefinition);
            statusDevices = definition.GetDevicesStatusData();
            diagnosticsItems = definition.GetDiagnosticsItems();
            var parser = new XmlBasicPropertyParser(model.GetEntitiesDefinition(panelData.FwVersion), model.GetLoaderContext(panelData.FwVersion), ManifestStringTable.ResolveString(-1378800412));
            foreach (StatusDeviceData data in statusDevices.Where(d => d.TableName != null))
            {
                LoadDeviceList(data, parser, dbConnectionFactory);
            }
        }

        /// <summary>
        /// One record per index from 1 to the entity's limit; indexes with no database row stay
        /// disabled with an empty name.
        /// </summary>
        private void LoadDeviceList(StatusDeviceData data, XmlBasicPropertyParser parser, IUdDbConnectionFactory dbConnectionFactory)
        {
            string tableName;
            int max;
            parser.GetDeviceData(Enum.GetName(typeof(ATSDevices), data.Id), out tableName, out max);
            data.Min = 1;
            data.Max = max;
            data.DeviceList = new List<RecordData>();

            List<object[]> rows = new List<object[]>();
            using (IDbConnection conn = dbConnectionFactory.CreateConnection())
            using (IDbCommand cmd = conn.CreateCommand())
            {
                cmd.CommandText = string.Format("SELECT {0}, {1} FROM {2} WHERE Area = @area", data.IndexField, data.NameField, data.TableName);
                IDbDataParameter area = cmd.CreateParameter();
                area.ParameterName = "@area";
                area.Value = deviceIdentifier;
                cmd.Parameters.Add(area);
                using (IDataReader reader = cmd.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        rows.Add(new[] { reader.GetValue(0), reader.GetValue(1) });
                    }
                }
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
                data.DeviceList.Add(record);
            }
        }

        /// <summary>
        /// The diagnostics options of the panel's control definition.
        /// </summary>
        public ICollection<string> DiagnosticsItems
        {
            get { return diagnosticsItems; }
        }

        /// <summary>
        /// The status device of this type, or null when the panel has none.
        /// </summary>
        public StatusDeviceData GetAtsDevice(ATSDevices device)
        {
            return statusDevices.FirstOrDefault(d => d.Id == (int)device);
        }

        /// <summary>
        /// The status devices whose report element is among the requested ones.
        /// </summary>
        public StatusDeviceData[] GetAtsDevices(DiagnosticReportElement reportElements)
        {
            return statusDevices.Where(d => d.ReportId != 0 && ((int)reportElements & d.ReportId) == d.ReportId).ToArray();
        }

        /// <summary>
        /// The flags of every configured record of the device type, read from the panel now and
        /// keyed by the record's index; null when the type has no records.
        /// </summary>
        internal FlagMap GetSnapshotStatus(int deviceType)
        {
            StatusDeviceData data = GetAtsDevice((ATSDevices)deviceType);
            if (data == null || data.DeviceList == null)
            {
                return null;
            }

            var map = new FlagMap();
            foreach (RecordData record in data.DeviceList.Where(r => r.Enable))
            {
                map[record.Index] = panelConnection.UpdateDeviceStatus(deviceType, record.Index);
            }
            snapshotTime = DateTime.Now;
            return map;
        }

        /// <summary>
        /// When the last snapshot was read.
        /// </summary>
        public DateTime GetTimestamp()
        {
            return snapshotTime;
        }

        /// <summary>
        /// The configured areas (arm/disarm all).
        /// </summary>
        public int[] GetAllAreas()
        {
            StatusDeviceData areas = GetAtsDevice(ATSDevices.AreasDev);
            return areas == null || areas.DeviceList == null ? new int[0] : areas.DeviceList.Where(r => r.Enable).Select(r => r.Index).ToArray();
        }

        /// <summary>
        /// The configured areas, when the panel has configured zones to arm with them; else none.
        /// </summary>
        public int[] GetAllAreasWithZones()
        {
            StatusDeviceData zones = GetAtsDevice(ATSDevices.ZonesDev);
            return zones == null || zones.DeviceList == null || !zones.DeviceList.Any(r => r.Enable) ? new int[0] : GetAllAreas();
        }

        /// <summary>
        /// The device type whose flags the poll reads from now on.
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
        /// Reads the selected type's flags and passes them on, then re-arms unless stopped.
        /// </summary>
        private void Refresh(object state)
        {
            if (stopped)
            {
                return;
            }

            try
            {
                FlagMap map = GetSnapshotStatus((int)selectedDevice);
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

        /// <summary>
        /// Runs a device operation from the view or the plug-in (PanelDevicePlugin.PerformOperation):
        /// an operation starts the control of its kind on the panel, and an action (Confirm, Skip,
        /// Start…) goes to the control running under that device type and command, as the view's
        /// dialogs send it back. The devices' status is then requested again from the panel. The
        /// view's engineer reset (NoneDevice's 5, with the reset code) runs on the session's
        /// engineer-reset control instead, as EvteTix's controller runs it.
        /// </summary>
        public void PerformOperation(ATSDevices device, int operation, int[] indexes, IActiveSystemControl control, ServiceActions action, object[] args)
        {
            DeviceLogCallback?.Invoke(this, new EventUdDeviceLog(deviceIdentifier, UdLogSeverity.Info, LogCategoryId, string.Format("{0} {1} {2}", device, operation, action)));

            if (action != ServiceActions.None)
            {
                Action<ServiceActions, object[]> running;
                lock (runningControls)
                {
                    runningControls.TryGetValue(new KeyValuePair<int, int>((int)device, operation), out running);
                }
                running?.Invoke(action, args ?? new object[0]);
            }
            else if (device == CommandControlView.NoneDevice && operation == 5)
            {
                PerformEngineerReset(device, operation, control, args ?? new object[0]);
                return;
            }
            else
            {
                StartControl(device, operation, indexes ?? new int[0], control);
            }

            control.RequestStatus((int)device, indexes ?? new int[0]);
        }

        /// <summary>
        /// Creates the control the operation names (ControlOperations.Create) and starts it; a
        /// control the view sends actions to is kept under the device type and command it reports.
        /// A failed start is logged and thrown to the caller.
        /// </summary>
        private void StartControl(ATSDevices device, int operation, int[] indexes, IActiveSystemControl control)
        {
            ControlOperations.Created created = ControlOperations.Create(failureLog, deviceIdentifier, this, device, operation, indexes, control);
            if (created.Control == null)
            {
                return;
            }

            if (created.Actions != null)
            {
                lock (runningControls)
                {
                    runningControls[created.Key] = created.Actions;
                }
            }

            Exception error = created.Control.GetException();
            if (error != null)
            {
                Warn(error);
            }
        }

        /// <summary>
        /// The engineer reset on the session's engineer-reset control, with the view's code (or the
        /// code the control gives); its result is logged.
        /// </summary>
        private void PerformEngineerReset(ATSDevices device, int operation, IActiveSystemControl control, object[] args)
        {
            using (IControlEngineerReset reset = control.BeginControl<IControlEngineerReset>(new int[0]))
            {
                reset.DoReset(args.Length > 0 ? Convert.ToInt32(args[0]) : reset.GetResetCode());
                bool done = reset.GetResetResult();
                DeviceLogCallback?.Invoke(this, new EventUdDeviceLog(deviceIdentifier, done ? UdLogSeverity.Info : UdLogSeverity.Warning, LogCategoryId, string.Format("{0} {1} {2}", device, operation, done)));
            }
        }

        /// <summary>
        /// The panel's engineer reset code, read through the session's engineer-reset control; a
        /// session that holds no such control refuses it (its exception reaches the caller).
        /// </summary>
        public int GetResetCode()
        {
            using (IControlEngineerReset control = panelConnection.BeginControl<IControlEngineerReset>(new int[0]))
            {
                return control.GetResetCode();
            }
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
