/*
 * Reads and sets a panel's clock by exchanging messages that carry year, month, day, hour, minute
 * and second as separate int properties. The static helpers build a throwaway instance for one
 * call. Failures are caught and written to the failure log when logging is switched on. A failed
 * read then yields DateTime.MinValue and a failed write yields false.
 */
using System;

using Ace;
using UdPluginApi.Utilities;
using Classic.Utilities;
using Classic.Panel.Connection;

sealed class PanelClock
{
    private readonly IUdFailureLog myFailureLog;
    private readonly ClassicConnection myConnection;

    internal PanelClock(IUdFailureLog failureLog, IPanelConnection connection)
    {
        myFailureLog = failureLog;
        // A direct cast is used, so any connection other than ClassicConnection throws
        // InvalidCastException here. Null passes through, and ReadTime then returns MinValue.
        myConnection = (ClassicConnection)connection;
    }

    public static DateTime ReadTime(IUdFailureLog failureLog, IPanelConnection connection)
    {
        PanelClock clock = new PanelClock(failureLog, connection);
        return clock.ReadTime();
    }

    public static bool WriteTime(IUdFailureLog failureLog, IPanelConnection connection, DateTime time)
    {
        PanelClock clock = new PanelClock(failureLog, connection);
        return clock.WriteTime(time);
    }

    public DateTime ReadTime()
    {
        if (myConnection == null)
        {
            return DateTime.MinValue;
        }
        try
        {
            IMessage request = myConnection.CreateMessage(StringResolver.ResolveString(-296951471));
            IMessage reply = myConnection.ExecuteMessage(request);
            // Only a reply whose id matches the message type that WriteTime sends is decoded. Any
            // other reply falls through to MinValue without logging. Out-of-range fields make the
            // DateTime constructor throw, which the catch below logs.
            if (reply.Info.Id == StringResolver.ResolveString(-296951623))
            {
                int year = (int)reply.GetProperty(StringResolver.ResolveString(-296951680), 0, typeof(int));
                int month = (int)reply.GetProperty(StringResolver.ResolveString(-296951657), 0, typeof(int));
                int day = (int)reply.GetProperty(StringResolver.ResolveString(-296951573), 0, typeof(int));
                int hour = (int)reply.GetProperty(StringResolver.ResolveString(-296951583), 0, typeof(int));
                int minute = (int)reply.GetProperty(StringResolver.ResolveString(-296951564), 0, typeof(int));
                int second = (int)reply.GetProperty(StringResolver.ResolveString(-296951607), 0, typeof(int));
                return new DateTime(year, month, day, hour, minute, second);
            }
        }
        catch (Exception ex)
        {
            if (myFailureLog.LogOn)
            {
                myFailureLog.Write(string.Format(StringResolver.ResolveString(-296951590), ex));
            }
        }
        return DateTime.MinValue;
    }

    public bool WriteTime(DateTime time)
    {
        try
        {
            // The request uses the same message type and property names that ReadTime expects in
            // its reply. Milliseconds are dropped. The reply is ignored, so true only means no
            // exception was raised.
            IMessage request = myConnection.CreateMessage(StringResolver.ResolveString(-296951623));
            request.SetProperty(StringResolver.ResolveString(-296951680), 0, time.Year);
            request.SetProperty(StringResolver.ResolveString(-296951657), 0, time.Month);
            request.SetProperty(StringResolver.ResolveString(-296951573), 0, time.Day);
            request.SetProperty(StringResolver.ResolveString(-296951583), 0, time.Hour);
            request.SetProperty(StringResolver.ResolveString(-296951564), 0, time.Minute);
            request.SetProperty(StringResolver.ResolveString(-296951607), 0, time.Second);
            myConnection.ExecuteMessage(request);
            return true;
        }
        catch (Exception ex)
        {
            if (myFailureLog.LogOn)
            {
                myFailureLog.Write(string.Format(StringResolver.ResolveString(-296951689), time, ex));
            }
            return false;
        }
    }
} // PanelClock
