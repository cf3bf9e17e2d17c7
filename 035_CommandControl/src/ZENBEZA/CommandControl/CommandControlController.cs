using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Threading;
using ZENBEZA.Config;
using ZENBEZA.Utilities;
using UdPluginApi;
using UdPluginApi.Events;
using UdPluginApi.Framework;
using UdPluginApi.Utilities;
using ZalvaRel.Configuration;

namespace ZENBEZA.CommandControl
{
    /// <summary>
    /// The command and control session of one panel: it holds the panel's status devices and their
    /// records, reads their flags from the panel for the reports, polls the selected entity while
    /// started, passes the panel's status pushes to the host through the callback fields, and runs
    /// the controls of the operations the view asks for (CommandControlController.Controls.cs).
    /// Joined from EvteTix's (011, written after SYTELOR's 017) on this family's panel interface; the
    /// status devices are read on first use, so a control can start before they are.
    /// </summary>
    public partial class CommandControlController : ICommandController, IPanelStatusObserver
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
        private readonly IUdDbConnectionFactory dbConnectionFactory;
        private List<StatusDeviceData> statusDevices;
        private ICollection<string> diagnosticsItems;
        private ZENBEZADevices selectedDevice = (ZENBEZADevices)(-1);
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
            this.dbConnectionFactory = dbConnectionFactory;
        }

        /// <summary>
        /// The panel's status devices (its control definition) and their records, read on first use:
        /// an unsupported firmware fails there.
        /// </summary>
        private List<StatusDeviceData> StatusDevices
        {
            get
            {
                if (statusDevices == null)
                {
                    LoadStatusDevices();
                }

                return statusDevices;
            }
        }

        /// <summary>
        /// The diagnostics items the panel's control definition names (the reports it offers).
        /// </summary>
        public ICollection<string> DiagnosticsItems
        {
            get
            {
                if (statusDevices == null)
                {
                    LoadStatusDevices();
                }

                return diagnosticsItems;
            }
        }

        private void LoadStatusDevices()
        {
            var reader = CommandControlView.LoadStatusConfig(failureLog, deviceIdentifier, dbConnectionFactory);
            List<StatusDeviceData> devices = reader.GetDevices();

            DeviceItemData panelData;
            using (IDbConnection conn = dbConnectionFactory.CreateConnection())
            using (IDbCommand cmd = conn.CreateCommand())
            {
                panelData = PanelModelData.GetPanelData(cmd, deviceIdentifier);
            }

            var pd = PanelModelData.ValueOf((PanelModel)panelData.Model);
            var ctx = pd.GetLoaderContext(panelData.FwVersion);
            var entities = new DeviceLocationTable(pd.GetEntitiesDefinition(panelData.FwVersion), ctx, ResourceDecoder.GetString(1527010506));
            foreach (StatusDeviceData statusDeviceData in devices.Where(d => d.TableName != null))
            {
                this.LoadDeviceList(statusDeviceData, entities, dbConnectionFactory);
            }

            diagnosticsItems = reader.GetNames();
            statusDevices = devices;
        }

        /// <summary>
        /// One record per index from 1 to the entity's limit; indexes with no database row stay
        /// disabled with an empty name.
        /// </summary>
        private void LoadDeviceList(StatusDeviceData statusDeviceData, DeviceLocationTable entities, IUdDbConnectionFactory dbConnectionFactory)
        {
            string deviceName;
            int max;
            entities.GetEntityCount((ZENBEZADevices)statusDeviceData.Id, out deviceName, out max);
            statusDeviceData.Min = 1;
            statusDeviceData.Max = max;
            statusDeviceData.DeviceList = new List<RecordData>();

            string command = string.Format(ResourceDecoder.GetString(1527011881), new object[] { statusDeviceData.IndexField, statusDeviceData.NameField, statusDeviceData.TableName, this.deviceIdentifier });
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
        public StatusDeviceData GetStatusDevice(ZENBEZADevices device)
        {
            return StatusDevices.FirstOrDefault(d => d.Id == (int)device);
        }

        /// <summary>
        /// The flags of every configured record of the entity, read from the panel and keyed by the
        /// record's index; null when the entity has no records.
        /// </summary>
        internal FilterByKeysDictionary ReadRecordFlags(ZENBEZADevices device)
        {
            StatusDeviceData data = GetStatusDevice(device);
            if (data == null || data.DeviceList == null)
            {
                return null;
            }

            int[] indexes = data.DeviceList.Where(r => r.Enable).Select(r => r.Index).ToArray();
            IList<IDictionary<string, bool>> states = panelConnection.UpdateDeviceStatuses(indexes.Select(i => new KeyValuePair<int, int>((int)device, i)).ToArray());
            var map = new FilterByKeysDictionary();
            for (int i = 0; i < indexes.Length && i < states.Count; i++)
            {
                map.Add(indexes[i], states[i]);
            }

            return map;
        }

        /// <summary>
        /// The status devices whose report element is among the requested ones.
        /// </summary>
        internal StatusDeviceData[] GetReportDevices(DiagnosticReportElement reportElements)
        {
            return StatusDevices.Where(d => d.ReportId != 0 && ((long)reportElements & d.ReportId) == d.ReportId).ToArray();
        }

        /// <summary>
        /// The panel's date and time, read from the command and control session (the report's panel date).
        /// </summary>
        public DateTime GetPanelDateTime()
        {
            return panelConnection.GetPanelDateTime();
        }

        /// <summary>
        /// The entity whose flags the poll reads from now on.
        /// </summary>
        public void RequestDeviceFlags(ZENBEZADevices device)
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
            StopControls();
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
                FilterByKeysDictionary map = ReadRecordFlags(selectedDevice);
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
        /// The panel's engineer reset code, asked of the session's engineer-reset control.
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
                StatusDevices.Select(d => new System.Xml.Linq.XElement("device",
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
