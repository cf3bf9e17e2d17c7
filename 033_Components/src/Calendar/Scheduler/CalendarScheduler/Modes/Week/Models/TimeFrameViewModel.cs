/*
 * Describes one time frame of a schedule by its start, end and length as doubles, plus
 * point-in-time, start and end flags.
 */
using Components.Framework.Mvvm;

namespace Components.Calendar.Scheduler.CalendarScheduler.Modes.Week.Models
{
    public class TimeFrameViewModel:ViewModelBase
    {
        public double ActionStart { get; set; }
        public double ActionEnd { get; set; }
        public double Length { get; set; }
        public bool PointInTime { get; set; }
        public bool IsStart { get; set; }
        public bool IsEnd { get; set; }
    }
}
