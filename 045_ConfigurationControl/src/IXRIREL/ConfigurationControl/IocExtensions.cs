using ZalvaRel.Configuration;
using ZalvaRel.IoC;

namespace IXRIREL.ConfigurationControl
{
    public static class IocExtensions
    {
        /// <summary>
        /// Each call to Register supplies a factory lambda, so an editor instance is built only
        /// when the container invokes that factory.
        /// </summary>
        public static IIocBuilder RegisterConfigurationControl(this IIocBuilder builder)
        {
            return builder
                .Register(x => new TrackBarTypeEditor())
                .Register(x => new FieldValueEditor())
                .Register(x => new RecordPickerEditor())
                .Register(x => new PropertyValueEditor())
                .Register(x => new SensorValueEditor())
                .Register(x => new SensorFieldEditor())
                .Register(x => new EventValueEditor())
                .Register(x => new KeyValueTypeEditor())
                .Register(x => new ScheduleEditor());
        }
    }
}
