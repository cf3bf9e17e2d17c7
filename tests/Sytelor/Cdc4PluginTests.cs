using System;
using System.Data;
using System.Data.Common;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using UdPluginApi;
using UdPluginApi.Data;
using UdPluginApi.Framework;
using UdPluginApi.Framework.Context;
using UdPluginApi.Plugin;
using UdPluginApi.Utilities;
using Xunit;

namespace Tests.Sytelor
{
    /// <summary>
    /// The CDC4 plug-in (023) as its plug-in class registers it: the device manager (IUdManager, from the plug-in class) on
    /// the SQL Server stand-in with the tables of its setup script (052), and the export and import
    /// of its files.
    /// </summary>
    public sealed class Cdc4PluginTests : IDisposable, IUdDbConnectionFactory
    {
        private readonly string folder = Path.Combine(Path.GetTempPath(), "cdc4_" + Guid.NewGuid().ToString("N"));
        private readonly IUdManager manager;

        public Cdc4PluginTests()
        {
            Directory.CreateDirectory(folder);
            string scripts = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "..", "..", "052_CDC4Setup", "Scripts");
            foreach (string name in new[] { "10.00", "10.01", "10.02", "10.02_1", "10.05" })
            {
                foreach (string statement in Regex.Split(File.ReadAllText(Path.Combine(scripts, name + ".sql")), @";\s*\r?\n")
                    .Select(s => string.Join("\n", s.Split('\n').Where(line => !line.TrimStart().StartsWith("--"))).Trim())
                    .Where(s => s.Length > 0))
                {
                    Execute(statement);
                }
            }
            manager = ((IServiceProvider)new global::CDC4Plugin.CDC4Plugin(new Cdc4Host(this, folder))).GetService(typeof(IUdManager)) as IUdManager;
        }

        public void Dispose()
        {
            try { Directory.Delete(folder, true); } catch (IOException) { }
        }

        public IDbConnection CreateConnection()
        {
            DbConnection connection = DbProviderFactories.GetFactory("SqlServerStub").CreateConnection();
            connection.ConnectionString = "Data Source=" + Path.Combine(folder, "Cdc4.db");
            connection.Open();
            return connection;
        }

        internal object Execute(string sql, params object[] values)
        {
            using (IDbConnection connection = CreateConnection())
            using (IDbCommand command = connection.CreateCommand())
            {
                command.CommandText = sql;
                for (int i = 0; i < values.Length; i++)
                {
                    IDbDataParameter parameter = command.CreateParameter();
                    parameter.ParameterName = "@p" + i;
                    parameter.Value = values[i];
                    command.Parameters.Add(parameter);
                }
                return command.ExecuteScalar();
            }
        }

        internal int Count(string table) => Convert.ToInt32(Execute("SELECT COUNT(*) FROM [" + table + "]"));

        /// <summary>
        /// The host's context of one device.
        /// </summary>
        private sealed class DeviceContext : IUdContext, IUdContextInfo
        {
            private readonly Cdc4PluginTests owner;

            private readonly IUdScrambler scrambler;

            internal DeviceContext(Cdc4PluginTests owner, int device, IUdScrambler scrambler = null)
            {
                this.owner = owner;
                DeviceIdentifier = device;
                this.scrambler = scrambler;
            }

            public int DeviceIdentifier { get; }

            public string GetDeviceDescription(bool full) => "panel " + DeviceIdentifier;

            public object GetService(Type serviceType)
            {
                if (serviceType == typeof(IUdContextInfo)) return this;
                if (serviceType == typeof(IUdDbConnectionFactory)) return owner;
                if (serviceType == typeof(IUdFailureLog)) return new SytelorTests.NoLog();
                if (serviceType == typeof(IUdScrambler)) return scrambler;
                return null;
            }
        }

        [Fact]
        public void RemoveDeviceDeletesOnlyThatDevicesRows()
        {
            Execute("INSERT INTO [fragments] ([device_id]) VALUES (@p0)", 7);
            Execute("INSERT INTO [fragments] ([device_id]) VALUES (@p0)", 8);

            manager.RemoveDevice(new DeviceContext(this, 7));

            Assert.Equal(8, Convert.ToInt32(Execute("SELECT [device_id] FROM [fragments]")));
            Assert.Equal(1, Count("fragments"));
        }

        [Fact]
        public void BackupVersionIsTheMinorOfTheDevicesFirmware()
        {
            Execute("INSERT INTO [target] ([device_id], [model], [firmware]) VALUES (@p0, @p1, @p2)", 7, "CDC4EN", "10.4.75296");

            Assert.Equal("4", manager.GetBackupVersion(new DeviceContext(this, 7)));
        }

        [Fact]
        public void AnonymizationPurgesConnectionsStacksAndEventsOlderThanTheCutoff()
        {
            var cutoff = new DateTime(2026, 6, 1);
            Execute("INSERT INTO [DeviceConnection] ([HeartbeatTime], [StackId]) VALUES (@p0, 1)", cutoff.AddDays(-1));
            Execute("INSERT INTO [DeviceConnection] ([HeartbeatTime], [StackId]) VALUES (@p0, 2)", cutoff.AddDays(1));
            Execute("INSERT INTO [Stack] ([StackId]) VALUES (1), (2)");
            Execute("INSERT INTO [LocalIPAddress] ([StackId]) VALUES (1), (2)");
            Execute("INSERT INTO [DeviceEvent] ([Time]) VALUES (@p0)", cutoff.AddHours(-1));
            Execute("INSERT INTO [DeviceEvent] ([Time]) VALUES (@p0)", cutoff.AddHours(1));

            manager.RunDataAnonymization(folder, cutoff);

            Assert.Equal(2, Convert.ToInt32(Execute("SELECT [StackId] FROM [DeviceConnection]")));
            Assert.Equal(2, Convert.ToInt32(Execute("SELECT [StackId] FROM [Stack]")));
            Assert.Equal(2, Convert.ToInt32(Execute("SELECT [StackId] FROM [LocalIPAddress]")));
            Assert.Equal(1, Count("DeviceEvent"));
        }

        [Fact]
        public void XmlComparisonRefusesComparisonFlagsAndOtherReportTypesAreRefused()
        {
            var context = new DeviceContext(this, 7);
            Stream Empty() => new MemoryStream();

            Assert.Throws<ArgumentException>(() => manager.GenerateCompareReport(context, UdReportType.Xml, "a", Empty(), "b", Empty(), Empty(), UdComparisonFlags.ShowAll));
            Assert.Throws<ArgumentException>(() => manager.GenerateCompareReport(context, UdReportType.None, "a", Empty(), "b", Empty(), Empty(), UdComparisonFlags.None));
        }

        /// <summary>
        /// The import checks a backup's family name against a hidden string (021 PanelManager.ParseBackupHeader,
        /// StringDecoder 265205095): an exported backup of the family is not probed as native, and loading it stops
        /// at the format, with nothing loaded.
        /// </summary>
        [Fact]
        public void ExportedBackupStopsAtTheHiddenFamilyNameOnImport()
        {
            byte[] backup = SytelorTests.Backup("SYTELOR");
            using (var scrambler = new SytelorTests.AesScrambler())
            {
                IUdExportManager export = new ExportManager(() => scrambler);
                IUdImportManager import = new ImportManager(new SytelorTests.NoLog(), () => scrambler);
                var file = new MemoryStream();

                export.ExportBackup(new MemoryStream(backup), file, export.GetExportBackupFileFilters().Single().FormatIdentifier);

                Assert.Null(import.Probe(new MemoryStream(file.ToArray())));
                var loaded = new MemoryStream();
                Assert.Throws<FileLoadException>(() => import.Load(new DeviceContext(this, 7, scrambler), new MemoryStream(file.ToArray()), loaded));
                Assert.Equal(0, loaded.Length);
            }
        }

        [Fact]
        public void ExportRefusesFormatsItDoesNotListAndImportRefusesPlainFiles()
        {
            using (var scrambler = new SytelorTests.AesScrambler())
            {
                IUdExportManager export = new ExportManager(() => scrambler);
                IUdImportManager import = new ImportManager(new SytelorTests.NoLog(), () => scrambler);
                Guid c4b = export.GetExportFileFilters().Last().FormatIdentifier;

                Assert.Throws<NotImplementedException>(() => export.Export(new DeviceContext(this, 7), new MemoryStream(), new MemoryStream(), Guid.NewGuid()));
                Assert.Throws<NotImplementedException>(() => export.ExportBackup(new MemoryStream(), new MemoryStream(), c4b));
                Assert.Null(import.Probe(new MemoryStream(SytelorTests.Backup("SYTELOR"))));
            }
        }
    }
}
