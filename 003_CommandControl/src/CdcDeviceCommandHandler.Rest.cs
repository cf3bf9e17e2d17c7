// The rest of CdcDeviceCommandHandler (its state and version requests, which the handler's
// DisplayControl names but its file lacks) and the CDC command enums it casts the device data's
// command to; written from their uses and from IControlCDC's read methods (008).
using System.Collections.Generic;
using BraleNix.CommandControl.CDC;
using BraleNix.Utilities;

internal sealed partial class CdcDeviceCommandHandler
{
	/// <summary>
	/// Reads the state of each listed device of the class from its controller (the sub-device)
	/// and shows one list item each.
	/// </summary>
	void CDCCommandPerform(CDCDeviceData deviceData)
	{
		switch (deviceData.GetDeviceType())
		{
			case ATSDevices.Door:
				CDCCommandPerform(deviceData, controlCDC.ReadDoorState);
				break;
			case ATSDevices.RAS:
				CDCCommandPerform(deviceData, controlCDC.ReadRASState);
				break;
			case ATSDevices.DGP:
				CDCCommandPerform(deviceData, controlCDC.ReadDGPState);
				break;
			case ATSDevices.Lift:
				CDCCommandPerform(deviceData, controlCDC.ReadLiftState);
				break;
			case ATSDevices.Floor:
				CDCCommandPerform(deviceData, controlCDC.ReadFloorState);
				break;
			default:
				CDCCommandPerform(deviceData, controlCDC.ReadCDCState);
				break;
		}
	}

	/// <summary>
	/// Reads the firmware version of the controller's device class and shows it as a caption.
	/// </summary>
	void CDCCommandPerformVersion(CDCDeviceData deviceData)
	{
		switch (deviceData.GetDeviceType())
		{
			case ATSDevices.Door:
				CDCCommandPerform(deviceData, controlCDC.ReadDoorVersion);
				break;
			case ATSDevices.RAS:
				CDCCommandPerform(deviceData, controlCDC.ReadRASVersion);
				break;
			case ATSDevices.DGP:
				CDCCommandPerform(deviceData, controlCDC.ReadDGPVersion);
				break;
			default:
				CDCCommandPerform(deviceData, controlCDC.ReadCDCVersion);
				break;
		}
	}
}

/// <summary>The door commands of a CDC controller (the values of DoorCommand).</summary>
internal enum CDCDoorCommand { None = 0, Lock = 1, Unlock = 2, TimeOpen = 3, Open = 4, Disable = 5, Enable = 6 }

/// <summary>The RAS (keypad) commands of a CDC controller.</summary>
internal enum CDCRASCommand { None, Isolate, Unisolate, ResetScKey }

/// <summary>The sub-DGP commands of a CDC controller.</summary>
internal enum CDCDGPCommand { None, Isolate, Unisolate, ResetScKey }

/// <summary>The lift commands of a CDC controller.</summary>
internal enum CDCLiftCommand { None, Enable, Disable }

/// <summary>The floor commands of a CDC controller.</summary>
internal enum CDCFloorCommand { None, Access, Secure }
