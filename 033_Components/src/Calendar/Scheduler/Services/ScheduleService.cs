/*
 * Returns schedules from the API service that overlap a time window, and the indexes of schedules
 * that pass a user filter. The filter narrows one lazy query step by step: chosen schedule
 * indexes, then object types, functions and parameters, and a schedule must pass every criterion
 * that has entries. A criterion with an empty list is skipped. Schedules with null Actions count
 * as having no actions, so they fail any action-based criterion. The query runs once, at the final
 * ToList, and calls the API service for each action it checks.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Components.Api;
using Components.Api.Models;
using Components.Calendar.Scheduler.Filters.Models;
using Components.Framework.AtsApiIntegration;
using Components.Framework.Extensions;
using Action = Components.Api.Models.Action;
using CollectionExtensions = Components.Framework.Extensions.CollectionExtensions;

namespace Components.Calendar.Scheduler.Services
{
    internal class ScheduleService : IScheduleService
    {
        private readonly IMinetecApiService apiService;

        public ScheduleService(IMinetecApiService apiService)
        {
            this.apiService = apiService;
        }

        /// <summary>
        /// A reversed window gives an empty result. The overlap test is inclusive at both ends: a
        /// schedule from 10:00 to 11:00 matches a window from 11:00 to 12:00, because its End
        /// equals the window start.
        /// </summary>
        public IEnumerable<Schedule> GetSchedulesFromTimeSpan(DateTime timeSpanStart, DateTime timeSpanEnd)
        {
            if (timeSpanEnd < timeSpanStart)
            {
                return Enumerable.Empty<Schedule>();
            }

            return apiService.GetSchedules()
                .Where(x => x.Start <= timeSpanEnd && x.End >= timeSpanStart)
                .ToList();
        }

        public List<int> GetScheduleIndexesWithFilterApplied(ScheduleFilter filter)
        {
            // Each step below wraps the query from the step before, so the criteria are combined
            // with AND.
            var allSchedules = apiService.GetSchedules();
            IEnumerable<Schedule> query = allSchedules;
            query = SelectedSchedules(query, filter);
            query = SelectedObjectTypes(query, filter);

            if (filter.SelectedFunctions.Any())
            {
                // A schedule passes if at least one of its actions uses a selected function id.
                query = query
                    .Where(x => CollectionExtensions.EmptyWhenNull(x.Actions)
                    .Any(a => filter.SelectedFunctions.Contains(a.FunctionId)));
            }

            if (filter.SelectedParameters.Any())
            {
                query = query
                    .Where(x => CollectionExtensions.EmptyWhenNull(x.Actions)
                    .Any(a => ActionHasSelectedParameters(filter.SelectedParameters, a)));
            }

            return query.Select(x => x.Index).ToList();
        }

        /// <summary>
        /// A parameter only counts when its CategoryId equals the integer value of the action's
        /// type. For matrix-view functions, the ids are taken from the matrix rows' SelectedParam1.
        /// For other functions, SelectedParam1 itself is searched as a collection of ids.
        /// </summary>
        private bool ActionHasSelectedParameters(List<FilterItem> selectedParameters, Action action)
        {
            var actionType = apiService.GetActionType(action.FunctionId);
            var functionViewType = apiService.GetFunctionViewType(action.FunctionId);

            if (functionViewType == KnownParameterTypes.Matrix)
            {
                return selectedParameters
                    .Where(parameter => parameter.CategoryId == (int)actionType)
                    .Any(parameter => CollectionExtensions.EmptyWhenNull(action.Matrix).Any(x => x.SelectedParam1 == parameter.Id));

            }

            return CollectionExtensions.EmptyWhenNull(selectedParameters)
                    .Where(parameter => parameter.CategoryId == (int)actionType)
                    .Any(parameter => action.SelectedParam1.Contains(parameter.Id));
        }

        private IEnumerable<Schedule> SelectedSchedules(IEnumerable<Schedule> source, ScheduleFilter filter)
        {
            // With no schedules chosen, every schedule is kept.
            if (filter.SelectedSchedules.Count == 0)
            {
                return source;
            }
            return source.Where(x => filter.SelectedSchedules.Contains(x.Index));
        }

        private IEnumerable<Schedule> SelectedObjectTypes(IEnumerable<Schedule> source, ScheduleFilter filter)
        {
            if (filter.SelectedObjectTypes.Count == 0)
            {
                return source;
            }

            // A schedule is kept if any of its actions has a type whose integer value is one of
            // the selected object types.
            return source.Where(schedule =>
                            CollectionExtensions.EmptyWhenNull(schedule.Actions).Any(action =>
                                filter.SelectedObjectTypes.Contains(
                                    (int)apiService.GetActionType(action.FunctionId))));
        }
    }
}
