// Written for BraleNix from its callers (003's views, reporter and router, 009's device class),
// after EvteTix's CommandControl_Interface.cs (011), which holds ServiceActions and
// DiagnosticReportElement in the same form; the members only BraleNix's code names are added.
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using UdPluginApi.Events;
using UdPluginApi.Framework;

namespace BraleNix.CommandControl
{
    /// <summary>
    /// The sub-command a device operation carries (009's PerformOperation casts the host's int).
    /// </summary>
    public enum ServiceActions { None, Close, Start, Activate, Deactivate, Confirm, Forced, Inhibit };

    /// <summary>
    /// Report sections (bits 0 to 5), device classes (bits 8 to 30) and the event-log items the
    /// diagnostics view offers (bits 32 to 35).
    /// </summary>
    [Flags]
    public enum DiagnosticReportElement : long
    {
        None = 0,
        FlagsReport = 1,
        DeviceStatesReport = 2,
        ActivationReport = 4,
        RSSIReport = 8,
        IsolatedZonesReport = 16,
        InvertedWalkTestReport = 32,
        AllReports = DeviceStatesReport | ActivationReport | RSSIReport | IsolatedZonesReport | InvertedWalkTestReport,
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
        AllFlags = SystemDev | PanelDev | CalendarDev | AreasDev | ZonesDev | RasDev | OutputDev | TriggerDev |
                   FilterDev | PCConnDev | CSDev | DgpDev | UserDev | UserGrpDev | ExceptionDev | FobDev |
                   AreaGroupsDev | CameraDev | ReaderDev | DoorDev | ScheduleDev3 | SpecialDayDev | VocDev,
        LOCAL_EVENT_LOG_4X00 = 1L << 32,
        LOCAL_EVENT_LOG_5X00 = 1L << 33,
        EVENT_DETAIL_DATA = 1L << 34,
        SIMPLE_EVENT_DATA = 1L << 35,
        /// <summary>
        /// What the diagnostics view selects when the host names nothing: every report section
        /// and device class, none of the event-log items.
        /// </summary>
        Default = AllReports | AllFlags,
        ALL = FlagsReport | AllReports | AllFlags | LOCAL_EVENT_LOG_4X00 | LOCAL_EVENT_LOG_5X00 | EVENT_DETAIL_DATA | SIMPLE_EVENT_DATA,
    }

    /// <summary>
    /// The live session of the controller, as 009's device class drives it.
    /// </summary>
    public interface IX500CommandController
    {
        void Start();
        void Stop();
        /// <summary>
        /// The login and PIN the session is taken up again with.
        /// </summary>
        void Reconnect(KeyValuePair<string, string> credentials);
    }
}

/// <summary>
/// A device operation a control view sends back to the host: the device, device type and command
/// it belongs to and the host's perform-operation handler.
/// </summary>
internal sealed class DeviceOperation
{
    internal DeviceOperation(int deviceIdentifier, int deviceType, int commandIdentifier, EventHandler<EventUdDevicePerformOperationParameters> action)
    {
        DeviceIdentifier = deviceIdentifier;
        DeviceType = deviceType;
        CommandIdentifier = commandIdentifier;
        Action = action;
    }

    internal EventHandler<EventUdDevicePerformOperationParameters> Action { get; set; }
    internal int CommandIdentifier { get; set; }
    internal int DeviceIdentifier { get; set; }
    internal int DeviceType { get; set; }
}

/// <summary>
/// The control view the router (ControlViewRouter) shows for a device and command. The name is
/// the one its implementers use; member names as CDCDiagnosticsForm writes them.
/// </summary>
internal interface ColumnSettings
{
    DeviceOperation Data { get; set; }
    void UpdateDeviceFlags(object[] values);
    void RefreshView();
    void CloseView();
    void UpdateObjectIdentifier(int identifier);
    void ResetView();
    void UpdateLanguageIdentifier(short identifier);
    void UpdatePermissionAccess();
    void UpdateStationIdentifier(int identifier);
    void UpdateViewSetting(IUdContext pContext, int organizationIdentifier, int stationIdentifier, EventHandler<EventUdDevicePerformOperationParameters> eventHandler);
    bool CanRemove(IWin32Window owner);
    void RunAction(object sender, EventArgs e);
    void UpdateFailureData(int driverIdentifierInFailureProgress, object stackTrace);
    void UpdateCmdResult(int driverIdentifier, object[] args, byte[] buf);
    void SetControlValue(object tag);
}
