using System;
using UdPluginApi.Data;
using UdPluginApi.Framework;
using UdPluginApi.Plugin;
using UdPluginApi.Utilities;
using UdPluginApi.Utilities.C4;
using UdPluginApi.Utilities.CommonUsers;
using ZalvaRel.Configuration;
using ZalvaRel.IoC;
using ZalvaRel.Templates;

namespace BraleNixAVDSPlugin
{
    public sealed partial class BraleNixAVDSPanelPlugin
    {
        private sealed partial class FactoryCache
        {
            internal IUdPluginInfo CreatePluginInfo()
            {
                return new PluginInfo();
            }

            internal IUdActivator CreateActivator(IServiceProvider provider)
            {
                return new PluginActivator(provider.Resolve<IUdFailureLog>(), provider.Resolve<IUdDbConnectionFactory>());
            }

            internal IUdManager CreateManager(IServiceProvider provider)
            {
                return new PanelPluginManager(provider.Resolve<IUdEnvironmentInfo>(), provider.Resolve<IUdDbConnectionFactory>(), provider.Resolve<TypeMaker>());
            }

            internal IUdSchedulerInfo CreateSchedulerInfo()
            {
                return new SchedulerInfo();
            }

            internal IUdResourceDataProvider CreateResourceDataProvider()
            {
                return new ResourceDataProvider();
            }

            internal IUdGuiProvider CreateGuiProvider()
            {
                return new GuiProvider();
            }

            internal IUdDefaultParameters CreateDefaultParameters(IServiceProvider provider)
            {
                return new DefaultParameterProvider();
            }

            internal IUdExportManager CreateExportManager(IServiceProvider provider)
            {
                return new PanelExportManager(() => provider.Resolve<IUdScrambler>());
            }

            internal IUdImportManager CreateImportManager(IServiceProvider provider)
            {
                return new PanelImportManager(provider.Resolve<IUdFailureLog>(), () => provider.Resolve<IUdScrambler>(), provider.Resolve<IUdDeviceTemplateProvider>());
            }

            internal IUdProbe CreateProbe(IServiceProvider provider)
            {
                return new DeviceProbe(provider);
            }

            internal IUdAsyncProbe CreateAsyncProbe(IServiceProvider provider)
            {
                return new AsyncProbe(provider.Resolve<IUdFailureLog>());
            }

            internal IUdUsb CreateUsb()
            {
                return new UsbRecognizer();
            }

            internal IUdCommonUsers CreateCommonUsers(IServiceProvider provider)
            {
                return new CommonUsers(provider.Resolve<TypeMaker>());
            }

            internal IUdC4UsersProvider CreateC4UsersProvider()
            {
                return new C4UsersProvider();
            }
        }
    }
}
