/*
 * Builds HTML diagnostic and isolated-zone reports for one panel and returns them as bytes. A
 * report instance gathers all its data when it is constructed. CollectData asks the controller for
 * zone status maps per device, the panel time and, when requested, sensor signal results, and
 * caches them in the instance's dictionaries. The GetDiagnosticReport and GetIsolatedZonesReport
 * methods then render only from that cache, plus fresh device descriptions from the controller.
 * The static GetReport creates the instance and calls the right renderer. Progress runs up to 90
 * percent during collection and reaches 100 when rendering ends.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BraleNix.Config;
using BraleNix.CommandControl.Properties;
using BraleNix.Utilities;
using UdPluginApi;
using UdPluginApi.Framework;
using UdPluginApi.Utilities;
using ZalvaRel.Configuration;
using ZalvaRel.Html;

namespace BraleNix.CommandControl
{
    /// <summary>
    /// Collects a panel's zone and device states once, in its constructor, and renders them as HTML
    /// reports that share the same style sheet and subtitle header.
    /// </summary>
    public class CommandControlReporter
    {
        readonly UdPluginApi.Framework.IUdAccountCodeHelper m_accountCode;
        readonly BraleNix.Utilities.IActiveSystemControl m_panelConnection;
        readonly CommandControlController      m_controller;
        readonly int                           m_deviceId;
        /// <summary>
        /// Bit flags of type DiagnosticReportElement that choose which devices and which report
        /// sections are collected and rendered. Each section is tested with a mask-and-compare
        /// against one flag.
        /// </summary>
        readonly DiagnosticReportElement       m_reportTypes;
        /// <summary>
        /// Panel clock value read near the end of CollectData. AddReportSubTitles prints it as the
        /// report start time.
        /// </summary>
        DateTime                               m_panelRequestTime;
        readonly IUdProgressIndicator          m_progress;
        readonly string                        m_login;
        readonly UdPluginApi.Utilities.IUdFailureLog           m_failureLog;
        /// <summary>
        /// Zone status maps keyed by device, filled in CollectData and topped up in
        /// GetIsolatedZonesReport. A device without a map is skipped by every renderer.
        /// Dictionary.Add throws ArgumentException on a repeated key, which is why the later
        /// additions check ContainsKey first.
        /// </summary>
        readonly Dictionary<ATSDevices, DeviceZoneMap>	m_ZonesStatuses = new Dictionary<ATSDevices, DeviceZoneMap>();
        /// <summary>
        /// Sensor signal results keyed by sensor number. The dictionary stays empty unless the RSSI
        /// flag is set, in which case AddRssiDeviceState writes only its heading.
        /// </summary>
        Dictionary<int, WirelessSensorData>	m_RssiTestResults = new Dictionary<int, WirelessSensorData>();

        /// <summary>
        /// Stores its dependencies and then runs CollectData immediately, so building an instance
        /// already queries the panel through the controller and reports progress.
        /// </summary>
        public CommandControlReporter(UdPluginApi.Utilities.IUdFailureLog failureLog, UdPluginApi.Framework.IUdAccountCodeHelper accountCodeHelper, IActiveSystemControl panelConnection, int deviceIdentifier, CommandControlController controller, DiagnosticReportElement reportTypes, IUdProgressIndicator progress, DocumentType docType, string login)
        {
            m_failureLog = failureLog;
            m_accountCode = accountCodeHelper;
            m_login = login;
            m_panelConnection = panelConnection;
            m_controller = controller;
            var allRep = reportTypes;
            if (docType == DocumentType.ZonesIsolation)
                allRep |= DiagnosticReportElement.ZonesDev;
            else if (docType == DocumentType.Diagnostic)
                m_reportTypes = allRep;

            m_progress = progress;
            m_deviceId = deviceIdentifier;

            // Collection must come last: it reads m_controller, m_progress and m_reportTypes,
            // which are assigned above.
            CollectData();
        }

        #region Static Members
        /// <summary>
        /// Returns system Report
        /// </summary>
        /// <returns></returns>
        public static byte[] GetReport(UdPluginApi.Utilities.IUdFailureLog failureLog, UdPluginApi.Framework.IUdAccountCodeHelper accountCodeHelper, IActiveSystemControl panelConnection, int deviceIdentifier, CommandControlController controller, object[] deviceTypes, IUdProgressIndicator progress, DocumentType docType, string login)
        {
            // A Diagnostic request uses all report flags unless the caller passes serialized flags
            // in deviceTypes[0]. That element must be a byte array that deserializes to a
            // DiagnosticReportElement, or the cast throws.
            if (docType == DocumentType.Diagnostic)
            {
                var m_reportTypes = DiagnosticReportElement.AllReports;
                if (deviceTypes != null)
                {
                    m_reportTypes = (DiagnosticReportElement)ZalvaRel.Utilities.ByteArrayToObject((byte[])deviceTypes[0]);
                }
                var cc = new CommandControlReporter(failureLog, accountCodeHelper, panelConnection, deviceIdentifier, controller, m_reportTypes, progress, docType, login);
                return cc.GetDiagnosticReport(login);
            }
            // An isolation request restricts collection to the zone-device flag and renders with
            // the subtitle header.
            if (docType == DocumentType.ZonesIsolation)
            {
                var cc = new CommandControlReporter(failureLog, accountCodeHelper, panelConnection, deviceIdentifier, controller, DiagnosticReportElement.ZonesDev, progress, docType, login);
                return cc.GetIsolatedZonesReport(true);
            }
            // Any other document type produces no report.
            return null;
        }

        /// <summary>
        /// Lists the report sections described by the static XML structure embedded in resources,
        /// mapping each report ID to its display name. A report ID that appears twice makes
        /// Dictionary.Add throw.
        /// </summary>
        public static Dictionary<DiagnosticReportElement, string> GetSchedulerReportDevices()
        {
            Dictionary<DiagnosticReportElement, string> list = new Dictionary<DiagnosticReportElement, string>();
            DefaultLoaderContext context = new DefaultLoaderContext(null, Int32.MaxValue, false, null);
            ControlDefinition deviceList = new ControlDefinition(context, Resources.XmlStaticStructure);
            foreach (StatusDeviceData item in deviceList.GetDeviceReportTypes())
            {
                list.Add((DiagnosticReportElement)item.ReportId, item.Name);
            }
            return list;
        }
        /// <summary>
        /// Works the same way as GetSchedulerReportDevices, but reads the CDC variant of the
        /// embedded XML structure.
        /// </summary>
        public static Dictionary<DiagnosticReportElement, string> GetCDCSchedulerReportDevices()
        {
            Dictionary<DiagnosticReportElement, string> list = new Dictionary<DiagnosticReportElement, string>();
            DefaultLoaderContext context = new DefaultLoaderContext(null, Int32.MaxValue, false, null);
            ControlDefinition deviceList = new ControlDefinition(context, Resources.CDCXmlStaticStructure);
            foreach (StatusDeviceData item in deviceList.GetDeviceReportTypes())
            {
                list.Add((DiagnosticReportElement)item.ReportId, item.Name);
            }
            return list;
        }
        /// <summary>
        /// Builds the same ID-to-name map from the device status list that CommandControlView loads
        /// for this device through the database connection factory, rather than from embedded XML.
        /// </summary>
        public static Dictionary<DiagnosticReportElement, string> GetReportDevices(UdPluginApi.Utilities.IUdFailureLog failureLog, ZalvaRel.Configuration.TypeMaker fullTypeMaker, int deviceIdentifier, IUdDbConnectionFactory dbConnectionFactory)
        {
            Dictionary<DiagnosticReportElement, string> list =new Dictionary<DiagnosticReportElement, string>();
            var deviceList = CommandControlView.LoadDeviceStatusList(failureLog, fullTypeMaker, deviceIdentifier, dbConnectionFactory);
            foreach (StatusDeviceData item in deviceList)
            {
                list.Add((DiagnosticReportElement)item.ReportId, item.Name);
            }
            return list;
        }
        #endregion

        #region Generating Reports
        /// <summary>
        /// Renders the full diagnostic report from the data cached at construction: header, one
        /// section per selected device, then the optional sections in a fixed order. It returns the
        /// bytes written by Html.Write.
        /// </summary>
        public byte[] GetDiagnosticReport(string login)
        {
            Html html = new Html();
            AddingReportHeaderStyles(html);

            html.AddTag<H1>(string.Empty, string.Empty, CultureResources.GetString(EStringId.IStrReportTitle));
            this.AddReportSubTitles(html);
            // Collection already took progress up to at most 90 percent, so rendering starts at 90
            // and finishes at 100.
            m_progress.Progress(90, CultureResources.GetString(EStringId.IStrRCleaningWaitMsg));
            var deviceList = m_controller.GetDeviceReportTypes(m_reportTypes);
            // Devices whose zone map was not collected, whose status data is null, or whose map is
            // empty produce no output in AddDeviceState.
            foreach (StatusDeviceData device in deviceList)
            {
                this.AddDeviceState(html, (ATSDevices)device.Id);
            }
            if ((m_reportTypes & DiagnosticReportElement.DeviceStatesReport) == DiagnosticReportElement.DeviceStatesReport)
            {
                AddStatesReport(html);
            }
            if ((m_reportTypes & DiagnosticReportElement.ActivationReport) == DiagnosticReportElement.ActivationReport)
            {
                this.AddActivationReport(html);
            }
            if ((m_reportTypes & DiagnosticReportElement.RSSIReport) == DiagnosticReportElement.RSSIReport)
            {
                this.AddRssiDeviceState(html);
            }
            if ((m_reportTypes & DiagnosticReportElement.IsolatedZonesReport) == DiagnosticReportElement.IsolatedZonesReport)
            {
                this.AddDeviceState(html, true);
            }

            if ((m_reportTypes & DiagnosticReportElement.InvertedWalkTestReport) == DiagnosticReportElement.InvertedWalkTestReport)
            {
                try
                {
                    // The inverted walk test runs only when the controller's diagnostics items
                    // list the full inverted walk test ID. It runs live at this point, so
                    // rendering blocks until it finishes.
                    if ((m_controller.DiagnosticsItems != null) && (m_controller.DiagnosticsItems.Contains(CommandControlController.ID_FULLINVERTEDWALKTEST)))
                    {
                        this.AddIWTInformation(html);
                    }
                }
                catch (Exception e)
                {
                    throw e;
                }
            }

            m_progress.Progress(100, string.Empty);

            return html.Write(this.GetLog(), true);
        }

        /// <summary>
        /// Renders only the list of panel zones that have an active flag. The header flag controls
        /// whether the panel name, user and start-time subtitles are included.
        /// </summary>
        public byte[] GetIsolatedZonesReport(bool header)
        {
            Html html = new Html();
            this.AddingReportHeaderStyles(html);

            html.AddTag<H1>(string.Empty, string.Empty, CultureResources.GetString(EStringId.IStrReport_IsolatedZonesTitle));
            if (header)
                this.AddReportSubTitles(html);
            html.AddTag<H3>(string.Empty, string.Empty, CultureResources.GetString(EStringId.IStrReport_IsolatedZonesSubTitle));
            // The panel board's zones may not have been collected when the flags did not select
            // that device. In that case they are fetched here once and cached, so a repeated call
            // reuses them.
            if (!m_ZonesStatuses.ContainsKey(ATSDevices.Panel_DevBoard))
            {
                DeviceZoneMap zonesStatuses= m_controller.GetZonesStatuses(ATSDevices.Panel_DevBoard);
                if(zonesStatuses!=null)
                    m_ZonesStatuses.Add(ATSDevices.Panel_DevBoard, zonesStatuses);
            }

            AddDeviceState(html, false);
            return html.Write(this.GetLog(), true);
        }

        /// <summary>
        /// Queries the controller for everything the renderers need and caches it in the instance
        /// fields. Steps run in this order: per-device zone maps, panel zones for the isolation
        /// section, zone maps for the four state-report devices, panel time, then sensor signal
        /// tests.
        /// </summary>
        void CollectData()
        {
            int currentStep = 1;
            var allDevices = m_controller.GetDeviceReportTypes(m_reportTypes);
            DeviceZoneMap zonesStatuses;
            StatusDeviceData miStatuses;
            // Collection progress is scaled to 90 percent of the bar. For example, with 3 devices
            // totalSteps is 4, so the steps report (int)(1/4*100*0.9)=22, then 45, then 67. The
            // loop never reaches 90 itself.
            float globalPercent = 0.9f;
            int totalSteps = allDevices.Length + 1;//extra element for getting the requested time of the system
            foreach (StatusDeviceData device in allDevices)
            {
                // Null entries are skipped, but currentStep still advances so the percentages stay
                // in step with the array length.
                if (device != null)
                {
                    var deviceId = (ATSDevices)device.Id;
                    m_progress.Progress((int)(((float)(currentStep) / (float)totalSteps) *100*globalPercent), String.Format(CultureResources.GetString(EStringId.IStrReport_GettingData), device.Name));
                    zonesStatuses = m_controller.GetZonesStatuses(deviceId);
                    if (zonesStatuses != null)
                    {
                        // This Add has no ContainsKey guard, so two devices with the same Id in
                        // the array would throw ArgumentException.
                        m_ZonesStatuses.Add((ATSDevices)device.Id, zonesStatuses);
                    }
                }
                currentStep++;
            }

            if ((m_reportTypes & DiagnosticReportElement.IsolatedZonesReport) == DiagnosticReportElement.IsolatedZonesReport)
            {
                miStatuses = m_controller.GetDeviceStatusData(ATSDevices.Panel_DevBoard);
                // The guard avoids a duplicate-key exception when the device loop above already
                // cached the panel board.
                if (!m_ZonesStatuses.ContainsKey(ATSDevices.Panel_DevBoard))
                {
                    zonesStatuses = m_controller.GetZonesStatuses(ATSDevices.Panel_DevBoard);
                    if (zonesStatuses != null)
                        m_ZonesStatuses.Add(ATSDevices.Panel_DevBoard, zonesStatuses);
                }
            }
            if ((m_reportTypes & DiagnosticReportElement.DeviceStatesReport) == DiagnosticReportElement.DeviceStatesReport)
            {
                currentStep = 1;
                // These four devices are exactly the ones AddStatesReport renders. The divisor 4
                // in the progress line below matches this array, so the fourth device reports
                // 4/4*100*0.9=90.
                foreach (ATSDevices device in new ATSDevices[] { ATSDevices.Panel_DevBoard, ATSDevices.Repeater, ATSDevices.FirstSensor_DevBoard, ATSDevices.SecondarySensor })
                {
                    miStatuses = m_controller.GetDeviceStatusData(device);
                    if (!m_ZonesStatuses.ContainsKey(device))
                    {
                        zonesStatuses = m_controller.GetZonesStatuses(device);
                        if (zonesStatuses != null)
                            m_ZonesStatuses.Add(device, zonesStatuses);
                        // Progress is reported only for devices fetched here, not for ones already
                        // cached by the first loop.
                        m_progress.Progress((int)((currentStep / (float)4) * 100*globalPercent), String.Format(CultureResources.GetString(EStringId.IStrReport_GettingData), miStatuses!=null?miStatuses.Name:string.Empty));
                    }
                    currentStep++;
                }
            }
            // The panel time is read after the zone queries, so the printed start time reflects
            // when collection finished its zone pass.
            m_panelRequestTime = m_controller.GetPanelTime();

            if ((m_reportTypes & DiagnosticReportElement.RSSIReport) == DiagnosticReportElement.RSSIReport)
            {
                miStatuses = m_controller.GetDeviceStatusData(ATSDevices.SecondarySensor);
                // The sensor test is set up with the secondary sensor's status data and an empty
                // int array. Its result replaces the empty RSSI dictionary.
                SensorTestController sensorTest = new SensorTestController(m_panelConnection, m_deviceId, new int[0], OperationKind.SensorTest, null, null, miStatuses);
                m_RssiTestResults = sensorTest.GetSensorStates(miStatuses);
            }
        }


        #endregion

        #region Report Formatting

        /// <summary>
        /// Registers the CSS classes that the renderers reference by name in their Div and Span
        /// tags. It must run before any tag that uses those classes is written.
        /// </summary>
        void AddingReportHeaderStyles(Html html)
        {
            html.AddStyle(CommandControlView.STYLES_FAIL, CommandControlView.STYLES_CONTAINER_FAIL);

            html.AddStyle(CommandControlView.STYLES_FAIL_ON, CommandControlView.STYLES_CONTAINER_FAIL_ON);

            html.AddStyle(CommandControlView.STYLES_FAIL_OFF, CommandControlView.STYLES_CONTAINER_FAIL_OFF);

            html.AddStyle(CommandControlView.STYLES_OK, CommandControlView.STYLES_CONTAINER_OK);

            html.AddStyle(CommandControlView.STYLES_OK_ON, CommandControlView.STYLES_CONTAINER_OK_ON);

            html.AddStyle(CommandControlView.STYLES_OK_OFF, CommandControlView.STYLES_CONTAINER_FAIL);

            html.AddStyle(CommandControlView.STYLES_CELL, CommandControlView.STYLES_CONTAINER_CELL);

            html.AddStyle(CommandControlView.STYLES_NAME, CommandControlView.STYLES_CONTAINER_NAME);

            html.AddStyle(CommandControlView.STYLES_MESSAGE, CommandControlView.STYLES_CONTAINER_MESSAGE);

            html.AddStyle(CommandControlView.STYLES_LABEL, CommandControlView.STYLES_CONTAINER_LABEL);

            html.AddStyle(CommandControlView.STYLES_HEADER, CommandControlView.STYLES_CONTAINER_HEADER);
        }

        // Add Report Subtitles
        void AddReportSubTitles(Html html)
        {
            // The first subtitle joins the panel-name label, the panel name, a separator, the
            // account-code label and the account code, all looked up for m_deviceId.
            html.AddTag<H2>(string.Empty, string.Empty, ConfigValues.PanelNameLabel() + CommandControlView.SPACE + m_accountCode.GetPanelName(m_deviceId) + CommandControlView.SEPARATOR + ConfigValues.AccountCodeLabel() + CommandControlView.SPACE + m_accountCode.GetPanelAccountCode(m_deviceId));
            html.AddTag<H2>(string.Empty, string.Empty, string.Format(CultureResources.GetString(EStringId.IStrReport_AppliedBy) , m_login));
            // DateTime.ToLocalTime treats a value of Unspecified kind as UTC and leaves a Local
            // one unchanged.
            html.AddTag<H2>(string.Empty, string.Empty, CultureResources.GetString(EStringId.IStrReport_StartTime) + m_panelRequestTime.ToLocalTime().ToString());
        }

        // Create single report for system report
        void AddDeviceState(Html html, ATSDevices device)
        {
            DeviceZoneMap zonesStatuses;
            if (!m_ZonesStatuses.TryGetValue(device, out zonesStatuses))
                return;
            // Device descriptions come fresh from the controller on each call. Only the zone maps
            // are cached.
            StatusDeviceData miStatuses = m_controller.GetDeviceStatusData(device);
            if (miStatuses == null)
                return;
            if (zonesStatuses.Count == 0)
                return;
            html.AddTag<H2>(string.Empty, string.Empty, miStatuses.Name);
            // Zone headings are written only when the device carries a sub-device list. zonesName
            // serves just as that on/off switch.
            string zonesName = miStatuses.DeviceList != null ? miStatuses.Name : null;
            StatusData statusData;
            foreach (var statuses in zonesStatuses)
            {
                #region ZoneName
                if (zonesName != null)
                {
                    string startZoneNumberStr = (miStatuses.Name + CommandControlView.INSERTION_ZONE + statuses.Key.ToString());
                    //el device list de las zonas SE INDISIA A PARTIR DE CERO pra paquetes q llegan desde 1
                    int startIndex = statuses.Key - 1;
                    // The bounds check leaves the name blank for zone keys of 0 or below, or
                    // beyond the list. For example, zone key 1 reads DeviceList[0], and key 9 with
                    // 8 entries gets no name.
                    var nameId = (0 <= startIndex && startIndex < miStatuses.DeviceList.Count) ? (CommandControlView.SPACE + miStatuses.DeviceList[startIndex].Name) : string.Empty;
                    var startZoneTagStr = startZoneNumberStr + nameId;
                    html.AddTag<H3>(string.Empty, string.Empty, startZoneTagStr);
                }
                #endregion

                #region ZoneValues
                // Statuses are laid out two per row: row i shows status i and status i+range. For
                // example, 7 statuses give range (7+1)/2=4, pairing 0-4, 1-5 and 2-6, with status
                // 3 alone because 3+4 is not below 7.
                int range = (miStatuses.DeviceStatusList.Count + 1) / 2;//use Cell 2 formular
                for (int index = 0; index < range; index++)
                {
                    statusData = miStatuses.DeviceStatusList[index];
                    Div firstDiv = html.AddTag<Div>(string.Empty, CommandControlView.STYLES_CELL, string.Empty);

                    if (statuses.Value != null)
                    {
                        // Every status the device describes must appear in the zone's flag map. A
                        // missing ID stops the whole report with an exception carrying that ID.
                        if (!statuses.Value.ContainsKey(statusData.Id))
                            throw new Exception(String.Format(ConfigValues.StatusMissingMessage(), statusData.Id));
                        if (statuses.Value != null)
                        {
                            var state = statuses.Value[statusData.Id];
                            // A true flag is shown in the OK style with the Passed text. A false
                            // flag uses the plain name style with the Failed text.
                            firstDiv.AddTag<Span>(string.Empty, state ? CommandControlView.STYLES_OK_ON : CommandControlView.STYLES_NAME, statusData.Name);
                            firstDiv.AddTag<Span>(string.Empty, (state ? CommandControlView.STYLES_OK : CommandControlView.STYLES_FAIL), CultureResources.GetString(state ? EStringId.IStrReport_Passed : EStringId.IStrReport_Failed));
                            if (miStatuses.DeviceStatusList.Count > index + range)
                            {
                                statusData = miStatuses.DeviceStatusList[index + range];
                                if (statusData != null && statuses.Value != null)
                                {
                                    state = statuses.Value[statusData.Id];
                                    firstDiv.AddTag<Span>(string.Empty, state ? CommandControlView.STYLES_OK_ON : CommandControlView.STYLES_NAME, statusData.Name);
                                    firstDiv.AddTag<Span>(string.Empty, (state ? CommandControlView.STYLES_OK : CommandControlView.STYLES_FAIL), CultureResources.GetString(state ? EStringId.IStrReport_Passed : EStringId.IStrReport_Failed));
                                }
                            }
                        }
                    }
                }
                #endregion
            }
        }

        /// <summary>
        /// Lists only the panel board's zones that have at least one true flag, one cell per zone.
        /// The cell text is the board name, the zone insertion text, the zone number and the
        /// matching sub-device name when one exists. With isZones set, it first adds its own
        /// top-level title.
        /// </summary>
        void AddDeviceState(Html html, bool isZones)
        {
            if (isZones)
                html.AddTag<H1>(string.Empty, string.Empty, CultureResources.GetString(EStringId.IStrReport_IsolatedZonesTitle));

            StatusDeviceData miStatuses;
            DeviceZoneMap zonesStatuses;
            if (!m_ZonesStatuses.TryGetValue(ATSDevices.Panel_DevBoard, out zonesStatuses))
                return;
            miStatuses = m_controller.GetDeviceStatusData(ATSDevices.Panel_DevBoard);
            if (miStatuses == null)
                return;
            if (zonesStatuses.Count == 0)
                return;
            // Keeps a zone if any of its status values is true. Zones whose flags are all false
            // are dropped.
            var ZonesWithInsolation = zonesStatuses.Where((k) => k.Value.
                Where((z) => z.Value).Count() > 0).ToDictionary(j => j.Key, j => j.Value);
            foreach (var statuses in ZonesWithInsolation)
            {
                var zoneDiv = html.AddTag<Div>(string.Empty, CommandControlView.STYLES_CELL, string.Empty);
                // Zone keys start at 1, so key k names DeviceList[k-1]. For example, key 3 with 5
                // entries shows the third name, while key 0 or key 6 shows no name.
                string nameId = miStatuses.DeviceList.Count >= statuses.Key && statuses.Key > 0 ? (CommandControlView.SEPARATOR + miStatuses.DeviceList[statuses.Key - 1].Name): string.Empty;
                zoneDiv.AddTag<Span>(string.Empty, CommandControlView.STYLES_NAME, miStatuses.Name + CommandControlView.INSERTION_ZONE + statuses.Key.ToString() + nameId);
            }
        }

        void AddActivationReport(Html html)
        {
            html.AddTag<H1>(string.Empty, string.Empty, CultureResources.GetString(EStringId.IStrReport_ActivationTitle));
        }

        /// <summary>
        /// Maps, for each of the four devices CollectData fetched, the status keys to show to the
        /// resource IDs of their display names. Each device gets its own key set.
        /// </summary>
        void AddStatesReport(Html html)
        {
            Dictionary<string, string> normalconnection = new Dictionary<string, string>
            {
                { ApplicationAPI.FrenquencyInfo, ResourcesAPI.FrenquencyInfoAction },
                { ApplicationAPI.CommunicatorStatus, ApplicationAPI.CellularSignal },
                { ApplicationAPI.CellularProvider, ApplicationAPI.CellularProviderStatus },
                { ApplicationAPI.GSMStatusCodeMessage, ApplicationAPI.GSMCodeNumber },
                { ApplicationAPI.EarlyTime, ApplicationAPI.EarlyDate }
            };

            Dictionary<string, string> uploadDownloadSettingsErrors = new Dictionary<string, string>
            {
                { ResourcesAPI.StopFail, ResourcesAPI.StopFail1 },
                { ResourcesAPI.StopFail2, ResourcesAPI.StopFail3 }
            };
            Dictionary<string, string> MIProtectedSettings = new Dictionary<string, string>
            {
                { ResourcesAPI.AddressRange, ApplicationAPI.CellularProviderStatus },
                { ApplicationAPI.AddSimCard, ApplicationAPI.CellularSignal }
            };
            Dictionary<string, string> SystemStatus = new Dictionary<string, string>
            {
                { ResourcesAPI.BatteryRemove, ApplicationAPI.CellularProviderStatus },
                { ResourcesAPI.AcPowerFailure, ApplicationAPI.CellularSignal }
            };

            html.AddTag<H1>(string.Empty, string.Empty, CultureResources.GetString(ResourcesAPI.IStrReportStatesTabCentralTypeDevice));

            AddDeviceStates(html, ATSDevices.Panel_DevBoard, normalconnection);
            AddDeviceStates(html, ATSDevices.Repeater, uploadDownloadSettingsErrors);
            AddDeviceStates(html, ATSDevices.FirstSensor_DevBoard, MIProtectedSettings);
            AddDeviceStates(html, ATSDevices.SecondarySensor, SystemStatus);
        }

        /// <summary>
        /// Writes one line per zone of the device that has any of the given status keys set. The
        /// line holds the zone number followed by the display names of the active statuses, joined
        /// by SEPARATOR.
        /// </summary>
        void AddDeviceStates(Html html, ATSDevices device, Dictionary<string, string> statusNames)
        {
            string activeStates;
            DeviceZoneMap zonesStatuses;
            if (!m_ZonesStatuses.TryGetValue(device, out zonesStatuses))
                return;
            if (zonesStatuses != null)
            {
                string stateName;
                StatusDeviceData miStatuses;
                // FilterStatuses is given the map's keys, so the statuses it returns are the ones
                // listed in statusNames.
                foreach (var zone in zonesStatuses.FilterStatuses(statusNames.Keys.ToArray()))
                {
                    activeStates = string.Empty;
                    foreach (var status in zone.Value)
                    {
                        if (status.Value)
                        {
                            stateName = CultureResources.GetString(statusNames[status.Key]);
                            activeStates = activeStates + stateName + CommandControlView.SEPARATOR;
                        }
                    }
                    if (!string.IsNullOrEmpty(activeStates))
                    {
                        // TrimEnd removes any trailing run of spaces and commas. This strips the
                        // separator left after the last name when SEPARATOR is made of those
                        // characters.
                        activeStates = activeStates.TrimEnd(new char[] { ' ', ',' });
                        miStatuses = m_controller.GetDeviceStatusData(device);
                        html.AddTag<Div>(string.Empty, CommandControlView.STYLES_CELL, string.Empty);
                        html.AddTag<Span>(string.Empty, CommandControlView.STYLES_NAME, ((miStatuses != null) ? miStatuses.Name : string.Empty) + CommandControlView.INSERTION_ZONE + zone.Key.ToString() + CommandControlView.SPACE + activeStates);
                    }
                }
            }
        }

        /// <summary>
        /// Writes the sensor-test heading and then one cell per sensor in m_RssiTestResults,
        /// showing its number and name. Signal level and quality spans are added only for sensors
        /// that report a level.
        /// </summary>
        void AddRssiDeviceState(Html html)
        {
            string thead1 = ApplicationAPI.SensorParentNumber;
            string thead2 = ResourcesAPI.ParentStatusKey;
            string thead3 = ApplicationAPI.FrenquencyInfoAction;
            html.AddTag<H1>(string.Empty, string.Empty, CultureResources.GetString(ResourcesAPI.IStrReport_SensorTitle));
            foreach (var sensor in m_RssiTestResults)
            {
                // SensorRecord wraps the sensor number and its test data and provides the number,
                // name, level and quality accessors used below.
                SensorRecord value = new SensorRecord(sensor.Key, sensor.Value);
                var line1 = html.AddTag<Div>(string.Empty, CommandControlView.STYLES_CELL, string.Empty);
                string w2 = value.GetNumber().ToString() + CommandControlView.INSERTION_ZONE + value.GetName();
                line1.AddTag<Span>(string.Empty, thead1, w2);

                if (value.GetSignalLevel() != string.Empty)
                {
                    line1.AddTag<Span>(string.Empty,
                        thead2 + thead3,
                        value.GetSignalLevel() == string.Empty ? (CommandControlView.INSERTION_ZONE) : value.GetSignalLevel());
                    line1.AddTag<Span>(string.Empty,
                        thead1,
                        value.GetSignalQuality() == string.Empty ? (CommandControlView.INSERTION_ZONE) : value.GetSignalQuality());
                }
            }
        }

        /// <summary>
        /// Runs an inverted walk test against the panel, waits for it to complete and merges its
        /// output into the report.
        /// </summary>
        void AddIWTInformation(Html html)
        {
            ReportSource a7 = new ReportSource(this.GetLog(), m_panelConnection, m_deviceId, TestMode.InvertedWalkTest, null, null, null);

            Exception startError = a7.Start();

            // When the test fails to start, the error message is sent to the controller's device
            // log as a warning, the source is stopped, and the report carries no walk-test
            // section.
            if (startError != null)
            {
                this.m_controller.DeviceLogCallback(null, new UdPluginApi.Events.EventUdDeviceLog(this.m_deviceId, UdPluginApi.UdLogSeverity.Warning, 0, startError.Message));
                a7.Stop();
                return;
            }

            // This loop blocks the calling thread, polling every 300 ms until IsFinished returns
            // true. The merge below therefore sees the completed run.
            do
            {
                System.Threading.Thread.Sleep(300);
            }
            while (!a7.IsFinished());

            ReportExporter.MergeIntoHtml(a7, html);
        }

        #endregion

        #region Auxiliar Methods
        /// <summary>
        /// Returns the failure log given to the constructor. Html.Write and ReportSource both take
        /// it.
        /// </summary>
        IUdFailureLog GetLog()
        {
            return m_failureLog;
        }
        #endregion
    }
}
