/*
 * Builds a configuration entry from one XML node: its name attribute, its msg_timeout attribute
 * parsed as an integer, and one ConfigItem per propertymap child, keyed by that child's
 * responsename attribute. A missing attribute reads as an empty string, so an absent or unparsable
 * msg_timeout becomes 0.
 */
using System;
using System.Collections.Generic;
using System.Xml;

internal sealed class ConnectionConfig
{
    private readonly Dictionary<String, ConfigItem> commands;
    private readonly String NodeName;
    private readonly Int32 MsgTimeout;

    internal ConnectionConfig(XmlNode node)
    {
        commands = new Dictionary<String, ConfigItem>();

        NodeName = GetAttribute(node, "name");

        Int32 id;

        MsgTimeout = Int32.TryParse(GetAttribute(node, "msg_timeout"), out id) ? id : 0;

        foreach (XmlNode child in node.ChildNodes)
        {
            if (child.Name == "propertymap")
            {
                // Dictionary.Add throws ArgumentException on a repeated responsename, including
                // two children that both lack the attribute and so both map to the empty key.
                commands.Add(GetAttribute(child, "responsename"), new ConfigItem(child));
            }
        }
    }

    internal String GetName()
    {
        return NodeName;
    }

    /// <summary>
    /// Returns the parsed msg_timeout value.
    /// </summary>
    internal Int32 GetOrder()
    {
        return MsgTimeout;
    }

    internal IEnumerable<ConfigItem> GetItems()
    {
        return commands.Values;
    }

    private static String GetAttribute(XmlNode node, String attribName)
    {
        XmlAttribute attrib = node.Attributes[attribName];

        return (attrib == null) ? String.Empty : attrib.Value;
    }
}
