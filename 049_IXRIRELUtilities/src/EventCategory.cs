/*
 * Flag bits that combine with |. Bits 0 to 9 and 12 to 14 are assigned; bits 10 and 11 are not.
 */
using System;

namespace IXRIREL.Utilities
{
    [Flags]
    public enum EventCategory
    {
        Fault       = (1 << 0),     //1
        Mains       = (1 << 1),     //2        
        ActiveZones = (1 << 2),     //4
        Active24hZones = (1 << 3),  //8
        ActiveLcdZones = (1 << 4),  //16
        ActiveDevices = (1 << 5),   //32
        NotConfirmedAlarms = (1 << 6), //64
        ConfirmedAlarms = (1 << 7), //128
        NotConfirmedFaults = (1 << 8), //256
        ConfirmedFaults = (1 << 9), //512
        
        WalkReq = (1 << 12),        //4096
        WalkOk = (1 << 13),         //8192
		System = (1 << 14),         //16384

        /// <summary>
        /// AllActiveFaults is 1 | 2 = 3, and AllActiveStates is 4 + 8 + 16 + 32 = 60.
        /// </summary>
        AllActiveFaults = Fault | Mains,
        AllActiveStates = ActiveZones | Active24hZones | ActiveLcdZones | ActiveDevices
    };

}
