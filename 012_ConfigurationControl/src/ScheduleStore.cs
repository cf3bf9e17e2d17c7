/*
 * Loads one panel's schedules from the database into SDK model objects, writes a single schedule
 * back, and deletes one by index. Loading converts stored entities, keeping only active time
 * frames, actions and special days. It then fills each action's function, selections and door
 * group matrix in a fixed order of passes. Writing runs the conversions in reverse, using mFData's
 * function modes and door catalog to rebuild function data and door group rows. Each public method
 * creates its own command on the shared connection and disposes it on exit.
 */
#region Using Directives

using EvteTix.ConfigurationControl.DoorGroupsSchedules.Entities;
using EvteTix.ConfigurationControl.ExternalCalendar.Enums;
using EvteTix.ConfigurationControl.Functions;
using EvteTix.Utilities;
using Components.Api.Models;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using UdPluginApi.Utilities;
using ZalvaRel.Configuration;
using ZalvaRel.Extensions;
using Action = EvteTix.ConfigurationControl.Schedules.Entities.Action;
using Entities = EvteTix.ConfigurationControl.Schedules.Entities;
using Schedule = Components.Api.Models.Schedule;
using SpecialDay = Components.Api.Models.SpecialDay;
using TimeFrame = Components.Api.Models.TimeFrame;

#endregion

internal sealed class ScheduleStore {
	#region Fields.

	private readonly IUdFailureLog mLog;
	private readonly int mPanelId;
	private readonly IDbConnection mDbConn;
	/// <summary>
	/// Supplies the function mode tables and the door catalog used to translate selections in both
	/// directions.
	/// </summary>
	private readonly ScheduleBuilder2 mFData;

	#endregion

	#region Construction, Initialization and Destruction.

	public ScheduleStore(IUdFailureLog log, int panelId, IDbConnection dbConn, ScheduleBuilder2 fData) {
		mLog = log;
		mPanelId = panelId;
		mDbConn = dbConn;			
		mFData = fData;
	}
	#endregion

	#region Methods.

	/// <summary>
	/// Database read.
	/// </summary>
	/// <returns></returns>
	public Dictionary<int, Schedule> LoadSchedules() {
		try {
			using (var command = mDbConn.CreateCommand()) {
				var schedulesEntities = ScheduleRepository.LoadSchedules(mLog, command, mPanelId);
				// Schedules are keyed by Index; ToDictionary throws if two loaded schedules share
				// one.
				var ret = schedulesEntities.Select(ConvertEntityToClass).ToDictionary(ci => ci.Index);
				var functions = FunctionRepository.LoadFunctionEntries(command, mPanelId);

				// The order matters. The first pass replaces each matched action's FunctionId slot
				// code with a calendar function id, and both the filter and the door group pass
				// read FunctionId as a CalendarFunctionType.
				BuildMatrix(ret, functions);
				RemoveActionsThatAreNotSupported(ret);
				BuildMatrix(ret, command);

				return ret;
			}
		}
		catch (Exception) {
			throw;
		}
	}

	/// <summary>
	/// Database write.
	/// </summary>
	/// <param name="schedule"></param>
	/// <returns></returns>
	public bool WriteData(Schedule schedule) {
		try {

			using (var command = mDbConn.CreateCommand()) {
				var panelSchedule = ConvertClassToEntity(schedule);
				ScheduleRepository.SaveSchedule(command, panelSchedule);
			}
			// Success is reported as true; any failure reaches the caller as an exception rather
			// than a false result.
			return true;
		}
		catch (Exception) {
			throw;
		}
	}

	/// <summary>
	/// Delete schedule in db along with schedule children.
	/// </summary>
	/// <param name="id"></param>
	/// <returns></returns>
	public bool DeleteSchedule(int id) {
		try {
			using (var command = mDbConn.CreateCommand()) {
				var sbDelete = new StringBuilder();
				// The statement names only the schedule row for this panel and index; both values
				// are bound as parameters.
				sbDelete.Append("DELETE FROM PANEL_SCHEDULE_V1 WHERE ID_PANEL = @ID_PANEL AND ID_SCD_INDEX = @INDEX;");
				command.AddParameter("@ID_PANEL", DbType.Int32).Value = mPanelId;
				command.AddParameter("@INDEX", DbType.Int32).Value = id;

				DBMgr.ModifyData(command, sbDelete.ToString());
			}
			return true;
		}
		catch (Exception) {
			throw;
		}
	}



	#region Private Methods.
	/// <summary>
	/// Converts the database schedule functions to SDK function objects.
	/// </summary>
	/// <param name="schedules"></param>
	/// <param name="functions"></param>
	private void BuildMatrix(Dictionary<int, Components.Api.Models.Schedule> schedules, List<FunctionAssignment> functions) {

		foreach (var pair in from sched in schedules.Values
								from command in sched.Actions
								select new { sched, command }) {
			var command = pair.command;
			// The action's function is saved under the schedule's index and the action's slot
			// code; actions with no matching entry keep their stored id and empty selections.
			var function = functions.SingleOrDefault(func => func.IdIndex == pair.sched.Index && func.GetSlot() == command.FunctionId);

			// SingleOrDefault throws if two functions match the same schedule and slot.
			if (function == null) continue;
			command.FunctionId = (int)ActionIdConverter.Convert((FunctionType)function.GetFunctionData().Function);

			// Secondary device functions keep the mode in SelectedParam1 and the areas in
			// SelectedParam2; other functions swap them. The action converter reads them back with
			// the same split.
			if (DeviceFunctionMap.IsSecondaryDevice((FunctionType)function.GetFunctionData().Function)) {
				command.SelectedParam1 = CreateMatrixSelectionList(function.GetFunctionData());
				command.SelectedParam2 = FunctionAreaMapper.GetAreaNumbers(function.GetFunctionData());
				// List.Remove drops the first element equal to 1, not the element at position 1. A
				// mode list [1] becomes empty, while [3] is kept.
				command.SelectedParam1.Remove(1);
			}
			else {
				command.SelectedParam1 = FunctionAreaMapper.GetAreaNumbers(function.GetFunctionData());
				command.SelectedParam2 = CreateMatrixSelectionList(function.GetFunctionData());
			}
		}
	}

	private void RemoveActionsThatAreNotSupported(Dictionary<int, Components.Api.Models.Schedule> schedules) {
		foreach (var command in from sched in schedules.Values select sched) {
			// Each schedule's action list is replaced by a new list holding only actions whose
			// converted function type is supported.
			command.Actions = command.Actions.Where(obj => FunctionAreaMapper.IsSupported(ActionIdConverter.Convert((CalendarFunctionType)obj.FunctionId))).ToList();
		}
	}

	private List<int> CreateMatrixSelectionList(FunctionData function) {
		var tagListTmp = new List<int>();

		// The result is an empty list when the function type has no modes or the mode lookup
		// yields null; otherwise it holds the single mode index.
		if (!mFData.GetFunctionModes2().GetFunctionModes((FunctionType)function.Function).IsNullOrEmpty()) {
			var modeIndex = mFData.GetFunctionModes2().GetModeIndex((FunctionType)function.Function, function.Mode, function.DeviceIndex);

			if (modeIndex != null) {
				tagListTmp.Add(modeIndex.Value);
			}
		}

		return tagListTmp;
	}

	private void BuildMatrix(Dictionary<int, Components.Api.Models.Schedule> schedules, IDbCommand command) {
		foreach (var sched in schedules.Values) {
			foreach (var action in sched.Actions) {
				// Only open-door-group actions get a matrix. The cells are loaded again for each
				// such action, so two of them in one schedule receive the same rows.
				if (ActionIdConverter.Convert((CalendarFunctionType)action.FunctionId) != FunctionType.OpenDoorGroup) continue;

				// The revision of the validity period loaded for this schedule index is the door
				// group id the cells are filtered on.
				var id = ValidityPeriod.LoadByIdAndRevision(mLog, command, mPanelId, sched.Index).GetRevision();
				var doorGplDoorScheduleList = new DoorGroupScheduleCells(mLog, command, id, mPanelId);

				action.Matrix = doorGplDoorScheduleList.LoadDoorGroupSchedules(command, mPanelId, id)
					.Where(d => d.IdDoorGroup == id)
					.Select(ConvertEntityToClass).ToList();
			}
		}
	}

	private Schedule ConvertEntityToClass(Entities.Schedule priSchedule) {
		// Inactive children are dropped here, so they are absent from the model and from any
		// schedule written back from it.
		return new Schedule {
			Index = priSchedule.IdIndex,
			Name = priSchedule.Name,
			Description = priSchedule.Description,
			FilterIndex = priSchedule.Filter,
			Active = priSchedule.Active,
			Start = priSchedule.StartDate,
			End = priSchedule.EndDate,

			TimeFrames = priSchedule.TimeFrames.Where(obj => obj.Active).Select(ConvertEntityToClass).ToList(),
			Actions = priSchedule.Actions.Where(obj => obj.Active).Select(ConvertEntityToClass).ToList(),
			SpecialDays = priSchedule.SpecialDays.Where(obj => obj.Active).Select(ConvertEntityToClass).ToList()
		};
	}

	private Entities.Schedule ConvertClassToEntity(Schedule priSchedule) {
		var schedule = new Entities.Schedule {
			IdPanel = mPanelId,
			IdIndex = priSchedule.Index,
			Name = priSchedule.Name,
			Description = priSchedule.Description,
			Filter = priSchedule.FilterIndex,
			Active = priSchedule.Active,
			StartDate = priSchedule.Start,
			EndDate = priSchedule.End
		};
		schedule.SetTimeFrames(priSchedule.TimeFrames.Select(ConvertClassToEntity).ToList(), true);
		schedule.SetActions(priSchedule.Actions.Select(ConvertClassToEntity).ToList(), true);
		schedule.SetSpecialDays(priSchedule.SpecialDays.Select(ConvertClassToEntity).ToList(), true);

		return schedule;
	}

	private TimeFrame ConvertEntityToClass(Entities.TimeFrame objTimeFrame) {
		var timeFrame = new TimeFrame();
		timeFrame.Index = objTimeFrame.TimeFrameId;
		timeFrame.StartTime = objTimeFrame.StartTime;
		timeFrame.EndTime = objTimeFrame.EndTime;
		timeFrame.Days = new List<int>();

		// Days are numbered Monday = 0 through Sunday = 6, unlike System.DayOfWeek, where Sunday
		// is 0. A frame active Monday and Friday gives [0, 4].
		if (objTimeFrame.Monday) timeFrame.Days.Add(0);
		if (objTimeFrame.Tuesday) timeFrame.Days.Add(1);
		if (objTimeFrame.Wednesday) timeFrame.Days.Add(2);
		if (objTimeFrame.Thursday) timeFrame.Days.Add(3);
		if (objTimeFrame.Friday) timeFrame.Days.Add(4);
		if (objTimeFrame.Saturday) timeFrame.Days.Add(5);
		if (objTimeFrame.Sunday) timeFrame.Days.Add(6);

		return timeFrame;
	}

	private Entities.TimeFrame ConvertClassToEntity(TimeFrame objTimeFrame) {
		var timeFrame = new Entities.TimeFrame {
			Active = true,
			TimeFrameId = objTimeFrame.Index,
			StartTime = objTimeFrame.StartTime,
			EndTime = objTimeFrame.EndTime
		};

		//From day list convert to an array of booleans.
		foreach (var day in objTimeFrame.Days) {
			// Values outside 0 to 6 match no case and are ignored; repeated values set the same
			// flag again.
			switch (day) {
				case 0:
					timeFrame.Monday = true;
					break;
				case 1:
					timeFrame.Tuesday = true;
					break;
				case 2:
					timeFrame.Wednesday = true;
					break;
				case 3:
					timeFrame.Thursday = true;
					break;
				case 4:
					timeFrame.Friday = true;
					break;
				case 5:
					timeFrame.Saturday = true;
					break;
				case 6:
					timeFrame.Sunday = true;
					break;
			}
		}

		return timeFrame;
	}

	private Components.Api.Models.Action ConvertEntityToClass(Action action) {
		// FunctionId starts as OffsetIndex(ActionId), the slot code that BuildMatrix matches
		// against each function's GetSlot(). Selections and the matrix stay unset until the later
		// passes run.
		var retAction = new Components.Api.Models.Action {
			Index = action.ActionId,
			Name = action.Name,
			FunctionId = FunctionAssignment.OffsetIndex(action.ActionId)
		};
		return retAction;
	}

	private Action ConvertClassToEntity(Components.Api.Models.Action action) {
		var sdkAction = new Action();
		sdkAction.Active = true;
		sdkAction.ActionId = action.Index;
		sdkAction.Name = action.Name;
		var type = ActionIdConverter.Convert((CalendarFunctionType)action.FunctionId);
		List<int> selParam;
		int? mode;

		// The mode is the first element of the list BuildMatrix filled with the mode index, or
		// null when IsNullOrEmpty holds. Further elements are ignored.
		if (DeviceFunctionMap.IsSecondaryDevice(type)) {
			selParam = action.SelectedParam2;
			mode = action.SelectedParam1.IsNullOrEmpty() ? (int?)null : action.SelectedParam1[0];
		}
		else {
			selParam = action.SelectedParam1;
			mode = action.SelectedParam2.IsNullOrEmpty() ? (int?)null : action.SelectedParam2[0];
		}

		sdkAction.SetFunctionData(type, selParam, mode, mFData.GetFunctionModes2());

		if (!action.Matrix.IsNullOrEmpty()) {
			sdkAction.SetDoorGroupsData(action.Matrix.Select(ConvertClassToEntity).ToList());
		}

		return sdkAction;
	}

	private DoorGroupsData ConvertClassToEntity(IntPair intPair) {
		// Reverses the door group cell conversion, mapping catalog index values back to door and
		// door group ids. Single throws when an index matches no catalog entry or more than one.
		return new DoorGroupsData() {
			IdDoor = mFData.GetDoorCatalog().GetDoors().Where(d => d.IdIndex == intPair.SelectedParam2).Single().IdDoor,
			IdDoorGroup = mFData.GetDoorCatalog().GetDoorGroups().Where(d => d.IdIndex == intPair.SelectedParam1).Single().IdDoorGroup
		};
	}

	private SpecialDay ConvertEntityToClass(Entities.SpecialDay timeFrame) {
		var specialDay = new SpecialDay();
		specialDay.Index = timeFrame.SpecialDayId;
		specialDay.StartTime = timeFrame.StartTime;
		specialDay.EndTime = timeFrame.EndTime;

		return specialDay;
	}

	private Entities.SpecialDay ConvertClassToEntity(SpecialDay oSpecialDay) {
		var specialDay = new Entities.SpecialDay {
			Active = true,
			SpecialDayId = oSpecialDay.Index,
			StartTime = oSpecialDay.StartTime,
			EndTime = oSpecialDay.EndTime
		};
		return specialDay;
	}

	private IntPair ConvertEntityToClass(DoorGroupDoorSchedule dgSchedule) {
		// Stores catalog index values, not database ids; the IntPair converter maps them back
		// through the door catalog.
		return new IntPair() {
			SelectedParam1 = dgSchedule.DoorGroupIdIndex,
			SelectedParam2 = dgSchedule.DoorIdIndex
		};
	}
	#endregion
	#endregion
}
