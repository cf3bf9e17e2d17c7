/*
 * Pairs a day of the week with its display abbreviation.
 */
namespace Components.Calendar.ModifySchedule.Services
{
    using System;

    public class DayOfWeekAbbreviation
    {
        public string Name { get; set; }

        public DayOfWeek DayOfWeek { get; set; }
    }
}
