/*
 * Constants for the application plug-in: its class GUID string, a version and a database name
 * suffix.
 */
namespace Minetec
{
    internal static class UdPlugin
    {
        internal const string Class = "afff4abe-bc41-43f8-bd27-60bbd039f467";
        internal const string Version = "0.16";
        internal const string DBSuffix = "_Application";
    }
}
