using UdPluginApi.Core.Log;
using ZalvaRel.IoC;
using Ioc = ZalvaRel.IoC.IocBuilderExtensions;
using Ioc2 = ZalvaRel.IoC;
using ZalvaRel.Templates;
using IXRIREL.PanelManager;

namespace IXRIREL.PanelManager
{
    public static class IocExtensions
    {
        /// <summary>
        /// Registrations are weak, so a provider or manager registered earlier is kept and these
        /// factories never run for that type.
        /// </summary>
        public static ZalvaRel.IoC.IIocBuilder RegisterPanelManager(this ZalvaRel.IoC.IIocBuilder builder)
        {
            // The manager resolves the provider from the container, so a replacement provider
            // registered earlier is the one it receives.
            return builder
                .RegisterWeak<IUdDeviceTemplateProvider>(x => new XmlTemplateProvider())
                .RegisterWeak<UdDeviceTemplateManager>(x => new UdDeviceTemplateManager(
                    x.ResolveService<IUdDeviceTemplateProvider>(),new T2000config()));

        }
    }
}
