using System;

namespace Components.Calendar.Scheduler.Messages
{
    /// <summary>
    /// The selected days changed: From and To bound the selection, both null when nothing is
    /// selected.
    /// </summary>
    internal sealed class CalendarSelectionChangedMassage
    {
        public CalendarSelectionChangedMassage(DateTime? from, DateTime? to)
        {
            NothingSelected = from == null || to == null;
            From = from ?? DateTime.MinValue;
            To = to ?? DateTime.MinValue;
        }

        public DateTime From { get; private set; }

        public DateTime To { get; private set; }

        public bool NothingSelected { get; private set; }

        public bool OneDaySelected => !NothingSelected && From.Date == To.Date;
    }
}
