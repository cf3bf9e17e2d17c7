namespace Components.Framework.Validation
{
    /// <summary>
    /// Joins rules: And reports the first of the two that fails; OnlyWhen runs a rule only when the
    /// condition rule passes.
    /// </summary>
    public static class ValidationRuleExtenstions
    {
        public static IValidationRule And(this IValidationRule first, IValidationRule second)
        {
            return new ValidationRule((model, mode) =>
            {
                var result = first.Validate(model, mode);
                return result.IsValid ? second.Validate(model, mode) : result;
            });
        }

        public static IValidationRule OnlyWhen(this IValidationRule rule, IValidationRule condition)
        {
            return new ValidationRule((model, mode) =>
                condition.Validate(model, mode).IsValid ? rule.Validate(model, mode) : ValidationRuleResult.Valid);
        }
    }
}
