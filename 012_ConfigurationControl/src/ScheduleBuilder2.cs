/*
 * Builds the data a schedule editor needs for one panel: fixed limits, the panel's filters and
 * special days, and one action entry per supported function; it also saves and deletes special
 * days. The constructor loads the panel's device list once and builds the function modes and door
 * repository from it. Each later call creates its own command on the same connection and disposes
 * it when done.
 */
using EvteTix.ConfigurationControl.ExternalCalendar;
using EvteTix.Utilities;
using Components.Api.Models;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using UdPluginApi.Utilities;
using ZalvaRel.Configuration;
using ZalvaRel.Extensions;

internal sealed class ScheduleBuilder2
{
	/// <summary>
	/// These limits reach callers only through BuildScheduleInfo; nothing in this class checks
	/// values against them.
	/// </summary>
	public static readonly int MaxTimeFrames = 4;

	public static readonly int MaxSpecialDays = 8;

	public static readonly int MaxActions = 20;

	public static readonly int MaxSchedules = 24;

	private readonly IUdFailureLog failureLog;

	private readonly int panelId;

	private readonly TypeMaker typeMaker;

	private readonly IDbConnection connection;

	/// <summary>
	/// Device items for the panel, loaded once in the constructor; CreateActionInfo reads each
	/// function's Param1 choices from here.
	/// </summary>
	private readonly Dictionary<string, List<ItemData>> deviceList;

	private EvteTix.ConfigurationControl.Functions.FunctionModes functionModes;

	private DoorRepository doorRepository;

	public ScheduleBuilder2(IUdFailureLog failureLog, int panelId, TypeMaker typeMaker, IDbConnection connection)
	{
		this.failureLog = failureLog;
		this.panelId = panelId;
		this.typeMaker = typeMaker;
		this.connection = connection;
		// One command serves all three loads. The device list must be built first because
		// FunctionModes takes it as input.
		using (IDbCommand command = connection.CreateCommand())
		{
			deviceList = FunctionDataUtility.PrepareDeviceList(panelId, command, typeMaker);
			SetFunctionModes(new EvteTix.ConfigurationControl.Functions.FunctionModes(typeMaker, deviceList, null, null, true));
			SetDoorRepository(new DoorRepository(failureLog, command, panelId));
		}
	}

	public EvteTix.ConfigurationControl.Functions.FunctionModes GetFunctionModes2()
	{
		return functionModes;
	}

	private void SetFunctionModes(EvteTix.ConfigurationControl.Functions.FunctionModes modes)
	{
		functionModes = modes;
	}

	public DoorRepository GetDoorCatalog()
	{
		return doorRepository;
	}

	private void SetDoorRepository(DoorRepository repository)
	{
		doorRepository = repository;
	}

	/// <summary>
	/// Filters and special days are queried again on every call, so the result shows the database
	/// as it is at call time.
	/// </summary>
	public ScheduleInfo BuildScheduleInfo()
	{
		return new ScheduleInfo
		{
			TimeFrameMax = MaxTimeFrames,
			SpecialDaysMax = MaxSpecialDays,
			ActionMax = MaxActions,
			ScheduleMax = MaxSchedules,
			Filters = GetFilters(),
			SpecialDays = GetSpecialDays()
		};
	}

	/// <summary>
	/// The Add order fixes only the order of items in the list. ToDictionary keys them by action Id
	/// and throws ArgumentException if two functions map to the same Id. The door entry is built
	/// from the door repository, not from the device list.
	/// </summary>
	public Dictionary<int, ActionInfo> BuildActionInfos()
	{
		List<ActionInfo> actionInfos = new List<ActionInfo>();
		using (IDbCommand command = connection.CreateCommand())
		{
			actionInfos.Add(CreateListActionInfo(FunctionType.Function1));
			actionInfos.Add(CreateListActionInfo(FunctionType.Function2));
			actionInfos.Add(CreateListActionInfo(FunctionType.Function4));
			actionInfos.Add(CreateListActionInfo(FunctionType.Function13));
			actionInfos.Add(CreateListActionInfo(FunctionType.Function14));
			actionInfos.Add(CreateListActionInfo(FunctionType.Function29));
			actionInfos.Add(CreateListActionInfo(FunctionType.Function30));
			actionInfos.Add(CreateActionInfo(FunctionType.Function5));
			actionInfos.Add(CreateActionInfo(FunctionType.Function31));
			actionInfos.Add(CreateListActionInfo(FunctionType.Function6));
			actionInfos.Add(CreateListActionInfo(FunctionType.Function3));
			actionInfos.Add(CreateActionInfo(FunctionType.Function34));
			actionInfos.Add(CreateActionInfo(FunctionType.Function35));
			actionInfos.Add(CreateActionInfo(FunctionType.Function36));
			actionInfos.Add(CreateDoorActionInfo(command, panelId));
		}
		return actionInfos.ToDictionary((ActionInfo item) => item.Id);
	}

	/// <summary>
	/// Builds the base entry with view type 0. Param1 maps device item values to names, Param2 maps
	/// mode keys to text, and each selection cap comes from the size of its list.
	/// </summary>
	private ActionInfo CreateActionInfo(FunctionType functionType)
	{
		ActionInfo actionInfo = new ActionInfo();
		actionInfo.Id = (int)ActionIdConverter.ToActionId(functionType);
		actionInfo.Description = Enum.GetName(typeMaker.GetDefType(StringLookup.Lookup(653582046)), (int)functionType);
		actionInfo.ActionViewType = 0;
		ATSDevices? device = DeviceFunctionMap.GetDevice(functionType);
		actionInfo.ActionTypeId = (int)ActionIdConverter.ToActionId(device);
		actionInfo.ActionTypeDescription = DeviceNames.GetDeviceName(device);
		FunctionType? deviceFunction = DeviceFunctionMap.GetFunctionForDevice(device);
		// The entry is the default when this function is the one its device maps back to.
		actionInfo.IsDefault = deviceFunction == functionType;
		List<ItemData> e;
		if ((e = FunctionAreaMapper.GetItemsForFunction(deviceList, functionType, true)) != null)
		{
			actionInfo.Param1 = e.ToDictionary((ItemData item) => item.ItemValue, (ItemData item) => item.ItemName);
			// Supported functions allow every item to be selected, others only one; with three
			// items the cap is 3 or 1.
			actionInfo.SelectedParam1Max = (FunctionAreaMapper.IsSupported(functionType) ? actionInfo.Param1.Count : 1);
		}
		Dictionary<int, object> modes;
		if ((modes = GetFunctionModes2().GetFunctionModes(functionType)) != null)
		{
			actionInfo.Param2 = modes.ToDictionary((KeyValuePair<int, object> item) => item.Key, (KeyValuePair<int, object> item) => item.Value.ToString());
			// At most one mode can be chosen, and none when the mode table is empty.
			actionInfo.SelectedParam2Max = ((modes.Count > 0) ? 1 : 0);
		}
		// For secondary device functions the modes become Param1 and the device items become
		// Param2, then key 1 is removed from the modes. Example: three supported items and modes
		// {1,2} give Param1 {2} with cap 1 and Param2 the three items with cap 3.
		if (DeviceFunctionMap.IsSecondaryDevice(functionType))
		{
			SwapParams(actionInfo);
			RemoveFirstParam1Option(actionInfo);
		}
		actionInfo.FunctionGroupId = (int)FunctionGroupMap.TryGetGroup(functionType).Value;
		return actionInfo;
	}

	/// <summary>
	/// Same entry as CreateActionInfo, but shown with view type 1.
	/// </summary>
	private ActionInfo CreateListActionInfo(FunctionType functionType)
	{
		ActionInfo actionInfo = CreateActionInfo(functionType);
		actionInfo.ActionViewType = 1;
		return actionInfo;
	}

	/// <summary>
	/// Takes the id, names and group from the Function33 entry, then replaces both lists: door
	/// groups go in Param1 and single doors in Param2, each keyed by IdIndex. The caps equal the
	/// counts, so every item can be selected. A repeated IdIndex makes ToDictionary throw.
	/// </summary>
	private ActionInfo CreateDoorActionInfo(IDbCommand command, int panel)
	{
		ActionInfo actionInfo = CreateActionInfo(FunctionType.Function33);
		actionInfo.ActionViewType = 2;
		actionInfo.Param1 = GetDoorCatalog().GetDoorGroups().ToDictionary((e) => e.IdIndex, (e) => e.Name);
		actionInfo.SelectedParam1Max = actionInfo.Param1.Count;
		actionInfo.Param2 = GetDoorCatalog().GetDoors().ToDictionary((e) => e.IdIndex, (e) => e.Name);
		actionInfo.SelectedParam2Max = actionInfo.Param2.Count;
		return actionInfo;
	}

	/// <summary>
	/// Maps each filter's IdIndex to its name for this panel, with panelId bound as a parameter. A
	/// repeated IdIndex makes Add throw.
	/// </summary>
	private Dictionary<int, string> GetFilters()
	{
		using (IDbCommand command = connection.CreateCommand())
		{
			Dictionary<int, string> dictionary = new Dictionary<int, string>();
			command.CommandText = string.Format(StringLookup.Lookup(653581606));
			command.AddParameter(StringLookup.Lookup(653569248), System.Data.DbType.Int32).Value = panelId;
			foreach (Filter item in DBMgr.GetList<Filter>(failureLog, command))
			{
				dictionary.Add(item.IdIndex, item.Name);
			}
			return dictionary;
		}
	}

	/// <summary>
	/// Same pattern as GetFilters, applied to special-day rows.
	/// </summary>
	private Dictionary<int, string> GetSpecialDays()
	{
		using (IDbCommand command = connection.CreateCommand())
		{
			Dictionary<int, string> dictionary = new Dictionary<int, string>();
			command.CommandText = string.Format(StringLookup.Lookup(653581635));
			command.AddParameter(StringLookup.Lookup(653569248), System.Data.DbType.Int32).Value = panelId;
			foreach (ScheSpecialDay item in DBMgr.GetList<ScheSpecialDay>(failureLog, command))
			{
				dictionary.Add(item.IdIndex, item.Name);
			}
			return dictionary;
		}
	}

	/// <summary>
	/// Swaps both lists together with their caps, so each cap stays with the list it was computed
	/// for.
	/// </summary>
	private void SwapParams(ActionInfo actionInfo)
	{
		Dictionary<int, string> param = actionInfo.Param1;
		int selectedParam1Max = actionInfo.SelectedParam1Max;
		actionInfo.Param1 = actionInfo.Param2;
		actionInfo.SelectedParam1Max = actionInfo.SelectedParam2Max;
		actionInfo.Param2 = param;
		actionInfo.SelectedParam2Max = selectedParam1Max;
	}

	private void RemoveFirstParam1Option(ActionInfo actionInfo)
	{
		actionInfo.Param1.Remove(1);
	}

	/// <summary>
	/// Returns true whenever the statement runs, even if no row matched. Any exception is caught
	/// and reported as false.
	/// </summary>
	public bool DeleteSpecialDay(int index)
	{
		using (IDbCommand command = connection.CreateCommand())
		{
			try
			{
				command.CommandText = StringLookup.Lookup(653581790);
				command.AddParameter(StringLookup.Lookup(653567550), System.Data.DbType.Int32).Value = index;
				command.AddParameter(StringLookup.Lookup(653569248), System.Data.DbType.Int32).Value = panelId;
				command.ExecuteNonQuery();
				return true;
			}
			catch
			{
				return false;
			}
		}
	}

	/// <summary>
	/// Works as an upsert keyed by panel and index: it inserts a new special day when the lookup
	/// finds none and renames the existing one otherwise. A failure in the lookup, insert or update
	/// returns false.
	/// </summary>
	public bool SaveSpecialDay(string name, int index)
	{
		using (IDbCommand command = connection.CreateCommand())
		{
			try
			{
				if (DBMgr.GetSingle<ScheSpecialDay>(failureLog, command, string.Format(StringLookup.Lookup(653579018), panelId, index)) == null)
				{
					ScheSpecialDay e = new ScheSpecialDay
					{
						IdIndex = index,
						IdPanel = panelId,
						Name = name
					};
					DBMgr.InsertSingle(command, e);
				}
				else
				{
					// The update text is built by string formatting. Single quotes in the name are
					// doubled first, and a null name stays null.
					DBMgr.ModifyData(command, string.Format(StringLookup.Lookup(653579103), name?.Replace("'", "''"), panelId, index));
				}
				return true;
			}
			catch (Exception)
			{
				return false;
			}
		}
	}
}
