using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Ace;
using Ace.Communication;
using Ace.Messages;
using AcePanel;
using UdPluginApi.Data;
using UdPluginApi.Framework;
using UdPluginApi.Plugin;
using Xunit;

namespace Tests.Sytelor
{
    /// <summary>
    /// The CDC4 plug-in's probe (IUdAsyncProbe, as its plug-in class registers it) against the panel
    /// stand-in on 127.0.0.1, with a driver file of protocol 1096045367 holding the messages the probe
    /// names.
    /// </summary>
    public sealed class Cdc4ProbeTests : IUdEnvironmentInfo, IUdSysConfig, IUdConnection, IDisposable
    {
        private readonly string folder = Path.Combine(Path.GetTempPath(), "cdc4probe_" + Guid.NewGuid().ToString("N"));
        private readonly PanelStandIn panel = new PanelStandIn(0);
        private ICommunicationChannel channel;

        public Cdc4ProbeTests()
        {
            Directory.CreateDirectory(folder);
        }

        public void Dispose()
        {
            (channel as IDisposable)?.Dispose();
            panel.Dispose();
            try { Directory.Delete(folder, true); } catch (IOException) { }
        }

        internal static IMessageFactory CreateFactory()
        {
            byte[] driver = new DriverImage(1096045367)
                .Add("UNIT_SERIAL_NUMBER", 0x31, 6).With("UNIT_SERIAL_NUMBER", DriverValue.Digits, 2, 4)
                .Add("CURRENT_NODE_TYPE", 0x32, 3).With("CURRENT_NODE_TYPE", DriverValue.Unsigned, 2, 1)
                .Add("FACTORY_CONTROLLER_MODE", 0x33, 3).With("FACTORY_CONTROLLER_MODE", DriverValue.Unsigned, 2, 1)
                .Add("FACTORY_CONTROLLER_PASSWORD", 0x34, 4).With("FACTORY_CONTROLLER_PASSWORD", DriverValue.Digits, 2, 2)
                .Add("VersionName", 0x35, 22).With("VersionName", DriverValue.Bytes, 2, 15)
                    .With("UNIT_SERIAL_NUMBER", DriverValue.Digits, 17, 4).With("CURRENT_NODE_TYPE", DriverValue.Unsigned, 21, 1)
                .ToArray();
            return MessageDriverLoader.LoadDriver(new MemoryStream(driver)).CreateFactory();
        }

        /// <summary>
        /// The plug-in loads its driver from a file next to its assembly whose name is a hidden
        /// string, so the probe of the running plug-in stops there with the load error.
        /// </summary>
        [Fact]
        public void PluginsDriverFileNameIsHidden()
        {
            FileLoadException error = Assert.Throws<FileLoadException>(() => new MessageDriverCache().Value);
            Assert.Equal("#-549370719", error.Message);
            Assert.IsType<FileNotFoundException>(error.InnerException);
        }

        /// <summary>
        /// The first stage reads the units' serial numbers and node type and derives the key pair; the
        /// second reads serial number, mode, password and version: the device found.
        /// </summary>
        [Fact]
        public async Task ProbeReadsThePanelsIdentity()
        {
            AnswerProbe(panel);
            channel = new TcpCommunicationChannel("127.0.0.1", panel.Port);

            IUdAsyncProbe probe = new AsyncDeviceProbe(this, this, CreateFactory);
            object keys = await probe.InitializeDetection(this, "1234\n0\n\n");
            IUdDeviceInfo device = await probe.FinalizeDetection(this, "1234\n0\n\n", keys);

            Assert.NotNull(device);
            Assert.Equal("ProNic7 SN: 12345678", device.SystemIdentifier);
            Assert.Equal(new byte[] { 0x31, 0x32, 0x31, 0x33, 0x34, 0x35 }, panel.Requests.Select(request => request[0]));
        }

        /// <summary>
        /// The stand-in's answers to the probe's messages: serial number, node type, mode, password and version.
        /// </summary>
        internal static void AnswerProbe(PanelStandIn panel)
        {
            panel.Answer(0x31, new byte[] { 0x31, 4, 0x21, 0x43, 0x65, 0x87 });
            panel.Answer(0x32, new byte[] { 0x32, 1, 4 });
            panel.Answer(0x33, new byte[] { 0x33, 1, 2 });
            panel.Answer(0x34, new byte[] { 0x34, 2, 0x21, 0x43 });
            byte[] version = new byte[22];
            version[0] = 0x35;
            version[1] = 20;
            version[2] = 10;
            System.Text.Encoding.ASCII.GetBytes("10.4.75296").CopyTo(version, 3);
            new byte[] { 0x21, 0x43, 0x65, 0x87, 4 }.CopyTo(version, 17);
            panel.Answer(0x35, version);
        }

        bool IUdEnvironmentInfo.IsStandalone => true;
        bool IUdEnvironmentInfo.IsMultiuser => false;
        string IUdEnvironmentInfo.SettingsLocation => folder;
        DateTime IUdEnvironmentInfo.GetCurrentTime() => DateTime.Now;
        bool IUdEnvironmentInfo.IsClient => true;
        bool IUdEnvironmentInfo.IsScheduler => false;
        bool IUdEnvironmentInfo.IsService => false;

        string IUdSysConfig.GetString(string key) => null;
        int IUdSysConfig.GetInt(string key, int defaultValue) => defaultValue;
        bool IUdSysConfig.GetBool(string key, int defaultValue) => defaultValue != 0;
        void IUdSysConfig.SetString(string key, string value) { }
        void IUdSysConfig.SetBool(string key, bool value) { }
        void IUdSysConfig.SetInt(string key, int value) { }

        object IUdConnection.Channel => channel;
        IUdDeviceInfo IUdConnection.ProbeInfo => null;
        string IUdConnection.Parameters => null;
        UdConnectionType IUdConnection.Type => UdConnectionType.Client;
        UdConnectionMode IUdConnection.Mode => UdConnectionMode.Stream;
        bool IUdConnection.IsReliable => true;
        int IUdConnection.Speed => 0;
        int IUdConnection.Delay => 0;
        void IUdConnection.Disconnect() { }
    }
}
