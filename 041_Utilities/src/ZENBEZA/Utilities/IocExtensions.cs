using ZalvaRel.Configuration;
using ZalvaRel.IoC;

namespace ZENBEZA.Utilities
{
    /// <summary>
    /// Registers the utility services with the container; the chosen lifetime differs by service.
    /// </summary>
    public static class IocExtensions
    {
        public static IIocBuilder RegisterUtils(this IIocBuilder builder)
        {
            // Only ExternalGuids is registered as a single instance. The credentials form is
            // registered with a plain Register, so each resolve builds it from its own factory.
            return builder
                .RegisterSingle<IExternalGuids>(() => new ExternalGuids())
                .RegisterWeak<IValueTranslator>(_ => new ValueTranslator())
                .RegisterWeak<TypeMaker>(_ => new TypeMaker())
                .RegisterWeak<IRemoteCredentialsFactory>(() => new RemoteCredentialsFactory())
                .Register<IRemoteCredentialsForm>(() => new RemoteCredentialsForm());
        }
    }
}
