/*
 * Extends ILog with an event list, a change notification, a session time stamp, a validity filter,
 * a limit setting and an operator name.
 */
using System;
using System.Collections.Generic;

namespace RalroLin.Api
{
    public interface IAppLog : ILog
    {
        event Action LogChanged;

        IEnumerable<LogEvent> LogList { get; }

        DateTime SessionTimeStamp { get; }

        Predicate<LogEvent> IsValidEvent { get; set; }

        LogLimitationType LogLimit { get; set; }

        string Operator { get; set; }

        void Append(LogEvent logEvent);

        void UpdateEventList();
    }
}
