using System;
using System.Data;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Text;
using UdPluginApi.Data;
using UdPluginApi.Framework;
using UdPluginApi.Plugin;
using UdPluginApi.Utilities;
using Xunit;

namespace Tests.EvteTix
{
    /// <summary>
    /// The plug-in's manager and import manager (010) on the SQL Server stand-in with the plug-in's
    /// setup tables (050 Scripts/1.0.sql). Both are made as the plug-in class makes them, with the
    /// family's TypeMaker left out: it needs the definition files the tree lacks (see PluginTests).
    /// </summary>
    public sealed class ManagerTests : IUdDbConnectionFactory, IUdEnvironmentInfo, IUdFailureLog, IDisposable
    {
        private readonly string folder = Path.Combine(Path.GetTempPath(), "EvteTixManager" + Guid.NewGuid().ToString("N"));
        private readonly string database;

        public ManagerTests()
        {
            Directory.CreateDirectory(folder);
            database = Path.Combine(folder, "EvteTix.db");
            string script = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "..", "..", "050_BraleNixAVDS", "Scripts", "1.0.sql");
            global::Tests.ConfigurationConfig.ApplicationDatabase.CreateStandIn(database, script);
        }

        public void Dispose() => Directory.Delete(folder, true);

        private static object Create(string typeName, params object[] arguments)
        {
            Type type = typeof(global::BraleNixAVDSPlugin.BraleNixAVDSPanelPlugin).Assembly.GetType(typeName);
            return Activator.CreateInstance(type, BindingFlags.Instance | BindingFlags.NonPublic, null, arguments, null);
        }

        private int Count(string sql)
        {
            using (IDbConnection connection = CreateConnection())
            using (IDbCommand command = connection.CreateCommand())
            {
                command.CommandText = sql;
                return Convert.ToInt32(command.ExecuteScalar());
            }
        }

        /// <summary>
        /// Data anonymization removes the event history older than the device's removal time and
        /// keeps the rest; a backup version that is no number is not supported.
        /// </summary>
        [Fact]
        public void AnonymizationPurgesOldEventsAndABadBackupVersionIsRefused()
        {
            using (IDbConnection connection = CreateConnection())
            using (IDbCommand command = connection.CreateCommand())
            {
                command.CommandText = "INSERT INTO gk_evts (evt_rid, evt_no, evt_ptype, evt_date, evt_code) VALUES (1, 1, 1, '2020-01-01 10:00:00', 5);"
                    + " INSERT INTO gk_evts (evt_rid, evt_no, evt_ptype, evt_date, evt_code) VALUES (1, 2, 1, '2024-06-01 10:00:00', 5)";
                command.ExecuteNonQuery();
            }
            var manager = (IUdManager)Create("PanelPluginManager", this, this, null);

            manager.RunDataAnonymization("BraleNixAVDS", new DateTime(2023, 1, 1));

            Assert.Equal(1, Count("SELECT COUNT(*) FROM gk_evts"));
            Assert.Equal(1, Count("SELECT COUNT(*) FROM gk_evts WHERE evt_no = 2"));
            Assert.False(manager.IsBackupVersionSupported("4.x"));
        }

        /// <summary>
        /// The import offers the native and the device template formats; a file that is not a
        /// scrambled native file is recognised as neither.
        /// </summary>
        [Fact]
        public void ImportRefusesAFileThatIsNotNative()
        {
            using (var scrambler = new EvteTixTests.AesScrambler())
            {
                var import = (IUdImportManager)Create("PanelImportManager", this, new Func<IUdScrambler>(() => scrambler), null);

                Assert.Equal(2, System.Linq.Enumerable.Count(import.GetImportFileFilters()));
                Assert.Null(import.Probe(new MemoryStream(Encoding.UTF8.GetBytes("<PanelEntities />"))));
            }
        }

        public IDbConnection CreateConnection()
        {
            var connection = System.Data.Common.DbProviderFactories.GetFactory("SqlServerStub").CreateConnection();
            connection.ConnectionString = "Data Source=" + database + ";Initial Catalog=EvteTix";
            connection.Open();
            return connection;
        }

        bool IUdEnvironmentInfo.IsStandalone => true;
        bool IUdEnvironmentInfo.IsMultiuser => false;
        string IUdEnvironmentInfo.SettingsLocation => folder;
        DateTime IUdEnvironmentInfo.GetCurrentTime() => DateTime.Now;
        bool IUdEnvironmentInfo.IsClient => true;
        bool IUdEnvironmentInfo.IsScheduler => false;
        bool IUdEnvironmentInfo.IsService => false;
        bool IUdFailureLog.LogOn => false;
        void IUdFailureLog.Write(string message) { }
    }
}
