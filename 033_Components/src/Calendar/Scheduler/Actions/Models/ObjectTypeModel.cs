/*
 * Pairs a display title with an action type value.
 */
using Components.Api;

namespace Components.Calendar.Scheduler.Actions.Models
{
    public sealed class ObjectTypeModel
    {
        public string Title { get; set; }
        public KnownActionTypes ObjectType { get; set; }
    }
}
