// Joined from the EvteTix connection (014 DeviceDiscoveryData.cs, itself from BraleNix 006) into the IXRIREL family.
using System;
using System.Linq;
using IXRIREL.Utilities;
using System.Net.NetworkInformation;
using Ace;

namespace IXRIREL.Panel.Connection
{
    /// <summary>
    /// Implementation of Panel discovery from panel
    /// </summary>
    public class DeviceDiscoveryData : IDeviceDiscoveryData
    {
        #region Member
        /// <summary>
        /// Fields set in the constructor never change; the custom identifier, barcode, flexible
        /// numbering and extended mode are filled in afterwards through the internal setters.
        /// </summary>
        private readonly string model;
        private readonly PanelVersion panelVersion;
        private readonly string serialNumber;
        private readonly int language;
        private readonly string name;

        private readonly int? norm;
        private readonly int encryptionMode;

        private readonly PhysicalAddress macAddress;

        private readonly int hwVariant;

        private string customIdentifier;

        private string barcode;

        private bool flexibleNumbering;

        private bool extendedMode;
        #endregion

        /// <summary>
        /// A null MAC address is stored as PhysicalAddress.None, so MacAddress and RawMacAddress
        /// never see null. The other arguments are stored as given.
        /// </summary>
        public DeviceDiscoveryData(string model, PanelVersion version, string serialNumber, int language, string name, int? norm, int encryptionMode, PhysicalAddress macAddress, int hwVariant)
        {
            this.model = model;
            this.panelVersion = version;
            this.serialNumber = serialNumber;
            this.language = language;
            this.name = name;
            this.norm = norm;
            this.encryptionMode = encryptionMode;
            this.macAddress = macAddress ?? PhysicalAddress.None;
            this.hwVariant = hwVariant;
        }

        #region Properties
        /// <summary>
        /// Maps the panel language number to an encoding name (the ZENBEZA copy's table, the one with
        /// the names). Numbers not listed, for example 0, 19 or anything from 240 up, give null, so
        /// callers of Encoding must handle null.
        /// </summary>
        public static string SelectEncoding(int panelLanguage)
        {
            switch (panelLanguage)
            {
                // Base languages
                case 1: return "windows-1250"; // Czech
                case 2: return "windows-1250"; // Slovak
                case 3: return "windows-1250"; // Hungarian
                case 4: return "Windows-1251"; // Russian
                case 5: return "Windows-1251"; // Bulgarian
                case 6: return "windows-1250"; // Polish
                case 7: return "ISO8859-1"; // German
                case 8: return "ISO8859-1"; // Dutch
                case 9: return "windows-1250"; // Subcarpathian
                case 10: return "ISO8859-15"; // Italian
                case 11: return "windows-1250"; // Croatian
                case 12: return "ISO8859-5"; // Turkish
                case 13: return "windows-1250"; // Serbian
                case 14: return "ISO8859-4"; // Latvian
                case 15: return "KOI8-R"; // Mongolian
                case 16: return "ISO8859-1"; // Greek
                case 17: return "windows-1250"; // Rumanian
                case 18: return "windows-1250"; // Slovenian
                case 20: return "ISO8859-15"; // Spanish
                case 21: return "ISO8859-15"; // Portugal
                case 22: return "ISO8859-1"; // English
                case 23: return "ISO8859-1"; // French
                case 24: return "Windows-1251"; // Ukrainian
                case 25: return "ISO8859-1"; // Danish
                case 26: return "ISO8859-1"; // Norwegian
                case 27: return "ANSI_X3.4-1968"; // Chinese
                case 28: return "ANSI_X3.4-1968"; // Japanese
                case 29: return "Windows-1251"; // Belarusian

                // ATS2005
                case 64: case 65: case 66: case 67: return "windows-1250";
                case 68: case 69: case 70: case 71: return "windows-1250";
                case 76: case 77: case 78: case 79: return "windows-1250";
                case 80: case 81: case 82: case 83: return "windows-1250";
                case 84: case 86: return "ISO8859-1";
                case 85: case 87: return "Windows-1251";
                case 88: case 89: case 90: case 91: return "windows-1250";
                case 136: case 137: case 138: case 139: case 140: case 141: case 142: case 143: return "windows-1250";
                case 144: case 145: case 146: case 147: case 148: case 149: case 150: case 151: return "windows-1250";
                case 192: case 193: case 194: case 195: case 196: case 197: case 198: case 199: return "ISO8859-5";
                case 200: case 201: case 202: case 203: case 204: case 205: case 206: case 207: return "ISO8859-5";
                case 208: case 209: case 210: case 211: case 212: case 213: case 214: case 215: return "windows-1250";
                case 216: case 217: case 218: case 219: case 220: case 221: case 222: case 223: return "windows-1250";
                case 224: case 225: case 226: case 227: case 228: case 229: case 230: case 231: return "windows-1250";
                case 232: case 233: case 234: case 235: case 236: case 237: case 238: case 239: return "windows-1250";

                default: return null;
            }
        }

        /// <summary>
        /// Model name
        /// </summary>
        public string Model { get { return model; } }
        /// <summary>
        /// Panel version as text
        /// </summary>
        public string Version { get { return panelVersion.ToString(); } }

        /// <summary>
        /// Panel version
        /// </summary>
        public PanelVersion PanelVersion { get { return panelVersion; } }
        /// <summary>
        /// Serial number
        /// </summary>
        public string SerialNumber { get { return this.serialNumber; } }
        /// <summary>
        /// Language code
        /// </summary>
        public int Language { get { return this.language; } }
        /// <summary>
        /// Panel name
        /// </summary>
        public string Name { get { return this.name; } }
        /// <summary>
        /// Custom identifier.
        /// </summary>
        public string CustomIdentifier { get { return this.customIdentifier; } }
        /// <summary>
        /// Protocol number the panel reports (ProtocolRequest); 0 until read (joined from EvteTix 014).
        /// </summary>
        public int Protocol { get; private set; }
        internal void SetProtocol(int protocol)
        {
            Protocol = protocol;
        }
        /// <summary>
        /// Internal, so only this assembly can set the identifier after discovery. It is null until
        /// set.
        /// </summary>
        internal void SetCustomIdentifier(string id)
        {
            this.customIdentifier = id;
        }
        /// <summary>
        /// Panel barcode
        /// </summary>
        public string Barcode { get { return this.barcode; } }
        internal void SetBarcode(string barcode)
        {
            this.barcode = barcode;
        }
        /// <summary>
        /// True is flexible numbering is enabled
        /// </summary>
        public bool FlexibleNumbering { get { return this.flexibleNumbering; } }
        internal void SetFlexibleNumbering(bool value)
        {
            this.flexibleNumbering = value;
        }
        /// <summary>
        /// True is extended mode is enabled
        /// </summary>
        public bool ExtendedMode { get { return this.extendedMode; } }
        internal void SetExtendedMode(bool value)
        {
            this.extendedMode = value;
        }
        /// <summary>
        /// Norm
        /// </summary>
        public int? Norm { get { return this.norm; } }
        /// <summary>
        /// Normal or architect encryption mode
        /// </summary>
        public EncryptionMode EncryptionMode
        {
            get
            {
                // Any stored value other than 0 or 1 reads as Unknown rather than throwing.
                switch (this.encryptionMode)
                {
                    case 0: return EncryptionMode.None;
                    case 1: return EncryptionMode.Aes128;
                    default: return EncryptionMode.Unknown;
                }
            }
        }
        /// <summary>
        /// MAC address of panel in the format: 00:01:02:A1:A2:A3
        /// </summary>
        public string MacAddress { get { return BitConverter.ToString(this.macAddress.GetAddressBytes()).Replace('-', ':'); } }
        /// <summary>
        /// Raw MAC address
        /// </summary>
        public PhysicalAddress RawMacAddress { get { return this.macAddress; } }
        /// <summary>
        /// Encoding selected from the panel language
        /// </summary>
        public string Encoding { get { return DeviceDiscoveryData.SelectEncoding(this.language); } }
        /// <summary>
        /// The integer hardware type read from the panel
        /// </summary>
        public int HwVariant { get { return this.hwVariant; } }
        #endregion
    }
}
