// Joined from EvteTix 014 (Probe/ProbePanel.cs: InitializeAsyncResult, FinalizeAsyncResult, as joined into
// IXRIREL 047) in the form ZENBEZA's ProbePanel calls them: the first stage sends the probe request and
// hands its reply on as stored message bytes, the second reads the discovery data from them and asks
// the panel's status text.
using System;
using System.IO;
using System.Threading;
using Ace;
using Ace.Ats;
using UdPluginApi.Utilities;

namespace ZENBEZA.Panel.Connection.Probe
{
    /// <summary>
    /// The probe's first stage: the panel's reply to the probe request, stored by the message factory.
    /// </summary>
    internal sealed class InitializeOperation : IAsyncResult
    {
        private readonly object asyncState;
        private readonly ManualResetEvent done = new ManualResetEvent(false);
        private byte[] result;
        private Exception failure;

        internal InitializeOperation(ICommunicationChannel channel, IMessageFactoryProvider factoryProvider, int timeout, int retries, AsyncCallback callback, object state)
        {
            asyncState = state;
            ThreadPool.QueueUserWorkItem(delegate
            {
                BraleNixPanel panel = new BraleNixPanel();
                try
                {
                    panel.Open(channel, false);
                    IMessage request = ProbePanel.CreateProbeMessage(factoryProvider);
                    // The probe timeout is never below 8000 ms, as the connection's accept.
                    IMessage response = panel.EndSend(panel.BeginSend(request, Math.Max(timeout, 8000), retries, null, null));
                    using (MemoryStream buffer = new MemoryStream())
                    {
                        response.Factory.StoreMessage(buffer, response);
                        result = buffer.ToArray();
                    }
                }
                catch (Exception exception)
                {
                    failure = exception;
                }
                finally
                {
                    panel.Close();
                }

                done.Set();
                callback?.Invoke(this);
            });
        }

        internal byte[] GetResult()
        {
            done.WaitOne();
            if (failure != null)
                throw failure;
            return result;
        }

        object IAsyncResult.AsyncState => asyncState;
        WaitHandle IAsyncResult.AsyncWaitHandle => done;
        bool IAsyncResult.CompletedSynchronously => false;
        bool IAsyncResult.IsCompleted => done.WaitOne(0);
    }

    /// <summary>
    /// The probe's second stage: the discovery data of the first stage's reply, with the panel's
    /// status text as its custom identifier.
    /// </summary>
    internal sealed class FinalizeOperation : IAsyncResult
    {
        private readonly object asyncState;
        private readonly ManualResetEvent done = new ManualResetEvent(false);
        private DeviceDiscoveryData result;
        private Exception failure;

        internal FinalizeOperation(byte[] probeData, ICommunicationChannel channel, IUdFailureLog failureLog, IMessageFactoryProvider factoryProvider, int timeout, int retries, AsyncCallback callback, object state)
        {
            asyncState = state;
            ThreadPool.QueueUserWorkItem(delegate
            {
                BraleNixPanel panel = new BraleNixPanel();
                try
                {
                    IMessage probeResponse;
                    using (MemoryStream buffer = new MemoryStream(probeData))
                        probeResponse = factoryProvider.GetMessageFactory().LoadMessage(buffer);
                    result = ProbePanel.ReadDiscoveryData(probeResponse);

                    panel.Open(channel, false);
                    IMessage status = panel.EndSend(panel.BeginSend(ProbePanel.CreateStatusMessage(factoryProvider), Math.Max(timeout, 8000), retries, null, null));
                    result.SetCustomIdentifier(ProbePanel.ReadOptionalText(status));
                }
                catch (Exception exception)
                {
                    if (failureLog != null && failureLog.LogOn)
                        failureLog.Write(exception.ToString());
                    failure = exception;
                }
                finally
                {
                    panel.Close();
                }

                done.Set();
                callback?.Invoke(this);
            });
        }

        internal DeviceDiscoveryData GetResult()
        {
            done.WaitOne();
            if (failure != null)
                throw failure;
            return result;
        }

        object IAsyncResult.AsyncState => asyncState;
        WaitHandle IAsyncResult.AsyncWaitHandle => done;
        bool IAsyncResult.CompletedSynchronously => false;
        bool IAsyncResult.IsCompleted => done.WaitOne(0);
    }
}
