/*
 * Loads panel model definitions from Config.xml into two static maps on first use: one maps each
 * model to its data, the other maps each family to an import converter path. It then answers
 * firmware-specific lookups against those maps. LoadData reads the XML with a forward-only reader
 * and builds, for each model, an upgrade list, layered integer properties and a list of
 * PanelVariant entries. It then widens each variant with every firmware version in
 * AllFirmwares.txt that has the same protocol. Instance methods resolve a version|family string
 * through FindConfigSet, then build parsers, type makers or definition file names from the variant
 * it finds. GetPanelData reads one panel row from the database and builds the same version|family
 * string through MakeSubvariant.
 */
using System;
using System.Data;
using System.Diagnostics;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml;
using System.Xml.XPath;
using ZalvaRel;
using ZalvaRel.Configuration;
using ZalvaRel.Extensions;
using UdPluginApi.Utilities;
using ZENBEZA.Config;

namespace ZENBEZA.Utilities
{
    public sealed partial class PanelModelData
    {
        public const String xmlEntityNameSpace = @"BridaFen\ATS\devices";

        /// <summary>
        /// Family that FindConfigSet uses when the firmware string has no |family part.
        /// </summary>
        private readonly String configFamily;
        /// <summary>
        /// Read-only list that starts with this model itself, followed by each UpgradeCapability
        /// entry in file order.
        /// </summary>
        private readonly ICollection<PanelModel> upgradeList;
        /// <summary>
        /// Read-only list in file order: each ModelConfig entry, followed by the variants derived
        /// from it for other known releases of the same protocol. FindConfigSet returns the first
        /// match, so this order decides which entry wins.
        /// </summary>
        private readonly ICollection<PanelVariant> configSets;

        /// <summary>
        /// Set only by LoadData and null until then; GetDataSets triggers the load on first access.
        /// </summary>
        private static IDictionary<PanelModel, PanelModelData> dataSets;
        /// <summary>
        /// Set by LoadData together with dataSets; the keys are the Type attributes of the
        /// ImportConverterHint elements.
        /// </summary>
        private static IDictionary<String, String> importConverters;

        private PanelModel model;

        /// <summary>
        /// Only LoadData creates instances. The collections are stored as given, not copied.
        /// </summary>
        private PanelModelData(PanelModel model, String configFamily, ICollection<PanelModel> upgradeList, ICollection<PanelVariant> configSets)
        {
            SetModel(model);
            this.configFamily = configFamily;
            this.upgradeList = upgradeList;
            this.configSets = configSets;
        }

        /// <summary>
        /// Text of AllFirmwares.txt, read on first use and kept for the life of the process; it is
        /// empty when the file cannot be used.
        /// </summary>
        private static readonly Lazy<String> allFirmwares = new Lazy<String>(GetAllFirmwaresText);

        /// <summary>
        /// Returns the ImportConverterHint text for family. An unknown family throws
        /// NotSupportedException instead of returning null, and the first call may trigger the full
        /// Config.xml load.
        /// </summary>
        public static String GetImportConverter(String family)
        {
            String path;
            if (!GetImportConverters().TryGetValue(family, out path))
            {
                throw new NotSupportedException();
            }
            return path;
        }

        /// <summary>
        /// Maps a numeric type to the name passed as extraClasses to the parser and type-maker
        /// methods. Any type other than 8 or 10 gives null, which is also those methods' default.
        /// </summary>
        public static String GetExtraClassForDgp(Int32 dgpType)
        {
            switch (dgpType)
            {
                case 8: return "FN1";
                case 10: return "FN1_OPZoneFN1";
                default: return null;
            }
        }

        public PanelModel Model
        {
            get { return model; }
        }

        private void SetModel(PanelModel model)
        {
            this.model = model;
        }

        /// <summary>
        /// Built anew on each read from the distinct Release values of all variants, derived ones
        /// included, and sorted with the default string comparer. Each caller gets its own array.
        /// </summary>
        public String[] FirmwareList
        {
            get
            {
                String[] firmwareList = configSets.Select(cs => cs.Release).Distinct().ToArray();
                Array.Sort<String>(firmwareList);
                return firmwareList;
            }
        }

        public ICollection<PanelModel> UpgradeList
        {
            get { return upgradeList; }
        }

        /// <summary>
        /// The first call parses Config.xml. LoadData assigns both maps only at its very end, so a
        /// parse that throws leaves them null and the next call tries again.
        /// </summary>
        private static IDictionary<PanelModel, PanelModelData> GetDataSets()
        {
            if (dataSets == null)
            {
                LoadData();
            }
            return dataSets;
        }

        /// <summary>
        /// Shares LoadData with GetDataSets, so whichever is called first loads both maps.
        /// </summary>
        private static IDictionary<String, String> GetImportConverters()
        {
            if (importConverters == null)
            {
                LoadData();
            }
            return importConverters;
        }

        /// <summary>
        /// Throws KeyNotFoundException for a PanelModel value that Config.xml does not describe.
        /// </summary>
        public static PanelModelData ValueOf(PanelModel model)
        {
            return GetDataSets()[model];
        }

        /// <summary>
        /// The name must match a PanelModel member exactly, because Enum.Parse is called without
        /// ignoreCase; an unknown name throws ArgumentException.
        /// </summary>
        public static PanelModelData ValueOf(String model)
        {
            return GetDataSets()[(PanelModel)Enum.Parse(typeof(PanelModel), model)];
        }

        public static String MakeSubvariant(String firmwareVersion, Boolean intrusion, ZoneScheme zoneScheme, Boolean extendedMode, Boolean osdpSupport)
        {
            StringBuilder builder = new StringBuilder().Append(firmwareVersion).Append('|').Append(intrusion ? 'I' : 'A');
            // Every scheme other than Flexible and Classic1000 is written as C.
            switch (zoneScheme)
            {
                case ZoneScheme.Flexible: builder.Append('F'); break;
                case ZoneScheme.Classic1000: builder.Append('H'); break;
                default: builder.Append('C'); break;
            }
            return builder.Append(extendedMode ? DbVariant.ExtendedMode : String.Empty).Append(osdpSupport ? DbVariant.OsdpSupport : String.Empty).ToString();
        }

        /// <summary>
        /// Scans every variant of every model for the largest protocol, starting from None, so None
        /// comes back when no variant is higher.
        /// </summary>
        public static ProtocolVersion GetHighestDatabaseVersion()
        {
            ProtocolVersion highest = ProtocolVersion.None;
            foreach (PanelModelData pmd in GetDataSets().Values)
            {
                foreach (PanelVariant modelConfig in pmd.configSets)
                {
                    if (highest < modelConfig.ConfigVersion.Protocol)
                    {
                        highest = modelConfig.ConfigVersion.Protocol;
                    }
                }
            }
            return highest;
        }

        /// <summary>
        /// Looks for an exact protocol match against any variant of any model; the first hit ends
        /// the search.
        /// </summary>
        public static Boolean IsDatabaseSupported(ProtocolVersion databaseVersion)
        {
            foreach (KeyValuePair<PanelModel, PanelModelData> pair in GetDataSets())
            {
                foreach (PanelVariant modelConfig in pair.Value.configSets)
                {
                    if (modelConfig.ConfigVersion.Protocol == databaseVersion)
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Each LogEvent that has both a Type and a Class child maps Type's integer to Class's
        /// text. Entries missing either child are skipped, a non-integer Type throws, and a
        /// repeated Type throws ArgumentException from Dictionary.Add.
        /// </summary>
        public static IDictionary<Int32, String> LoadLogEventsClassification()
        {
            Dictionary<Int32, String> result = new Dictionary<Int32, String>();

            using (LoaderStream xmlDataStream = new LoaderStream(@"Config.xml"))
            {
                XPathDocument xmlData = new XPathDocument(xmlDataStream);
                XPathNavigator xpn = xmlData.CreateNavigator();
                XmlNamespaceManager ns = new XmlNamespaceManager(xpn.NameTable);
                ns.AddNamespace("ns", @"BridaFen\ATS\config");

                foreach (XPathNavigator node in xpn.Select("/ns:Config/ns:LogEvent", ns))
                {
                    XPathNavigator event_type = node.SelectSingleNode("ns:Type", ns);
                    XPathNavigator event_class = node.SelectSingleNode("ns:Class", ns);
                    if ((event_type != null) && (event_class != null))
                    {
                        result.Add(event_type.ValueAsInt, event_class.Value);
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Follows the same pattern as LoadLogEventsClassification, keyed by each PanelDefaults
        /// element's integer Type child.
        /// </summary>
        public static IDictionary<Int32, String> LoadPanelDefaultsMapping()
        {
            Dictionary<Int32, String> result = new Dictionary<Int32, String>();

            using (LoaderStream xmlDataStream = new LoaderStream(@"Config.xml"))
            {
                XPathDocument xmlData = new XPathDocument(xmlDataStream);
                XPathNavigator xpn = xmlData.CreateNavigator();
                XmlNamespaceManager ns = new XmlNamespaceManager(xpn.NameTable);
                ns.AddNamespace("ns", @"BridaFen\ATS\config");

                foreach (XPathNavigator node in xpn.Select("/ns:Config/ns:PanelDefaults", ns))
                {
                    XPathNavigator t = node.SelectSingleNode("ns:Type", ns);
                    if (t != null)
                    {
                        // node.Value is the XPath string value of the whole PanelDefaults element:
                        // all its descendant text joined, the Type child's text included.
                        result.Add(t.ValueAsInt, node.Value);
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// FindConfigSet checks the firmware first, so an unknown version throws before the file is
        /// opened. The location callback comes from the matched variant, and the stream is disposed
        /// as soon as the parser constructor returns.
        /// </summary>
        public XmlLocationParser GetLocationDevice(String firmwareVersion)
        {
            PanelVariant cs = FindConfigSet(firmwareVersion);
            using (LoaderStream xmlDataStream = new LoaderStream("MenuTreeData.xml"))
            {
                return new XmlLocationParser(xmlDataStream, "/MenuTreeData/MenuCategory/Tiles/MenuCategoryTile", cs.GetLocationConfigs);
            }
        }

        /// <summary>
        /// Resolves the variant the same way as GetLocationDevice but parses Entities.xml, using
        /// the variant's loader context built with true. GetTypeMaker passes false to the same
        /// call.
        /// </summary>
        public XmlPropertyParser GetPropertyParser(IUdFailureLog failureLog, String firmwareVersion, String extraClasses = null)
        {
            PanelVariant cs = FindConfigSet(firmwareVersion);
            using (LoaderStream xmlDataStream = new LoaderStream("Entities.xml"))
            {
                return new XmlPropertyParser(failureLog, xmlDataStream, cs.GetLoaderContext(true, extraClasses), CultureResources.GetString, "BridaFen\\ATS\\properties");
            }
        }

        /// <summary>
        /// Builds a type maker that is not tied to one firmware. It first totals, across every
        /// variant of every model, how often each location key is referenced. The parser callback
        /// returns that total, or 0 for a key no variant counts. Going through GetDataSets here
        /// forces the Config.xml load before the streams open.
        /// </summary>
        internal static TypeMaker CreateTypeMaker(IUdFailureLog failureLog)
        {
            Dictionary<String, Int32> locRefCount = new Dictionary<String, Int32>(StringComparer.Ordinal);
            foreach (PanelModelData model in GetDataSets().Values)
            {
                model.ReferencesInLocationConfigs(locRefCount);
            }

            using (LoaderStream xmlDataStream = new LoaderStream("MenuTreeData.xml"))
            using (LoaderStream systemTypesStream = new LoaderStream(@"Config.xml"))
            {
                XmlLocationParser xmlLocParser = new XmlLocationParser(xmlDataStream, "/MenuTreeData/MenuCategory/Tiles/MenuCategoryTile", key =>
                {
                    Int32 count;
                    return locRefCount.TryGetValue(key, out count) ? count : 0;
                });
                return new TypeMaker(failureLog, xmlLocParser, new DefaultLoaderContext(null, Int32.MaxValue, false, null), CultureResources.GetString, "BridaFen\\ATS\\config", systemTypesStream);
            }
        }

        /// <summary>
        /// Per-firmware counterpart of CreateTypeMaker: the location callback and loader context
        /// both come from the single variant that firmwareVersion matches.
        /// </summary>
        public TypeMaker GetTypeMaker(IUdFailureLog failureLog, String firmwareVersion, String extraClasses = null)
        {
            PanelVariant cs = FindConfigSet(firmwareVersion);

            using (LoaderStream systemTypesStream = new LoaderStream(@"Config.xml"))
            using (LoaderStream xmlDataStream = new LoaderStream("MenuTreeData.xml"))
            {
                XmlLocationParser xmlLocParser = new XmlLocationParser(xmlDataStream, "/MenuTreeData/MenuCategory/Tiles/MenuCategoryTile", cs.GetLocationConfigs);
                return new TypeMaker(failureLog, xmlLocParser, cs.GetLoaderContext(false, extraClasses), CultureResources.GetString, "BridaFen\\ATS\\config", systemTypesStream);
            }
        }

        /// <summary>
        /// This getter and the definition getters below call FindConfigSet only as a check, which
        /// throws NotSupportedException for an unsupported firmware. Each then returns a fixed file
        /// name that does not depend on the match.
        /// </summary>
        public String GetMenuTreeDefinition(String firmwareVersion)
        {
            FindConfigSet(firmwareVersion);
            return "MenuTreeData.xml";
        }

        public String GetEntitiesDefinition(String firmwareVersion)
        {
            FindConfigSet(firmwareVersion);
            return "Entities.xml";
        }

        /// <summary>
        /// The returned context is built with true, as in GetPropertyParser.
        /// </summary>
        public ILoaderContext GetLoaderContext(String firmwareVersion, String extraClasses = null)
        {
            FindConfigSet(firmwareVersion);
            return FindConfigSet(firmwareVersion).GetLoaderContext(true, extraClasses);
        }

        public String GetSynchronizationDefinition(String firmwareVersion)
        {
            FindConfigSet(firmwareVersion);
            return "Synchronization.xml";
        }

        public String GetUsersDefinition(String firmwareVersion)
        {
            FindConfigSet(firmwareVersion);
            return "Users.xml";
        }

        public String GetAccessDefinition(String firmwareVersion)
        {
            FindConfigSet(firmwareVersion);
            return "Access.xml";
        }

        public String GetNotificationsDefinition(String firmwareVersion)
        {
            FindConfigSet(firmwareVersion);
            return "Notifications.xml";
        }

        public String GetControlDefinition(String firmwareVersion)
        {
            FindConfigSet(firmwareVersion);
            return "Control.xml";
        }

        public String GetControlDefinitionForEUDC(String firmwareVersion)
        {
            FindConfigSet(firmwareVersion);
            return "ControlForEUDC.xml";
        }

        public String GetCDCControlDefinition(String firmwareVersion)
        {
            FindConfigSet(firmwareVersion);
            return "ControlForEUDC.xml";
        }

        public String GetRpcCheckDefinition(String firmwareVersion)
        {
            FindConfigSet(firmwareVersion);
            return "RpcCheck.xml";
        }

        /// <summary>
        /// Decides whether version from may move to version to. A move to the same or an older
        /// protocol is refused, and anything from V1_0 is allowed. Otherwise the variant for from
        /// decides through LimitedTo: None, or a limit at or below the target, allows the move. A
        /// higher limit refuses it, returning false or throwing wantException when one is given.
        /// For example, a variant limited to 2005 lets 2003 go to 2006 but not to 2004.
        /// </summary>
        public Boolean CheckForUpgrade(String from, String to, Exception wantException)
        {
            PanelVersion pvFrom = new PanelVersion(from);
            PanelVersion pvTo = new PanelVersion(to);
            if (pvFrom.Protocol >= pvTo.Protocol)
            {
                return false;
            }
            else if (pvFrom.Protocol == ProtocolVersion.V1_0)
            {
                return true;
            }
            else
            {
                PanelVariant cs = FindConfigSet(from);
                if (cs.LimitedTo == ProtocolVersion.None)
                {
                    return true;
                }
                else if (cs.LimitedTo <= pvTo.Protocol)
                {
                    return true;
                }
                else if (wantException == null)
                {
                    return false;
                }
                else
                {
                    throw wantException;
                }
            }
        }

        /// <summary>
        /// With force, the protocol is read straight from the string and no variant needs to exist.
        /// Without it, the string must resolve through FindConfigSet, and the protocol comes from
        /// the matched variant.
        /// </summary>
        public ProtocolVersion GetProtocolVersion(String firmwareVersion, Boolean force)
        {
            if (!force)
            {
                return FindConfigSet(firmwareVersion).ConfigVersion.Protocol;
            }
            else 
            {
                return new PanelVersion(firmwareVersion).Protocol;
            }
        }

        /// <summary>
        /// x is the variant's version and y the requested one. Protocols must be equal, and
        /// purposes must be equal too, except that a variant purpose of SV accepts any requested
        /// purpose starting with SV. A service variant then matches any build; otherwise builds
        /// must be equal unless the variant has no Build, and the _DBG flag is never compared. For
        /// example, RTM_2.5.10 matches RTM_2.5.10 but not RTM_2.5.11 or RPIM_2.5.10.
        /// </summary>
        private static Boolean SimilarFirmwares(PanelVersion x, PanelVersion y)
        {
            if (x.Protocol != y.Protocol)
            {
                return false;
            }
            else
            {
                Boolean forService = "SV".Equals(x.Purpose);

                if (!StringComparer.InvariantCulture.Equals(x.Purpose, y.Purpose))
                {
                    if (!forService)
                    {
                        return false;
                    }
                    else if (!"SV".Equals(y.Purpose.Substring(0, 2)))
                    {
                        return false;
                    }
                }

                return forService || ((x.Build == null) || (x.Build == y.Build));
            }
        }

        /// <summary>
        /// After the PanelModelDataList start tag, expects ImportConverterHint elements, an
        /// optional Properties block of family defaults, then PanelModelData elements. Each
        /// PanelModelData holds UpgradeCapability elements, an optional Properties block and
        /// ModelConfig elements, in that order. Each loop stops at the first element with a
        /// different name, and both static maps are assigned only after the whole file is read.
        /// </summary>
        private static void LoadData()
        {
            using (LoaderStream xmlDataStream = new LoaderStream(@"Config.xml"))
            {
                // Whitespace, comments and processing instructions are dropped so that the
                // LocalName checks in the loops see only elements.
                XmlReaderSettings settings = new XmlReaderSettings();
                settings.IgnoreWhitespace = true;
                settings.IgnoreComments = true;
                settings.IgnoreProcessingInstructions = true;

                using (XmlReader xmlData = XmlReader.Create(xmlDataStream, settings))
                {
                    xmlData.MoveToContent();
                    xmlData.ReadStartElement("PanelModelDataList");

                    Dictionary<String, String> importConverterData = new Dictionary<String, String>();

                    while (@"ImportConverterHint".Equals(xmlData.LocalName))
                    {
                        String key = xmlData.GetAttribute("Type");
                        // ReadElementContentAsString moves the reader past the element, which is
                        // what advances this loop.
                        String value = xmlData.ReadElementContentAsString();

                        importConverterData.Add(key, value);
                    }

                    // Family-wide defaults; the parent is null, so they contain only what this
                    // block lists.
                    IDictionary<String, Int32> familyDefaults = ReadProperties(xmlData, null);

                    Dictionary<PanelModel, PanelModelData> panelModelDataSetMap = new Dictionary<PanelModel, PanelModelData>();

                    while (@"PanelModelData".Equals(xmlData.LocalName))
                    {
                        // Model must name a PanelModel member; a model that appears twice throws
                        // at the Add below.
                        PanelModel model = (PanelModel)Enum.Parse(typeof(PanelModel), xmlData.GetAttribute("Model"));
                        String configFamily = xmlData.GetAttribute("ConfigFamily");

                        // Steps inside PanelModelData to its first child element.
                        xmlData.ReadStartElement();
                        xmlData.MoveToContent();

                        ICollection<PanelModel> upgradeList = ReadUpgradeList(model, xmlData);
                        // The model's own Properties, with family defaults filling missing keys;
                        // each variant later layers its own Property elements over these.
                        IDictionary<String, Int32> modelDefaults = ReadProperties(xmlData, familyDefaults);
                        ICollection<PanelVariant> configSets = ReadConfigurationMap(xmlData, modelDefaults);

                        panelModelDataSetMap.Add(model, new PanelModelData(model, configFamily, upgradeList, configSets));

                        xmlData.ReadEndElement();
                    }

                    xmlData.ReadEndElement();

                    importConverters = importConverterData;
                    dataSets = panelModelDataSetMap;
                }
            }
        }

        /// <summary>
        /// When the reader is on a Properties element, reads its Property children into a map,
        /// where a repeated key throws, and then skips past the element. Keys of parentValues that
        /// the block does not define are added afterwards, so nearer levels override farther ones.
        /// Without a Properties element, the result holds parentValues' entries, or is empty when
        /// that is null.
        /// </summary>
        private static IDictionary<String, Int32> ReadProperties(XmlReader xmlData, IDictionary<String, Int32> parentValues)
        {
            Dictionary<String, Int32> result = new Dictionary<String, Int32>();

            if (@"Properties".Equals(xmlData.LocalName))
            {
                using (XmlReader defaultList = xmlData.ReadSubtree())
                {
                    defaultList.ReadStartElement();
                    defaultList.MoveToContent();
                    while (@"Property".Equals(xmlData.Name, StringComparison.Ordinal))
                    {
                        String id = xmlData.GetAttribute("Key");
                        Int32 value = xmlData.ReadElementContentAsInt(@"Property", String.Empty);
                        result.Add(id, value);
                    }
                }
                // Moves the outer reader past the Properties element, so the caller's next name
                // check sees the following sibling.
                xmlData.Skip();
            }

            if (parentValues != null)
            {
                foreach (KeyValuePair<String, Int32> item in parentValues)
                {
                    if (!result.ContainsKey(item.Key))
                    {
                        result.Add(item.Key, item.Value);
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// The model itself is always the first entry, so every model counts as upgradable to
        /// itself. Each UpgradeCapability element's text must name a PanelModel member.
        /// </summary>
        private static ICollection<PanelModel> ReadUpgradeList(PanelModel model, XmlReader xmlData)
        {
            List<PanelModel> upgradeList = new List<PanelModel>();
            upgradeList.Add(model);
            while (@"UpgradeCapability".Equals(xmlData.LocalName))
            {
                xmlData.ReadStartElement();
                xmlData.MoveToContent();
                upgradeList.Add((PanelModel)Enum.Parse(typeof(PanelModel), xmlData.ReadContentAsString()));
                xmlData.ReadEndElement();
            }
            return upgradeList.AsReadOnly();
        }

        /// <summary>
        /// Each ModelConfig's Version attribute has the form version|family, so it must contain a
        /// bar or versions[1] is out of range. ExportConverterKey goes to PanelVariant as the
        /// optional protocol limit.
        /// </summary>
        private static ICollection<PanelVariant> ReadConfigurationMap(XmlReader xmlData, IDictionary<String, Int32> defaultValues)
        {
            List<PanelVariant> configSets = new List<PanelVariant>();
            while (@"ModelConfig".Equals(xmlData.LocalName))
            {
                String[] versions = xmlData.GetAttribute("Version").Split(new Char[] { '|' });
                PanelVersion configVersion = new PanelVersion(versions[0]);
                String convRefName = xmlData.GetAttribute("ExportConverterKey");

                using (XmlReader config = xmlData.ReadSubtree())
                {
                    config.ReadStartElement();
                    config.MoveToContent();

                    // The variant reads the Locations and Property children from the subtree
                    // reader; ReadEndElement then expects the ModelConfig end tag.
                    PanelVariant cs = new PanelVariant(configVersion, versions[1], convRefName, config, defaultValues);
                    configSets.Add(cs);

                    config.ReadEndElement();

                    // add all child/compatible firmware releases
                    HashSet<String> alreadyTestedVersions = new HashSet<String>();
                    // Seeding the set with the base version stops a listed firmware equal to it
                    // from being added twice. The set is made anew for each ModelConfig, so
                    // another ModelConfig with the same protocol gets its own derived entries.
                    alreadyTestedVersions.Add(configVersion.ToString());
                    foreach (PanelVersion newVersion in EnumerateKnownFirmwareVersions())
                    {
                        if (newVersion.Protocol == configVersion.Protocol)
                        {
                            if (alreadyTestedVersions.Add(newVersion.ToString()))
                            {
                                // Derived variants share the base's family, limit, locations text
                                // and property map.
                                configSets.Add(new PanelVariant(newVersion, versions[1], cs));
                            }
                        }
                    }
                }
                // Moves the outer reader past this ModelConfig element.
                xmlData.Skip();
            }
            return configSets.AsReadOnly();
        }

        /// <summary>
        /// Splits the firmware text on whitespace and yields each token that PanelVersion accepts,
        /// silently dropping the rest. Empty text yields nothing, so no variants are derived.
        /// </summary>
        private static IEnumerable<PanelVersion> EnumerateKnownFirmwareVersions()
        {
            String[] releases = allFirmwares.Value.Split(new Char[] { ' ', '\n', '\r', '\t', '\v' });
            for (Int32 i = 0; i < releases.Length; i++)
            {
                String version = releases[i].Trim();
                if (!String.IsNullOrEmpty(version))
                {
                    PanelVersion panelVersion = null;
                    try
                    {
                        panelVersion = new PanelVersion(version);
                    }
                    catch (Exception) { }

                    if (panelVersion != null)
                    {
                        yield return panelVersion;
                    }
                }
            }
        }

        /// <summary>
        /// Looks for Data\devices\AllFirmwares.txt beside the assembly. Returns empty text when the
        /// file is missing, larger than 4096 bytes, or fails to read; allFirmwares caches the
        /// result.
        /// </summary>
        private static String GetAllFirmwaresText()
        {
            String firmwareFile = Path.Combine(Path.GetDirectoryName(typeof(PanelModelData).Assembly.Location), "Data\\devices\\AllFirmwares.txt");
            if (File.Exists(firmwareFile))
            {
                try
                {
                    using (FileStream fs = File.Open(firmwareFile, FileMode.Open, FileAccess.Read, FileShare.Read))
                    {
                        if (fs.Length <= (4 * 1024))
                        {
                            using (StreamReader sr = new StreamReader(firmwareFile))
                            {
                                return sr.ReadToEnd();
                            }
                        }
                    }
                }
                catch (Exception) { }
            }
            return String.Empty;
        }

        /// <summary>
        /// Adds this model's location reference counts into counter through each variant;
        /// CreateTypeMaker calls this for every model into one shared dictionary.
        /// </summary>
        private void ReferencesInLocationConfigs(IDictionary<String, Int32> counter)
        {
            foreach (PanelVariant cs in configSets)
            {
                cs.FillGetLocationRefCount(counter);
            }
        }

        /// <summary>
        /// The part before the bar is parsed as a PanelVersion, and an invalid one throws there,
        /// before the search. The part after the bar, if present, is the family; otherwise this
        /// model's configFamily is used. The first variant with a similar version and an ordinally
        /// equal family wins, and no match throws NotSupportedException.
        /// </summary>
        private PanelVariant FindConfigSet(String firmwareVersion)
        {
            String[] versionProperties = firmwareVersion.Split(new Char[] { '|' });
            PanelVersion targetVersion = new PanelVersion(versionProperties[0]);
            String targetFamily = (versionProperties.Length >= 2) ? versionProperties[1] : configFamily;
            foreach (PanelVariant cs in configSets)
            {
                if (SimilarFirmwares(cs.ConfigVersion, targetVersion) && StringComparer.Ordinal.Equals(cs.ConfigFamily, targetFamily))
                {
                    return cs;
                }
            }
            throw new NotSupportedException();
        }

        /// <summary>
        /// Reads the panel's region row, joined with its Panel row, into DeviceItemData, and
        /// returns null when the id has no row. Parameters are cleared before use and again in
        /// finally, so the shared command carries nothing over. Columns are read by position in
        /// SELECT order, from 0 (panelName) to 8 (regionIndex).
        /// </summary>
        public static DeviceItemData GetPanelData(IDbCommand dbCommand, Int32 panelId)
        {
            try
            {
                dbCommand.Parameters.Clear();
                dbCommand.CommandText = "SELECT [t0].[panelName], [t1].[panelModel], [t1].[panelFwVersion], [t1].[panelSerialNumber], [t1].[panelLanguage], [t1].[panelZoneScheme], [t1].[panelWithXtdMode], [t1].[panelWithOsdpSupport], [t0].[regionIndex] FROM [Region.Panel] AS [t0] LEFT JOIN [Panel] AS [t1] ON ([t0].[regionId] = [t1].[panelId]) WHERE [t0].[regionId] = @panelId";
                dbCommand.AddParameter(DbGateTable.DB_FIELD_ID, DbType.Int32).Value = panelId;

                using (IDataReader reader = dbCommand.ExecuteReader())
                {
                    if (!reader.Read())
                    {
                        return null;
                    }
                    else
                    {
                        DeviceItemData data = new DeviceItemData();

                        data.Id = panelId;
                        // A null regionIndex becomes 0.
                        data.Index = (!reader.IsDBNull(8)) ? reader.GetInt32(8) : 0;

                        if (!reader.IsDBNull(0))
                        {
                            data.Caption = reader.GetString(0);
                        }

                        if (!reader.IsDBNull(1))
                        {
                            String modelName = reader.GetString(1);
                            // A model name that is not a PanelModel member is stored as 0 instead
                            // of throwing.
                            data.Model = Enum.IsDefined(typeof(PanelModel), modelName) ? (Int32)Enum.Parse(typeof(PanelModel), modelName) : 0;
                        }

                        if (!reader.IsDBNull(2))
                        {
                            String fwVersion = reader.GetString(2);
                            PanelVersion pv = new PanelVersion(fwVersion);
                            // Reads column 1 again; a null column counts as an empty model name.
                            Boolean mock = (!reader.IsDBNull(1) ? reader.GetString(1) : String.Empty).StartsWith("ATS3");
                            // Zone scheme, extended mode and OSDP are read only when a firmware
                            // version is present; a non-zero value means on.
                            ZoneScheme zoneScheme = (ZoneScheme)reader.GetInt32(5);
                            // FwVersion becomes the version|family string that FindConfigSet
                            // accepts, e.g. RTM_2.5.10|IF for an ATS3 model with flexible zones
                            // and both flags off.
                            data.FwVersion = MakeSubvariant(fwVersion, mock, zoneScheme, reader.GetInt32(6) != 0, reader.GetInt32(7) != 0);
                            // Both fields take the protocol number parsed from the raw version,
                            // e.g. 2005 for 2.5.
                            data.DBVersion = (Int32)pv.Protocol;
                            data.Protocol = (Int32)pv.Protocol;
                        }

                        if (!reader.IsDBNull(3))
                        {
                            data.SerialNo = reader.GetString(3);
                        }

                        if (!reader.IsDBNull(4))
                        {
                            data.Language = reader.GetInt32(4);
                        }

                        return data;
                    }
                }
            }
            finally 
            { 
                dbCommand.Parameters.Clear();
            }
        }

        [Conditional("DEBUG")]
        private static void DebugSink(String text)
        {
        }

        private sealed partial class PanelVariant
        {
            /// <summary>
            /// Property map after defaults and derived counts are applied; variants built from this
            /// one share it by reference.
            /// </summary>
            private readonly IDictionary<String, Int32> properties;
            private readonly PanelVersion configVersion;
            private readonly String configFamily;
            /// <summary>
            /// Protocol taken from ExportConverterKey, or None when the key is empty;
            /// CheckForUpgrade reads it through LimitedTo.
            /// </summary>
            private readonly ProtocolVersion limitedTo;
            /// <summary>
            /// Set from the Locations element text in the reading constructor.
            /// </summary>
            private readonly String converterReference;

            /// <summary>
            /// Reads, from a reader positioned at the first child of ModelConfig, a required
            /// Locations element and then Property elements; defaults fill any keys the variant
            /// does not list.
            /// </summary>
            internal PanelVariant(PanelVersion configVersion, String configFamily, String converterReference, XmlReader x, IDictionary<String, Int32> defaultValues)
            {
                Dictionary<String, Int32> propertyMap;

                String locationDefinition = x.ReadElementContentAsString("Locations", String.Empty);

                propertyMap = new Dictionary<String, Int32>(StringComparer.Ordinal);
                while (@"Property".Equals(x.Name, StringComparison.Ordinal))
                {
                    String name = x.GetAttribute("Key");
                    Int32 value = x.ReadElementContentAsInt("Property", String.Empty);
                    propertyMap.Add(name, value);
                }

                if (defaultValues != null)
                {
                    foreach (KeyValuePair<String, Int32> item in defaultValues)
                    {
                        if (!propertyMap.ContainsKey(item.Key))
                        {
                            propertyMap.Add(item.Key, item.Value);
                        }
                    }
                }

                Int32 keyCount;
                Boolean hasKeyCount = propertyMap.TryGetValue("KeyCount", out keyCount);

                Int32 fiberModuleCount;
                Boolean hasFiberModuleCount = propertyMap.TryGetValue("FiberModuleCount", out fiberModuleCount);

                // PowerModuleCount is added only when both KeyCount and FiberModuleCount are
                // known. It is KeyCount plus 32 when KeyCount is positive, else FiberModuleCount:
                // KeyCount 4 gives 36, while KeyCount 0 with FiberModuleCount 3 gives 3. A
                // PowerModuleCount already in the map makes Add throw.
                if (hasKeyCount && hasFiberModuleCount)
                {
                    propertyMap.Add("PowerModuleCount", (keyCount > 0) ? keyCount + 32 : fiberModuleCount);
                }

                Int32 lcdCount;
                // LcdCount is always added as 16 plus 32 per LCD module, but never below 48: no
                // modules or 1 module give 48, and 2 give 80. An LcdCount already in the map makes
                // Add throw.
                propertyMap.Add("LcdCount", Math.Max(48, 16 + 32 * (propertyMap.TryGetValue("LcdModuleCount", out lcdCount) ? lcdCount : 0)));

                this.configVersion = configVersion;
                this.configFamily = configFamily;

                // A non-empty key must be a positive integer that is a defined ProtocolVersion
                // value; anything else throws ArgumentException.
                if (!String.IsNullOrEmpty(converterReference))
                {
                    Int32 configOption;
                    if (!Int32.TryParse(converterReference, out configOption) || (configOption <= 0) || !Enum.IsDefined(typeof(ProtocolVersion), configOption))
                    {
                        throw new ArgumentException(@"invalid srv config token");
                    }
                    this.limitedTo = (ProtocolVersion)configOption;
                }
                else
                {
                    this.limitedTo = ProtocolVersion.None;
                }

                this.converterReference = locationDefinition;
                this.properties = propertyMap;
            }

            /// <summary>
            /// Builds a variant for a derived firmware release: new version and family, with
            /// everything else taken from template and the property map shared, not copied.
            /// </summary>
            internal PanelVariant(PanelVersion configVersion, String configFamily, PanelVariant template)
            {
                this.configVersion = configVersion;
                this.configFamily = configFamily;
                this.limitedTo = template.limitedTo;
                this.converterReference = template.converterReference;
                this.properties = template.properties;
            }
        }

    }
}
