using System;

namespace Components.Framework.Validation
{
    /// <summary>
    /// Rule made from a function of the model and the validation mode.
    /// </summary>
    public sealed class ValidationRule : IValidationRule
    {
        private readonly Func<object, ValidationMode, ValidationRuleResult> validate;

        public ValidationRule(Func<object, ValidationMode, ValidationRuleResult> validate)
        {
            this.validate = validate;
        }

        public ValidationRuleResult Validate(object model, ValidationMode validationMode)
        {
            return validate(model, validationMode);
        }
    }
}
