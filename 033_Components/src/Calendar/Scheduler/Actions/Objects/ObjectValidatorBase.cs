/*
 * Builds reusable validation rules for object-screen view models, attaching them to the function,
 * parameter, subparameter and parameter-group properties. Each Default method composes predicate
 * rules in a fixed order with FirstFailed. It then gates the set with OnlyWhen, so a rule set only
 * runs when its limit is positive, its list exists and the view type fits. Derived validators
 * choose which sets to register in their constructor. SelectedParametersInRange and the message
 * builders are shared by the parameter, subparameter and matrix rules.
 */
using System.Linq;
using Components.Api;
using Components.Calendar.Scheduler.Actions.Models;
using Components.Framework.Extensions;
using Components.Framework.Validation;
using Components.Framework.Validation.Rules;

namespace Components.Calendar.Scheduler.Actions.Objects
{
    internal abstract class ObjectValidatorBase<TModel> : ValidatorBase<TModel>
        where TModel : class, IObjectScreenViewModel
    {
        protected void DefaultParameterValidation()
        {
            // EmptyWhenNull keeps this check from failing on a missing list.
            var isAllParametersSelectedOk =
                new PredicateRule<TModel>(
                    m => !m.Parameters.EmptyWhenNull().Any(p => p.IsSelected && !p.IsAvailable),
                    CalendarRes.ValidationMessage_InvalidParameters);

            // Unlike the first rule, this calls Any directly, so it depends on the outer gate's
            // null check on Parameters.
            var atLeastOneMustBeSelected =
                Predicate<TModel>(
                    m => m.Parameters.Any(s => s.IsSelected),
                    CalendarRes.ValidationMessage_NoParametersChosen);

            // The lower bound is fixed at 1. With ParametersSelectMax 3, one to three selections
            // pass, while zero or four fail.
            var maximumAllowedSelectedParameters =
                new PredicateRule<TModel>(
                    m => SelectedParametersInRange(m, p => m.Parameters, min => 1, max => max.ParametersSelectMax),
                    m => BuildMaximumAllowedSelectedParameterMessage(m.ParametersSelectMax));

            // A ParametersSelectMax of 0 switches all parameter checks off.
            var parameters =
                FirstFailed(
                        isAllParametersSelectedOk,
                        atLeastOneMustBeSelected,
                        maximumAllowedSelectedParameters)
                    .OnlyWhen(Is<TModel>(p => p.ParametersSelectMax > 0 && p.Parameters != null));

            AddPropertyRule(m => m.Parameters, parameters);
        }

        protected void DefaultSubParameterValidation()
        {
            var isAllSubParametersSelectedOk =
                new PredicateRule<TModel>(
                    m => !m.SubParameters.EmptyWhenNull().Any(p => p.IsSelected && !p.IsAvailable),
                    CalendarRes.ValidationMessage_InvalidSubParameters);

            // This rule and the next one test the same thing. ViewType picks between them, so Mode
            // views get their own message.
            var atLeastOneMustBeSelected =
                Predicate<TModel>(
                        m => m.SubParameters.Any(s => s.IsSelected),
                        CalendarRes.ValidationMessage_NoSubParametersChosen)
                    .OnlyWhen(Is<TModel>(s => s.ViewType != KnownParameterTypes.Mode));

            var atLeastOneMustBeSelectedForMode =
                Predicate<TModel>(
                        m => m.SubParameters.Any(s => s.IsSelected),
                        CalendarRes.ValidationMessage_NoModeChosen)
                    .OnlyWhen(Is<TModel>(s => s.ViewType == KnownParameterTypes.Mode));

            // The extra null gate repeats the outer one. Its bounds are 1 to
            // SubParametersSelectMax.
            var maximumAllowedSelectedParameters =
                new PredicateRule<TModel>(
                    m => SelectedParametersInRange(m, p => m.SubParameters, min => 1, max => max.SubParametersSelectMax),
                    m => BuildMaximumAllowedSelectedSubParameterMessage(m.SubParametersSelectMax))
                    .OnlyWhen(Is<TModel>(p => p.SubParameters != null));

            // Matrix views are excluded here because their selections live in ParameterGroups and
            // are checked by DefaultMatrixValidation.
            var subParameters =
                FirstFailed(
                        isAllSubParametersSelectedOk,
                        atLeastOneMustBeSelected,
                        atLeastOneMustBeSelectedForMode,
                        maximumAllowedSelectedParameters)
                    .OnlyWhen(Is<TModel>(p => p.SubParametersSelectMax > 0 && p.SubParameters != null && p.ViewType != KnownParameterTypes.Matrix));

            AddPropertyRule(m => m.SubParameters, subParameters);
        }

        protected void DefaultFunctionValidation()
        {
            var isAnyFunctionSelected =
                Predicate<TModel>(
                    m => m.SelectedFunction != null,
                    CalendarRes.ValidationMessage_NoFunctionChosen);

            // This dereferences SelectedFunction, so it is ordered after isAnyFunctionSelected,
            // which covers the null case.
            var isSelectedFunctionValid =
                Predicate<TModel>(
                    m => m.SelectedFunction.IsAvailable,
                    CalendarRes.ValidationMessage_InvalidFunctionChosen);

            var functionSelection =
                   FirstFailed(
                       isAnyFunctionSelected,
                       isSelectedFunctionValid);

            AddPropertyRule(m => m.SelectedFunction, functionSelection);
        }

        protected void DefaultMatrixValidation()
        {
            // Only an upper bound applies per group, and an empty group passes. With a max of 2,
            // groups holding 1 and 3 selections fail on the second group.
            var maximumAllowedParametersInGroup =
                new PredicateRule<TModel>(m => m.ParameterGroups.All(parameterGroup => parameterGroup.Parameters.Count(x => x.IsSelected) <= m.SubParametersSelectMax),
                    m => BuildMaximumAllowedSelectedSubParameterMessage(m.SubParametersSelectMax));
            // The condition reduces to "not selected, or available", so only selected but
            // unavailable entries fail.
            var allSelectedParametersValid =
              new PredicateRule<TModel>(
                    m => m.ParameterGroups.All(parameterGroup => parameterGroup.Parameters.All(x => !x.IsSelected || x.IsSelected && x.IsAvailable)),
                    CalendarRes.ValidationMessage_InvalidParameters);
            var matrixRules =
                FirstFailed(
                        maximumAllowedParametersInGroup, allSelectedParametersValid)
                    .OnlyWhen(Is<TModel>(x => x.ViewType == KnownParameterTypes.Matrix));
            AddPropertyRule(m => m.ParameterGroups, matrixRules);
        }

        /// <summary>
        /// The min and max delegates take the model, so bounds can come from model properties. The
        /// list delegate ignores its argument and returns the list captured from the outer lambda.
        /// Selected count 2 with bounds 1 and 2 gives true, and 3 gives false.
        /// </summary>
        private static bool SelectedParametersInRange(TModel model, System.Func<TModel, System.Collections.Generic.IEnumerable<Parameter>> parameters, System.Func<TModel, int> min, System.Func<TModel, int> max)
        {
            var selectedCount = parameters(model).EmptyWhenNull().Count(p => p.IsSelected);
            return selectedCount >= min(model) && selectedCount <= max(model);
        }

        private static string BuildMaximumAllowedSelectedParameterMessage(int max)
        {
            // The resource string receives the limit as its first placeholder.
            return string.Format(CalendarRes.ValidationMessage_ParametersCountExceeded, max);
        }

        private static string BuildMaximumAllowedSelectedSubParameterMessage(int max)
        {
            return string.Format(CalendarRes.ValidationMessage_SubParametersCountExceeded, max);
        }
    }
}
