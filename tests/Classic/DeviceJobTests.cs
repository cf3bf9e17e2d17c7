extern alias Classic;
using System;
using System.Data;
using System.Data.Common;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using Ace.Communication;
using AcePanel;
using UdPluginApi;
using UdPluginApi.Data;
using UdPluginApi.Framework;
using UdPluginApi.Framework.Context;
using UdPluginApi.Plugin;
using UdPluginApi.Utilities;
using Xunit;

namespace Classic.Tests
{
    /// <summary>
    /// The Classic plug-in's device jobs as the host calls them through the services of its plug-in class
    /// (029 ClassicPlugin), on the SQL Server stand-in with the tables of its setup script (058 Scripts).
    /// </summary>
    public sealed class DeviceJobTests : IDisposable
    {
        private readonly string folder = Path.Combine(Path.GetTempPath(), "ClassicDevice" + Guid.NewGuid().ToString("N"));
        private readonly string database;
        private readonly IServiceProvider plugin;

        private sealed class Services : IServiceProvider, IUdContext, IUdContextInfo, IUdFailureLog, IUdDbConnectionFactory, IUdEnvironmentInfo, IUdScrambler, IUdConnection, IUdSysConfig, IUdContextLog, IUdPocketCipher
        {
            private readonly string database;
            private readonly Aes aes = Aes.Create();

            internal Services(string database, int deviceId)
            {
                this.database = database;
                DeviceIdentifier = deviceId;
            }

            public int DeviceIdentifier { get; }

            public object Channel { get; set; }

            /// <summary>
            /// The plug-in's own services, which a device context of the host (069 PluginContext) hands on.
            /// </summary>
            public IServiceProvider Plugin { get; set; }

            public string GetDeviceDescription(bool full) => "panel";

            public bool LogOn => false;

            public void Write(string message)
            {
            }

            public IDbConnection CreateConnection()
            {
                DbConnection connection = DbProviderFactories.GetFactory("SqlServerStub").CreateConnection();
                connection.ConnectionString = "Data Source=" + database + ";Initial Catalog=Classic";
                connection.Open();
                return connection;
            }

            public bool IsStandalone => true;
            public bool IsMultiuser => false;
            public bool IsClient => true;
            public bool IsScheduler => false;
            public bool IsService => false;
            public string SettingsLocation => Path.GetDirectoryName(database);
            public DateTime GetCurrentTime() => DateTime.Now;

            public ICryptoTransform CreateDecryptor() => aes.CreateDecryptor();
            public ICryptoTransform CreateEncryptor() => aes.CreateEncryptor();

            public IUdDeviceInfo ProbeInfo => null;
            public string Parameters => string.Empty;
            public UdConnectionType Type => default(UdConnectionType);
            public UdConnectionMode Mode => default(UdConnectionMode);
            public bool IsReliable => true;
            public int Speed => 0;
            public int Delay => 0;

            public void Disconnect()
            {
            }

            public string GetString(string key) => string.Empty;
            public int GetInt(string key, int defaultValue) => defaultValue;
            public bool GetBool(string key, int defaultValue) => defaultValue == 1;
            public void SetString(string key, string value) { }
            public void SetBool(string key, bool value) { }
            public void SetInt(string key, int value) { }

            public void Log(UdLogSeverity severity, int code, string message) { }
            public byte[] EncryptData(string plaintext) => System.Text.Encoding.UTF8.GetBytes(plaintext);
            public string DecryptData(byte[] encryptedData) => System.Text.Encoding.UTF8.GetString(encryptedData);

            public object GetService(Type serviceType) =>
                serviceType == typeof(IUdConnection) && Channel == null ? null : serviceType.IsInstanceOfType(this) ? this : Plugin?.GetService(serviceType);
        }

        public DeviceJobTests()
        {
            Directory.CreateDirectory(folder);
            database = Path.Combine(folder, "Classic.db");
            string scripts = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "..", "..", "058_AtsClassic", "Scripts");
            var chain = new[] { "ClassicCreateTables.sql", "04_11_01.sql", "04_11_09.sql", "04_11_11.sql", "04_11_11_1.sql", "04_11_11_2.sql" };
            var start = new ProcessStartInfo("mono", "\"" + Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "SqlServerStub.exe") + "\" \"" + database + "\" " +
                string.Join(" ", chain.Select(file => "\"" + Path.Combine(scripts, file) + "\""))) { UseShellExecute = false, RedirectStandardError = true };
            using (Process process = Process.Start(start))
            {
                string errors = process.StandardError.ReadToEnd();
                process.WaitForExit();
                Assert.True(process.ExitCode == 0, errors);
            }
            plugin = new Classic::ClassicPlugin.ClassicPlugin(new Services(database, 0));
        }

        public void Dispose()
        {
            ((IDisposable)plugin).Dispose();
            Directory.Delete(folder, true);
        }

        private Services Device(int id) => new Services(database, id) { Plugin = plugin };

        private T Service<T>() => (T)plugin.GetService(typeof(T));

        private void Execute(string sql)
        {
            using (IDbConnection connection = new Services(database, 0).CreateConnection())
            using (IDbCommand command = connection.CreateCommand())
            {
                command.CommandText = sql;
                command.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Removing a device deletes its panel row and no other.
        /// </summary>
        [Fact]
        public void RemoveDeviceDeletesOnlyItsPanelRow()
        {
            Execute("INSERT INTO PNLDATA (ID, defined_model) VALUES (7, '4.21'); INSERT INTO PNLDATA (ID, defined_model) VALUES (8, '4.21')");

            Assert.Equal("1", Service<IUdManager>().GetBackupVersion(Device(7)));
            Service<IUdManager>().RemoveDevice(Device(7));

            using (IDbConnection connection = new Services(database, 0).CreateConnection())
            using (IDbCommand command = connection.CreateCommand())
            {
                command.CommandText = "SELECT ID FROM PNLDATA";
                Assert.Equal(8, Convert.ToInt32(command.ExecuteScalar()));
            }
        }

        /// <summary>
        /// The probe's search finds the panels whose bell model row carries the first four characters of the
        /// account code; no code is refused.
        /// </summary>
        [Fact]
        public void FindGivesThePanelsOfTheAccountCode()
        {
            Execute("INSERT INTO CSM_BELL_MODELS (MODEL, ACC_CD) VALUES (12, '1234'); INSERT INTO CSM_BELL_MODELS (MODEL, ACC_CD) VALUES (13, '9999')");

            Assert.Equal(new[] { 12 }, Service<IUdProbe>().Find("123456"));
            Assert.Throws<ArgumentNullException>(() => Service<IUdProbe>().Find(null));
        }

        /// <summary>
        /// Connection settings as the activator builds them without its dialog: the stored settings are read back
        /// in their order and carried over to a new configuration, the connection password from the plug-in's
        /// settings (none saved: their default), and an account code of the wrong form is refused.
        /// </summary>
        [Fact]
        public void ConnectionSettingsCarryOverAndRefuseABadAccountCode()
        {
            IUdConfigurationParameters stored = Service<IUdActivator>().Configure("0123456789\n5\n\n\n\n9876543210");
            stored.AccountCode = "1A2B-42";

            IUdConfigurationParameters copy = Service<IUdActivator>().Configure(stored);

            Assert.Equal(Classic.PanelManager.PluginSettingsData.ConectionPasswordDefault + "\n5\n\n\n1A2B-42\n9876543210", copy.ConnectionString);
            Assert.Throws<ArgumentException>(() => copy.AccountCode = "1A2B");
        }

        /// <summary>
        /// Only XML and HTML comparisons are made; another report type is refused before any file is read.
        /// </summary>
        [Fact]
        public void CompareReportOfAnotherTypeIsRefused()
        {
            Assert.Throws<ArgumentException>(() => Service<IUdManager>().GenerateCompareReport(Device(7), UdReportType.Edit,
                null, new MemoryStream(), null, new MemoryStream(), new MemoryStream(), default(UdComparisonFlags)));
        }

        /// <summary>
        /// Where the jobs stop here: the template catalogue's resource name (create) is hidden, the template program
        /// TemplateProgram.xslt (backup) is not in the tree, and the native format's GUID (export) and the message
        /// driver's file name (device) are hidden.
        /// </summary>
        [Fact]
        public void JobsStopAtTheirHiddenNames()
        {
            Execute("INSERT INTO PNLDATA (ID, defined_model) VALUES (7, '4.21')");
            var device = Device(7);

            Assert.Throws<FileNotFoundException>(() => Service<IUdManager>().CreateDevice(device));
            Assert.Throws<FileNotFoundException>(() => Service<IUdManager>().BackupDevice(device, new MemoryStream()));
            Assert.Throws<FormatException>(() => Service<IUdExportManager>().Export(device, new MemoryStream(), new MemoryStream(), Guid.Empty));
            FileLoadException error = Assert.Throws<FileLoadException>(() => Service<IUdActivator>().CreateInstance(device));
            Assert.Equal("Error loading message driver", error.Message);
        }

        /// <summary>
        /// Probing a panel on 127.0.0.1 opens the link and stops at the message driver, whose file name is hidden.
        /// </summary>
        [Fact]
        public void ProbeOpensTheLinkAndStopsAtTheDriverFile()
        {
            using (var panel = new PanelStandIn(0))
            using (var channel = new TcpCommunicationChannel("127.0.0.1", panel.Port))
            {
                var connection = new Services(database, 0) { Channel = channel };

                Exception error = Assert.Throws<Ace.Ats.AtsFaultException>(() => Service<IUdProbe>().Detect(connection, string.Empty));
                Assert.Equal("Error loading message driver", error.Message);
            }
        }
    }
}
