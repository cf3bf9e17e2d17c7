/*
 * Reads the panel support catalogue from Versions.xml on first use and answers per-model and
 * per-firmware questions from it. LoadSupportMap fills two static maps in one pass: converter
 * names keyed by source family, and one PanelModelData per PanelModel. Each PanelModelData holds
 * the model's upgrade list and its firmware Records, with generated alias Records after each panel
 * entry. Instance methods take a firmware string of the form version|subvariant, resolve it to a
 * Record through Lookup, and pass that Record's resolvers and loader contexts to parsers built
 * over configuration streams. GetPanelData separately reads one panel row from the database into a
 * DeviceItemData.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Security;
using System.Security.Permissions;
using System.Text;
using System.Threading;
using System.Xml;
using System.Xml.XPath;
using ZalvaRel.Configuration;

using static System.FormattableString;

namespace EvteTix.Utilities
{
    /// <summary>
    /// Static (i.e. database scheme dependent) information about the panels available in the environment.
    /// </summary>
    public sealed partial class PanelModelData
    {
        /// <summary>
        /// The prefix of external data group names of original SQL and equivalence descriptor pair files used by this assembly.
        /// </summary>
        public const string xmlEntityNameSpace = @"BridaFen\ATS\devices";

        /// <summary>
        /// Read-only list whose first element is always the model itself, followed by the models
        /// named in its upgradable elements in file order.
        /// </summary>
        private readonly ICollection<PanelModel> upgradeList;

        /// <summary>
        /// Read-only list of Records in file order. Each panel entry comes first, followed by any
        /// alias Records generated for it, and Lookup returns the first match in this order.
        /// </summary>
        private readonly ICollection<Record> versions;

        /// <summary>
        /// Stays null until LoadSupportMap succeeds. It is assigned together with supportMap only
        /// after the whole file has been parsed, so a failed load leaves both null and the next
        /// access tries again.
        /// </summary>
        private static IDictionary<PanelModel, PanelModelData> valueMap /* = null */;

        private static IDictionary<string, string> supportMap /* = null */;

        /// <summary>
        /// Cached MigrationItems.xml text, filled through the MigrationMap property. An empty
        /// string stands for a missing, oversized or unreadable file.
        /// </summary>
        private static string migrationMap /* = null */;

        private PanelModelData(PanelModel model, ICollection<PanelModel> upgradeList, ICollection<Record> versions)
        {
            // The constructor is private, so instances only come from LoadSupportMap, one per
            // model element.
            this.Model = model;
            this.upgradeList = upgradeList;
            this.versions = versions;
        }

        //************************************************************************
        /// <summary>
        /// Gets possible names for a converter of the specified source database family.
        /// </summary>
        public static string GetImportConverter(string family)
        {
            string converter;
            // The key comparison is the dictionary's default ordinal, case-sensitive one. A family
            // with no converter element raises NotSupportedException rather than returning null.
            if (!ImportConverterMap.TryGetValue(family, out converter))
                throw new NotSupportedException();
            return converter;
        }

        /// <summary>
        /// Gets the panel model.
        /// </summary>
        public PanelModel Model { get; private set; }

        //************************************************************************
        /// <summary>
        /// Gets the sorted list of firmwares.
        /// </summary>
        public string[] FirmwareList
        {
            get
            {
                // Distinct is needed because alias Records copy the Firmware string of the record
                // they were made from. Array.Sort then orders the names with the default string
                // comparer.
                var firmwares = this.versions.Select(i => i.Firmware).Distinct().ToArray();
                Array.Sort(firmwares);
                return firmwares;
            }
        }

        //************************************************************************
        /// <summary>
        /// Gets the list of firmwares the program can be upgraded to.
        /// </summary>
        public ICollection<PanelModel> UpgradeList
        {
            get { return this.upgradeList; }
        }

        //************************************************************************
        /// <summary>
        /// Configuration files migration list.
        /// </summary>
        private static string MigrationMap
        {
            get
            {
                // Lazy publication without a lock: two threads may both read the file, but
                // CompareExchange stores only the first result. The thread that loses returns the
                // stored string, so every caller sees the same instance.
                var local = migrationMap;
                if (local == null)
                {
                    local = LoadMigrationMap();
                    if (Interlocked.CompareExchange(ref migrationMap, local, null) != null)
                        local = migrationMap;
                }
                return local;
            }
        }

        //************************************************************************
        /// <summary>
        /// Returning map of firmware to subcomponent mapping.
        /// </summary>
        private static IDictionary<PanelModel, PanelModelData> ValueMap
        {
            get
            {
                // Reading either ValueMap or ImportConverterMap triggers the shared load, because
                // one pass of LoadSupportMap assigns both fields.
                if (valueMap == null)
                    LoadSupportMap();
                return valueMap;
            }
        }

        //************************************************************************
        /// <summary>
        /// Returning map of firmware to subcomponent mapping.
        /// </summary>
        private static IDictionary<string, string> ImportConverterMap
        {
            get
            {
                if (supportMap == null)
                    LoadSupportMap();
                return supportMap;
            }
        }

        //************************************************************************
        /// <summary>
        /// Gets data by firmware.
        /// </summary>
        public static PanelModelData ValueOf(PanelModel model)
        {
            // The dictionary indexer throws KeyNotFoundException for a model that had no model
            // element in Versions.xml.
            return ValueMap[model];
        }

        /// <summary>
        /// Gets data by firmware.
        /// </summary>
        public static PanelModelData ValueOf(string model)
        {
            // Enum.Parse is case-sensitive and throws ArgumentException for an unknown name. A
            // numeric string parses to that value even if PanelModel does not name it, and the
            // lookup then fails with KeyNotFoundException.
            return ValueMap[(PanelModel)Enum.Parse(typeof(PanelModel), model)];
        }

        //************************************************************************
        /// <summary>
        /// Makes the combined value from firmware version and resource set type name.
        /// </summary>
        public static string MakeSubvariant(string firmwareVersion, bool flexibleNumbering)
        {
            // The result is the form that Lookup splits on the bar. For example, ("ABC_2.5", true)
            // gives "ABC_2.5|F", while false gives "ABC_2.5|C", which is also the subvariant
            // Lookup assumes when none is given.
            return new StringBuilder().Append(firmwareVersion).Append('|').Append(flexibleNumbering ? 'F' : 'C').ToString();
        }

        //************************************************************************
        /// <summary>
        /// Returns the highest database version supported by the environment.
        /// </summary>
        /// <returns>The highest database version supported by the environment.</returns>
        public static int GetHighestDatabaseVersion()
        {
            // Protocol is major * 1000 + minor, so version 2.5 counts as 2005. When no model has
            // any record, the loop never runs and the method returns int.MinValue.
            int highestVersion = int.MinValue;
            foreach (KeyValuePair<PanelModel, PanelModelData> i in ValueMap)
                foreach (Record j in i.Value.versions)
                    if (highestVersion < j.GetVersion().Protocol)
                        highestVersion = j.GetVersion().Protocol;
            return highestVersion;
        }

        //************************************************************************
        /// <summary>
        /// Verifies if specified database version is supported by drivers in the environment.
        /// </summary>
        public static bool IsDatabaseSupported(int databaseVersion)
        {
            // Only an exact Protocol match counts. Build and purpose are ignored, so any record of
            // any model at, for example, 3000 makes 3000 supported.
            foreach (KeyValuePair<PanelModel, PanelModelData> i in ValueMap)
                foreach (Record j in i.Value.versions)
                    if (j.GetVersion().Protocol == databaseVersion)
                        return true;
            return false;
        }

        //************************************************************************
        /// <summary>
        /// Loads the classification of the log events.
        /// </summary>
        public static IDictionary<int, string> LoadLogEventsClassification()
        {
            // A new dictionary is built on every call; nothing is cached.
            Dictionary<int, string> classification = new Dictionary<int, string>();

            using (var stream = new Config.LoaderStream("log-events-classification.xml"))
            {
                var document = new XPathDocument(stream);

                XPathNavigator navigator = document.CreateNavigator();

                XmlNamespaceManager manager = new XmlNamespaceManager(navigator.NameTable);
                // The id and purpose attributes are selected as @l:id and @l:purpose. They must
                // therefore carry this namespace themselves, because unprefixed attributes have no
                // namespace and would not match.
                manager.AddNamespace("l", "urn:BridaFen:ATS:logclassification");

                foreach (XPathNavigator entry in navigator.Select("/l:events/l:entry", manager))
                {
                    var id = entry.SelectSingleNode("@l:id", manager);
                    var purpose = entry.SelectSingleNode("@l:purpose", manager);
                    // An entry missing either attribute is skipped. A repeated id makes Add throw,
                    // and an id that is not an integer makes ValueAsInt throw.
                    if (id != null && purpose != null)
                        classification.Add(id.ValueAsInt, purpose.Value);
                }
            }

            return classification;
        }

        //************************************************************************
        /// <summary>
        /// Gets the device location parser for the firmware version.
        /// </summary>
        public XmlLocationParser GetLocationDevice(string firmwareVersion)
        {
            // Lookup runs before the file is opened, so an unsupported firmware fails with
            // NotSupportedException without touching the stream.
            var variant = Lookup(firmwareVersion);

            // The stream is disposed as soon as the parser's constructor returns, so the parser
            // has only its constructor in which to read it.
            using (var stream = new Config.LoaderStream("DeviceConfiguration.xml"))
                return new XmlLocationParser(stream, "device", variant.ResolveType);
        }

        //************************************************************************
        /// <summary>
        /// Gets the property parser for the firmware version.
        /// </summary>
        public XmlPropertyParser GetPropertyParser(UdPluginApi.Utilities.IUdFailureLog failureLog, string firmwareVersion)
        {
            // This parser gets the record's loader context built with true, whereas the
            // per-firmware TypeMaker below uses false.
            var variant = Lookup(firmwareVersion);

            using (var stream = new Config.LoaderStream("entities.xml"))
                return new XmlPropertyParser(failureLog, stream, variant.GetLoaderContext(true), Config.CultureResources.GetString, "urn:BridaFen:ATS:configuration:entities");
        }

        //************************************************************************
        /// <summary>
        /// Gets the type maker covering all the firmware versions.
        /// </summary>
        internal static TypeMaker GetTypeMaker(UdPluginApi.Utilities.IUdFailureLog failureLog)
        {
            // An ordinal map is shared across all models. Each PanelModelData lets its Records,
            // aliases included, add their type names to it, so one resolver covers every firmware
            // version.
            var typeMap = new Dictionary<string, int>(StringComparer.Ordinal);

            foreach (var firmwareFiles in ValueMap.Values)
                firmwareFiles.ResolveType(typeMap);

            {
                using (var deviceConfiguration = new Config.LoaderStream("DeviceConfiguration.xml"))
                using (var logClassification = new Config.LoaderStream("log-events-classification.xml"))
                {
                    // The lambda indexes the merged map directly, so a device type name that no
                    // Record supplied throws KeyNotFoundException while the parser reads it.
                    var locations = new XmlLocationParser(deviceConfiguration, "device", (i) => typeMap[i]);
                    return new TypeMaker(failureLog, locations, new DefaultLoaderContext(null, int.MaxValue, false, null), Config.CultureResources.GetString, "urn:BridaFen:ATS:logclassification", logClassification);
                }
            }
        }

        //************************************************************************
        /// <summary>
        /// Gets the type maker for the firmware version.
        /// </summary>
        public TypeMaker GetTypeMaker(UdPluginApi.Utilities.IUdFailureLog failureLog, string firmwareVersion)
        {
            // Same construction as the static overload, except that the resolver and loader
            // context come from the single Record matched for this firmware.
            var variant = Lookup(firmwareVersion);

            using (var logClassification = new Config.LoaderStream("log-events-classification.xml"))
            {
                using (var deviceConfiguration = new Config.LoaderStream("DeviceConfiguration.xml"))
                {
                    var locations = new XmlLocationParser(deviceConfiguration, "device", variant.ResolveType);
                    return new TypeMaker(failureLog, locations, variant.GetLoaderContext(false), Config.CultureResources.GetString, "urn:BridaFen:ATS:logclassification", logClassification);
                }
            }
        }

        //************************************************************************
        /// <summary>
        /// Configuration file name patterns.
        /// </summary>
        public string GetMenuTreeDefinition(string firmwareVersion)
        {
            // The definition getters that follow call Lookup only to reject an unsupported
            // firmware with NotSupportedException. The file name they return is the same for every
            // supported version.
            Lookup(firmwareVersion);
            return "NavigationTree.xml";
        }

        //************************************************************************
        /// <summary>
        /// Configuration file name patterns.
        /// </summary>
        public string GetEntitiesDefinition(string firmwareVersion)
        {
            Lookup(firmwareVersion);
            return "entities.xml";
        }

        //************************************************************************
        /// <summary>
        /// Gets loader context for internal driver operation.
        /// </summary>
        public ILoaderContext GetLoaderContext(string firmwareVersion)
        {
            Lookup(firmwareVersion);
            // Returns the matching Record's loader context built with true, the same flag
            // GetPropertyParser passes.
            return Lookup(firmwareVersion).GetLoaderContext(true);
        }

        //************************************************************************
        /// <summary>
        /// Configuration file name patterns.
        /// </summary>
        public string GetSynchronizationDefinition(string firmwareVersion)
        {
            Lookup(firmwareVersion);
            return "sync.xml";
        }

        //************************************************************************
        /// <summary>
        /// Configuration file name patterns.
        /// </summary>
        public string GetUsersDefinition(string firmwareVersion)
        {
            Lookup(firmwareVersion);
            return "backup-users.xml";
        }

        //************************************************************************
        /// <summary>
        /// Configuration file name patterns.
        /// </summary>
        public string GetAccessDefinition(string firmwareVersion)
        {
            Lookup(firmwareVersion);
            return "backup-access.xml";
        }

        //************************************************************************
        /// <summary>
        /// Configuration file name patterns.
        /// </summary>
        public string GetNotificationsDefinition(string firmwareVersion)
        {
            Lookup(firmwareVersion);
            return "backup-notifications.xml";
        }

        //************************************************************************
        /// <summary>
        /// Configuration file name patterns.
        /// </summary>
        public string GetControlDefinition(string firmwareVersion)
        {
            Lookup(firmwareVersion);
            return "control.xml";
        }

        //************************************************************************
        /// <summary>
        /// Configuration file name patterns.
        /// </summary>
        public string GetRpcCheckDefinition(string firmwareVersion)
        {
            Lookup(firmwareVersion);
            return "RPCCheck.xml";
        }

        //************************************************************************
        /// <summary>
        /// Gets the RFU variant of the firmware version.
        /// </summary>
        public string GetRfuVariant(string firmwareVersion)
        {
            // The Record is found by the full version|subvariant string, and alias Records report
            // the values copied from the panel entry they were made from.
            return Lookup(firmwareVersion).GetRfuVariant();
        }

        //************************************************************************
        /// <summary>
        /// Gets the RFU driver of the firmware version.
        /// </summary>
        public string GetRfuDriver(string firmwareVersion)
        {
            return Lookup(firmwareVersion).GetRfuDriver();
        }

        //************************************************************************
        /// <summary>
        /// Throws an exception or returns a value determining whether the version from
        /// is upgradable or downgradable to the one to.
        /// </summary>
        public bool CheckForUpgrade(string from, string to, Exception wantException)
        {
            // Both arguments must be bare versions accepted by PanelVersion, because a trailing
            // |subvariant fails its format check. Lookup(from) below therefore always matches
            // subvariant C.
            var fromVersion = new PanelVersion(from);
            var toVersion = new PanelVersion(to);

            // Equal or lower targets return false. For example, from ABC_3.0 (3000) to ABC_2.5
            // (2005) returns false without any exception.
            if (fromVersion.Protocol >= toVersion.Protocol)
                return false;

            // Protocol 1000, which is version 1.0, may move to any higher protocol without
            // consulting the migration limit.
            if (fromVersion.Protocol == 1000)
                return true;

            var record = Lookup(from);

            // MinProtocol comes from the panel entry's migration attribute. When the attribute is
            // absent or empty, no lower bound applies.
            if (String.IsNullOrEmpty(record.MinProtocol))
                return true;

            // Example: with migration 2800, a target of 3000 returns true. A target of 2700 falls
            // through to return false, or to throw wantException when one is given.
            if (Int32.Parse(record.MinProtocol) <= toVersion.Protocol)
                return true;

            if (wantException == null)
                return false;

            throw wantException;
        }

        //************************************************************************
        /// <summary>
        /// Verifies if one version corresponds to the other version by the meaning.
        /// </summary>
        private static bool CompareVersions(PanelVersion x, PanelVersion y)
        {
            // x is the pattern taken from a Record and y is the requested version; differing
            // protocols never match.
            if (x.Protocol != y.Protocol)
                return false;

            // Purposes match when they are equal under the invariant culture, or when x is "*" and
            // y's purpose begins with FD.
            bool wildPurpose = "*".Equals(x.Purpose);
            if (!StringComparer.InvariantCulture.Equals(x.Purpose, y.Purpose))
                if (!wildPurpose)
                    return false;
                else if (!"FD".Equals(y.Purpose.Substring(0, 2)))
                    return false;

            // A wildcard purpose, or a pattern with no build, accepts any build in y. Otherwise
            // both builds must be present and equal, so a pattern ABC_2.5.3 matches ABC_2.5.3 but
            // not ABC_2.5.
            return wildPurpose || x.Build == null ||
                    x.Build.GetValueOrDefault() == y.Build.GetValueOrDefault() && x.Build.HasValue == y.Build.HasValue;
        }

        //************************************************************************
        /// <summary>
        /// Loads configuration map.
        /// </summary>
        private static void LoadSupportMap()
        {
            using (var stream = new Config.LoaderStream("Versions.xml"))
            {
                // With whitespace, comments and processing instructions skipped, each LocalName
                // test below sees the next element directly.
                var settings = new XmlReaderSettings();
                settings.IgnoreWhitespace = true;
                settings.IgnoreComments = true;
                settings.IgnoreProcessingInstructions = true;

                using (var reader = XmlReader.Create(stream, settings))
                {
                    reader.MoveToContent();
                    // The file must open with a map element whose children are all converter
                    // elements first, then all model elements. Each loop stops at the first
                    // element with a different name, and ReadEndElement then expects the closing
                    // map tag.
                    reader.ReadStartElement("map");

                    var converters = new Dictionary<string, string>();
                    while ("converter" == reader.LocalName)
                    {
                        var family = reader.GetAttribute("family");
                        var name = reader.ReadElementContentAsString();
                        // A repeated family makes Add throw, and the load is abandoned before
                        // either static map is assigned.
                        converters.Add(family, name);
                    }

                    var firmwareMap = new Dictionary<PanelModel, PanelModelData>();

                    while ("model" == reader.LocalName)
                    {
                        // The name attribute must be a PanelModel name; a repeated model makes
                        // firmwareMap.Add throw.
                        var model = (PanelModel)Enum.Parse(typeof(PanelModel), reader.GetAttribute("name"));
                        reader.ReadStartElement();
                        reader.MoveToContent();

                        // The order is fixed: upgradable elements must come before panel elements
                        // inside a model, and ReadEndElement then expects the closing model tag.
                        ICollection<PanelModel> upgradeList = LoadFirmwareUpgradeList(model, reader);
                        ICollection<Record> versions = LoadFirmwareVersions(reader);
                        firmwareMap.Add(model, new PanelModelData(model, upgradeList, versions));
                        reader.ReadEndElement();
                    }

                    reader.ReadEndElement();
                    // The maps are published only here, after the closing map tag has been read.
                    supportMap = converters;
                    valueMap = firmwareMap;
                }
            }
        }

        //************************************************************************
        /// <summary>
        /// Loads firmware upgrade list map.
        /// </summary>
        private static ICollection<PanelModel> LoadFirmwareUpgradeList(PanelModel model, XmlReader reader)
        {
            var firmwareUpgradeList = new List<PanelModel>();
            // Seeding the list with the model itself means a model with two upgradable children
            // ends up with three entries.
            firmwareUpgradeList.Add(model);

            while ("upgradable" == reader.LocalName)
            {
                reader.ReadStartElement();
                reader.MoveToContent();

                // ReadContentAsString reads the element's text, which Enum.Parse must accept as a
                // PanelModel name.
                firmwareUpgradeList.Add((PanelModel)Enum.Parse(typeof(PanelModel), reader.ReadContentAsString()));
                reader.ReadEndElement();
            }

            return firmwareUpgradeList.AsReadOnly();
        }

        //************************************************************************
        /// <summary>
        /// Loads configuration map.
        /// </summary>
        private static ICollection<Record> LoadFirmwareVersions(XmlReader reader)
        {
            var firmwareArray = new List<Record>();

            while ("panel" == reader.LocalName)
            {
                // The version attribute must contain a bar. The part before it is parsed as a
                // PanelVersion and the part after it becomes the subvariant, so ABC_2.5|F yields
                // protocol 2005 and subvariant F. Without a bar, version[1] throws
                // IndexOutOfRangeException.
                var version = reader.GetAttribute("version").Split('|');

                var protocol = new PanelVersion(version[0]);

                // GetAttribute returns null for an absent attribute, which CheckForUpgrade treats
                // as no migration limit.
                var minProtocol = reader.GetAttribute("migration");

                var rfuVariant = reader.GetAttribute("rfu-variant");

                var rfuDriver = reader.GetAttribute("rfu-driver");

                Record firm;

                // ReadSubtree confines the Record constructor to this panel element. After the
                // subtree reader is disposed, Skip moves the outer reader on to the next sibling.
                using (var subtree = reader.ReadSubtree())
                {
                    subtree.ReadStartElement();
                    subtree.MoveToContent();

                    firm = new Record(protocol, version[1], minProtocol, rfuVariant, rfuDriver, subtree);
                    firmwareArray.Add(firm);

                    subtree.ReadEndElement();

                    // The set is seeded with the record's own string form, so an alias with the
                    // same form, such as FD07_1.0.* for a panel FD07_1.0, is not added a second
                    // time.
                    var variants = new HashSet<string>();
                    {
                        variants.Add(protocol.ToString());

                        foreach (var dP in Aliases)
                            if (dP.Protocol == protocol.Protocol && variants.Add(dP.ToString()))
                                firmwareArray.Add(new Record(dP, version[1], firm));
                    }
                }
                reader.Skip();
            }

            return firmwareArray.AsReadOnly();
        }

        //************************************************************************
        /// <summary>
        /// Generates an array of aliases for each electronically supported (i.e. non-database) firmware version
        /// to be used in configuration files.
        /// </summary>
        private static IEnumerable<PanelVersion> Aliases
        {
            get
            {
                // The only release modifier is -2, so build is always null and every alias ends in
                // _1.0, giving protocol 1000. Numbers 1 to 50 give the purposes FD01 to FD50; for
                // example, 7 yields FD07_1.0.
                return new[] { -2 }.SelectMany(
                        releaseModifier => Enumerable.Range(0, 51), (releaseModifier, number) => new
                        {
                            build = releaseModifier == -2 ? null : (int?)releaseModifier,
                            purpose = number == 0 ? "*" : new StringBuilder().Append("FD").Append(number.ToString().PadLeft(2, '0')).ToString(),
                        }).Select(
                        version => new PanelVersion(new StringBuilder().Append(version.purpose).Append("_1.0").Append(version.build.HasValue ? "." + version.build.Value : string.Empty).ToString()));
            }
        }

        //************************************************************************
        /// <summary>
        /// Loads migration configuration file content.
        /// </summary>
        private static string LoadMigrationMap()
        {
            // The limit is 4096 bytes, measured on the file's byte length before it is decoded.
            const int sizeLimit = 4 * 1024;

            var migrationFile = Path.Combine(Path.GetDirectoryName(typeof(PanelModelData).Assembly.Location), "MigrationItems.xml");
            if (File.Exists(migrationFile))
                try
                {
                    using (var stream = File.Open(migrationFile, FileMode.Open, FileAccess.Read, FileShare.Read))
                        if (stream.Length <= (long)sizeLimit)
                        {
                            // The text is read through a second read-only handle on the same path.
                            // This works because the first handle was opened with FileShare.Read
                            // and only serves the size check.
                            var reader = new StreamReader(migrationFile);
                            try
                            {
                                return reader.ReadToEnd();
                            }
                            finally
                            {
                                reader.Dispose();
                            }
                        }
                }
                catch (Exception)
                {
                    // Falling back to an empty configuration default.
                }

            return string.Empty;
        }

        //************************************************************************
        /// <summary>
        /// Constructs an array of type names used by this process and undeployed panels.
        /// </summary>
        private void ResolveType(IDictionary<string, int> typeMap)
        {
            // Alias Records are in the same list, so they are passed the map as well.
            foreach (var version in this.versions)
                version.ResolveType(typeMap);
        }

        //************************************************************************
        /// <summary>
        /// Searches for the entity declaration.
        /// </summary>
        private Record Lookup(string firmwareVersion)
        {
            // The first part must be a full PanelVersion string. For example, ABC_2.5|F gives
            // protocol 2005 with no build and subvariant F, while ABC_2.5 alone is looked up as
            // subvariant C.
            string[] version = firmwareVersion.Split('|');

            PanelVersion protocol = new PanelVersion(version[0]);

            var subvariant = version.Length >= 2 ? version[1] : "C";

            // The first Record whose pattern accepts the version and whose subvariant matches
            // exactly wins; with none, NotSupportedException is thrown.
            foreach (Record record in this.versions)
                if (CompareVersions(record.GetVersion(), protocol) && StringComparer.Ordinal.Equals(record.Subvariant, subvariant))
                    return record;

            throw new NotSupportedException();
        }

        //************************************************************************
        /// <summary>
        /// Reads the data of the panel from the database.
        /// </summary>
        public static DeviceItemData GetPanelData(IDbCommand dbCommand, int panelId)
        {
            try
            {
                // The selected columns are: 0 caption, 1 model name as text, 2 version text, 3
                // serial number, 4 language mask and 5 flexible flag. The outer joins keep the row
                // even when the device or version data is missing.
                dbCommand.CommandText = @"
                    SELECT i.Caption, CONVERT(nvarchar, i.Model), CONVERT(nvarchar, v.Version),
                        CONVERT(nvarchar, d.SerialNbr), CONVERT(int, d.LanguageMask),
                        CONVERT(int, v.FlexibleFlag)
                        FROM dbo.Items AS i WITH (SNAPSHOT)
                        LEFT OUTER JOIN dbo.DeviceData AS d WITH (SNAPSHOT) ON d.ItemID = i.ItemID
                        LEFT OUTER JOIN dbo.VersionInfo AS v WITH (SNAPSHOT) ON v.ItemID = i.ItemID
                        WHERE i.ItemID = CONVERT(int, @PanelId)";

                {
                    var parameter = dbCommand.CreateParameter();

                    parameter.DbType = DbType.Int32;
                    parameter.ParameterName = "@PanelId";
                    parameter.Value = panelId;

                    dbCommand.Parameters.Add(parameter);
                }

                using (var reader = dbCommand.ExecuteReader())
                {
                    // No Items row for the id gives null rather than an exception.
                    if (!reader.Read())
                        return null;

                    var panel = new DeviceItemData();
                    panel.Id = panelId;
                    // Index is always 1 here, so the DeviceItemData describes a single panel.
                    panel.Index = 1;

                    if (!reader.IsDBNull(0))
                        panel.Caption = reader.GetString(0);

                    if (!reader.IsDBNull(1))
                    {
                        var modelValue = reader.GetString(1);
                        // Enum.IsDefined compares the name case-sensitively; a model name
                        // PanelModel does not define becomes PanelModel.Unknown.
                        panel.Model = Enum.IsDefined(typeof(PanelModel), modelValue) ? (int)Enum.Parse(typeof(PanelModel), modelValue) : (int)PanelModel.Unknown;
                    }
                    if (!reader.IsDBNull(2))
                    {
                        var firmwareValue = reader.GetString(2);
                        var version = new PanelVersion(firmwareValue);
                        // A nonzero flag selects F, otherwise C. For example, version ABC_2.5 with
                        // flag 1 gives ABC_2.5|F, with DBVersion and Protocol both set to 2005. A
                        // version text that PanelVersion rejects throws.
                        panel.FwVersion = PanelModelData.MakeSubvariant(firmwareValue, reader.GetInt32(5) != 0);
                        panel.DBVersion = version.Protocol;
                        panel.Protocol = version.Protocol;
                    }
                    if (!reader.IsDBNull(3))
                        panel.SerialNo = reader.GetString(3);

                    if (!reader.IsDBNull(4))
                        panel.Language = reader.GetInt32(4);

                    return panel;
                }
            }
            finally
            {
                // Parameters are cleared even when reading fails, so the caller's command can be
                // reused without a leftover @PanelId.
                dbCommand.Parameters.Clear();
            }
        }

        /// <summary>
        /// ConditionalAttribute("DEBUG") removes each call, arguments included, from callers
        /// compiled without DEBUG.
        /// </summary>
        [Conditional("DEBUG")]
        private static void Trace(string message)
        {
        }

        /// <summary>
        /// A firmware version entry of a panel model.
        /// </summary>
        private sealed partial class Record
        {
            /// <summary>
            /// Maps type names to indexes with ordinal comparison. Alias Records hold the same
            /// dictionary instance as the Record they were made from.
            /// </summary>
            private readonly IDictionary<string, int> typeIndexes;

            /// <summary>
            /// Initializes a new instance reading the firmware and type indexes from the reader.
            /// </summary>
            internal Record(PanelVersion version, string subvariant, string minProtocol, string rfuVariant, string rfuDriver, XmlReader reader)
            {
                // The panel content must start with a firmware element, followed by zero or more
                // type elements, each with a name attribute and integer content. A repeated type
                // name makes Add throw.
                var firmware = reader.ReadElementContentAsString("firmware", string.Empty);
                var indexes = new Dictionary<string, int>(StringComparer.Ordinal);
                while ("type".Equals(reader.Name, StringComparison.Ordinal))
                {
                    var name = reader.GetAttribute("name");
                    var index = reader.ReadElementContentAsInt("type", string.Empty);
                    indexes.Add(name, index);
                }
                this.SetVersion(version);
                this.Subvariant = subvariant;
                this.MinProtocol = minProtocol;
                this.SetRfuVariant(rfuVariant);
                this.SetRfuDriver(rfuDriver);
                this.Firmware = firmware;
                this.typeIndexes = indexes;
            }

            /// <summary>
            /// Initializes a new alias instance sharing the data of another entry.
            /// </summary>
            internal Record(PanelVersion version, string subvariant, Record other)
            {
                this.SetVersion(version);
                this.Subvariant = subvariant;
                this.MinProtocol = other.MinProtocol;
                this.SetRfuVariant(other.GetRfuVariant());
                this.SetRfuDriver(other.GetRfuDriver());
                this.Firmware = other.Firmware;
                // A reference copy: the alias and its source share one dictionary rather than each
                // holding a copy.
                this.typeIndexes = other.typeIndexes;
            }
        }
    }
}
