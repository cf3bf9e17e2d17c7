using System;
using System.IO;
using System.Linq;
using Ace;
using Ace.Ats;
using Ace.Communication;
using Ace.Messages;
using AcePanel;
using Xunit;

namespace Tests.Ace
{
    /// <summary>
    /// 063's header-tag message builder, as the families' log uploads use it (AdvancedControlPanel.CreateMessageBuilder,
    /// Add until it refuses, one request, AdvancedControlPanel.Split of the reply), over the link to stubs/AcePanel.
    /// The driver (065's format) has the header message "Ats:Multiple" (tag 0xA0, the transaction-activation header),
    /// the request "Ats:Log" (a 5-byte 0xF0 tag), a log entry and the compound reply tag 0x7F; its largest data tag
    /// is 200 bytes.
    /// </summary>
    public class HeaderTagBuilderTests
    {
        private static IMessageFactory CreateFactory()
        {
            byte[] driver = new DriverImage(AtsClassicPanel.ProtocolType)
                .Add("Ats:Multiple", 0xA0, 2)
                .Add("Ats:Log", 0xF0, 5).With("Index", DriverValue.Unsigned, 2, 3)
                .Add("Ats:Entry", 0x31, 4).With("Pointer", DriverValue.Unsigned, 2, 2)
                .Add("Ats:Compound", 0x7F, 2)
                .MaxDataTagSize(200)
                .ToArray();
            return MessageDriverLoader.LoadDriver(new MemoryStream(driver)).CreateFactory();
        }

        /// <summary>
        /// Copies of a request are packed behind the header while their expected replies (62 bytes each, 4 more for the
        /// second) fit in 200 bytes: three; each is its tag's length and value. The panel's compound reply splits into
        /// its entries.
        /// </summary>
        [Fact]
        public void RequestsArePackedBehindTheHeaderAndTheReplySplits()
        {
            IMessageFactory factory = CreateFactory();
            using (var panel = new PanelStandIn(5))
            using (var link = new AtsClassicPanel(ClassicAddressingMode.Multidrop, 5))
            {
                panel.Answer(0xA0, new byte[] { 0x7F, 8, 0x31, 2, 0x00, 0x07, 0x31, 2, 0x00, 0x08 });
                link.EventMessageFactory = factory;
                link.Open(new TcpCommunicationChannel("127.0.0.1", panel.Port), true);
                IMessage request = factory.CreateMessage("Ats:Log");
                request.SetProperty("Index", 0, 258);

                IMessageBuilder builder = AdvancedControlPanel.CreateMessageBuilder(factory, "Ats:Multiple");
                int packed = 0;
                while (builder.Add(request, 62))
                {
                    packed++;
                }
                IMessage reply = link.EndSend(link.BeginSend(builder.ToMessage(), 5000, 0, null, null));

                Assert.Equal(3, packed);
                Assert.Equal(new byte[] { 0xA0, 0x00, 0, 3, 0, 1, 2, 0, 3, 0, 1, 2, 0, 3, 0, 1, 2 }, panel.Requests[0]);
                Assert.Equal(new[] { 7L, 8L }, AdvancedControlPanel.Split(reply).Select(entry => (long)entry.GetProperty("Pointer", 0, null)));
            }
        }

        /// <summary>
        /// The builder takes its header from the message the id names, and only a header tag; it adds only messages of
        /// its own factory, and of the kind its header packs (a 0xF0 tag of 5 bytes or an 0xA0 tag).
        /// </summary>
        [Fact]
        public void OnlyAHeaderAndRequestsOfItsKindAreTaken()
        {
            IMessageFactory factory = CreateFactory();
            IMessageBuilder builder = AdvancedControlPanel.CreateMessageBuilder(factory, "Ats:Multiple");

            Assert.Throws<ArgumentException>(() => AdvancedControlPanel.CreateMessageBuilder(factory, "Ats:Log"));
            Assert.Throws<ArgumentException>(() => builder.Add(CreateFactory().CreateMessage("Ats:Log"), 62));
            Assert.Throws<ArgumentException>(() => builder.Add(factory.CreateMessage("Ats:Entry"), 62));
            Assert.Null(builder.ToMessage());
        }
    }
}
