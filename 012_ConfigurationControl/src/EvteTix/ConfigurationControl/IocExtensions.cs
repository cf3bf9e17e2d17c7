using ZalvaRel.Configuration;
using ZalvaRel.IoC;
using UdPluginApi.Utilities;

namespace EvteTix.ConfigurationControl
{
    ///<summary>
    /// Extends an instance of IIocBuilder to provide ways of registering config items to it.
    ///</summary>
    public static class IocExtensions
    {
        /// <summary>
        /// Registers configuration control services with the given builder.
        /// </summary>
        /// <param name="builder">The builder to register the services with.</param>
        /// <returns>The same builder, to facilitate chained calls.</returns>
        public static IIocBuilder RegisterConfigurationControl(this IIocBuilder builder)
        {
            // Each editor is registered with a factory lambda, so an instance is built only when
            // the container calls that factory.
            return builder.Register(sp => new DialogValueEditor2(sp.Resolve<IUdFailureLog>()))
                .Register(sp => new KeyedDialogEditor(sp.Resolve<IUdFailureLog>()))
                .Register(sp => new ConnectionPickerEditor(sp.Resolve<IUdFailureLog>()))
                .Register(sp => new SensorTableEditor(sp.Resolve<IUdFailureLog>()))
                .Register(sp => new PropBagValueEditor(sp.Resolve<IUdFailureLog>()))
                .Register(sp => new FunctionDataTypeEditor(sp.Resolve<IUdFailureLog>()))
                .Register(sp => new ConfigTableEditor(sp.Resolve<IUdFailureLog>()))
                .Register(sp => new HourMinSecTypeEditor())
                .Register(sp => new MinSecTypeEditor())
                .Register(sp => new TrackBarTypeEditor())
                .Register(sp => new TrackBarTypeEditorClear())
                .Register(sp => new FlagsEditor(sp.Resolve<TypeMaker>()))
                .Register(sp => new HourMinTypeEditorTP())
                .Register(sp => new HourMinTypeEditor());
        }

    }
}
