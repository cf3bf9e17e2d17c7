/*
 * Holds one function setting as plain integers and compares two settings for overlap. Four of the
 * integers also act as bit masks. AllAreas, AreasAndGroups and Privileges pack Areas,
 * DeviceIndex2, DeviceIndex3 and DeviceIndex4 into BitArray views in different word orders, and
 * their setters unpack a BitArray back into those fields. IsContainsTheSameObject picks a rule
 * from the category of the other setting's function. Some categories need only the same
 * DeviceIndex, while others also need at least one mask bit set in both settings.
 */
namespace BraleNix.ConfigurationControl.Functions {

  using System.Collections;

  using BraleNix.Utilities;

  public class FunctionData {

    private int function;
    private int mode;
    private int deviceIndex;
    private int areas;
    private int deviceIndex2;
    private int deviceIndex3;
    private int deviceIndex4;

    public FunctionData(int functionId, int modeId, int deviceIndex, int areas, int deviceIndex2, int deviceIndex3, int deviceIndex4) {
      this.Function = functionId;
      this.Mode = modeId;
      this.DeviceIndex = deviceIndex;
      this.Areas = areas;
      this.DeviceIndex2 = deviceIndex2;
      this.DeviceIndex3 = deviceIndex3;
      this.DeviceIndex4 = deviceIndex4;
    }

    public FunctionData() {
    }

    public int Function {
      get { return this.function; }
      set { this.function = value; }
    }

    public int Mode {
      get { return this.mode; }
      set { this.mode = value; }
    }

    public int DeviceIndex {
      get { return this.deviceIndex; }
      set { this.deviceIndex = value; }
    }

    public int Areas {
      get { return this.areas; }
      set { this.areas = value; }
    }

    /// <summary>
    /// 192 bits: bits 0-31 come from Areas, 32-63 from DeviceIndex4, 64-127 are always zero,
    /// 128-159 come from DeviceIndex2 and 160-191 from DeviceIndex3. Each get builds a new array,
    /// so changing the result does not touch the fields.
    /// </summary>
    public BitArray AreasAndGroups {

      get { return new BitArray(new [] { this.Areas, this.DeviceIndex4, 0, 0, this.DeviceIndex2, this.DeviceIndex3 }); }

      set {

        // CopyTo throws if the given array has more than 192 bits. The two middle words are read
        // and dropped.
        int[] values = new int[6];
        value.CopyTo(values, 0);

        this.Areas = values[0];
        this.DeviceIndex4 = values[1];

        this.DeviceIndex2 = values[4];
        this.DeviceIndex3 = values[5];

      }

    }

    /// <summary>
    /// 64 bits, Areas first and then DeviceIndex4. For example, Areas = 1 and DeviceIndex4 = 1 set
    /// bits 0 and 32.
    /// </summary>
    public BitArray AllAreas {

      get { return new BitArray(new [] { this.Areas, this.DeviceIndex4 }); }

      set {

        int[] values = new int[2];
        value.CopyTo(values, 0);

        this.Areas = values[0];
        this.DeviceIndex4 = values[1];

      }

    }

    public int DeviceIndex2 {
      get { return this.deviceIndex2; }
      set { this.deviceIndex2 = value; }
    }

    public int DeviceIndex3 {
      get { return this.deviceIndex3; }
      set { this.deviceIndex3 = value; }
    }

    public int DeviceIndex4 {
      get { return this.deviceIndex4; }
      set { this.deviceIndex4 = value; }
    }

    public BitArray Privileges {

      // 128 bits in the word order DeviceIndex2, DeviceIndex4, DeviceIndex3, then a zero word. The
      // setter reads the same positions back and drops the last word.
      get { return new BitArray(new [] { this.DeviceIndex2, this.DeviceIndex4, this.DeviceIndex3, 0 }); }

      set {

        int[] values = new int[4];
        value.CopyTo(values, 0);

        this.DeviceIndex2 = values[0];
        this.DeviceIndex3 = values[2];
        this.DeviceIndex4 = values[1];

      }

    }

    public bool IsContainsTheSameDevice(FunctionData fd) {
      return (this.DeviceIndex == fd.DeviceIndex);
    }

    /// <summary>
    /// device is set only for the device-only categories, and commonObjects only for the mask
    /// categories. In the mask categories commonObjects may hold an all-zero result when nothing
    /// overlaps.
    /// </summary>
    public bool IsContainsTheSameObject(FunctionData fd, out int? device, out BitArray commonObjects) {

      device = default(int?);
      commonObjects = null;

      // The category comes from fd's function, not this one's. An unknown category returns false.
      FunctionType? ft = (FunctionType) fd.Function;

      FunctionKindMap.FunctionCategory? functionType = FunctionKindMap.FindKind(ft.Value);
      if (!functionType.HasValue) {
        return false;
      }

      switch (functionType.Value) {

        case FunctionKindMap.FunctionCategory.Door:
        case FunctionKindMap.FunctionCategory.SoftwareDevice:
        case FunctionKindMap.FunctionCategory.Callpoint:
        case FunctionKindMap.FunctionCategory.Keys: {

            if (!this.IsContainsTheSameDevice(fd)) {
              return false;
            }

            device = this.DeviceIndex;
            return true;

          }

        case FunctionKindMap.FunctionCategory.Detector:
        case FunctionKindMap.FunctionCategory.Zone:
        case FunctionKindMap.FunctionCategory.Input:
        case FunctionKindMap.FunctionCategory.Relay:
        case FunctionKindMap.FunctionCategory.DoorGroupsControl:
        case FunctionKindMap.FunctionCategory.DoorGroupsDisable: {

            if (!this.IsContainsTheSameDevice(fd)) {
              return false;
            }

            // If no mask word is non-zero in both settings, the AND must be all zero, so this test
            // just skips it. Example: Areas 6 and 3 give 6 AND 3 = 2, bit 1 is set and the method
            // returns true.
            if (((this.Areas != 0) && (fd.Areas != 0)) || ((this.DeviceIndex4 != 0) && (fd.DeviceIndex4 != 0))) {

              // And changes its left array in place, which only affects the fresh copy the getter
              // returned.
              commonObjects = this.AllAreas.And(fd.AllAreas);

              foreach (bool commonObject in commonObjects) {
                if (commonObject) {
                  return true;
                }
              }

            }

            break;

          }

        case FunctionKindMap.FunctionCategory.UserGroup: {

            if (!this.IsContainsTheSameDevice(fd)) {
              return false;
            }

            // Same shortcut over all four words, using the 192-bit layout so that overlap in
            // DeviceIndex2 and DeviceIndex3 also counts.
            if ((((this.Areas != 0) && (fd.Areas != 0))
              || ((this.DeviceIndex4 != 0) && (fd.DeviceIndex4 != 0))
              || ((this.DeviceIndex2 != 0) && (fd.DeviceIndex2 != 0))
              || ((this.DeviceIndex3 != 0) && (fd.DeviceIndex3 != 0)))) {

              commonObjects = this.AreasAndGroups.And(fd.AreasAndGroups);

              foreach (bool commonObject in commonObjects) {
                if (commonObject) {
                  return true;
                }
              }

            }

            break;

          }

        // Categories not listed above never count as overlapping.
        default: {
            return false;
          }

      }

      return false;

    }

  }

}
