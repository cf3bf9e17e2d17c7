// The rest of CdcDeviceController (its state and version requests, which its Update names but its file
// lacks) and the CDC RAS and sub-DGP commands it casts the device data's index to: joined from BraleNix
// 003's CdcDeviceCommandHandler.Rest.cs (its handler's same two requests, over IControlCDC's read
// methods), under ZENBEZA's device kinds.
using ZENBEZA.CommandControl.CDC;
using ZENBEZA.Utilities;

internal sealed partial class CdcDeviceController
{
    /// <summary>
    /// Reads the state of each listed device of the class from its controller and shows one list
    /// item each.
    /// </summary>
    private void RequestAllStates(CDCDeviceData cdcDeviceData)
    {
        switch (cdcDeviceData.GetDevice())
        {
            case ZENBEZADevices.CDCDoor:
                UpdateProgress(cdcDeviceData, _controlCDC.ReadDoorState);
                break;
            case ZENBEZADevices.CDCRAS:
                UpdateProgress(cdcDeviceData, _controlCDC.ReadRASState);
                break;
            case ZENBEZADevices.CDCDGP:
                UpdateProgress(cdcDeviceData, _controlCDC.ReadDGPState);
                break;
            case ZENBEZADevices.CDCLift:
                UpdateProgress(cdcDeviceData, _controlCDC.ReadLiftState);
                break;
            case ZENBEZADevices.CDCFloor:
                UpdateProgress(cdcDeviceData, _controlCDC.ReadFloorState);
                break;
            default:
                UpdateProgress(cdcDeviceData, _controlCDC.ReadCDCState);
                break;
        }
    }

    /// <summary>
    /// Reads the firmware version of the controller's device class and shows it as a caption.
    /// </summary>
    private void RequestVersion(CDCDeviceData cdcDeviceData)
    {
        switch (cdcDeviceData.GetDevice())
        {
            case ZENBEZADevices.CDCDoor:
                UpdateProgress(cdcDeviceData, _controlCDC.ReadDoorVersion);
                break;
            case ZENBEZADevices.CDCRAS:
                UpdateProgress(cdcDeviceData, _controlCDC.ReadRASVersion);
                break;
            case ZENBEZADevices.CDCDGP:
                UpdateProgress(cdcDeviceData, _controlCDC.ReadDGPVersion);
                break;
            default:
                UpdateProgress(cdcDeviceData, _controlCDC.ReadCDCVersion);
                break;
        }
    }
}

/// <summary>The RAS commands of a CDC controller.</summary>
internal enum CDCRASCommand { None, Isolate, Unisolate, ResetScKey }

/// <summary>The sub-DGP commands of a CDC controller.</summary>
internal enum CDCDGPCommand { None, Isolate, Unisolate, ResetScKey }
