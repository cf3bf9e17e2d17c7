/*
 * Registers the configuration control's property-grid editors with an IoC builder in one chained
 * call and returns the builder from that chain, so further registrations can follow.
 */
using ZalvaRel.Configuration;
using ZalvaRel.IoC;
using UdPluginApi.Utilities;

namespace IXRIREL.ConfigurationControl
{
    public static class IocExtensions
    {
        public static IIocBuilder RegisterConfigurationControl(this IIocBuilder builder)
        {
            // Every editor except TrackBarTypeEditor takes an IUdFailureLog resolved through the
            // container handed to its factory, so that log must be registered for those editors to
            // be built.
            return builder
                .Register(x => new TrackBarTypeEditor())
                .Register(x => new FieldValueEditor(x.Resolve<IUdFailureLog>()))
                .Register(x => new RecordPickerEditor(x.Resolve<IUdFailureLog>()))
                .Register(x => new PropertyValueEditor(x.Resolve<IUdFailureLog>()))
                .Register(x => new SensorValueEditor(x.Resolve<IUdFailureLog>()))
                .Register(x => new SensorFieldEditor(x.Resolve<IUdFailureLog>()))
                .Register(x => new EventValueEditor(x.Resolve<IUdFailureLog>()))
                .Register(x => new KeyValueTypeEditor(x.Resolve<IUdFailureLog>()))
                .Register(x => new ScheduleEditor(x.Resolve<IUdFailureLog>()));
        }
    }
}
