/*
 * Reads appSettings values by key; the int reader returns defaultValue when a value is missing or
 * unparsable.
 */
using System.Configuration;

internal static class AppSettingsReader
{
	internal static string GetSetting(string key)
	{
		return ConfigurationManager.AppSettings[key];
	}

	internal static int GetSettingOrDefault(string key, int defaultValue)
	{
		return int.TryParse(ConfigurationManager.AppSettings[key], out int value) ? value : defaultValue;
	}
}
