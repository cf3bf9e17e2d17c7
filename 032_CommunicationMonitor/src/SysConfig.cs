namespace CommunicationMonitor
{
    /// <summary>
    /// Key and fallback value for the monitor refresh delay setting.
    /// </summary>
    public static class SysConfig
    {
        /// <summary>
        /// The chapter in sysconfig.xml that holds parameters of CommMon application
        /// </summary>
        public static readonly string MONITOR_REFRESH_DELAY = "monitor_refresh_delay";

        /// <summary>
        /// The default value of refresh delay for CommMon application
        /// </summary>
        public static readonly int  MONITOR_REFRESH_DELAY_DEFAULT = 30;
    }
}
