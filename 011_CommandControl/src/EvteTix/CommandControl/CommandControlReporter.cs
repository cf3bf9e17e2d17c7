/*
 * Builds HTML diagnostic reports for an EvteTix panel's devices and returns them as byte arrays.
 * The static GetReport picks a report from the document type and creates a reporter. Its
 * constructor gathers all data at once through Construct, and the reporter then renders either the
 * full diagnostic report or the isolated-zones report. Construct fills the shared dictionary of
 * ZoneStateMap per device type, the server timestamp and the wireless sensor map; the Write
 * methods read these caches and ask the controller only for device descriptions. Sections are
 * chosen by DiagnosticReportElement bit flags, and progress goes to the indicator: at most 90
 * during collection, then 100 when rendering ends.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ZalvaRel;
using ZalvaRel.Configuration;
using ZalvaRel.Html;
using UdPluginApi;
using UdPluginApi.Framework;
using UdPluginApi.Utilities;
using EvteTix.Config;
using EvteTix.Utilities;

using CC = EvteTix.CommandControl.CommandControlReporter;

namespace EvteTix.CommandControl
{
  /// <summary>
  /// Reports for the devices connected to panel
  /// </summary>
  public class CommandControlReporter
  {
    /// <summary>
    /// Log for generating failure event details
    /// </summary>
    private readonly IUdFailureLog Log;
    /// <summary>
    /// Helper to access panel name and account code
    /// </summary>
    private readonly IUdAccountCodeHelper AccountCodeHelper;
    /// <summary>
    /// System under control
    /// </summary>
    private readonly IActiveSystemControl PanelConnection;
    /// <summary>
    /// Control controller
    /// </summary>
    private readonly CommandControlController controller;
    /// <summary>
    /// EvteTix panel device identifier
    /// </summary>
    private readonly int panelDeviceId;
    /// <summary>
    /// Report types that need to be generated
    /// </summary>
    private readonly DiagnosticReportElement reportElements;

    /// <summary>
    /// Date and time whn the report is generated
    /// </summary>
    private DateTime dataGenerationTimeUtc;
    /// <summary>
    /// Cache of per-module state maps keyed by device type, filled by Construct and
    /// GetIsolatedZonesReport and read by every WriteMainDevices overload; a device type absent
    /// here is silently left out of the report.
    /// </summary>
    private readonly Dictionary<ATSDevices, ZoneStateMap> dictionary;
    /// <summary>
    /// Wireless sensor readings keyed by sensor number, rendered by WriteRSSI; it stays empty
    /// unless Construct ran with the RSSIReport flag set.
    /// </summary>
    private Dictionary<int, WirelessSensorData> _wirelessSensors = new Dictionary<int, WirelessSensorData>();

    /// <summary>
    /// Receives percentage updates during data collection in Construct and during rendering in
    /// GetDiagnosticReport.
    /// </summary>
    private readonly IUdProgressIndicator Progress;
    /// <summary>
    /// Login of the user shown in the report header line "ReportGeneratedBy".
    /// </summary>
    private readonly string Login;

    /// <summary>
    /// Constructor
    /// </summary>
    public CommandControlReporter(IUdFailureLog failureLog, IUdAccountCodeHelper accountCodeHelper, IActiveSystemControl panelConnection, int deviceIdentifier, CommandControlController controller, DiagnosticReportElement reportTypes, IUdProgressIndicator progress, DocumentType docType, string login)
    {
      Log                = failureLog;
      AccountCodeHelper  = accountCodeHelper;
      Login              = login;

      this.PanelConnection     = panelConnection;
      this.controller          = controller;

      // Works on a local copy of the flags; only the CommandControl branch below stores them in
      // the field that Construct and GetDiagnosticReport read.
      DiagnosticReportElement reportElements = reportTypes;
      if (docType == DocumentType.CommandControlZones)
      {
        reportElements |= DiagnosticReportElement.ZonesDev;
      }
      else if (docType == DocumentType.CommandControl)
      {
        // For a full diagnostic report the requested flags become the field that decides which
        // sections are collected and written.
        this.reportElements = reportElements;
      }

      // Progress and the cache must be assigned before Construct, which reports progress and adds
      // entries to the dictionary.
      Progress                 = progress;
      dictionary               = new Dictionary<ATSDevices, ZoneStateMap>();

      this.panelDeviceId       = deviceIdentifier;
      // Construct runs last because it needs the controller, flags, progress indicator, cache and
      // panel id assigned above; all panel queries therefore happen during construction, before
      // any Get...Report call.
      this.Construct();
    }

    /// <summary>
    /// Get report
    /// </summary>
    /// <param name="failureLog">Log for generating failure event details</param>
    /// <param name="accountCodeHelper">Interface allows to access panel account code</param>
    /// <param name="panelConnection">a connection that is used to display the report</param>
    /// <param name="deviceIdentifier">panel device identifier</param>
    /// <param name="controller">Command control controller</param>
    /// <param name="deviceTypes">array of report device types</param>
    /// <param name="progress">progress indicator</param>
    /// <param name="docType">document type</param>
    /// <param name="login">logged in user login</param>
    /// <returns>Diagnostic report as html bytearray</returns>
    public static byte[] GetReport(IUdFailureLog failureLog, IUdAccountCodeHelper accountCodeHelper, IActiveSystemControl panelConnection, int deviceIdentifier, CommandControlController controller, object[] deviceTypes, IUdProgressIndicator progress, DocumentType docType, string login)
    {
      // Only the two command control document types produce a report; any other type falls through
      // and returns null.
      if (docType == DocumentType.CommandControl)
      {
        // Without a selection from the caller, every section is reported.
        DiagnosticReportElement reportElements = DiagnosticReportElement.AllReports;
        if (deviceTypes != null)
        {
          // The first element of deviceTypes is a serialized byte array that is deserialized back
          // into the flag value; other elements are ignored.
          reportElements = (DiagnosticReportElement)ZalvaRel.Utilities.ByteArrayToObject((byte[])deviceTypes[0]);
        }

        var reporter = new CC(failureLog, accountCodeHelper, panelConnection, deviceIdentifier, controller, reportElements, progress, docType, login);
        return reporter.GetDiagnosticReport(login);
      }
      else if (docType == DocumentType.CommandControlZones)
      {
        var reporter = new CC(failureLog, accountCodeHelper, panelConnection, deviceIdentifier, controller, DiagnosticReportElement.ZonesDev, progress, docType, login);
        // Passing true makes the isolated-zones report include the panel, user and time header.
        return reporter.GetIsolatedZonesReport(true);
      }

      return null;
    }

    /// <summary>
    /// Gets the report devices for scheduler
    /// </summary>
    /// <returns>Collection of CC reported devices</returns>
    public static Dictionary<DiagnosticReportElement, string> GetSchedulerReportDevices()
    {
      Dictionary<DiagnosticReportElement, string> reportDevicesDict = new Dictionary<DiagnosticReportElement, string>();

      // Loads the status devices defined for the "SchedulerView" view with an int.MaxValue limit,
      // so the scheduler sees every report device.
      StatusDeviceLoader view = new StatusDeviceLoader(new DefaultLoaderContext(null, int.MaxValue, false, null), "SchedulerView");
      foreach (StatusDeviceData reportDevice in view.GetStatusDevices())
      {
        // ReportId is used as the flag key, so two devices with the same ReportId would make Add
        // throw ArgumentException.
        reportDevicesDict.Add( (DiagnosticReportElement)reportDevice.ReportId, reportDevice.Name );
      }

      return reportDevicesDict;
    }

    /// <summary>
    /// Gets the report devices.
    /// </summary>
    /// <param name="failureLog">Log for generating failure event details.</param>
    /// <param name="deviceIdentifier">Device identifier.</param>
    /// <param name="dbConnectionFactory">Database connection factory.</param>
    /// <returns>list of devices e.g. Panel Devices, Isolated Zones, Zones, Detection Areas, ...</returns>
    public static Dictionary<DiagnosticReportElement, string> GetReportDevices(IUdFailureLog failureLog, int deviceIdentifier, IUdDbConnectionFactory dbConnectionFactory)
    {
      Dictionary<DiagnosticReportElement, string> reportDevicesDict = new Dictionary<DiagnosticReportElement, string>();

      // Same mapping as GetSchedulerReportDevices, but the devices come from the database view for
      // the given panel device.
      foreach (StatusDeviceData reportDevice in CommandControlView.LoadStatusDevices(failureLog, deviceIdentifier, dbConnectionFactory))
      {
        reportDevicesDict.Add((DiagnosticReportElement)reportDevice.ReportId, reportDevice.Name);
      }

      return reportDevicesDict;
    }

    /// <summary>
    /// Gets the diagnostic report.
    /// </summary>
    /// <param name="login">logged in user login</param>
    /// <returns>Diagnostic report as html byte array</returns>
    public byte[] GetDiagnosticReport(string login)
    {
      // The order of the steps is the order of the output: styles first, then title, header,
      // per-device blocks and the optional sections.
      Html html = new Html();
      this.WriteHtmlStyles(html);

      html.AddTag<H1>(String.Empty, String.Empty, CultureResources.GetString("DiagnosticsReport"));
      // The header shows dataGenerationTimeUtc, which Construct set from the server clock.
      this.WriteReportHeader(html);

      // Construct leaves progress at or below 90, so rendering starts at 90 and ends at 100 below.
      Progress.Progress(90, CultureResources.GetString("DiagnosticsDataProcessingReport"));

      // Writes one block per main device chosen by the flags, using the state maps cached by
      // Construct; devices without cached data are skipped inside WriteMainDevices.
      foreach (var device in controller.GetMainDevices(reportElements))
      {
        WriteMainDevices(html, (ATSDevices)device.Id);
      }

      // Each section is written only when all bits of its flag are set in reportElements.
      if ((reportElements & DiagnosticReportElement.DeviceStatesReport)   == DiagnosticReportElement.DeviceStatesReport)
      {
        WriteDevicesStatus(html);
      }
      if ((reportElements & DiagnosticReportElement.ActivationReport) == DiagnosticReportElement.ActivationReport)
      {
        // This overload writes only the "Diagnostics" heading.
        WriteMainDevices(html);
      }
      if ((reportElements & DiagnosticReportElement.RSSIReport)      == DiagnosticReportElement.RSSIReport)
      {
        WriteRSSI(html);
      }
      if ((reportElements & DiagnosticReportElement.IsolatedZonesReport) == DiagnosticReportElement.IsolatedZonesReport)
      {
        // true adds the "IsolatedZones" heading before the isolated module list.
        WriteMainDevices(html, true);
      }

      Progress.Progress(100, string.Empty);

      // Serializes the page, passing the failure log to Html.Write.
      return html.Write(Log, true);
    }

    /// <summary>
    /// Gets the isolated zones report.
    /// </summary>
    /// <param name="header">flag indicates that we should display report header additionally to isolated zones report</param>
    /// <returns>Isolated zones report as html byte array</returns>
    public byte[] GetIsolatedZonesReport(bool header)
    {
      Html html = new Html();
      this.WriteHtmlStyles(html);

      html.AddTag<H1>(String.Empty, String.Empty, CultureResources.GetString("IsolatedZones"));
      if (header) this.WriteReportHeader(html);

      html.AddTag<H3>(String.Empty, String.Empty, CultureResources.GetString("DevicesIsolated"));
      // Fetches the isolated-zone state map only if Construct did not already cache it; a null
      // result leaves the cache unchanged, and the list below is then empty.
      if (!dictionary.ContainsKey(ATSDevices.ReportTitleId))
      {
        var problem = (controller.GetDevices(ATSDevices.ReportTitleId));
        if (problem != null)
        {
          dictionary.Add(ATSDevices.ReportTitleId, problem);
        }
      }

      // false suppresses the second heading, since this report already wrote its own H1 and H3.
      WriteMainDevices(html, false);

      return html.Write(Log, true);
    }

    /// <summary>
    /// Constructs this instance.
    /// </summary>
    private void Construct()
    {
      // A 1-based counter, so the first device already shows progress above zero.
      int progress = 1;
      var subDevices = this.controller.GetMainDevices(reportElements);
      // Collection is scaled to 90 percent of the bar; the rest is left for rendering.
      var progressValue = 0.9f;
      {
          foreach (var device in subDevices)
          {
            if (device != null)
            {
              ATSDevices accessGateway = (ATSDevices)device.Id;

              // Example with 3 main devices: the denominator is 4, so the steps are
              // 1/4*100*0.9=22, 2/4*90=45 and 3/4*90=67 (67.5 truncated); the +1 keeps the value
              // below 90.
              Progress.Progress((int)(((float)progress / (subDevices.Length + 1)) * 100 * progressValue), string.Format(CultureResources.GetString("DiagnosticsDataProcessing"), device.Name));

              var information = controller.GetDevices(accessGateway);

              // A null result means no data, and the device is left out of the cache; two main
              // devices with the same Id would make Add throw.
              if (information != null)
              {
                dictionary.Add((ATSDevices)device.Id, information);
              }
            }

            // Counts null entries too, so the percentages stay spread over the whole array length.
            progress++;
          }
        }
        {
          if ((reportElements & DiagnosticReportElement.IsolatedZonesReport) == DiagnosticReportElement.IsolatedZonesReport)
          {
            this.controller.GetDevice(ATSDevices.ReportTitleId);

            // Skips the fetch when the main-device loop already cached this type.
            if (!dictionary.ContainsKey(ATSDevices.ReportTitleId))
            {
              var problem = (this.controller.GetDevices(ATSDevices.ReportTitleId));
              if (problem != null)
              {
                dictionary.Add(ATSDevices.ReportTitleId, problem);
              }
            }
          }

          if ((reportElements & DiagnosticReportElement.DeviceStatesReport) == DiagnosticReportElement.DeviceStatesReport)
          {
            // Restarts the counter for the four fixed device types, which reach 22, 45, 67 and 90
            // percent.
            progress = 1;

            foreach (var accessGateway in new[] { ATSDevices.ReportTitleId, ATSDevices.DevicesActivity, ATSDevices.RemoteTerminal, ATSDevices.BroadcastMonitoring })
            {
              var value = controller.GetDevice(accessGateway);

              // Types already cached by the loops above are neither fetched again nor reported as
              // progress, but the counter still advances.
              if (!dictionary.ContainsKey(accessGateway))
              {
                var information = controller.GetDevices(accessGateway);

                if (information != null)
                {
                  dictionary.Add(accessGateway, information);
                }

                // Shows the device name when the controller knows the device, otherwise an empty
                // name.
                Progress.Progress((int)(((float)progress / 4) * 100 * progressValue), string.Format(CultureResources.GetString("DiagnosticsDataProcessing"), value != null ? value.Name : string.Empty));
              }

              progress++;
            }
          }

          // Server time, not local time, is kept as the report timestamp and converted to local
          // time only in the header.
          dataGenerationTimeUtc = controller.GetServerDateTimeUTC();

          if ((reportElements & DiagnosticReportElement.RSSIReport) == DiagnosticReportElement.RSSIReport )
          {
            StatusDeviceData wirelessSensors  = controller.GetDevice(ATSDevices.BroadcastMonitoring);
            // The sensor reader is built for the sensor test on the BroadcastMonitoring device
            // with an empty id array; only its map result is kept.
            var wirelessSensorsReader         = new SensorStateReporter(PanelConnection, panelDeviceId, new int[] { }, DiagnosticTest.SensorTest, null, null, wirelessSensors);
            _wirelessSensors                  = wirelessSensorsReader.BuildSensorMap(wirelessSensors);
          }
        }
      }

    /// <summary>
    /// Writes the report header.
    /// </summary>
    /// <param name="html">Html report writer.</param>
    private void WriteReportHeader(Html html)
    {
      // The first header line joins the panel name and account code from the account code helper
      // with localized labels and "_Module"/"_Instance_" separators.
      html.AddTag<H2>(String.Empty, String.Empty, LocalizedResources.GetText087() + "_Module" + AccountCodeHelper.GetPanelName(panelDeviceId) + "_Instance_" + LocalizedResources.GetText086() + "_Module" + AccountCodeHelper.GetPanelAccountCode(panelDeviceId));
      html.AddTag<H2>(String.Empty, String.Empty, string.Format(CultureResources.GetString("ReportGeneratedBy"), Login));
      // Converts the server timestamp to the machine's local time for display.
      html.AddTag<H2>(String.Empty, String.Empty, CultureResources.GetString("Date_Time_Occurred_") + dataGenerationTimeUtc.ToLocalTime().ToString());
    }

    /// <summary>
    /// Writes the device status.
    /// </summary>
    /// <param name="html">Html report writer.</param>
    private void WriteDevicesStatus(Html html)
    {
      // Each map pairs a state key from the cached ZoneStateMap with the resource key of the
      // message shown when that state is true.
      var statusOK = new Dictionary<string, string>() { { "Sensors", "Ok" }, { "Sensor_Errors", "SensorError_IsErrored" }, { "Sensor_Cleaning", "SensorError_NeedsCleaning" }, { "Sensor_Dust", "SensorError_DustDrifted" }, { "Sensor_Unadressed", "SensorError_Unaddressed" } };
      var statusOk2 = new Dictionary<string, string>() { { "Nodes_Out",  "Ok" }, { "Nodes_Fault",  "SensorError_IsErrored" } };
      var netManagerFault = new Dictionary<string, string>() { { "Devices_Link", "Ok" }, { "Devices_No_Link", "SensorError_IsErrored" } };
      var broadcastMonu = new Dictionary<string, string>() { { "Broadcast_Good", "Ok" }, { "Broadcast_Fault", "SensorError_IsErrored" } };
      
      html.AddTag<H1>(String.Empty, String.Empty, CultureResources.GetString("Device_Status"));
      // Every group uses the filtered overload; a group whose device type has no cached map writes
      // nothing beyond the heading above.
      this.WriteMainDevices(html, ATSDevices.ReportTitleId, statusOK);
      this.WriteMainDevices(html, ATSDevices.DevicesActivity, statusOk2);
      this.WriteMainDevices(html, ATSDevices.RemoteTerminal, netManagerFault);
      this.WriteMainDevices(html, ATSDevices.BroadcastMonitoring, broadcastMonu);
    }

    /// <summary>
    /// Writes the diagnostics header
    /// </summary>
    /// <param name="html">Html report writer</param>
    private void WriteMainDevices(Html html)
    {
      html.AddTag<H1>(String.Empty, String.Empty, CultureResources.GetString("Diagnostics"));
    }

    /// <summary>
    /// Write Diagnostics Item
    /// </summary>
    /// <param name="html">Html report writer</param>
    /// <param name="accessGateway">Access Gateway Device type</param>
    private void WriteMainDevices(Html html, ATSDevices accessGateway)
    {
      ZoneStateMap accessGatewayReports;
      StatusDeviceData standardAccessGateway;

      // Three early exits leave the report unchanged: no cached map for this type, no device
      // description from the controller, or a map with no modules.
      if (!dictionary.TryGetValue(accessGateway, out accessGatewayReports))
      {
        return;
      }

      standardAccessGateway = controller.GetDevice(accessGateway);

      if (standardAccessGateway == null)
      {
        return;
      }

      if (accessGatewayReports.Count == 0)
      {
        return;
      }

      html.AddTag<H2>(String.Empty, String.Empty, standardAccessGateway.Name);

      // Module headings are written only when the device has a DeviceList; the name itself is used
      // only as a non-null marker.
      var modulesDevices = standardAccessGateway.DeviceList != null ? standardAccessGateway.Name : null;

      foreach (var item in accessGatewayReports)
      {
        if (modulesDevices != null)
        {
          string removeString = standardAccessGateway.Name + "_Module" + item.Key.ToString();

          // Module keys are 1-based positions in DeviceList: key 3 reads DeviceList[2]; a key
          // outside 1..Count yields a heading without the instance part.
          int selector = item.Key - 1;
          string instanceString = 0 <= selector && selector < standardAccessGateway.DeviceList.Count ? ("_Instance_" + standardAccessGateway.DeviceList[selector].Name) : string.Empty;

          string removeInstance = removeString + instanceString;

          html.AddTag<H3>(String.Empty, String.Empty, removeInstance);
        }

        // Splits the status list into two columns per row. With 5 statuses the middle is 3, so the
        // rows pair 0 with 3, 1 with 4, and 2 stands alone.
        int middleOfDevice = (standardAccessGateway.DeviceStatusList.Count + 1) / 2;

        for (int accessGatewaySensor = 0; accessGatewaySensor < middleOfDevice; accessGatewaySensor++)
        {
          var devices = standardAccessGateway.DeviceStatusList[accessGatewaySensor];

          var mainView = html.AddTag<Div>(string.Empty, "div", string.Empty);

          if (item.Value != null)
          {
            // Every left-column status must exist in the module's map, or the report fails with
            // the localized message naming the missing id.
            if (!item.Value.ContainsKey(devices.Id))
            {
              throw new Exception(string.Format(LocalizedResources.GetText068(), devices.Id));
            }
          }

          if (item.Value != null)
          {
            // true means the status is in error, which selects the red CSS classes and the
            // "SensorError_IsErrored" text.
            bool errors = item.Value[devices.Id];

            mainView.AddTag<Span>(String.Empty, errors ? "DevicesError" : "DevicesOk", devices.Name);
            mainView.AddTag<Span>(String.Empty, errors ? "SpanError" : "SpanOk", CultureResources.GetString(errors ? "SensorError_IsErrored" : "Ok"));
            
            // The right column exists only when the paired index is inside the list; the indexer
            // still requires its id in the map, otherwise KeyNotFoundException is thrown.
            if (standardAccessGateway.DeviceStatusList.Count > accessGatewaySensor + middleOfDevice)
            {
              devices = standardAccessGateway.DeviceStatusList[accessGatewaySensor + middleOfDevice];

              if (devices != null && item.Value != null)
              {
                errors = item.Value[devices.Id];

                mainView.AddTag<Span>(String.Empty, errors ? "DevicesError" : "DevicesOk", devices.Name);
                mainView.AddTag<Span>(String.Empty, errors ? "SpanError" : "SpanOk", CultureResources.GetString(errors ? "SensorError_IsErrored" : "Ok"));
              }
            }
          }
        }
      }
    }

    /// <summary>
    /// Writes the main device (isolated zones)
    /// </summary>
    /// <param name="html">Html report writer</param>
    /// <param name="header">Writes header to report only if header = true</param>
    private void WriteMainDevices(Html html, bool header)
    {
      if (header)
      {
        html.AddTag<H1>(String.Empty, String.Empty, CultureResources.GetString("IsolatedZones"));
      }

      StatusDeviceData standardAccessGateway;
      // Isolated-zone data is cached under ReportTitleId; as in the per-device writer, missing
      // data, a missing device or an empty map ends the method without output.
      if (!dictionary.TryGetValue(ATSDevices.ReportTitleId, out var accessGatewayReports))
      {
        return;
      }

      standardAccessGateway = controller.GetDevice(ATSDevices.ReportTitleId);

      if (standardAccessGateway == null)
      {
        return;
      }

      if (accessGatewayReports.Count == 0)
      {
        return;
      }

      // Only modules with a non-null state map are listed; the copy into a new dictionary does not
      // change the order.
      foreach (var item in accessGatewayReports.Where(x => x.Value != null).ToDictionary(x => x.Key, x => x.Value))
      {
        var mainView = html.AddTag<Div>(string.Empty, "div", string.Empty);

        // As above, keys are 1-based: key 2 reads DeviceList[1]; keys of 0 or above Count get no
        // zone name.
        var suggestions = standardAccessGateway.DeviceList.Count >= item.Key && item.Key > 0 ? "_Zone_" + standardAccessGateway.DeviceList[item.Key - 1].Name : string.Empty;
        
        mainView.AddTag<Span>(String.Empty, "DevicesOk", standardAccessGateway.Name + "_Module" + item.Key.ToString() + suggestions);
      }
    }

    /// <summary>
    /// Write Device Status Item
    /// </summary>
    /// <param name="html">Html report writer</param>
    /// <param name="accessGateway">Access Gateway Device type</param>
    /// <param name="dictionary">Dictionary containing Device types</param>
    private void WriteMainDevices(Html html, ATSDevices accessGateway, Dictionary<string, string> dictionary)
    {
      ZoneStateMap accessGatewayReports;
      // Reads the cached field, which the dictionary parameter hides; the parameter holds only the
      // state-to-message map.
      this.dictionary.TryGetValue(accessGateway, out accessGatewayReports);

      if (accessGatewayReports != null)
      {
        // FilterStates is given the map's keys, and each yielded module brings its own set of
        // state flags.
        foreach (KeyValuePair<int, IDictionary<string, bool>> item in accessGatewayReports.FilterStates(dictionary.Keys.ToArray()))
        {
          string messages = string.Empty;

          foreach (KeyValuePair<string, bool> device in item.Value)
          {
            // Only states that are true add a message; a module with none gives an empty string
            // and is skipped below.
            if (device.Value)
            {
              // Indexing assumes that each state key returned is one of the map's keys; any other
              // key would throw KeyNotFoundException.
              string message = CultureResources.GetString(dictionary[device.Key]);

              messages += message + "_Instance_";
            }
          }

          if (!String.IsNullOrEmpty(messages))
          {
            // Removes trailing spaces and commas from the joined messages.
            messages = messages.TrimEnd(' ', ',');
            StatusDeviceData problemId = controller.GetDevice(accessGateway);

            html.AddTag<Div>(String.Empty, "div", String.Empty);
            // One line per module with problems: device name, 1-based module number and the joined
            // messages, using the DevicesOk class.
            html.AddTag<Span>(String.Empty, "DevicesOk", ((problemId != null) ? problemId.Name : String.Empty) + "_Module" + item.Key.ToString() + "_Zone_" + messages);
          }
        }
      }
    }

    /// <summary>
    /// Write RSSI Item
    /// </summary>
    /// <param name="html">Html report writer</param>
    private void WriteRSSI(Html html)
    {
      // These two prefixes are joined into the class attribute "TBO.TFO." of the status span
      // below.
      var toleranceWarnning = "TBO.";
      var toleranceError = "TFO.";
      html.AddTag<H1>(String.Empty, String.Empty, CultureResources.GetString("RSSIReport"));
      foreach (KeyValuePair<int, WirelessSensorData> reading in _wirelessSensors)
      {
        var wirelessSensor = new WirelessSensorInfo(reading.Key, reading.Value);
        var element = html.AddTag<Div>(string.Empty, "div", string.Empty);
        // Each sensor line shows its address and result; status and details follow only when the
        // status text is not empty.
        element.AddTag<Span>(String.Empty, "DevicesOk", wirelessSensor.Address().ToString() + "_Module" + wirelessSensor.Result());
        if (wirelessSensor.Status() != string.Empty)
        {
          element.AddTag<Span>(String.Empty, toleranceWarnning + toleranceError, wirelessSensor.Status() == string.Empty ? "_Module" : wirelessSensor.Status());
          // An empty details string is replaced by "_Module" so the span is never empty.
          element.AddTag<Span>(String.Empty, "DevicesOk", wirelessSensor.Details() == string.Empty ? "_Module" : wirelessSensor.Details());
        }
      }
    }

    /// <summary>
    /// Stylesheet for HTML page.
    /// </summary>
    /// <param name="htmlWriter">The HTML writer.</param>
    private void WriteHtmlStyles(Html htmlWriter)
    {
      // Rules for the class names used by the writers above: DevicesError and SpanError for states
      // in error, DevicesOk and SpanOk for normal states.
      htmlWriter.AddStyle("table.vertical", "width:100%; border-collapse:collapse; border:1px solid black; padding:2px; font: 9pt Verdana, Arial, Helvetica, sans-serif;");
      htmlWriter.AddStyle("tr.header", "font-weight:bold; text-align:center; color:#FFFFFF; background-color:#000000;");
      htmlWriter.AddStyle("td.vert", "border:1px solid black; text-align:left; font: 9pt Verdana, Arial, Helvetica, sans-serif;");
      htmlWriter.AddStyle("div.DevicesError", "color:Red; width:70%; display:inline-block;");
      htmlWriter.AddStyle("div.DevicesOk", "color:Black; width:25%; display:inline-block;");
      htmlWriter.AddStyle("span.SpanError", "width:100%; border-collapse:collapse; border:1px solid black; padding:2px; font: 9pt Verdana, Arial, Helvetica, sans-serif;");
      htmlWriter.AddStyle("span.SpanOk", "color:Black; width:40%;display:inline-block;");
      htmlWriter.AddStyle("span.DevicesError", "color:Red; width:60%;float:left; display:inline-block;");
      htmlWriter.AddStyle("span.DevicesOk", "color:Black; width:60%;float:left; display:inline-block;");
      htmlWriter.AddStyle("span.TBO.", "color:Yellow; width:60%; display:inline-block;");
      htmlWriter.AddStyle("div",    "font-size:14px; font-family:Verdana, Geneva, sans-serif;");
    }
  }
}
