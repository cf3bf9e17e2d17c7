/*
 * Plugin identity constants, with Class parsed as a Guid for the PLUGINS lookup.
 */
namespace Minetec
{
    static class UdPlugin
    {
        internal const string Class = "afff4abe-bc41-43f8-bd27-60bbd039f467";
        internal const string Version = "0.16";
        internal const string DBSuffix = "_Application";
    }
}
