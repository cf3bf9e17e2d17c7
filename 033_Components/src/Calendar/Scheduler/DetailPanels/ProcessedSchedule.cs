using Components.Api.Models;

namespace Components.Calendar.Scheduler.DetailPanels
{
    /// <summary>
    /// The schedule the details panel shows.
    /// </summary>
    internal sealed class ProcessedSchedule
    {
        public ProcessedSchedule(Schedule schedule)
        {
            Schedule = schedule;
        }

        public Schedule Schedule { get; private set; }
    }
}
