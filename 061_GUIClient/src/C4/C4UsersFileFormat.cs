/*
 * Describes a second comma-separated file format to the plugin data manager. It has the same shape
 * as the per-card format descriptor but its own identifier and localized description, and it is
 * also marked as not native.
 */
using System;
using GUIClient.Properties;
using UdPluginApi.Data;

namespace GUIClient.C4
{
    class C4UsersFileFormat : IUdManagerFormatInfo
    {
        internal static readonly Guid FormatIdentifier = new Guid("{6967822D-4C3E-4B22-B0F8-BF5972ED75D6}");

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
            get { return Resources.C4UsersFileFormatDescription; }
        }

        string IUdManagerFormatInfo.Filter
        {
            get { return "*.csv"; }
        }
    }
}
