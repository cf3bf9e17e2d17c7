/*
 * Carries a reconnect request's device identifier and login, the same login
 * ReconnectCommandAndControl takes.
 */
using System;

namespace UdPluginApi.Events
{
    public class EventUdReconnectCommandParameters : EventArgs
    {
        public readonly int DeviceIdentifier;
        public readonly string Login;
        public EventUdReconnectCommandParameters(int deviceIdentifier, string login)
        {
            DeviceIdentifier = deviceIdentifier;
            Login = login;
        }
    }
}
