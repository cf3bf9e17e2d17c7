/*
 * Shared definitions and small helpers: enums that number device kinds, classes, event sources,
 * event categories and control states; plain data holders for credentials, status reports and
 * pictures; a WinForms check list that tracks the ids of checked location items; a modal wait
 * dialog that runs a delegate on a worker thread and rethrows its failure on the caller's thread;
 * a reader for JSON firmware details; a binary file serializer; and an XHTML pass that copies a
 * document while replacing text nodes with localized resource strings. The check list keeps its id
 * list in step with the boxes through ItemCheck and SelectedIndexChanged, so UpdateList must fill
 * it before any box is checked. WaitForm.Run is the only path that starts a worker: the thread
 * starts once the dialog is shown and closes the dialog through Invoke when it ends.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Drawing.Design;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Resources;
using System.Runtime.Serialization.Formatters.Binary;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using System.Xml;
using ZalvaRel.Extensions;
using UdPluginApi.Utilities;
using Newtonsoft.Json.Linq;

namespace ZENBEZA.Utilities
{
    /// <summary>
    /// Many names here are aliases that share one value, for example DGP, Dgp and DgpDev are all 3.
    /// Enum.ToString or Enum.GetName on such a value returns one of the aliased names, not
    /// necessarily the one that was written. A switch over this enum can't have separate cases for
    /// two aliases, because duplicate case labels don't compile. The default value, 0, is ZonesDev,
    /// not Unknown.
    /// </summary>
    public enum ZENBEZADevices
    {
        ZonesDev = 0,
        AreasDev = 1,
        UserGrpDev = 2,
        DgpDev = 3,
        DGPZoneSensor = 5,
        WirelessDGP = 6,
        PanelDev = 8,
        RasDev = 9,
        CSDev = 10,
        PCConnDev = 11,
        PathOptDev = 12,
        SiaEventsDev = 13,
        OutputDev = 14,
        FilterDev = 15,
        UserDev = 16,
        SystemDev = 17,
        LogDev = 18,
        TriggerDev = 19,
        CalendarDev = 20,
        ActionDev = 21,
        ActionListDev = 22,
        ExceptionDev = 23,
        ScheduleDev = 24,
        FobDev = 25,
        CameraDev = 26,
        AreaGroupsDev = 32,
        RegionDev = 35,
        DoorDev = 36,
        DoorGroupDev = 37,
        ScheduleDev3 = 38,
        SpecialDayDev = 39,
        SpecialDayCalendarDev = 40,
        ReaderDev = 41,
        NotifyDev = 43,
        DGP_EUDC = 44,
        /// <summary>
        /// Relay is 60 and DGP2 and DGP3 follow it at 61 and 62, so the numbers from 60 to 62 are
        /// taken before Timer starts at 63.
        /// </summary>
        EUDC_DoorAccesses = 45,
        EUDC_ASSIGNEDDGP = 46,
        EUDC_ASSIGNEDRAS = 47,
        FloorDev = 48,
        FloorGroupDev = 49,
        ATS1290  = 50,
        VdsChannelMappingsDev = 51,
        EUDC_LiftDev = 52,
        LanBuses = 53,
        LFC300_Fast = 54,
        LFC300_3_0_Slow = 55,
        LFC300_1_4_2_2_3_1 = 56,
        CPD300 = 57,
        CPD400 = 58,
        CPD500 = 59,
        // Named by 036's dialogs; their numbers are not in the tree (written here, after the others).
        Relay = 60,
        // The DGP kinds DeviceSqlHelper keys together (036); DGP is the DGP device above.
        DGP = DgpDev,
        DGP2 = 61,
        DGP3 = 62,
        // The panel's own devices and modules 038's PanelDeviceCache (command and control) keys its status by; their
        // numbers are not in the tree (written here, after the others, clear of the numbers above).
        Panel = 100,
        PanelCpu = 101,
        PanelAm20 = 102,
        PanelSdiOption = 103,
        PanelRearInputsOutputOption = 104,
        PanelHistory = 105,
        AfdaModule = 106,
        NfpaInterfaceModule = 107,
        ExternalMapModuleP1 = 108,
        ExternalMapModuleP3 = 109,
        ExternalMapModuleP5 = 110,
        ExternalMapModuleP7 = 111,
        ExternalMapModuleP9 = 112,
        ExternalMapModuleP11 = 113,
        ExternalMapModuleP13 = 114,
        ExternalMapModuleP15 = 115,
        ExternalMapModuleP17 = 116,
        ExternalMapModuleP19 = 117,
        ExternalMapModuleP21 = 118,
        ExternalMapModuleP23 = 119,
        ExternalMapModuleP25 = 120,
        ExternalMapModuleP27 = 121,
        ExternalMapModuleP29 = 122,
        // Named by 036's calendar code (CalendarEnumMapper, FunctionDeviceMap, FunctionScheduleBuilder,
        // CalendarEventGateway) and ZenbezaDeviceNames: the kinds above under the calendar's names
        // (FunctionDeviceMap pairs area 1, keypad 9, user group 2, output 19, door 36, door group 37),
        // then the ones the tree gives no number (written here, after the others).
        Area = AreasDev,
        Keypad = RasDev,
        Usergroup = UserGrpDev,
        Output = TriggerDev,
        Door = DoorDev,
        DoorGroup = DoorGroupDev,
        System = SystemDev,
        Schedule = ScheduleDev,
        FunctionDefinitionScheduling = ScheduleDev3,
        FunctionDefinitionSpecialDayCalendar = SpecialDayCalendarDev,
        /// <summary>
        /// Timer through BOX run from 63 to 70, and ZENBEZASchedule starts right after them at 71.
        /// Any new explicit number must stay clear of that run.
        /// </summary>
        Timer = 63,
        Counter = 64,
        TENANT = 65,
        COMMON = 66,
        VEHICLE = 67,
        ELEVATOR = 68,
        SCANNER = 69,
        BOX = 70,
        // Named by 036's ContextMenuActions (a zone's device row) and DeviceConfigurator: the zone
        // device above, as EventLogUtils maps the zone class.
        Zone = ZonesDev,
        // The definition types 036's ScheduleBuilder reads a schedule's days, exact time intervals,
        // groups and output groups by (by name; numbers not in the tree, written here after the others).
        ZENBEZASchedule = 71,
        ZENBEZAExactTimeinterval = 72,
        ZENBEZAGroups = 73,
        ZENBEZAGroupsOut = 74,
        // Named by 036's LookupTables, the kinds with their own config names;
        // no tree gives them a number, so they are written after the others.
        Spirix = 123,
        SyncSwitcher = 124,
        IEEE1394_AV = 125,
        Virtual_HDCAM_SR = 126,
        COM_221 = 127,
        ives_GPIInterface_1_ = 128,
        VLevel = 129,
        // Named by 036's EventDisplayEditor, the event mapping whose row it deletes after an edit; no tree gives it
        // a number, so it is written after the others.
        CDC8 = 130,
        // Named by 036's configuration editor service and device hooks (DeviceConfigService, DeviceConfigurator),
        // kinds of another version of the code base; their numbers are not in the tree (written after the others,
        // each its own value: the editor compares their names with a device's DevType).
        LoopDevice = 131,
        // The configurator's name for the DGP kind (its DGP rows are deleted under DGP's key, DeviceSqlHelper.GetDeviceKey).
        Dgp = DGP,
        Terminal = 133,
        PointDevice = 134,
        CDC4Device = 135,
        User = 136,
        Input = 137,
        VisualReport = 138,
        Trigger = 139,
        QuickButtonDevice = 140,
        OutputModule = 141,
        DataMiner = 142,
        CircuitPath = 143,
        CircuitElement = 144,
        ApplicationPoint = 145,
        ApertureArray = 146,
        AnalyticsReport = 147,
        UserGroup = 148,
        NACSystem = 149,
        ModemModule = 150,
        LoopElement = 151,
        LEDModule = 152,
        JunctionBox = 153,
        DIALModule = 154,
        DIALCard = 155,
        CommPath = 156,
        AccessGroup = 157,
        // Named by 036's SettingsForm: the analogue-input cards whose device data it clears.
        AiDevices = 158,
        // ZENBEZA 038 (UserControlProxy): the panel's regions, which a user may be put in.
        LocalizationSettings = AiDevices + 1,
        // ZENBEZA 038 (PanelPollingSession): the access-control controller, whose linked records a
        // changed controller id or relay setting removes.
        Controller,
        // ZENBEZA 036 (the WPF report designer's view models): the report tree's grouping nodes and the
        // device kind whose nodes can't be deleted.
        Cluster,
        /// <summary>
        /// Implicit values count up from the last explicit one: LocalizationSettings is 159,
        /// Controller 160, Cluster 161, ClusterGroup 162 and MMPTIP 163. Putting a new name inside
        /// this run shifts every value after it.
        /// </summary>
        ClusterGroup,
        MMPTIP,
        // ZENBEZA command & control (035): the device types its controls report under and its view router
        // (ControlHost2) keys its windows by; the area controls (set, confirm, reset) report under the
        // security panel the router keys the area windows by, the camera controls under the camera's.
        // Then the CDC view's, the CDC device controller's, the reporter's and the location loader's kinds.
        // Their numbers are not in the tree (written here, after the others).
        SecurityPanel = MMPTIP + 1,
        /// <summary>
        /// ASIK55, AloneArea and ControlArea all equal SecurityPanel (164), so code that compares
        /// these kinds can't tell them apart.
        /// </summary>
        ASIK55 = SecurityPanel,
        AloneArea = SecurityPanel,
        ControlArea = SecurityPanel,
        /// <summary>
        /// CameraPTZ is 165, and the three names after it are 166, 167 and 168.
        /// </summary>
        CameraPTZ = SecurityPanel + 1,
        ElevatorDevice,
        LocalNetworkConfiguration,
        MiddlewareDevice,
        // The CDC window's kind: the CDC device type (44) its controller (CdcDeviceController) reports under.
        Clock = DGP_EUDC,
        /// <summary>
        /// PIRWithCamera is MiddlewareDevice + 2, which is 170, so 169 is left unnamed.
        /// PowerpackLink shares 170.
        /// </summary>
        PIRWithCamera = MiddlewareDevice + 2,
        PowerpackLink = PIRWithCamera,
        /// <summary>
        /// From Firmware (171) the run counts up without gaps: TestCall is 172, CDCDGP is 188,
        /// eTiltDevice is 199, Lists is 200 and EventLog is 210. Adding a name anywhere in this run
        /// renumbers everything below it.
        /// </summary>
        Firmware = PIRWithCamera + 1,
        TestCall,
        SignalReceiver,
        KKeypad,
        MKeypad,
        AZ,
        Areas,
        BUA,
        CCU3,
        CUA,
        DOR,
        DORDevices,
        Doors,
        Exit,
        GMU,
        Readers,
        Vouchers,
        CDCDGP,
        CDCDoor,
        CDCFloor,
        CDCLift,
        CDCRAS,
        eFiberAlarm,
        eModule,
        eNSTD,
        eNetworkDevice,
        ePirCam,
        eSmartLoop321Eol,
        eTiltDevice,
        // The command and control view's kinds (035's CommandControlView, joined from EvteTix 011): the
        // entities it lists its own way and the commands it sends for the panel itself.
        Lists,
        EntryExit,
        Terminals,
        PalletTrays,
        DualInterlock,
        CardReader,
        ReaderConfig,
        /// <summary>
        /// Unknown takes the value 207 from the run above. It is not 0, so an uninitialized field
        /// of this enum reads as ZonesDev, not Unknown.
        /// </summary>
        Unknown,
        WIN,
        General,
        EventLog,
    }

    public delegate void ControlLearnCard_LearnCardDelegate(int user, byte[] cardData);
    public delegate bool ControlLearnCard_NewCardDelegate(int deviceClassId, int deviceId, byte[] cardData);

    /// <summary>
    /// The Editor attribute makes property grids edit values of this type with
    /// RemoteCredentialsEditor. ToString returns Login, so the grid shows the login name, or
    /// nothing while Login is null.
    /// </summary>
    [Editor(typeof(RemoteCredentialsEditor), typeof(UITypeEditor))]
    public sealed class RemoteCredentials
    {
        private string m_login;

        public RemoteCredentials() { }

        public string  Login
        {
            get
            {
                return m_login;
            }
            set
            {
                m_login = value;
            }
        }

        /// <summary>
        /// Salt and Hash are stored exactly as assigned; nothing in this class derives one from the
        /// other or from Login.
        /// </summary>
        public byte[] Salt  
        {
            get;
            set;
        }

        public byte[] Hash 
        {
            get;
            set;
        }

        public override string ToString()
        {
            return Login;
        }
    }


    public class WirelessSensorData
    {
        private string m_caption;

        /// <summary>
        /// The value is nullable, so null is a separate state from a reading of 0.
        /// </summary>
        private int? m_rssi;

        public WirelessSensorData()
        { }

        [LocalizedDisplayName("LOCATION")]
        public string Caption 
        {
            get
            {
                return m_caption;
            }
            set
            {
                m_caption = value;
            }
        }

        public int? RSSI
        {
            get
            {
                return m_rssi;
            }
            set
            {
                m_rssi = value;
            }
        }
    }

    public enum DiagnosticsReportType
    {
        None = 0,

        Devices = 1,

        Data = 2,
    } // end of enum DiagnosticsReportType

    /// <summary>
    /// Only Id, Default and Show survive binary serialization. The name field is marked
    /// NonSerialized, so after a round trip Name and ToString are null.
    /// </summary>
    [Serializable()]
    public class StatusData : ICloneable
    {
        /// <summary>
        /// Because this field is NonSerialized, a deserialized copy has to get its display name set
        /// again.
        /// </summary>
        [NonSerialized]
        private string m_name;

        public StatusData()
        {          
        }
        
        public StatusData(string id, string name, bool def, bool show)
        {
            Id = id;
            Name = name;
            Default = def;
            Show = show;
        }

        public string Id { get; set; }

        public string Name
        {
            get
            {
                return m_name;
            }

            set
            {
                m_name = value;
            }
        }

        public bool Default { get; set; }

        public bool Show { get; set; }

        public override string ToString()
        {   
            return Name;
        }

        /// <summary>
        /// Clone copies all four values, Name included, so a clone keeps its display name where a
        /// serialized copy loses it.
        /// </summary>
        public object Clone()
        {
            return new StatusData(Id, Name, Default, Show);
        }
    }

    [Serializable()]
    public class StatusDeviceData : ICloneable
    {
        public StatusDeviceData()
        {
        }

        public int Id { get; set; }

        public string Name { get; set; }

        public int Min { get; set; }

        public int Max { get; set; }

        public string TableName { get; set; }
        
        public string IndexField { get; set; }

        public string NameField { get; set; }

        public int ReportId { get; set; }

        public List<StatusData> DeviceStatusList { get; set; }

        public List<RecordData> DeviceList { get; set; }

        public List<LocationData> LocationList { get; set; }

        public IList<IdName> CommandList { get; set; }

        /// <summary>
        /// Returns null when there is no DeviceList. Otherwise it returns the Index of each row
        /// whose Show is true, in list order. For example, rows (3, shown), (5, hidden) and (7,
        /// shown) give [3, 7]; if no row is shown, the result is an empty array.
        /// </summary>
        public int[] GetFilteredDevices
        {
            get
            {
                if (DeviceList == null)
                {
                    return null;
                }
                
                List<int> ids = new List<int>();
                foreach (RecordData di in DeviceList)
                {
                    if (di.Show)
                        ids.Add(di.Index);
                }

                return ids.ToArray(); 
            }
        }

        /// <summary>
        /// DeviceList, LocationList and CommandList are shared with the clone, so changing a row's
        /// Show through either object affects both. DeviceStatusList is copied item by item through
        /// StatusData.Clone, so the status flags are independent. DeviceStatusList must not be
        /// null, because the loop enumerates it directly.
        /// </summary>
        public object Clone()
        {
            StatusDeviceData sdd = new StatusDeviceData();
            sdd.Id = Id;
            sdd.IndexField = IndexField;
            sdd.Name = Name;
            sdd.Max = Max;
            sdd.Min = Min;
            sdd.TableName = TableName;
            sdd.NameField = NameField;
            sdd.ReportId = ReportId;
            sdd.DeviceList = DeviceList;
            sdd.DeviceStatusList = new List<StatusData>();
            sdd.LocationList = LocationList;
            sdd.CommandList = CommandList;
            foreach (StatusData sd in DeviceStatusList)
            {
                sdd.DeviceStatusList.Add(sd.Clone() as StatusData);
            }
            return sdd;
        }        
    }

    public class ToolStripCheckList : UserControl
    {
        /// <summary>
        /// This list is built in code rather than by the designer, and it is placed relative to the
        /// select-all button after InitializeComponent has laid out that button from resources.
        /// </summary>
        private CheckedListBox m_checkedList;

        /// <summary>
        /// Holds the Id of each checked LocationItemData. It is rebuilt in row order by
        /// UpdateSelection and changed one id at a time by OnItemCheck.
        /// </summary>
        private List<int> m_selectedItems;

        /// <summary>
        /// This is the caller's own list, set by UpdateList. Row i of the check list must be
        /// m_items[i], because both handlers index it by row.
        /// </summary>
        private List<LocationItemData> m_items;

        private System.ComponentModel.IContainer components;

        private Button m_btnSelectAll;

        private Button m_btnDeselectAll;

        public ToolStripCheckList()
        {
            // InitializeComponent must run first, because the placement below reads
            // m_btnSelectAll's location and height.
            InitializeComponent();

            m_checkedList = new CheckedListBox();
            m_selectedItems = new List<int>();

            // WinForms raises ItemCheck before the box changes state, which is why OnItemCheck
            // reads NewValue. SelectedIndexChanged then rebuilds the whole list from the actual
            // states.
            m_checkedList.SelectedIndexChanged += OnSelectedIndexChanged;
            m_checkedList.ItemCheck += OnItemCheck;
            m_checkedList.CheckOnClick = true;
            Point loc = m_btnSelectAll.Location;
            // The list sits 2 pixels below the select-all button, at the button's left edge.
            m_checkedList.Location = new Point(loc.X, loc.Y + m_btnSelectAll.Height + 2);
            m_checkedList.Width = 200;
            m_checkedList.Height = 200;

            this.Controls.Add(m_checkedList);
        }

        /// <summary>
        /// Returns the live list, not a copy, so a caller that changes it also changes what
        /// GetSelectedItems reports.
        /// </summary>
        public List<int> SelectedItems
        {
            get
            {
                return m_selectedItems;
            }
        }

        /// <summary>
        /// Each selected id is mapped back to its item with Find, which takes the first item whose
        /// Id matches. If an id is not in m_items, its slot holds null. If nothing is selected, the
        /// result is an empty array and m_items is never touched.
        /// </summary>
        public LocationItemData[] GetSelectedItems
        {
            get
            {
                LocationItemData[] selItems = new LocationItemData[m_selectedItems.Count];
                int nIdx = 0;
                foreach (int id in m_selectedItems)
                {
                    selItems[nIdx++] = m_items.Find(lid => lid.Id == id);
                }
                return selItems;
            }
        }

        /// <summary>
        /// Reads the check states directly rather than m_selectedItems, and uses each item's
        /// ToString. It then trims the trailing separator. For example, "A" and "B" checked give
        /// "A; B"; nothing checked gives an empty string; a single empty caption gives "; ",
        /// because its length is only 2.
        /// </summary>
        public string GetSelectedCaptions()
        {
            StringBuilder sb = new StringBuilder();
            for (int i = 0; i < m_checkedList.Items.Count; i++)
            {
                if (m_checkedList.GetItemCheckState(i) == CheckState.Checked)
                {
                    sb.Append(m_checkedList.Items[i].ToString());
                    sb.Append("; ");
                }
            }
            if (sb.Length > 2)
            {
                sb.Remove(sb.Length - 2, 2);
            }

            return sb.ToString();
        }

        /// <summary>
        /// Only the visible rows are removed. m_items and the selected ids stay as they are until
        /// UpdateList is called.
        /// </summary>
        public void Clear()
        {
            m_checkedList.Items.Clear();
        }

        /// <summary>
        /// The item list is cleared before m_items is replaced. New rows show
        /// LocationItemData.ToString and start unchecked, and the selected ids are emptied to
        /// match.
        /// </summary>
        public void UpdateList(List<LocationItemData> checkList)
        {
            m_checkedList.Items.Clear();

            m_items = checkList;
            
            foreach (LocationItemData lid in checkList)
                m_checkedList.Items.Add(lid);

            m_selectedItems.Clear();
            m_checkedList.Refresh();
        }

        /// <summary>
        /// Each SetItemCheckState call raises ItemCheck and updates the ids one at a time.
        /// UpdateSelection then rebuilds them in row order so they match the boxes exactly.
        /// </summary>
        public void ChangeSelectedList(CheckState state)
        {
            for (int i = 0; i < m_checkedList.Items.Count; i++)
            {
                m_checkedList.SetItemCheckState(i, state);
            }

            UpdateSelection();
        }



        /// <summary>
        /// Rebuilds the ids from row states. This depends on row i matching m_items[i].
        /// </summary>
        private void UpdateSelection()
        {
            m_selectedItems.Clear();

            for (int i = 0; i < m_checkedList.Items.Count; i++)
            {
                if (m_checkedList.GetItemCheckState(i) == CheckState.Checked)
                {
                    LocationItemData ld = m_items[i];
                    m_selectedItems.Add(ld.Id);
                }
            }
        }

        private void OnSelectedIndexChanged(object x, EventArgs y)
        {
            UpdateSelection();
        }

        /// <summary>
        /// Removing before adding keeps at most one copy of the id. For example, checking the row
        /// for id 7 twice still leaves a single 7. Ids added here follow the order of clicks, not
        /// row order.
        /// </summary>
        private void OnItemCheck(object x, ItemCheckEventArgs y)
        {
            LocationItemData ld = m_items[y.Index];
            m_selectedItems.Remove(ld.Id);
            if (y.NewValue == CheckState.Checked)
                m_selectedItems.Add(ld.Id);
        }

        private void OnSelectAllClick(object x, EventArgs y)
        {
            ChangeSelectedList(CheckState.Checked);
        }

        private void OnDeselectAllClick(object x, EventArgs y)
        {
            ChangeSelectedList(CheckState.Unchecked);
            UpdateSelection();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ToolStripCheckList));
            this.m_btnSelectAll = new System.Windows.Forms.Button();
            this.m_btnDeselectAll = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // m_btnSelectAll
            // 
            resources.ApplyResources(this.m_btnSelectAll, "m_btnSelectAll");
            this.m_btnSelectAll.Name = "m_btnSelectAll";
            this.m_btnSelectAll.UseVisualStyleBackColor = true;
            this.m_btnSelectAll.Click += new System.EventHandler(this.OnSelectAllClick);
            // 
            // m_btnDeselectAll
            // 
            resources.ApplyResources(this.m_btnDeselectAll, "m_btnDeselectAll");
            this.m_btnDeselectAll.Name = "m_btnDeselectAll";
            this.m_btnDeselectAll.UseVisualStyleBackColor = true;
            this.m_btnDeselectAll.Click += new System.EventHandler(this.OnDeselectAllClick);
            // 
            // ToolStripCheckList
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.WhiteSmoke;
            this.Controls.Add(this.m_btnDeselectAll);
            this.Controls.Add(this.m_btnSelectAll);
            this.Name = "ToolStripCheckList";
            this.ResumeLayout(false);
        }
    }

    /// <summary>
    /// Values after CDC are implicit: CDC is 45 and CCTV is 46. ZoneOK is set to CCTV + 1, which is
    /// 47, the value it would get anyway. Point through Relay are 48 to 53. No member is 0, so
    /// default(ClassID) has no name.
    /// </summary>
    public enum ClassID
    {
        Zone = 1,
        Area = 2,
        RAS = 3,
        DGP = 4,
        Panel = 5,
        System = 10,
        Door = 11,
        CommPath = 17,
        Fob = 28,
        Reader = 39,
        SubDGP = 43,
        SubRAS = 44,
        // ZENBEZA 038 (DgpCdcControlAdapter): the access-control controller and the camera unit a
        // command's session is reserved for; their numbers are in no part of the tree.
        CDC = SubRAS + 1,
        CCTV,
        // ZENBEZA command & control (035): the classes its image list (UiExtensions) gives an image;
        // their numbers are not in the tree (written here, after the others).
        ZoneOK = CCTV + 1,
        Point,
        Floor,
        ANUnitSingle,
        Output,
        PCModule,
        Relay,
    }

    /// <summary>
    /// Each simple member is one bit, so members combine with |. For example, Fault | ActiveZones
    /// is 5. AllActiveStates is 4 | 8 | 0x10 | 0x20, which is 0x3C. HasFlag(AllActiveStates) is
    /// true only if all four bits are set; to test for any of them, use (value &amp;
    /// AllActiveStates) != 0. No member uses 0x400 or 0x800.
    /// </summary>
    [Flags]
    public enum EventCategory
    {
        Fault = 1,
        Mains = 2,
        ActiveZones = 4,
        Active24hZones = 8,
        ActiveLcdZones = 0x10,
        ActiveDevices = 0x20,
        NotConfirmedAlarms = 0x40,
        ConfirmedAlarms = 0x80,
        NotConfirmedFaults = 0x100,
        ConfirmedFaults = 0x200,
        WalkReq = 0x1000,
        WalkOk = 0x2000,
        System = 0x4000,
        AllActiveFaults = Fault | Mains,
        AllActiveStates = ActiveZones | Active24hZones | ActiveLcdZones | ActiveDevices,
    }

    /// <summary>
    /// The high byte of each value groups a control's states and the low byte gives the step within
    /// that group. For example, PC_Setting is 0x404, which is group 0x400, step 4.
    /// </summary>
    public enum ControlState
    {
        Unknown = 0,          
        Destroyed = 1,        
        Created = 2,          
          
        CC_Ready = 0x100,       
        CC_CnfEvents = 0x101,   
        CC_Confirmed = 0x102, 
          
        WC_Ready = 0x200,       
        WC_Active = 0x201,      
        WC_Finished = 0x202,    
          
        UC_Ready = 0x300,       
        UC_Unsetting = 0x301,   
        UC_CnfEvents = 0x302,   
        UC_Unset = 0x303,       
          
        PC_Ready = 0x400,       
        PC_Faults = 0x401,      
        PC_ActiveStates = 0x402,
        PC_Inhibited = 0x403,   
        PC_Setting = 0x404,     
        PC_Set = 0x405,         
          
        FC_Ready = 0x500,       
        FC_Faults = 0x501,      
        FC_ActiveStates = 0x502,
        FC_Inhibited = 0x503,   
        FC_Setting = 0x504,     
        FC_Set = 0x505,         
          
        CTS_Active = 0x700,     
        CTS_Ready = 0x701,      
        CTS_Finished = 0x702,   
          
        ZIC_Active = 0x800,     
        DIC_Active = 0x900,     
        OC_Active = 0xA00,      
          
        ERC_Ready = 0xB00,      
        ERC_Finished = 0xB01,   
          
        TDC_Active = 0xC00,     
        PCSC_Active = 0xD00,    
        Out_Active = 0xE00,     
        UC_Active = 0xF00,      
          
        PC2_Ready = 0x1000,     
        PC2_Faults = 0x1001,    
        PC2_ActiveStates = 0x1002,
        PC2_Inhibited = 0x1003, 
        PC2_Setting = 0x1004,   
        PC2_Set = 0x1005,       
          
        PIC_Ready = 0x1100,     
        PIC_Prepared = 0x1101,  
        PIC_Active = 0x1102,    
          
        CRT_Ready = 0x1200,     
        CRT_Active = 0x1201,    
        CRT_Finished = 0x1202,  
          
        CIW_Ready = 0x1300,     
        CIW_Active = 0x1301,    
        CIW_Finished = 0x1302,  
          
        CWM_Active = 0x1400,    
          
        DOORC_Active = 0x1500,  
          
        CSMS_SecureData_Active = 0x1600,
        CSMS_FU_Active = 0x1700,
        CSMS_RC_CnfEvents = 0x1800,
        CSMS_RC_Reset = 0x1801,
        // ZENBEZA command & control (035): its controls' names of the states above, each control by its
        // kind's code group (the value a control begins in for the indexed controls); the range test's
        // closing step follows its group.
        Offline = Destroyed,
        Callima = CC_Ready,
        Panel = CC_CnfEvents,
        Scan = CC_Confirmed,
        Activate = WC_Ready,
        Deactivate = WC_Active,
        Complete = WC_Finished,
        Idle = CSMS_RC_CnfEvents,
        Started = CSMS_RC_Reset,
        eForcedIdle = FC_Ready,
        eRejected = FC_Faults,
        eTimedOut = FC_ActiveStates,
        eBusy = FC_Inhibited,
        eComplete = FC_Set,
        PartsetBlocking = PC_Ready,
        PartsetGetting = PC_Faults,
        PartsetSetting = PC_ActiveStates,
        PartsetSet = PC_Inhibited,
        PartsetReset = PC_Set,
        PartSetArea = PC2_Ready,
        ResetPartSetArea = PC2_Faults,
        PartSetAreaPerimeterOnly = PC2_ActiveStates,
        PartSetAreaInteriorOnly = PC2_Inhibited,
        FinalResetDelay = PC2_Set,
        Start = CTS_Active,
        Ready = CTS_Ready,
        Suspend = CTS_Finished,
        RangeTestReady = CRT_Ready,
        RangeTestIdle = CRT_Finished,
        RangeTestClosed = CRT_Finished + 1,
        InvertedWalkTestStart = CIW_Ready,
        InvertedWalkTestStop = CIW_Active,
        InvertedWalkTestComplete = CIW_Finished,
        Mask = CIW_Active,
        RetrieveSucceeded = CSMS_FU_Active,
        OutputTrigger = OC_Active,
        DeviceOperation = DIC_Active,
        StartPCConnection = PCSC_Active,
        SmsControl = UC_Active,
        CdcDoorOperation = DOORC_Active,
        Busy = DOORC_Active,
        DispatchCommand = DOORC_Active
    }

    /// <summary>
    /// Each CDDn name is an alias with value n, and CDU_EX_BASE (49) is one past WPirCamEventType
    /// (48). SYSTEM (59) differs from SystemEventType (10), so a case-insensitive Enum.Parse of
    /// "system" must not be relied on to choose between them.
    /// </summary>
    public enum EventSrcType
    {
        ZoneEventType = 1,
        AreaEventType = 2,
        RASEventType = 3,
        DGPEventType = 4,
        PanelEventType = 5,
        UserEventType = 6,
        OutputEventType = 7,
        FilterEventType = 8,
        UGEventType = 9,
        SystemEventType = 10,
        DoorEventType = 11,
        CSEventType = 15,
        MiscEventType = 19,
        ExternalTriggerType = 20,
        ExceptionEventType = 25,
        CalendarEventType = 27,
        FobEventType = 28,
        CameraEventType = 29,
        AreaGroupEventType = 32,
        ScheduleEventType = 33,
        SpecialDayEventType = 36,
        ReaderEventType = 39,
        WPirCamEventType = 48,
        // Named by 036's EventDisplayEditor: each source type by its number (CDDn is the type numbered n above),
        // then the base of the exception codes, which no tree numbers (written here, after the others).
        CDD1 = ZoneEventType,
        CDD2 = AreaEventType,
        CDD3 = RASEventType,
        CDD4 = DGPEventType,
        CDD5 = PanelEventType,
        CDD6 = UserEventType,
        CDD7 = OutputEventType,
        CDD8 = FilterEventType,
        CDD9 = UGEventType,
        CDD10 = SystemEventType,
        CDD11 = DoorEventType,
        CDD15 = CSEventType,
        CDD19 = MiscEventType,
        CDD20 = ExternalTriggerType,
        CDD25 = ExceptionEventType,
        CDD27 = CalendarEventType,
        CDD28 = FobEventType,
        CDD29 = CameraEventType,
        CDD32 = AreaGroupEventType,
        CDD33 = ScheduleEventType,
        CDD36 = SpecialDayEventType,
        CDD39 = ReaderEventType,
        CDU_EX_BASE = 49,
        // The sources 036's EventMappingForm keys its item queries by; no tree
        // numbers them (written here, after the others).
        BCS = 50,
        BIS = 51,
        BOB = 52,
        R2R = 53,
        BTS = 54,
        EQUIPMENT = 55,
        MFC = 56,
        REPORT = 57,
        SUBEQUIPMENT = 58,
        SYSTEM = 59,
        TOTALGLOBAL = 60
    }

    /// <summary>
    /// Holds Type objects and the time zone as plain settable slots. Every slot is null until a
    /// caller assigns it.
    /// </summary>
    public class Types
    {
        private AtsTimeZoneInfo m_atsTimeZone;
        private Type m_eventTypeEnum;
        private Type m_eventSourceEnum;
        private Type m_eventCategoryEnum;
        private Type m_eventDetailEnum;
        private EventDetailsEnumTypes m_eventDetailTypes;

        public Types()
        {
        }

        public AtsTimeZoneInfo AtsTimeZone
        {
            get
            {
                return m_atsTimeZone;
            }
            set
            {
                m_atsTimeZone = value;
            }
        }
        public Type EventTypeEnum
        {
            get
            {
                return m_eventTypeEnum;
            }
            set
            {
                m_eventTypeEnum = value;
            }
        }
        public Type EventSourceEnum
        {
            get
            {
                return m_eventSourceEnum;
            }
            set
            {
                m_eventSourceEnum = value;
            }
        }
        public Type EventCategoryEnum
        {
            get
            {
                return m_eventCategoryEnum;
            }
            set
            {
                m_eventCategoryEnum = value;
            }
        }
        public Type EventDetailEnum
        {
            get
            {
                return m_eventDetailEnum;
            }
            set
            {
                m_eventDetailEnum = value;
            }
        }
        public EventDetailsEnumTypes EventDetailTypes
        {
            get
            {
                return m_eventDetailTypes;
            }
            set
            {
                m_eventDetailTypes = value;
            }
        }
    }

    /// <summary>
    /// The values are not consecutive: Aes256 is 5, so casting 2, 3 or 4 gives an unnamed value.
    /// Enum.IsDefined tells these apart from the named modes.
    /// </summary>
    public enum EncryptionMode
    {
        Unknown = -1,

        None = 0,

        Aes128 = 1,

        Aes256 = 5
    }

    public class WaitForm : Form
    {
        /// <summary>
        /// m_startThread and m_workerThread both refer to the single worker created in the private
        /// constructor.
        /// </summary>
        private readonly Thread m_startThread;
        private Exception m_exception;
        private volatile bool m_cancelled;
        private Thread m_workerThread;
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.Label m_message;

        /// <summary>
        /// The worker runs start, then logs any exception to the failure log if one was given and
        /// keeps it for Run. In every case it then closes the dialog through Invoke, which marshals
        /// Close onto the UI thread and blocks the worker until that call has run.
        /// </summary>
        private WaitForm(IUdFailureLog r, string s, StartDelegate start)
        {
            InitializeComponent();
            Text = s;
            m_cancelled = false;
            m_startThread = m_workerThread = new Thread(() =>
            {
                try
                {
                    start();
                }
                catch (Exception ex)
                {
                    if (r != null)
                        r.Write(ex.ToString());
                    m_exception = ex;
                }
                finally
                {
                    // Invoke needs the form's window handle. The handle exists because the worker
                    // is only started from OnShown.
                    Invoke((Action)(() => Close()));
                }
            });
        }

        public WaitForm()
        {
            InitializeComponent();
        }

        /// <summary>
        /// ShowDialog blocks the caller while keeping its message loop running, until the worker
        /// closes the form. A ThreadAbortException from start makes Run return false. Any other
        /// exception is thrown again on the calling thread inside the using block, so the form is
        /// disposed as the exception propagates. Run returns true when start finished normally.
        /// </summary>
        public static bool Run(IUdFailureLog failureLog, string title, StartDelegate start)
        {
            using (WaitForm wf = new WaitForm(failureLog, title, start))
            {
                wf.ShowDialog();
                
                if (wf.m_exception is ThreadAbortException)
                    return false;
                
                if (wf.m_exception != null)
                {
                    wf.m_exception.PreserveStackTrace();
                    throw wf.m_exception;
                }
            }

            return true;
        }

        /// <summary>
        /// Starting the worker here, rather than in the constructor, makes sure the dialog is
        /// visible and has a handle before the worker can try to close it.
        /// </summary>
        private void OnShown(object x, EventArgs y)
        {
            m_startThread.Start();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// ControlBox is false, so the user gets no close button; only the worker's Close ends the
        /// dialog.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(WaitForm));
            this.m_message = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // m_message
            // 
            resources.ApplyResources(this.m_message, "m_message");
            this.m_message.Name = "m_message";
            // 
            // WaitForm
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ControlBox = false;
            this.Controls.Add(this.m_message);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "WaitForm";
            this.Shown += new System.EventHandler(this.OnShown);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }

    public delegate void DirectoryChunkDelegate(int sessionId, int pictureId, int size, DateTime dateTime, int zoneIndex, int alarmType, int imageSequence);

    public class RfuDetails
    {
        private readonly JObject m_details;

        /// <summary>
        /// A null argument raises ArgumentNullException. Text that is blank, or whose first and
        /// last characters are not braces, raises ArgumentException before any parsing. For
        /// example, " {}" fails because of its leading space. A parse failure is also turned into
        /// ArgumentException, so callers can catch a single type.
        /// </summary>
        public RfuDetails(string details)
        {
            if (details == null)
                throw new ArgumentNullException();

            if (string.IsNullOrWhiteSpace(details) || details[0] != '{' || details[details.Length - 1] != '}')
                throw new ArgumentException();

            try
            {
                m_details = JObject.Parse(details);
            }
            catch (Exception)
            {
                throw new ArgumentException();
            }
        }

        /// <summary>
        /// For a defined model and a non-negative variant, the predicate accepts only a string made
        /// of the fixed prefix, the model in enum hexadecimal format (zero-padded to the width of
        /// its underlying type), the variant in hex and "00". A variant of 0 or 1 gives "1", and 10
        /// gives "A". Any other input yields a predicate that accepts every string.
        /// </summary>
        public static Predicate<string> AcceptHardware(PanelModel model, int hwVariant)
        {
            return Enum.IsDefined(typeof(PanelModel), model) && 0 <= hwVariant 
                ? new Predicate<string>(s => string.Format("Dicentis{0:X}{1:X}00", model, Math.Max(1, hwVariant)) == s)
                : s => true;
        }

        /// <summary>
        /// "HW" is used when it holds a string; otherwise "FileType" is tried; otherwise the result
        /// is null. A non-string token is skipped, so {"HW":5,"FileType":"x"} gives "x". Key lookup
        /// is case-sensitive.
        /// </summary>
        public string GetModel()
        {
            JToken hw, fw;
            return m_details.TryGetValue("HW", out hw) && hw.Type == JTokenType.String
                ? hw.ToString()
                : m_details.TryGetValue("FileType", out fw) && fw.Type == JTokenType.String
                    ? fw.ToString()
                    : null;
        }

        /// <summary>
        /// Follows the same fallback as GetModel: the string under "Version", then the string under
        /// "Filename", then null.
        /// </summary>
        public string GetVersion()
        {
            JToken version, fileName;
            return m_details.TryGetValue("Version", out version) && version.Type == JTokenType.String
                ? version.ToString()
                : m_details.TryGetValue("Filename", out fileName) && fileName.Type == JTokenType.String
                    ? fileName.ToString()
                    : null;
        }

        /// <summary>
        /// This is a lazy iterator, so nothing is read until the caller enumerates it. It yields
        /// "Hw_ver" first if that is a string, then each string element of the "Hardware" array.
        /// For example, {"Hw_ver":"2","Hardware":["a",3,"b"]} yields "2", "a", "b". If neither key
        /// matches, the sequence is empty.
        /// </summary>
        public IEnumerable<string> GetHardwareIdentifiers()
        {
            JToken version;
            if (m_details.TryGetValue("Hw_ver", out version) && version.Type == JTokenType.String)
                yield return version.ToString();

            JToken hardware;
            if (m_details.TryGetValue("Hardware", out hardware) && hardware.Type == JTokenType.Array)
                foreach (var child in hardware.Children())
                    if (child.Type == JTokenType.String)
                        yield return child.ToString();
        }
    }

    /// <summary>
    /// Lets a list control display formatted text through ToString while Item still gives back the
    /// original object. The formatter must not be null, because ToString calls it unconditionally.
    /// </summary>
    public class Wrapper<T>
    {
        private readonly T m_item;

        private readonly Wrapper<T>.Formater m_format;

        public Wrapper(T item, Wrapper<T>.Formater format)
        {
            m_item = item;
            m_format = format;
        }

        public T Item
        {
            get
            {
                return m_item;
            }
        }

        public override string ToString() 
        {
            return m_format(m_item);
        }

        public delegate string Formater(T item); 
    }

    public static class Serializer
    {
        /// <summary>
        /// Any failure returns null, including a missing file or one that can't be read. A file
        /// holding a serialized null also returns null, so callers can't tell the two apart.
        /// File.Open with only a mode asks for read-write access without sharing, so a read-only
        /// file or one that is already open also gives null.
        /// </summary>
        public static object DeserializeData(string fullPath)
        {
            try
            {
                using (Stream stream = File.Open(fullPath, FileMode.Open))
                {
                    BinaryFormatter biFormatter = new BinaryFormatter();
                    return biFormatter.Deserialize(stream);
                }
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// FileMode.Create truncates an existing file before writing, so a failure during Serialize
        /// leaves a partial file behind. The catch throws the same exception again, so the caller
        /// still sees it.
        /// </summary>
        public static void SerializeData(object deviceDataList, string fileName)
        {
            try
            {
                using (Stream stream = File.Open(fileName, FileMode.Create))
                {
                    var bin = new BinaryFormatter();
                    bin.Serialize(stream, deviceDataList);

                }
            }
            catch (Exception)
            {
                throw;
            }
        }
    }

    public class XHtmlTranslator
    {
        private readonly ResourceManager m_resourceManager;

        public XHtmlTranslator(ResourceManager resourceManager)
        {
            m_resourceManager = resourceManager;
        }

        /// <summary>
        /// The writer is disposed before ToArray is called, so everything it buffered has been
        /// flushed into the stream.
        /// </summary>
        public byte[] Translate(byte[] data, XmlWriterSettings settings)
        {
            using (var stream = new MemoryStream())
            {
                using (var writer = XmlWriter.Create(stream, settings))
                using (var sourceStream = new MemoryStream(data))
                using (var reader = XmlReader.Create(sourceStream))
                    Translate(reader, writer);

                return stream.ToArray();
            }
        }

        /// <summary>
        /// Each case must either move the reader forward or return; otherwise the loop repeats on
        /// the same node forever. The None case covers the reader's start position and the end of
        /// input, where Read returns false. Title and div text is copied as it is, without
        /// Localize, and a title's attributes are not copied. Comments, whitespace and other node
        /// types are copied by WriteNode, which moves the reader forward itself.
        /// </summary>
        public void Translate(XmlReader reader, XmlWriter writer)
        {
            while (true)
                switch (reader.NodeType)
                {
                    case XmlNodeType.None:
                        if (reader.Read())
                            continue;
                        return;

                    case XmlNodeType.Element:
                        writer.WriteStartElement(reader.Prefix, reader.Name, reader.NamespaceURI);
                        switch (reader.Name)
                        {
                            case "title":
                                writer.WriteString(reader.ReadString());
                                break;

                            case "div":
                                writer.WriteAttributes(reader, true);
                                writer.WriteString(reader.ReadString());
                                break;

                            default:
                                writer.WriteAttributes(reader, true);
                                // An empty element such as <br/> has no EndElement node after it,
                                // so its end tag is written here.
                                if (reader.IsEmptyElement)
                                    writer.WriteEndElement();
                                reader.Read();
                                break;
                        }
                        break;

                    case XmlNodeType.EndElement:
                        writer.WriteEndElement();
                        reader.Read();
                        break;

                    case XmlNodeType.Text:
                        writer.WriteString(Localize(reader.ReadString()));
                        break;

                    default:
                        writer.WriteNode(reader, true);
                        break;
                }
        }

        /// <summary>
        /// Text is split at its first colon into a resource key and comma-separated arguments, so
        /// colons later in the arguments are kept. For example, "Saved:3,file" with the resource
        /// "Saved {1} ({0})" gives "Saved file (3)". If the key is missing, the resource is empty,
        /// or string.Format fails (for example a null message or a {2} with only two arguments),
        /// the original text is returned unchanged.
        /// </summary>
        private string Localize(string resource)
        {
            try
            {
                var args = resource.Split(new[] { ':' }, 2);
                var msg = m_resourceManager.GetString(args[0]);
                // The string[] from Split is passed as the params object[], so each piece becomes
                // a separate format argument.
                var nevermind = args.Length >= 2 ? string.Format(msg, args[1].Split(',')) : msg;
                return string.IsNullOrEmpty(nevermind) ? resource : nevermind;
            }
            catch (Exception)
            {
                return resource;
            }
        }
    }
}

namespace ZENBEZA.Utilities.common
{
    /// <summary>
    /// Holds two independent counts; nothing here keeps PictureCount at or below PictureLimit.
    /// </summary>
    public class PEBStatus
    {
        private int m_pictureLimit;

        private int m_pictureCount;

        public PEBStatus()
        {
        }

        public int PictureLimit
        {
            get
            {
                return m_pictureLimit;
            }
            set
            {
                m_pictureLimit = value;
            }
        }

        public int PictureCount
        {
            get
            {
                return m_pictureCount;
            }
            set
            {
                m_pictureCount = value;
            }
        }
    }

    public class PictureData
    {
        private int m_id;
        private int m_cameraId;
        private DateTime m_date;
        private int m_size;
        private int m_sessionId;
        private int m_alarmType;
        private int m_partNumber;
        private int m_nextImageId;

        /// <summary>
        /// SessionId is not a parameter, so it stays 0 until it is set. alarmType comes before size
        /// here, while DirectoryChunkDelegate lists size first. Both are int, so swapped arguments
        /// still compile.
        /// </summary>
        public PictureData(int picturId, int cameraId, DateTime date, int alarmType, int size, int partNumber, int nextImageId)
        {
            Id = picturId;
            CameraId = cameraId;
            Date = date;
            Size = size;
            AlarmType = alarmType;
            PartNumber = partNumber;
            NextImageId = nextImageId;
        }

        public PictureData()
        {
        }

        public int Id
        {
            get
            {
                return m_id;
            }
            set
            {
                m_id = value;
            }
        }

        public int CameraId
        {
            get
            {
                return m_cameraId;
            }
            set
            {
                m_cameraId = value;
            }
        }

        public DateTime Date
        {
            get
            {
                return m_date;
            }
            set
            {
                m_date = value;
            }
        }

        public int Size
        {
            get
            {
                return m_size;
            }
            set
            {
                m_size = value;
            }
        }

        public int SessionId
        {
            get
            {
                return m_sessionId;
            }
            set
            {
                m_sessionId = value;
            }
        }

        public int AlarmType
        {
            get
            {
                return m_alarmType;
            }
            set
            {
                m_alarmType = value;
            }
        }

        public int PartNumber
        {
            get
            {
                return m_partNumber;
            }
            set
            {
                m_partNumber = value;
            }
        }

        public int NextImageId
        {
            get
            {
                return m_nextImageId;
            }
            set
            {
                m_nextImageId = value;
            }
        }
    }
}
