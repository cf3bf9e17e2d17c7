// Joined from BraleNix 008 (LanguageCodes.cs): DeviceDiscoveryData.SelectEncoding.
namespace EvteTix.Panel.Connection
{
    /// <summary>
    /// The text encodings of the panel languages (DeviceDiscoveryData.SelectEncoding), as names for
    /// Encoding.GetEncoding. The panels' own character tables are in no part of the tree; each
    /// language here uses the Latin-1 code page its text is written in (the link layer's own
    /// encoding, 064 SerialPortChannel).
    /// </summary>
    public static class LanguageCodes
    {
        public const string Norwegian = "iso-8859-1";
        public const string Swedish = "iso-8859-1";
        public const string Danish = "iso-8859-1";
        public const string English = "iso-8859-1";
        public const string German = "iso-8859-1";
        public const string Catalan = "iso-8859-1";
        public const string Spanish = "iso-8859-1";
        public const string French = "iso-8859-1";
        public const string Dutch = "iso-8859-1";
    }
}
