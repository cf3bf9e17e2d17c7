// ReSharper disable once CheckNamespace
namespace Components.Api.Models
{
    using System.Collections.Generic;

    /// <summary>
    /// Recurrence settings for one special day, keyed by day number.
    /// </summary>
    public class SpecialDayCalendar
    {
        public SpecialDayCalendar()
        {
        }

        /// <summary>
        /// Builds the calendar of one special day from its (day number, recurrent) pairs, as the
        /// hosts read them from their database.
        /// </summary>
        public SpecialDayCalendar(int index, IEnumerable<KeyValuePair<int, bool>> daysRecurrent)
        {
            Index = index;
            DaysRecurrent = new Dictionary<int, bool>();
            foreach (var day in daysRecurrent)
            {
                DaysRecurrent[day.Key] = day.Value;
            }
        }

        /// <summary>
        /// Gets or sets the index of the special day.
        /// </summary>
        public int Index { get; set; }

        /// <summary>
        /// Gets or sets the dictionary mapping days' numbers to recurrences.
        /// </summary>
        public Dictionary<int, bool> DaysRecurrent { get; set; }
    }
}
