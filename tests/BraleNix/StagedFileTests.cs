using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using Ace;
using UdPluginApi;
using UdPluginApi.Framework;
using UdPluginApi.Framework.Context;
using UdPluginApi.Plugin;
using UdPluginApi.Utilities;
using Xunit;
using ZalvaRel.IoC;
using ApplicationDatabase = Tests.ConfigurationConfig.ApplicationDatabase;

namespace BraleNix.Tests
{
    /// <summary>
    /// The firmware and image files the device stages for its firmware upgrade (009 BlobStorage) in the family's
    /// database (051 Scripts/1.0.sql), with the device instance the plug-in's activator creates running the upgrade
    /// command as the host passes it on (IUdDevice.ExecuteCommand).
    /// </summary>
    [Collection("BraleNix panel link")]
    public sealed class StagedFileTests : IUdContext, IUdContextInfo, IUdContextLog, IUdPocketCipher, IUdDbConnectionFactory, IDisposable
    {
        private readonly string driver = Path.Combine(Path.GetDirectoryName(typeof(Ace.Messages.MessageDriverLoader).Assembly.Location), MessageFactories.DriverFileName);
        private readonly string folder = Path.Combine(Path.GetTempPath(), "BraleNixStaged" + Guid.NewGuid().ToString("N"));
        private readonly string file;
        private readonly ApplicationDatabase host = new ApplicationDatabase();
        private readonly List<string> log = new List<string>();
        private readonly IServiceProvider plugin;

        public StagedFileTests()
        {
            ConnectionTests.WriteLinkDriver(driver);
            Directory.CreateDirectory(folder);
            file = Path.Combine(folder, "BraleNix.db");
            ApplicationDatabase.CreateStandIn(file, Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "..", "..", "051_BraleNixA", "Scripts", "1.0.sql"));
            plugin = new BraleNixAPlugin.BraleNixAPanelPlugin(IocBuilder.Create()
                .RegisterInstance<IUdEnvironmentInfo>(host)
                .RegisterInstance<IUdDbConnectionFactory>(this)
                .RegisterInstance<IUdFailureLog>(host)
                .ToServiceProvider());
        }

        public void Dispose()
        {
            host.Dispose();
            File.Delete(driver);
            Directory.Delete(folder, true);
        }

        /// <summary>
        /// A CDC firmware file stored as the device stores it (BlobStorage.InsertBlob: its first 200 bytes, then the rest
        /// appended), then the firmware upgrade
        /// command (22, flat arguments: the file's row, user name and code, the CDC class 4, its slot) on a device
        /// with no panel link: the panel refuses it and the stored file is deleted; the refusal's log message is a
        /// resource of the plug-in's hidden resource file (#-721622105), so logging the refusal stops there (the
        /// device logs that stop as the command's error).
        /// </summary>
        [Fact]
        public void RefusedFirmwareUpgradeDeletesTheStoredFileAndLogsTheRefusal()
        {
            int stored;
            using (IDbConnection connection = CreateConnection())
                stored = (int)typeof(BraleNixAPlugin.BraleNixAPanelPlugin).Assembly.GetType("BlobStorage")
                    .GetMethod("InsertBlob", BindingFlags.Static | BindingFlags.NonPublic).Invoke(null, new object[] { connection, "CDC cdc.rfu", new byte[300] });
            var device = (IUdDevice)((IUdActivator)plugin.GetService(typeof(IUdActivator))).CreateInstance(this);

            device.ExecuteCommand(22, new object[] { stored, string.Empty, string.Empty, 4, 1 });

            using (IDbConnection connection = CreateConnection())
            using (IDbCommand command = connection.CreateCommand())
            {
                command.CommandText = "SELECT COUNT(*) FROM [TbraleNixBackupConfig]";
                Assert.Equal(0L, Convert.ToInt64(command.ExecuteScalar()));
            }
            Assert.Contains(log, line => line.Contains("#-721622105.resources"));
        }

        /// <summary>
        /// A file past the first row's 200 bytes and one append's 8040 is stored in chunks (BlobStorage.InsertBlob)
        /// and read back whole, by its length and substrings (ReadBlobBytes), as the queued CDC upgrade reads it.
        /// </summary>
        [Fact]
        public void StoredFileReadsBackWhole()
        {
            var data = new byte[9000];
            for (int i = 0; i < data.Length; i++) data[i] = (byte)(i % 251);
            Type storage = typeof(BraleNixAPlugin.BraleNixAPanelPlugin).Assembly.GetType("BlobStorage");
            using (IDbConnection connection = CreateConnection())
            {
                object stored = storage.GetMethod("InsertBlob", BindingFlags.Static | BindingFlags.NonPublic).Invoke(null, new object[] { connection, "CDC cdc.rfu", data });
                Assert.Equal(data, (byte[])storage.GetMethod("ReadBlobBytes", BindingFlags.Static | BindingFlags.NonPublic).Invoke(null, new object[] { connection, stored }));
            }
        }

        /// <summary>
        /// Command and control started on a connected device (its link given probe data, which its open reads at
        /// hidden names) whose controller can't be built (it stops at its view's hidden resource keys,
        /// CommandControlTests): the device logs the controller's failure and stays connected. Its log texts are
        /// read past their hidden resource file name (#-721622105; each text answers its name).
        /// </summary>
        [Fact]
        public void CommandAndControlWhoseControllerFailsLeavesTheDeviceConnected()
        {
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.NonPublic;
            var device = (IUdDevice)((IUdActivator)plugin.GetService(typeof(IUdActivator))).CreateInstance(this);
            object link = device.GetType().GetField("panelConnection", flags).GetValue(device);
            FieldInfo probe = link.GetType().GetField("deviceDiscoveryData", flags);
            probe.SetValue(link, System.Runtime.Serialization.FormatterServices.GetUninitializedObject(probe.FieldType));
            device.GetType().GetField("deviceState", flags).SetValue(device, UdDeviceState.Connected);
            FieldInfo texts = typeof(BraleNixAPlugin.BraleNixAPanelPlugin).Assembly.GetType("ResourceStrings", true).GetField("resourceMan", BindingFlags.Static | BindingFlags.NonPublic);
            texts.SetValue(null, new Classic.Tests.WalkTestTests.NamedTexts());
            try
            {
                ((IUdCommandAndControl)device).StartCommandAndControl();
            }
            finally
            {
                texts.SetValue(null, null);
            }

            Assert.Equal(UdDeviceState.Connected, device.DeviceState);
            Assert.StartsWith("Object reference not set", log.Last());
        }

        public IDbConnection CreateConnection()
        {
            DbConnection connection = DbProviderFactories.GetFactory("SqlServerStub").CreateConnection();
            connection.ConnectionString = "Data Source=" + file + ";Initial Catalog=BraleNixASetup";
            connection.Open();
            return connection;
        }

        public object GetService(Type serviceType)
        {
            if (serviceType.IsInstanceOfType(this)) return this;
            return serviceType.IsInstanceOfType(host) ? host : plugin.GetService(serviceType);
        }

        public int DeviceIdentifier => 7;
        public string GetDeviceDescription(bool full) => "panel 7";
        void IUdContextLog.Log(UdLogSeverity severity, int code, string message) { log.Add(message); }
        public byte[] EncryptData(string plaintext) => Encoding.UTF8.GetBytes(plaintext);
        public string DecryptData(byte[] encryptedData) => Encoding.UTF8.GetString(encryptedData);
    }
}
