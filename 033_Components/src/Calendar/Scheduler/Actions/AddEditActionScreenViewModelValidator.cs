using Components.Framework.Validation;

namespace Components.Calendar.Scheduler.Actions
{
    internal sealed class AddEditActionScreenViewModelValidator : ValidatorBase<AddEditActionScreenViewModel>
    {
        public AddEditActionScreenViewModelValidator()
        {
            // The name must be non-empty, contain no '#', and be at most 16 characters.
            var nameValidationRule =
                StringNotNullOrEmpty(m => m.Name, CalendarRes.ValidationMessage_NameEmpty).And(
                StringIsValid(m => m.Name, x => !x.Contains("#"), _ => CalendarRes.ValidationMessage_NameWithHash)).And(
                StringMaxLengthIsValid(m => m.Name, 16, CalendarRes.ValidationMessage_NameMaxLenghtExceeded));
            AddPropertyRule(m => m.Name, nameValidationRule);
            AddPropertyRule(m => m.SelectedObjectType, NotNull(m => m.SelectedObjectType, CalendarRes.ValidationMessage_NoObjectTypeChosen));
        }
    }
}
