namespace IXRIREL.CommandControl
{
    using IXRIREL.Config;
    using IXRIREL.Utilities;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Xml;
    using ZalvaRel.Configuration;

    /// <summary>
    /// This class read the configuration file to return the the Current Device Configuration.<see cref="DeviceConfiguration"/>
    /// </summary>
    public class XmlBasicPropertyParser
    {
        /// <summary>
        /// Table of devices data
        /// </summary>
        private readonly TDeviceData[] devicesData;

        /// <summary>
        /// Initializes a new instance of the <see cref="XmlBasicPropertyParser"/> class.
        /// </summary>
        /// <param name="filePath">config file path.</param>
        /// <param name="loaderContext">Current loader context.</param>
        /// <param name="nameSpace">Configuration namespace.</param>
        public XmlBasicPropertyParser(string filePath, ILoaderContext loaderContext, string nameSpace)
        {
            // The stream is disposed once the whole document is parsed into memory.
            using (LoaderStream xmlStream = new LoaderStream(filePath))
            {
                XmlDocument xmlDoc = new XmlDocument();
                // With no resolver, external DTDs and entities in the file are not fetched.
                xmlDoc.XmlResolver = null;

                xmlDoc.Load(xmlStream);

                XmlElement xmlRoot = xmlDoc.DocumentElement;

                XmlNamespaceManager xmlNsmgr = new XmlNamespaceManager(xmlDoc.NameTable);
                // The "ns" prefix must match the one used in every XPath query below.
                xmlNsmgr.AddNamespace("ns", nameSpace);

                // "//" finds DeviceConfiguration elements at any depth, not only under the root.
                XmlNodeList devCfgList = xmlRoot.SelectNodes("//ns:DeviceConfiguration", xmlNsmgr);

                this.devicesData = GetDeviceDataFromConfig(loaderContext, devCfgList, xmlNsmgr);


            }
        }

        /// <summary>
        /// Get devices data from nodes.
        /// </summary>
        /// <param name="loaderContext">Current loader context.</param>
        /// <param name="nodeList">List device configuration nodes.</param>
        /// <param name="nameSpaceMgr">Namespace.</param>
        /// <returns>Parsing data.</returns>
        private static TDeviceData[] GetDeviceDataFromConfig(ILoaderContext loaderContext, XmlNodeList nodeList, XmlNamespaceManager nameSpaceMgr)
        {
            List<TDeviceData> devicesData = new List<TDeviceData>();

            foreach (XmlNode configNode in nodeList)
            {
                TDeviceData deviceData = new TDeviceData();

                XmlNode xmlNode = configNode.SelectSingleNode("ns:RecordsLimit", nameSpaceMgr);
                // A missing RecordsLimit element gives -1; a present one that does not parse as an
                // integer throws.
                deviceData.MaxRecordsLimit = xmlNode != null ? Int32.Parse(loaderContext.TryLoadIntegerValue(xmlNode.InnerText)) : -1;

                XmlAttributeCollection configAttributes = configNode.Attributes;
                // Both attributes are required; a node lacking either throws and aborts the whole
                // load.
                deviceData.DeviceName = configAttributes.GetNamedItem("DeviceName").Value;
                deviceData.TableName = configAttributes.GetNamedItem("TableName").Value;

                devicesData.Add(deviceData);
            }

            return devicesData.ToArray();
        }

        /// <summary>
        /// Get Device data.
        /// </summary>
        /// <param name="deviceName">Current device ID.</param>
        /// <param name="tableName">Table name containing the data.</param>
        /// <param name="recordsLimit">Maximum number of records.</param>
        public void GetDeviceData(string deviceName, out string tableName, out int recordsLimit)
        {
            // When several entries share a device name, only the first in file order is used. A
            // device type's names are compared by value: an aliased type (ATSDevices' Pir and
            // PIRCAM, ECCSAPPLICATION and CSDev) prints whichever name the runtime picks.
            ATSDevices device;
            bool typed = Enum.TryParse(deviceName, out device);
            TDeviceData myData = devicesData.Where(data => data.DeviceName == deviceName || (typed && Enum.TryParse(data.DeviceName, out ATSDevices named) && named == device)).FirstOrDefault();

            if (myData != null)
            {
                recordsLimit = myData.MaxRecordsLimit;
                tableName = myData.TableName;
            }
            else
            {
                // An unknown device gets the same -1 limit as a device without RecordsLimit, plus
                // an empty table name.
                recordsLimit = -1;
                tableName = string.Empty;
            }            
        }
    }
}
