using System;
using System.IO;
using Ace;
using Ace.Ats;
using Ace.Communication;
using Ace.Messages;
using AcePanel;
using Xunit;

namespace Tests.Ace
{
    /// <summary>
    /// A driver file in 065's format with one message "Ats:Test" (tag 0x21, 7 bytes: an unsigned
    /// 16-bit "Zone" at bytes 2-3 and a 6-digit hex "Code" at bytes 4-6), loaded by
    /// MessageDriverLoader; the factory's own record holds "ServerCode" = 0x0102.
    /// </summary>
    public class MessageDriverTests
    {
        private const int Ats4 = 0x41545334;

        private static byte[] BuildDriver()
        {
            return new DriverImage(Ats4).Add("Ats:Test", 0x21, 7)
                .With("Zone", DriverValue.Unsigned, 2, 2)
                .With("Code", DriverValue.Hex, 4, 3)
                .Factory(2).With("ServerCode", DriverValue.Unsigned, 0, 2).Bytes(0, 0x01, 0x02)
                .ToArray();
        }

        private static IMessageFactory CreateFactory()
        {
            return MessageDriverLoader.LoadDriver(new MemoryStream(BuildDriver())).CreateFactory();
        }

        [Fact]
        public void DriverFileLoadsWithItsProtocolAndMessages()
        {
            string path = Path.Combine(Path.GetTempPath(), "ace-driver-" + Guid.NewGuid().ToString("N") + ".bin");
            File.WriteAllBytes(path, BuildDriver());
            try
            {
                IMessageDriver driver = MessageDriverLoader.LoadDriver(path, false);
                Assert.Equal(Ats4, driver.ProtocolType);
                Assert.Equal("Ats:Test", driver.Messages["Ats:Test"].Id);
                Assert.Same(driver, MessageDriverLoader.LoadDriver(path, false));
                Assert.Equal(258, driver.CreateFactory().GetProperty("ServerCode", 0, typeof(int)));
            }
            finally
            {
                File.Delete(path);
            }
        }

        [Fact]
        public void MessageEncodesAndDecodesByName()
        {
            IMessageFactory factory = CreateFactory();
            IMessage message = factory.CreateMessage("Ats:Test");
            message.SetProperty("Zone", 0, 513);
            message.SetProperty("Code", 0, "12AB34");

            MemoryStream stored = new MemoryStream();
            factory.StoreMessage(stored, message);
            Assert.Equal(new byte[] { 0xAC, 0xE2, 0x41, 0x54, 0x53, 0x34, 0, 7, 0x21, 5, 0x02, 0x01 },
                new ArraySegment<byte>(stored.ToArray(), 0, 12));

            stored.Position = 0;
            IMessage loaded = factory.LoadMessage(stored);
            Assert.Equal("Ats:Test", loaded.Info.Id);
            Assert.Equal(513, loaded.GetProperty("Zone", 0, typeof(int)));
            Assert.Equal("12AB34", loaded.GetProperty("Code", 0, null));
        }

        [Fact]
        public void StoredMessageOfAnotherProtocolIsRefused()
        {
            byte[] frame = { 0xAC, 0xE2, 0x41, 0x54, 0x53, 0x37, 0, 1, 0x21 };
            Exception error = Record.Exception(() => CreateFactory().LoadMessage(new MemoryStream(frame)));
            Assert.Equal("InternalErrorException", error.GetType().Name);
        }

        [Fact]
        public void MessageGoesOverTheLinkAndTheReplyDecodes()
        {
            IMessageFactory factory = CreateFactory();
            using (var panel = new PanelStandIn(5))
            using (var link = new AtsClassicPanel(ClassicAddressingMode.Multidrop, 5))
            {
                panel.Answer(0x21, new byte[] { 0x21, 5, 0x00, 0x07, 0x21, 0x43, 0x65 });
                link.EventMessageFactory = factory;
                link.Open(new TcpCommunicationChannel("127.0.0.1", panel.Port), true);

                IMessage request = factory.CreateMessage("Ats:Test");
                request.SetProperty("Zone", 0, 3);
                IMessage reply = link.EndSend(link.BeginSend(request, 5000, 0, null, null));

                Assert.Equal(new byte[] { 0x21, 5, 0x00, 0x03, 0, 0, 0 }, panel.Requests[0]);
                Assert.Equal(7L, reply.GetProperty("Zone", 0, null));
                Assert.Equal("123456", reply.GetProperty("Code", 0, null));
            }
        }
    }
}
