/*
 * Runs a CDC floor Access or Secure command on each floor id through the per-id loop of
 * ControlOperationBase. BindActions sets itemAction to call the matching handle method with
 * arguments[0] and the floor id. Status text and descriptors are provided for these two commands
 * only, and null is returned for any other.
 */
using System;

using UdPluginApi.Utilities;

using BraleNix.CommandControl;
using BraleNix.Utilities;
using BraleNix.Config;

internal sealed class CdcFloorControl : ControlOperationBase<IControlCDCFloor, CDCFloorCommand>
{
    private readonly object[] arguments;

    private int[] indexes;

    internal CdcFloorControl(IUdFailureLog failureLog, IActiveSystemControl activeSystem, int deviceIdentifier, CDCFloorCommand command, int[] inputIndexes, EventHandler<UdPluginApi.Events.EventUdDeviceControlProgressChangedParameters> progressChanged, EventHandler<UdPluginApi.Events.EventUdDeviceLog> deviceLog, object[] arguments)
        : base(failureLog, activeSystem, deviceIdentifier, command, inputIndexes, progressChanged, deviceLog, /* generic */ ControlFlags.ControlCDCFloor, ControlState.Executing)
    {
        // BindActions runs in the base constructor before this assignment, which works because the
        // bound delegates read arguments only when they are invoked.
        this.arguments = arguments;
    }
    #region -- Command handling --

    protected internal override string GetStatusText(CDCFloorCommand command)
    {
        switch (command)
        {
            case CDCFloorCommand.Access:
                return ConfigValues.GetCdcAccessText();
            case CDCFloorCommand.Secure:
                return ConfigValues.GetCdcSecureText();
        }
        return null;
    }

    protected internal override string[] GetDescriptors(CDCFloorCommand command)
    {
        switch (command)
        {
            case CDCFloorCommand.Access:
            case CDCFloorCommand.Secure:
                return new string[] { ResourceStrings.GetString(366772367) };
        }
        return null;
    }
    
    protected internal override void BindActions(CDCFloorCommand command)
    {
        switch (command)
        {
            case CDCFloorCommand.Access:
                // arguments[0] must be a boxed short, or the unboxing cast throws when the action
                // runs; any exception ends the per-id loop in the base class.
                itemAction = delegate(short floor) { GetHandle().Access((short)arguments[0], floor); };
                break;

            case CDCFloorCommand.Secure:
                itemAction = delegate(short floor) { GetHandle().Secure((short)arguments[0], floor); };
                break;
        }
    }
    #endregion
}
