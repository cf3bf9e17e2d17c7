namespace ZENBEZA.ConfigurationControl.Schedules.Entities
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
