using System;
using Ace;
using Ace.Ats;

internal abstract partial class DeviceDiscoveryBase
{
    /// <summary>
    /// Represents a device discovery command
    /// </summary>
    protected sealed partial class PendingRequest
    {
        private bool _dgpRouted;
        private bool _rasRouted;
        private int _deviceAddress;
        private IMessage _message;
        private Action<PendingRequest, IMessage, AtsFaultException> _action;

        /// <summary>
        /// Initializes the instance of this type
        /// </summary>
        /// <param name="dgpRouted">Pass <c>true</c> to send the message to the DGP device</param>
        /// <param name="rasRouted">Pass <c>true</c> to send the message to the RAS device</param>
        /// <param name="deviceAddress">The device address</param>
        /// <param name="message">The message</param>
        /// <param name="action">The action invoked with the response</param>
        internal PendingRequest(bool dgpRouted, bool rasRouted, int deviceAddress, IMessage message, Action<PendingRequest, IMessage, AtsFaultException> action)
        {
            // Setting both routing flags yields a command the dispatcher never sends.
            SetDgpRouted(dgpRouted);
            SetRasRouted(rasRouted);
            SetDeviceAddress(deviceAddress);
            SetMessage(message);
            SetAction(action);
        }
    }
}
