/*
 * Validates the schedule dialog: each child view model is checked through its own property rule,
 * and the actions also get a cross-schedule check. That check looks at the other schedules from
 * the API service for parameters used by functions in the same group. A parameter fails when more
 * than one other schedule uses it, or when a schedule using it overlaps the edited date range. A
 * failing action has its Error text set, and the predicate then fails with a general
 * invalid-actions message.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Components.Api;
using Components.Api.Models;
using Components.Calendar.ModifySchedule.Actions;
using Components.Framework;
using Components.Framework.AtsApiIntegration;
using Components.Framework.Extensions;
using Components.Framework.Validation;
using Components.Framework.Validation.Rules;

namespace Components.Calendar.ModifySchedule
{
    internal sealed class ModifyScheduleViewModelValidator : ValidatorBase<IModifyScheduleViewModel>
    {
        private readonly IMinetecApiService apiService;

        public ModifyScheduleViewModelValidator(IMinetecApiService apiService)
        {
            this.apiService = apiService;
            // Each child view model is validated as a property of the dialog view model.
            AddPropertyRule(m => m.GeneralInfoViewModel,
                new PropertyValidationRule<IModifyScheduleViewModel>(m => m.GeneralInfoViewModel, null));
            AddPropertyRule(p => p.TimeframeListViewModel, FirstFailed(
                new PropertyValidationRule<IModifyScheduleViewModel>(m => m.TimeframeListViewModel, null)));
            // The cross-schedule predicate is added to the action list property after that
            // property's own rule.
            var validateActions = Predicate(ValidateParametersBetweenSchedules,
                    CalendarRes.ValidationMessage_InvalidActions);
            AddPropertyRule(p => p.ActionListViewModel, FirstFailed(
                new PropertyValidationRule<IModifyScheduleViewModel>(m => m.ActionListViewModel, null), validateActions));
            AddPropertyRule(p => p.SpecialDayListViewModel,
                new PropertyValidationRule<IModifyScheduleViewModel>(m => m.SpecialDayListViewModel, null));
        }

        private bool ValidateParametersBetweenSchedules(IModifyScheduleViewModel viewModel)
        {
            // With no action list or no actions, nothing can clash and the check passes.
            if (viewModel.ActionListViewModel == null || viewModel.ActionListViewModel.Actions.IsNullOrEmpty())
            {
                return true;
            }
            bool isActionListCorrect = true;
            // Actions that already carry an error are skipped. The non-short-circuit &= still
            // checks every remaining action, so each can get its own Error text.
            foreach (var actionViewModel in viewModel.ActionListViewModel.Actions
                .Where(x => string.IsNullOrEmpty(x.Error)))
            {
                isActionListCorrect &= ValidateAction(viewModel, actionViewModel);
            }
            return isActionListCorrect;
        }

        private bool ValidateAction(IModifyScheduleViewModel viewModel, ActionViewModel actionViewModel)
        {
            // The action's function is looked up in the full action list to find its group.
            var functionInfo = apiService.AllActions().FirstOrDefault(x => x.Id == actionViewModel.Action.FunctionId);
            var functionGroupId = functionInfo.FunctionGroupId;
            var functionIdsFromTheSameGroup = apiService
                .AllActions()
                .Where(x => functionGroupId != 0 && x.FunctionGroupId == functionGroupId || x.Id == actionViewModel.Action.FunctionId)
                .Select(s => s.Id)
                .ToArray();
            // Matrix functions compare parameter pairs, and other functions compare single
            // parameter ids.
            if (apiService.GetFunctionViewType(actionViewModel.Action.FunctionId) == KnownParameterTypes.Matrix)
            {
                foreach (var p in actionViewModel.Action.Matrix.EmptyWhenNull())
                {
                    // For each pair in the edited action, this collects the other schedules that
                    // have a same-group action holding an equal Param1/Param2 pair.
                    var countWithOverlaps = apiService.GetSchedules()
                        .Where(x => x.Index != viewModel.ScheduleIndex)
                        .Where(schedule => schedule.Actions.EmptyWhenNull()
                            .Where(action => functionIdsFromTheSameGroup.Contains(action.FunctionId))
                            .Any(action => action.Matrix.EmptyWhenNull()
                                .Any(intPair => p.SelectedParam1 == intPair.SelectedParam1 && p.SelectedParam2 == intPair.SelectedParam2))).ToList();
                    // A pair already used by two or more other schedules fails whatever the dates.
                    if (countWithOverlaps.Count > 1)
                    {
                        actionViewModel.Error = CalendarRes.ValidationMessage_ParameterUsedInSchedules;
                        return false;
                    }
                    // A pair used by one other schedule fails only if the date ranges intersect.
                    // The bounds are inclusive, so a schedule ending on the edited start date
                    // counts as an overlap.
                    if (countWithOverlaps.Any(a => a.Start <= viewModel.GeneralInfoViewModel.EndDate && a.End >= viewModel.GeneralInfoViewModel.StartDate))
                    {
                        actionViewModel.Error = CalendarRes.ValidatonMessage_ParameterOverlapsWithSchedule;
                        return false;
                    }
                }
                return true;
            }
            // Builds a map from parameter id to the other schedules using it through same-group
            // actions. Distinct stops one schedule from being listed twice for the same id.
            var groupedByParam = apiService.GetSchedules()
                .Where(x => x.Index != viewModel.ScheduleIndex)
                .SelectMany(schedule => schedule.Actions.EmptyWhenNull()
                .Where(action => functionIdsFromTheSameGroup.Contains(action.FunctionId))
                .SelectMany(p => p.SelectedParam1.EmptyWhenNull()).Distinct().Select(paramId => new KeyValuePair<int, Schedule>(paramId, schedule)))
                .GroupBy(g => g.Key).ToDictionary(x => x.Key, x => x.Select(s => s.Value).ToList());
            // For example, if parameter 7 maps to schedules 2 and 4, the action fails as used in
            // several schedules. If it maps to schedule 2 alone, the action fails only when
            // schedule 2's range intersects the edited one.
            foreach (var item in actionViewModel.Action.SelectedParam1.EmptyWhenNull())
            {
                if (groupedByParam.ContainsKey(item))
                {
                    var schedulesOfKnownParam = groupedByParam[item];
                    if (schedulesOfKnownParam.Count() > 1)
                    {
                        actionViewModel.Error = CalendarRes.ValidationMessage_ParameterUsedInSchedules;
                        return false;
                    }
                    if (schedulesOfKnownParam
                        .Any(a => a.Start <= viewModel.GeneralInfoViewModel.EndDate && a.End >= viewModel.GeneralInfoViewModel.StartDate))
                    {
                        actionViewModel.Error = CalendarRes.ValidatonMessage_ParameterOverlapsWithSchedule;
                        return false;
                    }
                }
            }
            return true;
        }
    }
}
