using System;
using UdPluginApi.Data;
using ZalvaRel;

namespace ATS1000APlugin
{
    /// <seealso cref="UdPluginApi.Data.IUdManagerFormatInfo" />
    public class C4BFileFormatObsolete1 : IUdManagerFormatInfo
    {
        /// <summary>
        /// This identifier names the format to the host. Changing it stops the host from matching
        /// backups written under this format.
        /// </summary>
        private static readonly Guid staticFormatIdentifier = new Guid("{3dc87ecd-0025-4169-83dd-4b2e7b744277}");

        #region Public properties

        /// <summary>
        ///     Gets the format identifier.
        /// </summary>
        /// <value>The format identifier.</value>
        Guid IUdManagerFormatInfo.FormatIdentifier => staticFormatIdentifier;

        /// <summary>
        ///     Gets a value indicating whether this format is a native format.
        /// </summary>
        /// <value><c>true</c> if native; otherwise, <c>false</c>.</value>
        bool IUdManagerFormatInfo.Native => false;

        /// <summary>
        ///     Gets the format description.
        /// </summary>
        /// <value>The description.</value>
        string IUdManagerFormatInfo.Description => ResourceStrings.GetResourceText11();

        /// <summary>
        ///     Gets the format filter.
        /// </summary>
        /// <value>The filter.</value>
        string IUdManagerFormatInfo.Filter => $"{C4bFile.ExtB}|{C4bFile.ExtB2}";

        #endregion Public properties
    }
}
