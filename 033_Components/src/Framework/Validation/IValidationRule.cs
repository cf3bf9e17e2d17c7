/*
 * Checks a model against one rule at a given depth.
 */
namespace Components.Framework.Validation
{
    public interface IValidationRule
    {
        ValidationRuleResult Validate(object model, ValidationMode validationMode);
    }
}
