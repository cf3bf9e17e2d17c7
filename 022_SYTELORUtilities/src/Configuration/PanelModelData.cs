/*
 * Maps panel models to the firmware entries read from the PanelModelData document, and turns a
 * panel's stored hardware id and firmware text into loaders, parsers and localized names.
 * GetPanelData reads a Panel row into a DeviceItemData. Its Model is the parsed hardware id, and
 * its FwVersion may carry a "|baud rate" suffix. The other methods pass that object to ValueOf and
 * VersionDataFor, which split the firmware text and pick the matching FirmwareEntry. The model
 * dictionary comes from PanelModelCache.CreateInstance. The menu, field-name and location
 * documents are static fields shared by every caller, and menu and field names come back as
 * resource keys translated through CultureResources.
 */
using SYTELOR.Config;
using SYTELOR.Utilities.Cache;
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml;
using System.Xml.XPath;

using UdPluginApi.Utilities;

using ZalvaRel;
using ZalvaRel.Configuration;
using ZalvaRel.Extensions;

namespace SYTELOR.Utilities.Configuration
{
    public partial class PanelModelData
    {
        #region Private Readonly Fields

        /// <summary>
        /// Each of these fields wraps one named resource. Value gives the parsed XPathDocument, and
        /// GetDocumentStream gives the raw stream.
        /// </summary>
        private static readonly LazyWeakXPathDocument _menuXmlDocument =
            new LazyWeakXPathDocument("SYTELOR.Utilities.Configuration.Menu.xml");

        /// <summary>
        /// The field-names document has three uses: column labels, the table list that
        /// ReadAllDevices yields, and the input of the property parser.
        /// </summary>
        private static readonly LazyWeakXPathDocument _fieldNameXmlDocument =
            new LazyWeakXPathDocument("SYTELOR.Utilities.Configuration.FieldNames.xml");

        /// <summary>
        /// This is the location parser handed to TypeMaker and returned by GetLocationDevice. It
        /// reads a different resource from _locationMappingXmlDocument, which is what
        /// GetLocationMapping returns.
        /// </summary>
        private static readonly LazyWeakLocationParser _locationParser =
            new LazyWeakLocationParser("SYTELOR.Utilities.Configuration.LocationMapping.xml");

        private static readonly LazyWeakXPathDocument _locationMappingXmlDocument =
            new LazyWeakXPathDocument("SYTELOR.Utilities.Configuration.LocMap.xml");

        /// <summary>
        /// Shared by all instances. Its Value is the model-to-data dictionary that ValueOf,
        /// GetHighestVariant and IsVariantSupported read.
        /// </summary>
        private static readonly PanelModelCache _panelModelDataMap = new PanelModelCache();
        /// <summary>
        /// Holds the firmware entries of this model in document order. VersionDataFor returns the
        /// first match, so the order decides ties.
        /// </summary>
        private readonly ICollection<FirmwareEntry> _panelVeresionDatas;
        private readonly PanelModel _model;

        #endregion Private Readonly Fields

        #region Private Constructors

        /// <summary>
        /// Private, so only PanelModelCache creates instances, one per PanelModel element.
        /// </summary>
        private PanelModelData(
            PanelModel model,
            ICollection<FirmwareEntry> panelVersions)
        {
            _model = model;
            _panelVeresionDatas = panelVersions;
        }

        #endregion Private Constructors

        #region Public Properties

        /// <summary>
        /// The mounting-location columns of the CDC206 and CDC620 devices, by the property ids
        /// that name them.
        /// </summary>
        public const string Column206 = nameof(Column206);

        public const string Column620 = nameof(Column620);

        public PanelModel Model
        {
            get
            {
                return _model;
            }
        }

        #endregion Public Properties

        #region Public Methods

        public static Stream GetMenuStream()
        {
            return _menuXmlDocument.GetDocumentStream();
        }

        public static string GetMenuNameForTable(string tableName)
        {
            // The selected element's text is a resource key, not display text.
            string menuNameKey =
                _menuXmlDocument.Value.
                CreateNavigator().
                SelectSingleNode("/Menu/Tables/Table[@name='" + tableName + "']")?.Value;

            // A missing element and a blank key both give null, so no lookup is made with an empty
            // key.
            if (!string.IsNullOrWhiteSpace(menuNameKey))
            {
                return CultureResources.GetString(menuNameKey);
            }

            return null;
        }

        /// <summary>
        /// Same lookup as GetMenuNameForTable, but under the DevTypes branch and keyed by device
        /// type.
        /// </summary>
        public static string GetMenuNameForDevType(string deviceType)
        {
            string menuNameKey =
                _menuXmlDocument.Value.
                CreateNavigator().
                SelectSingleNode("/Menu/DevTypes/DevType[@name='" + deviceType + "']")?.Value;

            if (!string.IsNullOrWhiteSpace(menuNameKey))
            {
                return CultureResources.GetString(menuNameKey);
            }

            return null;
        }

        public static string GetFieldNameForTable(string tableName, string columnName)
        {
            XPathNavigator navigator = _fieldNameXmlDocument.Value.CreateNavigator();

            XmlNamespaceManager namespaceManager =
                new XmlNamespaceManager(navigator.NameTable);
            // The field-name elements live in a namespace, so every step of the path needs the ud
            // prefix bound here; unprefixed names would match nothing.
            namespaceManager.AddNamespace("ud", "http://www.syvibextech.com");

            // For example, table "T" and column "C" select
            // /ud:FieldNames/ud:Table[@name='T']/ud:Field[@name='C'], and that element's text is
            // used as the resource key.
            string fieldNameKey =
                navigator.SelectSingleNode(
                    string.Format(
                        "/ud:FieldNames/ud:Table[@name='{0}']/ud:Field[@name='{1}']",
                        tableName,
                        columnName),
                    namespaceManager)?.Value;

            if (!string.IsNullOrWhiteSpace(fieldNameKey))
            {
                return CultureResources.GetString(fieldNameKey);
            }

            return null;
        }

        public static XPathDocument GetLocationMapping()
        {
            return _locationMappingXmlDocument.Value;
        }

        /// <summary>
        /// Returns null when no Panel row has the given id.
        /// </summary>
        public static DeviceItemData GetPanelData(IDbCommand dbCommand, int panelId)
        {
            try
            {
                // Clearing the parameters both before and after lets the same command serve other
                // queries without a stale @panelId.
                dbCommand.Parameters.Clear();
                dbCommand.CommandText = "SELECT Caption, HWId, FwVersion, SerialNumber, PortBaudRate FROM Panel WHERE Id = @panelId";
                dbCommand.AddParameter("@panelId", DbType.Int32).Value = panelId;

                using (IDataReader reader = dbCommand.ExecuteReader())
                {
                    if (!reader.Read())
                    {
                        return (null);
                    }

                    int columnIndex;
                    string panelCaption;
                    string panelHWId;
                    string panelFwVersion;
                    string panelSerialNumber;

                    // Each column is looked up by name and read only when it is not DB null, so
                    // null text columns become null strings.
                    columnIndex = reader.GetOrdinal("Caption");

                    panelCaption = !reader.IsDBNull(columnIndex) ?
                        reader.GetString(columnIndex) : null;

                    columnIndex = reader.GetOrdinal("HWId");

                    panelHWId = !reader.IsDBNull(columnIndex) ?
                        reader.GetString(columnIndex) : null;

                    columnIndex = reader.GetOrdinal("FwVersion");

                    panelFwVersion = !reader.IsDBNull(columnIndex) ?
                        reader.GetString(columnIndex) : null;

                    columnIndex = reader.GetOrdinal("SerialNumber");

                    panelSerialNumber = !reader.IsDBNull(columnIndex) ?
                        reader.GetString(columnIndex) : null;

                    int baudRate;
                    columnIndex = reader.GetOrdinal("PortBaudRate");

                    // A null baud rate becomes -1, which makes the check below leave the firmware
                    // text as stored.
                    baudRate = !reader.IsDBNull(columnIndex) ?
                        reader.GetInt32(columnIndex) : -1;

                    if (baudRate >= 0)
                    {
                        // For example, FwVersion "V" with baud rate 9600 becomes "V|9600".
                        // VersionDataFor later splits on the bar and compares the part after it
                        // with each entry's Unisource.
                        panelFwVersion = string.Format("{0}|{1}", panelFwVersion, baudRate);
                    }

                    // Model is the PanelModel value whose name equals HWId exactly, or 0 when HWId
                    // is null or names no member. Index is fixed at 1 and Language at 0.
                    return (new DeviceItemData

                                {
                                    Id = panelId,
                                    Index = 1,
                                    Caption = panelCaption,
                                    Model =
                                        panelHWId != null && Enum.IsDefined(typeof(PanelModel), panelHWId) ?
                                            (int)Enum.Parse(typeof(PanelModel), panelHWId) :
                                            0,
                                    FwVersion = panelFwVersion,
                                    SerialNo = panelSerialNumber,
                                    Language = 0
                                });
                }
            }
            finally
            {
                // Runs on every exit, including an exception from the reader.
                dbCommand.Parameters.Clear();
            }
        }

        /// <summary>
        /// Scans every firmware entry of every model. With no entries at all, the result stays
        /// int.MinValue.
        /// </summary>
        public static int GetHighestVariant()
        {
            int highestVariant = int.MinValue;

            foreach (KeyValuePair<PanelModel, PanelModelData> mad in _panelModelDataMap.Value)
            {
                foreach (FirmwareEntry pd in mad.Value._panelVeresionDatas)
                {
                    if (highestVariant < pd.Version.Variant)
                    {
                        highestVariant = pd.Version.Variant;
                    }
                }
            }

            return highestVariant;
        }

        /// <summary>
        /// Returns true as soon as any firmware entry of any model has this variant, and false if
        /// none does.
        /// </summary>
        public static bool IsVariantSupported(int variant)
        {
            foreach (KeyValuePair<PanelModel, PanelModelData> mad in _panelModelDataMap.Value)
            {
                foreach (FirmwareEntry pd in mad.Value._panelVeresionDatas)
                {
                    if (pd.Version.Variant == variant)
                    {
                        return (true);
                    }
                }
            }

            return (false);
        }

        /// <summary>
        /// Indexes the dictionary directly, so a model absent from the PanelModelData document
        /// throws KeyNotFoundException.
        /// </summary>
        public static PanelModelData ValueOf(PanelModel model)
        {
            return (_panelModelDataMap.Value[model]);
        }

        /// <summary>
        /// The panel data only gates the result: any non-null value gets the same shared location
        /// parser, and null gets null.
        /// </summary>
        public static XmlLocationParser GetLocationDevice(DeviceItemData curentPanelData)
        {
            if (curentPanelData != null)
            {
                return (_locationParser.Value);
            }

            return (null);
        }

        public static TypeMaker GetTypeMaker(IUdFailureLog failureLog, DeviceItemData panelData)
        {
            if (panelData == null)
            {
                return (null);
            }

            // Throws NotSupportedException when the firmware text matches no entry of the model.
            FirmwareEntry pd =
                ValueOf((PanelModel)panelData.Model).VersionDataFor(panelData.FwVersion);

            // The using disposes the common stream when the method returns, so TypeMaker has to
            // read it during construction.
            using (LoaderStream commonLoader = new LoaderStream("SYTELOR.Utilities.Configuration.Static.Common.xml"))
            {
                // The context carries the entry's control definition and no history. A missing
                // version falls back to int.MaxValue as the variant.
                DefaultLoaderContext context =
                    new DefaultLoaderContext(
                        pd.ControlDefinition,
                        pd.Version?.Variant ?? int.MaxValue,
                        true,
                        null);

                return (new TypeMaker(
                                failureLog,
                                _locationParser.Value,
                                context,
                                CultureResources.GetString,
                                "SYTELOR.Utilities.Configuration.Static.QueryTypes.xml",
                                commonLoader));
            }
        }

        /// <summary>
        /// This is an iterator, so nothing runs, including the firmware lookup, until the result is
        /// enumerated, and each enumeration repeats the query.
        /// </summary>
        public static IEnumerable<TDeviceData>
            ReadAllDevices(DeviceItemData panelData)
        {
            // Null panel data yields nothing. A firmware text that matches no entry throws
            // NotSupportedException during enumeration.
            if ((panelData != null) &&
                (ValueOf((PanelModel)panelData.Model).VersionDataFor(panelData.FwVersion) != null))
            {
                XPathNavigator navigator = _fieldNameXmlDocument.Value.CreateNavigator();

                XmlNamespaceManager namespaceManager =
                    new XmlNamespaceManager(navigator.NameTable);

                namespaceManager.AddNamespace("ud", "http://www.syvibextech.com");

                foreach (XPathNavigator device in
                         navigator.Select(
                             @"/ud:FieldNames/ud:Table", namespaceManager))
                {
                    // Yields one record per Table element of the field-names document. A missing
                    // name, tableName or keyFieldName gives null, and a missing maxRecordsLimit
                    // gives -1.
                    yield return (
                        new TDeviceData
                                {
                                    DeviceName =
                                        device.SelectSingleNode("@name")?.Value,
                                    MaxRecordsLimit =
                                        device.SelectSingleNode("@maxRecordsLimit")?.ValueAsInt ??
                                        -1,
                                    TableName =
                                        device.SelectSingleNode("@tableName")?.Value,
                                    KeyFieldName =
                                        device.SelectSingleNode("@keyFieldName")?.Value
                                });
                }
            }
        }

        /// <summary>
        /// Works like GetTypeMaker, but the context comes from DefaultContext, so it also carries
        /// the firmware's history control versions.
        /// </summary>
        public static XmlPropertyParser
            GetPropertyParser(IUdFailureLog failureLog, DeviceItemData curentPanelData)
        {
            if (curentPanelData == null)
            {
                return (null);
            }

            FirmwareEntry pd =
                ValueOf((PanelModel)curentPanelData.Model).
                    VersionDataFor(curentPanelData.FwVersion);

            // Each call opens a fresh stream of the field-names resource, which is disposed once
            // the parser has been constructed.
            using (Stream s = _fieldNameXmlDocument.GetDocumentStream())
            {
                return (new XmlPropertyParser(failureLog, s, pd.DefaultContext(true), CultureResources.GetString, "http://www.syvibextech.com"));
            }
        }

        /// <summary>
        /// Several entries can share a version and differ only in unisource, hence Distinct.
        /// Array.Sort orders the texts as strings, so a version text starting "10" sorts before one
        /// starting "9".
        /// </summary>
        public string[] FirmwareList
        {
            get
            {
                string[] firmwareVersions =
                    _panelVeresionDatas.Select(pd => pd.Version.ToString()).Distinct().ToArray();
                Array.Sort(firmwareVersions);
                return (firmwareVersions);
            }
        }

        /// <summary>
        /// Normalizes the given firmware text to the version text of the matching entry. Only the
        /// variant is compared, so the result can differ from the input.
        /// </summary>
        public string FindFirmwareVersion(string version)
        {
            return (VersionDataFor(version)?.Version?.ToString());
        }

        /// <summary>
        /// For example, a model named A whose matching entry has variant 2 gives
        /// "SYTELOR.Utilities.Configuration.A2.xml". The entry's own ControlDefinition is not used
        /// here.
        /// </summary>
        public string GetControlDefinition(string firmwareVersion)
        {
            FirmwareEntry pd = VersionDataFor(firmwareVersion);

            if (pd == null)
            {
                return (null);
            }

            return (
                "SYTELOR.Utilities.Configuration." +
                Model.ToString() +
                pd.Version.Variant +
                ".xml");
        }

        /// <summary>
        /// Returns an explicit context carrying the history control versions of the matching entry.
        /// </summary>
        public ILoaderContext GetLoaderContext(string firmwareVersion)
        {
            return (VersionDataFor(firmwareVersion).DefaultContext(true));
        }

        #endregion Public Methods

        #region Internal Static Methods

        /// <summary>
        /// Builds the model-independent TypeMaker that IocExtensions registers: no control
        /// definition, variant int.MaxValue, and a non-explicit context without history.
        /// </summary>
        internal static TypeMaker
            CreateTypeMaker(IUdFailureLog failureLog)
        {
            using (LoaderStream loaderStream = new LoaderStream("SYTELOR.Utilities.Configuration.Static.Common.xml"))
            {
                DefaultLoaderContext context = new DefaultLoaderContext(null, int.MaxValue, false, null);

                return new TypeMaker(
                    failureLog,
                    _locationParser.Value,
                    context,
                    CultureResources.GetString,
                    "SYTELOR.Utilities.Configuration.Static.QueryTypes.xml",
                    loaderStream);
            }
        }

        #endregion Internal Static Methods


        #region Private Methods

        /// <summary>
        /// Splits text like "V|9600" on the bar. The first part becomes a PanelVersion, and the
        /// second is the unisource, defaulting to "RS232" when absent; any further parts are
        /// ignored.
        /// </summary>
        private FirmwareEntry VersionDataFor(string version)
        {
            string[] parts = version.Split('|');
            PanelVersion pv = new PanelVersion(parts[0]);
            string unisource = parts.Length >= 2 ? parts[1] : "RS232";

            // Only the variant and the unisource are compared, the latter ordinally, and the first
            // entry in document order wins.
            foreach (FirmwareEntry versionData in _panelVeresionDatas)
            {
                if ((versionData.Version.Variant == pv.Variant) &&
                    (string.Equals(versionData.Unisource, unisource, StringComparison.Ordinal)))
                {
                    return versionData;
                }
            }

            // When nothing matches, every caller ends in NotSupportedException. A null version
            // fails earlier, with NullReferenceException from Split.
            throw new NotSupportedException();
        }

        #endregion Private Methods

        #region Private Nested Types

        private sealed partial class PanelModelCache : LazyWeakReference<IDictionary<PanelModel, PanelModelData>>
        {
            /// <summary>
            /// Reads the firmware entries of a PanelModel element: each Firmware element has the
            /// version, unisource and control definition as attributes, and its History children
            /// give the control versions by name.
            /// </summary>
            private static ICollection<FirmwareEntry> CreateFor(XPathNavigator model)
            {
                // GetAttribute yields an empty string for a missing attribute, so a History
                // element without a version makes int.Parse throw. A name repeated within one
                // Firmware element makes Add throw.
                List<FirmwareEntry> entries = new List<FirmwareEntry>();
                foreach (XPathNavigator firmware in model.Select(@"Firmware"))
                {
                    Dictionary<string, int> history = new Dictionary<string, int>(StringComparer.Ordinal);
                    foreach (XPathNavigator control in firmware.Select(@"History"))
                    {
                        history.Add(control.GetAttribute("name", string.Empty), int.Parse(control.GetAttribute("version", string.Empty), CultureInfo.InvariantCulture));
                    }
                    entries.Add(new FirmwareEntry(new PanelVersion(firmware.GetAttribute("version", string.Empty)),
                                                  firmware.GetAttribute("controlDefinition", string.Empty),
                                                  firmware.GetAttribute("unisource", string.Empty),
                                                  history));
                }
                return entries;
            }

            #region Protected Methods

            /// <summary>
            /// Builds the map from the PanelModelData document. Each PanelModel element's name
            /// attribute is parsed as a PanelModel member, and its Firmware children become that
            /// model's entries.
            /// </summary>
            protected override IDictionary<PanelModel, PanelModelData>
                CreateInstance()
            {
                XPathDocument doc =
                    new LazyWeakXPathDocument("SYTELOR.Utilities.Configuration.PanelModelData.xml").Value;

                Dictionary<PanelModel, PanelModelData> map =
                    new Dictionary<PanelModel, PanelModelData>();

                foreach (XPathNavigator navigator in
                            doc.CreateNavigator().Select(@"/PanelModelData/PanelModel"))
                {
                    // A missing name attribute, or one that is not a PanelModel member, makes
                    // Enum.Parse throw and stops the whole map from being built.
                    PanelModel model =
                            (PanelModel)Enum.Parse(typeof(PanelModel),
                            navigator.SelectSingleNode(@"@name")?.Value);

                    ICollection<FirmwareEntry> panelVersionDatas =
                        CreateFor(navigator);

                    // Two PanelModel elements with the same name make Add throw.
                    map.Add(model, new PanelModelData(model, panelVersionDatas));
                }

                return (map);
            }

            #endregion Protected Methods
        }

       internal sealed partial class FirmwareEntry
        {
            #region Private Fields

            private readonly IDictionary<string, int> _historyControlVersions;
            private readonly PanelVersion _version;
            private readonly string _unisource;
            /// <summary>
            /// Set only through the private setter, from the constructor.
            /// </summary>
            private string _controlDefinition;

            #endregion Private Fields

            #region Internal Constructors

            internal FirmwareEntry(
                PanelVersion version,
                string controlDefinition,
                string unisource,
                IDictionary<string, int> historyControlVersions)
            {
                _version = version;
                ControlDefinition = controlDefinition;
                _unisource = unisource;

                // The history is copied into a new ordinal dictionary, so later changes to the
                // caller's dictionary do not reach this entry.
                _historyControlVersions = new Dictionary<string, int>(StringComparer.Ordinal);

                foreach (string key in historyControlVersions.Keys)
                {
                    _historyControlVersions.Add(key, historyControlVersions[key]);
                }
            }

            #endregion Internal Constructors

            internal PanelVersion Version => _version;

            internal string Unisource => _unisource;

            internal string ControlDefinition
            {
                get => _controlDefinition;
                private set => _controlDefinition = value;
            }

            /// <summary>
            /// The loader context of this firmware: its control definition and variant, with the
            /// control versions of its history.
            /// </summary>
            internal ILoaderContext DefaultContext(bool isExplicit)
            {
                return new DefaultLoaderContext(_controlDefinition, _version.Variant, isExplicit, _historyControlVersions);
            }
        }

        #endregion Private Nested Types
    }
}
