/*
 * Declares the editor's validation rules, grouped by property. The name rules run only in Add or
 * Edit mode, and the selection rules only in Select mode. The time rules bind StartTime and
 * EndTime together: both must be filled or both empty, start must come before end, and each must
 * stay within its bound. FirstFailed groups several rules under one property.
 */
using Components.Calendar.ModifySchedule.SpecialDays.ModifySpecialDay.Models;
using Components.Framework.Validation;

namespace Components.Calendar.ModifySchedule.SpecialDays.ModifySpecialDay
{
    internal sealed class ModifySpecialDayViewModelValidator : ValidatorBase<IModifySpecialDayViewModel>
    {
        public ModifySpecialDayViewModelValidator()
        {
            // The name must be non-empty, contain no '#', and be at most 16 characters. OnlyWhen
            // is applied to the whole And chain, so in Select mode none of these checks run.
            var notEmptySpecialDayNameRule = Predicate(m => !string.IsNullOrEmpty(m.SpecialDayName), CalendarRes.ValidationMessage_NameEmpty)
                .And(StringIsValid(
                    m => m.SpecialDayName,
                    x => !x.Contains("#"),
                    _ => CalendarRes.ValidationMessage_NameWithHash))
                .And(StringMaxLengthIsValid(
                    m => m.SpecialDayName,
                    16,
                    CalendarRes.ValidationMessage_NameMaxLenghtExceeded))
                    .OnlyWhen(Is(m => m.CurrentSelectionMode == SpecialDaySelectionMode.Add || m.CurrentSelectionMode == SpecialDaySelectionMode.Edit));

            // This rule and the next form a pair, and each fires only when the other time is set.
            // For example, StartTime 480 with EndTime null passes here but fails the EndTime rule.
            var startTimeRule = Predicate(m => m.StartTime.HasValue, CalendarRes.ValidationMessage_StartAndEndTimeBothFilledOrEmpty)
                .OnlyWhen(Is(m => m.EndTime.HasValue));

            var endTimeRule = Predicate(m => m.EndTime.HasValue, CalendarRes.ValidationMessage_StartAndEndTimeBothFilledOrEmpty)
                .OnlyWhen(Is(m => m.StartTime.HasValue));

            // The comparison is strict, so equal times such as 600 and 600 fail.
            var timeIntervalRule = Predicate(m => m.StartTime < m.EndTime, CalendarRes.ValidationMessage_EndTimeBeforeStartTime)
                .OnlyWhen(Is(m => m.EndTime.HasValue && m.StartTime.HasValue));

            var canSelectSpecialDayRule = NotNull(m => m.SelectedSpecialDay, CalendarRes.ValidationMessage_SpecialDayIsNotSelected)
                .OnlyWhen(Is(m => m.CurrentSelectionMode == SpecialDaySelectionMode.Select));

            // An empty time passes both range checks. A start of 1440 (24 hours of minutes) or
            // more is rejected, and so is an end of 0 or less.
            var startTimeInRange = Predicate(m => !m.StartTime.HasValue || m.StartTime.Value < 1440, CalendarRes.ValidationMessage_StartTimeInRange);
            var endTimeInRange = Predicate(m => !m.EndTime.HasValue || m.EndTime.Value > 0, CalendarRes.ValidationMessage_EndTimeInRange);

            // The null check in OnlyWhen keeps SelectedSpecialDay.IsAvailable from being read on a
            // null selection.
            var isAlreadyAvailable =
                 Predicate(m => m.SelectedSpecialDay.IsAvailable, CalendarRes.Information_SpecialDayAlreadyInSchedule)
                .OnlyWhen(Is(m => m.SelectedSpecialDay != null && m.CurrentSelectionMode == SpecialDaySelectionMode.Select && m.CanSelectSpecialDay));

            AddPropertyRule(m => m.SpecialDayName, notEmptySpecialDayNameRule);
            AddPropertyRule(m => m.SelectedSpecialDay, FirstFailed(canSelectSpecialDayRule, isAlreadyAvailable));
            AddPropertyRule(m => m.StartTime, FirstFailed(startTimeRule, timeIntervalRule, startTimeInRange));
            AddPropertyRule(m => m.EndTime, FirstFailed(endTimeRule, timeIntervalRule, endTimeInRange));
        }
    }
}
