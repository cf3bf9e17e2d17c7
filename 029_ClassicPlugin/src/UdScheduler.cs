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
/// The scheduler command identifiers; zero means an unknown command, so none is zero.
/// </summary>
internal enum CommandIdentifier
{
    Redirect = 1,
    Reject,
    UploadChart,
    File,
    Program,
    UploadFirmware,
    SetTime,
    Load,
}
