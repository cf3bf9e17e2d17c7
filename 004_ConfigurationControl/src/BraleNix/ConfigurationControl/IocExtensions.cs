using BraleNix.ConfigurationControl.UIEditors;
using ZalvaRel.Configuration;
using UdPluginApi.Utilities;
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
        /// Each entry is a factory that builds the type with its constructor, giving the editors that
        /// log failures the container's IUdFailureLog. Every call returns the builder, so the list chains and the
        /// caller can keep chaining after it. Adding an editor or data type means adding one line
        /// here; a type left out cannot be obtained through this builder.
        /// </summary>
        public static IIocBuilder RegisterConfigurationControl (this IIocBuilder builder)
        {
            return builder.Register (sp => new DeviceAddressEditor (sp.Resolve<IUdFailureLog> ()))
                .Register (sp => new FobReaderData (sp.Resolve<IUdFailureLog> ()))
                .Register (sp => new FobLevelData (sp.Resolve<IUdFailureLog> ()))
                .Register (sp => new DialogEditor (sp.Resolve<IUdFailureLog> ()))
                .Register (sp => new ChannelEditor (sp.Resolve<IUdFailureLog> ()))
                .Register (sp => new FunctionDisplayEditor (sp.Resolve<IUdFailureLog> ()))
                .Register (sp => new ScheduleEditor ())
                .Register (sp => new UITrackBarPercentEditor (sp.Resolve<IUdFailureLog> ()))
                .Register (sp => new UITrackBarTimeEditor (sp.Resolve<IUdFailureLog> ()))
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
                .Register (sp => new DialogValueEditor (sp.Resolve<IUdFailureLog> ()))
                .Register (sp => new AssignedRasData ())
                .Register (sp => new PanelSetupEditor ())
                .Register (sp => new FloorInputData ())
                .Register (sp => new LiftControlData ())
                .Register (sp => new AlarmEditor ())
                .Register (sp => new AssignedInputData ())
                .Register (sp => new NotifyingValueEditor (sp.Resolve<IUdFailureLog> ()))
                .Register (sp => new CommPathData ())
                .Register (sp => new UIDCOnboardEthernet (sp.Resolve<IUdFailureLog> ()))
                .Register (sp => new NotifyingEditor ())
                .Register (sp => new DisplayEditor ())
                .Register (sp => new LocationEditor ())
                .Register (sp => new UIDCNACLocationEditorWithOnboard (sp.Resolve<IUdFailureLog> ()));
        }
    }
}
