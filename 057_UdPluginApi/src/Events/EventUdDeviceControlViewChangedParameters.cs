/*
 * Carries one update for a device's command-and-control view: the device and its type, the
 * command, the ControlViewAction to perform, an operation step, and optional payloads (object
 * array, result type, file bytes). The shorter overloads fill the missing parts with defaults and
 * chain to the eight-argument constructor. The int and sensor-reading overloads wrap their values
 * in a new object array.
 */
using System;
using UdPluginApi.Data;

namespace UdPluginApi.Events
{
    public class EventUdDeviceControlViewChangedParameters : EventArgs
    {
        public readonly int DeviceIdentifier;
        public readonly int DeviceType;
        public readonly ControlViewAction ViewAction;
        public readonly int OperationStep;
        public readonly int CommandIdentifier;
        /// <summary>
        /// This is null unless passed. The sensor overload stores key at [0], caption at [1] and
        /// rssi at [2]. A null int? boxes to null, so [2] may be null.
        /// </summary>
        public readonly object[] ObjectValue;
        public readonly int ResultType;
        public readonly byte[] File;
        /// <summary>
        /// Defaults when omitted: step 0, ObjectValue null, ResultType 0, File null.
        /// </summary>
        public EventUdDeviceControlViewChangedParameters(int deviceIdentifier, int deviceType, int commandId, ControlViewAction action) : this(deviceIdentifier, deviceType, commandId, action, 0, null, 0, null)
        {
        }
        public EventUdDeviceControlViewChangedParameters(int deviceIdentifier, int deviceType, int commandId, ControlViewAction action, int step) : this(deviceIdentifier, deviceType, commandId, action, step, null, 0, null)
        {
        }
        public EventUdDeviceControlViewChangedParameters(int deviceIdentifier, int deviceType, int commandId, ControlViewAction action, int step, object[] objectValue) : this(deviceIdentifier, deviceType, commandId, action, step, objectValue, 0, null)
        {
        }
        public EventUdDeviceControlViewChangedParameters(int deviceIdentifier, int deviceType, int commandId, ControlViewAction action, int step, object[] objectValue, int resultType) : this(deviceIdentifier, deviceType, commandId, action, step, objectValue, resultType, null)
        {

        }
        /// <summary>
        /// Full constructor; every other overload ends up here, so any new field must be assigned
        /// in this body.
        /// </summary>
        /// <summary>
        /// IXRIREL (044 DeviceControlViewUpdater): one value for the view (as ObjectValue's only item).
        /// </summary>
        public EventUdDeviceControlViewChangedParameters(int deviceIdentifier, int deviceType, int commandId, ControlViewAction action, int step, int value) : this(deviceIdentifier, deviceType, commandId, action, step, new object[] { value }, 0, null)
        {
        }

        /// <summary>
        /// IXRIREL (044 DeviceControlViewUpdater): a sensor's reading for the view (ObjectValue holds
        /// its key, caption and RSSI).
        /// </summary>
        public EventUdDeviceControlViewChangedParameters(int deviceIdentifier, int deviceType, int commandId, ControlViewAction action, int step, short key, string caption, int? rssi) : this(deviceIdentifier, deviceType, commandId, action, step, new object[] { key, caption, rssi }, 0, null)
        {
        }

        /// <summary>
        /// Arrays are stored by reference, so a caller that changes objectValue or file afterwards
        /// changes what listeners see.
        /// </summary>
        public EventUdDeviceControlViewChangedParameters(int deviceIdentifier, int deviceType, int commandId, ControlViewAction action, int step, object[] objectValue, int resultType, byte[] file)
        {
            DeviceIdentifier = deviceIdentifier;
            ViewAction = action;
            DeviceType = deviceType;
            DeviceIdentifier = deviceIdentifier;
            OperationStep = step;
            CommandIdentifier = commandId;
            ObjectValue = objectValue;
            ResultType = resultType;
            File = file;
        }
        /// <summary>
        /// The payloads are left out. Several actions share numbers (Show is also
        /// MakeVisibleToLaunchContext), and Enum.ToString may print any of those names.
        /// </summary>
        public override string ToString()
        {
            return string.Format("device id: {0}, device type: {1}, command id: {2}, action: {3}, step: {4})", DeviceIdentifier, DeviceType, CommandIdentifier, ViewAction, OperationStep);
        }

    }
}
