/*
 * Maps each CDC lift command to a status text, a descriptor and an action for each area, so the
 * operation base can run Disable or Enable against the controller for every area number it is
 * given. BindActions stores the chosen callback in itemAction. Each callback fetches the
 * controller again and passes the area number through unchanged.
 */
using System;
using BraleNix.CommandControl;
using BraleNix.Utilities;
using BraleNix.Config;
using UdPluginApi.Events;
using UdPluginApi.Utilities;

internal sealed class CdcLiftControl : ControlOperationBase<IControlCDCLift, CDCLiftCommand>
{
    private readonly object[] _parameters;

    /// <summary>
    /// Hands ControlFlags.Area and ControlState.CDCLift to the base. The extra parameters array is
    /// only kept in _parameters.
    /// </summary>
    internal CdcLiftControl(IUdFailureLog failureLog, IActiveSystemControl activeSystem, int theCommandIndex,
        CDCLiftCommand isCommand, int[] isUpRelatedSystems, EventHandler<EventUdDeviceControlProgressChangedParameters> deviceControlProgressDelegate, EventHandler<EventUdDeviceLog> deviceLogDelegate, object[] parameters)
        : base(failureLog, activeSystem, theCommandIndex, isCommand, isUpRelatedSystems, deviceControlProgressDelegate, deviceLogDelegate, ControlFlags.Area, ControlState.CDCLift)
    {
        _parameters = parameters;
    }

    protected internal override string GetStatusText(CDCLiftCommand command)
    {
        switch (command)
        {
            case CDCLiftCommand.Disable: //disable
                return ConfigValues.CdcLiftDisabled();
            case CDCLiftCommand.Enable: //enable
                return ConfigValues.CdcLiftEnabled();
        }
        // Any command other than Disable or Enable gets null status text.
        return null;
    }

    protected internal override string[] GetDescriptors(CDCLiftCommand command)
    {
        switch (command)
        {
            case CDCLiftCommand.Disable: //disable
            case CDCLiftCommand.Enable: //enable
                // Both commands share the same single descriptor string.
                return new string[] { ResourceStrings.Get(366772367) };
        }
        return null;
    }

    /// <summary>
    /// For any other command value, itemAction is left as it was, because no case assigns it.
    /// </summary>
    protected internal override void BindActions(CDCLiftCommand command)
    {
        switch (command)
        {
            case CDCLiftCommand.Disable: //disable
                itemAction = new Action<short>(CallbackDisable);
                break;

            case CDCLiftCommand.Enable: //enable
                itemAction = new Action<short>(CallbackEnable);
                break;
        }
    }

    private void CallbackDisable(short areaNo)
    {
        GetController().Disable(areaNo);
    }

    private void CallbackEnable(short areaNo)
    {
        GetController().Enable(areaNo);
    }
}
