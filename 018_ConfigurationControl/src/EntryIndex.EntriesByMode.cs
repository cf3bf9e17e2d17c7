/*
 * Lazily turns a mapping document into entry records. Each outer node is paired with every inner
 * node that the filter's selector matches.
 */
using System.Collections.Generic;
using System.Xml.XPath;

internal sealed partial class EntryIndex
{
    /// <summary>
    /// Create the entries of the document that match the filter.
    /// </summary>
    /// <param name="document">Mapping document</param>
    /// <param name="mode">Filter selecting the entries</param>
    /// <returns>Entries</returns>
    private static IEnumerable<EntryRecord> CreateEntries(XPathDocument document, EntryFilter mode)
    {
        string xpathSelector;
        switch (mode)
        {
            case EntryFilter.Groups:
                xpathSelector = "";
                break;
            case EntryFilter.Devices:
                xpathSelector = "";
                break;
            case EntryFilter.All:
                xpathSelector = "";
                break;
            default:
                xpathSelector = null;
                break;
        }

        // A filter value not handled above leaves the selector null, and the sequence then ends
        // with no records.
        if (string.IsNullOrWhiteSpace(xpathSelector))
        {
            yield break;
        }

        foreach (XPathNavigator outerNode in document.CreateNavigator().Select(""))
        {
            foreach (XPathNavigator node in outerNode.Select(xpathSelector))
            {
                // One outer node can produce several records, one for each inner node it matches.
                yield return new EntryRecord(outerNode, node);
            }
        }
    }
}
