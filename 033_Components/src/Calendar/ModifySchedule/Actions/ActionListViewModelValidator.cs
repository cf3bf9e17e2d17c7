/*
 * Validates the action list of a schedule screen, with the constructor registering one predicate
 * rule on Actions. Each action first runs through a fixed chain of single-action checks that stops
 * at the first failure, and that failing check writes the action's IsValid and Error. Three
 * whole-list checks then run and may mark more actions invalid. Function metadata such as view
 * type, parameter limits and function group is fetched from the api service inside the checks.
 */
namespace Components.Calendar.ModifySchedule.Actions
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using Components.Api;
    using Components.Api.Models;
    using Components.Framework.AtsApiIntegration;
    using Components.Framework.Extensions;
    using Components.Framework.Validation;

    internal sealed class ActionListViewModelValidator : ValidatorBase<IActionListViewModel>
    {
        private readonly IMinetecApiService apiService;

        public ActionListViewModelValidator(IMinetecApiService apiService)
        {
            this.apiService = apiService;
            var actionsRule = Predicate<IActionListViewModel>(m => this.ValidateActions(m.Actions),
                CalendarRes.ValidationMessage_InvalidActions);
            this.AddPropertyRule(m => m.Actions, actionsRule);
        }

        /// <summary>
        /// A null or empty list is valid, so a schedule may have no actions.
        /// </summary>
        private bool ValidateActions(ICollection<ActionViewModel> actions)
        {
            if (actions == null || actions.Count == 0)
            {
                return true;
            }

            var actionsValid = true;
            foreach (var action in actions)
            {
                // Error is cleared only when every check passes; on failure the message set by the
                // failing check is kept.
                if (this.ValidateAction(actions, action))
                {
                    action.Error = null;
                }

                actionsValid &= action.IsValid;
            }

            // The &= operator does not short-circuit, so all three cross-action checks run and
            // mark their actions even after an earlier failure.
            actionsValid &= this.ActionFunctionsShouldNotBeFromTheSameGroup(actions);
            actionsValid &= this.ActionParametersShouldNotBeUsedTwiceInDifferentActions(actions);
            actionsValid &= this.DoorGroupActionInScheduleShouldHaveDistinctFunction(actions);

            return actionsValid;
        }

        /// <summary>
        /// IsValid is overwritten by each check in turn, so it ends true only if all pass. The
        /// order matters: the function must be selected before checks that query limits by
        /// FunctionId.
        /// </summary>
        private bool ValidateAction(ICollection<ActionViewModel> allActions, ActionViewModel action)
        {
            foreach (var isValid in this.GetAllSingleActionValidators())
            {
                action.IsValid = isValid(allActions, action);
                if (!action.IsValid)
                {
                    return false;
                }
            }

            return true;
        }

        private IEnumerable<Func<ICollection<ActionViewModel>, ActionViewModel, bool>> GetAllSingleActionValidators()
        {
            yield return this.NameShouldBeValid;
            yield return this.FunctionShouldBeSelected;
            yield return this.ParametersShouldBeSelected;
            yield return this.ActionParametersCountInRange;
            yield return this.ActionDoorsInDoorGrpCountInRange;
            yield return this.ActionSubParametersCountInRange;
            yield return this.DoorGroupShouldHaveAtLeastOneGroupWithParameters;
        }

        /// <summary>
        /// If any two Matrix-type actions share a FunctionId, every Matrix-type action is flagged,
        /// not only the duplicates. Example: A and B both use function 9 and C uses 10, all three
        /// Matrix, so all three are flagged.
        /// </summary>
        private bool DoorGroupActionInScheduleShouldHaveDistinctFunction(ICollection<ActionViewModel> actions)
        {
            var doorGroupsViewModels = actions
                .Where(x => this.apiService.GetFunctionViewType(x.Action.FunctionId) == KnownParameterTypes.Matrix)
                .ToList();

            var sameFunctionsIds = doorGroupsViewModels
                .GroupBy(x => x.Action.FunctionId)
                .Select(x => x.Count())
                .Any(x => x > 1);

            if (!sameFunctionsIds)
            {
                return true;
            }

            foreach (var futureDuplicateFunctionAction in doorGroupsViewModels)
            {
                // This overwrites any earlier IsValid and Error without checking the current
                // state.
                futureDuplicateFunctionAction.IsValid = false;
                futureDuplicateFunctionAction.Error = CalendarRes.ValidationMessage_InvalidFunctionChosen;
            }

            return false;
        }

        /// <summary>
        /// A name must be 1 to 16 characters and contain no '#'; for example, "Gate#1" fails.
        /// </summary>
        private bool NameShouldBeValid(ICollection<ActionViewModel> allActions, ActionViewModel action)
        {
            var actionToValidate = action.Action;
            if (string.IsNullOrEmpty(actionToValidate.Name))
            {
                action.Error = CalendarRes.ValidationMessage_NameEmpty;
                return false;
            }

            if (actionToValidate.Name.Length > 16)
            {
                action.Error = CalendarRes.ValidationMessage_NameMaxLenghtExceeded;
                return false;
            }

            if (actionToValidate.Name.Contains("#"))
            {
                action.Error = CalendarRes.ValidationMessage_NameWithHash;
                return false;
            }

            return true;
        }

        /// <summary>
        /// A FunctionId of 0 or less counts as no function chosen.
        /// </summary>
        private bool FunctionShouldBeSelected(ICollection<ActionViewModel> allActions, ActionViewModel action)
        {
            if (action.Action.FunctionId > 0)
            {
                return true;
            }

            action.Error = CalendarRes.ValidationMessage_NoFunctionChosen;
            return false;
        }

        /// <summary>
        /// Non-empty SelectedParam1 passes for any function. Otherwise only a Matrix function can
        /// pass, and only through non-empty Matrix pairs, and each case gets its own message.
        /// </summary>
        private bool ParametersShouldBeSelected(ICollection<ActionViewModel> allActions, ActionViewModel action)
        {
            var actionToValidate = action.Action;

            var areParamtersSelected = actionToValidate.SelectedParam1 != null && actionToValidate.SelectedParam1.Count > 0;

            if (areParamtersSelected)
            {
                return true;
            }

            var isDoorGroupFunction =
                this.apiService.GetFunctionViewType(actionToValidate.FunctionId) == KnownParameterTypes.Matrix;

            if (isDoorGroupFunction)
            {
                var areDoorGroupsParametersSelected = actionToValidate.Matrix != null && actionToValidate.Matrix.Count > 0;
                if (areDoorGroupsParametersSelected)
                {
                    return true;
                }

                action.Error = CalendarRes.ValidationMesage_EmptyGroup;
                return false;
            }

            action.Error = CalendarRes.ValidationMessage_NoParametersChosen;
            return false;
        }

        private bool ActionParametersCountInRange(ICollection<ActionViewModel> allActions, ActionViewModel actionViewModel)
        {
            var actionToValidate = actionViewModel.Action;
            // For Matrix functions the count is the number of distinct door groups
            // (SelectedParam1) among the pairs. For example, pairs (1,3), (1,4) and (2,5) give 2,
            // which must lie between 1 and GetFunctionMaxParam.
            var selectedParametersCount = this.apiService.GetFunctionViewType(actionViewModel.Action.FunctionId) == KnownParameterTypes.Matrix
                ? actionToValidate.Matrix.EmptyWhenNull().GroupBy(x => x.SelectedParam1).Count()
                : actionToValidate.SelectedParam1.EmptyWhenNull().Count();

            if (selectedParametersCount >= 1 &&
                selectedParametersCount <= this.apiService.GetFunctionMaxParam(actionToValidate.FunctionId))
            {
                return true;
            }

            actionViewModel.Error = CalendarRes.ValidationMessage_WrongNumberOfParameters;
            return false;
        }

        /// <summary>
        /// This check is skipped for Matrix functions, whose subparameters live in Matrix pairs and
        /// are checked per door group instead.
        /// </summary>
        private bool ActionSubParametersCountInRange(ICollection<ActionViewModel> allActions, ActionViewModel actionViewModel)
        {
            var isMatrix = this.apiService.GetFunctionViewType(actionViewModel.Action.FunctionId) == KnownParameterTypes.Matrix;
            if (isMatrix)
            {
                return true;
            }

            var actionToValidate = actionViewModel.Action;
            var functionMaxSubParameter = this.apiService.GetFunctionMaxSubParam(actionToValidate.FunctionId);
            // A maximum of 0 means the function takes no subparameters, so any selection passes.
            if (functionMaxSubParameter == 0)
            {
                return true;
            }

            var selectedSubParameters = actionToValidate.SelectedParam2.EmptyWhenNull().Count();
            var isSubParamertersCountCorrect = selectedSubParameters >= 1 && selectedSubParameters <= functionMaxSubParameter;

            if (isSubParamertersCountCorrect)
            {
                return true;
            }

            actionViewModel.Error = CalendarRes.ValidationMessage_WrongNumberOfSubparameters;
            return false;
        }

        /// <summary>
        /// At least one pair needs both values non-zero, because a zero in either value counts as
        /// not selected.
        /// </summary>
        private bool DoorGroupShouldHaveAtLeastOneGroupWithParameters(ICollection<ActionViewModel> allActions, ActionViewModel actionViewModel)
        {
            var isMatrix = this.apiService.GetFunctionViewType(actionViewModel.Action.FunctionId) == KnownParameterTypes.Matrix;
            if (!isMatrix)
            {
                return true;
            }

            var isAnySubParameterSelected = actionViewModel.Action.Matrix.EmptyWhenNull().Any(a => a.SelectedParam1 != 0 && a.SelectedParam2 != 0);
            if (!isAnySubParameterSelected)
            {
                actionViewModel.Error = CalendarRes.ValidationMessage_NoSubParametersChosen;
            }

            return isAnySubParameterSelected;
        }

        /// <summary>
        /// Each door group (SelectedParam1) may hold at most GetFunctionMaxSubParam pairs. With a
        /// maximum of 2, the pairs (1,3), (1,4) and (1,5) give group 1 a count of 3, which fails.
        /// </summary>
        private bool ActionDoorsInDoorGrpCountInRange(ICollection<ActionViewModel> allActions, ActionViewModel actionViewModel)
        {
            var functionIsMatrix = this.apiService.GetFunctionViewType(actionViewModel.Action.FunctionId) == KnownParameterTypes.Matrix;
            if (!functionIsMatrix)
            {
                return true;
            }

            var actionToValidate = actionViewModel.Action;
            var doorCountInEachDoorGroup = actionToValidate.Matrix.EmptyWhenNull().GroupBy(x => x.SelectedParam1).Select(g => g.Count()).ToList();
            // No pairs returns false without setting an Error, though
            // ActionParametersCountInRange, run earlier, already rejects an empty Matrix with
            // count 0.
            if (doorCountInEachDoorGroup.Count == 0)
            {
                return false;
            }

            var maxDoorNumber = this.apiService.GetFunctionMaxSubParam(actionToValidate.FunctionId);
            if (doorCountInEachDoorGroup.Any(x => x > maxDoorNumber))
            {
                actionViewModel.Error = CalendarRes.ValidationMessage_WrongNumberOfSubparameters;
                return false;
            }

            return true;
        }

        /// <summary>
        /// Only the DoorGroupAccess function group is considered, and function ids with no matching
        /// metadata are dropped. If two or more different functions of that group are used, every
        /// action using any of them is flagged. Example: functions 20 and 21 in group 9 flag all
        /// their actions, while two actions both using 20 count as one function here.
        /// </summary>
        private bool ActionFunctionsShouldNotBeFromTheSameGroup(ICollection<ActionViewModel> allActions)
        {
            var allActionInfo = this.apiService.AllActions().EmptyWhenNull();
            var chosenInvalidFunctions = allActions.Select(s => s.Action.FunctionId)
                .Distinct()
                .Select(s => allActionInfo.FirstOrDefault(x => x.Id == s))
                .Where(x => x != null && x.FunctionGroupId == (int)KnownFunctionsGroups.DoorGroupAccess)
                .GroupBy(g => g.FunctionGroupId)
                .Where(g => g.Count() > 1)
                .SelectMany(s => s.Select(p => p.Id))
                .Distinct()
                .ToList();

            var invalidFunctions = allActions.Where(x => chosenInvalidFunctions.Contains(x.Action.FunctionId));
            var scheduleValid = true;
            foreach (var invalidFunction in invalidFunctions)
            {
                // An action already invalid keeps its earlier message, but the schedule still
                // fails.
                if (invalidFunction.IsValid)
                {
                    invalidFunction.IsValid = false;
                    invalidFunction.Error = CalendarRes.ValidationMessage_InvalidFunctionChosen;
                }

                scheduleValid = false;
            }

            return scheduleValid;
        }

        /// <summary>
        /// Actions are grouped by function group, and unknown groups (NotSet) are skipped. Within a
        /// group, a SelectedParam1 value that appears more than once across its actions, or twice
        /// in one list, is a duplicate. Example: area actions with [1,2] and [2,3] share 2, so both
        /// are flagged. Matrix pairs are not considered here.
        /// </summary>
        private bool ActionParametersShouldNotBeUsedTwiceInDifferentActions(ICollection<ActionViewModel> allActions)
        {
            var invalidFunctions = allActions.Select(x => x.Action)
                .GroupBy(x => this.GetFunctionGroupId(x.FunctionId))
                .Where(x => x.Key != KnownFunctionsGroups.NotSet)
                .Select(s => new {
                    FunctionGroup = s.Key,
                    FunctionIds = s.Select(actionInfo => actionInfo.FunctionId).Distinct().ToArray(),
                    DuplicatedParameters = s.SelectMany(selectedParameters => selectedParameters.SelectedParam1.EmptyWhenNull())
                        .GroupBy(g => g)
                        .Where(grouppedParameters => grouppedParameters.Count() > 1)
                        .Select(groupedParamter => groupedParamter.Key)
                        .ToList(),
                })
                .ToList();

            // This query is lazy and runs during the foreach, which is fine because its predicate
            // reads only Action and not the IsValid being changed.
            var invalidActions = allActions.Where(x =>
                    invalidFunctions.Any(invalidFunction => invalidFunction.FunctionIds.Contains(x.Action.FunctionId) &&
                                             x.Action.SelectedParam1.EmptyWhenNull().Any(invalidFunction.DuplicatedParameters.Contains)));
            var sheduleValid = true;
            foreach (var invalidAction in invalidActions)
            {
                if (invalidAction.IsValid)
                {
                    invalidAction.IsValid = false;
                    invalidAction.Error = CalendarRes.ValidationMessege_DuplicatedParameters;
                }

                sheduleValid = false;
            }

            return sheduleValid;
        }

        /// <summary>
        /// The action list is fetched again on each call, once per action in the grouping above. A
        /// missing id maps to NotSet, and any other group id is cast as is.
        /// </summary>
        private KnownFunctionsGroups GetFunctionGroupId(int functionId)
        {
            var allActionInfo = this.apiService.AllActions().EmptyWhenNull();
            var actionInfo = allActionInfo.FirstOrDefault(x => x.Id == functionId);
            if (actionInfo == null)
            {
                return KnownFunctionsGroups.NotSet;
            }

            return (KnownFunctionsGroups)actionInfo.FunctionGroupId;
        }
    }
}
