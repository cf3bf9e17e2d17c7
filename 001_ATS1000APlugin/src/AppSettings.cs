using System.Configuration;

/// <summary>
/// The plug-in's numeric settings from the host program's appSettings (ProbeHelper's retries and
/// timeouts); a missing or non-numeric value gives the default. (Written from ProbeHelper's calls;
/// the class was not in the tree.)
/// </summary>
internal static class AppSettings
{
    internal static int ReadInt(string key, int defaultValue)
    {
        int value;
        return int.TryParse(ConfigurationManager.AppSettings[key], out value) ? value : defaultValue;
    }
}
