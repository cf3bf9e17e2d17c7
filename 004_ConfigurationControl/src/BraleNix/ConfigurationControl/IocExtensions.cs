using BraleNix.ConfigurationControl.UIEditors;
using ZalvaRel.Configuration;
using ZalvaRel.IoC;

namespace BraleNix.ConfigurationControl
{
	/// <summary>
	/// Extension that adds this assembly's property editors and setting-data types to a ZalvaRel
	/// container builder.
	/// </summary>
	public static class IocExtensions
    {
        /// <summary>
        /// Each entry is a factory that ignores the service provider and builds the type with its
        /// parameterless constructor. Every call returns the builder, so the list chains and the
        /// caller can keep chaining after it. Adding an editor or data type means adding one line
        /// here; a type left out cannot be obtained through this builder.
        /// </summary>
        public static IIocBuilder RegisterConfigurationControl (this IIocBuilder builder)
        {
            return builder.Register (sp => new DeviceAddressEditor ())
                .Register (sp => new FobReaderData ())
                .Register (sp => new FobLevelData ())
                .Register (sp => new DialogEditor ())
                .Register (sp => new ChannelEditor ())
                .Register (sp => new FunctionDisplayEditor ())
                .Register (sp => new ScheduleEditor ())
                .Register (sp => new UITrackBarPercentEditor ())
                .Register (sp => new UITrackBarTimeEditor ())
                .Register (sp => new HourMinSecTypeEditor ())
                .Register (sp => new HourMinSecTypeEditorTP ())
                .Register (sp => new HourMinTypeEditor ())
                .Register (sp => new HourMinTypeEditorTP ())
                .Register (sp => new MinSecTypeEditor ())
                .Register (sp => new MinSecTypeEditorTP ())
                .Register (sp => new TimeEditor ())
                .Register (sp => new TrackBarTypeEditor ())
                .Register (sp => new TrackBarTypeEditorClear ())
                .Register (sp => new AlarmControlData ())
                .Register (sp => new DialogValueEditor ())
                .Register (sp => new AssignedRasData ())
                .Register (sp => new PanelSetupEditor ())
                .Register (sp => new FloorInputData ())
                .Register (sp => new LiftControlData ())
                .Register (sp => new AlarmEditor ())
                .Register (sp => new AssignedInputData ())
                .Register (sp => new NotifyingValueEditor ())
                .Register (sp => new CommPathData ())
                .Register (sp => new UIDCOnboardEthernet ())
                .Register (sp => new NotifyingEditor ())
                .Register (sp => new DisplayEditor ())
                .Register (sp => new LocationEditor ())
                .Register (sp => new UIDCNACLocationEditorWithOnboard ());
        }
    }
}
