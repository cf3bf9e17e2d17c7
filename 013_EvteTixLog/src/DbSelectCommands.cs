using ZalvaRel.Configuration;

namespace EvteTix.Log
{
    /// <summary>
    /// Names of the event log's configuration types, and the time zone query of a device.
    /// </summary>
    internal static class DbSelectCommands
    {
        /// <summary>Type of the event code (gk_evts.evt_code).</summary>
        public const string DevicetypeCmd = "DeviceType";

        /// <summary>Type of the event kind (gk_evts.evt_d1).</summary>
        public const string EventtypeCmd = "EventType";

        /// <summary>Type of the entry (gk_evts.evt_d2).</summary>
        public const string EntrytypeCmd = "EntryType";

        /// <summary>UTC offset and daylight-saving start/end month and week of device {0}.</summary>
        public const string UtcOffsetCmd = DBMgr.GET_LATEST_UTC_SETTING_QUERY_TEMPLATE;
    }
}
