namespace IXRIREL.Config
{
    /// <summary>
    /// Names of the family's localized texts (looked up through CultureResources); EventType2String
    /// and NumberString are prefixes completed with an event type name or a class id.
    /// </summary>
    public static class Dl500Resources
    {
        public const string EventType2String = "EventType2String";
        public const string NumberString = "NumberString";
        public const string String20 = "String20";
        public const string String21 = "String21";
        public const string String22 = "String22";
        public const string String28 = "String28";
        public const string String29 = "String29";
        public const string String30 = "String30";
        public const string String72 = "String72";
        public const string String73 = "String73";

        /// <summary>
        /// Message of ControlStatusChangedException.
        /// </summary>
        public static string ControlStatusChanged
        {
            get { return CultureResources.GetString("ControlStatusChanged"); }
        }
    }
}

namespace IXRIREL.Config
{
    /// <summary>
    /// The panel's data-report commands, whose names are the texts' names 001's DiagnosticsView looks
    /// up (each value its own name; the class was not in the tree).
    /// </summary>
    public static class Dl500Commands
    {
        public const string CmdReadAllData = "CmdReadAllData";
        public const string CmdReadInhalationFlowData = "CmdReadInhalationFlowData";
        public const string CmdReadCalibration = "CmdReadCalibration";
        public const string CmdDiarrheas = "CmdDiarrheas";
    }
}
