using Components.Framework.Notifications;

namespace Components.Framework.AtsApiIntegration.Notifications
{
    /// <summary>
    /// Published when a schedule was added, edited or removed on the panel.
    /// </summary>
    public sealed class ScheduleAddedOrModifiedEvent : EventBase
    {
        public enum ScheduleModificationType
        {
            Added,
            Edited,
            Removed,
        }

        public ScheduleAddedOrModifiedEvent(int scheduleId, ScheduleModificationType modificationType)
        {
            ScheduleId = scheduleId;
            ModificationType = modificationType;
        }

        public int ScheduleId { get; private set; }

        public ScheduleModificationType ModificationType { get; private set; }
    }
}
