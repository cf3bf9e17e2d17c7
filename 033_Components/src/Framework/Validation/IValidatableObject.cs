/*
 * Validates an object at a given validation depth.
 */
namespace Components.Framework.Validation
{
    public interface IValidatableObject
    {
        ValidationResult Validate(ValidationMode validationMode);
    }
}
