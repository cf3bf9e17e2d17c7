using System;

namespace Components.Framework.Mvvm.Interactions
{
    public static class InteractionServiceExtensions
    {
        /// <summary>
        /// Shows a message with the given buttons; the callback gets the answered interaction.
        /// </summary>
        public static void ConfirmationMessage(this IInteractionService interactionService, IScreen callingScreen, string message,
            Action<MessageBoxInteraction> callback = null,
            ConfirmationInteraction.ConfirmationType confirmationTypes = ConfirmationInteraction.ConfirmationType.Ok,
            MessageBoxInteraction.MessageBoxType messageBoxType = MessageBoxInteraction.MessageBoxType.Default)
        {
            var result = interactionService.Interact(callingScreen, new MessageBoxInteraction(message, confirmationTypes, messageBoxType));
            if (callback != null)
            {
                result.Continuation(callback);
            }
        }
    }
}
