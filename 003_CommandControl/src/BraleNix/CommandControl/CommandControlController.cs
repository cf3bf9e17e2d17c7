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
        /// The controls started, by their operation, in the order they were started.
        /// </summary>
        private readonly List<KeyValuePair<KeyValuePair<ATSDevices, int>, IDeviceControl>> controls = new List<KeyValuePair<KeyValuePair<ATSDevices, int>, IDeviceControl>>();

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
        /// Runs a device operation from the view (DevicePlugin.PerformOperation). An operation with
        /// no action starts the control of its device and command (CreateControl) on the panel
        /// connection, in place of the one running for it; the actions of its view (Start, Confirm,
        /// Inhibit...), which the view sends under the device type and command the control reports
        /// it under, go to that control (the one started last of those reporting them), Close stops
        /// it. The view's own panel commands (walk-test mode, the panel's time, the reset code, the
        /// visible records' flags, the configuration card switch) run at once.
        /// </summary>
        public void PerformOperation(ATSDevices device, int operation, int[] indexes, IActiveSystemControl control, ServiceActions action, object[] args)
        {
            indexes = indexes ?? new int[0];
            args = args ?? new object[0];
            var key = new KeyValuePair<ATSDevices, int>(device, operation);
            if (action != ServiceActions.None)
            {
                IDeviceControl running;
                lock (controls)
                {
                    KeyValuePair<KeyValuePair<ATSDevices, int>, IDeviceControl> entry = controls.LastOrDefault(c => c.Value.ViewKey.Equals(key));
                    running = entry.Value;
                    if (running != null && action == ServiceActions.Close)
                    {
                        controls.Remove(entry);
                    }
                }

                if (running == null)
                {
                    Log(UdLogSeverity.Warning, string.Format("{0} {1} {2}", device, operation, action));
                }
                else if (action == ServiceActions.Close)
                {
                    running.Stop();
                }
                else
                {
                    running.ExecuteServiceAction(action, args);
                }

                return;
            }

            if (device == CommandControlView.NoneDevice && operation == 3)
            {
                using (IControlWalkTestMode walkTestMode = control.BeginControl<IControlWalkTestMode>(new int[0]))
                {
                    walkTestMode.ChangeWalkTestMode((WalkTestMode)(int)args[0]);
                }

                return;
            }

            if (device == CommandControlView.NoneDevice && operation == 4)
            {
                using (IControlChangeDateTime dateTime = control.BeginControl<IControlChangeDateTime>(new int[0]))
                {
                    dateTime.SetTimeDate((DateTime)args[0]);
                }

                return;
            }

            if (device == CommandControlView.NoneDevice && operation == 5)
            {
                using (IControlEngineerReset reset = control.BeginControl<IControlEngineerReset>(new int[0]))
                {
                    reset.DoReset((int)args[0]);
                }

                return;
            }

            if (device == CommandControlView.NoneDevice && operation == 10)
            {
                using (IControlSecureData secureData = control.BeginControl<IControlSecureData>(new int[0]))
                {
                    secureData.SetCardConfig((bool)args[0]);
                }

                return;
            }

            if (device == CommandControlView.NoneDevice && operation == 7)
            {
                int[] visible = ((string)args[1]).Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries).Select(int.Parse).ToArray();
                control.RequestStatus((int)args[0], visible);
                return;
            }

            IDeviceControl created = CreateControl(device, operation, indexes, control, args);
            if (created == null)
            {
                Log(UdLogSeverity.Warning, string.Format("{0} {1} {2}", device, operation, action));
                return;
            }

            IDeviceControl replaced;
            lock (controls)
            {
                replaced = controls.FirstOrDefault(c => c.Key.Equals(key)).Value;
                controls.RemoveAll(c => c.Key.Equals(key));
                controls.Add(new KeyValuePair<KeyValuePair<ATSDevices, int>, IDeviceControl>(key, created));
            }

            replaced?.Stop();
            Exception error = created.Start();
            if (error != null)
            {
                Warn(error);
            }
        }

        /// <summary>
        /// The control of a device's command, by the device the controls themselves stand for: the
        /// areas' unset, part-set and walk test (arming all areas sets them, disarming all unsets them),
        /// the card user view's learn card, the user's phone number and PIN, the keypad's test
        /// call, the cameras' (Complex, PIRCamera: one device type) PIR camera command and range test,
        /// the card reader's secure data, the PC connection, the Display's device actions, the CDC lifts and floors;
        /// the CDC view's device commands (device 44) run their handler at once. Null: no control.
        /// </summary>
        private IDeviceControl CreateControl(ATSDevices device, int operation, int[] indexes, IActiveSystemControl control, object[] args)
        {
            switch (device)
            {
                case ATSDevices.AreasDev:
                    switch ((AreaCommand)operation)
                    {
                        case AreaCommand.Unset:
                        case AreaCommand.SchedulerDisarm:
                            return new AreaCommandControl(failureLog, control, deviceIdentifier, indexes, DeviceLogCallback, DeviceControlViewActionCallback, DeviceControlProgressChangedCallback);
                        case AreaCommand.SchedulerArm:
                            return new FullSetController(failureLog, control, deviceIdentifier, indexes, DeviceLogCallback, DeviceControlViewActionCallback, AreaCommand.Set);
                        case AreaCommand.Partset1:
                            return new PartSetController(failureLog, control, deviceIdentifier, indexes, DeviceLogCallback, DeviceControlViewActionCallback);
                        case AreaCommand.Walktest:
                            return new WalkTestControl(failureLog, control, deviceIdentifier, indexes, DeviceLogCallback, DeviceControlViewActionCallback, args.Length > 0 ? (WalktestParam)(int)args[0] : WalktestParam.None);
                    }
                    return null;
                case ATSDevices.AsyncControl:
                    return (LearnCardCommand)operation == LearnCardCommand.LearnCard && indexes.Length > 0 ? new LearnCardUserControl(failureLog, control, deviceIdentifier, indexes, DeviceLogCallback, DeviceControlViewActionCallback) : null;
                case ATSDevices.UserDev:
                    if ((ItemIndex)operation != ItemIndex.PhoneNumber || indexes.Length == 0)
                    {
                        return null;
                    }
                    return new PhoneAndPinControl(failureLog, control, deviceIdentifier, indexes, DeviceLogCallback, DeviceControlViewActionCallback, indexes[0], global::ColumnFilter.PhoneNumber | global::ColumnFilter.Pin);
                case ATSDevices.Keypad:
                    return (TestKind)operation == TestKind.Test && indexes.Length > 0 ? new TestCallControl(failureLog, control, deviceIdentifier, indexes, DeviceLogCallback, DeviceControlViewActionCallback) : null;
                case ATSDevices.Complex:
                    if ((CommandGroup)operation == CommandGroup.PirCam)
                    {
                        return new PirCamCommandHandler(failureLog, control, deviceIdentifier, indexes, DeviceLogCallback, DeviceControlViewActionCallback);
                    }
                    var cameras = new RangeTestCameras();
                    var rangeTest = new RangeTestControl(failureLog, control, deviceIdentifier, indexes, DeviceLogCallback, DeviceControlViewActionCallback, cameras);
                    cameras.Control = rangeTest.GetControl;
                    return rangeTest;
                case ATSDevices.AccessControllerLocal:
                    return new SecureDataControl(failureLog, control, deviceIdentifier, (global::ControlStatus)operation, DeviceLogCallback, DeviceControlViewActionCallback);
                case ATSDevices.PCConnDev:
                    return new RemotePCConnectionControl(failureLog, control, deviceIdentifier, (PcConnectionCommand)operation, indexes, DeviceControlProgressChangedCallback, DeviceLogCallback);
                case ATSDevices.Display:
                    return new DeviceControlOperation(failureLog, control, deviceIdentifier, (DeviceControlAction)operation, (short)device, indexes, DeviceControlProgressChangedCallback, DeviceLogCallback, args);
                case ATSDevices.Lift:
                    return new CdcLiftControl(failureLog, control, deviceIdentifier, (CDCLiftCommand)operation, indexes, DeviceControlProgressChangedCallback, DeviceLogCallback, args);
                case ATSDevices.Floor:
                    return new CdcFloorControl(failureLog, control, deviceIdentifier, (CDCFloorCommand)operation, indexes, DeviceControlProgressChangedCallback, DeviceLogCallback, args);
                case (ATSDevices)44:
                    new CdcDeviceCommandHandler(control, deviceIdentifier, indexes, (DeviceRequest)operation, DeviceLogCallback, DeviceControlViewActionCallback, ToDeviceData(indexes, args));
                    return null;
            }

            return null;
        }

        /// <summary>
        /// The CDC view's command data (CDCCommandControlView.CreateCommandData: the device, its
        /// command, then the block flag, the DGP index and a byte parameter where the device has
        /// them) as the CDC handler reads it; the selected rows are its indexes.
        /// </summary>
        private static CDC.CDCDeviceData ToDeviceData(int[] indexes, object[] args)
        {
            var data = new CDC.CDCDeviceData();
            data.SetChannels(indexes);
            if (args.Length > 0)
            {
                data.SetDevice((ATSDevices)(int)args[0]);
            }
            if (args.Length > 1)
            {
                data.SetIndex((int)args[1]);
            }
            foreach (object value in args.Skip(2))
            {
                if (value is bool block)
                {
                    data.SetEnabled(block);
                }
                else if (value is int number)
                {
                    data.SetNumber(number);
                }
                else if (value is byte parameter)
                {
                    data.SetStatus(parameter);
                }
                else if (value is string indexSet)
                {
                    data.SetLabel(indexSet);
                }
            }
            return data;
        }

        private void Log(UdLogSeverity severity, string message)
        {
            DeviceLogCallback?.Invoke(this, new EventUdDeviceLog(deviceIdentifier, severity, LogCategoryId, message));
        }

        /// <summary>
        /// The range test's cameras (RangeTestControl): the ones the panel's range test reports,
        /// each added to the test; the panel takes the camera alone, so its window is the whole day.
        /// </summary>
        private sealed class RangeTestCameras : global::DeviceModel
        {
            internal Func<IControlRangeTest> Control;

            internal override int[] Cameras()
            {
                return Control().GetCameras();
            }

            internal override RangeTestTime GetRangeTestTimeOfDay(int cameraId)
            {
                return new RangeTestTime { TimeOfDayBegin = TimeSpan.Zero, TimeOfDayEnd = TimeSpan.FromDays(1) };
            }

            internal override void Test(int cameraId, TimeSpan begin, TimeSpan end, int step)
            {
                Control().AddCamera(cameraId);
            }
        }

        /// <summary>
        /// The panel's reset code, asked of the session's engineer reset control.
        /// </summary>
        public int GetResetCode()
        {
            using (IControlEngineerReset reset = panelConnection.BeginControl<IControlEngineerReset>(new int[0]))
            {
                return reset.GetResetCode();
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
