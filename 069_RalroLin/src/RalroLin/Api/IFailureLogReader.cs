namespace RalroLin.Api
{
    using System;
    using System.Collections.Generic;

    /// <summary>
    /// Represents a component which total unique identifiers of log events.
    /// </summary>
    public interface IFailureLogReader
    {
        /// <summary>
        /// Gets the last log identifier.
        /// </summary>
        /// <returns>A number.</returns>
        int GetLastLogID();

        /// <summary>
        /// Gets a number of last log events.
        /// </summary>
        /// <param name="maxCount">Maximum number of events to be retrieved.</param>
        /// <returns>Enumrable collection of log parts.</returns>
        IEnumerable<Tuple<long, DateTime, SessionType, string>> GetLastLogs(int maxCount);
    }
}
