using System;
using System.Collections.Generic;
using UdPluginApi.Utilities;
using UdPluginApi.Controls;

namespace BraleNix.Utilities
{
    public interface ISensorStateCheck : IPanelControl, IDisposable
    {
        /// <summary>
        /// Keyed by an int per sensor, for the DGP at the given index.
        /// </summary>
        IDictionary<int, WirelessSensorData> ReadSensorsState(int dgpIndex);
    }
}
