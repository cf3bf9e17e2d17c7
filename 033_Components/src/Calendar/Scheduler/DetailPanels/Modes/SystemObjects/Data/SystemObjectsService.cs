/*
 * Turns the API's action catalogue into selectable object groups, builds a new schedule whose
 * actions cover the selected objects, and flags which objects are used by schedules in a date
 * range. GetObjectGroups groups all actions by action type, and BuildItems reduces each group to
 * one item per object id. CreateNewScheduleFromSelectedObjects narrows the catalogue to default
 * actions that match the selection and hands them to AddFunctions. AddFunctions packs object ids
 * into as few actions per type as the per-action limit allows. MarkObjectsFromTimeSpan collects
 * the object ids used by matching schedules' actions, keyed by action type, and writes the result
 * onto every item's UsedInSelectedTimeSpan.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Components.Api;
using Components.Api.Models;
using Components.Calendar.Scheduler.DetailPanels.Modes.SystemObjects.Models;
using Components.Calendar.Scheduler.Filters.Models;
using Components.Calendar.Scheduler.Services;
using Components.Framework.AtsApiIntegration;
using Components.Framework.AtsApiIntegration.Extensions;
using Components.Framework.Extensions;
using ApiAction = Components.Api.Models.Action;

namespace Components.Calendar.Scheduler.DetailPanels.Modes.SystemObjects.Data
{
    using Res = CalendarRes;

    internal class SystemObjectsService : ISystemObjectsService
    {
        private readonly IMinetecApiService apiService;
        private readonly IScheduleService scheduleService;

        public SystemObjectsService(IMinetecApiService apiService,
            IScheduleService scheduleService)
        {
            this.apiService = apiService;
            this.scheduleService = scheduleService;
        }

        public IList<SystemObjectGroup> GetObjectGroups()
        {
            // Each group's display name is taken from its first action, since all actions in a
            // group share the same ActionTypeId.
            return apiService.AllActions()
                .GroupBy(g => g.ActionTypeId)
                .Select(s => new SystemObjectGroup
                {
                    DisplayName = s.First().ActionTypeDescription,
                    Items = BuildItems(s)
                }).ToList();
        }

        public CreateNewScheduleFromSelectedObjectsResult CreateNewScheduleFromSelectedObjects(IEnumerable<SystemObjectGroup> objectGroups)
        {
            // A null schedule means no further schedule can be created, so the result then holds
            // only the limit message and no schedule.
            Schedule schedule = apiService.BuildNewSchedule();
            if (schedule == null)
            {
                return new CreateNewScheduleFromSelectedObjectsResult
                {
                    Message = Res.Information_ScheduleLimitReached
                };
            }

            var selectedItems = objectGroups.SelectMany(s => s.Items.Where(x => x.IsSelected)).ToList();
            // Only default actions that carry the selected object id in Param1 are kept, so
            // AddFunctions can look up each selected item by action id and object id.
            var apiActions = apiService.AllActions().Where(action => action.IsDefault &&
                                                 selectedItems.Any(item =>
                                                     item.RepresentsActionId == action.Id &&
                                                     action.Param1.ContainsKey(item.RepresentsParamId))).ToList();

            // A non-null message here means actions ran out part way; the schedule is still
            // returned with the actions added so far.
            string message = AddFunctions(schedule, selectedItems, apiActions);


            return new CreateNewScheduleFromSelectedObjectsResult
            {
                Schedule = schedule,
                Message = message
            };
        }

        public void MarkObjectsFromTimeSpan(DateTime from, DateTime to, IList<SystemObjectGroup> items, ScheduleFilter filter)
        {
            // Schedules are first taken for the range, then narrowed to the indexes the filter
            // lets through when a filter is set.
            IEnumerable<Schedule> schedules = scheduleService.GetSchedulesFromTimeSpan(from, to);
            if (filter != null)
            {
                var selectedScheduleIndexes = scheduleService.GetScheduleIndexesWithFilterApplied(filter);
                schedules = schedules.Where(x => selectedScheduleIndexes.Contains(x.Index));
            }
            
            // Schedules without actions, or without an active day in the range, add nothing, and
            // an action shared between schedules is counted once.
            var actions = schedules
                .Where(x => x.Actions != null)
                .Where(x => ScheduleHasActionInTimeSpan(x, from, to))
                .SelectMany(s => s.Actions)
                .Distinct()
                .ToArray();

            // Maps each action type to the set of object ids that its actions in the range use.
            var usedActions = new Dictionary<KnownActionTypes, HashSet<int>>();

            foreach (var action in actions)
            {
                KnownActionTypes actionType = apiService.GetActionType(action.FunctionId);

                // An action lists its objects either directly in SelectedParam1 or, for matrix
                // actions, as the first value of each Matrix pair; the direct list wins when it is
                // non-empty.
                IEnumerable<int> selectedParams = !action.SelectedParam1.IsNullOrEmpty() 
                    ? action.SelectedParam1.EmptyWhenNull() 
                    : action.Matrix.EmptyWhenNull().Select(x => x.SelectedParam1).ToList();

                if (usedActions.ContainsKey(actionType))
                {
                    usedActions[actionType].UnionWith(selectedParams);
                }
                else
                {
                    usedActions[actionType] = new(selectedParams);
                }
            }

            // Every item is rewritten, true or false, so flags from an earlier range never linger.
            // An item matches only when both its action type and its object id appear in
            // usedActions.
            foreach (var objectGroup in items)
            {
                foreach (var item in objectGroup.Items)
                {
                    var actionType = (KnownActionTypes) item.RepresentsActionInfo.ActionTypeId;
                    var param = item.RepresentsParamId;

                    if (usedActions.ContainsKey(actionType) && usedActions[actionType].Contains(param))
                    {
                        item.UsedInSelectedTimeSpan = true;
                    }
                    else
                    {
                        item.UsedInSelectedTimeSpan = false;
                    }
                }
            }
        }

        /// <summary>
        /// Several actions of one type can expose the same object id, but only one item per id is
        /// kept. The first action seen wins unless a later default action replaces a non-default
        /// one. For example, id 3 from non-default action A followed by id 3 from default action B
        /// gives a single item for 3, tied to B. Only items backed by a default action are
        /// selectable, and the result is sorted by object id.
        /// </summary>
        private IList<SystemObjectItem> BuildItems(IEnumerable<ActionInfo> actions)
        {
            var objectItems = new Dictionary<int, SystemObjectItem>();

            foreach (var action in actions)
            {
                foreach (var param in action.Param1)
                {
                    // Prefer to show the default action if the object has one
                    if (!objectItems.ContainsKey(param.Key) 
                        || (!objectItems[param.Key].HasDefaultAction && action.IsDefault))
                    {
                        objectItems[param.Key] = new(param.Key, param.Value, action)
                        {
                            HasDefaultAction = action.IsDefault,
                            IsSelectable = action.IsDefault
                        };
                    }
                }
            }

            return objectItems.Values.OrderBy(s => s.RepresentsParamId).ToList();
        }

        /// <summary>
        /// A non-recurrent schedule matches when its start or end day lies in the range. A
        /// recurrent one is checked day by day from from to to inclusive and stops at the first day
        /// that has a timeframe.
        /// </summary>
        private bool ScheduleHasActionInTimeSpan(Schedule schedule, DateTime from, DateTime to)
        {
            bool nonRecurrent = schedule.IsNonRecurrent();
            if (nonRecurrent)
            {
                return schedule.Start.DayIsInTimeSpan(from, to) || schedule.End.DayIsInTimeSpan(from, to);
            }

            for (var day = from; day <= to; day = day.AddDays(1))
            {
                if (ScheduleHasTimeframeInTheDay(schedule, day))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// A day counts when it lies within the schedule's own start and end and some timeframe
        /// lists that weekday. For example, a Monday inside the schedule does not count if the
        /// timeframes cover only Fridays.
        /// </summary>
        private bool ScheduleHasTimeframeInTheDay(Schedule schedule, DateTime day)
        {
            return day.DayIsInTimeSpan(schedule.Start, schedule.End)
                && schedule.TimeFrames.Any(x => x.Days.Contains(day.DayOfWeek.ToApiDayOfWeek()));
        }

        /// <summary>
        /// Keeps one open API action per action type in the actions dictionary and adds each
        /// selected object id to it. Returns null on success, or a message when no further action
        /// could be built.
        /// </summary>
        private string AddFunctions(Schedule schedule, IEnumerable<SystemObjectItem> selectedItems, List<ActionInfo> apiActions)
        {
            var actions = new Dictionary<int, ApiAction>();

            foreach (var objectItem in selectedItems)
            {
                // Each selected item must match an entry in apiActions, otherwise First throws.
                var apiAction = apiActions.First(x => x.Id == objectItem.RepresentsActionId && x.Param1.ContainsKey(objectItem.RepresentsParamId));

                if (!actions.ContainsKey(apiAction.ActionTypeId))
                {
                    // A null from BuildNewAction is still stored, so this item and any later item
                    // of the same type reach the failure branch below.
                    ApiAction apiActionModel = apiService.BuildNewAction(schedule);
                    actions[apiAction.ActionTypeId] = apiActionModel;

                    if (apiActionModel != null)
                    {
                        apiActionModel.FunctionId = apiAction.Id;
                        schedule.Actions.Add(apiActionModel);
                    }
                }

                var apiModelAction = actions[apiAction.ActionTypeId];

                if (apiModelAction != null)
                {
                    // Matrix actions take each object as a new pair with only SelectedParam1 set,
                    // and no per-action limit is applied to them here.
                    if (apiService.GetFunctionViewType(objectItem.RepresentsActionInfo.Id) == KnownParameterTypes.Matrix)
                    {
                        if (apiModelAction.Matrix == null)
                        {
                            apiModelAction.Matrix = new();
                        }

                        apiModelAction.Matrix.Add(new IntPair()
                        {
                            SelectedParam1 = objectItem.RepresentsParamId
                        });
                    }
                    else
                    {
                        apiModelAction.SelectedParam1.Add(objectItem.RepresentsParamId);
                        // With a SelectedParam1Max of 2 and three objects of one type, the first
                        // action takes two ids and is dropped from the dictionary, so the third id
                        // starts a second action.
                        if (apiModelAction.SelectedParam1.Count >= apiAction.SelectedParam1Max)
                        {
                            // Max number of objects reached, remove from the dictionary so a new action can created
                            actions.Remove(apiAction.ActionTypeId);
                        }
                    }
                }
                else
                {
                    // Stops at the first object that got no action; objects already added stay on
                    // the schedule.
                    return Res.Inofrmation_MaximumNumberOfActionsToBeCreatedHasBeenReached;
                }
            }

            return null;
        }
    }
}
