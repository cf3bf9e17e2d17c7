/*
 * Shared base of the IControl contracts, giving a ConnectionLost event, a ControlState status and
 * object names by device type and index.
 */
using System;

namespace IXRIREL.Utilities
{
    public interface IControlGeneric : IPanelControl
    {
        event Action ConnectionLost;

        ControlState Status();
        String GetObjectName(ATSDevices deviceType, int index);
    }
}
