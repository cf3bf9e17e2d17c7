using System;

namespace Components.Framework.Validation.Rules
{
    /// <summary>
    /// Valid when the predicate holds for the model; otherwise invalid with the message.
    /// </summary>
    public sealed class PredicateRule<TModel> : IValidationRule
    {
        private readonly Func<TModel, bool> predicate;
        private readonly Func<TModel, string> errorMessage;

        public PredicateRule(Func<TModel, bool> predicate, string errorMessage)
            : this(predicate, m => errorMessage)
        {
        }

        public PredicateRule(Func<TModel, bool> predicate, Func<TModel, string> errorMessage)
        {
            this.predicate = predicate;
            this.errorMessage = errorMessage;
        }

        public ValidationRuleResult Validate(object model, ValidationMode validationMode)
        {
            var typedModel = (TModel)model;
            return predicate(typedModel) ? ValidationRuleResult.Valid : ValidationRuleResult.Invalid(errorMessage(typedModel));
        }
    }
}
