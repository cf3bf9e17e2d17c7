/*
 * Holds the choices for one blocklock setup as read-only fields, all set once by the constructor
 * and then read by the creators in this namespace. Every constructor argument is optional. Indexes
 * and ids default to 0, which the RAS lock creator treats as not chosen and skips. Names default
 * to null.
 */
using EvteTix.Config;
using System.Xml.XPath;

namespace EvteTix.ConfigurationControl.Blocklock.Creators
{
    public class ConfigurationOptions
    {
        /// <summary>
        /// Area that the zones are assigned to; the RAS lock creator builds its filter, output link
        /// and RAS update only when this is above 0.
        /// </summary>
        internal readonly int AreaIndex;
        internal readonly int KeyswitchZoneIndex;
        internal readonly int LockMonitorZoneIndex;
        internal readonly int DoorContactZoneIndex;
        internal readonly int KeypadId;
        /// <summary>
        /// Acted on only when both this and AreaIndex are above 0.
        /// </summary>
        internal readonly int RasId;

        /// <summary>
        /// Linked to the new filter only when above 0 and the filter check succeeded.
        /// </summary>
        internal readonly int OutputIndex;
        internal readonly int SetConfirmOutputIndex;

        internal readonly string AreaName = string.Empty;
        internal readonly string KeyswitchZoneName = string.Empty;
        internal readonly string LockMonitorZoneName = string.Empty;
        internal readonly string DoorContactZoneName = string.Empty;
        internal readonly string OutputName = string.Empty;

        internal readonly string SetConfirmOutputName = string.Empty;
        internal readonly string BlocklockName = string.Empty;
        internal readonly int SetUnsetZoneIndex;
        internal readonly string SetUnsetZoneName = string.Empty;

        internal readonly int UnsetDelay;

        internal readonly int TamperZoneIndex;
        internal readonly string TamperZoneName = string.Empty;

        /// <summary>
        /// Lock alarm zone; it also becomes the filter's DirectorId, even when it is 0.
        /// </summary>
        internal readonly int LockAlarmZoneIndex;
        internal readonly string LockAlarmZoneName = string.Empty;
        /// <summary>
        /// Second lock monitor zone, listed with the input title rather than the zone title.
        /// </summary>
        internal readonly int LockMonitorZone2Index;
        internal readonly string LockMonitorZone2Name = string.Empty;

        /// <summary>
        /// The parameters run in a different order from the fields, so positional arguments must
        /// follow this list. Every string field is assigned here, so an omitted name ends up null
        /// rather than the string.Empty from its initializer. When a null name is passed to
        /// string.Format, it shows up as an empty gap.
        /// </summary>
        public ConfigurationOptions(int areaIndex = 0,
            int keyswitchZoneIndex = 0,
            int lockMonitorZoneIndex = 0,
            int lockAlarmZoneIndex = 0,
            int lockMonitorZone2Index = 0,
            int doorContactZoneIndex = 0,
            int tamperZoneIndex = 0,
            int keypadId = 0,
            int RASId = 0,
            int outputIndex = 0,
            int setConfirmOutputIndex = 0,
            string areaName = null,
            string keyswitchZoneName = null,
            string lockMonitorZoneName = null,
            string lockAlarmZoneName = null,
            string lockMonitorZone2Name = null,
            string doorContactZoneName = null,
            string tamperZoneName = null,
            string outputName = null,
            string setConfirmOutputName = null,
            string blocklockName = null,
            int setUnsetZoneIndex = 0,
            string setUnsetZoneName = null,
            int unsetDelay = 0)
        {
            AreaIndex = areaIndex;
            KeyswitchZoneIndex = keyswitchZoneIndex;
            LockMonitorZoneIndex = lockMonitorZoneIndex;
            DoorContactZoneIndex = doorContactZoneIndex;
            KeypadId = keypadId;
            RasId = RASId;

            AreaName = areaName;
            KeyswitchZoneName = keyswitchZoneName;
            LockMonitorZoneName = lockMonitorZoneName;
            DoorContactZoneName = doorContactZoneName;
            OutputName = outputName;
            BlocklockName = blocklockName;

            this.OutputIndex = outputIndex;
            this.SetUnsetZoneIndex = setUnsetZoneIndex;
            this.SetUnsetZoneName = setUnsetZoneName;
            this.UnsetDelay = unsetDelay;
            this.TamperZoneIndex = tamperZoneIndex;
            this.TamperZoneName = tamperZoneName;

            this.SetConfirmOutputIndex = setConfirmOutputIndex;
            this.SetConfirmOutputName = setConfirmOutputName;

            this.LockAlarmZoneIndex = lockAlarmZoneIndex;
            this.LockAlarmZoneName = lockAlarmZoneName;
            this.LockMonitorZone2Index = lockMonitorZone2Index;
            this.LockMonitorZone2Name = lockMonitorZone2Name;
        }
    }
}
