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

    // The device class's names for the same reads (DevicePlugin's link timeouts and its connection's settings).
    internal static int Read(string name, int defaultValue)
    {
        return aff(name, defaultValue);
    }

    // The firmware upgrader's name for the same read (its link timeouts).
    internal static int GetInt32(string name, int defaultValue)
    {
        return aff(name, defaultValue);
    }

    internal static string Read(string name)
    {
        return ConfigurationManager.AppSettings[name];
    }
}
