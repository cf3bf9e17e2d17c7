using System;
using System.Collections.Generic;
using System.Linq;
using Ace;
using AcePanel;
using global::EvteTix.CommandControl;
using global::EvteTix.Panel.Connection;
using global::EvteTix.Utilities;
using UdPluginApi.Utilities;
using Xunit;

namespace Tests.EvteTix
{
    /// <summary>
    /// The panel controls of EvteTix's command and control session (014 ControlRegistry), as the
    /// host reaches them through the connection's IActiveSystemControl, against stubs/AcePanel: the
    /// family driver (ConnectionTests.FamilyDriver) gets the controls' messages.
    /// </summary>
    [Collection("EvteTix panel link")]
    public sealed class PanelControlTests : IPanelStatusObserver, IDisposable
    {
        private readonly PanelLink link = new PanelLink(driver => driver
            .Add("Ats:CommandTestCallRequest", 0x60, 3).With("TestCallRequestDevice", DriverValue.Unsigned, 2, 1)
            .Add("Ats:CommandTestCallReply", 0x61, 4).With("Operable", DriverValue.Unsigned, 2, 1).With("TestCallState", DriverValue.Unsigned, 3, 1)
            .Add("Ats:LearnCardRequestIdentityIn", 0x62, 12).With("LearnCardDeviceIn", DriverValue.Unsigned, 2, 1).With("LearnCardIdentity", DriverValue.Bytes, 3, 9)
            .Add("Ats:LearnCardIdentityIn", 0x63, 3).With("LearnCardDeviceIn", DriverValue.Unsigned, 2, 1)
            .Add("Ats:LearnCardIn", 0x64, 12).With("LearnCardDeviceIn", DriverValue.Unsigned, 2, 1).With("LearnCardIdentity", DriverValue.Bytes, 3, 9)
            .Add("Ats:StartCommandRequest", 0x65, 2)
            .Add("Ats:CommandReply", 0x66, 3).With("Operable", DriverValue.Unsigned, 2, 1)
            .Add("Ats:QueryDeviceStatus", 0x67, 4).With("DeviceType", DriverValue.Unsigned, 2, 1).With("Index", DriverValue.Unsigned, 3, 1));

        private PanelStandIn panel => link.Panel;

        public void Dispose()
        {
            link.Dispose();
        }

        private IActiveSystemControl Control()
        {
            IActiveSystemControl control = link.Connection;
            control.StartCommandAndControl(this);
            return control;
        }

        /// <summary>
        /// Command and control asks for control and monitor access; a test call goes to the panel
        /// with the door number, and its state comes from the panel's reply.
        /// </summary>
        [Fact]
        public void TestCallStartsOnTheDoorAndReadsItsState()
        {
            panel.Answer(0x60, new byte[] { 0x61, 2, 1, 3 });
            using (IControlTestCall testCall = Control().BeginControl<IControlTestCall>(new int[0]))
            {
                Assert.True(testCall.StartTest(4));
                Assert.Equal(3, testCall.GetTestState());
            }

            byte[] access = panel.Requests.First(request => request[0] == 0x51);
            Assert.Equal(new byte[] { 1, 1 }, new[] { access[11], access[13] });
            Assert.Equal(4, panel.Requests.First(request => request[0] == 0x60)[2]);
        }

        /// <summary>
        /// A panel that answers the test call as not operable gives false.
        /// </summary>
        [Fact]
        public void TestCallTheDoorCannotRunIsRefused()
        {
            panel.Answer(0x60, new byte[] { 0x61, 2, 0, 0 });
            using (IControlTestCall testCall = Control().BeginControl<IControlTestCall>(new int[0]))
                Assert.False(testCall.StartTest(2));
        }

        /// <summary>
        /// Learning a card: the combined request's reply name is hidden (StringLookup 1514107423),
        /// so the reader request pair goes out together and the card comes from the second reply,
        /// under the reader number the panel gives.
        /// </summary>
        [Fact]
        public void LearnCardFallsBackToTheReaderRequestsAndReportsTheCard()
        {
            byte[] card = { 0xDE, 0xAD, 0xBE, 0xEF };
            panel.Answer(0x62, new byte[] { 0x66, 1, 1 });
            panel.Answer(0x63, new byte[] { 0x64, 10, 6, 4, 0xDE, 0xAD, 0xBE, 0xEF, 0, 0, 0, 0 });
            var learned = new List<KeyValuePair<int, byte[]>>();
            using (IControlLearnCard learn = Control().BeginControl<IControlLearnCard>(new int[0]))
            {
                learn.OnLearnCard += (user, data) => learned.Add(new KeyValuePair<int, byte[]>(user, data));
                learn.LearnCardForUser(9, new byte[] { 1, 2 });
            }

            Assert.Equal(6, learned.Single().Key);
            Assert.Equal(card, learned.Single().Value);
            Assert.Equal(9, panel.Requests.First(request => request[0] == 0x63)[2]);
        }

        /// <summary>
        /// The readers a card can be learned on are the panel's valid readers, read by the reader
        /// type's bulk request, whose name is hidden (StringLookup 1514098956): nothing is sent.
        /// Other device types offer none.
        /// </summary>
        [Fact]
        public void LearnCardReadersStopAtTheHiddenRequestName()
        {
            using (IControlLearnCard learn = Control().BeginControl<IControlLearnCard>(new int[0]))
            {
                int sent = panel.Requests.Count;
                Assert.NotNull(Record.Exception(() => learn.GetAvailableDevices((int)ATSDevices.In)));
                Assert.Null(learn.GetAvailableDevices((int)ATSDevices.Zone));
                Assert.Equal(sent, panel.Requests.Count);
            }
        }

        /// <summary>
        /// A device's status is read with its type's read request from the session's device table
        /// (a zone's, which the host's operation on 011's controller names ZonesDev and the table
        /// keys as Zone: StringLookup 1514100278), whose name is hidden: nothing is sent, not even to
        /// a panel that knows a status request by a plain name (Ats:QueryDeviceStatus).
        /// </summary>
        [Fact]
        public void StatusReadStopsAtTheDeviceTablesHiddenRequestName()
        {
            IActiveSystemControl control = Control();
            int sent = panel.Requests.Count;

            Assert.IsType<System.Resources.MissingManifestResourceException>(Record.Exception(() => OutputTestTests.Controller(link, control, null).PerformOperation(ATSDevices.ZonesDev, 1, new[] { 3 }, control, ServiceActions.None, null)));
            Assert.Equal(sent, panel.Requests.Count);
        }

        /// <summary>
        /// The monitor sends its start command; the user information is the connection's network
        /// information; a control kind the family has no control for is refused.
        /// </summary>
        [Fact]
        public void MonitorStartsAndUserInfoReadsTheConnectionsUser()
        {
            panel.Answer(0x65, new byte[] { 0x66, 1, 1 });
            IActiveSystemControl control = Control();
            using (IMonitorControl monitor = control.BeginControl<IMonitorControl>(new int[0]))
                Assert.True(monitor.Start());
            using (IUserInfo user = control.BeginControl<IUserInfo>(new int[0]))
            {
                Assert.Equal("Alice", user.Name);
                Assert.Equal(7, user.Index);
                Assert.Equal(2, user.Language);
            }

            Assert.IsType<NotSupportedException>(Record.Exception(() => control.BeginControl<IControlZone>(new int[0])));
        }

        /// <summary>
        /// Stopping command and control tells the session's controls the connection is gone.
        /// </summary>
        [Fact]
        public void StoppingCommandAndControlTellsTheControls()
        {
            IActiveSystemControl control = Control();
            bool lost = false;
            using (IControlTestCall testCall = control.BeginControl<IControlTestCall>(new int[0]))
            {
                testCall.ConnectionLost += () => lost = true;
                control.StopCommandAndControl();
            }

            Assert.True(lost);
            Assert.False(control.IsActive);
        }

        void IPanelStatusObserver.UpdateDeviceFlags(int deviceType, int deviceIndex, IDictionary<string, bool> deviceFlags) { }
        void IPanelStatusObserver.UpdateAlarms(PanelStatusEvent[] alarms) { }
        void IPanelStatusObserver.UpdateTime(TimeSpan timeSpan, int startMonth, int startWeek, int endMonth, int endWeek, int utc) { }
        bool IPanelStatusObserver.LogEvent(DateTime timeStamp, int uniqueId, int type, int eventId, int eventSource, int sourceId, string eventText, int? area, long? details) => false;
        void IPanelStatusObserver.Cancelled(Exception reason) { }
        void IPanelStatusObserver.Warn(Exception warning) { }
        void IPanelStatusObserver.Restarted() { }
    }
}
