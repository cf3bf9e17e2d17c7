/*
 * Defines the validation rules for the general-info form. The name must be non-empty, free of '#'
 * and at most 16 characters, and the description at most 99. Dates must be present, lie between
 * MinDate and MaxDate, and be in the right order. For non-recurrent schedules, the start time must
 * be present, fall within the day and come before the end time. Some rules are shared between
 * properties, so StartDate and EndDate, or StartTime and EndTime, report the same ordering
 * failure.
 */
using Components.Framework.Validation;
using Components.Framework.Validation.Extensions;
using System;

namespace Components.Calendar.ModifySchedule.GeneralInfo
{
    internal sealed class GeneralInfoViewModelValidator : ValidatorBase<IGeneralInfoViewModel>
    {
        public GeneralInfoViewModelValidator()
        {

            IValidationRule nameNotNullOrEmptyAndValidCharacter = ValidationRuleExtenstions.And(StringNotNullOrEmpty(m => m.Name, CalendarRes.ValidationMessage_NameEmpty),
                StringIsValid(m => m.Name, v => !v.Contains("#"), v => CalendarRes.ValidationMessage_NameWithHash));

            IValidationRule nameMaxLenghtIsValid = StringMaxLengthIsValid(m => m.Name, 16, CalendarRes.ValidationMessage_NameMaxLenghtExceeded);

            // A start time is required only for a non-recurrent schedule whose end time is already
            // filled in.
            IValidationRule startTimeNotOnlyIfStartTimeNotPassed = ValidationRuleExtenstions.OnlyWhen(Predicate((IGeneralInfoViewModel m) => m.StartTime != null, CalendarRes.ValidationMessage_EmptyStartTime), Is((IGeneralInfoViewModel m) => !m.IsRecurrent && m.EndTime != null));

            // Lifted comparisons with a null date evaluate to false, so these bounds fail on empty
            // dates; the emptiness rule is listed ahead of them in FirstFailed.
            IValidationRule startDateLessFromMaxDate = Predicate((IGeneralInfoViewModel m) => m.StartDate <= m.MaxDate, m => string.Format(CalendarRes.ValidatonMessage_StartDateCantBeLaterThan, m.MaxDate.ToShortDateString()));
            IValidationRule endDateLessFromMaxDate = Predicate((IGeneralInfoViewModel m) => m.EndDate <= m.MaxDate, m => string.Format(CalendarRes.ValidatonMessage_EndDateCantBeLaterThan, m.MaxDate.ToShortDateString()));

            IValidationRule startDateGreaterFromMinDate = Predicate((IGeneralInfoViewModel m) => m.StartDate >= m.MinDate, m => string.Format(CalendarRes.ValidatonMessage_StartDateCantBeEarlierThan, m.MinDate.ToShortDateString()));
            IValidationRule endDateGreaterFromMinDate = Predicate((IGeneralInfoViewModel m) => m.EndDate >= m.MinDate, m => string.Format(CalendarRes.ValidatonMessage_EndDateCantBeEarlierThan, m.MinDate.ToShortDateString()));

            // Applies only to a non-recurrent schedule on a single day with both times set. For
            // example, start 600 and end 540 fails, and equal times also fail because the test is
            // strict.
            IValidationRule endTimeLessThanStartTime = ValidationRuleExtenstions.OnlyWhen(Predicate((IGeneralInfoViewModel m) => m.StartTime < m.EndTime && m.StartTime != null && m.EndTime != null, CalendarRes.ValidationMessage_EndTimeBeforeStartTime), Is((IGeneralInfoViewModel m) => !m.IsRecurrent
                && m.EndTime != null && m.StartTime != null && m.StartDate == m.EndDate));
            // The start must be at most 1439, the last minute of a 1440-minute day.
            IValidationRule startTimeInRange = ValidationRuleExtenstions.OnlyWhen(Predicate((IGeneralInfoViewModel m) => m.StartTime <= 1439 && m.StartTime != null,
                CalendarRes.ValidationMessage_StartTimeInRange), Is((IGeneralInfoViewModel m) => !m.IsRecurrent && m.StartTime != null));

            // Recurrent schedules need StartDate strictly before EndDate, while the non-recurrent
            // rule below allows the same day. Both rules are skipped when a date is empty or
            // EndDate is DateTime.MinValue.
            IValidationRule notOnlyIfEndDateIsSmallerThanStaertDateRecurrentOn = ValidationRuleExtenstions.OnlyWhen(Predicate((IGeneralInfoViewModel p) => p.StartDate < p.EndDate && p.StartDate != null && p.EndDate != null,
                CalendarRes.ValidationMessage_EndDateBeforeStartDate), Is((IGeneralInfoViewModel m) => m.IsRecurrent && m.StartDate != null && m.EndDate != null && m.EndDate != DateTime.MinValue));
            IValidationRule notOnlyIfEndDateIsSmallerThanStaertDateRecurrentOff = ValidationRuleExtenstions.OnlyWhen(Predicate((IGeneralInfoViewModel p) => p.StartDate <= p.EndDate && p.StartDate != null && p.EndDate != null,
               CalendarRes.ValidationMessage_EndDateBeforeStartDate), Is((IGeneralInfoViewModel m) => !m.IsRecurrent && m.StartDate != null && m.EndDate != null && m.EndDate != DateTime.MinValue));

            IValidationRule startDateEmpty = Predicate((IGeneralInfoViewModel m) => m.StartDate != null, CalendarRes.ValidationMessage_EmptyStartDate);
            IValidationRule endDateEmpty = Predicate((IGeneralInfoViewModel m) => m.EndDate != null, CalendarRes.ValidationMessage_EmptyEndDate);

            AddPropertyRule(m => m.Name, ValidationRuleExtenstions.And(nameNotNullOrEmptyAndValidCharacter, nameMaxLenghtIsValid));
            // Each date rule lists emptiness first, then the lower and upper bounds, then
            // ordering; only one of the two ordering rules is active for a given IsRecurrent
            // value.
            AddPropertyRule(m => m.StartDate, FirstFailed(startDateEmpty, startDateGreaterFromMinDate, startDateLessFromMaxDate, notOnlyIfEndDateIsSmallerThanStaertDateRecurrentOn, notOnlyIfEndDateIsSmallerThanStaertDateRecurrentOff));
            AddPropertyRule(m => m.EndDate, FirstFailed(endDateEmpty, endDateGreaterFromMinDate, endDateLessFromMaxDate, notOnlyIfEndDateIsSmallerThanStaertDateRecurrentOn, notOnlyIfEndDateIsSmallerThanStaertDateRecurrentOff));
            AddPropertyRule(m => m.StartTime, FirstFailed(startTimeNotOnlyIfStartTimeNotPassed, endTimeLessThanStartTime, startTimeInRange));
            // EndTime carries only the ordering rule, with no emptiness or range check.
            AddPropertyRule(m => m.EndTime, FirstFailed(endTimeLessThanStartTime));
            AddPropertyRule(m => m.Description, StringMaxLengthIsValid(m => m.Description, 99, CalendarRes.ValidationMessage_DescriptionMaxLenghtExceeded));
        }
    }
}
