using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Xml;
using UdPluginApi.Utilities;

namespace ZalvaRel.Html
{
  /// <summary>
  /// An element of a report page: its id, CSS class, text and child elements.
  /// </summary>
  public abstract class Tag
  {
    private readonly List<Tag> children = new List<Tag>();

    internal string Id;
    internal string CssClass;
    internal string Text;

    protected abstract string Name { get; }

    /// <summary>
    /// Adds a child element; an empty id or class is left out of the page.
    /// </summary>
    public T AddTag<T>(string id, string cssClass, string text) where T : Tag, new()
    {
      var tag = new T { Id = id, CssClass = cssClass, Text = text };
      children.Add(tag);
      return tag;
    }

    internal void WriteTo(XmlWriter writer)
    {
      writer.WriteStartElement(Name);
      if (!string.IsNullOrEmpty(Id))
        writer.WriteAttributeString("id", Id);
      if (!string.IsNullOrEmpty(CssClass))
        writer.WriteAttributeString("class", CssClass);
      if (!string.IsNullOrEmpty(Text))
        writer.WriteString(Text);
      WriteChildren(writer);
      writer.WriteFullEndElement();
    }

    internal void WriteChildren(XmlWriter writer)
    {
      foreach (Tag child in children)
        child.WriteTo(writer);
    }
  }

  public sealed class H1 : Tag
  {
    protected override string Name => "h1";
  }

  public sealed class H2 : Tag
  {
    protected override string Name => "h2";
  }

  public sealed class H3 : Tag
  {
    protected override string Name => "h3";
  }

  public sealed class Div : Tag
  {
    protected override string Name => "div";
  }

  public sealed class Span : Tag
  {
    protected override string Name => "span";
  }

  /// <summary>
  /// A report page: style rules and the body's elements, written as an XHTML document.
  /// </summary>
  public sealed class Html : Tag
  {
    private readonly List<KeyValuePair<string, string>> styles = new List<KeyValuePair<string, string>>();

    protected override string Name => "body";

    /// <summary>
    /// Adds a style rule: the selector as given (for example "H1" or ".row") and its
    /// declarations.
    /// </summary>
    public void AddStyle(string selector, string declarations)
    {
      styles.Add(new KeyValuePair<string, string>(selector, declarations));
    }

    /// <summary>
    /// The page as UTF-8 bytes, indented when asked. A failure is logged and gives null.
    /// </summary>
    public byte[] Write(IUdFailureLog failureLog, bool indent)
    {
      try
      {
        using (var stream = new MemoryStream())
        {
          var settings = new XmlWriterSettings { Encoding = new UTF8Encoding(false), Indent = indent, OmitXmlDeclaration = true };
          using (XmlWriter writer = XmlWriter.Create(stream, settings))
          {
            writer.WriteDocType("html", null, null, null);
            writer.WriteStartElement("html");
            writer.WriteStartElement("head");
            writer.WriteStartElement("meta");
            writer.WriteAttributeString("charset", "utf-8");
            writer.WriteEndElement();
            writer.WriteStartElement("style");
            var css = new StringBuilder();
            foreach (KeyValuePair<string, string> style in styles)
              css.Append(style.Key).Append(" { ").Append(style.Value).Append(" }").Append('\n');
            writer.WriteString(css.ToString());
            writer.WriteFullEndElement();
            writer.WriteEndElement();
            WriteTo(writer);
            writer.WriteEndElement();
          }
          return stream.ToArray();
        }
      }
      catch (Exception ex)
      {
        if (failureLog.LogOn)
          failureLog.Write(string.Format("Html.Write failed: {0}", ex));
        return null;
      }
    }
  }
}
