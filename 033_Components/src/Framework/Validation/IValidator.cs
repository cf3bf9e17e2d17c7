/*
 * Validates a whole model or one named target and keeps per-target results.
 */
using System.Collections.Generic;
using System.ComponentModel;

namespace Components.Framework.Validation
{
    public interface IValidator : INotifyPropertyChanged
    {
        /// <summary>
        /// Results are keyed by target name, and the indexer reads them by that name.
        /// </summary>
        IEnumerable<KeyValuePair<string, ValidationRuleResult>> ValidationResults { get; }
        ValidationRuleResult this[string target] { get; }
        ValidationResult Validate(object model, ValidationMode validationMode);
        /// <summary>
        /// Validates a single named target instead of the whole model.
        /// </summary>
        ValidationRuleResult ValidateTarget(string target, object model, ValidationMode validationMode);
    }
}
