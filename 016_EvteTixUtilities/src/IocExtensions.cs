/*
 * Registers, through RegisterWeak, an IValueTranslator built from the resolved TypeMaker, and a
 * TypeMaker obtained from PanelModelData with the resolved IUdFailureLog.
 */
using System.Data.Common;
using ZalvaRel.Configuration;
using UdPluginApi.Utilities;
using ZalvaRel.IoC;

namespace EvteTix.Utilities
{
    public static class IocExtensions
    {
        public static IIocBuilder RegisterUtils(this IIocBuilder builder)
        {
            return builder.RegisterWeak<IValueTranslator>(s => new ValueTranslator(s.Resolve<TypeMaker>())).RegisterWeak<TypeMaker>(s => PanelModelData.GetTypeMaker(s.Resolve<IUdFailureLog>()));
        }
    }
}
