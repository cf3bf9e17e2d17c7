/*
 * Builds an index of configuration entries from an XPath document. The filter's RevertElement
 * expression selects candidate nodes, and only the ones where the MappingElement expression finds
 * a node become records that pair the candidate's attributes with the mapping's. The constructor
 * builds every record up front, so lookups run against the array, and FindEntry demands exactly
 * one match.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.XPath;

internal sealed partial class EntryIndex
{
    private readonly EntryIndex.EntryRecord[] entries;

    /// <summary>
    /// ToArray runs the lazy iterator at once, so the document is walked here rather than on each
    /// lookup.
    /// </summary>
    internal EntryIndex(XPathDocument document, EntryIndex.EntryFilter format) =>
            this.entries = EntryIndex.CreateEntries(document, format).ToArray();

    /// <summary>
    /// Single throws if no record matches or if more than one does, so the four criteria must pick
    /// out a single record.
    /// </summary>
    internal EntryIndex.EntryRecord FindEntry(
            string section, string key, string group, string label)
    {
        return this.entries.Single(
                (EntryIndex.EntryRecord entry) => entry.Match(section, key, group, label));
    }

    internal IEnumerable<EntryIndex.EntryRecord> GetEntries() => this.entries;

    private static IEnumerable<EntryIndex.EntryRecord> CreateEntries(
            XPathDocument document, EntryFilter format)
    {
        XPathNodeIterator nodes = document.CreateNavigator()
                                          .Select(format.RevertElement);

        while (nodes.MoveNext())
        {
            XPathNavigator navigator = nodes.Current;

            // The mapping expression is evaluated relative to the current node; a null result
            // means there is no mapping, and the node is skipped.
            XPathNavigator mapping = navigator.SelectSingleNode(format.MappingElement);

            if (mapping != null)
            {
                yield return new EntryIndex.EntryRecord(navigator, mapping);
            }
        }
    }

    internal sealed partial class EntryRecord
    {
        /// <summary>
        /// Each field copies an attribute value, and a missing attribute yields an empty string
        /// rather than null.
        /// </summary>
        internal EntryRecord(
                XPathNavigator navigator, XPathNavigator mapping)
        {
            this.id = navigator.GetAttribute(StringLookup.uf(-508867076), string.Empty);
            this.kind = navigator.GetAttribute(StringLookup.uf(-508867068), string.Empty);
            this.path = navigator.GetAttribute(
                    UniConfResources.ElementAttribute, string.Empty);

            this.source = navigator.GetAttribute(UniConfResources.KeyAttribute, string.Empty);
            this.targetPath = mapping.GetAttribute(UniConfResources.ElementAttribute, string.Empty);
            this.targetSource = mapping.GetAttribute(UniConfResources.KeyAttribute, string.Empty);
            this.targetKind = mapping.GetAttribute(UniConfResources.ApplicationAttribute, string.Empty);
            this.targetLabel = mapping.GetAttribute(UniConfResources.PropertyAttribute, string.Empty);
            this.targetId = mapping.GetAttribute(UniConfResources.TypeAttribute, string.Empty);
        }

        private readonly string id;

        private readonly string kind;

        private readonly string path;

        private readonly string source;

        private readonly string targetPath;

        private readonly string targetSource;

        private readonly string targetKind;

        private readonly string targetLabel;

        private readonly string targetId;
    }
}
