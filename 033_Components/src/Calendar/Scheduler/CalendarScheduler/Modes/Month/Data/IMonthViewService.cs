/*
 * Produces the data a month view shows, starting from its first day.
 */
using System;

namespace Components.Calendar.Scheduler.CalendarScheduler.Modes.Month.Data
{
    internal interface IMonthViewService
    {
        DataToDisplay GetDataToDisplay(DateTime firstDayOfSelectedMonth);
    }
}
