using System;

namespace Components.Calendar.Scheduler.Messages
{
    /// <summary>
    /// The shown month or week changed; carries its first day.
    /// </summary>
    internal sealed class CalendarDateRangeChanged
    {
        public CalendarDateRangeChanged(DateTime firstDayOfDayRange)
        {
            FirstDayOfDayRange = firstDayOfDayRange;
        }

        public DateTime FirstDayOfDayRange { get; private set; }
    }
}
