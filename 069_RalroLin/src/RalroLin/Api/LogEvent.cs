/*
 * Represents one log entry with a fixed core (timestamp, code, component, severity, message, id,
 * session id and log type) and settable context fields for operator, object, task and execution.
 * The public constructors stamp UtcNow with id 0, session -1 and type Service. The record
 * constructor rebuilds a stored row, reading the timestamp as UTC ticks and filling some of the
 * context fields.
 */
using System;
using UdPluginApi;

namespace RalroLin.Api
{
    public sealed class LogEvent
    {
        private readonly DateTime timestamp;
        private readonly int code;
        private readonly Guid component;
        private readonly UdLogSeverity severity;
        private readonly string message;
        private readonly long id;
        private readonly long sessionId;
        private readonly LogEventType logType;

        /// <summary>
        /// The fields from here on are mutable context. Until set, they stay null, 0 or Guid.Empty.
        /// </summary>
        private string @operator;

        private string objectIdentifier;
        private int objectIndex;
        private string objectName;
        private string taskName;
        private int taskIdentifier;
        private Guid executionIdentifier;

        public LogEvent(int code, Guid component, UdLogSeverity severity, string message) : this(DateTime.UtcNow, code, component, severity, message, 0, -1, LogEventType.Service) { }
        /// <summary>
        /// Keeps only exception.Message, so the type name, stack trace and inner exceptions are not
        /// stored.
        /// </summary>
        public LogEvent(int code, Guid component, UdLogSeverity severity, Exception exception) : this(DateTime.UtcNow, code, component, severity, MessageFromException(exception), 0, -1, LogEventType.Service) { }
        internal LogEvent(DateTime timestamp, int code, Guid component, UdLogSeverity severity, string message, long id, long sessionId, LogEventType logType)
        {
            this.id = id;
            this.timestamp = timestamp;
            this.code = code;
            this.sessionId = sessionId;
            this.logType = logType;
            this.component = component;
            this.severity = severity;
            this.message = message;
        }

        /// <summary>
        /// Reads a stored event from a log_events row.
        /// </summary>
        internal LogEvent(System.Data.IDataRecord record)
            : this(new DateTime(Convert.ToInt64(record["timestamp"]), DateTimeKind.Utc), Convert.ToInt32(record["code"]),
                   record["component"] is Guid component ? component : Guid.Empty, (UdLogSeverity)Convert.ToInt32(record["severity"]),
                   record["message"] as string, Convert.ToInt64(record["row_id"]), -1, LogEventType.Service)
        {
            // The chained call reads timestamp as tick count in UTC and uses Guid.Empty when
            // component is not a Guid. The session id is always -1 for loaded rows. A DBNull
            // object_index becomes 0 instead of throwing. ObjectIdentifier and ObjectName are not
            // read from the row and stay null.
            this.objectIndex = record["object_index"] is DBNull ? 0 : Convert.ToInt32(record["object_index"]);
            // as string turns DBNull into null.
            this.@operator = record["operator"] as string;
            this.taskIdentifier = record["task_identifier"] is DBNull ? 0 : Convert.ToInt32(record["task_identifier"]);
            this.taskName = record["task"] as string;
            // session_context fills ExecutionIdentifier, with Guid.Empty when the column is not a
            // Guid.
            this.executionIdentifier = record["session_context"] is Guid context ? context : Guid.Empty;
        }

        public DateTime Timestamp => timestamp;
        public int Code => code;
        public Guid Component => this.component;
        public UdLogSeverity Severity => severity;
        public string Message => message;
        public long Id => id;
        public long SessionId => sessionId;
        public LogEventType LogType => logType;

        public string Operator { get => @operator; set => @operator = value; }
        public string ObjectIdentifier { get => objectIdentifier; set => objectIdentifier = value; }
        public int ObjectIndex { get => objectIndex; set => objectIndex = value; }
        public string ObjectName { get => objectName; set => objectName = value; }
        public string TaskName { get => taskName; set => taskName = value; }
        public int TaskIdentifier { get => taskIdentifier; set => taskIdentifier = value; }
        public Guid ExecutionIdentifier { get => executionIdentifier; set => executionIdentifier = value; }


        private static string MessageFromException(Exception exception)
        {
            return exception.Message;
        }
    }
}
