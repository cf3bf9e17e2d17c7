/*
 * Exposes a device's stored settings as reader properties, each read from a child of the document
 * element in cReader. Also enumerates the device's connection entries.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Xml.XPath;
using ZalvaRel.Export;

internal sealed partial class AppDeviceDataHelper : IUdAppDeviceDataHelper
{
    private sealed partial class AppDeviceDataReader : IUdAppDeviceDataReader
    {
        // Written as Base64 of its UTF-8 bytes (GUIClient's DeviceAppTemplateBuilder).
        public string ConnectionString => ReadValue("connection-string") is string encoded ? Encoding.UTF8.GetString(Convert.FromBase64String(encoded)) : null;

        /// <summary>
        /// Each property reruns its XPath query on every access, and nothing is cached. An absent
        /// element gives null.
        /// </summary>
        public string Account => ReadValue("account-code");

        public string Name => ReadValue("name");

        public string Location => ReadValue("location");

        public string DescriptiveLocation => ReadValue("DescriptiveLocation");

        public IEnumerable<IUdAppDeviceConnectionInfo> EnumConnections() => ReadConnectionInfos();

        // Reads a value stored under the document element; null when absent.
        private string ReadValue(string name) => this.cReader.SelectSingleNode("/*/" + name)?.Value;

        /// <summary>
        /// Lazily yields one connection info per matched node from two queries. The first runs on
        /// cReader directly and the second on a navigator created from it, so a node matched by
        /// both is yielded twice.
        /// </summary>
        private IEnumerable<IUdAppDeviceConnectionInfo> ReadConnectionInfos()
        {
            foreach (XPathNavigator node in this.cReader.Select(StringLookup.yq(-1350911738)))
            {
                yield return new AppDeviceConnectionInfo(node);
            }
            foreach (XPathNavigator node in this.cReader.CreateNavigator().Select(StringLookup.yq(-1350911709)))
            {
                yield return new AppDeviceConnectionInfo(node);
            }
        }
    }
}
