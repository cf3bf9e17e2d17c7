
/*
 * Builds HTML diagnostic and walk-test reports for one panel and returns them as the bytes from
 * Html.Write. The static GetReport chooses the path by document type and constructs a reporter.
 * Its constructor at once calls ReadDeviceStates, which fills the shared deviceStates map (record
 * flags per device), panelDate and, when requested, sensorReadings from the controller and panel
 * connection. GetDiagnosticReport and GetIsolatedZonesReport then turn that cached data into
 * headings and styled boxes. They go back to the panel only to fill a missing Panel entry for the
 * walk test list, or to run the inverted walk test, which starts a test and waits for its result.
 * The DiagnosticReportElement flags in reportElements decide which devices and sections appear,
 * while the other static methods list report devices by report id from configuration or the
 * database.
 */
using ZENBEZA.Config;

using ZENBEZA.Utilities;

using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

using UdPluginApi.Framework;
using UdPluginApi.Utilities;

using ZalvaRel;
using ZalvaRel.Html;

namespace ZENBEZA.CommandControl
{
    /// <summary>
    /// One instance serves one report: its device data is read in the constructor and reused by
    /// every report method called on the instance.
    /// </summary>
    public class CommandControlReporter
    {
        private readonly UdPluginApi.Utilities.IUdFailureLog failureLog;
        private readonly UdPluginApi.Framework.IUdAccountCodeHelper accountCodeHelper;
        /// <summary>
        /// Used only to build the wireless sensor monitor and the inverted walk test control.
        /// </summary>
        private readonly ZENBEZA.Utilities.IActiveSystemControl panelConnection;
        /// <summary>
        /// Source of the report device lists, status definitions, record flags, panel time and
        /// diagnostics items used throughout.
        /// </summary>
        private readonly CommandControlController controller;
        /// <summary>
        /// Identifies the panel for the account lookups, the sensor monitor, the walk test and the
        /// device log entries.
        /// </summary>
        private readonly int deviceIdentifier;
        /// <summary>
        /// Flags choosing devices and sections; assigned only when the document type is Report,
        /// otherwise it keeps the enum's default value, which ReadDeviceStates and
        /// GetDiagnosticReport then test.
        /// </summary>
        private readonly DiagnosticReportElement reportElements;

        /// <summary>
        /// Record flags per device, each enumerating entry numbers paired with flag-name/on-off
        /// dictionaries. Filled by ReadDeviceStates and GetIsolatedZonesReport; a device missing
        /// here is left out of every section without notice.
        /// </summary>
        private readonly Dictionary<ZENBEZADevices, FilterByKeysDictionary> deviceStates = new Dictionary<ZENBEZADevices, FilterByKeysDictionary>();

        /// <summary>
        /// Panel clock, read at the end of ReadDeviceStates and shown by AddHeader.
        /// </summary>
        private DateTime panelDate;

        /// <summary>
        /// The reading phase reports progress below 90, and report writing then sets 90 and 100.
        /// </summary>
        private readonly IUdProgressIndicator progress;

        // Mod 20201030 - Dictionary of RSSI Readings
        private Dictionary<int, ZENBEZA.Utilities.WirelessSensorData> sensorReadings = new Dictionary<int, ZENBEZA.Utilities.WirelessSensorData>();

        /// <summary>
        /// Account name shown in the header line saying who produced the report.
        /// </summary>
        private readonly string login;
        /// <summary>
        /// Stores the dependencies, settles reportElements from the document type and then reads
        /// all device data, so constructing a reporter already performs the panel traffic and the
        /// reading-phase progress.
        /// </summary>
        public CommandControlReporter(IUdFailureLog failureLog, IUdAccountCodeHelper accountCodeHelper, IActiveSystemControl panelConnection, int deviceIdentifier, CommandControlController controller, DiagnosticReportElement reportTypes, IUdProgressIndicator progress, UdPluginApi.DocumentType docType, string login)
        {
            this.failureLog = failureLog;
            this.accountCodeHelper = accountCodeHelper;
            this.login = login;

            this.panelConnection = panelConnection;
            this.controller = controller;
            DiagnosticReportElement diagnosticReportElement = reportTypes;
            // For Report documents the requested flags become reportElements, which controls what
            // ReadDeviceStates reads and GetDiagnosticReport writes.
            if (docType == UdPluginApi.DocumentType.Input)
            {
                diagnosticReportElement |= DiagnosticReportElement.ZonesDev;
            }
            else if (docType == UdPluginApi.DocumentType.Report)
            {
                reportElements = diagnosticReportElement;
            }
            this.progress = progress;

            this.deviceIdentifier = deviceIdentifier;

            // Must come last, because it uses controller, progress, panelConnection,
            // deviceIdentifier and reportElements set above.
            ReadDeviceStates();
        }

        /// <summary>
        /// Entry point: Report documents get the full diagnostic report, Input documents get the
        /// walk test zone list with a header, and any other document type yields null.
        /// </summary>
        public static byte[] GetReport(IUdAccountCodeHelper accountCodeHelper, IUdFailureLog failureLog, IActiveSystemControl panelConnection, int deviceIdentifier, CommandControlController controller, object[] deviceTypes, IUdProgressIndicator progress, UdPluginApi.DocumentType docType, string login)
        {
            if (docType == UdPluginApi.DocumentType.Report)
            {
                var reportElement = DiagnosticReportElement.AllReports;
                // A null array means every report (AllReports); otherwise element 0 must be a byte
                // array that ByteArrayToObject turns back into the flag value, and an empty
                // non-null array throws IndexOutOfRangeException at the index.
                if (deviceTypes != null)
                {
                    reportElement = (DiagnosticReportElement)ZalvaRel.Utilities.ByteArrayToObject((byte[])deviceTypes[0]);
                }

                CommandControlReporter reporter = new CommandControlReporter(failureLog, accountCodeHelper, panelConnection, deviceIdentifier, controller, reportElement, progress, docType, login);

                return reporter.GetDiagnosticReport(failureLog, login);
            }
            if (docType == UdPluginApi.DocumentType.Input)
            {
                CommandControlReporter reporter = new CommandControlReporter(failureLog, accountCodeHelper, panelConnection, deviceIdentifier, controller, DiagnosticReportElement.ZonesDev, progress, docType, login);

                // Passing true puts the panel, author and date header above the zone list.
                return reporter.GetIsolatedZonesReport(true);
            }
            return null;
        }

        /// <summary>
        /// Lists the devices from the scheduler status configuration, keyed by their report id cast
        /// to the flag enum; Dictionary.Add throws ArgumentException if two items share a report
        /// id.
        /// </summary>
        public static Dictionary<DiagnosticReportElement, string> GetSchedulerReportDevices()
        {
            Dictionary<DiagnosticReportElement, string> Result = new Dictionary<DiagnosticReportElement, string>();

            StatusConfigReader myDevices = new StatusConfigReader(new ZalvaRel.Configuration.DefaultLoaderContext(null, int.MaxValue, false, null), ZENBEZA.Communication.ConstantValues.ZENBEZASchedulerReportDevice);
            foreach (var statusItem in myDevices.GetDevices())
            {
                Result.Add((DiagnosticReportElement)statusItem.ReportId, statusItem.Name);
            }
            return Result;
        }

        /// <summary>
        /// Same mapping as GetSchedulerReportDevices, but read from the CDC scheduler configuration
        /// constant.
        /// </summary>
        public static Dictionary<DiagnosticReportElement, string> GetCDCSchedulerReportDevices()
        {
            Dictionary<DiagnosticReportElement, string> Result = new Dictionary<DiagnosticReportElement, string>();

            StatusConfigReader myDevices = new StatusConfigReader(new ZalvaRel.Configuration.DefaultLoaderContext(null, int.MaxValue, false, null), ZENBEZA.Communication.ConstantValues.CPPCDCSchedulerReportDevice);
            foreach (var statusItem in myDevices.GetDevices())
            {
                Result.Add((DiagnosticReportElement)statusItem.ReportId, statusItem.Name);
            }
            return Result;
        }

        /// <summary>
        /// Same mapping, but the devices come from the database through
        /// CommandControlView.LoadStatusDevices for this device; a repeated report id throws here
        /// too.
        /// </summary>
        public static Dictionary<DiagnosticReportElement, string> GetReportDevices(int deviceIdentifier, UdPluginApi.Framework.IUdDbConnectionFactory dbConnectionFactory, UdPluginApi.Utilities.IUdFailureLog failureLog)
        {
            Dictionary<DiagnosticReportElement, string> rsult = new Dictionary<DiagnosticReportElement, string>();

            foreach (var statusItem in CommandControlView.LoadStatusDevices(deviceIdentifier, dbConnectionFactory, failureLog))
            {
                rsult.Add((DiagnosticReportElement)statusItem.ReportId, statusItem.Name);
            }
            return rsult;
        }

        /// <summary>
        /// Assembles sections in a fixed order: title, header, one status block per report device,
        /// then each optional section whose flag bits are all set. The failureLog parameter is
        /// passed to the inverted walk test, while the final write uses the field.
        /// </summary>
        public byte[] GetDiagnosticReport(UdPluginApi.Utilities.IUdFailureLog failureLog, string login)
        {
            ZalvaRel.Html.Html html = new Html();
            AddStyles(html);
            html.AddTag<H1>(
                string.Empty,
                string.Empty,
                CultureResources.GetString("AIV_Diagnostic_Title_As_A_On")
                );

            AddHeader(html);

            // The constructor already took progress up to below 90, so writing starts at 90.
            progress.Progress(90, CultureResources.GetString("Saving_reports_Progress_Message"));

            // GetReportDevices gets the same flags as in ReadDeviceStates, so each device here has
            // deviceStates data unless its read returned null, in which case AddDeviceStatus
            // writes nothing for it.
            foreach (var deviceItem in controller.GetReportDevices(reportElements))
            {
                AddDeviceStatus(html, (ZENBEZA.Utilities.ZENBEZADevices)deviceItem.Id);
            }

            // The (flags & X) == X test needs every bit of X, so a section appears only when all
            // its bits are requested.
            if ((reportElements & DiagnosticReportElement.DeviceStatesReport) == DiagnosticReportElement.DeviceStatesReport)
            {
                AddDeviceStatesReport(html);
            }
            if ((reportElements & DiagnosticReportElement.ActivationReport) == DiagnosticReportElement.ActivationReport)
            {
                AddActivationReport(html);
            }
            // Mod 20201030 - Add Html for RSSIReport here.
            if ((reportElements & DiagnosticReportElement.RSSIReport) == DiagnosticReportElement.RSSIReport)
            {
                AddRssiReport(html);
            }

            // Mod 20210108 - WalkTest Report
            if ((reportElements & DiagnosticReportElement.IsolatedZonesReport) == DiagnosticReportElement.IsolatedZonesReport)
            {
                AddIsolatedZones(html, true);
            }

            // Mod 20210128 - WalkTest Report
            if ((reportElements & DiagnosticReportElement.InvertedWalkTestReport) == DiagnosticReportElement.InvertedWalkTestReport)
            {
                try
                {
                    // Even when the flag is set, the walk test runs only if the controller lists
                    // this diagnostics item; a null list skips it the same way.
                    if (controller.DiagnosticsItems != null && controller.DiagnosticsItems.Contains("Send_the_inverted_Walktest_Report"))
                    {
                        AddInvertedWalkTestReport(failureLog, html);
                    }
                }
                catch (Exception ex)
                {
                    throw ex;

                }
            }


            // Set even when no section was added, so the bar always finishes.
            progress.Progress(100, string.Empty);
            return html.Write(this.failureLog, true);
        }

        // Mod 20210108 - WalkTest Report
        public byte[] GetIsolatedZonesReport(bool header)
        {
            // Builds a stand-alone walk test document: its own title, an optional header and a
            // zone list heading, then the list, with false keeping AddIsolatedZones from adding a
            // second title.
            ZalvaRel.Html.Html html = new Html();
            AddStyles(html);
            html.AddTag<H1>(
                string.Empty, 
                string.Empty,
                CultureResources.GetString("Walk_Test")
                );

            if (header)
            {
                AddHeader(html);
            }

            html.AddTag<H3>(
                string.Empty,
                string.Empty,
                CultureResources.GetString("Zone_Reporting_List")
                );

            // If the constructor's reads did not include the panel, its flags are read here on
            // demand; a null read leaves the list empty.
            if(!deviceStates.ContainsKey(ZENBEZADevices.Panel))
            {
                var zones = controller.ReadRecordFlags(ZENBEZADevices.Panel);
                if (zones != null)
                {
                    deviceStates.Add(ZENBEZADevices.Panel, zones);
                }
            }

            AddIsolatedZones(html, false);

            return html.Write(failureLog, true);
        }

        /// <summary>
        /// Fills deviceStates in three passes: report devices, then the panel for the walk test,
        /// then the four devices of the states report. The later two passes skip devices already
        /// present. It then reads panelDate and, if requested, the wireless sensor readings.
        /// </summary>
        private void ReadDeviceStates()
        {
            // Scaling by 0.9 keeps this phase at or below 90, the value GetDiagnosticReport sets
            // next.
            float progressScale = 0.9f;
            ZENBEZA.Utilities.StatusDeviceData[] reportDevices = controller.GetReportDevices(reportElements);
            var position = 1;
            // Dividing by count + 1 keeps the last device under the full scale: with 3 devices the
            // steps are 1/4, 2/4 and 3/4 of 90, truncated to 22, 45 and 67.
            var divisor = reportDevices.Length + 1;
            foreach (var statusDeviceData in reportDevices)
            {
                // Null entries are skipped but still advance position, so the remaining steps keep
                // their spacing.
                if (statusDeviceData != null)
                {
                    ZENBEZA.Utilities.ZENBEZADevices device = (ZENBEZA.Utilities.ZENBEZADevices)statusDeviceData.Id;
                    progress.Progress((int)((float)position / (float)divisor * 100f * progressScale), string.Format(CultureResources.GetString("Reading_the_status_for_Device_Progress_Message_0"), statusDeviceData.Name));

                    FilterByKeysDictionary dictionary = controller.ReadRecordFlags(device);
                    if (dictionary != null)
                    {
                        // Add throws if ReadRecordFlags returns the same device Id twice.
                        deviceStates.Add((ZENBEZA.Utilities.ZENBEZADevices)statusDeviceData.Id, dictionary);
                    }
                }
                position++;
            }

            // The walk test list needs the panel flags even when the panel is not among the report
            // devices.
            if ((reportElements & DiagnosticReportElement.IsolatedZonesReport) == DiagnosticReportElement.IsolatedZonesReport)
            {
                var sDeviceData = controller.GetStatusDevice(ZENBEZA.Utilities.ZENBEZADevices.Panel);

                if(!deviceStates.ContainsKey(ZENBEZADevices.Panel))
                {
                    var zones = controller.ReadRecordFlags(ZENBEZADevices.Panel);
                    if (zones != null)
                    {
                        deviceStates.Add(ZENBEZADevices.Panel, zones);
                    }
                }
            }


            // The states report always covers these four fixed devices, whatever GetReportDevices
            // returned.
            if ((reportElements & DiagnosticReportElement.DeviceStatesReport) == DiagnosticReportElement.DeviceStatesReport)
            {
                position= 1;
                ZENBEZADevices[] arrayDevice = new ZENBEZADevices[]
                {
                    ZENBEZADevices.Panel, ZENBEZADevices.MKeypad, ZENBEZADevices.KKeypad, ZENBEZADevices.SignalReceiver
                };
                foreach (ZENBEZA.Utilities.ZENBEZADevices intDevice in arrayDevice)
                {
                    var sDeviceData = controller.GetStatusDevice(intDevice);
                    if(!deviceStates.ContainsKey(intDevice))
                    {
                        var zones = controller.ReadRecordFlags(intDevice);
                        if (zones != null)
                        {
                            deviceStates.Add(intDevice, zones);
                        }

                        // Position runs over 4 here, so the four devices reach 22, 45, 67 and 90;
                        // progress is reported only for devices actually read in this pass.
                        progress.Progress((int)((float)position / 4f * 100f * progressScale), string.Format(CultureResources.GetString("Reading_the_status_for_Device_Progress_Message_0"), ((sDeviceData != null) ? sDeviceData.Name : string.Empty)));
                    }
                    position++;
                }
            }

            // Read for every report, so AddHeader always has a panel time to show.
            panelDate = controller.GetPanelDateTime();


            // Mod 20201030 - RSSI Report
            if ((reportElements & DiagnosticReportElement.RSSIReport) == DiagnosticReportElement.RSSIReport)
            {
                var sDeviceData = controller.GetStatusDevice(ZENBEZA.Utilities.ZENBEZADevices.SignalReceiver);

                // Mod 20201030 - Create RSSI Answer, Use the SignalReceiver RSSI construction.
                WirelessSensorMonitor rfctrlMsg = new WirelessSensorMonitor(this.panelConnection, this.deviceIdentifier, new int[0], DeviceTestKind.SensorTest, null, null, sDeviceData);
                sensorReadings = rfctrlMsg.ReadSensors(sDeviceData);
            }
        }

        /// <summary>
        /// Adds only the activations title, the same heading AddDeviceStatesReport writes before
        /// its rows.
        /// </summary>
        private void AddActivationReport(ZalvaRel.Html.Html e)
        {
            e.AddTag<H1>(
            string.Empty,
            string.Empty,
            CultureResources.GetString("Reports_Activations_Title"));
        }


        /// <summary>
        /// Each map pairs a record flag name read from a device with the culture resource key of
        /// the text shown when that flag is on; AddActivatedStates limits the device's flags to
        /// these names.
        /// </summary>
        private void AddDeviceStatesReport(Html e)
        {
            Dictionary<string, string> panelStates = new Dictionary<string, string>
            {
                {
                    "KPLCDActivatedStates",
                    "KP_LCD_Backlight_ON"
                },
                {
                    "KPLCDctivatedStates",
                    "LEDs_Off"
                },
                {
                    "LCDActivatedStates",
                    "LEDs_On"
                },
                {
                    "LCDDectivatedStates",
                    "LCD_Backlight_OFF"
                },
                {
                    "DNoBuzzingState",
                    "ZENBEZA_beep_OFF"
                }
            };
            Dictionary<string, string> mKeypadStates = new Dictionary<string, string>
            {
                {
                    "BLEDActivatedStates",
                    "Full_Brightness"
                },
                {
                    "BLEDDectivatedStates",
                    "Little_Brightness"
                }
            };
            Dictionary<string, string> kKeypadStates = new Dictionary<string, string>
            {
                {
                    "SLEDActivatedStates",
                    "LEDs_On"
                },
                {
                    "SLEDDectivatedStates",
                    "LEDs_Off"
                }
            };
            Dictionary<string, string> signalReceiverStates = new Dictionary<string, string>
            {
                {
                    "RLEDActivatedStates",
                    "LEDs_On"
                },
                {
                    "RLEDDectivatedStates",
                    "LEDs_Off"
                }
            };
            e.AddTag<H1>(
                string.Empty,
                string.Empty,
                CultureResources.GetString("Reports_Activations_Title"));
            // A device with no entry in deviceStates adds no rows, so the heading can stand alone.
            AddActivatedStates(e, ZENBEZA.Utilities.ZENBEZADevices.Panel, panelStates);
            AddActivatedStates(e, ZENBEZA.Utilities.ZENBEZADevices.MKeypad, mKeypadStates);
            AddActivatedStates(e, ZENBEZA.Utilities.ZENBEZADevices.KKeypad, kKeypadStates);
            AddActivatedStates(e, ZENBEZA.Utilities.ZENBEZADevices.SignalReceiver, signalReceiverStates);
        }

        /// <summary>
        /// Writes one device block: a heading, then for each entry of its record flags an optional
        /// entry heading and the device's status items as on/off boxes in two columns. Nothing is
        /// written if the device was not read, has no status definition or has no entries.
        /// </summary>
        private void AddDeviceStatus(Html e, ZENBEZA.Utilities.ZENBEZADevices deviceEnum)
        {
            FilterByKeysDictionary dictionary;
            if (!deviceStates.TryGetValue(deviceEnum, out dictionary))
            {
                return;
            }
            ZENBEZA.Utilities.StatusDeviceData sDeviceData = controller.GetStatusDevice(deviceEnum);
            if (sDeviceData == null)
            {
                return;
            }
            if (dictionary.Count == 0)
            {
                return;
            }
            e.AddTag<H2>(
                string.Empty,
                string.Empty,
                sDeviceData.Name );
            // Entry headings are written only when the status device has a DeviceList; without
            // one, the boxes of all entries follow each other under the single device heading.
            string deviceItem = (sDeviceData.DeviceList != null) ? sDeviceData.Name : null;
            foreach (var keyValuePair in dictionary)
            {
                if (deviceItem != null)
                {
                    string headerTitleText = sDeviceData.Name + " " + keyValuePair.Key.ToString();
                    // Entry numbers are 1-based against DeviceList: entry 3 takes the name of
                    // DeviceList[2], and out-of-range numbers get no name suffix.
                    var key = keyValuePair.Key - 1;
                    string deviceTitleText = (0 <= key) && (key < sDeviceData.DeviceList.Count) ? " " + sDeviceData.DeviceList[key].Name : string.Empty;
                    var titleText = headerTitleText + deviceTitleText;
                    e.AddTag<H3>(
                    string.Empty,
                    string.Empty,
                    titleText );
                }

                // Splits the status items into two columns, the left one holding the first half
                // rounded up: with 5 items numItems is 3, rows pair items 0/3 and 1/4, and row 2
                // holds item 2 alone.
                int numItems = ((sDeviceData.DeviceStatusList.Count + 1) / 2);

                for (int i = 0; i < numItems; i++)
                {
                    ZENBEZA.Utilities.StatusData sData = sDeviceData.DeviceStatusList[i];
                    // The box is added before the flags are checked, so an entry with null flags
                    // still produces empty boxes.
                    ZalvaRel.Html.Div div = e.AddTag<ZalvaRel.Html.Div>(
                            string.Empty,
                            "box",
                            string.Empty);
                    // A left-column item missing from the entry's flags stops the whole report
                    // with an exception naming that item id.
                    if (keyValuePair.Value != null && !keyValuePair.Value.ContainsKey(sData.Id))
                    {
                        throw new Exception(string.Format(LocalizedStrings.GetResourceText081(), sData.Id));
                    }

                    if (keyValuePair.Value != null)
                    {
                        // The flag chooses both the CSS classes and the localized On/Off text.
                        bool flag = keyValuePair.Value[sData.Id];
                        div.AddTag<ZalvaRel.Html.Span>(
                            string.Empty,
                            flag ? "state_style_on" : "state_style_off",
                            sData.Name);

                        div.AddTag<ZalvaRel.Html.Span>(
                            string.Empty,
                            flag ? "state_result_on" : "state_result_off",
                            CultureResources.GetString(flag ? "Reports_State_On" : "Reports_State_Off"));
                        // if there is an item in a second column on this row, add it to the same box
                        if (sDeviceData.DeviceStatusList.Count > (i + numItems))
                        {
                            sData = sDeviceData.DeviceStatusList[i + numItems];
                            if (sData != null && keyValuePair.Value != null)
                            {
                                flag = keyValuePair.Value[sData.Id];
                                div.AddTag<ZalvaRel.Html.Span>(
                                        string.Empty,
                                        flag ? "state_style_on" : "state_style_off",
                                        sData.Name);

                                div.AddTag<ZalvaRel.Html.Span>(
                                        string.Empty,
                                        flag ? "state_result_on" : "state_result_off",
                                        CultureResources.GetString(flag ? "Reports_State_On" : "Reports_State_Off"));
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Lists one box per panel record entry numbered above 0, labelled with the panel name, the
        /// entry number and, when in range, the matching DeviceList name. Only entry numbers decide
        /// what is listed; the flag values are not read.
        /// </summary>
        private void AddIsolatedZones(ZalvaRel.Html.Html e, bool header)
        {
            if (header)
            {
                e.AddTag<H1>(
                string.Empty,
                string.Empty,
                CultureResources.GetString("Walk_Test")
                );
            }

            // After the optional title, returns without content if the panel flags were never
            // read, the panel has no status device or there are no entries.
            if(!deviceStates.ContainsKey(ZENBEZADevices.Panel))
            {
                return;
            }

            ZENBEZA.Utilities.StatusDeviceData sDeviceData = controller.GetStatusDevice(ZENBEZA.Utilities.ZENBEZADevices.Panel);
            if (sDeviceData == null)
            {
                return;
            }

            FilterByKeysDictionary devicesData = deviceStates[ZENBEZADevices.Panel];

            if (devicesData.Count == 0)
            {
                return;
            }

            // Entry 0 is left out; the rest are copied into a dictionary keyed by entry number,
            // and ToDictionary throws on a repeated number.
            var DeviceIsolated = from j in devicesData
                     where j.Key > 0
                     select j;

            var IsolatedDictionary = DeviceIsolated.ToDictionary(t => t.Key, t => t.Value);


            foreach (var keyValuePair in IsolatedDictionary)
            {
                ZalvaRel.Html.Div div = e.AddTag<ZalvaRel.Html.Div>(
                        string.Empty,
                        "box",
                        string.Empty);

                // Same 1-based lookup as AddDeviceStatus: entry 2 with five devices names
                // DeviceList[1], and entries past the list end get no name.
                var deviceItem = sDeviceData.DeviceList.Count >= keyValuePair.Key && keyValuePair.Key > 0 ? " " + sDeviceData.DeviceList[keyValuePair.Key - 1].Name : string.Empty;

                div.AddTag<ZalvaRel.Html.Span>(
                    string.Empty,
                    "state_style_on",
                    sDeviceData.Name + " " + keyValuePair.Key.ToString() + deviceItem );
            }
        }

        /// <summary>
        /// Starts an inverted walk test on the panel and, once the test control says its report is
        /// ready, appends the results to the document.
        /// </summary>
        private void AddInvertedWalkTestReport(IUdFailureLog failureLog, ZalvaRel.Html.Html e)
        {
            InvertedWalkTestControl vTestMessage = new InvertedWalkTestControl(failureLog, panelConnection, deviceIdentifier, DeviceTestKind2.Start, null, null, null);
            // If starting the test failed, the error goes to the device log, the test object is
            // stopped, and the report gets no walk test section.
            var ex = ((IErrorHolder)vTestMessage).LastException();
            if (ex != null)
            {
                // The error is passed to the controller's device log callback for this device,
                // with Error severity and code 0.
                controller.DeviceLogCallback.Invoke(null, new UdPluginApi.Events.EventUdDeviceLog(deviceIdentifier, UdPluginApi.UdLogSeverity.Error, 0, ex.Message));

                ((IErrorHolder)vTestMessage).ClearError();
                return;
            }

            // Blocks the calling thread, checking every 300 ms, until IsReportReady returns true,
            // so generating the report waits as long as the test runs.
            do
            {
                Thread.Sleep(300);
            }
            while (!vTestMessage.IsReportReady());

            // DeviceTestReporter writes the finished test into the same document.
            DeviceTestReporter.AddToReport(vTestMessage, e);
        }


        // Mod 20201030 - Construct the RSSI Reading.
        private void AddRssiReport(Html el)
        {
            // Renders one row per entry in sensorReadings: sensor id and caption, then the RSSI
            // value and signal level only when RSSI text is present. Without the RSSI flag the map
            // is empty and only the title appears.
            var navigationGroup = "state_style_on";
            var valueGroup = "box";
            var valueGroup2 = "state_result_off";

            el.AddTag<H1>(
                string.Empty,
                string.Empty,
                CultureResources.GetString("Reports_RSSI_Title"));

            foreach ( var deviceRef in sensorReadings)
            {
                // WirelessSensorItem turns the map key and sensor data into the id, caption and
                // signal texts used below.
                WirelessSensorItem retResult = new WirelessSensorItem(deviceRef.Key, deviceRef.Value);
                ZalvaRel.Html.Div row = el.AddTag<ZalvaRel.Html.Div>(
                        string.Empty,
                        "box",
                        string.Empty);
                row.AddTag<ZalvaRel.Html.Span>(
                    string.Empty,
                    navigationGroup,
                    retResult.GetSensorId().ToString() + " " + retResult.GetCaption());

                if ( retResult.GetRssiText() != string.Empty)
                {
                    row.AddTag<ZalvaRel.Html.Span>(
                        string.Empty,
                        valueGroup + valueGroup2,
                        (retResult.GetRssiText() == string.Empty ? " " : retResult.GetRssiText()));

                    // An empty signal level text is written as a single space.
                    row.AddTag<ZalvaRel.Html.Span>(
                        string.Empty,
                        navigationGroup,
                        (retResult.GetSignalLevelText() == string.Empty ? " " : retResult.GetSignalLevelText()));
                }
            }
        }

        /// <summary>
        /// Writes one box per record entry of the device that has at least one mapped flag on,
        /// listing the localized texts of those flags. Example: panel entry 1 with
        /// LCDActivatedStates and DNoBuzzingState on gives "&lt;panel name&gt; 1 &lt;LEDs_On
        /// text&gt; &lt;ZENBEZA_beep_OFF text&gt;".
        /// </summary>
        private void AddActivatedStates(Html ev, ZENBEZA.Utilities.ZENBEZADevices anEnum, Dictionary<string, string> aDict)
        {
            string sText;
            FilterByKeysDictionary dictionary;
            // A device that was never read leaves dictionary null, so no rows are added.
            this.deviceStates.TryGetValue(anEnum, out dictionary);
            if (dictionary != null)
            {
                string zenbezaValue;
                // FilterByKeys gets the flag names from aDict, and each name it yields is then
                // looked up in aDict for its resource key.
                foreach (KeyValuePair<int, IDictionary<string, bool>> keyValuePair in dictionary.FilterByKeys(aDict.Keys.ToArray()))
                {
                    sText = string.Empty;
                    // Texts are appended in the order the filtered dictionary yields its flags.
                    foreach (KeyValuePair<string, bool> keyValuePair2 in keyValuePair.Value)
                    {
                        if (keyValuePair2.Value)
                        {
                            zenbezaValue = CultureResources.GetString(aDict[keyValuePair2.Key]);
                            sText += zenbezaValue + " ";
                        }
                    }
                    // Entries with no flag on produce no box; otherwise the trailing space left by
                    // the loop is trimmed.
                    if (!string.IsNullOrEmpty(sText))
                    {
                        sText = sText.TrimEnd(new char[]
                            {
                                ' ', ','
                            });
                        // The status device is fetched for each row; if it is missing, the row
                        // begins with an empty name.
                        var sDeviceData = controller.GetStatusDevice(anEnum);
                        ZalvaRel.Html.Div div = ev.AddTag<ZalvaRel.Html.Div>(
                            string.Empty,
                            "box",
                            string.Empty);
                        div.AddTag<ZalvaRel.Html.Span>(
                            string.Empty,
                            "state_style_on",
                            ((sDeviceData != null) ? sDeviceData.Name : string.Empty) + " " + keyValuePair.Key.ToString() + " " + sText);
                    }
                }
            }

        }

        /// <summary>
        /// Registers named style data from Constants on the document under the names in Helper;
        /// both report builders call it right after creating the document, before any content.
        /// </summary>
        private void AddStyles(ZalvaRel.Html.Html html)
        {
            html.AddStyle(Helper.StyleTagName, Constants.ReportStyleData);
            html.AddStyle(Helper.StateStyleOn,
                Constants.ReportKeypadStyleData
                );
            html.AddStyle(Helper.StateStyleOff,
                Constants.ReportKeypadStyleDataOff );

            html.AddStyle(Helper.StateResultOn, Constants.ReportStateResultDataOn);
            html.AddStyle(Helper.StateResultOff, Constants.ReportStateResultDataOff);

            html.AddStyle(Helper.Box, Constants.ReportStyleData);
            html.AddStyle(Helper.StateStyleOn, Constants.ReportStateStyleDataOn);

            html.AddStyle(Helper.ResultEnabled, Constants.ResultEnabledStyleData);
            html.AddStyle(Helper.MenusField, Constants.MenusFieldStyleData);

            html.AddStyle(Helper.ResultLeft, Constants.LeftResultStyleData);
            html.AddStyle(Helper.ResultRight, Constants.RightResultStyleData);

        }

        /// <summary>
        /// Writes three H2 lines: the panel name and account code looked up for deviceIdentifier,
        /// the login that produced the report, and the panel date.
        /// </summary>
        private void AddHeader(ZalvaRel.Html.Html e)
        {
            e.AddTag<H2>(
                string.Empty,
                string.Empty,
                LocalizedStrings.GetResourceText104() + " " + accountCodeHelper.GetPanelName(deviceIdentifier) + " " + LocalizedStrings.GetResourceText103() + " " + accountCodeHelper.GetPanelAccountCode(deviceIdentifier));
            e.AddTag<H2>(
                string.Empty, 
                string.Empty,
                string.Format(CultureResources.GetString("Reports_Produced_by_0"),
                login ) );
            // ToLocalTime treats a DateTime of unspecified kind as UTC, so the shown time depends
            // on the kind GetPanelDateTime returns.
            e.AddTag<H2>(
                string.Empty,
                string.Empty,
                CultureResources.GetString("Reports_Panel_Date") + panelDate.ToLocalTime().ToString());
        }
    }
}
