using System;
using BraleNix.Utilities;
using BraleNix.Config;
using UdPluginApi.Events;
using UdPluginApi.Utilities;

/// <summary>
/// Controls all indicators functionality
/// </summary>
internal sealed class DeviceControlOperation : ControlOperationBase<IControlDevice, DeviceControlAction>
{
    /// <summary>
    /// Line identifier
    /// </summary>
    private readonly short _outputLine;
    /// <summary>
    /// Argument values
    /// </summary>
    private readonly object[] _arguments;

    /// <summary>
    /// Default constructor
    /// </summary>
    /// <param name="log">Failure log instance</param>
    /// <param name="testSystem">Test system instance</param>
    /// <param name="maximumRetryCount">Maximum number of retry attempts</param>
    /// <param name="actionType">Type of the control action</param>
    /// <param name="outputLine">Line identifier</param>
    /// <param name="enabledActions">Array of supported actions</param>
    /// <param name="progressChangedHandler">Progress changed event handler</param>
    /// <param name="logHandler">Device log event handler</param>
    /// <param name="arguments">Command operation arguments</param>
    internal DeviceControlOperation(IUdFailureLog log, IActiveSystemControl testSystem, int maximumRetryCount, DeviceControlAction actionType, short outputLine, int[] enabledActions, EventHandler<EventUdDeviceControlProgressChangedParameters> progressChangedHandler, EventHandler<EventUdDeviceLog> logHandler, object[] arguments) : base(log, testSystem, maximumRetryCount, actionType, enabledActions, progressChangedHandler, logHandler, ControlFlags.Indicators, ControlState.IndicatorsMask)
    {
        // The arguments array is kept by reference and is not copied.
        _outputLine = outputLine;
        _arguments = arguments;
    }

    /// <summary>
    /// Returns services name by its id.
    /// </summary>
    /// <param name="id">Service id</param>
    /// <returns>String - resource name</returns>
    protected internal override string GetStatusText(DeviceControlAction id) => id switch
    {
        DeviceControlAction.Isolate => ConfigValues.Isolate(),
        DeviceControlAction.UnIsolate => ConfigValues.UnIsolate(),
        DeviceControlAction.BatteryTest => ConfigValues.StartBatteryTest(),
        DeviceControlAction.BatteryTestCancel => ConfigValues.CancelBatteryTest(),
        DeviceControlAction.ForceActivate => ConfigValues.ForceActivate(),
        DeviceControlAction.ForceInactivate => ConfigValues.ForceInactivate(),
        DeviceControlAction.ForceCancel => ConfigValues.ForceCancel(),
        DeviceControlAction.DoorStatus => ConfigValues.DoorStatus(),
        DeviceControlAction.SCKeyReset => ConfigValues.ResetSCKey(),
        _ => null,
    };

    /// <summary>
    /// Returns services list by its id.
    /// </summary>
    /// <param name="id">Service id</param>
    /// <returns>Services list</returns>
    protected internal override string[] GetDescriptors(DeviceControlAction id) => ["Line"];

    /// <summary>
    /// Binds service id to its line action
    /// </summary>
    /// <param name="id">service identifier</param>
    protected internal override void BindActions(DeviceControlAction id)
    {
        // An action that is not listed leaves LineAction unchanged.
        switch (id)
        {
            case DeviceControlAction.Isolate:
                itemAction = Isolate;
                break;
            case DeviceControlAction.UnIsolate:
                itemAction = UnIsolate;
                break;
            case DeviceControlAction.BatteryTest:
                itemAction = StartBatteryTest;
                break;
            case DeviceControlAction.BatteryTestCancel:
                itemAction = CancelBatteryTest;
                break;
            case DeviceControlAction.ForceActivate:
                itemAction = ForceActivate;
                break;
            case DeviceControlAction.ForceInactivate:
                itemAction = ForceInactivate;
                break;
            case DeviceControlAction.ForceCancel:
                itemAction = ForceCancel;
                break;
            case DeviceControlAction.DoorStatus:
                itemAction = GetDoorCDCData;
                break;
            case DeviceControlAction.SCKeyReset:
                itemAction = ResetSCKey;
                break;
        }
    }

    /// <summary>
    /// Each line action sends the fixed output line together with the line chosen for the call.
    /// </summary>
    private void Isolate(short line) => GetDevice().Isolate(_outputLine, line);

    private void UnIsolate(short line) => GetDevice().UnIsolate(_outputLine, line);

    /// <summary>
    /// The battery test expects a boxed short in the first argument; a missing entry or another
    /// type throws here.
    /// </summary>
    private void StartBatteryTest(short line) => GetDevice().StartBatteryTest(_outputLine, line, (short)_arguments[0]);

    private void CancelBatteryTest(short line) => GetDevice().CancelBatteryTest(_outputLine, line);

    private void ForceActivate(short line) => GetDevice().ForceActivate(_outputLine, line);

    private void ForceInactivate(short line) => GetDevice().ForceInactivate(_outputLine, line);

    private void ForceCancel(short line) => GetDevice().ForceCancel(_outputLine, line);

    private void ResetSCKey(short line) => GetDevice().ResetSCKey(_outputLine, line);

    /// <summary>
    /// Door status uses only the chosen line, not the output line.
    /// </summary>
    private void GetDoorCDCData(short line) => GetDevice().GetDoorCDCData(line);
}
