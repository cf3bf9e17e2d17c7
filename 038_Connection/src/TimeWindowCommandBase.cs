/*
 * Provides the shared base for version-2 panel sync operations that move time windows between
 * panel messages and the local database. The two time helpers are inverses: SetTimeParts splits a
 * minute count into hour and minute properties, and ReadTimeMinutes joins them again with a
 * fallback and an upper clamp. Failures in ReadTimeMinutes are reported as warnings through the
 * inherited ErrorHandler instead of being thrown. The nested command classes prepare their SQL
 * once in the constructor, so derived operations can reuse them for many executions.
 */
using System;
using System.ComponentModel;
using System.Data;
using Ace;
using Ace.Ats;
using ZENBEZA.Panel.Connection;

internal abstract class TimeWindowCommandBase : PanelSyncOperation2
{
    internal TimeWindowCommandBase(Action<Exception> errorHandler, IDbConnection connection, int siteId, PanelConnection panelConnection, AtsDgpDevice device, string name, int id)
        : base(errorHandler, connection, siteId, panelConnection, device, name, id)
    {
    }

    internal override int GetVersion()
    {
        return 2;
    }

    // Split a number of minutes into its hour and minute properties.

    protected static void SetTimeParts(IMessage message, int minutes, string hoursProperty, string minutesProperty)
    {
        // Integer division and remainder, so 135 minutes sets 2 hours and 15 minutes, and -75 sets
        // -1 and -15.
        message.SetProperty(hoursProperty, 0, minutes / 60);
        message.SetProperty(minutesProperty, 0, minutes % 60);
    }

    // Read a time from its hour and minute properties, limited to 1920 minutes.

    protected int ReadTimeMinutes(IMessage message, string hoursProperty, string minutesProperty)
    {
        int minutes;
        int total;
        try
        {
            // Only the minutes read has a fallback; an exception from the hours read below reaches
            // the caller.
            minutes = (int)message.GetProperty(minutesProperty, 0, typeof(int));
        }
        catch (Exception ex)
        {
            // A failed minutes read counts as 59 minutes, so hours 2 then give 179. The failure is
            // logged when logging is on and is also reported as a warning.
            minutes = 59;
            if (GetFailureLog().LogOn)
            {
                GetFailureLog().Write(string.Format(StringResolver.Lookup(1061029230), message, hoursProperty, minutesProperty, ex));
            }
            ErrorHandler.Invoke(new WarningException(StringResolver.Lookup(1061029375), ex));
        }
        total = (int)message.GetProperty(hoursProperty, 0, typeof(int)) * 60 + minutes;
        // For example, 33 hours and 0 minutes gives 1980, which is clamped to 1920 and reported as
        // a warning; values at or below 1920 pass through.
        if (total > 1920)
        {
            total = 1920;
            ErrorHandler.Invoke(new WarningException(StringResolver.Lookup(1061029421)));
        }
        return total;
    }

    protected sealed class ScheduleUpdateCommand : CommandBase
    {
        /// <summary>
        /// Each field holds a parameter that is typed and named once in the constructor; its value
        /// is set before each execution.
        /// </summary>
        readonly IDbDataParameter _thisYear;
        readonly IDbDataParameter _isSoeOverflow;
        readonly IDbDataParameter _isPanelOverflow;
        readonly IDbDataParameter _soeEventType;
        readonly IDbDataParameter _soePriority;
        readonly IDbDataParameter _soeOperatorId;
        readonly IDbDataParameter _soeRestoresAlarm;

        // Constructor. Prepare the statement for execution.

        internal ScheduleUpdateCommand(IDbConnection connection)
            : base(connection)
        {
            // parameters which are passed during execution.

            _thisYear = GetCommand().CreateParameter();
            _isSoeOverflow = GetCommand().CreateParameter();
            _isPanelOverflow = GetCommand().CreateParameter();
            _soeEventType = GetCommand().CreateParameter();
            _soePriority = GetCommand().CreateParameter();
            _soeOperatorId = GetCommand().CreateParameter();
            _soeRestoresAlarm = GetCommand().CreateParameter();
            _thisYear.ParameterName = @"thisYear";
            _isSoeOverflow.ParameterName = @"isSoeOverflow";
            _isPanelOverflow.ParameterName = @"isPanelOverflow";
            _soeEventType.ParameterName = @"soeEventType";
            _soePriority.ParameterName = @"soePriority";
            _soeOperatorId.ParameterName = @"soeOperatorId";
            _soeRestoresAlarm.ParameterName = @"soeRestoresAlarm";
            _thisYear.DbType = DbType.Int32;
            _isSoeOverflow.DbType = DbType.Boolean;
            _isPanelOverflow.DbType = DbType.Boolean;
            _soeEventType.DbType = DbType.Int32;
            _soePriority.DbType = DbType.Int32;
            _soeOperatorId.DbType = DbType.Int32;
            _soeRestoresAlarm.DbType = DbType.Boolean;

            // Initialize all nullable parameters with null values.

            _soeRestoresAlarm.Value = DBNull.Value;

            // Add all parameters to the command.

            GetCommand().Parameters.Add(_thisYear);
            GetCommand().Parameters.Add(_isSoeOverflow);
            GetCommand().Parameters.Add(_isPanelOverflow);
            GetCommand().Parameters.Add(_soeEventType);
            GetCommand().Parameters.Add(_soePriority);
            GetCommand().Parameters.Add(_soeOperatorId);
            GetCommand().Parameters.Add(_soeRestoresAlarm);

            // Compile the statement.

            GetCommand().CommandText = @"INSERT INTO RawEventLog
                (Site, Panel, EventId, EventYear, Point, EventDesc, EventTime, CorrEventId, AlarmActionTimeout, EveReSeq, TAG, IsAlarm, IsAccess, IsFire, IsTrouble, IsActive, IsSilent, IsOffNorm, IsAlert, IsSuperEvent, IsSuperEventCancel, EventType, Priority, Operator, RestoreAlarm, Job, OperatorString, ForgivenInfo, Disposition)
                     VALUES
                (@site, @panel, @soeEventId, @thisYear, @soePoint, @soeEventDesc, @soeEventTime, @soeCorrEventId, @soeAlarmActionTimeout, @soeEveReSeq, @soeTag, @soeIsAlarm, @soeIsAccess, @soeIsFire, @soeIsTrouble, @soeIsActive, @soeIsSilent, @soeIsOffNorm, @soeIsAlert, @soeIsSuperEvent, @soeIsSuperEventCancel, @soeEventType, @soePriority, @soeOperatorId, @soeRestoresAlarm, @soeJobId, @soeOperatorString, @soeForgivenInfo, @soeDisposition)";
            // Prepare runs last, after all parameters are added and the text is set.
            GetCommand().Prepare();
        }
    }

    protected sealed class ScheduleQueryCommand : CommandBase
    {
        internal ScheduleQueryCommand(IDbConnection connection)
            : base(connection)
        {
            // Statement text comes from the string resolver and is prepared once here; after that,
            // executions only change parameter values.
            GetCommand().CommandText = StringResolver.Lookup(1061029045);
            GetCommand().Prepare();
        }
    }
}
