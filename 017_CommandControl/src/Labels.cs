using SYTELOR.Config;

/// <summary>
/// Texts of the command control view, looked up by name in the family's localized texts.
/// </summary>
internal static class Labels
{
    internal static string TimeOffsetTitle() => CultureResources.GetString("TimeOffsetTitle");

    internal static string UseWorkstationTime() => CultureResources.GetString("UseWorkstationTime");

    internal static string DefaultKeysPrompt() => CultureResources.GetString("DefaultKeysPrompt");

    internal static string DefaultKeysTitle() => CultureResources.GetString("DefaultKeysTitle");
}

namespace SYTELOR.Config.Resources
{
    /// <summary>
    /// Texts of the command control controller, looked up by name in the family's localized texts.
    /// </summary>
    internal static class S
    {
        internal static string LivePanelModel_NoXmlAvailableForFirmwareRevision => CultureResources.GetString("LivePanelModel_NoXmlAvailableForFirmwareRevision");
    }
}
