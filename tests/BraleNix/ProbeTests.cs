using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using Ace;
using Ace.Communication;
using AcePanel;
using UdPluginApi.Data;
using UdPluginApi.Framework;
using UdPluginApi.Plugin;
using UdPluginApi.Utilities;
using Xunit;
using ZalvaRel.IoC;

namespace BraleNix.Tests
{
    /// <summary>
    /// The plug-in's probe (IUdAsyncProbe, as its plug-in class registers it) against the panel
    /// stand-in on 127.0.0.1, with the link's driver file (Ace.Ats.drv beside the assemblies, of
    /// BraleNix's protocol) holding the probe's messages and properties by the names 006 uses
    /// (ConnectionTests.WriteLinkDriver).
    /// </summary>
    [Collection("BraleNix panel link")]
    public sealed class ProbeTests : IUdConnection, IUdFailureLog, IUdEnvironmentInfo, IDisposable
    {
        private readonly string driver = Path.Combine(Path.GetDirectoryName(typeof(Ace.Messages.MessageDriverLoader).Assembly.Location), MessageFactories.DriverFileName);
        private readonly PanelStandIn panel = new PanelStandIn(0);
        private ICommunicationChannel channel;

        public ProbeTests()
        {
            ConnectionTests.WriteLinkDriver(driver);
        }

        public void Dispose()
        {
            (channel as IDisposable)?.Dispose();
            panel.Dispose();
            File.Delete(driver);
        }

        private static byte[] Text(string text, int size)
        {
            var field = new byte[size];
            field[0] = (byte)text.Length;
            Encoding.ASCII.GetBytes(text).CopyTo(field, 1);
            return field;
        }

        private IUdAsyncProbe Probe()
        {
            IServiceProvider plugin = new BraleNixAPlugin.BraleNixAPanelPlugin(IocBuilder.Create().RegisterInstance<IUdFailureLog>(this).RegisterInstance<IUdEnvironmentInfo>(this).ToServiceProvider());
            return (IUdAsyncProbe)plugin.GetService(typeof(IUdAsyncProbe));
        }

        /// <summary>
        /// The probe reads the panel's identity (model, version, serial number, MAC address) and its
        /// status text: the device found, named as the host looks it up.
        /// </summary>
        [Fact]
        public async Task ProbeReadsThePanelsIdentity()
        {
            byte[] response = new byte[] { 0x51, 50, 1 }
                .Concat(Text("ATS4500", 9)).Concat(Text("MR_1.5", 9)).Concat(Text("12345678", 9)).Concat(Text("Hall", 5))
                .Concat(new byte[] { 0, 7, 2 }).Concat(new byte[] { 6, 0, 1, 2, 0xA1, 0xA2, 0xA3 }).Concat(new byte[7]).ToArray();
            panel.Answer(0x50, response);
            panel.Answer(0x52, new byte[] { 0x53, 6 }.Concat(Text("yes", 6)).ToArray());
            channel = new TcpCommunicationChannel("127.0.0.1", panel.Port);

            IUdAsyncProbe probe = Probe();
            object first = await probe.InitializeDetection(this, null);
            IUdDeviceInfo device = await probe.FinalizeDetection(this, null, first);

            Assert.Equal("ATS4500#12345678@00:01:02:A1:A2:A3", device.SystemIdentifier);
            Assert.Equal("MR_1.5.*", device.Version);
            Assert.Equal("yes", ((IUdCustomDeviceInfo)device).CustomIdentifier);
            Assert.Equal(new byte[] { 0x50, 0x52 }, panel.Requests.Select(request => request[0]));
        }

        /// <summary>
        /// A panel that answers the probe with another message is refused.
        /// </summary>
        [Fact]
        public async Task ProbeRefusesAnAnswerOfAnotherKind()
        {
            panel.Answer(0x50, new byte[] { 0x53, 6 }.Concat(Text("yes", 6)).ToArray());
            channel = new TcpCommunicationChannel("127.0.0.1", panel.Port);

            IUdAsyncProbe probe = Probe();
            object first = await probe.InitializeDetection(this, null);
            await Assert.ThrowsAsync<ArgumentException>(() => probe.FinalizeDetection(this, null, first));
        }

        bool IUdEnvironmentInfo.IsStandalone => true;
        bool IUdEnvironmentInfo.IsMultiuser => false;
        string IUdEnvironmentInfo.SettingsLocation => Path.GetTempPath();
        DateTime IUdEnvironmentInfo.GetCurrentTime() => DateTime.Now;
        bool IUdEnvironmentInfo.IsClient => true;
        bool IUdEnvironmentInfo.IsScheduler => false;
        bool IUdEnvironmentInfo.IsService => false;

        bool IUdFailureLog.LogOn => false;
        void IUdFailureLog.Write(string message) { }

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
