/*
 * Message carrying the index of the schedule the user picked, sent to the region when a list row
 * is chosen.
 */
namespace Components.Calendar.Scheduler.DetailPanels.Modes.ScheduleList.Messages
{
    internal sealed class SelectSchedule
    {
        public SelectSchedule(int scheduleId)
        {
            this.ScheduleId = scheduleId;
        }

        public int ScheduleId { get; private set; }
    }
}
