/*
 * Reads wireless sensor data, keyed by int, for one DGP index.
 */
using System.Collections.Generic;

namespace IXRIREL.Utilities
{
    public interface ISensorStateCheck : IPanelControl
    {
        IDictionary<int, WirelessSensorData> ReadSensorsState(int dgpIndex);
    }
}
