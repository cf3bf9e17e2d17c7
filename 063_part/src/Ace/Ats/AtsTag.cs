// AtsTag, the names of the message-driver attributes the link reads, which no part declares: written from
// MessageBuilder.cs, its one caller.
namespace Ace.Ats
{
    /// <summary>
    /// Names of the message-driver attributes (IMessageDriver.Attributes) the link reads.
    /// </summary>
    internal static class AtsTag
    {
        /// <summary>
        /// The largest data tag a packed request may make, in bytes. Data the tree lacks, in its plainest form:
        /// the attribute the message drivers set through AttributeMap.WithLabel (065: the table-protocol
        /// driver's fixed 1006, the primary format's number at byte 28).
        /// </summary>
        internal const string ATTR_MAX_DATA_TAG_SIZE = "Label";
    }
}
