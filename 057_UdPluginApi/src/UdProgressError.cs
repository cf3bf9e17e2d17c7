namespace UdPluginApi
{
    /// <summary>
    /// None is zero and means no error.
    /// </summary>
    public enum UdProgressError
    {
        None,
        Warn,
        Error,
        NoAck = Warn,
        Hang = Error,
        // EvteTix (010).
        Fatal = Error + 1,
        Critical = Fatal
    }
}
