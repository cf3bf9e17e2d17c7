// The names XmlStatusReport (the panel time, timers and sensitivities as XML) sends, reads and writes,
// which no part holds: written from its calls, each value its own name (the link's driver file names
// the messages and properties so), and the conversions of its values (thousandths).
using System.Globalization;

/// <summary>
/// The messages of the status report.
/// </summary>
internal static class MessageNames
{
    internal const string GetConfiguration = "GetConfiguration";
    internal const string GetPanelTime = "GetPanelTime";
    internal const string GetSensitivities = "GetSensitivities";
    internal const string GetSensitivityAssignment = "GetSensitivityAssignment";
    internal const string GetTimers = "GetTimers";
    internal const string GetZones = "GetZones";
    internal const string SensitivityReply = "SensitivityReply";
    internal const string TempBlockReply = "TempBlockReply";
    internal const string TextReply = "TextReply";
    internal const string ZoneSetupReply = "ZoneSetupReply";
}

/// <summary>
/// The properties of the status report's messages and of the panel's configuration.
/// </summary>
internal static class PropertyNames
{
    internal const string BlockedBits = "BlockedBits";
    internal const string ChannelFormat = "ChannelFormat";
    internal const string FirstTimer = "FirstTimer";
    internal const string LatestMessageDateTime = "LatestMessageDateTime";
    internal const string Level = "Level";
    internal const string NumberOfSensitivityLevels = "NumberOfSensitivityLevels";
    internal const string NumberOfZones = "NumberOfZones";
    internal const string SecondTimer = "SecondTimer";
    internal const string SensitivityAssignmentBlockCount = "SensitivityAssignmentBlockCount";
    internal const string SensitivityAssignmentMaximum = "SensitivityAssignmentMaximum";
    internal const string StartDaylightMonth = "StartDaylightMonth";
    internal const string StartDaylightWeek = "StartDaylightWeek";
    internal const string Text = "Text";
    internal const string ThirdTimer = "ThirdTimer";
    internal const string TimeZoneOffset = "TimeZoneOffset";
    internal const string ZoneBlockCount = "ZoneBlockCount";
    internal const string ZoneMaximum = "ZoneMaximum";
}

/// <summary>
/// The report's element names.
/// </summary>
internal static class XmlStringResources
{
    internal const string StringFormatDateTimeFormat = "StringFormatDateTimeFormat";
    internal const string TagDaylightIsOngoing = "TagDaylightIsOngoing";
    internal const string TagDaylightName = "TagDaylightName";
    internal const string TagDelay = "TagDelay";
    internal const string TagDelayText = "TagDelayText";
    internal const string TagDelayValue = "TagDelayValue";
    internal const string TagDetector = "TagDetector";
    internal const string TagDstEndMonth = "TagDstEndMonth";
    internal const string TagDstEndWeek = "TagDstEndWeek";
    internal const string TagDstStartMonth = "TagDstStartMonth";
    internal const string TagDstStartWeek = "TagDstStartWeek";
    internal const string TagEntries = "TagEntries";
    internal const string TagEntry = "TagEntry";
    internal const string TagFirstTimer = "TagFirstTimer";
    internal const string TagIndex = "TagIndex";
    internal const string TagLevel = "TagLevel";
    internal const string TagName = "TagName";
    internal const string TagNumber = "TagNumber";
    internal const string TagPanelLocalTimeStringLocal = "TagPanelLocalTimeStringLocal";
    internal const string TagPanelLocalTimeStringThisTimeZone = "TagPanelLocalTimeStringThisTimeZone";
    internal const string TagPanelLocalTimeStringUtc = "TagPanelLocalTimeStringUtc";
    internal const string TagPanelTimeDifferenceMillisec = "TagPanelTimeDifferenceMillisec";
    internal const string TagPanelTimeDifferenceTimeString = "TagPanelTimeDifferenceTimeString";
    internal const string TagPanelTimePcTime = "TagPanelTimePcTime";
    internal const string TagPanelTimeServerTime = "TagPanelTimeServerTime";
    internal const string TagPanelTimeZoneInfo = "TagPanelTimeZoneInfo";
    internal const string TagPanelUtcOffset = "TagPanelUtcOffset";
    internal const string TagSecondTimer = "TagSecondTimer";
    internal const string TagSensitivity = "TagSensitivity";
    internal const string TagSetting = "TagSetting";
    internal const string TagStandardName = "TagStandardName";
    internal const string TagState = "TagState";
    internal const string TagStatus = "TagStatus";
    internal const string TagTempBlock = "TagTempBlock";
    internal const string TagTempBlockSensitivityAssignment = "TagTempBlockSensitivityAssignment";
    internal const string TagTempBlockUnconfirmed = "TagTempBlockUnconfirmed";
    internal const string TagText = "TagText";
    internal const string TagThirdTimer = "TagThirdTimer";
    internal const string TagThreshold = "TagThreshold";
    internal const string TagTimers = "TagTimers";
    internal const string TagTimezoneInfo = "TagTimezoneInfo";
    internal const string TagUtcOffset = "TagUtcOffset";
    internal const string TagValue = "TagValue";
    internal const string TagValueBlocked = "TagValueBlocked";
    internal const string TagValueDaylightIsActive = "TagValueDaylightIsActive";
    internal const string TagValueDaylightIsInactive = "TagValueDaylightIsInactive";
    internal const string TagZone = "TagZone";
    internal const string TagZoneSetup = "TagZoneSetup";
}

/// <summary>
/// The report's values: thresholds and delays in thousandths of the panel's range.
/// </summary>
internal static class ValueConverter
{
    /// <summary>
    /// The share of the levels the maximum stands for, in thousandths (3 of 4 levels: 750).
    /// </summary>
    internal static int ToThreshold(int levels, int maximum) => levels <= 0 ? 0 : maximum * 1000 / levels;

    internal static int ToDelay(int zones, int maximum) => zones <= 0 ? 0 : maximum * 1000 / zones;

    /// <summary>
    /// A level's share of the threshold, in thousandths of it.
    /// </summary>
    internal static int ScaleThreshold(int level, int threshold) => level * threshold / 1000;

    internal static string ThresholdText(int level) => string.Format(CultureInfo.CurrentCulture, "{0:f}", level / 1000.0);

    internal static string DelayText(int level) => string.Format(CultureInfo.CurrentCulture, "{0:f}", level / 1000.0);
}
