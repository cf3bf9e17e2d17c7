/*
 * Builds an XML device tree for export from two sources: a reader over the input stream, which
 * supplies the site name, description and connections, and an XPath document, which is queried for
 * panels, doors, business zones, detectors and outputs. WriteDocument writes a header, then each
 * device group in a fixed order, then a footer, all through one XmlWriter. Every device id and
 * parent id comes from GetAccountGuid(string, int), which derives ids from one account GUID and
 * caches them per (kind, number) pair. A child written later therefore names the same GUID its
 * parent was given. Parents of detectors and outputs are computed from their numbers and checked
 * against map entries in the document.
 */
using System;
using UdPluginApi.Utilities;
using ZalvaRel.Export;
using System.Xml;
using System.Xml.XPath;
using System.Collections.Generic;
using System.Linq;

internal sealed class DeviceExporter
{
    /// <summary>
    /// Fixed identifiers passed to C4BWriter.WriteStartDevice. guidRootFolderDevice is passed as
    /// the parent of the root device, and each *Type id marks the kind of device element being
    /// written.
    /// </summary>
    static readonly Guid guidRootFolderDevice = new Guid("6C4B0002-497D-415e-94E9-5BE47975034E");
    static readonly Guid guidRootDeviceType = new Guid("6C4B0001-DC29-4b76-B3DC-4BE1F15704CC");
    static readonly Guid guidGroupDevicesType = new Guid("6C4B0006-DC29-4b76-B3DC-4BE1F15704CC");
    static readonly Guid guidCallbackDevicesType = new Guid("6C4B0007-DC29-4b76-B3DC-4BE1F15704CC");
    static readonly Guid guidDoorDeviceType = new Guid("6C4B0008-DC29-4b76-B3DC-4BE1F15704CC");
    static readonly Guid guidDoorReaderDeviceType = new Guid("6C4B0009-DC29-4b76-B3DC-4BE1F15704CC");
    static readonly Guid guidDoorKeyboardDeviceType = new Guid("6C4B000A-DC29-4b76-B3DC-4BE1F15704CC");
    static readonly Guid guidDoorKeyboardAndReaderDeviceType = new Guid("6C4B000B-DC29-4b76-B3DC-4BE1F15704CC");
    static readonly Guid guidLinkingGroupDeviceType = new Guid("6C4B000D-DC29-4b76-B3DC-4BE1F15704CC");
    static readonly Guid guidDetectorDeviceType = new Guid("6C4B000E-DC29-4b76-B3DC-4BE1F15704CC");
    static readonly Guid guidOutputDeviceType = new Guid("6C4B000F-DC29-4b76-B3DC-4BE1F15704CC");

    readonly IUdFailureLog failureLog;
    /// <summary>
    /// Cache of derived ids keyed by (kind text, number), so repeated requests such as
    /// ("GroupDevices", 0) return the identical Guid for the life of this exporter.
    /// </summary>
    readonly IDictionary<KeyValuePair<string, int>, Guid> deviceGuids = new Dictionary<KeyValuePair<string, int>, Guid>();
    readonly IUdAppDeviceDataHelper helper;
    readonly IUdAppDeviceDataReader data;
    readonly Guid accountGuid;
    readonly XPathDocument outputFile;
    readonly System.Xml.XmlWriter writer;

    /// <summary>
    /// The input stream is read at once, and the account GUID is computed from that data, so both
    /// exist before any Write method runs; outputFile is only queried later.
    /// </summary>
    public DeviceExporter(IUdFailureLog failureLog, IUdAppDeviceDataHelper helper, System.IO.Stream input, XPathDocument outputFile, System.Xml.XmlWriter writer)
    {
        this.failureLog = failureLog;
        this.helper = helper;
        this.data = helper.Read(input);
        this.accountGuid = GetAccountGuid(data);
        this.outputFile = outputFile;
        this.writer = writer;
    }

    internal void WriteDocument()
    {
        // The root comes first and group devices follow it; then callbacks, doors, linking groups,
        // detectors and outputs. This places each parent ahead of the children that reference it.
        C4BWriter.WriteDocumentHeader(writer);

        WriteRootFolder();
        WriteGroupDevices();
        WriteCallbackDevices();
        WriteDoors();
        WriteLinkingGroups();
        WriteDetectors();
        WriteOutputs();

        C4BWriter.WriteDocumentFooter(writer);
    }

    static Guid GetAccountGuid(IUdAppDeviceDataReader data)
    {
        string account = data.Account;
        if (!String.IsNullOrEmpty(account))
        {
            // The account text is hashed under a fixed namespace GUID. When no account is set, a
            // random GUID is used instead, so every device id derived from it changes from one
            // export to the next.
            return ZalvaRel.UdHash.CreateGuidFromName(new Guid("6C4BAC2E-3AE9-43f3-AA38-F76D6F8E0C61"), account);
        }
        else
        {
            return Guid.NewGuid();
        }
    }

    /// <summary>
    /// Accepts a connection only when it is non-null, has a Uri, is not OHCallback, is marked
    /// Default, and the helper can parse the Uri as a host and port.
    /// </summary>
    bool IsSerialDefaultTcpIpConnection(IUdAppDeviceConnectionInfo conn)
    {
        if (conn != null && conn.Uri != null && !conn.OHCallback && conn.Default)
        {
            string hostname;
            int port;

            return this.helper.TryGetTcpIpAddress(conn.Uri, out hostname, out port);
        }

        return false;
    }

    /// <summary>
    /// Builds the name from the concatenated text, e.g. ("Callback", 3) hashes "Callback3" under
    /// accountGuid, and stores the result so later calls for the same pair skip the hash.
    /// </summary>
    Guid GetAccountGuid(string part1, int part2)
    {
        var key = new KeyValuePair<string, int>(part1, part2);
        Guid retVal;

        if (!deviceGuids.TryGetValue(key, out retVal))
        {
            retVal = ZalvaRel.UdHash.CreateGuidFromName(accountGuid, part1 + part2);
            deviceGuids.Add(key, retVal);
        }

        return retVal;
    }

    #region SETUP

    void WriteRootFolder()
    {
        string name = data.Name;
        string desc = data.DescriptiveLocation;

        // An empty site name falls back to a localized default, so the root device always gets a
        // name.
        if (String.IsNullOrEmpty(name)) name = IXRIREL.PanelManager.Properties.Resources.DefaultLocationDescription;

        C4BWriter.WriteStartDevice(
            writer
            , this.GetAccountGuid("Root", 0)
            , guidRootFolderDevice
            , guidRootDeviceType
            , C4BWriter.BusController
            , null
            , null
            , name
        );

        // Only the first connection that passes IsSerialDefaultTcpIpConnection is used; if none
        // passes, no ip or port property is written.
        IUdAppDeviceConnectionInfo conn = this.data.EnumConnections().FirstOrDefault(this.IsSerialDefaultTcpIpConnection);
        
        if (conn != null)
        {
            // conn.Uri is an ip-connection
            int port;
            string hostname;

            // The predicate discarded the parsed host and port, so the same Uri is parsed again
            // here; its return value is not checked because this Uri already passed that test.
            this.helper.TryGetTcpIpAddress(conn.Uri, out hostname, out port);

            C4BWriter.WriteProperty(writer, "ip", hostname);

            // For example, port 4000 is written as "4000", while 32000 or 0 writes no port
            // property.
            if (port != 32000 && port != 0) // default port for TCP/IP connections is 0.
            {
                // The port is directly encoded in the URI (text string). No need to restore it again and possibly screw up;
                // just restore it if it differs from the default port.
                C4BWriter.WriteProperty(writer, "port", port.ToString());
            }
        }

        if (!String.IsNullOrEmpty(desc))
        {
            C4BWriter.WriteProperty(writer, "description", desc);
        }

        C4BWriter.WriteEndDevice(writer);
    }

    void WriteGroupDevices()
    {
        string name = data.Name;
        string desc = data.DescriptiveLocation;

        // Uses the same name and description as the root device but a different localized
        // fallback. Its parent is the ("Root", 0) id written just before.
        if (String.IsNullOrEmpty(name)) name = IXRIREL.PanelManager.Properties.Resources.DefaultAlarmcentralDescription;

        C4BWriter.WriteStartDevice(
            writer
            , this.GetAccountGuid("GroupDevices", 0)
            , this.GetAccountGuid("Root", 0)
            , guidGroupDevicesType
            , C4BWriter.AlarmCentralUnit
            , null
            , null
            , name
        );

        if (!String.IsNullOrEmpty(desc))
        {
            C4BWriter.WriteProperty(writer, "description", desc);
        }

        C4BWriter.WriteEndDevice(writer);
    }

    void WriteCallbackDevices()
    {
        // "//Panel" selects every Panel element at any depth. Each one needs DevId as an integer
        // and a LocTxt child; a missing node leaves SelectSingleNode null and the next member
        // access throws, with no catch in this path.
        foreach (XPathNavigator nav in this.outputFile.CreateNavigator().Select("//Panel"))
        {
            int deviceId = nav.SelectSingleNode("DevId").ValueAsInt;
            string deviceIdText = deviceId.ToString();
            string name = nav.SelectSingleNode("LocTxt").Value;

            // Keyed ("Callback", DevId). Detectors and outputs later build the same key from their
            // computed parent index to attach beneath this panel.
            C4BWriter.WriteStartDevice(
                writer
                , this.GetAccountGuid("Callback", deviceId)
                , this.GetAccountGuid("GroupDevices", 0)
                , guidCallbackDevicesType
                , C4BWriter.AlarmCentralUnit
                , deviceIdText
                , null
                , name
            );

            C4BWriter.WriteProperty(writer, "Address", deviceIdText);

            C4BWriter.WriteEndDevice(writer);
        }
    }
    #endregion

    #region Final Element Devices

    void WriteDoors()
    {
        foreach (XPathNavigator nav in this.outputFile.CreateNavigator().Select("//Door"))
        {

            int doorId = nav.SelectSingleNode("DevId").ValueAsInt;
            string name = nav.SelectSingleNode("LocTxt").Value;
            int type = nav.SelectSingleNode("Type").ValueAsInt;
            
            Guid keypadDeviceType;
            Guid typeGuid;
            // Listed codes choose between keypad-only, keypad-with-reader and reader-only. Any
            // code not listed falls into the default section with the keypad-and-reader codes.
            switch (type)
            {
                case 1110000:
                case 1110009:
                case 1111000:
                case 1111009:
                case 1130000:
                case 1151000:
                    keypadDeviceType = guidDoorKeyboardDeviceType;
                    typeGuid = C4BWriter.Keyboard;
                    break;

                case 1115000:
                case 1115009:
                case 1116000:
                case 1116009:
                case 1135000:
                case 1156000:
                case 1161000:
                case 1197000:
                default:
                    keypadDeviceType = guidDoorKeyboardAndReaderDeviceType;
                    typeGuid = C4BWriter.KeyboardAndIdentityReader;
                    break;

                case 1160000:
                case 1190000:
                case 1192000:
                    keypadDeviceType = guidDoorReaderDeviceType;
                    typeGuid = C4BWriter.IdentityReader;
                    break;
            }
            // Each door yields two devices. The door sits under GroupDevices, and its keypad or
            // reader sits under the door, reusing doorGuid as its parent.
            Guid doorGuid = this.GetAccountGuid("FEDoorDevice", doorId);
            C4BWriter.WriteStartDevice(
                writer
                , doorGuid
                , this.GetAccountGuid("GroupDevices", 0)
                , guidDoorDeviceType
                , C4BWriter.Door
                , doorId.ToString()
                , null
                , name
            );

            C4BWriter.WriteProperty(writer, "Address", doorId.ToString());
            
            C4BWriter.WriteEndDevice(writer);
            

            // The key ("FEDoorKeypadDevice", doorId) is also what WriteOutputs uses as the parent
            // for outputs numbered 137 to 200.
            C4BWriter.WriteStartDevice(
                writer
                , this.GetAccountGuid("FEDoorKeypadDevice", doorId)
                , doorGuid
                , keypadDeviceType
                , typeGuid
                , doorId.ToString()
                , null
                , name
            );

            C4BWriter.WriteProperty(writer, "Address", doorId.ToString());

            C4BWriter.WriteEndDevice(writer);
        }
    }

    void WriteLinkingGroups()
    {
        foreach (XPathNavigator nav in this.outputFile.CreateNavigator().Select("//BusinessZone"))
        {
            int bzNumber = nav.SelectSingleNode("DevId").ValueAsInt;
            string name = nav.SelectSingleNode("LocTxt").Value;
            
            // A zone becomes a linking-group device only if some PresenceEx BZ Panel has BzMaps
            // text starting with the zone number. WriteDetectors applies the same test, so
            // detectors link only to zones written here.
            XPathNodeIterator presenceEx = this.outputFile.CreateNavigator().Select(String.Format("//Commands/PresenceEx/BZ/Panel[starts-with(BzMaps,'{0}')]", bzNumber));

            if (presenceEx != null && presenceEx.Count > 0)
            {
                C4BWriter.WriteStartDevice(
                    writer
                    , this.GetAccountGuid("BZDevice", bzNumber)
                    , this.GetAccountGuid("GroupDevices", 0)
                    , guidLinkingGroupDeviceType
                    , C4BWriter.LinkingGroup
                    , bzNumber.ToString()
                    , null
                    , name
                );

                C4BWriter.WriteProperty(writer, "Address", bzNumber.ToString());

                C4BWriter.WriteEndDevice(writer);
            }
        }

    }

    void WriteDetectors()
    {
        foreach (XPathNavigator nav in this.outputFile.CreateNavigator().Select("//XpDvx"))
        {
            int detectorId = nav.SelectSingleNode("DevId").ValueAsInt;
            string name = nav.SelectSingleNode("LocTxt").Value;

            var linkedGroups = new List<Guid>();
            // Collects the BzNo values listed for this detector under GuardTourBz and keeps those
            // that pass the same PresenceEx test as WriteLinkingGroups. Their ids come from the
            // shared ("BZDevice", n) keys.
            string groupExpression = "//Commands/GuardTourBz/Panel[DevId='{0}']/BzNo";
            XPathNodeIterator groups = this.outputFile.CreateNavigator().Select(String.Format(groupExpression, detectorId));

            if (groups != null)
            {
                foreach (XPathNavigator group in groups)
                {
                    int bzNumber = group.ValueAsInt;
                    string bzExpression = String.Format("//Commands/PresenceEx/BZ/Panel[starts-with(BzMaps,'{0}')]", bzNumber);
                    if (this.outputFile.CreateNavigator().SelectSingleNode(bzExpression) != null)
                    {
                        linkedGroups.Add(this.GetAccountGuid("BZDevice", bzNumber));
                    }
                }
            }

            int parentIndex;
            // Each block of 16 numbers maps to one panel index from 1 to 7. For example, detector
            // 50 gives (50 - 17) / 16 + 1 = 3, and detector 300 gives (300 - 257) / 16 + 1 = 3.
            if (detectorId >= 17 && detectorId <= 128)
            {
                parentIndex = (detectorId - 17) / 16 + 1;
            }
            else if (detectorId >= 257 && detectorId <= 368)
            {
                parentIndex = (detectorId - 257) / 16 + 1;
            }
            else
            {
                parentIndex = 0;
            }

            string expression = "//Panel[starts-with(BusTerminalMaps,'{0}')]";
            // The computed index is kept only if some Panel has BusTerminalMaps text starting with
            // it; otherwise the detector hangs under GroupDevices.
            if (parentIndex > 0 && outputFile.CreateNavigator().SelectSingleNode(String.Format(expression, parentIndex)) == null)
            {
                parentIndex = 0;
            }

            C4BWriter.WriteStartDevice(
                writer
                , this.GetAccountGuid("DetectorDevice", detectorId)
                , this.GetAccountGuid(parentIndex > 0 ? "Callback" : "GroupDevices", parentIndex)//parent
                , guidDetectorDeviceType
                , C4BWriter.Detector
                , detectorId.ToString()
                , linkedGroups.Count > 0 ? linkedGroups : null
                , name);

            C4BWriter.WriteProperty(writer, "Address", detectorId.ToString());

            C4BWriter.WriteEndDevice(writer);
        }
    }


    void WriteOutputs()
    {
        foreach (XPathNavigator nav in this.outputFile.CreateNavigator().Select("//Output"))
        {
            int outputId = nav.SelectSingleNode("DevId").ValueAsInt;
            string name = nav.SelectSingleNode("LocTxt").Value;
            
            string messageType;
            int parentIndex;
            // Outputs 25 to 136 map in blocks of 16 to a panel, e.g. 60 gives (60 - 25) / 16 + 1 =
            // 3. The result is checked against BusTerminalMaps as for detectors.
            if (outputId >= 25 && outputId <= 136)
            {
                messageType = "Callback";
                parentIndex = (outputId - 25) / 16 + 1;
                string expression = "//Panel[starts-with(BusTerminalMaps,'{0}')]";
                if (parentIndex > 0 && outputFile.CreateNavigator().SelectSingleNode(String.Format(expression, parentIndex)) == null)
                {
                    messageType = "GroupDevices";
                    parentIndex = 0;
                }
            }
            else if (outputId >= 137 && outputId <= 200)
            {
                messageType = "FEDoorKeypadDevice";
                // Outputs 137 to 200 map in blocks of 8 to a door keypad, e.g. 150 gives (150 -
                // 137) / 8 + 1 = 2, i.e. the keypad of door 2. The result is kept only if a
                // DoorMaps entry starts with that number.
                parentIndex = (outputId - 137) / 8 + 1;
                string expression = "//Panel[starts-with(DoorMaps,'{0}')]";
                if (parentIndex > 0 && outputFile.CreateNavigator().SelectSingleNode(String.Format(expression, parentIndex)) == null)
                {
                    messageType = "GroupDevices";
                    parentIndex = 0;
                }
            }
            else
            {
                messageType = "GroupDevices";
                parentIndex = 0;
            }

            C4BWriter.WriteStartDevice(
                writer
                , this.GetAccountGuid("OutputDevice", outputId)
                , this.GetAccountGuid(messageType, parentIndex)
                , guidOutputDeviceType
                , C4BWriter.Relay
                , outputId.ToString()
                , null
                , name
            );
            
            C4BWriter.WriteProperty(writer, "Address", outputId.ToString());
            
            int relayMapping;
            // MappedRelay is written only when a relay number in the range 1 to 255 was found.
            if (this.GetOutputMappingForGZ(outputId, out relayMapping))
            {
                C4BWriter.WriteProperty(writer, "MappedRelay", relayMapping.ToString());
            }
            C4BWriter.WriteEndDevice(writer);
        }
    }

    /// <summary>
    /// Follows a chain of lookups. It finds a RelayMaps entry whose text contains the number and
    /// whose LinkingGroupSource is 2, takes its LinkingGroupNum, and then finds the BzLinkingGroup
    /// whose Entry equals that number. Any missing node on the way surfaces as an exception, which
    /// the catch turns into a false result.
    /// </summary>
    bool GetOutputMappingForGZ(int bTermId, out int relayNumber)
    {
        try
        {
            string xPath = String.Format("//PanelConfig/VirtualBZ/RelayMaps[contains(text(),{0}) and LinkingGroupSource=2]/LinkingGroupNum", bTermId);

            XPathNavigator navRelayLink = this.outputFile.CreateNavigator().SelectSingleNode(xPath);
            var fallbackNav = this.outputFile.CreateNavigator().SelectSingleNode(String.Format("//PanelConfig/VirtualBZ/BzLinkingGroup[Entry='{0}']",navRelayLink.ValueAsInt));
            const string unknownFallbackMode = "Unknown";
            const string normalFallbackMode = "Normal";
            
            if (StringComparer.Ordinal.Equals(fallbackNav.SelectSingleNode("BzKind").Value,unknownFallbackMode) &&
                StringComparer.Ordinal.Equals(fallbackNav.SelectSingleNode("FallbackMode").Value, normalFallbackMode))
            {
                // The relay number is the Entry of the matched linking group, accepted only when
                // BzKind is exactly "Unknown" and FallbackMode exactly "Normal". For example,
                // Entry 3 returns true with 3; Entry 0 returns false.
                relayNumber = fallbackNav.SelectSingleNode("Entry").ValueAsInt;
                return relayNumber >= 1 && relayNumber <= 255;
            }
            if (StringComparer.Ordinal.Equals(fallbackNav.SelectSingleNode("BzKind").Value, unknownFallbackMode) &&
                StringComparer.Ordinal.Equals(fallbackNav.SelectSingleNode("FallbackMode").Value, normalFallbackMode))
            {
                relayNumber = fallbackNav.SelectSingleNode("Entry").ValueAsInt;
                return relayNumber >= 1 && relayNumber <= 255;
            }
            if (StringComparer.Ordinal.Equals(fallbackNav.SelectSingleNode("BzKind").Value, unknownFallbackMode) &&
                StringComparer.Ordinal.Equals(fallbackNav.SelectSingleNode("FallbackMode").Value, normalFallbackMode))
            {
                relayNumber = fallbackNav.SelectSingleNode("Entry").ValueAsInt;
                return relayNumber >= 1 && relayNumber <= 255;
            }
            if (StringComparer.Ordinal.Equals(fallbackNav.SelectSingleNode("BzKind").Value,unknownFallbackMode) &&
                StringComparer.Ordinal.Equals(fallbackNav.SelectSingleNode("FallbackMode").Value, normalFallbackMode))
            {
                relayNumber = fallbackNav.SelectSingleNode("Entry").ValueAsInt;
                return relayNumber >= 1 && relayNumber <= 255;
            }
            
            relayNumber = 0;
            return false;
        }
        catch (Exception ex)
        {
            // Failures are logged only when the failure log is switched on; the method returns
            // false either way.
            if (this.failureLog.LogOn)
            {
                this.failureLog.Write(String.Format("Unable to retrieve relay mapping for BTerminal {0}. Error: {1}", bTermId, ex));
            }
            relayNumber = 0;
            return false;
        }
    }
    #endregion
}
