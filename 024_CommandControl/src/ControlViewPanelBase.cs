/*
 * Base class for a panel task that opens a control session of type T0 on a set of device ids and
 * reports through two event handlers supplied by the caller. The public constructor stores the
 * device id, the view value and the handlers, and wraps BeginControl in ControlFunc so that it
 * runs later. HandleLoad raises a LoadDevice view-changed event and then steps the state machine;
 * it returns the stored stateMachineException instead of throwing it. HandleUnload stops the state
 * machine. GetControl throws ObjectDisposedException whenever _panel is null, and HandleLoad
 * swallows that exception.
 */
using System;
using System.Threading;
using UdPluginApi;
using UdPluginApi.Data;
using UdPluginApi.Events;
using Classic.Utilities;

abstract partial class ControlViewPanelBase<T0, T1> : IPanelTask where T0 : IPanelControl where T1 : struct
{
    internal ATSDevices Device;

    internal int deviceId;
    T1 PanelView;
    T0 _panel;
    protected int[] channels;
    protected EventHandler<EventUdDeviceLog> DeviceLog;

    protected EventHandler<EventUdDeviceControlViewChangedParameters> ControlViewChanged;
    readonly Func<T0> ControlFunc;
    readonly IPanelConnection PanelConnection;
    int state;
    Exception stateMachineException;
    Timer stateMachineTimer;

    protected internal ControlViewPanelBase(IPanelConnection panelConnection, int deviceId, T1 panelView, int[] devIds, EventHandler<EventUdDeviceLog> deviceLog,
        EventHandler<EventUdDeviceControlViewChangedParameters> controlViewChanged) : this(panelConnection)
    {
        this.deviceId = deviceId;
        PanelView = panelView;
        DeviceLog = deviceLog;
        ControlViewChanged = controlViewChanged;
        // The lambda captures devIds, so BeginControl runs only when ControlFunc is invoked, not
        // when the object is constructed.
        ControlFunc = () => PanelConnection.BeginControl<T0>(devIds);
    }

    ControlViewPanelBase(IPanelConnection panelConnection)
    {
        PanelConnection = panelConnection;
    }

    protected internal T1 GetView()
    {
        return PanelView;
    }

    protected internal T0 GetControl()
    {
        T0 panel = _panel;
        if (panel == null)
            throw new ObjectDisposedException(null);
        return panel;
    }
    
    internal void LogFormatted(string message, object[] args)
    {
        DeviceLog?.Invoke(this, new EventUdDeviceLog(deviceId, UdLogSeverity.Debug, 0, string.Format(message, args)));
    }

    internal void RaiseControlViewChanged(ControlViewAction reason)
    {
        LogFormatted("OnViewChanging: {0}", new object[] { reason });
        // The struct T1 is boxed first because a generic struct cannot be cast to int directly;
        // the unboxing cast succeeds only when T1 is int or an enum based on int.
        ControlViewChanged?.Invoke(this, new EventUdDeviceControlViewChangedParameters(deviceId, (int)Device, (int)(object)GetView(), reason));
    }

    Exception IPanelTask.HandleLoad()
    {
        TransitionStateMachine(ControlState.Idle, ControlState.Loading);

        try
        {
            RaiseControlViewChanged(ControlViewAction.LoadDevice);
            HandleStateMachineChange(null);
        }
        catch (ObjectDisposedException)
        {
        }
        catch (Exception ex)
        {
            HandleError(ex, 0);
            // Logs the failure at Error severity and then rethrows it, whereas a disposal
            // exception above is swallowed and only the stored exception is returned.
            throw;
        }
        return stateMachineException;
    }

    void HandleError(Exception ex, int errorId)
    {
        DeviceLog?.Invoke(this, new EventUdDeviceLog(deviceId, UdLogSeverity.Error, errorId, ex.Message));
    }
    
    void IPanelTask.HandleUnload()
    {
        HandleStateMachineRelease(null);
    }

    void HandleStateMachineRelease(object _)
    {
        StopStateMachine();
    }
    
    bool TransitionStateMachine(ControlState from, ControlState to)
    {
        return true;
    }
}
