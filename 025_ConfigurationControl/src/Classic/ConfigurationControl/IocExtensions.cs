using UdPluginApi.Framework;
using UdPluginApi.Framework.Context;
using Classic.ConfigurationControl.GUI;
using Classic.ConfigurationControl.DGP;
using ZalvaRel.Configuration;
using ZalvaRel.IoC;

namespace Classic.ConfigurationControl
{
    /// <summary>
    /// Registers the converters and the slider editor used by the configuration screens in the
    /// plug-in container.
    /// </summary>
    public static  class IocExtensions
    {
        public static IIocBuilder RegisterConfigurationControl(this IIocBuilder builder)
        {
            // Each registration returns the builder, so the chain adds all three in one call; the
            // slider editor takes only the failure log.
            return  builder.Register<AccountCodeConverter2>(c => new AccountCodeConverter2(c.Resolve<UdPluginApi.IUdAccountValidatorHelper>(), c.Resolve<IUdAuthorizationParametersHelper>()))
                           .Register<AccountCodeConverter>(c => new AccountCodeConverter(c.Resolve<IUdAuthorizationParametersHelper>()))
                           .Register<TrackBarTypeEditor>(c => new TrackBarTypeEditor(c.Resolve<UdPluginApi.Utilities.IUdFailureLog>()));

        }
    }
}
