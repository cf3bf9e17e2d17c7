/*
 * Loads a table of per-model configuration once per process from a master XML source, then answers
 * lookups by panel model and firmware version string. The first access to the table parses each
 * model element into an instance that holds its upgrade targets and an ordered list of firmware
 * definitions. That list is extended with alias definitions for versions named in a data file
 * beside the assembly. Instance methods turn a version string into a PanelVersion, pick the first
 * definition that matches it, and return that definition's XML text or build parsers and type
 * makers from it. Static helpers scan all models for database versions, merge device status
 * indices into one type maker, read the log event classification and query one panel row from a
 * database.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Threading;
using System.Xml;
using System.Xml.Schema;
using System.Xml.XPath;



using IXRIREL.Config;
using UdPluginApi.Utilities;
using ZalvaRel;
using ZalvaRel.Configuration;

namespace IXRIREL.Utilities
{
    /// <summary>
    /// Panel model–specific configuration data.
    /// </summary>
    public sealed partial class PanelModelData
    {
        /// <summary>
        /// The namespace
        /// </summary>
        public const string xmlEntityNameSpace = @"BridaFen\ATS\devices";

        #region Data initialization

        #region Members

        /// <summary>
        /// Upgrade targets.
        /// </summary>
        private readonly ICollection<PanelModel> upgradeSource;

        /// <summary>
        /// Version definitions.
        /// </summary>
        private readonly ICollection<FirmwareDefinition> definitionSources;

        /// <summary>
        /// The main panel model data.
        /// </summary>
        private static IDictionary<PanelModel, PanelModelData> __modelDataSource;  // do not use directly

        /// <summary>
        /// The main panel model data file contents.
        /// </summary>
        private static String __modelDataFileContents;  // do not use directly

        /// <summary>
        /// What model is this?
        /// </summary>
        private PanelModel model;

        #endregion

        #region Constructors and methods

        /// <summary>
        /// Initializes a new instance of the PanelModelData class.
        /// </summary>
        /// <param name="model">The panel model.</param>
        /// <param name="upgradeSource">Upgrade sources.</param>
        /// <param name="definitionSource">Configuration definitions</param>
        private PanelModelData(PanelModel model, ICollection<PanelModel> upgradeSource, ICollection<FirmwareDefinition> definitionSource)
        {
            // Only __GetModelData creates instances, one per model element, and both collections
            // arrive already wrapped read-only.
            this.Model = model;
            this.upgradeSource = upgradeSource;
            this.definitionSources = definitionSource;
        }

        #endregion

        #endregion

        #region Public static properties and properties

        /// <summary>
        /// Gets the model.
        /// </summary>
        /// <value>The model.</value>
        public PanelModel Model
        {
            get { return this.model; }
            private set { this.model = value; }
        }

        /// <summary>
        /// Gets the firmwares.
        /// </summary>
        /// <value>The firmware list.</value>
        public string[] FirmwareList
        {
            get
            {
                // Builds a new array on every read from all definitions of this model, including
                // the aliases added by __ReadVersionDefinitions.
                String[] data = new String[this.definitionSources.Count];

                var i = 0;

                foreach (FirmwareDefinition d in this.definitionSources)
                {
                    data[i++] = d.PanelVersion.ToString();
                }

                // Array.Sort compares the version strings as text, not as numbers, so "p-10-1-0-0"
                // sorts before "p-9-1-0-0".
                System.Array.Sort(data);

                return data;
            }
        }

        /// <summary>
        /// Gets a collection of panel models to which this panel model can be upgraded.
        /// </summary>
        /// <value>A collection of panel models.</value>
        public ICollection<PanelModel> UpgradeList
        {
            // The first element is always this model itself, followed by the transition targets in
            // document order.
            get { return this.upgradeSource; }
        }

        /// <summary>
        /// Gets the main panel model data file contents.
        /// </summary>
        /// <value>The panel model data file as XML text.</value>
        private static String ModelDataContents
        {
            get
            {
                // Lazy, lock-free initialization of a value that is never replaced once stored.
                // Concurrent first callers may each read the file, but CompareExchange stores only
                // the first result and every caller returns that same string.
                String data = PanelModelData.__modelDataFileContents;

                if (data == null)
                {
                    // Can run more than once when threads race, and its result is dropped unless
                    // this thread publishes first.
                    data = PanelModelData.GetModelDataContents();

                    if (Interlocked.CompareExchange(ref PanelModelData.__modelDataFileContents, data, null) != null)
                    {
                        data = PanelModelData.__modelDataFileContents;
                    }
                }

                return data;
            }
        }

        /// <summary>
        /// Gets the panel model data.
        /// </summary>
        /// <value>The panel model data.</value>
        private static IDictionary<PanelModel, PanelModelData> ModelData
        {
            get
            {
                // Uses the same publication pattern as ModelDataContents. If __GetModelData
                // throws, nothing is stored, so the next access parses the master again.
                IDictionary<PanelModel, PanelModelData> data = PanelModelData.__modelDataSource;

                if (data == null)
                {
                    // Parsing the master also reads ModelDataContents through
                    // GetAvailableFirmwareVersions, so the data file is loaded here at the latest.
                    data = PanelModelData.__GetModelData();

                    if (Interlocked.CompareExchange(ref PanelModelData.__modelDataSource, data, null) != null)
                    {
                        data = PanelModelData.__modelDataSource;
                    }
                }

                return data;
            }
        }

        #region Static Methods

        /// <summary>
        /// Gets the panel model–specific data for a given panel model.
        /// </summary>
        /// <param name="model">A panel model.</param>
        /// <returns>The panel model data.</returns>
        public static PanelModelData ValueOf(PanelModel model)
        {
            // Throws KeyNotFoundException when the master has no model element for this value.
            return PanelModelData.ModelData[model];
        }

        /// <summary>
        /// Gets the panel model–specific data for a given panel model.
        /// </summary>
        /// <param name="model">The Model.</param>
        /// <returns>The panel model data for the model</returns>
        public static PanelModelData ValueOf(string model)
        {
            // Enum.Parse is case-sensitive and also accepts a numeric string. An unknown name
            // throws ArgumentException before the lookup, and a defined name with no model element
            // throws KeyNotFoundException.
            return PanelModelData.ModelData[(PanelModel)Enum.Parse(typeof(PanelModel), model)];
        }

        /// <summary>
        /// Gets the highest database version.
        /// </summary>
        /// <returns>The highest database version, or <see cref="int.MinValue"/> when no firmware defines one.</returns>
        public static int GetHighestDatabaseVersion()
        {
            // Starts at int.MinValue so that any real database number replaces it, and that value
            // comes back unchanged when no definition has a database number.
            int ver = int.MinValue;

            foreach (var data in PanelModelData.ModelData)
            {
                foreach (FirmwareDefinition def in data.Value.definitionSources)
                {
                    // The lifted comparison is false for a null Database (a '*' field), so
                    // wildcard entries are skipped. For definitions with databases 7 and 12 the
                    // result is 12.
                    if (ver < def.PanelVersion.Database)
                        ver = def.PanelVersion.Database.Value;
                }
            }

            return ver;

        }

        /// <summary>
        /// Determines whether the given database version is in use.
        /// </summary>
        /// <returns>true when at least one model has a firmware that uses the given database version, false otherwise</returns>
        public static bool IsDatabaseSupported(int databaseVersion)
        {
            foreach (KeyValuePair<PanelModel, PanelModelData> data in PanelModelData.ModelData)
            {
                foreach (FirmwareDefinition def in data.Value.definitionSources)
                {
                    // Lifted equality with a null Database is false, so a wildcard database field
                    // never counts as supporting any number.
                    if (def.PanelVersion.Database == databaseVersion) return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Loads the log events classification databases.
        /// </summary>
        /// <returns>Dictionary with loaded log events</returns>
        public static IDictionary<int,string> LoadLogEventsClassification()
        {
            Dictionary<int, String> log = new Dictionary<int, String>();

            // Each node matching Glob.LecItemXPath gives an integer key from its record group node
            // and a caption. Items that lack either node are left out.
            using (LoaderStream sourceStream = new LoaderStream(Glob.LogEventsClassification))
            {
                XPathDocument document = new XPathDocument(sourceStream);

                XPathNavigator navigator = document.CreateNavigator();

                XmlNamespaceManager manager = new XmlNamespaceManager(navigator.NameTable);

                // Binds the prefix used by the Glob XPath expressions that are evaluated with this
                // manager.
                manager.AddNamespace(@"ge", @"BridaFen\ATS");

                foreach (XPathNavigator itemNode in navigator.Select(Glob.LecItemXPath, manager))
                {
                    XPathNavigator groupNode = itemNode.SelectSingleNode(Glob.LecRecordGroupXPath, manager);

                    XPathNavigator captionNode = itemNode.SelectSingleNode(Glob.LecCaptionXPath, manager);

                    if (groupNode != null && captionNode != null)
                    {
                        try
                        {
                            // ValueAsInt throws FormatException for a non-integer group, and the
                            // catch also swallows that, so such items are dropped. When a key
                            // repeats, the first caption stays.
                            log.Add(groupNode.ValueAsInt, captionNode.Value);
                        }
                        catch (Exception)
                        {
                            //ignore duplicate ids in the classification
                        }
                    }
                }
            }

            return log;
        }

        #endregion

        #region Public methods

        /// <summary>
        /// Gets the location parser appropriate for a series of device locations.
        /// </summary>
        /// <param name="firmwareVersion">The firmware version.</param>
        /// <returns>
        /// A new instance of the <see cref="XmlLocationParser"/> class specific to the panel model and firmware.
        /// </returns>
        /// <exception cref="NotSupportedException">the configuration does not match any panel configuration group.</exception>
        /// <remarks>
        /// The firmware version is used to get the firmware–specific location definitions.
        /// </remarks>
        /// <seealso cref="XmlLocationParser"/>
        public XmlLocationParser GetLocationDevice(string firmwareVersion)
        {
            // Throws from the PanelVersion constructor for a null or badly formed version, and
            // NotSupportedException when no definition matches.
            FirmwareDefinition versionDefinition = FindDefinition(firmwareVersion);

            using (LoaderStream sourceStream = new LoaderStream(versionDefinition.GetLocationDevice))
            {
                // The stream is disposed as soon as this returns, so the parser keeps only what
                // its constructor reads.
                return new XmlLocationParser(sourceStream, xmlEntityNameSpace, versionDefinition.VirtualDeviceStatusIndex);
            }
        }

        /// <summary>
        /// Gets the configuration property text parser appropriate for a panel model and firmware version.
        /// </summary>
        /// <param name="failureLog">The failure log.</param>
        /// <param name="firmwareVersion">The panel model firmware version.</param>
        /// <returns>
        /// A new instance of the <see cref="XmlPropertyParser"/> class specific to the panel model and firmware.
        /// </returns>
        /// <exception cref="NotSupportedException">the configuration does not match any panel configuration group.</exception>
        public XmlPropertyParser GetPropertyParser(IUdFailureLog failureLog, string firmwareVersion)
        {
            FirmwareDefinition versionDefinition = FindDefinition(firmwareVersion);

            // The loader context here is built with true, as in GetLoaderContext, while
            // GetTypeMaker passes false.
            using (LoaderStream sourceStream = new LoaderStream(versionDefinition.GetEntity))
            {
                return new XmlPropertyParser(failureLog, sourceStream,
                                            versionDefinition.GetLoaderContext(true),
                                            CultureResources.GetString, xmlEntityNameSpace);
            }
        }

        /// <summary>
        /// Gets a type maker for any panel model and firmware version.
        /// </summary>
        /// <param name="failureLog">The failure log.</param>
        /// <returns>The type maker.</returns>
        /// <seealso cref="GetTypeMaker(IUdFailureLog,string)"/>
        public static TypeMaker GetFullTypeMaker(IUdFailureLog failureLog)
        {
            #region Virtual Device Status Index
            // Ordinal, case-sensitive keys. Every definition of every model, aliases included,
            // writes into this one dictionary through FetchVersionDefinition, in the enumeration
            // order of the model table.
            Dictionary<string, int> dic = new Dictionary<string, int>(StringComparer.Ordinal);

            foreach (PanelModelData data in PanelModelData.ModelData.Values)
            {
                data.FetchVersionDefinition(dic);
            }

            // The lambda captures the merged dictionary and maps any name absent from it to -1
            // instead of throwing.
            Func<String, int> indexGetter = (String x) => dic.ContainsKey(x) ? dic[x] : -1;

            #endregion

            // Built from the master location and enum sources rather than from one firmware
            // definition. Both streams are disposed right after the TypeMaker constructor returns.
            using (LoaderStream locationSourceStream = new LoaderStream(Glob.GetDeviceLocationMaster))
            using (LoaderStream enumSourceStream = new LoaderStream(Glob.GetEnumsMaster))
            {
                XmlLocationParser locationParser = new XmlLocationParser(locationSourceStream, xmlEntityNameSpace, indexGetter);

                return new TypeMaker(failureLog,
                                            locationParser,
                                            new DefaultLoaderContext(null, int.MaxValue, false, null),
                                            CultureResources.GetString, @"BridaFen\ATS", enumSourceStream);
            }
        }

        /// <summary>
        /// Gets a type maker appropriate for a panel model and firmware version.
        /// </summary>
        /// <param name="failureLog">The failure log.</param>
        /// <param name="firmwareVersion">The panel model firmware version.</param>
        /// <returns>
        /// A new instance of the <see cref="TypeMaker"/> class specific to the panel model and firmware.
        /// </returns>
        /// <exception cref="NotSupportedException">the configuration does not match any panel configuration group.</exception>
        public TypeMaker GetTypeMaker(IUdFailureLog failureLog, string firmwareVersion)
        {
            FirmwareDefinition versionDefinition = FindDefinition(firmwareVersion);

            // Same lookup and exceptions as GetLocationDevice. Both streams close when this block
            // ends, so TypeMaker and the location parser keep only what they read during
            // construction.
            using (LoaderStream enumSourceStream = new LoaderStream(versionDefinition.GetEnums))
            using (LoaderStream locationSourceStream = new LoaderStream(versionDefinition.GetLocationDevice))
            {
                XmlLocationParser locationParser = new XmlLocationParser(locationSourceStream, xmlEntityNameSpace, versionDefinition.VirtualDeviceStatusIndex);
                return new TypeMaker(failureLog,
                                            locationParser, 
                                            versionDefinition.GetLoaderContext(false), 
                                            CultureResources.GetString, @"BridaFen\ATS", enumSourceStream);
            }
        }

        /// <summary>
        /// Get the menu tree definition.
        /// </summary>
        /// <param name="firmwareVersion">The firmware version</param>
        /// <returns>XML definition of menu structure</returns>
        public string GetMenuTreeDefinition(string firmwareVersion)
        {
            // Each of these accessors parses the version and repeats the linear search in
            // FindDefinition, so getting several parts of one firmware costs one search per call.
            return this.FindDefinition(firmwareVersion).GetMenuTree;
        }

        /// <summary>
        /// Get the entities definition.
        /// </summary>
        /// <param name="firmwareVersion">The firmware version</param>
        /// <returns>XML definition of entities</returns>
        public string GetEntitiesDefinition(string firmwareVersion)
        {
            return this.FindDefinition(firmwareVersion).GetEntity;
        }

        /// <summary>
        /// Get loader context.
        /// </summary>
        /// <param name="firmwareVersion">The firmware version</param>
        /// <returns>a new loader context</returns>
        public ILoaderContext GetLoaderContext(string firmwareVersion)
        {
            return this.FindDefinition(firmwareVersion).GetLoaderContext(true);
        }

        /// <summary>
        /// Get the enums definition.
        /// </summary>
        /// <param name="firmwareVersion">The firmware version</param>
        /// <returns>XML definition of enums</returns>
        public string GetEnumsDefinition(string firmwareVersion)
        {
            return this.FindDefinition(firmwareVersion).GetEnums;
        }

        /// <summary>
        /// Get the synchronization definition (for example - function list to fetch after login).
        /// </summary>
        /// <param name="firmwareVersion">The firmware version</param>
        /// <returns>XML definition of entity to synchronize</returns>
        public string GetSynchronizationDefinition(string firmwareVersion)
        {
            return this.FindDefinition(firmwareVersion).GetSynchronization;
        }

        /// <summary>
        /// Get the control definitions.
        /// </summary>
        /// <param name="firmwareVersion">The firmware version</param>
        /// <returns>XML definition of command</returns>
        public string GetControlDefinition(string firmwareVersion)
        {
            // Returns null when the version element had no control child, which is the one
            // optional child in the FirmwareDefinition constructor.
            return this.FindDefinition(firmwareVersion).GetControl;
        }

        /// <summary>
        /// Get the device location definition.
        /// </summary>
        /// <param name="firmwareVersion">The firmware version</param>
        /// <returns>XML definition of device location and status</returns>
        public string GetDeviceLocationDefinition(string firmwareVersion)
        {
            return this.FindDefinition(firmwareVersion).GetLocationDevice;
        }

        /// <summary>
        /// Get the RPC definition.
        /// </summary>
        /// <param name="firmwareVersion">The firmware version</param>
        /// <returns>XML definition of RPC pair versions</returns>
        public string GetRpcCheckDefinition(string firmwareVersion)
        {
            return this.FindDefinition(firmwareVersion).GetRpcVersion;
        }

        #endregion

        #endregion

        #region Private static methods

        /// <summary>
        /// Whether two versions match based on the differences of specific pieces
        /// of information.
        /// </summary>
        /// <param name="x">Firmware version x.</param>
        /// <param name="y">Firmware version y.</param>
        /// <returns><see langword="true"/> when two versions match, <see langword="false"/>
        /// otherwise.</returns>
        /// <remarks>
        /// <list type="bullet">
        ///		<item>when version x is not an analog version, the purpose, database version, protocol version and variant of both versions must be equal</item>
        ///		<item>when version x is an analog version, the purpose of version y must be the same or digital, and each database version, protocol version and variant present in version x must be equal to that of version y</item>
        /// </list>
        /// </remarks>
        private static Boolean FirmwareVersionMatches(PanelVersion x, PanelVersion y)
        {
            // In FindDefinition, x is the stored definition's version and y the version being
            // looked up. isLhsAnalog is set when x.Purpose equals the looked-up resource string.
            Boolean isLhsAnalog = ResourceStrings.LookupString(1723678089).Equals(x.Purpose);

            // Purposes are compared with the invariant-culture comparer. A difference is accepted
            // only when isLhsAnalog is set and y.Purpose equals a second resource string.
            if (!StringComparer.InvariantCulture.Equals(x.Purpose, y.Purpose))
            {
                if (!isLhsAnalog)
                {
                    return false;
                }

                if (!ResourceStrings.LookupString(1723678096).Equals(y.Purpose))
                {
                    return false;
                }
            }

            if (!isLhsAnalog)
            {
                // Without isLhsAnalog every field must be equal, and a null field only equals
                // another null. For example, "p-12-*-0-1" matches "p-12-*-0-5", because the fifth
                // field is never compared, but not "p-12-3-0-1".
                return Nullable.Equals(x.Database, y.Database)
                    &&
                    Nullable.Equals(x.Protocol, y.Protocol)
                    &&
                    Nullable.Equals(x.Variant, y.Variant);
            }

            // With isLhsAnalog, a null field in x acts as a wildcard. An x with database 12, a '*'
            // protocol and variant 0 matches any y with database 12 and variant 0, whatever its
            // protocol.
            if (x.Database != null && !Nullable.Equals(x.Database, y.Database))
            {
                return false;
            }

            if (x.Protocol != null && !Nullable.Equals(x.Protocol, y.Protocol))
            {
                return false;
            }

            if (x.Variant != null && !Nullable.Equals(x.Variant, y.Variant))
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Gets the panel model data.
        /// </summary>
        /// <returns>The panel model data instances indexed by panel model.</returns>
        private static IDictionary<PanelModel, PanelModelData> __GetModelData()
        {
            // Expects a models root holding model elements with a value attribute that names a
            // PanelModel. Each model element contains zero or more transition elements and then
            // zero or more version elements.
            IDictionary<PanelModel, PanelModelData> data = new Dictionary<PanelModel, PanelModelData>();

            using (LoaderStream sourceStream = new LoaderStream(Glob.PanelModelMaster))
            {
                XmlReader reader;
                XmlReaderSettings settings;
                PanelModel currentModel;

                settings = new XmlReaderSettings();
                // With whitespace, comments and processing instructions ignored, every read lands
                // on the next element or end tag, so the loops can test LocalName directly.
                settings.IgnoreWhitespace = true;
                settings.IgnoreComments = true;
                settings.IgnoreProcessingInstructions = true;

                reader = XmlReader.Create(sourceStream, settings);
                using (reader)
                {
                    // document
                    reader.MoveToContent();

                    // documentElement
                    reader.ReadStartElement("models");

                    // The loop ends at the first node not named model, normally the closing models
                    // tag. The ReadEndElement after the loop throws XmlException if anything else
                    // is there.
                    while ("model".Equals(reader.LocalName))
                    {
                        // model
                        currentModel = (PanelModel)Enum.Parse(typeof(PanelModel), reader.GetAttribute("value"));
                        reader.ReadStartElement();
                        reader.MoveToContent();

                        // Order matters: transitions are read first and versions second. Any other
                        // child element stops both loops and makes the model's ReadEndElement
                        // throw.
                        System.Collections.Generic.ICollection<PanelModel> upgrade = __ReadUpgradeSource(currentModel, reader);
                        ICollection<FirmwareDefinition> versionDef = __ReadVersionDefinitions(reader);

                        // Dictionary.Add throws ArgumentException for a second model element with
                        // the same value. Any exception here leaves the model table unpublished.
                        data.Add(currentModel, new PanelModelData(currentModel, upgrade, versionDef));

                        // /model
                        reader.ReadEndElement();
                    }

                    // /documentElement
                    reader.ReadEndElement();
                }
            }

            return data;
        }

        /// <summary>
        /// Read upgrade targets and return them.
        /// </summary>
        /// <param name="currentModel">upgradable source</param>
        /// <param name="reader">reader</param>
        /// <returns>
        /// a collection of panel model names.
        /// </returns>
        private static System.Collections.Generic.ICollection<PanelModel> __ReadUpgradeSource(PanelModel currentModel, System.Xml.XmlReader reader)
        {
            // The model itself goes first, so the list is never empty. A model with two transition
            // elements gives three entries.
            List<PanelModel> upgradeSets = new List<PanelModel>();

            // transitions
            upgradeSets.Add(currentModel);

            while ("transition".Equals(reader.LocalName))
            {
                // transition
                reader.ReadStartElement();
                reader.MoveToContent();
                // The text must be a PanelModel name or number; anything else makes Enum.Parse
                // throw and fails the whole load.
                upgradeSets.Add((PanelModel)Enum.Parse(typeof(PanelModel), reader.ReadContentAsString()));
                // /transition
                reader.ReadEndElement();
            }

            // The list is wrapped, so Add on the returned collection throws NotSupportedException.
            return upgradeSets.AsReadOnly();
        }

        /// <summary>
        /// Read all version definitions and return them.
        /// </summary>
        /// <param name="reader">reader</param>
        /// <returns>
        /// a collection of version definitions.
        /// </returns>
        private static System.Collections.Generic.ICollection<FirmwareDefinition> __ReadVersionDefinitions(System.Xml.XmlReader reader)
        {
            var verDef = new List<FirmwareDefinition>();

            // Each version element's key attribute must pass the PanelVersion constructor, or the
            // whole load fails.
            while ("version".Equals(reader.LocalName))
            {
                // version definition
                PanelVersion definitionVersion = new PanelVersion(reader.GetAttribute("key"));
                // ReadSubtree confines the FirmwareDefinition constructor to this one element.
                // Once the subtree reader is disposed, the outer reader sits on this element's end
                // tag, which the Skip below passes.
                using (XmlReader versionReader = reader.ReadSubtree())
                {
                    versionReader.ReadStartElement();
                    versionReader.MoveToContent();

                    FirmwareDefinition vd = new FirmwareDefinition(definitionVersion, versionReader);
                    verDef.Add(vd);

                    versionReader.ReadEndElement();

                    // Only definitions whose purpose is not the one FirmwareVersionMatches treats
                    // as isLhsAnalog get aliases. They get one for every installed version with
                    // the same database and protocol but a different purpose or variant.
                    if (!StringComparer.Ordinal.Equals(ResourceStrings.LookupString(1723678089), definitionVersion.Purpose))
                    {
                        foreach (PanelVersion available in GetAvailableFirmwareVersions())
                        {
                            // Nullable.Equals treats two nulls as equal, so a '*' database or
                            // protocol in the definition only pairs with a '*' in the installed
                            // version.
                            if (Nullable.Equals(available.Database, definitionVersion.Database) && Nullable.Equals(available.Protocol, definitionVersion.Protocol))
                            {
                                if (available.Purpose == definitionVersion.Purpose && Nullable.Equals(available.Variant, definitionVersion.Variant))
                                {
                                    // Only purpose and variant are compared here. For definition
                                    // "p-12-3-0-1", the installed "p-12-3-0-9" is skipped, while
                                    // "q-12-3-2-5" becomes an alias with that exact version and
                                    // the same content, placed right after its source.
                                    continue;
                                }

                                // the variant or the purpose differs
                                verDef.Add(new FirmwareDefinition(available, vd));
                            }
                        }
                    }
                }

                // Moves from the version end tag to the next sibling, which the loop condition
                // then tests.
                reader.Skip();
            }

            // /version definitions
            return verDef.AsReadOnly();
        }

        /// <summary>
        /// Enumerates the list of available firmware versions.
        /// </summary>
        /// <returns>The available firmware versions.</returns>
        private static IEnumerable<PanelVersion> GetAvailableFirmwareVersions()
        {
            // Splits the cached text on whitespace and yields each token the PanelVersion
            // constructor accepts. The text is split again on every enumeration, and an empty text
            // yields nothing.
            string[] verList = PanelModelData.ModelDataContents.Split(new char[] { ' ', '\n', '\r', '\t', '\v' });

            foreach (string ver in verList)
            {
                var value = ver.Trim();

                if (String.IsNullOrEmpty(value))
                {
                    continue;
                }

                PanelVersion pv = null;
                try
                {
                    pv = new PanelVersion(value);
                }
                catch (Exception)
                {
                    // Tokens rejected by the PanelVersion constructor are skipped without notice.
                    continue;
                }

                if (pv == null)
                    continue;

                yield return pv;
            }
        }

        #region Private static methods

        /// <summary>
        /// Get the model data contents
        /// </summary>
        /// <returns>The contents of the installed model data file</returns>
        private static string GetModelDataContents()
        {
            // Looks for the file in the directory of the assembly that defines this class.
            string dataFile = Path.Combine(Path.GetDirectoryName(typeof(PanelModelData).Assembly.Location), "ixrirel-model.dat");

            if (File.Exists(dataFile))
            {
                using (StreamReader sr = new StreamReader(dataFile))
                {
                    var data = sr.ReadToEnd();
                    return data;
                }
            }
            else
            {
                // A missing file gives no installed versions, so no aliases are created. This
                // result is cached like any other content, so the file is not looked for again in
                // this process.
                return string.Empty;
            }
        }

        #endregion

        #endregion

        #region Private methods

        /// <summary>
        /// Loads version definitions and builds a dictionary containing device indices.
        /// </summary>
        /// <param name="dic">The dictionary in which to store device indices.</param>
        void FetchVersionDefinition(IDictionary<string, int> dic)
        {
            // Hands the caller's dictionary to every definition of this model, aliases included,
            // in list order.
            foreach (FirmwareDefinition verDefinition in this.definitionSources)
            {
                verDefinition.UpdateDictionary(dic);
            }
        }

        /// <summary>
        /// Finds the firmware definition for a given panel firmware version.
        /// </summary>
        /// <param name="firmwareVersion">The panel firmware version.</param>
        /// <exception cref="FormatException"><paramref name="firmwareVersion"/>is not in an expected format.</exception>
        /// <exception cref="NotSupportedException">the configuration does not match any panel configuration group.</exception>
        private FirmwareDefinition FindDefinition(string firmwareVersion)
        {
            var current = new PanelVersion(firmwareVersion);

            // Candidates are tried in list order and the first match wins, so a master entry is
            // tried before its own aliases. The stored version is passed as x, so wildcards come
            // from the definition side.
            foreach (FirmwareDefinition candidate in this.definitionSources)
            {
                if (FirmwareVersionMatches(candidate.PanelVersion, current))
                {
                    return candidate;
                }
            }

            // Thrown without a message when no definition of this model matches the parsed
            // version.
            throw new NotSupportedException();
        }

        #endregion

        #region Other static methods

        /// <summary>
        /// Gets a <see cref="DeviceItemData"/> instance containing basic
        /// information about the main panel.
        /// </summary>
        /// <param name="dbCommand">The command to use in queriing the database.</param>
        /// <param name="panelId">The index of the panel within its device collection.</param>
        /// <returns>The device details.</returns>
        public static DeviceItemData GetPanelData(IDbCommand dbCommand, int panelId)
        {
            try
            {
                // The single ? placeholder takes the one parameter added below.
                dbCommand.CommandText = @"select caption, model, fw_version, serial_no, language from ud_panel where panel_id = ?";

                IDbDataParameter parameter = dbCommand.CreateParameter();
                parameter.DbType = DbType.Int32;
                parameter.ParameterName = "panel_id";
                parameter.Value = panelId;
                dbCommand.Parameters.Add(parameter);

                using (IDataReader reader = dbCommand.ExecuteReader())
                {
                    if (!reader.Read())
                    {
                        // A panel id with no row gives null rather than an exception.
                        return null;
                    }

                    var data = new DeviceItemData();
                    data.Id = panelId;
                    // Index is always 1, whatever panelId is.
                    data.Index = 1;

                    if (!reader.IsDBNull(0))
                    {
                        data.Caption = reader.GetString(0);
                    }

                    if (!reader.IsDBNull(1))
                    {
                        string model = reader.GetString(1);
                        // Enum.IsDefined checks names case-sensitively, so an unknown or
                        // differently cased model name becomes 0 instead of throwing.
                        data.Model = Enum.IsDefined(typeof(PanelModel), model) ? (int)Enum.Parse(typeof(PanelModel), model) : 0;
                    }

                    if (!reader.IsDBNull(2))
                    {
                        data.FwVersion = reader.GetString(2);

                        // A stored version that the PanelVersion constructor rejects throws here,
                        // and a '*' database field makes Database.Value throw
                        // InvalidOperationException.
                        var pv = new PanelVersion(data.FwVersion);
                        data.DBVersion = pv.Database.Value;
                        data.Protocol = pv.Protocol;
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
            finally
            {
                // Clearing the parameters in finally lets the caller reuse the command even after
                // an exception; CommandText stays set.
                dbCommand.Parameters.Clear();
            }
        }

        #endregion

        #region Nested types

        /// <summary>
        /// Firmware–specific configuration definitions.
        /// </summary>
        private sealed partial class FirmwareDefinition
        {
            /// <summary>
            /// Virtual device status indices by name.
            /// </summary>
            private readonly IDictionary<string, int> deviceIndexes;

            private PanelVersion panelVersion;
            private string definition;
            private string menuTree;
            private string entity;
            private string enums;
            private string synchronization;
            private string control;
            private string locationDevice;
            private string rpcVersion;

            /// <summary>
            /// Initializes a new instance of the FirmwareDefinition class from a version element.
            /// </summary>
            /// <param name="version">The firmware version.</param>
            /// <param name="reader">The reader positioned on the first child of the version element.</param>
            internal FirmwareDefinition(PanelVersion version, XmlReader reader)
            {
                // Reads the children in a fixed order, with element names taken from resource
                // strings. Each named read throws XmlException when the current element has
                // another name, so every child except the control one is required.
                Dictionary<string, int> indexes;
                string definition = reader.ReadElementContentAsString(ResourceStrings.LookupString(1723677927), string.Empty);
                string menuTree = reader.ReadElementContentAsString(ResourceStrings.LookupString(1723677929), string.Empty);
                string entity = reader.ReadElementContentAsString(ResourceStrings.LookupString(1723677946), string.Empty);
                string enums = reader.ReadElementContentAsString(ResourceStrings.LookupString(1723677899), string.Empty);
                string synchronization = reader.ReadElementContentAsString(ResourceStrings.LookupString(1723677919), string.Empty);
                // The control child is optional: it is read only when the current element has that
                // name, otherwise it becomes null and the reader stays put.
                string control = StringComparer.Ordinal.Equals(ResourceStrings.LookupString(1723677860), reader.Name) ? reader.ReadElementContentAsString() : null;
                string locationDevice = reader.ReadElementContentAsString(ResourceStrings.LookupString(1723677878), string.Empty);
                string rpcVersion = reader.ReadElementContentAsString(ResourceStrings.LookupString(1723677825), string.Empty);

                indexes = new Dictionary<string, int>(StringComparer.Ordinal);

                // Zero or more repeated index elements follow, each giving a name attribute and
                // integer content.
                while (ResourceStrings.LookupString(1723677799).Equals(reader.Name, StringComparison.Ordinal))
                {
                    string name = reader.GetAttribute(ResourceStrings.LookupString(1723677842));
                    int index = reader.ReadElementContentAsInt(ResourceStrings.LookupString(1723677799), string.Empty);
                    // A duplicate name throws ArgumentException and a missing name attribute
                    // throws ArgumentNullException, which fails the whole model load.
                    indexes.Add(name, index);
                }

                this.PanelVersion = version;
                this.GetDefinition = definition;
                this.GetMenuTree = menuTree;
                this.GetEntity = entity;
                this.GetEnums = enums;
                this.GetSynchronization = synchronization;
                this.GetControl = control;
                this.GetLocationDevice = locationDevice;
                this.GetRpcVersion = rpcVersion;
                this.deviceIndexes = indexes;
            }

            /// <summary>
            /// Initializes a new instance of the FirmwareDefinition class sharing the definitions of another version.
            /// </summary>
            /// <param name="version">The firmware version.</param>
            /// <param name="source">The definition to share.</param>
            internal FirmwareDefinition(PanelVersion version, FirmwareDefinition source)
            {
                // Builds an alias. The XML strings are shared, and deviceIndexes is the same
                // dictionary instance as the source's, so an alias and its source always report
                // the same indices.
                this.PanelVersion = version;
                this.GetDefinition = source.GetDefinition;
                this.GetMenuTree = source.GetMenuTree;
                this.GetEntity = source.GetEntity;
                this.GetEnums = source.GetEnums;
                this.GetSynchronization = source.GetSynchronization;
                this.GetControl = source.GetControl;
                this.GetLocationDevice = source.GetLocationDevice;
                this.GetRpcVersion = source.GetRpcVersion;
                this.deviceIndexes = source.deviceIndexes;
            }
        }

        #endregion
    }
}
