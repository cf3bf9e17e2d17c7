namespace Classic.Log
{
    /// <summary>
    /// Names of the type definitions the log view reads from the type maker.
    /// </summary>
    internal static class DEF
    {
        internal const string EvType = "EvType";
        internal const string EvbEvType = "EvbEvType";
        internal const string EvtEvent = "EvtEvent";
        internal const string EventTypeControl = "EventTypeControl";
    }
}
