/*
 * Validates the generic object screen by registering all four default rule sets. Their ViewType
 * conditions decide which set applies to a given model.
 */
namespace Components.Calendar.Scheduler.Actions.Objects.Generic
{
    internal sealed class GenericObjectScreenViewModelValidator : ObjectValidatorBase<IGenericObjectScreenViewModel>
    {
        public GenericObjectScreenViewModelValidator()
        {
            DefaultFunctionValidation();
            DefaultParameterValidation();
            DefaultSubParameterValidation();
            DefaultMatrixValidation();
        }
    }
}
