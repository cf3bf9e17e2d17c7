// IMessageBuilder, which no part declares: written from its callers (the families' log uploads pack copies of
// a request into one message) and its implementation, the header-tag builder of MessageBuilder.cs,
// which AdvancedControlPanel.CreateMessageBuilder creates.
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
}
