// The state-machine half of ControlViewPanelBase, which no part holds: written from ControlViewPanelBase.cs
// (HandleStateMachineChange, StopStateMachine) and from its one derived class, WalkTestController (EditDeviceType,
// the control it calls as _panelConnection, PerformOperation, ReturnToConfiguator, ResetState). The derived
// controller names its base ControllerBase<,> (035's ControlBase<,> is another version).
using System;
using UdPluginApi.Data;
using UdPluginApi.Events;
using Classic.Utilities;
using Classic.Utilities.Common;

abstract partial class ControlViewPanelBase<T0, T1>
{
    /// <summary>
    /// The type of device the task edits; none for the walk test.
    /// </summary>
    protected internal ATSDevices EditDeviceType { get; set; }

    /// <summary>
    /// The panel control the task runs on; ObjectDisposedException once it is released.
    /// </summary>
    protected T0 _panelConnection
    {
        get { return GetControl(); }
    }

    /// <summary>
    /// Runs one of the view's actions.
    /// </summary>
    protected internal abstract void PerformOperation(WalkTestAction operation, params object[] parameters);

    /// <summary>
    /// Loading: opens the panel control on the task's devices. A failure to open it is kept as the state
    /// machine's exception (HandleLoad returns it).
    /// </summary>
    void HandleStateMachineChange(object _)
    {
        try
        {
            _panel = ControlFunc();
        }
        catch (Exception ex)
        {
            stateMachineException = ex;
        }
    }

    /// <summary>
    /// Releases the panel control, if one is held.
    /// </summary>
    void StopStateMachine()
    {
        T0 panel = _panel;
        _panel = default(T0);
        (panel as IDisposable)?.Dispose();
    }

    /// <summary>
    /// Ends the task: the panel control is released and a kept failure forgotten.
    /// </summary>
    protected void ResetState()
    {
        StopStateMachine();
        stateMachineException = null;
    }

    /// <summary>
    /// Reports a status to the view (ControlViewAction.ReportStatus); the first value tells its kind.
    /// </summary>
    protected void ReturnToConfiguator(object[] values)
    {
        ControlViewChanged?.Invoke(this, new EventUdDeviceControlViewChangedParameters(deviceId, (int)Device, (int)(object)GetView(), ControlViewAction.ReportStatus, 0, values));
    }
}
