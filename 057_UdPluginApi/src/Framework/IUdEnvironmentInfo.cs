/*
 * Reports which role the program runs in (standalone, multiuser, client, scheduler, service), its
 * settings location and current time.
 */
using System;

namespace UdPluginApi.Framework
{
    public interface IUdEnvironmentInfo
    {
        bool IsStandalone { get; }
        bool IsMultiuser { get; }
        string SettingsLocation { get; }
        DateTime GetCurrentTime();
        bool IsClient { get; }
        bool IsScheduler { get; }
        bool IsService { get; }
    }
}
