/*
 * Parses an XML backup template into a set of supported versions, a list of tables to clear, and
 * an ordered list of backup tables with identity columns and column references. It then answers
 * IBackupTemplate queries from these lists. The constructor makes one forward pass over the XML:
 * the root element, then ver, then clear, then table elements, and it rejects anything else. The
 * application template comes from a GZip resource in this assembly. A plugin template is read from
 * the plugin assembly inside a temporary AppDomain that is unloaded afterwards.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Xml;

namespace DbBackup
{
    internal class BackupTemplate : IBackupTemplate
    {
        private readonly string devicesTableName;
        /// <summary>
        /// Ordinal set, so version matching is exact and case-sensitive.
        /// </summary>
        private readonly HashSet<string> verItems;
        private readonly List<string> clearItems;
        /// <summary>
        /// Kept in document order. GetBackupTables uses this order and GetClearTables reverses it.
        /// </summary>
        private readonly List<BackupTable> tableItems;

        /// <summary>
        /// Throws NotSupportedException for an unrecognised root, version or element layout, and
        /// InvalidDataException for blank or duplicated values.
        /// </summary>
        protected BackupTemplate(string currentVersion, XmlReader reader, params string[] externalKeys)
        {
            reader.MoveToContent();
            if (!StringComparer.Ordinal.Equals(reader.Name, "backup-template"))
            {
                throw new NotSupportedException("Not supported backup template.");
            }
            var version = reader.GetAttribute("version");
            // A missing version attribute gives null and is rejected like any other value.
            if (version != "1.0")
            {
                throw new NotSupportedException("Not supported backup template.");
            }
            this.devicesTableName = reader.GetAttribute("devices-table");
            this.verItems = new HashSet<string>(StringComparer.Ordinal);
            this.clearItems = new List<string>();
            this.tableItems = new List<BackupTable>();
            if (string.IsNullOrWhiteSpace(devicesTableName))
            {
                throw new InvalidDataException("Unexpected empty devices key name");
            }
            // Names that a column reference may target: the external keys, the devices table, and
            // each table already parsed with an id attribute. A reference to a table declared
            // later in the document therefore fails.
            var keySet = new HashSet<string>(externalKeys);
            keySet.Add(devicesTableName);
            reader.ReadStartElement();
            while (StringComparer.Ordinal.Equals(reader.Name, "ver"))
            {
                // ReadElementString also moves the reader to the next sibling, which drives this
                // loop.
                var ver = reader.ReadElementString();
                if (string.IsNullOrWhiteSpace(ver))
                {
                    throw new InvalidDataException("Unexpected empty 'ver' element");
                }
                if (!verItems.Add(ver))
                {
                    throw new InvalidDataException("Duplicated 'ver' element");
                }
            }
            // The running version is always supported, whether or not the template lists it.
            verItems.Add(currentVersion);
            if (!verItems.Any())
            {
                throw new InvalidDataException("Missing mandatory 'ver' element");
            }
            while (StringComparer.Ordinal.Equals(reader.Name, "clear"))
            {
                var name = reader.GetAttribute("name");
                if (string.IsNullOrWhiteSpace(name))
                {
                    throw new InvalidDataException("Unexpected empty 'clear' name");
                }
                // A List, so repeated clear names are kept and returned repeatedly.
                clearItems.Add(name);
                reader.Skip();
            }
            while (StringComparer.Ordinal.Equals(reader.Name, "table"))
            {
                var name = reader.GetAttribute("name");
                var identity = reader.GetAttribute("id");
                if (string.IsNullOrWhiteSpace(name))
                {
                    throw new InvalidDataException("Unexpected empty 'table' name");
                }
                // Without an id attribute a table has no identity and cannot be a reference
                // target. It is added to keySet before its children are read, so a table may
                // reference itself.
                if (identity != null)
                {
                    if (string.IsNullOrWhiteSpace(identity))
                    {
                        throw new InvalidDataException("Unexpected empty 'table' identity column");
                    }
                    keySet.Add(name);
                }
                var tableSoftRef = new HashSet<string>();
                var tableRef = new Dictionary<string, string>();
                if (!reader.IsEmptyElement)
                {
                    reader.ReadStartElement();
                    // ref and see both record a column reference; see also marks that column as
                    // soft. The two may appear in any order.
                    while (StringComparer.Ordinal.Equals(reader.Name, "ref") ||
                           StringComparer.Ordinal.Equals(reader.Name, "see"))
                    {
                        var column = reader.GetAttribute("col");
                        var referenceTable = reader.GetAttribute("table");
                        // For example, two refs on the same col, or a table attribute naming a
                        // table that has no id and is not an external key, both fail here.
                        if (string.IsNullOrWhiteSpace(column)
                            || string.IsNullOrWhiteSpace(referenceTable)
                            || tableRef.ContainsKey(column)
                            || !keySet.Contains(referenceTable))
                        {
                            throw new InvalidDataException("Invalid 'table' reference in '" + name + "'");
                        }
                        tableRef.Add(column, referenceTable);
                        // reader.Name still names the current child, because Skip has not yet been
                        // called.
                        if (StringComparer.Ordinal.Equals(reader.Name, "see"))
                        {
                            tableSoftRef.Add(column);
                        }
                        reader.Skip();
                    }
                    if (reader.IsStartElement() || reader.IsEmptyElement)
                    {
                        throw new NotSupportedException("Not supported backup template.");
                    }
                    reader.ReadEndElement();
                }
                else
                {
                    reader.Skip();
                }
                // Empty collections are stored as null; BackupTable's lookups treat null as "no
                // reference".
                var item = new BackupTable(name, identity,
                    tableRef.Any() ? tableRef : null,
                    tableSoftRef.Any() ? tableSoftRef : null);
                this.tableItems.Add(item);
            }
            if (reader.IsStartElement() || reader.IsEmptyElement)
            {
                throw new NotSupportedException("Not supported backup template.");
            }
            reader.ReadEndElement();
            // Only the end of the document may follow the root element.
            if (!reader.EOF)
            {
                throw new NotSupportedException("Not supported backup template.");
            }
        }

        internal static IBackupTemplate LoadApplicationTemplate()
        {
            using (var resource = typeof(BackupTemplate).Assembly.GetManifestResourceStream("DbBackup.BackupApplicationTemplate.xml.gz"))
            using (var stream = new GZipStream(resource, CompressionMode.Decompress))
            {
                // Adds DatabaseGroups.TranslationKey as an allowed reference target beside the
                // devices table.
                return LoadFromStream("0.16", stream, DatabaseGroups.TranslationKey);
            }
        }

        /// <summary>
        /// Returns null when neither resource exists, and also on any exception, including a
        /// malformed template. Callers cannot tell these cases apart.
        /// </summary>
        internal static IBackupTemplate LoadPluginTemplate(string pluginVersion,
            string pluginAssembly, string resourceName)
        {
            AppDomain domain = null;
            try
            {
                var setup = new AppDomainSetup
                {
                    ApplicationBase = AppDomain.CurrentDomain.BaseDirectory
                };
                domain = AppDomain.CreateDomain(pluginAssembly,
                    AppDomain.CurrentDomain.Evidence, setup);
                var assembly = domain.Load(pluginAssembly);

                // To be backward-compatible, a GZipped version is a higher priority.
                var gzippedResourceName = resourceName + ".xml.gz";
                // For a resourceName of "X", "X.xml.gz" is tried first and "X.xml" only if that is
                // absent.
                if (assembly.GetManifestResourceInfo(gzippedResourceName) != null)
                {
                    using (var resource = assembly.GetManifestResourceStream(gzippedResourceName))
                    using (var stream = new GZipStream(resource, CompressionMode.Decompress))
                    {
                        return LoadFromStream(pluginVersion, stream);
                    }
                }

                var plainResourceName = resourceName + ".xml";
                if (assembly.GetManifestResourceInfo(plainResourceName) != null)
                {
                    using (var stream = assembly.GetManifestResourceStream(plainResourceName))
                    {
                        return LoadFromStream(pluginVersion, stream);
                    }
                }
                return null;
            }
            catch (Exception)
            {
                return null;
            }
            finally
            {
                if (domain != null)
                {
                    AppDomain.Unload(domain);
                }
            }
        }

        string IBackupTemplate.DevicesKeyName
        {
            get
            {
                return devicesTableName;
            }
        }

        bool IBackupTemplate.IsSupported(string version)
        {
            return verItems.Contains(version);
        }

        /// <summary>
        /// Clear-only tables come first in document order, then the backup tables in reverse. A
        /// table that references another is cleared before the table it references.
        /// </summary>
        IEnumerable<string> IBackupTemplate.GetClearTables()
        {
            foreach (var t in clearItems)
            {
                yield return t;
            }
            foreach (var t in tableItems.Reverse<BackupTable>())
            {
                yield return t.Name;
            }
        }

        IEnumerable<string> IBackupTemplate.GetBackupTables()
        {
            foreach (var t in tableItems)
            {
                yield return t.Name;
            }
        }

        /// <summary>
        /// Id is null for a table declared without an id attribute.
        /// </summary>
        string IBackupTemplate.GetTableIdentity(string table)
        {
            return FindTable(table).Id;
        }

        /// <summary>
        /// Returns null when the column has no reference.
        /// </summary>
        string IBackupTemplate.GetColumnReference(string table, string column)
        {
            return FindTable(table).GetReference(column);
        }

        bool IBackupTemplate.IsSoftColumnReference(string table, string column)
        {
            return FindTable(table).IsSoftReference(column);
        }

        /// <summary>
        /// Whitespace, comments and processing instructions are skipped, so the constructor's name
        /// checks see only elements. Disposing the reader does not hand ownership of stream to this
        /// method.
        /// </summary>
        private static IBackupTemplate LoadFromStream(string currentVersion, Stream stream, params string[] externalKeys)
        {
            var settings = new XmlReaderSettings
            {
                IgnoreWhitespace = true,
                IgnoreComments = true,
                IgnoreProcessingInstructions = true,
            };
            using (var reader = XmlTextReader.Create(stream, settings))
            {
                return new BackupTemplate(currentVersion, reader, externalKeys);
            }
        }

        private BackupTable FindTable(string name)
        {
            // Single throws InvalidOperationException when no table has the name, or when several
            // do; duplicate table names are not rejected while parsing.
            return tableItems.Single(t => StringComparer.Ordinal.Equals(t.Name, name));
        }

        private class BackupTable
        {
            private readonly IDictionary<string, string> references;
            private readonly ISet<string> softref;

            internal BackupTable(string name, string id, 
                IDictionary<string, string> references, ISet<string> softRef)
            {
                this.Name = name;
                this.Id = id;
                this.references = references;
                this.softref = softRef;
            }

            internal string Name
            {
                get;
            }

            internal string Id
            {
                get;
            }

            internal string GetReference(string column)
            {
                // Ordinal key lookup in the table's reference map.
                return references != null && references.TryGetValue(column, out string value) ? value : null;
            }

            internal bool IsSoftReference(string column)
            {
                return softref?.Contains(column) ?? false;
            }
        }
    }
}
