using System;
using System.IO;
using System.Linq;
using System.Reflection;
using Ace;
using Ace.Communication;
using AcePanel;
using global::EvteTix.Panel.Connection;
using global::EvteTix.Utilities;
using UdPluginApi.Utilities;

namespace Tests.EvteTix
{
    /// <summary>
    /// An EvteTix connection accepted from stubs/AcePanel, with the family driver
    /// (ConnectionTests.FamilyDriver) and the messages a test adds: the probe is answered, and access
    /// (Ats:ChangeAccess, protocol, network information with user "Alice") is granted.
    /// </summary>
    internal sealed class PanelLink : IPanelConnectionEvents, IUdFailureLog, IDisposable
    {
        internal readonly PanelStandIn Panel = new PanelStandIn(0);
        internal readonly PanelConnection Connection;
        internal readonly string FamilyDriverFile = Path.Combine(Path.GetDirectoryName(new Uri(typeof(PanelConnection).Assembly.EscapedCodeBase).LocalPath), "EvteTix", "EvteTix.Panel.Connection.dll");
        private readonly string linkDriver = Path.Combine(Path.GetDirectoryName(typeof(global::Ace.Messages.MessageDriverLoader).Assembly.Location), MessageFactories.DriverFileName);
        private readonly TcpCommunicationChannel channel;

        internal PanelLink(Func<DriverImage, DriverImage> messages)
        {
            ConnectionTests.WriteLinkDriver(linkDriver);
            Directory.CreateDirectory(Path.GetDirectoryName(FamilyDriverFile));
            messages(ConnectionTests.FamilyDriver()
                .Add("Ats:NetworkInfoUser", 0x5A, 20).With("GrantedUpload", DriverValue.Unsigned, 2, 1).With("GrantedDownload", DriverValue.Unsigned, 3, 1)
                    .With("GrantedLogRead", DriverValue.Unsigned, 4, 1).With("GrantedControl", DriverValue.Unsigned, 5, 1)
                    .With("GrantedDiagnostics", DriverValue.Unsigned, 6, 1).With("GrantedMonitor", DriverValue.Unsigned, 7, 1)
                    .With("Protocol", DriverValue.Unsigned, 8, 1).With("ReconnectCount", DriverValue.Unsigned, 9, 1).With("UserName", DriverValue.Bytes, 10, 10))
                .Save(FamilyDriverFile);
            ForgetLoadedDrivers();

            ConnectionTests.AnswerProbe(Panel);
            Panel.Answer(0x51, new byte[] { 0x51, 0 });
            Panel.Answer(0x44, new byte[] { 0x45, 2, 3, 0xF1 });
            Panel.Answer(0x52, new byte[] { 0x5A, 18, 1, 1, 1, 1, 1, 1, 7, 2, 5, (byte)'A', (byte)'l', (byte)'i', (byte)'c', (byte)'e', 0, 0, 0, 0 });
            channel = new TcpCommunicationChannel("127.0.0.1", Panel.Port);
            Connection = new PanelConnection(this, null, null, 1, this);
            Connection.BindConnection(channel);
            Connection.EndAcceptConnection(Connection.BeginAcceptConnection(5000, 0, PanelConnection.ConnectionFlags.Default, data => { }, null, null));
        }

        public void Dispose()
        {
            Connection.Dispose();
            channel.Dispose();
            Panel.Dispose();
            File.Delete(linkDriver);
            Directory.Delete(Path.GetDirectoryName(FamilyDriverFile), true);
            ForgetLoadedDrivers();
        }

        /// <summary>
        /// The connection and 065's loader keep their drivers while they are alive (weak references
        /// in MessageFactoryProvider and MessageDriverLoader): a test that writes other messages
        /// makes them load the file again.
        /// </summary>
        internal static void ForgetLoadedDrivers()
        {
            var loaded = (System.Collections.IDictionary)typeof(global::Ace.Messages.MessageDriverLoader).GetField("cachedDrivers", BindingFlags.Static | BindingFlags.NonPublic).GetValue(null);
            lock (loaded)
                loaded.Clear();
            Type provider = typeof(PanelConnection).Assembly.GetType("MessageFactoryProvider");
            foreach (FieldInfo field in provider.GetFields(BindingFlags.Static | BindingFlags.NonPublic).Where(f => f.FieldType == typeof(WeakReference)))
                ((WeakReference)field.GetValue(null)).Target = null;
        }

        void IPanelConnectionEvents.VerifyConfiguration(IDeviceDiscoveryData onlineInfo, Action<Exception> warn, bool upload, bool download) { }
        void IPanelConnectionEvents.CommunicationTimeout(string message) { }
        string IPanelConnectionEvents.ReadConfigurationSetting(string name) => null;
        int IPanelConnectionEvents.ReadConfigurationSetting(string name, int defaultValue) => defaultValue;
        byte[] IPanelConnectionEvents.GetMasterEncryptionKey(EncryptionMode mode) => null;
        string IPanelConnectionEvents.GetPin(Action<Exception> warn) => "1234";
        bool IPanelConnectionEvents.CommonUsers() => false;
        void IPanelConnectionEvents.ChangeSystemIdentifier(DeviceDiscoveryData deviceInfo) { }
        bool IUdFailureLog.LogOn => false;
        void IUdFailureLog.Write(string message) { }
    }
}
