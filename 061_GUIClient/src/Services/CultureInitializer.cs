/*
 * Chooses the UI culture at startup from the user's saved setting. With no saved culture, the
 * thread's current UI culture is kept. A different saved culture is applied to the current thread
 * and as the default for new threads, falling back to the current culture if it cannot be created.
 * Afterwards, a culture that is not among the supported UI languages is only logged, and it stays
 * in use.
 */
using System;
using System.Globalization;
using System.Threading;
using GUIClient.Api;
using RalroLin.Api;
using UdPluginApi;
using UdPluginApi.Utilities;

namespace GUIClient.Services
{
    internal sealed class CultureInitializer : ICultureInitializer
    {
        private readonly IUdFailureLog failureLog;
        private readonly ISupportedUILanguages supportedUILanguages;
        private readonly ILog log;
        private readonly IUserSettings userSettings;

        internal CultureInitializer(IUdFailureLog failureLog, ISupportedUILanguages supportedUILanguages, ILog log, IUserSettings userSettings)
        {
            this.failureLog = failureLog;
            this.supportedUILanguages = supportedUILanguages;
            this.log = log;
            this.userSettings = userSettings;
        }

        void ICultureInitializer.SetupActiveCulture()
        {
            var cultureName = this.userSettings.UserCulture;
            if (cultureName == null)
            {
                cultureName = Thread.CurrentThread.CurrentUICulture.Name;
                this.log.Add(new LogEvent(0xB63001, this.log.DefaultComponent, UdLogSeverity.Info, "Using system UI culture '" + cultureName + "'."));
            }
            else if (cultureName != Thread.CurrentThread.CurrentUICulture.Name)
            {
                // A culture name .NET cannot resolve makes the CultureInfo constructor throw,
                // which leads into the catch below.
                try
                {
                    var cultureInfo = new CultureInfo(cultureName);
                    Thread.CurrentThread.CurrentUICulture = cultureInfo;
                    // Also set as the default, so threads created later use the same UI culture.
                    CultureInfo.DefaultThreadCurrentUICulture = cultureInfo;
                }
                catch (Exception ex)
                {
                    if (this.failureLog.LogOn)
                    {
                        this.failureLog.Write(String.Format("GUIClient.Program.InitializeStandaloneSettings() FAILED. Exception: {0}", ex));
                    }
                    // After a failure, the culture actually in use is reported and checked below
                    // instead of the saved name.
                    cultureName = Thread.CurrentThread.CurrentUICulture.Name;
                    this.log.Add(new LogEvent(0xB63003, this.log.DefaultComponent, UdLogSeverity.Info, "Using system UI culture '" + cultureName + "'."));
                    this.log.Add(new LogEvent(0xB63002, this.log.DefaultComponent, UdLogSeverity.Error, ex));
                }
            }
            // Only logged; an unsupported culture stays active.
            if (!this.supportedUILanguages.Contains(cultureName))
            {
                this.log.Add(new LogEvent(0xB42801, this.log.DefaultComponent, UdLogSeverity.Info, "UI culture '" + cultureName + "' is not supported by the application."));
            }
        }
    }
}
