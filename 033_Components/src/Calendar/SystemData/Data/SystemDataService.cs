/*
 * Turns calendar schedules and their actions into flat grid rows for display. GetSystemData loads
 * schedules in the filter's date range and keeps those passing the schedule filters. It then
 * expands each action into rows, first splitting matrix-type actions into one action per
 * SelectedParam1 value. When any action filter is set, only matching actions produce rows;
 * otherwise every action yields a row, and each schedule without actions gets one row filled with
 * the dash placeholder. Rows are then sorted by schedule id and flagged at group boundaries.
 */
using Components.Api;
using Components.Api.Models;
using Components.Calendar.ModifySchedule.Services;
using Components.Calendar.Scheduler.Services;
using Components.Calendar.SystemData.Models;
using Components.Framework.AtsApiIntegration;
using Components.Framework.AtsApiIntegration.Extensions;
using Components.Framework.Extensions;
using System;
using System.Collections.Generic;
using System.Linq;
using Action = Components.Api.Models.Action;

namespace Components.Calendar.SystemData.Data
{
    internal class SystemDataService : ISystemDataService
    {
        private readonly IMinetecApiService apiService;
        private readonly IScheduleService scheduleService;
        /// <summary>
        /// Keys are API day-of-week values and values are abbreviations; ToDictionary throws
        /// ArgumentException if two abbreviations convert to the same API day.
        /// </summary>
        private Dictionary<int, string> dayOfWeekNames;
        /// <summary>
        /// Placeholder text for columns that have nothing to show.
        /// </summary>
        private readonly string fallbackValue = "–";

        public SystemDataService(IMinetecApiService apiService, IScheduleService scheduleService, IModifyScheduleService modifyScheduleService)
        {
            this.apiService = apiService;
            this.scheduleService = scheduleService;

            dayOfWeekNames = modifyScheduleService.GetDayOfWeekAbbreviations()
                .ToDictionary(x => x.DayOfWeek.ToApiDayOfWeek(), x => x.Name);
        }

        public List<GridRow> GetSystemData(SystemDataFilter filter)
        {
            // Null bounds widen to DateTime.MinValue and MaxValue, and .Date drops the time of day
            // before the range is passed on.
            var from = filter.From ?? DateTime.MinValue;
            var to = filter.To ?? DateTime.MaxValue;

            var schedules = scheduleService.GetSchedulesFromTimeSpan(from.Date, to.Date)
                .Where(x => ApplyFiltersToSchedule(x, filter)).ToList();

            // In this branch a schedule without actions, or whose actions all fail the filters,
            // produces no row at all, not even a placeholder.
            if (FiltersOnActionsApplied(filter))
            {
                var gridRowsWithActions = schedules
                    .Where(schedule => schedule.Actions.EmptyWhenNull().Any())
                    .SelectMany(schedule => schedule.Actions
                        .SelectMany(ReplaceDoorGroupsWithActions)
                        .Where(action => ApplyFiltersToAction(action, filter))
                        .Select(action => MapActionToGridRow(schedule, action)));

                return MarkFirstAndLastRowInGroup(gridRowsWithActions);
            }

            // A matrix action with an empty Matrix expands to nothing, so a schedule whose only
            // actions are like that still counts as having actions and gets no row here or below.
            var gridRows = schedules
                .Where(schedule => schedule.Actions.EmptyWhenNull().Any())
                .SelectMany(schedule => schedule.Actions
                    .SelectMany(ReplaceDoorGroupsWithActions)
                    .Select(action => MapActionToGridRow(schedule, action)));

            var gridRowsWithoutActions = schedules
                .Where(schedule => !schedule.Actions.EmptyWhenNull().Any())
                .Select(MapScheduleWithNoActionToRow);

            var gridRowsList = gridRows.Concat(gridRowsWithoutActions);

            return MarkFirstAndLastRowInGroup(gridRowsList);
        }

        /// <summary>
        /// OrderBy is stable, so one schedule's rows keep their expansion order. Example: ids [3,
        /// 1, 1] sort to [1, 1, 3]; row 0 is first, row 1 is last because the next id differs, row
        /// 2 is both first and last.
        /// </summary>
        private List<GridRow> MarkFirstAndLastRowInGroup(IEnumerable<GridRow> gridRowsEnumerable)
        {
            var gridRows = gridRowsEnumerable.OrderBy(x => x.ScheduleId).ToList();

            if (gridRows.Count == 0)
            {
                return gridRows;
            }

            var firstRowInFirstGroup = gridRows.First();

            firstRowInFirstGroup.IsFirstInGroup = true;
            gridRows.Last().IsLastInGroup = true;

            var currentScheduleId = firstRowInFirstGroup.ScheduleId;

            // Starts at 1 because row 0 is already flagged; each id change closes the previous
            // group and opens the next.
            for (int i = 1; i < gridRows.Count; i++)
            {
                var currentRow = gridRows[i];

                if (currentRow.ScheduleId != currentScheduleId)
                {
                    currentRow.IsFirstInGroup = true;
                    gridRows[i - 1].IsLastInGroup = true;

                    currentScheduleId = currentRow.ScheduleId;
                }
            }

            return gridRows;
        }

        /// <summary>
        /// Matrix entries (1,5), (1,7), (2,5) give two actions: [1] with [5,7], and [2] with [5].
        /// Only Index, Name, FunctionId and the two parameter lists are carried over.
        /// </summary>
        private IEnumerable<Action> ReplaceDoorGroupsWithActions(Action action)
        {
            if (apiService.GetFunctionViewType(action.FunctionId) != KnownParameterTypes.Matrix)
            {
                yield return action;
            }
            else
            {
                var matrixGroups = action.Matrix.EmptyWhenNull().GroupBy(x => x.SelectedParam1);

                foreach (var matrixGroup in matrixGroups)
                {
                    var doorNames = matrixGroup.Select(x => x.SelectedParam2).ToList();

                    yield return new Action()
                    {
                        Index = action.Index,
                        Name = action.Name,
                        FunctionId = action.FunctionId,
                        SelectedParam1 = new List<int>() { matrixGroup.Key },
                        SelectedParam2 = doorNames
                    };
                }
            }
        }

        /// <summary>
        /// Active criteria are ANDed; an empty SelectedSchedules or a null flag skips that check.
        /// Recurrent true keeps schedules whose IsNonRecurrent() is false.
        /// </summary>
        private bool ApplyFiltersToSchedule(Schedule schedule, SystemDataFilter filter)
        {
            bool result = true;

            if (filter.SelectedSchedules.Count != 0)
            {
                result = filter.SelectedSchedules.Contains(schedule.Index);
            }

            if (filter.Active != null)
            {
                result &= schedule.Active == filter.Active.Value;
            }

            if (filter.Recurrent != null)
            {
                result &= schedule.IsNonRecurrent() != filter.Recurrent.Value;
            }

            return result;
        }

        private bool FiltersOnActionsApplied(SystemDataFilter filter)
        {
            return filter.SelectedObjectTypes.Count != 0
                || filter.SelectedFunctions.Count != 0
                || filter.SelectedParameters.Count != 0
                || filter.SelectedSubParameters.Count != 0;
        }

        /// <summary>
        /// Parameters are matched through the action's type id, sub-parameters through its function
        /// id.
        /// </summary>
        private bool ApplyFiltersToAction(Action action, SystemDataFilter filter)
        {
            bool result = true;

            if (filter.SelectedObjectTypes.Count != 0)
            {
                var actionTypeId = (int)apiService.GetActionType(action.FunctionId);
                result = filter.SelectedObjectTypes.Contains(actionTypeId);

            }

            if (filter.SelectedFunctions.Count != 0)
            {
                result &= filter.SelectedFunctions.Contains(action.FunctionId);
            }

            if (filter.SelectedParameters.Count != 0)
            {
                result &= ActionHasSelectedParameters(filter.SelectedParameters, action);
            }

            if (filter.SelectedSubParameters.Count != 0)
            {
                result &= ActionHasSelectedSubParameters(filter.SelectedSubParameters, action);
            }

            return result;
        }

        /// <summary>
        /// If no selected item has this FunctionId as CategoryId, the result is false and the
        /// action is dropped, even when other functions' sub-parameters were selected.
        /// </summary>
        private bool ActionHasSelectedSubParameters(IEnumerable<SytemDataFilterItem> selectedSubParameters, Action action)
        {
            return selectedSubParameters
                .Where(parameter => parameter.CategoryId == action.FunctionId)
                .Any(parameter => action.SelectedParam2.EmptyWhenNull().Contains(parameter.Id));
        }

        /// <summary>
        /// An item matches when its CategoryId is the action's type id and its Id is in
        /// SelectedParam1.
        /// </summary>
        private bool ActionHasSelectedParameters(IEnumerable<SytemDataFilterItem> selectedParameters, Action action)
        {
            var actionTypeId = (int)apiService.GetActionType(action.FunctionId);

            return selectedParameters
                .EmptyWhenNull()
                .Where(parameter => parameter.CategoryId == actionTypeId)
                .Any(parameter => action.SelectedParam1.EmptyWhenNull().Contains(parameter.Id));
        }

        /// <summary>
        /// FunctionName stays null here while the other action columns get the dash; Recurrency is
        /// the negation of IsNonRecurrent().
        /// </summary>
        private GridRow MapScheduleWithNoActionToRow(Schedule schedule)
        {
            bool isRecurrent = schedule.IsNonRecurrent();
            var activeDays = MapTimeFramesToActiveDays(schedule);

            return new GridRow()
            {
                ScheduleId = schedule.Index,
                ScheduleName = schedule.Name,
                Activity = schedule.Active,
                ActiveDays = activeDays,
                Function = fallbackValue,
                ObjectType = fallbackValue,
                Parameters = fallbackValue,
                SubParameters = fallbackValue,
                Recurrency = !isRecurrent
            };
        }

        /// <summary>
        /// Days of all time frames are mapped to names, and repeats are removed keeping first-seen
        /// order: days [a, b] and [b, c] give the names of a, b, c joined by ", ". A day missing
        /// from dayOfWeekNames throws KeyNotFoundException.
        /// </summary>
        private string MapTimeFramesToActiveDays(Schedule schedule)
        {
            var daysOfSchedule = schedule.TimeFrames.EmptyWhenNull()
                .SelectMany(x => x.Days);

            var mappedDays = daysOfSchedule.Select(x => dayOfWeekNames[x]);
            var uniqueDays = mappedDays.Distinct();
            var result = uniqueDays.ToArray();

            return string.Join(", ", result);
        }

        /// <summary>
        /// Ids are sorted ascending before lookup, so the joined text follows id order, not stored
        /// order; empty joins go to GetValueOrDefaultWhenEmptyOrNull with the dash.
        /// </summary>
        private GridRow MapActionToGridRow(Schedule schedule, Action action)
        {
            var actionType = apiService.GetActionType(action.FunctionId);
            string objectType = apiService.ActionTypeDescription(actionType);
            string function = apiService.FunctionDescription(action.FunctionId);
            string activeDays = MapTimeFramesToActiveDays(schedule);

            string[] parameterNames = action.SelectedParam1.EmptyWhenNull()
                .OrderBy(parameterId => parameterId)
                .Select(parameterId => apiService.Parameter1Description(action.FunctionId, parameterId))
                .ToArray();

            string[] subParameterNames = action.SelectedParam2.EmptyWhenNull()
                .OrderBy(subParameterId => subParameterId)
                .Select(subParameterId => apiService.Parameter2Description(action.FunctionId, subParameterId))
                .ToArray();

            string parameterNamesAsString = string.Join(", ", parameterNames);
            string subParameterNamesAsString = string.Join(", ", subParameterNames);

            return new GridRow()
            {
                ScheduleId = schedule.Index,
                ScheduleName = schedule.Name,
                Activity = schedule.Active,
                ActiveDays = activeDays,
                Function = function,
                FunctionName = action.Name,
                ObjectType = objectType,
                Parameters = parameterNamesAsString.GetValueOrDefaultWhenEmptyOrNull(fallbackValue),
                SubParameters = subParameterNamesAsString.GetValueOrDefaultWhenEmptyOrNull(fallbackValue),
                Recurrency = !schedule.IsNonRecurrent()
            };
        }
    }
}
