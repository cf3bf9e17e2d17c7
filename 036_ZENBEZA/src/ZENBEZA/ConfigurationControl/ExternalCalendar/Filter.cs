/*
 * Row of the CONDITION_FILTERS table with an index and a name, read from ID_INDEX and FLTA_NAME.
 * No property carries DbPrimaryKey.
 */
using ZalvaRel.Configuration;

namespace ZENBEZA.ConfigurationControl.ExternalCalendar
{
    [DbTable("CONDITION_FILTERS")]
    public class Filter
    {
        private int idIndex;
        private string name;
        public Filter()
        {
        }

        #region Public properties

        [DbColumn("ID_INDEX")]
        public int IdIndex
        {
            get { return this.idIndex; }
            set { this.idIndex = value; }
        }

        [DbColumn("FLTA_NAME")]
        public string Name
        {
            get { return this.name; }
            set { this.name = value; }
        }

        #endregion
    }
}
