/*
 * Describes a comma-separated file format to the plugin data manager. It supplies a fixed
 * identifier, a localized description from the application resources and a "*.csv" file filter,
 * and marks the format as not native to the manager.
 */
using System;
using GUIClient.Properties;
using UdPluginApi.Data;

namespace GUIClient.C4
{
    class C4UserByCardsFileFormat : IUdManagerFormatInfo
    {
        internal static readonly Guid FormatIdentifier = new Guid("{F1F11849-1D09-427D-B0E7-AA54BD159BC2}");

        Guid IUdManagerFormatInfo.FormatIdentifier
        {
            get { return FormatIdentifier; }
        }

        bool IUdManagerFormatInfo.Native
        {
            get { return false; }
        }

        string IUdManagerFormatInfo.Description
        {
            get { return Resources.C4UsersByCardsFileFormatDescription; }
        }

        string IUdManagerFormatInfo.Filter
        {
            get { return "*.csv"; }
        }
    }
}
