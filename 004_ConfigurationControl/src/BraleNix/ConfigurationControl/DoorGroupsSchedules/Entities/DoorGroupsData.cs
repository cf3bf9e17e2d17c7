/*
 * Maps one row of the DoorGroups_Data table to a door group id, a door id and a schedule id
 * through the DbTable and DbColumn attributes.
 */
using ZalvaRel.Configuration;

namespace BraleNix.ConfigurationControl.DoorGroupsSchedules.Entities {

  [ DbTable("DoorGroups_Data") ]
  public class DoorGroupsData {

    private int idDoorGroup;
    private int idDoor;
    private int scheduleId;

    public DoorGroupsData() {
    }

    [ DbColumn("ID_DG") ]
    public int IdDoorGroup {
      get { return idDoorGroup; }
      set { idDoorGroup = value; }
    }

    [ DbColumn("ID_DOOR") ]
    public int IdDoor {
      get { return idDoor; }
      set { idDoor = value; }
    }

    [ DbColumn("ID_SCHEDULE") ]
    public int ScheduleId {
      get { return scheduleId; }
      set { scheduleId = value; }
    }

  }

}
