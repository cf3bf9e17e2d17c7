using SYTELOR.Config;

namespace SYTELOR.Panel.Connection.Log.Message
{
    /// <summary>
    /// Values are the parameter type codes of log events and must match the panel's numbering; gaps
    /// are codes with no entry here.
    /// </summary>
    internal enum EventParams
    {
        // ReSharper disable once UnusedMember.Local
        None = 0x0000,  // No paramerer to be displayed
        /// <summary>
        /// Ranges carry both index and type.
        /// </summary>
        RAS = 0x0003,   // Range (index and type)
        DGP = 0x0004,   // Output Group
        User = 0x0006,  // User Name
        Input = 0x0009,  // Input (Non-Reader or Zone)
        Door = 0x000E,  // Door (and type)
        Floor = 0x0010, // Floor
        Lift = 0x0011,  // Lift
        Region = 0x0012, // Region (and type)
        Reader = 0x0019, // Reader (non-door)
        SubDgp = 0x001A, // Output Sub-Group
        Note1 = 0x001B,  // General Purpose Note 1
        Note2 = 0x001C,  // General Purpose Note 2
        Note3 = 0x001D,  // General Purpose Note 3
        /// <summary>
        /// Unlike Door, this carries the door side.
        /// </summary>
        DoorSide = 0x001E, // Door (with door side)
        Path = 0x001F,   // Path (and type)
        Location = 0x0020, // Location
        Status = 0x0021,   // Status
        Min = 0x0022,    // Min
        Max = 0x0023,    // Max
        ServiceCode = 0x0024, // card service code
        Battery = 0x0025, // battery state
        Charger = 0x0026, // charger state
        Wiegand = 0x0027, // wiegand error state
    }
}
