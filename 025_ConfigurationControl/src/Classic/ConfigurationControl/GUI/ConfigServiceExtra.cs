/*
 * Adds panel-specific behaviour to a configuration editor: it supplies property type editors,
 * checks and adjusts property edits by device type, validates stored configuration against rules,
 * decides which items may be deleted, and offers location choices and names for new items. The
 * constructor resolves services from the provider. Initialize then stores the database command,
 * parsers, type maker and panel id that most later calls read, so it must run before them. Edit
 * checks switch on the device type and return false to reject a value, sometimes after showing a
 * message box. Location lookups read database rows and build keyed DeviceLocation entries, and
 * GetNewItemName is handed back to name the new items.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using Classic.Config;
using Classic.ConfigurationControl.DGP;
using Classic.Utilities;
using Classic.Utilities.Configuration;
using UdPluginApi;
using UdPluginApi.Framework;
using UdPluginApi.Utilities;
using ZalvaRel.Configuration;
using ZalvaRel.CustomReports;
using ZalvaRel.IoC;

namespace Classic.ConfigurationControl.GUI
{
	/// <summary>
	/// Implements IConfigServiceExtra; several members (AfterDeviceAdded, GetExtraReportsData,
	/// BeforeItemDelete) only return fixed results or do nothing.
	/// </summary>
	public class ConfigServiceExtra : IConfigServiceExtra
	{
		/// <summary>
		/// Kept so that services can be resolved on demand after construction, and passed on to
		/// each TypeEditorClass.
		/// </summary>
		private readonly IServiceProvider _serviceProvider;

		private readonly IUdFailureLog _failureLog;

		private readonly IUdPocketCipher _pocketCipher;

		/// <summary>
		/// This field and the four after it start unset and are filled only by Initialize; methods
		/// that read them need Initialize to have run first.
		/// </summary>
		private IDbCommand _dbCommand;

		private TypeMaker _typeMaker;

		private int _panelId;

		private XmlPropertyParser _propParser;

		private TypeEditorClass _typeEditor;

		private XmlLocationParser _locationParser;

		/// <summary>
		/// Created on the first zone edit that needs it and reused for the rest of this instance's
		/// life.
		/// </summary>
		private ZoneNameStore _zoneNameStore;

		/// <summary>
		/// Shared by every instance and handed to each TypeEditorClass that Initialize creates;
		/// keys must be unique, or the static initializer throws when the class is first used.
		/// </summary>
		private static readonly Dictionary<string, Type> EditorTypes = new Dictionary<string, Type>
		{
			{ StringTable.ni(-593015276), typeof(UIDropDownDeviceSelector) },
			{ StringTable.ni(-593015181), typeof(TrackBarTypeEditor) },
			{ StringTable.ni(-593015204), typeof(DurationStringConverter) },
			{ StringTable.ni(-593015226), typeof(TimeOffsetConverter) },
			{ StringTable.ni(-593014867), typeof(BaseWordEditor) },
			{ StringTable.ni(-593014892), typeof(ZoneWordEditor) },
			{ StringTable.ni(-593014788), typeof(RelayKeyEditor) },
			{ StringTable.ni(-593014815), typeof(ReaderKeyEditor) },
			{ StringTable.ni(-593014843), typeof(FlagsCheckListEditor) },
			{ StringTable.ni(-593015015), typeof(MacroLogicFormEditor) },
			{ StringTable.ni(-593015038), typeof(BatchCardEditor) },
			{ StringTable.ni(-593014930), typeof(DateTimeStringConverter) },
			{ StringTable.ni(-593014954), typeof(AccountCodeConverter2) },
			{ StringTable.ni(-593015623), typeof(CSAreaConverter) },
			{ StringTable.ni(-593015633), typeof(AccountCodeConverter) },
			{ StringTable.ni(-593015662), typeof(AlarmKeyEditor) },
			{ StringTable.ni(-593015572), typeof(DisabledFieldDefaults) },
			{ StringTable.ni(-593015610), typeof(GroupTableDefinition) },
			{ StringTable.ni(-593015777), typeof(ExtendedZoneInitializer) },
			{ StringTable.ni(-593015699), typeof(ZoneRangeSettings) },
			{ StringTable.ni(-593015362), typeof(ProfileKeyEditor) },
			{ StringTable.ni(-593015401), typeof(AlternateItemTemplate) },
			{ StringTable.ni(-593015336), typeof(PollKeyEditor) },
			{ StringTable.ni(-593015499), typeof(SimpleZoneInitializer) },
			{ StringTable.ni(-593015548), typeof(SensorZoneDefaults) },
			{ StringTable.ni(-593015459), typeof(StandardItemTemplate) },
			{ StringTable.ni(-593018200), typeof(ModuleKeyEditor) },
			{ StringTable.ni(-593018230), typeof(StandardTableDefinition) },
			{ StringTable.ni(-593018130), typeof(ChannelKeyEditor) },
			{ StringTable.ni(-593018153), typeof(DoorFloorGroupUiEditor) },
			{ StringTable.ni(-593018319), typeof(DateConverter) },
			{ StringTable.ni(-593018343), typeof(DateEditor) },
			{ StringTable.ni(-593018354), typeof(EnabledFieldDefaults) },
			{ StringTable.ni(-593018269), typeof(SevenPartAddressValidator) },
			{ StringTable.ni(-593018293), typeof(OptionKeyEditor) }
		};

		public ConfigServiceExtra(IServiceProvider serviceProvider)
		{
			_serviceProvider = serviceProvider;
			// The failure log and cipher are resolved once here, so the provider must already hold
			// both services when this object is built.
			_failureLog = serviceProvider.Resolve<IUdFailureLog>();
			_pocketCipher = serviceProvider.Resolve<IUdPocketCipher>();
		}

		public void AfterDeviceAdded(TTreeDeviceData deviceData, List<int> itemAddedIds, int extraData)
		{
		}

		public TypeEditorClass Initialize(IDbCommand dbCommandParam, TypeMaker typeMakerParam, int panelIdParam, XmlPropertyParser propParserParam, XmlLocationParser deviceLocationParam)
		{
			_dbCommand = dbCommandParam;
			_typeMaker = typeMakerParam;
			_panelId = panelIdParam;
			_propParser = propParserParam;
			_locationParser = deviceLocationParam;
			// A new TypeEditorClass is built on each call and replaces the previous one, which
			// ExtraGridsSpecialService then passes to every builder it creates.
			_typeEditor = new TypeEditorClass((IDictionary<string, Type>)EditorTypes, _serviceProvider);
			return _typeEditor;
		}

		public IUdCustomReportsProvider GetUserReportProvider(IUdContext context)
		{
			// Returns a fresh provider on each call; nothing is cached here.
			return new CustomReportsProvider(context);
		}

		public bool AfterPropValueChangedExtraCheck(PropertySpecDescriptor propertyDescryptor, ref object newValue, int selectedCount, string devType)
		{
			ATSDevices device = default(ATSDevices);
			try
			{
				// Parsing ignores case, so "zonesdev" and "ZonesDev" pick the same branch; a
				// string that names no ATSDevices member throws ArgumentException, which is caught
				// below.
				device = (ATSDevices)Enum.Parse(typeof(ATSDevices), devType, ignoreCase: true);
			}
			catch (ArgumentException ex)
			{
				// The log is resolved again here rather than read from _failureLog; it is written
				// only when LogOn is set, but the edit is rejected either way.
				IUdFailureLog failureLog = _serviceProvider.Resolve<IUdFailureLog>();
				if (failureLog.LogOn)
				{
					failureLog.Write(string.Format(StringTable.ni(-593017934), propertyDescryptor, newValue, selectedCount, devType, ex));
				}
				return false;
			}
			switch (device)
			{
			case ATSDevices.PanelDev:
				return CheckPanelProperty(propertyDescryptor, ref newValue, selectedCount);
			case ATSDevices.AreasDev:
				return CheckAreaProperty(propertyDescryptor, ref newValue);
			case ATSDevices.UserDev:
				return CheckUserProperty(propertyDescryptor, ref newValue, selectedCount);
			case ATSDevices.ZonesDev:
				return CheckZoneProperty(propertyDescryptor, ref newValue);
			// Any recognised device type other than these four passes without checks.
			default:
				return true;
			}
		}

		private bool CheckPanelProperty(PropertySpecDescriptor propertyDescryptor, ref object newValue, int selectedCount)
		{
			// Only one property id is handled; for any other id the panel check accepts the value
			// unchanged.
			if (propertyDescryptor.GetPropId.Equals(StringTable.ni(-593018071), StringComparison.OrdinalIgnoreCase))
			{
				// A null value reaches the helper as a null code.
				string sCode = ((newValue != null) ? newValue.ToString() : null);
				PropBag pBag = propertyDescryptor.pBag;
				// The system code worked out from the new value feeds both updates below, so it
				// has to be computed first.
				string customIdentifierSysCode = AccCode.GetCustomIdentifierSysCode(pBag.PanelID, pBag.DBCommand, sCode);
				IUdAccountValidatorHelper accountValidator = _serviceProvider.Resolve<IUdAccountValidatorHelper>();
				IUdAuthorizationParametersHelper authorizationHelper = _serviceProvider.Resolve<IUdAuthorizationParametersHelper>();
				AccCode.UpdateCustomIdentifier(accountValidator, pBag.PanelID, customIdentifierSysCode, pBag.DBCommand);
				// The application-level identifier is updated after the plain one, under a fixed
				// Guid; the method returns true whether or not either update changed anything.
				AccCode.UpdateApplicationCustomIdentifier(authorizationHelper, accountValidator, pBag.PanelID, customIdentifierSysCode, new Guid(StringTable.ni(-593021284)), pBag.DBCommand);
			}
			return true;
		}

		private bool CheckAreaProperty(PropertySpecDescriptor propertyDescryptor, ref object newValue)
		{
			if (propertyDescryptor.GetPropId.Equals(StringTable.ni(-593018083), StringComparison.OrdinalIgnoreCase))
			{
				// Runs the dependency check for the whole panel, not just the edited area, and the
				// edit is accepted afterwards.
				DependencyChecker.CheckNoDependencies(_dbCommand, _panelId);
			}
			return true;
		}

		private bool CheckUserProperty(PropertySpecDescriptor propertyDescryptor, ref object newValue, int selectedCount)
		{
			if (propertyDescryptor.GetPropId.Equals(StringTable.ni(-593018101), StringComparison.OrdinalIgnoreCase))
			{
				// An empty code is not checked; it is stored as DBNull in the else branch below.
				string pocketCode = newValue.ToString();
				if (!string.IsNullOrEmpty(pocketCode))
				{
					// The checks run in a fixed order and each stops at the first failure with its
					// own message: length first (the message is formatted with maxsize), then the
					// single-selection rule, then availability.
					if (!PocketCodeValidator.IsCodeLongEnough(_panelId, pocketCode, _dbCommand, out var maxsize))
					{
						MessageBox.Show(null, string.Format(CultureResources.GetString(StringTable.ni(-593017991)), maxsize), CultureResources.GetString(StringTable.ni(-593024283)), MessageBoxButtons.OK, MessageBoxIcon.Hand, MessageBoxDefaultButton.Button1, 0);
						return false;
					}
					// The same code can't be given to several users at once, so a multi-selection
					// is rejected even when the code is valid.
					if (selectedCount > 1)
					{
						MessageBox.Show(null, CultureResources.GetString(StringTable.ni(-593018014)), CultureResources.GetString(StringTable.ni(-593024283)), MessageBoxButtons.OK, MessageBoxIcon.Hand, MessageBoxDefaultButton.Button1, 0);
						return false;
					}
					// The integer read here is passed as the dgpType argument to the availability
					// check, which also gets the pocket cipher.
					int dgpType = PocketCodeValidator.GetScalarInt(_dbCommand.Connection, _panelId);
					if (!PocketCodeValidator.IsCodeAvailable(_pocketCipher, pocketCode, _panelId, dgpType, _dbCommand))
					{
						MessageBox.Show(null, CultureResources.GetString(StringTable.ni(-593018040)), CultureResources.GetString(StringTable.ni(-593024283)), MessageBoxButtons.OK, MessageBoxIcon.Hand, MessageBoxDefaultButton.Button1, 0);
						return false;
					}
				}
				else
				{
					// Clearing the field writes DBNull rather than an empty string.
					newValue = DBNull.Value;
				}
			}
			else if (propertyDescryptor.GetPropId.Equals(StringTable.ni(-593016061), StringComparison.InvariantCultureIgnoreCase))
			{
				// This one value is swapped for another and written back through SetValue before
				// the edit is accepted, so the multi-select rule below never applies to it.
				if (newValue.ToString().Equals(StringTable.ni(-593034499)))
				{
					newValue = StringTable.ni(-593018695);
					propertyDescryptor.SetValue(null, newValue);
					return true;
				}
				// Any other value for this property is accepted only when a single item is
				// selected.
				if (selectedCount > 1)
				{
					MessageBox.Show(null, CultureResources.GetString(StringTable.ni(-593018707)), CultureResources.GetString(StringTable.ni(-593024283)), MessageBoxButtons.OK, MessageBoxIcon.Hand, MessageBoxDefaultButton.Button1, 0);
					return false;
				}
			}
			return true;
		}

		private bool CheckZoneProperty(PropertySpecDescriptor propertyDescryptor, ref object newValue)
		{
			if (propertyDescryptor.GetPropId.Equals(StringTable.ni(-593018732), StringComparison.OrdinalIgnoreCase))
			{
				// The store is built once, from the command and panel id captured by Initialize.
				if (_zoneNameStore == null)
				{
					_zoneNameStore = new ZoneNameStore(_dbCommand, _panelId);
				}
				// Panel data is read again on every zone edit, while the store itself is reused.
				DeviceItemData panelData = global::Classic.Utilities.Configuration.PanelModelData.GetPanelData(_dbCommand, _panelId);
				// newValue must hold a boxed int for this unboxing cast; the result of
				// TryUpdateItem decides whether the edit is accepted.
				return _zoneNameStore.TryUpdateItem(propertyDescryptor.pBag.AdditionlData, (int)newValue, panelData);
			}
			return true;
		}

		/// <summary>
		/// Returns the first failure message it finds, or null when every checked item passes.
		/// </summary>
		public string VerifyConfiguration(string devTypeToCheck)
		{
			string[] names = Enum.GetNames(typeof(ATSDevices));
			// Walks every ATSDevices name; a null or empty devTypeToCheck means all types are
			// checked, otherwise only the one whose name matches exactly (case-sensitive).
			foreach (string deviceType in names)
			{
				if (!string.IsNullOrEmpty(devTypeToCheck) && devTypeToCheck != deviceType)
				{
					continue;
				}
				string keyName = string.Empty;
				keyName = _propParser.GetKeyName(deviceType);
				// Types with no key name, no validation rules or empty class options are skipped.
				if (keyName == null || keyName.Length == 0)
				{
					continue;
				}
				string classOptions = string.Empty;
				int devNo;
				_propParser.GetDeviceData(deviceType, out classOptions, out devNo);
				List<ValidationRule> rules = _propParser.GetDeviceValidationRules(deviceType);
				if (rules == null || classOptions.Length == 0)
				{
					continue;
				}
				List<object[]> rows = new List<object[]>();
				if (deviceType.Equals(ATSDevices.PanelDev.ToString(), StringComparison.InvariantCultureIgnoreCase))
				{
					// The panel has just one item to check, the panel id itself, so no query is
					// run for it.
					rows.Add(new object[1] { _panelId });
				}
				else
				{
					// For other types the query is built from the key name, class options and
					// panel id; in each row the first column is the value validated and the second
					// is the number put into the failure message.
					string sqlCommand = string.Format(StringTable.ni(-593018749), keyName, classOptions, _panelId);
					rows = DBMgr.GetArray(_dbCommand, sqlCommand);
				}
				foreach (object[] item in rows)
				{
					// Rows are checked in query order and the first failure ends the whole scan,
					// so later rows and device types are not examined.
					string failure = ValidateRules(rules, item[0]);
					if (failure == null)
					{
						continue;
					}
					if (deviceType.Equals(ATSDevices.PanelDev.ToString(), StringComparison.InvariantCultureIgnoreCase))
					{
						// A panel failure is returned as the rule text alone, while item failures
						// are formatted again with the item's number from column 1.
						return failure;
					}
					return string.Format(string.Format(StringTable.ni(-593018676), failure, CultureResources.GetString(StringTable.ni(-593018820))), Convert.ToInt32(item[1]));
				}
			}
			return null;
		}

		public void ExtraGridsSpecialService(string deviceType, AddPropertyEditorDelegate addPropEditorFun, int deviceId)
		{
			// Each block adds the extra editors for one device type; the names must match exactly,
			// including case, and a type that matches none adds nothing.
			if (deviceType.Equals(StringTable.ni(-593018848), StringComparison.InvariantCulture))
			{
				PropertyBuilder propertyBuilder = null;
				// The batch-card and macro-logic editors are added in this order, each with its
				// own key and localized caption.
				propertyBuilder = DGPUtils.GETDGPBatchCardPropBuilder(_failureLog, DGPType.DGPFourDoor, DGPDeviceType.DGPCard, deviceId, _dbCommand, _propParser, _typeMaker, _typeEditor).PropBuilder;
				addPropEditorFun(StringTable.ni(-593018858), propertyBuilder, CultureResources.GetString(StringTable.ni(-593029375)));
				propertyBuilder = DGPUtils.GetMacroLogicPropBuilder(_failureLog, DGPType.DGPFourDoor, DGPDeviceType.DGPCard, deviceId, _dbCommand, _propParser, _typeMaker, _typeEditor).PropBuilder;
				addPropEditorFun(StringTable.ni(-593018758), propertyBuilder, CultureResources.GetString(StringTable.ni(-593030053)));
			}
			if (deviceType.Equals(StringTable.ni(-593018769), StringComparison.InvariantCulture))
			{
				PropertyBuilder propertyBuilder2 = null;
				// This block and the next share the zone and fob builders and the editor keys;
				// only the DGPType passed in (DGP1230 or DGP1234) differs.
				propertyBuilder2 = DGPUtils.Get1230ZonePropBuilder(_failureLog, DGPType.DGP1230, DGPDeviceType.DGPZone, deviceId, _dbCommand, _propParser, _typeMaker, _typeEditor).PropBuilder;
				addPropEditorFun(StringTable.ni(-593018795), propertyBuilder2, CultureResources.GetString(StringTable.ni(-593023399)));
				propertyBuilder2 = DGPUtils.Get1230FobPropBuilder(_failureLog, DGPType.DGP1230, DGPDeviceType.DGPFob, deviceId, _dbCommand, _propParser, _typeMaker, _typeEditor).PropBuilder;
				addPropEditorFun(StringTable.ni(-593018438), propertyBuilder2, CultureResources.GetString(StringTable.ni(-593023383)));
			}
			if (deviceType.Equals(StringTable.ni(-593018450), StringComparison.InvariantCulture))
			{
				PropertyBuilder propertyBuilder3 = null;
				propertyBuilder3 = DGPUtils.Get1230ZonePropBuilder(_failureLog, DGPType.DGP1234, DGPDeviceType.DGPZone, deviceId, _dbCommand, _propParser, _typeMaker, _typeEditor).PropBuilder;
				addPropEditorFun(StringTable.ni(-593018795), propertyBuilder3, CultureResources.GetString(StringTable.ni(-593023399)));
				propertyBuilder3 = DGPUtils.Get1230FobPropBuilder(_failureLog, DGPType.DGP1234, DGPDeviceType.DGPFob, deviceId, _dbCommand, _propParser, _typeMaker, _typeEditor).PropBuilder;
				addPropEditorFun(StringTable.ni(-593018438), propertyBuilder3, CultureResources.GetString(StringTable.ni(-593023383)));
			}
			if (deviceType.Equals(StringTable.ni(-593018476), StringComparison.InvariantCulture))
			{
				PropertyBuilder propertyBuilder4 = null;
				// This type gets only a zone editor, built by the PID builder with DGP1230.
				propertyBuilder4 = DGPUtils.GetPIDZonePropBuilder(_failureLog, DGPType.DGP1230, DGPDeviceType.DGPZone, deviceId, _dbCommand, _propParser, _typeMaker, _typeEditor).PropBuilder;
				addPropEditorFun(StringTable.ni(-593018795), propertyBuilder4, CultureResources.GetString(StringTable.ni(-593023399)));
			}
			if (deviceType.Equals(StringTable.ni(-593018375), StringComparison.InvariantCulture))
			{
				PropertyBuilder propertyBuilder5 = null;
				// Same batch-card editor as in the first block, but without the macro-logic
				// editor.
				propertyBuilder5 = DGPUtils.GETDGPBatchCardPropBuilder(_failureLog, DGPType.DGPFourDoor, DGPDeviceType.DGPCard, deviceId, _dbCommand, _propParser, _typeMaker, _typeEditor).PropBuilder;
				addPropEditorFun(StringTable.ni(-593018858), propertyBuilder5, CultureResources.GetString(StringTable.ni(-593029375)));
			}
		}

		public List<ExtraReportDelegate> GetExtraReportsData()
		{
			// A new empty list on each call; no extra reports are offered.
			return new List<ExtraReportDelegate>();
		}

		public RelatedItemService BeforeItemDelete(ICollection<int> selectedDevices, TTreeDeviceData slectedEntityNodeData, ATS1000DeviceTreeDef entityTree)
		{
			// Always reports that no related items were found, whatever is selected.
			return RelatedItemService.notFound;
		}

		/// <summary>
		/// For three families of node types the locations come from a query keyed by panel id; any
		/// other type goes to GetPanelDeviceLocations, which may return null. getNameFun is set to
		/// GetNewItemName in every case.
		/// </summary>
		public Dictionary<string, DeviceLocation> BeforeAddNewAtlocation(TTreeDeviceData slectedEntityNodeData, int panelId, bool getAll, ATS1000DeviceTreeDef entityTree, out GetNewItemNameDelegate getNameFun)
		{
			Dictionary<string, DeviceLocation> result = null;
			if (slectedEntityNodeData.DevType.Equals(StringTable.ni(-593021893), StringComparison.InvariantCulture))
			{
				List<object[]> rows = DBMgr.GetArray(_dbCommand, string.Format(StringTable.ni(-593018386), panelId));
				result = new Dictionary<string, DeviceLocation>();
				foreach (object[] row in rows)
				{
					// The cast needs the first column to come back as a boxed int.
					int controller = (int)row[0];
					// Each controller covers four items starting at 17 + (controller - 1) * 4; for
					// example controller 3 gives 4 and 25 as the third and fourth arguments.
					DeviceLocation location = new DeviceLocation(ELocation.Dgp, controller, 4, 17 + (controller - 1) * 4, 0);
					string key = string.Format(CultureResources.GetString(StringTable.ni(-593018597)), controller, string.Empty);
					// Dictionary.Add throws if two rows produce the same key, so the query must
					// not return the same controller twice.
					result.Add(key, location);
				}
			}
			else if (slectedEntityNodeData.DevType.Equals(StringTable.ni(-593021523), StringComparison.InvariantCulture))
			{
				List<object[]> rows = DBMgr.GetArray(_dbCommand, string.Format(StringTable.ni(-593018601), panelId));
				result = new Dictionary<string, DeviceLocation>();
				foreach (object[] row in rows)
				{
					int controller = (int)row[0];
					DeviceLocation location = new DeviceLocation(ELocation.Dgp, controller, 4, 17 + (controller - 1) * 4, 0);
					string key = string.Format(CultureResources.GetString(StringTable.ni(-593018597)), controller, string.Empty);
					result.Add(key, location);
				}
			}
			else if (slectedEntityNodeData.DevType.Equals(StringTable.ni(-593016157), StringComparison.InvariantCulture) || slectedEntityNodeData.DevType.Equals(StringTable.ni(-593021466), StringComparison.InvariantCulture))
			{
				List<object[]> rows = DBMgr.GetArray(_dbCommand, string.Format(StringTable.ni(-593018558), panelId));
				result = new Dictionary<string, DeviceLocation>();
				foreach (object[] row in rows)
				{
					int controller = (int)row[0];
					// Here each controller covers fifteen items and numbering starts at controller
					// 12: controller 12 starts at 1 and controller 13 at 16.
					DeviceLocation location = new DeviceLocation(ELocation.Dgp, controller, 15, 1 + (controller - 12) * 15, 0);
					string key = string.Format(CultureResources.GetString(StringTable.ni(-593018597)), controller, string.Empty);
					result.Add(key, location);
				}
			}
			else
			{
				// The card and fob nodes found in the tree tell the helper which tables and fields
				// to query for controllers and fobs.
				result = GetPanelDeviceLocations(slectedEntityNodeData, panelId, getAll, entityTree.GetNodeByType(StringTable.ni(-593017091)), entityTree.GetNodeByType(StringTable.ni(-593017110)));
			}
			getNameFun = GetNewItemName;
			return result;
		}

		/// <summary>
		/// Returns false as soon as any selected item has a protected index for its type, and true
		/// otherwise, including for an empty selection or a type not listed.
		/// </summary>
		public bool DeleteForbiden(string deviceType, IEnumerable<DeviceItemData> selectedDevicesData)
		{
			if (deviceType.Equals(ATSDevices.UserDev.ToString()))
			{
				foreach (DeviceItemData selectedDevicesDatum in selectedDevicesData)
				{
					// User 1 is protected.
					if (selectedDevicesDatum.Index == 1)
					{
						return false;
					}
				}
			}
			if (deviceType.Equals(ATSDevices.AlarmGroups.ToString()))
			{
				foreach (DeviceItemData selectedDevicesDatum2 in selectedDevicesData)
				{
					// Alarm groups 1 to 10 are protected.
					if (selectedDevicesDatum2.Index >= 1 && selectedDevicesDatum2.Index <= 10)
					{
						return false;
					}
				}
			}
			if (deviceType.Equals(ATSDevices.TimeZonesDev.ToString()))
			{
				foreach (DeviceItemData selectedDevicesDatum3 in selectedDevicesData)
				{
					// Time zone 0 is protected.
					if (selectedDevicesDatum3.Index == 0)
					{
						return false;
					}
				}
			}
			if (deviceType.Equals(ATSDevices.OutputDev.ToString()))
			{
				foreach (DeviceItemData selectedDevicesDatum4 in selectedDevicesData)
				{
					// Only outputs 800 to 999 pass; any index below 800 or at least 1000 gives
					// false.
					if (selectedDevicesDatum4.Index < 800)
					{
						return false;
					}
					if (selectedDevicesDatum4.Index >= 1000)
					{
						return false;
					}
				}
			}
			return true;
		}

		public void ExceptionalRules(PropertySpec propSpec, object oldValue, ArrayList keyList)
		{
			// Runs only when the property with this id drops from a value above 1 to exactly 1; a
			// null new value counts as 0, so it does not trigger.
			if (propSpec.Id.Equals(StringTable.ni(-593017113), StringComparison.InvariantCultureIgnoreCase) && Convert.ToInt32((propSpec.Value == null) ? 0 : propSpec.Value) == 1 && Convert.ToInt32(oldValue) > 1)
			{
				foreach (object key in keyList)
				{
					// For each affected key, every stored value that fails the pattern is
					// rewritten by one update statement per value; values that match are left as
					// they are.
					string sqlCommand = string.Format(StringTable.ni(-593017130), key);
					foreach (string singleValuesArray in DBMgr.GetSingleValuesArray(_dbCommand, sqlCommand))
					{
						if (!Regex.IsMatch(singleValuesArray, StringTable.ni(-593017316)))
						{
							string sqlCommand2 = string.Format(StringTable.ni(-593017342), key, singleValuesArray);
							DBMgr.ModifyData(_dbCommand, sqlCommand2);
						}
					}
				}
			}
		}

		/// <summary>
		/// Builds the display name for the devType-th item at a location; devType is an item number
		/// and ddevType is the device type name.
		/// </summary>
		private static string GetNewItemName(DeviceLocation devLocation, int devType, string ddevType)
		{
			string result = null;
			// The offset check ignores case but the zone branch below compares exactly, so both
			// must agree for the offset to apply; item numbers above 16 use an offset of 240
			// instead of 16.
			int offset = ((ddevType.Equals(ATSDevices.ZonesDev.ToString(), StringComparison.CurrentCultureIgnoreCase) && devType > 16) ? 240 : 16);
			if (ddevType.Equals(ATSDevices.ZonesDev.ToString()))
			{
				if (devLocation.Location == ELocation.OnBoard)
				{
					result = string.Format(StringTable.ni(-593022785), devType);
				}
				else if (devLocation.Location == ELocation.Expander)
				{
					// Expander zones follow the on-board block, so item 2 of a location with
					// ItemsCount 8 is numbered 10.
					result = string.Format(StringTable.ni(-593022785), devLocation.ItemsCount + devType);
				}
				else
				{
					// Other zone locations are numbered per device; for example DeviceNo 2,
					// ItemsCount 4 and item 3 give (2 - 1) * 4 + 3 + 16 = 23.
					result = string.Format(StringTable.ni(-593022785), (devLocation.DeviceNo - 1) * devLocation.ItemsCount + devType + offset);
				}
			}
			else
			{
				if (devLocation.Location == ELocation.OnBoard)
				{
					result = string.Format(StringTable.ni(-593016952), devType);
				}
				// This is a separate if rather than an else-if, but an OnBoard location matches
				// none of the branches below, so its name stands.
				if (devLocation.Location == ELocation.Expander)
				{
					// Expander items outside these two type names get no name, and the method
					// returns null.
					if (ddevType.Equals(StringTable.ni(-593016955), StringComparison.CurrentCultureIgnoreCase))
					{
						result = string.Format(StringTable.ni(-593016844), devType);
					}
					else if (ddevType.Equals(StringTable.ni(-593016863), StringComparison.CurrentCultureIgnoreCase))
					{
						result = string.Format(StringTable.ni(-593016879), devType);
					}
				}
				else if (devLocation.Location == ELocation.Dgp)
				{
					result = string.Format(StringTable.ni(-593016882), devLocation.DeviceNo, devType);
				}
				else if (devLocation.Location == ELocation.Ras)
				{
					result = string.Format(StringTable.ni(-593017027), devLocation.DeviceNo, devType);
				}
			}
			return result;
		}

		/// <summary>
		/// Returns the text of the first rule that fires, so rule order decides which message the
		/// user sees; null when none fire or the list is null.
		/// </summary>
		private string ValidateRules(List<ValidationRule> validationRulesList, object value)
		{
			if (validationRulesList == null)
			{
				return null;
			}
			foreach (ValidationRule validationRules in validationRulesList)
			{
				int count;
				string paramSql = validationRules.sql;
				// Every parameter slot in the rule's SQL gets the same value, so a rule with two
				// parameters is run with the item value in both places.
				int parameterCount = SqlCommandBuilder.IsStrOfParamType(paramSql);
				if (parameterCount != 0)
				{
					object[] parameterValues = new object[parameterCount];
					for (int i = 0; i < parameterValues.Length; i++)
					{
						parameterValues[i] = value;
					}
					SqlCommandBuilder.SetParams(ref paramSql, parameterValues);
				}
				ArrayList singleValuesArray = DBMgr.GetSingleValuesArray(_dbCommand, paramSql);
				switch (validationRules.relation)
				{
				// The three count relations compare the number of rows returned with the rule's
				// result: for example with result 0, Equal fires when the query finds nothing.
				case CompSign.Equal:
					count = singleValuesArray.Count;
					if (count == validationRules.result)
					{
						return CultureResources.GetString(validationRules.text);
					}
					break;
				case CompSign.Greater:
					count = singleValuesArray.Count;
					if (count > validationRules.result)
					{
						return CultureResources.GetString(validationRules.text);
					}
					break;
				case CompSign.Less:
					count = singleValuesArray.Count;
					if (count < validationRules.result)
					{
						return CultureResources.GetString(validationRules.text);
					}
					break;
				case CompSign.EqualValue:
				{
					// EqualValue compares the first returned value with the result as text,
					// ignoring case; an empty result set never fires.
					if (singleValuesArray.Count == 0)
					{
						break;
					}
					string firstValue = singleValuesArray[0].ToString();
					if (firstValue.Equals(validationRules.result.ToString(), StringComparison.InvariantCultureIgnoreCase))
					{
						return CultureResources.GetString(validationRules.text);
					}
					break;
				}
				}
			}
			return null;
		}

		private Dictionary<string, DeviceLocation> GetPanelDeviceLocations(TTreeDeviceData node, int panelId, bool getAll, TTreeDeviceData cards, TTreeDeviceData fobs)
		{
			Dictionary<string, DeviceLocation> dictionary = new Dictionary<string, DeviceLocation>();
			DeviceLocation[] locationDefinitions = null;
			// Three node types are supported, each with its own set of location definitions; any
			// other type returns null.
			if (node.DevType.Equals(StringTable.ni(-593016955), StringComparison.InvariantCultureIgnoreCase))
			{
				locationDefinitions = _locationParser.Get(StringTable.ni(-593023199));
			}
			else if (node.DevType.Equals(StringTable.ni(-593016863), StringComparison.InvariantCultureIgnoreCase))
			{
				locationDefinitions = _locationParser.Get(StringTable.ni(-593019678));
			}
			else
			{
				if (!node.DevType.Equals(StringTable.ni(-593017693), StringComparison.InvariantCultureIgnoreCase))
				{
					return null;
				}
				locationDefinitions = _locationParser.Get(StringTable.ni(-593017712));
			}
			// rowFound carries over between loop passes and is cleared only after an entry is
			// added.
			bool rowFound = false;
			for (int i = 0; i < locationDefinitions.Length; i++)
			{
				switch (locationDefinitions[i].Location)
				{
				case ELocation.OnBoard:
				{
					DeviceLocation location = new DeviceLocation(ELocation.OnBoard, 0, locationDefinitions[i].ItemsCount, locationDefinitions[i].StartGlobalNo, 0);
					dictionary.Add(CultureResources.GetString(StringTable.ni(-593017718)), location);
					break;
				}
				case ELocation.Expander:
				{
					DeviceLocation location = new DeviceLocation(ELocation.Expander, 0, locationDefinitions[i].ItemsCount, locationDefinitions[i].StartGlobalNo, 0);
					dictionary.Add(CultureResources.GetString(StringTable.ni(-593017605)), location);
					break;
				}
				case ELocation.Dgp:
				{
					StringBuilder stringBuilder3 = new StringBuilder();
					stringBuilder3.Append(cards.PanelField);
					stringBuilder3.Append(StringTable.ni(-593032662));
					stringBuilder3.Append(panelId.ToString());
					string sqlCommand3 = SqlCommandBuilder.BuildSelectSQLCommand(cards.TableName, cards.IndexField + StringTable.ni(-593032563) + cards.DescrField, stringBuilder3.ToString(), cards.IndexField);
					// For this node type the query selects an extra column, and only card rows
					// whose third column equals 3 count as found.
					if (node.DevType.Equals(StringTable.ni(-593017693), StringComparison.InvariantCultureIgnoreCase))
					{
						string sqlCommand5 = string.Format(StringTable.ni(-593017620), cards.IndexField, cards.DescrField, StringTable.ni(-593017648));
						sqlCommand3 = SqlCommandBuilder.BuildSelectSQLCommand(cards.TableName, sqlCommand5, stringBuilder3.ToString(), cards.IndexField);
					}
					List<object[]> cardRows = DBMgr.GetArray(_dbCommand, sqlCommand3);
					// Devices are numbered from 1 up to DeviceNo; each is matched by index to a
					// card row to get its description, which stays empty when no row matches.
					for (int j = 1; j <= locationDefinitions[i].DeviceNo; j++)
					{
						string cardDescription = string.Empty;
						foreach (object[] cardRow in cardRows)
						{
							int cardIndex = Convert.ToInt32(cardRow[0], CultureInfo.InvariantCulture);
							if (j == cardIndex)
							{
								if (cardRow.Length == 3)
								{
									// A three-column row with any other value is skipped, so the
									// search continues with the next row that has the same index.
									if (Convert.ToInt32(cardRow[2]) != 3)
									{
										continue;
									}
									rowFound = true;
									cardDescription = cardRow[1].ToString();
									break;
								}
								rowFound = true;
								cardDescription = cardRow[1].ToString();
								break;
							}
						}
						// With getAll every device slot is listed, even without a matching row;
						// otherwise only slots with a row are listed.
						if (rowFound || getAll)
						{
							int missingItems = 0;
							// Device 15 of this node type has one item fewer than the others.
							if (node.DevType.Equals(StringTable.ni(-593016863), StringComparison.InvariantCultureIgnoreCase) && j == 15)
							{
								missingItems = 1;
							}
							// Numbering starts at StartGlobalNo and advances by ItemsCount per
							// device; device 3 with ItemsCount 8 and StartGlobalNo 17 starts at 2
							// * 8 + 17 = 33.
							DeviceLocation location = new DeviceLocation(ELocation.Dgp, j, locationDefinitions[i].ItemsCount - missingItems, (j - 1) * locationDefinitions[i].ItemsCount + locationDefinitions[i].StartGlobalNo, locationDefinitions[i].SecondGlobalNo);
							string key = string.Format(CultureResources.GetString(StringTable.ni(-593018597)), j, cardDescription);
							dictionary.Add(key, location);
							rowFound = false;
						}
					}
					break;
				}
				case ELocation.Ras:
				{
					StringBuilder stringBuilder = new StringBuilder();
					stringBuilder.Append(fobs.PanelField);
					stringBuilder.Append(StringTable.ni(-593032662));
					stringBuilder.Append(panelId.ToString());
					// Fob rows are read the same way as card rows but have no extra column and no
					// status filter.
					string sqlCommand = SqlCommandBuilder.BuildSelectSQLCommand(fobs.TableName, fobs.IndexField + StringTable.ni(-593032563) + fobs.DescrField, stringBuilder.ToString(), fobs.IndexField);
					List<object[]> fobRows = DBMgr.GetArray(_dbCommand, sqlCommand);
					for (int k = 1; k <= locationDefinitions[i].DeviceNo; k++)
					{
						string fobDescription = string.Empty;
						foreach (object[] fobRow in fobRows)
						{
							int fobIndex = Convert.ToInt32(fobRow[0], CultureInfo.InvariantCulture);
							if (k == fobIndex)
							{
								rowFound = true;
								fobDescription = fobRow[1].ToString();
								break;
							}
						}
						if (rowFound || getAll)
						{
							// Fob locations are numbered the same way: fob 2 with StartGlobalNo
							// 100 and ItemsCount 4 starts at 104; no second number is set.
							DeviceLocation location = new DeviceLocation(ELocation.Ras, k, locationDefinitions[i].ItemsCount, locationDefinitions[i].StartGlobalNo + (k - 1) * locationDefinitions[i].ItemsCount, 0);
							// The key includes the fob number and description, and Add throws if
							// two fobs produce the same key.
							string key = string.Format(CultureResources.GetString(StringTable.ni(-593017649)), k, fobDescription);
							dictionary.Add(key, location);
							rowFound = false;
						}
					}
					break;
				}
				}
			}
			return dictionary;
		}
	}
}
