// ReSharper disable once CheckNamespace
namespace Components.Api.Models
{
    using System.Collections.Generic;

    /// <summary>
    /// Panel limits and lookup names used when editing schedules.
    /// </summary>
    public class ScheduleInfo
    {
        /// <summary>
        /// Gets or sets the max number of timeframes.
        /// </summary>
        public int TimeFrameMax { get; set; }

        /// <summary>
        /// Gets or sets the max number of special days.
        /// </summary>
        public int SpecialDaysMax { get; set; }

        /// <summary>
        /// Gets or sets the max number of actions.
        /// </summary>
        public int ActionMax { get; set; }

        /// <summary>
        /// Gets or sets the max number of schedules.
        /// </summary>
        public int ScheduleMax { get; set; }

        /// <summary>
        /// Gets or sets the dictionary containing filter indexes and their names.
        /// </summary>
        public Dictionary<int, string> Filters { get; set; }

        /// <summary>
        /// Gets or sets the dictionary containing special days indexes and their names.
        /// </summary>
        public Dictionary<int, string> SpecialDays { get; set; }
    }
}
