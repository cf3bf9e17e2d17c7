/*
 * Extension that adds utility services to an IoC builder and returns the same builder for
 * chaining. ValueFormatter gets its TypeMaker and settings from the container, and TypeMaker
 * itself is created by PanelModelData with the resolved failure log.
 */
using ZalvaRel.Configuration;
using ZalvaRel.IoC;
using UdPluginApi.Utilities;

namespace ZENBEZA.Utilities
{
    public static class IocExtensions
    {
        public static IIocBuilder RegisterUtils(this IIocBuilder builder)
        {
            return builder
                .RegisterSingle<IExternalGuids>(() => new ExternalGuidProvider())
                .RegisterWeak<IValueTranslator>(s => new ValueFormatter(s.Resolve<TypeMaker>(), s.Resolve<IZenbezaSettings>()))
                .RegisterWeak<TypeMaker>(s => PanelModelData.CreateTypeMaker(s.Resolve<IUdFailureLog>()))
                .RegisterWeak<IRemoteCredentialsFactory>(() => new RemoteCredentialsFactory())
                .Register<IRemoteCredentialsForm>(() => new RemoteCredentialsForm());
        }
    }
}
