/*
 * Holds a configuration as two read-only lists plus a version title, and reads one from an XML
 * stream. ReadFrom checks the root's UDIVersion attribute and hands the reader to a nested Parser
 * only for "1.00", returning null otherwise. Parser keeps keyed tables while reading, and its
 * private copy constructor lets a new instance start from another's tables.
 */
using System.Collections.Generic;
using System.IO;
using System.Xml;

internal sealed partial class ConfigDocument
{
    private readonly string version;
    private readonly List<ChannelRecord> auxoutputs = new List<ChannelRecord>();
    private readonly List<ConfigGroup> maps = new List<ConfigGroup>();
    /// <summary>
    /// Copies the caller's items, so later changes to those lists do not reach this document; a
    /// null list throws from AddRange.
    /// </summary>
    internal ConfigDocument(IList<ChannelRecord> auxoutputs, IList<ConfigGroup> maps, string version)
    {
        this.auxoutputs.AddRange(auxoutputs);
        this.maps.AddRange(maps);
        this.version = version;
    }
    /// <summary>
    /// Read-only wrapper over the internal list: callers can read entries but cannot add or remove
    /// them.
    /// </summary>
    internal IList<ChannelRecord> GetEntries()
    {
        return this.auxoutputs.AsReadOnly();
    }
    internal IList<ConfigGroup> GetGroups()
    {
        return this.maps.AsReadOnly();
    }
    internal string GetTitle()
    {
        return this.version;
    }
    internal static ConfigDocument ReadFrom(Stream stream)
    {
        // Whitespace, comments and processing instructions are skipped so that MoveToContent lands
        // on the root element.
        XmlReaderSettings settings = new XmlReaderSettings();
        settings.IgnoreWhitespace = true;
        settings.IgnoreComments = true;
        settings.IgnoreProcessingInstructions = true;
        using (WrappedXmlReader reader = new WrappedXmlReader(stream, settings))
        {
            reader.MoveToContent();
            string version = reader.GetAttribute("UDIVersion");
            // A missing attribute or any other version yields null rather than an exception; the
            // reader is disposed on both paths.
            if ("1.00" == version)
            {
                return new Parser().Parse(reader);
            }
        }
        return null;
    }
    private sealed partial class Parser //see "Adding to and Modifying Immutable Objects" in the Framework Design Guidelines
    {
        private bool hasMaps;
        private bool hasAuxOutputs;
        private readonly Dictionary<string, CommandSetBuilder> auxoutputs = new Dictionary<string, CommandSetBuilder>();
        private readonly Dictionary<string, XmlAttributeDef> maps = new Dictionary<string, XmlAttributeDef>();
        private readonly Dictionary<string, NamedGroup> zones = new Dictionary<string, NamedGroup>();
        internal Parser()
        {
        }
        /// <summary>
        /// Copies the aux output and map tables entry by entry, together with the two flags; the
        /// zone table is not copied and starts empty.
        /// </summary>
        private Parser(Parser original)
        {
            foreach (var map in original.auxoutputs)
            {
                this.auxoutputs.Add(map.Key, map.Value);
            }
            foreach (var zone in original.maps)
            {
                this.maps.Add(zone.Key, zone.Value);
            }
            this.hasMaps = original.hasMaps;
            this.hasAuxOutputs = original.hasAuxOutputs;
        }
    }
}
