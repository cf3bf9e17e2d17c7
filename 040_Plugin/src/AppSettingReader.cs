/*
 * Reads values from the application's appSettings; GetSettingOrDefault returns defVal when the key
 * is missing or not an integer.
 */
using System.Configuration;

internal static class AppSettingReader
{
    internal static string GetSetting(string id)
    {
        return ConfigurationManager.AppSettings[id];
    }

    internal static int GetSettingOrDefault(string id, int defVal)
    {
        int val;
        if (!int.TryParse(ConfigurationManager.AppSettings[id], out val))
            return defVal;
        return val;
    }
}
