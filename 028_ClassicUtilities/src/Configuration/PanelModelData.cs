/*
 * Holds, for each panel model, the firmware definitions read from an XML resource, and builds
 * parsers and localized names from that data. The first call to ValueOf runs GetValues, which
 * fills a static cache through LoadValues and ParseFirmwareDefinitions; later calls share that
 * cache. A DeviceItemData read by GetPanelData supplies the model and firmware string.
 * GetTypeMaker and GetPropertyParser use these to find a matching FirmwareDefinition, by exact
 * version number or by an inclusive range. The version found, or 100000 when nothing matches, goes
 * into the loader context of the parser they build. The static name lookups reopen and parse their
 * XML resource on every call.
 */
namespace Classic.Utilities.Configuration
{
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Threading;
using System.Xml;
using System.Xml.XPath;
using Classic.Config;
using UdPluginApi.Utilities;
using ZalvaRel.Configuration;

public partial class PanelModelData
{
    /// <summary>
    /// Is set only through the constructor; LoadValues passes null here.
    /// </summary>
    private readonly ICollection<PanelModel> relatedModels;
    /// <summary>
    /// Is kept in document order, so when several definitions match a firmware number, the first
    /// one listed wins in FindFirmwareVersion and FindFirmwareDefinition.
    /// </summary>
    private readonly ICollection<FirmwareDefinition> firmwareDefinitions;
    /// <summary>
    /// Starts null and is published once by GetValues through Interlocked.CompareExchange; once set
    /// it is never replaced.
    /// </summary>
    private static IDictionary<PanelModel, PanelModelData> cachedValues;

    private PanelModelData(PanelModel model, ICollection<PanelModel> relatedModels, ICollection<FirmwareDefinition> firmwareDefinitions)
    {
        SetModel(model);
        this.relatedModels = relatedModels;
        this.firmwareDefinitions = firmwareDefinitions;
    }

    /* @formatter:off */
    public static readonly string xmlNameSpacePrefix = "qt";
    public static readonly string xmlTypesNameSpace = @"urn:schemas-zenbebexindustries-com:SfLogic-Types-Qt0_1";
    public static readonly string menuFileName = "Classic.Utils.Device.Menu.xml";
    public static readonly string descriptionFileName = "Classic.Utils.Report.css";
    public static readonly string xmlLocationNameSpace = @"urn:schemas-zenbebexindustries-com:SfLogic-Location-Qt0_1";
    public static readonly string xmlEntityNameSpace = @"urn:schemas-zenbebexindustries-com:SfLogic-Entity-Qt0_1";
    public static readonly string deviceLocationFileDGP16 = "Classic.Utils.DeviceLocationDGP16.xml";
    public static readonly string deviceLocationFileDGP32 = "Classic.Utils.DeviceLocationDGP32.xml";
    
    /* @formatter:on */

    public static string GetMenuNameForTable(string tableName)
    {
        // The menu resource is read and parsed again on each call; no parsed copy is kept between
        // calls.
        using (LoaderStream stream = new LoaderStream(menuFileName))
        {
            XPathDocument doc = new XPathDocument(stream);
            // The table name is placed inside single quotes in the XPath, so a name containing an
            // apostrophe makes the query invalid and SelectSingleNode throws.
            string xpath = string.Format("/root/definition[@table=\'{0}\']/@translate", (object) tableName);
            XPathNavigator xPathNavigator = doc.CreateNavigator().SelectSingleNode(xpath);
            // Returns null for two cases: no definition has this table, or its translate attribute
            // is blank. A caller cannot tell these cases apart.
            if (xPathNavigator == null)
                return (string) null;
            if (string.IsNullOrWhiteSpace(xPathNavigator.Value))
                return (string) null;
            // The attribute holds a resource key, not display text; the returned text comes from
            // CultureResources for the current culture.
            return CultureResources.GetString(xPathNavigator.Value);
        }
    }

    public static string GetMenuNameForDevType(string deviceType)
    {
        using (LoaderStream stream = new LoaderStream(menuFileName))
        {
            XPathDocument doc = new XPathDocument(stream);
            // Works the same way as GetMenuNameForTable but matches the definition's type
            // attribute, with the same quoting rule for the device type.
            string xpath = string.Format("/root/definition[@type=\'{0}\']/@translate", (object) deviceType);
            XPathNavigator xPathNavigator = doc.CreateNavigator().SelectSingleNode(xpath);
            if (xPathNavigator == null)
                return (string) null;
            if (string.IsNullOrWhiteSpace(xPathNavigator.Value))
                return (string) null;
            return CultureResources.GetString(xPathNavigator.Value);
        }
    }

    public static string GetFieldNameForTable(string tableName, string columnName)
    {
        using (Stream input = (Stream) new LoaderStream((string) null))
        {
            XmlTextReader reader = new XmlTextReader(input);
            XmlNamespaceManager namespaceManager = new XmlNamespaceManager(reader.NameTable);
            namespaceManager.AddNamespace(@"urn:schemas-zenbebexindustries-com:SfLogic-Entity-Qt0_1", PanelModelData.xmlEntityNameSpace);
            XPathDocument doc = new XPathDocument((XmlReader) reader);
            // The path has no prefixes, so it matches the Entities, entity and field elements by
            // their plain names.
            string xpath = string.Format("/Entities/entity[@name=\'{0}\']/field[@name=\'{1}\']/@translate", (object) tableName, (object) columnName);
            XPathNavigator xPathNavigator = doc.CreateNavigator().SelectSingleNode(xpath, (IXmlNamespaceResolver) namespaceManager);
            if (xPathNavigator == null)
                return (string) null;
            if (string.IsNullOrWhiteSpace(xPathNavigator.Value))
                return (string) null;
            return CultureResources.GetString(xPathNavigator.Value);
        }
    }

    public static DeviceItemData GetPanelData(IDbCommand dbCommand, int panelId)
    {
        IDataReader dataReader;
        try
        {
            // Column order matters: the reader below reads fields by position 0 to 4, and the
            // LOC_ID columns after them are not read here.
            dbCommand.CommandText = "SELECT PANEL_NAME, PANEL_MODEL, FIRMWARE_VERSION, SERIAL_NUMBER, OEM_TYPE, LOC_ID01, LOC_ID02, LOC_ID03, LOC_ID04, LOC_ID05, LOC_ID06, LOC_ID07, LOC_ID08, LOC_ID09 FROM PANEL WHERE PANEL_ID = @" + "PANEL_ID";
            IDbDataParameter parameter = dbCommand.CreateParameter();
            parameter.DbType = DbType.Int32;
            parameter.ParameterName = "@" + "PANEL_ID";
            parameter.Value = (object) panelId;
            dbCommand.Parameters.Add((object) parameter);
            // Once the parameter has been added, the outer finally clears it whatever happens, so
            // the same dbCommand can be reused with a fresh @PANEL_ID.
            dataReader = dbCommand.ExecuteReader();

            try
            {
                // If no row has this PANEL_ID, the method returns null, and GetTypeMaker and
                // GetPropertyParser then return null too.
                if (!dataReader.Read())
                    return (DeviceItemData) null;
                DeviceItemData deviceItemData = new DeviceItemData();
                deviceItemData.Id = panelId;
                // Index is always 1 for the panel row, and every NULL column leaves its property
                // at the default value.
                deviceItemData.Index = 1;
                if (!dataReader.IsDBNull(0))
                    deviceItemData.Caption = dataReader.GetString(0);
                if (!dataReader.IsDBNull(1))
                {
                    string str = dataReader.GetString(1);
                    // The stored model name must exactly match a PanelModel member name; otherwise
                    // Model becomes 0. For example, "Foo" that is not defined gives 0, and
                    // Enum.Parse is never reached.
                    deviceItemData.Model = !Enum.IsDefined(typeof (PanelModel), (object) str) ? 0 : (int) Enum.Parse(typeof (PanelModel), str);
                }
                if (!dataReader.IsDBNull(2))
                    deviceItemData.FwVersion = dataReader.GetString(2);
                if (!dataReader.IsDBNull(3))
                    deviceItemData.SerialNo = dataReader.GetString(3);
                if (!dataReader.IsDBNull(4))
                {
                    string input = dataReader.GetString(4).Trim();
                    if (!string.IsNullOrEmpty(input))
                    {
                        // Only the last two characters of the trimmed OEM_TYPE are parsed. For
                        // example, "ABC12" gives "12" and Language 12, and "7" gives Math.Max(0,
                        // -1) = 0, so the whole "7" gives 7. "X7" fails to parse and leaves
                        // Language unset.
                        string s = input.Substring(Math.Max(0, input.Length - 2));
                        int result = 0;
                        if (int.TryParse(s, out result))
                            deviceItemData.Language = result;
                    }
                }
                return deviceItemData;
            }
            finally
            {
                dataReader?.Dispose();
            }
        }
        finally
        {
            dbCommand.Parameters.Clear();
        }
    }

    public PanelModel Model { get; private set; }

    private void SetModel(PanelModel model) => Model = model;

    /// <summary>
    /// The dictionary indexer throws KeyNotFoundException for a model with no panel-assembly entry
    /// in the resource.
    /// </summary>
    public static PanelModelData ValueOf(PanelModel model) => GetValues()[model];

    /// <summary>
    /// Builds a new array on each get, so callers may change it freely.
    /// </summary>
    public string[] FirmwareList
    {
        get
        {
            List<string> stringList = new List<string>();
            foreach (FirmwareDefinition firmwareDefinition in firmwareDefinitions)
            {
                string str = firmwareDefinition.GetPanelVersion().ToString();
                stringList.Add(str);
            }
            string[] array = stringList.ToArray();
            // The sort compares strings, not numbers: with default string comparison "10" sorts
            // before "9".
            Array.Sort<string>(array);
            return array;
        }
    }

    public string FindFirmwareVersion(string version)
    {
        // The first four characters are dropped before the dots are removed, so the input must
        // have at least four characters or Substring throws. For example, "abcd1.2.3" gives "123"
        // and the number 123.
        string s = version.Substring(4).Replace(".", string.Empty);
        int result;
        if (int.TryParse(s, out result))
        {
            foreach (FirmwareDefinition firmwareDefinition in firmwareDefinitions)
            {
                int? nullable;
                // A definition with no upper bound (Version1) matches only its exact Version,
                // while one with Version1 matches the inclusive range from Version to Version1.
                // With Version 100 and Version1 199, an input of 150 matches.
                if (!firmwareDefinition.GetPanelVersion().Version1.HasValue)
                {
                    int num1 = result;
                    nullable = firmwareDefinition.GetPanelVersion().Version;
                    int valueOrDefault = nullable.GetValueOrDefault();
                    // The non-short-circuit & still needs HasValue: without it, a null Version
                    // would become 0 through GetValueOrDefault and would match an input of 0.
                    if (num1 == valueOrDefault & nullable.HasValue)
                        return firmwareDefinition.GetPanelVersion().ToString();
                }
                else
                {
                    int num2 = result;
                    nullable = firmwareDefinition.GetPanelVersion().Version;
                    int valueOrDefault1 = nullable.GetValueOrDefault();
                    if (num2 >= valueOrDefault1 & nullable.HasValue)
                    {
                        int num3 = result;
                        nullable = firmwareDefinition.GetPanelVersion().Version1;
                        int valueOrDefault2 = nullable.GetValueOrDefault();
                        if (num3 <= valueOrDefault2 & nullable.HasValue)
                            return firmwareDefinition.GetPanelVersion().ToString();
                    }
                }
            }
        }
        // The hash file is consulted when no definition matches, and also when the number does not
        // parse; it is then searched with the dot-stripped string s.
        string str = this.ReadHashFile();
        if (string.IsNullOrEmpty(str))
            return string.Empty;
        string hashValue = this.FindHashValue(str, s);
        // FindHashValue returns null when there is no entry, and this turns that into an empty
        // string; the method never returns null.
        return !string.IsNullOrEmpty(hashValue) ? hashValue : string.Empty;
    }

    private string ReadHashFile()
    {
        // The file is looked for next to the assembly that holds this type. A missing file gives
        // an empty string, so FindFirmwareVersion returns empty without searching.
        string path = Path.Combine(Path.GetDirectoryName(typeof (PanelModelData).Assembly.Location), "HashFile.Qt");
        if (!File.Exists(path))
            return string.Empty;
        using (StreamReader streamReader = new StreamReader(path))
            return streamReader.ReadToEnd();
    }

    private string FindHashValue(string hashFileText, string key)
    {
        // Splitting on CR and LF handles both line-ending styles, and empty pieces are skipped
        // because they hold no '='. Tabs and vertical tabs also separate entries.
        foreach (string str in hashFileText.Split('\n', '\r', '\t', '\v'))
        {
            if (((IEnumerable<char>) str).Contains<char>('='))
            {
                string[] strArray = str.Split('=');
                // An entry must split into exactly two parts, so "a=b=c" is skipped. The key
                // comparison is exact and case-sensitive, and the first match wins.
                if (strArray.Length == 2 && strArray[0] == key)
                    return strArray[1];
            }
        }
        return (string) null;
    }

    private FirmwareDefinition FindFirmwareDefinition(string firmwareVersion)
    {
        int result;
        // The dots are removed and everything from the first '-' on is dropped. For example,
        // "1.2.3-4" gives "123-4", then "123", then 123. Unlike FindFirmwareVersion, no leading
        // characters are skipped, and there is no hash-file fallback: it returns null instead.
        if (!int.TryParse(firmwareVersion.Replace(".", string.Empty).Split('-')[0], out result))
            return (FirmwareDefinition) null;
        foreach (FirmwareDefinition firmwareDefinition in firmwareDefinitions)
        {
            int? nullable;
            if (!firmwareDefinition.GetPanelVersion().Version1.HasValue)
            {
                int num1 = result;
                nullable = firmwareDefinition.GetPanelVersion().Version;
                int valueOrDefault = nullable.GetValueOrDefault();
                if (num1 == valueOrDefault & nullable.HasValue)
                    return firmwareDefinition;
            }
            else
            {
                int num2 = result;
                nullable = firmwareDefinition.GetPanelVersion().Version;
                int valueOrDefault1 = nullable.GetValueOrDefault();
                if (num2 >= valueOrDefault1 & nullable.HasValue)
                {
                    int num3 = result;
                    nullable = firmwareDefinition.GetPanelVersion().Version1;
                    int valueOrDefault2 = nullable.GetValueOrDefault();
                    if (num3 <= valueOrDefault2 & nullable.HasValue)
                        return firmwareDefinition;
                }
            }
        }
        return (FirmwareDefinition) null;
    }

    private static IDictionary<PanelModel, PanelModelData> GetValues()
    {
        IDictionary<PanelModel, PanelModelData> dictionary = PanelModelData.cachedValues;
        if (dictionary == null)
        {
            dictionary = LoadValues();
            IDictionary<PanelModel, PanelModelData> comparand;
            // If two threads load at the same time, only the first result is stored. The losing
            // thread drops its own dictionary and returns the stored one, so every caller sees the
            // same PanelModelData objects.
            if ((comparand = Interlocked.CompareExchange<IDictionary<PanelModel, PanelModelData>>(ref cachedValues, dictionary, (IDictionary<PanelModel, PanelModelData>) null)) != null)
                dictionary = comparand;
        }
        return dictionary;
    }

    public string GetEnumsDefinition(string firmware)
    {
        foreach (FirmwareDefinition firmwareDefinition in firmwareDefinitions)
        {
            // The match is made on the exact text of PanelVersion.ToString(), the same text that
            // FirmwareList and FindFirmwareVersion return. A version string taken from those can
            // therefore be passed straight back here.
            if (firmwareDefinition.GetPanelVersion().ToString() == firmware)
                return firmwareDefinition.GetEnumsDefinition();
        }
        // An empty string means no definition has that version text; it is also what a matching
        // definition returns if its resource had no enum-definitions element.
        return string.Empty;
    }

    public string GetEntitiesDefinition(string firmware)
    {
        foreach (FirmwareDefinition firmwareDefinition in firmwareDefinitions)
        {
            if (firmwareDefinition.GetPanelVersion().ToString() == firmware)
                return firmwareDefinition.GetEntitiesDefinition();
        }
        return string.Empty;
    }

    /// <summary>
    /// Returns the same resource name whatever firmware version is passed.
    /// </summary>
    public string GetControlDefinition(string firmwareVersion) => "DeviceIcons.Qt.xml";

    public string GetZoneNameDefinitions(string firmwarVersion)
    {
        return "Zone1Names.Qt.xml";
    }

    public static XmlLocationParser GetLocationDevice(
        DeviceItemData curentPanelData,
        string nameSpacePrefix,
        string locationNameSpace)
    {
        if (curentPanelData == null)
            return (XmlLocationParser) null;
        // Always loads the DGP16 location resource; the stream is disposed when the
        // XmlLocationParser constructor returns, so the parser cannot go on reading it afterwards.
        using (LoaderStream loaderStream = new LoaderStream("Classic.Utils.DeviceLocationDGP16.xml"))
        {
            return new XmlLocationParser((Stream) loaderStream, PanelModelData.xmlLocationNameSpace, new Func<string, int>(Convert.ToInt32));
        }
    }

    public static XmlLocationParser GetFullLocationDevice()
    {
        using (LoaderStream loaderStream = new LoaderStream("Classic.Utils.DeviceLocationDGP16.xml"))
            return new XmlLocationParser((Stream) loaderStream, PanelModelData.xmlLocationNameSpace, new Func<string, int>(Convert.ToInt32));
    }

    public static TypeMaker GetTypeMaker(
        IUdFailureLog failureLog,
        DeviceItemData panelData,
        XmlLocationParser locationParser,
        string nameSpacePrefix,
        string nameSpace)
    {
        if (panelData == null)
            return (TypeMaker) null;
        // ValueOf throws if the panel's Model has no entry in the cache. That includes 0, the
        // value GetPanelData stores for an unknown model name, unless 0 is itself a loaded
        // PanelModel.
        FirmwareDefinition firmwareDefinition = PanelModelData.ValueOf((PanelModel) panelData.Model).FindFirmwareDefinition(panelData.FwVersion);
        int typesVersion;
        if (firmwareDefinition != null)
        {
            int? nullable = firmwareDefinition.GetPanelVersion().Version;
            // Assumes the matched definition has a Version value. When no definition matches, the
            // sentinel 100000 below is used instead.
            typesVersion = nullable.Value;
        }
        else
        {
            typesVersion = 100000;
        }
        using (LoaderStream loaderStream = new LoaderStream("Classic.Utils.Types.Qt.xml"))
        {
            // Unlike CreateTypeMaker, this context is built with the panel's version and the flag
            // true.
            DefaultLoaderContext context = new DefaultLoaderContext("", typesVersion, true, (IDictionary<string, int>) null);
            // The namespace passed in by the caller is used, not the xmlTypesNameSpace field.
            return new TypeMaker(failureLog, locationParser, (ILoaderContext) context, new GetTextDelegate(CultureResources.GetString), nameSpace, (Stream) loaderStream);
        }
    }

    public static XmlPropertyParser GetPropertyParser(
        IUdFailureLog failureLog,
        DeviceItemData curentPanelData)
    {
        if (curentPanelData == null)
            return (XmlPropertyParser) null;
        PanelModelData panelModelData = PanelModelData.ValueOf((PanelModel) curentPanelData.Model);
        // As in GetTypeMaker, a firmware version that matches no definition gives a parser built
        // with 100000 in place of the definition's version.
        FirmwareDefinition firmwareDefinition = panelModelData.FindFirmwareDefinition(curentPanelData.FwVersion);
        // When a definition is found, its own loader context is used, and that context carries its
        // parser limits; the fallback context passes no limits.
        using (LoaderStream loaderStream = new LoaderStream((string) null))
            return new XmlPropertyParser(failureLog, (Stream) loaderStream, firmwareDefinition != null ? firmwareDefinition.CreateLoaderContext(true) : new DefaultLoaderContext("", 100000, true, (IDictionary<string, int>) null), new GetTextDelegate(CultureResources.GetString), PanelModelData.xmlEntityNameSpace);
    }

    internal static TypeMaker CreateTypeMaker(IUdFailureLog failureLog)
    {
        // Both streams stay open only while the constructors run; the location parser must finish
        // reading its stream before TypeMaker is created, because the outer using disposes it
        // last.
        using (Stream stream = (Stream) new LoaderStream((string) null))
        {
            using (LoaderStream loaderStream = new LoaderStream("Classic.Utils.Types.Qt.xml"))
            {
                XmlLocationParser locationParser = new XmlLocationParser(stream, PanelModelData.xmlLocationNameSpace, new Func<string, int>(Convert.ToInt32));
                // int.MaxValue as the version with the flag false gives a context that is not tied
                // to any panel's firmware, unlike the contexts in GetTypeMaker and
                // GetPropertyParser.
                DefaultLoaderContext loaderContext = new DefaultLoaderContext((string) null, int.MaxValue, false, (IDictionary<string, int>) null);
                return new TypeMaker(failureLog, locationParser, (ILoaderContext) loaderContext, new GetTextDelegate(CultureResources.GetString), PanelModelData.xmlTypesNameSpace, (Stream) loaderStream);
            }
        }
    }

    private static IDictionary<PanelModel, PanelModelData> LoadValues()
    {
        IDictionary<PanelModel, PanelModelData> dictionary = (IDictionary<PanelModel, PanelModelData>) new Dictionary<PanelModel, PanelModelData>();
        using (LoaderStream loaderStream = new LoaderStream("Classic.Utils.XmlPanelAssemblies.Qt.xml"))
        {
            XmlDocument xmlDocument = new XmlDocument();
            xmlDocument.Load((Stream) loaderStream);
            XmlNodeList xmlNodeList = xmlDocument.SelectNodes("/panel-assemblies/panel-assembly");
            foreach (XmlNode node in xmlNodeList)
            {
                // The name attribute must be present and must exactly match a PanelModel member;
                // otherwise this throws, and the whole cache load fails.
                PanelModel key = (PanelModel) Enum.Parse(typeof (PanelModel), node.Attributes["name"].Value);
                ICollection<FirmwareDefinition> versions = PanelModelData.ParseFirmwareDefinitions(node);
                // Two panel-assembly entries with the same name make Add throw an
                // ArgumentException.
                dictionary.Add(key, new PanelModelData(key, (ICollection<PanelModel>) null, versions));
            }
        }
        return dictionary;
    }

    private static ICollection<FirmwareDefinition> ParseFirmwareDefinitions(XmlNode panelAssemblyNode)
    {
        List<FirmwareDefinition> firmwareDefinitionList = new List<FirmwareDefinition>();
        foreach (XmlNode versionNode in panelAssemblyNode.ChildNodes)
        {
            // Only child elements named "version" become definitions; comments, text and other
            // elements are ignored.
            if (versionNode.Name.Equals("version"))
            {
                string revision = string.Empty;
                string name = string.Empty;
                foreach (XmlAttribute attribute in versionNode.Attributes)
                {
                    string input = attribute.Name;
                    if (input != null && input.Length > 0)
                    {
                        // The switch on the first character narrows the test before the full name
                        // check; attributes other than revision and value are ignored. Either one,
                        // if missing, stays an empty string.
                        switch (input[0])
                        {
                            case 'r':
                                if (input == "revision")
                                {
                                    revision = attribute.Value;
                                    continue;
                                }
                                continue;
                            case 'v':
                                if (input == "value")
                                {
                                    name = attribute.Value;
                                    continue;
                                }
                                continue;
                            default:
                                continue;
                        }
                    }
                }
                PanelVersion panelVersion = new PanelVersion(name, revision);
                string enumsDefinition = string.Empty;
                string entitiesDefinition = string.Empty;
                Dictionary<string, int> dictionary = new Dictionary<string, int>();
                foreach (XmlNode definitionNode in versionNode.ChildNodes)
                {
                    switch (definitionNode.Name)
                    {
                        case "enum-definitions":
                            // If an element appears more than once, the last one's text is kept
                            // for enum and entity definitions.
                            enumsDefinition = definitionNode.InnerText;
                            continue;
                        case "entity-definitions":
                            entitiesDefinition = definitionNode.InnerText;
                            continue;
                        case "parser-limit":
                            // A parser-limit element must have a version attribute and integer
                            // text. Otherwise this line or int.Parse throws. A repeated version
                            // key makes Add throw.
                            string attrib = definitionNode.Attributes["version"].Value;
                            dictionary.Add(attrib, int.Parse(definitionNode.InnerText));
                            continue;
                        default:
                            continue;
                    }
                }
                // The controls and zone-name definitions are always empty here;
                // GetControlDefinition and GetZoneNameDefinitions return fixed resource names
                // instead.
                FirmwareDefinition firmwareDefinition = new FirmwareDefinition(panelVersion, enumsDefinition, entitiesDefinition, string.Empty, string.Empty, (IDictionary<string, int>) dictionary);
                firmwareDefinitionList.Add(firmwareDefinition);
            }
        }
        return (ICollection<FirmwareDefinition>) firmwareDefinitionList;
    }

    internal sealed partial class FirmwareDefinition
    {
        private readonly IDictionary<string, int> parserLimits;
        private PanelVersion panelVersion;
        private string enumsDefinition;
        private string entitiesDefinition;
        private string controlsDefinition;
        private string zoneNamesDefinition;

        internal FirmwareDefinition(
            PanelVersion version,
            string enums,
            string entities,
            string controls,
            string zoneNames,
            IDictionary<string, int> limits)
        {
            SetPanelVersion(version);
            SetEnumsDefinition(enums);
            SetEntitiesDefinition(entities);
            SetControlsDefinition(controls);
            SetZoneNamesDefinition(zoneNames);
            // The limits are copied into a new dictionary with ordinal, case-sensitive key
            // comparison. Later changes to the caller's dictionary therefore have no effect, and a
            // null limits argument throws at the loop below.
            this.parserLimits = (IDictionary<string, int>) new Dictionary<string, int>((IEqualityComparer<string>) StringComparer.Ordinal);
            foreach (string key in (IEnumerable<string>) limits.Keys)
                this.parserLimits.Add(key, limits[key]);
        }
    }
}
}
