/*
 * Row of the SCHE_SPECIALDAYS table holding a special day's id, panel id, index and name, each
 * bound to its column through DbColumn.
 */
using ZalvaRel.Configuration;

namespace ZENBEZA.ConfigurationControl.ExternalCalendar
{
    [DbTable("SCHE_SPECIALDAYS")]
    public class ScheSpecialDay
    {
        private int idSpecialDay;
        private int idPanel;
        private int idIndex;
        private string name;
        
        public ScheSpecialDay()
        {
        }

        #region Public properties

        /// <summary>
        /// The only property marked DbPrimaryKey; ActiveDaysWithIndex.IdIndex is documented as
        /// referring to this id.
        /// </summary>
        [DbColumn("ID_SPECIALDAY")]
        [DbPrimaryKey]
        public int IdSpecialDay
        {
            get { return this.idSpecialDay; }
            set { this.idSpecialDay = value; }
        }

        [DbColumn("ID_PANEL")]
        public int IdPanel
        {
            get { return this.idPanel; }
            set { this.idPanel = value; }
        }

        /// <summary>
        /// A separate ID_INDEX column distinct from the ID_SPECIALDAY key, so the two numbers need
        /// not match.
        /// </summary>
        [DbColumn("ID_INDEX")]
        public int IdIndex
        {
            get { return this.idIndex; }
            set { this.idIndex = value; }
        }

        [DbColumn("SPECIALDAY_NAME")]
        public string Name
        {
            get { return this.name; }
            set { this.name = value; }
        }

        #endregion
    }
}
