// Written from ProbePanel's calls: the message ids and property names of the probe replies it checks.
// ZENBEZA names its probe's requests and properties by hidden strings (StringResolver); these few
// names are in no table of the tree, so they take the EvteTix probe's names (014 ProbePanel).
/// <summary>
/// The ids of the probe's reply messages.
/// </summary>
internal static class MessageIdList
{
    internal const string ProbeReplyMessage = "ProbeResponse";
    internal const string VersionReplyMessage = "PanelVersionResponse";
    internal const string TimeZoneReplyMessage = "TimeZoneResponse";
}

/// <summary>
/// Property names read from the probe's replies.
/// </summary>
internal static class ProbePropertyNames
{
    internal const string UserName = "UserName";
    internal const string FirmwareVersion = "SoftwareVersion";
}
