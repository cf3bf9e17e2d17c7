/*
 * Builds the schedule-editor data for one panel: the fixed limits, the filter and special-day name
 * lists, and a map of the actions a schedule can run. It also deletes special-day rows and inserts
 * or renames them. The constructor loads the panel's device list, function modes and door data
 * once and keeps them, and every action that BuildActionMap creates reads them. Each action starts
 * from one core builder, and wrapper methods then change its view type or its parameter lists.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Components.Api.Models;
using BraleNix.Utilities;
using BraleNix.ConfigurationControl;
using BraleNix.ConfigurationControl.Functions;
using UdPluginApi.Utilities;
using BraleNix.ConfigurationControl.ExternalCalendar;
using BraleNix.Config;
using ZalvaRel.Configuration;
using ZalvaRel.Extensions;
using BraleNix.ConfigurationControl.DoorGroupsSchedules.Entities;
using System.Linq;

/// <summary>
/// Bound to one panel id and one connection; every query and write it issues is filtered by
/// _panelId.
/// </summary>
internal sealed class ScheduleInfoBuilder
{
    #region Private Fields

    private readonly IUdFailureLog _udFailureLog;
    private readonly int _panelId;
    private readonly TypeMaker _types;
    private readonly IDbConnection _dbConnection;

    /// <summary>
    /// Holds the panel's device groups; it is read once and shared by FunctionModes and by
    /// ItemDataLookup.GetFunctionGroup, which fills each action's Param1.
    /// </summary>
    private readonly Dictionary<string, List<ItemData>> _deviceList;

    private FunctionModes _functionModes;
    private DoorDataSource _doorData;

    #endregion Private Fields

    #region Public Constructors

    public ScheduleInfoBuilder(IUdFailureLog udFailureLog, int panelId, TypeMaker types, IDbConnection dbConnection)
    {
        _udFailureLog = udFailureLog;
        _panelId = panelId;
        _types = types;
        _dbConnection = dbConnection;
        // The device list must be prepared before FunctionModes is built, because FunctionModes
        // receives it. One command serves all three loads and is disposed when the block ends.
        using (var cmd = dbConnection.CreateCommand())
        {
            _deviceList = FunctionDataUtility.PrepareDeviceList(panelId, cmd, types);
            SetFunctionModes(new FunctionModes(types, _deviceList, null, null, true));
            SetDoorData(new DoorDataSource(udFailureLog, cmd, panelId));
        }
    }

    #endregion Public Constructors

    #region Public Fields

    /// <summary>
    /// These caps are copied into every ScheduleInfo returned by CreateScheduleInfo.
    /// </summary>
    public static readonly int MaxTimeFrames = 4;
    public static readonly int MaxSpecialDays = 8;
    public static readonly int MaxActions = 20;
    public static readonly int MaxSchedules = 24;

    #endregion Public Fields

    #region Public Methods

    public FunctionModes GetFunctionModes2()
    {
        return _functionModes;
    }

    private void SetFunctionModes(FunctionModes functionModes)
    {
        _functionModes = functionModes;
    }

    public DoorDataSource GetDoorData()
    {
        return _doorData;
    }

    private void SetDoorData(DoorDataSource doorData)
    {
        _doorData = doorData;
    }

    /// <summary>
    /// Filters and SpecialDays each open their own command, so every call queries the database
    /// again.
    /// </summary>
    public ScheduleInfo CreateScheduleInfo()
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
    /// The result is keyed by each action's mapped Id, so two types mapping to the same value would
    /// make ToDictionary throw ArgumentException. The first seven expander types, plus
    /// ActIntModuleRelayArmStatus and ActDoorGroupArmStatus, get the timer-relay view. The other
    /// relay types keep the plain Action view.
    /// </summary>
    public Dictionary<int, ActionInfo> BuildActionMap()
    {
        var actions = new List<ActionInfo>();
        using (var cmd = _dbConnection.CreateCommand())
        {
            actions.Add(GetActionExpanderModuleGroupElementRelaySingle(FunctionType.ActExpModuleRelayActionTimer));
            actions.Add(GetActionExpanderModuleGroupElementRelaySingle(FunctionType.ActExpModuleRelayActivation));
            actions.Add(GetActionExpanderModuleGroupElementRelaySingle(FunctionType.ActExpModuleRelayPowerOff));
            actions.Add(GetActionExpanderModuleGroupElementRelaySingle(FunctionType.ActExpModuleRelaySyncClockwise));
            actions.Add(GetActionExpanderModuleGroupElementRelaySingle(FunctionType.ActExpModuleRelaySyncAnticlockwise));
            actions.Add(GetActionExpanderModuleGroupElementRelaySingle(FunctionType.ActExpModuleRelaySyncUltima));
            actions.Add(GetActionExpanderModuleGroupElementRelaySingle(FunctionType.ActExpModuleRelaySyncPenultima));

            actions.Add(GetActionExpanderModuleRelayArmingStatus(FunctionType.ActIntModuleRelayActionTimer));
            actions.Add(GetActionExpanderModuleRelayArmingStatus(FunctionType.ActIntModuleRelayPowerOff));
            actions.Add(GetActionExpanderModuleGroupElementRelaySingle(FunctionType.ActIntModuleRelayArmStatus));
            actions.Add(GetActionExpanderModuleGroupElementRelaySingle(FunctionType.ActDoorGroupArmStatus));

            actions.Add(GetActionExpanderModuleRelayArmingStatus(FunctionType.ActDoorGroupRelayActionTimer));
            actions.Add(GetActionExpanderModuleRelayArmingStatus(FunctionType.ActDoorGroupRelayPowerOff));
            actions.Add(GetActionExpanderModuleRelayArmingStatus(FunctionType.ActDoorGroupRelayArmStatus));

            actions.Add(GetActionCamera(cmd, _panelId));
        }

        return actions.ToDictionary(x => x.Id);
    }

    /// <summary>
    /// Core builder used by every other action method. Id and ActionTypeId are mapped values, and
    /// Description is the enum name found for the int value of type. IsDefault is true when this
    /// type is the default action of its device. If a lookup returns null, the matching Param and
    /// its max are left unset.
    /// </summary>
    private ActionInfo GetActionExpanderModuleRelayArmingStatus(FunctionType type)
    {
        var action = new ActionInfo();
        action.Id = (int)FunctionTypeMapper.ToValue(type);
        action.Description = Enum.GetName(_types.GetDefType(nameof(ActionParameterLocalizationType)), (int)type);
        action.ActionViewType = (int)ScheduleActionViewType.Action;
        var actionTypeId = DeviceMapper.GetATSDevice(type);
        action.ActionTypeId = (int)FunctionTypeMapper.ToValue(actionTypeId);
        action.ActionTypeDescription = DeviceCatalog.GetDeviceName(actionTypeId);
        action.IsDefault = DeviceMapper.GetDefaultAction(actionTypeId) == type;

        var param1 = ItemDataLookup.GetFunctionGroup(_deviceList, type, true);
        if (param1 != null) {
            action.Param1 = param1.ToDictionary(x=> x.Id, x => x.DisplayText);
            // Example: with 5 relays listed, the max is 5 when the type allows multiple selection
            // and 1 otherwise.
            action.SelectedParam1Max = ItemDataLookup.IsMultiple(type) ? action.Param1.Count : 1;
        }

        var param2 = GetFunctionModes2().GetFunctionModes(type);
        if (param2 != null) {
            // A mode value that is not a string becomes null here because of the as cast.
            action.Param2 = param2.ToDictionary(x => x.Key, x => x.Value as string);
            // At most one mode can be chosen, and none when the list is empty.
            action.SelectedParam2Max = param2.Count > 0 ? 1 : 0;
        }

        // ExpanderModuleRelaySync
        if (DeviceMapper.IsSync(type))
        {
            // The swap must run before the removal, because IntervalStart is a mode key and the
            // modes only sit in Param1 after the swap. Example: Param1 = relays, Param2 = modes
            // before the call; afterwards Param1 = modes without IntervalStart, and Param2 =
            // relays.
            SyncActionParameterList(action);
            SyncActionSingleParamOnly(action);
        }

        action.FunctionGroupId = (int)FunctionKindMap.FindKind(type).Value;
        return action;
    }

    /// <summary>
    /// Same as the core builder, except the view type is overridden afterwards.
    /// </summary>
    private ActionInfo GetActionExpanderModuleGroupElementRelaySingle(FunctionType type)
    {
        var a = GetActionExpanderModuleRelayArmingStatus(type);
        a.ActionViewType = (int)ScheduleActionViewType.ActionTimerRelay;
        return a;
    }

    private ActionInfo GetActionCamera(IDbCommand cmd, int panelId)
    {
        // The core builder runs first for Id, description and type fields. Its Param1 and Param2
        // are then replaced by door groups and doors keyed by IdIndex, and every entry may be
        // selected.
        var a = GetActionExpanderModuleRelayArmingStatus(FunctionType.ActCameraTakePicture);
        a.ActionViewType = (int)ScheduleActionViewType.Camera;
        a.Param1 = GetDoorData().GetDoorGroups().ToDictionary(x => x.IdIndex, x => x.Name);
        a.SelectedParam1Max = a.Param1.Count;
        a.Param2 = GetDoorData().GetDoors().ToDictionary(x => x.IdIndex, x => x.Name);
        a.SelectedParam2Max = a.Param2.Count;
        return a;
    }

    /// <summary>
    /// Returns filter names by IdIndex for this panel. A duplicate IdIndex makes Add throw, and the
    /// exception reaches CreateScheduleInfo.
    /// </summary>
    private Dictionary<int, string> GetFilters()
    {
        var result = new Dictionary<int, string>();
        using (var cmd = _dbConnection.CreateCommand())
        {
            cmd.CommandText = string.Format(Strings.GetFilters);
            cmd.AddParameter("@IdPanel", DbType.Int32).Value = _panelId;
            var filters = DBMgr.GetList<Filter>(_udFailureLog, cmd);
            foreach (var filter in filters)
            {
                result.Add(filter.IdIndex, filter.Name);
            }
        }
        return result;
    }

    /// <summary>
    /// Same pattern as GetFilters, over the panel's special-day rows.
    /// </summary>
    private Dictionary<int, string> GetSpecialDays()
    {
        var result = new Dictionary<int, string>();
        using (var cmd = _dbConnection.CreateCommand())
        {
            cmd.CommandText = string.Format(Strings.GetSpecialDays);
            cmd.AddParameter("@IdPanel", DbType.Int32).Value = _panelId;
            var rows = DBMgr.GetList<ScheSpecialDay>(_udFailureLog, cmd);
            foreach (var row in rows)
            {
                result.Add(row.IdIndex, row.Name);
            }
        }
        return result;
    }

    /// <summary>
    /// Swaps both lists together with their selection maxima, so each max stays with its own list.
    /// </summary>
    private void SyncActionParameterList(ActionInfo action)
    {
        var intervalParameter = action.Param1;
        var intervalMax = action.SelectedParam1Max;

        action.Param1 = action.Param2;
        action.SelectedParam1Max = action.SelectedParam2Max;
        action.Param2 = intervalParameter;
        action.SelectedParam2Max = intervalMax;
    }
    /// <summary>
    /// Remove does nothing if the key is absent. SelectedParam1Max is not recalculated afterwards.
    /// </summary>
    private void SyncActionSingleParamOnly(ActionInfo action)
    {
        action.Param1.Remove((int)ActExpModuleRelayIntervalParams.IntervalStart);
    }

    #endregion Public Methods
    /// <summary>
    /// Any exception is swallowed and reported only as false. It returns true even when no row
    /// matched, since the affected-row count is ignored.
    /// </summary>
    public bool DeleteSpecialDay(int index)
    {
        using (var cmd = _dbConnection.CreateCommand())
        {
            try
            {
                cmd.CommandText = Strings.RemoveSpecialDay;
                cmd.AddParameter("@IdIndex", DbType.Int32).Value = index;
                cmd.AddParameter("@IdPanel", DbType.Int32).Value = _panelId;
                cmd.ExecuteNonQuery();
                return true;
            }
            catch { return false; }
        }
    }
    /// <summary>
    /// Upsert keyed by panel and index. The same command runs the lookup and then the insert or the
    /// update. A null name becomes an empty string only on the update path; the insert stores name
    /// as given. Any failure returns false without detail.
    /// </summary>
    public bool SaveSpecialDay(string name, int index)
    {
        using (var cmd = _dbConnection.CreateCommand())
        {
            try
            {
                var s = DBMgr.GetSingle<ScheSpecialDay>(_udFailureLog, cmd,
                        string.Format("select * from ScheSpecialDay where IdPanel = {0} and IdIndex = {1}", _panelId, index));

                if (s == null)
                {
                    var item = new ScheSpecialDay
                    {
                        IdIndex = index,
                        IdPanel = _panelId,
                        Name = name
                    };
                    DBMgr.InsertSingle(cmd, item);
                }
                else
                {
                    cmd.AddParameter("@Name", DbType.String).Value = name ?? string.Empty;
                    DBMgr.ModifyData(cmd, string.Format("update ScheSpecialDay set Name = @Name where IdPanel = {0} and IdIndex = {1}", _panelId, index));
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
