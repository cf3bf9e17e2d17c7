using System;
using System.Collections.Generic;
using System.Data;
using RalroLin.Api;
using UdPluginApi.Framework;
using ZalvaRel.Extensions;

// Provides a database storage for log events.
internal sealed partial class DbLogEventStorage : ILogEventStorage
{
    // Reference to the factory of database connections.
    private IUdDbConnectionFactory connectionFactory;

    // Creates the object.
    private DbLogEventStorage(IUdDbConnectionFactory inDbFactory)
    {
        // remember
        connectionFactory = inDbFactory;
    }

    // Stores the specified event in the end of the log.
    void ILogEventStorage.StoreEvent(int inSessionIdentifier, LogEvent inEvent)
    {
        // connect to the database
        using (var aConnection = connectionFactory.CreateConnection())
        {
            // create a standard command
            using (var aCommand = aConnection.CreateCommand())
            {
                // Column and placeholder lists must stay in step; the @index placeholder feeds
                // object_index and @context feeds session_context, so renaming one side alone
                // breaks the insert.
                aCommand.CommandText = "INSERT INTO log_events (timestamp,code,severity,component,object_index,message,operator,task_identifier,task,session_context) VALUES(@timestamp,@code,@severity,@component,@index,@message,@operator,@task_identifier,@task,@context)";

                // add command parameters (provide them all at once - prepared statements require this)
                // The event's own time, in UTC ticks, as the readers take it.
                aCommand.AddParameter("@timestamp", DbType.Int64, 8).Value = inEvent.Timestamp.ToUniversalTime().Ticks;
                aCommand.AddParameter("@code", DbType.Int32).Value = inEvent.Code;
                aCommand.AddParameter("@severity", DbType.Byte).Value = inEvent.Severity;
                aCommand.AddParameter("@component", DbType.Guid).Value = inEvent.Component;
                aCommand.AddParameter("@index", DbType.Int32).Value = inEvent.ObjectIndex;
                aCommand.AddParameter("@message", DbType.String).Value = inEvent.Message;
                // A null operator must become DBNull, because ADO.NET rejects a plain null
                // parameter value.
                aCommand.AddParameter("@operator", DbType.String, 50).Value = (object)inEvent.Operator ?? DBNull.Value;
                // Task identifier zero means no task and is stored as NULL, so a query filtering
                // on task_identifier=0 never finds these rows.
                aCommand.AddParameter("@task_identifier", DbType.Int32).Value = inEvent.TaskIdentifier != 0 ? (object)inEvent.TaskIdentifier : DBNull.Value;
                // The task name is kept only when a task identifier exists; with identifier zero
                // any name is dropped.
                aCommand.AddParameter("@task", DbType.String, 100).Value = inEvent.TaskIdentifier == 0 ? (object)DBNull.Value : inEvent.TaskName;
                // An empty execution identifier is stored as NULL rather than the all-zero Guid.
                aCommand.AddParameter("@context", DbType.Guid).Value = inEvent.ExecutionIdentifier != Guid.Empty ? (object)inEvent.ExecutionIdentifier : DBNull.Value;

                // execute
                aCommand.ExecuteNonQuery();
            }
        }
    }

    // Retrieves all new events from the end of the log.
    IEnumerable<LogEvent> ILogEventStorage.LoadNewEvents(long inStartTime, Predicate<LogEvent> inPredicate)
    {
        // connect to the database
        using (var aConnection = connectionFactory.CreateConnection())
        {
            // create a standard command
            using (var aCommand = aConnection.CreateCommand())
            {
                // Despite its name, inStartTime is compared with rowid, not with timestamp;
                // callers pass the last row id seen, and rows come back in insertion order.
                aCommand.CommandText = "SELECT rowid AS row_id,timestamp,code,severity,component,object_index,message,operator,task_identifier,task,session_context FROM log_events WHERE rowid>@max_row_index ORDER BY rowid";

                // add command parameters, prepared statements need all of these
                aCommand.AddParameter("@max_row_index", DbType.Int64, 8).Value = inStartTime;

                // execute
                using (var aReader = aCommand.ExecuteReader())
                {
                    // return all records
                    while (aReader.Read())
                    {
                        // create the event record
                        LogEvent aEvent = new LogEvent(aReader);

                        // skip rejected records
                        if (inPredicate == null || inPredicate(aEvent))
                        {
                            // report
                            yield return aEvent;
                        }
                    }
                }
            }
        }
    }

    // Retrieves the log events of a task on a device, from the given date on.
    IEnumerable<LogEvent> ILogEventStorage.LoadTaskEvents(DateTime inStartTime, int inTaskIdentifier, int inDeviceIdentifier)
    {
        // connect to the database
        using (var aConnection = connectionFactory.CreateConnection())
        {
            // create a standard command
            using (var aCommand = aConnection.CreateCommand())
            {
                aCommand.CommandText = "SELECT rowid AS row_id,timestamp,code,severity,component,object_index,message,operator,task_identifier,task,session_context FROM log_events WHERE timestamp BETWEEN @start_time AND @end_time AND task_identifier=@task_identifier ORDER BY rowid";

                // add command parameters (provide them all at once - prepared statement require this)
                aCommand.AddParameter("@start_time", DbType.Int64, 8).Value = inStartTime.ToUniversalTime().Ticks;
                // No end: every event from the start on.
                aCommand.AddParameter("@end_time", DbType.Int64, 8).Value = DateTime.MaxValue.Ticks;
                // Rows stored with no task hold NULL here and never match any identifier.
                aCommand.AddParameter("@task_identifier", DbType.Int32).Value = inTaskIdentifier;

                // execute
                using (var aReader = aCommand.ExecuteReader())
                {
                    // return the records of the device (an event's object index, as the device context logs it)
                    while (aReader.Read())
                    {
                        LogEvent aEvent = new LogEvent(aReader);
                        if (aEvent.ObjectIndex == inDeviceIdentifier)
                        {
                            // report
                            yield return aEvent;
                        }
                    }
                }
            }
        }
    }
}
