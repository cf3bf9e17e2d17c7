/*
 * Adds a value translator factory and a TypeMaker factory, built from the resolved failure log, to
 * an IoC builder and returns the builder for chaining.
 */
using UdPluginApi.Utilities;
using ZalvaRel.Configuration;
using ZalvaRel.IoC;

namespace Classic.Utilities
{
    public static class IocExtensions
    {
        public static IIocBuilder RegisterUtils(this IIocBuilder builder)
        {
            return builder.Register<IValueTranslator>(sp => new ValueTranslator())
                .Register<TypeMaker>(sp => Configuration.PanelModelData.CreateTypeMaker(sp.Resolve<IUdFailureLog>()));
        }
    }
}
