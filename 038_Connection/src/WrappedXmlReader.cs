/*
 * Presents a stack of XML readers as one XmlReader: the base reader built over the input stream
 * sits at the bottom, and a ChildReader is pushed whenever the current node passes
 * ChildReader.IsInclude. Node and attribute members forward to the top of the stack, while BaseURI
 * and NameTable come from the base reader. Read advances the top reader, pops children that run
 * out, and at top level parses a formats section into a ValueFormatRegistry, which each child
 * reader shares and GetFormats exposes. Disposing the wrapper disposes the base reader and every
 * child still on the stack.
 */
using System.Collections.Generic;
using System.IO;
using System.Xml;

internal sealed class WrappedXmlReader : XmlReader
{
    private readonly XmlReaderSettings settings;
    private readonly IList<XmlReader> childReaders;
    private readonly XmlReader baseReader;
    private readonly IXmlElementSchema schema;
    private readonly ValueFormatRegistry formats;
    internal WrappedXmlReader(Stream input, XmlReaderSettings readerSettings)
    {
        // A null settings argument falls back to default XmlReaderSettings, which are used only to
        // create the base reader.
        settings = readerSettings ?? new XmlReaderSettings();
        childReaders = new List<XmlReader>();
        baseReader = Create(input, settings);
        // The schema gets the base reader's name table; IsFormatsElement relies on the schema's
        // names being the same string instances the reader returns.
        schema = new IXmlElementSchema(baseReader.NameTable);
        formats = new ValueFormatRegistry();
    }

    public override XmlNodeType NodeType => CurrentReader().NodeType;
    public override string LocalName => CurrentReader().LocalName;
    public override string NamespaceURI => CurrentReader().NamespaceURI;
    public override string Prefix => CurrentReader().Prefix;
    public override string Value => CurrentReader().Value;
    public override int Depth => CurrentReader().Depth;
    public override string BaseURI => baseReader.BaseURI;
    public override bool IsEmptyElement => CurrentReader().IsEmptyElement;
    public override int AttributeCount => CurrentReader().AttributeCount;
    /// <summary>
    /// Reports end of input only when no child is open and the base reader is at its end; a
    /// finished child alone does not count.
    /// </summary>
    public override bool EOF => childReaders.Count <= 0 && CurrentReader().EOF;
    public override ReadState ReadState => CurrentReader().ReadState;
    public override XmlNameTable NameTable => baseReader.NameTable;

    /// <summary>
    /// The formatters the definition's formats section named.
    /// </summary>
    internal IFormatterFactory GetFormats() => formats;

    /// <summary>
    /// The last list entry is the innermost open include; with none open, the base reader answers.
    /// </summary>
    private XmlReader CurrentReader()
    {
        return childReaders.Count <= 0
            ? baseReader
            : childReaders[childReaders.Count - 1];
    }

    public override string GetAttribute(string name)
    {
        return CurrentReader().GetAttribute(name);
    }

    public override string GetAttribute(string name, string namespaceURI)
    {
        return CurrentReader().GetAttribute(name, namespaceURI);
    }

    public override string GetAttribute(int index)
    {
        return CurrentReader().GetAttribute(index);
    }

    public override string LookupNamespace(string prefix)
    {
        return CurrentReader().LookupNamespace(prefix);
    }

    public override bool MoveToAttribute(string name)
    {
        return CurrentReader().MoveToAttribute(name);
    }

    public override bool MoveToAttribute(string name, string ns)
    {
        return CurrentReader().MoveToAttribute(name, ns);
    }

    public override bool MoveToElement()
    {
        return CurrentReader().MoveToElement();
    }

    public override bool MoveToFirstAttribute()
    {
        return CurrentReader().MoveToFirstAttribute();
    }

    public override bool MoveToNextAttribute()
    {
        return CurrentReader().MoveToNextAttribute();
    }

    public override bool ReadAttributeValue()
    {
        return CurrentReader().ReadAttributeValue();
    }

    public override void ResolveEntity()
    {
        CurrentReader().ResolveEntity();
    }

    public override bool Read()
    {
        var reader = CurrentReader();
        var result = reader.Read();
        if (!result)
        {
            bool popped = false;
            // Pops finished children from the top; the Count check means the base reader is never
            // removed. Returning true after a pop hands control back to the enclosing reader
            // without advancing it, so the caller next sees that reader's current node.
            while (childReaders.Count > 0 && reader.EOF)
            {
                int last = childReaders.Count - 1;
                childReaders.RemoveAt(last);
                reader = CurrentReader();
                popped = true;
            }
            if (popped)
            {
                result = true;
            }
        }
        if (result)
        {
            // Checked before includes, so a top-level formats section is consumed here and its
            // nodes never reach the caller; ReadFormats leaves the reader on the node after the
            // section.
            if (IsFormatsElement(reader))
            {
                ReadFormats(reader);
            }
            // Keeps pushing while the newest reader's node also qualifies, so nested includes can
            // open within one Read call.
            while (TryCreateChildReader(reader, out var child))
            {
                childReaders.Add(child);
                reader = child;
            }
        }
        return result;
    }

    /// <summary>
    /// After the base disposal, disposes the base reader and then each child still open, and
    /// empties the list.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
        base.Dispose(disposing);
        if (disposing)
        {
            baseReader.Dispose();
            foreach (var item in childReaders)
            {
                item.Dispose();
            }
            childReaders.Clear();
        }
    }

    /// <summary>
    /// Matches only at top level and only while the registry is empty, so a later formats section,
    /// or one inside an include, reaches the caller as ordinary content. Names are compared by
    /// reference, which matches only when the schema's names are the atomized strings from the
    /// shared name table.
    /// </summary>
    private bool IsFormatsElement(XmlReader reader)
    {
        return childReaders.Count == 0
            && formats.IsEmpty()
            && reader.NodeType == XmlNodeType.Element
            && (object)reader.LocalName == (object)schema.GetFormatsElementName()
            && (object)reader.NamespaceURI == (object)schema.GetNamespace();
    }

    /// <summary>
    /// The new child is built from the current reader and given the shared schema and formats
    /// registry.
    /// </summary>
    private bool TryCreateChildReader(XmlReader reader, out XmlReader child)
    {
        if (ChildReader.IsInclude(schema, reader))
        {
            child = new ChildReader(reader, schema, formats);
            return true;
        }

        child = null;
        return false;
    }

    private void ReadFormats(XmlReader reader)
    {
        reader.ReadStartElement(schema.GetFormatsElementName(), schema.GetNamespace());

        // Walks the section's content: formatter elements go to the registry, any other element is
        // skipped with its children, and text, comments or whitespace are stepped over one node at
        // a time.
        while (reader.NodeType != XmlNodeType.EndElement)
        {
            if (ValueFormatRegistry.IsElementNamed(schema, reader))
            {
                formats.ReadFormatter(schema, reader);
            }
            else if (reader.NodeType == XmlNodeType.Element)
            {
                reader.Skip();
            }
            else
            {
                reader.Read();
            }
        }

        // Consumes the closing tag, leaving the reader on the node that follows the section.
        reader.ReadEndElement();
    }
}
