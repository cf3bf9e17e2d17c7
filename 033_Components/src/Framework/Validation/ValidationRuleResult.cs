namespace Components.Framework.Validation
{
    /// <summary>
    /// Outcome of one rule: valid, or invalid with the message to show.
    /// </summary>
    public sealed class ValidationRuleResult
    {
        public static readonly ValidationRuleResult Valid = new ValidationRuleResult(true, null);

        public ValidationRuleResult(bool isValid, string errorMessage)
        {
            IsValid = isValid;
            ErrorMessage = errorMessage;
        }

        public bool IsValid { get; private set; }

        public string ErrorMessage { get; private set; }

        public static ValidationRuleResult Invalid(string errorMessage)
        {
            return new ValidationRuleResult(false, errorMessage);
        }
    }
}
