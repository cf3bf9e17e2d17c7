using System;
using System.Collections.Generic;
using System.Xml;

namespace ZalvaRel.Export
{
  /// <summary>
  /// Writes the device tree of a C4B export: one device element per device, with its id, its
  /// parent's id, its type and kind, its number, address and name, and its properties.
  /// </summary>
  public static class C4BWriter
  {
    private static readonly Guid KindNamespace = new Guid("fa40bc8a-63d4-4b76-99f9-3ceed09b89cd");

    /// <summary>The parent of the top device of an export.</summary>
    public static readonly Guid DeviceManagerID = Kind("DeviceManager");

    // Device kinds; each is a name-based GUID in the C4B format's namespace.
    public static readonly Guid BusController = Kind("BusController");
    public static readonly Guid AlarmCentralUnit = Kind("AlarmCentralUnit");
    public static readonly Guid Detector = Kind("Detector");
    public static readonly Guid Door = Kind("Door");
    public static readonly Guid Generic = Kind("Generic");
    public static readonly Guid Group = Kind("Group");
    public static readonly Guid IdentityReader = Kind("IdentityReader");
    public static readonly Guid Keyboard = Kind("Keyboard");
    public static readonly Guid KeyboardAndIdentityReader = Kind("KeyboardAndIdentityReader");
    public static readonly Guid Lift = Kind("Lift");
    public static readonly Guid LiftDoor = Kind("LiftDoor");
    public static readonly Guid LinkingGroup = Kind("LinkingGroup");
    public static readonly Guid Relay = Kind("Relay");

    private static Guid Kind(string name)
    {
      return UdHash.CreateGuidFromName(KindNamespace, name);
    }

    public static void WriteDocumentHeader(XmlWriter writer)
    {
      writer.WriteStartDocument();
      writer.WriteStartElement("c4b");
      writer.WriteAttributeString("version", "1.0");
      writer.WriteStartElement("devices");
    }

    public static void WriteDocumentFooter(XmlWriter writer)
    {
      writer.WriteEndElement();
      writer.WriteEndElement();
      writer.WriteEndDocument();
      writer.Flush();
    }

    /// <summary>
    /// Opens a device element; a null number leaves that attribute out. The areas a device
    /// belongs to (null for none) are written as area elements.
    /// </summary>
    public static void WriteStartDevice(XmlWriter writer, Guid id, Guid parentId, Guid deviceType, Guid kind, string number, IList<Guid> areas, string name)
    {
      writer.WriteStartElement("device");
      writer.WriteAttributeString("id", id.ToString());
      writer.WriteAttributeString("parent", parentId.ToString());
      writer.WriteAttributeString("type", deviceType.ToString());
      writer.WriteAttributeString("kind", kind.ToString());
      if (number != null)
        writer.WriteAttributeString("number", number);
      writer.WriteAttributeString("name", name ?? string.Empty);
      if (areas != null)
      {
        foreach (Guid area in areas)
        {
          writer.WriteStartElement("area");
          writer.WriteAttributeString("id", area.ToString());
          writer.WriteEndElement();
        }
      }
    }

    public static void WriteProperty(XmlWriter writer, string name, string value)
    {
      writer.WriteStartElement("property");
      writer.WriteAttributeString("name", name);
      writer.WriteString(value ?? string.Empty);
      writer.WriteEndElement();
    }

    public static void WriteEndDevice(XmlWriter writer)
    {
      writer.WriteEndElement();
    }
  }
}
