using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.IO;
using System.Linq;
using System.Xml;
using AcePanel;
using global::EvteTix.Panel.Connection;
using global::EvteTix.Panel.Connection.Synchronization;
using Xunit;

namespace Tests.EvteTix
{
    /// <summary>
    /// The download and the synchronization report read the blocks of the panel model's
    /// synchronization definition (014 PanelBlock; the definition files are in no part, so the job
    /// itself stops at Versions.xml, ConnectionTests): here a definition of one block, the panel's
    /// spares 1–3 into the Spare table of 050's script, against stubs/AcePanel.
    /// </summary>
    [Collection("EvteTix panel link")]
    public sealed class DownloadTests : IDisposable
    {
        private readonly PanelLink link = new PanelLink(driver => driver
            .Add("Ats:QuerySpare", 0x68, 3).With("Index", DriverValue.Unsigned, 2, 1)
            .Add("Ats:Spare", 0x69, 5).With("Used", DriverValue.Unsigned, 2, 1).With("Discrete", DriverValue.Unsigned, 3, 1).With("Blink", DriverValue.Unsigned, 4, 1)
            .Add("Ats:SetSpare", 0x6A, 6).With("Index", DriverValue.Unsigned, 2, 1).With("Used", DriverValue.Unsigned, 3, 1).With("Discrete", DriverValue.Unsigned, 4, 1).With("Blink", DriverValue.Unsigned, 5, 1));
        private readonly string folder = Path.Combine(Path.GetTempPath(), "EvteTixDownload" + Guid.NewGuid().ToString("N"));
        private readonly DbConnection database;
        private readonly XmlDocument definition = new XmlDocument();

        public DownloadTests()
        {
            Directory.CreateDirectory(folder);
            string file = Path.Combine(folder, "EvteTix.db");
            global::Tests.ConfigurationConfig.ApplicationDatabase.CreateStandIn(file, Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "..", "..", "050_BraleNixAVDS", "Scripts", "1.0.sql"));
            database = DbProviderFactories.GetFactory("SqlServerStub").CreateConnection();
            database.ConnectionString = "Data Source=" + file + ";Initial Catalog=EvteTix";
            database.Open();
            definition.LoadXml("<Synchronization><Block Type='7' Request='Ats:QuerySpare' Write='Ats:SetSpare' Table='Spare' Key='nId' First='1' Last='3' Used='Used'>"
                + "<Field Property='Discrete' Column='nDiscrete' /><Field Property='Blink' Column='nBlink' /></Block></Synchronization>");

            // The panel uses spares 1 (discrete 5) and 2 (discrete 7); the database holds panel 1's
            // spare 2 with discrete 6 and spare 3, and another panel's spare 1.
            link.Panel.Responder = request => request[0] == 0x6A ? new byte[] { 0x69, 3, 1, 0, 0 } : request[0] != 0x68 ? null
                : request[2] == 1 ? new byte[] { 0x69, 3, 1, 5, 1 } : request[2] == 2 ? new byte[] { 0x69, 3, 1, 7, 0 } : new byte[] { 0x69, 3, 0, 0, 0 };
            Execute("INSERT INTO Spare (PanelId, nId, nDiscrete, nBlink) VALUES (1, 2, 6, 0), (1, 3, 9, 0), (2, 1, 4, 4)");
        }

        public void Dispose()
        {
            database.Dispose();
            link.Dispose();
            Directory.Delete(folder, true);
        }

        private void Execute(string sql)
        {
            using (IDbCommand command = database.CreateCommand())
            {
                command.CommandText = sql;
                command.ExecuteNonQuery();
            }
        }

        private string Spares()
        {
            using (IDbCommand command = database.CreateCommand())
            {
                command.CommandText = "SELECT PanelId, nId, nDiscrete, nBlink FROM Spare ORDER BY PanelId, nId";
                using (IDataReader reader = command.ExecuteReader())
                {
                    var rows = new List<string>();
                    while (reader.Read())
                        rows.Add(string.Join(":", Enumerable.Range(0, 4).Select(i => Convert.ToString(reader.GetValue(i)))));
                    return string.Join(" ", rows);
                }
            }
        }

        /// <summary>
        /// A download writes the block again from the panel's records: the panel's spares replace
        /// the panel's rows, another panel's rows stay.
        /// </summary>
        [Fact]
        public void DownloadWritesThePanelsRecordsIntoTheDatabase()
        {
            new DownloadOperation(database, link.Connection, null, DownloadOperation.DownloadOptions.Download).ReadBlocks(definition);

            Assert.Equal("1:1:5:1 1:2:7:0 2:1:4:4", Spares());
        }

        /// <summary>
        /// The synchronization with the database as master (SynchronizationDLMaster) puts the
        /// database's records that differ on the panel: spare 1, only in the panel, is written
        /// unused, spares 2 and 3 with the database's values; the database stays as it was. The job
        /// asks the panel for download and upload (write) access (Ats:ChangeAccess), then stops at
        /// the definition file (Versions.xml); the report asks for download access only.
        /// </summary>
        [Fact]
        public void SynchronizationWithTheDatabaseAsMasterWritesTheDifferencesToThePanel()
        {
            new DownloadOperation(database, link.Connection, null, DownloadOperation.DownloadOptions.UseDownloadRecordHandler).ReadBlocks(definition);

            Assert.Equal(new[] { "1 0 0 0", "2 1 6 0", "3 1 9 0" }, link.Panel.Requests.Where(request => request[0] == 0x6A).Select(request => string.Join(" ", request.Skip(2).Take(4))));
            Assert.Equal("1:2:6:0 1:3:9:0 2:1:4:4", Spares());

            Assert.Contains("Versions.xml", Record.Exception(() => link.Connection.SynchronizationDLMaster(database, null))?.ToString());
            byte[] access = link.Panel.Requests.Last(request => request[0] == 0x51);
            Assert.Contains("Versions.xml", Record.Exception(() => link.Connection.SynchronizeReport(database, null))?.ToString());
            byte[] reportAccess = link.Panel.Requests.Last(request => request[0] == 0x51);
            Assert.Equal("1 1, 1 0", string.Join(" ", access[8], access[9]) + ", " + string.Join(" ", reportAccess[8], reportAccess[9]));
        }

        /// <summary>
        /// The synchronization report lists, per block, the records only in the panel, only in the
        /// database and different, and changes nothing.
        /// </summary>
        [Fact]
        public void SynchronizeReportListsTheDifferences()
        {
            var report = new SynchronizeOperation(database, link.Connection, null);
            report.ReadBlocks(definition);

            SynchronizeReport block = report.Result.Single();
            Assert.Equal(7, block.RecordType);
            Assert.Equal(new[] { RecordChangedStatus.Panel, RecordChangedStatus.Both, RecordChangedStatus.Database }, block.GetItems().Select(item => item.Status).ToArray());
            Assert.Equal("1:2:6:0 1:3:9:0 2:1:4:4", Spares());
        }

        /// <summary>
        /// A block that is the same in the panel and the database reports no records.
        /// </summary>
        [Fact]
        public void SynchronizeReportOfTheSameBlockIsEmpty()
        {
            Execute("DELETE FROM Spare WHERE PanelId = 1");
            Execute("INSERT INTO Spare (PanelId, nId, nDiscrete, nBlink) VALUES (1, 1, 5, 1), (1, 2, 7, 0)");
            var report = new SynchronizeOperation(database, link.Connection, null);
            report.ReadBlocks(definition);

            Assert.Equal(0, report.Result.Single().Count);
        }
    }
}
