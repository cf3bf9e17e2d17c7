/*
 * A selectable weekday entry with a display name. Only IsSelected raises change notification,
 * while DayOfWeek and Name do not.
 */
using System;
using Components.Framework.Mvvm;

namespace Components.Calendar.ModifySchedule.TimeFrames
{
    public class DayOfWeekIcon : ViewModelBase
    {
        private bool isSelected;

        public DayOfWeek DayOfWeek { get; set; }
        public string Name { get; set; }

        public bool IsSelected
        {
            get { return isSelected; }
            set { Set(ref isSelected, value); }
        }
    }
}
