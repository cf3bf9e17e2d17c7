using System;
using UdPluginApi.Data;
using UdPluginApi.Framework;
using UdPluginApi.Plugin;
using UdPluginApi.Utilities;
using UdPluginApi.Utilities.C4;
using ZalvaRel.Configuration;
using ZalvaRel.IoC;
using ZalvaRel.Templates;

namespace ATS1000APlugin
{
    /// <summary>
    /// The Create* factories the constructor's registrations call: each builds the plug-in's class
    /// for that service from the host's services.
    /// </summary>
    public sealed partial class ATS1000APanelPlugin
    {
        private static IUdPluginInfo CreatePluginInfo()
        {
            return new PluginInfo();
        }

        private static IUdActivator CreateActivator(IServiceProvider provider)
        {
            return new PluginActivator(provider.Resolve<IUdFailureLog>(), provider.Resolve<IUdEnvironmentInfo>(), provider.Resolve<IUdDbConnectionFactory>());
        }

        private static IUdManager CreateManager(IServiceProvider provider)
        {
            return new PluginManager(provider.Resolve<IUdEnvironmentInfo>(), provider.Resolve<IUdDbConnectionFactory>(), provider.Resolve<TypeMaker>());
        }

        private static IUdSchedulerInfo CreateSchedulerInfo()
        {
            return new SchedulerInfo();
        }

        private static IUdResourceDataProvider CreateResourceDataProvider()
        {
            return new ResourceDataProvider();
        }

        private static IUdGuiProvider CreateGuiProvider()
        {
            return new GuiProvider();
        }

        private static IUdDefaultParameters CreateDefaultParameters(IServiceProvider provider)
        {
            return new DefaultParameterProvider();
        }

        private static IUdExportManager CreateExportManager(IServiceProvider provider)
        {
            return new PluginExportManager(() => provider.Resolve<IUdScrambler>());
        }

        private static IUdImportManager CreateImportManager(IServiceProvider provider)
        {
            return new ImportManager(provider.Resolve<IUdFailureLog>(), () => provider.Resolve<IUdScrambler>(), provider.Resolve<IUdDeviceTemplateProvider>());
        }

        private static IUdProbe CreateProbe(IServiceProvider provider)
        {
            return new PanelProbe(provider.Resolve<IUdDbConnectionFactory>(), provider.Resolve<IUdFailureLog>());
        }

        private static IUdAsyncProbe CreateAsyncProbe(IServiceProvider provider)
        {
            return new AsyncProbe(provider.Resolve<IUdFailureLog>());
        }

        private static IUdUsb CreateUsb()
        {
            return new UsbRecognizer();
        }

        private static IUdSmartNotyficationChannels CreateSmartNotificationChannels(IServiceProvider provider)
        {
            return new NotificationChannels(provider.Resolve<IUdDbConnectionFactory>());
        }

        private static IUdC4UsersProvider CreateC4UsersProvider()
        {
            return new C4UsersProvider();
        }
    }
}
