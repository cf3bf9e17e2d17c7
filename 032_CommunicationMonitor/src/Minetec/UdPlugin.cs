/*
 * Constant plug-in identity strings; Program parses Class into its MonitorPlugin GUID.
 */
namespace Minetec
{
    internal static class UdPlugin
    {
        internal const string Class = "afff4abe-bc41-43f8-bd27-60bbd039f467";
        internal const string DBSuffix = "_Application";
        internal const string Version = "0.16";
    }
}
