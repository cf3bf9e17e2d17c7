// Joined from EvteTix 014 (EvteTix/LEGACY/FieldCodes.cs) into the BraleNix family.
// The legacy log protocol's names LogUploadOperation reads (namespace BraleNix.LEGACY), which no part
// declares: written from its calls, each property name its own name (a real driver file may differ).
namespace BraleNix.LEGACY
{
    /// <summary>
    /// Property names of the legacy log messages.
    /// </summary>
    internal static class FieldCodes
    {
        internal const string ResponseCode = "ResponseCode";
        internal const string PCardNumber = "PCardNumber";
        internal const string PInformation = "PInformation";
    }

    /// <summary>
    /// Text forms of card data (BraleNix.Utilities.CardDataConverter's format argument).
    /// </summary>
    internal static class CardDataFormat
    {
        /// <summary>
        /// The stored form, dot-separated octets (ES).
        /// </summary>
        internal const int CardNumber = 0;
    }
}
