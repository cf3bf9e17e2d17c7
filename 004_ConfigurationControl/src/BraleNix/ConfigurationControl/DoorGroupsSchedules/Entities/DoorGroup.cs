/*
 * Plain holder for a door group's id, index and name, with an empty constructor and settable
 * properties.
 */
namespace BraleNix.ConfigurationControl.DoorGroupsSchedules.Entities {

  public class DoorGroup {

    private int idDoorGroup;
    private int idIndex;
    private string name;

    public DoorGroup() {
    }

    public int IdDoorGroup {
      get { return idDoorGroup; }
      set { idDoorGroup = value; }
    }

    public int IdIndex {
      get { return idIndex; }
      set { idIndex = value; }
    }

    public string Name {
      get { return name; }
      set { name = value; }
    }

  }

}
