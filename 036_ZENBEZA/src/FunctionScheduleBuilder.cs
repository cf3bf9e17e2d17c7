/*
 * Builds the scheduling metadata for one panel: fixed limits, filters and special days read from
 * the database, and the catalogue of schedulable actions with their parameter choices. The
 * constructor loads the panel's device item lists and wraps them in FunctionModes and a
 * DoorGroupLoader. BuildActionInfo draws its first parameter list from those items and its second
 * from the function modes, and the door group action replaces both with door groups and doors.
 * Each later database read opens its own command on the shared connection and disposes it
 * afterwards. Special days for the same panel can also be saved and deleted by index.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Windows.Forms;
using ZENBEZA.ConfigurationControl;
using ZENBEZA.ConfigurationControl.DoorGroupsSchedules.Entities;
using ZENBEZA.ConfigurationControl.ExternalCalendar;
using ZENBEZA.ConfigurationControl.Functions;
using ZENBEZA.Utilities;
using UdPluginApi.Utilities;
using ZalvaRel.Configuration;
using ZalvaRel.Extensions;
using Components.Api.Models;

internal sealed class FunctionScheduleBuilder
{
    private readonly IUdFailureLog mLog;
    private readonly int mPanelId;
    private readonly TypeMaker mTypeMaker;
    private readonly IDbConnection mConnection;
    /// <summary>
    /// Device item lists built once in the constructor and shared by FunctionModes and by every
    /// BuildActionInfo call.
    /// </summary>
    private readonly Dictionary<string, List<ItemData>> mDict;

    /// <summary>
    /// Set only in the constructor through the private setter and read through GetFunctionModes2.
    /// </summary>
    private FunctionModes mFunctions;
    private DoorGroupLoader mDoorProvider;

    /// <summary>
    /// All setup runs through one command that is disposed when the constructor returns. The panel
    /// id given here scopes every later query.
    /// </summary>
    internal FunctionScheduleBuilder(IUdFailureLog dlog, int panelId, TypeMaker ptype, IDbConnection dconn)
    {
        this.mLog = dlog;
        this.mPanelId = panelId;
        this.mTypeMaker = ptype;
        this.mConnection = dconn;
        using (var dcmd = dconn.CreateCommand())
        {
            this.mDict = FunctionDataUtility.PrepareDeviceList(panelId, dcmd, ptype);
            this.SetFunctionModes(new FunctionModes(ptype, this.mDict, null, null, true));
            this.SetDoorProvider(new DoorGroupLoader(dlog, dcmd, panelId));
        }
    }

    /// <summary>
    /// Returns the FunctionModes built in the constructor; BuildActionInfo reads its mode lists
    /// through this.
    /// </summary>
    internal FunctionModes GetFunctionModes2()
    {
        return this.mFunctions;
    }

    private void SetFunctionModes(FunctionModes value)
    {
        this.mFunctions = value;
    }

    /// <summary>
    /// Door group source built in the constructor; BuildDoorGroupActionInfo reads door groups and
    /// doors from it.
    /// </summary>
    internal DoorGroupLoader GetDoorProvider()
    {
        return this.mDoorProvider;
    }

    private void SetDoorProvider(DoorGroupLoader value)
    {
        this.mDoorProvider = value;
    }

    /// <summary>
    /// The limits are constants, while filters and special days are queried again on every call.
    /// </summary>
    internal ScheduleInfo BuildScheduleInfo()
    {
        return new ScheduleInfo
        {
            TimeFrameMax = 4,
            SpecialDaysMax = 8,
            ActionMax = 20,
            ScheduleMax = 24,
            Filters = this.GetFiltersList(),
            SpecialDays = this.GetSpecialDaysList()
        };
    }

    /// <summary>
    /// Builds the fixed set of actions and keys them by Id. Ids come from CalendarEnumMapper, so
    /// two function types mapping to the same calendar id would make ToDictionary throw.
    /// </summary>
    internal Dictionary<int, ActionInfo> BuildActions()
    {
        List<ActionInfo> actionsList = new List<ActionInfo>();
        using (var dcmd = this.mConnection.CreateCommand())
        {
            // ActionViewType tells the kinds apart: BuildActionInfo gives 0, BuildSetDoorAction 1
            // and the door group action 2.
            actionsList.AddRange(new[]
            {
                BuildSetDoorAction(FunctionType.PiControl),
                BuildSetDoorAction(FunctionType.PiDoor),
                BuildSetDoorAction(FunctionType.PiRelay),
                BuildSetDoorAction(FunctionType.PanelRelay),
                BuildSetDoorAction(FunctionType.PanelDoor),
                BuildSetDoorAction(FunctionType.PiMonitorBypass),
                BuildSetDoorAction(FunctionType.PiMonitorBPS),
                BuildActionInfo(FunctionType.PortBypass),
                BuildActionInfo(FunctionType.PortBPS),
                BuildSetDoorAction(FunctionType.SiteControl),
                BuildSetDoorAction(FunctionType.StationControl),
                BuildActionInfo(FunctionType.OMM),
                BuildActionInfo(FunctionType.IO_Link),
                BuildActionInfo(FunctionType.OptirexFan),
                BuildDoorGroupActionInfo(dcmd, this.mPanelId)
            });
        }

        return actionsList.ToDictionary(ai => ai.Id);
    }

    private ActionInfo BuildSetArmedAction()
    {
        return new ActionInfo
        {
            Id = (int)FunctionType.SetArmed,
            Description = Strings.Function_SetArmed,
            ActionTypeId = (int)ZENBEZADevices.System,
            ActionTypeDescription = Strings.Devices_System,
            IsDefault = true,
            Param1 = new Dictionary<int, string>
            {
                {
                    1,
                    Strings.Function_Disarm
                },
                {
                    2,
                    Strings.Function_Arm
                }
            },
            SelectedParam1Max = 10,
            Param2 = new Dictionary<int, string>
            {
                {
                    1,
                    Strings.Function_Disarm
                },
                {
                    3,
                    Strings.Function_SetArmed_Private
                }
            },
            SelectedParam2Max = 10,
            FunctionGroupId = (int)FunctionTypeGroup.Relays
        };
    }

    private ActionInfo BuildSetAreaAction()
    {
        return new ActionInfo
        {
            Id = (int)FunctionType.SetArea,
            Description = Strings.Function_SetArea,
            ActionTypeId = (int)ZENBEZADevices.Area,
            ActionTypeDescription = Strings.Devices_System,
            IsDefault = true,
            Param1 = new Dictionary<int, string>
            {
                {
                    1,
                    Strings.Word_Off
                },
                {
                    2,
                    Strings.Word_On
                }
            },
            SelectedParam1Max = 20,
            Param2 = new Dictionary<int, string>
            {
                {
                    1,
                    Strings.Function_SetArm
                },
                {
                    3,
                    Strings.Function_SetDisarm
                }
            },
            SelectedParam2Max = 20,
            FunctionGroupId = (int)FunctionTypeGroup.Relays
        };
    }

    private ActionInfo BuildSetSystemModeAction()
    {
        return new ActionInfo
        {
            Id = (int)FunctionType.SetSystemMode,
            Description = Strings.Function_SetSystemMode,
            ActionTypeId = (int)ZENBEZADevices.Area,
            ActionTypeDescription = Strings.Devices_System,
            IsDefault = true,
            Param1 = new Dictionary<int, string>
            {
                {
                    1,
                    Strings.Word_Off
                },
                {
                    2,
                    Strings.Word_On
                }
            },
            SelectedParam1Max = 1,
            FunctionGroupId = (int)FunctionTypeGroup.Relays
        };
    }

    private ActionInfo BuildSetOutputAction()
    {
        return new ActionInfo
        {
            Id = (int)FunctionType.SetOutput,
            Description = Strings.Function_SetOutput,
            ActionTypeId = (int)ZENBEZADevices.Area,
            ActionTypeDescription = Strings.Devices_System,
            IsDefault = true,
            Param1 = new Dictionary<int, string>
            {
                {
                    1,
                    Strings.Word_Off
                },
                {
                    2,
                    Strings.Word_On
                },
                {
                    3,
                    Strings.Function_Pulse
                }
            },
            SelectedParam1Max = 2,
            Param2 = new Dictionary<int, string>
            {
                {
                    1,
                    Strings.Function_SetArm
                },
                {
                    3,
                    Strings.Function_SetDisarm
                },
                {
                    5,
                    StringTable.GetString2(908884819)
                }
            },
            SelectedParam2Max = 2,
            FunctionGroupId = (int)FunctionTypeGroup.Relays
        };
    }

    private ActionInfo BuildPanelControlAction()
    {
        return new ActionInfo
        {
            Id = (int)FunctionType.PanelControl,
            Description = Strings.Function_PanelControl,
            ActionTypeId = (int)ZENBEZADevices.Panel,
            ActionTypeDescription = StringTable.GetString2(908884849),
            IsDefault = true,
            Param1 = new Dictionary<int, string>
            {
                {
                    1,
                    Strings.Word_Off
                },
                {
                    2,
                    Strings.Word_On
                }
            },
            SelectedParam1Max = 1,
            Param2 = new Dictionary<int, string>
            {
                {
                    1,
                    Strings.Function_SetArm
                },
                {
                    3,
                    Strings.Function_SetDisarm
                }
            },
            SelectedParam2Max = 1,
            FunctionGroupId = (int)FunctionTypeGroup.Relays
        };
    }

    private ActionInfo BuildSetScheduleParamenterAction()
    {
        return new ActionInfo
        {
            Id = (int)FunctionType.SetScheduleParameter,
            Description = Strings.Function_SetSchedule,
            ActionTypeId = (int)ZENBEZADevices.Schedule,
            ActionTypeDescription = StringTable.GetString2(908884752),
            IsDefault = true,
            Param1 = new Dictionary<int, string>
            {
                {
                    1,
                    Strings.Word_Off
                },
                {
                    2,
                    Strings.Word_On
                }
            },
            SelectedParam1Max = 2,
            Param2 = new Dictionary<int, string>
            {
                {
                    1,
                    Strings.Function_SetArm
                },
                {
                    3,
                    Strings.Function_SetDisarm
                }
            },
            SelectedParam2Max = 2,
            FunctionGroupId = (int)FunctionTypeGroup.Relays
        };
    }

    private ActionInfo BuildSetTimerParameterAction()
    {
        return new ActionInfo
        {
            Id = (int)FunctionType.SetTimerParameter,
            Description = Strings.Function_SetTimer,
            ActionTypeId = (int)ZENBEZADevices.Timer,
            ActionTypeDescription = StringTable.GetString2(908884752),
            IsDefault = true,
            Param1 = new Dictionary<int, string>
            {
                {
                    1,
                    Strings.Word_Off
                },
                {
                    2,
                    Strings.Word_On
                }
            },
            SelectedParam1Max = 2,
            Param2 = new Dictionary<int, string>
            {
                {
                    1,
                    Strings.Function_SetArm
                },
                {
                    3,
                    Strings.Function_SetDisarm
                }
            },
            SelectedParam2Max = 2,
            FunctionGroupId = (int)FunctionTypeGroup.Relays
        };
    }

    private ActionInfo BuildSetCounterParameterAction()
    {
        return new ActionInfo
        {
            Id = (int)FunctionType.SetCounterParameter,
            Description = Strings.Function_SetCounter,
            ActionTypeId = (int)ZENBEZADevices.Counter,
            ActionTypeDescription = StringTable.GetString2(908884752),
            IsDefault = true,
            Param1 = new Dictionary<int, string>
            {
                {
                    1,
                    Strings.Word_Off
                },
                {
                    2,
                    Strings.Word_On
                }
            },
            SelectedParam1Max = 2,
            Param2 = new Dictionary<int, string>
            {
                {
                    1,
                    Strings.Function_SetArm
                },
                {
                    3,
                    Strings.Function_SetDisarm
                }
            },
            SelectedParam2Max = 2,
            FunctionGroupId = (int)FunctionTypeGroup.Relays
        };
    }

    /// <summary>
    /// Builds one action for ft. Id is the calendar id for ft, and Description is the member name
    /// for ft's number in the type that mTypeMaker makes. The type fields describe the device ft
    /// acts on. IsDefault is true when ft is the function that its own device maps back to.
    /// </summary>
    private ActionInfo BuildActionInfo(FunctionType ft)
    {
        var action = new ActionInfo
        {
            Id = (int)CalendarEnumMapper.ToCalendarFunctionType(ft),
            Description = Enum.GetName(this.mTypeMaker.GetDefType(ZenbezaCommon.ENUMCPP.SCHEDULE_FUNCTION_TYPES), (int)ft)
        };
        action.ActionViewType = 0;
        var zenbezaDevice = FunctionDeviceMap.GetDevice(ft);
        action.ActionTypeId = (int)CalendarEnumMapper.ToCalendarFunctionObject(zenbezaDevice);
        action.ActionTypeDescription = ZenbezaDeviceNames.GetDeviceName(zenbezaDevice);
        action.IsDefault = FunctionDeviceMap.GetFunction(zenbezaDevice) == ft;
        // Param1 lists the device items. All of them may be selected when
        // FunctionMapping.IsSupported(ft) is true, otherwise only one. A null list leaves Param1
        // and its maximum unset.
        var list = FunctionMapping.SelectItemList(this.mDict, ft, true);
        if (list != null)
        {
            action.Param1 = list.ToDictionary(t => t.Id, t => t.TDes);
            action.SelectedParam1Max = FunctionMapping.IsSupported(ft) ? action.Param1.Count : 1;
        }

        // Param2 lists the modes as text; at most one may be chosen, and none when the list is
        // empty.
        var kvp = this.GetFunctionModes2().GetFunctionModes(ft);
        if (kvp != null)
        {
            action.Param2 = kvp.ToDictionary(k => k.Key, k => k.Value.ToString());
            action.SelectedParam2Max = kvp.Count > 0 ? 1 : 0;
        }

        // For functions on a secondary device the two lists change places and key 1 is removed
        // from the new first list. Example: items {1:A,2:B} with max 2 and modes {1:Off,2:On} with
        // max 1 become Param1 {2:On} with max 1 and Param2 {1:A,2:B} with max 2.
        if (FunctionDeviceMap.UsesSecondaryDevice(ft))
        {
            SwapParameters(action);
            RemoveFirstOption(action);
        }
        // FindState must return a value for every ft passed here, since .Value is read directly.
        action.FunctionGroupId = (int)FunctionStates.FindState(ft).Value;
        return action;
    }

    /// <summary>
    /// Same action as BuildActionInfo, marked with view type 1.
    /// </summary>
    private ActionInfo BuildSetDoorAction(FunctionType ft)
    {
        var action = BuildActionInfo(ft);
        action.ActionViewType = 1;
        return action;
    }

    /// <summary>
    /// Starts from the generic door group action, then replaces both lists: Param1 with door groups
    /// and Param2 with doors, each keyed by IdIndex, with every entry selectable. Duplicate IdIndex
    /// values would make ToDictionary throw.
    /// </summary>
    private ActionInfo BuildDoorGroupActionInfo(IDbCommand dbCommand, int panelId)
    {
        var action = BuildActionInfo(FunctionType.DoorGroup);
        action.ActionViewType = 2;
        action.Param1 = this.GetDoorProvider().GetDoorGroups().ToDictionary(dg => dg.IdIndex, dg => dg.Name);
        action.SelectedParam1Max = action.Param1.Count;
        action.Param2 = this.GetDoorProvider().GetDoors().ToDictionary(t => t.IdIndex, t => t.Name);
        action.SelectedParam2Max = action.Param2.Count;
        return action;
    }

    /// <summary>
    /// Maps filter IdIndex to name for this panel. Add throws if two rows share an IdIndex, and no
    /// rows give an empty dictionary.
    /// </summary>
    private Dictionary<int, string> GetFiltersList()
    {
        var filterList = new Dictionary<int, string>();
        using (var iDbCommand = this.mConnection.CreateCommand())
        {
            iDbCommand.CommandText = string.Format(Cpt.Commands.Instance.Query.Get(Query.GetListFilterDescription).Text);
            iDbCommand.AddParameter(Constants.Fields.ID_PANEL, DbType.Int32).Value = this.mPanelId;
            var calFilters = DBMgr.GetList<Filter>(this.mLog, iDbCommand);

            foreach (var filter in calFilters)
            {
                filterList.Add(filter.IdIndex, filter.Name);
            }
        }

        return filterList;
    }

    /// <summary>
    /// Same shape as GetFiltersList, for the panel's schedule special days.
    /// </summary>
    private Dictionary<int, string> GetSpecialDaysList()
    {
        var specialDaysList = new Dictionary<int, string>();
        using (var iDbCommand = this.mConnection.CreateCommand())
        {
            iDbCommand.CommandText = string.Format(Cpt.Commands.Instance.Query.Get(Query.GetListScheSpecialDayDescription).Text);
            iDbCommand.AddParameter(Constants.Fields.ID_PANEL, DbType.Int32).Value = this.mPanelId;
            var scheSpecialDays = DBMgr.GetList<ScheSpecialDay>(this.mLog, iDbCommand);

            foreach (var specialDay in scheSpecialDays)
            {
                specialDaysList.Add(specialDay.IdIndex, specialDay.Name);
            }
        }

        return specialDaysList;
    }

    /// <summary>
    /// Exchanges the two parameter lists together with their selection maximums, so each maximum
    /// stays with its list.
    /// </summary>
    private void SwapParameters(ActionInfo action)
    {
        var param1 = action.Param1;
        var selectedParam1Max = action.SelectedParam1Max;
        action.Param1 = action.Param2;
        action.SelectedParam1Max = action.SelectedParam2Max;
        action.Param2 = param1;
        action.SelectedParam2Max = selectedParam1Max;
    }

    /// <summary>
    /// Removes key 1 from Param1; after SwapParameters this is the first mode entry. A missing key
    /// is ignored by Dictionary.Remove.
    /// </summary>
    private void RemoveFirstOption(ActionInfo action)
    {
        action.Param1.Remove(1);
    }

    /// <summary>
    /// Runs one command with the special day index and the panel id. Returns true when it executes
    /// and false on any exception, which is not logged.
    /// </summary>
    public bool DeleteSpecialDay(int specialDayId)
    {
        using (var dcmd = this.mConnection.CreateCommand())
        {
            try
            {
                dcmd.CommandText = Cpt.Commands.Instance.Query.Get(Query.UpdatePassport7DuressData).Text;
                dcmd.AddParameter(Constants.Fields.ID_INDEX, DbType.Int32).Value = specialDayId;
                dcmd.AddParameter(Constants.Fields.ID_PANEL, DbType.Int32).Value = this.mPanelId;
                dcmd.ExecuteNonQuery();
                return true;
            }
            catch
            {
                return false;
            }
        }
    }

    /// <summary>
    /// Inserts the special day when no row exists for this panel and index, and otherwise renames
    /// it. Returns false if any step throws.
    /// </summary>
    public bool SaveSpecialDay(string specD_str, int id_specD)
    {
        using (var iDbCommand = this.mConnection.CreateCommand())
        {
            bool _retOk = false;
            // insert o update de la fecha especial
            try
            {
                // The existence check runs through the same command that the insert or update then
                // uses.
                if (DBMgr.GetSingle<ScheSpecialDay>(this.mLog,
                                    iDbCommand,
                                    string.Format(Cpt.Commands.Instance.Query.Get(Query.GetSingleScheSpecialDayExist).Text, this.mPanelId, id_specD)) == null)
                {
                    ScheSpecialDay specialDay = new ScheSpecialDay();
                    specialDay.IdIndex = id_specD;
                    specialDay.IdPanel = this.mPanelId;
                    specialDay.Name = specD_str;

                    DBMgr.InsertSingle<ScheSpecialDay>(iDbCommand, specialDay);
                }
                else
                {
                    // The name is formatted into SQL text, so single quotes are doubled; a null
                    // name passes through as null.
                    DBMgr.ModifyData(iDbCommand, string.Format(Cpt.Commands.Instance.Query.Get(Query.UpdateScheSpecialDayNameById).Text, specD_str?.Replace("'", "''"), this.mPanelId, id_specD));
                }
                _retOk = true;
            }
            catch (Exception)
            {
                _retOk = false;
            }
            return _retOk;
        }
    }

}
