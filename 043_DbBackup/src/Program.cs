using System;
using System.Linq;
using System.Windows.Forms;
using ConfigurationConfig;
using LicensingModels;
using RalroLin;
using RalroLin.Api;
using UdPluginApi.Framework;
using ZalvaRel.IoC;
using Minetec;

namespace DbBackup
{
    internal static class Program
    {
        /// <summary>
        /// Parsed from the constant in UdPlugin, so an invalid string there fails at type
        /// initialisation.
        /// </summary>
        internal static readonly Guid ApplicationPlugin = new Guid(UdPlugin.Class);

        /// <summary>
        /// Backs up the application and the plug-ins that describe their tables; the model is the
        /// application type when it is a number, otherwise the downloader type the database names.
        /// </summary>
        [STAThread]
        private static void Main()
        {
            IServiceProvider sp = Bootstrap();
            IUdDbConnectionFactory appDbFactory = sp.Resolve<IUdDbConnectionFactory>();
            IBackupDbProvider dbProvider = sp.Resolve<IBackupDbProvider>();
            if (!int.TryParse(sp.Resolve<IAppType>().Value, out int model))
            {
                model = sp.Resolve<IApplicationEnvironmentInfo>().DownloaderTypeDB;
            }
            Application.EnableVisualStyles();
            Application.Run(new AppForm(new ProcessTasks(dbProvider.GetSchemaForTable, model,
                Licensing.GetModelLimits(appDbFactory.CreateConnection, model), appDbFactory, BackupProviders(sp))));
        }

        /// <summary>
        /// The application's backup provider, then one for each available plug-in whose assembly
        /// holds its backup template.
        /// </summary>
        internal static IBackupProvider[] BackupProviders(IServiceProvider sp) => sp.Resolve<IAvailablePlugins>()
            .Select(plugin => (IBackupProvider)new PluginBackupProvider(sp.Resolve<IBackupDbProvider>(), plugin))
            .Where(provider => provider.BackupTemplate != null)
            .Prepend(new ApplicationBackupProvider(sp.Resolve<IUdDbConnectionFactory>()))
            .ToArray();

        /// <summary>
        /// Registers the application tools as a plugin with manual session close on every use.
        /// </summary>
        private static IServiceProvider Bootstrap() => IocBuilder.Create()
            .RegisterAppTools(DefaultAppType.AsPlugin, RalroLin.Api.SessionType.ManualCloseEveryUse, ApplicationPlugin)
            .RegisterConfigurationConfig()
            .ToServiceProvider();
    }
}
