/*
 * Runs one CDC device command for a control view. The constructor opens an IControlCDC session and
 * then dispatches the requested scheme right away. For DeviceAction requests it reads the device
 * type and command from CDCDeviceData. Every type and command pair that opens a session in the
 * constructor is also routed to a method that loops over the data's indexes and makes the matching
 * IControlCDC call. Results for the UI go out through viewHandler as captions, as list items built
 * from name and flag dictionaries, and as view actions.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using BraleNix.CommandControl;
using BraleNix.CommandControl.CDC;
using BraleNix.Config;
using BraleNix.Utilities;
using BraleNix.Utilities.common;
using Newtonsoft.Json.Linq;
using UdPluginApi.Data;
using UdPluginApi.Events;

internal sealed partial class CdcDeviceCommandHandler
{
	readonly IActiveSystemControl control;
	/// <summary>
	/// Stays null for DeviceAction requests whose type or command is not handled below. The
	/// dispatch skips exactly those cases too, so no call reaches a null session.
	/// </summary>
	IControlCDC controlCDC;
	/// <summary>
	/// Copied into every view event raised by this handler.
	/// </summary>
	int deviceId;
	EventHandler<EventUdDeviceLog> logHandler;
	/// <summary>
	/// Optional. Every DisplayControl overload checks it and raises nothing when it is null.
	/// </summary>
	EventHandler<EventUdDeviceControlViewChangedParameters> viewHandler;

	/// <summary>
	/// The fields are set first because both dispatch steps at the end of the constructor read
	/// deviceId and viewHandler.
	/// </summary>
	internal CdcDeviceCommandHandler(IActiveSystemControl control, int deviceId, int[] commands, DeviceRequest commandsScheme, EventHandler<EventUdDeviceLog> logHandler, EventHandler<EventUdDeviceControlViewChangedParameters> viewHandler, CDCDeviceData deviceData)
	{
		this.deviceId = deviceId;
		this.logHandler = logHandler;
		this.viewHandler = viewHandler;
		this.control = control;
		// The string passed to BeginControl depends on the request. Door, lift and floor actions
		// use one resource entry. RAS and DGP actions, and every scheme other than DeviceAction,
		// use the other entry.
		switch (commandsScheme)
		{
			case DeviceRequest.DeviceAction:
				ATSDevices type = deviceData.GetDeviceType();
				switch (type)
				{
					case ATSDevices.Door:
						var doorCommand = (CDCDoorCommand)deviceData.GetCommand();
						// Only these six door commands open a session. Any other door command
						// leaves controlCDC null, and the dispatch has no case for it either.
						if (doorCommand == CDCDoorCommand.Open || doorCommand == CDCDoorCommand.Lock || doorCommand == CDCDoorCommand.Unlock || doorCommand == CDCDoorCommand.Enable || doorCommand == CDCDoorCommand.Disable || doorCommand == CDCDoorCommand.TimeOpen)
						{
							this.controlCDC = control.BeginControl<IControlCDC>(new[] { ResourceStrings.Get(366772367) });
						}
						break;

					case ATSDevices.RAS:
						var rasCommand = (CDCRASCommand)deviceData.GetCommand();
						if (rasCommand == CDCRASCommand.Isolate || rasCommand == CDCRASCommand.Unisolate || rasCommand == CDCRASCommand.ResetScKey)
						{
							this.controlCDC = control.BeginControl<IControlCDC>(new[] { ResourceStrings.Get(366772347) });
						}
						break;

					case ATSDevices.DGP:
						var dgpCommand = (CDCDGPCommand)deviceData.GetCommand();
						if (dgpCommand == CDCDGPCommand.Isolate || dgpCommand == CDCDGPCommand.Unisolate || dgpCommand == CDCDGPCommand.ResetScKey)
						{
							this.controlCDC = control.BeginControl<IControlCDC>(new[] { ResourceStrings.Get(366772347) });
						}
						break;

					case ATSDevices.Lift:
						var liftCommand = (CDCLiftCommand)deviceData.GetCommand();
						if (liftCommand == CDCLiftCommand.Enable || liftCommand == CDCLiftCommand.Disable)
						{
							this.controlCDC = control.BeginControl<IControlCDC>(new[] { ResourceStrings.Get(366772367) });
						}
						break;

					case ATSDevices.Floor:
						var floorCommand = (CDCFloorCommand)deviceData.GetCommand();
						if (floorCommand == CDCFloorCommand.Access || floorCommand == CDCFloorCommand.Secure)
						{
							this.controlCDC = control.BeginControl<IControlCDC>(new[] { ResourceStrings.Get(366772367) });
						}
						break;
				}
				break;

			// States, Version and every other non-action scheme take this branch, so the session
			// is open before the dispatch runs.
			default:
				this.controlCDC = control.BeginControl<IControlCDC>(new[] { ResourceStrings.Get(366772347) });
				break;
		}

		// The view is displayed before the command is dispatched, so it has its context before list
		// items or captions are added.
		DisplayControl(ControlViewAction.DisplayingView);
		DisplayControl(commandsScheme, deviceData);
	}

	void DisplayControl(ControlViewAction action)
	{
		if (this.viewHandler != null)
		{
			this.viewHandler(this, new EventUdDeviceControlViewChangedParameters(this.deviceId, 44, 1, action));
		}
	}

	/// <summary>
	/// Sends ChangeOption for the Diagnostics request and passes the DiagnosticKind as an int in a
	/// one-element argument array.
	/// </summary>
	void DisplayControl(DiagnosticKind kind)
	{
		if (this.viewHandler != null)
		{
			this.viewHandler(this, new EventUdDeviceControlViewChangedParameters(this.deviceId, 44, (int)DeviceRequest.Diagnostics, ControlViewAction.ChangeOption, 0, new object[] { (int)kind }));
		}
	}

	/// <summary>
	/// Here id is the device type number and index is the CDC index, as CDCCommandPerform passes
	/// them. The dictionary is flattened so the event carries only plain objects.
	/// </summary>
	void DisplayControl(int id, int index, Dictionary<string, bool> checks)
	{
		if (this.viewHandler != null)
		{
			object[] arguments = FlattenStates(checks);
			this.viewHandler(this, new EventUdDeviceControlViewChangedParameters(this.deviceId, 44, 1, ControlViewAction.AddListItem, 0, new object[] { id, index, arguments }));
		}
	}

	/// <summary>
	/// The caption arguments are a resource string, the name, and the id as text. The id also heads
	/// the outer array, with index 0.
	/// </summary>
	void DisplayControl(int id, string name)
	{
		if (this.viewHandler != null)
		{
			var arguments = new ArrayList();
			arguments.Add(ResourceStrings.Get(366772325));
			arguments.Add(name);
			arguments.Add(id.ToString());
			this.viewHandler(this, new EventUdDeviceControlViewChangedParameters(this.deviceId, 44, 1, ControlViewAction.AddCaption, 0, new object[] { id, 0, arguments.ToArray() }));
		}
	}

	/// <summary>
	/// Alternates each key with its value: {"a": true, "b": false} becomes ["a", true, "b", false],
	/// in the dictionary's enumeration order. An empty dictionary gives an empty array.
	/// </summary>
	public static object[] FlattenStates(Dictionary<string, bool> checks)
	{
		var result = new ArrayList();
		foreach (var key in checks.Keys)
		{
			result.Add(key);
			result.Add(checks[key]);
		}
		return result.ToArray();
	}

	/// <summary>
	/// Reverses FlattenStates and expects an even-length array, since the loop steps by two. Values
	/// go through Convert.ToBoolean, so both true and "True" read as true. A repeated key makes
	/// Dictionary.Add throw ArgumentException.
	/// </summary>
	public static Dictionary<string, bool> UnflattenStates(object[] arguments)
	{
		var result = new Dictionary<string, bool>();
		for (int index = 0; index < arguments.Length; ++index, ++index)
		{
			result.Add(arguments[index].ToString(), Convert.ToBoolean(arguments[index + 1]));
		}
		return result;
	}

	/// <summary>
	/// Keeps only the entries that int.TryParse accepts, so "3;x;;7" gives [3, 7]. The string must
	/// not be null.
	/// </summary>
	IEnumerable<int> GetIndexes(string indexes)
	{
		var result = new List<int>();
		const char sep = ';';
		foreach (var value in indexes.Split(sep))
		{
			int index = 0;
			if (int.TryParse(value, out index))
			{
				result.Add(index);
			}
		}
		return result;
	}

	/// <summary>
	/// For each index parsed from GetindexSet, asks check for the states of (sub-device id, index).
	/// A null result adds no list item for that index.
	/// </summary>
	void CDCCommandPerform(CDCDeviceData deviceData, Func<int, int, Dictionary<string, bool>> check)
	{
		var cdcIds = GetIndexes(deviceData.GetindexSet());
		foreach (var cdcId in cdcIds)
		{
			var result = check(deviceData.GetSubDeviceId(), cdcId);
			if (result != null)
			{
				DisplayControl((int)deviceData.GetDeviceType(), cdcId, result);
			}
		}
	}

	/// <summary>
	/// Works like the overload above, but also hands the command parameter from GetParam to check.
	/// </summary>
	void CDCCommandPerform(CDCDeviceData deviceData, Func<int, byte, int, Dictionary<string, bool>> check)
	{
		var cdcIds = GetIndexes(deviceData.GetindexSet());
		foreach (var cdcId in cdcIds)
		{
			var result = check(deviceData.GetSubDeviceId(), deviceData.GetParam(), cdcId);
			if (result != null)
			{
				DisplayControl((int)deviceData.GetDeviceType(), cdcId, result);
			}
		}
	}

	/// <summary>
	/// When a name is returned for the sub-device, adds it as a caption keyed by the sub-device id.
	/// </summary>
	void CDCCommandPerform(CDCDeviceData deviceData, Func<int, string> result)
	{
		var name = result(deviceData.GetSubDeviceId());
		if (name != null)
		{
			DisplayControl(deviceData.GetSubDeviceId(), name);
		}
	}

	/// <summary>
	/// Each per-command method below makes one IControlCDC call per entry of GetIndexes(). Each
	/// index is cast to short, so it must fit in 16 bits.
	/// </summary>
	void CDCCommandPerformOpen(CDCDeviceData deviceData)
	{
		foreach (var cdcId in deviceData.GetIndexes())
		{
			controlCDC.Open((short)cdcId);
		}
	}

	/// <summary>
	/// The Extended variants, chosen when IsBlock() is true, also pass the sub-device id as a
	/// second short.
	/// </summary>
	void CDCCommandPerformOpenEx(CDCDeviceData deviceData)
	{
		foreach (var cdcId in deviceData.GetIndexes())
		{
			controlCDC.OpenExtended((short)cdcId, (short)deviceData.GetSubDeviceId());
		}
	}

	void CDCCommandPerformLock(CDCDeviceData deviceData)
	{
		foreach (var cdcId in deviceData.GetIndexes())
		{
			controlCDC.Lock((short)cdcId);
		}
	}

	void CDCCommandPerformLockEx(CDCDeviceData deviceData)
	{
		foreach (var cdcId in deviceData.GetIndexes())
		{
			controlCDC.LockExtended((short)cdcId, (short)deviceData.GetSubDeviceId());
		}
	}

	void CDCCommandPerformUnLock(CDCDeviceData deviceData)
	{
		foreach (var cdcId in deviceData.GetIndexes())
		{
			controlCDC.Unlock((short)cdcId);
		}
	}

	void CDCCommandPerformUnLockEx(CDCDeviceData deviceData)
	{
		foreach (var cdcId in deviceData.GetIndexes())
		{
			controlCDC.UnlockExtended((short)cdcId, (short)deviceData.GetSubDeviceId());
		}
	}

	void CDCCommandPerformDoorDisable(CDCDeviceData deviceData)
	{
		foreach (var cdcId in deviceData.GetIndexes())
		{
			controlCDC.DoorDisable((short)cdcId);
		}
	}

	void CDCCommandPerformDoorDisableEx(CDCDeviceData deviceData)
	{
		foreach (var cdcId in deviceData.GetIndexes())
		{
			controlCDC.DoorDisableExtended((short)cdcId, (short)deviceData.GetSubDeviceId());
		}
	}

	void CDCCommandPerformDoorEnable(CDCDeviceData deviceData)
	{
		foreach (var cdcId in deviceData.GetIndexes())
		{
			controlCDC.DoorEnable((short)cdcId);
		}
	}

	void CDCCommandPerformDoorEnableEx(CDCDeviceData deviceData)
	{
		foreach (var cdcId in deviceData.GetIndexes())
		{
			controlCDC.DoorEnableExtended((short)cdcId, (short)deviceData.GetSubDeviceId());
		}
	}

	void CDCCommandPerformTimeOpen(CDCDeviceData deviceData)
	{
		foreach (var cdcId in deviceData.GetIndexes())
		{
			// The duration parameter from GetParam is the same for every index.
			controlCDC.TimeOpen((short)cdcId, deviceData.GetParam());
		}
	}

	void CDCCommandPerformTimeOpenEx(CDCDeviceData deviceData)
	{
		foreach (var cdcId in deviceData.GetIndexes())
		{
			controlCDC.TimeOpenExtended((short)cdcId, deviceData.GetParam(), (short)deviceData.GetSubDeviceId());
		}
	}

	/// <summary>
	/// RAS and DGP commands have no plain or Extended split. Every call takes both the index and
	/// the sub-device id.
	/// </summary>
	void CDCCommandPerformIsolateRas(CDCDeviceData deviceData)
	{
		foreach (var cdcId in deviceData.GetIndexes())
		{
			controlCDC.IsolateRas((short)cdcId, (short)deviceData.GetSubDeviceId());
		}
	}

	void CDCCommandPerformUnisolateRas(CDCDeviceData deviceData)
	{
		foreach (var cdcId in deviceData.GetIndexes())
		{
			controlCDC.UnisolateRas((short)cdcId, (short)deviceData.GetSubDeviceId());
		}
	}

	void CDCCommandPerformResetScKeyRas(CDCDeviceData deviceData)
	{
		foreach (var cdcId in deviceData.GetIndexes())
		{
			controlCDC.ResetScKeyRas((short)cdcId, (short)deviceData.GetSubDeviceId());
		}
	}

	void CDCCommandPerformIsolateDGP(CDCDeviceData deviceData)
	{
		foreach (var cdcId in deviceData.GetIndexes())
		{
			controlCDC.IsolateSubDGP((short)cdcId, (short)deviceData.GetSubDeviceId());
		}
	}

	void CDCCommandPerformResetScKeyDGP(CDCDeviceData deviceData)
	{
		foreach (var cdcId in deviceData.GetIndexes())
		{
			controlCDC.ResetScKeyDGP((short)cdcId, (short)deviceData.GetSubDeviceId());
		}
	}

	void CDCCommandPerformUnisolateDGP(CDCDeviceData deviceData)
	{
		foreach (var cdcId in deviceData.GetIndexes())
		{
			controlCDC.UnisolateSubDGP((short)cdcId, (short)deviceData.GetSubDeviceId());
		}
	}

	void CDCCommandPerformLiftDisable(CDCDeviceData deviceData)
	{
		foreach (var cdcId in deviceData.GetIndexes())
		{
			controlCDC.LiftDisable((short)cdcId);
		}
	}

	void CDCCommandPerformLiftDisableEx(CDCDeviceData deviceData)
	{
		foreach (var cdcId in deviceData.GetIndexes())
		{
			controlCDC.LiftDisableExtended((short)cdcId, (short)deviceData.GetSubDeviceId());
		}
	}

	void CDCCommandPerformLiftEnable(CDCDeviceData deviceData)
	{
		foreach (var cdcId in deviceData.GetIndexes())
		{
			controlCDC.LiftEnable((short)cdcId);
		}
	}

	void CDCCommandPerformLiftEnableEx(CDCDeviceData deviceData)
	{
		foreach (var cdcId in deviceData.GetIndexes())
		{
			controlCDC.LiftEnableExtended((short)cdcId, (short)deviceData.GetSubDeviceId());
		}
	}

	void CDCCommandPerformFloorAccess(CDCDeviceData deviceData)
	{
		foreach (var cdcId in deviceData.GetIndexes())
		{
			// Floor calls reverse the argument order: the sub-device id comes first, and the index
			// comes second as a byte, so it must be 0 to 255.
			controlCDC.FloorAccess((short)deviceData.GetSubDeviceId(), (byte)cdcId, deviceData.GetParam());
		}
	}

	void CDCCommandPerformFloorAccessEx(CDCDeviceData deviceData)
	{
		foreach (var cdcId in deviceData.GetIndexes())
		{
			controlCDC.FloorAccessExtended((short)deviceData.GetSubDeviceId(), (byte)cdcId, deviceData.GetParam());
		}
	}

	void CDCCommandPerformFloorSecure(CDCDeviceData deviceData)
	{
		foreach (var cdcId in deviceData.GetIndexes())
		{
			controlCDC.FloorSecure((short)deviceData.GetSubDeviceId(), (byte)cdcId, deviceData.GetParam());
		}
	}

	void CDCCommandPerformFloorSecureEx(CDCDeviceData deviceData)
	{
		foreach (var cdcId in deviceData.GetIndexes())
		{
			controlCDC.FloorSecureExtended((short)deviceData.GetSubDeviceId(), (byte)cdcId, deviceData.GetParam());
		}
	}

	/// <summary>
	/// States and Version go to their own routines. DeviceAction switches on the device type, then
	/// on the command cast to that type's enum. Types, commands and schemes with no case here make
	/// no call at all.
	/// </summary>
	void DisplayControl(DeviceRequest commands, CDCDeviceData deviceData)
	{
		switch (commands)
		{
			case DeviceRequest.States:
				CDCCommandPerform(deviceData);
				break;

			case DeviceRequest.Version:
				CDCCommandPerformVersion(deviceData);
				break;

			case DeviceRequest.DeviceAction:
				switch (deviceData.GetDeviceType())
				{
					case ATSDevices.Door:
						switch ((CDCDoorCommand)deviceData.GetCommand())
						{
							case CDCDoorCommand.Open:
								// IsBlock() picks the Extended call that includes the sub-device
								// id. The door, lift and floor commands below follow the same
								// pattern.
								if (deviceData.IsBlock())
								{
									CDCCommandPerformOpenEx(deviceData);
								}
								else
								{
									CDCCommandPerformOpen(deviceData);
								}
								break;

							case CDCDoorCommand.Lock:
								if (deviceData.IsBlock())
								{
									CDCCommandPerformLockEx(deviceData);
								}
								else
								{
									CDCCommandPerformLock(deviceData);
								}
								break;

							case CDCDoorCommand.Unlock:
								if (deviceData.IsBlock())
								{
									CDCCommandPerformUnLockEx(deviceData);
								}
								else
								{
									CDCCommandPerformUnLock(deviceData);
								}
								break;

							case CDCDoorCommand.Enable:
								if (deviceData.IsBlock())
								{
									CDCCommandPerformDoorEnableEx(deviceData);
								}
								else
								{
									CDCCommandPerformDoorEnable(deviceData);
								}
								break;

							case CDCDoorCommand.Disable:
								if (deviceData.IsBlock())
								{
									CDCCommandPerformDoorDisableEx(deviceData);
								}
								else
								{
									CDCCommandPerformDoorDisable(deviceData);
								}
								break;

							case CDCDoorCommand.TimeOpen:
								if (deviceData.IsBlock())
								{
									CDCCommandPerformTimeOpenEx(deviceData);
								}
								else
								{
									CDCCommandPerformTimeOpen(deviceData);
								}
								break;
						}
						break;

					case ATSDevices.RAS:
						switch ((CDCRASCommand)deviceData.GetCommand())
						{
							case CDCRASCommand.Isolate:
								CDCCommandPerformIsolateRas(deviceData);
								break;

							case CDCRASCommand.Unisolate:
								CDCCommandPerformUnisolateRas(deviceData);
								break;

							case CDCRASCommand.ResetScKey:
								CDCCommandPerformResetScKeyRas(deviceData);
								break;
						}
						break;

					case ATSDevices.DGP:
						switch ((CDCDGPCommand)deviceData.GetCommand())
						{
							case CDCDGPCommand.Isolate:
								CDCCommandPerformIsolateDGP(deviceData);
								break;

							case CDCDGPCommand.Unisolate:
								CDCCommandPerformUnisolateDGP(deviceData);
								break;

							case CDCDGPCommand.ResetScKey:
								CDCCommandPerformResetScKeyDGP(deviceData);
								break;
						}
						break;

					case ATSDevices.Lift:
						switch ((CDCLiftCommand)deviceData.GetCommand())
						{
							case CDCLiftCommand.Disable:
								if (deviceData.IsBlock())
								{
									CDCCommandPerformLiftDisableEx(deviceData);
								}
								else
								{
									CDCCommandPerformLiftDisable(deviceData);
								}
								break;

							case CDCLiftCommand.Enable:
								if (deviceData.IsBlock())
								{
									CDCCommandPerformLiftEnableEx(deviceData);
								}
								else
								{
									CDCCommandPerformLiftEnable(deviceData);
								}
								break;
						}
						break;

					case ATSDevices.Floor:
						switch ((CDCFloorCommand)deviceData.GetCommand())
						{
							case CDCFloorCommand.Access:
								if (deviceData.IsBlock())
								{
									CDCCommandPerformFloorAccessEx(deviceData);
								}
								else
								{
									CDCCommandPerformFloorAccess(deviceData);
								}
								break;

							case CDCFloorCommand.Secure:
								if (deviceData.IsBlock())
								{
									CDCCommandPerformFloorSecureEx(deviceData);
								}
								else
								{
									CDCCommandPerformFloorSecure(deviceData);
								}
								break;
						}
						break;
				}
				break;
		}
	}
}
