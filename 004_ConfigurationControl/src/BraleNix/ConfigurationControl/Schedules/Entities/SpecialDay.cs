// Joined from EvteTix 012 (Schedules/Entities/SpecialDay.cs) into the BraleNix family: a schedule's special-day slot (ScheduleRepository).
namespace BraleNix.ConfigurationControl.Schedules.Entities
{
    /// <summary>
    /// StartTime and EndTime use the same integer time encoding as TimeFrame.
    /// </summary>
    public class SpecialDay
    {
        public int SpecialDayId { get; set; }
        public bool Active { get; set; }
        public int StartTime { get; set; }
        public int EndTime { get; set; }
    }
}
