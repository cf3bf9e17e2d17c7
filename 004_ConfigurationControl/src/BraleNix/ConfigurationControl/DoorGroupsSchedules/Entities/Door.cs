/*
 * Plain holder for a door's id, index and name, with an empty constructor and settable properties.
 */
namespace BraleNix.ConfigurationControl.DoorGroupsSchedules.Entities {

  public class Door {

    private int idDoor;
    private int idIndex;
    private string name;

    public Door() {
    }

    public int IdDoor {
      get { return idDoor; }
      set { idDoor = value; }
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
