/*
 * Reads the XML catalog BobRenniu.xml through a LoaderStream and flattens it into CatalogEntry
 * objects, one per ApplyId found under /Bob/Alarm/AlarmLevel/ApplyList. The entries are built once
 * in the constructor and kept in an array, so GetEntries and FindEntry search that array without
 * reading the XML again. Each entry pairs attributes of its AlarmLevel with attributes of its
 * ApplyList.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.XPath;
using ZENBEZA.Config;

internal sealed partial class NavigatedNodeSource
{
    private readonly CatalogEntry[] entries;

    private CatalogFilter selector;

    internal NavigatedNodeSource(CatalogFilter filter)
    {
        // ToArray runs the lazy CreateEntries iterator once, here, so the document is walked a
        // single time.
        this.entries = (from e in NavigatedNodeSource.CreateEntries(NavigatedNodeSource.LoadCatalogDocument(), filter)
        select e).ToArray<CatalogEntry>();
    }

    internal CatalogFilter GetSelector()
    {
        return this.selector;
    }

    private void SetSelector(CatalogFilter filter)
    {
        this.selector = filter;
    }

    /// <summary>
    /// The stream is disposed in finally, after XPathDocument has read it, whether or not parsing
    /// throws.
    /// </summary>
    private static XPathDocument LoadCatalogDocument()
    {
        LoaderStream loaderStream = new LoaderStream("BobRenniu.xml");
        XPathDocument result;
        try
        {
            result = new XPathDocument(loaderStream);
        }
        finally
        {
            loaderStream.Dispose();
        }
        return result;
    }

    /// <summary>
    /// Matches all four strings, ignoring case under the current culture. Single throws when no
    /// entry or more than one entry matches, so a returned entry is always the only match.
    /// </summary>
    internal CatalogEntry FindEntry(string sourceKind, string sourceName, string targetKind, string targetName)
    {
        return this.entries.Single(delegate(CatalogEntry e)
        {
            return e.SourceKind.Equals(sourceKind, StringComparison.CurrentCultureIgnoreCase) && e.SourceName.Equals(sourceName, StringComparison.CurrentCultureIgnoreCase) && e.TargetKind.Equals(targetKind, StringComparison.CurrentCultureIgnoreCase) && e.TargetName.Equals(targetName, StringComparison.CurrentCultureIgnoreCase);
        });
    }

    internal IEnumerable<CatalogEntry> GetEntries()
    {
        return this.entries;
    }

    private static IEnumerable<CatalogEntry> CreateEntries(XPathDocument document, CatalogFilter filter)
    {
        string alarmNode = "Alarm";
        string levelNode = "AlarmLevel";
        string applyListNode = "ApplyList";
        string applyIdNode = "ApplyId";

        XPathNodeIterator iter = document.CreateNavigator().Select("/Bob/" + alarmNode);

        while (iter.MoveNext())
        {
            XPathNodeIterator iter2 = iter.Current.Select(levelNode);
            while (iter2.MoveNext())
            {
                // This path is relative, so each AlarmLevel walks only its own ApplyLists.
                // With 2 levels that each hold 1 list of 3 ids, that gives 2 × 3 = 6 entries.
                XPathNodeIterator iter3 = iter2.Current.Select(applyListNode);

                while (iter3.MoveNext())
                {
                    XPathNodeIterator iter4 = iter3.Current.Select(applyIdNode);
                    while (iter4.MoveNext())
                    {
                        // CurrentPosition is the 1-based position of the ApplyId among those of
                        // its ApplyList, so entries from one list share every attribute and differ
                        // only in Index.
                        yield return new CatalogEntry(iter4.CurrentPosition, iter2.Current, iter3.Current);
                    }
                }
            }
        }

        yield break;
    }

    internal sealed partial class CatalogEntry
    {
        internal readonly int Index;

        internal readonly string SourceKind;

        internal readonly string SourceName;

        internal readonly string SourceCode;

        internal readonly string SourceTitle;

        internal readonly string TargetCode;

        internal readonly string TargetTitle;

        internal readonly string TargetKind;

        internal readonly string TargetName;

        internal readonly string TargetScope;

        /// <summary>
        /// Attributes are copied into strings here, so the entry does not depend on the navigators
        /// once it is built; a missing attribute gives an empty string.
        /// </summary>
        internal CatalogEntry(int index, XPathNavigator source, XPathNavigator target)
        {
            this.Index = index;
            // Source fields come from the AlarmLevel element, and target fields come from the
            // ApplyList element.
            this.SourceKind = source.GetAttribute("tblkind", string.Empty);
            this.SourceName = source.GetAttribute("tblid", string.Empty);
            this.SourceCode = source.GetAttribute("alarmlevel", string.Empty);
            this.SourceTitle = source.GetAttribute("dbtable", string.Empty);
            this.TargetCode = target.GetAttribute("alarmlevel", string.Empty);
            this.TargetTitle = target.GetAttribute("dbtable", string.Empty);
            this.TargetKind = target.GetAttribute("col", string.Empty);
            this.TargetName = target.GetAttribute("applyid", string.Empty);
            this.TargetScope = target.GetAttribute("companyid", string.Empty);
        }
    }
}
