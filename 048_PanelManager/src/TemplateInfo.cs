/*
 * Lists and opens the device templates described in an embedded DeviceTypes.xml resource.
 * LoadTemplates parses that resource into one TemplateInfo for each pairing of a listed template
 * path with a device type, localizing the device type's description through CultureResources. Each
 * instance keeps its description, resource key and template path. Through IUdTemplateInfo it
 * returns the keyed resource after a TemplateTransformer has run over it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using IXRIREL.Config;
using UdPluginApi.Data;

internal sealed class TemplateInfo : IUdTemplateInfo
{
    readonly string desc;
    readonly string key;
    readonly string path;

    internal TemplateInfo(string descKey, string xmlKey, string templateSourcePath)
    {
        this.desc = descKey;
        this.key = xmlKey;
        this.path = templateSourcePath;
    }

    internal string GetDescription()
    {
        return this.desc;
    }

    internal string GetResourceKey()
    {
        return this.key;
    }

    internal string GetTemplateName()
    {
        return this.path;
    }

    /// <summary>
    /// The resource is transformed into a new MemoryStream, which is rewound to position 0 so the
    /// caller reads from the start. The source stream is disposed on return, while the caller owns
    /// the returned stream.
    /// </summary>
    internal Stream OpenLocalizedStream(string culture)
    {
        using (LoaderStream stream = new LoaderStream(this.GetResourceKey()))
        {
            MemoryStream retVal = new MemoryStream();
            var translator = new TemplateTransformer(this.GetTemplateName());
            translator.TranslateStream(stream, retVal, culture);
            retVal.Seek(0, SeekOrigin.Begin);
            return retVal;
        }
    }

    internal static TemplateInfo[] LoadTemplates()
    {
        using (XmlReader deviceTypes = OpenXmlReaderForResourceFile())
        {
            return GetAll(deviceTypes);
        }
    }

    /// <summary>
    /// Returns the localized description, so an instance shown as text displays that description.
    /// </summary>
    public override string ToString()
    {
        return this.desc;
    }

    static XmlReader OpenXmlReaderForResourceFile()
    {
        XmlReaderSettings settings = new XmlReaderSettings();
        settings.IgnoreWhitespace = true;
        settings.IgnoreComments = true;
        settings.IgnoreProcessingInstructions = true;
        return XmlReader.Create(new LoaderStream(@"PanelManager.DL500s.DeviceTypes.xml"), settings);
    }

    /// <summary>
    /// MoveToContent positions on the root element. Each later node that is not an end element
    /// starts one GetAll(reader, list) pass.
    /// </summary>
    static TemplateInfo[] GetAll(XmlReader reader)
    {
        List<TemplateInfo> list = new List<TemplateInfo>();

        reader.MoveToContent();

        while (reader.Read())
        {
            if (reader.NodeType != XmlNodeType.EndElement)
            {
                GetAll(reader, list);
            }
        }

        return list.ToArray();
    }

    /// <summary>
    /// Reads one run of consecutive Templates elements, then one run of consecutive DeviceTypes
    /// elements. It then adds the cross product: for example, 2 template paths and 3 device types
    /// give 6 TemplateInfo objects.
    /// </summary>
    static void GetAll(XmlReader reader, ICollection<TemplateInfo> list)
    {
        if (reader.Read())
        {
            IList<string> descs = ReadItemList(reader, "Templates");

            foreach (KeyValuePair<string, string> pair in ReadProperties(reader, "DeviceTypes"))
            {
                string desc = CultureResources.GetString(pair.Key);
                foreach (string desc2 in descs)
                {
                    list.Add(new TemplateInfo(desc, pair.Value, desc2));
                }
            }
        }
    }

    /// <summary>
    /// Stops at the first node that is not an element with this exact name.
    /// ReadElementContentAsString moves past the element, so the loop advances on each pass, and
    /// empty elements are skipped with a plain Read.
    /// </summary>
    static IList<string> ReadItemList(XmlReader reader, string name)
    {
        List<string> retVal = new List<string>();

        while (reader.NodeType == System.Xml.XmlNodeType.Element &&
               StringComparer.Ordinal.Equals(name, reader.Name))
        {
            if (reader.IsEmptyElement)
            {
                reader.Read();
            }
            else
            {
                string value = !reader.IsEmptyElement ? reader.ReadElementContentAsString() : null;

                retVal.Add(value);
            }
        }

        return retVal;
    }

    /// <summary>
    /// Keys are the resource attributes. A duplicate attribute makes Dictionary.Add throw
    /// ArgumentException, and a missing one (null) throws ArgumentNullException.
    /// </summary>
    static IDictionary<string, string> ReadProperties(XmlReader reader, string name)
    {
        Dictionary<string, string> retVal = new Dictionary<string, string>();

        while (reader.NodeType == System.Xml.XmlNodeType.Element &&
               StringComparer.Ordinal.Equals(name, reader.Name))
        {
            string attr = reader.GetAttribute("resource");

            if (reader.IsEmptyElement)
            {
                reader.Read();
            }
            else
            {
                string value = !reader.IsEmptyElement ? reader.ReadElementContentAsString() : null;

                retVal.Add(attr, value);
            }
        }

        return retVal;
    }

    string IUdTemplateInfo.Name
    {
        get { return this.GetTemplateName(); }
    }

    string IUdTemplateInfo.Description
    {
        get { return this.GetDescription(); }
    }

    Stream IUdTemplateInfo.Load()
    {
        // Loads with a null culture rather than a specific one.
        return this.OpenLocalizedStream(null);
    }
}
