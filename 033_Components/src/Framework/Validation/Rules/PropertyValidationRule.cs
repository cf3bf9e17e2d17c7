using System;
using System.Linq;

namespace Components.Framework.Validation.Rules
{
    /// <summary>
    /// Validates a property that is itself validatable; its failure is reported with the given
    /// message, or with the property's own first message when none is given.
    /// </summary>
    public sealed class PropertyValidationRule<TModel> : IValidationRule
    {
        private readonly Func<TModel, object> property;
        private readonly string errorMessage;

        public PropertyValidationRule(Func<TModel, object> property, string errorMessage)
        {
            this.property = property;
            this.errorMessage = errorMessage;
        }

        public ValidationRuleResult Validate(object model, ValidationMode validationMode)
        {
            var validatable = property((TModel)model) as IValidatableObject;
            if (validatable == null)
            {
                return ValidationRuleResult.Valid;
            }
            var result = validatable.Validate(validationMode);
            return result.IsValid
                ? ValidationRuleResult.Valid
                : ValidationRuleResult.Invalid(errorMessage ?? result.ErrorMessages.FirstOrDefault());
        }
    }
}
