using System;
using System.Xml;

// Types the connection's event records use that are declared nowhere in the tree, written from their uses
// (ConnectionConfig, DeviceRecord, CDC4Connection's live event listener).

/// <summary>How an event record was taken (the number is stored as the record's kind).</summary>
internal enum SnapshotKind
{
    Live,
    /// <summary>Read from the panel's event log (LogUploadOperation).</summary>
    Log
}

/// <summary>
/// One "propertymap" child of a command node: the message property it reads, its value type and its kind.
/// </summary>
internal sealed class ConfigItem
{
    private readonly string property;
    private readonly Type valueType;
    private readonly int kind;

    internal ConfigItem(XmlNode node)
    {
        property = Attribute(node, "responsename");
        valueType = Attribute(node, "type") == "string" ? typeof(string) : typeof(int);
        int.TryParse(Attribute(node, "kind"), out kind);
    }

    /// <summary>The message property name.</summary>
    internal string GetPropertyName()
    {
        return property;
    }

    /// <summary>The kind of the value (0: not counted among the record's kinds).</summary>
    internal int GetKind()
    {
        return kind;
    }

    /// <summary>The type the property is read as.</summary>
    internal Type GetValueType()
    {
        return valueType;
    }

    private static string Attribute(XmlNode node, string name)
    {
        XmlAttribute attrib = node.Attributes[name];
        return attrib == null ? string.Empty : attrib.Value;
    }
}

/// <summary>One loaded item of an event record: its kind and its value.</summary>
internal sealed class EventPayload
{
    private readonly int eventParams;
    private readonly object data;

    internal EventPayload(int eventParams, object data)
    {
        this.eventParams = eventParams;
        this.data = data;
    }

    internal int GetEventParams()
    {
        return eventParams;
    }

    internal object GetData()
    {
        return data;
    }
}
