/*
 * Builds HTML diagnostic reports about a panel's devices and returns them as byte arrays, with
 * DiagnosticReportElement flags choosing which sections appear. The constructor does all the data
 * gathering. Through populateLists it asks the controller for a flag snapshot of each selected
 * device, of the fixed device-state devices and of the isolated zones, then for a timestamp and,
 * for RSSI, for wireless sensor readings, reporting progress as it goes. The public report methods
 * then render that stored state into an Html document styled by AddHeaderCssAttributes. The one
 * exception is the inverted walk test, which runs its panel test while the report is being
 * rendered. GetReport is the static entry point that picks flags and report kind from the document
 * type, and the two device-list helpers supply the flag-to-name choices shown to users.
 */
using IXRIREL.Config;
using IXRIREL.Utilities;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Threading;
using UdPluginApi;
using UdPluginApi.Events;
using UdPluginApi.Framework;
using UdPluginApi.Utilities;
using ZalvaRel;
using ZalvaRel.Html;

namespace IXRIREL.CommandControl
{
    /// <summary>
    /// Creates a report using flags defined <see cref = "DiagnosticReportElement"/> to determine what data about the system will be included in the diagnostic report.
    /// </summary>
    public class CommandControlReporter
    {
        private readonly IUdFailureLog failureLog;
        private readonly IUdAccountCodeHelper accountCodeHelper;
        private readonly IActiveSystemControl activeSysConn;
        private readonly CommandControlController controller;
        private readonly int deviceIdentifier;
        /// <summary>
        /// Snapshot flag maps keyed by device, filled by populateLists and GetIsolatedZonesReport
        /// and read by every rendering method; a device with no entry is left out of the report
        /// rather than causing an error.
        /// </summary>
        private readonly Dictionary<ATSDevices, FlagMap> deviceSnapshotReportList = new Dictionary<ATSDevices, FlagMap>();
        /// <summary>
        /// Section flags tested bitwise throughout; assigned only in the constructor, and only for
        /// the Generate document type, otherwise it keeps the enum's default value.
        /// </summary>
        private readonly DiagnosticReportElement reportTypes;
        /// <summary>
        /// Set once at the end of snapshot gathering and printed in UTC by
        /// GenerateDiagnosticReportHeaders.
        /// </summary>
        private DateTime snapshotTime;
        /// <summary>
        /// Sensor readings keyed by sensor index; filled only when the RSSI flag is set, otherwise
        /// it stays empty.
        /// </summary>
        private Dictionary<int, WirelessSensorData> devicesWirelessSensorData = new Dictionary<int, WirelessSensorData>();
        private readonly IUdProgressIndicator progress;
        private readonly string login;

        /// <summary>
        /// Constructor for CommandControlReporter.
        /// Saves all passed in parameters to class variables.
        /// </summary>
        /// <param name="failureLog">Used to save failures to the FailureLog</param>
        /// <param name="accountCodeHelper">Used to get panel name and account code</param>
        /// <param name="panelConnection">Connection to the panel</param>
        /// <param name="deviceIdentifier">Identifier of the panel</param>
        /// <param name="controller">Controller for this device</param>
        /// <param name="reportTypes">The devices that will be reported on and generated in the html file.
        /// For Stamping, this parameter should only be the device being stamped.
        /// For Generating/Sending, this parameter should either have the specific devices to send or DiagosticReportElement.AllReports</param>
        /// <param name="progress">Progress indicator used to send progress on Diagnostic Report Action: Try/Send/Stamp</param>
        /// <param name="docType">Document Type being used. (Generate, Stamp, Send)</param>
        /// <param name="login">User name used to login through UDACT</param>
        public CommandControlReporter(IUdFailureLog failureLog, IUdAccountCodeHelper accountCodeHelper, IActiveSystemControl panelConnection, int deviceIdentifier,
            CommandControlController controller, DiagnosticReportElement reportTypes, IUdProgressIndicator progress, DocumentType docType, string login)
        {
            this.failureLog = failureLog;
            this.accountCodeHelper = accountCodeHelper;
            this.login = login;
            activeSysConn = panelConnection;
            this.controller = controller;

            // For stamping, the zones device flag is added to the requested flags.
            if (docType == DocumentType.Stamp)
            {
                reportTypes |= DiagnosticReportElement.ZonesDev;
            }
            // Only a Generate request stores the flags; other document types leave reportTypes at
            // its default, so populateLists and GetDiagnosticReport test against that value.
            if (docType == DocumentType.Generate)
            {
                this.reportTypes = reportTypes;
            }
            this.progress = progress;
            this.deviceIdentifier = deviceIdentifier;
            // Every panel query happens here, before any report method is called, so the report
            // shows the state as of construction rather than as of rendering.
            populateLists();
        }
        /// <summary>
        /// Used by STA to get the diagnostic report based on user's selections in the Snapshot Scheduler Popup.
        /// </summary>
        /// <param name="failureLog">Used to save failures to the FailureLog</param>
        /// <param name="accountCodeHelper">Used to get panel name and account code</param>
        /// <param name="panelConnection">Connection to the panel</param>
        /// <param name="deviceIdentifier">Identifier of the panel</param>
        /// <param name="controller">Controller for this device</param>
        /// <param name="deviceTypes">Objects passed in from the scheduler</param>
        /// <param name="progress">Progress indicator used to send progress on Diagnostic Report Action: Try/Send/Stamp</param>
        /// <param name="docType">Document Type being used. (Generate, Stamp, Send)</param>
        /// <param name="login">User name used to login through UDACT</param>
        /// <returns>Byte array of the contents of the report in Html format</returns>
        public static byte[] GetReport(IUdFailureLog failureLog, IUdAccountCodeHelper accountCodeHelper, IActiveSystemControl panelConnection, int deviceIdentifier,
            CommandControlController controller, object[] deviceTypes, IUdProgressIndicator progress, DocumentType docType, string login)
        {
            // Generate and Stamp are the only document types handled; any other type returns null
            // without building a reporter.
            switch (docType)
            {
                case DocumentType.Generate:
                    DiagnosticReportElement report = DiagnosticReportElement.AllReports;
                    // Without scheduler data the report includes every section; with it, the first
                    // element must be a serialized byte array that deserializes to the flag value.
                    if (deviceTypes != null)
                    {
                        report = (DiagnosticReportElement)ZalvaRel.Utilities.ByteArrayToObject((byte[])deviceTypes[0]);
                    }

                    CommandControlReporter generate = new CommandControlReporter(failureLog, accountCodeHelper, panelConnection, deviceIdentifier,
                        controller, report, progress, docType, login);
                    return generate.GetDiagnosticReport(login);
                case DocumentType.Stamp:
                    CommandControlReporter stamp = new CommandControlReporter(failureLog, accountCodeHelper, panelConnection, deviceIdentifier,
                        controller, DiagnosticReportElement.ZonesDev, progress, docType, login);
                    // Stamping always produces the isolated-zones report with its header lines,
                    // whatever flags the scheduler passed.
                    return stamp.GetIsolatedZonesReport(true);
            }

            return null;
        }

        /// <summary>
        /// Used by STA to populate the popup window with a list of available devices to be added to the report
        /// </summary>
        /// <returns>Dictionary of Report Type Bitwise flags and the Equipment Name</returns>
        public static Dictionary<DiagnosticReportElement, string> GetSchedulerReportDevices()
        {
            Dictionary<DiagnosticReportElement, string> reportList = new Dictionary<DiagnosticReportElement, string>();
            // An empty-named ControlDefinition supplies the device catalogue, so the list does not
            // depend on any particular panel.
            var cc = new ControlDefinition(string.Empty);
            foreach (StatusDeviceData device in cc.GetAtsDevices())
            {
                // Each device's ReportId is cast straight to a flag value; Dictionary.Add throws
                // if two devices share a ReportId.
                reportList.Add((DiagnosticReportElement)device.ReportId, device.Name);
            }
            return reportList;
        }

        /// <summary>
        /// Used by TA to populate the TA login popup window with a list of available devices to be added to the report
        /// </summary>
        /// <param name="failureLog">Used to save failures to the FailureLog</param>
        /// <param name="environmentInfo">Used to determine IXRIREL.Database Connection type using DbConnectionFactory.</param>
        /// <param name="deviceIdentifier">Identifier of the panel</param>
        /// <param name="dbConnectionFactory">Database connection</param>
        /// <returns>Dictionary of Report Type Bitwise flags and the Equipment Name</returns>
        public static Dictionary<DiagnosticReportElement, string> GetReportDevices(IUdFailureLog failureLog, IUdEnvironmentInfo environmentInfo,
            int deviceIdentifier, Func<IDbConnection> dbConnectionFactory)
        {
            Dictionary<DiagnosticReportElement, string> reportList = new Dictionary<DiagnosticReportElement, string>();
            // Unlike the scheduler list, this one comes from the devices stored for the given
            // panel, read through the supplied connection factory.
            var devices = CommandControlView.LoadStatusDevices(failureLog, environmentInfo, deviceIdentifier, dbConnectionFactory);
            foreach (StatusDeviceData device in devices)
            {
                reportList.Add((DiagnosticReportElement)device.ReportId, device.Name);
            }
            return reportList;
        }

        /// <summary>
        /// Takes the class variabes and creates a diagnostic report based on those flags.
        /// </summary>
        /// <param name="login">User name used to login through UDACT</param>
        /// <returns>Byte array of the HTML file</returns>
        public byte[] GetDiagnosticReport(string login)
        {
            Html strHtml = new Html();
            // Styles must be registered before any tag so the class names used by the sections
            // below resolve.
            AddHeaderCssAttributes(strHtml);

            strHtml.AddTag<H1>(string.Empty, string.Empty, CultureResources.GetString("DiagnosticReportTitle"));

            GenerateDiagnosticReportHeaders(strHtml);

            //Add State Reports for Devices.
            progress.Progress(90, CultureResources.GetString("GenerateReport"));
            // One state section per selected device, in the order the controller returns them;
            // devices without a stored snapshot produce nothing.
            foreach (StatusDeviceData device in controller.GetAtsDevices(reportTypes))
            {
                GenerateSnapshotStateHtml(strHtml, device.Id);
            }

            // Section order here fixes the order in the document: per-device states, device
            // states, activation, RSSI, isolated zones, then the inverted walk test.
            if ((reportTypes & DiagnosticReportElement.DeviceStatesReport) == DiagnosticReportElement.DeviceStatesReport)
            {
                GenerateSnapshotDeviceStatesHtml(strHtml);
            }

            if ((reportTypes & DiagnosticReportElement.ActivationReport) == DiagnosticReportElement.ActivationReport)
            {
                // The activation flag adds only the snapshot title heading; the parameterless
                // overload writes no rows.
                GenerateSnapshotStateHtml(strHtml);
            }
            if ((reportTypes & DiagnosticReportElement.RSSIReport) == DiagnosticReportElement.RSSIReport)
            {
                GenerateRssiReport(strHtml);
            }
            if ((reportTypes & DiagnosticReportElement.IsolatedZonesReport) == DiagnosticReportElement.IsolatedZonesReport)
            {
                // Passing true writes the isolated sensor title before the rows.
                GenerateSnapshotStateHtml(strHtml, true);
            }

            if ((reportTypes & DiagnosticReportElement.InvertedWalkTestReport) == DiagnosticReportElement.InvertedWalkTestReport)
            {
                try
                {
                    var diags  = controller.DiagnosticsItems;
                    // The walk test section is only attempted when the controller's diagnostics
                    // list includes the WiFi inverted walk test command; a null list skips it.
                    if (diags != null && diags.Contains(DiagnosticCommands.GetWiFiInvertedWalkTestCommand()))
                    {
                        GenerateInvertedWalkTestReport(strHtml);
                    }
                }
                catch (Exception)
                {
                    throw;
                }
            }

            progress.Progress(100, String.Empty);
            // Write serializes the whole document, styles and tags, to the returned bytes.
            return strHtml.Write(failureLog, true);
        }

        /// <summary>
        /// Creates a diagnostic report specific to isolated sensors.
        /// </summary>
        /// <param name="header">If header is true, include the Panel name, user name and timestamp in the report</param>
        /// <returns>Byte array of the HTML file</returns>
        public byte[] GetIsolatedZonesReport(bool header)
        {
            Html strHtml = new Html();
            AddHeaderCssAttributes(strHtml);

            strHtml.AddTag<H1>(string.Empty, string.Empty, CultureResources.GetString("IsolatedWirelessSensorReport"));
            // Stamping passes true; with false, the panel, user and timestamp lines are left out
            // and only the titles and rows remain.
            if (header)
            {
                GenerateDiagnosticReportHeaders(strHtml);
            }
            strHtml.AddTag<H3>(string.Empty, string.Empty, CultureResources.GetString("IsolatedStampingReportTitle"));
            // When construction did not capture the isolated zones, snapshot id 0 is requested
            // here, the same id populateLists uses for them, and no entry is added if it returns
            // null.
            if (!deviceSnapshotReportList.ContainsKey(ATSDevices.IsolatedZones))
            {
                var cs = controller.GetSnapshotStatus(0);
                if (cs != null)
                {
                    deviceSnapshotReportList.Add(ATSDevices.IsolatedZones, cs);
                }
            }
            // False here avoids a second title, since this method already wrote its own H1.
            GenerateSnapshotStateHtml(strHtml, false);
            return strHtml.Write(failureLog, true);
        }
        #region Private
        /// <summary>
        /// Initialize list by getting the corresponding flag from the status data list (encoders/SPT/SBDs/UD2s) and
        /// then adding it to the dictionary.
        /// Instantiates Wireless Sensor Monitoring Object and obtains the latest values.
        /// </summary>
        private void populateLists()
        {
            // cnt is 1-based so the first progress report is already above zero.
            int cnt = 1;
            var devicesList = controller.GetAtsDevices(reportTypes);
            // Scales gathering progress into 0 to 90 percent, leaving the rest for rendering.
            float perc = 0.9f;

            string name = string.Empty;

            // Adding one keeps the loop below its end value. With 3 devices the divisor is 4, so
            // steps report 1/4*100*0.9 = 22, then 45, then 67.
            int statusDeviceCount = devicesList.Length + 1;
            foreach (StatusDeviceData device in devicesList)
            {
                name = string.Empty;
                // A null entry still advances the counter so later percentages stay on scale.
                if (device == null)
                {
                    cnt++;
                    continue;
                }
                name = device.Name;
                progress.Progress((int)(((float)cnt / (float)statusDeviceCount) * 100 * perc), string.Format(CultureResources.GetString("ProgressStateGathering"), name));

                var snapshotStatusDevice = controller.GetSnapshotStatus(device.Id);

                if (snapshotStatusDevice != null)
                {
                    // Device ids are cast to ATSDevices to key the map; Dictionary.Add throws if
                    // two devices in the list share an id.
                    deviceSnapshotReportList.Add((ATSDevices)device.Id, snapshotStatusDevice);
                }
                cnt++;
            }

            // The isolated zones have no entry of their own in the device list, so their snapshot
            // is requested separately with id 0.
            if ((reportTypes & DiagnosticReportElement.IsolatedZonesReport) == DiagnosticReportElement.IsolatedZonesReport)
            {
                var isoSensor = controller.GetAtsDevice(ATSDevices.IsolatedZones);
                if (isoSensor != null)
                {
                    name = isoSensor.Name;
                }
                // The key check prevents Add from throwing when the same snapshot was already
                // collected.
                if (!deviceSnapshotReportList.ContainsKey(ATSDevices.IsolatedZones))
                {
                    var cs = controller.GetSnapshotStatus(0);
                    if (cs != null)
                    {
                        deviceSnapshotReportList.Add(ATSDevices.IsolatedZones, cs);
                    }
                }
            }

            if ((reportTypes & DiagnosticReportElement.DeviceStatesReport) == DiagnosticReportElement.DeviceStatesReport)
            {
                cnt = 1;
                // The device-state section always covers these four devices, in this order,
                // matching the four calls in GenerateSnapshotDeviceStatesHtml.
                var devices = new[] { ATSDevices.ZonesDev, ATSDevices.PanelDev, ATSDevices.StatusDev, ATSDevices.ControlsDev};

                foreach (ATSDevices dev in devices)
                {
                    var dData = controller.GetAtsDevice(dev);
                    string devName = string.Empty;
                    if (dData != null)
                    {
                        devName = dData.Name;
                    }
                    // Devices already captured for their own state sections are reused, and
                    // progress is only reported when a new request is made. Over four new requests
                    // the steps are 22, 45, 67 and 90 percent.
                    if (!deviceSnapshotReportList.ContainsKey(dev))
                    {
                        var cc = controller.GetSnapshotStatus((int)dev);
                        if (cc != null)
                        {
                            deviceSnapshotReportList.Add(dev, cc);
                        }
                        progress.Progress((int)((cnt / 4f) * 100 * perc), string.Format(CultureResources.GetString("ProgressStateGathering"), devName));
                    }
                    // The counter advances even for reused devices so each position keeps its
                    // share of the bar.
                    cnt++;
                }
            }
            // Taken after all snapshots, so the timestamp is no earlier than any of them.
            snapshotTime = controller.GetTimestamp();
            if ((reportTypes & DiagnosticReportElement.RSSIReport) == DiagnosticReportElement.RSSIReport)
            {
                var additionalProps = controller.GetAtsDevice(ATSDevices.ControlsDev);
                // An empty zone array and no callbacks are passed; only the controls device
                // properties and sensor test mode feed the reading collection.
                DeviceControlViewUpdater radioDeviceCommunication = new DeviceControlViewUpdater(activeSysConn, deviceIdentifier, new int[] { }, SensorTestMode.SensorTest,
                    null, null,additionalProps);

                devicesWirelessSensorData = radioDeviceCommunication.CollectSensorReadings(additionalProps);
            }
        }

        /// <summary>
        /// Writes only the snapshot title heading for the activation section.
        /// </summary>
        private void GenerateSnapshotStateHtml(Html strHtml)
        {
            strHtml.AddTag<H1>(string.Empty, string.Empty, CultureResources.GetString("SnapshotReportTitle"));
        }

        private void GenerateSnapshotDeviceStatesHtml(Html strHtml)
        {
            // Each map links a snapshot flag name to the resource key of the word printed when
            // that flag is set; FilterByKeys below uses the map's keys to select which flags are
            // read.
            var zoneStates = new Dictionary<string, string>
            {
                {"Active", "Normal"},
                {"AlarmStates", "Alarm"},
                {"TroubleStates", "Trouble"},
                {"SupervisoryStates", "Supervisory"},
                {"AlarmSilence", "AlarmSilence"}
            };

            var panelStates = new Dictionary<string, string>
            {
                {"SystemStatuses", "PanelClear"},
                {"PanelEvents", "PanelEvents"}
            };

            var statusStates = new Dictionary<string, string>
            {
                {"PanelTrouble", "Trouble"},
                {"PanelAlarm", "Alarm"}
            };

            var controlStates = new Dictionary<string, string>
            {
                {"Delay", "Trouble"},
                {"Alarm", "Alarm"}
            };

            strHtml.AddTag<H1>(string.Empty, string.Empty, CultureResources.GetString("DeviceStateReportTitle"));

            // The four calls add to the document in order, one block per device, under the single
            // heading above.
            GenerateSnapshotDeviceStatesHtml(strHtml, ATSDevices.ZonesDev, zoneStates);
            GenerateSnapshotDeviceStatesHtml(strHtml, ATSDevices.PanelDev, panelStates);
            GenerateSnapshotDeviceStatesHtml(strHtml, ATSDevices.StatusDev, statusStates);
            GenerateSnapshotDeviceStatesHtml(strHtml, ATSDevices.ControlsDev, controlStates);
        }

        private void GenerateSnapshotStateHtml(Html strHtml, int deviceId)
        {
            // Ids come from the controller's device list; a device whose snapshot was null during
            // gathering has no entry and is skipped silently.
            if (!deviceSnapshotReportList.ContainsKey((ATSDevices)deviceId))
            {
                return;
            }
            var cs = deviceSnapshotReportList[(ATSDevices)deviceId];
            //Get the name and report list of devices
            var snapshotItems = controller.GetAtsDevice((ATSDevices)deviceId);
            if (snapshotItems != null)
            {
                try
                {
                    const string reportItem = "report_line_item";
                    const string reportCondition = "report_condition";
                    const string bgCondition = "report_bg_condition";
                    // An empty map writes nothing at all, not even the device heading.
                    if (cs.Count == 0)
                    {
                        return;
                    }
                    strHtml.AddTag<H2>(string.Empty, string.Empty, snapshotItems.Name);
                    foreach (var device in cs)
                    {
                        // The per-entry sub-heading is only written when the device definition has
                        // a device list.
                        if (snapshotItems.DeviceList != null)
                        {
                            strHtml.AddTag<H3>(string.Empty, string.Empty, snapshotItems.Name + " " + device.Key.ToString());
                        }

                        // Statuses are split into two columns, with row i holding status i and
                        // status i+n. With 5 statuses n = 3, giving rows (0,3), (1,4) and (2)
                        // alone.
                        var n = (int)Math.Ceiling(snapshotItems.DeviceStatusList.Count / 2.0);
                        for (int i = 0; i < n; i++)
                        {
                            var snapshotSpt = snapshotItems.DeviceStatusList[i];
                            var div = strHtml.AddTag<Div>(string.Empty, "report_line_row", string.Empty);
                            // Every left-column status must exist in the entry's flags, otherwise
                            // rendering stops with an exception naming the missing id. A null
                            // entry writes an empty row.
                            if (device.Value != null && !device.Value.ContainsKey(snapshotSpt.Id))
                            {
                                throw new Exception(string.Format(UiResources.ResourceText50(), snapshotSpt.Id));
                            }

                            if (device.Value != null)
                            {
                                var bit = device.Value[snapshotSpt.Id];
                                string setMessage = string.Empty;
                                if (bit)
                                {
                                    setMessage = CultureResources.GetString("ReportBitSet");
                                }
                                else if (!bit)
                                {
                                    setMessage = CultureResources.GetString("ReportBitUnset");
                                }

                                var statusName = snapshotSpt.Name;
                                // Only set flags receive the highlight class, so set bits stand
                                // out in the report.
                                var bitSetClass = bit.Equals(true) ? bgCondition : string.Empty;

                                div.AddTag<Span>(string.Empty, reportItem + bitSetClass, statusName);
                                div.AddTag<Span>(string.Empty, reportCondition + bitSetClass, setMessage);

                                // The right-hand status only exists when i+n is still inside the
                                // list, which fails on the last row when the count is odd.
                                if (snapshotItems.DeviceStatusList.Count > i + n)
                                {
                                    snapshotSpt = snapshotItems.DeviceStatusList[i + n];
                                    if (snapshotSpt != null && device.Value != null)
                                    {
                                        bit = device.Value[snapshotSpt.Id];
                                        setMessage = string.Empty;
                                        if (bit)
                                        {
                                            setMessage = CultureResources.GetString("ReportBitSet");
                                        }
                                        else
                                        {
                                            setMessage = CultureResources.GetString("ReportBitUnset");
                                        }

                                        statusName = snapshotSpt.Name;
                                        bitSetClass = bit.Equals(true) ? bgCondition : string.Empty;

                                        div.AddTag<Span>(string.Empty, reportItem + bitSetClass, statusName);
                                        div.AddTag<Span>(string.Empty, reportCondition + bitSetClass, setMessage ?? "-");
                                    }
                                }
                            }
                        }
                    }
                }
                catch (Exception e)
                {
                    // The exception is thrown again, so any failure ends the whole report.
                    throw e;
                }
            }
        }

        /// <summary>
        /// Overload to generate the CSContact stamping isolated state.
        /// </summary>
        /// <param name="strHtml">Html file being created for the delivery</param>
        /// <param name="header">Specify if this method should add a header to the html file</param>
        private void GenerateSnapshotStateHtml(Html strHtml, bool header)
        {
            // Only the diagnostic report asks for the title here; the isolated-zones report writes
            // its own.
            if (header)
            {
                strHtml.AddTag<H1>(string.Empty, string.Empty, CultureResources.GetString("IsolatedWirelessSensorReport"));
            }
            if (!deviceSnapshotReportList.ContainsKey(ATSDevices.IsolatedZones))
            {
                return;
            }

            var cs = deviceSnapshotReportList[ATSDevices.IsolatedZones];

            //Get the name and report list of devices
            var snapshotItems = controller.GetAtsDevice(ATSDevices.IsolatedZones);
            
            if (snapshotItems != null)
            {
                try
                {
                    const string reportItem = "report_line_item";
                    
                    if (cs.Count == 0)
                    {
                        return;
                    }

                    // Entries with null values are dropped before rendering, so they produce no
                    // row.
                    foreach (var device in cs.Where(d => d.Value != null).ToDictionary(d => d.Key, d => d.Value))
                    {
                        var div = strHtml.AddTag<Div>(string.Empty, "report_line_row", string.Empty);
                        // Keys are 1-based positions in the device list. Key 3 with five devices
                        // appends " - " and the name at index 2, while key 0 or a key past the end
                        // adds nothing.
                        string panelInfo = (snapshotItems.DeviceList.Count >= device.Key && device.Key > 0) ? " - " + snapshotItems.DeviceList[device.Key - 1].Name : string.Empty;
                        div.AddTag<Span>(string.Empty, reportItem, snapshotItems.Name + " " + device.Key.ToString() + panelInfo);
                    }
                }
                catch (Exception e)
                {
                    throw e;
                }
            }
        }

        private void GenerateInvertedWalkTestReport(Html strHtml)
        {
            try
            {
                // Constructing the test object starts it; its failure, if any, is read through
                // IFailureCarrier rather than thrown.
                var radioCommunication = new InvertedWalkTest(failureLog, activeSysConn, deviceIdentifier, InvertedWalkTestArgs.GetInvertedWalkTestReport, null,
                    null, null);
                // Starts the test's control on the panel. A returned exception logs to the device
                // log and leaves the section out of the report.
                Exception exception = ((IFailureCarrier)radioCommunication).GetException();

                if (exception != null)
                {
                    //End of Diagnostic Report if failure
                    controller.DeviceLogCallback(null, new EventUdDeviceLog(deviceIdentifier, UdLogSeverity.Error, 0, exception.Message));

                    // The test is closed before leaving so no further test control is left
                    // pending.
                    radioCommunication.UnsafeClose();
                    return;
                }

                // Polls every 300 ms until the test reports completion, blocking the calling
                // thread meanwhile.
                do
                {
                    Thread.Sleep(300);
                } while (!radioCommunication.HasFinished());

                // Rendering of the results is handed to ReportBuilder, which appends them to the
                // same document.
                ReportBuilder.GenerateInvertedWalkTestReportHtml(radioCommunication, strHtml);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        private void GenerateRssiReport(Html strHtml)
        {
            const string reportItem = "report_line_item";
            const string reportCondition = "report_condition";
            const string bgCondition = "report_bg_condition";
            strHtml.AddTag<H1>(string.Empty, string.Empty,
                CultureResources.GetString("WirelessSensorRSSIReport"));
            // One row per collected sensor, in dictionary order; when the RSSI flag was not set at
            // construction the map is empty and only the heading appears.
            foreach (var del in devicesWirelessSensorData)
            {
                WirelessSensorInfo device = new WirelessSensorInfo(del.Key, del.Value);
                var div = strHtml.AddTag<Div>(string.Empty, "report_line_row", string.Empty);
                div.AddTag<Span>
                    (string.Empty, reportItem,
                    device.GetSensorIndex().ToString() + " " + device.GetCaption());
                // Signal text and strength label are shown only for sensors that have signal text,
                // so sensors without a reading list just their index and caption.
                if (device.GetSignalText() != string.Empty)
                {
                    div.AddTag<Span>(string.Empty, reportCondition + bgCondition,
                        (device.GetSignalText() == string.Empty ? " " : device.GetSignalText()));
                    div.AddTag<Span>(string.Empty, reportItem,
                        (device.GetStrengthLabel() == string.Empty ? " " : device.GetStrengthLabel()));
                }
            }
        }

        private void GenerateSnapshotDeviceStatesHtml(Html strHtml, ATSDevices deviceName, Dictionary<string, string> types)
        {
            FlagMap cs;
            // TryGetValue leaves cs null when the device has no snapshot, which skips the device
            // entirely.
            deviceSnapshotReportList.TryGetValue(deviceName, out cs);
            if (cs != null)
            {
                // Each filtered entry maps flag names to states. Every set flag adds its
                // translated word and a space, so set Active and TroubleStates flags on zones
                // produce the Normal and Trouble resource texts.
                foreach (var snapshot in cs.FilterByKeys(types.Keys.ToArray()))
                {
                    string deviceTypeString = string.Empty;
                    foreach (var device in snapshot.Value)
                    {
                        if (device.Value)
                        {
                            string deviceType = CultureResources.GetString(types[device.Key]);
                            deviceTypeString = deviceTypeString + deviceType + " ";
                        }
                    }

                    // Entries with no set flag write no row.
                    if (!string.IsNullOrEmpty(deviceTypeString))
                    {
                        // Drops the trailing separator left by the loop before the text is shown.
                        deviceTypeString = deviceTypeString.TrimEnd(' ', ',');
                        var status = controller.GetAtsDevice(deviceName);
                        var div = strHtml.AddTag<Div>(string.Empty, "report_line_row", string.Empty);
                        // A missing device definition leaves the name blank, but the entry key and
                        // state words are still written.
                        div.AddTag<Span>(string.Empty, "report_line_item", ((status != null) ? status.Name : string.Empty) + " " + snapshot.Key.ToString() + " - " + deviceTypeString);
                    }
                }
            }
        }

        /// <summary>
        /// Registers the CSS for headings, tables and the report row classes. Rows are two-column
        /// grids at 49 percent width, and report_bg_condition supplies the highlight for set flags.
        /// </summary>
        private void AddHeaderCssAttributes(Html strHtml)
        {
            strHtml.AddStyle(".table",
                "width: 100%; margin-bottom: 1rem; background-color: transparent;");

            strHtml.AddStyle("H1",
                "font-weight: 500; line-height: 1.1; font-size: x-large;");

            strHtml.AddStyle("H2",
                "font-weight: 500; line-height: 1.1; font-size: large;");

            strHtml.AddStyle("H3",
                "font-weight: 50; line-height: 1.1; font-size: medium;");

            strHtml.AddStyle(".right",
                "position: absolute; right: 0; top: 5;");

            strHtml.AddStyle("table",
                "width: 100%; margin-bottom: 1rem; background-color: transparent;");

            strHtml.AddStyle(".report_line_row",
                "width: 49%; border-top: 1px solid rgba(0, 0, 0, 0.1); clear: both; padding: 0.5rem; font-size: 100%; margin: 0; display: grid; grid-template-columns: 1fr 1fr;");

            strHtml.AddStyle(".report_line_item",
                "display: block; font-size: 100%; grid-column-start:0; grid-column-end: 4");

            strHtml.AddStyle(".report_condition",
                "display: block; font-size: 100%; grid-column-start:5; grid-column-end: 10");

            strHtml.AddStyle(".report_bg_condition",
                "padding-left: 4px; background-color:#FF0000;");

            strHtml.AddStyle(".report_line_row:after",
                "content: clear; display: table;");
        }

        private void GenerateDiagnosticReportHeaders(Html strHtml)
        {
            // First header line: panel name and account code for this panel, each after its label
            // resource.
            strHtml.AddTag<H2>(string.Empty, string.Empty, UiResources.ResourceText69() + " - " + accountCodeHelper.GetPanelName(deviceIdentifier) + " " + UiResources.ResourceText68() + " - " + accountCodeHelper.GetPanelAccountCode(deviceIdentifier));
            // Second header line: the login stored at construction, inserted into the ActionReport
            // format.
            strHtml.AddTag<H2>(string.Empty, string.Empty, string.Format(CultureResources.GetString("ActionReport"), login));
            // ToUniversalTime treats a timestamp of unspecified kind as local time and leaves one
            // already in UTC unchanged.
            strHtml.AddTag<H2>(string.Empty, string.Empty, CultureResources.GetString("SnapshotTimestamp") + snapshotTime.ToUniversalTime().ToString());
        }
        #endregion
    }
}
