/*
 * Maps a PC connection command to a status text and an action for each item, so the operation base
 * can start or stop a remote PC connection through the controller with the number it passes in.
 */
using System;
using BraleNix.Utilities;
using BraleNix.Config;
using UdPluginApi.Events;
using UdPluginApi.Utilities;

internal sealed class RemotePCConnectionControl : ControlOperationBase<IControlRemotePCConnection, PcConnectionCommand>
{
    /// <summary>
    /// Runs with ControlFlags.System and ControlState.RemotePCConnection, and with no extra
    /// parameters.
    /// </summary>
    internal RemotePCConnectionControl(IUdFailureLog failureLog, IActiveSystemControl activeSystem, int theCommandIndex,
        PcConnectionCommand isCommand, int[] isUpRelatedSystems, EventHandler<EventUdDeviceControlProgressChangedParameters> deviceControlProgressDelegate, EventHandler<EventUdDeviceLog> deviceLogDelegate)
        : base(failureLog, activeSystem, theCommandIndex, isCommand, isUpRelatedSystems, deviceControlProgressDelegate, deviceLogDelegate, ControlFlags.System, ControlState.RemotePCConnection)
    {
    }

    protected internal override string GetStatusText(PcConnectionCommand command)
    {
        switch (command)
        {
            case PcConnectionCommand.Connect:
                return ConfigValues.PcConnectText();
            case PcConnectionCommand.Disconnect:
                return ConfigValues.PcDisconnectText();
            // Any other command gets null text here and also leaves itemAction unbound in
            // BindActions.
            default:
                return null;
        }
    }

    protected internal override string[] GetDescriptors(PcConnectionCommand command)
    {
        // Neither command has descriptors.
        return null;
    }

    protected internal override void BindActions(PcConnectionCommand command)
    {
        switch (command)
        {
            case PcConnectionCommand.Connect:
                itemAction = new Action<short>(StartPCConnect);
                break;

            case PcConnectionCommand.Disconnect:
                itemAction = new Action<short>(StopPCConnect);
                break;
        }
    }

    /// <summary>
    /// The area number is passed unchanged to StartPCConnection.
    /// </summary>
    private void StartPCConnect(short areaNo)
    {
        GetController().StartPCConnection(areaNo);
    }

    private void StopPCConnect(short areaNo)
    {
        GetController().StopPCConnection(areaNo);
    }
}
