/*
 * Describes a non-native data format to the host. Its identifier and file filter come from encoded
 * strings, and its description from localized resources.
 */
using System;
using UdPluginApi.Data;

namespace BraleNixAPlugin
{
    public class C4BFileFormatObsolete2 : IUdManagerFormatInfo
    {
        /// <summary>
        /// Static, so the Guid is built once and shared by all instances.
        /// </summary>
        private static readonly Guid _formatIdentifier = new Guid(StringDecoder.aap(-721619803));

        public C4BFileFormatObsolete2()
        {
        }

        Guid IUdManagerFormatInfo.FormatIdentifier => _formatIdentifier;

        bool IUdManagerFormatInfo.Native => false;

        string IUdManagerFormatInfo.Description => ResourceStrings.LocalizedText21();

        string IUdManagerFormatInfo.Filter => StringDecoder.aap(-721619720);
    }
}
