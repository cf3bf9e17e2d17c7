/*
 * Builds the display rows for a schedule's actions from data fetched through the API service. For
 * each action it looks up the upper-cased function name and the action type description. It also
 * builds parameter and sub-parameter summaries: comma-separated descriptions after a bold label.
 * Depending on the function's view type and on whether the action has explicit selections, the ids
 * come either from the action's matrix entries or from its selected-parameter lists.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Components.Api;
using Components.Api.Models;
using Components.Calendar.Scheduler.DetailPanels.Modes.Actions.Models;
using Components.Framework.AtsApiIntegration;
using Components.Framework.Extensions;

namespace Components.Calendar.Scheduler.DetailPanels.Modes.Actions.Data
{
    internal class ActionsService : IActionsService
    {
        private readonly IMinetecApiService apiService;

        public ActionsService(IMinetecApiService apiService)
        {
            this.apiService = apiService;
        }

        public IList<ActionItem> GetActionsList(int scheduleId)
        {
            var schedule = apiService.GetSchedule(scheduleId);
            if (schedule == null)
            {
                // Both a missing schedule and an empty action list give null rather than an empty
                // list, so callers have to handle null.
                return null;
            }

            var actions = schedule.Actions;
            if (actions == null || actions.Count == 0)
            {
                return null;
            }

            return BuildActionItems(actions);
        }

        private string BuildParametersString(int functionId, Api.Models.Action action)
        {
            string parametersString;

            // The matrix is used only when the function's view type is Matrix and no first
            // parameters are selected explicitly. In every other case the selected list is used,
            // even if it is empty.
            if (apiService.GetFunctionViewType(action.FunctionId) == KnownParameterTypes.Matrix && action.SelectedParam1.IsNullOrEmpty())
            {
                // Here descriptions are deduplicated after lookup and stay in matrix order without
                // sorting. Two matrix entries whose ids map to the same description therefore show
                // it once.
                var distinctMatrix = action.Matrix.EmptyWhenNull()
                                           .Select(doorGr => apiService.Parameter1Description(functionId, doorGr.SelectedParam1))
                                           .Distinct()
                                           .ToArray();

                parametersString = string.Join(", ", distinctMatrix);
            }
            else
            {
                // Ids are sorted before lookup. For example, SelectedParam1 of 5 and 2 lists the
                // description of 2 first.
                var parameterDescriptions = action.SelectedParam1.EmptyWhenNull()
                                                  .OrderBy(p => p)
                                                  .Select(parameterId => apiService.Parameter1Description(functionId, parameterId))
                                                  .ToArray();

                parametersString = string.Join(", ", parameterDescriptions);
            }

            // The result carries inline bold markup, such as "<b>label</b>: A, B". An empty
            // selection still produces the label with nothing after the colon.
            return $"<b>{CalendarRes.Parameters}</b>: {parametersString}";
        }

        private string BuildSubParametersString(int functionId, Api.Models.Action action)
        {
            // Unlike the parameters line, the sub-parameters line is left out completely, as an
            // empty string, when the action has neither second parameters nor matrix entries.
            if (action.SelectedParam2.IsNullOrEmpty() && action.Matrix.IsNullOrEmpty())
            {
                return string.Empty;
            }

            string subParsString;

            if (apiService.GetFunctionViewType(action.FunctionId) == KnownParameterTypes.Matrix && action.SelectedParam2.IsNullOrEmpty())
            {
                // Unlike the first-parameter matrix case, ids are deduplicated and sorted here
                // before lookup, so the descriptions follow ascending id order.
                var distinctIds = action.Matrix.EmptyWhenNull()
                                        .Select(s => s.SelectedParam2)
                                        .Distinct()
                                        .OrderBy(s => s);

                var parameterDescriptions = distinctIds.Select(subParameterId => apiService.Parameter2Description(functionId, subParameterId)).ToArray();
                subParsString = string.Join(", ", parameterDescriptions);
            }
            else
            {
                var parameterDescriptions = action.SelectedParam2.EmptyWhenNull()
                                                  .OrderBy(s => s)
                                                  .Select(s => apiService.Parameter2Description(functionId, s))
                                                  .ToArray();
                subParsString = string.Join(", ", parameterDescriptions);
            }

            return $"<b>{CalendarRes.SubParameters}</b>: {subParsString}";
        }

        private IList<ActionItem> BuildActionItems(IEnumerable<Api.Models.Action> scheduleActions)
        {
            // ToList makes all API lookups for names, types and parameters run once, at build
            // time, instead of on each enumeration.
            return scheduleActions.Select(action => new ActionItem(action)
                                  {
                                      FunctionName = apiService.FunctionDescription(action.FunctionId).ToUpper(),
                                      Parameters = BuildParametersString(action.FunctionId, action),
                                      SubParameters = BuildSubParametersString(action.FunctionId, action),
                                      TypeName = apiService.ActionTypeDescription(apiService.GetActionType(action.FunctionId)),
                                  })
                                  .ToList();
        }
    }
}
