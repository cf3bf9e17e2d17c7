using System;
using System.Linq;
using Components.Framework.Mvvm;
using Components.Framework.Mvvm.Interactions;

namespace Components.Framework.Validation.Extensions
{
    public static class ValidatorExtensions
    {
        public static ValidationRuleResult ValidateTarget(this IValidator validator, string target, object model)
        {
            return validator.ValidateTarget(target, model, ValidationMode.Normal);
        }

        /// <summary>
        /// Checks again the targets whose last result was a failure.
        /// </summary>
        public static void RevalidateAllInvalid(this IValidator validator, object model)
        {
            foreach (var target in validator.ValidationResults.Where(r => !r.Value.IsValid).Select(r => r.Key).ToList())
            {
                validator.ValidateTarget(target, model, ValidationMode.Normal);
            }
        }

        /// <summary>
        /// Shows the failure messages to the user.
        /// </summary>
        public static void DisplayValidationResult(this ValidationResult validationResult, IScreen screen, IInteractionService interactionService)
        {
            var messages = validationResult.ErrorMessages.Distinct().ToList();
            if (messages.Count == 0)
            {
                return;
            }
            interactionService.ConfirmationMessage(screen, string.Join(Environment.NewLine, messages),
                null, ConfirmationInteraction.ConfirmationType.Ok, MessageBoxInteraction.MessageBoxType.Warning);
        }
    }
}
