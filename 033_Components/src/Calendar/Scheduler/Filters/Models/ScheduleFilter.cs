using System.Collections.Generic;

namespace Components.Calendar.Scheduler.Filters.Models
{
    /// <summary>
    /// The chosen schedules, object types, functions and parameters; an empty list does not
    /// filter.
    /// </summary>
    public sealed class ScheduleFilter
    {
        public List<int> SelectedSchedules { get; set; } = new List<int>();

        public List<int> SelectedObjectTypes { get; set; } = new List<int>();

        public List<int> SelectedFunctions { get; set; } = new List<int>();

        public List<FilterItem> SelectedParameters { get; set; } = new List<FilterItem>();

        public bool IsEmpty => SelectedSchedules.Count == 0 && SelectedObjectTypes.Count == 0
            && SelectedFunctions.Count == 0 && SelectedParameters.Count == 0;
    }
}
