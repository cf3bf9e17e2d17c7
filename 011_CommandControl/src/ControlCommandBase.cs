/*
 * Base for command-style device controls that report to the view through a single handler. The
 * constructor passes its handlers and mode to ControlBase and keeps its own copy of the channel
 * list. The ControlBase hooks for description, arguments, action binding and control state get
 * empty defaults, which a subclass overrides as needed. Subclasses receive service actions through
 * HandleServiceAction and report back with the Raise helpers. Each helper builds an
 * EventUdDeviceControlViewChangedParameters that carries DeviceId, Device and GetParameter(), plus
 * a ControlViewAction that selects what the view shows.
 */
using System;
using EvteTix.CommandControl;
using EvteTix.Utilities;
using UdPluginApi.Data;
using UdPluginApi.Events;
using UdPluginApi.Utilities;

internal abstract class ControlCommandBase<ConfigurationType, CommandEnumType, ValueEnumType, CodeEnumType> : ControlBase<ConfigurationType, CommandEnumType> where ConfigurationType : IControlGeneric where CommandEnumType : struct where ValueEnumType : struct where CodeEnumType : struct
{
	/// <summary>
	/// A private copy of the channel array given to the constructor. The base class receives the
	/// caller's own array.
	/// </summary>
	protected int[] channelIndices;

	internal ControlCommandBase(IUdFailureLog failureLog, IActiveSystemControl systemControl, int deviceId, CommandEnumType initialState, int[] channels, EventHandler<EventUdDeviceControlViewChangedParameters> viewChanged, EventHandler<EventUdDeviceLog> deviceLog, EventHandler<EventUdDeviceControlProgressChangedParameters> progressChanged, ControlMode mode)
		: base(failureLog, systemControl, deviceId, initialState, channels, progressChanged, deviceLog, viewChanged, mode)
	{
		// Clone makes a separate int array, so later writes to the caller's array do not change
		// channelIndices.
		channelIndices = (int[])channels.Clone();
	}

	/// <summary>
	/// The default for controls without a description is an empty string, not null.
	/// </summary>
	protected internal override string GetDescription(CommandEnumType state)
	{
		return string.Empty;
	}

	/// <summary>
	/// Returns an empty array rather than null, so the result can be enumerated without a null
	/// check.
	/// </summary>
	protected internal override string[] GetArguments(CommandEnumType state)
	{
		return new string[0];
	}

	protected internal override void BindActions(CommandEnumType state)
	{
	}

	protected internal override void OnControlState(ControlState state)
	{
	}

	protected internal override void OnControlStateFailed(ControlState state)
	{
	}

	/// <summary>
	/// Each subclass dispatches service actions here. What parameters holds, and its types, depend
	/// on the action and are read by the subclass.
	/// </summary>
	protected internal abstract void HandleServiceAction(ServiceActions action, params object[] parameters);

	/// <summary>
	/// Every Raise method sends nothing when the view handler has no subscribers. The data and command variants
	/// also skip the log line in that case.
	/// </summary>
	protected void RaiseDataEvent(short code, byte[] data)
	{
		if (ViewChangedHandler != null)
		{
			LogInfoFormat(StringResolver.GetString(1527009879), new object[0]);
			// ShowMeasurement carries no parameter array. The code is passed in both code
			// positions, and data goes along unchanged.
			ViewChangedHandler(this, new EventUdDeviceControlViewChangedParameters(DeviceId, (int)Device, (int)(object)GetParameter(), ControlViewAction.ShowMeasurement, code, (object[])null, code, data));
		}
	}

	protected void RaiseCommandEvent(short code, params object[] parameters)
	{
		if (ViewChangedHandler != null)
		{
			LogInfoFormat(StringResolver.GetString(1527009907), parameters);
			ViewChangedHandler(this, new EventUdDeviceControlViewChangedParameters(DeviceId, (int)Device, (int)(object)GetParameter(), ControlViewAction.ShowButtonState, code, parameters, code));
		}
	}

	protected void RaiseStatusEvent(params object[] parameters)
	{
		// Unlike the data and command variants, this first log line is written even when nobody
		// listens. A second line is written just before the event is raised.
		LogInfoFormat(StringResolver.GetString(1527009811), parameters);
		if (ViewChangedHandler != null)
		{
			LogInfoFormat(StringResolver.GetString(1527009849), parameters);
			// ShowDipSwitch uses code 0, so the status values travel only in parameters.
			ViewChangedHandler(this, new EventUdDeviceControlViewChangedParameters(DeviceId, (int)Device, (int)(object)GetParameter(), ControlViewAction.ShowDipSwitch, 0, parameters));
		}
	}

	protected void RaiseValueEvent(ValueEnumType value)
	{
		LogInfoFormat(StringResolver.GetString(1527010269), new object[1] { value });
		if (ViewChangedHandler != null)
		{
			// Convert.ToInt32 needs ValueEnumType to be IConvertible. An enum gives its underlying number,
			// and other structs throw InvalidCastException.
			ViewChangedHandler(this, new EventUdDeviceControlViewChangedParameters(DeviceId, (int)Device, (int)(object)GetParameter(), ControlViewAction.ShowInputState, 0, new object[1] { Convert.ToInt32(value) }));
		}
	}

	protected void RaiseCodeEvent(CodeEnumType code)
	{
		LogInfoFormat(StringResolver.GetString(1527010301), new object[1] { code });
		if (ViewChangedHandler != null)
		{
			// Same IConvertible requirement as RaiseValueEvent, here for CodeEnumType.
			ViewChangedHandler(this, new EventUdDeviceControlViewChangedParameters(DeviceId, (int)Device, (int)(object)GetParameter(), ControlViewAction.ShowControllerState, Convert.ToInt32(code)));
		}
	}

	protected void RaiseKeyEvent(short key)
	{
		LogInfoFormat(StringResolver.GetString(1527010203), new object[1] { key });
		if (ViewChangedHandler != null)
		{
			// The key stays a boxed short in the parameter array, unlike the value and code
			// events, which convert to int.
			ViewChangedHandler(this, new EventUdDeviceControlViewChangedParameters(DeviceId, (int)Device, (int)(object)GetParameter(), ControlViewAction.ShowKeyState, 0, new object[1] { key }));
		}
	}

	protected void LogMessage(string message)
	{
		// The message is passed as the format, with no arguments.
		LogWarningFormat(message, new object[0]);
	}
}
