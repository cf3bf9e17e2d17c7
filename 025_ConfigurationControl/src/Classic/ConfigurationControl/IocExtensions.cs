using UdPluginApi.Configuration;
using UdPluginApi.Framework;
using UdPluginApi.Framework.Context;
using UdPluginApi.Gui;
using Classic.ConfigurationControl.GUI;
using ZalvaRel.Configuration;
using ZalvaRel.IoC;
using ZalvaRel.VersionAdapter;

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
            // slider editor takes only the context info.
            return  builder.Register<AccountCodeConverter2>(c => new AccountCodeConverter2(c))
                           .Register<AccountCodeConverter>(c => new AccountCodeConverter(c))
                           .Register<TrackBarTypeEditor>(c => new TrackBarTypeEditor(c.Resolve<IUdContextInfo>()));

        }
    }
}
