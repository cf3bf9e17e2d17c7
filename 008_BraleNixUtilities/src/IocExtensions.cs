using System.Data.Common;
using ZalvaRel.Configuration;
using ZalvaRel.IoC;
using UdPluginApi.Utilities;

namespace BraleNix.Utilities
{
    public static class IocExtensions
    {
        public static IIocBuilder RegisterUtils(this IIocBuilder builder)
        {
            // Both are registered as existing singletons through RegisterWeak, not created anew on
            // each resolve.
            return builder.RegisterWeak<IValueTranslator>(_ => ValueTranslator.Instance).RegisterWeak<TypeMaker>(provider => PanelModelData.GetTypeMaker(provider.Resolve<IUdFailureLog>()));
        }
    }
}
