using System;

namespace ZENBEZA.ConfigurationControl.DoorGroupsSchedules.Entities
{
    /// <summary>
    /// Row of the door groups table; IdIndex repeats across records, so IdDoorGroup is the
    /// identifier to match on.
    /// </summary>
    public class DoorGroup
    {
        private int idDoorGroup;
        private int idIndex;
        private string name;

        public DoorGroup()
        {
        }

        #region Public properties

        /// <summary>
        /// PK - unique for every record in this table
        /// </summary>
        public int IdDoorGroup
        {
            get { return this.idDoorGroup; }
            set { this.idDoorGroup = value; }
        }

        /// <summary>
        /// Not unique - the same value can appears 0,1,2 or more times (because DG Index is just a value from 0 to 7 )
        /// </summary>
        public int IdIndex
        {
            get { return this.idIndex; }
            set { this.idIndex = value; }
        }

        public string Name
        {
            get { return this.name; }
            set { this.name = value; }
        }

        #endregion
    }
}
