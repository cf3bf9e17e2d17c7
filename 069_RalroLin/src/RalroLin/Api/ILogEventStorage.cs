namespace RalroLin.Api
{
    using System;
    using System.Collections.Generic;

    /// <summary>
    /// This interface defines an object that can be used for communication with
    /// log events storage.
    /// </summary>
    public interface ILogEventStorage
    {
        /// <summary>
        /// Stores a log event to the database. This methods needs the existing session identifier.
        /// </summary>
        /// <param name="sessionIdentifier">Identifier of the client session.</param>
        /// <param name="logEvent">Event associated with the client application configurator.</param>
        void StoreEvent(int sessionIdentifier, LogEvent logEvent);

        /// <summary>
        /// Loads new events from the database that aren't loaded to the memory.
        /// </summary>
        /// <param name="lastEventIdentifier">Last, already loaded event.</param>
        /// <param name="accceptable">Predicate for events.</param>
        /// <returns>New log events.</returns>
        IEnumerable<LogEvent> LoadNewEvents(long lastEventIdentifier, Predicate<LogEvent> accceptable);

        /// <summary>
        /// Loads all events of the provided task, which occured after the given date.
        /// </summary>
        /// <param name="fromDate">Start date, from which events shoudl be loaded.</param>
        /// <param name="taskIdentifier">Identifier of the task.</param>
        /// <param name="deviceIdentifier">Identifier of the device that task occured for.</param>
        /// <returns>An collection of log events associated with the provided device identifier
        /// and task identifier.</returns>
        IEnumerable<LogEvent> LoadTaskEvents(DateTime fromDate, int taskIdentifier,
            int deviceIdentifier);
    }
}
