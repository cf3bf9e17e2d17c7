// Joined from EvteTix 012 (ConfigService.cs) into the BraleNix family: its device hooks are AtsDeviceConfigurator's
// (IDeviceConfigurator, the names BraleNix gives EvteTix's IConfigServiceExtra); the lock wizard (BatchEdit, EvteTix's
// Blocklock) is EvteTix's own and stays out.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using System.ComponentModel.Design;
using ZalvaRel.Configuration;
using BraleNix.Utilities;
using ZalvaRel.Extensions;
using BraleNix.Config;
using ZalvaRel.CustomReports;
using System.Diagnostics;
using UdPluginApi.Framework.Context;
using ZalvaRel.IoC;
using UdPluginApi.Framework;
using UdPluginApi.Utilities;
using UdPluginApi.Data;
using UdPluginApi.Events;
using System.Globalization;
using UdPluginApi.Utilities.CommonUsers;

namespace BraleNix.ConfigurationControl
{
    public partial class ConfigService : IConfigService, IDisposable
    {        
        /// <summary>
        /// This is the most user records edited at once in the property grid. Larger selections
        /// clear the grid.
        /// </summary>
        const int MaxDevicesForBulkEdit = 300;

        readonly bool canModifySystemData;
        readonly bool canModifySystemData2;
        readonly bool canModifySystemData3;
        readonly bool canModifyDevices;
        readonly List<long> propParentRecIDList = new List<long>();

        int extraDeviceChanged;
        
        UdCustomReportsManager customReportsManager = null;

        IDbConnection dbConnection;

        ContextMenuDescriptor fileActionsMenuDescriptor = null;
        IDbCommand imageCommand;
        DevicesList itemList;

        TypeMaker mTypeMaker;
        XmlPropertyParser mXmlParser;

        TTreeDeviceData selectedEntityData;
        PropertyBuilder udProperty;
        
        List<TTreeDeviceData> allEntityData;

        int actualPanelID;
        XmlLocationParser mLocationXmlParser;

        ATS1000DeviceTreeDef nodeData;
        DeviceItemData panelData;
        ImageList imageList;
        ListBox deviceItems;

        IDeviceConfigurator configServiceExtra;
        readonly IUdContext udContext;
        readonly IUdFailureLog failureLog;
        private bool readOnlyAccess;
        private TypeEditorClass typeEditorPropertyData;
        private Dictionary<string, List<int>> lastSelectedItemIndexes;

        private Action<object, bool> propertyDataSet;
        private Action refreshPropertyEditor;
        private Action<string> onSelectedDeviceChangeCaption;
        private Action onRemoveExtraEditor;
        private ToolStripItemsDelagate addToolStripItems;
        private ToolStripItemsDelagate addToolbarToPropertyGrid;
        private AddPropertyEditorDelegate addPropertyEditorDelegate;
        private TTreeDeviceData getSelectedEntityData;
        private List<TTreeDeviceData> getAllEntityData;
        private Action<UdPluginApi.Events.EventUdConfigurationChanged> configurationChanged;
        private Action<string> selectEntityData;
        private Action<string> selectSettingData;
        private List<TreeNode> allTreeNodeData;
        private RefreshPropertyEditorDelegate onRefreshPropertyGridEditor;
        private Func<bool> showApplicationMainScreen;


        internal ConfigService(IUdContext udContext, IDeviceConfigurator configServiceExtra, bool readOnlyAccess, Dictionary<string, List<int>> selectedDevicesIndexes)
        {
            actualPanelID = udContext.Resolve<IUdContextInfo>().DeviceIdentifier;
            this.configServiceExtra = configServiceExtra;
            this.udContext = udContext;
            failureLog = udContext.Resolve<IUdFailureLog>();
            customReportsManager = new UdCustomReportsManager(failureLog, configServiceExtra.CreateCustomReportsProvider(udContext));
            this.readOnlyAccess = readOnlyAccess;
            var authorize = udContext.Resolve<IUdContextAuthorization>();
            canModifySystemData = authorize.IsAuthorized(UdPermissionType.SaveTableData);
            canModifySystemData2 = authorize.IsAuthorized(UdPermissionType.ChangeConfiguration);
            canModifyDevices = authorize.IsAuthorized(UdPermissionType.DeviceConfiguration);
            canModifySystemData3 = authorize.IsAuthorized(UdPermissionType.ChangeConfigurationForUncountableRecord);
            lastSelectedItemIndexes = selectedDevicesIndexes;
        }

        IDbConnection GetConnection()
        {
            if (dbConnection == null)
            {
                dbConnection = udContext.Resolve<IUdDbConnectionFactory>().CreateConnection();
                return dbConnection;
            }

            if (dbConnection.State == ConnectionState.Closed)
            {
                dbConnection.Open();
                return dbConnection;
            }

            return dbConnection;
        }

        IDbCommand GetCommand()
        {
            if (imageCommand == null)
            {
                imageCommand = GetConnection().CreateCommand();
                return imageCommand;
            }
            return imageCommand;
        }

        /// <summary>
        /// This must run after DeviceListControl is set, because the list wraps deviceItems. If the
        /// panel record is missing, it returns with nothing else built.
        /// </summary>
        void InitializeData()
        {
            panelData = PanelModelData.GetPanelData(GetCommand(), actualPanelID);
            if (panelData == null) return;

            // The panel's logged device index is read once here and used by DoPanelDataLogged for
            // the whole session.
            extraDeviceChanged = deviceChangedTypeForPanel();

            var model = PanelModelData.ValueOf((PanelModel)panelData.Model);
            mLocationXmlParser = model.GetLocationDevice(panelData.FwVersion);
            mTypeMaker = model.GetTypeMaker(failureLog, panelData.FwVersion, null);
            mXmlParser = model.GetPropertyParser(failureLog, panelData.FwVersion, null);
            imageList = ImageResources.BuildImageList();

            using (var stream = new LoaderStream(model.GetMenuTreeDefinition(panelData.FwVersion)))
            {
                nodeData = new ATS1000DeviceTreeDef(model.GetLoaderContext(panelData.FwVersion, null), stream, imageList, CultureResources.GetString, CanUserAccessDeviceType);
            }

            allEntityData = new List<TTreeDeviceData>(nodeData.SelectCustomNodes(null));
            itemList = new DevicesList(failureLog, deviceItems, SelectItemData, mTypeMaker, imageList, CultureResources.GetString, DeviceDataCleaner.HasSingleRecord, readOnlyAccess);
            itemList.OnUpperIndexLimit += GetUpperIndexLimit;
            typeEditorPropertyData = configServiceExtra.Initialize(GetCommand(), mTypeMaker, actualPanelID, mXmlParser, mLocationXmlParser);

            ApllyAccessRestrictionsToContextMenu(allEntityData);

            if (this.AddToolbarToPropertyGrid != null)
            {
                var toolbar = new ExpandCollapseToolbar();
                this.AddToolbarToPropertyGrid(toolbar.CreateToolbarItems());
            }
        }

        /// <summary>
        /// Only USER entities have an upper limit, and only when common user settings are
        /// registered. Null means no limit.
        /// </summary>
        private int? GetUpperIndexLimit(TTreeDeviceData selectedEntityData)
        {
            if (!Enum.TryParse(selectedEntityData.DevType, out ATSDevices atsDev)) return null;
            if (atsDev != ATSDevices.UserDev) return null;      // The limit is needed only for users
            if (!this.udContext.TryResolve<IUdCommonUsersSettings>(out var umSettings)) return null;
            return umSettings.MinimumUserNumber;    
        }

        /// <summary>
        /// Creates context menu actions and applies access restrictions
        /// </summary>
        /// <param name="allEntityData"></param>
        private void ApllyAccessRestrictionsToContextMenu(List<TTreeDeviceData> allEntityData)
        {
            // Calendar editors open read-only when the user has neither SaveTableData nor
            // ChangeConfiguration.
            var isReadOnly = !this.canModifySystemData && !this.canModifySystemData2;

            for (int i = 0; i < allEntityData.Count; i++)
            {
                var entityData = allEntityData[i];
                if (entityData.ContextMenuList == null) continue;
                for (int j = 0; j < entityData.ContextMenuList.Length; j++)
                {
                    var item = entityData.ContextMenuList[j];                    
                    var actionName = item.ActionName;
                    switch (actionName)
                    {
                        case ContextMenuDescriptor.SHOW_EXTERNAL_EDITOR:
                            item.SetAction(new ContextMenuActions(failureLog, GetCommand(), mTypeMaker, actualPanelID, isReadOnly).ShowExternalCalendarEditor);
                            break;
                        case ContextMenuDescriptor.ADD_NEW_USER:
                            item.SetAction(AddUserRecord);
                            break;
                        case ContextMenuDescriptor.SELECT_ALL_DEVICE:
                            item.SetAction(new Action<ICollection<int>>(SelectAllDevices));
                            break;
                        case ContextMenuDescriptor.DELETE_SELECTED_ITEMS:
                            item.SetAction(new Action<ICollection<int>>(DeleteSelectedItems));
                            break;
                        case ContextMenuDescriptor.ADD_ITEM_ON_LOCATION:
                            item.SetAction(new Action(AddNewAtLocation));
                            break;
                        case ContextMenuDescriptor.ADD_ITEM:
                            item.SetAction(AddNewDevice);
                            break;
                        case ContextMenuDescriptor.CREATE_CUSTOM_REPORT:
                            item.SetAction(PrintCustomReport);
                            break;
                        case ContextMenuDescriptor.PRINT_REPORT:
                            // This entry builds its menu item on demand instead of running an
                            // action.
                            item.SetReturnAction(this.creatingPanelCustomReports);
                            break;
                        case ContextMenuDescriptor.ORDER_BY_ACTION:
                            item.SetAction(OrderByDropDownItems);
                            // The sort descriptor is kept so that OrderByDropDownItems can toggle
                            // it later.
                            this.fileActionsMenuDescriptor = item;
                            break;
                        case ContextMenuDescriptor.FIND_ENTITY:
                            item.SetAction(FindEntity);
                            break;
                        case ContextMenuDescriptor.SINGLE_LP_SEARCH:
                            item.SetAction(this.NewBlockLockSearch(item, false));
                            break;
                        case ContextMenuDescriptor.BATCH_LP_SEARCH:
                            item.SetAction(this.NewBlockLockSearch(item, true));
                            break;
                    }
                }
            }
        }

        private void OrderByDropDownItems()
        {
            this.fileActionsMenuDescriptor.OrderByName = !this.fileActionsMenuDescriptor.OrderByName;
        }

        /// <summary>
        /// The report is written to the chosen file and then opened with its associated program.
        /// Nothing happens without a selected entity type.
        /// </summary>
        private void PrintCustomReport()
        {
            if (this.selectedEntityData == null) return;
            if (this.selectedEntityData.DevType == null) return;

            var documents = Environment.GetFolderPath(Environment.SpecialFolder.Personal);


            var dateTime = DateTime.Now;
            documents += GetPersistentFilePath(selectedEntityData.Caption, dateTime, ".xml");
            var saveFileDialog = new SaveFileDialog();
            saveFileDialog.FileName = documents;
            saveFileDialog.DefaultExt = ".xml";
            saveFileDialog.Filter = string.Format("{0} (.xml)|*{1}", CultureResources.GetString("Report title xml files"), ".xml");
            if (saveFileDialog.ShowDialog() == DialogResult.OK)
            {
                using (var stream = new LoaderStream("EvteTix.ConfigurationControl.CustomReportTemplates.Template.xml"))
                {
                    var reportBuilder = new ReportBuilder(failureLog, "Personal identification code", DateTime.Now.ToShortDateString(), mXmlParser, mTypeMaker, GetCommand(), actualPanelID, CultureResources.GetString, stream, typeEditorPropertyData);
                    reportBuilder.ExtraReportDelegateList = new List<ExtraReportDelegate>();
                    reportBuilder.ExtraReportDelegateList.AddRange(configServiceExtra.GetExtraReports().ToArray());
                    reportBuilder.BuildReport(allEntityData, saveFileDialog.FileName, selectedEntityData.Caption, null);

                    Process.Start(saveFileDialog.FileName);
                }

            }
        }

        /// <summary>
        /// The search form is built when the menu item is clicked, so it sees the entity list as it
        /// is at that moment.
        /// </summary>
        private Action NewBlockLockSearch(ContextMenuDescriptor contextMenuItem, bool multiSearch)
        {
            return delegate ()
            {
                try
                {

                    var searchEntityPropertyBag = new Dictionary<TTreeDeviceData, PropBag>();
                    foreach (var entity in GetAllEntityData)
                    {
                        searchEntityPropertyBag.Add(entity, udProperty.PropertyBagCreator(entity.DevType));
                    }

                    var blockLockSearchForm = new SearchForSettings(udProperty, searchEntityPropertyBag, SelectEntityData, SelectSettingData);
                    var result = blockLockSearchForm.ShowDialog();
                    if (result == DialogResult.OK) blockLockSearchForm.GoToSettings();
                }
                catch (Exception)
                {
                    // Nothing to do                
                }
            };
        }

        private void FindEntity()
        {
            try
            {
                var searchEntityPropertyBag = new Dictionary<TTreeDeviceData, PropBag>();
                SearchForSettings findEntity;

                foreach (var entity in GetAllEntityData)
                {
                    searchEntityPropertyBag.Add(entity, udProperty.PropertyBagCreator(entity.DevType));
                }
                findEntity = new SearchForSettings(udProperty, searchEntityPropertyBag, SelectEntityData, SelectSettingData);
                var result = findEntity.ShowDialog();
                if (result == DialogResult.OK) findEntity.GoToSettings();
            }
            catch (Exception)
            {
                // Doing nothing in this case
            }
        }

        /// <summary>
        /// The name is a leading backslash, the caption, then Year.Month.Day_Hour.Minute without
        /// zero padding. For example, hour 9 and minute 5 give "_9.5".
        /// </summary>
        private string GetPersistentFilePath(string caption, DateTime dateTime, string extension)
        {
            var fileName = string.Format("\\{0}{1}.{2}.{3}_{4}.{5}", caption, dateTime.Year, dateTime.Month, dateTime.Day, dateTime.Hour, dateTime.Minute);
            if (extension != null)
            {
                fileName += "." + extension;
            }
            return fileName;
        }

        private void AddNewAtLocation()
        {
            try
            {
                int maxIndex;
                mXmlParser.GetMinMaxValue(selectedEntityData.DevType, selectedEntityData.IndexField, out maxIndex);
                GetNewItemNameDelegate nameFunction = null;
                Dictionary<string, DeviceLocation> fixedLocation = configServiceExtra.GetDeviceLocations(selectedEntityData, actualPanelID, false, nodeData, out nameFunction);

                var addNewForm = new AddNewRecOnLocation(fixedLocation, deviceItems.Items.Count, maxIndex, CultureResources.GetString, selectedEntityData.DevType);
                addNewForm.Text = string.Format("{0} - {1}", addNewForm.Text, selectedEntityData.Caption);
                addNewForm.NameFunction = nameFunction;
                addNewForm.AddNewRecordsAction = AddItemToPanel;
                addNewForm.LocationChangedAction = CheckRecordsIndexes;
                addNewForm.StartPosition = FormStartPosition.CenterParent;
                addNewForm.ShowDialog();
            }
            catch (Exception ex)
            {
                if (failureLog.LogOn) failureLog.Write(string.Format("ConfigService.AddNewAtLocation:{0}", ex));
                MessageBox.Show(null, ex.Message, CultureResources.GetString("SystemErrors"),
                    MessageBoxButtons.OK, MessageBoxIcon.Error, MessageBoxDefaultButton.Button1, 0);
            }
        }

        /// <summary>
        /// This overload fills the caller's names dictionary in place. It is cleared first for
        /// DEVICE and output-user entities. Any other entity type leaves the dictionary untouched.
        /// </summary>
        private void AddNewAtLocation(TTreeDeviceData data, Dictionary<int, string> names, bool showAll, bool showAllNew)
        {
            try
            {
                int maxIndex;
                mXmlParser.GetMinMaxValue(data.DevType, data.IndexField, out maxIndex);

                GetNewItemNameDelegate nameFunction = null;

                Dictionary<string, DeviceLocation> fixedLocation = configServiceExtra.GetDeviceLocations(data, this.actualPanelID, false, nodeData, out nameFunction);

                switch (data.DevType)
                {
                    case nameof(ATSDevices.DEVICE):
                        names.Clear();
                        var inUserData = GetUsedInputDeviceIndexes();
                        // showAll lists the numbers already used. showAllNew lists the free slots
                        // of the fixed locations. Both may be set, and the two sets never share a
                        // key because free slots skip used numbers.
                        if (showAll)
                        {
                            foreach (var inUserKey in inUserData)
                            {
                                names.Add(inUserKey.Key, inUserKey.Value);
                            }
                        }

                        if (showAllNew)
                        {
                            var sn = CultureResources.GetString("Serial number");
                            var items = FixAndAddUserData(fixedLocation, inUserData, sn);
                            foreach (var keyValuePair in items)
                            {
                                names.Add(keyValuePair.Key, keyValuePair.Value);
                            }
                        }
                        break;
                    case Constants.OUTPUT_USER_TABLE_NAME:
                        names.Clear();
                        var itemsIndexes = GetUsedOutDeviceIndexes();
                        if (showAll)
                        {
                            foreach (var userIndex in itemsIndexes)
                            {
                                names.Add(userIndex.Key, userIndex.Value);
                            }
                        }

                        if (showAllNew)
                        {
                            var outUserString = CultureResources.GetString("Output");
                            var items = FixAndAddUserData(fixedLocation, itemsIndexes, outUserString);
                            foreach (var keyValuePair in items)
                            {
                                names.Add(keyValuePair.Key, keyValuePair.Value);
                            }
                        }
                        break;
                }
            }
            catch (Exception ex)
            {
                if (failureLog.LogOn) failureLog.Write(string.Format("ConfigService.AddNewAtLocation:{0}", ex));
                MessageBox.Show(null, ex.Message, CultureResources.GetString("SystemErrors"),
                    MessageBoxButtons.OK, MessageBoxIcon.Error, MessageBoxDefaultButton.Button1, 0);
            }
        }

        /// <summary>
        /// Marks, bit by bit from bit 0, the slots from startIndex to lastIndex (and the 17 from
        /// advancedIndex when it is set) that already hold a record of the selected entity.
        /// </summary>
        private System.Collections.Specialized.BitVector32 CheckRecordsIndexes(int startIndex, int lastIndex, int advancedIndex)
        {
            var mask = new System.Collections.Specialized.BitVector32(0);
            // Ranges wider than 32 slots return an all-clear mask without touching the database.
            if ((lastIndex - startIndex) > 32)
                return mask;
            try
            {
                var range = SqlCommandBuilder.BuildINConditions(selectedEntityData.IndexField, startIndex, lastIndex, advancedIndex);
                var indexQuery = SqlCommandBuilder.BuildSelectSQLCommand(selectedEntityData.TableName, selectedEntityData.IndexField,
                    selectedEntityData.PanelField + "=" + actualPanelID.ToString(CultureInfo.InvariantCulture) + " AND " + range, selectedEntityData.IndexField);
                var used = new HashSet<int>(DBMgr.GetArray(GetCommand(), indexQuery).Select(r => Convert.ToInt32(r[0], CultureInfo.InvariantCulture)));
                int counter = 0;
                for (int i = startIndex; i <= lastIndex; i++, counter++)
                {
                    if (used.Contains(i)) mask[1 << counter] = true;
                }
                if (advancedIndex > 0)
                {
                    for (int i = advancedIndex; i <= advancedIndex + 16 && counter < 32; i++, counter++)
                    {
                        if (used.Contains(i)) mask[1 << counter] = true;
                    }
                }
            }
            catch (Exception ex)
            {
                if (failureLog.LogOn)
                {
                    failureLog.Write(string.Format("ConfigService.CheckRecordsIndexes. StartingIndex: {0}, LastIndex: {1}, AdvancedIndex: {2} Exception: {3}", startIndex, lastIndex, advancedIndex, ex));
                }
                MessageBox.Show(ex.Message, CultureResources.GetString("error"), MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            return mask;
        }

        private Dictionary<int, string> GetUsedOutDeviceIndexes()
        {
            var result = new Dictionary<int, string>();
            using (var conn = udContext.Resolve<IUdDbConnectionFactory>().CreateConnection())
            using (var comm = conn.CreateCommand())
            {
                comm.CommandText =
                    @"SELECT 
OutUSR_NO 
FROM OutputUser 
WHERE PANEL_NO = @PANEL_NO ORDER BY OutUSR_NO";
                comm.AddParameter("@PANEL_NO", DbType.Int32).Value = actualPanelID;
                using (var dataReader = comm.ExecuteReader())
                {
                    while (dataReader.Read())
                    {
                        result.Add(dataReader.GetInt32(0), dataReader.GetString(1));
                    }
                }
            }
            return result;
        }

        private Dictionary<int, string> GetUsedInputDeviceIndexes()
        {
            var result = new Dictionary<int, string>();
            using (var conn = udContext.Resolve<IUdDbConnectionFactory>().CreateConnection())
            using (var comm = conn.CreateCommand())
            {
                comm.CommandText =
                    @"SELECT 
INUsr_NO,
PD_NAME,
PD_DisplayID,
SER_NO
FROM InputUser u
LEFT JOIN Person p ON u.PD_NO = p.ID
LEFT JOIN [Device] d ON u.InUSR_NO = d.USR_NO
WHERE InputUser.PANEL_NO = @PANEL_NO ORDER BY InUSR_NO";
                comm.AddParameter("@PANEL_NO", DbType.Int32).Value = actualPanelID;
                using (var dataReader = comm.ExecuteReader())
                {
                    while (dataReader.Read())
                    {
                        var typeName = Enum.GetName(udContext.Resolve<TypeMaker>().GetDefType("DeviceType"), dataReader.GetInt32(2));
                        result.Add(dataReader.GetInt32(0), string.Format("{0} {1}", dataReader.GetString(1), typeName));
                    }
                }
            }
            return result;
        }

        private Dictionary<int, string> FixAndAddUserData(Dictionary<string, DeviceLocation> fixedUsersIndexes,
            Dictionary<int, string> usedUsersIndexes, string user)
        {
            // When the location set also contains a device location, every reader location is
            // filled with exactly 8 slots, whatever its own ItemsCount says.
            const int readerItemsCount = 8;
            int nextGlobalNo = 1;
            var fixedIndexes = new Dictionary<int, string>();
            var hasDeviceLocation = fixedUsersIndexes.Any(i => i.Value.Location == ELocation.Device);
            foreach (var keyValuePair in fixedUsersIndexes)
            {
                // Each location numbers its slots from its own StartGlobalNo. For example, a
                // reader starting at 17 yields 17..24, minus the numbers already in use. The
                // caption then reads "<user> 3 19 - <location key>" for the third slot.
                nextGlobalNo = keyValuePair.Value.StartGlobalNo;
                var itemsCount = keyValuePair.Value.Location == ELocation.Reader && hasDeviceLocation
                    ? readerItemsCount
                    : keyValuePair.Value.ItemsCount;
                for (int j = 1; j <= itemsCount; j++)
                {
                    // An unused number comes back as default(KeyValuePair): key 0 and a null
                    // value. Global number 0 would therefore always count as free.
                    var element = usedUsersIndexes.FirstOrDefault(k => k.Key == nextGlobalNo);
                    if (element.Equals(default(KeyValuePair<int, string>)))
                    {
                        // Dictionary.Add throws if two locations overlap on the same global
                        // number. The exception then reaches the catch in the caller and is shown
                        // as an error.
                        fixedIndexes.Add(nextGlobalNo, string.Format("{0} {1} {2} - {3}", user, j, nextGlobalNo, keyValuePair.Key));
                    }
                    nextGlobalNo++;
                }
            }

            return fixedIndexes;
        }

        /// <summary>
        /// The limit check compares the listed item count with the configured maximum before the
        /// selection dialog opens.
        /// </summary>
        private void AddNewDevice()
        {
            int maxIndex;
            mXmlParser.GetMinMaxValue(selectedEntityData.DevType, selectedEntityData.IndexField, out maxIndex);
            if (deviceItems.Items.Count >= maxIndex)
            {
                MessageBox.Show(CultureResources.GetString("Reached maximum items number") + " - " + maxIndex,
                    CultureResources.GetString("SystemErrors"),
                    MessageBoxButtons.OK, MessageBoxIcon.Error, MessageBoxDefaultButton.Button1, 0);
                return;
            }

            GetNewItemNameDelegate nameFunction = null;
            using (var selectionForm = new DeviceSelectionForm2(configServiceExtra.GetDeviceLocations(selectedEntityData, actualPanelID, false, nodeData, out nameFunction),
                ObtainPopupData, GetMinMaxValue, AddNewAtLocation))
            {
                selectionForm.ShowDialog();
            }
        }

        /// <summary>
        /// The key is the current item count and the value is the maximum, as the selection form
        /// expects.
        /// </summary>
        private KeyValuePair<int, int> GetMinMaxValue()
        {
            int max;
            mXmlParser.GetMinMaxValue(selectedEntityData.DevType, selectedEntityData.IndexField, out max);
            return new KeyValuePair<int, int>(deviceItems.Items.Count, max);
        }

        /// <summary>
        /// These are the stored table codes: device 1, reader 2, zone 4. Any other location yields
        /// -1.
        /// </summary>
        private static int GetTableIndexForLocation(ELocation location)
        {
            switch (location)
            {
                case ELocation.Device:
                    return 1;
                case ELocation.Reader:
                    return 2;
                case ELocation.Zone:
                    return 4;
            }
            return -1;
        }

        /// <summary>
        /// This returns the next free index and its caption for a location. Values of 0 and empty
        /// mean no row was found. Only DEVICE and INPUT_USR entities are supported, and input users
        /// only at device or zone locations.
        /// </summary>
        KeyValuePair<int, string> ObtainPopupData(ELocation location, int devNo, int reqIndex)
        {
            int result = 0;
            string name = string.Empty;
            switch (selectedEntityData.DevType)
            {
                case nameof(ATSDevices.DEVICE):
                    using (var comm = GetConnection().CreateCommand())
                    {
                        comm.CommandText = "GetAvailableDeviceTableIndex";
                        comm.AddParameter("@PNO", DbType.Int32).Value = actualPanelID;
                        comm.AddParameter("@RLS", DbType.Int32).Value = GetTableIndexForLocation(location);
                        // Device numbers of 0 or below are sent as 1.
                        comm.AddParameter("@DNO", DbType.Int32).Value = devNo > 0 ? devNo : 1;
                        comm.AddParameter("@STG", DbType.Int32).Value = reqIndex;
                        using (var dataReader = comm.ExecuteReader())
                        {
                            if (dataReader.Read())
                            {
                                result = dataReader.GetInt32(0);
                                name = dataReader.GetString(1);
                                dataReader.Read();
                            }
                        }
                    }
                    break;
                case nameof(ATSDevices.INPUT_USR):
                    using (var comm = GetConnection().CreateCommand())
                    {
                        switch (location)
                        {
                            case ELocation.Device:
                                comm.CommandText =
                                    @"SELECT min(InUSR_NO) + 1 AS InUSR_NO, min(InUSR_NO) + 1, person.PD_Name, InUSR_NO + 1 FROM (SELECT InUSR_NO FROM[group] WHERE PANEL_NO = @PNO  UNION SELECT InUSR_NO - 7 FROM InputUser WHERE PANEL_NO = @PNO  UNION SELECT InUSR_NO + 1 FROM InputUser WHERE PANEL_NO = @PNO) AS inUsr
LEFT JOIN InputUser ON inUsr.InUSR_NO = InputUser.InUSR_NO LEFT JOIN Person ON InputUser.PD_NO = Person.ID  WHERE InputUser.InUSR_NO IS NULL";
                                comm.AddParameter("@PNO", DbType.Int32).Value = actualPanelID;
                                comm.AddParameter("@REQ", DbType.Int32).Value = reqIndex;
                                break;

                            case ELocation.Zone:
                                comm.CommandText =
                                    @"SELECT InUSR_NO, InUSR_NO, person.PD_Name FROM InputUser
LEFT JOIN Person ON InputUser.PD_NO = Person.ID 
WHERE InputUser.PANEL_NO = @PNO AND
InUSR_NO NOT IN 
(SELECT USR_NO FROM Device WHERE USR_NO IN (SELECT InUSR_NO FROM GROUP WHERE PANEL_NO = @PNO)) AND InUSR_NO NOT IN (SELECT InUSR_NO - 7 FROM InputUser WHERE PANEL_NO = @PNO)  AND 
InUSR_NO NOT IN (SELECT InUSR_NO + 1 FROM InputUser WHERE PANEL_NO = @PNO)
ORDER BY InUSR_NO";
                                comm.AddParameter("@PNO", DbType.Int32).Value = actualPanelID;
                                comm.AddParameter("@DEV", DbType.Int32).Value = devNo;
                                comm.AddParameter("@REQ", DbType.Int32).Value = reqIndex;
                                break;

                            default:
                                throw new InvalidOperationException(String.Format("Unimplemented request location: {0}", location));
                        }

                        using (var dataReader = comm.ExecuteReader())
                        {
                            if (dataReader.Read())
                            {
                                result = dataReader.GetInt32(0);
                                name = dataReader.GetString(1);
                                dataReader.Read();
                            }
                        }
                    }
                    break;
                default:
                    throw new NotImplementedException(string.Format("Device Entity not implemented {0}",
                        selectedEntityData.DevType));
            }
            return new KeyValuePair<int, string>(result, name);
        }

        void AddNewAtLocation(DeviceLocation[] locations)
        {
            int minIndex = -1;
            var newlyCreated = new List<int>();


            using (var command = GetConnection().CreateCommand())
            {
                var tableIndexParameter = command.AddParameter("@RLS", DbType.Int32);
                var deviceNoParameter = command.AddParameter("@DNO", DbType.Int32);
                var startParameter = command.AddParameter("@STG", DbType.Int32);
                var cardNoParameter = command.AddParameter("@CNO", DbType.Int32);
                switch (selectedEntityData.DevType)
                {
                    case nameof(ATSDevices.DEVICE):
                        command.CommandText =
                            @"INSERT Device (PANEL_NO, PRPH_No, RELATED_DEV, START_GLOBAL_NO, CARD_No, ""Name"") VALUES (@PNO, @RLS, @DNO, @STG, @CNO, '')";

                        break;
                    case nameof(ATSDevices.INPUT_USR):
                        command.CommandText =
                            @"INSERT [Group] (PANEL_NO, RELATED_DEV, START_GLOBAL_NO, InUSR_NO) VALUES (@PNO, @DNO, @STG, @CNO)";
                        break;
                    default:
                        throw new NotImplementedException(string.Format("Device Entity not implemented {0}",
                            selectedEntityData.DevType));
                }

                List<int> newIndexes = null;
                foreach (var location in locations)
                {
                    // Each location first gets a new record through AddNewRec. A location whose
                    // range check fails is skipped silently, and the loop goes on with the next.
                    TAddType addType = new TAddType { addType = default(ENewRec) };
                    int newIndex;
                    var rangeCheck = udProperty.AddNewRec(addType, selectedEntityData, out newIndex, out newIndexes, null);
                    if (rangeCheck == ERangeChecking.NoError)
                    {
                        newlyCreated.Add(newIndexes[0]);
                        // minIndex keeps the first successful new index. It is used to select that
                        // item after the list reloads, and it stays -1 when nothing was created.
                        if (minIndex == -1) minIndex = newIndex;
                        tableIndexParameter.Value = GetTableIndexForLocation(location.Location);
                        // Device numbers of 0 or below are stored as 1, the same rule
                        // ObtainPopupData uses.
                        deviceNoParameter.Value = location.DeviceNo > 0 ? location.DeviceNo : 1;
                        startParameter.Value = location.StartGlobalNo;
                        cardNoParameter.Value = newIndexes[0];
                        command.ExecuteNonQuery();
                        if (ConfigurationChanged != null)
                        {
                            List<int> args = new List<int>();
                            foreach (int index in newIndexes)
                            {
                                var query = string.Format(@"SELECT {0} FROM {1} WHERE {2} = {3}", selectedEntityData.IndexField, selectedEntityData.TableName, selectedEntityData.KeyField, index);
                                var result = DBMgr.GetSingleValuesArray(GetCommand(), query);
                                args.Add(Convert.ToInt32(result[0]));
                            }
                            ConfigurationChanged(new UdPluginApi.Events.EventUdConfigurationChanged(selectedEntityData.Caption, args, 202, this.actualPanelID));
                        }
                    }
                }

            }

            Cursor.Current = Cursors.Default;
            // The list is reloaded only when at least one record was created. AfterDeviceAdded
            // sees only the first new key of each location.
            if (minIndex > 0)
            {

                ToolStripItem[] toolStripItems = null;
                configServiceExtra.AfterDevicesAdded(selectedEntityData, newlyCreated, panelData.Language, mXmlParser.GetDeviceMaxRecords(selectedEntityData.DevType));
                itemList.Init(selectedEntityData, GetCommand(), actualPanelID, udProperty, customReportsManager, out toolStripItems, false);
                itemList.SelectItem(minIndex);
            }
        }

        /// <summary>
        /// Each key is the index chosen in the location dialog and each value its caption. Records
        /// are created in dictionary order.
        /// </summary>
        private void AddItemToPanel(Dictionary<int, string> newlyAddedIndexes)
        {
            var newlyCreated = new List<int>();
            foreach (var newlyAddedIndex in newlyAddedIndexes)
            {
                var createID = udProperty.CreateNewRec(selectedEntityData, newlyAddedIndex.Key, newlyAddedIndex.Value, null);

                newlyCreated.Add(createID);
            }

            configServiceExtra.AfterDevicesAdded(selectedEntityData, newlyCreated, panelData.Language, mXmlParser.GetDeviceMaxRecords(selectedEntityData.DevType));

            TTreeDeviceData ttreeART = null;
            if (selectedEntityData.AddConnectedRecordType != null)
            {
                ttreeART = nodeData.GetNodeByType(selectedEntityData.AddConnectedRecordType);
            }


            // The connected record type gets one record per new index. A SqlException per row is
            // ignored, so a connected row that already exists does not abort the rest.
            if (ttreeART != null)
            {
                ttreeART.PanelId = selectedEntityData.PanelId;
                udProperty.PropertyCreator(ttreeART.DevType);
                foreach (var newlyAddedIndex in newlyAddedIndexes)
                {
                    try
                    {
                        udProperty.CreateNewRec(ttreeART, newlyAddedIndex.Key, null, null);
                    }
                    catch (System.Data.SqlClient.SqlException)
                    {
                        // Nothing to do
                    }

                }


            }

            // Change notification code 202 is used for additions throughout this class. An empty
            // dictionary sends no event.
            if (newlyAddedIndexes.Count > 0 && ConfigurationChanged != null)
            {
                ConfigurationChanged(new UdPluginApi.Events.EventUdConfigurationChanged(selectedEntityData.Caption, newlyAddedIndexes.Keys.ToList(), 202, this.actualPanelID));
            }



            // The property set is recreated for the selected type, because PropertyCreator was
            // just called for the connected type above.
            udProperty.PropertyCreator(selectedEntityData.DevType);
            {
                ToolStripItem[] toolStripItems = null;
                if (itemList.Init(selectedEntityData, GetCommand(), actualPanelID, udProperty, customReportsManager, out toolStripItems, false) > 0)
                    itemList.SelectItem(0);
            }
        }

        void AddUserRecord()
        {
            int max = deviceItems.Items.Count;
            int maxItemsCount;
            var minmax = mXmlParser.GetMinMaxValue(selectedEntityData.DevType, selectedEntityData.IndexField, out maxItemsCount);

            var userMin = GetUpperIndexLimit(this.selectedEntityData);
            if (userMin.HasValue)
            {
                // Users are capped below MinimumUserNumber. With a range of 1..2000 and a minimum
                // of 1000, the upper bound becomes 999. The count limit becomes min(maxItemsCount,
                // 1000 - 1) = 999.
                int userMax = minmax.second;
                if (userMax >= userMin.Value)
                {
                    minmax.second = userMin.Value - 1;
                    // Math.Max keeps the limit at 0 when the minimum lies at or below the range
                    // start. In that case any existing record makes the "maximum reached" check
                    // below fire.
                    var extraMax = Math.Max(0, userMin.Value - minmax.first);
                    maxItemsCount = Math.Min(maxItemsCount, extraMax);
                }
            }

            // The count of listed items is compared, not the highest index. A list with gaps can
            // still be refused even when free numbers exist.
            if (max >= maxItemsCount)
            {
                MessageBox.Show(CultureResources.GetString("Reached maximum items number") + " - " + maxItemsCount,
                    CultureResources.GetString("SystemErrors"),
                    MessageBoxButtons.OK, MessageBoxIcon.Error, MessageBoxDefaultButton.Button1, 0);
                return;
            }

            AddNewRecord addForm =
                new AddNewRecord(default(ENewRec), CultureResources.GetString);
            addForm.Text = string.Format("{0} - {1} ({2} - {3})", addForm.Text, selectedEntityData.Caption, minmax.first, minmax.second);
            addForm.StartPosition = FormStartPosition.CenterParent;
            if (addForm.ShowDialog() == DialogResult.OK)
            {
                // Only range additions check both ends. Single additions check fromRange alone.
                // Any other add type reaches AddNewRec without a range check here.
                if (addForm.GetAddRecData().addType == ENewRec.nrEnumeration)
                {
                    if (addForm.GetAddRecData().fromRange < minmax.first || addForm.GetAddRecData().toRange > minmax.second)
                    {
                        MessageBox.Show(CultureResources.GetString("Wrong range") + ". " +
                                       CultureResources.GetString("Range limits are") + " - " + minmax.first + "/" + minmax.second,
                            CultureResources.GetString("SystemErrors"),
                            MessageBoxButtons.OK, MessageBoxIcon.Error, MessageBoxDefaultButton.Button1, 0);
                        return;
                    }
                }
                else if (addForm.GetAddRecData().addType == ENewRec.nrSingle)
                {
                    if (addForm.GetAddRecData().fromRange < minmax.first || addForm.GetAddRecData().fromRange > minmax.second)
                    {
                        MessageBox.Show(CultureResources.GetString("Wrong range") + ". " +
                                      CultureResources.GetString("Range limits are") + " - " + minmax.first + "/" + minmax.second,
                           CultureResources.GetString("SystemErrors"),
                           MessageBoxButtons.OK, MessageBoxIcon.Error, MessageBoxDefaultButton.Button1, 0);
                        return;
                    }
                }
                Cursor.Current = Cursors.WaitCursor;
                List<int> newIndexes = null;
                var erorCode = udProperty.AddNewRec(addForm.GetAddRecData(), this.selectedEntityData, out var newListIndex, out newIndexes, null);
                Cursor.Current = Cursors.Default;
                if (erorCode == ERangeChecking.NoError)
                {
                    if (ConfigurationChanged != null)
                    {
                        var indexes = new List<int>();
                        foreach (int index in newIndexes)
                        {
                            var query = string.Format(@"SELECT {0} FROM {1} WHERE {2} = {3}", selectedEntityData.IndexField, selectedEntityData.TableName, selectedEntityData.KeyField, index);
                            var result = DBMgr.GetSingleValuesArray(GetCommand(), query);
                            indexes.Add(Convert.ToInt32(result[0]));
                        }

                        ConfigurationChanged(new UdPluginApi.Events.EventUdConfigurationChanged(selectedEntityData.Caption, indexes, 202, this.actualPanelID));
                    }

                    ToolStripItem[] toolStripItems = null;
                    configServiceExtra.AfterDevicesAdded(selectedEntityData, newIndexes, panelData.Language, mXmlParser.GetDeviceMaxRecords(selectedEntityData.DevType));
                    itemList.Init(selectedEntityData, GetCommand(), actualPanelID, udProperty, customReportsManager, out toolStripItems, false);
                    itemList.SelectItem(newListIndex);
                }
                else
                {
                    MessageBox.Show(CultureResources.GetString("AbortOperation"), CultureResources.GetString("SystemErrors"),
                       MessageBoxButtons.OK, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1, 0);
                }
            }

        }

        ToolStripItem creatingPanelCustomReports()
        {
            if (customReportsManager != null)
            {
                IUdCustomReportProgram program;
                program = this.customReportsManager.LoadProgram(selectedEntityData.DevType);
                if (program != null)
                {
                    var dmiButton = new ToolStripDropDownButton(null, ResourceStrings.GetImage3());
                    dmiButton.ToolTipText = ResourceStrings.GetText15();
                    program.SetupMenu(actualPanelID, GetCommand(), dmiButton);
                    return dmiButton;
                }
            }
            return null;
        }

        void DeleteSelectedItems(ICollection<int> items)
        {
            // The one-element array holds default(ATSDevices). It is what marks this call as a
            // deletion to BeforeItemDelete, unlike SelectAllDevices, which passes no types.
            SelectDeviceAction(items, new ATSDevices[1]);
        }

        void SelectAllDevices(ICollection<int> items)
        {
            SelectDeviceAction(items);
        }

        /// <summary>
        /// This removes rows of the connected table that point at each deleted device through its
        /// Start_Global_No on the same panel. Values are formatted into the SQL text and are
        /// expected to be integers.
        /// </summary>
        private static void DeleteConnectedRecords(IEnumerable<int> indexes, string tableName, int panelId, IDbCommand command)
        {
            foreach (int index in indexes)
            {
                var sql = string.Format("DELETE FROM {0} WHERE PANEL_NO = {2} AND START_NO=(SELECT [Start_Global_No] FROM [Device] WHERE PANEL_NO = {2} and [PRPH_NO] = {1})", tableName, index, panelId);
                DBMgr.ModifyData(command, sql);
            }
        }

        /// <summary>
        /// Deletion runs in this order: the extra veto, a user confirmation, a related-data hook
        /// that may cancel, then record deletion. After that come connected rows, a list reload,
        /// and the 203 event. An empty selection returns before any prompt.
        /// </summary>
        void SelectDeviceAction(ICollection<int> items, params ATSDevices[] args)
        {
            if (items.Count == 0) return;
            // CanDeleteItems returning false stops the deletion.
            if (configServiceExtra.CanDeleteItems(selectedEntityData.DevType, this.itemList.GetSelectedItemsFullData()) == false)
                return;


            TTreeDeviceData ttreeDataSet;


            // The localized text takes the item count as {0}.
            var message = string.Format(CultureInfo.InvariantCulture, CultureResources.GetString("Are you sure that you want to delete items"), items.Count);
            if (MessageBox.Show(null, message, CultureResources.GetString("SelectedItemsCondition"),
                MessageBoxButtons.OKCancel, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button1, 0) == DialogResult.Cancel)
                return;

            if (configServiceExtra.DeleteDependentDevices(items, selectedEntityData, nodeData, args) == DeviceDeleteResult.Cancelled) return;


            udProperty.DeleteRecord(itemList.GetSelectedItemsFullData(), selectedEntityData, null);


            var key = selectedEntityData.DevType;
            if (selectedEntityData.DeleteConnectedRecordType != null)
            {
                // Selected indexes are read after DeleteRecord, so this relies on the list still
                // holding the old selection until Init below.
                var deletedIndexes = this.itemList.GetSelectedItemsIndexes();
                ttreeDataSet = nodeData.GetNodeByType(selectedEntityData.DeleteConnectedRecordType);

                if (ttreeDataSet != null)
                {
                    DeleteConnectedRecords(deletedIndexes, ttreeDataSet.TableName, actualPanelID, GetCommand());
                }

                nodeData.GetNodeByType(key);

            }

            ToolStripItem[] toolStripItems = null;


            // Init returns the item count. With no items left, the property grid is cleared
            // instead of selecting index 0.
            if (this.itemList.Init(selectedEntityData, GetCommand(), this.actualPanelID, this.udProperty, customReportsManager, out toolStripItems, false) > 0)
            {
                itemList.SelectItem(0);
            }
            else if (propertyDataSet != null)
            {
                propertyDataSet(null, false);
            }

            if (ConfigurationChanged != null)
            {
                var indexes = new List<int>();
                indexes.AddRange(items.Cast<int>().ToList());
                ConfigurationChanged(new UdPluginApi.Events.EventUdConfigurationChanged(selectedEntityData.Caption, indexes, 203, this.actualPanelID));
            }

            if (this.onRemoveExtraEditor != null) this.onRemoveExtraEditor();



        }

        /// <summary>
        /// This asks the user only when an extra grid field's integer index actually changes. It
        /// returns true when the user cancels.
        /// </summary>
        bool VerifyCollExtraDataChanged(string propId, object newValue, object oldValue)
        {
            if (this.selectedEntityData.ExtraGridData != null && this.selectedEntityData.ExtraGridData.Any(
                i => i.FieldName.Equals(propId, StringComparison.CurrentCultureIgnoreCase)))
            {
                var oldIndex = Convert.ToInt32(oldValue, CultureInfo.InvariantCulture);
                var newIndex = Convert.ToInt32(newValue, CultureInfo.InvariantCulture);
                if (oldIndex != newIndex)
                {
                    return MessageBox.Show(null, CultureResources.GetString("Exstra indexing datagrid message"), CultureResources.GetString("SelectedItemsCondition"),
                        MessageBoxButtons.OKCancel, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button1, 0) == DialogResult.Cancel;
                }
            }
            return false;
        }

        /// <summary>
        /// Only string values of BIT_VECTOR_32 properties are converted back to raw form, using the
        /// current UI culture. All other values pass through unchanged.
        /// </summary>
        static object ConvertFromTextDataToDataRawData(PropertySpecDescriptor propertyDescriptor, object value)
        {
            PropertySpec item = propertyDescriptor.pSpec;
            if (propertyDescriptor != null && item.DevTypeConverter != null)
            {
                if (item.TypeName == PropertyType.BIT_VECTOR_32.ToString() && value is string)
                {
                    var converter = propertyDescriptor.Converter;
                    if (converter != null)
                    {
                        var typeDescriptor = new TemporaryTypeDescriptor(propertyDescriptor.pBag, propertyDescriptor);
                        var culture = System.Threading.Thread.CurrentThread.CurrentUICulture;
                        return converter.ConvertFrom(typeDescriptor, culture, value);

                    }
                }
            }
            return value;
        }

        /// <summary>
        /// Order matters here. The extra grid index change is confirmed first, then the extra veto.
        /// Next the value is written, list indexes are collected, extra editors are swapped, and
        /// finally gray-out and type-modifier defaults are applied. Returning early reloads the
        /// grid from the database, so the user's edit is undone on screen.
        /// </summary>
        void OnDataGridValueChanged(PropertyValueChangedEventArgs e)
        {
            var newValue = e.ChangedItem.Value;
            var oldValue = e.OldValue;
            var actonMask = newValue;
            // Every edit of an auto-fire group calls DeleteDevice for zone index 1, whichever
            // property changed.
            if (this.selectedEntityData.DevType == ATSDevices.AUTOFIRE_GROUP.ToString())
            {
                DeviceDataCleaner.DeleteDeviceRecords(this.actualPanelID, ATSDevices.ZonesDev, 1, GetCommand());
            }
            var propertyDescriptor = e.ChangedItem.PropertyDescriptor as PropertySpecDescriptor;

            // A true result means the user cancelled the index change. The stored value is
            // reloaded and nothing is written.
            if (this.VerifyCollExtraDataChanged(propertyDescriptor.GetPropId, newValue, oldValue))
            {
                udProperty.FillPropertiesWithData(this.selectedEntityData.KeyField, this.propParentRecIDList);
                return;
            }

            if (!this.configServiceExtra.ValidatePropertyChange(propertyDescriptor, oldValue, ref newValue, this.propParentRecIDList, this.selectedEntityData.DevType, EditOrigin.PropertyGrid))
            {
                udProperty.FillPropertiesWithData(this.selectedEntityData.KeyField, this.propParentRecIDList);
                return;
            }


            // Properties with an external editor are written by the builder only when they carry
            // write SQL. Otherwise the editor already stored the data and the grid is only
            // refreshed.
            if (propertyDescriptor.pSpec.EditorTypeName != null)
            {
                if (propertyDescriptor.pSpec.ExtEditorData.EditWriteSQL != null)
                {
                    udProperty.WritePropertyDataToDB(propertyDescriptor.pSpec, this.selectedEntityData.KeyField, this.propParentRecIDList);
                }
                else udProperty.FillPropertiesWithData(this.selectedEntityData.KeyField, this.propParentRecIDList);
            }
            else if (propertyDescriptor.pSpec.Protected == ProtectedLevel.ENCRIPTED_READONLY)
            {
                actonMask = ConvertFromTextDataToDataRawData(propertyDescriptor, newValue);
                // Null, DBNull and empty text are stored as DBNull. Everything else is encrypted
                // from its string form before the binary update.
                var act = actonMask == null || actonMask == DBNull.Value || string.IsNullOrEmpty(actonMask.ToString())
                ? DBNull.Value
                : (object)udContext.Resolve<IUdPocketCipher>().EncryptData(actonMask.ToString());

                CommandUpdateExtensions.UpdateBinaryRows(this.GetCommand(), this.selectedEntityData.TableName, this.selectedEntityData.KeyField, this.propParentRecIDList, propertyDescriptor.GetPropId, act);
            }
            else
            {
                actonMask = ConvertFromTextDataToDataRawData(propertyDescriptor, newValue);
                CommandUpdateExtensions.UpdateRows(this.GetCommand(), this.selectedEntityData.TableName, this.selectedEntityData.KeyField, this.propParentRecIDList, propertyDescriptor.GetPropId, actonMask ?? DBNull.Value);
            }

            ArrayList dataArray = null;
            var propIndexList = new List<int>();


            foreach (var propParentRec in this.propParentRecIDList)
            {
                int index = (int)propParentRec;
                // Entities without an index field, such as panel-level settings, report index 1 to
                // SetCurrentDeviceTypeValue2 for each selected record and collect no indexes.
                if (this.selectedEntityData.IndexField == null)
                {
                    this.SetCurrentDeviceTypeValue2(1);
                    continue;
                }
                var selectSql = string.Format(@"SELECT {0} FROM {1} WHERE {2} = {3}", selectedEntityData.IndexField, selectedEntityData.TableName, selectedEntityData.KeyField, index);
                dataArray = DBMgr.GetSingleValuesArray(GetCommand(), selectSql);
                if (dataArray.Count > 0)
                {
                    propIndexList.Add(Convert.ToInt32(dataArray[0]));
                    // Para_MainsNom edits still record the index for the event tag, but skip the
                    // per-device call.
                    if (!propertyDescriptor.GetPropId.Equals("Para_MainsNom", StringComparison.CurrentCultureIgnoreCase))
                        SetCurrentDeviceTypeValue2(Convert.ToInt32(dataArray[0]));
                }
            }
            // The tag carries the display indexes of the changed records to whoever handles the
            // grid change next.
            e.ChangedItem.Tag = propIndexList;

            if (selectedEntityData.ExtraGridData == null)
            {

                onRemoveExtraEditor?.Invoke();
            }
            else
            {
                var propValue = new Lazy<int>(() =>
                {
                    var selectedDevData = oldValue as PropertySpec.CollectionTypeDescriptor;
                    if (selectedDevData != null)
                    {
                        if (selectedDevData.Collection.Count > 0)
                        {
                            return selectedDevData.Collection[0].Index;
                        }
                    }
                    return 0;
                });
                var currentValueLazy = new Lazy<int>(() => Convert.ToInt32(newValue, CultureInfo.InvariantCulture));

                foreach (var gridData in selectedEntityData.ExtraGridData.Where(i => !string.IsNullOrEmpty(i.FieldName) && i.FieldName.Equals(propertyDescriptor.GetPropId, StringComparison.CurrentCultureIgnoreCase)))
                {
                    // When the index really changed, the extra table tied to the old index is
                    // deleted first and its editor removed. Only then is the editor for the new
                    // index added, so two extra editors never stay open together.
                    if (propValue.Value != currentValueLazy.Value)
                    {
                        if (gridData.FindDeviceDataByParam(propValue.Value, out AdditionalDeviceData deviceData1))
                        {
                            var tableName = deviceData1.TableName;
                            if (!string.IsNullOrEmpty(tableName))
                            {
                                udProperty.DeleteRecord(itemList.GetSelectedItemsFullData(), selectedEntityData, tableName);
                            }
                            onRemoveExtraEditor?.Invoke();
                        }
                        gridData.FindDeviceDataByParam(currentValueLazy.Value, out AdditionalDeviceData deviceData);
                        if (deviceData.DeviceType != null && OnExtraGridEditorNeed != null)
                        {
                            var builder = new PropertyBuilder(failureLog, mXmlParser, mTypeMaker, GetCommand(), actualPanelID,
                                CultureResources.GetString, typeEditorPropertyData, DeviceDataCleaner.DeleteDeviceSchedule);
                            builder.PropertyCreator(deviceData.DeviceType);
                            try
                            {
                                OnExtraGridEditorNeed("Extra_data", builder, CultureResources.GetString("Extra datagrid name"));
                                // The related row is created after the editor is attached. A
                                // SqlException here is ignored, so a row that already exists does
                                // not stop the editor from showing.
                                builder.AddReletedRec(selectedEntityData.KeyField, Convert.ToInt32(this.propParentRecIDList[0]));
                            }
                            catch (System.Data.SqlClient.SqlException)
                            {
                                // Nothing to do;
                            }

                            // The whole entity view is rebuilt, which replaces udProperty. The
                            // list item whose index was read in the loop above is then reselected.
                            this.ApplyTypesModifierValues();
                            if (dataArray != null && dataArray.Count > 0)
                                itemList.SelectItem(Convert.ToInt32(dataArray[0]));

                        }
                    }
                }
            }



            // update icon and caption
            if (propertyDescriptor.GetPropId.Equals(selectedEntityData.DescrField, StringComparison.InvariantCultureIgnoreCase))
            {
                itemList.UpdateDeviceName(this.propParentRecIDList, newValue.ToString());
            }

            this.configServiceExtra.AfterPropertyChanged(propertyDescriptor.pSpec, oldValue, udProperty.GetPropertyBag().AdditionlData.keyValuesList);
            ChangePropertiesTypeModifiers(udProperty, propertyDescriptor.pSpec, selectedEntityData.KeyField, selectedEntityData.DevType, oldValue, actualPanelID, actonMask);
        }

        /// <summary>
        /// Gray-out defaults run before type-modifier defaults, so a modifier default written later
        /// wins on a shared field. The grid is refilled afterwards so it shows both.
        /// </summary>
        private void ChangePropertiesTypeModifiers(PropertyBuilder propertyBuilder, PropertySpec propertySpec, string keyField, string devType, object beforeValue, int panelId, object rawValue)
        {
            ApplyGrayOutValueDefaultValues(propertySpec, rawValue, propertyBuilder, keyField, beforeValue);
            ApplyTypeModifierDefaultValues(propertySpec, propertyBuilder, keyField);
            propertyBuilder.FillPropertiesWithData(keyField, this.propParentRecIDList);
            var multipleSelected = this.propParentRecIDList.Count > 1;
            propertyBuilder.ApplyAccessLimits(devType, panelId, multipleSelected);

            if (this.RefreshPropertyEditor != null) this.RefreshPropertyEditor();
        }

        /// <summary>
        /// The selected index comes from the first entry of a collection editor, or from an int or
        /// enum value. Any other value type applies no modifiers and returns false.
        /// </summary>
        private bool ApplyTypeModifierDefaultValues(PropertySpec propertySpec, PropertyBuilder builder, string keyField)
        {
            if (!propertySpec.HasAnyTypeModifierData) return false;
            int dataIndex;
            if (propertySpec.EditorTypeName != null)
            {
                var selectedData = propertySpec.Value as DeviceDataCollection;
                if (selectedData == null) return false;
                if (selectedData.Count <= 0) return false;
                dataIndex = selectedData[0].Index;
            }
            else if (propertySpec.Value is int || propertySpec.Value is Enum)
            {
                dataIndex = Convert.ToInt32(propertySpec.Value, CultureInfo.InvariantCulture);
            }
            else
            {
                return false;
            }

            var modifiers = propertySpec.GetTypeModifierData(dataIndex);
            if (modifiers == null) return false;

            foreach (var modifier in modifiers)
            {
                if (modifier.TypeName.Length > 0)
                    builder.SetProperty(default(PropertyType), modifier.Name, modifier.TypeName);
                if (modifier.Mask != null && modifier.Mask.Length > 0)
                    builder.SetProperty(PropertyType.MASK, modifier.Name, modifier.Mask);
                // A null default clears the column to DBNull on every selected record.
                object defaultValue = modifier.DefValue != null ? (object)modifier.DefValue : DBNull.Value;
                CommandUpdateExtensions.UpdateRows(this.GetCommand(), builder.GerPropertyMainTable(), keyField, this.propParentRecIDList, modifier.Name, defaultValue);
            }
            return true;
        }

        /// <summary>
        /// An external-editor property with an empty collection returns early. A null raw value
        /// leaves dataIndex null, and GetGrayOutData decides what that means.
        /// </summary>
        private void ApplyGrayOutValueDefaultValues(PropertySpec propertySpec, object actonMask, PropertyBuilder builder, string keyField, object oldValue)
        {
            if (!propertySpec.HasAnyGrayOutData) return;
            int? dataIndex = null;
            if (propertySpec.EditorTypeName != null)
            {
                var selectedData = propertySpec.Value as DeviceDataCollection;
                if (selectedData == null) return;
                if (selectedData.Count > 0) dataIndex = selectedData[0].Index;
                else return;
            }
            else if (actonMask != null)
            {
                dataIndex = Convert.ToInt32(actonMask, CultureInfo.InvariantCulture);
            }

            var defaultValues = propertySpec.GetGrayOutData(dataIndex);
            if (defaultValues != null)
            {
                foreach (var data in defaultValues)
                {
                    if (data.DefValue != null)
                    {
                        // An empty default is not written. The value is still read back through
                        // the builder.
                        if (data.DefValue.ToString().Length > 0)
                        {
                            CommandUpdateExtensions.UpdateRows(this.GetCommand(), builder.GerPropertyMainTable(), keyField, this.propParentRecIDList, data.Name, data.DefValue);
                        }
                        builder.GetPropertyValue(data.Name, SpecType.rdSpecValue, out object actualValue);
                    }
                }
            }
        }

        /// <summary>
        /// A fresh PropertyBuilder replaces the old one each time an entity is selected. Anything
        /// holding the previous builder keeps stale data.
        /// </summary>
        private void ApplyTypesModifierValues()
        {
            udProperty = new PropertyBuilder(failureLog, mXmlParser, mTypeMaker, GetCommand(), actualPanelID,
                CultureResources.GetString, typeEditorPropertyData, DeviceDataCleaner.DeleteDeviceSchedule);
            selectedEntityData = this.getSelectedEntityData;
            ToolStripItem[] toolStripItems;
            var firstItem = itemList.Init(selectedEntityData, GetCommand(), actualPanelID, udProperty, customReportsManager, out toolStripItems, false);
            // Calling with null clears the toolbar items of the previous entity before the new
            // ones are added.
            if (this.AddToolStripItems != null) this.AddToolStripItems(null); // Clear last data
            if (toolStripItems != null && this.AddToolStripItems != null) this.AddToolStripItems(toolStripItems);
            // A tree node without a device type clears the grid and caption and stops before any
            // property set is built.
            if (selectedEntityData.DevType == null)
            {
                if (propertyDataSet != null) propertyDataSet(null, false);
                if (this.onSelectedDeviceChangeCaption != null) this.onSelectedDeviceChangeCaption(string.Empty);
                return;
            }
            this.udProperty.PropertyCreator(selectedEntityData.DevType);

            // Read-only mode is applied to the property bag, the toolbar and the list menu
            // together. This way items that need write access are disabled everywhere.
            if (!WriteAccessCheck())
            {
                SetReadOnlyMode(udProperty.GetPropertyBag());
                SetReadOnlyMode(toolStripItems);
                SetReadOnlyMode(itemList.GetContextMenuItems());
            }

            if (deviceItems.Items.Count > 0)
            {
                if (deviceItems.SelectedIndices.Count == 1)
                {
                    if (this.onSelectedDeviceChangeCaption != null) this.onSelectedDeviceChangeCaption(deviceItems.SelectedItem.ToString());
                    else if (this.onSelectedDeviceChangeCaption != null) onSelectedDeviceChangeCaption("PropertyForSelectedItem");
                }
            }
            else if (this.onSelectedDeviceChangeCaption != null)
            {
                this.onSelectedDeviceChangeCaption(string.Empty);
            }

            selectedEntityData.PanelId = actualPanelID;
            if (propertyDataSet != null) propertyDataSet(udProperty.GetPropertyBag(), false);
            udProperty.ApplyAccessLimits(selectedEntityData.DevType, actualPanelID, false);
            udProperty.ApplyTypesModifiers();
            // A previous selection for this type is restored only for indexes still present in the
            // list. If none survive, the first item is selected.
            if (firstItem > 0)
            {
                // Checking if the list already contains selection from previous time and restore it
                var selectionItems = new List<int>();
                if (this.lastSelectedItemIndexes.ContainsKey(selectedEntityData.DevType))
                {
                    foreach (var previousSelectedItem in this.lastSelectedItemIndexes[selectedEntityData.DevType])
                    {
                        foreach (var newItem in this.itemList.GetIndexesList())
                        {
                            var currentIndex = -1;
                            if (previousSelectedItem == newItem)
                            {
                                currentIndex = previousSelectedItem;
                            }
                            if (currentIndex != -1)
                            {
                                selectionItems.Add(previousSelectedItem);
                            }
                        }
                    }

                    if (selectionItems.Count > 0) this.itemList.SelectItems(selectionItems);
                    else this.itemList.SelectItem(0);
                }
                else
                {
                    // Set first item 
                    this.itemList.SelectItem(0);
                }
            }
            else if (selectedEntityData.IndexField == null)
            {
                propParentRecIDList.Clear();
                propParentRecIDList.Add(actualPanelID);
                udProperty.FillPropertiesWithData(selectedEntityData.KeyField, this.propParentRecIDList);
                udProperty.ApplyAccessLimits(selectedEntityData.DevType, actualPanelID, false);
                udProperty.ApplyTypesModifiers();
            }
            else
            {
                if (propertyDataSet != null) propertyDataSet(null, false);
            }

            this.onRemoveExtraEditor?.Invoke();

            this.AddGridEditoIfNeeded();
        }

        /// <summary>
        /// This is passed to the tree definition to decide which device types the user may reach.
        /// It differs from WriteAccessCheck: DeviceConfiguration grants every type. Person types
        /// also accept ChangeConfiguration, and panel and time zone also accept
        /// ChangeConfigurationForUncountableRecord. A failure is logged and falls back to
        /// DeviceConfiguration alone.
        /// </summary>
        bool CanUserAccessDeviceType(string type)
        {
            try
            {
                if (type == ATSDevices.PERSON_PROPERTIES.ToString() || type == ATSDevices.PERSON_DATA.ToString() || type == "Person")
                    return canModifySystemData2 || canModifyDevices;

                // Parsing ignores case, so "user" and "USER" both reach the USER branch.
                if (!Enum.TryParse(type, true, out ATSDevices deviceType))
                    return canModifyDevices;

                switch (deviceType)
                {
                    case ATSDevices.UserDev:
                    case ATSDevices.OUTPUT_USR:
                    case ATSDevices.FIRE:
                    case ATSDevices.SECURITY:
                    case ATSDevices.DEVICE:
                    case ATSDevices.SECURITY_GROUP:
                    case ATSDevices.FIRE_GROUP:
                        {
                            return canModifySystemData2 || canModifyDevices;
                        }
                    case ATSDevices.PANEL:
                    case ATSDevices.TIME_ZONE:
                        {
                            return canModifySystemData3 || canModifyDevices;
                        }
                    default:
                        return canModifyDevices;
                }

            }
            catch (Exception ex)
            {
                if (failureLog.LogOn) failureLog.Write(string.Format("ConfigService.SelectedDevTypeIsReadOnly({0}):{1}", type, ex));
                return canModifyDevices;
            }
        }

        /// <summary>
        /// This is true when the selected entity is USER and one of the selected records has the ID
        /// found by deviceChangedTypeForPanel.
        /// </summary>
        bool DoPanelDataLogged()
        {            
            if (string.Equals(ATSDevices.UserDev.ToString(), selectedEntityData?.DevType, StringComparison.OrdinalIgnoreCase)
                && propParentRecIDList!=null)
            {
                foreach (var currId in propParentRecIDList)
                {
                    if ((int) currId == extraDeviceChanged)
                        return true;
                }
            }
            return false;
        }

        /// <summary>
        /// This reads PRPH_No of the device with serial number 255 on this panel. If no row exists,
        /// ExecuteScalar yields null, and Convert.ToInt32 turns that into 0.
        /// </summary>
        int deviceChangedTypeForPanel()
        {
            using (var command = GetConnection().CreateCommand())
            {
                command.CommandText = @"SELECT [PRPH_No] FROM [Device] WHERE Panel_No = @PNO and SER_No = 255;";
                command.AddParameter("@PNO", DbType.Int32).Value = actualPanelID;
                return Convert.ToInt32(command.ExecuteScalar());
            }
        }

        /// <summary>
        /// This decides whether the selected entity's grid and menus become read-only. "Person" is
        /// checked before the enum parse because it is not an ATSDevices name. Unparseable types
        /// need SaveTableData.
        /// </summary>
        bool WriteAccessCheck()
        {
            ATSDevices selectedEntityType;
            string selectedDevType = selectedEntityData.DevType;
            if (selectedEntityData.DevType == "Person")
            {
                return canModifySystemData2 || canModifyDevices;
            }
            if (!Enum.TryParse(selectedDevType, true, out selectedEntityType))
                return canModifyDevices;

            switch (selectedEntityType)
            {
                case ATSDevices.UserDev:
                {
                    return canModifySystemData2;
                }
                case ATSDevices.OUTPUT_USR:
                case ATSDevices.FIRE:
                case ATSDevices.SECURITY:
                case ATSDevices.DEVICE:
                case ATSDevices.SECURITY_GROUP:
                case ATSDevices.FIRE_GROUP:
                {
                    return canModifySystemData || canModifySystemData2;
                }
                case ATSDevices.PANEL:
                {
                    // && binds tighter than ||. Panel data needs both SaveTableData and
                    // ChangeConfiguration, or ChangeConfigurationForUncountableRecord on its own.
                    return canModifySystemData && canModifySystemData2 || canModifySystemData3;
                }
                case ATSDevices.TIME_ZONE:
                {
                    return canModifySystemData || canModifySystemData3;
                }
                default:
                    return canModifySystemData;
            }
        }

        void SetReadOnlyMode(PropBag bag)
        {
            foreach (var propertySpec in bag.PropertySpecList)
            {
                propertySpec.PermanentReadOnly = true;
                propertySpec.ReadOnly = true;
                if (propertySpec.SubProperty != null) SetReadOnlyMode(propertySpec.SubProperty);
            }
        }

        private static void SetReadOnlyMode(ToolStripItem[] items)
        {
            if (items != null)
            {
                foreach (var toolStripItem in items)
                {
                    var tagData = toolStripItem.Tag as ContextMenuDescriptor;
                    if (tagData != null && tagData.NeedWriteAccess)
                        toolStripItem.Enabled = false;
                }
            }
        }

        /// <summary>
        /// The extra editor is chosen from the value of each extra grid field. The first empty
        /// field stops the whole loop, not just that field.
        /// </summary>
        void AddGridEditoIfNeeded()
        {
            if (selectedEntityData.ExtraGridData == null) return;
            if (onRemoveExtraEditor != null) this.onRemoveExtraEditor();
            foreach (var itemData in selectedEntityData.ExtraGridData)
            {
                object value;
                this.udProperty.GetPropertyValue(itemData.FieldName, SpecType.rdSpecValue, out value);
                if (value == null) return;
                if (value.ToString().Length == 0) return;
                if (itemData.FindDeviceDataByParam(Convert.ToInt16(value, CultureInfo.InvariantCulture), out AdditionalDeviceData deviceData) && OnExtraGridEditorNeed != null)
                {
                    if (!string.IsNullOrEmpty(deviceData.TableName))
                    {
                        // The "User" table editor is shown only when the panel has at least one
                        // device row.
                        if (deviceData.TableName == "User")
                        {
                            var sql = "SELECT USR_NO FROM Device WHERE PANEL_NO = " + this.propParentRecIDList[0];
                            var data = DBMgr.GetArray(this.GetCommand(), sql);
                            if (data.Count == 0) return;
                        }
                        var sqlAdditional = new PropertyBuilder(failureLog, mXmlParser, mTypeMaker, GetCommand(), actualPanelID, CultureResources.GetString, typeEditorPropertyData, DeviceDataCleaner.DeleteDeviceSchedule);
                        sqlAdditional.PropertyCreator(deviceData.DeviceType);
                        // The extra editor follows SaveTableData only, independent of
                        // WriteAccessCheck.
                        if (!canModifySystemData)
                            SetReadOnlyMode(sqlAdditional.GetPropertyBag());
                        OnExtraGridEditorNeed("Extra_data", sqlAdditional, CultureResources.GetString("Extra datagrid name"));
                        sqlAdditional.FillPropertiesWithData(selectedEntityData.KeyField, this.propParentRecIDList);
                        sqlAdditional.ApplyAccessLimits(deviceData.DeviceType, actualPanelID, false);
                        sqlAdditional.ApplyTypesModifiers();
                    }
                    configServiceExtra.AddExtraPropertyPages(deviceData.DeviceType, OnExtraGridEditorNeed, (int)this.propParentRecIDList[0]);
                }
            }
        }

        private void OnPropertyDataSet()
        {
            if (this.propertyDataSet != null) this.propertyDataSet(null, false);
            if (this.onSelectedDeviceChangeCaption != null) this.onSelectedDeviceChangeCaption(string.Empty);
            if (this.onRemoveExtraEditor != null) this.onRemoveExtraEditor();
        }

        /// <summary>
        /// The selected IDs and their list indexes are remembered per device type, so returning to
        /// the type can restore the selection.
        /// </summary>
        void SelectItemData(ICollection<long> selectedIds)
        {
            propParentRecIDList.Clear();
            propParentRecIDList.AddRange(selectedIds);

            if (this.lastSelectedItemIndexes.ContainsKey(selectedEntityData.DevType))
            {
                this.lastSelectedItemIndexes[selectedEntityData.DevType] = new List<int>();
            }
            else
            {
                this.lastSelectedItemIndexes.Add(selectedEntityData.DevType, new List<int>());
            }


            foreach (var index in this.itemList.GetSelectedItemsIndexes())
            {
                this.lastSelectedItemIndexes[selectedEntityData.DevType].Add(index);
            }


            // Entities that do not allow bulk edit clear the grid when more than one item is
            // selected. Users allow bulk edit only up to 300 records at once.
            if (!selectedEntityData.BulkEditPossible)
            {
                if (selectedIds.Count > 1)
                {
                    this.OnPropertyDataSet();
                    return;
                }
            }
            else
            {
                if (selectedEntityData.DevType == ATSDevices.UserDev.ToString() && selectedIds.Count > MaxDevicesForBulkEdit)
                {
                    this.OnPropertyDataSet();
                    return;
                }
            }



            udProperty.FillPropertiesWithData(selectedEntityData.KeyField, propParentRecIDList);
            // update properties dataView for a selected device
            if (propertyDataSet != null) propertyDataSet(udProperty.GetPropertyBag(), false);
            var  multipleSelected = (selectedIds.Count > 1);
            udProperty.ApplyAccessLimits(selectedEntityData.DevType, actualPanelID, multipleSelected);

            // For model 7 input users, the PD_NO property is locked when the panel's PROPERTIES
            // value is non-zero. The cast expects the stored value to be an int.
            if (selectedEntityData.DevType == ATSDevices.INPUT_USR.ToString()
                && (int)DBMgr.GetSingleValueFromTable(GetCommand(), "PROPERTIES", "Value", this.actualPanelID, "PropertyID") != 0
                && this.panelData.Model == 7)
            {
                this.udProperty.GetPropertyBag().SetReadOnly("PD_NO", true);
            }
            // A user record matching the panel's logged device index becomes fully read-only
            // without SaveTableData.
            if (DoPanelDataLogged() && !canModifySystemData)
            {
                udProperty.SetAllReadOnly();
            }
            this.udProperty.ApplyTypesModifiers();

            if (this.RefreshPropertyEditor != null) this.RefreshPropertyEditor();
            this.AddGridEditoIfNeeded();

            if (deviceItems.Items.Count > 0)
            {
                if (deviceItems.SelectedIndices.Count == 1)
                {
                    if (this.onSelectedDeviceChangeCaption != null) this.onSelectedDeviceChangeCaption(deviceItems.SelectedItem.ToString());
                }
                else if (this.onSelectedDeviceChangeCaption != null) this.onSelectedDeviceChangeCaption("PropertyForSelectedItem");
            }
            else if (this.onSelectedDeviceChangeCaption != null) this.onSelectedDeviceChangeCaption(string.Empty);
        }

        string VerifyPanelConfiguration()
        {
            return configServiceExtra.GetValidationError();
        }

        /// <summary>
        /// The grid's Tag names the device type of the extra editor that changed. The first
        /// matching extra grid entry receives the write, and its editor is rebuilt. A grid without
        /// a Tag writes nothing.
        /// </summary>
        void OnExtraDetailsDataGridValueChanged(object s, PropertyValueChangedEventArgs e)
        {
            var tagData = s as System.Windows.Forms.PropertyGrid;
            var propDescriptor = e.ChangedItem.PropertyDescriptor as PropertySpecDescriptor;
            var currentValue = propDescriptor.GetValue(null);
            if (tagData.Tag == null)
            {
                return;
            }
            var tagDataString = tagData.Tag.ToString();
            if (selectedEntityData.ExtraGridData != null)
                foreach (var itemData in selectedEntityData.ExtraGridData)
                {
                    if (itemData.FindDeviceDataByDevType(tagDataString, out AdditionalDeviceData deviceData))
                    {

                        CommandUpdateExtensions.UpdateRows(GetCommand(), deviceData.TableName, selectedEntityData.KeyField,
                            propParentRecIDList, propDescriptor.pSpec.Id, currentValue);
                        if (OnExtraGridEditorNeed == null) break;
                        var extraGrigProps = new PropertyBuilder(failureLog, mXmlParser, mTypeMaker, GetCommand(), actualPanelID,
                          CultureResources.GetString, typeEditorPropertyData, DeviceDataCleaner.DeleteDeviceSchedule);
                        extraGrigProps.PropertyCreator(deviceData.DeviceType);
                        extraGrigProps.FillPropertiesWithData(selectedEntityData.KeyField, propParentRecIDList);
                        extraGrigProps.ApplyAccessLimits(deviceData.DeviceType, actualPanelID, false);
                        extraGrigProps.ApplyTypesModifiers();
                        (s as System.Windows.Forms.PropertyGrid).SelectedObject = extraGrigProps.GetPropertyBag();
                        (s as System.Windows.Forms.PropertyGrid).Invalidate();
                        (s as System.Windows.Forms.PropertyGrid).Refresh();

                        break;


                    }
                }
            ArrayList array = null;
            var propIndexList = new List<int>();
            int indexLocal;
            foreach (var propParentRec in propParentRecIDList)
            {
                indexLocal = (int)propParentRec;
                var q = string.Format(@"SELECT {0} FROM {1} WHERE {2} = {3}", selectedEntityData.IndexField, selectedEntityData.TableName, selectedEntityData.KeyField, indexLocal);
                array = DBMgr.GetSingleValuesArray(GetCommand(), q);

                if (array.Count > 0)
                {
                    propIndexList.Add(Convert.ToInt32(array[0]));
                    this.SetCurrentDeviceTypeValue2(Convert.ToInt32(array[0]));
                }
            }
            e.ChangedItem.Tag = propIndexList;
            (s as System.Windows.Forms.PropertyGrid).Invalidate();
            (s as System.Windows.Forms.PropertyGrid).Refresh();
        }

        /// <summary>
        /// Despite the name, this calls DeleteDevice for the selected type and index. Types that
        /// are not ATSDevices names are skipped.
        /// </summary>
        private void SetCurrentDeviceTypeValue2(int lIndex)
        {
            var currentDevice = selectedEntityData.DevType;
            if (string.IsNullOrEmpty(currentDevice))
            {
                return;
            }

            if (Enum.IsDefined(typeof(ATSDevices), currentDevice))
                DeviceDataCleaner.DeleteDeviceRecords(actualPanelID, (ATSDevices)Enum.Parse(typeof(ATSDevices), currentDevice), lIndex, GetCommand());
        }
        #region Properties


        public ImageList ImageList
        {
            get { return imageList; }
        }

        public TreeNode[] TreeNodes
        {
            get
            {
                return nodeData.NodeList.ToArray();
            }
        }


        public ListBox DeviceListControl { set { deviceItems = value; } }

        public void DataGridValueChanged(PropertyValueChangedEventArgs e)
        {
            OnDataGridValueChanged(e);
        }

        public void AfterEntitySelect()
        {
            ApplyTypesModifierValues();
        }

        public Action<object, bool> PropertyDataSet
        {
            get
            {
                return propertyDataSet;
            }
            set
            {
                propertyDataSet = value;
            }
        }

        public Action RefreshPropertyEditor
        {
            get
            {
                return refreshPropertyEditor;
            }
            set
            {
                refreshPropertyEditor = value;
            }
        }

        public Action<string> OnSelectedDeviceChangeCaption
        {
            get
            {
                return onSelectedDeviceChangeCaption;
            }
            set
            {
                onSelectedDeviceChangeCaption = value;
            }
        }

        public Action OnRemoveExtraEditor
        {
            get
            {
                return onRemoveExtraEditor;
            }
            set
            {
                onRemoveExtraEditor = value;
            }
        }

        public ToolStripItemsDelagate AddToolStripItems
        {
            get
            {
                return addToolStripItems;
            }
            set
            {
                addToolStripItems = value;
            }
        }
        public ToolStripItemsDelagate AddToolbarToPropertyGrid
        {
            get
            {
                return this.addToolbarToPropertyGrid;
            }
            set
            {
                this.addToolbarToPropertyGrid = value;
            }
        }
        public AddPropertyEditorDelegate OnExtraGridEditorNeed
        {
            get
            {
                return addPropertyEditorDelegate;
            }
            set
            {
                addPropertyEditorDelegate = value;
            }
        }

        public TTreeDeviceData GetSelectedEntityData
        {
            get
            {
                return this.getSelectedEntityData;
            }
            set
            {
                this.getSelectedEntityData = value;
            }
        }

        public List<TTreeDeviceData> GetAllEntityData
        {
            get
            {
                return this.getAllEntityData;
            }

            set
            {
                this.getAllEntityData = value;
            }
        }

        public void Initialize()
        {
            InitializeData();
        }

        public string VerifyConfiguration()
        {
            return VerifyPanelConfiguration();
        }

        public void ExtraDetailsDataGridValueChanged(object s, PropertyValueChangedEventArgs e)
        {
            OnExtraDetailsDataGridValueChanged(s, e);
        }

        public Action<UdPluginApi.Events.EventUdConfigurationChanged> ConfigurationChanged
        {
            get
            {
                return configurationChanged;
            }

            set
            {
                configurationChanged = value;
            }
        }

        public Action<string> SelectEntityData
        {
            get
            {
                return selectEntityData;
            }

            set
            {
                selectEntityData = value;
            }
        }

        public Action<string> SelectSettingData
        {
            get
            {
                return selectSettingData;
            }

            set
            {
                selectSettingData = value;
            }
        }

        public List<TreeNode> GetAllTreeNodeData
        {
            get
            {
                return allTreeNodeData;
            }

            set
            {
                allTreeNodeData = value;
            }
        }

        public RefreshPropertyEditorDelegate OnRefreshPropertyGridEditor
        {
            get
            {
                return onRefreshPropertyGridEditor;
            }

            set
            {
                onRefreshPropertyGridEditor = value;
            }
        }


        public Func<bool> ShowApplicationMainScreen
        {
            get
            {
                return showApplicationMainScreen;
            }

            set
            {
                showApplicationMainScreen = value;
            }
        }


        #endregion

        #region IDisposable Members

        /// <summary>
        /// This closes and disposes the shared connection and the cached command. Connections
        /// created per query are already disposed where they are used.
        /// </summary>
        public void Dispose()
        {
            if (imageCommand != null) imageCommand.Dispose();
            if (dbConnection != null)
            {
                dbConnection.Close();
                dbConnection.Dispose();
            }
        }

        #endregion

    }
}
