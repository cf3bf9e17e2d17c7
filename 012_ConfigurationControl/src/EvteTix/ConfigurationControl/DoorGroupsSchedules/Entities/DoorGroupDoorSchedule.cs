/*
 * A flat row joining a door group, one of its doors and a schedule, carrying each side's id, index
 * id and name plus the schedule's start and end dates. It holds data only: every property is a
 * get/set pair over a private field, and nothing relates the values to each other.
 */
using System;

namespace EvteTix.ConfigurationControl.DoorGroupsSchedules.Entities
{

    /// <summary>
    ///   Effecto cruce Grupos de puertas - Puertas - Calendarios, entidad que nos permite
    ///   Identificar cuales son los calendarios que están asociados al un grupo de puertas y la puerta asociada al
    ///   calendario
    /// </summary>
    public class DoorGroupDoorSchedule
    {
        /// <summary>
        ///   El id Del grupo de puertas
        /// </summary>
        private int _idDoorGroup;

        /// <summary>
        ///   El Nombre de Grupo de puerta
        /// </summary>
        private string _doorGroupName;


        /// <summary>
        ///   El id índice del grupo de puertas
        /// </summary>
        private int _doorGroupIdIndex;

        /// <summary>
        ///   El id de la puerta
        /// </summary>
        private int _idDoor;

        /// <summary>
        ///   El nombre de puerta
        /// </summary>
        private string _doorName;

        /// <summary>
        ///   El id índice puerta
        /// </summary>
        private int _doorIdIndex;

        /// <summary>
        ///   El id del calendario
        /// </summary>
        private int _scheduleId;

        /// <summary>
        ///   La fecha de inicio del calendario
        /// </summary>
        private DateTime _scheduleStartDate;

        /// <summary>
        ///   La fecha de finalización del calendario
        /// </summary>
        private DateTime _scheduleEndDate;

        #region Properties

        /// <summary>
        /// Door-group id, name and index id travel together, so one row fully names its group
        /// without a second lookup.
        /// </summary>
        public int IdDoorGroup
        {
            get { return this._idDoorGroup; }
            set { this._idDoorGroup = value; }
        }

        public string DoorGroupName
        {
            get { return this._doorGroupName; }
            set { this._doorGroupName = value; }
        }

        public int DoorGroupIdIndex
        {
            get { return this._doorGroupIdIndex; }
            set { this._doorGroupIdIndex = value; }
        }

        /// <summary>
        /// Door id, name and index id, the door side of the row.
        /// </summary>
        public int IdDoor
        {
            get { return this._idDoor; }
            set { this._idDoor = value; }
        }

        public string DoorName
        {
            get { return this._doorName; }
            set { this._doorName = value; }
        }

        public int DoorIdIndex
        {
            get { return this._doorIdIndex; }
            set { this._doorIdIndex = value; }
        }

        /// <summary>
        /// Schedule id; the two dates that follow belong to this schedule.
        /// </summary>
        public int ScheduleId
        {
            get { return this._scheduleId; }
            set { this._scheduleId = value; }
        }

        /// <summary>
        /// A DateTime that stays DateTime.MinValue until set; the setters accept an end date
        /// earlier than the start date.
        /// </summary>
        public DateTime ScheduleStartDate
        {
            get { return this._scheduleStartDate; }
            set { this._scheduleStartDate = value; }
        }

        public DateTime ScheduleEndDate
        {
            get { return this._scheduleEndDate; }
            set { this._scheduleEndDate = value; }
        }

        #endregion

        /// <summary>
        /// Leaves the ints at 0, the names null and both dates at DateTime.MinValue.
        /// </summary>
        public DoorGroupDoorSchedule()
        {            
        }
    }

}
