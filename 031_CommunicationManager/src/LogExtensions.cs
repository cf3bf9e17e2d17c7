/*
 * Extension methods that build LogEvent entries tagged with IocConfiguration.ServiceGuid and a
 * severity, then add them to an ILog. A null log is tolerated and only skips the add. Methods
 * marked Conditional("DEBUG") disappear, together with the evaluation of their arguments, from
 * callers compiled without DEBUG.
 */
using System;
using System.Diagnostics;
using System.Globalization;
using RalroLin.Api;
using UdPluginApi;

internal static class LogExtensions
{
    /// <summary>
    /// Empty body: even in DEBUG builds this records nothing.
    /// </summary>
    [Conditional("DEBUG")]
    internal static void LogDebug(this ILog log, Int32 code, String message)
    {
    }

    [Conditional("DEBUG")]
    internal static void LogDebugFormat(this ILog log, Int32 code, String format, params Object[] args)
    {
        var message = String.Format(CultureInfo.CurrentCulture, format, args);

        if (log != null)
        {
            log.Add(new LogEvent(code, IocConfiguration.ServiceGuid, UdLogSeverity.Debug, message));
        }
    }

    /// <summary>
    /// Like LogDebug, this has no body and records nothing.
    /// </summary>
    [Conditional("DEBUG")]
    internal static void LogDebugObject(this ILog log, Int32 objectIndex, Int32 code, String message)
    {
    }

    [Conditional("DEBUG")]
    internal static void LogDebugObjectFormat(this ILog log, Int32 objectIndex, Int32 code, String format, params Object[] args)
    {
        // With no arguments the format is used as-is, so literal braces cannot break
        // String.Format. Unlike the other methods, it formats with the invariant culture.
        var message = args == null || args.Length == 0
            ? format
            : String.Format(CultureInfo.InvariantCulture, format, args);

        if (log != null)
        {
            log.Add(new LogEvent(code, IocConfiguration.ServiceGuid, UdLogSeverity.Debug, message)
            {
                ObjectIndex = objectIndex,
                ObjectName = String.Format("Object {0}", objectIndex),
            });
        }
    }

    internal static void LogInfoFormat(this ILog log, Int32 code, String format, params Object[] args)
    {
        // Formatting runs before the null check, so a malformed format string throws even when log
        // is null.
        var message = String.Format(CultureInfo.CurrentCulture, format, args);

        if (log != null)
        {
            log.Add(new LogEvent(code, IocConfiguration.ServiceGuid, UdLogSeverity.Info, message));
        }
    }

    /// <summary>
    /// The parameter order here is code then objectIndex, the reverse of LogDebugObjectFormat and
    /// LogErrorObjectFormat. Both parameters are Int32, so swapping them still compiles.
    /// </summary>
    internal static void LogInfoObjectFormat(this ILog log, Int32 code, Int32 objectIndex, String format, params Object[] args)
    {
        var message = String.Format(CultureInfo.CurrentCulture, format, args);

        if (log != null)
        {
            log.Add(new LogEvent(code, IocConfiguration.ServiceGuid, UdLogSeverity.Info, message)
            {
                ObjectIndex = objectIndex,
            });
        }
    }

    internal static void LogWarningFormat(this ILog log, Int32 code, String format, params Object[] args)
    {
        var message = String.Format(CultureInfo.CurrentCulture, format, args);

        if (log != null)
        {
            log.Add(new LogEvent(code, IocConfiguration.ServiceGuid, UdLogSeverity.Warning, message));
        }
    }

    internal static void LogErrorFormat(this ILog log, Int32 code, String format, params Object[] args)
    {
        var message = String.Format(CultureInfo.CurrentCulture, format, args);

        if (log != null)
        {
            log.Add(new LogEvent(code, IocConfiguration.ServiceGuid, UdLogSeverity.Error, message));
        }
    }

    internal static void LogErrorObjectFormat(this ILog log, Int32 objectIndex, Int32 code, String format, params Object[] args)
    {
        var message = String.Format(CultureInfo.CurrentCulture, format, args);

        if (log != null)
        {
            log.Add(new LogEvent(code, IocConfiguration.ServiceGuid, UdLogSeverity.Error, message)
            {
                ObjectIndex = objectIndex,
            });
        }
    }

    internal static void LogException(this ILog log, Int32 code, Exception exception)
    {
        if (log != null)
        {
            // The exception itself is stored in the event instead of a formatted message.
            log.Add(new LogEvent(code, IocConfiguration.ServiceGuid, UdLogSeverity.Error, exception));
        }
    }
}
