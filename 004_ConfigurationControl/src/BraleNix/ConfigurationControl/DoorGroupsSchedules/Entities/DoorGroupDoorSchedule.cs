/*
 * Flat record that carries a door group, one door and a schedule side by side, each with its id.
 * The group and door also carry a name and an index, and the schedule carries a date range. It has
 * no behavior: every property reads and writes its own field.
 */
using System;

namespace BraleNix.ConfigurationControl.DoorGroupsSchedules.Entities {

  public class DoorGroupDoorSchedule {

    private int idDoorGroup;
    private string doorGroupName;
    private int doorGroupIdIndex;

    private int idDoor;
    private string doorName;
    private int doorIdIndex;

    private int scheduleId;
    /// <summary>
    /// The constructor assigns nothing, so both dates hold DateTime's default until set.
    /// </summary>
    private DateTime scheduleStartDate;
    private DateTime scheduleEndDate;

    public DoorGroupDoorSchedule() {
    }

    public int IdDoorGroup {
      get { return idDoorGroup; }
      set { idDoorGroup = value; }
    }

    public string DoorGroupName {
      get { return doorGroupName; }
      set { doorGroupName = value; }
    }

    public int DoorGroupIdIndex {
      get { return doorGroupIdIndex; }
      set { doorGroupIdIndex = value; }
    }

    public int IdDoor {
      get { return idDoor; }
      set { idDoor = value; }
    }

    public string DoorName {
      get { return doorName; }
      set { doorName = value; }
    }

    public int DoorIdIndex {
      get { return doorIdIndex; }
      set { doorIdIndex = value; }
    }

    public int ScheduleId {
      get { return scheduleId; }
      set { scheduleId = value; }
    }

    public DateTime ScheduleStartDate {
      get { return scheduleStartDate; }
      set { scheduleStartDate = value; }
    }

    public DateTime ScheduleEndDate {
      get { return scheduleEndDate; }
      set { scheduleEndDate = value; }
    }

  }

}
