/*
 * Creates named trace statistics that nest into prefixed groups and hand out disposable counters
 * for entered code.
 */
#region Using Directives

using System;

#endregion

namespace UdPluginApi.Utilities.Dbg
{
    public interface ITraceFactory
    {
        ITraceStats CreateStat(string name);
    }

    public interface ITraceStatCounter : IDisposable
    {
        void Leave();
    }

    public interface ITraceStats
    {
        ITraceStats CreateGroup(string prefix);

        /// <summary>
        /// When callers omit both arguments, the compiler fills in the calling member's name and
        /// source line.
        /// </summary>
        ITraceStatCounter Enter(
            [System.Runtime.CompilerServices.CallerMemberName] string name = null,
            [System.Runtime.CompilerServices.CallerLineNumber] int index = 0);
    }
}
