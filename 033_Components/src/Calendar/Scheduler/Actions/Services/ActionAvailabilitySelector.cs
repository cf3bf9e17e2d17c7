/*
 * Works out which functions and parameters can still be picked for one action of a schedule, and
 * sets IsAvailable and Info on the given models in place. Function availability looks only at the
 * other actions of the same schedule. Parameter availability first looks at the other actions of
 * the same schedule, then the global methods look across the other schedules returned by the API
 * service. Every parameter check widens the chosen function to all functions sharing its non-zero
 * function group. The global methods only change parameters whose IsAvailable is still true, so
 * running the per-schedule method first lets its result stand and the global method only adds
 * restrictions.
 */
using System.Collections.Generic;
using System.Linq;
using Components.Api.Models;
using Components.Calendar.Scheduler.Actions.Models;
using Components.Framework.AtsApiIntegration;
using Components.Framework.Extensions;

namespace Components.Calendar.Scheduler.Actions.Services
{
    internal sealed class ActionAvailabilitySelector : IActionAvailabilitySelector
    {
        /// <summary>
        /// Source of every schedule and every action definition, read again on each call with no
        /// caching.
        /// </summary>
        private readonly IMinetecApiService apiService;

        public ActionAvailabilitySelector(IMinetecApiService apiService)
        {
            this.apiService = apiService;
        }

        public void SetFunctionStatus(IEnumerable<Models.Function> functions, Schedule apiSchedule, int scheduleActionId)
        {
            // Function ids used by the schedule's other actions; the action being edited is
            // skipped by its Index, so its own current choice never blocks itself.
            var alreadyChosenFunctions = apiSchedule.Actions
                .EmptyWhenNull()
                .Where(x => x.Index != scheduleActionId)
                .Select(s => s.FunctionId)
                .Distinct()
                .ToArray();

            // Non-zero groups that already hold a chosen HP_SpeakInProgress function; a group of 0
            // is treated as no group and never blocks anything.
            var speakInProgressAlreadyChosenGroups = functions
                .Where(x => alreadyChosenFunctions.Contains(x.Id))
                .Where(x => x.RelatedActionInfo.ActionViewType == Components.Framework.ApiCommunication.Schedules.ActionViewType.HP_SpeakInProgress && x.Id != scheduleActionId)
                .Select(s => s.RelatedActionInfo.FunctionGroupId)
                .Where(x => x != 0)
                .ToArray();

            foreach (var function in functions)
            {
                // Reset first so a function blocked by an earlier call becomes selectable again
                // once the conflict is gone.
                function.IsAvailable = true;
                // A HP_SpeakInProgress function is blocked only when that same function is already
                // used by another action.
                if (function.RelatedActionInfo.ActionViewType == Components.Framework.ApiCommunication.Schedules.ActionViewType.HP_SpeakInProgress)
                {
                    if (alreadyChosenFunctions.Contains(function.RelatedActionInfo.Id))
                    {
                        function.IsAvailable = false;
                    }
                }
                else
                {
                    // Other functions are blocked when their group already has a
                    // HP_SpeakInProgress choice, unless the same function is itself already
                    // chosen. For example, if group 3 holds a chosen HP_SpeakInProgress function,
                    // an unchosen function of group 3 becomes unavailable, while an already chosen
                    // one stays available.
                    if (speakInProgressAlreadyChosenGroups.Contains(function.RelatedActionInfo.FunctionGroupId))
                    {
                        function.IsAvailable = false;
                        if (alreadyChosenFunctions.Contains(function.RelatedActionInfo.Id))
                        {
                            function.IsAvailable = true;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Returns silently on null parameters; a null apiSchedule.Actions is treated as no
        /// actions.
        /// </summary>
        public void SetParameterStatus(IEnumerable<Models.Parameter> parameters, Schedule apiSchedule, int scheduleActionId, int functionId)
        {
            if (parameters == null)
            {
                return;
            }

            var functionIdsFromTheSameGroup = GetFunctionIdsFromTheSameGroup(functionId);

            // Collects the first-level parameter indices taken by the schedule's other actions
            // whose function is in the same group. The result is a plain membership set for the
            // loop below.
            var paramsinUse = apiSchedule.Actions
                .EmptyWhenNull()
                .Where(x => x.Index != scheduleActionId)
                .Where(x => functionIdsFromTheSameGroup.Contains(x.FunctionId))
                .SelectMany(s => s.SelectedParam1.EmptyWhenNull())
                .Distinct()
                .ToArray();

            // Every parameter is rewritten, so Info is cleared when a parameter is free again.
            foreach (var param in parameters)
            {
                if (paramsinUse.Contains(param.Index))
                {
                    param.IsAvailable = false;
                    param.Info = CalendarRes.Information_ParameterUsedInSchedule;
                }
                else
                {
                    param.IsAvailable = true;
                    param.Info = null;
                }
            }
        }

        public void SetGlobalParameterStatus(IEnumerable<Models.Parameter> parameters, Schedule apiSchedule, int functionId, bool blockInvalid)
        {
            if (parameters == null)
            {
                return;
            }

            var functionIdsFromTheSameGroup = GetFunctionIdsFromTheSameGroup(functionId);

            // Other schedules that use any function of the group; a schedule with null Actions
            // drops out here, which is why the queries below can read s.Actions directly.
            var schedules = apiService.GetSchedules()
                .Where(x => x.Index != apiSchedule.Index)
                .Where(x => x.Actions.EmptyWhenNull().Any(action => functionIdsFromTheSameGroup.Contains(action.FunctionId)))
                .ToList();

            // Each schedule contributes every parameter at most once, thanks to the per-schedule
            // Distinct, so Count() counts schedules. A parameter survives only if more than one
            // other schedule uses it, whatever their dates: parameter 5 in schedules 10 and 11 is
            // kept, and parameter 6 only in schedule 10 is not.
            var allParametersWhichWillOverlap = schedules
                .SelectMany(s => s.Actions
                    .Where(action => functionIdsFromTheSameGroup.Contains(action.FunctionId))
                    .SelectMany(p => p.SelectedParam1.EmptyWhenNull()).Distinct()
                    .Select(x => new KeyValuePair<int, int>(x, s.Index)))
                .GroupBy(g => g.Key)
                .Where(x => x.Count() > 1)
                .Select(s => s.Key)
                .ToList();

            // Parameters used by any other schedule whose date range overlaps this one, with both
            // ends inclusive; a single schedule is enough here.
            var allParametersWhichWillOverlapWithinSameDate = schedules
                .Where(x => x.End >= apiSchedule.Start && x.Start <= apiSchedule.End)
                .SelectMany(s => s.Actions
                    .Where(action => functionIdsFromTheSameGroup.Contains(action.FunctionId))
                    .SelectMany(p => p.SelectedParam1.EmptyWhenNull()).Distinct()
                    .Select(x => new KeyValuePair<int, int>(x, s.Index)))
                .GroupBy(g => g.Key)
                .Select(s => s.Key)
                .ToList();

            foreach (var param in parameters)
            {
                // Parameters already blocked by the per-schedule pass keep their state and Info.
                if (param.IsAvailable)
                {
                    // Used by two or more other schedules, so it is always blocked, and the names
                    // of those schedules are appended to the message.
                    if (allParametersWhichWillOverlap.Contains(param.Index))
                    {
                        param.IsAvailable = false;
                        param.Info = CalendarRes.ValidationMessage_ParameterUsedInSchedules + GetScheduleNamesUsingParameter(schedules, functionIdsFromTheSameGroup, param.Index);
                    }
                    else if (allParametersWhichWillOverlapWithinSameDate.Contains(param.Index))
                    {
                        // A date overlap with a single schedule only warns unless blockInvalid is
                        // set; the message lists the schedule names with their dates.
                        param.IsAvailable = !blockInvalid;
                        param.Info = CalendarRes.ValidatonMessage_ParameterOverlapsWithSchedule + GetScheduleNamesAndAvailabilityUsingParameter(schedules, functionIdsFromTheSameGroup, param.Index);
                    }
                }
            }
        }

        /// <summary>
        /// Same rule as SetParameterStatus, but reads matrix pairs: a parameter counts as taken
        /// when another action of the group pairs groupParameter's index with it.
        /// </summary>
        public void SetGroupParmeterStatus(Models.Parameter groupParameter, IEnumerable<Models.Parameter> parameters, Schedule apiSchedule, int scheduleActionId, int functionId)
        {
            if (parameters == null)
            {
                return;
            }

            var functionIdsFromTheSameGroup = GetFunctionIdsFromTheSameGroup(functionId);

            // Keeps only matrix entries whose first index is the group parameter and takes their
            // second index as the used parameter.
            var paramsinUse = apiSchedule.Actions
                .EmptyWhenNull()
                .Where(x => x.Index != scheduleActionId)
                .Where(x => functionIdsFromTheSameGroup.Contains(x.FunctionId))
                .SelectMany(s => s.Matrix.EmptyWhenNull().Where(x => x.SelectedParam1 == groupParameter.Index).Select(group => group.SelectedParam2))
                .Distinct()
                .ToArray();

            foreach (var param in parameters)
            {
                if (paramsinUse.Contains(param.Index))
                {
                    param.IsAvailable = false;
                    param.Info = CalendarRes.Information_ParameterUsedInSchedule;
                }
                else
                {
                    param.IsAvailable = true;
                    param.Info = null;
                }
            }
        }

        /// <summary>
        /// Same overlap and date rules as SetGlobalParameterStatus, applied to the second index of
        /// matrix pairs whose first index is groupParameter's index. The messages here carry no
        /// schedule names.
        /// </summary>
        public void SetGlobalGroupParameterStatus(Models.Parameter groupParameter, IEnumerable<Models.Parameter> parameters, Schedule apiSchedule, int functionId, bool blockInvalid)
        {
            if (parameters == null)
            {
                return;
            }

            var functionIdsFromTheSameGroup = GetFunctionIdsFromTheSameGroup(functionId);

            var schedules = apiService.GetSchedules()
                .Where(x => x.Index != apiSchedule.Index)
                .Where(x => x.Actions.EmptyWhenNull().Any(action => functionIdsFromTheSameGroup.Contains(action.FunctionId)))
                .ToList();

            // An action must contain a matching matrix pair to count, and the per-schedule
            // Distinct again makes Count() a count of schedules.
            var allParametersWhichWillOverlap = schedules
                .SelectMany(s => s.Actions
                    .Where(action => functionIdsFromTheSameGroup.Contains(action.FunctionId) && action.Matrix.EmptyWhenNull().Any(a => a.SelectedParam1 == groupParameter.Index))
                    .SelectMany(p => p.Matrix.EmptyWhenNull().Where(a => a.SelectedParam1 == groupParameter.Index).Select(pair => pair.SelectedParam2)).Distinct()
                    .Select(x => new KeyValuePair<int, int>(x, s.Index)))
                .GroupBy(g => g.Key)
                .Where(x => x.Count() > 1)
                .Select(s => s.Key)
                .ToList();

            var allParametersWhichWillOverlapWithinSameDate = schedules
                .Where(x => x.End >= apiSchedule.Start && x.Start <= apiSchedule.End)
                .SelectMany(s => s.Actions
                    .Where(action => functionIdsFromTheSameGroup.Contains(action.FunctionId) && action.Matrix.EmptyWhenNull().Any(a => a.SelectedParam1 == groupParameter.Index))
                    .SelectMany(p => p.Matrix.EmptyWhenNull().Where(a => a.SelectedParam1 == groupParameter.Index).Select(pair => pair.SelectedParam2)).Distinct()
                    .Select(x => new KeyValuePair<int, int>(x, s.Index)))
                .GroupBy(g => g.Key)
                .Select(s => s.Key)
                .ToList();

            foreach (var param in parameters)
            {
                if (param.IsAvailable)
                {
                    if (allParametersWhichWillOverlap.Contains(param.Index))
                    {
                        param.IsAvailable = false;
                        param.Info = CalendarRes.ValidationMessage_ParameterUsedInSchedules;
                    }
                    else if (allParametersWhichWillOverlapWithinSameDate.Contains(param.Index))
                    {
                        param.IsAvailable = !blockInvalid;
                        param.Info = CalendarRes.ValidatonMessage_ParameterOverlapsWithSchedule;
                    }
                }
            }
        }

        /// <summary>
        /// Lists every schedule in the given set whose group actions select paramId at the first
        /// level, for example " (Night, Weekend)".
        /// </summary>
        private string GetScheduleNamesUsingParameter(IEnumerable<Schedule> schedules, int[] functionsInGroup, int paramId)
        {
            var names = schedules
                .Where(x => x.Actions.EmptyWhenNull().Any(action => functionsInGroup.Contains(action.FunctionId) && action.SelectedParam1.EmptyWhenNull().Any(p => p == paramId)))
                .Select(s => s.Name).ToArray();

            return " (" + string.Join(", ", names) + ")";
        }

        /// <summary>
        /// Same selection as GetScheduleNamesUsingParameter; it scans all given schedules, not only
        /// those overlapping in date, and formats each one as name plus short start and end dates,
        /// joined by "; ".
        /// </summary>
        private string GetScheduleNamesAndAvailabilityUsingParameter(IEnumerable<Schedule> schedules, int[] functionsInGroup, int paramId)
        {
            var names = schedules
                .Where(x => x.Actions.EmptyWhenNull().Any(action => functionsInGroup.Contains(action.FunctionId) && action.SelectedParam1.EmptyWhenNull().Any(p => p == paramId)))
                .Select(s => string.Format("{0} [{1:d} , {2:d}]", s.Name, s.Start, s.End)).ToArray();

            return " (" + string.Join("; ", names) + ")";
        }

        /// <summary>
        /// Returns the function's own id plus every action id sharing its non-zero FunctionGroupId.
        /// For example, id 7 in group 0 gives [7], and id 7 in group 3 together with id 8 in group
        /// 3 gives [7, 8].
        /// </summary>
        private int[] GetFunctionIdsFromTheSameGroup(int functionId)
        {
            var function = apiService.AllActions().FirstOrDefault(x => x.Id == functionId);
            var functionGroupId = function.FunctionGroupId;
            // The Id check keeps the function itself even when its group is 0, since 0 never
            // matches through the group test.
            var functionIdsFromTheSameGroup = apiService.AllActions()
                .Where(x => x.Id == functionId || (x.FunctionGroupId != 0 && x.FunctionGroupId == functionGroupId))
                .Select(s => s.Id)
                .ToArray();
            return functionIdsFromTheSameGroup;
        }
    }
}
