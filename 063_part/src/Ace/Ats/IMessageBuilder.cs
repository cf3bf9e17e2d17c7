// IMessageBuilder, which no part declares (its full form, TagData.MessageBuilder.cs, needs the header
// tags and AtsTag attributes that are nowhere in the tree): written from its callers (EvteTix 014's log
// upload packs copies of a request into one message), with a plain builder behind
// AdvancedControlPanel.CreateMessageBuilder.
using System;
using System.IO;

namespace Ace.Ats
{
    /// <summary>
    /// Packs several messages into one.
    /// </summary>
    public interface IMessageBuilder
    {
        /// <summary>
        /// Adds the message; false, with the builder unchanged, when it doesn't fit any more.
        /// </summary>
        bool Add(IMessage message, int tagId);

        /// <summary>
        /// The packed message; null before the first Add.
        /// </summary>
        IMessage ToMessage();
    }

    /// <summary>
    /// A compound message (tag 0x7F: the added messages' tags one after another, at most 255 bytes),
    /// which AtsPanel.Split takes apart again.
    /// </summary>
    internal sealed class CompoundMessageBuilder : IMessageBuilder
    {
        private readonly IMessageFactory factory;
        private readonly MemoryStream tags = new MemoryStream();

        internal CompoundMessageBuilder(IMessageFactory factory)
        {
            this.factory = factory;
        }

        bool IMessageBuilder.Add(IMessage message, int tagId)
        {
            if (message == null)
            {
                throw new ArgumentNullException(nameof(message));
            }

            var tagData = SecureUtil.GetTagData(message, FrameFactory.IsDataTagId);
            if (tags.Length + tagData.Length > byte.MaxValue)
            {
                return false;
            }

            tags.Write(tagData, 0, tagData.Length);
            return true;
        }

        IMessage IMessageBuilder.ToMessage()
        {
            if (tags.Length == 0)
            {
                return null;
            }

            var data = new byte[tags.Length + 2];
            data[0] = 0x7F;
            data[1] = (byte)tags.Length;
            tags.ToArray().CopyTo(data, 2);
            return SecureUtil.CreateMessage(factory, data);
        }
    }
}
