using System.Collections.Generic;
using System.Linq;

namespace Components.Framework.Validation
{
    /// <summary>
    /// Outcome of validating a model: the result of each target.
    /// </summary>
    public sealed class ValidationResult
    {
        public ValidationResult(IEnumerable<KeyValuePair<string, ValidationRuleResult>> results)
        {
            Results = results.ToList();
        }

        public IList<KeyValuePair<string, ValidationRuleResult>> Results { get; private set; }

        public bool IsValid => Results.All(r => r.Value.IsValid);

        /// <summary>
        /// The messages of the failed targets.
        /// </summary>
        public IEnumerable<string> ErrorMessages => Results
            .Where(r => !r.Value.IsValid && !string.IsNullOrEmpty(r.Value.ErrorMessage))
            .Select(r => r.Value.ErrorMessage);
    }
}
