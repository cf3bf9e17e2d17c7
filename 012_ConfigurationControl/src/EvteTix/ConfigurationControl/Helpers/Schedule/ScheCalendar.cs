using ZalvaRel.Configuration;

namespace EvteTix.ConfigurationControl.Helpers.Schedule
{
    ///<summary>
    /// Loads data from the SCHE_CALENDAR table
    ///</summary>
    [DbTable("SCHE_CALENDAR")]
    public class ScheCalendar
    {
        /// <summary>
        /// Each field maps to a SCHE_CALENDAR column through the DbColumn attribute on its
        /// property.
        /// </summary>
        private int _idSpecialDay;
        private int _activeDay;
        private bool _recurring;

        /// <summary>
        /// Special day ID
        /// </summary>
        [DbColumn("ID_SPECIALDAY")]
        public int IdSpecialDay
        {
            get { return _idSpecialDay; }
            set { _idSpecialDay = value; }
        }

        /// <summary>
        /// Active day 
        /// </summary>
        [DbColumn("ACTIVEDAY")]
        public int ActiveDay
        {
            get { return _activeDay; }
            set { _activeDay = value; }
        }

        /// <summary>
        /// Recurring
        /// </summary>
        [DbColumn("RECURRING")]
        public bool Recurring
        {
            get { return _recurring; }
            set { _recurring = value; }
        }
    }
}
