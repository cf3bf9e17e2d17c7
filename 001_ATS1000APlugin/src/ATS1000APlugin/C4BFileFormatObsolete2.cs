/*
 * Describes a non-native manager file format to the host: a fixed format identifier, a localized
 * description and a file filter made of the two C4b file extensions.
 */
using System;
using UdPluginApi.Data;
using ZalvaRel;

namespace ATS1000APlugin
{
    /// <seealso cref="UdPluginApi.Data.IUdManagerFormatInfo" />
    public class C4BFileFormatObsolete2 : IUdManagerFormatInfo
    {
        /// <summary>
        /// Fixed per format; the host tells formats apart by this value.
        /// </summary>
        private static readonly Guid staticFormatIdentifier = new Guid("{f94e0780-5312-4ec4-90a6-951e8e8c402d}");

        #region Public properties

        Guid IUdManagerFormatInfo.FormatIdentifier => staticFormatIdentifier;

        bool IUdManagerFormatInfo.Native => false;

        string IUdManagerFormatInfo.Description => ResourceStrings.GetResourceText12();

        string IUdManagerFormatInfo.Filter => $"{C4bFile.ExtB}|{C4bFile.ExtB2}";

        #endregion Public properties
    }
}
