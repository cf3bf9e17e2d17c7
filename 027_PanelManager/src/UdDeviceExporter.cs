/*
 * Converts a dialer configuration into a device-tree XML document. The constructor reads
 * connection and account data from a stream through the helper. ExportDocument then queries a
 * separate XPath document and writes one device element per gateway, panel, input, keypad, zone,
 * detector, switch, channel, lift, lift door and relay through C4BWriter. Every GUID comes from a
 * cached (key, number) lookup rooted in a per-account GUID, so a child names its parent by asking
 * for the parent's pair again. The layout picks an IDeviceTypeMap that supplies type GUIDs and two
 * numbering switches.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml;
using System.Xml.XPath;
using Classic.Config;
using ZalvaRel;
using ZalvaRel.Export;

internal sealed partial class UdDeviceExporter
{
	/// <summary>
	/// Kept after construction only for TryGetUdpIpAddress; the stream itself is read once, in the
	/// constructor.
	/// </summary>
	private readonly IUdAppDeviceDataHelper appDeviceDataHelper;

	/// <summary>
	/// Result of reading the dialer stream; it is the source of the connection string, account,
	/// name, location and connection list.
	/// </summary>
	private readonly IUdAppDeviceDataReader appDeviceDataReader;

	/// <summary>
	/// Root from which every device GUID in the export is derived; it is fixed per account, or
	/// random when no account is set.
	/// </summary>
	private readonly Guid hubRouterProjectVirtualDeviceGuid;

	/// <summary>
	/// The configuration document that every device writer queries; nothing here modifies it.
	/// </summary>
	private readonly XPathDocument dialXPathDocument;

	/// <summary>
	/// Shared by all writers, so the element order in the output is the order of the calls in
	/// ExportDocument.
	/// </summary>
	private readonly XmlWriter xmlWriter;

	private readonly IDeviceTypeMap deviceTypeMap;

	/// <summary>
	/// Cache behind GetHubRouterProjectEnterAndExitProjectDeviceGuid, keyed by (key string,
	/// number). It lives as long as the exporter, so within one export a pair always maps to one
	/// GUID.
	/// </summary>
	private readonly IDictionary<KeyValuePair<string, int>, Guid> hubRouterProjectEnterAndExitProjectDeviceGuidByExitNumberDictionary;

	/// <summary>
	/// Reads the dialer stream immediately, so the stream must be readable when the exporter is
	/// built. Any layout other than Standard or Extended throws ArgumentException, but only after
	/// the read.
	/// </summary>
	internal UdDeviceExporter(IUdAppDeviceDataHelper appDeviceDataHelper, Stream universalDialerStream, XPathDocument dialXPathDocument, XmlWriter xmlWriter, ExportLayout panelType)
	{
		this.hubRouterProjectEnterAndExitProjectDeviceGuidByExitNumberDictionary = (IDictionary<KeyValuePair<string, int>, Guid>) new Dictionary<KeyValuePair<string, int>, Guid>();
		this.appDeviceDataHelper = appDeviceDataHelper;
		this.appDeviceDataReader = appDeviceDataHelper.Read(universalDialerStream);
		// Must follow the Read call, since the root GUID comes from the reader's account.
		this.hubRouterProjectVirtualDeviceGuid = GetHubRouterProjectVirtualDeviceGuid(this.appDeviceDataReader);
		this.dialXPathDocument = dialXPathDocument;
		this.xmlWriter = xmlWriter;
		switch(panelType)
		{
		case ExportLayout.Standard:
			this.deviceTypeMap = new StandardGuidMap();
			break;
		case ExportLayout.Extended:
			this.deviceTypeMap = new ExtendedGuidMap();
			break;
		default:
			throw new ArgumentException();
		}
	}

	/// <summary>
	/// Parses the address/port pair and collects the button-matrix entries before anything is
	/// written. It then writes the header, the gateway, the panel, each device family in turn, and
	/// the footer. The matrix list is shared by the zone pass and the detector pass.
	/// </summary>
	internal void ExportDocument()
	{
		KeyValuePair<string, string> keyValuePair = this.ConversionDialMakerIPAddressToPort();
		IList<DeviceEntry> list = this.graphicModulesWithButtonMatrix();
		C4BWriter.WriteDocumentHeader(this.xmlWriter);
		// The gateway goes first: its pair (gateway key, 0) is what the panel asks for as its
		// parent.
		this.WriteUniversalDialer(keyValuePair.Key);
		// The address goes in as the panel's item number and address property; the port goes in as
		// its own property.
		this.GetHubRouterProjectEnterAndExitProjectDevice(keyValuePair.Key, keyValuePair.Value);
		this.GetHubRouterProjectButtonDevice();
		this.GetHubRouterProjectRemoteDevice();
		this.GetHubRouterProjectDeviceForButtonMatrix(list);
		this.GetHubRouterProjectDetectorForButtonMatrix(list);
		this.GetHubRouterProjectDeviceForEnabledDoorPushButton();
		this.GetHubRouterProjectDeviceForEnabledDoorLockDataContact();
		this.GetHubRouterProjectDeviceForEnabledGateLock();
		C4BWriter.WriteDocumentFooter(this.xmlWriter);
	}

	/// <summary>
	/// Reads the connection string as newline-separated lines. The port is line six, or line one
	/// trimmed when line six is absent or empty; the address is line three, trimmed. For example, a
	/// three-line string p, x, host gives port p and address host. Either part that is left empty
	/// falls back to a decoded default. Key is the address and Value is the port.
	/// </summary>
	private KeyValuePair<string, string> ConversionDialMakerIPAddressToPort()
	{
		string connectionString = this.appDeviceDataReader.ConnectionString;
		string address = null;
		string port = null;
		if(!string.IsNullOrEmpty(connectionString))
		{
			string[] lines = connectionString.Split(new char[]
			{
				'\n'
			});
			if(lines.Length >= 6)
			{
				// Taken untrimmed, unlike the other two values, so any surrounding whitespace
				// stays in the port.
				port = lines[5];
			}
			if(string.IsNullOrEmpty(port) && lines.Length >= 1)
			{
				port = lines[0].Trim();
			}
			if(lines.Length >= 3)
			{
				address = lines[2].Trim();
			}
		}
		if(string.IsNullOrEmpty(address))
		{
			address = StringResolver.DecodeString(-1111941965);
		}
		if(string.IsNullOrEmpty(port))
		{
			port = StringResolver.DecodeString(-1111942005);
		}
		return new KeyValuePair<string, string>(address, port);
	}

	/// <summary>
	/// With an account, the root is derived from it under a fixed namespace GUID. Without one,
	/// Guid.NewGuid gives a different root on every export.
	/// </summary>
	private static Guid GetHubRouterProjectVirtualDeviceGuid(IUdAppDeviceDataReader udAppDeviceDataReader)
	{
		string account = udAppDeviceDataReader.Account;
		if(!string.IsNullOrEmpty(account))
		{
			return UdHash.CreateGuidFromName(new Guid(StringResolver.DecodeString(-1111941996)), account);
		}
		return Guid.NewGuid();
	}

	/// <summary>
	/// Accepts a connection only when it exists, has a Uri, has OHCallback false, is the default,
	/// and its Uri parses as a UDP address. The parsed values are discarded, so the caller parses
	/// again.
	/// </summary>
	private bool IsUdpConnection(IUdAppDeviceConnectionInfo x4KConnectionInfo)
	{
		string address;
		int txPort;
		int rxPort;
		return x4KConnectionInfo != null && x4KConnectionInfo.Uri != null && !x4KConnectionInfo.OHCallback && x4KConnectionInfo.Default && this.appDeviceDataHelper.TryGetUdpIpAddress(x4KConnectionInfo.Uri, out address, out txPort, out rxPort);
	}

	/// <summary>
	/// Returns the cached GUID for (exitGroupString, exitNumber), or derives one from the root GUID
	/// and a formatted name of both parts, then caches it. Writers depend on this: a device written
	/// under (K, n) is later named as a parent by asking for (K, n) again, for example the panel's
	/// (panel key, 0).
	/// </summary>
	private Guid GetHubRouterProjectEnterAndExitProjectDeviceGuid(string exitGroupString, int exitNumber)
	{
		KeyValuePair<string, int> key = new KeyValuePair<string, int>(exitGroupString, exitNumber);
		Guid guid;
		if(!this.hubRouterProjectEnterAndExitProjectDeviceGuidByExitNumberDictionary.TryGetValue(key, out guid))
		{
			guid = UdHash.CreateGuidFromName(this.hubRouterProjectVirtualDeviceGuid, string.Format(StringResolver.DecodeString(-1111941943), exitGroupString, exitNumber));
			this.hubRouterProjectEnterAndExitProjectDeviceGuidByExitNumberDictionary.Add(key, guid);
		}
		return guid;
	}

	/// <summary>
	/// Writes the root gateway device under the device manager, with the gateway type map id and a
	/// bus-controller class. A blank reader name falls back to a decoded default.
	/// </summary>
	private void WriteUniversalDialer(string ip)
	{
		string name = this.appDeviceDataReader.Name;
		string descriptiveLocation = this.appDeviceDataReader.DescriptiveLocation;
		if(string.IsNullOrEmpty(name))
		{
			name = StringResolver.DecodeString(-1111942098);
		}
		C4BWriter.WriteStartDevice(this.xmlWriter, this.GetHubRouterProjectEnterAndExitProjectDeviceGuid(StringResolver.DecodeString(-1111942081), 0), C4BWriter.DeviceManagerID, this.deviceTypeMap.GetGatewayTypeId(), C4BWriter.BusController, null, null, name);
		// The address property is written only for layouts whose type map asks for it.
		if(this.deviceTypeMap.IncludesAddress())
		{
			C4BWriter.WriteProperty(this.xmlWriter, StringResolver.DecodeString(-1111942140), ip);
		}
		IUdAppDeviceConnectionInfo x4KConnectionInfo;
		// Only the first connection that passes IsUdpConnection supplies the UDP address and both
		// ports; with none, those three properties are left out.
		if((x4KConnectionInfo = this.appDeviceDataReader.EnumConnections().FirstOrDefault(IsUdpConnection)) != null)
		{
			string address;
			int txPort;
			int rxPort;
			// Parsed again because IsUdpConnection discarded its out values; it already succeeded
			// for this Uri, so the outputs are set.
			this.appDeviceDataHelper.TryGetUdpIpAddress(x4KConnectionInfo.Uri, out address, out txPort, out rxPort);
			C4BWriter.WriteProperty(this.xmlWriter, StringResolver.DecodeString(-1111942126), address);
			C4BWriter.WriteProperty(this.xmlWriter, StringResolver.DecodeString(-1111942046), txPort.ToString());
			C4BWriter.WriteProperty(this.xmlWriter, StringResolver.DecodeString(-1111942027), rxPort.ToString());
		}
		// The location is written only when non-empty, here and for the panel.
		if(!string.IsNullOrEmpty(descriptiveLocation))
		{
			C4BWriter.WriteProperty(this.xmlWriter, StringResolver.DecodeString(-1111942075), descriptiveLocation);
		}
		C4BWriter.WriteEndDevice(this.xmlWriter);
	}

	/// <summary>
	/// Writes the panel under the gateway, with the panel type as both type arguments. Whatever the
	/// parameter names say, ExportDocument passes in the address and port from the connection
	/// string. The address is written both as the item number and under the same property name the
	/// gateway used for it.
	/// </summary>
	private void GetHubRouterProjectEnterAndExitProjectDevice(string exitGroupString, string portNumbers)
	{
		string name = this.appDeviceDataReader.Name;
		string descriptiveLocation = this.appDeviceDataReader.DescriptiveLocation;
		if(string.IsNullOrEmpty(name))
		{
			// Unlike the gateway, the default for a blank name here is a localized resource.
			name = CultureResources.GetString(StringResolver.DecodeString(-1111942060));
		}
		// The panel's own pair (panel key, 0) is the parent that every group-0 device below asks
		// for.
		C4BWriter.WriteStartDevice(this.xmlWriter, this.GetHubRouterProjectEnterAndExitProjectDeviceGuid(StringResolver.DecodeString(-1111941213), 0), this.GetHubRouterProjectEnterAndExitProjectDeviceGuid(StringResolver.DecodeString(-1111942081), 0), this.deviceTypeMap.GetPanelTypeId(), this.deviceTypeMap.GetPanelTypeId(), exitGroupString, null, name);
		C4BWriter.WriteProperty(this.xmlWriter, StringResolver.DecodeString(-1111941193), portNumbers);
		C4BWriter.WriteProperty(this.xmlWriter, StringResolver.DecodeString(-1111942140), exitGroupString);
		if(!string.IsNullOrEmpty(descriptiveLocation))
		{
			C4BWriter.WriteProperty(this.xmlWriter, StringResolver.DecodeString(-1111942075), descriptiveLocation);
		}
		C4BWriter.WriteEndDevice(this.xmlWriter);
	}

	/// <summary>
	/// Writes one input device under the panel for each selected node. The node's type text picks
	/// the type: one decoded constant gives the primary type, another the alternate, and anything
	/// else the default. The device's pair (group key, number) is the pair later writers ask for as
	/// parent when a device's group equals that number, so input n also parents group n.
	/// </summary>
	private void GetHubRouterProjectButtonDevice()
	{
		foreach(XPathNavigator xpathNavigator in this.dialXPathDocument.CreateNavigator().Select(StringResolver.DecodeString(-1111941242)))
		{
			// ValueAsInt throws if the number text is not an integer. A missing child makes
			// SelectSingleNode return null, and the member access then throws. The same holds for
			// the other required child reads in this class.
			int valueAsInt = xpathNavigator.SelectSingleNode(StringResolver.DecodeString(-1111941132)).ValueAsInt;
			string value = xpathNavigator.SelectSingleNode(StringResolver.DecodeString(-1111941158)).Value;
			Guid guid;
			if(value == StringResolver.DecodeString(-1111941965))
			{
				guid = this.deviceTypeMap.GetPrimaryInputTypeId();
			}
			else
			{
				if(!(value == StringResolver.DecodeString(-1111941313)))
				{
					guid = this.deviceTypeMap.GetDefaultInputTypeId();
				}
				else
				{
					guid = this.deviceTypeMap.GetAlternateInputTypeId();
				}
			}
			// Trimmed, so a name made only of spaces counts as blank and gets the localized
			// numbered default.
			string name = xpathNavigator.SelectSingleNode(StringResolver.DecodeString(-1111941321)).Value.Trim();
			if(string.IsNullOrEmpty(name))
			{
				name = CultureResources.Format(StringResolver.DecodeString(-1111941360), new object[]
				{
					valueAsInt
				});
			}
			C4BWriter.WriteStartDevice(this.xmlWriter, this.GetHubRouterProjectEnterAndExitProjectDeviceGuid(StringResolver.DecodeString(-1111941251), valueAsInt), this.GetHubRouterProjectEnterAndExitProjectDeviceGuid(StringResolver.DecodeString(-1111941213), 0), guid, guid, valueAsInt.ToString(), null, name);
			C4BWriter.WriteProperty(this.xmlWriter, StringResolver.DecodeString(-1111942140), valueAsInt.ToString());
			C4BWriter.WriteEndDevice(this.xmlWriter);
		}
	}

	/// <summary>
	/// For each node, writes two devices: a keypad under the panel, then a keyboard or identity
	/// reader whose parent is that keypad's GUID. Both use the node number as item number and
	/// address. A blank name gives each device its own localized default built with the number.
	/// </summary>
	private void GetHubRouterProjectRemoteDevice()
	{
		foreach(XPathNavigator xpathNavigator in this.dialXPathDocument.CreateNavigator().Select(StringResolver.DecodeString(-1111941257)))
		{
			int valueAsInt = xpathNavigator.SelectSingleNode(StringResolver.DecodeString(-1111941132)).ValueAsInt;
			string name = xpathNavigator.SelectSingleNode(StringResolver.DecodeString(-1111941321)).Value.Trim();
			string typeText = xpathNavigator.SelectSingleNode(StringResolver.DecodeString(-1111941466)).Value.Trim();
			bool nameIsBlank = string.IsNullOrEmpty(name);
			string keypadName = nameIsBlank ? CultureResources.Format(StringResolver.DecodeString(-1111941499), new object[]
			{
				valueAsInt
			}) : name;
			string readerName = nameIsBlank ? CultureResources.Format(StringResolver.DecodeString(-1111941485), new object[]
			{
				valueAsInt
			}) : name;
			// Kept in a local because it is both the keypad's own GUID and the reader's parent.
			// The door push-button switches use the same key, so a switch and a keypad with the
			// same number get the same GUID.
			Guid hubRouterProjectEnterAndExitProjectDeviceGuid = this.GetHubRouterProjectEnterAndExitProjectDeviceGuid(StringResolver.DecodeString(-1111941384), valueAsInt);
			C4BWriter.WriteStartDevice(this.xmlWriter, hubRouterProjectEnterAndExitProjectDeviceGuid, this.GetHubRouterProjectEnterAndExitProjectDeviceGuid(StringResolver.DecodeString(-1111941213), 0), this.deviceTypeMap.GetKeypadTypeId(), this.deviceTypeMap.GetKeypadTypeId(), valueAsInt.ToString(), null, keypadName);
			C4BWriter.WriteProperty(this.xmlWriter, StringResolver.DecodeString(-1111942140), valueAsInt.ToString());
			C4BWriter.WriteEndDevice(this.xmlWriter);
			// Ordinal comparison against two decoded constants. A match makes the second device a
			// keyboard; anything else, blank text included, makes it an identity reader.
			bool isKeyboard = StringComparer.Ordinal.Equals(typeText, StringResolver.DecodeString(-1111941389)) || StringComparer.Ordinal.Equals(typeText, StringResolver.DecodeString(-1111941965));
			C4BWriter.WriteStartDevice(this.xmlWriter, this.GetHubRouterProjectEnterAndExitProjectDeviceGuid(StringResolver.DecodeString(-1111941434), valueAsInt), hubRouterProjectEnterAndExitProjectDeviceGuid, isKeyboard ? this.deviceTypeMap.GetKeyboardTypeId() : this.deviceTypeMap.GetIdentityReaderTypeId(), isKeyboard ? C4BWriter.Keyboard : C4BWriter.IdentityReader, valueAsInt.ToString(), null, readerName);
			C4BWriter.WriteProperty(this.xmlWriter, StringResolver.DecodeString(-1111942140), valueAsInt.ToString());
			C4BWriter.WriteEndDevice(this.xmlWriter);
		}
	}

	/// <summary>
	/// Writes a zone under the panel for each selected node whose number some button-matrix entry
	/// matches. The name comes from the button-name lookup on the node's reference value, then from
	/// the node's own trimmed name, then from a localized numbered default. The zone pairs (zone
	/// key, n) are the ones detectors list for their buttons 1 to 16.
	/// </summary>
	private void GetHubRouterProjectDeviceForButtonMatrix(IList<DeviceEntry> buttonMatrixInfoList)
	{
		foreach(XPathNavigator navigator in this.dialXPathDocument.CreateNavigator().Select(StringResolver.DecodeString(-1111941416)))
		{
			// Wrapped in an ItemNumber so that its Matches method can serve as the predicate for
			// Any.
			ItemNumber itemNumber = new ItemNumber();
			itemNumber.Number = navigator.SelectSingleNode(StringResolver.DecodeString(-1111941132)).ValueAsInt;
			// The name is resolved even for zones that are skipped, since the match test comes
			// afterwards.
			string name = this.GetHubRouterProjectEnterAndExitProjectDeviceButtonName(navigator.SelectSingleNode(StringResolver.DecodeString(-1111941617)).Value);
			if(string.IsNullOrEmpty(name))
			{
				name = navigator.SelectSingleNode(StringResolver.DecodeString(-1111941321)).Value.Trim();
				if(string.IsNullOrEmpty(name))
				{
					name = CultureResources.Format(StringResolver.DecodeString(-1111941527), new object[]
					{
						itemNumber.Number
					});
				}
			}
			if(buttonMatrixInfoList.Any(itemNumber.Matches))
			{
				C4BWriter.WriteStartDevice(this.xmlWriter, this.GetHubRouterProjectEnterAndExitProjectDeviceGuid(StringResolver.DecodeString(-1111941513), itemNumber.Number), this.GetHubRouterProjectEnterAndExitProjectDeviceGuid(StringResolver.DecodeString(-1111941213), 0), this.deviceTypeMap.GetZoneTypeId(), this.deviceTypeMap.GetZoneTypeId(), itemNumber.Number.ToString(), null, name);
				C4BWriter.WriteProperty(this.xmlWriter, StringResolver.DecodeString(-1111942140), itemNumber.Number.ToString());
				C4BWriter.WriteEndDevice(this.xmlWriter);
			}
		}
	}

	/// <summary>
	/// Writes one detector per collected entry. Its item list holds the zone GUIDs for each set
	/// button from 1 to 16 in button order, or null when none is set. The parent is the input
	/// device (group key, GroupIndex) when GroupIndex is above 0, otherwise the panel's (panel key,
	/// 0).
	/// </summary>
	private void GetHubRouterProjectDetectorForButtonMatrix(IList<DeviceEntry> buttonMatrixInfoList)
	{
		foreach(DeviceEntry buttonMatrixInfo in buttonMatrixInfoList)
		{
			// These GUIDs come from the shared cache, so they equal the ones the zone pass used
			// for the same numbers. The lookup always yields a GUID, whether or not a zone with
			// that number was written.
			List<Guid> list = new List<Guid>();
			for(int i = 1; i <= 16; i++)
			{
				if(buttonMatrixInfo.HasButton(i))
				{
					list.Add(this.GetHubRouterProjectEnterAndExitProjectDeviceGuid(StringResolver.DecodeString(-1111941513), i));
				}
			}
			C4BWriter.WriteStartDevice(this.xmlWriter, this.GetHubRouterProjectEnterAndExitProjectDeviceGuid(StringResolver.DecodeString(-1111941558), buttonMatrixInfo.Number), this.GetHubRouterProjectEnterAndExitProjectDeviceGuid((buttonMatrixInfo.GroupIndex > 0) ? StringResolver.DecodeString(-1111941251) : StringResolver.DecodeString(-1111941213), buttonMatrixInfo.GroupIndex), this.deviceTypeMap.GetDetectorClassId(), C4BWriter.Detector, buttonMatrixInfo.Number.ToString(), (list.Count > 0) ? list : null, buttonMatrixInfo.Description);
			C4BWriter.WriteProperty(this.xmlWriter, StringResolver.DecodeString(-1111942140), buttonMatrixInfo.Number.ToString());
			C4BWriter.WriteEndDevice(this.xmlWriter);
		}
	}

	/// <summary>
	/// Collects one entry per selected node that has at least one usable button and a valid group.
	/// Button i, from 1 to 16, counts when the node's button-i child holds either of two decoded
	/// constants and a document-level node formatted with i exists.
	/// </summary>
	private IList<DeviceEntry> graphicModulesWithButtonMatrix()
	{
		List<DeviceEntry> result = new List<DeviceEntry>();
		foreach(XPathNavigator xpathNavigator in this.dialXPathDocument.CreateNavigator().Select(StringResolver.DecodeString(-1111941539)))
		{
			DeviceEntry buttonMatrixInfo = new DeviceEntry();
			buttonMatrixInfo.Number = xpathNavigator.SelectSingleNode(StringResolver.DecodeString(-1111941132)).ValueAsInt;
			for(int i = 1; i <= 16; i++)
			{
				XPathNavigator buttonNode = xpathNavigator.SelectSingleNode(string.Format(StringResolver.DecodeString(-1111944820), i));
				if(buttonNode != null)
				{
					if (buttonNode.Value == StringResolver.DecodeString(-1111941965) || buttonNode.Value == StringResolver.DecodeString(-1111941389))
					{
						string xpath = string.Format(StringResolver.DecodeString(-1111944723), i);
						if (this.dialXPathDocument.CreateNavigator().SelectSingleNode(xpath) != null)
						{
							buttonMatrixInfo.AddButton(i);
						}
					}
				}
			}
			if(buttonMatrixInfo.HasButtons())
			{
				// Derives the group from the number in blocks of 16, then checks it against the
				// document. Number 20 gives 19/16 = 1; if group node 1 is missing, it retries
				// (20-17)/16 = 0, which needs no check. Number 40 gives 2, then 1; if both are
				// missing, continue drops the entry. Numbers 0 to 16 give 0 and are never checked.
				buttonMatrixInfo.GroupIndex = (buttonMatrixInfo.Number - 1) / 16;
				string groupXPath = StringResolver.DecodeString(-1111944902);
				if(buttonMatrixInfo.GroupIndex > 0 && this.dialXPathDocument.CreateNavigator().SelectSingleNode(string.Format(groupXPath, buttonMatrixInfo.GroupIndex)) == null)
				{
					buttonMatrixInfo.GroupIndex = (buttonMatrixInfo.Number - 17) / 16;
					if(buttonMatrixInfo.GroupIndex > 0 && this.dialXPathDocument.CreateNavigator().SelectSingleNode(string.Format(groupXPath, buttonMatrixInfo.GroupIndex)) == null)
					{
						continue;
					}
				}
				// Eight nodes read as four name/number pairs; their order fixes the order of the
				// words in the description.
				XPathNavigator[] pairNodes = new XPathNavigator[]
				{
					xpathNavigator.SelectSingleNode(StringResolver.DecodeString(-1111944890)),
					xpathNavigator.SelectSingleNode(StringResolver.DecodeString(-1111945049)),
					xpathNavigator.SelectSingleNode(StringResolver.DecodeString(-1111945083)),
					xpathNavigator.SelectSingleNode(StringResolver.DecodeString(-1111944986)),
					xpathNavigator.SelectSingleNode(StringResolver.DecodeString(-1111945020)),
					xpathNavigator.SelectSingleNode(StringResolver.DecodeString(-1111945179)),
					xpathNavigator.SelectSingleNode(StringResolver.DecodeString(-1111945205)),
					xpathNavigator.SelectSingleNode(StringResolver.DecodeString(-1111945116))
				};
				StringBuilder stringBuilder = new StringBuilder();
				// Steps by 2, so the array length must stay even or pairNodes[i + 1] goes past the
				// end.
				for(int i = 0; i < pairNodes.Length; i += 2)
				{
					XPathNavigator nameNode = pairNodes[i];
					XPathNavigator numberNode = pairNodes[i + 1];
					if(nameNode != null)
					{
						// The name node's value is a key into the button-name lookup, not display
						// text; a lookup that finds nothing adds nothing.
						string name = this.GetHubRouterProjectEnterAndExitProjectDeviceButtonName(nameNode.Value);
						if(!string.IsNullOrEmpty(name))
						{
							stringBuilder.Append(' ');
							stringBuilder.Append(name);
						}
					}
					int number;
					// Numbers that fail to parse, or are 0 or less, add nothing.
					if(numberNode != null && int.TryParse(numberNode.Value, out number) && number > 0)
					{
						stringBuilder.Append(' ');
						stringBuilder.Append(number);
					}
				}
				// Every part was appended after a space, so Trim drops the leading one. For
				// example, a looked-up name Lobby and number 3 give " Lobby 3", which becomes
				// "Lobby 3".
				buttonMatrixInfo.Description = stringBuilder.ToString().Trim();
				// With no parts, falls back to the node's trimmed name, then to a localized
				// default built with the number.
				if(string.IsNullOrEmpty(buttonMatrixInfo.Description))
				{
					buttonMatrixInfo.Description = xpathNavigator.SelectSingleNode(StringResolver.DecodeString(-1111941321)).Value.Trim();
					if(string.IsNullOrEmpty(buttonMatrixInfo.Description))
					{
						buttonMatrixInfo.Description = CultureResources.Format(StringResolver.DecodeString(-1111945142), new object[]
						{
							buttonMatrixInfo.Number
						});
					}
				}
				// Only entries that passed both the button check and the group check reach the
				// list.
				result.Add(buttonMatrixInfo);
			}
		}
		return result;
	}

	/// <summary>
	/// Writes a switch per selected node. Numbers from 17 up fall into groups of four: the group is
	/// (n-13)/4 and the sub-number is (n-17)%4+1. So 17 gives group 1 sub 1, 20 gives group 1 sub
	/// 4, and 21 gives group 2 sub 1. Lower numbers get group 0 and keep their number as
	/// sub-number. A node in a group above 0 whose group node is missing is skipped.
	/// </summary>
	private void GetHubRouterProjectDeviceForEnabledDoorPushButton()
	{
		foreach(XPathNavigator xpathNavigator in this.dialXPathDocument.CreateNavigator().Select(StringResolver.DecodeString(-1111944279)))
		{
			int valueAsInt = xpathNavigator.SelectSingleNode(StringResolver.DecodeString(-1111941132)).ValueAsInt;
			string name = xpathNavigator.SelectSingleNode(StringResolver.DecodeString(-1111944296)).Value.Trim();
			if(string.IsNullOrEmpty(name))
			{
				name = CultureResources.Format(StringResolver.DecodeString(-1111941499), new object[]
				{
					valueAsInt
				});
			}
			int exitGroup = valueAsInt >= 17 ? (valueAsInt - 13) / 4 : 0;
			string xpath = StringResolver.DecodeString(-1111944194);
			if(exitGroup <= 0 || this.dialXPathDocument.CreateNavigator().SelectSingleNode(string.Format(xpath, exitGroup)) != null)
			{
				Guid hubRouterProjectEnterAndExitProjectDeviceGuid = this.GetHubRouterProjectEnterAndExitProjectDeviceGuid(StringResolver.DecodeString(-1111941384), valueAsInt);
				int subNumber = valueAsInt >= 17 ? (valueAsInt - 17) % 4 + 1 : valueAsInt;
				// The type map decides whether the item number and address are the sub-number or
				// the full number.
				string itemNumber = (this.deviceTypeMap.ShouldUseSubNumbers() ? subNumber : valueAsInt).ToString();
				// The parent is input device n for group n, or the panel for group 0.
				C4BWriter.WriteStartDevice(this.xmlWriter, hubRouterProjectEnterAndExitProjectDeviceGuid, this.GetHubRouterProjectEnterAndExitProjectDeviceGuid((exitGroup > 0) ? StringResolver.DecodeString(-1111941251) : StringResolver.DecodeString(-1111941213), exitGroup), this.deviceTypeMap.GetSwitchTypeId(), this.deviceTypeMap.GetSwitchTypeId(), itemNumber, null, name);
				C4BWriter.WriteProperty(this.xmlWriter, StringResolver.DecodeString(-1111942140), itemNumber);
				C4BWriter.WriteEndDevice(this.xmlWriter);
				// Grouped switches also get up to four channel children, at ports sub, sub+4,
				// sub+8 and sub+12; sub 2 gives ports 2, 6, 10 and 14. The first two share one
				// default name and the last two another. Switches in one group therefore never
				// share a port.
				if(exitGroup > 0)
				{
					this.WriteChannelDevice(hubRouterProjectEnterAndExitProjectDeviceGuid, exitGroup, subNumber, StringResolver.DecodeString(-1111944343));
					this.WriteChannelDevice(hubRouterProjectEnterAndExitProjectDeviceGuid, exitGroup, subNumber + 4, StringResolver.DecodeString(-1111944343));
					this.WriteChannelDevice(hubRouterProjectEnterAndExitProjectDeviceGuid, exitGroup, subNumber + 8, StringResolver.DecodeString(-1111944322));
					this.WriteChannelDevice(hubRouterProjectEnterAndExitProjectDeviceGuid, exitGroup, subNumber + 12, StringResolver.DecodeString(-1111944322));
				}
			}
		}
	}

	/// <summary>
	/// Writes one channel for a group and port, under the GUID passed as the first argument. It
	/// writes only when the port's node exists and its value is one of two accepted constants and
	/// neither of two rejected ones; otherwise it writes nothing. The GUID pair is keyed by a
	/// string formatted from the group and by the port, so equal ports in different groups stay
	/// distinct.
	/// </summary>
	private void WriteChannelDevice(Guid hubRouterProjectVirtualDeviceGuid, int exitNumber, int portNumber, string defaultDoorName)
	{
		string xpath = string.Format(StringResolver.DecodeString(-1111944372), exitNumber, portNumber);
		XPathNavigator xpathNavigator = this.dialXPathDocument.CreateNavigator().SelectSingleNode(xpath);
		if(xpathNavigator == null)
		{
			return;
		}
		string value = xpathNavigator.Value;
		if(value == StringResolver.DecodeString(-1111944450) || value == StringResolver.DecodeString(-1111945135))
		{
			return;
		}
		if(value != StringResolver.DecodeString(-1111941389) && value != StringResolver.DecodeString(-1111941965))
		{
			return;
		}
		string portText = portNumber.ToString();
		string formatArg = string.Format(StringResolver.DecodeString(-1111944462), exitNumber);
		C4BWriter.WriteStartDevice(this.xmlWriter, this.GetHubRouterProjectEnterAndExitProjectDeviceGuid(formatArg, portNumber), hubRouterProjectVirtualDeviceGuid, this.deviceTypeMap.GetChannelTypeId(), this.deviceTypeMap.GetChannelTypeId(), portText, null, defaultDoorName);
		C4BWriter.WriteProperty(this.xmlWriter, StringResolver.DecodeString(-1111942140), portText);
		C4BWriter.WriteEndDevice(this.xmlWriter);
	}

	/// <summary>
	/// Writes a lift per selected node, using the same group-of-four arithmetic and group-existence
	/// check as the switches. It then writes one lift door under that lift for each port in the
	/// node's door-sensor range.
	/// </summary>
	private void GetHubRouterProjectDeviceForEnabledDoorLockDataContact()
	{
		foreach(XPathNavigator xpathNavigator in this.dialXPathDocument.CreateNavigator().Select(StringResolver.DecodeString(-1111944484)))
		{
			int valueAsInt = xpathNavigator.SelectSingleNode(StringResolver.DecodeString(-1111941132)).ValueAsInt;
			string name = xpathNavigator.SelectSingleNode(StringResolver.DecodeString(-1111944653)).Value.Trim();
			if(string.IsNullOrEmpty(name))
			{
				name = CultureResources.Format(StringResolver.DecodeString(-1111944687), new object[]
				{
					valueAsInt
				});
			}
			int exitGroup = valueAsInt >= 17 ? (valueAsInt - 13) / 4 : 0;
			string xpath = StringResolver.DecodeString(-1111944577);
			if(exitGroup <= 0 || this.dialXPathDocument.CreateNavigator().SelectSingleNode(string.Format(xpath, exitGroup)) != null)
			{
				Guid parentDeviceGuid = this.GetHubRouterProjectEnterAndExitProjectDeviceGuid(StringResolver.DecodeString(-1111943702), valueAsInt);
				int subNumber = valueAsInt >= 17 ? (valueAsInt - 17) % 4 + 1 : valueAsInt;
				string itemNumber = (this.deviceTypeMap.ShouldUseSubNumbers() ? subNumber : valueAsInt).ToString();
				C4BWriter.WriteStartDevice(this.xmlWriter, parentDeviceGuid, this.GetHubRouterProjectEnterAndExitProjectDeviceGuid((exitGroup > 0) ? StringResolver.DecodeString(-1111941251) : StringResolver.DecodeString(-1111941213), exitGroup), this.deviceTypeMap.GetLiftTypeId(), C4BWriter.Lift, itemNumber, null, name);
				C4BWriter.WriteProperty(this.xmlWriter, StringResolver.DecodeString(-1111942140), itemNumber);
				C4BWriter.WriteEndDevice(this.xmlWriter);
				int minDoorSensorPort;
				int maxDoorSensorPort;
				// Both bounds must parse, the minimum must be above 0, and the maximum must be
				// strictly above the minimum. So a one-port range such as 5..5 writes no doors,
				// while 3..6 writes four doors for ports 3, 4, 5 and 6.
				if(UdDeviceExporter.TryParseXPathNavigator(xpathNavigator, StringResolver.DecodeString(-1111943683), out minDoorSensorPort) && UdDeviceExporter.TryParseXPathNavigator(xpathNavigator, StringResolver.DecodeString(-1111943715), out maxDoorSensorPort) && minDoorSensorPort > 0 && maxDoorSensorPort > minDoorSensorPort)
				{
					int doorCount = maxDoorSensorPort - minDoorSensorPort + 1;
					// The door key is formatted from the lift number, so the same port under two
					// lifts gets two different GUIDs.
					string formatArg = string.Format(StringResolver.DecodeString(-1111943876), valueAsInt);
					for(int i = 0; i < doorCount; i++)
					{
						int doorPort = minDoorSensorPort + i;
						string doorXPath = string.Format(StringResolver.DecodeString(-1111943928), doorPort);
						XPathNavigator doorNavigator = this.dialXPathDocument.CreateNavigator().SelectSingleNode(doorXPath);
						// The door name is looked up per port at document level. A missing node or
						// empty value falls back to the same localized numbered default the
						// keypads use.
						string doorName = (doorNavigator != null) ? doorNavigator.Value : null;
						if(string.IsNullOrEmpty(doorName))
						{
							doorName = CultureResources.Format(StringResolver.DecodeString(-1111941499), new object[]
							{
								doorPort
							});
						}
						string doorNumber = doorPort.ToString();
						C4BWriter.WriteStartDevice(this.xmlWriter, this.GetHubRouterProjectEnterAndExitProjectDeviceGuid(formatArg, doorPort), parentDeviceGuid, this.deviceTypeMap.GetLiftDoorTypeId(), C4BWriter.LiftDoor, doorNumber, null, doorName);
						C4BWriter.WriteProperty(this.xmlWriter, StringResolver.DecodeString(-1111942140), doorNumber);
						C4BWriter.WriteEndDevice(this.xmlWriter);
					}
				}
			}
		}
	}

	/// <summary>
	/// Trims before parsing. When the node is missing, int.TryParse gets null and returns false
	/// with intValue set to 0.
	/// </summary>
	private static bool TryParseXPathNavigator(XPathNavigator navigator, string xpath, out int intValue)
	{
		XPathNavigator xpathNavigator = navigator.SelectSingleNode(xpath);
		return int.TryParse((xpathNavigator != null) ? xpathNavigator.Value.Trim() : null, out intValue);
	}

	/// <summary>
	/// Writes a relay per selected node, grouped in blocks of 16: the group is (n-1)/16, so 16
	/// gives 0, 17 gives 1 and 33 gives 2. A relay whose group is above 0 but has no group node is
	/// skipped, with no retry like the button matrix has. A blank name gets a default from
	/// string.Format, not from a localized resource.
	/// </summary>
	private void GetHubRouterProjectDeviceForEnabledGateLock()
	{
		foreach(XPathNavigator xpathNavigator in this.dialXPathDocument.CreateNavigator().Select(StringResolver.DecodeString(-1111944001)))
		{
			int valueAsInt = xpathNavigator.SelectSingleNode(StringResolver.DecodeString(-1111941132)).ValueAsInt;
			string name = xpathNavigator.SelectSingleNode(StringResolver.DecodeString(-1111941321)).Value.Trim();
			if(string.IsNullOrEmpty(name))
			{
				name = string.Format(StringResolver.DecodeString(-1111943960), valueAsInt);
			}
			int exitGroup = (valueAsInt - 1) / 16;
			string xpath = StringResolver.DecodeString(-1111943943);
			if(exitGroup <= 0 || this.dialXPathDocument.CreateNavigator().SelectSingleNode(string.Format(xpath, exitGroup)) != null)
			{
				C4BWriter.WriteStartDevice(this.xmlWriter, this.GetHubRouterProjectEnterAndExitProjectDeviceGuid(StringResolver.DecodeString(-1111944091), valueAsInt), this.GetHubRouterProjectEnterAndExitProjectDeviceGuid((exitGroup > 0) ? StringResolver.DecodeString(-1111941251) : StringResolver.DecodeString(-1111941213), exitGroup), this.deviceTypeMap.GetOutputRelayTypeId(), C4BWriter.Relay, valueAsInt.ToString(), null, name);
				C4BWriter.WriteProperty(this.xmlWriter, StringResolver.DecodeString(-1111942140), valueAsInt.ToString());
				C4BWriter.WriteEndDevice(this.xmlWriter);
			}
		}
	}

	/// <summary>
	/// Finds a document node by formatting the given key into a decoded XPath. Returns null when
	/// the node is absent, otherwise its value, which may be empty, so callers test with
	/// IsNullOrEmpty.
	/// </summary>
	private string GetHubRouterProjectEnterAndExitProjectDeviceButtonName(string axis)
	{
		string xpath = string.Format(StringResolver.DecodeString(-1111944070), axis);
		XPathNavigator xpathNavigator = this.dialXPathDocument.CreateNavigator().SelectSingleNode(xpath);
		if(xpathNavigator == null)
		{
			return null;
		}
		return xpathNavigator.Value;
	}

	private sealed partial class ItemNumber
	{
		/// <summary>
		/// Read by Matches; each zone node gets a fresh instance holding that node's number.
		/// </summary>
		public int Number;

		public ItemNumber()
		{
		}
	}

	private sealed partial class StandardGuidMap : IDeviceTypeMap
	{
		public StandardGuidMap()
		{
		}

		/// <summary>
		/// Static, so the standard map's type GUIDs are parsed once when the class is first used; a
		/// malformed string would make type initialization fail.
		/// </summary>
		private static readonly Guid typeId1 = new Guid(StringResolver.DecodeString(-1111942854));
		private static readonly Guid typeId2 = new Guid(StringResolver.DecodeString(-1111942803));
		private static readonly Guid typeId3 = new Guid(StringResolver.DecodeString(-1111942848));
		private static readonly Guid typeId4 = new Guid(StringResolver.DecodeString(-1111942981));
		private static readonly Guid typeId5 = new Guid(StringResolver.DecodeString(-1111942930));
		private static readonly Guid typeId6 = new Guid(StringResolver.DecodeString(-1111942975));
		private static readonly Guid typeId7 = new Guid(StringResolver.DecodeString(-1111943116));
		private static readonly Guid typeId8 = new Guid(StringResolver.DecodeString(-1111943057));
		private static readonly Guid typeId9 = new Guid(StringResolver.DecodeString(-1111943102));
		private static readonly Guid typeId10 = new Guid(StringResolver.DecodeString(-1111942219));
		private static readonly Guid typeId11 = new Guid(StringResolver.DecodeString(-1111942168));
		private static readonly Guid typeId12 = new Guid(StringResolver.DecodeString(-1111942205));
	}

	private sealed partial class ExtendedGuidMap : IDeviceTypeMap
	{
		public ExtendedGuidMap()
		{
		}

		/// <summary>
		/// Like the standard map, these GUIDs are parsed once per type, here fifteen instead of
		/// twelve.
		/// </summary>
		private static readonly Guid typeId1 = new Guid(StringResolver.DecodeString(-1111942346));
		private static readonly Guid typeId2 = new Guid(StringResolver.DecodeString(-1111942295));
		private static readonly Guid typeId3 = new Guid(StringResolver.DecodeString(-1111942308));
		private static readonly Guid typeId4 = new Guid(StringResolver.DecodeString(-1111942473));
		private static readonly Guid typeId5 = new Guid(StringResolver.DecodeString(-1111942422));
		private static readonly Guid typeId6 = new Guid(StringResolver.DecodeString(-1111942435));
		private static readonly Guid typeId7 = new Guid(StringResolver.DecodeString(-1111942608));
		private static readonly Guid typeId8 = new Guid(StringResolver.DecodeString(-1111942549));
		private static readonly Guid typeId9 = new Guid(StringResolver.DecodeString(-1111942562));
		private static readonly Guid typeId10 = new Guid(StringResolver.DecodeString(-1111941711));
		private static readonly Guid typeId11 = new Guid(StringResolver.DecodeString(-1111941660));
		private static readonly Guid typeId12 = new Guid(StringResolver.DecodeString(-1111941665));
		private static readonly Guid typeId13 = new Guid(StringResolver.DecodeString(-1111941838));
		private static readonly Guid typeId14 = new Guid(StringResolver.DecodeString(-1111941787));
		private static readonly Guid typeId15 = new Guid(StringResolver.DecodeString(-1111941800));
	}

	private sealed partial class DeviceEntry
	{
		/// <summary>
		/// The graphic module's number, reused as the detector's item number and address and in its
		/// GUID pair.
		/// </summary>
		internal int Number;
		/// <summary>
		/// Built from the module's name/number pairs, with fallbacks to the node name and a
		/// localized default; used as the detector's name.
		/// </summary>
		internal string Description;
		/// <summary>
		/// 0 puts the detector under the panel; a value above 0 puts it under input device
		/// GroupIndex.
		/// </summary>
		internal int GroupIndex;
		/// <summary>
		/// Private, so it is set and read only through the class's own button methods.
		/// </summary>
		private int buttonMask;

		public DeviceEntry()
		{
		}
	}

	/// <summary>
	/// Supplies the per-layout type GUIDs for every device family that the exporter writes.
	/// </summary>
	protected interface IDeviceTypeMap
	{
		Guid GetGatewayTypeId();
		Guid GetPanelTypeId();
		Guid GetDefaultInputTypeId();
		Guid GetPrimaryInputTypeId();
		Guid GetAlternateInputTypeId();
		Guid GetZoneTypeId();
		Guid GetDetectorClassId();
		Guid GetKeypadTypeId();
		Guid GetKeyboardTypeId();
		Guid GetIdentityReaderTypeId();
		Guid GetSwitchTypeId();
		Guid GetLiftTypeId();
		Guid GetOutputRelayTypeId();
		Guid GetChannelTypeId();
		Guid GetLiftDoorTypeId();

		/// <summary>
		/// True makes switches and lifts use their sub-number within a group of four, instead of
		/// the full number, as item number and address.
		/// </summary>
		bool ShouldUseSubNumbers();

		/// <summary>
		/// Decides whether the gateway device gets an address property.
		/// </summary>
		bool IncludesAddress();
	}
}
