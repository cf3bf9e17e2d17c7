// The scheduler's command numbers and connection tags (SchedulerInfo), which no part holds: written
// from SchedulerInfo's calls. The download is the plug-in's download command (DeviceRecord 4); the
// supervision commands have numbers of their own, outside the device's command list.
internal enum IPCCommandIdentifier
{
    DOWNLOAD = 4,
    SUPERVISION_QUERY = 0x100,
    SUPERVISION_PROCESSOR,
    SUPERVISION_STATUS,
    SUPERVISION_VERSION,
    SUPERVISION_CONTROL,
    SUPERVISION_HOME,
    SUPERVISION_LASTALARM,
    SUPERVISION_CONNECTION_STATUS
}

/// <summary>
/// Tag names of a scheduled task's connection parameters (XML elements and dictionary keys).
/// </summary>
internal static class UdSchedulerPluginActivator
{
    internal const string masterLocationTag = "Master";
    internal const string passwordTag = "Password";
    internal const string accountCodeTag = "AccountCode";
    internal const string loginCodeTag = "LoginCode";
}
