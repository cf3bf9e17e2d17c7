using Components.Calendar.Scheduler.Filters.Models;

namespace Components.Calendar.Scheduler.Messages
{
    /// <summary>
    /// The filters changed; FiltersApplied tells whether any criterion is set.
    /// </summary>
    internal sealed class FilterApplied
    {
        public FilterApplied(ScheduleFilter filter)
        {
            Filter = filter;
        }

        public ScheduleFilter Filter { get; private set; }

        public bool FiltersApplied => Filter != null && !Filter.IsEmpty;
    }
}
