using ZalvaRel.Configuration;

namespace BraleNix.ConfigurationControl.Helpers.Schedule
{
    /// <summary>
    /// Represents the properties in the SCHE_CALENDAR database table.
    /// </summary>
    [DbTable("SCHE_CALENDAR")]
    public partial class ScheCalendar
    {
        /// <summary>
        /// Represents the special day id.
        /// </summary>
        [DbColumn("ID_SPECIALDAY")]
        public int IdSpecialDay { get; set; }

        /// <summary>
        /// Represents the active day.
        /// </summary>
        [DbColumn("ACTIVEDAY")]
        public int ActiveDay { get; set; }

        /// <summary>
        /// Represents whether the day recurs.
        /// </summary>
        [DbColumn("RECURRING")]
        public bool Recurring { get; set; }
    }
}
