namespace RalroLin.Api
{
    using System;

    /// <summary>
    /// This is the new interface for logging component. This interface will replace
    /// IAppLog compenent in a near future.
    /// </summary>
    public interface ILog
    {
        /// <summary>
        /// Gets a GUID that is added to all events that have empty component
        /// GUID.
        /// </summary>
        Guid DefaultComponent { get; }

        /// <summary>
        /// Adds a log event to the log storage.
        /// </summary>
        /// <param name="logEvent">A log event to be recorded.</param>
        void Add(LogEvent logEvent);
    }
}
