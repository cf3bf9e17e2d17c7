using ZENBEZA.Utilities;
using System;
using UdPluginApi.Events;
using UdPluginApi.Utilities;

/// <summary>
/// Starts or stops the remote PC link. It runs under AuthLvl2 and begins in the StartPCConnection
/// state.
/// </summary>
internal sealed class RemotePcConnectionControl : IndexedProgressControl<IControlRemotePCConnection, RemotePcConnectionCommand>
{
    /// <summary>
    /// Constructor.
    /// </summary>
    /// <param name="failureLog"> Log of failures. </param>
    /// <param name="activeSystemControl"> Active system control. </param>
    /// <param name="deviceNumber"> Device number. </param>
    /// <param name="controlAction"> Control action. </param>
    /// <param name="primaryDeviceKeys"> Primary device keys. Can be null. </param>
    /// <param name="eventUdDeviceLog"> Device log event. Can be null. </param>
    /// <param name="updateProgress"> Update progress event. Can be null. </param>
    internal RemotePcConnectionControl( IUdFailureLog? failureLog, IActiveSystemControl? activeSystemControl, int deviceNumber, RemotePcConnectionCommand controlAction, int[]? primaryDeviceKeys, EventHandler<EventUdDeviceControlProgressChangedParameters>? updateProgress, EventHandler<EventUdDeviceLog>? eventUdDeviceLog )
        : base( failureLog, activeSystemControl, deviceNumber, controlAction, primaryDeviceKeys, updateProgress, eventUdDeviceLog, ControlMode.AuthLvl2, ControlState.StartPCConnection )
    {
    }

    /// <inheritdoc />
    protected internal override string? GetDescription( RemotePcConnectionCommand action )
    {
        // A command that is neither Start nor Stop has no description and gives null.
        switch( action )
        {
            case RemotePcConnectionCommand.Start:
                return LocalizedStrings.GetResourceText109();
            case RemotePcConnectionCommand.Stop:
                return LocalizedStrings.GetResourceText110();
            default:
                return null;
        }
    }

    /// <inheritdoc />
    protected internal override string[]? GetArguments( RemotePcConnectionCommand action ) => null;

    /// <inheritdoc />
    protected internal override void BindActions( RemotePcConnectionCommand action )
    {
        // For any other command, alarmIdSink keeps its previous value because nothing is bound
        // here.
        switch( action )
        {
            case RemotePcConnectionCommand.Start:
                alarmIdSink = StartPCConnection;
                break;

            case RemotePcConnectionCommand.Stop:
                alarmIdSink = StopPCConnection;
                break;
        }
    }

    /// <summary>
    /// The short passed in goes straight to the control as its single argument.
    /// </summary>
    private void StartPCConnection( short d )
    {
        GetControl().StartPCConnection( d );
    }

    private void StopPCConnection( short d )
    {
        GetControl().StopPCConnection( d );
    }
}
