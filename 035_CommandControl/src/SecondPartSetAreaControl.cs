/*
 * Drives the second part-set area command and maps each finished or failed control state to the
 * base-class handler for that stage. On success the three part-set handlers receive false, and on
 * failure they receive true. PartSetArea runs SetAreasBlocking and the final reset delay calls
 * Reset.
 */
using ZENBEZA.CommandControl;
using ZENBEZA.Utilities;
using System;
using UdPluginApi.Events;
using UdPluginApi.Utilities;

internal sealed class SecondPartSetAreaControl : AreaControlBase<IControlSecondPartSetArea>
{
    /// <summary>
    /// The command is always Partset2, and null is passed as the base constructor's last argument.
    /// </summary>
    internal SecondPartSetAreaControl( IUdFailureLog? failureLog, IActiveSystemControl? activeSystemControl, int deviceNumber, int[] primaryDeviceKeys, EventHandler<EventUdDeviceLog>? eventUdDeviceLog, EventHandler<EventUdDeviceControlViewChangedParameters>? viewChangedCallback )
        : base( failureLog, activeSystemControl, deviceNumber, AreaCommand.Partset2, primaryDeviceKeys, eventUdDeviceLog, viewChangedCallback, null )
    {
    }

    /// <inheritdoc />
    protected internal override void OnControlState( ControlState completedControlState )
    {
        // Completed states without a case are ignored.
        switch( completedControlState )
        {
            case ControlState.PartSetArea:
                SetAreasBlocking();
                break;

            case ControlState.ResetPartSetArea:
                HandlePartsetGetting( false );
                break;

            case ControlState.PartSetAreaPerimeterOnly:
                HandlePartsetSetting( false );
                break;

            case ControlState.PartSetAreaInteriorOnly:
                HandlePartsetSet( false );
                break;

            case ControlState.FinalResetDelay:
                Reset();
                break;

        }
    }

    /// <inheritdoc />
    protected internal override void OnControlStateFailed( ControlState failedControlState )
    {
        // Only the three part-set stages have failure handling; failures of any other state,
        // including PartSetArea and FinalResetDelay, are ignored here.
        switch( failedControlState )
        {
            case ControlState.ResetPartSetArea:
                HandlePartsetGetting( true );
                break;

            case ControlState.PartSetAreaPerimeterOnly:
                HandlePartsetSetting( true );
                break;

            case ControlState.PartSetAreaInteriorOnly:
                HandlePartsetSet( true );
                break;
        }
    }
}
