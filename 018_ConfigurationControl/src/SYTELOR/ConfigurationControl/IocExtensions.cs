using SYTELOR.ConfigurationControl.UIEditors;
using SYTELOR.Utilities;

using ZalvaRel.Configuration;
using ZalvaRel.IoC;

namespace SYTELOR.ConfigurationControl
{
    /// <summary>
    /// Ioc Extensions
    /// </summary>
    public static class IocExtensions
    {
        /// <summary>
        /// Register the configuration control plugin specific classes
        /// </summary>
        /// <param name="builder"><see cref="IIocBuilder"/></param>
        /// <returns><see cref="IIocBuilder"/></returns>
        public static IIocBuilder RegisterConfigurationControl(this IIocBuilder builder)
        {
            // Each registration builds a new editor per resolve. The translated-value editors pull
            // IValueTranslator from the container, so it must be registered before these are
            // resolved.
            return builder
                .Register<TimeEditor>(provider => new TimeEditor())
                .Register<TrackBarTypeEditor>(provider => new TrackBarTypeEditor())
                .Register<PanelPropertyEditor>((provider) => new PanelPropertyEditor())
                .Register<RelatedTypeEditor>((provider) => new RelatedTypeEditor())
                .Register<EmptyTimeConverter2>((provider) => new EmptyTimeConverter2())
                .Register<EmptyTimeConverter>((provider) => new EmptyTimeConverter())
                .Register<NumericTypeEditor>((provider) => new NumericTypeEditor())
                .Register<UIDCNacLocationEditorRas>((provider) => new UIDCNacLocationEditorRas(provider.Resolve<IValueTranslator>()))
                .Register<RegionEditor>((provider) => new RegionEditor(provider.Resolve<IValueTranslator>()))
                .Register<DeviceEditor>((provider) => new DeviceEditor(provider.Resolve<IValueTranslator>()))
                .Register<TranslatedValueEditor.BusAddressEditor>((provider) => new TranslatedValueEditor.BusAddressEditor(provider.Resolve<IValueTranslator>()))
                .Register<TranslatedValueEditor.DeviceAddressEditor>((provider) => new TranslatedValueEditor.DeviceAddressEditor(provider.Resolve<IValueTranslator>()))
                .Register<PanelTypeEditor>((provider) => new PanelTypeEditor());

        }
    }
}
