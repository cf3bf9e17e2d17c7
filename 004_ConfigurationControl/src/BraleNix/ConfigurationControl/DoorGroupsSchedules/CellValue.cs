/*
 * Holds a cell's checked state and whether it can be edited. A new cell defaults to unchecked and
 * editable.
 */
namespace BraleNix.ConfigurationControl.DoorGroupsSchedules {

  public class CellValue {

    private bool value;
    private bool enabled;

    public CellValue() {
      this.Value = false;
      this.Enabled = true;
    }

    public CellValue(bool value, bool enabled) {
      this.Value = value;
      this.Enabled = enabled;
    }

    public bool Value {
      get { return value; }
      set { this.value = value; }
    }

    public bool Enabled {
      get { return enabled; }
      set { enabled = value; }
    }

    /// <summary>
    /// Equality and the hash use only Value, so two cells with the same state but different Enabled
    /// compare equal.
    /// </summary>
    public override bool Equals(object obj) {

      if (obj == null || this.GetType() != obj.GetType()) {
        return false;
      } else {
        CellValue valueObj = (CellValue) obj;
        return (this.Value == valueObj.Value);
      }

    }

    public override int GetHashCode() {
      return this.value.GetHashCode();
    }

  }

}
