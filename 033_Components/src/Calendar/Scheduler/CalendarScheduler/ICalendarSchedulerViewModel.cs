/*
 * Declares the calendar scheduler screen, which can be asked to reset its day selection.
 */
using Components.Framework.Mvvm;

namespace Components.Calendar.Scheduler.CalendarScheduler
{
    public interface ICalendarSchedulerViewModel : IScreen
    {
        void RequestResettingDaySelection();
    }
}
