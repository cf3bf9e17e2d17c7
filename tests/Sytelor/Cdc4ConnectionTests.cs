using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using System.Threading.Tasks;
using Ace;
using Ace.Ats;
using Ace.Communication;
using Ace.Messages;
using AcePanel;
using SYTELOR.Panel.Connection;
using SYTELOR.Utilities;
using SYTELOR.Utilities.common;
using UdPluginApi.Data;
using UdPluginApi.Framework;
using UdPluginApi.Plugin;
using UdPluginApi.Utilities;
using Xunit;

namespace Tests.Sytelor
{
    /// <summary>
    /// The jobs of the CDC4 panel connection (020 CDC4Connection, as 023's device calls them) against the panel
    /// stand-in on 127.0.0.1. The connection's constructor loads its live-event index by a hidden name
    /// (Cdc4DeviceTests.ConnectStopsAtTheHiddenEventDefinitionName), and its open probes the panel by hidden
    /// message names: the tests begin behind both, with the connection's fields set as its open leaves them (the
    /// panel opened on the link, the direct link's settings), and a driver written for the messages the jobs name.
    /// </summary>
    public sealed class Cdc4ConnectionTests : IPanelConnectionEvents, IUdConnection, IUdProgressIndicator, IDisposable
    {
        private readonly PanelStandIn panel = new PanelStandIn(0);
        private readonly Cdc4PluginTests database = new Cdc4PluginTests();
        private readonly TcpCommunicationChannel channel;
        private readonly CDC4Connection connection;
        private readonly List<string> progress = new List<string>();

        public Cdc4ConnectionTests()
        {
            channel = new TcpCommunicationChannel("127.0.0.1", panel.Port);
            connection = (CDC4Connection)FormatterServices.GetUninitializedObject(typeof(CDC4Connection));
            Set("failureLog", new SytelorTests.NoLog());
            Set("msgFactory", CreateFactory());
            Set("events", this);
            Set("panelID", 7);
            Set("configNodeComms", new Dictionary<string, object>());
            Set("liveEventListener", FormatterServices.GetUninitializedObject(typeof(CDC4Connection).GetNestedType("EventListener", BindingFlags.NonPublic)));
            Set("cdcPanel", new AtsCDCPanel(channel));
            Set("probeSettings", Activator.CreateInstance(typeof(CDC4Connection).GetNestedType("ProbeSettings", BindingFlags.NonPublic), BindingFlags.NonPublic | BindingFlags.Instance, null, new object[] { connection }, null));
        }

        public void Dispose()
        {
            channel.Dispose();
            panel.Dispose();
            database.Dispose();
        }

        private void Set(string field, object value)
        {
            typeof(CDC4Connection).GetField(field, BindingFlags.NonPublic | BindingFlags.Instance).SetValue(connection, value);
        }

        /// <summary>
        /// A driver of protocol 1096045367 holding the messages the jobs name (the plug-in's own driver file name is
        /// hidden).
        /// </summary>
        private static IMessageFactory CreateFactory()
        {
            byte[] driver = new DriverImage(1096045367)
                .Add("Communication_Completed", 0x40, 3).With("Result", DriverValue.Unsigned, 2, 1)
                .Add("SetTimeAndDate", 0x41, 9).With("_Year", DriverValue.Unsigned, 2, 2).With("_Month", DriverValue.Unsigned, 4, 1)
                    .With("_Day", DriverValue.Unsigned, 5, 1).With("_Hour", DriverValue.Unsigned, 6, 1).With("_Minute", DriverValue.Unsigned, 7, 1)
                    .With("_Second", DriverValue.Unsigned, 8, 1)
                .Add("DoorLock", 0x42, 3).With("DoorId", DriverValue.Unsigned, 2, 1)
                .Add("FirmwareUpgradeStart", 0x43, 9).With("Pcb", DriverValue.Bytes, 2, 5).With("Size", DriverValue.Unsigned, 7, 2)
                .Add("FirmwareUpgradeBlock", 0x44, 133).With("Offset", DriverValue.Unsigned, 2, 2).With("Data", DriverValue.Bytes, 4, 129)
                .Add("FirmwareUpgradeEnd", 0x45, 2)
                .Add("ChangePanelId", 0x46, 5).With("PanelId", DriverValue.Digits, 2, 3)
                .Add("ChangePathKey", 0x47, 20).With("PathIndex", DriverValue.Unsigned, 2, 1).With("EncryptionType", DriverValue.Unsigned, 3, 1)
                    .With("EncryptionKey", DriverValue.Bytes, 4, 16)
                .Add("table_load", 0x48, 4).With("spare_alignment_1", DriverValue.Unsigned, 2, 1).With("spare_alignment_2", DriverValue.Unsigned, 3, 1)
                .Add("table_load_success", 0x49, 7).With("CRLSs", DriverValue.Unsigned, 2, 1).With("Commands Loaded", DriverValue.Unsigned, 3, 1)
                    .With("Conditions Loaded", DriverValue.Unsigned, 4, 1).With("Strategies Loaded", DriverValue.Unsigned, 5, 1).With("response_code", DriverValue.Unsigned, 6, 1)
                .Add("status_response", 0x4A, 3).With("status_code", DriverValue.Unsigned, 2, 1)
                .Add("disable acceptSecurityChange:all", 0x4B, 2)
                .Add("setdiagnoseallowedforservice", 0x4C, 2)
                .ToArray();
            return MessageDriverLoader.LoadDriver(new MemoryStream(driver)).CreateFactory();
        }

        private byte[] Request(byte code) => panel.Requests.First(request => request[0] == code);

        /// <summary>
        /// Upload (Flush) and download build the configuration table loader, which looks the panel's model and
        /// firmware up in the family's firmware list, empty here (PanelModelData.xml: the lists are not in the
        /// sources): both stop there, before anything is sent. Behind it the loader's reader selects its tables by
        /// a hidden XPath (StringTable -1149617382).
        /// </summary>
        [Fact]
        public async Task UploadAndDownloadStopAtTheEmptyFirmwareListThenTheLoadersHiddenXPath()
        {
            Set("info", new DeviceDiscoveryData(4, new PanelVersion("10.4.75296"), "12345678", '2', "CDC4"));

            await Assert.ThrowsAsync<KeyNotFoundException>(() => connection.UploadFull(null, this));
            await Assert.ThrowsAsync<KeyNotFoundException>(() => connection.DownloadFull(null, this));
            Assert.Empty(panel.Requests);

            Assert.Throws<System.Xml.XPath.XPathException>(() => new CacheEntryReader(null, null, null).GetEntries().ToList());
        }

        /// <summary>
        /// The log upload decodes the panel's events with the family's event index, whose definition file has a hidden
        /// name: it stops there, before asking the panel for an event.
        /// </summary>
        [Fact]
        public async Task LogUploadStopsAtTheHiddenEventIndexName()
        {
            using (var db = database.CreateConnection())
            {
                FileNotFoundException error = await Assert.ThrowsAsync<FileNotFoundException>(() => connection.UploadLog(db, this));

                Assert.Equal("#-1149629777", error.FileName);
            }
            Assert.Empty(panel.Requests);
        }

        /// <summary>
        /// The firmware upgrade sends the start (board and size), the image in 128-byte blocks at their offsets, each
        /// answered before the next, and the end, reporting its progress up to 100.
        /// </summary>
        [Fact]
        public async Task FirmwareUpgradeSendsTheImageInBlocks()
        {
            byte[] image = Enumerable.Range(0, 300).Select(i => (byte)i).ToArray();
            foreach (byte code in new byte[] { 0x43, 0x44, 0x45 })
                panel.Answer(code, new byte[] { 0x40, 1, 1 });

            await connection.UpgradeFW(this, image, "A");

            Assert.Equal(new byte[] { 0x43, 0x44, 0x44, 0x44, 0x45 }, panel.Requests.Select(request => request[0]));
            Assert.Equal(new byte[] { 0x43, 7, 1, (byte)'A', 0, 0, 0, 0x01, 0x2C }, Request(0x43));
            byte[] last = panel.Requests[3];
            Assert.Equal(new byte[] { 1, 0, 44 }, last.Skip(2).Take(3));
            Assert.Equal(image.Skip(256), last.Skip(5).Take(44));
            Assert.Equal("100", progress.Last());
        }

        /// <summary>
        /// The panel id change (the command executor) sends the new id; only once the panel has answered does it
        /// call back, which commits the id on the host's side.
        /// </summary>
        [Fact]
        public async Task PanelIdChangeCallsBackOnceThePanelAnswered()
        {
            int committed = 0;
            panel.Answer(0x46, new byte[] { 0x40, 1, 1 });

            await connection.ChangePanelId(this, "123456", () => committed++);

            Assert.Equal(1, committed);
            Assert.Equal(new byte[] { 0x46, 3, 0x21, 0x43, 0x65 }, Request(0x46));
        }

        /// <summary>
        /// The path key change sends the path, the encryption type and the key.
        /// </summary>
        [Fact]
        public async Task PathKeyChangeSendsPathTypeAndKey()
        {
            panel.Answer(0x47, new byte[] { 0x40, 1, 1 });

            await connection.ChangeEncryptionPathKey(this, 2, 1, "KEY");

            Assert.Equal(new byte[] { 0x47, 18, 2, 1, 3, (byte)'K', (byte)'E', (byte)'Y' }, Request(0x47).Take(8));
        }

        /// <summary>
        /// A device command runs through the route table: the panel's time (command 1 of the panel) carries the
        /// time the view sends; a door command goes to each selected door; a result other than done is reported as a
        /// warning (its text, from the family's culture resources that aren't in the tree, shown by its name), and a
        /// command the table lacks is reported.
        /// </summary>
        [Fact]
        public void DeviceCommandsRunThroughTheRouteTable()
        {
            var warnings = new List<Exception>();
            IPanelConnection commands = connection;
            panel.Answer(0x41, new byte[] { 0x40, 1, 1 });
            panel.Answer(0x42, new byte[] { 0x40, 1, 1 }, new byte[] { 0x40, 1, 5 });

            commands.PerformOperation(CDC4Devices.Panel, 1, null, null, warnings.Add,
                new object[] { (int)CDC4Devices.Panel, 1, 0, new DateTime(2024, 5, 6, 7, 8, 9) });
            commands.PerformOperation(CDC4Devices.DevDoor, 1, new[] { 3, 5 }, null, warnings.Add, new object[0]);
            commands.PerformOperation(CDC4Devices.DevDoor, 99, new[] { 3 }, null, warnings.Add, new object[0]);

            Assert.Equal(new byte[] { 0x41, 7, 0x07, 0xE8, 5, 6, 7, 8, 9 }, Request(0x41));
            Assert.Equal(new[] { 3, 5 }, panel.Requests.Where(request => request[0] == 0x42).Select(request => (int)request[2]));
            Assert.Equal(2, warnings.Count);
            Assert.Equal("ConnectionErrorFormat", warnings[0].Message);
            Assert.IsType<NotSupportedException>(warnings[1]);
        }

        /// <summary>
        /// A device's status flags are read through the panel command of its kind: the infrastructure's table loads
        /// send the device mask and map the reply's values to flags. A status reply's code is reported once per
        /// sequence until the kind's errors are reset.
        /// </summary>
        [Fact]
        public void StatusFlagsAreReadThroughTheKindsCommand()
        {
            var info = new List<string>();
            IFlagsUpdater flags = ((IPanelConnection)connection).CreateFlagsUpdater();
            panel.Answer(0x48, new byte[] { 0x49, 5, 1, 0, 1, 1, 9 }, new byte[] { 0x4A, 1, 3 });

            IDictionary<string, bool> loads = flags.GetStatusFlags(CDC4Devices.SYTELOR_Infrastructure, 16, 0, (code, text) => info.Add(text), null);
            Assert.Equal(new byte[] { 0x48, 2, 16, 16 }, Request(0x48));
            Assert.True(loads["CRLSList"]);
            Assert.False(loads["CommandLoadMsg"]);
            Assert.True(loads["StrategyLoadMsg"]);

            flags.GetStatusFlags(CDC4Devices.SYTELOR_Infrastructure, 16, 0, (code, text) => info.Add(text), null);
            flags.GetStatusFlags(CDC4Devices.SYTELOR_Infrastructure, 16, 0, (code, text) => info.Add(text), null);
            flags.ResetErrors(CDC4Devices.SYTELOR_Infrastructure);
            Assert.Empty(flags.GetStatusFlags(CDC4Devices.SYTELOR_Infrastructure, 16, 0, (code, text) => info.Add(text), null));
            Assert.Equal(2, info.Count);
        }

        /// <summary>
        /// A table's display step (a loader step, behind the loader's hidden XPath) sends its two panel commands,
        /// each answered before the next.
        /// </summary>
        [Fact]
        public async Task DisplayStepSendsBothPanelCommands()
        {
            const BindingFlags field = BindingFlags.NonPublic | BindingFlags.Instance;
            panel.Answer(0x4B, new byte[] { 0x40, 1, 1 });
            panel.Answer(0x4C, new byte[] { 0x40, 1, 1 });
            var builder = (CommandBuilder)FormatterServices.GetUninitializedObject(typeof(CommandBuilder));
            var sequence = (RecordSequence)FormatterServices.GetUninitializedObject(typeof(RecordSequence));
            typeof(CommandBuilder).GetField("deviceConnection", field).SetValue(builder, connection);
            typeof(CommandBuilder).GetField("progressIndicator", field).SetValue(builder, this);
            typeof(RecordSequence).GetField("connection", field).SetValue(sequence, builder);
            object step = Activator.CreateInstance(typeof(CommandBuilder).GetNestedType("DisplayCommand", BindingFlags.NonPublic), true);
            var session = (IPanelSession)typeof(CommandBuilder).Assembly.GetType("ISessionFactory").GetMethod("CreateSession").Invoke(step, new object[] { sequence });
            typeof(CommandBuilder).GetField("steps", field).SetValue(builder, new[] { session });
            typeof(CommandBuilder).GetField("totalWeight", field).SetValue(builder, 2L);

            await session.RunAsync();

            Assert.Equal(new byte[] { 0x4B, 0x4C }, panel.Requests.Select(request => request[0]));
        }

        /// <summary>
        /// Command &amp; control runs a session that owns the connection: an operation started meanwhile is refused.
        /// The session creates the door control its callers ask for (CdcController, joined from BraleNix), whose
        /// requests are named by hidden strings (StringTable.aeq): its version request stops the control's creation
        /// there, the message factory refusing the name (its error text is itself a hidden resource of 065). A kind
        /// no control is written for is refused, and stopping ends the session.
        /// </summary>
        [Fact]
        public async Task CommandAndControlSessionOwnsTheConnectionAndCreatesTheDoorControl()
        {
            IActiveSystemControl control = connection;
            control.StartCommandAndControl(new Observer());
            Assert.True(control.IsActive);

            await Assert.ThrowsAsync<InvalidOperationException>(() => connection.UpgradeFW(this, new byte[1], "A"));
            Assert.Throws<System.Resources.MissingManifestResourceException>(() => control.BeginControl<IControlCDC>(1));
            Assert.Throws<NotSupportedException>(() => control.BeginControl<IPanelControl>(1));
            Assert.Empty(panel.Requests);

            control.StopCommandAndControl();
            Assert.False(control.IsActive);
        }

        private sealed class Observer : IPanelStatusObserver, ILiveEventListener
        {
            public void Warn(Exception warning) { }
            public void UpdateTime(TimeSpan timeSpan) { }
            public void SetEventData(object[] data) { }
        }

        IUdConnection IPanelConnectionEvents.GetConnection() => this;
        byte[] IPanelConnectionEvents.GetMasterEncryptionKey() => null;
        string IPanelConnectionEvents.GetConnectionPassword() => null;
        int IPanelConnectionEvents.GetPanelAddress() => 0;
        void IPanelConnectionEvents.CommunicationTimeout(string message) => progress.Add(message);
        string IPanelConnectionEvents.GetFirmwareFromDb() => null;

        object IUdConnection.Channel => channel;
        IUdDeviceInfo IUdConnection.ProbeInfo => null;
        string IUdConnection.Parameters => null;
        UdConnectionType IUdConnection.Type => UdConnectionType.Client;
        UdConnectionMode IUdConnection.Mode => UdConnectionMode.Direct;
        bool IUdConnection.IsReliable => true;
        int IUdConnection.Speed => 0;
        int IUdConnection.Delay => 0;
        void IUdConnection.Disconnect() { }

        void IUdProgressIndicator.Start(string message, int total) { }
        void IUdProgressIndicator.Progress(int value, string message) => progress.Add(value.ToString());
        void IUdProgressIndicator.Warn(string message, Exception exception) => progress.Add(exception.Message);
        void IUdProgressIndicator.Cancel() { }
        void IUdProgressIndicator.Finish() { }
    }
}
