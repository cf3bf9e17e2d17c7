// C4B export of the BraleNix panel manager (007 C4bExporter), joined into the EvteTix family under the
// name and variants EvteTix.PanelManager uses (Version2 = basic, Version3 = full).
internal sealed partial class C4ExportWriter {
    /// <summary>
    /// C4B variant: Version2 is the basic export (panels below protocol 3000), Version3 the full one.
    /// </summary>
    internal enum C4ExportVariant {
        Version2,
        Version3
    }
    private readonly ZalvaRel.Export.IUdAppDeviceDataHelper dataHelper;
    private readonly ZalvaRel.Export.IUdAppDeviceDataReader deviceData;
    private readonly System.Guid idNamespace;
    private readonly System.Xml.XPath.XPathDocument document;
    private readonly System.Xml.XmlWriter writer;
    private readonly C4ExportWriter.C4ExportVariant mode;
    private readonly UdPluginApi.Utilities.IUdFailureLog failureLog;
    private readonly System.Collections.Generic.IDictionary<System.Collections.Generic.KeyValuePair<string, int>, System.Guid> idCache = new System.Collections.Generic.Dictionary<System.Collections.Generic.KeyValuePair<string, int>, System.Guid>();
    /// <summary>
    /// Reads the device stream immediately, so the identifier namespace is fixed before any device
    /// is written.
    /// </summary>
    internal C4ExportWriter(UdPluginApi.Utilities.IUdFailureLog failureLog, ZalvaRel.Export.IUdAppDeviceDataHelper dataHelper, System.IO.Stream deviceStream, System.Xml.XPath.XPathDocument document, System.Xml.XmlWriter writer, C4ExportWriter.C4ExportVariant mode) {
        this.failureLog = failureLog;
        this.dataHelper = dataHelper;
        deviceData = dataHelper.Read(deviceStream);
        idNamespace = CreateIdNamespace(deviceData);
        this.document = document;
        this.writer = writer;
        this.mode = mode;
    }
    /// <summary>
    /// Fixed root and profile identifiers; they tie each written device to a profile on the
    /// platform, so changing one breaks matching with devices already imported.
    /// </summary>
    private static readonly System.Guid BasicRootId = new System.Guid(StringTable.ki(-700303374));
    private static readonly System.Guid FullRootId = new System.Guid(StringTable.ki(-700303451));
    private static readonly System.Guid BusControllerProfile = new System.Guid(StringTable.ki(-700303784));
    private static readonly System.Guid PanelProfile = new System.Guid(StringTable.ki(-700303757));
    private static readonly System.Guid ExtendedPanelProfile = new System.Guid(StringTable.ki(-700303834));
    private static readonly System.Guid AreaProfile = new System.Guid(StringTable.ki(-700303655));
    private static readonly System.Guid ZoneProfile = new System.Guid(StringTable.ki(-700303732));
    private static readonly System.Guid DefaultDgpProfile = new System.Guid(StringTable.ki(-700303705));
    private static readonly System.Guid DoorDgpProfile = new System.Guid(StringTable.ki(-700304038));
    private static readonly System.Guid AccessDgpProfile = new System.Guid(StringTable.ki(-700304115));
    private static readonly System.Guid AlternateAccessDgpProfile = new System.Guid(StringTable.ki(-700304096));
    private static readonly System.Guid RasReaderProfile = new System.Guid(StringTable.ki(-700303909));
    private static readonly System.Guid RasKeypadProfile = new System.Guid(StringTable.ki(-700303986));
    private static readonly System.Guid RasKeypadReaderProfile = new System.Guid(StringTable.ki(-700303967));
    private static readonly System.Guid ReaderProfile = new System.Guid(StringTable.ki(-700304300));
    private static readonly System.Guid OutputProfile = new System.Guid(StringTable.ki(-700304369));
    private static readonly System.Guid RasDoorProfile = new System.Guid(StringTable.ki(-700304350));
    private static readonly System.Guid UnassignedDoorProfile = new System.Guid(StringTable.ki(-700304171));
    private static readonly System.Guid DoorProfile = new System.Guid(StringTable.ki(-700304248));
    private static readonly System.Guid DoorType2Profile = new System.Guid(StringTable.ki(-700304221));
    private static readonly System.Guid DoorType3Profile = new System.Guid(StringTable.ki(-700304554));
    private UdPluginApi.Utilities.IUdFailureLog GetFailureLog() {
        return failureLog;
    }
    /// <summary>
    /// Writes every device in parent-before-child order: bus controller, central unit, expanders,
    /// doors, readers, arming stations, areas, zones, outputs. Children refer to parent identifiers
    /// produced by GetDeviceId, so the order matters only for readers of the document, not for the
    /// identifiers.
    /// </summary>
    internal void Write() {
        EvteTix.Utilities.PanelVersion version = ReadPanelVersion();
        System.Guid panelProfile;
        switch (mode) {
        case C4ExportWriter.C4ExportVariant.Version2:
            // Basic mode refuses panels whose protocol is 3000 or above and throws instead of
            // writing a partial document.
            if ((int)version.Protocol >= 3000) {
                throw new System.NotSupportedException(string.Format(FormatHelper.dm(), version.ToString()));
            }
            panelProfile = PanelProfile;
            break;
        case C4ExportWriter.C4ExportVariant.Version3:
        default:
            // Full mode picks the extended profile for any protocol above 1000; exactly 1000 still
            // gets the plain panel profile.
            panelProfile = (int)version.Protocol > 1000 ? ExtendedPanelProfile : PanelProfile;
            break;
        }
        // Read before the header is written so an unsupported addressing value fails early;
        // WriteZones throws for anything but 0 or 1.
        int zoneAddressing = ReadZoneAddressing();
        ZalvaRel.Export.C4BWriter.WriteDocumentHeader(writer);
        WriteBusController();
        WriteCentralUnit(panelProfile);
        WriteDgps();
        WriteDoors();
        WriteReaders();
        WriteArmingStations();
        WriteAreas();
        WriteZones(zoneAddressing);
        WriteOutputs();
        ZalvaRel.Export.C4BWriter.WriteDocumentFooter(writer);
    }
    /// <summary>
    /// With an account the namespace is derived from it, so repeated exports of the same panel give
    /// the same device identifiers. Without one a random namespace is used and every export
    /// produces new identifiers.
    /// </summary>
    private static System.Guid CreateIdNamespace(ZalvaRel.Export.IUdAppDeviceDataReader reader) {
        string account = reader.Account;
        if (!string.IsNullOrEmpty(account)) {
            return ZalvaRel.UdHash.CreateGuidFromName(new System.Guid(StringTable.ki(-700304631)), account);
        }
        return System.Guid.NewGuid();
    }
    /// <summary>
    /// Only a default, non-callback connection whose URI parses as a TCP address qualifies; null
    /// connections or URIs are rejected rather than thrown on.
    /// </summary>
    private bool IsDefaultTcpConnection(ZalvaRel.Export.IUdAppDeviceConnectionInfo connection) {
        string host;
        int port;
        return connection != null && connection.Uri != null && !connection.OHCallback && connection.Default && dataHelper.TryGetTcpIpAddress(connection.Uri, out host, out port);
    }
    /// <summary>
    /// Identifiers are name-based hashes of kind and number within the namespace, so the same kind
    /// and number always yield the same identifier; the cache only avoids rehashing.
    /// </summary>
    private System.Guid GetDeviceId(string kind, int number) {
        System.Collections.Generic.KeyValuePair<string, int> key = new System.Collections.Generic.KeyValuePair<string, int>(kind, number);
        System.Guid id;
        if (!idCache.TryGetValue(key, out id)) {
            id = ZalvaRel.UdHash.CreateGuidFromName(idNamespace, string.Format(StringTable.ki(-700304578), kind, number));
            idCache.Add(key, id);
        }
        return id;
    }
    private void WriteBusController() {
        string name = deviceData.Name;
        string location = deviceData.Location;
        if (string.IsNullOrEmpty(name)) {
            name = StringTable.ki(-700304447);
        }
        System.Guid parentId;
        switch (mode) {
        case C4ExportWriter.C4ExportVariant.Version2:
            parentId = BasicRootId;
            break;
        case C4ExportWriter.C4ExportVariant.Version3:
        default:
            parentId = FullRootId;
            break;
        }
        // The bus controller's identifier uses kind number 0; the central unit uses it as its
        // parent.
        ZalvaRel.Export.C4BWriter.WriteStartDevice(writer, GetDeviceId(StringTable.ki(-700304432), 0), parentId, BusControllerProfile, ZalvaRel.Export.C4BWriter.BusController, null, null, name);
        // The first qualifying connection wins if several are marked default.
        ZalvaRel.Export.IUdAppDeviceConnectionInfo connection = System.Linq.Enumerable.FirstOrDefault<ZalvaRel.Export.IUdAppDeviceConnectionInfo>(deviceData.EnumConnections(), IsDefaultTcpConnection);
        if (connection != null) {
            string host;
            int port;
            dataHelper.TryGetTcpIpAddress(connection.Uri, out host, out port);
            ZalvaRel.Export.C4BWriter.WriteProperty(writer, StringTable.ki(-700304387), host);
            // Port 32000 and 0 are left out, so the consumer falls back to its own default port.
            if (port != 32000 && port != 0) {
                ZalvaRel.Export.C4BWriter.WriteProperty(writer, StringTable.ki(-700304499), port.ToString());
            }
        }
        if (!string.IsNullOrEmpty(location)) {
            ZalvaRel.Export.C4BWriter.WriteProperty(writer, StringTable.ki(-700304512), location);
        }
        ZalvaRel.Export.C4BWriter.WriteEndDevice(writer);
    }
    /// <summary>
    /// A missing setting counts as addressing mode 0.
    /// </summary>
    private int ReadZoneAddressing() {
        return document.CreateNavigator().SelectSingleNode(StringTable.ki(-700304489))?.ValueAsInt ?? 0;
    }
    private EvteTix.Utilities.PanelVersion ReadPanelVersion() {
        return new EvteTix.Utilities.PanelVersion(document.CreateNavigator().SelectSingleNode(StringTable.ki(-700304791))?.Value);
    }
    private int ReadAccessMode() {
        return document.CreateNavigator().SelectSingleNode(StringTable.ki(-700304863))?.ValueAsInt ?? 0;
    }
    private int GetDgpType(int dgpNumber) {
        return document.CreateNavigator().SelectSingleNode(string.Format(StringTable.ki(-700304642), dgpNumber))?.ValueAsInt ?? 0;
    }
    private void WriteCentralUnit(System.Guid profile) {
        string name = deviceData.Name;
        string location = deviceData.Location;
        if (string.IsNullOrEmpty(name)) {
            name = StringTable.ki(-700305063);
        }
        ZalvaRel.Export.C4BWriter.WriteStartDevice(writer, GetDeviceId(StringTable.ki(-700305050), 0), GetDeviceId(StringTable.ki(-700304432), 0), profile, ZalvaRel.Export.C4BWriter.AlarmCentralUnit, null, null, name);
        if (!string.IsNullOrEmpty(location)) {
            ZalvaRel.Export.C4BWriter.WriteProperty(writer, StringTable.ki(-700304512), location);
        }
        ZalvaRel.Export.C4BWriter.WriteEndDevice(writer);
    }
    /// <summary>
    /// Expanders of type 5 get the door profile; types 8 and 10 depend on access mode (0 and 1 have
    /// their own profiles, anything else the default). All other types get the default profile.
    /// </summary>
    private void WriteDgps() {
        int accessMode = ReadAccessMode();
        System.Guid profile;
        foreach (System.Xml.XPath.XPathNavigator dgp in document.CreateNavigator().Select(StringTable.ki(-700305030))) {
            // Number, name and type nodes are required; a missing one throws a
            // NullReferenceException and aborts the export.
            int number = dgp.SelectSingleNode(StringTable.ki(-700305107)).ValueAsInt;
            string name = dgp.SelectSingleNode(StringTable.ki(-700305101)).Value;
            int type = dgp.SelectSingleNode(StringTable.ki(-700304942)).ValueAsInt;
            switch (type) {
            case 5:
                profile = DoorDgpProfile;
                break;
            case 8:
            case 10:
                if (accessMode == 0) {
                    profile = AccessDgpProfile;
                } else if (accessMode == 1) {
                    profile = AlternateAccessDgpProfile;
                } else {
                    profile = DefaultDgpProfile;
                }
                break;
            default:
                profile = DefaultDgpProfile;
                break;
            }
            ZalvaRel.Export.C4BWriter.WriteStartDevice(writer, GetDeviceId(StringTable.ki(-700304912), number), GetDeviceId(StringTable.ki(-700305050), 0), profile, ZalvaRel.Export.C4BWriter.Generic, number.ToString(), null, name);
            ZalvaRel.Export.C4BWriter.WriteProperty(writer, StringTable.ki(-700305014), number.ToString());
            ZalvaRel.Export.C4BWriter.WriteEndDevice(writer);
        }
    }
    /// <summary>
    /// Doors are only exported in Full mode.
    /// </summary>
    private void WriteDoors() {
        if (mode == C4ExportWriter.C4ExportVariant.Version2) {
            return;
        }
        System.Guid profile;
        int doorType, dgpType;
        int accessMode = ReadAccessMode();
        foreach (System.Xml.XPath.XPathNavigator door in document.CreateNavigator().Select(StringTable.ki(-700305008))) {
            System.Guid parentId;
            int number = door.SelectSingleNode(StringTable.ki(-700305107)).ValueAsInt;
            string name = door.SelectSingleNode(StringTable.ki(-700305340)).Value;
            int dgpNumber;
            // A door whose expander reference does not parse as a number hangs directly under the
            // central unit with the unassigned profile.
            if (int.TryParse(door.SelectSingleNode(StringTable.ki(-700305301)).Value, out dgpNumber)) {
                parentId = GetDeviceId(StringTable.ki(-700304912), dgpNumber);
                dgpType = GetDgpType(dgpNumber);
                if (!int.TryParse(door.SelectSingleNode(StringTable.ki(-700305403)).Value, out doorType)) {
                    doorType = 0;
                }
                switch (dgpType) {
                case 8:
                case 10:
                    // On type 8 or 10 expanders in access mode 1 the door is skipped entirely,
                    // matching WriteReaders, which skips all readers in that mode.
                    if (accessMode == 1) {
                        continue;
                    }
                    if (doorType == 2) {
                        profile = DoorType2Profile;
                    } else if (doorType == 3) {
                        profile = DoorType3Profile;
                    } else {
                        profile = DoorProfile;
                    }
                    break;
                default:
                    profile = DoorProfile;
                    break;
                }
            } else {
                parentId = GetDeviceId(StringTable.ki(-700305050), 0);
                profile = UnassignedDoorProfile;
            }
            ZalvaRel.Export.C4BWriter.WriteStartDevice(writer, GetDeviceId(StringTable.ki(-700305365), number), parentId, profile, ZalvaRel.Export.C4BWriter.Door, number.ToString(), null, name);
            ZalvaRel.Export.C4BWriter.WriteProperty(writer, StringTable.ki(-700305014), number.ToString());
            ZalvaRel.Export.C4BWriter.WriteEndDevice(writer);
        }
    }
    /// <summary>
    /// Readers exist only in Full mode and never in access mode 1.
    /// </summary>
    private void WriteReaders() {
        if (mode == C4ExportWriter.C4ExportVariant.Version2) {
            return;
        }
        if (ReadAccessMode() == 1) {
            return;
        }
        foreach (System.Xml.XPath.XPathNavigator reader in document.CreateNavigator().Select(StringTable.ki(-700305346))) {
            int readerNumber = reader.SelectSingleNode(StringTable.ki(-700305107)).ValueAsInt;
            string name = reader.SelectSingleNode(StringTable.ki(-700305172)).Value;
            // Sixteen readers per expander, four doors each: reader 21 gives expander (20/16)+1 =
            // 2 and door index (20%4)+1 = 1.
            int dgpNumber = (readerNumber - 1) / 16 + 1;
            if (GetDgpType(dgpNumber) == 5) {
                int doorIndex = (readerNumber - 1) % 4 + 1;
                string doorPath = string.Format(StringTable.ki(-700305267), dgpNumber, doorIndex);
                System.Xml.XPath.XPathNavigator doorNode = document.CreateNavigator().SelectSingleNode(doorPath);
                // A reader whose door is not configured is dropped, since it would have no parent.
                if (doorNode != null) {
                    int doorNumber = doorNode.SelectSingleNode(StringTable.ki(-700305107)).ValueAsInt;
                    ZalvaRel.Export.C4BWriter.WriteStartDevice(writer, GetDeviceId(StringTable.ki(-700301449), readerNumber), GetDeviceId(StringTable.ki(-700305365), doorNumber), ReaderProfile, ZalvaRel.Export.C4BWriter.IdentityReader, readerNumber.ToString(), null, name);
                    ZalvaRel.Export.C4BWriter.WriteProperty(writer, StringTable.ki(-700305014), readerNumber.ToString());
                    ZalvaRel.Export.C4BWriter.WriteEndDevice(writer);
                }
            }
        }
        foreach (System.Xml.XPath.XPathNavigator reader in document.CreateNavigator().Select(StringTable.ki(-700301564))) {
            int readerNumber = reader.SelectSingleNode(StringTable.ki(-700305107)).ValueAsInt;
            string name = reader.SelectSingleNode(StringTable.ki(-700305172)).Value;
            int dgpNumber = reader.SelectSingleNode(StringTable.ki(-700301375)).ValueAsInt;
            int dgpType = GetDgpType(dgpNumber);
            if (dgpType == 8 || dgpType == 10) {
                int doorIndex = reader.SelectSingleNode(StringTable.ki(-700301339)).ValueAsInt;
                string doorPath = string.Format(StringTable.ki(-700305267), dgpNumber, doorIndex);
                System.Xml.XPath.XPathNavigator doorNode = document.CreateNavigator().SelectSingleNode(doorPath);
                if (doorNode != null) {
                    int doorNumber = doorNode.SelectSingleNode(StringTable.ki(-700305107)).ValueAsInt;
                    // Combines door and reader number so readers on different doors with the same
                    // number get distinct identifiers, e.g. door 3 reader 2 becomes 3002. This
                    // holds while reader numbers stay below 1000.
                    int readerId = doorNumber * 1000 + readerNumber;
                    ZalvaRel.Export.C4BWriter.WriteStartDevice(writer, GetDeviceId(StringTable.ki(-700301449), readerId), GetDeviceId(StringTable.ki(-700305365), doorNumber), ReaderProfile, ZalvaRel.Export.C4BWriter.IdentityReader, readerNumber.ToString(), null, name);
                    ZalvaRel.Export.C4BWriter.WriteProperty(writer, StringTable.ki(-700305014), readerNumber.ToString());
                    ZalvaRel.Export.C4BWriter.WriteEndDevice(writer);
                }
            }
        }
    }
    /// <summary>
    /// The model number chooses profile and class; unknown models are treated as combined keypad
    /// and reader.
    /// </summary>
    private void WriteArmingStations() {
        int model;
        System.Guid profile, deviceClass;
        foreach (System.Xml.XPath.XPathNavigator station in document.CreateNavigator().Select(StringTable.ki(-700301435))) {
            int number = station.SelectSingleNode(StringTable.ki(-700305107)).ValueAsInt;
            string name = station.SelectSingleNode(StringTable.ki(-700301383)).Value;
            model = station.SelectSingleNode(StringTable.ki(-700301736)).ValueAsInt;
            switch (model) {
            case 1110000:
            case 1110009:
            case 1111000:
            case 1111009:
            case 1130000:
            case 1151000:
                profile = RasKeypadProfile;
                deviceClass = ZalvaRel.Export.C4BWriter.Keyboard;
                break;
            case 1115000:
            case 1115009:
            case 1116000:
            case 1116009:
            case 1135000:
            case 1156000:
            case 1161000:
            case 1197000:
                profile = RasKeypadReaderProfile;
                deviceClass = ZalvaRel.Export.C4BWriter.KeyboardAndIdentityReader;
                break;
            case 1160000:
            case 1190000:
            case 1192000:
                profile = RasReaderProfile;
                deviceClass = ZalvaRel.Export.C4BWriter.IdentityReader;
                break;
            default:
                profile = RasKeypadReaderProfile;
                deviceClass = ZalvaRel.Export.C4BWriter.KeyboardAndIdentityReader;
                break;
            }
            // Basic mode hangs stations under the central unit; Full mode hangs them under their
            // door. Other modes write nothing.
            switch (mode) {
            case C4ExportWriter.C4ExportVariant.Version2:
                ZalvaRel.Export.C4BWriter.WriteStartDevice(writer, GetDeviceId(StringTable.ki(-700301698), number), GetDeviceId(StringTable.ki(-700305050), 0), profile, deviceClass, number.ToString(), null, name);
                ZalvaRel.Export.C4BWriter.WriteProperty(writer, StringTable.ki(-700305014), number.ToString());
                ZalvaRel.Export.C4BWriter.WriteEndDevice(writer);
                break;
            case C4ExportWriter.C4ExportVariant.Version3:
                System.Guid doorId = GetRasDoorId(number, name);
                ZalvaRel.Export.C4BWriter.WriteStartDevice(writer, GetDeviceId(StringTable.ki(-700301698), number), doorId, profile, deviceClass, number.ToString(), null, name);
                ZalvaRel.Export.C4BWriter.WriteProperty(writer, StringTable.ki(-700305014), number.ToString());
                ZalvaRel.Export.C4BWriter.WriteEndDevice(writer);
                break;
            }
        }
    }
    /// <summary>
    /// Returns the configured door for the station if there is one. Otherwise it writes a synthetic
    /// door under the central unit first, so the station's parent exists in the document.
    /// </summary>
    private System.Guid GetRasDoorId(int rasNumber, string name) {
        string doorPath = string.Format(StringTable.ki(-700301712), rasNumber);
        System.Xml.XPath.XPathNavigator doorNode = document.CreateNavigator().SelectSingleNode(doorPath);
        if (doorNode != null) {
            return GetDeviceId(StringTable.ki(-700305365), doorNode.ValueAsInt);
        }
        System.Guid doorId = GetDeviceId(StringTable.ki(-700301591), rasNumber);
        ZalvaRel.Export.C4BWriter.WriteStartDevice(writer, doorId, GetDeviceId(StringTable.ki(-700305050), 0), RasDoorProfile, ZalvaRel.Export.C4BWriter.Door, rasNumber.ToString(), null, name);
        ZalvaRel.Export.C4BWriter.WriteProperty(writer, StringTable.ki(-700305014), rasNumber.ToString());
        ZalvaRel.Export.C4BWriter.WriteEndDevice(writer);
        return doorId;
    }
    /// <summary>
    /// Areas with no members are not exported.
    /// </summary>
    private void WriteAreas() {
        foreach (System.Xml.XPath.XPathNavigator area in document.CreateNavigator().Select(StringTable.ki(-700301571))) {
            int number = area.SelectSingleNode(StringTable.ki(-700305107)).ValueAsInt;
            System.Xml.XPath.XPathNodeIterator members;
            string name = area.SelectSingleNode(StringTable.ki(-700301679)).Value;
            string membersPathFormat = StringTable.ki(-700301641);
            members = document.CreateNavigator().Select(string.Format(membersPathFormat, number));
            if (members != null && members.Count > 0) {
                ZalvaRel.Export.C4BWriter.WriteStartDevice(writer, GetDeviceId(StringTable.ki(-700302044), number), GetDeviceId(StringTable.ki(-700305050), 0), AreaProfile, ZalvaRel.Export.C4BWriter.Group, number.ToString(), null, name);
                ZalvaRel.Export.C4BWriter.WriteProperty(writer, StringTable.ki(-700305014), number.ToString());
                ZalvaRel.Export.C4BWriter.WriteEndDevice(writer);
            }
        }
    }
    private void WriteZones(int addressing) {
        int dgpNumber, zoneNumber;
        foreach (System.Xml.XPath.XPathNavigator zone in document.CreateNavigator().Select(StringTable.ki(-700302017))) {
            zoneNumber = zone.SelectSingleNode(StringTable.ki(-700305107)).ValueAsInt;
            System.Collections.Generic.List<System.Guid> areaIds;
            System.Xml.XPath.XPathNodeIterator areas;
            int areaNumber;
            string name = zone.SelectSingleNode(StringTable.ki(-700301869)).Value;
            areaIds = new System.Collections.Generic.List<System.Guid>();
            string areasPathFormat = StringTable.ki(-700301839);
            areas = document.CreateNavigator().Select(string.Format(areasPathFormat, zoneNumber));
            string dgpPathFormat;
            // Area references that point to no existing area are ignored, so a zone never names a
            // missing group.
            if (areas != null) {
                foreach (System.Xml.XPath.XPathNavigator area in areas) {
                    areaNumber = area.ValueAsInt;
                    string areaPath = string.Format(StringTable.ki(-700302234), areaNumber);
                    if (document.CreateNavigator().SelectSingleNode(areaPath) != null) {
                        areaIds.Add(GetDeviceId(StringTable.ki(-700302044), areaNumber));
                    }
                }
            }
            switch (addressing) {
            case 0:
                // Addressing 0 maps zones 17 to 976 onto expanders, 32 per expander: zone 50 gives
                // (33/32)+1 = 2. Zones outside that range belong to the central unit.
                dgpNumber = zoneNumber >= 17 && zoneNumber <= 976 ? (zoneNumber - 17) / 32 + 1 : 0;
                break;
            case 1:
                dgpNumber = zone.SelectSingleNode(StringTable.ki(-700302288)).ValueAsInt == 4 ? zone.SelectSingleNode(StringTable.ki(-700302127)).ValueAsInt : 0;
                break;
            default:
                throw new System.NotSupportedException();
            }
            dgpPathFormat = StringTable.ki(-700302094);
            // If the computed expander does not exist, the zone falls back to the central unit
            // instead of referring to a missing parent.
            if (dgpNumber > 0 && document.CreateNavigator().SelectSingleNode(string.Format(dgpPathFormat, dgpNumber)) == null) {
                dgpNumber = 0;
            }
            // A null area list, not an empty one, is passed when the zone belongs to no exported
            // area.
            ZalvaRel.Export.C4BWriter.WriteStartDevice(writer, GetDeviceId(StringTable.ki(-700302525), zoneNumber), GetDeviceId(dgpNumber > 0 ? StringTable.ki(-700304912) : StringTable.ki(-700305050), dgpNumber), ZoneProfile, ZalvaRel.Export.C4BWriter.Detector, zoneNumber.ToString(), areaIds.Count > 0 ? areaIds : null, name);
            ZalvaRel.Export.C4BWriter.WriteProperty(writer, StringTable.ki(-700305014), zoneNumber.ToString());
            ZalvaRel.Export.C4BWriter.WriteEndDevice(writer);
        }
    }
    private void WriteOutputs() {
        int parentNumber, number;
        string parentKind;
        foreach (System.Xml.XPath.XPathNavigator output in document.CreateNavigator().Select(StringTable.ki(-700302506))) {
            number = output.SelectSingleNode(StringTable.ki(-700305107)).ValueAsInt;
            string name = output.SelectSingleNode(StringTable.ki(-700302588)).Value;
            string dgpPathFormat, rasPathFormat;
            // Outputs 17 to 976 follow the zone layout, 32 per expander; outputs 1001 to 1256
            // belong to arming stations, 8 each: output 1009 gives station 2. Everything else, and
            // any missing parent, falls back to the central unit.
            if (number >= 17 && number <= 976) {
                parentKind = StringTable.ki(-700304912);
                parentNumber = (number - 17) / 32 + 1;
                dgpPathFormat = StringTable.ki(-700302094);
                if (parentNumber > 0 && document.CreateNavigator().SelectSingleNode(string.Format(dgpPathFormat, parentNumber)) == null) {
                    parentKind = StringTable.ki(-700305050);
                    parentNumber = 0;
                }
            } else if (number >= 1001 && number <= 1256) {
                parentKind = StringTable.ki(-700301698);
                parentNumber = (number - 1001) / 8 + 1;
                rasPathFormat = StringTable.ki(-700302549);
                if (parentNumber > 0 && document.CreateNavigator().SelectSingleNode(string.Format(rasPathFormat, parentNumber)) == null) {
                    parentKind = StringTable.ki(-700305050);
                    parentNumber = 0;
                }
            } else {
                parentKind = StringTable.ki(-700305050);
                parentNumber = 0;
            }
            ZalvaRel.Export.C4BWriter.WriteStartDevice(writer, GetDeviceId(StringTable.ki(-700302347), number), GetDeviceId(parentKind, parentNumber), OutputProfile, ZalvaRel.Export.C4BWriter.Relay, number.ToString(), null, name);
            ZalvaRel.Export.C4BWriter.WriteProperty(writer, StringTable.ki(-700305014), number.ToString());
            int link;
            if (TryGetOutputLink(number, out link)) {
                ZalvaRel.Export.C4BWriter.WriteProperty(writer, StringTable.ki(-700302454), link.ToString());
            }
            ZalvaRel.Export.C4BWriter.WriteEndDevice(writer);
        }
    }
    /// <summary>
    /// Checks four slots of the output's configuration for the expected value pair and takes the
    /// link from the first matching slot. Only links 1 to 255 count.
    /// </summary>
    private bool TryGetOutputLink(int outputNumber, out int link) {
        System.Xml.XPath.XPathNavigator config;
        try {
            string expectedFirst, expectedSecond;
            string outputPath = string.Format(StringTable.ki(-700302440), outputNumber);
            System.Xml.XPath.XPathNavigator output = document.CreateNavigator().SelectSingleNode(outputPath);
            string configPath = string.Format(StringTable.ki(-700302736), output.ValueAsInt);
            config = document.CreateNavigator().SelectSingleNode(configPath);
            expectedFirst = StringTable.ki(-700302636);
            expectedSecond = StringTable.ki(-700302611);
            if (System.StringComparer.Ordinal.Equals(config.SelectSingleNode(StringTable.ki(-700302619)).Value, expectedFirst) && System.StringComparer.Ordinal.Equals(config.SelectSingleNode(StringTable.ki(-700302692)).Value, expectedSecond)) {
                link = config.SelectSingleNode(StringTable.ki(-700302660)).ValueAsInt;
                return link >= 1 && link <= 255;
            }
            if (System.StringComparer.Ordinal.Equals(config.SelectSingleNode(StringTable.ki(-700303016)).Value, expectedFirst) && System.StringComparer.Ordinal.Equals(config.SelectSingleNode(StringTable.ki(-700302985)).Value, expectedSecond)) {
                link = config.SelectSingleNode(StringTable.ki(-700303081)).ValueAsInt;
                return link >= 1 && link <= 255;
            }
            if (System.StringComparer.Ordinal.Equals(config.SelectSingleNode(StringTable.ki(-700303053)).Value, expectedFirst) && System.StringComparer.Ordinal.Equals(config.SelectSingleNode(StringTable.ki(-700302870)).Value, expectedSecond)) {
                link = config.SelectSingleNode(StringTable.ki(-700302966)).ValueAsInt;
                return link >= 1 && link <= 255;
            }
            if (System.StringComparer.Ordinal.Equals(config.SelectSingleNode(StringTable.ki(-700302938)).Value, expectedFirst) && System.StringComparer.Ordinal.Equals(config.SelectSingleNode(StringTable.ki(-700303267)).Value, expectedSecond)) {
                link = config.SelectSingleNode(StringTable.ki(-700303235)).ValueAsInt;
                return link >= 1 && link <= 255;
            }
            link = 0;
            return false;
        } catch (System.Exception ex) {
            if (GetFailureLog().LogOn) {
                GetFailureLog().Write(string.Format(StringTable.ki(-700303335), outputNumber, ex));
            }
            link = 0;
            return false;
        }
    }
}
