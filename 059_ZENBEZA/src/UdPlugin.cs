using System;
using System.Runtime.CompilerServices;

namespace ZENBEZA
{
    /// <summary>
    /// UD plug-in setup constants.
    /// </summary>
    static class UdPlugin
    {
        #region Constants

        /// <summary>
        /// Plug-in GUID as string to be used as reference constant.
        /// </summary>
        /// <remarks>
        /// The value shall not be modified after plug-in release with DB modification.
        /// </remarks>
        internal const string Class = "1739A7BD-4A8E-4D51-9202-818E54696662";

        /// <summary>
        /// Plug-in database name suffix.
        /// </summary>
        internal const string DBSuffix = "_ZENBEZA";

        /// <summary>
        /// Plug-in version.
        /// </summary>
        internal const string Version = "4.0.9990";

        /// <summary>
        /// Plug-in product name.
        /// </summary>
        internal const string Product = "Everon/Axon plug-in";

        /// <summary>
        /// Plug-in company name.
        /// </summary>
        internal const string Company = "Sample Safety Corp";

        /// <summary>
        /// Plug-in copyright string.
        /// </summary>
        internal const string Copyright = "© 2025 Sample Safety Corp";

        #endregion
    }
}
