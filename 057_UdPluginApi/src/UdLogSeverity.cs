namespace UdPluginApi
{
    /// <summary>
    /// None is zero, the default when no severity is given.
    /// </summary>
    public enum UdLogSeverity
    {
        None,
        Info,
        Warning,
        Error,
        Debug,
        Success,
        Information = Info,
        Ok = Info,
        Failure = Error,
        Fatal = Error,

        // BraleNix (009): progress lines.
        Verbose = Debug,
        // IXRIREL (001, 044).
        Unknown = None,
        Warn = Warning,
        // IXRIREL (044): a progress line that clears the last message (the unset control sends
        // None's number, with empty text, at the same step).
        Clear = None
    }
}
