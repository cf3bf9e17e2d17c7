using BraleNix.Utilities;
using ZalvaRel.IoC;
using ZalvaRel.Templates;

namespace BraleNix.PanelManager
{
    public static class IocExtensions
    {
        /// <summary>
        /// The device template provider and manager that PanelManager resolves (as EvteTix's).
        /// </summary>
        public static IIocBuilder RegisterPanelManager(this IIocBuilder builder)
        {
            return builder.RegisterWeak<IUdDeviceTemplateProvider>(p => new TemplateProvider(p.Resolve<IValueTranslator>()))
                .RegisterWeak<UdDeviceTemplateManager>();
        }
    }
}
