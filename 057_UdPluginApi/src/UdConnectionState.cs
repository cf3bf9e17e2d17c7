using UdPluginApi.Data;

namespace UdPluginApi
{
    /// <summary>
    /// None is zero, so an unset modem state reads as None.
    /// </summary>
    public enum UdModemState
    {
        None,
        Initializing,
        Ready,
        Dialing,
        Connecting,
        Connected,
        Ring,
        Answered
    }
    /// <summary>
    /// None is zero and therefore the default of an unset device state.
    /// </summary>
    public enum UdDeviceState
    {
        None,
        Offline,
        Online,
        Control,
        ReadingLog,
        Synchronizing,
        Diagnosing,
        Busy,
        Idle,
        Opening,
        Closing,
        SendingEvents,
        Stopped,
        Error,
        Locked,
        LockRequested,
        ConnectFailed,
        ConnectFailedRetry,
        Disconnecting,
        Unknown = None,
        // CDC4 (023): its device's link states (Disconnected, Connected, Control) and the states its commands check.
        Disconnected = Offline,
        Connected = Online,
        Active = Online,
        Operating = Control,
        // EvteTix (010): its names for the control, closed and log states, and a report in progress.
        CommandAndControl = Control,
        Closed = Offline,
        LogUpload = ReadingLog,
        Reporting = Disconnecting + 1,

        // BraleNix (009 DevicePlugin): a long transfer queued, a report or diagnostics operation
        // running, and a log upload from the panel.
        ProcessingLargeData = Reporting + 1,
        ExecutingOperation = Reporting + 2,
        Uploading = Reporting + 3,
        // IXRIREL (001): command & control running, a configuration transfer, a panel download,
        // and a report session.
        Ready = Control,
        ConfigurationActivity = Synchronizing,
        Communication = Busy,
        Maintenance = Diagnosing
    }
}
