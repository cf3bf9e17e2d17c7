/*
 * Describes a native manager format from a GUID and a filter string.
 */
using System;

namespace UdPluginApi.Data
{
    public class UdNativeManagerInfo : IUdManagerFormatInfo
    {
        private readonly Guid identifier;
        private readonly string filter;
        public UdNativeManagerInfo(Guid identifier, string filter)
        {
            this.identifier = identifier;
            this.filter = filter;
        }
        /// <summary>
        /// The members are explicit interface implementations, so they are reachable only through
        /// an IUdManagerFormatInfo reference. Native is always true and Description is always null.
        /// </summary>
        Guid IUdManagerFormatInfo.FormatIdentifier => identifier;
        bool IUdManagerFormatInfo.Native => true;
        string IUdManagerFormatInfo.Description => null;
        string IUdManagerFormatInfo.Filter => filter;
    }
}
