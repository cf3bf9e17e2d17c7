/// <summary>
/// Message formats of the joined C4B export code (C4ExportWriter), from the culture resources.
/// </summary>
internal static class FormatHelper
{
    /// <summary>
    /// "{0}" is the panel version that the basic C4B export does not support.
    /// </summary>
    internal static string dm()
    {
        return EvteTix.Config.CultureResources.GetString("C4ExportUnsupportedVersion");
    }
}
