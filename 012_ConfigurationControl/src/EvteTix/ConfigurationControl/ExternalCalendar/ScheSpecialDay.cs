/*
 * Maps one row of the SCHE_SPECIALDAYS table onto a plain object, with DbTable and DbColumn
 * attributes naming the table and the column behind each property. Each property only reads or
 * writes its own backing field.
 */
using ZalvaRel.Configuration;

namespace EvteTix.ConfigurationControl.ExternalCalendar
{
    [DbTable("SCHE_SPECIALDAYS")]
    public class ScheSpecialDay
    {
        private int id;
        private int idPanel;
        private int index;
        private string name;

        public ScheSpecialDay()
        {
        }

        /// <summary>
        /// IdSpecialDay is the only property marked as the primary key; IdPanel and IdIndex are
        /// ordinary columns.
        /// </summary>
        [DbPrimaryKey]
        [DbColumn("ID_SPECIALDAY")]
        public int IdSpecialDay
        {
            get { return id; }
            set { id = value; }
        }

        [DbColumn("ID_PANEL")]
        public int IdPanel
        {
            get { return idPanel; }
            set { idPanel = value; }
        }

        [DbColumn("ID_INDEX")]
        public int IdIndex
        {
            get { return index; }
            set { index = value; }
        }

        [DbColumn("SPECIALDAY_NAME")]
        public string Name
        {
            get { return name; }
            set { name = value; }
        }
    }
}
