namespace GUIClient
{
    /// <summary>
    /// Event codes the client writes to and looks for in the application log.
    /// </summary>
    internal static class LogEntry
    {
        internal enum Code
        {
            CommServicesLimitReached = 983150,
            WakeupMessageSend = 983151,
            CancelDiscover = 983152,
        }
    }
}
