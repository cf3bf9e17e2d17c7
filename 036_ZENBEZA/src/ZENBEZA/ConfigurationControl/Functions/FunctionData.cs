/*
 * Holds one function's settings as plain ints: a function id, a mode, a device index, an area mask
 * and three more words. BitArray views pack chosen ints into 32-bit words, and each view builds a
 * fresh array on every read. IsContainsTheSameObject uses these views to decide whether two
 * functions touch the same device or share at least one area or group bit. It picks the comparison
 * from the state that FunctionStates.FindState returns for the other function's type.
 */
using System;
using System.Collections;
using ZENBEZA.Utilities;

namespace ZENBEZA.ConfigurationControl.Functions
{
    public class FunctionData
    {
        #region Constructors

        public FunctionData(int functionId, int modeId, int deviceIndex, int areas,
            int deviceIndex2, int deviceIndex3, int deviceIndex4)
        {
            this.Function = functionId;
            this.Mode = modeId;
            this.DeviceIndex = deviceIndex;
            this.Areas = areas;
            this.DeviceIndex2 = deviceIndex2;
            this.DeviceIndex3 = deviceIndex3;
            this.DeviceIndex4 = deviceIndex4;
        }

        public FunctionData()
        {
        }

        #endregion
        private int function;
        private int mode;
        private int deviceIndex;
        private int areas;
        private int deviceIndex2;
        private int deviceIndex3;
        private int deviceIndex4;
        #region Public properties

        public int Function
        {
            get { return this.function; }
            set { this.function = value; }
        }

        public int Mode
        {
            get { return this.mode; }
            set { this.mode = value; }
        }

        public int DeviceIndex
        {
            get { return this.deviceIndex; }
            set { this.deviceIndex = value; }
        }

        public int Areas
        {
            get { return this.areas; }
            set { this.areas = value; }
        }

        public BitArray AreasAndGroups
        {
            // BitArray(int[]) puts bit i of word k at index 32k + i, so this 192-bit view holds
            // Areas at 0–31, DeviceIndex4 at 32–63, two zero words at 64–127, DeviceIndex2 at
            // 128–159 and DeviceIndex3 at 160–191.
            get { return new BitArray(new Int32[] { this.Areas, this.DeviceIndex4, 0, 0, this.DeviceIndex2, this.DeviceIndex3 }); }
            set
            {
                Int32[] dwords = new Int32[6];
                // A value longer than 192 bits does not fit and CopyTo throws. A shorter value
                // leaves the later words at 0, which clears those properties. Words 2 and 3 are
                // read but dropped.
                value.CopyTo(dwords, 0);
                this.Areas = dwords[0];
                this.DeviceIndex4 = dwords[1];
                this.DeviceIndex2 = dwords[4];
                this.DeviceIndex3 = dwords[5];
            }
        }

        public BitArray AllAreas
        {
            // Example: Areas = 1 and DeviceIndex4 = 1 give a 64-bit array with bits 0 and 32 set.
            get { return new BitArray(new Int32[] { this.Areas, this.DeviceIndex4 }); }
            set
            {
                Int32[] dwords = new Int32[2];
                // A value longer than 64 bits does not fit the two-word buffer; a 32-bit value
                // sets DeviceIndex4 to 0.
                value.CopyTo(dwords, 0);
                this.Areas = dwords[0];
                this.DeviceIndex4 = dwords[1];
            }
        }

        public int DeviceIndex2
        {
            get { return this.deviceIndex2; }
            set { this.deviceIndex2 = value; }
        }

        public int DeviceIndex3
        {
            get { return this.deviceIndex3; }
            set { this.deviceIndex3 = value; }
        }

        public int DeviceIndex4
        {
            get { return this.deviceIndex4; }
            set { this.deviceIndex4 = value; }
        }

        public BitArray Privileges
        {
            // The word order differs from the area views: DeviceIndex2, DeviceIndex4,
            // DeviceIndex3, then a zero word that the setter drops.
            get { return new BitArray(new Int32[] { this.DeviceIndex2, this.DeviceIndex4, this.DeviceIndex3, 0 }); }
            set
            {
                Int32[] dwords = new Int32[4];
                value.CopyTo(dwords, 0);
                this.DeviceIndex2 = dwords[0];
                this.DeviceIndex3 = dwords[2];
                this.DeviceIndex4 = dwords[1];
            }
        }
        #endregion
        #region Public methods

        public bool IsContainsTheSameDevice(FunctionData fd)
        {
            // Compares only DeviceIndex; Function and Mode play no part.
            return (this.DeviceIndex == fd.DeviceIndex);
        }

        public bool IsContainsTheSameObject(FunctionData fd, out int? device, out BitArray commonObjects)
        {
            // Both out values start null and stay null on every path that returns before an
            // intersection is built.
            device = null;
            commonObjects = null;

            // Get the state of the compared function
            Nullable<FunctionStates.State> functionState = FunctionStates.FindState((FunctionType)fd.Function);
            // Only fd's type is looked up; this instance's own function type is not consulted.
            if (functionState == null)
            {
                return false;
            }

            switch (functionState.Value)
            {
                // Functions based on one device
                case FunctionStates.State.RelayControl:
                case FunctionStates.State.SounderControl:
                case FunctionStates.State.LightsControl:
                case FunctionStates.State.KeypadControl:
                    // compare common type and device => if same, the two functions contain the same device
                    if (this.IsContainsTheSameDevice(fd))
                    {
                        // Single-device states report the shared device and leave commonObjects
                        // null.
                        device = this.DeviceIndex;
                        return true;
                    }
                    else
                    {
                        return false;
                    }

                // Functions with areas and login keypad areas
                case FunctionStates.State.DoorReleaseDuress:
                case FunctionStates.State.DirectDoorControlDuress:
                case FunctionStates.State.DoorDetectorControlDuress:
                case FunctionStates.State.DoorSecurityStatusDuress:
                case FunctionStates.State.DoorLockDuress:
                case FunctionStates.State.DoorUnlockDuress:
                    // compare common type and device
                    if (this.IsContainsTheSameDevice(fd))
                    {
                        // compare common parameters: areas and login keypad devices
                        if ((this.Areas != 0 && fd.Areas != 0) || (this.DeviceIndex4 != 0 && fd.DeviceIndex4 != 0))
                        {
                            // And modifies the BitArray it is called on, which leaves the fields
                            // untouched because the getter built a new array. commonObjects keeps
                            // the full intersection for the caller even when the method then
                            // returns false.
                            commonObjects = this.AllAreas.And(fd.AllAreas);

                            foreach (Boolean boolean in commonObjects)
                            {
                                // Example: Areas 0b0110 and 0b0011 intersect in 0b0010, so bit 1
                                // is set and the method returns true at once.
                                if (boolean == true)
                                {
                                    // there is common object
                                    // the two conditions contain common objects => return true
                                    return true;
                                }
                            }
                        }
                    }
                    // there is no common object
                    return false;

                // Functions with areas and groups
                case FunctionStates.State.AreaControl:
                    // compare common type and device
                    if (this.IsContainsTheSameDevice(fd))
                    {
                        // compare common parameters: areas and login keypad devices
                        if ((this.Areas != 0 && fd.Areas != 0) || (this.DeviceIndex4 != 0 && fd.DeviceIndex4 != 0) ||
                            (this.DeviceIndex2 != 0 && fd.DeviceIndex2 != 0) || (this.DeviceIndex3 != 0 && fd.DeviceIndex3 != 0))
                        {
                            // The same test over all four words through the 192-bit view, so a
                            // shared bit in DeviceIndex2 or DeviceIndex3 counts as well as a
                            // shared area.
                            commonObjects = this.AreasAndGroups.And(fd.AreasAndGroups);

                            foreach (Boolean boolean in commonObjects)
                            {
                                if (boolean == true)
                                {
                                    // there is common object
                                    // the two conditions contain common objects => return true
                                    return true;
                                }
                            }
                        }
                    }
                    // there is no common object
                    return false;

                // Every state not listed above counts as no overlap.
                default:
                    return false;
            }
        }

        #endregion
    }
}
