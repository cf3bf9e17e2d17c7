/*
 * Reads application settings from the configuration file, with an integer form that falls back to
 * a default.
 */
using System.Configuration;

// Reads values from the application configuration file.
internal static class AppSettings2
{
    internal static string GetAppSetting(string key)
    {
        // Returns null when the key is not present.
        return ConfigurationManager.AppSettings[key];
    }

    internal static int GetAppSettingOrDefault(string key, int defaultValue)
    {
        int value;
        // A missing key gives null, and that fails to parse just like non-numeric text, so both
        // "abc" and an absent key return defaultValue.
        if (!int.TryParse(ConfigurationManager.AppSettings[key], out value))
        {
            return defaultValue;
        }
        return value;
    }
}
