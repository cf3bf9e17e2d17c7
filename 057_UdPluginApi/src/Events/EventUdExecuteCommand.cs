/*
 * Carries a command to run on a device: the command id and its arguments. The caller's array is
 * stored as passed.
 */
using System;

namespace UdPluginApi.Events
{
    public class EventUdExecuteCommand : EventArgs
    {
        public readonly int DeviceIdentifier;
        public readonly int CommandID;
        public readonly object[] args;
        public EventUdExecuteCommand(int deviceIdentifier, int commandid, object[] args)
        {
            DeviceIdentifier = deviceIdentifier;
            CommandID = commandid;
            this.args = args;
        }
    }
}
