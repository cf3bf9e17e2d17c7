/*
 * A plain door-group record with its id, index id and name, with no behaviour or validation.
 */
namespace EvteTix.ConfigurationControl.DoorGroupsSchedules.Entities
{
    /// <summary>
    ///   Entidad Grupo de puertas
    /// </summary>
    public class DoorGroup
    {
        /// <summary>
        ///   Id Grupo de puertas
        /// </summary>
        private int _idDoorGroup;

        /// <summary>
        ///   Id índice de Grupos de puertas
        /// </summary>
        private int _idIndex;

        /// <summary>
        ///   Nombre grupo de puertas
        /// </summary>
        private string _name;

        /// <summary>
        /// Leaves the ids at 0 and Name null until the setters run.
        /// </summary>
        public DoorGroup()
        {                       
        }

        #region Properties

        /// <summary>
        /// IdDoorGroup and IdIndex are separate values; nothing here ties one to the other.
        /// </summary>
        public int IdDoorGroup
        {
            get { return this._idDoorGroup; }
            set { this._idDoorGroup = value; }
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
