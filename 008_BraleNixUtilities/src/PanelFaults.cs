// Joined from EvteTix 016 (PanelFaults.cs): BraleNix's PanelConnection names a panel fault by its resource name.
using System.Collections.Generic;

namespace BraleNix.Utilities
{
    /// <summary>
    /// Network operation results and protocol errors.
    /// </summary>
    public static class PanelFaults
    {
        /// <summary>
        /// The operation succeeded.
        /// </summary>
        public const int Success = 0;

        /// <summary>
        /// Permission denied for the concrete login and/or plugin.
        /// </summary>
        public const int NoAccess = 0x02;

        /// <summary>
        /// Referring database entity does not exist (in the operation scope).
        /// </summary>
        public const int NoObject = 0x03;

        /// <summary>
        /// The latest (most recent) log entry.
        /// </summary>
        public const int LogNewest = 0x04;

        /// <summary>
        /// The oldest log entry or treated as if there were one.
        /// </summary>
        public const int LogOldest = 0x05;

        /// <summary>
        /// The panel has no requested data synchronously cached.
        /// </summary>
        public const int Offline = 0x15;

        /// <summary>
        /// The panel is synchronizing and rejects any requests.
        /// </summary>
        public const int StatusBusy = 0x17;

        /// <summary>
        /// The panel is not running or rejects control requests due to wrong DB state.
        /// </summary>
        public const int WrongState = 0x18;

        /// <summary>
        /// The operation has been canceled.
        /// </summary>
        public const int OperationCanceled = 0x1E;

        /// <summary>
        /// The panel does not support the requested feature (remote update)
        /// </summary>
        public const int FaultFeatureNotSupported = 0x32;

        /// <summary>
        /// 0x41 is 65, so its key below is S_65_FAULT_RULE_IS_LOCKED, and the constant is used
        /// directly as that key.
        /// </summary>
        public const int LockedAccess = 0x41;

        /// <summary>
        /// The remote DB update started.
        /// </summary>
        public const int StatusRetry = 0x33;

        /// <summary>
        /// A panel table providing string representations of the panel protocol results.
        /// </summary>
        private static readonly IDictionary<int, string> names = new Dictionary<int, string>()
        {
            { 0x02, "S_2_FAULT_NOACCESS" },
            { 0x03, "S_3_FAULT_NOOBJECT" },

            { 0x06, "S_6_FAULT_UPLOADFINISHED" },

            { 0x14, "S_20_FAULT_NOTINITED" },

            { 0x17, "S_23_FAULT_BUSY" },

            { 0x18, "S_24_FAULT_WRONGSTATE" },

            { 0x1B, "S_27_FAULT_LINKBLOCKED" },
            { 0x1C, "S_28_FAULT_DOWNLOADING" },
            { 0x1D, "S_29_FAULT_WRONGMODEL" },

            { 0x1F, "S_31_FAULT_UPGRADING" },

            { 0x20, "S_32_FAULT_ARGUMENTOUTOFRANGE" },
            { 0x21, "S_33_FAULT_ARGUMENTMISSING" },
            { 0x22, "S_34_FAULT_WRONGFIRMWAREVERSION" },
            { 0x23, "S_35_FAULT_FLEXIBLENUMBERING" },
            { 0x24, "S_36_FAULT_WRONGDATABASEVERSION" },
            { 0x25, "S_37_FAULT_SERVERTOOOLD" },
            { 0x26, "S_38_FAULT_ALREADYDOING" },
            { 0x27, "S_39_FAULT_CLIENTTOOOLD" },
            { 0x28, "S_40_FAULT_ALREADYUPGRADED" },
            { 0x29, "S_41_FAULT_ALREADYDOWNGRADED" },
            { 0x2A, "S_42_FAULT" },
            { 0x2B, "S_43_FAULT_WRONGOPERATION" },
            { 0x2C, "S_44_FAULT_NOMEMORY" },

            { PanelFaults.LockedAccess, "S_65_FAULT_RULE_IS_LOCKED" },
        };

        //************************************************************************
        /// <summary>
        /// Gets the resource name of a string representation of the protocol result.
        /// </summary>
        public static string GetResourceName(int code)
        {
            string value;
            // Codes not in the table fall back to S_FAULT_GENERAL. That includes Success,
            // LogNewest, LogOldest, Offline, OperationCanceled, FaultFeatureNotSupported and
            // StatusRetry.
            if (!names.TryGetValue(code, out value))
                value = "S_FAULT_GENERAL";
            return value;
        }
    }
}
