/*
 * Iterated control that performs the inverted walk test as a single program step. On entering
 * ControlState.InvertedWalktest it reports 50%, resets the device, reports 100%, completes the
 * step and then notifies the view. It is built with an empty device index list. Its label, status
 * keys and handler binding supply nothing.
 */
using IXRIREL.Utilities;
using System;

using UdPluginApi.Data;
using UdPluginApi.Events;
using UdPluginApi.Utilities;

internal sealed class InvertedWalktestControl : IteratedControl<IControlInvertedWalktest, InvertedWalkTestArgs> {
    internal InvertedWalktestControl( IUdFailureLog workerLog, IActiveSystemControl activeControl,
        int deviceControlHandle, InvertedWalkTestArgs walkState,
        EventHandler<EventUdDeviceControlProgressChangedParameters> progress,
        EventHandler<EventUdDeviceLog> useLog):base(
            workerLog, activeControl, deviceControlHandle, walkState, new int[0],
            progress, useLog, ControlMode2.Initiation, ControlState.ProgramStep) {
    }

    protected internal override void OnStateEntered( ControlState state ) {
        switch( state ) {
            case ControlState.InvertedWalktest:
                DoProgress( 50 );
                GetDevice().Reset();
                DoProgress( 100 );
                CompleteProgramStep();
                NotifyView( ControlViewAction.InvertedWalkTest );

                break;
        }
    }
    protected internal override void OnStateConfirmed( ControlState newState ) {
    }
    protected internal override string GetLabel( InvertedWalkTestArgs deviceSupport ) {
        return ( string.Empty );
    }
    protected internal override string[] GetStatusKeys( InvertedWalkTestArgs deviceSupport ) {
        // Returns null, not an empty array, as SmsControl also does.
        return ( null );
    }
    protected internal override void BindHandler( InvertedWalkTestArgs deviceSupport ) {

    }
}
