using System;
using System.Windows.Forms;
using ConfigurationConfig;
using ConfigurationConfig.Api;
using RalroLin;
using RalroLin.Api;
using Scheduler.Control;
using UdPluginApi.Data;
using UdPluginApi.Framework;
using UdPluginApi.Utilities;
using ZalvaRel;
using ZalvaRel.IoC;
using ZalvaRel.Settings;

namespace Scheduler
{
    /// <summary>
    /// Scheduler.exe, as GUIClient starts it: "Scheduler.exe -user NAME /hash=HASH" logs in by
    /// hash (without them the login dialog asks), then shows the task list.
    /// </summary>
    internal static class Program
    {
        /// <summary>
        /// The application database's class, as GUIClient's.
        /// </summary>
        internal static readonly Guid ApplicationPlugin = new Guid("afff4abe-bc41-43f8-bd27-60bbd039f467");

        [STAThread]
        static void Main()
        {
            var serviceProvider = IocBuilder.Create()
                .RegisterAppTools(DefaultAppType.GuiClient, SessionType.ClientApp, ApplicationPlugin)
                .RegisterConfigurationConfig()
                .ToServiceProvider();

            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);

            var failureLog = serviceProvider.Resolve<IUdFailureLog>();
            var settingsLocations = serviceProvider.Resolve<ISettingsLocations>();
            SchedulerControl.Settings = BaseSettings<UserSettings>.LoadFromFile(failureLog, settingsLocations.User).Value;
            serviceProvider.Resolve<IPluginLoader>().LoadPlugins(serviceProvider);

            if (!LogIn(serviceProvider, new CommonCommandLineArgs()))
            {
                return;
            }

            var control = new SchedulerControl(
                serviceProvider.Resolve<IRunningPlugins>(),
                failureLog,
                serviceProvider.Resolve<IUdEnvironmentInfo>(),
                serviceProvider.Resolve<IUdDbConnectionFactory>(),
                serviceProvider.Resolve<IUdSysConfig>(),
                serviceProvider.Resolve<ISupportedUILanguages>(),
                serviceProvider.Resolve<ILog>(),
                serviceProvider.Resolve<ILogEventStorage>());
            control.Dock = DockStyle.Fill;

            using (var form = new Form { Text = "Scheduler", Width = 800, Height = 500 })
            {
                form.Controls.Add(control);
                form.Load += (s, e) => control.RefreshTasks();
                Application.Run(form);
            }

            SchedulerControl.Settings.SaveCulture(failureLog, settingsLocations.User);
        }

        /// <summary>
        /// The start's login (the command line's -user and /hash, else the login dialog) and its
        /// gate: the task list is for an operator whose group may run the scheduler.
        /// </summary>
        internal static bool LogIn(IServiceProvider serviceProvider, CommonCommandLineArgs commandLine)
        {
            var authorizationManager = serviceProvider.Resolve<IAuthorizationManager>();
            return authorizationManager.Login("Scheduler", commandLine)
                && authorizationManager.IsAuthorized(UdPermissionType.RunSchedulerAccess, true, null);
        }
    }
}
