/*
 * Registers the panel manager's template services: a provider built over the resolved value
 * translator, and a manager given the failure log and the resolved provider.
 */
using UdPluginApi.Utilities;
using ZalvaRel.IoC;
using Ioc = ZalvaRel.IoC.IocBuilderExtensions;
using Ioc2 = ZalvaRel.IoC;
using ZalvaRel.Templates;
using IXRIREL.PanelManager;
using IXRIREL.Utilities;

namespace IXRIREL.PanelManager
{
    public static class IocExtensions
    {
        public static ZalvaRel.IoC.IIocBuilder RegisterPanelManager(this ZalvaRel.IoC.IIocBuilder builder)
        {
            // The manager asks the container for IUdDeviceTemplateProvider rather than creating a
            // TemplateProvider, so it receives whichever provider that interface resolves to.
            return builder
                .RegisterWeak<IUdDeviceTemplateProvider>(x => new TemplateProvider(x.Resolve<IValueTranslator>()))
                .RegisterWeak<UdDeviceTemplateManager>(x => new UdDeviceTemplateManager(
                    x.Resolve<IUdFailureLog>(), x.Resolve<IUdDeviceTemplateProvider>()));

        }
    }
}
