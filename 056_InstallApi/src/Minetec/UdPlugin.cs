/*
 * Holds fixed plugin constants: a GUID-formatted class string, a database-name suffix and a
 * version string.
 */
namespace Minetec
{
    static class UdPlugin
    {
        internal const string Class = "afff4abe-bc41-43f8-bd27-60bbd039f467";
        internal const string DBSuffix = "_Application";
        internal const string Version = "0.16";
    } // class UdPlugin
} // namespace Minetec
