/*
 * Wraps a SpecialDay with a display name as one list row and formats its start and end as a time
 * range. Every column returns the same Error through IDataErrorInfo. Error and IsValid are set
 * from outside by the list validator.
 */
using System.ComponentModel;
using Components.Api.Models;
using Components.Framework.Extensions;
using Components.Framework.Mvvm;

namespace Components.Calendar.ModifySchedule.SpecialDays
{
    public class SpecialDayViewModel : ViewModelBase, IDataErrorInfo
    {
        private string error;

        public SpecialDayViewModel(SpecialDay specialDay, string name)
        {
            Name = name;
            SpecialDay = specialDay;
        }

        public string Name { get; set; }

        public string Time
        {
            get
            {
                return CreateTimeString(SpecialDay.StartTime, SpecialDay.EndTime);
            }
        }

        public SpecialDay SpecialDay { get; private set; }

        public int Index
        {
            get { return SpecialDay.Index; }
        }

        public bool IsValid { get; set; }

        public string this[string columnName]
        {
            get
            {
                return Error;
            }
        }

        public string Error
        {
            get { return error; }
            set { Set(ref error, value); }
        }

        private string CreateTimeString(int? startMinutes, int? endMinutes)
        {
            // A start of 1440 with an end of 0 formats the same as two empty times.
            if (startMinutes == 1440 && endMinutes == 0)
            {
                startMinutes = null;
                endMinutes = null;
            }

            return string.Format("{0} - {1}", startMinutes.ToTimeString(false), endMinutes.ToTimeString(true));
        }
    }
}
