using System;
using RalroLin.Api;

namespace RalroLin
{
    /// <summary>
    /// Writes activity events into a report; disposing it ends the report.
    /// </summary>
    internal interface IActivityLogger : IDisposable
    {
        void LogActivity(ActivityEvent e);
    }
}
