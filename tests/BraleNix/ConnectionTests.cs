extern alias BraleNixParts;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using Ace;
using Ace.Communication;
using AcePanel;
using BraleNixParts::BraleNix.Panel.Connection;
using global::BraleNix.Utilities;
using UdPluginApi.Utilities;
using Xunit;

namespace BraleNix.Tests
{
    /// <summary>
    /// The BraleNix panel connection (006's PanelConnection, joined from EvteTix's) against the panel
    /// stand-in on 127.0.0.1: it accepts the panel (probe, status, time zone) and disconnects. Its
    /// messages come from the link's driver file (Ace.Ats.drv beside the assemblies, in 065's format),
    /// which the connection shares with the probe, written here with the names the code uses; the
    /// command and control session's access request (Ats:ChangeAccess) too.
    /// </summary>
    [Collection("BraleNix panel link")]
    public sealed class ConnectionTests : IPanelConnectionEvents, IPanelStatusObserver, IUdFailureLog, IDisposable
    {
        private readonly PanelStandIn panel = new PanelStandIn(0);
        private readonly string driver = Path.Combine(Path.GetDirectoryName(typeof(Ace.Messages.MessageDriverLoader).Assembly.Location), MessageFactories.DriverFileName);
        private ICommunicationChannel channel;

        public ConnectionTests()
        {
            WriteLinkDriver(driver);
        }

        public void Dispose()
        {
            (channel as IDisposable)?.Dispose();
            panel.Dispose();
            File.Delete(driver);
        }

        /// <summary>
        /// The link's driver file: the probe's messages (also ProbeTests') and the connection's.
        /// </summary>
        internal static void WriteLinkDriver(string path)
        {
            LinkDriver(15).Save(path);
        }

        /// <summary>
        /// The link's messages, with a factory record of the size given (its first 15 bytes are the
        /// probe's), to which other tests add their own.
        /// </summary>
        internal static DriverImage LinkDriver(int factorySize)
        {
            return new DriverImage(Ace.Ats.BraleNixPanel.ProtocolType)
                .Add("ProbeRequest", 0x50, 2)
                .Add("ProbeResponse", 0x51, 52)
                    .With("EncodingCode", DriverValue.Unsigned, 2, 1).With("PanelId", DriverValue.Bytes, 3, 9)
                    .With("PanelVersion", DriverValue.Bytes, 12, 9).With("DisplayName", DriverValue.Bytes, 21, 9)
                    .With("LocationCode", DriverValue.Bytes, 30, 5).With("LocationId", DriverValue.Unsigned, 35, 2)
                    .With("OemCode", DriverValue.Unsigned, 37, 1).With("MacAddress", DriverValue.Bytes, 38, 7)
                    .With("IsConfigured", DriverValue.Unsigned, 45, 1).With("Bias", DriverValue.Unsigned, 46, 1)
                    .With("DaylightBias", DriverValue.Unsigned, 47, 1).With("StandardDate", DriverValue.Unsigned, 48, 1)
                    .With("DaylightDate", DriverValue.Unsigned, 49, 1).With("TimeZone", DriverValue.Unsigned, 50, 1)
                    .With("IsExpander", DriverValue.Unsigned, 51, 1)
                .Add("StatusRequest", 0x52, 2)
                .Add("PanelVersionResponse", 0x53, 8).With("IsPanelInstalled", DriverValue.Bytes, 2, 6)
                .Add("Ats:Disconnect", 0x60, 2)
                .Add("Ats:ChangeAccess", 0x61, 18)
                    .With("PinCode", DriverValue.Bytes, 2, 7).With("Download", DriverValue.Unsigned, 9, 1).With("Upload", DriverValue.Unsigned, 10, 1)
                    .With("LogRead", DriverValue.Unsigned, 11, 1).With("Control", DriverValue.Unsigned, 12, 1).With("Diagnostics", DriverValue.Unsigned, 13, 1)
                    .With("Monitor", DriverValue.Unsigned, 14, 1).With("Set_UserMode", DriverValue.Unsigned, 15, 1).With("AccessCode", DriverValue.Unsigned, 16, 1)
                    .With("Command", DriverValue.Unsigned, 17, 1)
                .Add("Ats:AccessGranted", 0x62, 2)
                .Add("ProtocolRequest", 0x63, 2)
                .Add("ProtocolResponse", 0x64, 4).With("Protocol", DriverValue.Unsigned, 2, 2)
                .Add("Ats:QueryNetworkInfo", 0x65, 2)
                .Add("Ats:NetworkInfo", 0x66, 8)
                    .With("GrantedUpload", DriverValue.Unsigned, 2, 1).With("GrantedDownload", DriverValue.Unsigned, 3, 1).With("GrantedLogRead", DriverValue.Unsigned, 4, 1)
                    .With("GrantedControl", DriverValue.Unsigned, 5, 1).With("GrantedDiagnostics", DriverValue.Unsigned, 6, 1).With("GrantedMonitor", DriverValue.Unsigned, 7, 1)
                .Add("FirmwareUpgradeStart", 0x70, 31).With("Target", DriverValue.Unsigned, 2, 2)
                    .With("Pcb", DriverValue.Bytes, 4, 9).With("UserName", DriverValue.Bytes, 13, 9).With("UserCode", DriverValue.Bytes, 22, 9)
                .Add("FirmwareUpgradeAck", 0x71, 2)
                .Add("FirmwareUpgradeBlock", 0x72, 137).With("Target", DriverValue.Unsigned, 2, 2)
                    .With("Offset", DriverValue.Unsigned, 4, 4).With("Data", DriverValue.Bytes, 8, 129)
                .Add("FirmwareUpgradeEnd", 0x74, 4).With("Target", DriverValue.Unsigned, 2, 2)
                .Factory(factorySize).With("RequestPanelId", DriverValue.Bytes, 0, 8).With("SoftwareVersion", DriverValue.Unsigned, 8, 4)
                    .With("LocationId", DriverValue.Unsigned, 12, 1).With("Configured", DriverValue.Unsigned, 13, 1).With("Expander", DriverValue.Unsigned, 14, 1);
        }

        /// <summary>
        /// The panel's answers to the probe, its status and the disconnect (an ATS4500, protocol
        /// MR_1.5, configured, with a time zone).
        /// </summary>
        internal static void AnswerProbe(PanelStandIn panel)
        {
            panel.Answer(0x50, new byte[] { 0x51, 50, 1 }
                .Concat(Text("ATS4500", 9)).Concat(Text("MR_1.5", 9)).Concat(Text("12345678", 9)).Concat(Text("Hall", 5))
                .Concat(new byte[] { 0, 7, 2 }).Concat(new byte[] { 6, 0, 1, 2, 0xA1, 0xA2, 0xA3 })
                .Concat(new byte[] { 1, 0, 2, 5, 9, 5, 0 }).ToArray());
            panel.Answer(0x52, new byte[] { 0x53, 6 }.Concat(Text("yes", 6)).ToArray());
            panel.Answer(0x60, new byte[] { 0x60, 0 });
        }

        internal static byte[] Text(string text, int size)
        {
            var field = new byte[size];
            field[0] = (byte)text.Length;
            Encoding.ASCII.GetBytes(text).CopyTo(field, 1);
            return field;
        }

        /// <summary>
        /// Accepting reads the panel's identity and status and keeps them as the connection's
        /// information; disconnecting sends Ats:Disconnect and forgets them.
        /// </summary>
        [Fact]
        public void ConnectionAcceptsThePanelAndDisconnects()
        {
            using (var connection = Accept(out DeviceDiscoveryData accepted))
            {

                Assert.Same(accepted, connection.Info);
                Assert.Equal("ATS4500", connection.Info.Model);
                Assert.Equal("yes", connection.Info.CustomIdentifier);

                connection.Disconnect();

                Assert.Null(connection.Info);
                Assert.Equal(new byte[] { 0x50, 0x52, 0x60 }, panel.Requests.Select(request => request[0]).Where(code => code >= 0x50));
            }
        }

        private PanelConnection Accept(out DeviceDiscoveryData accepted)
        {
            AnswerProbe(panel);
            channel = new TcpCommunicationChannel("127.0.0.1", panel.Port);

            var connection = new PanelConnection(this, null, null, 1, this);
            DeviceDiscoveryData found = null;
            connection.BindConnection(channel);
            connection.EndAcceptConnection(connection.BeginAcceptConnection(5000, 0, PanelConnection.ConnectionFlags.None, data => found = data, null, null));
            accepted = found;
            return connection;
        }

        /// <summary>
        /// Command and control asks the panel for control and monitor access with the PIN of the
        /// plug-in's credentials (their code), re-reads the panel and checks the granted rights; a
        /// panel that doesn't grant control refuses the session.
        /// </summary>
        [Fact]
        public void CommandAndControlAsksForAccessWithThePin()
        {
            using (var connection = Accept(out _))
            {
                panel.Answer(0x61, new byte[] { 0x62, 0 });
                panel.Answer(0x63, new byte[] { 0x64, 2, 0x0F, 0xA4 });
                panel.Answer(0x65, new byte[] { 0x66, 6, 0, 0, 0, 1, 0, 1 }, new byte[] { 0x66, 6, 0, 0, 0, 0, 0, 1 });

                ((IActiveSystemControl)connection).StartCommandAndControl(this);

                Assert.True(((IActiveSystemControl)connection).IsActive);
                Assert.Equal(4004, connection.Info.Protocol);
                byte[] access = panel.Requests.Single(request => request[0] == 0x61);
                Assert.Equal(Text("1234", 7), access.Skip(2).Take(7).ToArray());
                Assert.Equal(new byte[] { 0, 0, 0, 1, 0, 1 }, access.Skip(9).Take(6).ToArray());

                ((IActiveSystemControl)connection).StopCommandAndControl();
                Assert.Throws<NoAccessOnConnectException>(() => ((IActiveSystemControl)connection).StartCommandAndControl(this));
            }
        }

        /// <summary>
        /// Writing the configuration (the device class's write and the transfer dialog's) asks the
        /// panel for upload access only, then stops at the model's synchronisation definition: the
        /// family's definition files are not in the tree.
        /// </summary>
        [Fact]
        public void WriteAsksForUploadAccessAndStopsAtTheDefinition()
        {
            using (var connection = Accept(out _))
            {
                panel.Answer(0x61, new byte[] { 0x62, 0 });
                panel.Answer(0x63, new byte[] { 0x64, 2, 0x0F, 0xA4 });
                panel.Answer(0x65, new byte[] { 0x66, 6, 1, 0, 0, 0, 0, 0 });

                Exception stop = Record.Exception(() => connection.SelectedWrite(null, null, false, true, false, false));

                Assert.IsType<FileNotFoundException>(stop);
                byte[] access = panel.Requests.Single(request => request[0] == 0x61);
                Assert.Equal(new byte[] { 0, 1, 0, 0, 0, 0 }, access.Skip(9).Take(6).ToArray());
            }
        }

        /// <summary>
        /// A firmware upgrade (a protocol package, or a door controller's file with its CDC number)
        /// asks the panel for upload access, then sends the image in blocks of 128 bytes between a
        /// start and an end, each answered before the next.
        /// </summary>
        [Fact]
        public void UpgradeSendsTheImageInBlocksAfterUploadAccess()
        {
            using (var connection = Accept(out _))
            {
                panel.Answer(0x61, new byte[] { 0x62, 0 });
                panel.Answer(0x63, new byte[] { 0x64, 2, 0x0F, 0xA4 });
                panel.Answer(0x65, new byte[] { 0x66, 6, 1, 0, 0, 0, 0, 0 });
                foreach (byte code in new byte[] { 0x70, 0x72, 0x74 }) panel.Answer(code, new byte[] { 0x71, 0 });
                byte[] image = Enumerable.Range(0, 300).Select(value => (byte)value).ToArray();

                connection.CDCUpgrade(null, image, 3, "PCB-2", string.Empty, string.Empty);

                byte[][] sent = panel.Requests.Where(request => request[0] >= 0x61 && request[0] != 0x63 && request[0] != 0x65).ToArray();
                Assert.Equal(new byte[] { 0x61, 0x70, 0x72, 0x72, 0x72, 0x74 }, sent.Select(request => request[0]));
                Assert.Equal(new byte[] { 0, 3 }, sent[1].Skip(2).Take(2));
                Assert.Equal(Text("PCB-2", 9), sent[1].Skip(4).Take(9));
                Assert.Equal(new byte[] { 0, 0, 1, 0, 44 }, sent[4].Skip(4).Take(5));
                Assert.Equal(image.Skip(256), sent[4].Skip(9).Take(44));
            }
        }

        /// <summary>
        /// The panel-master synchronisation (EvteTix's job framework, joined) asks for download and
        /// upload access, then stops at the model's definition.
        /// </summary>
        [Fact]
        public void PanelMasterSynchronisationStopsAtTheDefinition()
        {
            using (var connection = Accept(out _))
            {
                panel.Answer(0x61, new byte[] { 0x62, 0 });
                panel.Answer(0x63, new byte[] { 0x64, 2, 0x0F, 0xA4 });
                panel.Answer(0x65, new byte[] { 0x66, 6, 1, 1, 0, 0, 1, 0 });

                Exception stop = Record.Exception(() => connection.SynchronizationPanelMaster(null, null));

                Assert.IsType<FileNotFoundException>(stop);
                byte[] access = panel.Requests.Single(request => request[0] == 0x61);
                Assert.Equal(new byte[] { 1, 1 }, access.Skip(9).Take(2).ToArray());
            }
        }

        void IPanelStatusObserver.UpdateDeviceFlags(int deviceType, int deviceIndex, IDictionary<string, bool> deviceFlags) { }
        void IPanelStatusObserver.UpdateAlarms(PanelStatusEvent[] alarms) { }
        void IPanelStatusObserver.UpdateTime(TimeSpan timeSpan, int startMonth, int startWeek, int endMonth, int endWeek, int utc) { }
        bool IPanelStatusObserver.LogEvent(DateTime timeStamp, int uniqueId, int type, int eventId, int eventSource, int sourceId, string eventText, int? area, long? details) => true;
        void IPanelStatusObserver.Cancelled(Exception reason) { }
        void IPanelStatusObserver.Warn(Exception warning) { }
        void IPanelStatusObserver.Restarted() { }

        void IPanelConnectionEvents.VerifyConfiguration(IDeviceDiscoveryData onlineInfo, Action<Exception> warn, bool upload, bool download) { }
        void IPanelConnectionEvents.CommunicationTimeout(string message) { }
        void IPanelConnectionEvents.AppLogInfo(string message) { }
        string IPanelConnectionEvents.ReadConfigurationSetting(string name) => null;
        int IPanelConnectionEvents.ReadConfigurationSetting(string name, int defaultValue) => defaultValue;
        byte[] IPanelConnectionEvents.GetMasterEncryptionKey(EncryptionMode mode) => null;
        KeyValuePair<string, string> IPanelConnectionEvents.GetCredentials(Action<Exception> warn) => new KeyValuePair<string, string>("1234", "installer");
        bool IPanelConnectionEvents.CommonUsers() => false;
        void IPanelConnectionEvents.ChangeSystemIdentifier(DeviceDiscoveryData deviceInfo) { }
        bool IUdFailureLog.LogOn => false;
        void IUdFailureLog.Write(string message) { }
    }
}
