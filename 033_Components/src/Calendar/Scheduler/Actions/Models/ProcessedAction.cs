/*
 * Couples a schedule with an API action and its known type. Only the schedule is fixed at
 * construction.
 */
using Components.Api;
using Components.Api.Models;

namespace Components.Calendar.Scheduler.Actions.Models
{
    public sealed class ProcessedAction
    {
        public ProcessedAction(Schedule relatedSchedule)
        {
            RelatedSchedule = relatedSchedule;
        }

        public Schedule RelatedSchedule { get; private set; }
        public Api.Models.Action ApiAction { get; set; }
        public KnownActionTypes ActionType { get; set; }

        public bool StrictValidation { get; set; }
    }
}
