using System;
using System.IO;
using System.Linq;
using System.Text;
using Ace;
using Ace.Communication;
using AcePanel;
using global::EvteTix.Panel.Connection;
using global::EvteTix.Utilities;
using UdPluginApi.Utilities;
using Xunit;

namespace Tests.EvteTix
{
    /// <summary>
    /// The EvteTix panel connection (014) against the panel stand-in on 127.0.0.1: it accepts the
    /// panel (probe, status, time zone) and disconnects. Its messages come from the family's driver
    /// file (EvteTix\EvteTix.Panel.Connection.dll beside the assembly, in 065's format) and the
    /// link's own (Ace.Ats.drv), both written here with the messages and properties the code names.
    /// </summary>
    [Collection("EvteTix panel link")]
    public sealed class ConnectionTests : IPanelConnectionEvents, IUdFailureLog, IDisposable
    {
        private readonly PanelStandIn panel = new PanelStandIn(0);
        private readonly string linkDriver = Path.Combine(Path.GetDirectoryName(typeof(global::Ace.Messages.MessageDriverLoader).Assembly.Location), MessageFactories.DriverFileName);
        private readonly string familyDriver = Path.Combine(Path.GetDirectoryName(new Uri(typeof(PanelConnection).Assembly.EscapedCodeBase).LocalPath), "EvteTix", "EvteTix.Panel.Connection.dll");
        private ICommunicationChannel channel;

        public ConnectionTests()
        {
            WriteLinkDriver(linkDriver);
            Directory.CreateDirectory(Path.GetDirectoryName(familyDriver));
            WriteFamilyDriver(familyDriver);
        }

        public void Dispose()
        {
            (channel as IDisposable)?.Dispose();
            panel.Dispose();
            File.Delete(linkDriver);
            Directory.Delete(Path.GetDirectoryName(familyDriver), true);
        }

        /// <summary>
        /// The family's driver file with the connection's messages (also IXRIREL's, joined from 014).
        /// </summary>
        internal static void WriteFamilyDriver(string path)
        {
            FamilyDriver().Save(path);
        }

        /// <summary>
        /// The family driver's messages, for tests that add the messages of their own job.
        /// </summary>
        internal static DriverImage FamilyDriver()
        {
            return new DriverImage(global::Ace.Ats.BraleNixPanel.ProtocolType)
                .Add("Ats:Disconnect", 0x50, 2)
                .Add("Ats:ChangeAccess", 0x51, 17).With("PinCode", DriverValue.Bytes, 2, 6).With("Download", DriverValue.Unsigned, 8, 1)
                    .With("Upload", DriverValue.Unsigned, 9, 1).With("LogRead", DriverValue.Unsigned, 10, 1).With("Control", DriverValue.Unsigned, 11, 1)
                    .With("Diagnostics", DriverValue.Unsigned, 12, 1).With("Monitor", DriverValue.Unsigned, 13, 1).With("Set_UserMode", DriverValue.Unsigned, 14, 1)
                    .With("AccessCode", DriverValue.Unsigned, 15, 1).With("Command", DriverValue.Unsigned, 16, 1)
                .Add("Ats:QueryNetworkInfo", 0x52, 2)
                .Add("Ats:NetworkInfo", 0x53, 8).With("GrantedUpload", DriverValue.Unsigned, 2, 1).With("GrantedDownload", DriverValue.Unsigned, 3, 1)
                    .With("GrantedLogRead", DriverValue.Unsigned, 4, 1).With("GrantedControl", DriverValue.Unsigned, 5, 1)
                    .With("GrantedDiagnostics", DriverValue.Unsigned, 6, 1).With("GrantedMonitor", DriverValue.Unsigned, 7, 1)
                .Factory(15).With("RequestPanelId", DriverValue.Bytes, 0, 8).With("SoftwareVersion", DriverValue.Unsigned, 8, 4)
                    .With("LocationId", DriverValue.Unsigned, 12, 1).With("Configured", DriverValue.Unsigned, 13, 1).With("Expander", DriverValue.Unsigned, 14, 1);
        }

        /// <summary>
        /// The link's driver file with the probe's messages (also the plug-in probe's, ProbeTests).
        /// </summary>
        internal static void WriteLinkDriver(string path)
        {
            new DriverImage(global::Ace.Ats.BraleNixPanel.ProtocolType)
                .Add("ProbeRequest", 0x40, 2)
                .Add("ProbeResponse", 0x41, 54)
                    .With("EncodingCode", DriverValue.Unsigned, 2, 1).With("PanelId", DriverValue.Bytes, 3, 8)
                    .With("PanelVersion", DriverValue.Bytes, 11, 12).With("DisplayName", DriverValue.Bytes, 23, 9)
                    .With("LocationCode", DriverValue.Bytes, 32, 5).With("LocationId", DriverValue.Unsigned, 37, 2)
                    .With("OemCode", DriverValue.Unsigned, 39, 1).With("MacAddress", DriverValue.Bytes, 40, 7)
                    .With("IsConfigured", DriverValue.Unsigned, 47, 1).With("Bias", DriverValue.Unsigned, 48, 1)
                    .With("DaylightBias", DriverValue.Unsigned, 49, 1).With("StandardDate", DriverValue.Unsigned, 50, 1)
                    .With("DaylightDate", DriverValue.Unsigned, 51, 1).With("TimeZone", DriverValue.Unsigned, 52, 1)
                    .With("IsExpander", DriverValue.Unsigned, 53, 1)
                .Add("StatusRequest", 0x42, 2)
                .Add("PanelVersionResponse", 0x43, 11).With("IsPanelInstalled", DriverValue.Bytes, 2, 9)
                .Add("ProtocolRequest", 0x44, 2)
                .Add("ProtocolResponse", 0x45, 4).With("Protocol", DriverValue.Unsigned, 2, 2)
                .Save(path);
        }

        /// <summary>
        /// The stand-in's answers to the probe: panel ATS1500, version AVDS_1.9, MAC
        /// 00:0A:0B:0C:0D:0E, status text SITE-7.
        /// </summary>
        internal static void AnswerProbe(PanelStandIn panel)
        {
            byte[] identity = new byte[54];
            identity[0] = 0x41;
            identity[1] = 52;
            Text(identity, 3, "ATS1500");
            Text(identity, 11, "AVDS_1.9");
            Text(identity, 23, "Lobby");
            Text(identity, 32, "L1");
            identity[40] = 6;
            new byte[] { 0, 0x0A, 0x0B, 0x0C, 0x0D, 0x0E, 0, 0, 2, 5, 9, 5 }.CopyTo(identity, 41);
            panel.Answer(0x40, identity);
            byte[] status = new byte[11];
            status[0] = 0x43;
            status[1] = 9;
            Text(status, 2, "SITE-7");
            panel.Answer(0x42, status);
        }

        private static void Text(byte[] message, int offset, string text)
        {
            message[offset] = (byte)text.Length;
            Encoding.ASCII.GetBytes(text).CopyTo(message, offset + 1);
        }

        /// <summary>
        /// Accepting reads the panel's identity and status and keeps them as the connection's
        /// information; disconnecting sends Ats:Disconnect and forgets them.
        /// </summary>
        [Fact]
        public void ConnectionAcceptsThePanelAndDisconnects()
        {
            AnswerProbe(panel);
            panel.Answer(0x50, new byte[] { 0x50, 0 });
            channel = new TcpCommunicationChannel("127.0.0.1", panel.Port);

            using (var connection = new PanelConnection(this, null, null, 1, this))
            {
                DeviceDiscoveryData accepted = null;
                connection.BindConnection(channel);
                connection.EndAcceptConnection(connection.BeginAcceptConnection(5000, 0, PanelConnection.ConnectionFlags.Default, data => accepted = data, null, null));

                Assert.Same(accepted, connection.Info);
                Assert.Equal("ATS1500", connection.Info.Model);
                Assert.Equal(1009, connection.Info.PanelVersion.Protocol);
                Assert.Equal("SITE-7", connection.Info.CustomIdentifier);

                connection.Disconnect();

                Assert.Null(connection.Info);
                Assert.Equal(new byte[] { 0x40, 0x42, 0x50 }, panel.Requests.Select(request => request[0]).Where(code => code >= 0x40));
            }
        }

        /// <summary>
        /// A download asks the panel for download access (Ats:ChangeAccess), reads its identity,
        /// protocol and granted rights again, then needs the model's synchronization definition
        /// from the family's definition file (Versions.xml), which is not in the tree.
        /// </summary>
        [Fact]
        public void DownloadGetsAccessFromThePanelThenStopsAtTheDefinitionFile()
        {
            AnswerProbe(panel);
            panel.Answer(0x51, new byte[] { 0x51, 0 });
            panel.Answer(0x44, new byte[] { 0x45, 2, 3, 0xF1 });
            panel.Answer(0x52, new byte[] { 0x53, 6, 1, 1, 1, 1, 1, 1 });
            channel = new TcpCommunicationChannel("127.0.0.1", panel.Port);

            using (var connection = new PanelConnection(this, null, null, 1, this))
            {
                connection.BindConnection(channel);
                connection.EndAcceptConnection(connection.BeginAcceptConnection(5000, 0, PanelConnection.ConnectionFlags.Default, data => { }, null, null));

                Exception stop = Record.Exception(() => connection.Download(null, null));

                Assert.Contains("Versions.xml", stop?.ToString());
                Assert.Equal(new byte[] { 0x40, 0x42, 0x51, 0x40, 0x42, 0x44, 0x52 }, panel.Requests.Select(request => request[0]).Where(code => code >= 0x40));
            }
        }

        /// <summary>
        /// Upload (the plug-in's "download to panel" command) asks for upload and diagnostics
        /// access, reads the panel again, then builds its steps from the model's definitions
        /// (Versions.xml, not in the tree).
        /// </summary>
        [Fact]
        public void UploadGetsUploadAccessThenStopsAtTheDefinitionFile()
        {
            byte[] access = RunJob(connection => connection.Upload(null, null));

            Assert.Equal(new byte[] { 0, 1, 1 }, new[] { access[8], access[9], access[12] });
        }

        /// <summary>
        /// Refreshing the configuration (panel-master synchronization) asks for download, upload
        /// and diagnostics access, then stops where the upload does.
        /// </summary>
        [Fact]
        public void PanelMasterSynchronizationGetsFullAccessThenStopsAtTheDefinitionFile()
        {
            byte[] access = RunJob(connection => connection.SynchronizationPanelMaster(null, null));

            Assert.Equal(new byte[] { 1, 1, 1 }, new[] { access[8], access[9], access[12] });
        }

        /// <summary>
        /// The log upload first asks the database whether the panel's events go in bulk: its SQL
        /// is read by name ("fetcher_ac2500bse") and is in no part, so nothing is sent.
        /// </summary>
        [Fact]
        public void LogUploadStopsAtItsMissingSqlBeforeSending()
        {
            string file = Path.Combine(Path.GetTempPath(), "EvteTixLog" + Guid.NewGuid().ToString("N") + ".db");
            System.Data.Common.DbConnection database = System.Data.Common.DbProviderFactories.GetFactory("SqlServerStub").CreateConnection();
            database.ConnectionString = "Data Source=" + file + ";Initial Catalog=EvteTix";
            database.Open();
            try
            {
                Assert.Empty(RunJob(connection => connection.UploadLog(database, null), "fetcher_ac2500bse"));
            }
            finally
            {
                database.Dispose();
                File.Delete(file);
            }
        }

        /// <summary>
        /// Accepts the panel, runs the job to its stop and returns the Ats:ChangeAccess request it
        /// sent (empty when it sent none).
        /// </summary>
        private byte[] RunJob(Action<PanelConnection> job, string stopsAt = "Versions.xml")
        {
            AnswerProbe(panel);
            panel.Answer(0x51, new byte[] { 0x51, 0 });
            panel.Answer(0x44, new byte[] { 0x45, 2, 3, 0xF1 });
            panel.Answer(0x52, new byte[] { 0x53, 6, 1, 1, 1, 1, 1, 1 });
            channel = new TcpCommunicationChannel("127.0.0.1", panel.Port);

            using (var connection = new PanelConnection(this, null, null, 1, this))
            {
                connection.BindConnection(channel);
                connection.EndAcceptConnection(connection.BeginAcceptConnection(5000, 0, PanelConnection.ConnectionFlags.Default, data => { }, null, null));

                Exception stop = Record.Exception(() => job(connection));

                Assert.Contains(stopsAt, stop?.ToString());
                return panel.Requests.FirstOrDefault(request => request[0] == 0x51) ?? new byte[0];
            }
        }

        void IPanelConnectionEvents.VerifyConfiguration(IDeviceDiscoveryData onlineInfo, Action<Exception> warn, bool upload, bool download) { }
        void IPanelConnectionEvents.CommunicationTimeout(string message) { }
        string IPanelConnectionEvents.ReadConfigurationSetting(string name) => null;
        int IPanelConnectionEvents.ReadConfigurationSetting(string name, int defaultValue) => defaultValue;
        byte[] IPanelConnectionEvents.GetMasterEncryptionKey(EncryptionMode mode) => null;
        string IPanelConnectionEvents.GetPin(Action<Exception> warn) => "1234";
        bool IPanelConnectionEvents.CommonUsers() => false;
        void IPanelConnectionEvents.ChangeSystemIdentifier(DeviceDiscoveryData deviceInfo) { }
        bool IUdFailureLog.LogOn => false;
        void IUdFailureLog.Write(string message) { }
    }
}
