namespace ZENBEZA.ConfigurationControl
{
    using ZENBEZA.ConfigurationControl.UIEditors;

    using global::ZalvaRel.Configuration;

    using ZalvaRel.IoC;

    /// <summary>
    /// Extension methods for IoC.
    /// </summary>
    public static class IocExtensions
    {
        /// <summary>
        /// Register Configuration Control.
        /// </summary>
        /// <param name="builder">The builder.</param>
        /// <returns>The current builder.</returns>
        public static IIocBuilder RegisterConfigurationControl(this IIocBuilder builder)
        {
            // TypeEditorClass is registered as a single instance made by the editor factory and
            // IDeviceResolver (LookupTables) with weak registration; every other editor uses the
            // plain Register call. The whole chain returns the same builder, so further calls can follow.
            return builder
                .RegisterSingle<TypeEditorClass>(s => s.Resolve<IEditorFactory>().CreateEditor(s))
                .RegisterWeak<IDeviceResolver>(typeof(LookupTables))
                .Register<IEditorFactory>(() => new EditorTypeProvider())
                .Register<CardDataTypeConverter>()
                .Register<FunctionTypeEditor>()
                .Register<ListValueEditor>()
                .Register<FormValueEditor>()
                .Register<CenteredDialogTypeEditor>()
                .Register<TableSelectionEditor>()
                .Register<DateEditor>()
                .Register<DialogTypeEditor>()
                .Register<UITrackBarPercentEditor>()
                .Register<UITrackBarTimeEditor>()
                .Register<SingleValueEditor>()
                .Register<KeyValueTypeEditor>()
                .Register<DbBackedValueEditor>()
                .Register<ScheduleEditor>()
                .Register<DialogValueEditor>()
                .Register<MultiValueEditor>()
                .Register<DialogValueEditor2>()
                .Register<NotifyingTypeEditor>()
                .Register<ResetValueEditor>()
                .Register<UIDCOnboardEthernet>()
                .Register<DoorGroupEditor>()
                .Register<MappedValueEditor>()
                .Register<SelectionTypeEditor>()
                .Register<DropDownValueEditor2>()
                .Register<DropDownEditor>()
                .Register<HourMinSecTypeEditor>()
                .Register<HourMinTypeEditor>()
                .Register<HourMinTypeEditorTP>()
                .Register<MinSecTypeEditor>()
                .Register<TimeEditor>()
                .Register<TrackBarTypeEditor>()
                .Register<TrackBarTypeEditorClear>()
                .Register<RemoteCredentialsEditor>();
        }
    }
}
