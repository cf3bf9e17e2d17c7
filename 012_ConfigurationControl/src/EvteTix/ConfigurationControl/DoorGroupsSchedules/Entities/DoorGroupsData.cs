/*
 * One link row of the DoorGroups_Data table, tying a door group and a door to a schedule;
 * attributes map the table and each property to a column.
 */
namespace EvteTix.ConfigurationControl.DoorGroupsSchedules.Entities
{
    /// <summary>
    ///   Entidad que está asociada a la tabla DoorGroups_Data
    /// </summary>
    [ZalvaRel.Configuration.DbTable("DoorGroups_Data")]
    public class DoorGroupsData
    {
        private int _idDoorGroup;
        private int _idDoor;


        public DoorGroupsData()
        {
        }

        /// <summary>
        /// The column name comes from the attribute, not the property: IdDoorGroup is ID_DG and
        /// IdDoor is ID_DOOR.
        /// </summary>
        [ZalvaRel.Configuration.DbColumn("ID_DG")]
        public int IdDoorGroup
        {
            get { return _idDoorGroup; }
            set { _idDoorGroup = value; }
        }

        [ZalvaRel.Configuration.DbColumn("ID_DOOR")]
        public int IdDoor
        {
            get { return _idDoor; }
            set { _idDoor = value; }
        }

        #region "Properties"

        /// <summary>
        /// ScheduleId maps to ID_SCHEDULE and defaults to 0.
        /// </summary>
        [ZalvaRel.Configuration.DbColumn("ID_SCHEDULE")] 
        public int ScheduleId { get; set; }

        #endregion
    }
}
