using System.Configuration;

/// <summary>
/// The plug-in's numeric settings (link timeouts and retries) from the program's appSettings, with
/// the caller's default where a key is absent or not a number. Written from its callers; the keys
/// are hidden strings, so here the defaults apply.
/// </summary>
internal static class ConfigSettings
{
    internal static int aff(string name, int defaultValue)
    {
        return int.TryParse(ConfigurationManager.AppSettings[name], out int value) ? value : defaultValue;
    }
}
