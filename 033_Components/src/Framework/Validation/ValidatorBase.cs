using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Linq.Expressions;

namespace Components.Framework.Validation
{
    /// <summary>
    /// Validator holding one rule per target (a property of the model) and the last result of each
    /// target; PropertyChanged tells bindings that a target's result changed.
    /// </summary>
    public abstract class ValidatorBase<TModel> : IValidator
    {
        private readonly List<KeyValuePair<string, IValidationRule>> rules = new List<KeyValuePair<string, IValidationRule>>();
        private readonly Dictionary<string, ValidationRuleResult> results = new Dictionary<string, ValidationRuleResult>();

        public event PropertyChangedEventHandler PropertyChanged;

        public IEnumerable<KeyValuePair<string, ValidationRuleResult>> ValidationResults => results.ToList();

        public ValidationRuleResult this[string target]
        {
            get
            {
                ValidationRuleResult result;
                return target != null && results.TryGetValue(target, out result) ? result : null;
            }
        }

        public ValidationResult Validate(object model, ValidationMode validationMode)
        {
            var validated = new List<KeyValuePair<string, ValidationRuleResult>>();
            foreach (var target in rules.Select(r => r.Key).Distinct().ToList())
            {
                validated.Add(new KeyValuePair<string, ValidationRuleResult>(target, ValidateTarget(target, model, validationMode)));
            }
            return new ValidationResult(validated);
        }

        public ValidationRuleResult ValidateTarget(string target, object model, ValidationMode validationMode)
        {
            var result = ValidationRuleResult.Valid;
            foreach (var rule in rules.Where(r => r.Key == target).Select(r => r.Value))
            {
                result = rule.Validate(model, validationMode);
                if (!result.IsValid)
                {
                    break;
                }
            }
            results[target] = result;
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(target));
            return result;
        }

        protected void AddPropertyRule<TProperty>(Expression<Func<TModel, TProperty>> property, IValidationRule rule)
        {
            rules.Add(new KeyValuePair<string, IValidationRule>(MemberName(property.Body), rule));
        }

        protected static IValidationRule Predicate(Func<TModel, bool> predicate, string errorMessage)
        {
            return Predicate(predicate, m => errorMessage);
        }

        protected static IValidationRule Predicate(Func<TModel, bool> predicate, Func<TModel, string> errorMessage)
        {
            return new Rules.PredicateRule<TModel>(predicate, errorMessage);
        }

        protected static IValidationRule Predicate<T>(Func<T, bool> predicate, string errorMessage)
        {
            return new Rules.PredicateRule<T>(predicate, errorMessage);
        }

        /// <summary>
        /// A condition for OnlyWhen: passes when the predicate holds.
        /// </summary>
        protected static IValidationRule Is(Func<TModel, bool> predicate)
        {
            return Predicate(predicate, (string)null);
        }

        protected static IValidationRule Is<T>(Func<T, bool> predicate)
        {
            return new Rules.PredicateRule<T>(predicate, (string)null);
        }

        protected static IValidationRule FirstFailed(params IValidationRule[] rulesToCheck)
        {
            return new ValidationRule((model, mode) =>
            {
                foreach (var rule in rulesToCheck)
                {
                    var result = rule.Validate(model, mode);
                    if (!result.IsValid)
                    {
                        return result;
                    }
                }
                return ValidationRuleResult.Valid;
            });
        }

        protected static IValidationRule NotNull(Func<TModel, object> value, string errorMessage)
        {
            return Predicate(m => value(m) != null, errorMessage);
        }

        protected static IValidationRule StringNotNullOrEmpty(Func<TModel, string> value, string errorMessage)
        {
            return Predicate(m => !string.IsNullOrEmpty(value(m)), errorMessage);
        }

        /// <summary>
        /// An empty string passes; emptiness has its own rule.
        /// </summary>
        protected static IValidationRule StringIsValid(Func<TModel, string> value, Func<string, bool> isValid, Func<string, string> errorMessage)
        {
            return new ValidationRule((model, mode) =>
            {
                var text = value((TModel)model);
                return string.IsNullOrEmpty(text) || isValid(text) ? ValidationRuleResult.Valid : ValidationRuleResult.Invalid(errorMessage(text));
            });
        }

        protected static IValidationRule StringMaxLengthIsValid(Func<TModel, string> value, int maxLength, string errorMessage)
        {
            return Predicate(m => (value(m) ?? string.Empty).Length <= maxLength, errorMessage);
        }

        private static string MemberName(Expression expression)
        {
            var unary = expression as UnaryExpression;
            if (unary != null)
            {
                expression = unary.Operand;
            }
            return ((MemberExpression)expression).Member.Name;
        }
    }
}
