using System;
using System.Net.NetworkInformation;
using ZENBEZA.Utilities;

namespace ZENBEZA.Panel.Connection;

/// <summary>
/// <para>Data of cloud panel devices discovered in network.</para>
/// </summary>
/// <remarks><para>The class represents a generic panel.</para></remarks>
public class DeviceDiscoveryData : IDeviceDiscoveryData
{
	private readonly string _model;
	private readonly PanelVersion _version;
	private readonly string _serialNumber;
	private readonly int _language;
	private readonly string _name;
	private string? _customIdentifier;
	private string? _barcode;
	private ZoneScheme _zoneScheme;
	private bool _extendedMode;
	private bool _osdpSupport;
	private readonly int? _norm;
	private readonly int _encryptionMode;
	private readonly PhysicalAddress _macAddress;
	private readonly int _hwVariant;

	public DeviceDiscoveryData(string model, PanelVersion version, string serialNumber,
		int language, string name, int? norm, int encryptionMode, PhysicalAddress macAddress, int hwVariant)
	{
		_model = model;
		_version = version;
		_serialNumber = serialNumber;
		_language = language;
		_name = name;
		_norm = norm;
		_encryptionMode = encryptionMode;
		// A null MAC address is replaced with PhysicalAddress.None, so RawMacAddress and
		// MacAddress never have to handle null.
		_macAddress = macAddress ?? PhysicalAddress.None;
		_hwVariant = hwVariant;
	}

	/// <summary>Identification of a device. Designation of a device model in Cloud Panel devices.</summary>
	public string Model { get { return _model; } }

	/// <summary>Version of a device firmware.</summary>
	public string Version { get { return _version.ToString(); } }

	/// <summary>Serial number of a device.</summary>
	public string SerialNumber { get { return _serialNumber; } }

	/// <summary>Selected displayed language of the well-known languages.</summary>
	public int Language { get { return _language; } }

	/// <summary>Name of the device (custom identifier).</summary>
	public string Name { get { return _name; } }

	/// <summary>User defined panel name from panel device. Variadic property depending on panel settings.</summary>
	public string? CustomIdentifier
	{
		get { return _customIdentifier; }
	}
	/// <summary>
	/// Optional values are filled in after construction by code in the same assembly; until then
	/// they keep their defaults (null, the default zone scheme, false).
	/// </summary>
	internal void SetCustomIdentifier(string value)
	{
		_customIdentifier = value;
	}

	/// <summary>Panel barcode identifier from panel device. It is variadic property.</summary>
	public string? Barcode
	{
		get { return _barcode; }
	}
	internal void SetBarcode(string value)
	{
		_barcode = value;
	}


	/// <summary>
	/// <para>Generic value defining intrusion type of the device.</para>
	/// </summary>
	public bool Intrusion
	{
		// Decided from the model prefix alone, compared with the current culture, since StartsWith
		// is called without a StringComparison.
		get { return _model.StartsWith("IntrusionDetection"); }
	}

	/// <summary>Panel supported zone scheme.</summary>
	public ZoneScheme ZoneScheme
	{
		get { return _zoneScheme; }
	}
	internal void SetZoneScheme(ZoneScheme zoneScheme)
	{
		_zoneScheme = zoneScheme;
	}

	/// <summary><para>Extended device mode status.</para></summary>
	public bool ExtendedMode
	{
		get { return _extendedMode; }
	}
	internal void SetExtendedMode(bool value)
	{
		_extendedMode = value;
	}

	/// <summary>OSDP protocol support.</summary>
	public bool OsdpSupport
	{
		get { return _osdpSupport; }
	}
	internal void SetOsdpSupport(bool value)
	{
		_osdpSupport = value;
	}

	/// <summary>Version of a device firmware.</summary>
	public PanelVersion PanelVersion { get { return _version; } }

	/// <summary>Norm specific for ATS2005 devices.</summary>
	public int? Norm { get { return _norm; } }


	/// <summary>Communication encryption mode (panel&lt;=&gt;network)</summary>
	public EncryptionMode EncryptionMode
	{
		get
		{
			// Any stored value outside the three known modes is reported as Unknown rather than
			// cast through, so callers never see an undefined enum value.
			switch ((EncryptionMode)_encryptionMode)
			{
				case EncryptionMode.None: // 0
				case EncryptionMode.Aes128: // 1
				case EncryptionMode.Aes256: // 5
					return (EncryptionMode)_encryptionMode;
				default:
					return EncryptionMode.Unknown;
			}
		}
	}

	/// <summary>
	/// <para>The device's MAC address formatted in hexadecimal pairs separated by colon characters (e.g. 01:23:45:67:89:AB)</para>
	/// </summary>
	public string? MacAddress
	{
		// GetAddressBytes gives each byte as a hex pair joined by dashes, which are swapped for
		// colons. A missing address becomes PhysicalAddress.None in the constructor and has no
		// bytes, so it formats as an empty string, not null.
		get { return BitConverter.ToString(_macAddress.GetAddressBytes()).Replace('-', ':'); }
	}

	public PhysicalAddress RawMacAddress
	{
		get { return _macAddress; }
	}

	/// <summary>
	/// <para>The encoding used for communication with the device.</para>
	/// <para>The value can be null if the encoding is not supported.</para>
	/// </summary>
	public string? Encoding
	{
		// Worked out on every read from the stored language number; returns null when
		// SelectEncoding has no entry for it.
		get { return SelectEncoding(_language); }
	}

	/// <summary>
	/// <para>Hardware variant of the device.</para>
	/// </summary>
	public int HwVariant
	{
		get { return _hwVariant; }
	}

	/// <summary>
	/// Maps a panel language number to an encoding name. Numbers with no entry, such as 0, 19, 30
	/// to 63 and gaps like 72 to 75, return null. Several names differ only in case ("windows-1250"
	/// and "Windows-1251"), so callers comparing names should ignore case.
	/// </summary>
	public static string? SelectEncoding(int panelLanguage)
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
}
