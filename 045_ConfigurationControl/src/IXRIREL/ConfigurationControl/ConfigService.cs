/*
 * Backs a panel configuration editor. It loads a panel's model- and firmware-specific menu tree,
 * type maker and property parser from the database, then drives a device list box and a property
 * grid through callback properties that the host assigns. The host sets DeviceListControl, calls
 * Initialize, then sets GetSelectedEntityData and calls AfterEntitySelect. Device selections come
 * back through OnDevicesSelected, and grid edits arrive through DataGridValueChanged; both write
 * or load data for every key in selectedKeys and reapply derived settings. Add, delete, report,
 * search and advanced-mode actions are bound to the tree's context menus by action name, and the
 * shared connection and command are created on first use and released by Dispose.
 */
using System;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Text;
using System.Xml;
using System.Windows.Forms;
using UdPluginApi.Events;
using UdPluginApi.Plugin;
using UdPluginApi.Data;
using ZalvaRel.Tools;
using ZalvaRel.Extensions;
using ZalvaRel.Configuration;
using IXRIREL.Utilities;
using IXRIREL.Config;
using IXRIREL.PanelManager;
using ZalvaRel.IoC;
using ZalvaRel.CustomReports;
using System.Globalization;
using System.Linq;
using UdPluginApi.Utilities;
using UdPluginApi.Framework;
using UdPluginApi.Framework.Context;
using System.Collections.Specialized;
using SqlCommandBuilder = ZalvaRel.Configuration.SqlCommandBuilder;

namespace IXRIREL.ConfigurationControl {
    /// <summary>
    /// One instance serves one panel: currentPanelId is taken from the context at construction and
    /// every query and event in the class uses it.
    /// </summary>
    public class ConfigService : IConfigService, IDisposable {
        private readonly IUdFailureLog failureLog;
        /// <summary>
        /// Permission flags are resolved once in the constructor, so later changes to the context's
        /// authorizations are not seen by this instance.
        /// </summary>
        private readonly bool auxView, auxEdit, auxEditSettings;
        private readonly bool deviceAtsView;
        /// <summary>
        /// Read from the panels table during LoadPanelData. IsOwnDeviceSelected compares output
        /// group keys against it.
        /// </summary>
        private int ownDeviceIndex;
        private UdCustomReportsManager customReportsManager;
        /// <summary>
        /// Created on first use by GetSharedConnection and shared by every query run through
        /// GetSharedCommand. Closed and disposed in Dispose.
        /// </summary>
        private IDbConnection dbConnection;
        private IDbCommand dbCommand;
        private DevicesList deviceList;
        private TypeMaker typeMaker;
        private XmlPropertyParser propParser;
        /// <summary>
        /// The tree entity currently shown. DataEntityElementSelected replaces it from
        /// GetSelectedEntityData, and the add, delete, report and property-change handlers read it.
        /// </summary>
        private TTreeDeviceData currentNodeData;
        /// <summary>
        /// Rebuilt for each entity selection. It holds the property bag bound to the grid and does
        /// record creation, deletion and loading for currentNodeData.
        /// </summary>
        private PropertyBuilder currentProperties;
        /// <summary>
        /// Menu tree nodes taken from the loader. They are used to bind the context menu actions
        /// and are passed whole to the HTML report builder.
        /// </summary>
        private List<TTreeDeviceData> allMenus;
        private int currentPanelId;
        private XmlLocationParser propLocationDevice;
        private ATS1000DeviceTreeDef menuLoader;
        private DeviceItemData panelMainData;
        private ImageList imgList;
        private ListBox lbDevices;
        private IConfigServiceExtra communicationService;
        private IUdContext udContext;
        private bool readOnlyAccess;
        private TypeEditorClass editors;
        private System.Action<object, bool> propertyDataSet;
        private System.Action refreshPropertyEditor;
        private System.Action<string> onSelectedDeviceChangeCaption;
        private System.Action onRemoveExtraEditor;
        private ToolStripItemsDelagate addToolStripItems;
        private ToolStripItemsDelagate addToolbarToPropertyGrid;
        private AddPropertyEditorDelegate onExtraGridEditorNeed;
        private TTreeDeviceData selectedEntityData;
        private List<TTreeDeviceData> allEntityData;
        private System.Action<string> selectEntityData;
        private System.Action<string> selectSettingData;
        private System.Action<EventUdConfigurationChanged> configurationChanged;
        private List<TreeNode> allTreeNodeData;
        private System.Func<bool> showApplicationMainScreen;
        private System.Action<int> dgpConverter;
        private RefreshPropertyEditorDelegate onRefreshPropertyGridEditor;
        /// <summary>
        /// Database keys of the devices selected in the list. Every write and property load applies
        /// to all of them at once. OnDevicesSelected refills it; for entities without an index
        /// field it holds only the panel id.
        /// </summary>
        private readonly System.Collections.Generic.List<long> selectedKeys = new List<long>();
        /// <summary>
        /// Per device type, the list indexes last selected, so that reselecting an entity restores
        /// its selection. The constructor stores the caller's dictionary itself, so changes made
        /// here are visible to the caller.
        /// </summary>
        private Dictionary<string, List<int>> selectedDevicesIndexes = new Dictionary<string, List<int>>();

        /// <summary>
        /// Resolves the logging, panel identity and authorization services from the context and
        /// builds the custom reports manager from the extra service's report provider. No panel
        /// data is read until Initialize.
        /// </summary>
        public ConfigService(IUdContext udContext, IConfigServiceExtra configServiceExtra, bool readOnlyAccess, Dictionary<string, List<int>> selectedDevicesIndexes) {
            failureLog = udContext.Resolve<IUdFailureLog>();
            currentPanelId = udContext.Resolve<IUdContextInfo>().DeviceIdentifier;
            customReportsManager = new UdCustomReportsManager(failureLog, configServiceExtra.GetUserReportProvider(udContext));
            communicationService = configServiceExtra;
            this.udContext = udContext;
            this.readOnlyAccess = readOnlyAccess;
            IUdContextAuthorization Authorizations = udContext.Resolve<IUdContextAuthorization>();
            auxEdit = Authorizations.IsAuthorized(UdPermissionType.PanelAdvancedSettingsModify);
            auxEditSettings = Authorizations.IsAuthorized(UdPermissionType.PanelAdvancedSettingsAdd);
            auxView = Authorizations.IsAuthorized(UdPermissionType.PanelAdvancedSettingsView);
            deviceAtsView = Authorizations.IsAuthorized(UdPermissionType.PanelAtsSettingsView);
            this.selectedDevicesIndexes = selectedDevicesIndexes;
        }

        /// <summary>
        /// The first call creates the connection and returns it as the factory made it. Later calls
        /// open it when its state is Closed; any other state, such as Open, is returned unchanged.
        /// </summary>
        private IDbConnection GetSharedConnection() {
            if ((dbConnection == null)) {
                dbConnection = this.udContext.Resolve<IUdDbConnectionFactory>().CreateConnection();
                return dbConnection;
            }

            if (dbConnection.State == ConnectionState.Closed) {
                dbConnection.Open();
                return dbConnection;
            }

            return dbConnection;
        }

        /// <summary>
        /// Creates one command on the shared connection on the first call and returns that same
        /// instance afterward. All callers therefore share its CommandText and parameters.
        /// </summary>
        private IDbCommand GetSharedCommand() {
            if ((dbCommand == null)) {
                dbCommand = GetSharedConnection().CreateCommand();
                return dbCommand;
            }

            return dbCommand;
        }

        /// <summary>
        /// Runs once from Initialize. If PanelModelData finds no data for currentPanelId, the
        /// method returns early and leaves typeMaker, propParser, menuLoader, deviceList and
        /// editors at null.
        /// </summary>
        private void LoadPanelData() {
            panelMainData = PanelModelData.GetPanelData(GetSharedCommand(), currentPanelId);
            if (panelMainData == null) {
                return;
            }

            ownDeviceIndex = ReadOwnDeviceIndex();
            // The location parser, type maker, property parser and menu definition all come from
            // the same PanelModelData and the panel's FwVersion.
            PanelModelData modelData = PanelModelData.ValueOf((PanelModel)panelMainData.Model);
            propLocationDevice = modelData.GetLocationDevice(panelMainData.FwVersion);
            typeMaker = modelData.GetTypeMaker(failureLog, panelMainData.FwVersion);
            propParser = modelData.GetPropertyParser(failureLog, panelMainData.FwVersion);
            // The image list is created before the tree loader and the device list because both
            // constructors take it.
            imgList = ImageResources.CreateImageList();

            // The menu definition stream is needed only while the loader parses it and is disposed
            // right after. IsEntityAccessible is passed so the loader can ask for access per
            // entity type.
            using (LoaderStream stream = new LoaderStream(modelData.GetMenuTreeDefinition(panelMainData.FwVersion))) {
                menuLoader = new ATS1000DeviceTreeDef(modelData.GetLoaderContext(panelMainData.FwVersion), stream, imgList, CultureResources.GetString, IsEntityAccessible);
            }

            // The nodes returned by SelectCustomNodes(null) are copied into a new list.
            allMenus = new List<TTreeDeviceData>(menuLoader.SelectCustomNodes(null));
            // DevicesList takes lbDevices, so DeviceListControl must be set before Initialize.
            // OnDevicesSelected is handed over as the selection callback.
            deviceList = new DevicesList(failureLog, lbDevices, OnDevicesSelected, typeMaker, imgList, CultureResources.GetString, PanelDeviceSql.DeviceEntryExists, readOnlyAccess);
            // editors must exist before the context menus are bound, because the
            // ConfigurationEditorHost instances created there take it.
            editors = communicationService.Initialize(GetSharedCommand(), typeMaker, currentPanelId, propParser, propLocationDevice);
            // Binding runs last because the bound actions use typeMaker, propParser, editors and
            // the shared command set above.
            Event_ManipulateTreeNodeData(allMenus);
        }

        /// <summary>
        /// Walks every node's context menu descriptors and attaches the handler that matches each
        /// ActionName. Names not listed in the switch keep whatever action they had. SetAction
        /// takes a plain action, while SetReturnAction takes a factory that builds a toolbar item.
        /// </summary>
        private void Event_ManipulateTreeNodeData(List<TTreeDeviceData> treeNodeDataCollection) {
            for (int i = 0; i <= (treeNodeDataCollection.Count - 1); i++) {
                if ((treeNodeDataCollection[i].ContextMenuList != null)) {
                    for (int j = 0; j <= (treeNodeDataCollection[i].ContextMenuList.Length - 1); j++) {
                        string actionName = treeNodeDataCollection[i].ContextMenuList[j].ActionName;
                        switch (actionName) {
                            case "defaultValues":
                                // Each descriptor gets its own ConfigurationEditorHost, built now
                                // with the current parser, type maker and editors. The host
                                // receives the ConfigurationChanged delegate current at binding
                                // time, so a handler assigned after Initialize does not reach it.
                                treeNodeDataCollection[i].ContextMenuList[j].SetAction(new ConfigurationEditorHost(failureLog, GetSharedCommand(), typeMaker, currentPanelId, propParser, editors, ConfigurationChanged).DeleteItems);
                                break;
                            case "defaultValueOfSelectedProperty":
                                treeNodeDataCollection[i].ContextMenuList[j].SetAction(new ConfigurationEditorHost(failureLog, GetSharedCommand(), typeMaker, currentPanelId, propParser, editors, ConfigurationChanged).ShowEditor);
                                break;
                            case "addDevice":
                                treeNodeDataCollection[i].ContextMenuList[j].SetAction(AddNewDevice);
                                break;
                            case "deleteDevice":
                                treeNodeDataCollection[i].ContextMenuList[j].SetAction(DeleteEntity);
                                break;
                            case "addDeviceOnLocation":
                                treeNodeDataCollection[i].ContextMenuList[j].SetAction(AddNewRecordsOnLocation);
                                break;
                            case "reports":
                                treeNodeDataCollection[i].ContextMenuList[j].SetReturnAction(CreateReportsButton);
                                break;
                            case "customReports":
                                treeNodeDataCollection[i].ContextMenuList[j].SetReturnAction(CreateCustomReportsButton);
                                break;
                            case "searchFor":
                                treeNodeDataCollection[i].ContextMenuList[j].SetAction(SearchSettings);
                                break;
                            case "advancedMode":
                                // The descriptor itself is captured, so the action can check its
                                // NeedWriteAccess when it runs.
                                treeNodeDataCollection[i].ContextMenuList[j].SetAction(CreateAdvancedModeAction(treeNodeDataCollection[i].ContextMenuList[j]));
                                break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Produces an HTML report, an XML delta report, or both, for currentNodeData. Nothing
        /// happens when no entity is selected or the entity has no DevType. With writeOnFile true
        /// the files are only saved; with false, each file is also passed to
        /// PluginReportsPostprocessor.
        /// </summary>
        private void GenerateReports(bool writeOnFile) {
            if (currentNodeData == null) {
                return;
            }

            if (currentNodeData.DevType == null) {
                return;
            }

            PluginSettings settings = PluginSettings.Load(udContext.Resolve<IUdEnvironmentInfo>());

            // The report locations come from plugin settings, read on each call. An empty location
            // skips that report without showing its dialog.
            string htmlPath = settings.htmlReportsLocation;
            string xmlPath = settings.xmlReportsLocation;
            // A single timestamp is taken, so both file names carry the same minute.
            DateTime now = DateTime.Now;

            string fileName = BuildFileName(currentNodeData.Caption, now, ".html");
            SaveFileDialog dialog = new SaveFileDialog();
            dialog.InitialDirectory = htmlPath;
            dialog.FileName = fileName;
            dialog.DefaultExt = ".html";
            dialog.Filter = string.Format("{0}(*.html)|*.html", CultureResources.GetString("htmlFile"), ".html");
            // The && short-circuits: the HTML save dialog opens only when htmlPath is set, and the
            // report is built only if the user confirms.
            bool HtmlGenerate = (!string.IsNullOrEmpty(htmlPath) && dialog.ShowDialog() == DialogResult.OK);

            fileName = BuildFileName(currentNodeData.Caption, now, "FullXmlReport");
            SaveFileDialog dialogXml = new SaveFileDialog();
            dialogXml.InitialDirectory = xmlPath;
            dialogXml.FileName = fileName;
            dialogXml.DefaultExt = ".xml";
            dialogXml.Filter = string.Format("{0}(*.html)|*.html", CultureResources.GetString("htmlFile"), "FullXmlReport");
            // The same rule applies to the XML report. The two dialogs open one after the other,
            // and either can be declined on its own.
            bool XmlGenerate = (!string.IsNullOrEmpty(xmlPath) && dialogXml.ShowDialog() == DialogResult.OK);

            if (HtmlGenerate || XmlGenerate) {
                // The report definition stream named here is opened only when at least one report
                // was confirmed, and it stays open while the builder runs.
                using (LoaderStream stream = new LoaderStream("IXRIREL.ConfigurationControl.StaticResources.staticReports.application.xml")) {
                    var reportBuilder = new ReportBuilder(failureLog,
                                                          "<br>delta:",
                                                          DateTime.Now.ToShortDateString(),
                                                          propParser,
                                                          typeMaker,
                                                          GetSharedCommand(),
                                                          currentPanelId,
                                                          CultureResources.GetString,
                                                          stream,
                                                          editors);
                    var processRepors = new PluginReportsPostprocessor(GetSharedCommand(), currentPanelId);
                    reportBuilder.ExtraReportDelegateList = new List<ExtraReportDelegate>();
                    // Extra report sections from the extra service are added before any
                    // BuildReport call.
                    reportBuilder.ExtraReportDelegateList.AddRange(communicationService.GetExtraReportsData().ToArray());

                    if (HtmlGenerate) {
                        // The HTML report covers the whole allMenus tree and is given the entity
                        // caption. Afterward, Process.Start opens the file with the program the
                        // shell associates with it.
                        reportBuilder.BuildReport(allMenus, dialog.FileName, currentNodeData.Caption, null);
                        if (!writeOnFile) {
                            processRepors.Process(ProcessedReportType.Html, dialog.FileName);
                        }
                        System.Diagnostics.Process.Start(dialog.FileName);
                    }

                    if (XmlGenerate) {
                        // The delta report stream from PanelManager is disposed only after
                        // BuildXmlReport has written the file and post-processing has run.
                        using (var data = new IXRIREL.PanelManager.PanelManager(this.udContext).GetDeltaReport()) {
                            BuildXmlReport(data, dialogXml.FileName, panelMainData.FwVersion);
                            if (!writeOnFile) {
                                processRepors.Process(ProcessedReportType.Xml, dialogXml.FileName);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Loads the XML delta from data and lets PanelManager.PostprocessXmlReport rewrite the
        /// document in place for this panel and firmware version. It then writes the result to path
        /// with indentation. XmlTextWriter creates or overwrites the file at path.
        /// </summary>
        public void BuildXmlReport(Stream data, string path, string fwVersion) {
            var xmlDoc = new XmlDocument();
            // Whitespace from the source is dropped, so Formatting.Indented alone controls the
            // output layout.
            xmlDoc.PreserveWhitespace = false;
            xmlDoc.Load(data);

            IXRIREL.PanelManager.PanelManager.PostprocessXmlReport(typeMaker, this.udContext.Resolve<IValueTranslator>(), xmlDoc, fwVersion, this.udContext.Resolve<IUdDbConnectionFactory>(), currentPanelId);

            using (var writer = new XmlTextWriter(path, System.Text.Encoding.Default)) {
                writer.Formatting = Formatting.Indented;
                xmlDoc.Save(writer);
            }
        }

        /// <summary>
        /// Builds text followed by year.month.day_hour.minute, with no zero padding, then a dot and
        /// the extension if one is given. For example, hour 9 and minute 5 give a time part of 9.5.
        /// A null extension leaves the name without a trailing dot.
        /// </summary>
        private string BuildFileName(string text, DateTime now, string extension) {
            var buffer = new StringBuilder();

            buffer.Append(text);
            buffer.Append(now.Year.ToString());
            buffer.Append('.');
            buffer.Append(now.Month.ToString());
            buffer.Append('.');
            buffer.Append(now.Day.ToString());
            buffer.Append('_');
            buffer.Append(now.Hour.ToString());
            buffer.Append('.');
            buffer.Append(now.Minute.ToString());

            if (extension != null) {
                buffer.Append('.');
                buffer.Append(extension);
            }

            return buffer.ToString();
        }

        /// <summary>
        /// Opens the dialog for adding records at chosen locations. The maximum record count from
        /// GetMinMaxValue and the current list size are passed in, and the extra service supplies
        /// the location data and an optional naming function. The dialog calls back into
        /// AddNewRecords to create records and into CheckRecordsIndexes to mark indexes already in
        /// use.
        /// </summary>
        private void AddNewRecordsOnLocation() {
            try {
                int not_used;
                propParser.GetMinMaxValue(currentNodeData.DevType, currentNodeData.IndexField, out not_used);
                GetNewItemNameDelegate nameFunction = null;
                AddNewRecOnLocation addNewRecord = new AddNewRecOnLocation(communicationService.BeforeAddNewAtlocation(currentNodeData, currentPanelId, false, menuLoader, out nameFunction), lbDevices.Items.Count, not_used, CultureResources.GetString, currentNodeData.DevType);
                addNewRecord.Text = string.Format("{0} - {1}", addNewRecord.Text, currentNodeData.Caption);
                addNewRecord.NameFunction = nameFunction;
                addNewRecord.AddNewRecordsAction = AddNewRecords;
                addNewRecord.LocationChangedAction = CheckRecordsIndexes;
                addNewRecord.StartPosition = FormStartPosition.CenterParent;
                addNewRecord.ShowDialog();
            } catch (Exception ex) {
                if (failureLog.LogOn) {
                    failureLog.Write(string.Format("ConfigService. Exception: {0}", ex));
                }

                System.Windows.Forms.MessageBox.Show(ex.Message, CultureResources.GetString("error"), MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Returns a bit mask showing which indexes already exist for this panel, first in
        /// startIndex..lastIndex and then in advancedIndex..advancedIndex+16 when advancedIndex is
        /// positive. Bit n stands for the n-th position checked, counted across both ranges.
        /// </summary>
        private BitVector32 CheckRecordsIndexes(int startIndex, int lastIndex, int advancedIndex) {
            var mask = new BitVector32(0);

            // A range wider than 32 returns mask 0 without any query. For example, startIndex 5
            // and lastIndex 40 differ by 35.
            if ((lastIndex - startIndex) > 32)
                return mask;

            try {
                var sb = new StringBuilder();
                // The WHERE clause limits rows to this panel and to the index values of both
                // ranges, as built by BuildINConditions.
                var range = SqlCommandBuilder.BuildINConditions(currentNodeData.IndexField, startIndex, lastIndex, advancedIndex);
                sb.Append(currentNodeData.PanelField);
                sb.Append("=");
                sb.Append(currentPanelId.ToString());
                sb.Append(" AND ");
                sb.Append(range);
                var indexQuery = SqlCommandBuilder.BuildSelectSQLCommand(currentNodeData.TableName, currentNodeData.IndexField, sb.ToString(), currentNodeData.IndexField);
                var indexes = DBMgr.GetArray(GetSharedCommand(), indexQuery);

                int counter = 1;
                {
                    // For each index i, the inner loop scans the rows in order and stops at a
                    // match or at the first larger id, so the early stop relies on rows arriving
                    // in ascending index order. For example, range 5..8 with rows 6 and 8 sets
                    // bits 1 and 3, giving Data 10.
                    for (int i = startIndex; i <= lastIndex; i++) {
                        foreach (var recordIndexesData in indexes) {
                            int id = Convert.ToInt32(recordIndexesData[0], CultureInfo.InvariantCulture);

                            if (i == id) {
                                mask[1 << (counter - 1)] = true;
                                break;
                            } else if (id > i) {
                                break;
                            }
                        }

                        ++counter;
                    }
                }

                if (advancedIndex > 0) {
                    {
                        // The advanced range continues the counter where the main range ended, so
                        // its bits follow the main range's bits. For example, range 1..4 with
                        // advancedIndex 100 puts index 100 at bit 4 and index 116 at bit 20.
                        for (int i = advancedIndex; i <= (advancedIndex + 16); i++) {
                            foreach (var recordIndexesData in indexes) {
                                int id = Convert.ToInt32(recordIndexesData[0], CultureInfo.InvariantCulture);
                                if (i == id) {
                                    mask[1 << (counter - 1)] = true;
                                    break;
                                } else if (id > i) {
                                    break;
                                }
                            }

                            ++counter;
                        }
                    }
                }
            } catch (Exception ex) {
                if (failureLog.LogOn) {
                    failureLog.Write(string.Format("ConfigService.CheckRecordsIndexes. StartingIndex: {0}, LastIndex: {1}, AdvancedIndex: {2} Exception: {3}", startIndex, lastIndex, advancedIndex, ex));
                }

                System.Windows.Forms.MessageBox.Show(ex.Message, CultureResources.GetString("error"), MessageBoxButtons.OK, MessageBoxIcon.Error);
            }

            return mask;
        }

        /// <summary>
        /// Callback from AddNewRecOnLocation. It creates one record per entry, using the key as the
        /// index and the value as the name. If the entity names a connected record type, a record
        /// with the same index is created for that type too.
        /// </summary>
        private void AddNewRecords(Dictionary<int, string> newRecords) {
            foreach (var record in newRecords) {
                currentProperties.CreateNewRec(currentNodeData, record.Key, record.Value, null);
            }

            TTreeDeviceData activeNode = null;

            if (currentNodeData.AddConnectedRecordType != null) {
                activeNode = menuLoader.GetNodeByType(currentNodeData.AddConnectedRecordType);
            }

            if ((activeNode != null)) {
                // The connected node takes the current node's panel id, and the builder is
                // switched to its type before the records are created.
                activeNode.PanelId = currentNodeData.PanelId;
                currentProperties.PropertyCreator(activeNode.DevType);
                foreach (var record in newRecords) {
                    try {
                        // A SqlException on one connected record is caught, so the remaining
                        // records are still tried.
                        currentProperties.CreateNewRec(activeNode, record.Key, null, null);
                    } catch (SqlException) {
                    }
                }
            }

            // Switches the builder back, so currentProperties describes the selected entity again.
            currentProperties.PropertyCreator(currentNodeData.DevType);

            if (newRecords.Count > 0) {
                if ((ConfigurationChanged != null)) {
                    // The event lists the dictionary keys, which are the new indexes. An empty
                    // dictionary raises nothing.
                    ConfigurationChanged(new EventUdConfigurationChanged(currentNodeData.Caption, newRecords.Keys.ToList<int>(), 202, currentPanelId));
                }
            }

            ToolStripItem[] items = null;
            // The list is rebuilt from the database, and the first item is selected when any
            // record exists.
            if (deviceList.Init(currentNodeData, GetSharedCommand(), currentPanelId, currentProperties, customReportsManager, out items, false) > 0) {
                deviceList.SelectItem(0);
            }
        }

        /// <summary>
        /// Adds records through the AddNewRecord dialog after checking the record limit. The
        /// allowed range comes from GetMinMaxValue for the entity's index field. Auto requests are
        /// not range-checked here.
        /// </summary>
        private void AddNewDevice() {
            int itemsCount = lbDevices.Items.Count;
            int maxCount;
            TPair range = propParser.GetMinMaxValue(currentNodeData.DevType, currentNodeData.IndexField, out maxCount);

            // For example, with maxCount 16 and 16 listed items, another record is refused before
            // the dialog opens.
            if (itemsCount >= maxCount) {
                MessageBox.Show(CultureResources.GetString("maxRecordsReached") + ": " + maxCount.ToString(), CultureResources.GetString("error"), MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }

            AddNewRecord addNewRecord = new AddNewRecord(ENewRec.Auto, CultureResources.GetString);
            addNewRecord.Text = string.Format("{0} - {1} ({2} - {3})", addNewRecord.Text, currentNodeData.Caption, range.first, range.second);
            addNewRecord.StartPosition = FormStartPosition.CenterParent;

            if (addNewRecord.ShowDialog() != DialogResult.OK) {
                return;
            }

            if (addNewRecord.GetAddRecData().addType == ENewRec.Range) {
                // With range 1-64, a Range request from 60 to 70 is refused because 70 is above
                // 64. A Single request is checked only by its fromRange.
                if (addNewRecord.GetAddRecData().fromRange < range.first || addNewRecord.GetAddRecData().toRange > range.second) {
                    MessageBox.Show(CultureResources.GetString("invalidIndex") + "\n" + CultureResources.GetString("allowedRange") + ": " + range.first.ToString() + " - " + range.second.ToString(), CultureResources.GetString("error"), MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return;
                }
            } else if (addNewRecord.GetAddRecData().addType == ENewRec.Single) {
                if (addNewRecord.GetAddRecData().fromRange < range.first || addNewRecord.GetAddRecData().fromRange > range.second) {
                    MessageBox.Show(CultureResources.GetString("invalidIndex") + "\n" + CultureResources.GetString("allowedRange") + ": " + range.first.ToString() + " - " + range.second.ToString(), CultureResources.GetString("error"), MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return;
                }
            }

            Cursor.Current = Cursors.WaitCursor;
            List<int> addedKeys;
            ERangeChecking result;
            int selectedIndex;

            // AddNewRec reports the new database keys and the list position to select.
            try {
                result = currentProperties.AddNewRec(addNewRecord.GetAddRecData(), currentNodeData, out selectedIndex, out addedKeys, null);
            } catch (Exception ex) {
                if (failureLog.LogOn) {
                    failureLog.Write(string.Format("ConfigService.AddNewDevice. Exception: {0}", ex));
                }

                MessageBox.Show(ex.Message, ex.Source, MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }

            Cursor.Current = Cursors.Default;

            // Only for ERangeChecking.Ok: each new key is looked up to get its index for the
            // change event, the extra service is told, and the list is rebuilt and positioned on
            // selectedIndex.
            if (result == ERangeChecking.Ok) {
                if (ConfigurationChanged != null) {
                    var indexes = new List<int>();
                    foreach (int key in addedKeys) {
                        // One query runs per added key; values[0] is the index of the record with
                        // that key.
                        var query = string.Format("SELECT {0} FROM {1} WHERE {2}={3}", currentNodeData.IndexField, currentNodeData.TableName, currentNodeData.KeyField, key);
                        ArrayList values = DBMgr.GetSingleValuesArray(GetSharedCommand(), query);
                        indexes.Add(Convert.ToInt32(values[0]));
                    }

                    ConfigurationChanged(new EventUdConfigurationChanged(currentNodeData.Caption, indexes, 202, currentPanelId));
                }

                ToolStripItem[] items = null;
                // AfterDeviceAdded runs before the list is rebuilt.
                communicationService.AfterDeviceAdded(currentNodeData, addedKeys, panelMainData.Language);
                deviceList.Init(currentNodeData, GetSharedCommand(), currentPanelId, currentProperties, customReportsManager, out items, false);
                deviceList.SelectItem(selectedIndex);
                return;
            }

            // Any other ERangeChecking result leaves the list as it is and shows recordNotAdded.
            MessageBox.Show(CultureResources.GetString("recordNotAdded"), CultureResources.GetString("information"), MessageBoxButtons.OK, MessageBoxIcon.Information);
        }

        /// <summary>
        /// Save menu item: the reports are written without post-processing.
        /// </summary>
        private void OnSaveReportClick(object sender, EventArgs e) {
            GenerateReports(true);
        }

        /// <summary>
        /// Process menu item: the reports are written and then passed to
        /// PluginReportsPostprocessor.
        /// </summary>
        private void OnProcessReportClick(object sender, EventArgs e) {
            GenerateReports(false);
        }

        /// <summary>
        /// Builds a drop-down with save and process items, wired to the two handlers above.
        /// </summary>
        private ToolStripItem CreateReportsButton() {
            ToolStripDropDownButton button = new ToolStripDropDownButton(null, LocalizedStrings.GetBitmapResource6());
            ToolStripMenuItem saveItem = new ToolStripMenuItem(LocalizedStrings.GetStringResource16(), null, OnSaveReportClick);
            ToolStripMenuItem processItem = new ToolStripMenuItem(LocalizedStrings.GetStringResource18(), null, OnProcessReportClick);
            saveItem.ToolTipText = LocalizedStrings.GetStringResource17();
            processItem.ToolTipText = LocalizedStrings.GetStringResource19();
            button.DropDownItems.Add(saveItem);
            button.DropDownItems.Add(processItem);
            return button;
        }

        /// <summary>
        /// Returns null when there is no reports manager or no custom program for the entity's
        /// DevType. Otherwise the program fills the drop-down with its own menu for this panel.
        /// </summary>
        private ToolStripItem CreateCustomReportsButton() {
            if (customReportsManager != null) {
                IUdCustomReportProgram program = customReportsManager.LoadProgram(currentNodeData.DevType);
                if (program != null) {
                    ToolStripDropDownButton button = new ToolStripDropDownButton(null, LocalizedStrings.GetBitmapResource3());
                    button.ToolTipText = LocalizedStrings.GetStringResource6();
                    program.SetupMenu(currentPanelId, GetSharedCommand(), button);
                    return button;
                }
            }

            return null;
        }

        /// <summary>
        /// Builds a property bag for every entity in GetAllEntityData and opens the search form. On
        /// OK, the form navigates through SelectEntityData and SelectSettingData. Any exception,
        /// for example a null GetAllEntityData, ends the action without a message.
        /// </summary>
        private void SearchSettings() {
            try {
                var propertyBags = new Dictionary<TTreeDeviceData, PropBag>();
                foreach (TTreeDeviceData entity in GetAllEntityData) {
                    // Dictionary.Add throws on a duplicate entity, and the catch below also
                    // absorbs that.
                    propertyBags.Add(entity, currentProperties.PropertyBagCreator(entity.DevType));
                }

                SearchForSettings searchForm = new SearchForSettings(currentProperties, propertyBags, SelectEntityData, SelectSettingData);
                if (searchForm.ShowDialog() == DialogResult.OK) {
                    searchForm.GoToSettings();
                }
            } catch (Exception) {
            }
        }

        /// <summary>
        /// Runs one DELETE per index on the given table for the panel, using the command passed in.
        /// An empty sequence runs nothing.
        /// </summary>
        private static void DeleteDevice(IEnumerable<int> indexes, string tableName, int panelId, IDbCommand command) {
            foreach (int index in indexes) {
                string query = string.Format("DELETE FROM {0} WHERE index={1} AND panelId={2}", tableName, index, panelId);
                DBMgr.ModifyData(command, query);
            }
        }

        /// <summary>
        /// Deletes the selected list records only after several gates pass: a non-empty selection,
        /// the extra service's DeleteForbiden check, a user confirmation showing the count, and
        /// BeforeItemDelete. If any gate fails, the method ends with nothing deleted.
        /// </summary>
        private void DeleteEntity(ICollection<int> selectedIndexes) {
            if (selectedIndexes.Count == 0)
                return;

            // The method goes on only when DeleteForbiden returns true.
            if (!communicationService.DeleteForbiden(currentNodeData.DevType, deviceList.GetSelectedItemsFullData()))
                return;

            // The resource string's format item receives the count, and the invariant culture
            // formats the number.
            string questionBody = string.Format(CultureInfo.InvariantCulture, CultureResources.GetString("deleteRecordsQuestion"), selectedIndexes.Count);
            if (DialogResult.Cancel == MessageBox.Show(null, questionBody, CultureResources.GetString("warning"), MessageBoxButtons.OKCancel, MessageBoxIcon.Warning)) {
                return;
            }

            if (communicationService.BeforeItemDelete(selectedIndexes, currentNodeData, menuLoader) == RelatedItemService.canceled)
                return;

            currentProperties.DeleteRecord(deviceList.GetSelectedItemsFullData(), currentNodeData, null);
            string devType = currentNodeData.DevType;

            if (currentNodeData.DeleteConnectedRecordType != null) {
                // The selection is read before deviceList.Init below, so it still names the
                // deleted records. The dependent table loses the rows with the same indexes.
                var indexes = deviceList.GetSelectedItemsIndexes();
                var dependentDevice = menuLoader.GetNodeByType(currentNodeData.DeleteConnectedRecordType);
                if ((dependentDevice != null)) {
                    DeleteDevice(indexes, dependentDevice.TableName, currentPanelId, GetSharedCommand());
                }

                menuLoader.GetNodeByType(devType);
            }

            ToolStripItem[] allToolStripitems = null;
            // After the refresh, the first remaining item is selected, or the grid is cleared when
            // no items remain.
            if (deviceList.Init(currentNodeData, GetSharedCommand(), currentPanelId, currentProperties, customReportsManager, out allToolStripitems, false) > 0) {
                deviceList.SelectItem(0);
            } else if ((PropertyDataSet != null)) {
                PropertyDataSet(null, false);
            }

            if ((ConfigurationChanged != null)) {
                List<int> entityIndexes = new List<int>();
                // The event carries the indexes passed in, not database keys.
                entityIndexes.AddRange(selectedIndexes.Cast<int>().ToList<int>());
                ConfigurationChanged(new EventUdConfigurationChanged(currentNodeData.Caption, entityIndexes, 203, currentPanelId));
            }

            if (OnRemoveExtraEditor != null) {
                OnRemoveExtraEditor();
            }
        }

        /// <summary>
        /// Returns an action that reads currentNodeData when clicked, not when created. Descriptors
        /// that need write access require auxEditSettings or auxEdit; others require auxView or
        /// auxEdit. Without the permission, the click does nothing.
        /// </summary>
        private System.Action CreateAdvancedModeAction(ContextMenuDescriptor contextmenu) {
            return delegate {

                if (contextmenu.NeedWriteAccess) {
                    if (auxEditSettings || auxEdit) {
                        communicationService.AdvancedModeSetter(GetSharedCommand(), currentNodeData, currentPanelId);
                    }
                } else {
                    if (auxView || auxEdit) {
                        communicationService.AdvancedModeSetter(GetSharedCommand(), currentNodeData, currentPanelId);
                    }
                }
            };
        }

        /// <summary>
        /// Returns true when the change must be rejected. That happens only when the property is an
        /// extra-grid selector field, its integer value changed, and the user answers Cancel to the
        /// warning; null converts to 0. For example, a selector going from 2 to 3 with OK returns
        /// false and the change proceeds.
        /// </summary>
        private bool ConfirmExtraGridDataReset(string advancedProperty, object newValue, object oldvalue) {
            if (currentNodeData.ExtraGridData != null && currentNodeData.ExtraGridData.Any(x => x.FieldName == advancedProperty)) {
                var oldValue = Convert.ToInt32(oldvalue, CultureInfo.InvariantCulture);
                var currentValue = Convert.ToInt32(newValue, CultureInfo.InvariantCulture);
                if (oldValue != currentValue) {
                    DialogResult result = MessageBox.Show(null, CultureResources.GetString("deleteExtraGridDataQuestion"), CultureResources.GetString("warning"), MessageBoxButtons.OKCancel, MessageBoxIcon.Warning);
                    return result == DialogResult.Cancel ? true : false;
                }
            }
            return false;
        }

        /// <summary>
        /// Handles one edit in the main grid. The new value first passes the extra-grid
        /// confirmation and the extra service check, and is then written for all selectedKeys.
        /// After that, device entries for the touched records are cleared, extra grids are swapped
        /// if a selector field changed, and dependent settings are reapplied.
        /// </summary>
        private void OnPropertyValueChanged(PropertyValueChangedEventArgs e) {
            var propSpec = (PropertySpecDescriptor)e.ChangedItem.PropertyDescriptor;
            var currValue = e.ChangedItem.Value;
            var oldValue = e.OldValue;

            // On rejection, the properties are reloaded from the database, so the grid shows the
            // stored value again.
            if (ConfirmExtraGridDataReset(propSpec.GetPropId, currValue, oldValue)) {
                currentProperties.FillPropertiesWithData(currentNodeData.KeyField, selectedKeys);
                return;
            }

            // The extra service may change currValue through ref before it is written. A false
            // result reloads and refreshes the grid.
            if (!communicationService.AfterPropValueChangedExtraCheck(propSpec, ref currValue, selectedKeys, currentNodeData.DevType)) {
                currentProperties.FillPropertiesWithData(currentNodeData.KeyField, selectedKeys);
                RefreshPropertyEditor();
                return;
            }

            // Properties with a custom editor are stored by the builder only when the editor
            // defines EditWriteSQL; otherwise the grid is just reloaded.
            if ((propSpec.pSpec.EditorTypeName != null)) {
                if ((propSpec.pSpec.ExtEditorData.EditWriteSQL != null)) {
                    currentProperties.WritePropertyDataToDB(propSpec.pSpec, currentNodeData.KeyField, selectedKeys);
                } else {
                    currentProperties.FillPropertiesWithData(currentNodeData.KeyField, selectedKeys);
                }
            } else {
                if ((propSpec.pSpec.Protected == ProtectedLevel.Encrypted)) {
                    // Encrypted properties store null, DBNull or empty text as DBNull; any other
                    // value is stored, as binary, as the output of IUdPocketCipher.EncryptData.
                    var data = (currValue == null || currValue == DBNull.Value || (string.IsNullOrEmpty(currValue.ToString())) ? (object)DBNull.Value : this.udContext.Resolve<IUdPocketCipher>().EncryptData(currValue.ToString()));
                    DbCommandExtensions.SetBinaryAndUpdate(GetSharedCommand(), currentNodeData.TableName, currentNodeData.KeyField, selectedKeys, propSpec.GetPropId, data);
                } else {
                    DbCommandExtensions.UpdateWithValue(GetSharedCommand(), currentNodeData.TableName, currentNodeData.KeyField, selectedKeys, propSpec.GetPropId, currValue);
                }
            }

            ArrayList deviceIndex = null;
            var indexes = new List<int>();

            // Keys are narrowed to int and looked up one by one to get their index values.
            foreach (var key in selectedKeys) {
                int value = (int)key;

                // For entities without an index field, the device entry at index 1 is cleared.
                if (currentNodeData.IndexField == null) {
                    PanelDeviceSql.DeleteDeviceEntry(currentPanelId, currentNodeData.DevType, 1, GetSharedCommand());
                } else {
                    var query = string.Format("SELECT {0} FROM {1} WHERE {2}={3}", currentNodeData.IndexField, currentNodeData.TableName, currentNodeData.KeyField, value);
                    deviceIndex = DBMgr.GetSingleValuesArray(GetSharedCommand(), query);
                    if (deviceIndex.Count > 0) {
                        // A change to the index property itself leaves the device entry in place,
                        // but its index is still collected.
                        if (!propSpec.GetPropId.Equals("index", StringComparison.CurrentCultureIgnoreCase)) {
                            PanelDeviceSql.DeleteDeviceEntry(currentPanelId, currentNodeData.DevType, Convert.ToInt32(deviceIndex[0]), GetSharedCommand());
                        }

                        indexes.Add(Convert.ToInt32(deviceIndex[0]));
                    }
                }
            }

            // The collected indexes are left on the changed grid item's Tag, for code that reads
            // the grid item afterward.
            e.ChangedItem.Tag = indexes;

            if (currentNodeData.ExtraGridData == null) {
                OnRemoveExtraEditor?.Invoke();
            } else {
                // Lazy delays both short conversions until a field name matches, so values of
                // unrelated properties are never converted. Convert.ToInt16 throws for values
                // outside -32768..32767.
                Lazy<short> UpData = new Lazy<short>(() => Convert.ToInt16(oldValue, CultureInfo.InvariantCulture));
                Lazy<short> currentValue = new Lazy<short>(() => Convert.ToInt16(currValue, CultureInfo.InvariantCulture));

                foreach (var nodeData in currentNodeData.ExtraGridData) {
                    if (propSpec.GetPropId.Equals(nodeData.FieldName, StringComparison.InvariantCultureIgnoreCase) && UpData.Value != currentValue.Value) {
                        // For the old selector value, the extra grid's table loses its records for
                        // the selected devices, and its editor is removed.
                        if (nodeData.FindDeviceDataByParam(UpData.Value, out AdditionalDeviceData oldDeviceData))
                        {
                            currentProperties.DeleteRecord(deviceList.GetSelectedItemsFullData(), currentNodeData, oldDeviceData.TableName);
                            OnRemoveExtraEditor?.Invoke();
                        }

                        nodeData.FindDeviceDataByParam(currentValue.Value, out AdditionalDeviceData newDeviceData);
                        // A new editor is created only when the new selector value maps to a
                        // device type and a host callback exists. Its related record is tied to
                        // the first selected key.
                        if (newDeviceData.DeviceType != null && (OnExtraGridEditorNeed != null)) {
                            PropertyBuilder extraProperties = new PropertyBuilder(failureLog, propParser, typeMaker, GetSharedCommand(), currentPanelId, CultureResources.GetString, editors, PanelDeviceSql.DeleteDeviceEntries);
                            extraProperties.PropertyCreator(newDeviceData.DeviceType);

                            try {
                                OnExtraGridEditorNeed("smallPropertyGrid", extraProperties, CultureResources.GetString("extraGridEditorTitle"));
                                extraProperties.AddReletedRec(currentNodeData.KeyField, Convert.ToInt32(selectedKeys[0]));
                            } catch (SqlException) {
                            }

                            // Reselecting the entity rebuilds currentProperties, the list and the
                            // extra grids. The list is then positioned from the last index read.
                            DataEntityElementSelected();
                            if (deviceIndex != null) {
                                deviceList.SelectItem(Convert.ToInt32(deviceIndex[0]));
                            }
                        }
                    }
                }
            }

            // Changing the description field renames the selected items in the list.
            if (propSpec.GetPropId.Equals(currentNodeData.DescrField, StringComparison.InvariantCultureIgnoreCase)) {
                deviceList.UpdateDeviceName(selectedKeys, currValue.ToString());
            }

            communicationService.ExceptionalRules(propSpec.pSpec, oldValue, currentProperties.GetPropertyBag().AdditionlData.keyValuesList);
            // Runs last, after the database write and the extra-grid handling.
            AfterPropVchangeFunction(currentProperties, propSpec.pSpec, currentNodeData.KeyField, currentNodeData.DevType, oldValue, currentPanelId);
        }

        /// <summary>
        /// Applies the effects of a changed property in order: gray-out defaults first, then type
        /// modifiers, then a reload from the database so the grid shows what those steps wrote.
        /// Access limits are reapplied with the multi-select flag set when more than one key is
        /// selected.
        /// </summary>
        private void AfterPropVchangeFunction(PropertyBuilder currents, PropertySpec prop, string keyField, string devType, object oldValue, int panelId) {
            ActivateGrayedProps(prop, oldValue, currents, keyField, selectedKeys);
            CascadeTypeModifiers(prop, currents, keyField);
            currents.FillPropertiesWithData(keyField, selectedKeys);
            bool mult = selectedKeys.Count > 1 ? true : false;
            currents.ApplyAccessLimits(devType, panelId, mult);

            if ((RefreshPropertyEditor != null)) {
                RefreshPropertyEditor();
            }
        }

        /// <summary>
        /// Looks up the type modifier data for the property's new integer value and applies it.
        /// Each named property may get a new type and mask, and its column is reset to the
        /// modifier's default, or DBNull, for every selected key. Returns false when there is no
        /// modifier data or the value can't be read as an integer or a device index.
        /// </summary>
        private bool CascadeTypeModifiers(PropertySpec pSpec, PropertyBuilder pBuilder, string keyField) {
            if (!pSpec.HasAnyTypeModifierData) {
                return false;
            }

            object value;
            if ((pSpec.EditorTypeName != null)) {
                // Custom-editor values are device collections; the first device's Index is used as
                // the key, and an empty collection stops here.
                var dev = pSpec.Value as DeviceDataCollection;
                if (dev == null) {
                    return false;
                }
                if (dev.Count > 0) {
                    value = dev[0].Index;
                } else {
                    return false;
                }
            } else if (pSpec.Value is int || pSpec.Value is Enum) {
                value = Convert.ToInt32(pSpec.Value, CultureInfo.InvariantCulture);
            } else {
                return false;
            }

            IEnumerable<NameType> modifierData = pSpec.GetTypeModifierData(Convert.ToInt32(value, CultureInfo.InvariantCulture));
            if (modifierData == null) {
                return false;
            }

            // Each entry writes its own default, and a null DefValue writes DBNull so the column
            // is cleared.
            object val = String.Empty;
            foreach (NameType data in modifierData) {
                if (data.TypeName.Length > 0) {
                    pBuilder.SetProperty(PropertyType.Type, data.Name, data.TypeName);
                }

                if ((data.Mask != null) && data.Mask.Length > 0) {
                    pBuilder.SetProperty(PropertyType.Mask, data.Name, data.Mask);
                }

                if (data.DefValue != null) {
                    val = data.DefValue;
                } else {
                    val = DBNull.Value;
                }

                DbCommandExtensions.UpdateWithValue(GetSharedCommand(), pBuilder.GerPropertyMainTable(), keyField, selectedKeys, data.Name, val);
            }

            return true;
        }

        /// <summary>
        /// For a property with gray-out data, writes each listed property's default for all
        /// selected keys when the default is non-empty text, then reads that property back from the
        /// builder. The gray-out data is looked up by the property's current value, or by the first
        /// device's Index for custom-editor properties.
        /// </summary>
        private void ActivateGrayedProps(PropertySpec pSpec, object value, PropertyBuilder pBuilder, string keyField, IList<long> indexes) {
            if (!pSpec.HasAnyGrayOutData) {
                return;
            }

            var v = 0;
            if (pSpec.EditorTypeName != null) {
                var dev = pSpec.Value as DeviceDataCollection;
                if (dev == null) {
                    return;
                }

                if (dev.Count > 0) {
                    v = dev[0].Index;
                } else {
                    return;
                }
            } else {
                v = Convert.ToInt32(pSpec.Value, CultureInfo.InvariantCulture);
            }

            IEnumerable<NameDefValue> grayoutData = pSpec.GetGrayOutData(v);
            if ((grayoutData != null)) {
                foreach (NameDefValue data in grayoutData) {
                    if (data.DefValue != null) {
                        if (data.DefValue.ToString().Length > 0) {
                            DbCommandExtensions.UpdateWithValue(GetSharedCommand(), pBuilder.GerPropertyMainTable(), keyField, selectedKeys, data.Name, data.DefValue);
                        }

                        pBuilder.GetPropertyValue(data.Name, SpecType.Property, out value);
                    }
                }
            }
        }

        /// <summary>
        /// Runs through AfterEntitySelect after the host sets GetSelectedEntityData. Builds a fresh
        /// PropertyBuilder, reloads the device list for the entity, fills the toolbar and grid, and
        /// applies read-only rules from DeviceObjectPropertyAccess. It then restores the previous
        /// device selection and finally shows the extra grids.
        /// </summary>
        private void DataEntityElementSelected() {
            currentProperties = new PropertyBuilder(failureLog, propParser, typeMaker, GetSharedCommand(), currentPanelId, CultureResources.GetString, editors, PanelDeviceSql.DeleteDeviceEntries);
            currentNodeData = GetSelectedEntityData;

            ToolStripItem[] allToolStripitems = null;
            int records = deviceList.Init(currentNodeData, GetSharedCommand(), currentPanelId, currentProperties, customReportsManager, out allToolStripitems, false);

            if ((AddToolStripItems != null)) {
                // The toolbar is cleared with null before new items are offered, so items from the
                // previous entity don't stay.
                AddToolStripItems(null);
            }

            // An entity without a DevType has no records of its own: the grid and caption are
            // cleared and nothing else is loaded.
            if (currentNodeData.DevType == null) {
                if ((PropertyDataSet != null)) {
                    PropertyDataSet(null, false);
                }

                if ((OnSelectedDeviceChangeCaption != null)) {
                    OnSelectedDeviceChangeCaption(string.Empty);
                }

                return;
            }

            if (allToolStripitems != null) {
                if (AddToolStripItems != null) {
                    AddToolStripItems(allToolStripitems);
                }
            }

            currentProperties.PropertyCreator(currentNodeData.DevType);

            // Without write rights, every property becomes read-only, and each toolbar or list
            // menu item that needs write access is disabled.
            if (!DeviceObjectPropertyAccess()) {
                SetReadOnly(currentProperties.GetPropertyBag());
                DisableWriteItems(allToolStripitems);
                DisableWriteItems(deviceList.GetContextMenuItems());
            }

            if (lbDevices.Items.Count > 0) {
                if (lbDevices.SelectedIndices.Count == 1) {
                    if ((OnSelectedDeviceChangeCaption != null)) {
                        OnSelectedDeviceChangeCaption(lbDevices.SelectedItem.ToString());
                    } else if ((OnSelectedDeviceChangeCaption != null)) {
                        OnSelectedDeviceChangeCaption("- -");
                    }
                }
            } else if ((OnSelectedDeviceChangeCaption != null)) {
                OnSelectedDeviceChangeCaption(string.Empty);
            }

            // currentNodeData takes the panel id before the bag reaches the grid.
            currentNodeData.PanelId = currentPanelId;
            if ((PropertyDataSet != null)) {
                PropertyDataSet(currentProperties.GetPropertyBag(), false);
            }

            currentProperties.ApplyAccessLimits(currentNodeData.DevType, currentPanelId, false);
            currentProperties.ApplyTypesModifiers();

            // Restores the remembered list indexes for this DevType that still exist in the list.
            // For example, remembered 3 and 7 with list indexes 1, 3 and 5 select only 3. When
            // none are left, or nothing is remembered, the first item is selected.
            if (records > 0) {
                var indexes = new List<int>();
                if (selectedDevicesIndexes.ContainsKey(currentNodeData.DevType)) {
                    foreach (var valueIndex in selectedDevicesIndexes[currentNodeData.DevType]) {
                        foreach (var lbDevice in deviceList.GetIndexesList()) {
                            int value = -1;
                            if (valueIndex == lbDevice) {
                                value = valueIndex;
                            }
                            if (value != -1) {
                                indexes.Add(valueIndex);
                            }
                        }
                    }

                    if (indexes.Count > 0) {
                        deviceList.SelectItems(indexes);
                    } else {
                        deviceList.SelectItem(0);
                    }
                } else {
                    deviceList.SelectItem(0);
                }
            } else {
                // An entity with no index field is keyed here by the panel id, so that key is
                // selected and loaded without going through the list.
                if (currentNodeData.IndexField == null) {
                    selectedKeys.Clear();
                    selectedKeys.Add(currentPanelId);
                    currentProperties.FillPropertiesWithData(currentNodeData.KeyField, selectedKeys);
                    currentProperties.ApplyAccessLimits(currentNodeData.DevType, currentPanelId, false);
                    currentProperties.ApplyTypesModifiers();
                } else if ((PropertyDataSet != null)) {
                    PropertyDataSet(null, false);
                }
            }

            if ((OnRemoveExtraEditor != null)) {
                OnRemoveExtraEditor();
            }

            // Extra editors are removed and then rebuilt from the values just loaded.
            ShowExtraGridEditors();
        }

        /// <summary>
        /// Access check per entity type, passed to the menu loader. The exact name system, and the
        /// output group, supervisory and earth leakage types, need auxEditSettings or auxView.
        /// deviceList needs deviceAtsView or auxView, and other or unparsable names need auxView.
        /// Enum parsing ignores case.
        /// </summary>
        private bool IsEntityAccessible(string entityType) {
            ATSDevices typeOf;
            try {
                if (entityType == "system")
                {
                    return auxEditSettings || auxView;
                }

                if (!Enum.TryParse(entityType, true, out typeOf))
                {
                    return auxView;
                }
            } catch (Exception) {
                // An exception while parsing also falls back to auxView.
                return auxView;
            }

            switch (typeOf) {
                case ATSDevices.outputGroup:
                case ATSDevices.electric_supervisory_block:
                case ATSDevices.mechanical_supervisory_block:
                case ATSDevices.electric_earth_leakage_unit:
                case ATSDevices.mechanical_earth_leakage_unit:
                    return auxEditSettings || auxView;
                case ATSDevices.deviceList:
                    return deviceAtsView || auxView;
            }

            return auxView;
        }

        /// <summary>
        /// True when the entity is an output group (compared without regard to case) and a selected
        /// key, narrowed to int, equals the panel's own device index.
        /// </summary>
        private bool IsOwnDeviceSelected() {
            if (StringComparer.OrdinalIgnoreCase.Equals(ATSDevices.outputGroup.ToString(), currentNodeData?.DevType) && selectedKeys != null) {
                foreach (long key in selectedKeys) {
                    if ((int)key == ownDeviceIndex) {
                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Uses its own command, disposed after use, and a bound parameter, so the shared command
        /// from GetSharedCommand keeps its state.
        /// </summary>
        private int ReadOwnDeviceIndex() {
            using (IDbCommand command = GetSharedConnection().CreateCommand()) {
                command.CommandText = "SELECT ownDeviceIndex FROM panels WHERE panelId=@panelId";
                command.AddParameter("@panelId", DbType.Int32).Value = currentPanelId;
                // An empty result makes ExecuteScalar return null, which Convert.ToInt32 turns
                // into 0. A database NULL arrives as DBNull and makes the conversion throw.
                return Convert.ToInt32(command.ExecuteScalar());
            }
        }

        /// <summary>
        /// Decides write rights for currentNodeData's type. Output groups need auxEditSettings;
        /// deviceList needs both aux edit flags or deviceAtsView; supervisory and earth leakage
        /// types need either aux edit flag; other types need auxEdit. For example, a user with only
        /// deviceAtsView may edit deviceList but not output groups.
        /// </summary>
        private bool DeviceObjectPropertyAccess() {
            ATSDevices deviceType;
            try {
                deviceType = (ATSDevices)Enum.Parse(typeof(ATSDevices), currentNodeData.DevType, true);
            } catch (Exception ex) {
                if (failureLog.LogOn) {
                    failureLog.Write(string.Format("ConfigService.DeviceObjectPropertyAccess. DevType: {0}, Exception: {1}", currentNodeData.DevType, ex));
                }

                // A DevType that is null or not an ATSDevices name is logged and treated like an
                // ordinary type.
                return auxEdit;
            }

            switch (deviceType) {
                case ATSDevices.outputGroup:
                    return auxEditSettings;
                case ATSDevices.deviceList:
                    return (auxEdit && auxEditSettings) || deviceAtsView;
                case ATSDevices.electric_supervisory_block:
                case ATSDevices.mechanical_supervisory_block:
                case ATSDevices.electric_earth_leakage_unit:
                case ATSDevices.mechanical_earth_leakage_unit:
                    return auxEdit || auxEditSettings;
            }

            return auxEdit;
        }

        /// <summary>
        /// Sets both PermanentReadOnly and ReadOnly on every property, and recursively on every
        /// sub-property bag.
        /// </summary>
        private static void SetReadOnly(PropBag propertyBag) {
            foreach (PropertySpec spec in propertyBag.PropertySpecList) {
                spec.PermanentReadOnly = true;
                spec.ReadOnly = true;
                if (spec.SubProperty != null) {
                    SetReadOnly(spec.SubProperty);
                }
            }
        }

        /// <summary>
        /// Disables only items tagged with a ContextMenuDescriptor that needs write access.
        /// Untagged items and a null array are left alone.
        /// </summary>
        private static void DisableWriteItems(ToolStripItem[] items) {
            if (items == null) {
                return;
            }

            foreach (ToolStripItem item in items) {
                ContextMenuDescriptor descriptor = item.Tag as ContextMenuDescriptor;
                if (descriptor != null && descriptor.NeedWriteAccess) {
                    item.Enabled = false;
                }
            }
        }

        /// <summary>
        /// Shows one small property grid per extra-grid entry of the current entity. Each entry's
        /// selector field value picks the device type of its grid. A null or empty selector value
        /// ends the whole method, so later entries are not shown either.
        /// </summary>
        private void ShowExtraGridEditors() {
            if (currentNodeData.ExtraGridData == null) {
                return;
            }

            if (OnRemoveExtraEditor != null) {
                OnRemoveExtraEditor();
            }

            PropertyBuilder extraProperties;
            foreach (AdditionalGridData gridData in currentNodeData.ExtraGridData) {
                object value;
                currentProperties.GetPropertyValue(gridData.FieldName, SpecType.Property, out value);
                if (value == null) {
                    return;
                }

                if (value.ToString().Length == 0) {
                    return;
                }

                AdditionalDeviceData deviceData;
                // Selector values are converted to short, and a value with no mapping skips the
                // entry.
                if (gridData.FindDeviceDataByParam(Convert.ToInt16(value, CultureInfo.InvariantCulture), out deviceData)) {
                    extraProperties = null;
                    if (OnExtraGridEditorNeed != null) {
                        extraProperties = new PropertyBuilder(failureLog, propParser, typeMaker, GetSharedCommand(), currentPanelId, CultureResources.GetString, editors, PanelDeviceSql.DeleteDeviceEntries);
                        extraProperties.PropertyCreator(deviceData.DeviceType);
                        // Extra grids are read-only without auxEdit, whatever
                        // DeviceObjectPropertyAccess decided for the main grid.
                        if (!auxEdit) {
                            SetReadOnly(extraProperties.GetPropertyBag());
                        }

                        // The builder is handed to the host before it is filled and is loaded with
                        // data right after.
                        OnExtraGridEditorNeed("smallPropertyGrid", extraProperties, CultureResources.GetString("extraGridEditorTitle"));
                    }

                    if (extraProperties == null) {
                        continue;
                    }

                    extraProperties.FillPropertiesWithData(currentNodeData.KeyField, selectedKeys);
                    extraProperties.ApplyAccessLimits(deviceData.DeviceType, currentPanelId, false);
                    extraProperties.ApplyTypesModifiers();
                    // The extra service gets selectedKeys[0], so at least one key must be selected
                    // by this point.
                    communicationService.ExtraGridsSpecialService(deviceData.DeviceType, OnExtraGridEditorNeed, (int)selectedKeys[0]);
                }
            }
        }

        /// <summary>
        /// Selection callback from DevicesList. Stores the selected keys, remembers the list
        /// indexes for this DevType, and loads the properties for those keys. When the entity
        /// doesn't allow bulk edit and more than one item is selected, the grid, caption and extra
        /// editor are cleared instead.
        /// </summary>
        private void OnDevicesSelected(ICollection<long> indexes) {
            selectedKeys.Clear();
            selectedKeys.AddRange(indexes);
            // The remembered list for this type is replaced, not merged, so it matches the current
            // selection.
            if (selectedDevicesIndexes.ContainsKey(currentNodeData.DevType)) {
                selectedDevicesIndexes[currentNodeData.DevType] = new List<int>();
            } else {
                selectedDevicesIndexes.Add(currentNodeData.DevType, new List<int>());
            }

            foreach (var dev in deviceList.GetSelectedItemsIndexes()) {
                selectedDevicesIndexes[currentNodeData.DevType].Add(dev);
            }

            if (!currentNodeData.BulkEditPossible && indexes.Count > 1) {
                if (PropertyDataSet != null)
                    PropertyDataSet(null, false);

                if ((OnSelectedDeviceChangeCaption != null)) {
                    OnSelectedDeviceChangeCaption(string.Empty);
                }
                if (OnRemoveExtraEditor != null)
                    OnRemoveExtraEditor();
                return;
            }

            currentProperties.FillPropertiesWithData(currentNodeData.KeyField, selectedKeys);

            if (PropertyDataSet != null)
                PropertyDataSet(currentProperties.GetPropertyBag(), false);

            var acc = (indexes.Count > 1) ? true : false;
            // More than one key turns on the multi-select access limits.
            currentProperties.ApplyAccessLimits(currentNodeData.DevType, currentPanelId, acc);

            // The panel's own output group device is locked for users without auxEdit.
            if ((IsOwnDeviceSelected() && !auxEdit)) {
                currentProperties.SetAllReadOnly();
            }

            currentProperties.ApplyTypesModifiers();
            if (RefreshPropertyEditor != null)
                RefreshPropertyEditor();

            ShowExtraGridEditors();

            if (lbDevices.Items.Count > 0) {
                if (lbDevices.SelectedIndices.Count == 1) {
                    if ((OnSelectedDeviceChangeCaption != null)) {
                        // A null bag shows a fixed resource caption instead of the item text.
                        if (currentProperties.GetPropertyBag() == null) {
                            OnSelectedDeviceChangeCaption(LocalizedStrings.GetStringResource20());
                        } else {
                            OnSelectedDeviceChangeCaption(lbDevices.SelectedItem.ToString());
                        }
                    }
                } else if ((OnSelectedDeviceChangeCaption != null)) {
                    OnSelectedDeviceChangeCaption("- -");
                }
            } else if ((OnSelectedDeviceChangeCaption != null)) {
                OnSelectedDeviceChangeCaption(string.Empty);
            }
        }

        private string VerifyPanelConfiguration() {
            return communicationService.VerifyConfiguration();
        }

        /// <summary>
        /// Handles edits in an extra grid whose Tag holds the extra device type; grids without a
        /// Tag are ignored. The new value is written, for all selected keys, to the first
        /// extra-grid table that matches that type. The grid is then rebuilt from the database, and
        /// the device entries for the selected records are cleared.
        /// </summary>
        private void OnExtraDetailsValueChanged(object sender, PropertyValueChangedEventArgs e) {
            if (((PropertyGrid)sender).Tag == null) {
                return;
            }

            var propSpec = (PropertySpecDescriptor)e.ChangedItem.PropertyDescriptor;
            // The value is read back through the descriptor rather than taken from the event
            // arguments.
            var value = propSpec.GetValue(null);

            var devType = ((PropertyGrid)sender).Tag.ToString();

            PropertyBuilder propertyBuilder;

            if (currentNodeData.ExtraGridData != null) {
                foreach (var nodeData in currentNodeData.ExtraGridData) {
                    if (nodeData.FindDeviceDataByDevType(devType, out AdditionalDeviceData deviceData)) {
                        DbCommandExtensions.UpdateWithValue(GetSharedCommand(), deviceData.TableName, currentNodeData.KeyField, selectedKeys, propSpec.pSpec.Id, value);

                        // Without a host editor callback, the value is still written but the grid
                        // isn't rebuilt.
                        if (OnExtraGridEditorNeed == null) {
                            break;
                        }

                        propertyBuilder = new PropertyBuilder(failureLog, propParser, typeMaker, GetSharedCommand(), currentPanelId, CultureResources.GetString, editors, PanelDeviceSql.DeleteDeviceEntries);
                        propertyBuilder.PropertyCreator(deviceData.DeviceType);
                        propertyBuilder.FillPropertiesWithData(currentNodeData.KeyField, selectedKeys);
                        propertyBuilder.ApplyAccessLimits(deviceData.DeviceType, currentPanelId, false);
                        propertyBuilder.ApplyTypesModifiers();
                        ((PropertyGrid)sender).SelectedObject = propertyBuilder.GetPropertyBag();
                        ((PropertyGrid)sender).Invalidate();
                        ((PropertyGrid)sender).Refresh();
                        break;
                    }
                }
            }

            var indexes = new List<int>();

            // Unlike the main grid handler, every index found has its device entry cleared,
            // whichever property changed. Keys with no index row are skipped.
            foreach (var key in selectedKeys) {
                int value_1 = (int)key;
                var query = string.Format("SELECT {0} FROM {1} WHERE {2}={3}", currentNodeData.IndexField, currentNodeData.TableName, currentNodeData.KeyField, value_1);

                var deviceIndex = DBMgr.GetSingleValuesArray(GetSharedCommand(), query);
                if (deviceIndex.Count > 0) {
                    PanelDeviceSql.DeleteDeviceEntry(currentPanelId, currentNodeData.DevType, Convert.ToInt32(deviceIndex[0]), GetSharedCommand());
                    indexes.Add(Convert.ToInt32(deviceIndex[0]));
                }
            }

            e.ChangedItem.Tag = indexes;
            ((PropertyGrid)sender).Invalidate();
            ((PropertyGrid)sender).Refresh();
        }

        /// <summary>
        /// Null until Initialize has loaded panel data.
        /// </summary>
        public ImageList ImageList {
            get { return imgList; }
        }

        /// <summary>
        /// Needs Initialize first, and builds a new array on each call.
        /// </summary>
        public TreeNode[] TreeNodes {
            get { return menuLoader.NodeList.ToArray(); }
        }

        /// <summary>
        /// Must be set before Initialize, which hands the list box to DevicesList. The add and
        /// selection handlers also read it.
        /// </summary>
        public ListBox DeviceListControl {
            set { lbDevices = value; }
        }

        /// <summary>
        /// Entry point for edits in the main grid.
        /// </summary>
        public void DataGridValueChanged(PropertyValueChangedEventArgs e) {
            OnPropertyValueChanged(e);
        }

        /// <summary>
        /// The host calls this after setting GetSelectedEntityData.
        /// </summary>
        public void AfterEntitySelect() {
            DataEntityElementSelected();
        }

        /// <summary>
        /// Receives the bag to show, or null to clear the grid. Every call in this class passes
        /// false as the flag.
        /// </summary>
        public System.Action<object, bool> PropertyDataSet {
            get {
                return propertyDataSet;
            }
            set {
                propertyDataSet = value;
            }
        }

        public System.Action RefreshPropertyEditor {
            get {
                return refreshPropertyEditor;
            }
            set {
                refreshPropertyEditor = value;
            }
        }

        public System.Action<string> OnSelectedDeviceChangeCaption {
            get {
                return onSelectedDeviceChangeCaption;
            }
            set {
                onSelectedDeviceChangeCaption = value;
            }
        }

        public System.Action OnRemoveExtraEditor {
            get {
                return onRemoveExtraEditor;
            }
            set {
                onRemoveExtraEditor = value;
            }
        }

        /// <summary>
        /// Receives the entity's toolbar items, or null to clear them.
        /// </summary>
        public ToolStripItemsDelagate AddToolStripItems {
            get {
                return addToolStripItems;
            }
            set {
                addToolStripItems = value;
            }
        }

        public ToolStripItemsDelagate AddToolbarToPropertyGrid {
            get {
                return addToolbarToPropertyGrid;
            }
            set {
                addToolbarToPropertyGrid = value;
            }
        }

        /// <summary>
        /// Called with a grid kind name, a builder and a title to show an extra grid.
        /// </summary>
        public AddPropertyEditorDelegate OnExtraGridEditorNeed {
            get {
                return onExtraGridEditorNeed;
            }
            set {
                onExtraGridEditorNeed = value;
            }
        }

        public TTreeDeviceData GetSelectedEntityData {
            get {
                return selectedEntityData;
            }
            set {
                selectedEntityData = value;
            }
        }

        /// <summary>
        /// The entities that SearchSettings builds property bags for.
        /// </summary>
        public System.Collections.Generic.List<TTreeDeviceData> GetAllEntityData {
            get {
                return allEntityData;
            }
            set {
                allEntityData = value;
            }
        }

        public System.Action<string> SelectEntityData {
            get {
                return selectEntityData;
            }
            set {
                selectEntityData = value;
            }
        }

        public System.Action<string> SelectSettingData {
            get {
                return selectSettingData;
            }
            set {
                selectSettingData = value;
            }
        }

        /// <summary>
        /// Loads panel data. DeviceListControl must be set first, and ConfigurationChanged too if
        /// the context menu hosts are to receive it.
        /// </summary>
        public void Initialize() {
            LoadPanelData();
        }

        public string VerifyConfiguration() {
            return VerifyPanelConfiguration();
        }

        public void ExtraDetailsDataGridValueChanged(object sender, PropertyValueChangedEventArgs e) {
            OnExtraDetailsValueChanged(sender, e);
        }

        /// <summary>
        /// The add and delete handlers here read it each time they raise a change; the context menu
        /// hosts keep the value that was set before Initialize.
        /// </summary>
        public System.Action<EventUdConfigurationChanged> ConfigurationChanged {
            get {
                return configurationChanged;
            }
            set {
                configurationChanged = value;
            }
        }

        public List<TreeNode> GetAllTreeNodeData {
            get {
                return allTreeNodeData;
            }
            set {
                allTreeNodeData = value;
            }
        }

        public Func<bool> ShowApplicationMainScreen {
            get {
                return showApplicationMainScreen;
            }
            set {
                showApplicationMainScreen = value;
            }
        }

        public System.Action<int> DGPConverter {
            get {
                return dgpConverter;
            }
            set {
                dgpConverter = value;
            }
        }

        public RefreshPropertyEditorDelegate OnRefreshPropertyGridEditor {
            get {
                return onRefreshPropertyGridEditor;
            }
            set {
                onRefreshPropertyGridEditor = value;
            }
        }

        /// <summary>
        /// Disposes the command before closing and disposing the connection it belongs to. The
        /// fields keep their references afterward, so a later GetSharedCommand call would return
        /// the disposed command.
        /// </summary>
        public void Dispose() {
            if (dbCommand != null) {
                dbCommand.Dispose();
            }

            if (dbConnection != null) {
                dbConnection.Close();
                dbConnection.Dispose();
            }
        }
    }
}
