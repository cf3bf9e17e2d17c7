namespace IXRIREL.CommandControl
{
    using System;

    using IXRIREL.Utilities;

    using UdPluginApi.Events;
    using UdPluginApi.Utilities;

    /// <summary>
    /// Service user action types.
    /// </summary>
    public enum ServiceActions
    {
        /// <summary>
        /// None.
        /// </summary>
        None = 0,

        /// <summary>
        /// Close.
        /// </summary>
        Close,

        /// <summary>
        /// Inhibit.
        /// </summary>
        Inhibit,

        /// <summary>
        /// Confirm.
        /// </summary>
        Confirm,

        /// <summary>
        /// Forced.
        /// </summary>
        Forced,

        /// <summary>
        /// Skip.
        /// </summary>
        Skip,

        /// <summary>
        /// Start.
        /// </summary>
        Start,

        /// <summary>
        /// Activate.
        /// </summary>
        Activate,

        /// <summary>
        /// Deactivate.
        /// </summary>
        Deactivate
    }

    /// <summary>
    /// Area command types.
    /// </summary>
    public enum AreaCommand
    {
        /// <summary>
        /// None.
        /// </summary>
        None = 0,

        /// <summary>
        /// Set.
        /// </summary>
        Set,

        /// <summary>
        /// First partial set.
        /// </summary>
        Partset1,

        /// <summary>
        /// Second partial set.
        /// </summary>
        Partset2,

        /// <summary>
        /// Unset.
        /// </summary>
        Unset,

        /// <summary>
        /// Walk test.
        /// </summary>
        Walktest,

        /// <summary>
        /// Confirm alarms.
        /// </summary>
        ConfirmAlarms,

        /// <summary>
        /// Walk test with reporting.
        /// </summary>
        WalktestWithReporting,

        /// <summary>
        /// Sets specified areas, with including zones into set areas.
        /// </summary>
        SetAreasWithZones,

        /// <summary>
        /// Scheduler arm.
        /// </summary>
        SchedulerArm,

        /// <summary>
        /// Scheduler disarm.
        /// </summary>
        SchedulerDisarm
    }

    /// <summary>
    /// Diagnostic report flags from 8801 Data Panel spec (document version 1.3):
    /// </summary>
    [Flags]
    public enum DiagnosticReportElement
    {
        /// <summary>
        /// No report flags set.
        /// </summary>
        None = 0,

        /// <summary>
        /// Panel flags report.
        /// </summary>
        FlagsReport = 1,

        /// <summary>
        /// Device test report (Device states report).
        /// </summary>
        DeviceStatesReport = 1 << 1,

        /// <summary>
        /// Activation levels report.
        /// </summary>
        ActivationReport = 1 << 2,

        /// <summary>
        /// Radio Signal Strength Indication report.
        /// </summary>
        RSSIReport = 1 << 3,

        /// <summary>
        /// Isolated zones list.
        /// </summary>
        IsolatedZonesReport = 1 << 4,

        /// <summary>
        /// Inverted walk test report.
        /// </summary>
        InvertedWalkTestReport = 1 << 5,

        /// <summary>
        /// All reports.
        /// </summary>
        AllReports = (1 << 6) - 2,


        /// <summary>
        /// Flags for panel system device.
        /// </summary>
        SystemDev = 1 << 8,

        /// <summary>
        /// Flags for panel device.
        /// </summary>
        PanelDev = 1 << 9,

        /// <summary>
        /// Flags for panel schedule device.
        /// </summary>
        ScheduleDev = 1 << 10,

        /// <summary>
        /// Flags for panel area device.
        /// </summary>
        AreasDev = 1 << 11,

        /// <summary>
        /// Flags for panel zone device.
        /// </summary>
        ZonesDev = 1 << 12,

        /// <summary>
        /// Flags for RAS device.
        /// </summary>
        RasDev = 1 << 13,

        /// <summary>
        /// Flags for panel output device.
        /// </summary>
        OutputDev = 1 << 14,

        /// <summary>
        /// Flags for panel trigger device.
        /// </summary>
        TriggerDev = 1 << 15,

        /// <summary>
        /// Flags for panel filter device.
        /// </summary>
        FilterDev = 1 << 16,

        /// <summary>
        /// Flags for panel PC connection device.
        /// </summary>
        PCConnDev = 1 << 17,

        /// <summary>
        /// Flags for panel Central Station device.
        /// </summary>
        CSDev = 1 << 18,

        /// <summary>
        /// Flags for panel Downloader Gateway device.
        /// </summary>
        DgpDev = 1 << 19,

        /// <summary>
        /// Flags for panel user device.
        /// </summary>
        UserDev = 1 << 20,

        /// <summary>
        /// Flags for panel user group device.
        /// </summary>
        UserGrpDev = 1 << 21,

        /// <summary>
        /// Flags for panel exception device.
        /// </summary>
        ExceptionDev = 1 << 22,

        /// <summary>
        /// Flags for panel FOB device.
        /// </summary>
        FobDev = 1 << 23,


        // Predefined combinations of flags.
        AllFlags = (1 << 24) - 1 - ((1 << 8) - 1),

        // 001's DiagnosticsView: no selection, everything, and its four data reports (their own
        // bits after the device flags).
        Undefined = None,
        AllParameter = 1 << 24,
        PerformanceData = 1 << 25,
        Calibration = 1 << 26,
        DiarrheaPackets = 1 << 27,
        All = AllReports | AllFlags | AllParameter | PerformanceData | Calibration | DiarrheaPackets
    }

    /// <summary>
    /// Target of a device operation: the handler to invoke and the identifiers it is called with.
    /// </summary>
    public interface IAsyncControlFormAction
    {
        EventHandler<EventUdDevicePerformOperationParameters> Action { get; set; }

        int CommandIdentifier { get; set; }

        int DeviceIdentifier { get; set; }

        int DeviceType { get; set; }
    }
}
