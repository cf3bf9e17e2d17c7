/*
 * Declares the month view screen, which recalculates its special-days menu.
 */
using Components.Framework.Mvvm;

namespace Components.Calendar.Scheduler.CalendarScheduler.Modes.Month
{
    public interface IMonthViewModel : IScreen
    {
        void RecalculateSpecialDaysMenu();
    }
}
