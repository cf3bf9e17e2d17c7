/*
 * Reads integer settings from an embedded XML document. SelectRecord picks a record by id and must
 * succeed before GetIntValue is called, because GetIntValue evaluates paths relative to that
 * record.
 */
using ZENBEZA.Utilities;
using System.Xml.XPath;

internal sealed class XmlSettingsReader
{
    private readonly XPathNavigator document;
    private XPathNavigator record;

    internal XmlSettingsReader()
    {
        using System.IO.StringReader stringReader = new System.IO.StringReader(GetDocumentXml());
        document = new XPathDocument(stringReader).CreateNavigator();
    }

    internal bool SelectRecord(int id)
    {
        record = document.SelectSingleNode(string.Format(StringDecoder.Resolve(773705674), id));
        return record != null;
    }

    internal int GetIntValue(string path)
    {
        // A missing record, a missing node or non-integer text all yield 0, so an absent setting
        // cannot be told apart from a stored 0.
        if (!int.TryParse(record?.SelectSingleNode(path)?.Value, out var result))
        {
            return 0;
        }
        return result;
    }

    private static string GetDocumentXml()
    {
        return StringDecoder.Resolve(773705704);
    }
}
