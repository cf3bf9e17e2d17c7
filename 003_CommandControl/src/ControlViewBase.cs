using System;
using BraleNix.CommandControl;
using BraleNix.Utilities;
using UdPluginApi.Data;
using UdPluginApi.Events;
using UdPluginApi.Utilities;

/// <summary>
/// Controls indicators options
/// </summary>
internal abstract class ControlViewBase<T0, T1, T2, T3> : DeviceControlBase<T0, T1> where T0 : IControlGeneric where T1 : struct where T2 : struct where T3 : struct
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
    protected internal abstract override void ExecuteServiceAction(ServiceActions action, object[] arguments);

    /// <summary>
    /// Default constructor
    /// </summary>
    /// <param name="log">Failure log instance</param>
    /// <param name="system">Test system instance</param>
    /// <param name="maximumRetryCount">Maximum number of retry attempts</param>
    /// <param name="actionType">Control action type</param>
    /// <param name="enabledDevices">Array of supported actions</param>
    /// <param name="viewChanged">Event handler for view changes</param>
    /// <param name="logHandler">Event handler for log messages</param>
    /// <param name="progress">Event handler for progress changes</param>
    /// <param name="flags">Control flags</param>
    internal ControlViewBase(IUdFailureLog log, IActiveSystemControl system, int maximumRetryCount, T1 actionType, int[] enabledDevices, EventHandler<EventUdDeviceControlViewChangedParameters> viewChanged, EventHandler<EventUdDeviceLog> logHandler, EventHandler<EventUdDeviceControlProgressChangedParameters> progress, ControlFlags flags) : base(log, system, maximumRetryCount, actionType, enabledDevices, progress, logHandler, viewChanged, flags)
    {
        // The array is cloned so that later changes by the caller do not alter the enabled ids.
        viewIds = (int[])enabledDevices.Clone();
    }

    /// <summary>
    /// Returns services name by its id.
    /// </summary>
    /// <param name="id">Service id</param>
    /// <returns></returns>
    protected internal override string? GetStatusText(T1 id) => string.Empty;

    /// <summary>
    /// Returns services list by its id.
    /// </summary>
    /// <param name="id">Service id</param>
    /// <returns></returns>
    protected internal override string[] GetDescriptors(T1 id) => [];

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
    protected internal override void OnControlStateEnter(ControlState state)
    {
    }

    /// <summary>
    /// Left state handler
    /// </summary>
    /// <param name="state">Left state</param>
    protected internal override void OnControlStateExit(ControlState state)
    {
    }

    /// <summary>
    /// Raises event to inform that control view has changed
    /// </summary>
    /// <param name="status">Command status</param>
    /// <param name="data">Response data buffer</param>
    protected void RaiseDataChanged(short status, byte[] data)
    {
        if (ViewChanged != null)
        {
            // Logs
            WriteLog("Post DeviceControlView changed event of {0} type and value 11.");
            // The status is sent twice, as the value and again after the null argument list,
            // alongside the data buffer.
            ViewChanged.Invoke(this, new EventUdDeviceControlViewChangedParameters(DeviceIdentifier, (int)DeviceType, (int)(object)GetActionType(), ControlViewAction.Line_Response_Data, status, null, status, data));
        }
    }

    /// <summary>
    /// Raises event to inform that control view has changed
    /// </summary>
    /// <param name="line">Indicators line number</param>
    /// <param name="arguments">Event data</param>
    protected void RaiseActionChanged(short line, object[] arguments)
    {
        if (ViewChanged != null)
        {
            // Logs
            WriteLog("Post DeviceControlView changed event of {0} type and value 10.", arguments);
            // The line number is passed both as the value and as a trailing argument.
            ViewChanged.Invoke(this, new EventUdDeviceControlViewChangedParameters(DeviceIdentifier, (int)DeviceType, (int)(object)GetActionType(), ControlViewAction.Line_IndicatorsData, line, arguments, line));
        }
    }

    /// <summary>
    /// Raises event to inform that control view has changed
    /// </summary>
    /// <param name="arguments">Event raw data</param>
    protected void RaiseRefresh(object[] arguments)
    {
        // Logs
        WriteLog("Post DeviceControlView changed event of {0} type and value 7.", arguments);
        // Unlike the other raise methods, refresh writes to the log even when there is no
        // subscriber, and writes a second time when there is one.
        if (ViewChanged != null)
        {
            // Logs
            WriteLog("Post DeviceControlView changed event of {0} type and value 7.", arguments);
            ViewChanged.Invoke(this, new EventUdDeviceControlViewChangedParameters(DeviceIdentifier, (int)DeviceType, (int)(object)GetActionType(), ControlViewAction.IndicatorsData, 0, arguments));
        }
    }

    /// <summary>
    /// Raises event to inform that control view has changed
    /// </summary>
    /// <param name="id">Selected indicator identifier</param>
    protected void RaiseCountChanged(T2 id)
    {
        // Logs
        WriteLog("Post DeviceControlView changed event of {0} type and value 6.", id);
        if (ViewChanged != null)
            ViewChanged.Invoke(this, new EventUdDeviceControlViewChangedParameters(DeviceIdentifier, (int)DeviceType, (int)(object)GetActionType(), ControlViewAction.SelectedIndicators, 0, new object[] { Convert.ToInt32(id) }));
    }

    /// <summary>
    /// Raises event to inform that control view has changed
    /// </summary>
    /// <param name="id">Current indicator identifier</param>
    protected void RaiseStateChanged(T3 id)
    {
        // Logs
        WriteLog("Post DeviceControlView changed event of {0} type and value 0.", id);
        if (ViewChanged != null)
            ViewChanged.Invoke(this, new EventUdDeviceControlViewChangedParameters(DeviceIdentifier, (int)DeviceType, (int)(object)GetActionType(), ControlViewAction.CurrentIndicator, Convert.ToInt32(id)));
    }

    /// <summary>
    /// Raises event to inform that control view has changed
    /// </summary>
    /// <param name="line">Indicators line number</param>
    protected void RaiseSelectionChanged(short line)
    {
        // Logs
        WriteLog("Post DeviceControlView changed event of {0} type and value 9.", line);
        if (ViewChanged != null)
            ViewChanged.Invoke(this, new EventUdDeviceControlViewChangedParameters(DeviceIdentifier, (int)DeviceType, (int)(object)GetActionType(), ControlViewAction.Line_Number, 0, new object[] { line }));
    }

    /// <summary>
    /// Writes log message if there is a handler available.
    /// </summary>
    /// <param name="text">Message text.</param>
    protected void RaiseMessage(string text) => WriteMessage(text);
}
