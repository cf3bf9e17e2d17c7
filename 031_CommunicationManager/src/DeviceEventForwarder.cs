/*
 * Forwards device events arriving through the sink interface to a single panel connection
 * callback, unpacking each event's parameters into that callback's arguments. Handlers that return
 * bool give true once the callback returns. They give false after it throws, and they log the
 * failure only while the log's LogOn switch is set. The two integers from the constructor are
 * handled differently: pluginType is passed on to the callback, and connectionType appears only in
 * failure log messages.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using CommunicationManager;
using RalroLin.Contract.CommunicationManager;
using UdPluginApi.Events;
using UdPluginApi.Utilities;

/// <summary>
/// Adapts device events to a client callback; every handler except the file one catches callback
/// failures so a broken client never throws back into the event source.
/// </summary>
[SuppressMessage("StyleCopPlus.StyleCopPlusRules", "SP2100:RegionRules", Justification = "Legacy region structure")]
[SuppressMessage("StyleCopPlus.StyleCopPlusRules", "SP0100:AdvancedNamingRules", Justification = "Legacy naming structure")]
internal sealed class DeviceEventForwarder : IDeviceEventSink
{
	private readonly IUdFailureLog failureLog;
    /// <summary>
    /// Forwarded with progress and connection-state events, so the client can tell which plugin
    /// type raised them.
    /// </summary>
    private readonly int pluginType;
    /// <summary>
    /// Never sent to the callback; it is the first format argument of each failure log entry.
    /// </summary>
    private readonly int connectionType;
    private readonly IPanelConnectionCallback callback;

    internal DeviceEventForwarder(IUdFailureLog failureLog, int pluginType, int connectionType, IPanelConnectionCallback callback)
    {
        this.failureLog = failureLog;
        this.pluginType = pluginType;
        this.connectionType = connectionType;
        this.callback = callback;
    }

	/// <summary>
	/// Progress events carry the event's own fields plus the stored pluginType; a false result
	/// tells the event source that this client could not be notified.
	/// </summary>
	bool IDeviceEventSink.Notify(EventUdProgressParameters e)
	{
		try
		{
            callback.DeviceProgressChanged(e.DeviceIdentifier, e.Active, e.Name, e.Progress, e.Message, e.ErrorState, e.CompleteCommandIdentifier, pluginType, e.Canceled);
            return true;
		}
		catch (Exception ex)
		{
            if (failureLog.LogOn)
			{
                // The log text is formatted from connection type, event object and exception; the
                // lookup key selects the format string.
                failureLog.Write(string.Format(StringLookup.GetString(282925871), connectionType, e, ex));
            }
			
			return false;
		}
	}

    /// <summary>
    /// A liveness check: TestCall carries no data, so true means only that the callback answered
    /// without throwing.
    /// </summary>
    bool IDeviceEventSink.Poll()
	{
		try
		{
            callback.TestCall();
			return true;
		}
		catch (Exception ex)
		{
            if (failureLog.LogOn)
            {
                failureLog.Write(string.Format(StringLookup.GetString(282925196), connectionType, ex));
            }
							
			return false;
		}
	}

    bool IDeviceEventSink.Notify(ServiceDeviceInfo physicalDevice)
    {
        try
        {
            callback.PhysicalDeviceInfo(physicalDevice);
            return true;
        }
        catch (Exception ex)
        {
            if (failureLog.LogOn)
            {
                failureLog.Write(string.Format(StringLookup.GetString(282925299), connectionType, physicalDevice.DeviceIdentifier, ex));
            }

            return false;
        }
    }


    /// <summary>
    /// Returns nothing, so a failing callback is only logged and the event source cannot detect it.
    /// </summary>
    void IDeviceEventSink.OnDeviceArrived(ServiceDeviceInfo device)
	{
		try
		{
            callback.DeviceArrived(device);
        }
		catch (Exception ex)
		{
            if (failureLog.LogOn)
            {
                failureLog.Write(string.Format(StringLookup.GetString(282925143), connectionType, device.DeviceIdentifier, ex));
            }
		}
    }

	/// <summary>
	/// There is no try block here, so an exception from FileInfo propagates to whoever raised the
	/// file event.
	/// </summary>
	void IDeviceEventSink.Notify(EventUdFileParameters e)
	{
        callback.FileInfo(e.DeviceIdentifier, e.Content, e.Type, e.DocumentType);
	}

    bool IDeviceEventSink.Notify(EventUdDeviceFlagsChangedParameters e)
	{
		try
		{
            callback.DeviceFlagsChanged(e.DeviceIdentifier, e.DeviceType, e.DeviceIndex, e.DeviceFlags);
            return true;
        }
		catch (Exception ex)
		{
            if (failureLog.LogOn)
            {
                failureLog.Write(string.Format(StringLookup.GetString(282925452), connectionType, e, ex));
            }
            
			return false;
		}
	}

    bool IDeviceEventSink.Notify(EventUdDeviceTimeChangedParameters e)
	{
		try
		{
            callback.DeviceTimeChanged(e.DeviceIdentifier, e.TimeSpan, e.StartMonth, e.StartWeek, e.EndMonth, e.EndWeek, e.Utc);
            return true;
        }
		catch (Exception ex)
		{
            if (failureLog.LogOn)
            {
                // Uses the same format string lookup as the flags-changed handler.
                failureLog.Write(string.Format(StringLookup.GetString(282925452), connectionType, e, ex));
            }

            return false;
		} 
	}

    bool IDeviceEventSink.Notify(EventUdDeviceLiveLogChangedParameters e)
    {
        try
        {
            callback.DeviceLiveLogChanged(e.DeviceIdentifier, e.TimeStamp, e.UniqueId, e.Category, e.EventId, e.EventSource, e.SourceId, e.EventSrcName, e.Area,
                e.Details);
            return true;
        }
        catch (Exception ex)
        {
            if (failureLog.LogOn)
            {
                failureLog.Write(string.Format(StringLookup.GetString(282925536), connectionType, e, ex));
            }

            return false;
        }
    }

    bool IDeviceEventSink.Notify(EventUdDeviceControlProgressChangedParameters e)
    {
        try
        {
            callback.DeviceControlProgressChanged(e.DeviceIdentifier, e.Progress, e.Message, e.Severity);
            return true;
        }
        catch (Exception ex)
        {
            if (failureLog.LogOn)
            {
                failureLog.Write(string.Format(StringLookup.GetString(282925382), connectionType, e, ex));
            }

            return false;
        }
    }

    bool IDeviceEventSink.Notify(EventUdDeviceControlViewChangedParameters e)
    {
        try
        {
            // Both casts run inside the try. If ObjectValue is neither null nor an object array,
            // the InvalidCastException is caught, logged, and the handler returns false without
            // calling the callback.
            callback.DeviceControlViewChanged(e.DeviceIdentifier, e.DeviceType, e.CommandIdentifier, (int)e.ViewAction, e.OperationStep, (object[])e.ObjectValue,
                e.ResultType, e.File);
            return true;
        }
        catch (Exception ex)
        {
            if (failureLog.LogOn)
            {
                failureLog.Write(string.Format(StringLookup.GetString(282924716), connectionType, e, ex));
            }

            return false;
        }
    }

    bool IDeviceEventSink.Notify(EventUdConnectionStateChangedParameters e)
    {
        try
        {
            // Reports connection state together with pluginType, as the progress handler does.
            callback.DeviceStateChanged(e.DeviceIdentifier, e.DeviceState, pluginType);
            return true;
        }
        catch (Exception ex)
        {
            if (failureLog.LogOn)
            {
                failureLog.Write(string.Format(StringLookup.GetString(282924558), connectionType, e, ex));
            }

            return false;
        }
    }
}
