/*
 * Flat record pairing one door group with one door and one schedule. Each side carries its id,
 * name and index, and the schedule side adds its id and a date range. Every property just reads or
 * writes its backing field, so unset fields keep their defaults: 0, null, or DateTime.MinValue for
 * the dates.
 */
using System;

namespace ZENBEZA.ConfigurationControl.DoorGroupsSchedules.Entities
{
    public class DoorGroupDoorSchedule
    {
        private int idDoorGroup;

        private string doorGroupName;

        /// <summary>
        /// An index, not a key: the DoorGroup and Door entities document their index as 0 to 7 and
        /// repeatable across records.
        /// </summary>
        private int doorGroupIdIndex;

        private int idDoor;

        private string doorName;

        /// <summary>
        /// Same index meaning as DoorGroupIdIndex, but on the door side.
        /// </summary>
        private int doorIdIndex;

        private int scheduleId;

        private DateTime scheduleStartDate;

        private DateTime scheduleEndDate;

        public DoorGroupDoorSchedule()
        {
        }

        #region Public properties

        public int IdDoorGroup
        {
            get { return this.idDoorGroup; }
            set { this.idDoorGroup = value; }
        }

        public string DoorGroupName
        {
            get { return this.doorGroupName; }
            set { this.doorGroupName = value; }
        }

        public int DoorGroupIdIndex
        {
            get { return this.doorGroupIdIndex; }
            set { this.doorGroupIdIndex = value; }
        }

        public int IdDoor
        {
            get { return this.idDoor; }
            set { this.idDoor = value; }
        }

        public string DoorName
        {
            get { return this.doorName; }
            set { this.doorName = value; }
        }

        public int DoorIdIndex
        {
            get { return this.doorIdIndex; }
            set { this.doorIdIndex = value; }
        }

        public int ScheduleId
        {
            get { return this.scheduleId; }
            set { this.scheduleId = value; }
        }

        public DateTime ScheduleStartDate
        {
            get { return this.scheduleStartDate; }
            set { this.scheduleStartDate = value; }
        }

        public DateTime ScheduleEndDate
        {
            get { return this.scheduleEndDate; }
            set { this.scheduleEndDate = value; }
        }

        #endregion
    }
}
