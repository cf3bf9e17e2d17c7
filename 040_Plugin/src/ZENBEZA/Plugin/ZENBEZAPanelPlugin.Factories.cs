using System;
using UdPluginApi.Framework;
using UdPluginApi.Plugin;
using UdPluginApi.Utilities;
using UdPluginApi.Utilities.C4;
using UdPluginApi.Utilities.CommonUsers;
using ZalvaRel.Configuration;
using ZENBEZA.Utilities;
using ZalvaRel.IoC;

namespace ZENBEZA.Plugin
{
    /// <summary>
    /// The factories the plug-in's container registers (the other half of ZENBEZAPanelPlugin):
    /// each creates the plug-in's class for one host service.
    /// </summary>
    public sealed partial class ZENBEZAPanelPlugin
    {
        private static IUdPluginInfo CreatePluginInfo() => new PluginInfo();

        private static IUdActivator CreateActivator(IServiceProvider s) => new PluginActivator(s);

        private static IUdSchedulerInfo CreateSchedulerInfo() => new SchedulerInfo();

        private static IUdResourceDataProvider CreateResourceDataProvider() => new ResourceDataProvider();

        private static IUdGuiProvider CreateGuiProvider() => new GuiProvider();

        private static IUdDefaultParameters CreateDefaultParameters(IServiceProvider s) => new DefaultParameterProvider();

        private static IUdExportManager CreateExportManager(IServiceProvider s) => new ExportManager(() => s.Resolve<IUdScrambler>());

        private static IUdImportManager CreateImportManager(IServiceProvider s) => new ImportManager(s);

        private static IUdProbe CreateProbe(IServiceProvider s) => new DeviceProbe(s);

        private static IUdAsyncProbe CreateAsyncProbe(IServiceProvider s) => new DeviceDetectionProbe(s);

        private static IUdUsb CreateUsb() => new UsbDeviceRecognizer();

        private static IZenbezaSettings CreateSettings(IServiceProvider s) => s.Resolve<SettingsAdapter>();

        private static IZenbezaSettingsChanged CreateSettingsChanged(IServiceProvider s) => s.Resolve<SettingsAdapter>();

        private static IUdCommonUsers CreateCommonUsers(IServiceProvider s) => new CommonUsers(s.Resolve<TypeMaker>());

        private static IUdSmartNotyficationChannels CreateSmartNotificationChannels(IServiceProvider s) =>
            new NotificationChannels(s.Resolve<IUdDbConnectionFactory>());

        private static IUdQueryActivator CreateQueryActivator(IServiceProvider s) => new QueryActivator(s.Resolve<QueryFactory>());

        private static IUdC4UsersProvider CreateC4UsersProvider() => new C4UserSource();

        private static QueryFactory CreateQueryFactory(IServiceProvider s) => new QueryFactory(s.Resolve<IUdDbConnectionFactory>());

        private static CommandRegistry CreateCommandRegistry(IServiceProvider s) =>
            new CommandRegistry(s.Resolve<IUdFailureLog>(), s.Resolve<IUdDbConnectionFactory>());
    }
}
