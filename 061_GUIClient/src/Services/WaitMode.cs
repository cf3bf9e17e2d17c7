/*
 * Decides once, at construction, whether the application runs in wait mode. That happens only when
 * the panel arguments are enabled and GetPanelId finds no panel ID in the database. A missing ID
 * is fatal in offline or read-only mode; in online mode, or when no mode was given, it turns on
 * wait mode instead.
 */
using GUIClient.Api;
using GUIClient.Extensions;
using GUIClient.Properties;
using System;
using RalroLin.Api;
using UdPluginApi.Framework;

namespace GUIClient.Services
{
    internal sealed class WaitMode : IWaitMode
    {
        /// <summary>
        /// Stays false when the panel arguments are not enabled.
        /// </summary>
        private readonly bool waitmode;

        internal WaitMode(ILog log, IUdDbConnectionFactory appDbFactory, ICommandLineArgs args)
        {
            if (args.Enabled)
            {
                // Try to load panel's database ID from database
                var panelId = args.GetPanelId(appDbFactory);
                // No panel's ID but it's required
                if (!panelId.HasValue)
                {
                    // Offline and ReadOnly each get their own message; any other mode gets an
                    // empty string, so nothing is thrown.
                    var error = args.OfflineMode ? Resources.cmdParamsInvalidNoPanel :
                                args.ReadOnlyMode ? Resources.cmdParamsInvalidNoPanelReadOnly : string.Empty;
                    if (!string.IsNullOrEmpty(error))
                    {
                        log.Add(new LogEvent(40040505, log.DefaultComponent, UdPluginApi.UdLogSeverity.Error, error));
                        throw new Exception(error);
                    }
                }
                // True only when no ID was found and no error was thrown.
                waitmode = !panelId.HasValue;
            }
        }

        bool IWaitMode.Value => waitmode;
    }
}
