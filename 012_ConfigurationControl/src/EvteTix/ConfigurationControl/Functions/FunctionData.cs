using System;
using System.Collections;
using EvteTix.Utilities;

namespace EvteTix.ConfigurationControl.Functions
{
    /// <summary>
    ///     Save some attributes necessary to configure the function.
    /// </summary>
	public class FunctionData
	{
        /// <summary>
		///		"Function Identifier.
		/// </summary>
		private int _function;

		/// <summary>
		///		"Function mode index.
		/// </summary>
		private int _mode;

		/// <summary>
		///		"Index to idenfify the main device.
		/// </summary>
		private int _deviceIndex;

		/// <summary>
		///		"Area to which the function is performed.
		/// </summary>
        private int _areas;

        /// <summary>
		///		Index to idenfy the second device.
		/// </summary>
		private int _deviceIndex2;

        /// <summary>
		///		Index to idenfy the thirth device.
		/// </summary>
		private int _deviceIndex3;

        /// <summary>
		///		Index to idenfy the fourth device.
		/// </summary>
		private int _deviceIndex4;

		/// <summary>
		///	  Create a new instance of the <see cref="FunctionData" /> class.
		/// </summary>
		/// <param name="functionId">Function identifier.</param>
		/// <param name="modeId">Mode identifier.</param>
		/// <param name="deviceIndex">Device identifier.</param>
		/// <param name="areas">Area mask.</param>
        /// <param name="deviceIndex2">Device identifier 2.</param>
        /// <param name="deviceIndex3">Device identifier 3.</param>
        /// <param name="deviceIndex4">Device identifier 4.</param>
        public FunctionData(int functionId, int modeId, int deviceIndex,
			int areas, int deviceIndex2, int deviceIndex3, int deviceIndex4)
		{
			Function = functionId;
			Mode = modeId;
			DeviceIndex = deviceIndex;
			Areas = areas;
			DeviceIndex2 = deviceIndex2;
			DeviceIndex3 = deviceIndex3;
			DeviceIndex4 = deviceIndex4;
		}

		public FunctionData()
		{
		}

		/// <summary>
        ///		Function identifier.
		/// </summary>
		public int Function
		{
			get { return _function; }
			set { _function = value; }
		}

		/// <summary>
		///		Mode Index.
		/// </summary>
		public int Mode
		{
			get { return _mode; }
			set { _mode = value; }
		}

		/// <summary>
        ///		Device index.
		/// </summary>
		public int DeviceIndex
		{
			get { return _deviceIndex; }
			set { _deviceIndex = value; }
		}

        /// <summary>
        ///		Mask with the selected areas.
        /// </summary>
        public int Areas
		{
			get { return _areas; }
			set { _areas = value; }
		}

        /// <summary>
        ///		Bit mask with the areas and groups. It is a property combining the attibutes: <see cref="Areas"/>, 
        ///     <see cref="DeviceIndex2"/>, <see cref="DeviceIndex3"/> and <see cref="DeviceIndex4"/>.
        /// </summary>
        public BitArray AreasAndGroups
        {
            // Six 32-bit words give 192 bits: word 0 holds Areas, word 1 DeviceIndex4, words 2 and
            // 3 always zero, word 4 DeviceIndex2, word 5 DeviceIndex3. For example, bit 128 is bit
            // 0 of DeviceIndex2.
            get { return new BitArray(new int[6] { _areas, _deviceIndex4, 0, 0, _deviceIndex2, _deviceIndex3 }); }
            set 
            {
                // The incoming array must fit in six ints (192 bits or fewer) or CopyTo throws.
                // Words 2 and 3 are dropped.
                var data = new int[6];
                value.CopyTo(data, 0);
                _areas = data[0];
                _deviceIndex4 = data[1];
                _deviceIndex2 = data[4];
                _deviceIndex3 = data[5];
            }
        }

        /// <summary>
        ///     Bit mask with the devices and areas (internals and externals).
        /// </summary>
        public BitArray AllAreas
        {
            // Bits 0 to 31 are Areas and bits 32 to 63 are DeviceIndex4, so bit 33 is bit 1 of
            // DeviceIndex4.
            get { return new BitArray(new int[] { _areas, _deviceIndex4 }); }
            set 
            {
                // Bits beyond 64 make CopyTo throw. A shorter array leaves the remaining fields
                // zero.
                var data = new int[2];
                value.CopyTo(data, 0);
                _areas = data[0];
                _deviceIndex4 = data[1];
            }
        }

        /// <summary>
        ///     Second device index. It is a masked information.
        /// </summary>
        public int DeviceIndex2
        {
            get { return _deviceIndex2; }
            set { _deviceIndex2 = value; }
        }

        /// <summary>
        ///     Third device index. It is a masked information.
        /// </summary>
        public int DeviceIndex3
        {
            get { return _deviceIndex3; }
            set { _deviceIndex3 = value; }
        }

        /// <summary>
        ///     Fourth device index. It is a masked information.
        /// </summary>
        public int DeviceIndex4
        {
            get { return _deviceIndex4; }
            set { _deviceIndex4 = value; }
        }

        /// <summary>
        ///     Bit mask with the privileges. It is a property combining the attributes: <see cref="DeviceIndex2"/>
        ///     and <see cref="DeviceIndex3"/>
        /// </summary>
        public BitArray Privileges
        {
            // DeviceIndex2 sits at bits 0 to 31 and DeviceIndex3 at bits 64 to 95, with zero words
            // in between. This layout differs from the one AreasAndGroups uses.
            get { return new BitArray(new int[4] {_deviceIndex2, 0, _deviceIndex3, 0}); }
            set 
            {
                // Words 1 and 3 are discarded, so bits 32 to 63 and 96 to 127 of the value are
                // lost.
                var data = new int[4];
                value.CopyTo(data, 0);
                _deviceIndex2 = data[0];
                _deviceIndex3 = data[2];
            }
        }

        ///<summary> 
        ///     Method to compare two function data type objects, and determine if two functions
        ///     can act over the same device.
        /// </summary>
        public bool IsContainsTheSameDevice(FunctionData fd)
        {
            // Only DeviceIndex is compared. Areas and the other indexes are ignored here.
            return this.DeviceIndex == fd.DeviceIndex;
        }

        /// <summary> 
        ///     Method to compare two function data type objects, and determine if two functions
        ///     can act over the same device and over, the same area, group, panel, door, relays or
        ///     login level.
        /// </summary>
        public bool IsContainsTheSameObject(FunctionData fd, out int? device, out BitArray commonObjects)
        {
            device = null;
            commonObjects = null;

            // The group is looked up from the other function's type only, so both sides are
            // assumed to be of the same kind. An unknown type never counts as overlapping.
            var functionType = FunctionGroupMap.TryGetGroup((FunctionType)fd.Function);
            if (functionType == null)
                return false;

            switch (functionType.Value)
            {
                case FunctionGroupMap.FunctionGroup.Other:
                case FunctionGroupMap.FunctionGroup.SimplePanelFunctions:
                case FunctionGroupMap.FunctionGroup.Enroll:
                case FunctionGroupMap.FunctionGroup.Fingerprint:
                    // For these groups the same device is enough for an overlap; commonObjects
                    // stays null.
                    if (IsContainsTheSameDevice(fd))
                    {
                        device = this.DeviceIndex;
                        return true;
                    }
                    else
                        return false;

                case FunctionGroupMap.FunctionGroup.Alarms:
                case FunctionGroupMap.FunctionGroup.PanelFunctions:
                case FunctionGroupMap.FunctionGroup.GroupFunctions:
                case FunctionGroupMap.FunctionGroup.FloorFunctions:
                case FunctionGroupMap.FunctionGroup.MultipleIntrusion:
                case FunctionGroupMap.FunctionGroup.MultipleEmergencyCall:
                    if (!IsContainsTheSameDevice(fd))
                        return false;

                    // The masks are intersected only when both sides set Areas, or both set
                    // DeviceIndex4. If one side has only Areas and the other only DeviceIndex4,
                    // the code falls to the break and returns false.
                    if ((this.Areas != 0) && (fd.Areas != 0) || ((this.DeviceIndex4 != 0) && (fd.DeviceIndex4 != 0)))  //  Comparing internals & Externals
                    {
                        // BitArray.And changes this.AllAreas in place, but the getter builds a new
                        // array each time, so the fields are untouched. The result is returned to
                        // the caller as the shared bits.
                        commonObjects = this.AllAreas.And(fd.AllAreas);
                        foreach (var obj in commonObjects)
                        {
                            if ((bool)obj)
                                return true;
                        }
                        return false;
                    }
                    break;

                case FunctionGroupMap.FunctionGroup.Privilege:
                    if (!IsContainsTheSameDevice(fd))
                        return false;

                    // Same rule as above, extended to DeviceIndex2 and DeviceIndex3. At least one
                    // field must be nonzero on both sides.
                    if ((this.Areas != 0) && (fd.Areas != 0) ||
                        (this.DeviceIndex4 != 0) && (fd.DeviceIndex4 != 0) ||
                        (this.DeviceIndex2 != 0) && (fd.DeviceIndex2 != 0) ||
                        (this.DeviceIndex3 != 0) && (fd.DeviceIndex3 != 0))  //  Comparing this.AreasAndGroups.And(fd.AreasAndGroups)
                    {
                        // The padding words are zero on both sides, so only the four real fields
                        // can produce shared bits.
                        commonObjects = this.AreasAndGroups.And(fd.AreasAndGroups);
                        foreach (var obj in commonObjects)
                        {
                            if ((bool)obj)
                                return true;
                        }
                        return false;
                    }
                    break;

                default:
                    return false;
            }
            return false;
        }
    }
}
