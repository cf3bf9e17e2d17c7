/*
 * Connects a panel's device configuration database to the GUI through GUI.IConfigService. The
 * constructor loads the panel's data and builds the type maker, property parser and device tree
 * definition. The GUI then assigns its callback properties and sets the device list box before
 * calling Initialize, which builds the DevicesList and binds the context-menu actions.
 * AfterEntitySelect calls renewConfig, which creates mPropertyBuilder, so it must run before
 * selection changes or grid edits reach this object. mSelectedEntityData, mSelectedDevices,
 * mPropertyBuilder and mExtraGridEditors are shared by the selection, edit, extra-grid and menu
 * handlers. Validation and remote-query helpers share the lazily opened connection, which Dispose
 * releases.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using SYTELOR.Config;
using SYTELOR.Utilities;
using SYTELOR.Utilities.Configuration;
using Newtonsoft.Json;
using UdPluginApi.Data;
using UdPluginApi.Events;
using UdPluginApi.Framework;
using UdPluginApi.Framework.Context;
using UdPluginApi.Utilities;
using ZalvaRel;
using ZalvaRel.Configuration;
using ZalvaRel.CustomReports;
using ZalvaRel.Extensions;
using ZalvaRel.IoC;
using Action = System.Action;
using Func = System.Func<bool>;
using GUI = SYTELOR.ConfigurationControl.GUI;

internal sealed partial class DeviceConfigService : GUI.IConfigService, IDisposable
{
	private readonly IUdFailureLog mUdFailureLog;
	/// <summary>
	/// Lazily opened connection used by every ad hoc command this class creates, such as
	/// validation, extra-grid and remote-query lookups.
	/// </summary>
	private readonly LazyConnection mCachedConnection;
	/// <summary>
	/// Command built on the lazy connection and handed to builders, DBMgr and DbCommandExtensions;
	/// Dispose releases it before the connection it depends on.
	/// </summary>
	private readonly LazyCommandReference mCachedCommand;
	/// <summary>
	/// Panel identifier from the context. It is the panel key in queries and becomes the only
	/// selected key for entities without an index field.
	/// </summary>
	private readonly int mPanelId;
	private readonly UdCustomReportsManager mCustomReports;
	private readonly IUdContext mContext;
	/// <summary>
	/// Passed to DevicesList; a multi-selection only shows properties when the selected entity's
	/// own BulkEditPossible flag also allows it.
	/// </summary>
	private readonly bool mBulkEditPossible;

	private readonly ImageList mImageList;
	private readonly TypeEditorClass mTypeEditorClass;
	private readonly TypeMaker mTypeMaker;
	private readonly XmlPropertyParser mXmlPropertyParser;
	/// <summary>
	/// Stays null when the constructor finds no panel data, as do the parser, type maker, loader
	/// context and custom node list.
	/// </summary>
	private readonly ATS1000DeviceTreeDef mDeviceTreeDef;
	/// <summary>
	/// Read-only snapshot of the tree definition's custom nodes, used to bind menu actions and as
	/// the node set for the all-devices report.
	/// </summary>
	private readonly IList<TTreeDeviceData> mExtraTreeNodes;
	/// <summary>
	/// Descriptors of the extra property grids currently shown. renewExtraGridEditors rebuilds the
	/// list, and onExtraGridValue_Changed looks entries up by device type.
	/// </summary>
	private readonly List<DeviceDescriptor> mExtraGridEditors = new List<DeviceDescriptor>();
	/// <summary>
	/// Key-field values of the devices selected in the list. OnSelectionChanged replaces them, and
	/// renewConfig sets them to just mPanelId for entities without an index field.
	/// </summary>
	private readonly List<long> mSelectedDevices = new List<long>();
	private readonly ILoaderContext mCustomLoaderContext;

	/// <summary>
	/// Created only in initListBox, so it is null until Initialize has run with a loaded type
	/// maker.
	/// </summary>
	private DevicesList mDevicesList;
	private TTreeDeviceData mSelectedEntityData;
	/// <summary>
	/// Replaced by renewConfig for each selected entity; the edit, add, delete and search handlers
	/// all use whichever builder is current.
	/// </summary>
	private PropertyBuilder mPropertyBuilder;
	private ListBox mListBoxDev;
	private Action<object, bool> mPropertyDataSet;
	private Action mRefreshPropertyEditor;
	private Action<string> mOnSelectedDeviceChangeCaption;
	private Action mOnRemoveExtraEditor;
	private ToolStripItemsDelagate mAddToolStripItems;
	private ToolStripItemsDelagate mAddToolbarToPropertyGrid;
	/// <summary>
	/// Invoked without a null check in renewExtraGridEditors, so it must be assigned before any
	/// extra grid is built.
	/// </summary>
	private AddPropertyEditorDelegate mOnExtraGridEditorNeed;
	private TTreeDeviceData mSelectDevicesData;
	private List<TTreeDeviceData> mGetAllDevicesData;
	private Action<EventUdConfigurationChanged> mConfigurationChanged;
	private Action<string> mSelectItem;
	private Action<string> mSwitchTab;
	private List<TreeNode> mGetAllTreeNodeData;
	private Func mShowApplicationMainScreen;
	private RefreshPropertyEditorDelegate mRefreshPropertyEditorDelegate;
	/// <summary>
	/// Builds every helper that depends on the panel's model and firmware version. It returns early
	/// when the panel has no data row.
	/// </summary>
	internal DeviceConfigService(IUdContext context, bool bulkEditPossible)
	{
		mUdFailureLog = context.Resolve<IUdFailureLog>();
		mCachedConnection = new LazyConnection(context);
		mCachedCommand = new LazyCommandReference(mCachedConnection);
		mPanelId = context.Resolve<IUdContextInfo>().DeviceIdentifier;
		mCustomReports = new UdCustomReportsManager(mUdFailureLog, new CustomReportsProvider(context));
		mContext = context;
		mBulkEditPossible = bulkEditPossible;
		mImageList = ImageLoader.CreateImageList();
		mTypeEditorClass = new TypeEditorClass(loaderEditorTypes.Value, context);
		var deviceItemData = PanelModelData.GetPanelData(mCachedCommand.Value, mPanelId);
		// Early exit leaves the panel-dependent fields null; initListBox then does nothing because
		// it checks mTypeMaker.
		if (deviceItemData == null)
			return;
		var panelModelData = PanelModelData.ValueOf((PanelModel)deviceItemData.Model);
		// Loader context chosen by panel model and firmware version; it later supplies the
		// resource and module limits used in VerifyCan_AddConfigurationItem.
		mCustomLoaderContext = panelModelData.GetLoaderContext(deviceItemData.FwVersion);

		mTypeMaker = PanelModelData.GetTypeMaker(mUdFailureLog, deviceItemData);
		mXmlPropertyParser = PanelModelData.GetPropertyParser(mUdFailureLog, deviceItemData);

		// The menu stream is disposed as soon as the tree definition's constructor returns.
		// verifyAccess is passed in as the per-device-type access check for tree nodes.
		using (Stream dataStream = PanelModelData.GetMenuStream())
		{
			mDeviceTreeDef = new ATS1000DeviceTreeDef(mCustomLoaderContext, dataStream, mImageList, CultureResources.GetString, verifyAccess);
		}

		// SelectCustomNodes(null) is materialised once and wrapped read-only, so later menu
		// binding and reports see a fixed node set.
		mExtraTreeNodes = mDeviceTreeDef.SelectCustomNodes(null).ToList().AsReadOnly();
	}

	/// <summary>
	/// Static registry shared by all instances and passed into each instance's TypeEditorClass.
	/// </summary>
	private static readonly TypeRegistry loaderEditorTypes = new TypeRegistry();

	/// <summary>
	/// Checks each CDC4Devices name, or only the one matching deviceType when it is non-empty,
	/// against that device's validation rules. Device types with no key name, table or rules are
	/// skipped. It returns the first failing rule's message, or null when every row passes.
	/// </summary>
	public string ValidateDeviceSettings(string deviceType)
	{
		foreach (var deviceName in Enum.GetNames(typeof(CDC4Devices)))
		{
			if (!string.IsNullOrEmpty(deviceType) && !StringComparer.Ordinal.Equals(deviceType, deviceName))
				continue;

			var keyName = mXmlPropertyParser.GetKeyName(deviceName);
			if (string.IsNullOrEmpty(keyName))
				continue;

			mXmlPropertyParser.GetDeviceData(deviceName, out string tableName, out int _);
			var validationRules = mXmlPropertyParser.GetDeviceValidationRules(deviceName);
			if (validationRules == null || string.IsNullOrEmpty(tableName))
				continue;

			var isPanel = deviceName.Equals(CDC4Devices.Panel.ToString(), StringComparison.Ordinal);
			// The panel is validated as one row holding mPanelId. Other devices get one row per
			// record from the validation query, with the key in column 0 and an index in column 1.
			var rows = isPanel
				? new List<object[]>(Enumerable.Repeat(new object[] { mPanelId }, 1))
				: execQuery(string.Format(Loader.VALIDATION_QUERY_FORMAT, keyName, tableName, mPanelId));

			foreach (var row in rows)
			{
				// The row's key value is substituted into every parameter of each rule's SQL.
				var message = ValidateAll(validationRules, row[0]);
				if (message != null)
					return isPanel
						? message
						: string.Format(message + Loader.STR_VALIDATION_SEPARATOR + CultureResources.GetString(Loader.VALIDATION_INDEX_TEXT), Convert.ToInt32(row[1]));
			}
		}
		return null;
	}

	/// <summary>
	/// Returns false for null, empty or unparseable device types rather than throwing.
	/// </summary>
	private static bool isEnclosure(string devType)
	{
		if (string.IsNullOrEmpty(devType) || !Enum.TryParse(devType, out CDC4Devices device))
			return false;

		return device == CDC4Devices.Enclosure;
	}

	/// <summary>
	/// Sets both read-only flags on every spec and recurses into nested sub-property bags, so
	/// nested values are locked as well.
	/// </summary>
	private static void makeReadOnly(PropBag propertyBag)
	{
		foreach (PropertySpec propertySpec in propertyBag.PropertySpecList)
		{
			propertySpec.PermanentReadOnly = true;
			propertySpec.ReadOnly = true;
			if (propertySpec.SubProperty != null)
				makeReadOnly(propertySpec.SubProperty);
		}
	}

	/// <summary>
	/// Null arrays are tolerated; only currently enabled items are touched.
	/// </summary>
	private static void disableItems(ToolStripItem[] toolStripItems)
	{
		if (toolStripItems == null)
			return;

		foreach (var item in toolStripItems.Where(x => x.Enabled))
			item.Enabled = false;
	}

	/// <summary>
	/// Does nothing when the constructor found no panel data. Otherwise it needs mListBoxDev set
	/// first, because DevicesList is built around it with OnSelectionChanged as its selection
	/// callback.
	/// </summary>
	private void initListBox()
	{
		if (mTypeMaker == null)
			return;

		mDevicesList = new DevicesList(mUdFailureLog,
			mListBoxDev,
			OnSelectionChanged,
			mTypeMaker,
			mImageList,
			escapeText,
			null,
			mBulkEditPossible);
		setupMenu();
	}

	/// <summary>
	/// Caption translator given to DevicesList. Text starting with NODE_TEXT is split on newlines
	/// and, with at least five fields, field 1 picks the resource format and field 4 fills it. For
	/// example, field 1 equal to NODE_TEXT_LOOP yields NodeTextLoopCard formatted with field 4. Any
	/// other text is looked up as a resource key whole.
	/// </summary>
	private string escapeText(string txt)
	{
		if (txt.StartsWith(Loader.NODE_TEXT))
		{
			var cols = txt.Split(new[] { '\n' });
			if (cols.Length >= 5)
			{
				var action = cols[1];
				if (action == Loader.NODE_TEXT_PANEL)
					return CultureResources.Format("ConfigService/CustomNotes/NodeTextPanel", cols[4]);
				if (action == Loader.NODE_TEXT_LOOP)
					return CultureResources.Format("ConfigService/CustomNotes/NodeTextLoopCard", cols[4]);
				if (action == Loader.NODE_TEXT_OUTPUT)
					return CultureResources.Format("ConfigService/CustomNotes/NodeTextOutputCard", cols[4]);
				if (action == Loader.NODE_TEXT_PRINTER)
					return CultureResources.Format("ConfigService/CustomNotes/NodeTextPrinterCard", cols[4]);
				if (action == Loader.NODE_TEXT_REL)
					return CultureResources.Format("ConfigService/CustomNotes/NodeTextRelayCard", cols[4]);
				if (action == Loader.NODE_TEXT_EVNTOUT)
					return CultureResources.Format("ConfigService/CustomNotes/NodeTextEventOutput", cols[4]);
			}
		}
		return CultureResources.GetString(txt);
	}

	/// <summary>
	/// Binds context-menu descriptors of every non-enclosure custom node by action name;
	/// descriptors with unmatched names are left unbound.
	/// </summary>
	private void setupMenu()
	{
		foreach (var node in mExtraTreeNodes.Where(x => !isEnclosure(x.DevType)))
		{
			foreach (var descriptor in node.ContextMenuList)
			{
				var actionName = descriptor.ActionName;

				if (actionName == Loader.MENU_ITEM_ADD)
					descriptor.SetAction(() => AddItem());
				else if (actionName == Loader.MENU_ITEM_DELETE)
					descriptor.SetAction(deviceIndices => deleteItems(deviceIndices));
				else if (actionName == Loader.MENU_ITEM_REPORT_ALL)
					descriptor.SetAction(() => allLoadAllDefaultData());
				else if (actionName == Loader.MENU_ITEM_QUICK_STEPS_CONFIGURATION_REPORT)
					descriptor.SetReturnAction(loadQuickStepsConfigurationReport);
				else if (actionName == Loader.MENU_ITEM_SEARCH)
					descriptor.SetAction(() => searchForConfigurationSetting());
				else if (actionName == Loader.MENU_ITEM_REPORT)
					descriptor.SetAction(GenerateReport(descriptor));
				else if (actionName == Loader.MENU_ITEM_LOAD_DEFAULT)
					descriptor.SetAction(() => loadAllDefaultData());
			}
		}
	}

	/// <summary>
	/// Queues the remote save only when the selected entity's DevType parses as a CDC4Devices
	/// value; otherwise it returns silently.
	/// </summary>
	private void loadAllDefaultData()
	{
		if (string.IsNullOrWhiteSpace(mSelectedEntityData.DevType))
			return;

		if (!Enum.TryParse(mSelectedEntityData.DevType, out CDC4Devices device))
			return;

		QueueDeviceSave(device);
	}

	/// <summary>
	/// Writes a CSV report covering all custom nodes to a user-chosen file, then opens it with the
	/// shell's associated program. The suggested name is the entity caption plus a _ddMMMyyyy_HH_mm
	/// timestamp and the CSV extension.
	/// </summary>
	private void allLoadAllDefaultData()
	{
		if (mSelectedEntityData == null || mSelectedEntityData.DevType == null)
			return;

		var saveFileDialog = new SaveFileDialog()
		{
			FileName = new StringBuilder().Append(mSelectedEntityData.Caption).Append(DateTime.Now.ToString("_ddMMMyyyy_HH_mm")).Append(Loader.CSV_FILE_EXTENSION).ToString(),
			DefaultExt = Loader.CSV_FILE_EXTENSION,
			InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.Personal),
			Filter = CultureResources.GetString("ConfigService/CustomMenu/AllLoadAllDefaultExtensions") + Loader.CSV_FILE_FILTER
		};
		// Cancelling the dialog leaves no file and opens nothing.
		if (saveFileDialog.ShowDialog() != DialogResult.OK)
			return;

		// The loader stream only lives for the report build and is disposed before the file is
		// opened.
		using (var loaderStream = new LoaderStream(Loader.COMMUNITY_CARD_VERSION))
		{
			var reportBuilder = new ReportBuilder(mUdFailureLog,
				Loader.STR_DASH,
				DateTime.Now.ToShortDateString(),
				mXmlPropertyParser,
				mTypeMaker,
				mCachedCommand.Value,
				mPanelId,
				CultureResources.GetString,
				loaderStream,
				mTypeEditorClass);

			reportBuilder.ExtraReportDelegateList = new List<ExtraReportDelegate>();
			reportBuilder.BuildReport(new List<TTreeDeviceData>(mExtraTreeNodes), saveFileDialog.FileName, mSelectedEntityData.Caption, null);
		}

		Process.Start(saveFileDialog.FileName);
	}

	/// <summary>
	/// Adds one or more records through the add dialog, then reports the inserted device indices,
	/// reloads the list and selects the new item.
	/// </summary>
	private void AddItem()
	{
		var pchCount = mListBoxDev.Items.Count;
		var minMaxValue = mXmlPropertyParser.GetMinMaxValue(mSelectedEntityData.DevType, mSelectedEntityData.IndexField, out var numberMax);
		// numberMax caps the number of listed records: with a maximum of 16 and 16 items listed,
		// an error is shown and nothing is added.
		if (pchCount >= numberMax)
		{
			MessageBox.Show(CultureResources.GetString("ConfigService/Message/MdlMaxt") + "\n" + numberMax,
				CultureResources.GetString("ConfigService/Message/Alert"),
				MessageBoxButtons.OK, MessageBoxIcon.Error, MessageBoxDefaultButton.Button1, 0);
			return;
		}

		TAddType addRecordData;

		using (var addNewRecord = new AddNewRecord(0, CultureResources.GetString))
		{
			addNewRecord.Text = string.Format(Loader.ADD_RECORD_CAPTION_FORMAT, addNewRecord.Text, mSelectedEntityData.Caption, minMaxValue.first, minMaxValue.second);
			addNewRecord.StartPosition = FormStartPosition.CenterParent;
			if (addNewRecord.ShowDialog() != DialogResult.OK)
				return;
			addRecordData = addNewRecord.GetAddRecData();
		}
		// Range mode needs both ends inside [first, second]; with limits 1..250, a range of
		// 240..260 is rejected because 260 > 250. At-position mode checks only fromRange, and any
		// other add type is not range-checked here.
		if (addRecordData.addType == ENewRec.nrRange)
		{
			if (addRecordData.fromRange < minMaxValue.first || addRecordData.toRange > minMaxValue.second)
			{
				MessageBox.Show(String.Concat(CultureResources.GetString("ConfigService/Message/Range"),
						CultureResources.GetString("ConfigService/Message/WithInLocal"), minMaxValue.first,
						minMaxValue.second), CultureResources.GetString("ConfigService/Message/Alert"),
					MessageBoxButtons.OK, MessageBoxIcon.Error);
				return;
			}
		}
		else if (addRecordData.addType == ENewRec.nrAtPos)
		{
			if ((addRecordData.fromRange < minMaxValue.first) || (addRecordData.fromRange > minMaxValue.second))
			{
				MessageBox.Show(String.Concat(CultureResources.GetString("ConfigService/Message/Range"),
					CultureResources.GetString("ConfigService/Message/WithInLocal"), minMaxValue.first,
					minMaxValue.second), CultureResources.GetString("ConfigService/Message/Alert"),
					MessageBoxButtons.OK, MessageBoxIcon.Error);
				return;
			}
		}

		List<int> newItemList = null;
		int newSelection;
		ERangeChecking errorCode;
		// The wait cursor is restored in finally. An exception is logged when logging is on, shown
		// to the user, and ends the add.
		try
		{
			Cursor.Current = Cursors.WaitCursor;
			errorCode =
				mPropertyBuilder.AddNewRec(addRecordData,
					mSelectedEntityData,
					out newSelection, out newItemList, null);
		}
		catch (Exception ex)
		{
			if (mUdFailureLog.LogOn)
				mUdFailureLog.Write(string.Format(CultureInfo.InvariantCulture, "ConfigService/AddItem/Exception={0}", ex));

			MessageBox.Show(ex.Message, ex.Source, MessageBoxButtons.OK, MessageBoxIcon.Error,
				MessageBoxDefaultButton.Button1, 0);
			return;
		}
		finally
		{
			Cursor.Current = Cursors.Default;
		}

		if (errorCode != ERangeChecking.rcOK)
		{
			MessageBox.Show(CultureResources.GetString("ConfigService/Message/UnableToAddRecord"),
				CultureResources.GetString("ConfigService/Message/Information"), MessageBoxButtons.OK,
				MessageBoxIcon.Information);
			return;
		}
		// Each new key is turned into its index-field value with a per-key query before the Insert
		// event is raised; the first returned value is taken as the index.
		if (((GUI.IConfigService)this).ConfigurationChanged != null)
		{
			var devIndexes = new List<int>();
			foreach (var newItem in newItemList)
			{
				var query =
					$"SELECT [{mSelectedEntityData.IndexField}] FROM [{mSelectedEntityData.TableName}] WHERE [{mSelectedEntityData.KeyField}] = {newItem}";
				var arrayList = DBMgr.GetSingleValuesArray(mCachedCommand.Value, query);
				devIndexes.Add(Convert.ToInt32(arrayList[0]));
			}

			((GUI.IConfigService)this).ConfigurationChanged(new EventUdConfigurationChanged(mSelectedEntityData.Caption, devIndexes,
				(int)EventUdConfigurationChanged.ReasonValue.Insert, mPanelId));
		}

		// The list is reloaded from the database so the new rows appear, then the position
		// reported by AddNewRec is selected.
		mDevicesList.Init(mSelectedEntityData, mCachedCommand.Value, mPanelId,
			mPropertyBuilder,
			mCustomReports, out ToolStripItem[] resultToolStripItems, false);
		mDevicesList.SelectItem(newSelection);
	}

	/// <summary>
	/// Builds one property bag per entity in GetAllEntityData for the search dialog, which
	/// navigates through the SelectEntityData and SelectSettingData callbacks. Any exception,
	/// including a duplicate entity in Dictionary.Add, ends the search without a message.
	/// </summary>
	private void searchForConfigurationSetting()
	{
		try
		{
			var dictPropBag = new Dictionary<TTreeDeviceData, PropBag>();
			foreach (var treeDeviceData in ((GUI.IConfigService)this).GetAllEntityData)
			{
				dictPropBag.Add(treeDeviceData, mPropertyBuilder.PropertyBagCreator(treeDeviceData.DevType));
			}
			using (var searchForSettings = new SearchForSettings(mPropertyBuilder, dictPropBag, ((GUI.IConfigService)this).SelectEntityData, ((GUI.IConfigService)this).SelectSettingData))
			{
				if (searchForSettings.ShowDialog() == DialogResult.OK)
				{
					searchForSettings.GoToSettings();
				}
			}
		}
		catch (Exception)
		{
		}
	}

	/// <summary>
	/// Returns null when no custom report program exists for the selected device type. Otherwise it
	/// returns a drop-down button filled by that program, which getButton later finds by its image.
	/// </summary>
	private ToolStripItem loadQuickStepsConfigurationReport()
	{
		var customReportProgram = mCustomReports?.LoadProgram(mSelectedEntityData.DevType);
		if (customReportProgram == null)
			return null;
		var mButtonCustomReport = new ToolStripDropDownButton(null, ResourceStrings.GetThirdBitmap())
		{
			ToolTipText = ResourceStrings.GetFourthText()
		};
		customReportProgram.SetupMenu(mPanelId, mCachedCommand.Value, mButtonCustomReport);
		return mButtonCustomReport;
	}

	/// <summary>
	/// Returns true only for ExternalResource or Module when any index is at or above the limit
	/// read from the loader context. With a limit of 8, indices {3, 8} give true because 8 &gt;= 8.
	/// int.Parse throws if the loaded value is not an integer string.
	/// </summary>
	private bool VerifyCan_AddConfigurationItem(IEnumerable<int> deviceIndices)
	{
		if (!Enum.TryParse(mSelectedEntityData.DevType, out CDC4Devices selectedDevice))
			return false;

		switch (selectedDevice)
		{
			case CDC4Devices.ExternalResource:
				var maxRes = int.Parse(mCustomLoaderContext.TryLoadIntegerValue(Loader.STR_RESOURCE));
				return deviceIndices.Any(x => x >= maxRes);
			case CDC4Devices.Module:
				var maxMod = int.Parse(mCustomLoaderContext.TryLoadIntegerValue(Loader.STR_MODULE));
				return deviceIndices.Any(x => x >= maxMod);
		}
		return false;
	}

	/// <summary>
	/// Deletion stops when the list is empty, when VerifyCan_AddConfigurationItem returns true, or
	/// when the user cancels the confirmation.
	/// </summary>
	private void deleteItems(ICollection<int> deviceIndices)
	{
		if (deviceIndices.Count == 0)
			return;

		if (VerifyCan_AddConfigurationItem(deviceIndices))
			return;

		var caption = string.Format(CultureResources.GetString("DeleteItemsQuestion"), deviceIndices.Count);

		if (MessageBox.Show((IWin32Window)null, caption, CultureResources.GetString("ConfigService/Message/Caption"),
			MessageBoxButtons.OKCancel, MessageBoxIcon.Exclamation) == DialogResult.Cancel)
			return;

		// The records deleted are those currently selected in mDevicesList; deviceIndices is used
		// for the check, the prompt count and the Delete event.
		mPropertyBuilder.DeleteRecord(mDevicesList.GetSelectedItemsFullData(), mSelectedEntityData, null);
		// After reloading, the first item is selected if any remain; otherwise the property grid
		// is cleared with a null bag.
		if (mDevicesList.Init(mSelectedEntityData, mCachedCommand.Value, mPanelId, mPropertyBuilder,
				mCustomReports, out var toolStripItems, false) > 0)
			mDevicesList.SelectItem(0);
		else
			mPropertyDataSet?.Invoke(null, false);

		mConfigurationChanged?.Invoke(new EventUdConfigurationChanged(mSelectedEntityData.Caption, deviceIndices.Cast<int>().ToList(),
			(int)EventUdConfigurationChanged.ReasonValue.Delete, mPanelId));

		mOnRemoveExtraEditor?.Invoke();
	}

	/// <summary>
	/// Returns a deferred action, so the custom reports menu for this descriptor is built only when
	/// the item is clicked.
	/// </summary>
	private Action GenerateReport(ContextMenuDescriptor menu)
	{
		return () => ShowCustomReportsMenu(menu);
	}

	/// <summary>
	/// Returns true only when fieldName matches an extra-grid field (case-insensitive), its integer
	/// value changed, and the user pressed Cancel on the refresh prompt. For example, 2 to 3 then
	/// Cancel gives true and the caller reloads, discarding the edit; OK gives false and the write
	/// proceeds.
	/// </summary>
	private bool ShouldRefreshTree(string fieldName, object newValue, object oldValue)
	{
		if (mSelectedEntityData.ExtraGridData == null)
			return false;

		var exist = mSelectedEntityData.ExtraGridData.Any(x => string.Compare(x.FieldName, fieldName, StringComparison.InvariantCultureIgnoreCase) == 0);

		if (!exist)
			return false;

		var newRight = Convert.ToInt32(newValue, CultureInfo.InvariantCulture);
		var oldRight = Convert.ToInt32(oldValue, CultureInfo.InvariantCulture);
		if (newRight == oldRight)
			return false;
		return MessageBox.Show((IWin32Window)null, CultureResources.GetString("ConfigService/Message/RefreshTree"),
			CultureResources.GetString("ConfigService/Message/Caption"),
			MessageBoxButtons.OKCancel, MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button1, (MessageBoxOptions)0) ==
			DialogResult.Cancel;
	}

	/// <summary>
	/// Writes a main-grid edit to every selected device, updates extra-grid records tied to the
	/// field, and applies gray-out and type-modifier side effects. It then reloads the bag and
	/// reapplies access limits.
	/// </summary>
	private void onPropertyValueChanged(PropertyValueChangedEventArgs e)
	{
		// The property id doubles as the column name in the writes and comparisons below.
		var propId = ((PropertySpecDescriptor)e.ChangedItem.PropertyDescriptor).GetPropId;
		var newValue = e.ChangedItem.Value;
		var oldValue = e.OldValue;
		if (ShouldRefreshTree(propId, newValue, oldValue))
		{
			mPropertyBuilder.FillPropertiesWithData(mSelectedEntityData.KeyField, mSelectedDevices);
			return;
		}
		var pSpec = ((PropertySpecDescriptor)e.ChangedItem.PropertyDescriptor).pSpec;
		// Custom-editor properties are written through their own SQL when EditWriteSQL is set and
		// are otherwise only reloaded. Plain properties are written as one column value across all
		// selected keys.
		if (pSpec.EditorTypeName != null)
		{
			if (pSpec.ExtEditorData.EditWriteSQL != null)
				mPropertyBuilder.WritePropertyDataToDB(pSpec, mSelectedEntityData.KeyField, mSelectedDevices);
			else
				mPropertyBuilder.FillPropertiesWithData(mSelectedEntityData.KeyField, mSelectedDevices);
		}
		else
		{
			DbCommandExtensions.UpdateWithValue(
				mCachedCommand.Value,
				mSelectedEntityData.TableName,
				mSelectedEntityData.KeyField,
				mSelectedDevices,
				((PropertySpecDescriptor)e.ChangedItem.PropertyDescriptor).GetPropId,
				newValue
			);
		}

		// Selected keys are converted to index-field values and stored in ChangedItem.Tag for
		// downstream listeners; resultIndex keeps the last lookup for reselection after
		// renewConfig.
		ArrayList resultIndex = null;
		var devicsIndices = new List<int>();
		foreach (var selIndex in mSelectedDevices)
		{
			var num = (int)selIndex;
			if (mSelectedEntityData.IndexField != null)
			{
				var query =
					$"SELECT [{mSelectedEntityData.IndexField}] FROM [{mSelectedEntityData.TableName}] WHERE [{mSelectedEntityData.KeyField}] = {num}";
				resultIndex = DBMgr.GetSingleValuesArray(mCachedCommand.Value, query);
				if (resultIndex.Count > 0)
					devicsIndices.Add(Convert.ToInt32(resultIndex[0]));
			}
		}
		e.ChangedItem.Tag = devicsIndices;
		if (mSelectedEntityData.ExtraGridData == null)
			mOnRemoveExtraEditor?.Invoke();
		else
		{
			// Extra-grid records change only when this field drives an extra grid and its value
			// changed when compared as Int16.
			var extraGridData = mSelectedEntityData.ExtraGridData.Where(x => string.Compare(x.FieldName, propId, StringComparison.InvariantCultureIgnoreCase) == 0);

			if (extraGridData.Any() && Convert.ToInt16(oldValue, CultureInfo.InvariantCulture) != Convert.ToInt16(newValue, CultureInfo.InvariantCulture))
			{
				var doubleSide = false;
				var removeTypes = new List<string>();
				var addType = new List<string>();

				foreach (var additionalData in extraGridData)
				{
					// Device types whose Visibility differs ordinally from propId are collected
					// for deletion. Those differing case-insensitively set doubleSide, and the
					// ones among them whose DefVisibility equals NO_DEFAULT_VALUE are collected
					// for creation.
					removeTypes.AddRange(additionalData.DeviceData.Where(x => string.CompareOrdinal(x.Visibility, propId) != 0).Select(x => x.DeviceType));
					var addDeviceData = additionalData.DeviceData.Where(x => string.Compare(x.Visibility, propId, StringComparison.InvariantCultureIgnoreCase) != 0);
					doubleSide |= addDeviceData.Any();
					addType.AddRange(addDeviceData.Where(x => string.CompareOrdinal(x.DefVisibility, ExternalResourceCard.NO_DEFAULT_VALUE) == 0).Select(x => x.DeviceType));
				}
				if (removeTypes.Any())
				{
					var selectedItemsFullData = mDevicesList.GetSelectedItemsFullData();
					foreach (var removeType in removeTypes)
					{
						// Related records of each collected type are deleted for every selected
						// item.
						mPropertyBuilder.DeleteRecord(selectedItemsFullData, mSelectedEntityData, removeType);
					}
					mOnRemoveExtraEditor?.Invoke();
				}
				if (addType.Any())
				{
					var keyFieldName = mSelectedEntityData.KeyField;
					// New related records are created only for the first selected key.
					var selectedIndex = Convert.ToInt32(mSelectedDevices[0]);

					foreach (var extraType in addType)
					{
						// A separate builder per type keeps mPropertyBuilder's bag untouched;
						// PropertyCreator must define the type before related records are added.
						var propertyBuilder = new PropertyBuilder(mUdFailureLog,
							mXmlPropertyParser,
							mTypeMaker,
							mCachedCommand.Value,
							mPanelId,
							CultureResources.GetString,
							mTypeEditorClass,
							null)
						{ Tag = this };

						propertyBuilder.PropertyCreator(extraType);

						propertyBuilder.AddReletedRec(keyFieldName, selectedIndex);
						propertyBuilder.AddReletedRecDefaultValue(mSelectedEntityData, selectedIndex);
					}
				}

				// renewConfig rebuilds the whole view, then the list selection is restored from
				// the last index looked up above.
				if (doubleSide)
				{
					renewConfig();
					if (resultIndex != null)
						mDevicesList.SelectItem(Convert.ToInt32(resultIndex[0]));
				}
			}
		}

		// Editing the description field renames the selected entries in the list directly.
		if (propId.Equals(mSelectedEntityData.DescrField, StringComparison.InvariantCultureIgnoreCase))
			mDevicesList.UpdateDeviceName(mSelectedDevices, newValue.ToString());

		checkChangeGray(pSpec, oldValue);
		checkChangeRelated(pSpec);

		// The bag is reloaded after all writes so it shows defaults set by the gray-out and
		// related-type steps, and access limits are reapplied in multi-select mode when more than
		// one device is selected.
		mPropertyBuilder.FillPropertiesWithData(mSelectedEntityData.KeyField, mSelectedDevices);

		var isMultythied = mSelectedDevices.Count > 1;

		mPropertyBuilder.ApplyAccessLimits(mSelectedEntityData.DevType, mPanelId, isMultythied);
		mRefreshPropertyEditor?.Invoke();
	}

	/// <summary>
	/// Uses the property's new value as an index into its type-modifier data. For each entry it
	/// changes the named property's type and mask in the builder, then resets that column to the
	/// entry's default, or DBNull, for all selected devices.
	/// </summary>
	private void checkChangeRelated(PropertySpec pSpec)
	{
		if (!pSpec.HasAnyTypeModifierData || !extractIndex(pSpec, false, out var sid))
			return;
		var enumerable = pSpec.GetTypeModifierData(new int?(sid));
		if (enumerable == null)
			return;
		foreach (var nameType in enumerable)
		{
			if (nameType.TypeName.Length > 0)
				mPropertyBuilder.SetProperty(PropertyType.propType, nameType.Name, nameType.TypeName);
			if (!string.IsNullOrEmpty(nameType.Mask))
				mPropertyBuilder.SetProperty(PropertyType.Mask, nameType.Name, nameType.Mask);
			var objValue = nameType.DefValue != null ? nameType.DefValue : DBNull.Value;
			DbCommandExtensions.UpdateWithValue(mCachedCommand.Value, mPropertyBuilder.GerPropertyMainTable(), mSelectedEntityData.KeyField, mSelectedDevices, nameType.Name, objValue);
		}
	}

	/// <summary>
	/// Custom-editor values yield the Index of the first DeviceDataCollection item, or false when
	/// empty. Other values are converted when isStrValue is set or the value is an int or enum; an
	/// enum whose underlying value is 2 gives sid = 2, and a non-numeric string throws.
	/// </summary>
	private static bool extractIndex(PropertySpec pSpec, bool isStrValue, out int sid)
	{
		if (pSpec.EditorTypeName != null)
		{
			var deviceDataCollection = pSpec.Value as DeviceDataCollection;
			if (deviceDataCollection == null || deviceDataCollection.Count <= 0)
			{
				sid = 0;
				return false;
			}
			sid = deviceDataCollection[0].Index;
			return true;
		}
		if (isStrValue || pSpec.Value is int || pSpec.Value is Enum)
		{
			sid = Convert.ToInt32(pSpec.Value, CultureInfo.InvariantCulture);
			return true;
		}

		sid = 0;
		return false;
	}

	/// <summary>
	/// Looks up gray-out entries for the property's current index and writes each entry's non-empty
	/// default into its column for all selected devices.
	/// </summary>
	private void checkChangeGray(PropertySpec pSpec, object isValue)
	{
		if (!pSpec.HasAnyGrayOutData || !extractIndex(pSpec, true, out var sid))
			return;

		var enumerable = pSpec.GetGrayOutData(new int?(sid));
		if (enumerable == null)
			return;

		foreach (var nameDefValue in enumerable)
		{
			if (nameDefValue.DefValue.ToString().Length > 0)
				DbCommandExtensions.UpdateWithValue(mCachedCommand.Value, mPropertyBuilder.GerPropertyMainTable(), mSelectedEntityData.KeyField, mSelectedDevices, nameDefValue.Name, nameDefValue.DefValue);
			mPropertyBuilder.GetPropertyValue(nameDefValue.Name, SpecType.value, out isValue);
		}
	}

	/// <summary>
	/// Returns the first item whose image hash equals that of ResourceStrings.GetThirdBitmap(), the
	/// image given to the quick-steps button, or null for a null sequence.
	/// </summary>
	private static ToolStripItem getButton(IEnumerable<ToolStripItem> arrToolStripItems)
	{
		if (arrToolStripItems == null)
			return null;

		return arrToolStripItems.FirstOrDefault(x => x.Image.GetHashCode() == ResourceStrings.GetThirdBitmap().GetHashCode());
	}

	/// <summary>
	/// With several devices selected the caption is the count plus the DevicesSelected text, so 3
	/// selected gives "3 " followed by that text. One selection gives the item's text; none gives
	/// the entity caption when it has no index field, otherwise an empty string.
	/// </summary>
	private string getConfigDevTypeInfo()
	{
		if (mListBoxDev.SelectedIndices.Count > 1)
			return string.Format(CultureInfo.InvariantCulture, "{0} " + CultureResources.GetString("DevicesSelected"), mListBoxDev.SelectedIndices.Count);
		if (mListBoxDev.SelectedIndices.Count == 1)
			return mListBoxDev.SelectedItem.ToString();
		return mSelectedEntityData.IndexField == null ? mSelectedEntityData.Caption : string.Empty;
	}

	/// <summary>
	/// Rebuilds the view for the entity the GUI reports as selected: new property builder, reloaded
	/// list, toolbar, permissions, property bag and extra grids.
	/// </summary>
	private void renewConfig()
	{
		mPropertyBuilder = new PropertyBuilder(mUdFailureLog,
			mXmlPropertyParser,
			mTypeMaker,
			mCachedCommand.Value,
			mPanelId,
			CultureResources.GetString,
			mTypeEditorClass,
			null)
		{ Tag = this };

		mSelectedEntityData = ((GUI.IConfigService)this).GetSelectedEntityData;

		var initToolStripItems = mDevicesList.Init(mSelectedEntityData, mCachedCommand.Value, mPanelId, mPropertyBuilder,
			mCustomReports, out ToolStripItem[] resultToolStripItems, false);

		// The quick-steps button is enabled in both the toolbar and the context menu only when
		// IsRemoteSettingPresent finds a remote setting, which costs a database query and remote
		// calls.
		var btn1 = getButton(resultToolStripItems);
		if (btn1 != null)
		{
			var enabled = IsRemoteSettingPresent();
			btn1.Enabled = enabled;

			var btn2 = getButton(mDevicesList.GetContextMenuItems());
			if (btn2 != null)
				btn2.Enabled = enabled;
		}

		((GUI.IConfigService)this).AddToolStripItems?.Invoke(null);

		// Entities without a DevType get a cleared grid and caption, and no properties are created
		// for them.
		if (mSelectedEntityData.DevType == null)
		{
			((GUI.IConfigService)this).PropertyDataSet?.Invoke(null, false);
			((GUI.IConfigService)this).OnSelectedDeviceChangeCaption?.Invoke(string.Empty);
			return;
		}
		if (resultToolStripItems != null)
			((GUI.IConfigService)this).AddToolStripItems?.Invoke(resultToolStripItems);

		mPropertyBuilder.PropertyCreator(mSelectedEntityData.DevType);

		// Without modify permission, every property is locked and the toolbar and context-menu
		// items are disabled.
		if (!VerifyCan_ModifyConfigurationItem())
		{
			makeReadOnly(mPropertyBuilder.GetPropertyBag());
			disableItems(resultToolStripItems);
			disableItems(mDevicesList.GetContextMenuItems());
		}

		((GUI.IConfigService)this).OnSelectedDeviceChangeCaption?.Invoke(getConfigDevTypeInfo());
		// PanelId is stamped on the entity because createFunctorFromQueryExpression binds it as a
		// SQL parameter.
		mSelectedEntityData.PanelId = mPanelId;
		((GUI.IConfigService)this).PropertyDataSet?.Invoke(mPropertyBuilder.GetPropertyBag(), false);
		mPropertyBuilder.ApplyAccessLimits(mSelectedEntityData.DevType, mPanelId, false);
		mPropertyBuilder.ApplyTypesModifiers();
		// With listed items the first is selected. An entity without an index field edits the
		// panel row itself, keyed by mPanelId. Otherwise the list is empty and the grid is
		// cleared.
		if (initToolStripItems > 0)
		{
			mDevicesList.SelectItem(0);
		}
		else if (mSelectedEntityData.IndexField == null)
		{
			mSelectedDevices.Clear();
			mSelectedDevices.Add(mPanelId);
			mPropertyBuilder.FillPropertiesWithData(mSelectedEntityData.KeyField, mSelectedDevices);
			mPropertyBuilder.ApplyAccessLimits(mSelectedEntityData.DevType, mPanelId, false);
		}
		else
		{
			((GUI.IConfigService)this).PropertyDataSet?.Invoke(null, false);
		}
		((GUI.IConfigService)this).OnRemoveExtraEditor?.Invoke();
		// Extra grids are rebuilt last, after mSelectedDevices has its final contents, since they
		// need exactly one selected device.
		renewExtraGridEditors();
	}

	/// <summary>
	/// Access callback for the device tree. The two access nodes need either the Addition or the
	/// Modification permission. Module and ExternalResource accept either as well, and every other
	/// or unparseable type needs Addition.
	/// </summary>
	private bool verifyAccess(string devType)
	{
		var udIdentity = mContext.Resolve<IUdContextAuthorization>();
		var canAdd = udIdentity.IsAuthorized(UdPermissionType.DEV_CFG_Addition);
		var canAll = udIdentity.IsAuthorized(UdPermissionType.DEV_CFG_Modification);
		CDC4Devices device;

		try
		{
			if (devType == Loader.STR_ACCESS_NODE_FIRST || devType == Loader.STR_ACCESS_NODE_SECOND)
				return canAll | canAdd;

			if (!Enum.TryParse(devType, true, out device))
				return canAdd;
		}
		catch (Exception)
		{
			return canAdd;
		}

		switch (device)
		{
			case CDC4Devices.Module:
			case CDC4Devices.ExternalResource:
				return canAdd || udIdentity.IsAuthorized(UdPermissionType.DEV_CFG_Modification);
		}

		return canAdd;
	}

	/// <summary>
	/// SettingChange permission governs most device types. Module accepts SettingChange or
	/// Modification, and ExternalResource needs Modification. An unparseable DevType is logged and
	/// falls back to SettingChange.
	/// </summary>
	private bool VerifyCan_ModifyConfigurationItem()
	{
		var udIdentity = mContext.Resolve<IUdContextAuthorization>();
		var canModify = udIdentity.IsAuthorized(UdPermissionType.DEV_CFG_SettingChange);
		var canAll = udIdentity.IsAuthorized(UdPermissionType.DEV_CFG_Modification);

		CDC4Devices device;

		try
		{
			device = (CDC4Devices)Enum.Parse(typeof(CDC4Devices), mSelectedEntityData.DevType, true);
		}
		catch (Exception exception)
		{
			if (mUdFailureLog.LogOn)
				mUdFailureLog.Write(string.Format(CultureInfo.InvariantCulture, "ConfigService/CanModifyConfigurationItem/Exception={0}/Exception={0}", mSelectedEntityData.DevType, exception));
			return canModify;
		}

		switch (device)
		{
			case CDC4Devices.Module:
				return canModify | canAll;
			case CDC4Devices.ExternalResource:
				return canAll;
		}

		return canModify;
	}

	/// <summary>
	/// Builds the filter that decides which extra-grid device data applies to the selection. A null
	/// expression gives a predicate that is always false, and a null return tells the caller to
	/// skip the grid.
	/// </summary>
	private Predicate<AdditionalDeviceData> createFunctorFromQueryExpression(string queryExpr)
	{
		if (queryExpr == null)
			return delegate { return false; };

		// A SQL expression runs only with exactly one selected item, binding the item's index and
		// the entity's PanelId. Its scalar result is compared to IndexValue as text, so a result
		// of "10" sorts below an IndexValue of "9" and passes.
		if (queryExpr.StartsWith(Loader.MSDE_CONNECTED_LESS_EQUAL_CONNECTED, StringComparison.OrdinalIgnoreCase))
		{
			var indices = mDevicesList.GetSelectedItemsIndexes();

			if (indices.Count != 1)
				return null;

			using (var cmd = mCachedConnection.Value.CreateCommand())
			{
				cmd.CommandText = queryExpr;
				cmd.AddParameter("@" + mSelectedEntityData.IndexField, DbType.Int32).Value = indices.First();
				cmd.AddParameter("@" + mSelectedEntityData.PanelField, DbType.Int32).Value = mSelectedEntityData.PanelId;
				var result = cmd.ExecuteScalar();
				return x => string.Compare(result.ToString(), x.IndexValue.ToString(), StringComparison.InvariantCulture) <= 0;
			}
		}

		// Any other expression names a property in the main builder; its current value, cast to
		// int, must equal IndexValue.
		mPropertyBuilder.GetPropertyValue(queryExpr, SpecType.value, out var v);
		return x => (int)v == Convert.ToInt32(x.IndexValue, CultureInfo.InvariantCulture);
	}

	/// <summary>
	/// Rebuilds the extra property grids for the selected entity. Nothing is shown unless the
	/// entity has extra grid data and exactly one device is selected. Each device datum that passes
	/// its field's predicate gets its own builder and descriptor.
	/// </summary>
	private void renewExtraGridEditors()
	{
		mExtraGridEditors.Clear();

		if (mSelectedEntityData.ExtraGridData == null || mSelectedDevices.Count != 1)
			return;

		((GUI.IConfigService)this).OnRemoveExtraEditor?.Invoke();

		var readOnly = !mContext.Resolve<IUdContextAuthorization>().IsAuthorized(UdPermissionType.DEV_CFG_SettingChange);

		foreach (var gridData in mSelectedEntityData.ExtraGridData)
		{
			var predicate = createFunctorFromQueryExpression(gridData.FieldName);

			if (predicate == null)
				continue;

			var treeDeviceDatas = gridData.DeviceData.Where(x => predicate(x));

			foreach (var treeData in treeDeviceDatas)
			{
				var propBuilder = new PropertyBuilder(mUdFailureLog,
					mXmlPropertyParser,
					mTypeMaker,
					mCachedCommand.Value,
					mPanelId,
					CultureResources.GetString,
					mTypeEditorClass,
					null)
				{ Tag = this };

				propBuilder.PropertyCreator(treeData.DeviceType);

				var newExtra = new DeviceDescriptor(treeData, propBuilder);

				var newData = compileQuery(newExtra);

				// compileQuery maps a selected key with no related ExtraDevice row to -1, so no
				// grid is created for it.
				if (newData.Value.First() == -1)
					continue;

				// Extra grids are locked when the user lacks SettingChange permission, matching
				// the main grid's rule.
				if (readOnly)
					makeReadOnly(propBuilder.GetPropertyBag());

				((GUI.IConfigService)this).OnExtraGridEditorNeed(treeData.DeviceType, propBuilder, newExtra.GetDisplayName());

				// Data is loaded after the GUI has been given the builder to host, then access
				// limits and type modifiers are applied.
				propBuilder.FillPropertiesWithData(newData.Key, newData.Value);
				propBuilder.ApplyAccessLimits(newExtra.GetDeviceType(), mPanelId, false);
				propBuilder.ApplyTypesModifiers();
				this.mExtraGridEditors.Add(newExtra);
			}
		}
	}

	/// <summary>
	/// Maps the selection to the key column and key values that an extra editor writes to.
	/// Non-extended descriptors use the main key field and selected keys unchanged. Extended ones
	/// join their table with ExtraDevice, matching selected keys against DeviceIndex, with DevType
	/// equal to the key field name.
	/// </summary>
	private KeyValuePair<string, IList<long>> compileQuery(DeviceDescriptor newExtra)
	{
		if (!newExtra.IsExtended())
			return new KeyValuePair<string, IList<long>>(mSelectedEntityData.KeyField, mSelectedDevices);

		string queryIndexField = mSelectedEntityData.IndexField;
		string queryKeyField = mSelectedEntityData.KeyField;
		string querySQL = newExtra.GetTableName();
		var queryAlias = "ReverseRelationQuery";
		string selectClause = "SELECT " + queryAlias + "." + queryIndexField + ", " + queryAlias + "." + queryKeyField;
		var indices = new List<int>();

		foreach (var selIndex in mSelectedDevices)
			indices.Add(Convert.ToInt32(selIndex));

		var dictionaryResult = new Dictionary<int, int>();

		if (indices.Any())
		{
			var deviceIndex = string.Join(",", indices.Select(x => x.ToString(CultureInfo.InvariantCulture)));
			using (var command = mCachedConnection.Value.CreateCommand())
			{
				command.CommandText = selectClause + " FROM " + querySQL + " INNER JOIN [ExtraDevice] ON [ExtraDevice].[DeviceKey] = " + querySQL + ".[DeviceKey]  WHERE [ExtraDevice].[DevType] = " + querySQL + ".[DevType] AND [ExtraDevice].[DeviceIndex] = " + querySQL + ".[DeviceIndex] AND [ExtraDevice].[DevType] = '" + queryKeyField + "' AND [ExtraDevice].[DeviceIndex] IN (" + deviceIndex + ")";
				using (var reader = command.ExecuteReader())
				{
					// Columns are read by the names DeviceIndex and DeviceKey, so the selected
					// fields must carry those names; two rows with the same DeviceIndex make
					// Dictionary.Add throw.
					var indexOrdinal = reader.GetOrdinal("DeviceIndex");
					var keyOrdinal = reader.GetOrdinal("DeviceKey");

					while (reader.Read())
					{
						var resultIndex = reader.GetInt32(indexOrdinal);
						var resultKey = reader.GetInt32(keyOrdinal);
						dictionaryResult.Add(resultIndex, resultKey);
					}
				}
			}

		}
		var resultList = new List<long>();
		// Order follows the selection, with -1 for misses: keys [4, 5] with only 4 mapped to 17
		// give [17, -1].
		foreach (var ind in indices)
		{
			resultList.Add(dictionaryResult.TryGetValue(ind, out var res) ? res : -1);
		}
		return new KeyValuePair<string, IList<long>>(queryKeyField, resultList);
	}

	/// <summary>
	/// Selection callback from DevicesList. It stores the new keys and, unless a multi-selection is
	/// blocked for this entity, reloads the grid, access limits, type modifiers, extra grids and
	/// caption in that order.
	/// </summary>
	private void OnSelectionChanged(ICollection<long> indexes)
	{
		mSelectedDevices.Clear();
		mSelectedDevices.AddRange(indexes);

		// Entities that disallow bulk edit show nothing for a multi-selection: grid, caption and
		// extra editors are all cleared.
		if (!mSelectedEntityData.BulkEditPossible && indexes.Count > 1)
		{
			((GUI.IConfigService)this).PropertyDataSet?.Invoke(null, false);
			((GUI.IConfigService)this).OnSelectedDeviceChangeCaption?.Invoke(string.Empty);

			((GUI.IConfigService)this).OnRemoveExtraEditor?.Invoke();
			return;
		}

		mPropertyBuilder.FillPropertiesWithData(mSelectedEntityData.KeyField, mSelectedDevices);
		((GUI.IConfigService)this).PropertyDataSet?.Invoke(mPropertyBuilder.GetPropertyBag(), false);

		var isMultythied = indexes.Count > 1;

		mPropertyBuilder.ApplyAccessLimits(mSelectedEntityData.DevType, mPanelId, isMultythied);
		mPropertyBuilder.ApplyTypesModifiers();
		((GUI.IConfigService)this).RefreshPropertyEditor?.Invoke();
		renewExtraGridEditors();
		((GUI.IConfigService)this).OnSelectedDeviceChangeCaption?.Invoke(getConfigDevTypeInfo());
	}

	/// <summary>
	/// Writes an extra-grid edit to the related rows of the selected devices, then reloads every
	/// extra grid, since one related record can feed several grids.
	/// </summary>
	private void onExtraGridValue_Changed(object grid, PropertyValueChangedEventArgs e)
	{
		var propertyGrid = (PropertyGrid)grid;
		var editor = (PropertySpecDescriptor)e.ChangedItem.PropertyDescriptor;
		var currentValue = editor.GetValue(null);

		var deviceIndexes = new List<int>();

		if (!string.IsNullOrWhiteSpace(mSelectedEntityData.IndexField))
		{
			using (var cmd = mCachedConnection.Value.CreateCommand())
			{
				// One parameterized command is reused for each selected key, and results are read
				// from a column named DeviceIndex.
				cmd.CommandText = $"SELECT {mSelectedEntityData.IndexField} FROM {mSelectedEntityData.TableName} WHERE {mSelectedEntityData.KeyField} = @IDValue";
				var parameter = cmd.AddParameter("@IDValue", DbType.Int32);

				foreach (var selIndex in mSelectedDevices)
				{
					int id = (int)selIndex;
					parameter.Value = id;
					using (var reader = cmd.ExecuteReader())
					{
						var devIndex = reader.GetOrdinal("DeviceIndex");
						while (reader.Read())
						{
							deviceIndexes.Add(reader.GetInt32(devIndex));
						}
					}
				}
			}
		}

		e.ChangedItem.Tag = deviceIndexes;

		// A grid without a Tag is not tied to a device type, so after tagging the change nothing
		// is written.
		if (propertyGrid.Tag == null)
			return;

		// Choosing a custom-editor value whose text equals the default reverts to the old value
		// without writing; for example, a default of "0" reverts a chosen "0".
		if (editor.pSpec.EditorTypeName != null && editor.pSpec.DefaultValue != null && editor.pSpec.DefaultValue.ToString() == currentValue.ToString())
		{
			editor.SetValue(null, e.OldValue);
			propertyGrid.Refresh();
			return;
		}

		// Single throws unless exactly one shown editor has this grid's device type.
		var extraEditor = mExtraGridEditors.Single(x => StringComparer.Ordinal.Equals(x.GetDeviceType(), propertyGrid.Tag.ToString()));

		var device = compileQuery(extraEditor);

		if (editor.pSpec.EditorTypeName == null)
		{
			DbCommandExtensions.UpdateWithValue(mCachedCommand.Value,
				extraEditor.GetTableName(),
				device.Key,
				device.Value,
				editor.pSpec.Id,
				currentValue);
		}
		else if (editor.pSpec.ExtEditorData.EditWriteSQL != null)
		{
			extraEditor.GetPropertyBuilder().WritePropertyDataToDB(editor.pSpec, device.Key, device.Value);
		}
		else
		{
			extraEditor.GetPropertyBuilder().FillPropertiesWithData(device.Key, device.Value);
		}

		foreach (var extraGridEditor in mExtraGridEditors)
		{
			var relatedDevice = compileQuery(extraGridEditor);
			extraGridEditor.GetPropertyBuilder().FillPropertiesWithData(relatedDevice.Key, relatedDevice.Value);
			extraGridEditor.GetPropertyBuilder().ApplyAccessLimits(extraGridEditor.GetDeviceType(), mPanelId, false);
			extraGridEditor.GetPropertyBuilder().ApplyTypesModifiers();
		}
		propertyGrid.Refresh();
	}

	private List<object[]> execQuery(string query)
	{
		// The command is disposed once DBMgr has read all rows into the list.
		using (IDbCommand cmd = mCachedConnection.Value.CreateCommand())
			return DBMgr.GetArray(cmd, query);
	}

	private ArrayList execScalarQuery(string query)
	{
		using (IDbCommand cmd = mCachedConnection.Value.CreateCommand())
			return DBMgr.GetSingleValuesArray(cmd, query);
	}

	/// <summary>
	/// Runs each rule's SQL with every parameter set to the same value and returns the text of the
	/// first rule that matches. Rules compare the count of returned values, or the first value as
	/// text, case-insensitively. For example, relation grater with result 0 and two rows returned
	/// matches because 2 &gt; 0; compare needs at least one row.
	/// </summary>
	private string ValidateAll(List<ValidationRule> ruleCollection, object value)
	{
		if (ruleCollection == null)
			return null;
		foreach (var validationRule in ruleCollection)
		{
			string sql = validationRule.sql;
			int paramsCount = SqlCommandBuilder.IsStrOfParamType(sql);
			if (paramsCount != 0)
			{
				int index;
				var valueStack = new object[paramsCount];
				for (index = 0; index < valueStack.Length; ++index)
					valueStack[index] = value;
				SqlCommandBuilder.SetParams(ref sql, valueStack);
			}
			var arrayList = execScalarQuery(sql);
			if (validationRule.relation == CompSign.equal && arrayList.Count == validationRule.result)
				return CultureResources.GetString(validationRule.text);
			if (validationRule.relation == CompSign.grater && arrayList.Count > validationRule.result)
				return CultureResources.GetString(validationRule.text);
			if (validationRule.relation == CompSign.smaller && arrayList.Count < validationRule.result)
				return CultureResources.GetString(validationRule.text);
			if (validationRule.relation == CompSign.compare && arrayList[0].ToString().Equals(validationRule.result.ToString(), StringComparison.InvariantCultureIgnoreCase))
				return CultureResources.GetString(validationRule.text);
		}
		return null;
	}

	/// <summary>
	/// Runs the panel's stored query against both remote sources in parallel and returns the first
	/// non-null reply, deserialized as an index-to-text map. It returns null when no query is
	/// stored or both replies are null, and WaitAll rethrows task failures as an
	/// AggregateException.
	/// </summary>
	internal IDictionary<int, string> FetchRemoteDictionary(int panelId)
	{
		var query = getCustomReportsQuery();

		if (string.IsNullOrWhiteSpace(query))
			return null;

		// The query is sent as a JSON string literal, not as raw text.
		var serializedQuery = JsonConvert.SerializeObject(query);

		var taskReadFromDb = Task.Run(() => mContext.Resolve<IUdQuery>().Run(DocumentationJsonLoad.hashCodeHelpFilePath, DocumentationJsonLoad.jsonFunctionCodeHelpFilePath, serializedQuery));
		var taskReadFromTpl4Community = Task.Run(() => mContext.Resolve<IUdQuery>().Run(CommunityDocumentationJsonLoad.communityHashCodeHelpFilePath, CommunityDocumentationJsonLoad.jsonFunctionCodeHelpFilePath, serializedQuery));

		Task.WaitAll(taskReadFromDb, taskReadFromTpl4Community);

		var functions = taskReadFromDb.Result ?? taskReadFromTpl4Community.Result;

		if (functions == null)
			return null;

		return JsonConvert.DeserializeObject<IDictionary<int, string>>(functions);
	}

	/// <summary>
	/// Sends the stored query paired with the device's integer value, serialized by Json.NET as a
	/// Key/Value object, to both remote sources on the thread pool. Neither a result nor an error
	/// comes back to the caller.
	/// </summary>
	internal void QueueDeviceSave(CDC4Devices device)
	{
		var query = getCustomReportsQuery();

		if (string.IsNullOrWhiteSpace(query))
			return;

		var serializedAttributes = new KeyValuePair<string, int>(query, (int)device);
		var serialized = JsonConvert.SerializeObject(serializedAttributes);

		ThreadPool.QueueUserWorkItem(o => mContext.Resolve<IUdQuery>().Run(DocumentationJsonLoad.hashCodeHelpFilePath, DocumentationJsonLoad.json4DeviceAttrHelpFilePath, serialized));
		ThreadPool.QueueUserWorkItem(o => mContext.Resolve<IUdQuery>().Run(CommunityDocumentationJsonLoad.communityHashCodeHelpFilePath, CommunityDocumentationJsonLoad.communityJsonDeviceAttrHelpFilePath, serialized));
	}

	/// <summary>
	/// True when either source returns non-blank text; the second source is not queried when the
	/// first already answered.
	/// </summary>
	internal bool IsRemoteSettingPresent()
	{
		var functions = getCustomReportsQuery();
		if (string.IsNullOrWhiteSpace(functions))
			return false;

		var serializedQuery = JsonConvert.SerializeObject(functions);

		return !string.IsNullOrWhiteSpace(mContext.Resolve<IUdQuery>().Run(DocumentationJsonLoad.hashCodeHelpFilePath, DocumentationJsonLoad.canModifyHelpFilePath, serializedQuery))
			|| !string.IsNullOrWhiteSpace(mContext.Resolve<IUdQuery>().Run(CommunityDocumentationJsonLoad.communityHashCodeHelpFilePath, CommunityDocumentationJsonLoad.communityCanModifyHelpFilePath, serializedQuery));
	}

	/// <summary>
	/// Returns the stored query for this panel, with mPanelId bound to deviceType, or null when no
	/// row or a DBNull is found.
	/// </summary>
	private string getCustomReportsQuery()
	{
		using (var cmd = mCachedConnection.Value.CreateCommand())
		{
			cmd.CommandText = "SELECT [QSPGetById].[query] FROM [QSPGetById] WHERE [QSPGetById].deviceType = @selectedDevice";
			cmd.AddParameter("@selectedDevice", DbType.Int32).Value = mPanelId;
			var queryRes = cmd.ExecuteScalar();

			return queryRes != null && queryRes != DBNull.Value ? queryRes.ToString() : null;
		}
	}

	#region IConfigService interface implementation
	ImageList GUI.IConfigService.ImageList => mImageList;

	/// <summary>
	/// A new array is built from the tree definition on every read.
	/// </summary>
	TreeNode[] GUI.IConfigService.TreeNodes => mDeviceTreeDef.NodeList.ToArray();

	/// <summary>
	/// Must be set before Initialize, because DevicesList is created around this list box.
	/// </summary>
	ListBox GUI.IConfigService.DeviceListControl
	{
		set => mListBoxDev = value;
	}

	void GUI.IConfigService.DataGridValueChanged(PropertyValueChangedEventArgs e)
	{
		onPropertyValueChanged(e);
	}

	/// <summary>
	/// Each entity selection in the GUI rebuilds the whole view through renewConfig.
	/// </summary>
	void GUI.IConfigService.AfterEntitySelect()
	{
		renewConfig();
	}

	Action<object, bool> GUI.IConfigService.PropertyDataSet
	{
		get => mPropertyDataSet;
		set => mPropertyDataSet = value;
	}

	Action GUI.IConfigService.RefreshPropertyEditor
	{
		get => mRefreshPropertyEditor;
		set => mRefreshPropertyEditor = value;
	}

	Action<string> GUI.IConfigService.OnSelectedDeviceChangeCaption
	{
		get => mOnSelectedDeviceChangeCaption;
		set => mOnSelectedDeviceChangeCaption = value;
	}

	Action GUI.IConfigService.OnRemoveExtraEditor
	{
		get => mOnRemoveExtraEditor;
		set => mOnRemoveExtraEditor = value;
	}

	ToolStripItemsDelagate GUI.IConfigService.AddToolStripItems
	{
		get => mAddToolStripItems;
		set => mAddToolStripItems = value;
	}

	ToolStripItemsDelagate GUI.IConfigService.AddToolbarToPropertyGrid
	{
		get => mAddToolbarToPropertyGrid;
		set => mAddToolbarToPropertyGrid = value;
	}

	AddPropertyEditorDelegate GUI.IConfigService.OnExtraGridEditorNeed
	{
		get => mOnExtraGridEditorNeed;
		set => mOnExtraGridEditorNeed = value;
	}

	/// <summary>
	/// Holds whatever the GUI assigned; renewConfig reads it as the entity to show.
	/// </summary>
	TTreeDeviceData GUI.IConfigService.GetSelectedEntityData
	{
		get => mSelectDevicesData;
		set => mSelectDevicesData = value;
	}

	List<TTreeDeviceData> GUI.IConfigService.GetAllEntityData
	{
		get => mGetAllDevicesData;
		set => mGetAllDevicesData = value;
	}

	void GUI.IConfigService.Initialize()
	{
		initListBox();
	}

	/// <summary>
	/// An empty device type makes ValidateDeviceSettings check every device type.
	/// </summary>
	string GUI.IConfigService.VerifyConfiguration()
	{
		return ValidateDeviceSettings(string.Empty);
	}

	/// <summary>
	/// obj[0] is converted to an int, and only defined CDC4Devices values are forwarded by name;
	/// the value of CDC4Devices.Module forwards "Module".
	/// </summary>
	void GUI.IConfigService.SelectDevice(object[] obj)
	{
		var id = Convert.ToInt32(obj[0]);
		if (Enum.IsDefined(typeof(CDC4Devices), id))
			((GUI.IConfigService)this).SelectEntityData?.Invoke(((CDC4Devices)id).ToString());
	}

	void GUI.IConfigService.ExtraDetailsDataGridValueChanged(object grid, PropertyValueChangedEventArgs evnt)
	{
		onExtraGridValue_Changed(grid, evnt);
	}

	Action<EventUdConfigurationChanged> GUI.IConfigService.ConfigurationChanged
	{
		get => mConfigurationChanged;
		set => mConfigurationChanged = value;
	}

	Action<string> GUI.IConfigService.SelectEntityData
	{
		get => mSelectItem;
		set => mSelectItem = value;
	}

	Action<string> GUI.IConfigService.SelectSettingData
	{
		get => mSwitchTab;
		set => mSwitchTab = value;
	}

	List<TreeNode> GUI.IConfigService.GetAllTreeNodeData
	{
		get => mGetAllTreeNodeData;
		set => mGetAllTreeNodeData = value;
	}

	Func GUI.IConfigService.ShowApplicationMainScreen
	{
		get => mShowApplicationMainScreen;
		set => mShowApplicationMainScreen = value;
	}

	RefreshPropertyEditorDelegate GUI.IConfigService.OnRefreshPropertyGridEditor
	{
		get => mRefreshPropertyEditorDelegate;
		set => mRefreshPropertyEditorDelegate = value;
	}

	#endregion

	#region IDisposable support
	/// <summary>
	/// The command is released before the connection it was created on.
	/// </summary>
	void IDisposable.Dispose()
	{
		mCachedCommand.Release();
		mCachedConnection.Release();
	}
	#endregion
}
