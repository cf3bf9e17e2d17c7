using Components.Api.Models;
using Components.Framework.Infrastructure;
using Components.Framework.Mvvm.Interactions;

namespace Components.Calendar.Scheduler.Actions
{
    /// <summary>
    /// Adds an action to a schedule (no action given) or edits one of its actions. StrictValidation
    /// makes the availability checks count the schedule's saved state on the panel.
    /// </summary>
    internal sealed class AddEditActionScreenInteraction : ScreenInteraction
    {
        public AddEditActionScreenInteraction(Schedule relatedSchedule)
            : this(relatedSchedule, null, false)
        {
        }

        public AddEditActionScreenInteraction(Schedule relatedSchedule, Action action)
            : this(relatedSchedule, action, false)
        {
        }

        public AddEditActionScreenInteraction(Schedule relatedSchedule, Action action, bool strictValidation)
            : base(typeof(IAddEditActionScreenViewModel))
        {
            Guard.Argument.IsNotNull(relatedSchedule);

            RelatedSchedule = relatedSchedule;
            Action = action;
            StrictValidation = strictValidation;
        }

        public Schedule RelatedSchedule { get; private set; }

        /// <summary>
        /// The action edited; null when a new one is added.
        /// </summary>
        public Action Action { get; private set; }

        public bool StrictValidation { get; private set; }

        public bool IsConfirmed { get; private set; }

        /// <summary>
        /// The saved action; null when cancelled.
        /// </summary>
        public Action Result { get; private set; }

        public void Confirm(Action action)
        {
            IsConfirmed = true;
            Result = action;
            Complete();
        }

        public void Cancel()
        {
            Complete();
        }
    }
}
