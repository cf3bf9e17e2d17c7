/*
 * A value key for a grid cell, made of a door group id and a door id. Two keys built from the same
 * pair are equal and hash alike, so they find the same hash table entry.
 */
namespace BraleNix.ConfigurationControl.DoorGroupsSchedules {

  public class CellKey {

    private int idDoorGroup;
    private int idDoor;

    public CellKey(int idDoorGroup, int idDoor) {
      this.IdDoorGroup = idDoorGroup;
      this.IdDoor = idDoor;
    }

    public int IdDoorGroup {
      get { return idDoorGroup; }
      set { idDoorGroup = value; }
    }

    public int IdDoor {
      get { return idDoor; }
      set { idDoor = value; }
    }

    public override bool Equals(object obj) {

      if (obj == null || this.GetType() != obj.GetType()) {
        return false;
      } else {
        CellKey keyObj = (CellKey) obj;
        return (this.IdDoorGroup == keyObj.IdDoorGroup) && (this.IdDoor == keyObj.IdDoor);
      }

    }

    /// <summary>
    /// Example: group 2 and door 5 give (391 + 2) * 23 + 5 = 9044, since an int hashes to itself.
    /// Changing either id while the key sits in a table changes this value.
    /// </summary>
    public override int GetHashCode() {
      return (391 + this.IdDoorGroup.GetHashCode()) * 23 + this.IdDoor.GetHashCode();
    }

  }

}
