using System;
using ZalvaRel.Configuration;

namespace EvteTix.ConfigurationControl.ExternalCalendar
{
    /// <summary>
    /// Row of the ACT_DAYS table carrying the day value, its index and whether it repeats. The
    /// class has no DbTable attribute, so the table binding comes from the column attributes alone.
    /// </summary>
    public class ActiveDaysWithIndex
    {
        private int index;
        private int day;
        private bool isRecurring;

        /// <summary>
        /// Constructor
        /// </summary>
        public ActiveDaysWithIndex()
        {

        }

        /// <summary>
        /// Identifier corresponding to the ACT_DAYS TABLE
        /// </summary>
        [DbColumn("ID_INDEX")]
        public int IdIndex
        {
            get { return index; }
            set { index = value; }            
        }

        /// <summary>
        /// Speciality day. This day is will be treated specially even if its date falls in the parameters of the normal days.
        /// </summary>
        [DbColumn("ACTIVEDAY")]
        public int ActiveDay
        {
            get { return day; }
            set { day = value; }
        }

        /// <summary>
        /// To treat the day like a recurring one.
        /// </summary>
        [DbColumn("RECURRING")]
        public Boolean Recurring
        {
            // Exposed as System.Boolean so it maps to the RECURRING column.
            get { return isRecurring; }
            set { isRecurring = value; }
        }

    }
}
