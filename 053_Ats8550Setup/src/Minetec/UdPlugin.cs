using System;

namespace Minetec
{
    /// <summary>
    /// Constants used by this plugin
    /// </summary>
    internal static class UdPlugin
    {
        /// <summary>
        /// Class UUID of this plugin
        /// </summary>
        internal const string Class = "afff4abe-bc41-43f8-bd27-60bbd039f467";

        /// <summary>
        /// Suffix for database name
        /// </summary>
        internal const string DBSuffix = "_Application";

        /// <summary>
        /// Schema version for database at time of writing
        /// </summary>
        internal const string Version = "0.16";
    }
}
