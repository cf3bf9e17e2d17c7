using System;
using System.Data;
using System.Data.Common;
using System.Diagnostics;
using System.IO;
using System.Security.Cryptography;
using UdPluginApi.Framework;
using UdPluginApi.Framework.Context;
using UdPluginApi.Utilities;
using Xunit;

namespace Tests.Zenbeza
{
    /// <summary>
    /// A device through the ZENBEZA panel manager (039) on the SQL Server stand-in, with the tables
    /// of the family's setup script (059 Scripts/1.0.sql).
    /// </summary>
    public sealed class PanelManagerTests : IDisposable
    {
        private readonly string folder = Path.Combine(Path.GetTempPath(), "ZenbezaDevice" + Guid.NewGuid().ToString("N"));
        private readonly string database;

        private sealed class Context : IUdContext, IUdContextInfo, IUdFailureLog, IUdDbConnectionFactory, IUdScrambler
        {
            private readonly string database;
            private readonly Aes aes = Aes.Create();

            internal Context(string database, int deviceId)
            {
                this.database = database;
                DeviceIdentifier = deviceId;
            }

            public int DeviceIdentifier { get; }
            public string GetDeviceDescription(bool full) => "device";
            public bool LogOn => false;
            public void Write(string message) { }
            public ICryptoTransform CreateEncryptor() => aes.CreateEncryptor();
            public ICryptoTransform CreateDecryptor() => aes.CreateDecryptor();

            public IDbConnection CreateConnection()
            {
                DbConnection connection = DbProviderFactories.GetFactory("SqlServerStub").CreateConnection();
                connection.ConnectionString = "Data Source=" + database + ";Initial Catalog=ZENBEZA";
                connection.Open();
                return connection;
            }

            public object GetService(Type serviceType) => serviceType.IsInstanceOfType(this) ? this : null;
        }

        public PanelManagerTests()
        {
            Directory.CreateDirectory(folder);
            database = Path.Combine(folder, "Zenbeza.db");
            string script = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "..", "..", "059_ZENBEZA", "Scripts", "1.0.sql");
            global::Tests.ConfigurationConfig.ApplicationDatabase.CreateStandIn(database, script);
        }

        public void Dispose() => Directory.Delete(folder, true);

        private static object Scalar(Context context, string sql)
        {
            using (IDbConnection connection = context.CreateConnection())
            using (IDbCommand command = connection.CreateCommand())
            {
                command.CommandText = sql;
                return command.ExecuteScalar();
            }
        }

        [Fact]
        public void DeviceBackupVersionComesFromItsFirmwareAndRemoveTakesOnlyItsPanel()
        {
            var device = new Context(database, 7);
            foreach (int id in new[] { 7, 8 })
            {
                Scalar(device, "INSERT INTO [Region.Panel] (panelName, regionIndex, regionId) VALUES ('Panel', 1, " + id + ")");
                Scalar(device, "INSERT INTO [panel] (panelid, panelModel, panelFwVersion, panelZoneScheme, panelWithXtdMode, panelWithOsdpSupport) VALUES (" + id + ", 'ZB', 'RTM_4.1.3', 0, 0, 0)");
            }
            var manager = new ZENBEZA.PanelManager.PanelManager(device);

            Assert.Equal("V4_1", manager.GetBackupVersion());
            manager.RemoveDevice();

            Assert.Equal(0L, Convert.ToInt64(Scalar(device, "SELECT COUNT(*) FROM [panel] WHERE panelid = 7")));
            Assert.Equal(1L, Convert.ToInt64(Scalar(device, "SELECT COUNT(*) FROM [panel] WHERE panelid = 8")));
        }

        [Fact]
        public void ExportedBackupLoadsBackAndAForeignFileIsRefused()
        {
            var device = new Context(database, 7);
            byte[] backup = { 60, 112, 97, 110, 101, 108, 47, 62 };
            var exported = new MemoryStream();
            ZENBEZA.PanelManager.PanelManager.ExportBackup(device, new MemoryStream(backup), exported);

            var loaded = new MemoryStream();
            Assert.True(ZENBEZA.PanelManager.PanelManager.LoadDevice(device, device, new MemoryStream(exported.ToArray()), loaded));
            Assert.Equal(backup, loaded.ToArray());

            var other = new MemoryStream();
            using (var encrypted = new CryptoStream(other, device.CreateEncryptor(), CryptoStreamMode.Write))
                encrypted.Write(backup, 0, backup.Length);
            Assert.ThrowsAny<IOException>(() => ZENBEZA.PanelManager.PanelManager.LoadDevice(device, device, new MemoryStream(other.ToArray()), new MemoryStream()));
        }
    }
}
