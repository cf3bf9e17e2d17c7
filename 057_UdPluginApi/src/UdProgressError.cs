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
        // CDC4 (023)
        Warning = Warn,
        // EvteTix (010).
        Fatal = Error + 1,
        Critical = Fatal,

        // BraleNix (009): an operation ended by an exception.
        Exception = Error,
        // IXRIREL (001).
        Warnings = Warn,
        Exceptions = Error
    }
}
