// ReSharper disable once CheckNamespace
namespace Components.Api.Models
{
    using System;
    using System.Collections.Generic;

    /// <summary>
    /// A schedule as exchanged with the panel: its time window, time frames, actions and special
    /// days.
    /// </summary>
    public class Schedule
    {
        /// <summary>
        /// Gets or sets the schedule index.
        /// </summary>
        public int Index { get; set; }

        /// <summary>
        /// Gets or sets the name.
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Gets or sets the description.
        /// </summary>
        public string Description { get; set; }

        /// <summary>
        /// Gets or sets the index of chosen filter.
        /// </summary>
        public int? FilterIndex { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether the schedule is active. 
        /// </summary>
        public bool Active { get; set; }

        /// <summary>
        /// Gets or sets the start date and time.
        /// </summary>
        public DateTime Start { get; set; }

        /// <summary>
        /// Gets or sets the end date and time.
        /// </summary>
        public DateTime End { get; set; }

        /// <summary>
        ///  Gets or sets the timeframes which establishes the times which the schedule is active.
        /// </summary>
        public List<TimeFrame> TimeFrames { get; set; }

        /// <summary>
        /// Gets or sets the actions.
        /// </summary>
        public List<Action> Actions { get; set; }

        /// <summary>
        /// Gets or sets special days.
        /// </summary>
        public List<SpecialDay> SpecialDays { get; set; }
    }
}
