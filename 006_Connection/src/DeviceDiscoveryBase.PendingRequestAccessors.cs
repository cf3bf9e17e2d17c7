// The accessors of DeviceDiscoveryBase's pending request (DeviceDiscoveryBase.PendingRequest.cs
// holds its fields and constructor), written from their calls.
using System;
using Ace;
using Ace.Ats;

internal abstract partial class DeviceDiscoveryBase
{
    protected sealed partial class PendingRequest
    {
        internal bool IsDgpRouted() => _dgpRouted;
        private void SetDgpRouted(bool value) => _dgpRouted = value;
        internal bool IsRasRouted() => _rasRouted;
        private void SetRasRouted(bool value) => _rasRouted = value;
        internal int GetDeviceAddress() => _deviceAddress;
        private void SetDeviceAddress(int value) => _deviceAddress = value;

        /// <summary>
        /// The page or device the request reads (its address).
        /// </summary>
        internal int GetIndex() => _deviceAddress;
        internal IMessage GetMessage() => _message;
        private void SetMessage(IMessage value) => _message = value;
        internal Action<PendingRequest, IMessage, AtsFaultException> GetAction() => _action;
        private void SetAction(Action<PendingRequest, IMessage, AtsFaultException> value) => _action = value;
    }
}
