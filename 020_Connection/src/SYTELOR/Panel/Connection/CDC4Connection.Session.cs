using System;
using System.IO;
using System.Threading.Tasks;
using SYTELOR.Utilities;

namespace SYTELOR.Panel.Connection
{
    // The members of CDC4Connection its sessions and commands call that CDC4Connection.cs lacks, written from
    // their callers: the exchange of a message given by its data (PanelCommandBase) and the live events a command
    // & control session hands to its observer (PanelControlSession).
    public partial class CDC4Connection
    {
        /// <summary>
        /// Rebuilds the message from its data through the connection's message factory and sends it; the task
        /// gives the panel's reply (null when the exchange failed).
        /// </summary>
        Task<Ace.IMessage> IPanelConnection.CreateMessage(string id, byte[] data)
        {
            Ace.IMessage message;
            using (var stream = new MemoryStream(data))
            {
                message = msgFactory.LoadMessage(stream);
            }
            return SendMessage(message);
        }

        /// <summary>
        /// Starts sending a request to the panel, with the connection's timeout and retries.
        /// </summary>
        internal IAsyncResult BeginSendRequest(Ace.IMessage message)
        {
            return cdcPanel.BeginSend(message, probeSettings.Timeout, probeSettings.Retries, null, null);
        }

        /// <summary>
        /// Waits for the panel's reply to a request BeginSendRequest started.
        /// </summary>
        internal Ace.IMessage EndSendRequest(IAsyncResult result)
        {
            return cdcPanel.EndSend(result);
        }

        /// <summary>
        /// Exchanges a request with a device behind the panel, with the connection's timeout and retries.
        /// </summary>
        internal Ace.IMessage ExecuteDgpMessage(Ace.Ats.AtsDgpDevice device, Ace.IMessage request)
        {
            return device.EndSend(device.BeginSend(request, probeSettings.Timeout, probeSettings.Retries, null, null));
        }

        /// <summary>
        /// Hands the panel's live events to the listener (null stops them).
        /// </summary>
        internal void SetLiveEventListener(ILiveEventListener listener)
        {
            liveEventListener.SetListener(listener);
            liveEventListener.SetEnabled(listener != null);
        }
    }
}
