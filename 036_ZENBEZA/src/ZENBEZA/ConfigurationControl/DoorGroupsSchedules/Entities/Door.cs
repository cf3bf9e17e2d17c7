using System;

namespace ZENBEZA.ConfigurationControl.DoorGroupsSchedules.Entities
{
    /// <summary>
    /// Row of the doors table with primary key, per-group index and name.
    /// </summary>
    public class Door
    {
        private int idDoor;

        private int idIndex;

        private string name;

        public Door()
        {
        }

        #region Public properties

        /// <summary>
        /// PK - unique for every record in this table
        /// </summary>
        public int IdDoor
        {
            get { return this.idDoor; }
            set { this.idDoor = value; }
        }

        /// <summary>
        /// Not unique - the same value can appears 0,1,2 or more times (because Door Index is just a value from 0 to 7 )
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
