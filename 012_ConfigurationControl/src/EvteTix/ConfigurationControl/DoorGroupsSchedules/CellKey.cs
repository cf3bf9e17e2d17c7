/*
 * A grid cell key made of a door-group id and a door id, with value equality so two keys built
 * from the same ids find the same dictionary entry.
 */
namespace EvteTix.ConfigurationControl.DoorGroupsSchedules
{
    /// <summary>
    ///   Represents an identifier to a cell in the grid
    /// </summary>
    public class CellKey
    {
        /// <summary>
        ///   Id del grupo de puertas
        /// </summary>
        private int _idDoorGroup;


        /// <summary>
        ///   Id de la Puerta
        /// </summary>
        private int _idDoor;

        #region "Builder"

        public CellKey(int idDoorGroup, int idDoor)
        {
            IdDoorGroup = idDoorGroup;
            IdDoor = idDoor;
        }

        #endregion

        #region "Properties"

        public int IdDoorGroup
        {
            get { return _idDoorGroup; }
            set { _idDoorGroup = value; }
        }

        public int IdDoor
        {
            get { return _idDoor; }
            set { _idDoor = value; }
        }

        #endregion

        /// <summary>
        /// Runtime types must match exactly, so an instance of a derived type never equals a
        /// CellKey.
        /// </summary>
        public override bool Equals(object obj)
        {
            //Check for null and compare run-time types.
            if ((obj == null) || GetType() != obj.GetType())
            {
                return false;
            }
            var key = (CellKey)obj;
            return (IdDoorGroup == key.IdDoorGroup) && (IdDoor == key.IdDoor);
        }

        public override int GetHashCode()
        {
            // For group 2 and door 5: (391 + 2) * 23 + 5 = 9044. Both properties are settable, so
            // mutating a key already stored in a dictionary changes its hash and strands the
            // entry.
            return (((391 + IdDoorGroup.GetHashCode())*23) + IdDoor.GetHashCode());
        }
    }
}
