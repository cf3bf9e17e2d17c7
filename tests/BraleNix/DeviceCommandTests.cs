using System;
using System.Collections.Generic;
using System.IO;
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
    /// The device instance the plug-in's activator creates (009 DevicePlugin) in the context the host
    /// gives one device, running a command as the host passes it on (IUdDevice.ExecuteCommand); its
    /// panel connection reads the link's driver file (written here, ConnectionTests).
    /// </summary>
    [Collection("BraleNix panel link")]
    public sealed class DeviceCommandTests : IUdContext, IUdContextInfo, IUdContextLog, IUdPocketCipher, IDisposable
    {
        private readonly string driver = Path.Combine(Path.GetDirectoryName(typeof(Ace.Messages.MessageDriverLoader).Assembly.Location), MessageFactories.DriverFileName);
        private readonly ApplicationDatabase database = new ApplicationDatabase();
        private readonly List<string> log = new List<string>();
        private readonly IServiceProvider plugin;

        public DeviceCommandTests()
        {
            ConnectionTests.WriteLinkDriver(driver);
            plugin = new BraleNixAPlugin.BraleNixAPanelPlugin(IocBuilder.Create()
                .RegisterInstance<IUdEnvironmentInfo>(database)
                .RegisterInstance<IUdDbConnectionFactory>(database)
                .RegisterInstance<IUdFailureLog>(database)
                .ToServiceProvider());
        }

        public void Dispose()
        {
            database.Dispose();
            File.Delete(driver);
        }

        /// <summary>
        /// The firmware upgrade the image editor raises (command 22, its arguments flat as the device sends
        /// them: the staged image's blob, user name and code, hardware class, version) on a device with no
        /// panel link has no firmware target: the staged image is deleted, which stops at its table
        /// (TbraleNixBackupConfig, which no setup script creates).
        /// </summary>
        [Fact]
        public void FirmwareUpgradeWithoutAPanelLinkDeletesTheStagedImage()
        {
            var device = (IUdDevice)((IUdActivator)plugin.GetService(typeof(IUdActivator))).CreateInstance(this);

            device.ExecuteCommand(22, new object[] { 4, string.Empty, string.Empty, 3, "image" });

            Assert.Contains(log, line => line.Contains("TbraleNixBackupConfig"));
        }

        public object GetService(Type serviceType)
        {
            if (serviceType.IsInstanceOfType(this)) return this;
            return serviceType.IsInstanceOfType(database) ? database : plugin.GetService(serviceType);
        }

        public int DeviceIdentifier => 7;
        public string GetDeviceDescription(bool full) => "panel 7";
        void IUdContextLog.Log(UdLogSeverity severity, int code, string message) { log.Add(message); }
        public byte[] EncryptData(string plaintext) => Encoding.UTF8.GetBytes(plaintext);
        public string DecryptData(byte[] encryptedData) => Encoding.UTF8.GetString(encryptedData);
    }
}
