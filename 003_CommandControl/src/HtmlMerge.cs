// The merge of a rendered XHTML section into the command and control report (ReportExporter's
// MergeIntoHtml; the reporter's inverted walk test section), which no part holds: written from its
// call over ZalvaRel's report page (ZalvaRel.Html), whose elements are headings, divisions and spans.
using System.IO;
using System.Linq;
using System.Xml.Linq;
using ZalvaRel.Html;

internal static class HtmlMerge
{
    /// <summary>
    /// Adds the elements of the section's body (or of its root when it has no body) to the page,
    /// with their ids, classes and texts; an element of another kind becomes a division.
    /// </summary>
    internal static void MergeReports(Html html, byte[] data)
    {
        XElement root = XDocument.Load(new MemoryStream(data)).Root;
        XElement body = null;
        foreach (XElement element in root.DescendantsAndSelf())
        {
            if (element.Name.LocalName == "body")
            {
                body = element;
                break;
            }
        }

        foreach (XElement element in (body ?? root).Elements())
        {
            Merge(html, element);
        }
    }

    private static void Merge(Tag parent, XElement element)
    {
        string id = (string)element.Attribute("id");
        string cssClass = (string)element.Attribute("class");
        string text = string.Concat(element.Nodes().OfType<XText>().Select(node => node.Value)).Trim();
        Tag tag;
        switch (element.Name.LocalName)
        {
            case "h1":
                tag = parent.AddTag<H1>(id, cssClass, text);
                break;
            case "h2":
                tag = parent.AddTag<H2>(id, cssClass, text);
                break;
            case "h3":
                tag = parent.AddTag<H3>(id, cssClass, text);
                break;
            case "span":
                tag = parent.AddTag<Span>(id, cssClass, text);
                break;
            default:
                tag = parent.AddTag<Div>(id, cssClass, text);
                break;
        }

        foreach (XElement child in element.Elements())
        {
            Merge(tag, child);
        }
    }
}
