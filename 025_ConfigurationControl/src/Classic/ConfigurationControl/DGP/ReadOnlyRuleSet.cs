using System;
using System.Collections.Generic;
using System.Xml;
using Classic.Utilities;

namespace Classic.ConfigurationControl.DGP;

/// <summary>
/// The read-only properties of one firmware's devices (ConfigLoader, from the SensorInfoT elements of a SensorListT):
/// each SensorInfoT names a device type in its "device" attribute and holds the property ids, one per child element.
/// </summary>
internal class ReadOnlyRuleSet
{
    private readonly Dictionary<ATSDevices, List<string>> properties = new Dictionary<ATSDevices, List<string>>();

    /// <summary>
    /// Adds one SensorInfoT element; an unknown device type is skipped.
    /// </summary>
    public void AddSensorInfo(XmlNode node)
    {
        if (!Enum.TryParse(node.Attributes?["device"]?.Value, true, out ATSDevices device))
            return;
        if (!properties.TryGetValue(device, out List<string> list))
            properties.Add(device, list = new List<string>());
        foreach (XmlNode child in node.ChildNodes)
        {
            if (child.NodeType == XmlNodeType.Element)
                list.Add(child.InnerText.Trim());
        }
    }

    /// <summary>
    /// The read-only property ids of a device type, or null when it has none.
    /// </summary>
    public List<string> GetReadOnlyProperties(ATSDevices device)
    {
        return properties.TryGetValue(device, out List<string> list) ? list : null;
    }
}
