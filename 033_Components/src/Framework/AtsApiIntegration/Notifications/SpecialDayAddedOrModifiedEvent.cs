using Components.Framework.Notifications;

namespace Components.Framework.AtsApiIntegration.Notifications
{
    /// <summary>
    /// Published when a special day or its calendar was added, edited or removed on the panel.
    /// </summary>
    public sealed class SpecialDayAddedOrModifiedEvent : EventBase
    {
        public enum SpecialDayModificationType
        {
            Added,
            Edited,
            Removed,
        }

        public SpecialDayAddedOrModifiedEvent(int specialDayId, SpecialDayModificationType modificationType)
        {
            SpecialDayId = specialDayId;
            ModificationType = modificationType;
        }

        public int SpecialDayId { get; private set; }

        public SpecialDayModificationType ModificationType { get; private set; }
    }
}
