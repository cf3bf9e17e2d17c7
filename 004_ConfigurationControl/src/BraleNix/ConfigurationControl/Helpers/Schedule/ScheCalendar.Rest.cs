// The rest of ScheCalendar (a calendar day of a special day, the SCHE_CALENDAR row): the day type and
// the constructor CalendarDataAccess saves its days with, written from its call.
using ZalvaRel.Configuration;

namespace BraleNix.ConfigurationControl.Helpers.Schedule
{
    public partial class ScheCalendar
    {
        public ScheCalendar()
        {
        }

        /// <summary>
        /// The day of a special day (its id), of the day type, on the calendar day, recurring (1) or not.
        /// </summary>
        internal ScheCalendar(int idSpecialDay, int dayType, Date2016 day, byte recurring)
        {
            IdSpecialDay = idSpecialDay;
            DayType = dayType;
            ActiveDay = day.GetDayOfYear();
            Recurring = recurring != 0;
        }

        /// <summary>
        /// The kind of day (calendar days are type 0).
        /// </summary>
        [DbColumn("DAYTYPE")]
        public int DayType { get; set; }
    }
}
