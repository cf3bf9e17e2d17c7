using System.Data.Common;
using ZalvaRel.Configuration;
using ZalvaRel.IoC;

namespace EvteTix.Utilities
{
    public static class IocExtensions
    {
        public static IIocBuilder RegisterUtils(this IIocBuilder builder)
        {
            // Both are registered as existing singletons through RegisterWeak, not created anew on
            // each resolve.
            return builder.RegisterWeak<IValueTranslator>(_ => ValueTranslator.Instance).RegisterWeak<TypeMaker>(_ => TypeMaker.Instance);
        }
    }
}
