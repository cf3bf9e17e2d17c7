extern alias BraleNixParts;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.IO;
using System.Linq;
using System.Xml;
using Ace;
using Ace.Communication;
using AcePanel;
using BraleNixParts::BraleNix.Panel.Connection;
using BraleNixParts::BraleNix.Panel.Connection.Synchronization;
using global::BraleNix.Utilities;
using UdPluginApi.Utilities;
using Xunit;

namespace BraleNix.Tests
{
    /// <summary>
    /// The configuration download and the synchronisation report (006 PanelConnection.Download,
    /// SynchronizeReport) against stubs/AcePanel, into the family's database (051 Scripts/1.0.sql):
    /// both ask the panel for download access, then stop at the model's synchronisation definition
    /// (the family's definition files are not in the tree); behind that stop, with a definition of one
    /// block, the download reads the block's records into the database, the synchronisation with the
    /// database as master and a write to the panel write the database's differing records to the panel,
    /// and the report lists where the panel and the database differ. The log upload reads the panel's
    /// event log into the database.
    /// </summary>
    [Collection("BraleNix panel link")]
    public sealed class DownloadTests : IPanelConnectionEvents, IUdFailureLog, IUdProgressIndicator, IDisposable
    {
        private readonly PanelStandIn panel = new PanelStandIn(0);
        private readonly string driver = Path.Combine(Path.GetDirectoryName(typeof(Ace.Messages.MessageDriverLoader).Assembly.Location), MessageFactories.DriverFileName);
        private readonly string folder = Path.Combine(Path.GetTempPath(), "BraleNixDownload" + Guid.NewGuid().ToString("N"));
        private readonly DbConnection database;
        private readonly List<bool> verified = new List<bool>();
        private ICommunicationChannel channel;
        private PanelConnection connection;

        public DownloadTests()
        {
            ConnectionTests.LinkDriver(17).With("ServerCode", DriverValue.Unsigned, 15, 2)
                .Add("ReadZone", 0x90, 4).With("Index", DriverValue.Unsigned, 2, 2)
                .Add("Zone", 0x91, 8).With("Name", DriverValue.Bytes, 2, 6)
                .Add("NoRecord", 0x92, 2)
                .Add("LogUploadStartNotice", 0xA0, 2).Add("LogNoticeAck", 0xA1, 2).Add("LogUploadEndNotice", 0xA2, 2)
                .Add("RetrieveLogsRequest", 0xA3, 12).With("ml_eventCode", DriverValue.Bytes, 2, 10)
                .Add("LogEvent", 0xA4, 25).With("ti_logPointer", DriverValue.Unsigned, 2, 2).With("_mP_alterDateTime", DriverValue.PackedDate, 4, 2)
                    .With("ServerCode", DriverValue.Unsigned, 6, 2).With("mp_state", DriverValue.Unsigned, 8, 1).With("mp_aipoNo", DriverValue.Unsigned, 9, 1)
                    .With("mp_groupNo", DriverValue.Unsigned, 10, 1).With("mp_point", DriverValue.Unsigned, 11, 1).With("mp_mDetails", DriverValue.Unsigned, 12, 4)
                    .With("PCardNumber", DriverValue.Bytes, 16, 9)
                .Save(driver);
            Ace.Messages.MessageDriverLoader.LoadDriver(driver, true);
            Directory.CreateDirectory(folder);
            string file = Path.Combine(folder, "BraleNix.db");
            global::Tests.ConfigurationConfig.ApplicationDatabase.CreateStandIn(file, Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "..", "..", "051_BraleNixA", "Scripts", "1.0.sql"));
            database = DbProviderFactories.GetFactory("SqlServerStub").CreateConnection();
            database.ConnectionString = "Data Source=" + file;
            database.Open();
        }

        public void Dispose()
        {
            database.Dispose();
            connection?.Dispose();
            (channel as IDisposable)?.Dispose();
            panel.Dispose();
            File.Delete(driver);
            Directory.Delete(folder, true);
        }

        private PanelConnection Accepted(params byte[] granted)
        {
            ConnectionTests.AnswerProbe(panel);
            panel.Answer(0x61, new byte[] { 0x62, 0 });
            panel.Answer(0x63, new byte[] { 0x64, 2, 0x0F, 0xA4 });
            panel.Answer(0x65, new byte[] { 0x66, 6 }.Concat(granted).ToArray());
            channel = new TcpCommunicationChannel("127.0.0.1", panel.Port);
            connection = new PanelConnection(this, null, null, 5, this);
            connection.BindConnection(channel);
            connection.EndAcceptConnection(connection.BeginAcceptConnection(5000, 0, PanelConnection.ConnectionFlags.None, data => { }, null, null));
            return connection;
        }

        /// <summary>
        /// A definition of one block: the zones (type 1), three records read by ReadZone.
        /// </summary>
        private static XmlDocument ZoneDefinition()
        {
            var definition = new XmlDocument();
            definition.LoadXml("<Synchronization><Block Type=\"1\" Request=\"ReadZone\" Reply=\"Zone\" Index=\"Index\" Count=\"3\"/></Synchronization>");
            return definition;
        }

        private static byte[] Zone(string name)
        {
            return new byte[] { 0x91, 6 }.Concat(ConnectionTests.Text(name, 6)).ToArray();
        }

        /// <summary>
        /// The download and the report ask for download access alone, then stop at the definition.
        /// </summary>
        [Fact]
        public void DownloadAndReportAskForDownloadAccessThenStopAtTheDefinition()
        {
            PanelConnection accepted = Accepted(0, 1, 0, 0, 0, 0);

            Exception download = Record.Exception(() => accepted.Download(database, null));
            Exception report = Record.Exception(() => accepted.SynchronizeReport(database, null));

            Assert.IsType<FileNotFoundException>(download);
            Assert.IsType<FileNotFoundException>(report);
            Assert.All(panel.Requests.Where(request => request[0] == 0x61), access => Assert.Equal(new byte[] { 1, 0, 0, 0, 0, 0 }, access.Skip(9).Take(6).ToArray()));
        }

        /// <summary>
        /// The download keeps each configured record of the block (a record the panel answers with
        /// another reply is not configured), in place of what the database held for the panel.
        /// </summary>
        [Fact]
        public void DownloadReadsTheBlocksConfiguredRecordsIntoTheDatabase()
        {
            PanelConnection accepted = Accepted(0, 1, 0, 0, 0, 0);
            Execute("INSERT INTO PANEL_BLOCKS (PANEL_ID, BLOCK_TYPE, BLOCK_INDEX, DATA) VALUES (5, 1, 3, 'old')");
            panel.Answer(0x90, Zone("Hall"), Zone("Door"), new byte[] { 0x92, 0 });

            new DownloadOperation(database, accepted, null, DownloadOperation.DownloadOptions.Download).Download(ZoneDefinition());

            Assert.Equal(new[] { 1, 2 }, Rows().Keys);
            Assert.Equal(new byte[] { 0, 1, 0, 2, 0, 3 }, panel.Requests.Where(request => request[0] == 0x90).SelectMany(request => request.Skip(2).Take(2)));
        }

        /// <summary>
        /// The report lists, for a block with differences, each record: one the panel lacks
        /// (Database), one the database lacks (Panel), one that differs (Both), one alike (Normal).
        /// </summary>
        [Fact]
        public void ReportListsWherePanelAndDatabaseDiffer()
        {
            PanelConnection accepted = Accepted(0, 1, 0, 0, 0, 0);
            panel.Answer(0x90, Zone("Hall"), Zone("Door"), new byte[] { 0x92, 0 });
            new DownloadOperation(database, accepted, null, DownloadOperation.DownloadOptions.Download).Download(ZoneDefinition());
            Execute("INSERT INTO PANEL_BLOCKS (PANEL_ID, BLOCK_TYPE, BLOCK_INDEX, DATA) VALUES (5, 1, 3, 'added')");
            Execute("DELETE FROM PANEL_BLOCKS WHERE BLOCK_INDEX = 1");
            panel.Answer(0x90, Zone("Hall"), Zone("Gate"), new byte[] { 0x92, 0 });

            IList<SynchronizeReport> report = new SynchronizeOperation(database, accepted, null).Compare(ZoneDefinition());

            SynchronizeReport zones = Assert.Single(report);
            Assert.Equal(1, zones.RecordType);
            Assert.Equal(new[] { RecordChangedStatus.Panel, RecordChangedStatus.Both, RecordChangedStatus.Database }, zones.GetItems().Select(item => item.Status).ToArray());
        }

        /// <summary>
        /// The synchronisation with the database as master (SynchronizationDLMaster's options, no Download)
        /// reads the block's records from the panel and writes the database's that differ to it, as their
        /// reply: one the panel holds otherwise, one it lacks; the one alike isn't written, and the
        /// database keeps its records.
        /// </summary>
        [Fact]
        public void DatabaseMasterSynchronisationWritesTheDatabasesDifferingRecordsToThePanel()
        {
            PanelConnection accepted = Accepted(0, 1, 0, 0, 0, 0);
            Execute("INSERT INTO PANEL_BLOCKS (PANEL_ID, BLOCK_TYPE, BLOCK_INDEX, DATA) VALUES (5, 1, 1, '" + Hex(Zone("Hall")) + "')");
            Execute("INSERT INTO PANEL_BLOCKS (PANEL_ID, BLOCK_TYPE, BLOCK_INDEX, DATA) VALUES (5, 1, 2, '" + Hex(Zone("Gate")) + "')");
            Execute("INSERT INTO PANEL_BLOCKS (PANEL_ID, BLOCK_TYPE, BLOCK_INDEX, DATA) VALUES (5, 1, 3, '" + Hex(Zone("Yard")) + "')");
            panel.Answer(0x90, Zone("Hall"), Zone("Door"), new byte[] { 0x92, 0 });
            panel.Answer(0x91, new byte[] { 0x92, 0 });

            new DownloadOperation(database, accepted, null, DownloadOperation.DownloadOptions.UseDownloadRecordHandler).Download(ZoneDefinition());

            Assert.Equal(new[] { Zone("Gate"), Zone("Yard") }, panel.Requests.Where(request => request[0] == 0x91).ToArray());
            Assert.Equal(new[] { Hex(Zone("Hall")), Hex(Zone("Gate")), Hex(Zone("Yard")) }, Rows().Values);
        }

        /// <summary>
        /// A write to the panel (WriteOperation: the full upload, the CDC write, the write after a firmware
        /// upgrade) checks the configuration, with the panel code when it writes it, then writes the
        /// database's records that differ to the panel: one the panel holds otherwise, not the one alike.
        /// </summary>
        [Fact]
        public void WriteChecksTheConfigurationThenWritesTheDatabasesDifferingRecords()
        {
            PanelConnection accepted = Accepted(1, 0, 0, 0, 0, 0);
            Execute("INSERT INTO PANEL_BLOCKS (PANEL_ID, BLOCK_TYPE, BLOCK_INDEX, DATA) VALUES (5, 1, 1, '" + Hex(Zone("Hall")) + "')");
            Execute("INSERT INTO PANEL_BLOCKS (PANEL_ID, BLOCK_TYPE, BLOCK_INDEX, DATA) VALUES (5, 1, 2, '" + Hex(Zone("Gate")) + "')");
            panel.Answer(0x90, Zone("Hall"), Zone("Door"), new byte[] { 0x92, 0 });
            panel.Answer(0x91, new byte[] { 0x92, 0 });
            var write = new WriteOperation(database, accepted, null, true);
            accepted.AttachOperation(write);

            write.Write(ZoneDefinition());

            Assert.Equal(new[] { true }, verified);
            Assert.Equal(new[] { Zone("Gate") }, panel.Requests.Where(request => request[0] == 0x91).ToArray());
        }

        /// <summary>
        /// The log upload reads the panel's event log, its first event then its last, into the event log the
        /// log view reads (Events: time, event type, details, card, with the event's place in the panel's log),
        /// and keeps how far it read (LogFetchInfo), where the next upload starts.
        /// </summary>
        [Fact]
        public void LogUploadStoresThePanelsEventsWhereTheLogViewReadsThem()
        {
            PanelConnection accepted = Accepted(0, 0, 1, 0, 1, 0);
            panel.Answer(0xA0, new byte[] { 0xA1, 0 });
            panel.Answer(0xA2, new byte[] { 0xA1, 0 });
            panel.Answer(0xA3, LogEvent(1, 1201, "1234"), LogEvent(2, 1305, "5678"));

            accepted.UploadLog(database, this);

            Assert.Equal(new[] { "1 2024-03-05 1201 7 1234", "2 2024-03-05 1305 7 5678" }, Query("SELECT PanelEventId, EventTime, EventType, EventDetails, CardNo FROM Events WHERE DeviceId = 5 ORDER BY PanelEventId"));
            Assert.Equal(new[] { "2" }, Query("SELECT LastIndex FROM LogFetchInfo WHERE DeviceId = 5"));
        }

        /// <summary>
        /// An event of the panel's log at its place in the log, dated 5 March 2024, with its code, details 7
        /// and a card number.
        /// </summary>
        private static byte[] LogEvent(int place, int code, string card)
        {
            return new byte[] { 0xA4, 23, 0, (byte)place, 0x30, 0x65, (byte)(code >> 8), (byte)code, 1, 2, 3, 4, 0, 0, 0, 7 }.Concat(ConnectionTests.Text(card, 9)).ToArray();
        }

        private IEnumerable<string> Query(string sql)
        {
            var rows = new List<string>();
            using (IDbCommand command = database.CreateCommand())
            {
                command.CommandText = sql;
                using (IDataReader reader = command.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        rows.Add(string.Join(" ", Enumerable.Range(0, reader.FieldCount).Select(i => reader.GetValue(i) is DateTime date ? date.ToString("yyyy-MM-dd") : reader.GetValue(i).ToString())));
                    }
                }
            }

            return rows;
        }

        private static string Hex(byte[] data)
        {
            return BitConverter.ToString(data).Replace("-", string.Empty);
        }

        private void Execute(string sql)
        {
            using (IDbCommand command = database.CreateCommand())
            {
                command.CommandText = sql;
                command.ExecuteNonQuery();
            }
        }

        private IDictionary<int, string> Rows()
        {
            var rows = new SortedDictionary<int, string>();
            using (IDbCommand command = database.CreateCommand())
            {
                command.CommandText = "SELECT BLOCK_INDEX, DATA FROM PANEL_BLOCKS WHERE PANEL_ID = 5";
                using (IDataReader reader = command.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        rows.Add(Convert.ToInt32(reader.GetValue(0)), reader.GetString(1));
                    }
                }
            }

            return rows;
        }

        void IPanelConnectionEvents.VerifyConfiguration(IDeviceDiscoveryData onlineInfo, Action<Exception> warn, bool upload, bool download) { verified.Add(upload); }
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
        void IUdProgressIndicator.Progress(int percent, string message) { }
        void IUdProgressIndicator.Warn(string message, Exception exception) { }
        void IUdProgressIndicator.Finish() { }
        void IUdProgressIndicator.Start(string description, int completeCommandIdentifier) { }
        void IUdProgressIndicator.Cancel() { }
    }
}
