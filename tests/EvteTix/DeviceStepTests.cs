using System;
using System.Collections.Generic;
using System.Linq;
using AcePanel;
using Xunit;

namespace Tests.EvteTix
{
    /// <summary>
    /// 014's DGP device steps against stubs/AcePanel: the panel's device check (DeviceRequestHandler)
    /// and the device's step chain (DeviceChainBuilder over DeviceStepBase). The device's messages
    /// come from the family driver's second protocol (MessageFactoryProvider.GetSecondaryFactory),
    /// written here once the connection holds its own.
    /// </summary>
    [Collection("EvteTix panel link")]
    public sealed class DeviceStepTests : IDisposable
    {
        private readonly PanelLink link = new PanelLink(driver => driver
            .Add("DeviceCheckRequest", 0x6A, 3).With("Function", DriverValue.Unsigned, 2, 1)
            .Add("DeviceCheckReply", 0x6B, 8).With("Action", DriverValue.Unsigned, 2, 1).With("DeviceNumber", DriverValue.Unsigned, 3, 1).With("ExpectedType", DriverValue.Bytes, 4, 4));
        private readonly List<Exception> failures = new List<Exception>();

        public void Dispose()
        {
            link.Dispose();
        }

        /// <summary>
        /// The DGP protocol's messages (the identify request and the chain's steps).
        /// </summary>
        private void WriteDeviceDriver()
        {
            var driver = new DriverImage(1096045364)
                .Add("IdentifyRequest", 0x70, 2)
                .Add("IdentifyReply", 0x71, 6).With("DeviceType", DriverValue.Bytes, 2, 4)
                .Add("$.PanelBatchReply", 0x77, 3).With("s", DriverValue.Unsigned, 2, 1)
                .Add("Output", 0x78, 2).Add("Spare", 0x79, 2).Add("Signal", 0x7A, 2).Add("Operation", 0x7B, 2).Add("Train", 0x7C, 2);
            string[] steps = { "Dgp:Prepare", "Dgp:Configure", "Dgp:Verify", "Dgp:Commit", "Dgp:Complete" };
            for (int i = 0; i < steps.Length; i++)
                driver.Add(steps[i], 0x72 + i, 4).With("Device", DriverValue.Unsigned, 2, 1).With("Retry", DriverValue.Unsigned, 3, 1);
            driver.Save(link.FamilyDriverFile);
            PanelLink.ForgetLoadedDrivers();
        }

        /// <summary>
        /// A request to a device behind the panel is a frame of its own (0x5E, two header bytes,
        /// the message, a check value): the message's code is its fourth byte.
        /// </summary>
        private static byte DeviceCode(byte[] request) => request.Length > 3 && request[0] == 0x5E ? request[3] : (byte)0;

        /// <summary>
        /// The device answers its identify request as a DGP and each step with the status given
        /// (1 performed, 2 failed); the steps' codes are kept in order.
        /// </summary>
        private List<byte> AnswerDevice(Func<byte, byte> status)
        {
            var steps = new List<byte>();
            link.Panel.Responder = request =>
            {
                byte code = DeviceCode(request);
                if (code == 0x70)
                    return new byte[] { 0x71, 4, 3, (byte)'D', (byte)'G', (byte)'P' };
                steps.Add(code);
                return new byte[] { 0x77, 1, status(code) };
            };
            return steps;
        }

        private DeviceRequestHandler Handler() => new DeviceRequestHandler(failures.Add, null, link.Connection, 6);

        /// <summary>
        /// A panel with nothing to check answers Done: the request ends at once, without failure.
        /// </summary>
        [Fact]
        public void DeviceCheckTheDeviceHasNothingToDoEnds()
        {
            link.Panel.Answer(0x6A, new byte[] { 0x6B, 6, 0, 0, 0, 0, 0, 0 });
            Handler().SendRequest();

            Assert.Empty(failures);
            Assert.Equal(6, link.Panel.Requests.Last(request => request[0] == 0x6A)[2]);
        }

        /// <summary>
        /// A device to verify is identified; its type matches the one the panel expects, so its
        /// chain runs: complete, commit, verify, configure and prepare, each performed by the panel.
        /// </summary>
        [Fact]
        public void DeviceCheckVerifiesTheDeviceAndRunsItsStepChain()
        {
            link.Panel.Answer(0x6A, new byte[] { 0x6B, 6, 1, 3, 3, (byte)'D', (byte)'G', (byte)'P' });
            WriteDeviceDriver();
            List<byte> steps = AnswerDevice(code => 1);

            Handler().SendRequest();

            Assert.True(failures.Count == 0, string.Join("\n", failures));
            Assert.Equal(new byte[] { 0x76, 0x75, 0x74, 0x73, 0x72 }, steps);
        }

        /// <summary>
        /// A device whose type isn't the expected one fails the check with both types, under the
        /// function code.
        /// </summary>
        [Fact]
        public void DeviceCheckRejectsAnotherDeviceType()
        {
            link.Panel.Answer(0x6A, new byte[] { 0x6B, 6, 1, 3, 3, (byte)'D', (byte)'G', (byte)'P' });
            WriteDeviceDriver();
            link.Panel.Responder = request => new byte[] { 0x71, 4, 3, (byte)'R', (byte)'A', (byte)'S' };

            Handler().SendRequest();

            Exception failure = failures.Single();
            Assert.Equal("RAS", failure.Data["Actual"]);
            Assert.Equal(6, failure.Data["FunctionCode"]);
        }

        /// <summary>
        /// The retry chain reads the device's stored settings first (DeviceInfoLoader), whose
        /// request name is hidden (StringLookup 1514088540): the chain isn't built and nothing goes
        /// to the device.
        /// </summary>
        [Fact]
        public void DeviceRetryChainStopsAtTheHiddenDeviceInfoRequest()
        {
            link.Panel.Answer(0x6A, new byte[] { 0x6B, 6, 1, 3, 3, (byte)'D', (byte)'G', (byte)'P' });
            WriteDeviceDriver();
            List<byte> steps = AnswerDevice(code => 1);

            Handler().SendRequestAlternate();

            Assert.NotNull(failures.Single());
            Assert.Empty(steps);
        }

        /// <summary>
        /// A step the panel reports failed ends the chain: the rest never goes out.
        /// </summary>
        [Fact]
        public void DeviceStepThePanelFailsEndsTheChain()
        {
            link.Panel.Answer(0x6A, new byte[] { 0x6B, 6, 1, 3, 3, (byte)'D', (byte)'G', (byte)'P' });
            WriteDeviceDriver();
            List<byte> steps = AnswerDevice(code => (byte)(code == 0x75 ? 2 : 1));

            Handler().SendRequest();

            Assert.Single(failures);
            Assert.Equal(new byte[] { 0x76, 0x75 }, steps);
        }
    
        /// <summary>
        /// Synchronizing a panel's stored outputs, spares and train indicators with its device
        /// (DeviceStateSync) carries 32 spare and signal slots in one message: 065's written codec
        /// takes one instance of a message only, so the step reports that to its handler before
        /// reading the database or sending anything.
        /// </summary>
        [Fact]
        public void DeviceStateSyncStopsAtTheRepeatedSpareMessage()
        {
            WriteDeviceDriver();
            int sent = link.Panel.Requests.Count;
            global::Ace.IMessage message = MessageFactoryProvider.GetSecondaryFactory().CreateMessage("Output");

            new DeviceStateSync(failures.Add, null, 1, link.Connection, link.Connection.CreateDgpDevice(2), message).Run(null);

            Assert.Single(failures);
            Assert.Contains("Count", failures[0].StackTrace);
            Assert.Equal(sent, link.Panel.Requests.Count);
        }
    }
}
