using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Resources;
using Ace;
using Ace.Communication;
using AcePanel;
using UdPluginApi.Data;
using UdPluginApi.Framework;
using UdPluginApi.Plugin;
using UdPluginApi.Framework.Context;
using UdPluginApi.Utilities;
using Xunit;
using ZENBEZA.Panel.Connection;
using ZENBEZA.Utilities;

namespace Tests.Zenbeza
{
    /// <summary>
    /// The ZENBEZA panel link (038's ProbePanel, through 040's DeviceProbe) against the panel stand-in on
    /// 127.0.0.1. Its messages come from the family's driver file (ZENBEZA\ZENBEZA.Panel.Connection.dll beside
    /// the assembly, a name patterned on EvteTix's), written here in 065's format. The provider gives the probe and the
    /// connection (038's PanelConnection, as the device's context) 038's message factories itself.
    /// </summary>
    [Collection("ZENBEZA panel link")]
    public sealed class ConnectionTests : IUdContext, IUdContextInfo, IPanelConnectionEvents, IUdConnection, IUdFailureLog, IDisposable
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
        /// (StringResolver 1061048638), which the driver has no message for, so nothing is sent.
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

        /// <summary>
        /// Accepting the panel on the bound channel takes the connection's gate and stops where it
        /// makes the probe request, at the same hidden message name: nothing is sent, nothing accepted.
        /// </summary>
        [Fact]
        public void AcceptStopsAtTheHiddenProbeMessageName()
        {
            var connection = new PanelConnection(this, this);
            connection.BindConnection(channel);
            DeviceDiscoveryData accepted = null;

            Exception error = Record.Exception(() => connection.EndAcceptConnection(
                connection.BeginAcceptConnection(5000, 0, PanelConnection.ConnectionFlags.None, data => accepted = data, null, null)));

            Assert.IsType<MissingManifestResourceException>(error);
            Assert.Null(accepted);
            Assert.Empty(panel.Requests);
        }

        /// <summary>
        /// A job connects first (here the account-code change): the login request's message name is
        /// hidden (StringResolver 1061125428), so it stops there, and the job is detached again, so a
        /// second job gets as far.
        /// </summary>
        [Fact]
        public void ConnectingForAJobStopsAtTheHiddenLoginMessageName()
        {
            var connection = new PanelConnection(this, this);
            connection.BindConnection(channel);

            Assert.Throws<MissingManifestResourceException>(() => connection.ChangeAccountCode(null, null, "1234"));
            Assert.Throws<MissingManifestResourceException>(() => connection.ChangeAccountCode(null, null, "1234"));
            Assert.Empty(panel.Requests);
        }

        /// <summary>
        /// Disconnecting takes the gate and stops at the logoff's hidden message name
        /// (StringResolver 1061124969), closing the link on the way out; a forced drop sends nothing.
        /// </summary>
        [Fact]
        public void DisconnectStopsAtTheHiddenLogoffMessageName()
        {
            var connection = new PanelConnection(this, this);
            connection.BindConnection(channel);

            Assert.Throws<MissingManifestResourceException>(() => connection.Disconnect());
            connection.DropConnection();
            Assert.Empty(panel.Requests);
        }

        /// <summary>
        /// The plug-in's device runs its commands on 038's session over the connection's channel: reading the
        /// panel's information accepts the panel and stops at the hidden probe message name, associating
        /// (the account-code change) connects and stops at the hidden login message name; nothing is sent.
        /// </summary>
        [Fact]
        public void DeviceCommandsReachThePanelSessionAndStopAtItsHiddenNames()
        {
            Assembly plugin = Assembly.Load("ZENBEZA.Plugin");
            registry = Activator.CreateInstance(plugin.GetType("CommandRegistry", true), BindingFlags.Instance | BindingFlags.NonPublic, null, new object[] { this, null }, null);
            var activator = (IUdActivator)Activator.CreateInstance(plugin.GetType("PluginActivator", true), BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public, null, new object[] { this }, null);
            IUdDeviceEvents device = activator.CreateInstance(this);

            Assert.Throws<MissingManifestResourceException>(() => device.ExecuteCommand(8));
            Assert.Throws<MissingManifestResourceException>(() => device.ExecuteCommand(5009));
            Assert.Empty(panel.Requests);
        }

        private object registry;

        object IServiceProvider.GetService(Type serviceType) =>
            serviceType.IsInstanceOfType(factories) ? factories : serviceType.IsInstanceOfType(this) ? this : registry != null && serviceType == registry.GetType() ? registry : null;

        object IUdConnection.Channel => channel;
        IUdDeviceInfo IUdConnection.ProbeInfo => null;
        string IUdConnection.Parameters => string.Empty;
        UdConnectionType IUdConnection.Type => UdConnectionType.None;
        UdConnectionMode IUdConnection.Mode => UdConnectionMode.Online;
        bool IUdConnection.IsReliable => true;
        int IUdConnection.Speed => 0;
        int IUdConnection.Delay => 0;
        void IUdConnection.Disconnect() { }
        int IUdContextInfo.DeviceIdentifier => 1;
        string IUdContextInfo.GetDeviceDescription(bool full) => "ZENBEZA";
        void IPanelConnectionEvents.CommunicationTimeout(string message) { }
        byte[] IPanelConnectionEvents.GetMasterEncryptionKey(EncryptionMode mode) => null;
        KeyValuePair<string, string> IPanelConnectionEvents.GetLoginCredentials(Action<Exception> warn) => new KeyValuePair<string, string>("installer", "1234");
        void IPanelConnectionEvents.VerifyConfiguration(IDeviceDiscoveryData onlineInfo, Action<Exception> warn, bool upload, bool download) { }
        int IPanelConnectionEvents.ReadConfigurationSetting(string name, int defaultValue) => defaultValue;
        void IPanelConnectionEvents.ChangeSystemIdentifier(DeviceDiscoveryData deviceInfo) { }
        bool IPanelConnectionEvents.CommonUsers() => false;
        string IPanelConnectionEvents.ReadConfigurationSetting(string name) => null;
        void IPanelConnectionEvents.AppLogInfo(string message) { }
        bool IUdFailureLog.LogOn => false;
        void IUdFailureLog.Write(string message) { }
    }
}
