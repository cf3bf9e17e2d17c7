/*
 * Holds the data for one day column of the week view: its date, display name, the schedules shown
 * that day and the special-day details. Only SpecialDayName and IsSpecialDayRecurrent raise change
 * notifications through Set. The other properties are plain auto-properties.
 */
using System;
using System.Collections.Generic;
using Components.Calendar.Scheduler.CalendarScheduler.Modes.Week.Models;
using Components.Framework.Mvvm;

namespace Components.Calendar.Scheduler.CalendarScheduler.Modes.Week
{
    internal sealed class DayOfTheWeekViewModel : ViewModelBase
    {
        private string specialDayName;
        private bool isSpecialDayRecurrent;

        public string SpecialDayName
        {
            get => specialDayName;
            set => Set(ref specialDayName, value);
        }

        public int SpecialDayId { get; set; }

        public string DisplayName { get; set; }

        public DateTime Date { get; set; }

        /// <summary>
        /// DayOfTheWeekView reads this list only when its DataContext changes, so assigning a new
        /// list later does not reach the view.
        /// </summary>
        public List<ScheduleViewModel> Schedules { get; set; }

        public bool IsSpecialDayRecurrent
        {
            get => isSpecialDayRecurrent;
            set => Set(ref isSpecialDayRecurrent, value);
        }
    }
}
