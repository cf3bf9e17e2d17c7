namespace CommunicationMonitor
{
    /// <summary>
    /// The monitor's own settings; the refresh interval is kept in sysconfig (monitor_refresh_delay).
    /// </summary>
    internal sealed class MonitorSettings
    {
        /// <summary>
        /// Seconds between two refreshes of the services view.
        /// </summary>
        internal int UpdateInterval { get; set; }
    }
}
