/*
 * Loads a list of device templates from an embedded XML list and exposes each one as an
 * IUdTemplateInfo. LoadTemplates builds a reader that skips whitespace, comments and processing
 * instructions. ReadTemplates then turns each element below the root into a TemplateInfo holding a
 * localized description, a source and a name. A template's content is read later, on demand, from
 * its source through Load.
 */
using System.IO;
using System.Collections.Generic;
using System.Xml;
using System.Linq;
using UdPluginApi.Data;
using Classic.Config;

internal sealed class TemplateInfo : IUdTemplateInfo
{
  private string description;
  private string source;
  private string name;
  public TemplateInfo(string description, string source, string name)
  {
    this.description = description;
    this.source = source;
    this.name = name;
  }

  public string GetDescription()
  {
    return description;
  }

  public string GetSource()
  {
    return source;
  }

  public string GetName()
  {
    return name;
  }

  public static TemplateInfo[] LoadTemplates()
  {
    using (XmlReader reader = CreateReader())
    {
      return ReadTemplates(reader);
    }
  }

  internal Stream LoadStream(string unused)
  {
    using (LoaderStream input = new LoaderStream(GetSource()))
    {
      MemoryStream output = new MemoryStream();
      // Parsing and re-saving into memory lets the returned stream outlive the disposed input, and
      // malformed XML throws here instead of later; the caller owns and must dispose the
      // MemoryStream.
      XmlDocument document = new XmlDocument();
      document.Load(input);
      document.Save(output);
      // Rewinding is needed because Save leaves the position at the end, so readers would
      // otherwise see nothing.
      output.Seek(0L, SeekOrigin.Begin);
      return output;
    }
  }

  /// <summary>
  /// The panel series the template is for: its catalogue name.
  /// </summary>
  public string Series
  {
    get { return name; }
  }

  /// <summary>
  /// True when the template's series is part of the model name.
  /// </summary>
  public bool IsMatch(string modelName, string firmwareVersion)
  {
    // This is a case-sensitive substring test: the name "AB" matches the model "AB-20" but not
    // "ab-20", and a null on either side gives false.
    return modelName != null && name != null && modelName.Contains(name);
  }

  public override string ToString()
  {
    return description;
  }

  private static XmlReader CreateReader()
  {
    XmlReaderSettings settings = new XmlReaderSettings();
    settings.IgnoreWhitespace = true;
    settings.IgnoreComments = true;
    settings.IgnoreProcessingInstructions = true;
    return XmlReader.Create(new LoaderStream(StringResolver.DecodeString(-1111945232)), settings);
  }

  private static TemplateInfo[] ReadTemplates(XmlReader reader)
  {
    List<TemplateInfo> templates = new List<TemplateInfo>();
    // MoveToContent stops on the root element, so the following Read steps past it and the root
    // itself never becomes a template.
    reader.MoveToContent();
    while (reader.Read())
    {
      // Every node other than an end tag yields one entry; an absent attribute leaves that field
      // null.
      if (reader.NodeType != System.Xml.XmlNodeType.EndElement)
      {
        string descriptionKey = reader.GetAttribute(StringResolver.DecodeString(-1111945256));
        string templateSource = reader.GetAttribute(StringResolver.DecodeString(-1111945261));
        string templateName = reader.GetAttribute(StringResolver.DecodeString(-1111945440));
        templates.Add(new TemplateInfo(CultureResources.GetString(descriptionKey), templateSource, templateName));
      }
    }
    return templates.ToArray();
  }
  string IUdTemplateInfo.Name
  {
    get
    {
      return GetName();
    }
  }
  string IUdTemplateInfo.Description
  {
    get
    {
      return GetDescription();
    }
  }
  Stream IUdTemplateInfo.Load()
  {
    return LoadStream(null);
  }
}
