// The members BraleNix's own command and control session and its controls and reports
// (PanelStatusSync, CdcController, DeviceDiscoveryBase, XmlStatusReport) call the connection by, which
// the connection joined from EvteTix names otherwise: written from those calls over its own members.
using System;
using System.Collections.Generic;
using Ace;
using Ace.Ats;
using BraleNix.Utilities;

namespace BraleNix.Panel.Connection
{
    public partial class PanelConnection
    {
        private readonly Dictionary<int, AtsDgpDevice> dgpDevices = new Dictionary<int, AtsDgpDevice>();
        private readonly Dictionary<int, AtsRasDevice> rasDevices = new Dictionary<int, AtsRasDevice>();

        internal IAsyncResult BeginExecuteCommand(IMessage message, AsyncCallback callback) => BeginSendRequest(message, callback);

        internal IMessage ExecuteCommand(IAsyncResult asyncResult) => EndSendRequest(asyncResult);

        internal IAsyncResult BeginSend(IMessage message, AsyncCallback callback) => BeginSendRequest(message, callback);

        internal IMessage EndSend(IAsyncResult asyncResult) => EndSendRequest(asyncResult);

        /// <summary>
        /// Asks the panel for access (Ats:ChangeAccess): the rights the session needs, the ones it
        /// takes when granted, and the resource named when they are refused.
        /// </summary>
        internal void EndOpen(PanelAccessRights rights, PanelAccessRights privileges, string resource)
        {
            ConnectWithOptions(ToOptions(rights), ToOptions(privileges), resource);
        }

        private static ConnectOptions ToOptions(PanelAccessRights rights)
        {
            ConnectOptions options = ConnectOptions.None;
            if ((rights & PanelAccessRights.Upload) != 0) options |= ConnectOptions.Upload;
            if ((rights & PanelAccessRights.Download) != 0) options |= ConnectOptions.Download;
            if ((rights & PanelAccessRights.LogRead) != 0) options |= ConnectOptions.LogRead;
            if ((rights & PanelAccessRights.Control) != 0) options |= ConnectOptions.Control;
            if ((rights & PanelAccessRights.Diagnostics) != 0) options |= ConnectOptions.Diagnostics;
            if ((rights & PanelAccessRights.Monitor) != 0) options |= ConnectOptions.Monitor;
            if ((rights & PanelAccessRights.FirmwareUpgrade) != 0) options |= ConnectOptions.FirmwareUpgrade;
            if ((rights & PanelAccessRights.SkipChangeEncryption) != 0) options |= ConnectOptions.SkipChangeEncryption;
            return options;
        }

        /// <summary>
        /// Drops the granted access and renegotiates the session key (ResetEncryption).
        /// </summary>
        internal void ResetLink() => ResetEncryption();

        /// <summary>
        /// The panel's time zone, as the probe read it.
        /// </summary>
        internal AtsTimeZoneInfo ObtainTimeZoneInfo() => panelTimeZoneInfo;

        internal IValueTranslator GetValueTranslator() => valueTranslator;

        /// <summary>
        /// The DGP at the address behind the panel, one per address.
        /// </summary>
        internal AtsDgpDevice AcquireDgpDevice(int address)
        {
            lock (dgpDevices)
            {
                if (!dgpDevices.TryGetValue(address, out AtsDgpDevice device))
                {
                    device = new AtsDgpDevice(panel, address);
                    dgpDevices.Add(address, device);
                }

                return device;
            }
        }

        internal AtsRasDevice AcquireRasDevice(int address)
        {
            lock (rasDevices)
            {
                if (!rasDevices.TryGetValue(address, out AtsRasDevice device))
                {
                    device = new AtsRasDevice(panel, address);
                    rasDevices.Add(address, device);
                }

                return device;
            }
        }

        /// <summary>
        /// Sends a request to a device behind the panel (a DGP or RAS) and returns its reply.
        /// </summary>
        internal IAsyncResult BeginSend(ISender sender, IMessage message, AsyncCallback callback, object state)
        {
            var result = new SendAsyncResult(GetFailureLog(), sender, message, sendTimeout, sendRetries, callback, state);
            result.Begin();
            return result;
        }

        internal IMessage EndSend(ISender sender, IAsyncResult asyncResult)
        {
            return ((SendAsyncResult)asyncResult).End();
        }

        internal IMessage ExecuteDgpMessage(AtsDgpDevice device, IMessage request)
        {
            return EndSend(device, BeginSend(device, request, null, null));
        }
    }
}

namespace BraleNix.Panel.Connection
{
    /// <summary>
    /// What the panel granted the connection (its Ats:NetworkInfo reply), for the operations that
    /// check before they run (IPanelCapabilities: the DGP data session).
    /// </summary>
    public partial class PanelConnection : IPanelCapabilities
    {
        bool IPanelCapabilities.SupportsUpload() => IsGranted("GrantedUpload");

        bool IPanelCapabilities.SupportsDownload() => IsGranted("GrantedDownload");

        bool IPanelCapabilities.SupportsControl() => IsGranted("GrantedControl");

        bool IPanelCapabilities.SupportsDiagnostics() => IsGranted("GrantedDiagnostics");

        PanelCapabilityInfo IPanelCapabilities.GetCapabilityInfo() => new PanelCapabilityInfo(Info?.Protocol ?? 0, Info?.Model);

        private bool IsGranted(string name)
        {
            IMessage granted = networkVerificationMessage;
            return granted != null && (bool)granted.GetProperty(name, 0, typeof(bool));
        }

        /// <summary>
        /// Asks the panel for access (BraleNix's upload names EndOpen so).
        /// </summary>
        internal void SendProgressEvent(PanelAccessRights rights, PanelAccessRights privileges, string resource) => EndOpen(rights, privileges, resource);
    }
}
