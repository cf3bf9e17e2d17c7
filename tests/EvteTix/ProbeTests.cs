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
using UdPluginApi.Framework.Context;
using UdPluginApi.Plugin;
using UdPluginApi.Utilities;
using Xunit;

namespace Tests.EvteTix
{
    /// <summary>
    /// The plug-in's probe (IUdAsyncProbe, as its plug-in class registers it) against the panel
    /// stand-in on 127.0.0.1. The probe's messages come from the link's own driver file
    /// (Ace.Ats.drv, next to Ace.Messages), written in 065's format for the BraleNix panel protocol
    /// with the messages and properties the probe names (ConnectionTests.WriteLinkDriver).
    /// </summary>
    [Collection("EvteTix panel link")]
    public sealed class ProbeTests : IUdConnection, IUdFailureLog, IUdContext, IUdContextInfo, IDisposable
    {
        private readonly PanelStandIn panel = new PanelStandIn(0);
        private readonly string driverFile = Path.Combine(Path.GetDirectoryName(typeof(global::Ace.Messages.MessageDriverLoader).Assembly.Location), MessageFactories.DriverFileName);
        private ICommunicationChannel channel;

        public ProbeTests()
        {
            ConnectionTests.WriteLinkDriver(driverFile);
        }

        public void Dispose()
        {
            (channel as IDisposable)?.Dispose();
            panel.Dispose();
            File.Delete(driverFile);
        }

        /// <summary>
        /// The probe asks the panel for its identity and status text: the device found carries the
        /// panel's model, serial and MAC address.
        /// </summary>
        [Fact]
        public async Task ProbeReadsThePanelsIdentity()
        {
            ConnectionTests.AnswerProbe(panel);
            channel = new TcpCommunicationChannel("127.0.0.1", panel.Port);

            IUdAsyncProbe probe;
            using (var database = new Tests.ConfigurationConfig.ApplicationDatabase())
            using (var plugin = new global::BraleNixAVDSPlugin.BraleNixAVDSPanelPlugin(PluginTests.Host(database, database)))
                probe = (IUdAsyncProbe)((IServiceProvider)plugin).GetService(typeof(IUdAsyncProbe));
            object state = await probe.InitializeDetection(this, null);
            IUdDeviceInfo device = await probe.FinalizeDetection(this, null, state);

            Assert.Equal("ATS1500", device.Model);
            Assert.StartsWith("ATS1500#", device.SystemIdentifier);
            Assert.EndsWith("@00:0A:0B:0C:0D:0E", device.SystemIdentifier);
            Assert.Equal(new byte[] { 0x40, 0x42 }, panel.Requests.Select(request => request[0]));
        }

        /// <summary>
        /// Creating a device on a connected panel (IUdManager.CreateDevice) probes it, then looks
        /// for the device template of its model and firmware in the family's definition file
        /// (Versions.xml), which is not in the tree.
        /// </summary>
        [Fact]
        public void CreateDeviceProbesThePanelThenStopsAtTheDefinitionFile()
        {
            ConnectionTests.AnswerProbe(panel);
            channel = new TcpCommunicationChannel("127.0.0.1", panel.Port);
            var manager = (IUdManager)Activator.CreateInstance(typeof(global::BraleNixAVDSPlugin.BraleNixAVDSPanelPlugin).Assembly.GetType("PanelPluginManager"),
                System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic, null, new object[] { null, null, null }, null);

            Exception stop = Record.Exception(() => manager.CreateDevice(this));

            Assert.IsType<NotSupportedException>(stop);
            Assert.Contains("Versions.xml", stop.InnerException.ToString());
            Assert.Equal(new byte[] { 0x40, 0x42 }, panel.Requests.Select(request => request[0]));
        }

        int IUdContextInfo.DeviceIdentifier => 7;
        string IUdContextInfo.GetDeviceDescription(bool full) => "panel 7";
        object IServiceProvider.GetService(Type serviceType) => serviceType.IsInstanceOfType(this) ? this : null;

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
