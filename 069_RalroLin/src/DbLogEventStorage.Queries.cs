/*
 * Reads a device's stored log events back as LogEvent objects, in two ways. One overload filters
 * rows in memory with an optional predicate; the other passes a status filter and a start date to
 * the query. Both are lazy iterators: nothing runs until the first MoveNext, and the connection,
 * command and reader stay open until enumeration ends or the enumerator is disposed. The first
 * reads columns by ordinal with typed getters. The second reads by column name and converts each
 * value, so the two treat nulls and column types differently.
 */
using System;
using System.Collections.Generic;
using System.Data;
using RalroLin.Api;
using UdPluginApi;
using ZalvaRel.Extensions;

internal sealed partial class DbLogEventStorage : ILogEventStorage
{
    /// <summary>
    /// A null predicate yields every row for the device; otherwise only events for which it returns
    /// true are yielded.
    /// </summary>
    public IEnumerable<LogEvent> Find(int deviceIdentifier, Predicate<LogEvent> asPredicate)
    {
        using (IDbConnection dbConnection = this.connectionFactory.CreateConnection())
        {
            using (IDbCommand dbCommand = dbConnection.CreateCommand())
            {
                dbCommand.CommandText = StringLookup.yq(-1350914419);
                dbCommand.AddParameter(StringLookup.yq(-1350914645), DbType.Int32).Value = deviceIdentifier;
                using (IDataReader dataReader = dbCommand.ExecuteReader())
                {
                    // Ordinals are looked up once before the loop, so a missing column throws
                    // before any row is read.
                    int majorCodeOrdinal = dataReader.GetOrdinal(StringLookup.yq(-1350914598));
                    int minorCodeOrdinal = dataReader.GetOrdinal(StringLookup.yq(-1350914605));
                    int sourceIdentifierOrdinal = dataReader.GetOrdinal(StringLookup.yq(-1350914624));
                    int timeOrdinal = dataReader.GetOrdinal(StringLookup.yq(-1350914569));
                    int severityOrdinal = dataReader.GetOrdinal(StringLookup.yq(-1350914585));
                    int sourceGuidOrdinal = dataReader.GetOrdinal(StringLookup.yq(-1350914794));
                    int objectIndexOrdinal = dataReader.GetOrdinal(StringLookup.yq(-1350914810));
                    int objectNameOrdinal = dataReader.GetOrdinal(StringLookup.yq(-1350914757));
                    int objectIdentifierOrdinal = dataReader.GetOrdinal(StringLookup.yq(-1350914780));
                    int taskTypeOrdinal = dataReader.GetOrdinal(StringLookup.yq(-1350914731));
                    int informationOrdinal = dataReader.GetOrdinal(StringLookup.yq(-1350914744));
                    int taskNameOrdinal = dataReader.GetOrdinal(StringLookup.yq(-1350914694));
                    int operatorOrdinal = dataReader.GetOrdinal(StringLookup.yq(-1350914710));
                    int taskIdentifierOrdinal = dataReader.GetOrdinal(StringLookup.yq(-1350914920));
                    // The result is discarded, so this only makes enumeration fail early if that
                    // column is absent.
                    dataReader.GetOrdinal(StringLookup.yq(-1350914934));
                    while (dataReader.Read())
                    {
                        // Source identifier, time, source Guid, severity, both codes and object
                        // index are read without a null check, so each must be non-null in every
                        // row.
                        int nSourceIdentifier = dataReader.GetInt32(sourceIdentifierOrdinal);
                        DateTime time = dataReader.GetDateTime(timeOrdinal);
                        Guid nSourceGuid = dataReader.GetGuid(sourceGuidOrdinal);
                        // GetByte requires the severity column to be a single byte, which is cast
                        // to UdLogSeverity without a range check.
                        UdLogSeverity severity = (UdLogSeverity)dataReader.GetByte(severityOrdinal);
                        string nInformation;
                        if (dataReader.IsDBNull(informationOrdinal))
                        {
                            nInformation = string.Empty;
                        }
                        else
                        {
                            nInformation = dataReader.GetString(informationOrdinal);
                        }
                        long nMajorCode = dataReader.GetInt64(majorCodeOrdinal);
                        long nMinorCode = dataReader.GetInt64(minorCodeOrdinal);
                        int taskTypeValue;
                        if (dataReader.IsDBNull(taskTypeOrdinal))
                        {
                            taskTypeValue = 0;
                        }
                        else
                        {
                            taskTypeValue = dataReader.GetInt32(taskTypeOrdinal);
                        }
                        // A null task type becomes 0 before the cast. For example, a stored 2
                        // becomes (LogEventType)2 whether or not that value is named.
                        LogEventType taskType = (LogEventType)taskTypeValue;
                        LogEvent logEvent = new LogEvent(time, nSourceIdentifier, nSourceGuid, severity, nInformation, nMajorCode, nMinorCode, taskType);
                        logEvent.ObjectIndex = dataReader.GetInt32(objectIndexOrdinal);
                        string objectName;
                        if (dataReader.IsDBNull(objectNameOrdinal))
                        {
                            objectName = string.Empty;
                        }
                        else
                        {
                            objectName = dataReader.GetString(objectNameOrdinal);
                        }
                        logEvent.ObjectName = objectName;
                        string objectIdentifier;
                        if (dataReader.IsDBNull(objectIdentifierOrdinal))
                        {
                            objectIdentifier = string.Empty;
                        }
                        else
                        {
                            objectIdentifier = dataReader.GetString(objectIdentifierOrdinal);
                        }
                        logEvent.ObjectIdentifier = objectIdentifier;
                        string taskName;
                        if (dataReader.IsDBNull(taskNameOrdinal))
                        {
                            taskName = string.Empty;
                        }
                        else
                        {
                            taskName = dataReader.GetString(taskNameOrdinal);
                        }
                        logEvent.TaskName = taskName;
                        string operatorName;
                        if (dataReader.IsDBNull(operatorOrdinal))
                        {
                            operatorName = string.Empty;
                        }
                        else
                        {
                            operatorName = dataReader.GetString(operatorOrdinal);
                        }
                        logEvent.Operator = operatorName;
                        int taskIdentifier;
                        if (dataReader.IsDBNull(taskIdentifierOrdinal))
                        {
                            taskIdentifier = 0;
                        }
                        else
                        {
                            taskIdentifier = dataReader.GetInt32(taskIdentifierOrdinal);
                        }
                        logEvent.TaskIdentifier = taskIdentifier;
                        // The predicate sees the fully filled event, including the object, task
                        // and operator fields.
                        if (asPredicate == null || asPredicate(logEvent))
                        {
                            yield return logEvent;
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Filtering by status and date happens in the query. Every row returned is yielded, with no
    /// per-event filter.
    /// </summary>
    public IEnumerable<LogEvent> Find(int deviceIdentifier, int nStatusFilter, DateTime dateSince)
    {
        using (IDbConnection connection = this.connectionFactory.CreateConnection())
        {
            using (IDbCommand command = connection.CreateCommand())
            {
                command.CommandText = StringLookup.yq(-1350914895);
                command.AddParameter(StringLookup.yq(-1350925346), DbType.Int32).Value = deviceIdentifier;
                command.AddParameter(StringLookup.yq(-1350911364), DbType.Int32).Value = nStatusFilter;
                command.AddParameter(StringLookup.yq(-1350917134), DbType.DateTime).Value = dateSince;
                using (IDataReader reader = command.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        // Values go through Convert, so any type the converters accept is taken.
                        // For example, a severity stored as a short 3 still becomes
                        // (UdLogSeverity)3.
                        DateTime nTime = Convert.ToDateTime(reader[StringLookup.yq(-1350914569)]);
                        int nSourceIdentifier = Convert.ToInt32(reader[StringLookup.yq(-1350914624)]);
                        // The Guid is parsed from the value's text, so a Guid or its string form
                        // both work. A database null gives an empty string, which the Guid
                        // constructor rejects with FormatException.
                        Guid nSourceGuid = new Guid(reader[StringLookup.yq(-1350914794)].ToString());
                        UdLogSeverity severity = (UdLogSeverity)Convert.ToInt32(reader[StringLookup.yq(-1350914585)]);
                        // A database null becomes an empty string through DBNull's ToString.
                        string nInformation = reader[StringLookup.yq(-1350914744)].ToString();
                        // Major and minor codes are read as Int64, matching the typed overload.
                        // A stored value outside the Int64 range makes Convert throw.
                        long nMajorCode = Convert.ToInt64(reader[StringLookup.yq(-1350914598)]);
                        long nMinorCode = Convert.ToInt64(reader[StringLookup.yq(-1350914605)]);
                        int taskTypeValue;
                        // Task type and task identifier default to 0, and task name to empty, when
                        // the column is a database null, as in the other overload.
                        if (reader[StringLookup.yq(-1350914731)] != DBNull.Value)
                        {
                            taskTypeValue = Convert.ToInt32(reader[StringLookup.yq(-1350914731)]);
                        }
                        else
                        {
                            taskTypeValue = 0;
                        }
                        LogEventType taskType = (LogEventType)taskTypeValue;
                        LogEvent logEvent = new LogEvent(nTime, nSourceIdentifier, nSourceGuid, severity, nInformation, (long)nMajorCode, (long)nMinorCode, taskType);
                        // ObjectIndex has no null check; Convert.ToInt32 throws
                        // InvalidCastException on DBNull.
                        logEvent.ObjectIndex = Convert.ToInt32(reader[StringLookup.yq(-1350914810)]);
                        object objectName = reader[StringLookup.yq(-1350914757)];
                        // A database null arrives as DBNull, which Convert.ToString maps to an
                        // empty string, the same result this branch gives.
                        if (objectName == null)
                        {
                            objectName = string.Empty;
                        }
                        logEvent.ObjectName = Convert.ToString(objectName);
                        object objectIdentifier = reader[StringLookup.yq(-1350914780)];
                        if (objectIdentifier == null)
                        {
                            objectIdentifier = string.Empty;
                        }
                        logEvent.ObjectIdentifier = Convert.ToString(objectIdentifier);
                        string taskName;
                        if (reader[StringLookup.yq(-1350914694)] != DBNull.Value)
                        {
                            taskName = Convert.ToString(reader[StringLookup.yq(-1350914694)]);
                        }
                        else
                        {
                            taskName = string.Empty;
                        }
                        logEvent.TaskName = taskName;
                        int taskIdentifier;
                        if (reader[StringLookup.yq(-1350914920)] != DBNull.Value)
                        {
                            taskIdentifier = Convert.ToInt32(reader[StringLookup.yq(-1350914920)]);
                        }
                        else
                        {
                            taskIdentifier = 0;
                        }
                        // Operator is not read in this overload.
                        logEvent.TaskIdentifier = taskIdentifier;
                        yield return logEvent;
                    }
                }
            }
        }
    }
}
