extern alias Ixrirel;
using System;
using System.IO;
using System.Linq;
using System.Text;
using Ace;
using Ace.Communication;
using AcePanel;
using Ixrirel::IXRIREL.Panel.Connection;
using Ixrirel::IXRIREL.Panel.Connection.Probe;
using IXRIREL.Utilities;
using UdPluginApi.Utilities;
using Xunit;

namespace IXRIREL.Tests
{
    /// <summary>
    /// The IXRIREL panel link (047's ProbePanel and PanelConnection, joined from EvteTix 014) against the
    /// panel stand-in on 127.0.0.1. The probe's messages come from the link's driver file (Ace.Ats.drv
    /// next to Ace.Messages), the connection's from the family's (IXRIREL\IXRIREL.Panel.Connection.dll
    /// beside the assembly), both written in 065's format with the messages and properties the code names (EvteTix's files: the link is joined from 014).
    /// </summary>
    // Both write the family driver file beside the assemblies: not in parallel.
    [Collection("IXRIREL driver file")]
    public sealed class ConnectionTests : IPanelConnectionEvents, IUdFailureLog, IDisposable
    {
        private readonly PanelStandIn panel = new PanelStandIn(0);
        private readonly string linkDriver = Path.Combine(Path.GetDirectoryName(typeof(global::Ace.Messages.MessageDriverLoader).Assembly.Location), MessageFactories.DriverFileName);
        private readonly string familyDriver = Path.Combine(Path.GetDirectoryName(new Uri(typeof(PanelConnection).Assembly.EscapedCodeBase).LocalPath), "IXRIREL", "IXRIREL.Panel.Connection.dll");
        private ICommunicationChannel channel;

        public ConnectionTests()
        {
            global::Tests.EvteTix.ConnectionTests.WriteLinkDriver(linkDriver);
            Directory.CreateDirectory(Path.GetDirectoryName(familyDriver));
            WriteFamilyDriver(familyDriver);

            // The panel's answers: model ATS1000, version A_1.4, MAC 00:0A:0B:0C:0D:0E, status text SITE-3.
            byte[] identity = new byte[54];
            identity[0] = 0x41;
            identity[1] = 52;
            Text(identity, 3, "ATS1000");
            Text(identity, 11, "A_1.4");
            Text(identity, 23, "Hall");
            Text(identity, 32, "L1");
            new byte[] { 0, 0x0A, 0x0B, 0x0C, 0x0D, 0x0E, 0, 0, 2, 5, 9, 5 }.CopyTo(identity, 41);
            identity[40] = 6;
            panel.Answer(0x40, identity);
            byte[] status = new byte[11];
            status[0] = 0x43;
            status[1] = 9;
            Text(status, 2, "SITE-3");
            panel.Answer(0x42, status);
            panel.Answer(0x50, new byte[] { 0x50, 0 });
            channel = new TcpCommunicationChannel("127.0.0.1", panel.Port);
        }

        public void Dispose()
        {
            (channel as IDisposable)?.Dispose();
            panel.Dispose();
            File.Delete(linkDriver);
            Directory.Delete(Path.GetDirectoryName(familyDriver), true);
        }

        /// <summary>
        /// The family's driver file, as every IXRIREL test that makes a connection writes it: EvteTix's messages (the
        /// link is joined from 014) and the request of the master-key change (BuildRequestCommand, its two 12-byte
        /// values). One content for all: the connections keep the driver first loaded while it is referenced
        /// (MessageFactoryProvider).
        /// </summary>
        internal static void WriteFamilyDriver(string path)
        {
            global::Tests.EvteTix.ConnectionTests.FamilyDriver()
                .Add("AutoConfigureRequest", 0x54, 37).With("Mode", DriverValue.Bytes, 2, 9).With("MacAddress", DriverValue.Bytes, 11, 13).With("VersionNo", DriverValue.Bytes, 24, 13)
                .Save(path);
        }

        private static void Text(byte[] message, int offset, string text)
        {
            message[offset] = (byte)text.Length;
            Encoding.ASCII.GetBytes(text).CopyTo(message, offset + 1);
        }

        /// <summary>
        /// The probe in the two steps 001's ProbeHelper runs reaches the panel and reads its identity,
        /// then stops where IXRIREL's PanelVersion checks the firmware text against its pattern: the pattern
        /// is a hidden string (ResourceStrings.LookupString(1723671106), 049 SerializableInformation.cs:23).
        /// </summary>
        [Fact]
        public void ProbeStopsAtTheHiddenFirmwarePattern()
        {
            byte[] packet = ProbePanel.InitializeEnd(ProbePanel.InitializeBegin(this, channel, 5000, 0, null, null));
            IAsyncResult probe = ProbePanel.FinalizeBegin(this, packet, channel, 5000, 0, null, null);

            Assert.Equal("A_1.4", Assert.Throws<ArgumentOutOfRangeException>(() => ProbePanel.FinalizeEnd(probe)).ActualValue);
            Assert.Equal(new byte[] { 0x40 }, panel.Requests.Select(request => request[0]));
        }

        /// <summary>
        /// Accepting the panel sends the probe over the bound channel and stops at the same check,
        /// leaving the connection without information.
        /// </summary>
        [Fact]
        public void AcceptStopsAtTheHiddenFirmwarePattern()
        {
            using (var connection = new PanelConnection(1, this))
            {
                DeviceDiscoveryData accepted = null;
                connection.BindConnection(channel);
                IAsyncResult accept = connection.BeginAcceptConnection(5000, 0, true, data => accepted = data, null, null);

                Assert.Throws<ArgumentOutOfRangeException>(() => connection.EndAcceptConnection(accept));
                Assert.Null(accepted);
                Assert.Null(connection.Info);
                Assert.Equal(new byte[] { 0x40 }, panel.Requests.Select(request => request[0]).Where(code => code >= 0x40));
            }
        }

        private sealed class Connection : UdPluginApi.Framework.IUdConnection
        {
            internal Connection(ICommunicationChannel channel) => Channel = channel;
            public object Channel { get; }
            public UdPluginApi.Plugin.IUdDeviceInfo ProbeInfo => null;
            public string Parameters => string.Empty;
            public UdPluginApi.Data.UdConnectionType Type => default(UdPluginApi.Data.UdConnectionType);
            public UdPluginApi.Data.UdConnectionMode Mode => UdPluginApi.Data.UdConnectionMode.RS232;
            public bool IsReliable => true;
            public int Speed => 0;
            public int Delay => 0;
            public void Disconnect() { }
        }

        /// <summary>
        /// The plug-in's own probe (IUdProbe.Detect, as the host probes a new panel) runs the same
        /// two steps over the host's channel and stops at the same hidden pattern.
        /// </summary>
        [Fact]
        public void PluginProbeStopsAtTheHiddenFirmwarePattern()
        {
            using (var database = new global::Tests.ConfigurationConfig.ApplicationDatabase())
            using (var plugin = PluginTests.Create(database))
            {
                var probe = (UdPluginApi.Plugin.IUdProbe)((IServiceProvider)plugin).GetService(typeof(UdPluginApi.Plugin.IUdProbe));

                Assert.Throws<ArgumentOutOfRangeException>(() => probe.Detect(new Connection(channel), null));
                Assert.Equal(new byte[] { 0x40 }, panel.Requests.Select(request => request[0]));
            }
        }

        /// <summary>
        /// Upload and panel-master synchronization (001's "download to panel" and "refresh" commands) run
        /// DiagnosticPanelJob, which first asks the panel for access: the request needs the master key of the
        /// panel's encryption mode, read from the accepted panel's information. The accept stops at the hidden
        /// firmware pattern, so there is none: both jobs end there (NullReferenceException) before anything is sent.
        /// </summary>
        [Fact]
        public void UploadAndSynchronizationStopBeforeAskingAccessOfAnUnacceptedPanel()
        {
            using (var connection = new PanelConnection(1, this))
            {
                connection.BindConnection(channel);

                Assert.Contains("ConnectWithOptions", Assert.Throws<NullReferenceException>(() => connection.Upload(null, null)).StackTrace);
                Assert.Contains("ConnectWithOptions", Assert.Throws<NullReferenceException>(() => connection.SynchronizationPanelMaster(null, null)).StackTrace);
                Assert.Empty(panel.Requests);
            }
        }

        /// <summary>
        /// The log upload first asks the database whether the panel's events go in bulk: its SQL is read by
        /// name ("fetcher_ac2500bse.sql", embedded) and is in no part, so it stops there before anything is sent.
        /// </summary>
        [Fact]
        public void LogUploadStopsAtItsMissingSqlBeforeSending()
        {
            using (var database = System.Data.Common.DbProviderFactories.GetFactory("SqlServerStub").CreateConnection())
            using (var connection = new PanelConnection(1, this))
            {
                connection.BindConnection(channel);

                var stop = Assert.Throws<System.Resources.MissingManifestResourceException>(() => connection.UploadLog(database, null));
                Assert.Contains("fetcher_ac2500bse", stop.Message);
                Assert.Empty(panel.Requests);
            }
        }

        bool IPanelConnectionEvents.CommonUsers() => false;
        IUdFailureLog IPanelConnectionEvents.FailureLog => this;
        IValueTranslator IPanelConnectionEvents.ValueTranslator => null;
        IUdPocketCipher IPanelConnectionEvents.PocketCipher => null;
        void IPanelConnectionEvents.VerifyConfiguration(IDeviceDiscoveryData onlineInfo, Action<Exception> warn, bool upload, bool download) { }
        void IPanelConnectionEvents.CommunicationTimeout(string message) { }
        int IPanelConnectionEvents.ReadConfigurationSetting(string name, int defaultValue) => defaultValue;
        byte[] IPanelConnectionEvents.GetMasterEncryptionKey(EncryptionMode mode) => null;
        string IPanelConnectionEvents.GetPin(Action<Exception> warn) => "1234";
        void IPanelConnectionEvents.ChangeSystemIdentifier(DeviceDiscoveryData deviceInfo) { }
        bool IUdFailureLog.LogOn => false;
        void IUdFailureLog.Write(string message) { }
    }
}
