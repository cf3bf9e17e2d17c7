using System;

namespace Components.Framework.Mvvm.Interactions
{
    /// <summary>
    /// A request from a screen that a handler completes; Completed runs the continuations.
    /// </summary>
    public abstract class InteractionBase
    {
        public bool IsCompleted { get; private set; }

        public event EventHandler Completed;

        protected void Complete()
        {
            IsCompleted = true;
            Completed?.Invoke(this, EventArgs.Empty);
        }
    }

    /// <summary>
    /// Interaction handled by opening a screen of the given type.
    /// </summary>
    public abstract class ScreenInteraction : InteractionBase
    {
        protected ScreenInteraction(Type screenType)
        {
            ScreenType = screenType;
        }

        public Type ScreenType { get; private set; }
    }

    /// <summary>
    /// Question or message answered with one of the offered buttons.
    /// </summary>
    public class ConfirmationInteraction : InteractionBase
    {
        [Flags]
        public enum ConfirmationType
        {
            None = 0,
            Ok = 1,
            Cancel = 2,
            Yes = 4,
            No = 8,
        }

        public ConfirmationInteraction(string message, ConfirmationType confirmationTypes)
        {
            Message = message;
            ConfirmationTypes = confirmationTypes;
        }

        public string Message { get; private set; }

        /// <summary>
        /// The buttons offered.
        /// </summary>
        public ConfirmationType ConfirmationTypes { get; private set; }

        public ConfirmationType Result { get; private set; }

        public void Confirm(ConfirmationType result)
        {
            Result = result;
            Complete();
        }
    }

    public class MessageBoxInteraction : ConfirmationInteraction
    {
        public enum MessageBoxType
        {
            Default,
            Information,
            Warning,
            Error,
        }

        public MessageBoxInteraction(string message, ConfirmationType confirmationTypes, MessageBoxType type)
            : base(message, confirmationTypes)
        {
            Type = type;
        }

        public MessageBoxType Type { get; private set; }
    }
}
