/*
 * Declares the week view screen, which recalculates its special-days menu.
 */
using Components.Framework.Mvvm;

namespace Components.Calendar.Scheduler.CalendarScheduler.Modes.Week
{
    public interface IWeekViewModel : IScreen
    {
        void RecalculateSpecialDaysMenu();
    }
}
