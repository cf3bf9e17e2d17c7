using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Threading;
using BraleNix.Utilities;
using UdPluginApi;
using UdPluginApi.Events;
using UdPluginApi.Framework;
using UdPluginApi.Utilities;

namespace BraleNix.CommandControl
{
    /// <summary>
    /// The command and control session of one panel: it holds the panel's status devices and their
    /// records, reads their flags from the panel for the reports, polls the selected entity while
    /// started, and passes the panel's status pushes to the host through the callback fields.
    /// Joined from EvteTix's CommandControlController (011, itself written after SYTELOR's 017),
    /// with the members BraleNix's device class (009) and reporter call.
    /// </summary>
    public class CommandControlController : IX500CommandController, IPanelStatusObserver
    {
        /// <summary>
        /// The diagnostics item of the control definition that offers the full inverted walk test.
        /// </summary>
        public const string ID_FULLINVERTEDWALKTEST = "FullInvertedWalkTest";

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
        /// The login and PIN the device class hands over before it starts the session.
        /// </summary>
        public KeyValuePair<string, string> UserCredentials { get; set; }

        /// <summary>
        /// The diagnostics items of the panel's control definition (null: none read).
        /// </summary>
        public ICollection<string> DiagnosticsItems { get; private set; }

        /// <summary>
        /// Reads the panel's model and firmware from the database and loads its status devices and
        /// their records (CommandControlView.LoadDeviceStatusList), so an unsupported firmware fails
        /// here.
        /// </summary>
        public CommandControlController(IUdFailureLog failureLog, IActiveSystemControl panelConnection, int deviceIdentifier, IUdDbConnectionFactory dbConnectionFactory)
        {
            this.failureLog = failureLog;
            this.panelConnection = panelConnection;
            this.deviceIdentifier = deviceIdentifier;
            this.statusDevices = CommandControlView.LoadDeviceStatusList(failureLog, null, deviceIdentifier, dbConnectionFactory);
        }

        /// <summary>
        /// The status device of this entity, or null when the panel has none.
        /// </summary>
        public StatusDeviceData GetDeviceStatusData(ATSDevices device)
        {
            return statusDevices.FirstOrDefault(d => d.Id == (int)device);
        }

        /// <summary>
        /// The flags of every configured record of the entity, read from the panel and keyed by the
        /// record's index; null when the entity has no records.
        /// </summary>
        public DeviceZoneMap GetZonesStatuses(ATSDevices device)
        {
            StatusDeviceData data = GetDeviceStatusData(device);
            if (data == null || data.DeviceList == null)
            {
                return null;
            }

            int[] indexes = data.DeviceList.Where(r => r.Enable).Select(r => r.Index).ToArray();
            IList<IDictionary<string, bool>> states = panelConnection.UpdateDeviceStatuses(indexes.Select(i => new KeyValuePair<int, int>((int)device, i)).ToArray());
            var map = new DeviceZoneMap();
            for (int i = 0; i < indexes.Length && i < states.Count; i++)
            {
                map.Add(indexes[i], states[i]);
            }

            return map;
        }

        /// <summary>
        /// The status devices whose report element is among the requested ones.
        /// </summary>
        public StatusDeviceData[] GetDeviceReportTypes(DiagnosticReportElement reportElements)
        {
            return statusDevices.Where(d => d.ReportId != 0 && ((long)reportElements & d.ReportId) == d.ReportId).ToArray();
        }

        /// <summary>
        /// The panel's clock (UTC), read over the link.
        /// </summary>
        public DateTime GetPanelTime()
        {
            return panelConnection.GetPanelDateTime();
        }

        /// <summary>
        /// The indexes of the panel's configured areas.
        /// </summary>
        public int[] GetAllAreas()
        {
            StatusDeviceData areas = GetDeviceStatusData(ATSDevices.AreasDev);
            return areas == null || areas.DeviceList == null ? new int[0] : areas.DeviceList.Where(r => r.Enable).Select(r => r.Index).ToArray();
        }

        /// <summary>
        /// The areas armed "with zones": BraleNix's status data links no zone to its area, so
        /// these are the configured areas, as GetAllAreas.
        /// </summary>
        public int[] GetAllAreasWithZones()
        {
            return GetAllAreas();
        }

        /// <summary>
        /// The entity whose flags the poll reads from now on.
        /// </summary>
        public void RequestDeviceFlags(ATSDevices device)
        {
            selectedDevice = device;
        }

        void IX500CommandController.Start()
        {
            stopped = false;
            refreshTimer = new Timer(Refresh, null, 500, Timeout.Infinite);
        }

        void IX500CommandController.Stop()
        {
            stopped = true;
            Timer timer = refreshTimer;
            if (timer != null)
            {
                timer.Dispose();
            }
        }

        void IX500CommandController.Reconnect(KeyValuePair<string, string> credentials)
        {
            UserCredentials = credentials;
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
                DeviceZoneMap map = GetZonesStatuses(selectedDevice);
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
        /// Runs a device operation from the view (DevicePlugin.PerformOperation): the action is
        /// logged and the devices' flags are read again from the panel.
        /// </summary>
        public void PerformOperation(ATSDevices device, int operation, int[] indexes, IActiveSystemControl control, ServiceActions action, object[] args)
        {
            DeviceLogCallback?.Invoke(this, new EventUdDeviceLog(deviceIdentifier, UdLogSeverity.Info, LogCategoryId, string.Format("{0} {1} {2}", device, operation, action)));

            control.RequestStatus((int)device, indexes ?? new int[0]);
        }

        /// <summary>
        /// The panel's reset code: the link has no request for it, so there is none (0).
        /// </summary>
        public int GetResetCode()
        {
            return 0;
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

    /// <summary>
    /// The flags of one device class's records, keyed by the record's index (EvteTix's ZoneStateMap).
    /// </summary>
    public sealed class DeviceZoneMap : Dictionary<int, IDictionary<string, bool>>
    {
        /// <summary>
        /// A new map in which each record keeps only the flags whose key is in keys (EvteTix's
        /// ZoneStateMap.FilterStates); records with no flags are left out.
        /// </summary>
        internal DeviceZoneMap FilterStatuses(string[] keys)
        {
            var result = new DeviceZoneMap();
            foreach (KeyValuePair<int, IDictionary<string, bool>> item in this)
            {
                if (item.Value != null)
                {
                    result.Add(item.Key, item.Value.Where(pair => keys.Contains(pair.Key)).ToDictionary(pair => pair.Key, pair => pair.Value));
                }
            }
            return result;
        }
    }
}
