// ReSharper disable once CheckNamespace
namespace Components.Api.Models
{
    using System.Collections.Generic;

    /// <summary>
    /// A daily window of time on selected days during which the schedule is active.
    /// </summary>
    public class TimeFrame
    {
        /// <summary>
        /// Gets or sets the index of the timeframe.
        /// </summary>
        public int Index { get; set; }

        /// <summary>
        /// Gets or sets the start time of the timeframe.
        /// </summary>
        public int StartTime { get; set; }

        /// <summary>
        /// Gets or sets the end time of the timeframe.
        /// </summary>
        public int EndTime { get; set; }

        /// <summary>
        /// Gets or sets days active in the timeframe.
        /// </summary>
        public List<int> Days { get; set; }
    }
}
