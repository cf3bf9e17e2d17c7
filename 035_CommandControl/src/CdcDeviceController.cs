/*
 * Runs one CDC request for a device and reports results to a view callback. The constructor opens
 * an IControlCDC session through the active system control, picking one of two resource keys by
 * device kind and command. It then sends a Status view change and hands the request to Update.
 * Update forwards States and Version requests to RequestAllStates and RequestVersion. For device
 * actions, it dispatches by device kind and command index to a helper that makes one control call
 * per channel, using the Extended call when the request is enabled. Results flow through
 * UpdateProgress, which parses the label into ids, and the OnUpdateProgressChanged overloads,
 * which pack payloads into view-change events.
 */
using ZENBEZA.CommandControl;
using ZENBEZA.CommandControl.CDC;
using ZENBEZA.Utilities;
using UdPluginApi.Data;
using UdPluginApi.Events;
using System;
using System.Collections;
using System.Collections.Generic;

internal sealed partial class CdcDeviceController
{
    /// <summary>
    /// Device type code placed in every view-change event this class raises, next to _deviceNumber.
    /// </summary>
    private const int CdcDeviceType = 44;

    private readonly IActiveSystemControl _activeSystemControl;
    /// <summary>
    /// Session opened in the constructor. For device actions it is set only for the device/command
    /// pairs the constructor's switch lists, and those are exactly the pairs Update's device-action
    /// branch dispatches, so no helper runs on a path where BeginControl was skipped.
    /// </summary>
    private IControlCDC _controlCDC;
    private int _deviceNumber;
    private EventHandler<EventUdDeviceLog> _eventUdDeviceLog;
    private EventHandler<EventUdDeviceControlViewChangedParameters> _viewChangedCallback;

    /// <summary>
    /// The callbacks and device number are stored first because OnUpdateProgressChanged, called at
    /// the end of the constructor, reads _viewChangedCallback and _deviceNumber.
    /// </summary>
    internal CdcDeviceController( IActiveSystemControl activeSystemControl, int deviceNumber, int[] primaryDeviceKeys, StatusCategory controlAction, EventHandler<EventUdDeviceLog> eventUdDeviceLog, EventHandler<EventUdDeviceControlViewChangedParameters> viewChangedCallback, CDCDeviceData cdcDeviceData )
    {
        _deviceNumber = deviceNumber;
        _eventUdDeviceLog = eventUdDeviceLog;
        _viewChangedCallback = viewChangedCallback;
        _activeSystemControl = activeSystemControl;

        // The resource key for a device-action session depends on the target. Door, lift and floor
        // commands use one key. RAS and DGP commands use the other, which is also the key every
        // non-action request gets below.
        if( controlAction == StatusCategory.DeviceAction )
        {
            switch( cdcDeviceData.GetDevice() )
            {
                // Each case has a guard on the command index, so a known device with an unlisted
                // command matches no case and leaves _controlCDC unset; Update then finds no
                // branch for it either.
                case ZENBEZADevices.CDCDoor when (CDCDoorCommand)cdcDeviceData.GetIndex() is CDCDoorCommand.Open or CDCDoorCommand.TimeOpen or CDCDoorCommand.Lock or CDCDoorCommand.Unlock or CDCDoorCommand.Enable or CDCDoorCommand.Disable:
                    _controlCDC = activeSystemControl.BeginControl<IControlCDC>( ResourceDecoder.GetString( 1698622584 ) );
                    break;
                case ZENBEZADevices.CDCRAS when (CDCRASCommand)cdcDeviceData.GetIndex() is CDCRASCommand.Isolate or CDCRASCommand.Unisolate or CDCRASCommand.ResetScKey:
                    _controlCDC = activeSystemControl.BeginControl<IControlCDC>( ResourceDecoder.GetString( 1698622548 ) );
                    break;
                case ZENBEZADevices.CDCDGP when (CDCDGPCommand)cdcDeviceData.GetIndex() is CDCDGPCommand.Isolate or CDCDGPCommand.Unisolate or CDCDGPCommand.ResetScKey:
                    _controlCDC = activeSystemControl.BeginControl<IControlCDC>( ResourceDecoder.GetString( 1698622548 ) );
                    break;
                case ZENBEZADevices.CDCLift when (CDCLiftCommand)cdcDeviceData.GetIndex() is CDCLiftCommand.Disable or CDCLiftCommand.Enable:
                    _controlCDC = activeSystemControl.BeginControl<IControlCDC>( ResourceDecoder.GetString( 1698622584 ) );
                    break;
                case ZENBEZADevices.CDCFloor when (CDCFloorCommand)cdcDeviceData.GetIndex() is CDCFloorCommand.Access or CDCFloorCommand.Secure:
                    _controlCDC = activeSystemControl.BeginControl<IControlCDC>( ResourceDecoder.GetString( 1698622584 ) );
                    break;
            }
        }
        else
        {
            // States, Version and any other category begin a session with the same key as RAS and
            // DGP actions.
            _controlCDC = activeSystemControl.BeginControl<IControlCDC>( ResourceDecoder.GetString( 1698622548 ) );
        }

        // The Status notice goes out before Update so the view gets it ahead of any events raised
        // while the request is handled.
        OnUpdateProgressChanged( ControlViewAction.Status );
        Update( controlAction, cdcDeviceData );
    }

    /// <summary>
    /// Plain view-action notice: passes 1 as the category and no payload.
    /// </summary>
    private void OnUpdateProgressChanged( ControlViewAction action )
    {
        _viewChangedCallback?.Invoke( this, new EventUdDeviceControlViewChangedParameters( _deviceNumber, CdcDeviceType, 1, action ) );
    }

    /// <summary>
    /// Diagnostics detail notice whose payload is a one-element array holding the ControlState2
    /// value as an int.
    /// </summary>
    private void OnUpdateProgressChanged( ControlState2 action )
    {
        _viewChangedCallback?.Invoke( this, new EventUdDeviceControlViewChangedParameters( _deviceNumber, CdcDeviceType, (int)StatusCategory.Diagnostics, ControlViewAction.Details, 0, new object[]
        {
            (int)action
        } ) );
    }

    /// <summary>
    /// Reports one device's state map under the DeviceAction view action. The payload is
    /// [deviceCategory, deviceId, flattened map], e.g. category 5, id 12 and {"Open": true} become
    /// [5, 12, ["Open", true]].
    /// </summary>
    private void OnUpdateProgressChanged( int deviceCategory, int deviceId, Dictionary<string, bool> state )
    {
        // With no callback registered the map is not flattened at all.
        if( _viewChangedCallback != null )
        {
            var stateCollection = FlattenDictionary( state );
            _viewChangedCallback.Invoke( this, new EventUdDeviceControlViewChangedParameters( _deviceNumber, CdcDeviceType, 1, ControlViewAction.DeviceAction, 0, new object[]
            {
                deviceCategory,
                deviceId,
                stateCollection
            } ) );
        }
    }

    /// <summary>
    /// Reports a version string under the Version view action. The payload is [commandIndex, 0,
    /// inner], where inner holds a fixed resource string, the value, and commandIndex as text; e.g.
    /// index 3 and value "2.1" give [3, 0, [resource, "2.1", "3"]]. The third UpdateProgress
    /// overload passes the device number as commandIndex.
    /// </summary>
    private void OnUpdateProgressChanged( int commandIndex, string value )
    {
        if( _viewChangedCallback != null )
        {
            var persistedState1 = new ArrayList();
            persistedState1.Add( ResourceDecoder.GetString( 1698622630 ) );
            persistedState1.Add( value );
            persistedState1.Add( commandIndex.ToString() );
            _viewChangedCallback.Invoke( this, new EventUdDeviceControlViewChangedParameters( _deviceNumber, CdcDeviceType, 1, ControlViewAction.Version, 0, new object[]
            {
                commandIndex,
                0,
                persistedState1.ToArray()
            } ) );
        }
    }

    /// <summary>
    /// Turns a map into an alternating key/value array in the dictionary's enumeration order, e.g.
    /// {"A": true, "B": false} gives ["A", true, "B", false]. An empty map gives an empty array; a
    /// null map throws. UnflattenToDictionary reverses it.
    /// </summary>
    public static object[] FlattenDictionary( Dictionary<string, bool> state )
    {
        var list = new ArrayList();
        foreach( var key in state.Keys )
        {
            list.Add( key );
            list.Add( state[key] );
        }

        return list.ToArray();
    }

    /// <summary>
    /// Rebuilds a map from the alternating layout FlattenDictionary produces. The array must have
    /// even length, because with an odd length the last state[x + 1] reads past the end and throws.
    /// A repeated key makes Add throw. Values go through Convert.ToBoolean, so a string "True" also
    /// becomes true.
    /// </summary>
    public static Dictionary<string, bool> UnflattenToDictionary( object[] state )
    {
        var result = new Dictionary<string, bool>();
        // x advances by two each pass, landing on each key; that key's value sits at x + 1.
        for( var x = 0; x < state.Length; x++, x++ )
        {
            result.Add( state[x].ToString(), Convert.ToBoolean( state[x + 1] ) );
        }

        return result;
    }

    /// <summary>
    /// Parses a semicolon-separated id list and silently drops pieces that are not integers, e.g.
    /// "3;x;7;" gives [3, 7] and an empty string gives an empty list. int.TryParse also accepts
    /// surrounding spaces and a sign, so " 4" gives 4.
    /// </summary>
    private IEnumerable<int> ProcessDeviceId( string deviceId )
    {
        var result = new List<int>();

        foreach( var s in deviceId.Split( ';' ) )
        {
            if( int.TryParse( s, out var value ) )
            {
                result.Add( value );
            }
        }

        return result;
    }

    /// <summary>
    /// The request's label carries the ids to report on. For each id, getState is called with the
    /// device number and the id. A null result skips that id while the remaining ids are still
    /// handled.
    /// </summary>
    private void UpdateProgress( CDCDeviceData cdcDeviceData, Func<int, int, Dictionary<string, bool>?> getState )
    {
        foreach( var deviceId in ProcessDeviceId( cdcDeviceData.GetLabel() ) )
        {
            var state = getState( cdcDeviceData.GetNumber(), deviceId );

            if( state != null )
            {
                OnUpdateProgressChanged( (int)cdcDeviceData.GetDevice(), deviceId, state );
            }
        }
    }

    /// <summary>
    /// Same as the overload above, except getState also receives the request's status byte between
    /// the number and the id.
    /// </summary>
    private void UpdateProgress( CDCDeviceData cdcDeviceData, Func<int, byte, int, Dictionary<string, bool>?> getState )
    {
        foreach( var deviceId in ProcessDeviceId( cdcDeviceData.GetLabel() ) )
        {
            var state = getState( cdcDeviceData.GetNumber(), cdcDeviceData.GetStatus(), deviceId );

            if( state != null )
            {
                OnUpdateProgressChanged( (int)cdcDeviceData.GetDevice(), deviceId, state );
            }
        }
    }

    /// <summary>
    /// Version path: calls getState once with the device number and reports the string only when it
    /// is not null, using the device number as the index.
    /// </summary>
    private void UpdateProgress( CDCDeviceData cdcDeviceData, Func<int, string?> getState )
    {
        var version = getState( cdcDeviceData.GetNumber() );

        if( version != null )
        {
            OnUpdateProgressChanged( cdcDeviceData.GetNumber(), version );
        }
    }

    /// <summary>
    /// Each helper from here down to Update makes one control call per channel of the request, in
    /// the order GetChannels yields them; an empty channel list sends nothing. Plain variants pass
    /// only the channel, and Extended variants also pass the request number as a second short.
    /// </summary>
    private void StartCdcForDevice( CDCDeviceData cdcDeviceData )
    {
        foreach( var deviceId in cdcDeviceData.GetChannels() )
        {
            _controlCDC.Open( (short)deviceId );
        }
    }

    private void StartCdcForDeviceExtended( CDCDeviceData cdcDeviceData )
    {
        foreach( var deviceId in cdcDeviceData.GetChannels() )
        {
            _controlCDC.OpenExtended( (short)deviceId, (short)cdcDeviceData.GetNumber() );
        }
    }

    private void LockDevice( CDCDeviceData cdcDeviceData )
    {
        foreach( var deviceId in cdcDeviceData.GetChannels() )
        {
            _controlCDC.Lock( (short)deviceId );
        }
    }

    private void LockDeviceExtended( CDCDeviceData cdcDeviceData )
    {
        foreach( var deviceId in cdcDeviceData.GetChannels() )
        {
            _controlCDC.LockExtended( (short)deviceId, (short)cdcDeviceData.GetNumber() );
        }
    }

    private void UnlockDevice( CDCDeviceData cdcDeviceData )
    {
        foreach( var deviceId in cdcDeviceData.GetChannels() )
        {
            _controlCDC.Unlock( (short)deviceId );
        }
    }

    private void UnlockDeviceExtended( CDCDeviceData cdcDeviceData )
    {
        foreach( var deviceId in cdcDeviceData.GetChannels() )
        {
            _controlCDC.UnlockExtended( (short)deviceId, (short)cdcDeviceData.GetNumber() );
        }
    }

    private void DisableDoor( CDCDeviceData cdcDeviceData )
    {
        foreach( var deviceId in cdcDeviceData.GetChannels() )
        {
            _controlCDC.DoorDisable( (short)deviceId );
        }
    }

    private void DisableDoorExtended( CDCDeviceData cdcDeviceData )
    {
        foreach( var deviceId in cdcDeviceData.GetChannels() )
        {
            _controlCDC.DoorDisableExtended( (short)deviceId, (short)cdcDeviceData.GetNumber() );
        }
    }

    private void EnableDoor( CDCDeviceData cdcDeviceData )
    {
        foreach( var deviceId in cdcDeviceData.GetChannels() )
        {
            _controlCDC.DoorEnable( (short)deviceId );
        }
    }

    private void EnableDoorExtended( CDCDeviceData cdcDeviceData )
    {
        foreach( var deviceId in cdcDeviceData.GetChannels() )
        {
            _controlCDC.DoorEnableExtended( (short)deviceId, (short)cdcDeviceData.GetNumber() );
        }
    }

    /// <summary>
    /// TimeOpen passes the request's status byte as its second argument; the Extended form adds the
    /// number after it.
    /// </summary>
    private void TimeOpenDoor( CDCDeviceData cdcDeviceData )
    {
        foreach( var deviceId in cdcDeviceData.GetChannels() )
        {
            _controlCDC.TimeOpen( (short)deviceId, cdcDeviceData.GetStatus() );
        }
    }

    private void TimeOpenDoorExtended( CDCDeviceData cdcDeviceData )
    {
        foreach( var deviceId in cdcDeviceData.GetChannels() )
        {
            _controlCDC.TimeOpenExtended( (short)deviceId, cdcDeviceData.GetStatus(), (short)cdcDeviceData.GetNumber() );
        }
    }

    /// <summary>
    /// RAS and DGP helpers have no plain form: they always pass the request number along with the
    /// channel, whatever GetEnabled returns.
    /// </summary>
    private void IsolateRasDevice( CDCDeviceData cdcDeviceData )
    {
        foreach( var deviceId in cdcDeviceData.GetChannels() )
        {
            _controlCDC.IsolateRas( (short)deviceId, (short)cdcDeviceData.GetNumber() );
        }
    }

    private void UnisolateRasDevice( CDCDeviceData cdcDeviceData )
    {
        foreach( var deviceId in cdcDeviceData.GetChannels() )
        {
            _controlCDC.UnisolateRas( (short)deviceId, (short)cdcDeviceData.GetNumber() );
        }
    }

    private void ResetSckeyRasDevice( CDCDeviceData cdcDeviceData )
    {
        foreach( var deviceId in cdcDeviceData.GetChannels() )
        {
            _controlCDC.ResetScKeyRas( (short)deviceId, (short)cdcDeviceData.GetNumber() );
        }
    }

    private void IsolateDgpDevice( CDCDeviceData cdcDeviceData )
    {
        foreach( var deviceId in cdcDeviceData.GetChannels() )
        {
            _controlCDC.IsolateSubDGP( (short)deviceId, (short)cdcDeviceData.GetNumber() );
        }
    }

    private void ResetSckeyDgpDevice( CDCDeviceData cdcDeviceData )
    {
        foreach( var deviceId in cdcDeviceData.GetChannels() )
        {
            _controlCDC.ResetScKeyDGP( (short)deviceId, (short)cdcDeviceData.GetNumber() );
        }
    }

    private void UnisolateDgpDevice( CDCDeviceData cdcDeviceData )
    {
        foreach( var deviceId in cdcDeviceData.GetChannels() )
        {
            _controlCDC.UnisolateSubDGP( (short)deviceId, (short)cdcDeviceData.GetNumber() );
        }
    }

    private void DisableLift( CDCDeviceData cdcDeviceData )
    {
        foreach( var deviceId in cdcDeviceData.GetChannels() )
        {
            _controlCDC.LiftDisable( (short)deviceId );
        }
    }

    private void DisableLiftExtended( CDCDeviceData cdcDeviceData )
    {
        foreach( var deviceId in cdcDeviceData.GetChannels() )
        {
            _controlCDC.LiftDisableExtended( (short)deviceId, (short)cdcDeviceData.GetNumber() );
        }
    }

    private void EnableLift( CDCDeviceData cdcDeviceData )
    {
        foreach( var deviceId in cdcDeviceData.GetChannels() )
        {
            _controlCDC.LiftEnable( (short)deviceId );
        }
    }

    /// <summary>
    /// Floor calls take their arguments in a different order: request number first, then the
    /// channel cast to a byte, then the status byte.
    /// </summary>
    private void FloorAccess( CDCDeviceData cdcDeviceData )
    {
        foreach( var deviceId in cdcDeviceData.GetChannels() )
        {
            _controlCDC.FloorAccess( (short)cdcDeviceData.GetNumber(), (byte)deviceId, cdcDeviceData.GetStatus() );
        }
    }

    private void FloorAccessExtended( CDCDeviceData cdcDeviceData )
    {
        foreach( var deviceId in cdcDeviceData.GetChannels() )
        {
            _controlCDC.FloorAccessExtended( (short)cdcDeviceData.GetNumber(), (byte)deviceId, cdcDeviceData.GetStatus() );
        }
    }

    private void FloorSecure( CDCDeviceData cdcDeviceData )
    {
        foreach( var deviceId in cdcDeviceData.GetChannels() )
        {
            _controlCDC.FloorSecure( (short)cdcDeviceData.GetNumber(), (byte)deviceId, cdcDeviceData.GetStatus() );
        }
    }

    private void FloorSecureExtended( CDCDeviceData cdcDeviceData )
    {
        foreach( var deviceId in cdcDeviceData.GetChannels() )
        {
            _controlCDC.FloorSecureExtended( (short)cdcDeviceData.GetNumber(), (byte)deviceId, cdcDeviceData.GetStatus() );
        }
    }

    private void EnableLiftExtended( CDCDeviceData cdcDeviceData )
    {
        foreach( var deviceId in cdcDeviceData.GetChannels() )
        {
            _controlCDC.LiftEnableExtended( (short)deviceId, (short)cdcDeviceData.GetNumber() );
        }
    }

    /// <summary>
    /// Routes a request by category; any category other than States, Version and DeviceAction does
    /// nothing here.
    /// </summary>
    private void Update( StatusCategory action, CDCDeviceData cdcDeviceData )
    {
        switch( action )
        {
            case StatusCategory.States:
                RequestAllStates( cdcDeviceData );
                break;
            case StatusCategory.Version:
                RequestVersion( cdcDeviceData );
                break;
            case StatusCategory.DeviceAction:
                // For device actions, the device kind decides which command enum GetIndex is read
                // as.
                switch( cdcDeviceData.GetDevice() )
                {
                    case ZENBEZADevices.CDCDoor:
                        switch( (CDCDoorCommand)cdcDeviceData.GetIndex() )
                        {
                            // Each guarded case must stay above its unguarded twin. C# takes the
                            // first matching case, so an enabled request goes to the Extended
                            // helper and any other request falls through to the plain one.
                            case CDCDoorCommand.Open when cdcDeviceData.GetEnabled():
                                StartCdcForDeviceExtended( cdcDeviceData );
                                break;
                            case CDCDoorCommand.Open:
                                StartCdcForDevice( cdcDeviceData );
                                break;
                            case CDCDoorCommand.Lock when cdcDeviceData.GetEnabled():
                                LockDeviceExtended( cdcDeviceData );
                                break;
                            case CDCDoorCommand.Lock:
                                LockDevice( cdcDeviceData );
                                break;
                            case CDCDoorCommand.Unlock when cdcDeviceData.GetEnabled():
                                UnlockDeviceExtended( cdcDeviceData );
                                break;
                            case CDCDoorCommand.Unlock:
                                UnlockDevice( cdcDeviceData );
                                break;
                            case CDCDoorCommand.Enable when cdcDeviceData.GetEnabled():
                                EnableDoorExtended( cdcDeviceData );
                                break;
                            case CDCDoorCommand.Enable:
                                EnableDoor( cdcDeviceData );
                                break;
                            case CDCDoorCommand.Disable when cdcDeviceData.GetEnabled():
                                DisableDoorExtended( cdcDeviceData );
                                break;
                            case CDCDoorCommand.Disable:
                                DisableDoor( cdcDeviceData );
                                break;
                            case CDCDoorCommand.TimeOpen when cdcDeviceData.GetEnabled():
                                TimeOpenDoorExtended( cdcDeviceData );
                                break;
                            case CDCDoorCommand.TimeOpen:
                                TimeOpenDoor( cdcDeviceData );
                                break;
                        }

                        break;
                    // An index outside the listed commands does nothing for RAS, DGP, lift or
                    // floor, just as for doors.
                    case ZENBEZADevices.CDCRAS:
                        switch( (CDCRASCommand)cdcDeviceData.GetIndex() )
                        {
                            case CDCRASCommand.Isolate:
                                IsolateRasDevice( cdcDeviceData );
                                break;
                            case CDCRASCommand.Unisolate:
                                UnisolateRasDevice( cdcDeviceData );
                                break;
                            case CDCRASCommand.ResetScKey:
                                ResetSckeyRasDevice( cdcDeviceData );
                                break;
                        }

                        break;
                    case ZENBEZADevices.CDCDGP:
                        switch( (CDCDGPCommand)cdcDeviceData.GetIndex() )
                        {
                            case CDCDGPCommand.Isolate:
                                IsolateDgpDevice( cdcDeviceData );
                                break;
                            case CDCDGPCommand.Unisolate:
                                UnisolateDgpDevice( cdcDeviceData );
                                break;
                            case CDCDGPCommand.ResetScKey:
                                ResetSckeyDgpDevice( cdcDeviceData );
                                break;
                        }


                        break;
                    case ZENBEZADevices.CDCLift:
                        switch( (CDCLiftCommand)cdcDeviceData.GetIndex() )
                        {
                            case CDCLiftCommand.Disable when cdcDeviceData.GetEnabled():
                                DisableLiftExtended( cdcDeviceData );
                                break;
                            case CDCLiftCommand.Disable:
                                DisableLift( cdcDeviceData );
                                break;
                            case CDCLiftCommand.Enable when cdcDeviceData.GetEnabled():
                                EnableLiftExtended( cdcDeviceData );
                                break;
                            case CDCLiftCommand.Enable:
                                EnableLift( cdcDeviceData );
                                break;
                        }

                        break;
                    case ZENBEZADevices.CDCFloor:
                        switch( (CDCFloorCommand)cdcDeviceData.GetIndex() )
                        {
                            case CDCFloorCommand.Access when cdcDeviceData.GetEnabled():
                                FloorAccessExtended( cdcDeviceData );
                                break;
                            case CDCFloorCommand.Access:
                                FloorAccess( cdcDeviceData );
                                break;
                            case CDCFloorCommand.Secure when cdcDeviceData.GetEnabled():
                                FloorSecureExtended( cdcDeviceData );
                                break;
                            case CDCFloorCommand.Secure:
                                FloorSecure( cdcDeviceData );
                                break;
                        }

                        break;
                }

                break;
        }
    }
}
