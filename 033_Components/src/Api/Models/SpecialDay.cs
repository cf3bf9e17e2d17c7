// ReSharper disable once CheckNamespace
namespace Components.Api.Models
{
    /// <summary>
    /// A special-day window within a schedule, identified by its index.
    /// </summary>
    public class SpecialDay
    {
        /// <summary>
        /// Gets or sets the special day index.
        /// </summary>
        public int Index { get; set; }

        /// <summary>
        /// Gets or sets the start time.
        /// </summary>
        public int StartTime { get; set; }

        /// <summary>
        /// Gets or sets the end time.
        /// </summary>
        public int EndTime { get; set; }
    }
}
