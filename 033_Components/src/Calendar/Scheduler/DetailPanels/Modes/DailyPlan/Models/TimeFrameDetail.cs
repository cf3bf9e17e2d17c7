using System.Windows.Media;
using Components.Api.Models;

namespace Components.Calendar.Scheduler.DetailPanels.Modes.DailyPlan.Models
{
    /// <summary>
    /// One time frame of a schedule on the planned day; times are minutes since midnight and an
    /// EndTime of 0 marks a point in time.
    /// </summary>
    internal sealed class TimeFrameDetail
    {
        public Schedule Schedule { get; set; }

        public int StartTime { get; set; }

        public int EndTime { get; set; }

        public Brush Color { get; set; }
    }
}
