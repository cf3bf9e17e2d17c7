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

        private sealed class Device : IUdContext, global::UdPluginApi.Framework.Context.IUdContextInfo, IUdPocketCipher
        {
            private readonly ManagerTests database;

            internal Device(ManagerTests database) => this.database = database;

            public int DeviceIdentifier => 7;

            public string GetDeviceDescription(bool full) => "device";

            public byte[] EncryptData(string plaintext) => Encoding.ASCII.GetBytes(plaintext.PadRight(16, '\0'));

            public string DecryptData(byte[] encryptedData) => Encoding.ASCII.GetString(encryptedData);

            public object GetService(Type serviceType) => serviceType.IsInstanceOfType(this) ? this : serviceType.IsInstanceOfType(database) ? database : null;
        }

        /// <summary>
        /// A device created from a probed connection has its stored codes cut or padded to the
        /// connection code's length (the manager's AdjustPins on the device's app_data rows).
        /// </summary>
        [Fact]
        public void PinLengthChangePadsAndCutsTheDevicesCodes()
        {
            var device = new Device(this);
            using (IDbConnection connection = CreateConnection())
            using (IDbCommand command = connection.CreateCommand())
            {
                command.CommandText = "INSERT INTO app_data (accessID, manageCode, manager, deviceID, pinLength) VALUES (1, @p0, @p1, 7, 4), (2, @p2, NULL, 7, 4)";
                foreach (byte[] code in new[] { device.EncryptData("1234"), device.EncryptData("123456"), device.EncryptData("12345") })
                {
                    IDbDataParameter parameter = command.CreateParameter();
                    parameter.ParameterName = "@p" + command.Parameters.Count;
                    parameter.Value = code;
                    command.Parameters.Add(parameter);
                }
                command.ExecuteNonQuery();
            }

            new global::EvteTix.PanelManager.PanelManager(device).AdjustPins(5);

            var codes = new StringBuilder();
            using (IDbConnection connection = CreateConnection())
            using (IDbCommand command = connection.CreateCommand())
            {
                command.CommandText = "SELECT manageCode, manager, pinLength FROM app_data ORDER BY accessID";
                using (IDataReader reader = command.ExecuteReader())
                    while (reader.Read())
                        codes.Append(Code(device, reader, 0)).Append(' ').Append(Code(device, reader, 1)).Append(' ').Append(reader[2]).Append(';');
            }
            Assert.Equal("12340 12345 5;12345 - 5;", codes.ToString());
        }

        private static string Code(Device device, IDataReader reader, int column)
        {
            if (reader.IsDBNull(column))
                return "-";
            var code = new byte[16];
            reader.GetBytes(column, 0L, code, 0, code.Length);
            return device.DecryptData(code).TrimEnd('\0');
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
