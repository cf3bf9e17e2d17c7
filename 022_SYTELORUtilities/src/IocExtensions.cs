/*
 * Registers the utility services on an IoC builder, each through RegisterWeak, and returns the
 * builder so calls can chain.
 */
using SYTELOR.Utilities.Api;
using SYTELOR.Utilities.Configuration;
using System.Security.Cryptography;
using System.Xml.Xsl;

using UdPluginApi.Utilities;

using ZalvaRel.Configuration;
using ZalvaRel.IoC;

namespace SYTELOR.Utilities
{
    public static class IocExtensions
    {
        public static IIocBuilder RegisterUtils(this IIocBuilder builder)
        {
            // ValueTranslator resolves TypeMaker from the same container, so it gets the
            // model-independent TypeMaker that PanelModelData.CreateTypeMaker builds.
            return (
                builder
                    .RegisterWeak<TypeMaker>(s => PanelModelData.CreateTypeMaker(s.Resolve<IUdFailureLog>()))
                    .RegisterWeak<IMacroItemInfos>(s => new MacroItemInfos())
                    .RegisterWeak<IValueTranslator>(s => new ValueTranslator(s.Resolve<TypeMaker>()))
                    .RegisterWeak<IRandomGenerator>(() => new SecureRandomGenerator())
                    .RegisterWeak<IHexBytesConverter>(() => new HexBytesConverter())
                    .RegisterWeak<IAscii2BytesEncoder>(() => new Ascii2BytesEncoder())
            );
        }
    }
}
