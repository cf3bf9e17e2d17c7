namespace BraleNix.Log
{
    /// <summary>
    /// Names of the log-classification type definitions the event log asks the TypeMaker for.
    /// </summary>
    internal static class ATTRIB_TYPE
    {
        internal const string ATTRIB_EVENT_TYPE = "ATTRIB_EVENT_TYPE";
        internal const string ATTRIB_EVENT_DETAILS_2 = "ATTRIB_EVENT_DETAILS_2";
        internal const string ATTRIB_EVENT_DETAILS_3 = "ATTRIB_EVENT_DETAILS_3";
        internal const string ATTRIB_TIME_PORT_UTC = "ATTRIB_TIME_PORT_UTC";
    }
}
