/*
 * Holds what one day cell of the month grid shows: its date, label, whether it belongs to the
 * displayed month, its schedule rectangles and its special-day data. Only SpecialDayName and
 * IsSpecialDayRecurrent assign through the base class Set helper; the rest are plain
 * auto-properties.
 */
using System;
using System.Collections.Generic;
using Components.Calendar.Scheduler.CalendarScheduler.Modes.Month.Models;
using Components.Framework.Mvvm;

namespace Components.Calendar.Scheduler.CalendarScheduler.Modes.Month
{
    internal sealed class DayOfTheMonthViewModel:ViewModelBase
    {
        public bool IsFromSelectedMonth { get; set; }
        public string Number { get; set; }
        public DateTime Date { get; set; }
        public List<ScheduleDayRectangle> Schedules { get; set; }
        public int SpecialDayId { get; set; }

        bool isSelected;
        string specialDayName;
        bool isSpecialDayRecurrent;

        public string SpecialDayName
        {
            get => specialDayName;
            set=>Set(ref specialDayName,value);
        }
        public bool IsSpecialDayRecurrent
        {
            get => isSpecialDayRecurrent;
            set => Set(ref isSpecialDayRecurrent, value);
        }

    }
}
