/*
 * Identifies a panel over a communication channel using the asynchronous Begin/End pattern, and
 * supplies static helpers that build request messages and read fields out of panel responses. Each
 * Begin must be paired with its own End: InitializeEnd expects the result of InitializeBegin, and
 * FinalizeEnd expects that of FinalizeBegin. The initialize step finishes inside its constructor.
 * The finalize step sends a ProbeRequest and then a StatusRequest on a thread-pool thread, and
 * FinalizeEnd blocks until that work ends. Response readers check the message identifier first and
 * raise ArgumentException with localized text when it does not match.
 */
using System;
using System.Net.NetworkInformation;
using BraleNix.Config;
using BraleNix.Utilities;
using UdPluginApi.Utilities;
using Ace;

namespace BraleNix.Panel.Connection.Probe
{
    public static class ProbePanel
    {
        /// <summary>
        /// Property keys used with GetProperty, SetProperty and GetPropertyStatus; every access in
        /// this class uses index 0.
        /// </summary>
        private static class ProbePropname
        {
            internal const string SoftwareVersion  = "SoftwareVersion";
            internal const string PanelId          = "PanelId";
            internal const string PanelVersion     = "PanelVersion";
            internal const string IsPanelInstalled = "IsPanelInstalled";
            internal const string DisplayName      = "DisplayName";
            internal const string LocationId       = "LocationId";
            internal const string LocationCode     = "LocationCode";
            internal const string OemCode          = "OemCode";
            internal const string MacAddress       = "MacAddress";
            internal const string Inputs           = "Inputs";
            internal const string IsConfigured     = "IsConfigured";
            internal const string IsExpander       = "IsExpander";
            internal const string MasterNodeAddress = "MasterNodeAddress";
            internal const string EncodingCode     = "EncodingCode";
            internal const string RequestPanelId   = "RequestPanelId";
            internal const string Configured       = "Configured";
            internal const string Expander         = "Expander";
            internal const string Bias             = "Bias";
            internal const string DaylightBias     = "DaylightBias";
            internal const string StandardDate     = "StandardDate";
            internal const string DaylightDate     = "DaylightDate";
            internal const string TimeZone         = "TimeZone";
        }

        /// <summary>
        /// Message identifiers: CreateMessage takes them to build requests, and the readers compare
        /// them with a response's Info.Id to decide whether it is the expected kind.
        /// </summary>
        private static class ProbeMessageId
        {
            internal const string ProbeRequest         = "ProbeRequest";
            internal const string ProbeResponse        = "ProbeResponse";
            internal const string StatusRequest        = "StatusRequest";
            internal const string AckRequest           = "AckRequest";
            internal const string PanelVersionResponse = "PanelVersionResponse";
            internal const string MasterProbeResponse  = "MasterProbeResponse";
        }

        /// <summary>
        /// A resource key rather than display text; CultureResources.GetString turns it into the
        /// message of the ArgumentException thrown for a response of the wrong kind.
        /// </summary>
        private const string WrongResponseValue = "CULTURE_MESSAGE_WRONG_RESPONSE_VALUE";

        /// <summary>
        /// The returned result is already complete and its callback has already run by the time
        /// this returns, so InitializeEnd can be called at once.
        /// </summary>
        public static IAsyncResult InitializeBegin(ICommunicationChannel channel, int timeout, int retries, AsyncCallback callback, object state)
        {
            return new InitializeAsyncResult(channel, timeout, retries, callback, state);
        }

        /// <summary>
        /// The first step of a probe on a channel the panel called in on: nothing is read ahead
        /// here, so the data handed to the second step is empty.
        /// </summary>
        private sealed class InitializeAsyncResult : IAsyncResult
        {
            private readonly object asyncState;

            /// <summary>
            /// The callback runs synchronously on the caller's thread before the constructor
            /// returns, which is why CompletedSynchronously and IsCompleted are fixed at true.
            /// </summary>
            internal InitializeAsyncResult(ICommunicationChannel channel, int timeout, int retries, AsyncCallback callback, object state)
            {
                asyncState = state;
                callback?.Invoke(this);
            }

            /// <summary>
            /// Returns a fresh zero-length array on every call and never null.
            /// </summary>
            internal byte[] End()
            {
                return new byte[0];
            }

            object IAsyncResult.AsyncState => asyncState;
            /// <summary>
            /// Each access returns a new event that is already signalled, so waiting on it never
            /// blocks.
            /// </summary>
            System.Threading.WaitHandle IAsyncResult.AsyncWaitHandle => new System.Threading.ManualResetEvent(true);
            bool IAsyncResult.CompletedSynchronously => true;
            bool IAsyncResult.IsCompleted => true;
        }

        /// <summary>
        /// The probe: the panel's identification (ProbeRequest) and its status text
        /// (StatusRequest) over the channel.
        /// </summary>
        private sealed class FinalizeAsyncResult : IAsyncResult
        {
            private readonly object asyncState;
            /// <summary>
            /// Signalled once the pool work ends, whether it succeeded or failed; End, IsCompleted
            /// and AsyncWaitHandle all depend on it.
            /// </summary>
            private readonly System.Threading.ManualResetEvent done = new System.Threading.ManualResetEvent(false);
            private DeviceDiscoveryData data;
            /// <summary>
            /// Set only in the catch block. When present, End throws it instead of returning data,
            /// even if data was already filled before the status request failed.
            /// </summary>
            private Exception failure;

            internal FinalizeAsyncResult(IUdFailureLog failureLog, byte[] probeData, ICommunicationChannel channel, int timeout, int retries, AsyncCallback callback, object state)
            {
                asyncState = state;

                // The whole exchange runs on a pool thread, so FinalizeBegin returns at once;
                // timeout and retries are passed to each BeginSend.
                System.Threading.ThreadPool.QueueUserWorkItem(delegate
                {
                    Ace.Ats.BraleNixPanel panel = new Ace.Ats.BraleNixPanel();

                    try
                    {
                        panel.Open(channel, false);

                        // The probe reply is parsed first. A reply whose Id is not ProbeResponse
                        // makes ReadDeviceDiscoveryData throw, and the status request is then
                        // never sent.
                        IMessage response = panel.EndSend(panel.BeginSend(CreateProbeRequest(), timeout, retries, null, null));

                        data = ReadDeviceDiscoveryData(response);
                        // The status reply becomes the custom identifier through ReadOptionalText,
                        // which yields null unless the reply's Id is PanelVersionResponse.
                        data.SetCustomIdentifier(ReadOptionalText(panel.EndSend(panel.BeginSend(CreateStatusRequest(), timeout, retries, null, null))));
                    }
                    catch (Exception exception)
                    {
                        // Logging happens only when a log is given and switched on; the exception
                        // is kept either way for End.
                        if (failureLog != null && failureLog.LogOn)
                        {
                            failureLog.Write(exception.ToString());
                        }

                        failure = exception;
                    }

                    // The event is set before the callback runs, so a callback that calls
                    // FinalizeEnd returns without blocking.
                    done.Set();
                    callback?.Invoke(this);
                });
            }

            /// <summary>
            /// Blocks the calling thread until the pool work finishes.
            /// </summary>
            internal DeviceDiscoveryData End()
            {
                done.WaitOne();

                if (failure != null)
                {
                    throw failure;
                }

                return data;
            }

            object IAsyncResult.AsyncState => asyncState;
            System.Threading.WaitHandle IAsyncResult.AsyncWaitHandle => done;
            bool IAsyncResult.CompletedSynchronously => false;
            /// <summary>
            /// WaitOne(0) polls the event without blocking.
            /// </summary>
            bool IAsyncResult.IsCompleted => done.WaitOne(0);
        }

        /// <summary>
        /// ar must be the result of InitializeBegin.
        /// </summary>
        public static byte[] InitializeEnd(IAsyncResult ar)
        {
            return (ar as InitializeAsyncResult).End();
        }

        /// <summary>
        /// failureLog may be null; failures are then only kept for FinalizeEnd to rethrow.
        /// </summary>
        public static IAsyncResult FinalizeBegin(IUdFailureLog failureLog, byte[] probeData, ICommunicationChannel channel, int timeout, int retries, AsyncCallback callback, object state)
        {
            return new FinalizeAsyncResult(failureLog, probeData, channel, timeout, retries, callback, state);
        }

        /// <summary>
        /// ar must be the result of FinalizeBegin; this blocks until the probe ends and rethrows
        /// any failure it recorded.
        /// </summary>
        public static DeviceDiscoveryData FinalizeEnd(IAsyncResult ar)
        {
            return (ar as FinalizeAsyncResult).End();
        }

        /// <summary>
        /// Only the panel id is read, after VerifyResponse confirms the message is a ProbeResponse.
        /// </summary>
        internal static string ReadName(IMessage response)
        {
            VerifyResponse(response);
            return (string)response.GetProperty(ProbePropname.PanelId, 0, typeof(string));
        }

        /// <summary>
        /// Copies identity fields from a configuration message into an outgoing probe. PanelId goes
        /// to RequestPanelId, the version string is reduced to its protocol number, and
        /// IsConfigured becomes 1 or 0 in Configured. Expander is written only when IsExpander has
        /// Valid status, so a configuration without that property leaves Expander unset.
        /// </summary>
        internal static void WriteMessageProperties(IMessageFactory probe, IMessage configuration)
        {
            probe.SetProperty(ProbePropname.RequestPanelId, 0, configuration.GetProperty(ProbePropname.PanelId, 0, null));
            probe.SetProperty(ProbePropname.SoftwareVersion, 0, (int)(new PanelVersion((string)configuration.GetProperty(ProbePropname.PanelVersion, 0, typeof(string)))).Protocol);
            probe.SetProperty(ProbePropname.LocationId, 0, configuration.GetProperty(ProbePropname.LocationId, 0, null));
            probe.SetProperty(ProbePropname.Configured, 0, (bool)configuration.GetProperty(ProbePropname.IsConfigured, 0, typeof(bool)) ? 1 : 0);
            if (PropertyStatus.Valid == configuration.GetPropertyStatus(ProbePropname.IsExpander, 0))
            {
                probe.SetProperty(ProbePropname.Expander, 0, (bool)configuration.GetProperty(ProbePropname.IsExpander, 0, typeof(bool)) ? 1 : 0);
            }
        }

        internal static DeviceDiscoveryData ReadDeviceDiscoveryData(IMessage probe)
        {
            VerifyResponse(probe);
            IMessageFactory factory = probe.Factory;
            int encodingCode = (int)probe.GetProperty(ProbePropname.EncodingCode, 0, typeof(int));
            string encodingString = DeviceDiscoveryData.SelectEncoding(encodingCode);
            // The encoding is put on the message's factory before any string property is read;
            // when SelectEncoding gives null for the code, ASCII is used.
            factory.Encoding = (null == encodingString) ? System.Text.Encoding.ASCII : System.Text.Encoding.GetEncoding(encodingString);
            string panelId = (string)probe.GetProperty(ProbePropname.PanelId, 0, typeof(string));
            PanelVersion panelVersion = new PanelVersion((string)probe.GetProperty(ProbePropname.PanelVersion, 0, typeof(string)));
            string displayName = (string)probe.GetProperty(ProbePropname.DisplayName, 0, typeof(string));
            string locationCode = (string)probe.GetProperty(ProbePropname.LocationCode, 0, typeof(string));
            int? locationId = (int?)probe.GetProperty(ProbePropname.LocationId, 0, typeof(int));
            PhysicalAddress macAddress = PhysicalAddress.None;
            int oemCode = (int)probe.GetProperty(ProbePropname.OemCode, 0, typeof(int));
            byte[] addressBytes = (byte[])probe.GetProperty(ProbePropname.MacAddress, 0, typeof(byte[]));
            // When every address byte is zero, macAddress stays PhysicalAddress.None instead of
            // becoming an all-zero address.
            if (Array.Exists(addressBytes, b => 0 != b))
            {
                macAddress = new PhysicalAddress(addressBytes);
            }

            // Newer fields are read only when the panel's protocol number reaches each threshold,
            // and otherwise default to false or 0. For example, protocol 4004 reads IsConfigured
            // and IsExpander but leaves inputs at 0, and protocol 1999 reads neither flag.
            bool configured = (2000 <= (int)panelVersion.Protocol) ? (bool)probe.GetProperty(ProbePropname.IsConfigured, 0, typeof(bool)) : false;
            bool expander = (4004 <= (int)panelVersion.Protocol) ? (bool)probe.GetProperty(ProbePropname.IsExpander, 0, typeof(bool)) : false;
            // Inputs needs both a protocol number of 4005 or higher and a non-null property value.
            // The property is fetched twice: once for the null check and once for the value.
            int inputs = (4005 <= (int)panelVersion.Protocol && null != probe.GetProperty(ProbePropname.Inputs, 0, typeof(int))) ? (int)probe.GetProperty(ProbePropname.Inputs, 0, typeof(int)) : 0;

            DeviceDiscoveryData info = new DeviceDiscoveryData(panelId, panelVersion, displayName, encodingCode, locationCode, locationId, oemCode, macAddress, inputs);
            info.SetFlexibleNumbering(configured);
            info.SetExtendedMode(expander);

            return info;
        }

        /// <summary>
        /// Reads the five time zone fields without checking the message Id; each int cast needs its
        /// property to be present.
        /// </summary>
        internal static AtsTimeZoneInfo ReadTimeZoneInfo(IMessage panelConfiguration)
        {
            int bias = (int)panelConfiguration.GetProperty(ProbePropname.Bias, 0, typeof(int));
            int dayLightBias = (int)panelConfiguration.GetProperty(ProbePropname.DaylightBias, 0, typeof(int));
            int standardDate = (int)panelConfiguration.GetProperty(ProbePropname.StandardDate, 0, typeof(int));
            int dayLightDate = (int)panelConfiguration.GetProperty(ProbePropname.DaylightDate, 0, typeof(int));
            int timeZone = (int)panelConfiguration.GetProperty(ProbePropname.TimeZone, 0, typeof(int));

            return new AtsTimeZoneInfo(bias, dayLightBias, standardDate, dayLightDate, timeZone);
        }

        /// <summary>
        /// Returns null when there is no message, no Info, or an Id other than
        /// PanelVersionResponse, so a reply of another kind is ignored rather than rejected. A
        /// matching reply without IsPanelInstalled gives an empty string.
        /// </summary>
        internal static string ReadOptionalText(IMessage masterProbe)
        {
            if (null == masterProbe ||
                null == masterProbe.Info ||
                !ProbeMessageId.PanelVersionResponse.Equals(masterProbe.Info.Id))
            {
                return null;
            }

            return (string)masterProbe.GetProperty(ProbePropname.IsPanelInstalled, 0, typeof(string)) ?? String.Empty;
        }

        /// <summary>
        /// Unlike ReadOptionalText, a reply of the wrong kind throws ArgumentException. Only a
        /// missing message or Info yields null, and a MasterProbeResponse without MasterNodeAddress
        /// yields an empty string.
        /// </summary>
        internal static string ReadRequiredText(IMessage masterProbe)
        {
            if (null == masterProbe ||
                null == masterProbe.Info)
            {
                return null;
            }
            else if (!ProbeMessageId.MasterProbeResponse.Equals(masterProbe.Info.Id))
            {
                throw new ArgumentException(CultureResources.GetString(WrongResponseValue));
            }

            return (string)masterProbe.GetProperty(ProbePropname.MasterNodeAddress, 0, typeof(string)) ?? String.Empty;
        }

        /// <summary>
        /// Each call creates a new message from the default factory, so no request object is shared
        /// between sends.
        /// </summary>
        internal static IMessage CreateProbeRequest()
        {
            return MessageFactories.GetDefault().CreateMessage(ProbeMessageId.ProbeRequest);
        }

        internal static IMessage CreateStatusRequest()
        {
            return MessageFactories.GetDefault().CreateMessage(ProbeMessageId.StatusRequest);
        }

        internal static IMessage CreateAckRequest()
        {
            return MessageFactories.GetDefault().CreateMessage(ProbeMessageId.AckRequest);
        }

        /// <summary>
        /// Expects probe and its Info to be non-null; any Id other than ProbeResponse throws
        /// ArgumentException.
        /// </summary>
        private static void VerifyResponse(IMessage probe)
        {
            if (!ProbeMessageId.ProbeResponse.Equals(probe.Info.Id))
            {
                throw new System.ArgumentException(CultureResources.GetString(WrongResponseValue));
            }
        }

        /// <summary>
        /// Computes 500 + 14 × (panelId − nonce) + nonce. For panelId 3 and nonce 1 this is 500 +
        /// 28 + 1 = 529; equal inputs give 500 + nonce.
        /// </summary>
        internal static int ComputeAddress(int panelId, int nonce)
        {
            return 500 + 14 * (panelId - nonce) + nonce;
        }

        /// <summary>
        /// Query of the panel's protocol number (joined from EvteTix 014's ProbePanel, for PanelConnection's call).
        /// </summary>
        internal static IMessage CreateQueryProtocol()
        {
            return MessageFactories.GetDefault().CreateMessage("ProtocolRequest");
        }

        /// <summary>
        /// Unlike the probe readers, this reads Protocol without checking the reply's Id, and the
        /// int cast needs the property to be present.
        /// </summary>
        internal static int ReadProtocol(IMessage response)
        {
            return (int)response.GetProperty("Protocol", 0, typeof(int));
        }
    }
}
