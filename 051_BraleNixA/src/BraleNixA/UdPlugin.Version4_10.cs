using System;

namespace BraleNixA
{
    /// <summary>
    /// BraleNixA UD plugin data summary
    /// </summary>
    internal static class UdPlugin
    {
        /// <summary>Class GUID of the plugin</summary>
        internal const string Class = "DB7F20E8-4F2D-4d7a-8CF0-BD5C780CEF8F";
        /// <summary>Database suffix</summary>
        internal const string DBSuffix = "_BraleNix";
        /// <summary>Plugin version</summary>
        internal const string Version = "4.10.0";
        /// <summary>Plugin display name</summary>
        internal const string Product = "BraleNixA(IP) plug-in";
        /// <summary>Plugin vendor</summary>
        internal const string Company = "Contoso Systems";
        /// <summary>Plugin copyright</summary>
        internal const string Copyright = "© 2024 Contoso";
    }
}
