namespace ZENBEZA.ConfigurationControl.Helpers.Schedule
{
    using ZalvaRel.Configuration;

    /// <summary>
    /// Represents a row of the schedule calendar table.
    /// </summary>
    [DbTable("SCHE_CALENDAR")]
    public class ScheCalendar
    {
        /// <summary>
        /// The special day.
        /// </summary>
        private int specialDay;

        /// <summary>
        /// The active day.
        /// </summary>
        private int activeDay;

        /// <summary>
        /// Whether the day is recurring.
        /// </summary>
        private bool recurring;

        /// <inheritdoc cref="ScheCalendar"/>
        public ScheCalendar()
        {
        }

        /// <summary>
        /// Gets or sets the special day.
        /// </summary>
        [DbColumn("ID_SPECIALDAY")]
        public int IdSpecialDay { get => this.specialDay; set => this.specialDay = value; }

        /// <summary>
        /// Gets or sets the active days of given special day.
        /// </summary>
        [DbColumn("ACTIVEDAY")]
        public int ActiveDay { get => this.activeDay; set => this.activeDay = value; }

        /// <summary>
        /// Gets or sets a value whether the special day is recurring.
        /// </summary>
        [DbColumn("RECURRING")]
        public bool Recurring { get => this.recurring; set => this.recurring = value; }
    }
}
