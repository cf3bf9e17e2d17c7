extern alias Ixrirel;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using Ace;
using Ace.Communication;
using AcePanel;
using Ixrirel::IXRIREL.CommandControl;
using Ixrirel::IXRIREL.Panel.Connection;
using Ixrirel::IXRIREL.Panel.Connection.Synchronization;
using IXRIREL.Utilities;
using UdPluginApi.Utilities;
using Xunit;

namespace IXRIREL.Tests
{
    // IXRIREL's global-namespace types, by the assemblies' alias (EvteTix's of the same names are visible too).
    using FullSetAreaControl = Ixrirel::FullSetAreaControl;
    using ControlRegistry = Ixrirel::ControlRegistry;

    /// <summary>
    /// The controls and configuration jobs on IXRIREL's panel link (047's PanelConnection, bound to
    /// the panel stand-in on 127.0.0.1 with the family's driver files, as ConnectionTests writes them).
    /// The link's accept stops at the hidden firmware pattern (ConnectionTests), so its command &amp;
    /// control session and its jobs can't start; the panel controls the session creates are reached
    /// through the session itself.
    /// </summary>
    [Collection("IXRIREL driver file")]
    public sealed class PanelControlTests : IPanelConnectionEvents, IUdFailureLog, IDisposable
    {
        private readonly PanelStandIn panel = new PanelStandIn(0);
        private readonly string linkDriver = Path.Combine(Path.GetDirectoryName(typeof(global::Ace.Messages.MessageDriverLoader).Assembly.Location), MessageFactories.DriverFileName);
        private readonly string familyDriver = Path.Combine(Path.GetDirectoryName(new Uri(typeof(PanelConnection).Assembly.EscapedCodeBase).LocalPath), "IXRIREL", "IXRIREL.Panel.Connection.dll");
        private readonly ICommunicationChannel channel;
        private readonly PanelConnection connection;

        public PanelControlTests()
        {
            global::Tests.EvteTix.ConnectionTests.WriteLinkDriver(linkDriver);
            Directory.CreateDirectory(Path.GetDirectoryName(familyDriver));
            ConnectionTests.WriteFamilyDriver(familyDriver);
            channel = new TcpCommunicationChannel("127.0.0.1", panel.Port);
            connection = new PanelConnection(1, this);
            connection.BindConnection(channel);
        }

        public void Dispose()
        {
            connection.Dispose();
            (channel as IDisposable)?.Dispose();
            panel.Dispose();
            File.Delete(linkDriver);
            Directory.Delete(Path.GetDirectoryName(familyDriver), true);
        }

        /// <summary>
        /// Arm all (001: PerformOperation(1, 9, areas)) on the link: the controller's full set asks the
        /// link for its panel control, and the link has no command &amp; control session (the accept
        /// stopped at the hidden firmware pattern): "NoPanel".
        /// </summary>
        [Fact]
        public void ArmOnTheLinkStopsWithoutACommandAndControlSession()
        {
            var controller = (CommandControlController)FormatterServices.GetUninitializedObject(typeof(CommandControlController));
            ControlOperations.Created created = ControlOperations.Create(this, 1, controller, ATSDevices.AreasDev, 9, new[] { 1 }, connection);

            Assert.IsType<FullSetAreaControl>(created.Control);
            var stop = Assert.Throws<ArgumentNullException>(() => created.Control.GetException());
            Assert.Contains("NoPanel", stop.Message);
            Assert.Empty(panel.Requests);
        }

        /// <summary>
        /// The session's panel controls: a test call (TestingPanelControl) and the users' SMS control
        /// (ControlMessageProxy) send their requests by hidden names (ResourceLookup 42298093,
        /// 42298366): the link's message factory knows no such message (its own text for that is
        /// hidden too, 065's ErrorMessages2), so nothing is sent.
        /// </summary>
        [Fact]
        public void TheLinksPanelControlsStopAtTheirHiddenRequestNames()
        {
            var session = new ControlRegistry(connection, null, null);

            IControlTestCall call = session.BeginControl<IControlTestCall>(new[] { 2 });
            Assert.Equal("TestingPanelControl", call.GetType().Name);
            Assert.Contains("MessageFactory.CreateMessage", Assert.Throws<System.Resources.MissingManifestResourceException>(() => call.StartTest(2)).StackTrace);

            IControlUser user = session.BeginControl<IControlUser>(new[] { 3 });
            Assert.Equal("ControlMessageProxy", user.GetType().Name);
            Assert.Contains("MessageFactory.CreateMessage", Assert.Throws<System.Resources.MissingManifestResourceException>(() => user.SetSmsControl(3, true)).StackTrace);
            Assert.Empty(panel.Requests);
        }

        /// <summary>
        /// The other control kinds (areas, walk tests, outputs, cameras…) have a panel control in no
        /// family: the session refuses them.
        /// </summary>
        [Fact]
        public void ControlKindsTheLinkHoldsNoneForAreRefused()
        {
            var session = new ControlRegistry(connection, null, null);

            Assert.Equal("IControlFullSetArea", Assert.Throws<NotSupportedException>(() => session.BeginControl<IControlFullSetArea>(new[] { 1 })).Message);
            Assert.Equal("IControlCamera", Assert.Throws<NotSupportedException>(() => session.BeginControl<IControlCamera>(new string[0])).Message);
        }

        /// <summary>
        /// The download, the synchronisation with the database as master and the synchronisation report
        /// (001's read, insert and report commands) first ask the panel for
        /// their access, which needs the accepted panel's information: the accept stops at the hidden
        /// firmware pattern, so each ends there (NullReferenceException) before anything is sent. With the
        /// information (set here as the accept sets it), each asks its access (Ats:ChangeAccess) and stops
        /// waiting for the answer (the link's send timeout, which the accept sets too, is 0): the download and
        /// the report ask to read the panel, the synchronisation with the database as master, which writes the
        /// panel, to read and write it.
        /// </summary>
        [Fact]
        public void DownloadAndSynchronisationsStopBeforeAskingAccessOfAnUnacceptedPanel()
        {
            Assert.Contains("ConnectWithOptions", Assert.Throws<NullReferenceException>(() => connection.Download(null, null)).StackTrace);
            Assert.Contains("ConnectWithOptions", Assert.Throws<NullReferenceException>(() => connection.SynchronizeReport(null, null)).StackTrace);
            Assert.Contains("ConnectWithOptions", Assert.Throws<NullReferenceException>(() => connection.SynchronizationDLMaster(null, null)).StackTrace);
            Assert.Empty(panel.Requests);

            foreach (Action job in new Action[] { () => connection.Download(null, null), () => connection.SynchronizeReport(null, null), () => connection.SynchronizationDLMaster(null, null) })
            {
                typeof(PanelConnection).GetField("deviceDiscoveryData", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).SetValue(connection, new DeviceDiscoveryData("ATS1000", null, null, 0, null, null, 0, null, 0));
                Assert.Throws<TimeoutException>(job);
            }

            // Download and Upload of each access request (the family driver's Ats:ChangeAccess, bytes 8 and 9). A job
            // stops as its request is sent, so the last request may reach the panel a moment after its job has ended.
            System.Threading.SpinWait.SpinUntil(() => panel.Requests.Count(request => request[0] == 0x51) == 3, 5000);
            Assert.Equal(new[] { "10", "10", "11" }, panel.Requests.Where(request => request[0] == 0x51).Select(request => request[8] + "" + request[9]));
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

    /// <summary>
    /// The download's and the synchronisation report's record rules (047 DownloadBlock): a record
    /// the panel holds goes into the device's table in place of its row, and a record is reported
    /// by where it is missing or differs.
    /// </summary>
    public sealed class DownloadRecordTests : IDisposable
    {
        private readonly string folder = Path.Combine(Path.GetTempPath(), "IxrirelDownload" + Guid.NewGuid().ToString("N"));
        private readonly DbConnection database;
        private readonly DownloadBlock zones = new DownloadBlock { DeviceName = "ZonesDev", TableName = "Zones", IndexField = "Idx", RecordsLimit = 4, Fields = new[] { new KeyValuePair<string, string>("Name", "Name"), new KeyValuePair<string, string>("Kind", "Kind") } };

        public DownloadRecordTests()
        {
            Directory.CreateDirectory(folder);
            database = DbProviderFactories.GetFactory("SqlServerStub").CreateConnection();
            database.ConnectionString = "Data Source=" + Path.Combine(folder, "Ixrirel.db") + ";Initial Catalog=Ixrirel";
            database.Open();
            using (IDbCommand command = database.CreateCommand())
            {
                command.CommandText = "CREATE TABLE [Zones] ([Area] [int] NULL, [Idx] [int] NULL, [Name] [nvarchar](255) NULL, [Kind] [nvarchar](255) NULL)";
                command.ExecuteNonQuery();
            }
        }

        public void Dispose()
        {
            database.Dispose();
            try { Directory.Delete(folder, true); } catch (IOException) { }
        }

        [Fact]
        public void ADownloadedRecordReplacesThePanelsRowAndAMissingOneRemovesIt()
        {
            zones.Write(database, 5, 2, new Dictionary<string, object> { ["Name"] = "Hall", ["Kind"] = "1" });
            zones.Write(database, 6, 2, new Dictionary<string, object> { ["Name"] = "Other panel", ["Kind"] = "1" });
            zones.Write(database, 5, 2, new Dictionary<string, object> { ["Name"] = "Door", ["Kind"] = null });

            IDictionary<string, object> row = zones.ReadDatabase(database, 5, 2);
            Assert.Equal("Door", row["Name"]);
            Assert.Null(row["Kind"]);
            Assert.Equal("Other panel", zones.ReadDatabase(database, 6, 2)["Name"]);

            zones.Write(database, 5, 2, null);
            Assert.Null(zones.ReadDatabase(database, 5, 2));
        }

        [Fact]
        public void ARecordIsReportedByWhereItIsMissingOrDiffers()
        {
            var hall = new Dictionary<string, object> { ["Name"] = "Hall", ["Kind"] = "1" };
            var door = new Dictionary<string, object> { ["Name"] = "Door", ["Kind"] = "1" };

            Assert.Equal(RecordChangedStatus.Normal, DownloadBlock.Compare(hall, new Dictionary<string, object>(hall)));
            Assert.Equal(RecordChangedStatus.Normal, DownloadBlock.Compare(null, null));
            Assert.Equal(RecordChangedStatus.Panel, DownloadBlock.Compare(hall, null));
            Assert.Equal(RecordChangedStatus.Database, DownloadBlock.Compare(null, hall));
            Assert.Equal(RecordChangedStatus.Both, DownloadBlock.Compare(hall, door));
        }
    }
}
