/*
 * Registers the configuration control's editors and converters with the IoC builder. Each
 * registration is a factory lambda that builds a new instance and resolves that instance's
 * dependencies from the provider when the lambda is invoked.
 */
using SYTELOR.ConfigurationControl.UIEditors;
using SYTELOR.Utilities;
using UdPluginApi.Utilities;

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
            // The Register calls chain, and the last builder is returned so callers can keep
            // chaining. TimeEditor and TrackBarTypeEditor need nothing. The panel property and
            // related type editors take the failure log. The converters and most editors take
            // IValueTranslator. PanelTypeEditor takes both the translator and IMacroItemInfos.
            return builder
                .Register<TimeEditor>(provider => new TimeEditor())
                .Register<TrackBarTypeEditor>(provider => new TrackBarTypeEditor())
                .Register<PanelPropertyEditor>((provider) => new PanelPropertyEditor(provider.Resolve<IUdFailureLog>()))
                .Register<RelatedTypeEditor>((provider) => new RelatedTypeEditor(provider.Resolve<IUdFailureLog>()))
                .Register<EmptyTimeConverter2>((provider) => new EmptyTimeConverter2(provider.Resolve<IValueTranslator>()))
                .Register<EmptyTimeConverter>((provider) => new EmptyTimeConverter(provider.Resolve<IValueTranslator>()))
                .Register<NumericTypeEditor>((provider) => new NumericTypeEditor(provider.Resolve<IValueTranslator>()))
                .Register<UIDCNacLocationEditorRas>((provider) => new UIDCNacLocationEditorRas(provider.Resolve<IValueTranslator>()))
                .Register<RegionEditor>((provider) => new RegionEditor(provider.Resolve<IValueTranslator>()))
                .Register<DeviceEditor>((provider) => new DeviceEditor(provider.Resolve<IValueTranslator>()))
                .Register<TranslatedValueEditor.BusAddressEditor>((provider) => new TranslatedValueEditor.BusAddressEditor(provider.Resolve<IValueTranslator>()))
                .Register<TranslatedValueEditor.DeviceAddressEditor>((provider) => new TranslatedValueEditor.DeviceAddressEditor(provider.Resolve<IValueTranslator>()))
                .Register<PanelTypeEditor>((provider) => new PanelTypeEditor(provider.Resolve<IValueTranslator>(), provider.Resolve<IMacroItemInfos>()));

        }
    }
}
