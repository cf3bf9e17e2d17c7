using System;
using System.Security.Cryptography;
using System.Text;

namespace Ace.Ats
{
    /// <summary>
    /// Panels of the classic protocol families.
    /// </summary>
    public class ClassicControlPanel : AtsPanel
    {
        protected ClassicControlPanel(int protocolType, ClassicAddressingMode addressingMode, int address)
            : base(protocolType, addressingMode, address)
        {
        }

        /// <summary>
        /// The builder packing messages of the factory behind the header the id names, AdvancedControlPanel's (020's
        /// record sequences batch their row requests with it).
        /// </summary>
        public static IMessageBuilder CreateMessageBuilder(IMessageFactory factory, string id)
        {
            return AdvancedControlPanel.CreateMessageBuilder(factory, id);
        }
    }

    /// <summary>
    /// Classic panel, protocol "ATS4".
    /// </summary>
    public class AtsClassicPanel : ClassicControlPanel
    {
        public const int ProtocolType = 1096045364;

        public AtsClassicPanel(ClassicAddressingMode addressingMode, int address)
            : base(ProtocolType, addressingMode, address)
        {
        }
    }

    /// <summary>
    /// CDC panel, protocol "ATS7".
    /// </summary>
    public class AtsCDCPanel : ClassicControlPanel
    {
        public const int ProtocolType = 1096045367;

        public AtsCDCPanel(ClassicAddressingMode addressingMode, int address)
            : base(ProtocolType, addressingMode, address)
        {
        }

        /// <summary>
        /// A stand-alone panel opened on the channel.
        /// </summary>
        public AtsCDCPanel(ICommunicationChannel channel)
            : this(ClassicAddressingMode.Stand_alone, 0)
        {
            Open(channel, false);
        }
    }

    /// <summary>
    /// Panels of the advanced protocol families.
    /// </summary>
    public class AdvancedControlPanel : AtsPanel
    {
        protected AdvancedControlPanel(int protocolType, ClassicAddressingMode addressingMode, int address)
            : base(protocolType, addressingMode, address)
        {
        }

        /// <summary>
        /// A builder packing messages of the factory into one message behind a header tag
        /// (MessageBuilder.cs): id names the message whose tag data is the header.
        /// </summary>
        public static IMessageBuilder CreateMessageBuilder(IMessageFactory factory, string id)
        {
            return new MessageBuilder(factory, SecureUtil.GetTagData(factory.CreateMessage(id), FrameFactory.IsDataTagId));
        }

        /// <summary>
        /// Derives the 16-byte master key of the link from the mode and the credentials (SHA-256
        /// of the mode and the UTF-8 texts, each ended by a zero byte, first 16 bytes).
        /// </summary>
        public static byte[] MakeEncryptionKey(int mode, string[] credentials)
        {
            var input = new System.IO.MemoryStream();
            input.Write(BitConverter.GetBytes(mode), 0, 4);
            foreach (var text in credentials)
            {
                var bytes = Encoding.UTF8.GetBytes(text ?? string.Empty);
                input.Write(bytes, 0, bytes.Length);
                input.WriteByte(0);
            }

            using (var sha = SHA256.Create())
            {
                var key = new byte[16];
                Buffer.BlockCopy(sha.ComputeHash(input.ToArray()), 0, key, 0, 16);
                return key;
            }
        }
    }

    /// <summary>
    /// BraleNix/EvteTix panel, protocol "ATS6", stand-alone.
    /// </summary>
    public class BraleNixPanel : AdvancedControlPanel
    {
        public const int ProtocolType = 1096045366;

        public BraleNixPanel()
            : base(ProtocolType, ClassicAddressingMode.Stand_alone, 0)
        {
        }

        /// <summary>
        /// Serial number of the panel found by the probe; null while unknown.
        /// </summary>
        public string SerialNumber { get; set; }
    }

    /// <summary>
    /// A device behind the panel, reached through the panel's link at its own address.
    /// </summary>
    public abstract class AtsDevice : ISender
    {
        private readonly AtsPanel parent;
        private readonly int address;

        protected AtsDevice(AtsPanel parent, int address)
        {
            this.parent = parent;
            this.address = address;
        }

        public AtsPanel Parent
        {
            get { return parent; }
        }

        public int Address
        {
            get { return address; }
        }

        public IAsyncResult BeginSend(IMessage message, int timeout, int retries, AsyncCallback callback, object state)
        {
            var data = SecureUtil.Encode(FrameCodec.Standard, address, false, SecureUtil.GetTagData(message, FrameFactory.IsDataTagId));
            return parent.BeginSend(message.Factory, data, timeout, retries, callback, state);
        }

        public IMessage EndSend(IAsyncResult asyncResult)
        {
            return parent.EndSend(asyncResult);
        }
    }

    /// <summary>
    /// Data-gathering panel (DGP) behind the panel.
    /// </summary>
    public class AtsDgpDevice : AtsDevice
    {
        public AtsDgpDevice(AtsPanel parent, int address)
            : base(parent, address)
        {
        }
    }

    /// <summary>
    /// Remote arming station (RAS) behind the panel.
    /// </summary>
    public class AtsRasDevice : AtsDevice
    {
        public AtsRasDevice(AtsPanel parent, int address)
            : base(parent, address)
        {
        }
    }

    /// <summary>
    /// Helpers for messages: validation and hex text of raw data.
    /// </summary>
    public static class MessageSerializer
    {
        public static void Validate(IMessage message)
        {
            if (!message.Valid)
            {
                throw new ArgumentException(ExceptionMessages.InvalidMessage(), "message");
            }
        }

        /// <summary>
        /// Hex text of the message's raw tag data.
        /// </summary>
        public static string ToHexString(IMessage message)
        {
            return message == null ? string.Empty : ToHexString(SecureUtil.GetTagData(message, tagId => true));
        }

        public static string ToHexString(byte[] data)
        {
            if (data == null)
            {
                return string.Empty;
            }

            var text = new StringBuilder(data.Length * 2);
            foreach (var value in data)
            {
                text.Append(value.ToString("X2"));
            }

            return text.ToString();
        }

        /// <summary>
        /// done of total as a percentage within 0..100 (0 when total is 0).
        /// </summary>
        public static int ClampPercentageValue(int done, int total)
        {
            if (total <= 0)
            {
                return 0;
            }

            return Math.Max(0, Math.Min(100, (int)(done * 100L / total)));
        }
    }
}
