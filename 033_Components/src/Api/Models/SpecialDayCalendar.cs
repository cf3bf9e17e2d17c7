// ReSharper disable once CheckNamespace
namespace Components.Api.Models
{
    using System.Collections.Generic;

    /// <summary>
    /// Recurrence settings for one special day, keyed by day number.
    /// </summary>
    public class SpecialDayCalendar
    {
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
