using System.Collections.Generic;
using System.Xml.XPath;
using ZalvaRel.Export;

internal sealed partial class AppDeviceDataHelper : IUdAppDeviceDataHelper
{
    private sealed partial class AppDeviceDataReader : IUdAppDeviceDataReader
    {
        /// <summary>
        /// Yields the nodes of two XPath selections in order: all first-query matches, then all
        /// second-query matches. Enumeration is lazy.
        /// </summary>
        private IEnumerable<IUdAppDeviceConnectionInfo> ReadConnectionInfos()
        {
            foreach (XPathNavigator node in this.navigator.Select(StringLookup.yq(-1350911738)))
            {
                yield return new AppDeviceConnectionInfo(node);
            }
            foreach (XPathNavigator node in this.navigator.CreateNavigator().Select(StringLookup.yq(-1350911709)))
            {
                yield return new AppDeviceConnectionInfo(node);
            }
        }
    }
}
