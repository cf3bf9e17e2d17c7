namespace UdPluginApi.Utilities
{
    /// <summary>
    /// Interface for plugin to encapsulate mechanism to write error log.
    /// Log file allows to print information about plugin's failure. The idea 
    /// is to remove all those unwanted artifacts produced by first time plugin's
    /// users, packages of log files are great resource for development.
    /// </summary>
    public interface IUdFailureLog
    {
        /// <summary>
        /// Check this before building messages so no work is wasted when logging is off.
        /// </summary>
        bool LogOn { get; }

        void Write(string message);
    }
}
