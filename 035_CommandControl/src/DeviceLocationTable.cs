// Joined from BraleNix's DeviceConfigLoader (003): the family's entity definitions (each device's table
// and record limit), read from its definition file by the CDC view and the device location loader. The
// four BraleNix devices with fixed limits are not ZENBEZA's: every device takes its configured limit.
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using ZENBEZA.Config;
using ZENBEZA.Utilities;
using ZalvaRel.Configuration;

/// <summary>
/// Deserialize XML configuration file data into <see cref="ZalvaRel.Configuration.TDeviceData"/>.
/// </summary>
internal sealed class DeviceLocationTable
{
    /// <summary>
    /// Devices data
    /// </summary>
    private readonly TDeviceData[] _devices;

    /// <summary>
    /// Default constructor
    /// </summary>
    /// <param name="filename">Configuration file name</param>
    /// <param name="context">Loader context</param>
    /// <param name="xsiUrl">XSI url XSD identifier</param>
    internal DeviceLocationTable(string filename, ILoaderContext context, string xsiUrl)
    {
        using var stream = new LoaderStream(filename);

        var doc = new XmlDocument();
        // With a null resolver, no external DTDs or entities are fetched while loading.
        doc.XmlResolver = null;
        doc.Load(stream);

        var docElement = doc.DocumentElement;

        var xmlnsManager = new XmlNamespaceManager(doc.NameTable);
        xmlnsManager.AddNamespace("xsi", xsiUrl);
        xmlnsManager.AddNamespace("m", docElement!.NamespaceURI);
        // The query uses the m prefix, which is bound to the document element's namespace
        // so that this XPath resolves.
        var itemNodes = docElement!.SelectNodes("//m:LineStatusTables/m:Device", xmlnsManager);

        _devices = ParseDevices(context, itemNodes!, xmlnsManager);
    }

    /// <summary>
    /// Deserializes XML data
    /// </summary>
    /// <param name="context">Loader context</param>
    /// <param name="itemNodes">Items nodes</param>
    /// <param name="xmlnsManager">Xml namespace manager</param>
    /// <returns>Devices data</returns>
    private static TDeviceData[] ParseDevices(ILoaderContext context, XmlNodeList itemNodes, XmlNamespaceManager xmlnsManager)
    {
        var items = new List<TDeviceData>();
        foreach (XmlNode itemNode in itemNodes!)
        {
            var item = new TDeviceData();
            var stringNode = itemNode.SelectSingleNode("m:MaxRecordsLimit", xmlnsManager);
            // A device without MaxRecordsLimit gets -1, the same value GetEntityCount returns for an
            // unknown device.
            item.MaxRecordsLimit = stringNode != null ? int.Parse(context.TryLoadIntegerValue(stringNode.InnerText)) : -1;
            var attributes = itemNode.Attributes;
            // Both DeviceName and TableName attributes are required; if either is missing,
            // GetNamedItem returns null and this line throws.
            item.DeviceName = attributes!.GetNamedItem("DeviceName").Value;
            item.TableName = attributes!.GetNamedItem("TableName").Value;
            items.Add(item);
        }

        return items.ToArray();
    }

    /// <summary>
    /// Finds device name and its table data
    /// </summary>
    /// <param name="device">Device to resolve</param>
    /// <param name="name">Name of the table</param>
    /// <param name="limit">Record limit</param>
    internal void GetEntityCount(ZENBEZADevices device, out string name, out int limit)
    {
        // Devices are matched by the enum name; with duplicate names, the first entry wins.
        var entry = _devices.Where(t => t.DeviceName == device.ToString()).FirstOrDefault();
        if (entry != null)
        {
            limit = entry.MaxRecordsLimit;
            name = entry.TableName;
            return;
        }

        // An unknown device yields an empty name and a limit of -1.
        limit = -1;
        name = string.Empty;
    }
}
