extern alias Ixrirel;
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Reflection;
using System.Resources;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Remoting.Proxies;
using System.Text;
using IXRIREL.Utilities;
using UdPluginApi;
using UdPluginApi.Data;
using UdPluginApi.Events;
using UdPluginApi.Framework;
using UdPluginApi.Framework.Context;
using UdPluginApi.Plugin;
using UdPluginApi.Utilities;
using Xunit;
using ZalvaRel.IoC;

namespace IXRIREL.Tests
{
    /// <summary>
    /// The ATS1000A device (001's PanelDevicePlugin, made by the plug-in's activator) as the host runs its commands
    /// (PanelExplorer: AdjustCommandIdentifier, then ExecuteCommand). The host's context gives the device its
    /// services; its value translator is IXRIREL's own made without the type maker (PanelModel.xml, which the
    /// plug-in's registration needs, is in no part: ConfigurationEditorTests). A command's caption and a job's
    /// progress and warning texts are the plug-in's resources, whose file name is hidden (ResourceKeys 1258782949),
    /// and the device's link is not accepted (the accept stops at the hidden firmware pattern, ConnectionTests).
    /// </summary>
    // Writes the family driver file beside the assemblies, as the other IXRIREL link tests: not in parallel.
    [Collection("IXRIREL driver file")]
    public sealed class DeviceTests : IUdContext, IUdContextInfo, IUdContextLog, IUdContextUpdate, IUdContextAuthorization, IUdConnection, IUdDbConnectionFactory, IUdFailureLog, IUdPocketCipher, IDisposable
    {
        private readonly string driver = Path.Combine(Path.GetDirectoryName(new Uri(typeof(Ixrirel::IXRIREL.Panel.Connection.PanelConnection).Assembly.EscapedCodeBase).LocalPath), "IXRIREL", "IXRIREL.Panel.Connection.dll");
        private readonly global::Tests.ConfigurationConfig.ApplicationDatabase database = new global::Tests.ConfigurationConfig.ApplicationDatabase();
        private readonly global::ATS1000APlugin.ATS1000APanelPlugin plugin;
        private readonly IUdDevice device;
        private readonly List<string> stored = new List<string>();
        private readonly List<KeyValuePair<UdLogSeverity, string>> logged = new List<KeyValuePair<UdLogSeverity, string>>();
        private int connections;

        public DeviceTests()
        {
            Directory.CreateDirectory(Path.GetDirectoryName(driver));
            ConnectionTests.WriteFamilyDriver(driver);
            plugin = new global::ATS1000APlugin.ATS1000APanelPlugin(IocBuilder.Create()
                .RegisterInstance<IUdEnvironmentInfo>(database)
                .RegisterInstance<IUdFailureLog>(database)
                .RegisterInstance<IUdDbConnectionFactory>(this)
                .ToServiceProvider());
            device = (IUdDevice)((IServiceProvider)plugin).Resolve<IUdActivator>().CreateInstance(this);
        }

        public void Dispose()
        {
            ((IDisposable)device).Dispose();
            ((IDisposable)plugin).Dispose();
            database.Dispose();
            Directory.Delete(Path.GetDirectoryName(driver), true);
        }

        public object GetService(Type serviceType)
        {
            if (serviceType == typeof(IValueTranslator)) return new ValueTranslator(null);
            return serviceType.IsInstanceOfType(this) ? this : serviceType.IsInstanceOfType(database) ? database : null;
        }

        public int DeviceIdentifier => 5;

        public string GetDeviceDescription(bool full) => "device";

        public void Log(UdLogSeverity severity, int code, string message) => logged.Add(new KeyValuePair<UdLogSeverity, string>(severity, message));

        // The operator lacks ServiceLevelB1 only.
        public bool IsAuthorized(UdPermissionType permissionType) => permissionType != UdPermissionType.ServiceLevelB1;

        public IUdConfigurationParameters ChangeConnectionParameters(IUdConfigurationParameters parameters)
        {
            stored.Add(parameters.ConnectionString);
            return parameters;
        }

        public bool ChangeSystemIdentifier(IUdDeviceInfo info) => true;

        object IUdConnection.Channel => null;
        IUdDeviceInfo IUdConnection.ProbeInfo => null;
        public string Parameters => "1234\nabc\ndef\n77";
        UdConnectionType IUdConnection.Type => default(UdConnectionType);
        UdConnectionMode IUdConnection.Mode => UdConnectionMode.RS232;
        bool IUdConnection.IsReliable => true;
        int IUdConnection.Speed => 0;
        int IUdConnection.Delay => 0;
        void IUdConnection.Disconnect() { }

        public IDbConnection CreateConnection()
        {
            connections++;
            return database.CreateConnection();
        }

        public bool LogOn => false;

        public void Write(string message) { }

        public byte[] EncryptData(string plaintext) => Encoding.ASCII.GetBytes(plaintext);

        public string DecryptData(byte[] encryptedData) => Encoding.ASCII.GetString(encryptedData);

        /// <summary>
        /// The device's command handlers (001's ILogSink), recorded: each call by name and arguments.
        /// </summary>
        private sealed class Handlers : RealProxy
        {
            internal readonly List<string> Calls = new List<string>();

            internal Handlers(Type sink) : base(sink) { }

            public override IMessage Invoke(IMessage message)
            {
                var call = (IMethodCallMessage)message;
                Calls.Add(call.MethodName + "(" + string.Join(", ", call.Args) + ")");
                return new ReturnMessage(null, null, 0, call.LogicalCallContext, call);
            }
        }

        /// <summary>
        /// Write and synchronise for an operator without ServiceLevelB1: the host asks the device for the command's
        /// form (4 and 6 become 65540 and 65542) and runs that one; the device has it, and it runs to its caption.
        /// </summary>
        [Fact]
        public void WriteAndSynchroniseRunInTheirFormWithoutUsers()
        {
            Assert.Contains("#1258782949", Assert.Throws<MissingManifestResourceException>(() => device.ExecuteCommand(device.AdjustCommandIdentifier(4), null)).Message);
            Assert.Contains("#1258782949", Assert.Throws<MissingManifestResourceException>(() => device.ExecuteCommand(device.AdjustCommandIdentifier(6), null)).Message);
        }

        /// <summary>
        /// The panel-code change (command 11, with the connection string AdjustPanelCode passes): the device's
        /// command runs the handler that takes the string, on that string (the device stops at the command's caption
        /// before it, so its command is run here on recorded handlers).
        /// </summary>
        [Fact]
        public void PanelCodeChangeRunsOnTheStringItIsGiven()
        {
            Assert.Equal(new[] { "Append(" + Parameters + ")" }, RunCommand(11, Parameters));
        }

        /// <summary>
        /// The device's command (001's PanelCommands), run on recorded handlers: the handlers it calls.
        /// </summary>
        private static List<string> RunCommand(int identifier, params object[] parameters)
        {
            Assembly plugin = typeof(global::ATS1000APlugin.ATS1000APanelPlugin).Assembly;
            var handlers = new Handlers(plugin.GetType("ILogSink"));
            object command = plugin.GetType("PanelCommands").GetMethod("Load", BindingFlags.Static | BindingFlags.NonPublic, null, new[] { typeof(IUdEnvironmentInfo), typeof(IUdDbConnectionFactory), typeof(IUdFailureLog), typeof(int) }, null).Invoke(null, new object[] { null, null, null, identifier });

            command.GetType().GetMethod("Execute", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(command, new object[] { handlers.GetTransparentProxy(), parameters });
            return handlers.Calls;
        }

        /// <summary>
        /// The host's double-click (GUIClient's PanelExplorer.PanelDblClick) runs the device's command 0: the
        /// device has it, and it runs to its caption; the command is the editor's (ILogSink.Append()).
        /// </summary>
        [Fact]
        public void DoubleClickRunsTheEditor()
        {
            Assert.Contains("#1258782949", Assert.Throws<MissingManifestResourceException>(() => device.ExecuteCommand(0)).Message);
            Assert.Equal(new[] { "Append()" }, RunCommand(0));
        }

        /// <summary>
        /// Arming all areas (and arming them with zones) while no command-and-control session runs: the failure
        /// reaches the host as the control's progress, an error at 100.
        /// </summary>
        [Fact]
        public void ArmingAllWithoutASessionReportsTheFailure()
        {
            var progress = new List<EventUdDeviceControlProgressChangedParameters>();
            ((IUdDeviceEvents)device).OnDeviceControlProgressChanged += (sender, e) => progress.Add(e);

            ((IUdCommandAndControl)device).PerformArmAll();
            ((IUdCommandAndControl)device).PerformArmWithZones();

            Assert.Equal(2, progress.Count);
            Assert.All(progress, e => Assert.Equal((100, UdLogSeverity.Error), (e.Progress, e.Severity)));
        }

        /// <summary>
        /// Command and control started on a connected device (its link given probe data, which its open reads at
        /// hidden names) whose controller can't be built (it reads the panel's row from ud_panel, which this
        /// device's database lacks): the device logs the failure and stays connected. Its log texts are read
        /// past their hidden resource file name (each text answers its name).
        /// </summary>
        [Fact]
        public void CommandAndControlWhoseControllerFailsLeavesTheDeviceConnected()
        {
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.NonPublic;
            object link = device.GetType().GetField("panelConnection", flags).GetValue(device);
            FieldInfo probe = link.GetType().GetField("deviceDiscoveryData", flags);
            probe.SetValue(link, System.Runtime.Serialization.FormatterServices.GetUninitializedObject(probe.FieldType));
            device.GetType().GetField("deviceState", flags).SetValue(device, UdDeviceState.Connected);
            FieldInfo texts = typeof(global::ATS1000APlugin.ATS1000APanelPlugin).Assembly.GetType("ResourceStrings", true).GetField("resourceManager", BindingFlags.Static | BindingFlags.NonPublic);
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
            Assert.Contains(logged, line => line.Key == UdLogSeverity.Error && line.Value.Contains("ud_panel"));
        }

        /// <summary>
        /// The panel-code change's work (ILogSink.Append(string) starts it behind its progress's hidden caption),
        /// with a new account code in the string's fourth line: the account code goes to the panel first — the
        /// account-code change asks the panel's access, which takes the operator's PIN, read from the device's
        /// database — and nothing is stored while the panel hasn't taken it. On the unaccepted link it stops
        /// asking the access, its warning at its hidden text.
        /// </summary>
        [Fact]
        public void PanelCodeChangeSendsTheAccountCodeToThePanelBeforeStoringIt()
        {
            MethodInfo apply = device.GetType().GetMethod("ApplyCustomIdentifier", BindingFlags.Instance | BindingFlags.NonPublic);
            connections = 0;

            var stop = Assert.Throws<TargetInvocationException>(() => apply.Invoke(device, new object[] { "1234\nabc\ndef\n99" }));

            Assert.Contains("#1258782949", stop.InnerException.Message);
            Assert.Equal(1, connections);
            Assert.Empty(stored);
        }

        /// <summary>
        /// The master-key change, with keys the key editor takes (it runs only after the editor, on a connected
        /// panel: the change is started here where ILogSink.Reset hands it the keys): the panel is asked first —
        /// its access request takes the operator's PIN, which the device reads from its database — and the keys are
        /// not stored while the panel hasn't taken them. The failure's warning stops at its hidden text.
        /// </summary>
        [Fact]
        public void MasterKeyChangeAsksThePanelBeforeStoringTheKeys()
        {
            MethodInfo apply = device.GetType().GetMethod("ApplyMasterKeys", BindingFlags.Instance | BindingFlags.NonPublic);
            connections = 0;

            var stop = Assert.Throws<TargetInvocationException>(() => apply.Invoke(device, new object[] { new[] { string.Empty, string.Empty, string.Empty } }));

            Assert.Contains("#1258782949", stop.InnerException.Message);
            Assert.Equal(1, connections);
            Assert.Empty(stored);
        }
    }
}
