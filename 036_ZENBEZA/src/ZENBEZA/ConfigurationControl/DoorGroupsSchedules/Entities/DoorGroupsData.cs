/*
 * Row of the DoorGroups_Data table linking a door group id and a door id to a schedule id. The
 * DbTable and DbColumn attributes name the table and its columns.
 */
using ZalvaRel.Configuration;

namespace ZENBEZA.ConfigurationControl.DoorGroupsSchedules.Entities
{
    [DbTable("DoorGroups_Data")]
    public class DoorGroupsData
    {
        private int idDoorGroup;

        private int idDoor;

        private int scheduleId;

        public DoorGroupsData()
        {
        }

        #region Public properties

        /// <summary>
        /// The property IdDoorGroup maps to the shorter column name ID_DG.
        /// </summary>
        [DbColumn("ID_DG")]
        public int IdDoorGroup
        {
            get { return this.idDoorGroup; }
            set { this.idDoorGroup = value; }
        }

        [DbColumn("ID_DOOR")]
        public int IdDoor
        {
            get { return this.idDoor; }
            set { this.idDoor = value; }
        }

        [DbColumn("ID_SCHEDULE")]
        public int ScheduleId
        {
            get { return this.scheduleId; }
            set { this.scheduleId = value; }
        }

        #endregion
    }
}
