/// <summary>
/// The scheduler command names CommandSchedulerInfo maps to and from CommandIdentifier; it compares them with the
/// lower-cased name the scheduler gives, so they are lower case.
/// </summary>
internal static class UdScheduler
{
    internal const string Redirect = "redirect";
    internal const string Reject = "reject";
    internal const string UpdateChart = "updatechart";
    internal const string UdFile = "udfile";
    internal const string UpdateProgram = "updateprogram";
    internal const string Firmware = "firmware";
    internal const string SetTime = "settime";
    internal const string Load = "load";
}

/// <summary>
/// The scheduler command identifiers: each is the number of the menu command (MenuCommand) the device runs for it, so
/// the six commands the menu offers the scheduler are named and read back (3 the event log upload, 6 the full upload,
/// 11 arm all, 12 disarm all, 13 the restore point comparison, 14 a restore point); which name stands for which is
/// chosen, as the names (CommandSchedulerInfo's) say little of the menu. The menu has no firmware or time command:
/// those two names take numbers no command has, which the device refuses. Zero means an unknown command, so none is
/// zero.
/// </summary>
internal enum CommandIdentifier
{
    Redirect = 11,
    Reject = 12,
    UploadChart = 3,
    File = 13,
    Program = 6,
    UploadFirmware = 15,
    SetTime = 16,
    Load = 14,
}
