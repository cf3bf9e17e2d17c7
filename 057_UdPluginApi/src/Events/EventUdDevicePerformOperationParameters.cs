/*
 * Carries a command-and-control operation request. Its arguments match
 * IUdCommandAndControl.PerformOperation, with the device identifier first.
 */
using System;

namespace UdPluginApi.Events
{
    public class EventUdDevicePerformOperationParameters : EventArgs
    {
        public readonly int DeviceIdentifier;
        public readonly int DeviceType;
        public readonly int CommandId;
        public readonly int[] DeviceList;
        public readonly int ActionType;
        public readonly object[] Args;
        /// <summary>
        /// Called with no trailing arguments, args is an empty array; an explicit null leaves Args
        /// null.
        /// </summary>
        public EventUdDevicePerformOperationParameters(int deviceIdentifier, int deviceType, int commandId, int[] deviceList, int actionType, params object[] args)
        {
            DeviceIdentifier = deviceIdentifier;
            DeviceList = deviceList;
            DeviceType = deviceType;
            CommandId = commandId;
            ActionType = actionType;
            Args = args;
        }
    }
}
