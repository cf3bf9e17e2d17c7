// Joined from BraleNix's ControlViewBase (003), EvteTix's ControlCommandBase (011) in another form: the
// four-parameter layer of the control framework, whose controls report their states and values to the
// control view. Its members take the names ZENBEZA's controls call them by; each view change is one
// ControlHost2 routes (ZENBEZA's names of the view actions). Each log line names its view action as
// the text's argument, so a change with no or an empty argument list is logged too.
using System;
using ZENBEZA.CommandControl;
using ZENBEZA.Utilities;
using UdPluginApi.Data;
using UdPluginApi.Events;
using UdPluginApi.Utilities;

/// <summary>
/// Controls indicators options
/// </summary>
internal abstract class GenericControlBase<T0, T1, T2, T3> : ControlBase<T0, T1> where T0 : IControlGeneric where T1 : struct where T2 : struct where T3 : struct
{
    /// <summary>
    /// Set of enabled identifiers
    /// </summary>
    protected int[] viewIds;

    /// <summary>
    /// Executes a service action
    /// </summary>
    /// <param name="action">Service action</param>
    /// <param name="arguments">Action arguments</param>
    protected internal abstract void HandleServiceAction(ServiceActions action, params object[] arguments);

    /// <summary>
    /// Default constructor
    /// </summary>
    /// <param name="log">Failure log instance</param>
    /// <param name="system">Test system instance</param>
    /// <param name="deviceId">Device identifier</param>
    /// <param name="actionType">Control action type</param>
    /// <param name="enabledDevices">Array of supported actions</param>
    /// <param name="viewChanged">Event handler for view changes</param>
    /// <param name="logHandler">Event handler for log messages</param>
    /// <param name="progress">Event handler for progress changes</param>
    /// <param name="mode">Control mode</param>
    internal GenericControlBase(IUdFailureLog log, IActiveSystemControl system, int deviceId, T1 actionType, int[] enabledDevices, EventHandler<EventUdDeviceControlViewChangedParameters> viewChanged, EventHandler<EventUdDeviceLog> logHandler, EventHandler<EventUdDeviceControlProgressChangedParameters> progress, ControlMode mode) : base(log, system, deviceId, actionType, enabledDevices, progress, logHandler, viewChanged, mode)
    {
        // The array is cloned so that later changes by the caller do not alter the enabled ids.
        viewIds = (int[])enabledDevices.Clone();
    }

    /// <summary>
    /// Returns services name by its id.
    /// </summary>
    /// <param name="id">Service id</param>
    /// <returns></returns>
    protected internal override string GetDescription(T1 id) => string.Empty;

    /// <summary>
    /// Returns services list by its id.
    /// </summary>
    /// <param name="id">Service id</param>
    /// <returns></returns>
    protected internal override string[] GetArguments(T1 id) => new string[0];

    /// <summary>
    /// Compiles service id with delegate
    /// </summary>
    /// <param name="id">Service identifier</param>
    protected internal override void BindActions(T1 id)
    {
    }

    /// <summary>
    /// New state handler
    /// </summary>
    /// <param name="state">New state</param>
    protected internal override void OnControlState(ControlState state)
    {
    }

    /// <summary>
    /// Left state handler
    /// </summary>
    /// <param name="state">Left state</param>
    protected internal override void OnControlStateFailed(ControlState state)
    {
    }

    /// <summary>
    /// Raises event to inform that control view has changed
    /// </summary>
    /// <param name="status">Command status</param>
    /// <param name="data">Response data buffer</param>
    protected void SendViewChangedWithBytes(short status, byte[] data)
    {
        if (ViewChangedHandler != null)
        {
            // Logs
            LogInfoFormat("Post DeviceControlView changed event of {0} type and value 11.", new object[] { ControlViewAction.DataManipulationResult });
            // The status is sent twice, as the value and again after the null argument list,
            // alongside the data buffer.
            ViewChangedHandler.Invoke(this, new EventUdDeviceControlViewChangedParameters(DeviceId, (int)Device, (int)(object)GetParameter(), ControlViewAction.DataManipulationResult, status, null, status, data));
        }
    }

    /// <summary>
    /// Raises event to inform that control view has changed
    /// </summary>
    /// <param name="line">Indicators line number</param>
    /// <param name="arguments">Event data</param>
    protected void SendViewUpdate(short line, params object[] arguments)
    {
        if (ViewChangedHandler != null)
        {
            // Logs
            LogInfoFormat("Post DeviceControlView changed event of {0} type and value 10.", new object[] { ControlViewAction.SetOperationStepAsStringIntByteArray });
            // The line number is passed both as the value and as a trailing argument.
            ViewChangedHandler.Invoke(this, new EventUdDeviceControlViewChangedParameters(DeviceId, (int)Device, (int)(object)GetParameter(), ControlViewAction.SetOperationStepAsStringIntByteArray, line, arguments, line));
        }
    }

    /// <summary>
    /// Raises event to inform that control view has changed
    /// </summary>
    /// <param name="arguments">Event raw data</param>
    protected void SendViewUpdate(params object[] arguments)
    {
        // Logs
        LogInfoFormat("Post DeviceControlView changed event of {0} type and value 7.", new object[] { ControlViewAction.SetOperationStepAsIntArray });
        // Unlike the other raise methods, refresh writes to the log even when there is no
        // subscriber, and writes a second time when there is one.
        if (ViewChangedHandler != null)
        {
            // Logs
            LogInfoFormat("Post DeviceControlView changed event of {0} type and value 7.", new object[] { ControlViewAction.SetOperationStepAsIntArray });
            ViewChangedHandler.Invoke(this, new EventUdDeviceControlViewChangedParameters(DeviceId, (int)Device, (int)(object)GetParameter(), ControlViewAction.SetOperationStepAsIntArray, 0, arguments));
        }
    }

    /// <summary>
    /// Raises event to inform that control view has changed
    /// </summary>
    /// <param name="id">Selected indicator identifier</param>
    protected void SendViewAction(T2 id)
    {
        // Logs
        LogInfoFormat("Post DeviceControlView changed event of {0} type and value 6.", new object[] { ControlViewAction.SetOperationStepAsInteger });
        if (ViewChangedHandler != null)
            ViewChangedHandler.Invoke(this, new EventUdDeviceControlViewChangedParameters(DeviceId, (int)Device, (int)(object)GetParameter(), ControlViewAction.SetOperationStepAsInteger, 0, new object[] { Convert.ToInt32(id) }));
    }

    /// <summary>
    /// Raises event to inform that control view has changed
    /// </summary>
    /// <param name="id">Current indicator identifier</param>
    protected void SendViewCode(T3 id)
    {
        // Logs
        LogInfoFormat("Post DeviceControlView changed event of {0} type and value 0.", new object[] { ControlViewAction.SetOperationStep });
        if (ViewChangedHandler != null)
            ViewChangedHandler.Invoke(this, new EventUdDeviceControlViewChangedParameters(DeviceId, (int)Device, (int)(object)GetParameter(), ControlViewAction.SetOperationStep, Convert.ToInt32(id)));
    }

    /// <summary>
    /// Raises event to inform that control view has changed
    /// </summary>
    /// <param name="line">Indicators line number</param>
    protected void SendViewShort(short line)
    {
        // Logs
        LogInfoFormat("Post DeviceControlView changed event of {0} type and value 9.", new object[] { ControlViewAction.SetOperationStepAsByte });
        if (ViewChangedHandler != null)
            ViewChangedHandler.Invoke(this, new EventUdDeviceControlViewChangedParameters(DeviceId, (int)Device, (int)(object)GetParameter(), ControlViewAction.SetOperationStepAsByte, 0, new object[] { line }));
    }

    /// <summary>
    /// Writes log message if there is a handler available.
    /// </summary>
    /// <param name="text">Message text.</param>
    protected void LogMessage(string text) => LogWarningFormat("{0}", new object[] { text });
}
