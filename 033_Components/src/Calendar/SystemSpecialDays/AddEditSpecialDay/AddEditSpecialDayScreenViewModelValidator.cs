/*
 * Defines the validation rule for the special-day name, applied by the dialog's validator calls.
 * The name must be non-empty, must not contain '#', and must be at most 16 characters. The three
 * checks are chained with And into one rule registered for SpecialDayName.
 */
using Components.Framework.Validation;
using Components.Framework.Validation.Extensions;

using static Components.Framework.Validation.ValidationRuleExtenstions;

namespace Components.Calendar.SystemSpecialDays.AddEditSpecialDay
{
    internal sealed class AddEditSpecialDayScreenViewModelValidator : ValidatorBase<AddEditSpecialDayScreenViewModel>
    {
        public AddEditSpecialDayScreenViewModelValidator()
        {
            // The 16-character maximum matches the "length/16" counter shown in the view model.
            var nameValidationRule =
                StringNotNullOrEmpty(m => m.SpecialDayName, CalendarRes.ValidationMessage_NameEmpty).And(
                StringIsValid(m => m.SpecialDayName, x => !x.Contains("#"), _ => CalendarRes.ValidationMessage_NameWithHash)).And(
                StringMaxLengthIsValid(m => m.SpecialDayName, 16, CalendarRes.ValidationMessage_NameMaxLenghtExceeded));
            this.AddPropertyRule(m => m.SpecialDayName, nameValidationRule);
        }
    }
}
