/*
 * One active-day entry holding an index, a day value and a recurring flag. Its properties carry
 * DbColumn attributes, but unlike the sibling entities the class has no DbTable attribute.
 */
using ZalvaRel.Configuration;

namespace ZENBEZA.ConfigurationControl.ExternalCalendar
{
    public class ActiveDaysWithIndex
    {
        private int idIndex;
        private int activeDay;
        private bool recurring;
        
        public ActiveDaysWithIndex()
        {
        }

        #region Public properties

        /// <summary>
        /// IdIndex (from the table Sche_ActiveDays) will be IdSpecialDay from the SCHE_SPECIALDAYS table
        /// </summary>
        [DbColumn("ID_INDEX")]
        public int IdIndex
        {
            get { return this.idIndex; }
            set { this.idIndex = value; }
        }

        [DbColumn("ACTIVEDAY")]
        public int ActiveDay
        {
            get { return this.activeDay; }
            set { this.activeDay = value; }
        }

        /// <summary>
        /// Held as a bool, unlike the int columns beside it.
        /// </summary>
        [DbColumn("RECURRING")]
        public bool Recurring
        {
            get { return this.recurring; }
            set { this.recurring = value; }
        }

        #endregion
    }
}
