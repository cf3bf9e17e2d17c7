/// <summary>
/// Reads entries from the application's appSettings configuration. The integer reader returns the
/// supplied default when the value is missing or does not parse as an int.
/// </summary>
internal static class AppSettings
{
    internal static string GetAppSetting(string key)
    {
        return System.Configuration.ConfigurationManager.AppSettings[key];
    }

    internal static int GetAppSettingOrDefault(string key, int defaultValue)
    {
        int value;
        if (!int.TryParse(System.Configuration.ConfigurationManager.AppSettings[key], out value))
        {
            return defaultValue;
        }
        return value;
    }
}
