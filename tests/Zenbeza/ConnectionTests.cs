using System;
using System.IO;
using System.Reflection;
using Ace;
using Ace.Communication;
using AcePanel;
using UdPluginApi.Data;
using UdPluginApi.Framework;
using UdPluginApi.Plugin;
using UdPluginApi.Utilities;
using Xunit;

namespace Tests.Zenbeza
{
    /// <summary>
    /// The ZENBEZA panel link (038's ProbePanel, through 040's DeviceProbe) against the panel stand-in on
    /// 127.0.0.1. Its messages come from the family's driver file (ZENBEZA\ZENBEZA.Panel.Connection.dll beside
    /// the assembly, a name patterned on EvteTix's), written here in 065's format. The plug-in's container
    /// (RegisterPanelConnection) is not built, so the provider gives the probe 038's message factories itself.
    /// </summary>
    public sealed class ConnectionTests : IServiceProvider, IUdConnection, IUdFailureLog, IDisposable
    {
        private static readonly Assembly Connection = Assembly.Load("ZENBEZA.Panel.Connection");
        private readonly PanelStandIn panel = new PanelStandIn(0);
        private readonly string familyDriver = Path.Combine(Path.GetDirectoryName(new Uri(Connection.EscapedCodeBase).LocalPath), "ZENBEZA", "ZENBEZA.Panel.Connection.dll");
        private readonly ICommunicationChannel channel;
        private readonly object factories = Activator.CreateInstance(Connection.GetType("ZENBEZA.Panel.Connection.MessageFactoryProvider", true), true);

        public ConnectionTests()
        {
            Directory.CreateDirectory(Path.GetDirectoryName(familyDriver));
            new DriverImage(global::Ace.Ats.BraleNixPanel.ProtocolType)
                .Add("ProbeResponse", 0x41, 2)
                .Save(familyDriver);
            panel.Answer(0x40, new byte[] { 0x41, 0 });
            channel = new TcpCommunicationChannel("127.0.0.1", panel.Port);
        }

        public void Dispose()
        {
            (channel as IDisposable)?.Dispose();
            panel.Dispose();
            Directory.Delete(Path.GetDirectoryName(familyDriver), true);
        }

        /// <summary>
        /// Detecting the panel runs the probe's first stage on the connection's channel and stops
        /// where it makes the probe request: its message name is a hidden string
        /// (StringResolver 1061048638), which the driver has no message for, so nothing is sent. The
        /// connection (038's PanelConnection) is not built: its session framework exists nowhere.
        /// </summary>
        [Fact]
        public void ProbeStopsAtTheHiddenProbeMessageName()
        {
            var probe = (IUdProbe)Activator.CreateInstance(Assembly.Load("ZENBEZA.Plugin").GetType("DeviceProbe", true),
                BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public, null, new object[] { this }, null);

            Exception error = Record.Exception(() => probe.Detect(this, null));

            // 065's factory refuses the unknown name with its own error text, a resource that is hidden too.
            Assert.IsType<System.Resources.MissingManifestResourceException>(error);
            Assert.Empty(panel.Requests);
        }

        object IServiceProvider.GetService(Type serviceType) =>
            serviceType.IsInstanceOfType(factories) ? factories : serviceType.IsInstanceOfType(this) ? this : null;

        object IUdConnection.Channel => channel;
        IUdDeviceInfo IUdConnection.ProbeInfo => null;
        string IUdConnection.Parameters => string.Empty;
        UdConnectionType IUdConnection.Type => UdConnectionType.None;
        UdConnectionMode IUdConnection.Mode => UdConnectionMode.Online;
        bool IUdConnection.IsReliable => true;
        int IUdConnection.Speed => 0;
        int IUdConnection.Delay => 0;
        void IUdConnection.Disconnect() { }
        bool IUdFailureLog.LogOn => false;
        void IUdFailureLog.Write(string message) { }
    }
}
