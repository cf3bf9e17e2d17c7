/*
 * Carries the device identifier and the engineer code of an engineer reset.
 */
using System;

namespace UdPluginApi.Events
{
    public class EventUdDeviceEngineerResetParameters : EventArgs
    {
        public readonly int DeviceIdentifier;
        public readonly int EngineerCode;
        public EventUdDeviceEngineerResetParameters(int deviceIdentifier, int engineerCode)
        {
            DeviceIdentifier = deviceIdentifier;
            EngineerCode = engineerCode;
        }
    }
}
