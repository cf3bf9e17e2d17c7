// Joined from EvteTix's CommandControl_Interface.cs (011), which holds ServiceActions, the form action and
// DiagnosticReportElement in the same form; the members only ZENBEZA's code names are added (the service
// actions of its area, firmware and user controls; the inverted walk test report and the diagnostics
// view's event-log items, in BraleNix's 003 bits 32 to 35).
using System;

namespace ZENBEZA.CommandControl
{
    #region public enumerations
    /// <summary>
    /// None is 0 and so is the default of an unset field; callers should not read it as a real
    /// action. The firmware window (OperationProgressForm) sends the actions from Release to Hold.
    /// </summary>
    public enum ServiceActions { None, Close, Start, Activate, Deactivate, Confirm, Forced, Inhibit, Begin, Release, Abort, Execute, BeginAuto, Hold };
    #endregion
    #region public interfaces definitions
    /// <summary>
    /// Defines the IAsyncControlFormAction interface
    /// </summary>
    public interface IAsyncControlFormAction
    {
        /// <summary>
        /// The handler receives the result of a device operation; the three identifiers below say
        /// which command, device and device type it belongs to.
        /// </summary>
        System.EventHandler<UdPluginApi.Events.EventUdDevicePerformOperationParameters> Action { get; set; }
        int CommandIdentifier { get; set; }
        int DeviceIdentifier { get; set; }
        int DeviceType { get; set; }
    }
    #endregion
    [Flags]
    public enum DiagnosticReportElement : long
    {
        None = 0,

        /// <summary>
        /// Bits 0 to 5 select report kinds and bits 8 to 30 select device classes, so one value can
        /// carry both sets without overlap.
        /// </summary>
        FlagsReport = 1,
        DeviceStatesReport = 2,
        ActivationReport = 4,
        RSSIReport = 8,
        IsolatedZonesReport = 16,
        InvertedWalkTestReport = 32,

        AllReports = DeviceStatesReport | ActivationReport | RSSIReport | IsolatedZonesReport | InvertedWalkTestReport,

        /// <summary>
        /// Device flags start at bit 8, clear of the report bits, so a mask such as AllFlags never
        /// touches a report bit.
        /// </summary>
        SystemDev = 1 << 8,
        PanelDev = 1 << 9,
        CalendarDev = 1 << 10,
        AreasDev = 1 << 11,
        ZonesDev = 1 << 12,
        RasDev = 1 << 13,
        OutputDev = 1 << 14,
        TriggerDev = 1 << 15,
        FilterDev = 1 << 16,
        PCConnDev = 1 << 17,
        CSDev = 1 << 18,
        DgpDev = 1 << 19,
        UserDev = 1 << 20,
        UserGrpDev = 1 << 21,
        ExceptionDev = 1 << 22,
        FobDev = 1 << 23,
        AreaGroupsDev = 1 << 24,
        CameraDev = 1 << 25,
        ReaderDev = 1 << 26,
        DoorDev = 1 << 27,
        ScheduleDev3 = 1 << 28,
        SpecialDayDev = 1 << 29,
        VocDev = 1 << 30,

        /// <summary>
        /// AllFlags holds every device bit from 8 to 30 and no report bits.
        /// </summary>
        AllFlags = SystemDev | PanelDev | CalendarDev | AreasDev | ZonesDev | RasDev | OutputDev | TriggerDev |
                   FilterDev | PCConnDev | CSDev | DgpDev | UserDev | UserGrpDev | ExceptionDev | FobDev |
                   AreaGroupsDev | CameraDev | ReaderDev | DoorDev | ScheduleDev3 | SpecialDayDev | VocDev,

        /// <summary>
        /// The event-log items the diagnostics view (040) offers, above the device classes.
        /// </summary>
        AllLogsDown = 1L << 32,
        EventLogDown = 1L << 33,
        AlarmLog = 1L << 34,
        FaultLog = 1L << 35,
        All = FlagsReport | AllReports | AllFlags | AllLogsDown | EventLogDown | AlarmLog | FaultLog,
    }
}

namespace ZENBEZA.CommandControl.PirCam
{
    public delegate void ProgressInfo(int step);
}
