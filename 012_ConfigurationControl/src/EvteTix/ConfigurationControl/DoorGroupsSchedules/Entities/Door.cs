/*
 * A plain door record with its id, index id and name, with no behaviour or validation.
 */
namespace EvteTix.ConfigurationControl.DoorGroupsSchedules.Entities
{
    /// <summary>
    ///   Entidad puerta
    /// </summary>
    public class Door
    {
        /// <summary>
        ///   Id Puerta
        /// </summary>
        private int _idDoor;

        /// <summary>
        ///   Id índice de puerta
        /// </summary>
        private int _idIndex;

        /// <summary>
        ///   Nombre puerta
        /// </summary>
        private string _name;

        /// <summary>
        /// Leaves the ids at 0 and Name null until the setters run.
        /// </summary>
        public Door()
        {                       
        }

        #region Properties

        /// <summary>
        /// IdDoor and IdIndex are separate values, and the setters accept any int.
        /// </summary>
        public int IdDoor
        {
            get { return this._idDoor; }
            set { this._idDoor = value; }
        }

        public int IdIndex
        {
            get { return this._idIndex; }
            set { this._idIndex = value; }
        }

        public string Name
        {
            get { return this._name; }
            set { this._name = value; }
        }

        #endregion
    }

}
