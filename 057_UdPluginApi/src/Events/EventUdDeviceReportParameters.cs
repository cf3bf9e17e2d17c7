using System;

namespace UdPluginApi.Events
{
    /// <summary>
    /// Args uses params, so it is an empty array when no extra arguments are passed; ContentType
    /// selects the output format.
    /// </summary>
    public class EventUdDeviceReportParameters : EventArgs
    {
        public readonly int DeviceIdentifier;
        public readonly DocumentType ReportType;
        public readonly object[] Args;
        public readonly ContentType ContentType;

        public EventUdDeviceReportParameters(int deviceIdentifier, DocumentType reportType, ContentType contentType, params object[] args)
        {
            DeviceIdentifier = deviceIdentifier;
            ReportType = reportType;
            ContentType = contentType;
            Args = args;
        }
    }
}

namespace UdPluginApi
{
    /// <summary>
    /// None is zero, the default when no content type is set.
    /// </summary>
    public enum ContentType
    { None, HTML, XML, PlainText, ZippedMimeType, Html = HTML, Xml = XML, Parent,
        // CDC4 (023): a report kept as the panel's record.
        PanelRecord = ZippedMimeType + 1,
        // EvteTix (010)
        Text = PlainText,

        // BraleNix (009): a report file stored as it is.
        DataStorageObject = PanelRecord + 1,
        // IXRIREL (001): a report whose content is the plug-in's own (HTML report, status data).
        MiscellaneousData = PanelRecord + 2
    };
    /// <summary>
    /// None is zero; new report kinds must be added after the existing members, because inserting
    /// one would shift the implicit values of those that follow.
    /// </summary>
    public enum DocumentType
    {
        None,
        SynchronizationReport,
        DevicesReport,
        DiagnosticReport,
        ConnectionsTestReport,
        IsolatedZonesReport,
        DiagnosticsDataReport,
        InvertedWalkTestReport,
        ComparisonReport,
        CompatibilityReport,
        PanelInfo,
        DeviceConection = ConnectionsTestReport,
        // EvteTix command & control (011) reports.
        CommandControl = PanelInfo + 1,
        CommandControlZones,
        Configuration,
        Diagnostics,
        Global,
        // EvteTix (010).
        LocalReport,
        // CDC4 (023)
        DeviceComparisonReport = ComparisonReport,
        RestorePointComparison = ComparisonReport,
        DiagnosticsData = DiagnosticsDataReport,
        DeviceReport = DevicesReport,
        // BraleNix (003, 009)
        Diagnostic = DiagnosticReport,
        ZonesIsolation = IsolatedZonesReport,

        // BraleNix (009 DevicePlugin): the panel information and diagnostics reports, the changed
        // records of a synchronisation, and the two command-and-control status reports.
        PanelInfoXml = PanelInfo,
        DiagnosticsReport = DiagnosticReport,
        PanelSyncXmlChanged = SynchronizationReport,
        PanelCCStatus = LocalReport + 1,
        CCStatusDiagnostics = LocalReport + 2,
        // IXRIREL (001, 044): the status report, the synchronisation report, the diagnostic report
        // (generate) and the isolated-zones report (stamp); the panel's user-info template and its
        // history report.
        Status = DevicesReport,
        SynchronizeReports = SynchronizationReport,
        Generate = DiagnosticReport,
        Stamp = IsolatedZonesReport,
        TemplateUserInfo = LocalReport + 3,
        History,
        // IXRIREL (044): the inverted walk test's report.
        InvertedWalkTest = InvertedWalkTestReport,
        // ZENBEZA (035's CommandControlReporter): the diagnostic report and the isolated-zones report.
        Report = DiagnosticReport,
        Input = IsolatedZonesReport,
        // BraleNix (003 ReportSource): the inverted walk test's report.
        CommandReport = InvertedWalkTestReport,
    }
}
