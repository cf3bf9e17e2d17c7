/*
 * Types for a door-group-by-door grid. CellKey identifies a cell by door group id and door id with
 * value equality, so it can key hash-based collections. CellValue holds a cell's flag and whether
 * the cell is enabled.
 */
using System;

namespace ZENBEZA.ConfigurationControl.DoorGroupsSchedules
{
    public class CellKey
    {
        private int idDoorGroup;
        private int idDoor;

        public CellKey(int idDoorGroup, int idDoor)
        {
            this.IdDoorGroup = idDoorGroup;
            this.IdDoor = idDoor;
        }

        public int IdDoorGroup
        {
            get { return this.idDoorGroup; }
            set { this.idDoorGroup = value; }
        }

        public int IdDoor
        {
            get { return this.idDoor; }
            set { this.idDoor = value; }
        }

        /// <summary>
        /// Comparing GetType means an instance of a subclass never equals a CellKey, even with the
        /// same ids.
        /// </summary>
        public override bool Equals(Object obj)
        {
            //Check for null and compare run-time types.
            if (obj == null || this.GetType() != obj.GetType()) return false;

            CellKey p = (CellKey)obj;

            return (this.IdDoorGroup == p.IdDoorGroup) && (this.IdDoor == p.IdDoor);
        }

        public override int GetHashCode()
        {
            // Int32.GetHashCode returns the value itself, so IdDoorGroup 2 and IdDoor 5 give (391
            // + 2) * 23 + 5 = 9044. Both ids are settable, so changing one while the key sits in a
            // hash collection leaves it stored under the old hash.
            return (391 + this.IdDoorGroup.GetHashCode()) * 23 + this.IdDoor.GetHashCode();
        }
    }

    public class CellValue
    {
        private bool cellValue;
        private bool enabled;


        /// <summary>
        /// A new cell starts unset and enabled.
        /// </summary>
        public CellValue()
        {
            this.Value = false;
            this.Enabled = true;
        }

        public CellValue(bool value, bool enabled)
        {
            this.Value = value;
            this.Enabled = enabled;
        }

        #region Public Properties

        public bool Value
        {
            get { return this.cellValue; }
            set { this.cellValue = value; }
        }

        public bool Enabled
        {
            get { return this.enabled; }
            set { this.enabled = value; }
        }

        #endregion

        public override bool Equals(Object obj)
        {
            //Check for null and compare run-time types.
            if (obj == null || this.GetType() != obj.GetType()) return false;
            CellValue p = (CellValue)obj;

            // Only Value is compared, and GetHashCode matches this, so cells that differ only in
            // Enabled are equal.
            return this.Value == p.Value;
        }

        public override int GetHashCode()
        {
            return this.Value.GetHashCode();
        }
    }
}
