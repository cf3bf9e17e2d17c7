/*
 * Shows one panel's stored events in a virtual, owner-drawn ListView, with a filter tool strip,
 * export to RTF or CSV, and deletion of events up to a chosen day. Show stores the panel id and a
 * device name resolver, then InitializeEventList reads the panel's model and firmware to get the
 * TypeMaker whose enum types turn stored numbers into names, builds the filter strip, loads the
 * matching event ids and reads a UTC setting into AtsTimeZoneInfo. The list holds only ids: each
 * row is read by id when the list view asks for it, its time converted with AtsTimeZoneInfo, and
 * the last row built is cached. Filter edits only stamp lastRefreshRequestTime; a 300 ms timer
 * then runs FilterEvents, which rebuilds the id list through BuildEventFilter and resets the list
 * size. BuildEventFilter also fills the shared ReportParameters, which the export path completes
 * with the chosen ids and file name before exporting.
 */
using System;
using System.IO;
using System.Xml;
using System.Text;
using System.Windows.Forms;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Text;

using System.Data;
using UdPluginApi.Framework;
using ZalvaRel.Configuration;
using ZalvaRel.Extensions;

using BraleNix.Config;
using BraleNix.Utilities;
using UdPluginApi.Utilities;

namespace BraleNix.Log {

    public partial class LogControl: UserControl, IPanelLog, IPluginControl {
        /// <summary>
        /// Every database access in this control opens its own connection from this factory and
        /// disposes it, with its command, before returning.
        /// </summary>
        readonly IUdDbConnectionFactory dbFactory;
        #region Private reference variables

        /// <summary>
        /// Maps list view row index to event Id. It is replaced by a new list on each filter run,
        /// and evtListView.VirtualListSize must follow its count or the list view asks for rows
        /// that are not there.
        /// </summary>
        IList<int> ids;
        /// <summary>
        /// Ids gathered by the Delete command for the optional export before deletion; cleared at
        /// the start of each use.
        /// </summary>
        IList<int> idsCrossedTimeZone;

        #region Export

        /// <summary>
        /// Carries the export inputs. BuildEventFilter writes the range and the filter labels,
        /// OnExportEventLog adds the ids, file name, panel and UTC name, and the whole object is
        /// handed to DoExport or DoExportToCsv.
        /// </summary>
        sealed class ReportParameters {
            public IList<int> Ids;
            public string FileName;
            public string RangeFrom;
            public string RangeTo;
            public string EventName;
            public string ConciergeName;
            public string CardNo;
            public string Category;
            public string EventDetails;
            public string PanelName;
            public int PanelId;
            public Form Owner;
            public string DeviceUtc;
        }

        sealed partial class EventTypeItem {
            readonly string key;
            readonly string label;

            /// <summary>
            /// The label is resolved from the key once, at construction, so later culture changes
            /// do not alter an existing item.
            /// </summary>
            internal EventTypeItem(string key) {
                this.key = key;
                label = EventTextCatalog.GetCultureLabel(this.key);
            }

            /// <summary>
            /// ComboBox displays items by this text and, with Sorted set, orders them by it too, so
            /// the event type filter is ordered by label rather than by key.
            /// </summary>
            public override string ToString() {
                return label;
            }
        }

        #endregion

        #region Performance cache

        /// <summary>
        /// One-entry cache of the last ListViewItem built by OnRetrieveVirItem and the row index it
        /// belongs to. It is set to null whenever ids is rebuilt so a stale row is never returned
        /// for a reused index.
        /// </summary>
        ListViewItem cachedItem;
        int cachedIndex;

        #endregion

        /// <summary>
        /// Created empty in InitializeComponent and filled by BuildFilterToolStrip during
        /// InitializeEventList.
        /// </summary>
        ToolStrip filterToolStrip;
        ToolStripComboBox filterEvtTypeComboBox = new ToolStripComboBox();
        ToolStripComboBox filterConciergeComboBox, filterCardComboBox;
        ToolStripTextBox filterCategoryTextBox;
        ToolStripControlHost dateTimePickerFromHost, dateTimePickerToHost;
        DateTimePicker dateTimepickerFrom, dateTimepickerTo;
        ToolStrip[] toolStrips;
        ToolStripButton refreshTSButton;
        ToolStripTextBox filterNumberOfEventsTextBox;

        DateTime filterStartTime;
        DateTime filterEndTime;

        string status;
        /// <summary>
        /// Stays false until BuildFilterToolStrip has created the filter controls; FilterEvents
        /// does nothing while it is false because BuildEventFilter reads those controls.
        /// </summary>
        bool filterSettingLoaded = false;
        Dictionary<string, string> controlNames;
        ReportParameters reportParameters;
        ZalvaRel.Configuration.DeviceItemData deviceItem;
        /// <summary>
        /// Built for the panel's model and firmware; GetDefType gives the enum types that turn
        /// stored event, detail and UTC numbers into names for the list, the filters and the
        /// exports.
        /// </summary>
        TypeMaker typeMaker;
        /// <summary>
        /// Set by CreateTimeZoneInfo and used to turn stored UTC event times into panel local time
        /// for rows and exports, and to name the device UTC in reports.
        /// </summary>
        AtsTimeZoneInfo atsTimeZoneInfo;
        EventDetailsEnumTypes eventDetailsEnumTypes;
        XmlLocationParser locationParser;
        int panelId;
        /// <summary>
        /// Created in Show and renewed by RefreshLog; its LookupDeviceName is passed to
        /// EventLogUtils.GetName when a row's detail text is built.
        /// </summary>
        DeviceNameResolver deviceNameResolver;
        /// <summary>
        /// Paired with lastRefreshRequestTime to debounce filter edits: a request counts as pending
        /// only while it is newer than the last FilterEvents run.
        /// </summary>
        DateTime lastFilterChangeTime;
        DateTime lastRefreshRequestTime;
        private readonly IUdFailureLog log;
        #endregion

        #region Initialization

        /// <summary>
        /// Only stores the dependencies and builds the designer controls; no data is loaded until
        /// Show is called with a panel id.
        /// </summary>
        public LogControl(IUdFailureLog failureLog, IUdDbConnectionFactory dbConnectionFactory) {
            log = failureLog;
            dbFactory = dbConnectionFactory;
            InitializeComponent();
            HandleCreated += LogControl_HandleCreated;
            HandleDestroyed += LogControl_HandleDestroyed;
        }

        IUdFailureLog FailureLog() { return log; }
        /// <summary>
        /// The handler on the static CardDataConverter.OnChanged event exists only while the window
        /// handle does, so the static event does not keep referring to a control without a window;
        /// a recreated handle subscribes again.
        /// </summary>
        void LogControl_HandleCreated(object sender, EventArgs e) { CardDataConverter.OnChanged += OnCardFormatChanged; }
        void LogControl_HandleDestroyed(object sender, EventArgs e) { CardDataConverter.OnChanged -= OnCardFormatChanged; }

        /// <summary>
        /// Repaints the list so rows are drawn again after the card presentation format changes.
        /// </summary>
        void OnCardFormatChanged(object sender, EventArgs e) {
            evtListView.Refresh();
        }

        /// <summary>
        /// Order matters here: the panel data must be read before TypeMaker exists, the filter
        /// strip must be built before FilterEvents can query, and panelId must already be set by
        /// Show.
        /// </summary>
        void InitializeEventList() {
            controlNames = new Dictionary<string, string>();

            // The keys are the Name values that BuildFilterToolStrip gives the filter controls.
            controlNames.Add("from", "From");
            controlNames.Add("to", "To");
            controlNames.Add("evtLabel", "Event");
            controlNames.Add("number", "Number");

            controlNames.Add("cardLabel", "Card");
            controlNames.Add("detail", "Event");
            controlNames.Add("conciergeLabel", "Concierge");
            controlNames.Add("utcLabel", "UTC");

            evtListView.FullRowSelect = true;
            evtListView.MultiSelect = false;
            evtListView.GridLines = true;
            evtListView.Font = new Font(new FontFamily(GenericFontFamilies.SansSerif), 8.25f, FontStyle.Regular, GraphicsUnit.Point, (0xee));

            // A width of -2 sizes each column to its header text.
            evtListView.Columns.Add(CultureResources.GetString("Time"), -2, HorizontalAlignment.Left);
            evtListView.Columns.Add(CultureResources.GetString("Event"), -2, HorizontalAlignment.Left);
            evtListView.Columns.Add(CultureResources.GetString("Room"), -2, HorizontalAlignment.Left);
            evtListView.Columns.Add(CultureResources.GetString("Concierge"), -2, HorizontalAlignment.Left);
            evtListView.Columns.Add(CultureResources.GetString("Category"), -2, HorizontalAlignment.Left);
            evtListView.Columns.Add(CultureResources.GetString("Card"), -2, HorizontalAlignment.Left);
            evtListView.Columns.Add(CultureResources.GetString("Detail"), -2, HorizontalAlignment.Left);
            evtListView.Columns.Add(CultureResources.GetString("UTC"), -2, HorizontalAlignment.Center);

            // In virtual mode the list view stores no items; each visible row is built on request
            // in OnRetrieveVirItem.
            evtListView.RetrieveVirtualItem += new RetrieveVirtualItemEventHandler(this.OnRetrieveVirItem);
            // With OwnerDraw on, the header and sub-item draw handlers must be attached, or
            // nothing is drawn; both fall back to default drawing except for the event type
            // column.
            evtListView.OwnerDraw = true;

            evtListView.DrawColumnHeader += DrawColumnHeader;
            evtListView.DrawSubItem += new DrawListViewSubItemEventHandler(this.OnDrawSubItem);

            // Fresh collections so that a repeated initialization starts with an empty id list and
            // blank report parameters.
            ids = new List<int>();
            idsCrossedTimeZone = new List<int>();
            reportParameters = new ReportParameters();

            PanelModelData panelData;
            // Reads the device row for panelId; deviceItem supplies the model, firmware version
            // and device Id used by the UTC query, the delete and the reports.
            using (IDbConnection conn = dbFactory.CreateConnection()) {
                using (IDbCommand cmd = conn.CreateCommand()) {
                    deviceItem = PanelModelData.GetPanelData(cmd, panelId);
                }
            }

            // The stored model number is cast to PanelModel to pick the model data, and the
            // firmware version then selects the location parser and the TypeMaker.
            panelData = PanelModelData.ValueOf((PanelModel)deviceItem.Model);
            locationParser = panelData.GetLocationDevice(deviceItem.FwVersion);
            typeMaker = panelData.GetTypeMaker(FailureLog(), deviceItem.FwVersion, null);
            eventDetailsEnumTypes = new EventDetailsEnumTypes(typeMaker);
            // Building the strip sets filterSettingLoaded and fills the filter enums, which
            // FilterEvents needs before it can build a query.
            BuildFilterToolStrip(filterToolStrip);

            // Loads the initial id list from the default filter values before the time zone data
            // is read.
            FilterEvents();

            CreateTimeZoneInfo();
            BuildContextMenu();
        }

        /// <summary>
        /// Only records the request time; filterTimer_Tick runs the actual query so that quick
        /// successive edits do not each hit the database.
        /// </summary>
        void Filter_Changed() {
            lastRefreshRequestTime = DateTime.Now;
        }
        #endregion

        #region Vitual method handlers

        /// <summary>
        /// Sub-item drawing for the event type column is routed through InvokeIfRequired to
        /// DrawEventSubItem.
        /// </summary>
        private void DrawSubItem(DrawListViewSubItemEventArgs e) {
            Action action = () => DrawEventSubItem(e);

            this.InvokeIfRequired(action);
        }
        /// <summary>
        /// Only column index 2, the event type name whose Tag holds the event text, is custom drawn
        /// after its background; every other column uses default drawing.
        /// </summary>
        void OnDrawSubItem(object sender, DrawListViewSubItemEventArgs e) {
            if (e.ColumnIndex == 2) {
                e.DrawBackground();
                DrawSubItem(e);
            } else
                e.DrawDefault = true;
        }

        void DrawColumnHeader(object sender, DrawListViewColumnHeaderEventArgs e) {
            e.DrawDefault = true;
        }

        /// <summary>
        /// Builds the row for e.ItemIndex by reading that event by id. Sub-items are added in this
        /// order: local time, UserId, event type name, Ccr name, Room, card number, Category name,
        /// detail text, giving the eight cells of the row.
        /// </summary>
        void OnRetrieveVirItem(object sender, RetrieveVirtualItemEventArgs e) {

            List<object[]> details = null;

            try {
                // An index past the id list gets no item at all, which leaves e.Item null.
                if (e.ItemIndex < ids.Count) {
                    // The list view often asks for the same index several times in a row; the
                    // cached item saves a database round trip each time.
                    if (cachedItem != null && cachedIndex == e.ItemIndex) {
                        e.Item = cachedItem;
                    } else {
                        // Columns are read by position: 0 EventTime, 1 EventType, 2 Ccr, 3 Room, 4
                        // Category, 5 EventDetails, 6 UserId, 7 CardNo. The id comes from the int
                        // list, so only a number is formatted into the text.
                        string query = string.Format("select EventTime, EventType, Ccr, Room, Category, EventDetails, UserId, CardNo from {0} where {1}={2}", "Events", "Id", ids[e.ItemIndex]);
                        using (var conn = dbFactory.CreateConnection()) {
                            using (var cmd = conn.CreateCommand()) details = ZalvaRel.Configuration.DBMgr.GetArray(cmd, query);
                        }
                        if (details.Count > 0) {
                            var evtVal = Convert.ToInt32(details[0][1]);

                            // The stored time has no kind, so it is marked Utc before
                            // ConvertToLocal turns it into panel local time.
                            DateTime utcTime = Convert.ToDateTime(details[0][0]);
                            utcTime = DateTime.SpecifyKind(utcTime, DateTimeKind.Utc);
                            string sDateTime = atsTimeZoneInfo.ConvertToLocal(utcTime).ToString();

                            e.Item = new ListViewItem(sDateTime);
                            e.Item.SubItems.Add((details[0][6] != DBNull.Value) ? details[0][6].ToString() : string.Empty);

                            // Enum.GetName returns null when the number has no name in the
                            // firmware's event enum; for 57 without a name the cell then reads
                            // Unknown event (57).
                            string eventCatName = Enum.GetName(typeMaker.GetDefType(ATTRIB_TYPE.ATTRIB_EVENT_TYPE), evtVal);

                            if (string.IsNullOrWhiteSpace(eventCatName)) {
                                eventCatName = string.Format("Unknown event ({0})", evtVal);
                            }
                            // The Tag is read when column 2 is custom drawn.
                            e.Item.SubItems.Add(eventCatName).Tag = EventTextCatalog.GetEventText(evtVal);

                            // A null Ccr leaves the cell empty; otherwise the number is named
                            // through the detail-3 enum, and an undefined number gives null text.
                            e.Item.SubItems.Add((details[0][2] != DBNull.Value) ? Enum.GetName(typeMaker.GetDefType(ATTRIB_TYPE.ATTRIB_EVENT_DETAILS_3), Convert.ToInt32(details[0][2].ToString())) : string.Empty);

                            string cardNo = string.Empty;
                            // A card number in basic form is parsed as format 0 and rewritten in
                            // the current CardDataConverter.PresentationFormat; any other form is
                            // shown as stored.
                            if (deviceItem != null) {
                                cardNo = ((details[0][7] != DBNull.Value) ? details[0][7].ToString() : string.Empty);
                                if (CardDataConverter.IsBasicCardNo(cardNo)) {
                                    byte[] ba_cardNo = CardDataConverter.ParseExact(0, cardNo);
                                    cardNo = CardDataConverter.ToString(CardDataConverter.PresentationFormat, ba_cardNo);
                                }
                            }
                            e.Item.SubItems.Add((details[0][3] != DBNull.Value) ? details[0][3].ToString() : string.Empty);
                            e.Item.SubItems.Add(cardNo);
                            e.Item.SubItems.Add((details[0][4] != DBNull.Value) ? Enum.GetName(typeMaker.GetDefType(ATTRIB_TYPE.ATTRIB_EVENT_DETAILS_2), Convert.ToInt32(details[0][4].ToString())) : string.Empty);

                            // The detail value is read as a 64-bit number and named through
                            // EventLogUtils.GetName, which is given the resolver's device name
                            // lookup.
                            e.Item.SubItems.Add((details[0][5] != DBNull.Value) ? EventLogUtils.GetName(evtVal, Convert.ToInt64(details[0][5]), eventDetailsEnumTypes, deviceNameResolver.LookupDeviceName) : string.Empty);
                            // Remembered so repeated requests for this index reuse the item.
                            cachedItem = e.Item;
                            cachedIndex = e.ItemIndex;
                        } else {
                            // The id no longer has a row, so a blank eight-cell row is returned to
                            // satisfy this request.
                            e.Item = new ListViewItem(Enumerable.Repeat(string.Empty, 8).ToArray());
                            cachedItem = null;
                            // Clearing ids and the list size is posted instead of done at once, so
                            // the list view is not resized while it is still waiting for this
                            // item.
                            BeginInvoke(new Action(() => {
                                ids.Clear();
                                evtListView.VirtualListSize = 0;
                                cachedItem = null;
                            }));
                        }
                    }
                }
            } catch (Exception ex) {
                // Failures are logged when logging is on and then shown to the user; the row is
                // left as far as it got.
                if (FailureLog().LogOn) {
                    FailureLog().Write(string.Format("Exception with getting virtual item at index {0} - Exception - {1}", e.ItemIndex, ex));
                }
                MessageBox.Show(ex.Message);
            }
        }


        #endregion
        /// <summary>
        /// Attached to the refresh button, not to the Load event: it puts every filter back to its
        /// default, then reloads the id list and list size from that filter.
        /// </summary>
        void LogControl_Load(object sender, EventArgs e) {
            Cursor.Current = Cursors.WaitCursor;
            // The From picker returns to this fixed earliest day and the To picker to today.
            DateTime defaultDate = new DateTime(2000, 1, 1, 0, 0, 0);

            dateTimepickerFrom.Value = defaultDate;
            dateTimepickerTo.Value = DateTime.Now;
            filterConciergeComboBox.Text = string.Empty;
            // Index 0 is the all entry in both sorted combo boxes, so selecting it removes the
            // card and event type filters.
            filterCardComboBox.SelectedIndex = 0;
            filterCategoryTextBox.Text = string.Empty;
            filterEvtTypeComboBox.SelectedIndex = 0;
            filterNumberOfEventsTextBox.Text = string.Empty;
            // The report parameters are reset here and then filled again by BuildEventFilter
            // below.
            reportParameters.RangeFrom = dateTimepickerFrom.Value.ToShortDateString();
            reportParameters.RangeTo = dateTimepickerTo.Value.ToShortDateString();
            reportParameters.EventDetails = null;
            reportParameters.CardNo = null;
            reportParameters.Category = null;
            reportParameters.ConciergeName = null;
            reportParameters.EventName = null;
            // Clear all items from the event list and reset the index array
            ids.Clear();

            // The filter is built from the control values just set.
            EnumFilter filter = BuildEventFilter();

            using (IDbConnection conn = dbFactory.CreateConnection()) {
                // A new list replaces ids, so the list view has to be resized from its count
                // below.
                this.ids = new List<int>(filter.QueryIds(conn, panelId));
            }
            // The cached row may belong to the old id list, so it is dropped.
            cachedItem = null;

            evtListView.VirtualListSize = ids.Count;
            Cursor.Current = Cursors.Default;

        }

        /// <summary>
        /// Creates the filter controls, adds them in display order to ts and fills the enum-based
        /// lists. Text and selection changes only call Filter_Changed; the refresh button reloads
        /// at once.
        /// </summary>
        ToolStrip BuildFilterToolStrip(ToolStrip ts) {
            refreshTSButton = new ToolStripButton();
            refreshTSButton.Tag = "refreshTSButton";
            refreshTSButton.Image = ((System.Drawing.Image)(ResourceLoader.LoadBitmap(this.GetType(), "refreshTSButton.Image")));
            refreshTSButton.ToolTipText = CultureResources.GetString("Refresh");
            // The refresh button resets all filters through LogControl_Load rather than querying
            // with the current values.
            refreshTSButton.Click += new EventHandler(this.LogControl_Load);

            dateTimepickerFrom = new DateTimePicker();
            dateTimepickerFrom.Name = "dateTimepickerFrom";
            dateTimepickerFrom.Format = DateTimePickerFormat.Short;
            dateTimepickerFrom.Font = new Font(new FontFamily(GenericFontFamilies.SansSerif), 8.25f, FontStyle.Regular, GraphicsUnit.Point, (0xee));
            // The From picker starts at the fixed earliest day so the first query covers all
            // stored events up to today.
            DateTime defaultDT = new DateTime(2000, 1, 1, 0, 0, 0);
            filterStartTime = defaultDT;
            dateTimepickerFrom.Value = defaultDT;
            dateTimepickerFrom.Width = 86;
            // Date changes go through the same handler as combo selections, which only stamps a
            // refresh request.
            dateTimepickerFrom.ValueChanged += new EventHandler(comboBox_SelectedIndexChanged);

            // The To picker keeps its default value, the current moment when it is created.
            filterEndTime = DateTime.Now;
            dateTimepickerTo = new DateTimePicker();
            dateTimepickerTo.Name = "dateTimepickerTo";
            dateTimepickerTo.Format = DateTimePickerFormat.Short;
            dateTimepickerTo.Font = new Font(new FontFamily(GenericFontFamilies.SansSerif), 8.25f, FontStyle.Regular, GraphicsUnit.Point, (0xee));
            dateTimepickerTo.Width = 86;
            dateTimepickerTo.ValueChanged += new EventHandler(comboBox_SelectedIndexChanged);

            dateTimePickerFromHost = new ToolStripControlHost(dateTimepickerFrom);
            dateTimePickerFromHost.Name = "from";
            dateTimePickerFromHost.ToolTipText = CultureResources.GetString("LowRangeFilter");
            dateTimePickerToHost = new ToolStripControlHost(dateTimepickerTo);
            dateTimePickerToHost.Name = "to";
            dateTimePickerToHost.ToolTipText = CultureResources.GetString("HighRangeFilter");

            filterConciergeComboBox = new ToolStripComboBox();
            // Each Name matches a key of controlNames.
            filterConciergeComboBox.Name = "evtLabel";
            filterConciergeComboBox.FlatStyle = FlatStyle.System;
            // The drop-down is widened to its longest entry whenever it opens.
            filterConciergeComboBox.DropDown += new EventHandler(this.OnDropDownItemAdjust);
            filterConciergeComboBox.DropDownStyle = ComboBoxStyle.DropDown;
            // Sorted combo boxes order entries by text, which is why the all entries in
            // SetFilterEnums rely on a leading character to land first.
            filterConciergeComboBox.Sorted = true;
            filterConciergeComboBox.ToolTipText = CultureResources.GetString("filterConciergeTT");
            filterConciergeComboBox.Text = string.Empty;
            // Both typed text and a list choice count as a filter change, since BuildEventFilter
            // treats a chosen entry and free text differently.
            filterConciergeComboBox.TextChanged += comboBox_SelectedIndexChanged;
            filterConciergeComboBox.SelectedIndexChanged += new System.EventHandler(this.comboBox_SelectedIndexChanged);
            filterConciergeComboBox.ComboBox.HandleCreated += WindowMessaging.CreatePostHandler(CultureResources.GetString("Room"));

            filterCardComboBox = new ToolStripComboBox();
            filterCardComboBox.Name = "number";
            filterCardComboBox.FlatStyle = FlatStyle.System;
            // DropDownList allows only list entries, so SelectedIndex always tells whether a card
            // value is chosen.
            filterCardComboBox.DropDownStyle = ComboBoxStyle.DropDownList;
            filterCardComboBox.Sorted = true;
            // Placeholder entry; SetFilterEnums clears the list and adds the real entries.
            filterCardComboBox.Items.Add(CultureResources.GetString("all"));
            filterCardComboBox.ToolTipText = CultureResources.GetString("filterUniversal");
            filterCardComboBox.SelectedIndex = 0;
            filterCardComboBox.SelectedIndexChanged += new System.EventHandler(this.comboBox_SelectedIndexChanged);

            filterCategoryTextBox = new ToolStripTextBox();
            filterCategoryTextBox.Name = "cardLabel";
            filterCategoryTextBox.AutoSize = false;
            filterCategoryTextBox.Width = 60;
            filterCategoryTextBox.ToolTipText = CultureResources.GetString("categoryFilterTT");
            // Five digits is at most 99999, so digit-only text in this box always fits an int.
            filterCategoryTextBox.MaxLength = 5;

            // KeyPress blocks non-digits as they are typed, and the TextChanged handler clears any
            // text that still does not convert to an int.
            filterCategoryTextBox.KeyPress += new KeyPressEventHandler(OnKeyPressNumericOnly);
            filterCategoryTextBox.TextChanged += new EventHandler(Filter_Changed);
            filterCategoryTextBox.TextBox.HandleCreated += WindowMessaging.CreateSendHandler(CultureResources.GetString("Category"));

            filterNumberOfEventsTextBox = new ToolStripTextBox();
            filterNumberOfEventsTextBox.Name = "utcLabel";
            filterNumberOfEventsTextBox.ToolTipText = CultureResources.GetString("numberOfEventLimitTT");
            // Two digits limit the value to 0 to 99.
            filterNumberOfEventsTextBox.MaxLength = 2;
            filterNumberOfEventsTextBox.AutoSize = false;
            filterNumberOfEventsTextBox.Width = 30;
            filterNumberOfEventsTextBox.KeyPress += new KeyPressEventHandler(OnKeyPressNumericOnly);
            filterNumberOfEventsTextBox.TextChanged += new EventHandler(Filter_Changed);
            filterNumberOfEventsTextBox.TextBox.HandleCreated += WindowMessaging.CreateSendHandler(CultureResources.GetString("Event"));

            filterEvtTypeComboBox = new ToolStripComboBox();
            filterEvtTypeComboBox.Name = "detail";
            filterEvtTypeComboBox.FlatStyle = FlatStyle.System;
            filterEvtTypeComboBox.Items.Add(CultureResources.GetString("all"));
            filterEvtTypeComboBox.ToolTipText = CultureResources.GetString("filterEvtTypeTT");
            filterEvtTypeComboBox.SelectedIndex = 0;
            filterEvtTypeComboBox.DropDownStyle = ComboBoxStyle.DropDownList;
            filterEvtTypeComboBox.Sorted = true;
            // Owner drawing lets each event type entry show its icon next to its label.
            filterEvtTypeComboBox.ComboBox.DrawMode = DrawMode.OwnerDrawFixed;
            filterEvtTypeComboBox.ComboBox.DrawItem += new DrawItemEventHandler(FilterEvtTypeComboBox_DrawItem);
            filterEvtTypeComboBox.SelectedIndexChanged += new System.EventHandler(this.comboBox_SelectedIndexChanged);


            ToolStripSeparator seperator1 = new ToolStripSeparator();
            ToolStripSeparator separator2 = new ToolStripSeparator();

            // Controls appear in the order added: date range, separator, the two text boxes and
            // combo boxes, separator, refresh.
            ts.TabStop = true;
            ts.Items.Add(dateTimePickerFromHost);
            ts.Items.Add(dateTimePickerToHost);
            ts.Items.Add(seperator1);
            ts.Items.Add(filterNumberOfEventsTextBox);
            ts.Items.Add(filterConciergeComboBox);
            ts.Items.Add(filterCardComboBox);
            ts.Items.Add(filterCategoryTextBox);
            ts.Items.Add(filterEvtTypeComboBox);
            ts.Items.Add(separator2);
            ts.Items.Add(refreshTSButton);

            // Set before SetFilterEnums so the whole strip exists when FilterEvents next runs.
            filterSettingLoaded = true;

            SetFilterEnums();

            toolStrips = new ToolStrip[] { ts };
            return ts;

        }

        /// <summary>
        /// Shared by both date pickers and the combo boxes.
        /// </summary>
        void comboBox_SelectedIndexChanged(object sender, EventArgs e) {
            Filter_Changed();
        }

        /// <summary>
        /// Draws one event type entry: the icon for an EventTypeItem, then its text in the
        /// highlight colour when selected.
        /// </summary>
        void FilterEvtTypeComboBox_DrawItem(object sender, DrawItemEventArgs e) {

            object item = filterEvtTypeComboBox.Items[e.Index];
            string value = item.ToString();
            EventTypeItem logEventItem = item as EventTypeItem;

            Rectangle rect = e.Bounds;

            e.DrawBackground();
            e.DrawFocusRectangle();

            // With no icon the -4 cancels the +4 text offset below, so plain strings start at the
            // left edge and use the full width.
            int imageSize = -4;

            // If the item is not an event type item, then there will be no images
            string resourceName = logEventItem != null ? logEventItem.GetKey() : null;
            // The icon is square with side rect.Height - 2: for a row 16 pixels high it is 14 by
            // 14 at Left+2, Top+1, and the text starts at Left+18 with Width-18 left.
            if (resourceName != null) {
                var eventIcon = EventTextCatalog.GetImage(resourceName);
                imageSize = rect.Height - 2;

                e.Graphics.DrawImage(eventIcon,
                    new Rectangle(rect.Left + 2, rect.Top + 1, imageSize, imageSize),
                    new Rectangle(0, 0, eventIcon.Width, eventIcon.Height),
                    GraphicsUnit.Pixel);


            }
            // Text is trimmed, kept on one line, centred vertically and cut with an ellipsis when
            // it does not fit.
            TextRenderer.DrawText(e.Graphics,
                                    value.Trim(),
                                        e.Font,
                                        new Rectangle(rect.Left + imageSize + 4, rect.Top, rect.Width - imageSize - 4, rect.Height),
                                        (0 != (e.State & DrawItemState.Selected)) ? SystemColors.HighlightText : SystemColors.WindowText,
                                        TextFormatFlags.Left | TextFormatFlags.EndEllipsis | TextFormatFlags.SingleLine | TextFormatFlags.VerticalCenter);

        }

        //Set Utc atsTimeZoneInfo with current port properties
        public void CreateTimeZoneInfo() {

            // Reads a UTC setting row for deviceItem, so InitializeEventList must have read the
            // panel first.
            string query = string.Format(DBMgr.GET_LATEST_UTC_SETTING_QUERY_TEMPLATE, deviceItem.Id);

            List<object[]> results = new List<object[]>();
            using (var conn = dbFactory.CreateConnection()) {
                using (var cmd = conn.CreateCommand()) {
                    results = DBMgr.GetArray(cmd, query);
                }
            }
            // The first row's first five columns are read as ints into AtsTimeZoneInfo; with no
            // row at all, results[0] throws.
            atsTimeZoneInfo = new AtsTimeZoneInfo((int)results[0][0], (int)results[0][1], (int)results[0][2], (int)results[0][3], (int)results[0][4]);
        }

        #region Filter ToolStrip
        /// <summary>
        /// Fills the concierge list from the event type enum, the card list from the detail-3 enum,
        /// and the event type list from the icon keys of EventTextCatalog. Nothing changes when
        /// TypeMaker is null.
        /// </summary>
        public void SetFilterEnums() {
            if (typeMaker != null) {
                Type enumType = typeMaker.GetDefType(ATTRIB_TYPE.ATTRIB_EVENT_TYPE);
                filterConciergeComboBox.Tag = enumType;
                filterConciergeComboBox.Items.Clear();
                // The enum type is kept in Tag together with the names listed.
                filterConciergeComboBox.Items.AddRange(Enum.GetNames(enumType).Distinct().ToArray());
                filterConciergeComboBox.ToolTipText = CultureResources.GetString("filterConciergeTT");
                filterConciergeComboBox.Text = string.Empty;
                enumType = typeMaker.GetDefType(ATTRIB_TYPE.ATTRIB_EVENT_DETAILS_3);
                filterCardComboBox.Tag = enumType;
                filterCardComboBox.Items.Clear();
                filterCardComboBox.Items.AddRange(Enum.GetNames(enumType).Distinct().ToArray());
                // A leading space sorts the all entry first (a hyphen is ignored in sorting), and
                // index 0 is taken as no card filter.
                filterCardComboBox.Items.Add(" " + CultureResources.GetString("all"));
                filterCardComboBox.ToolTipText = CultureResources.GetString("filterUniversal");
                filterCardComboBox.SelectedIndex = 0;

                // Each icon key becomes an EventTypeItem, drawn with its icon and sorted by its
                // label.
                filterEvtTypeComboBox.Items.Clear();
                filterEvtTypeComboBox.Items.AddRange(EventTextCatalog.GetImageKeys().Select(ed => new EventTypeItem(ed)).ToArray());

                // A plain string, not an EventTypeItem, so BuildEventFilter's as cast yields null
                // for it and FilterEvtTypeComboBox_DrawItem draws it without an icon.
                filterEvtTypeComboBox.Items.Add("-" + CultureResources.GetString("all"));

                //set up an empty item for the filter
                filterEvtTypeComboBox.Items.Add(new EventTypeItem(string.Empty));
                filterEvtTypeComboBox.ToolTipText = CultureResources.GetString("filterEvtTypeTT");
                filterEvtTypeComboBox.SelectedIndex = 0;
            }
        }

        #endregion

        /// <summary>
        /// Grows DropDownWidth to fit the widest entry as measured in the combo's font, adding the
        /// scroll bar width when the list is long enough to scroll; the width never shrinks below
        /// its current value.
        /// </summary>
        void OnDropDownItemAdjust(object sender, EventArgs e) {
            ToolStripComboBox comboBox = (ToolStripComboBox)sender;
            int width = comboBox.DropDownWidth;
            Graphics g = comboBox.ComboBox.CreateGraphics();
            Font font = comboBox.Font;

            // A scroll bar appears only when there are more entries than MaxDropDownItems, so only
            // then is its width added.
            int vertScrollBarWidth = (comboBox.Items.Count > comboBox.MaxDropDownItems) ? SystemInformation.VerticalScrollBarWidth : 0;

            int newWidth;
            // Every entry is cast to string, which holds for the enum-name lists this handler is
            // attached to.
            foreach (string s in ((ToolStripComboBox)sender).Items) {
                newWidth = (int)g.MeasureString(s, font).Width
                    + vertScrollBarWidth;
                if (width < newWidth) {
                    width = newWidth;
                }
            }
            comboBox.DropDownWidth = width;
        }

        /// <summary>
        /// Handler of the Delete menu item and the Delete key. The chosen day is taken up to
        /// 23:59:59 and this panel's events up to then are collected. An RTF export is offered, and
        /// deletion follows whether or not the user exports, unless the export's save dialog is
        /// cancelled.
        /// </summary>
        void OnExportMenuItem(object sender, System.EventArgs e) {
            try {

                // Nothing is done when the list is empty or the panel row was not read.
                if (ids.Count == 0 || deviceItem == null) {
                    return;
                }
                DatePickerDialog dateDlg = new DatePickerDialog(DateTime.Now);

                DateTime dt;
                try {
                    dateDlg.StartPosition = FormStartPosition.CenterParent;

                    DialogResult result = dateDlg.ShowDialog();
                    if (result != DialogResult.OK) {
                        return;
                    }

                    // The chosen day is taken at 23:59:59 local and converted to UTC; at UTC+2
                    // that becomes 21:59:59 UTC of the same day.
                    dt = new DateTime(dateDlg.SelectedDate.Year, dateDlg.SelectedDate.Month, dateDlg.SelectedDate.Day, 23, 59, 59).ToUniversalTime();
                } finally {
                    dateDlg.Dispose();
                }

                // Reused list, emptied so only this cutoff's events are collected.
                idsCrossedTimeZone.Clear();

                using (var conn = dbFactory.CreateConnection()) {
                    using (var cmd = conn.CreateCommand()) {
                        // The cutoff and device id are bound as parameters, and DeleteLog binds
                        // the same two values.
                        cmd.AddParameter("@eventTime", DbType.DateTime).Value = dt;
                        cmd.AddParameter("@devId", DbType.Int32).Value = deviceItem.Id;
                        cmd.CommandText = DBMgr.GET_CR_IDS_BETWEEN_DATES_QUERY_TEMPLATE;

                        using (IDataReader dr = cmd.ExecuteReader()) {
                            while (dr.Read()) {
                                idsCrossedTimeZone.Add(dr.GetInt32(0));
                            }
                        }
                    }
                }

                // With no events up to the cutoff the user is not asked and nothing is deleted.
                if (idsCrossedTimeZone.Count <= 0) {
                    return;
                }

                // Answering No skips the export and goes straight to the deletion.
                if (MessageBox.Show(CultureResources.GetString("eventsCrossingTimeZoneExportPrompt"), CultureResources.GetString("confirmDeleteTitle"), MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button1) == DialogResult.Yes) {
                    string filePath = OnExportEventLog(idsCrossedTimeZone, ExportFormat.Rtf);
                    // A cancelled save dialog keeps the events.
                    if (string.IsNullOrEmpty(filePath)) {
                        return;
                    }
                    // Opens the exported file with the application associated with its type.
                    System.Diagnostics.Process.Start(filePath);
                }

                // Delete the events for this panel
                DeleteLog(dt);
            } catch (Exception ex) {
                if (FailureLog().LogOn) {
                    FailureLog().Write(string.Format("Exception caught on export and delete range dialog - {0}", ex));
                }
                MessageBox.Show(ex.Message);
            }
        }

        /// <summary>
        /// Builds a generic filename from title with the current date and time
        /// </summary>
        public string BuildFileName(string title, DateTime dateTime, string ext) {
            // Parts are not zero-padded: title Log, month 3, day 7, 9:05 gives \Log, the year,
            // then .3.7_9.5. The leading backslash lets the result be appended to a folder path.
            StringBuilder sb = new StringBuilder();
            sb.Append('\\');
            sb.Append(title);
            sb.Append(dateTime.Year.ToString());
            sb.Append('.');
            sb.Append(dateTime.Month.ToString());
            sb.Append('.');
            sb.Append(dateTime.Day.ToString());
            sb.Append('_');
            sb.Append(dateTime.Hour.ToString());
            sb.Append('.');
            sb.Append(dateTime.Minute.ToString());

            // A null ext leaves the name without extension.
            if (ext != null) {
                sb.Append('.');
                sb.Append(ext);
            }

            return sb.ToString();
        }

        /// <summary>
        /// Builds one semicolon-separated line for event id: local time, UserId, event type name,
        /// Ccr name, Room, raw card number, Category name and detail text. The detail names come
        /// from the given enumCmdName function.
        /// </summary>
        KeyValuePair<int, string> GetExportString(int id, Func<ATSDevices, int, string> enumCmdName) {
            List<object[]> results;
            StringBuilder sb = new StringBuilder();

            // select event...
            string query = string.Format("select EventTime, EventType, Ccr, Room, Category, EventDetails, UserId, CardNo from {0} where {1}={2}", "Events", "Id", id);

            results = new List<object[]>();
            using (var conn = dbFactory.CreateConnection()) {
                using (var cmd = conn.CreateCommand()) results = DBMgr.GetArray(cmd, query);
            }

            // Stays 0, with an empty line, when the id has no row.
            int eventId = 0;

            if (results.Count > 0) {
                // The time is parsed from its string form and marked Utc before local conversion.
                DateTime utcTime = DateTime.Parse(results[0][0].ToString());
                utcTime = DateTime.SpecifyKind(utcTime, DateTimeKind.Utc);
                string sDateTime = atsTimeZoneInfo.ConvertToLocal(utcTime).ToString();

                // Each field is followed by a semicolon except the last, so an empty field still
                // keeps the column positions.
                sb.Append(sDateTime);
                sb.Append(';');
                sb.Append((results[0][6] != DBNull.Value) ? results[0][6].ToString() : string.Empty);
                sb.Append(';');

                eventId = Convert.ToInt32(results[0][1]);
                string eventCategoryName = Enum.GetName(typeMaker.GetDefType(ATTRIB_TYPE.ATTRIB_EVENT_TYPE), Convert.ToInt32(results[0][1]));

                if (string.IsNullOrWhiteSpace(eventCategoryName)) {
                    eventCategoryName = string.Format("Unknown event ({0})", eventId);
                }
                sb.Append(eventCategoryName);

                sb.Append(';');

                sb.Append((results[0][2] != DBNull.Value) ? Enum.GetName(typeMaker.GetDefType(ATTRIB_TYPE.ATTRIB_EVENT_DETAILS_3), Convert.ToInt32(results[0][2].ToString())) : string.Empty);
                sb.Append(';');
                sb.Append((results[0][3] != DBNull.Value) ? results[0][3].ToString() : string.Empty);
                sb.Append(';');

                // The card number is written as stored, without the presentation format used in
                // the list.
                sb.Append((results[0][7] != DBNull.Value) ? results[0][7].ToString() : string.Empty);
                sb.Append(';');

                sb.Append((results[0][4] != DBNull.Value) ? Enum.GetName(typeMaker.GetDefType(ATTRIB_TYPE.ATTRIB_EVENT_DETAILS_2), Convert.ToInt32(results[0][4].ToString())) : string.Empty);
                sb.Append(';');

                // A null or blank detail adds nothing after the last semicolon.
                if (results[0][5] != DBNull.Value) {
                    string detail = EventLogUtils.GetName(eventId, Convert.ToInt64(results[0][5]), eventDetailsEnumTypes, enumCmdName);
                    if (!string.IsNullOrWhiteSpace(detail)) {
                        sb.Append(detail);
                    }
                }
            }
            return new KeyValuePair<int, string>(eventId, sb.ToString());
        }

        /// <summary>
        /// Asks for a target file and runs the export for the given ids, returning the chosen path,
        /// or null when the dialog is cancelled.
        /// </summary>
        string OnExportEventLog(IList<int> indexes, ExportFormat exportType) {

            SaveFileDialog saveFileDialog = new SaveFileDialog();
            try {
                // Display Save file dialog box.
                // If user selects a filename
                // set export program settings
                saveFileDialog.FileName = System.Environment.GetFolderPath(Environment.SpecialFolder.Personal);
                // The default name is the user's documents folder plus a time-stamped name;
                // AddExtension with DefaultExt appends .rtf when the user gives none.
                saveFileDialog.FileName += BuildFileName(CultureResources.GetString("eventLog"), DateTime.Now, null);
                saveFileDialog.AddExtension = true;
                saveFileDialog.DefaultExt = "rtf";
                // The CSV choice is offered only for a CSV export; the RTF entry stays first in
                // either case.
                if (exportType == ExportFormat.Csv) { //Offer csv as an option for export
                    saveFileDialog.Filter = "Rich Text Format (.rtf)|*.rtf|Comma Seperated File (.csv)|*.csv";
                } else {
                    saveFileDialog.Filter = "Rich Text Format (.rtf)|*.rtf";
                }

                if (saveFileDialog.ShowDialog() == DialogResult.OK) {
                    // Lets the form repaint where the dialog was before the export starts.
                    Application.DoEvents();

                    // Only the ids and file name are set here; the range and filter labels already
                    // hold what the last BuildEventFilter call wrote.
                    reportParameters.Ids = indexes;
                    reportParameters.FileName = saveFileDialog.FileName;

                    if (deviceItem != null) {
                        reportParameters.PanelName = deviceItem.ToString();
                        reportParameters.PanelId = deviceItem.Id;
                    } else {
                        reportParameters.PanelName = string.Empty;
                    }
                    // The UTC value from AtsTimeZoneInfo is named through the panel's time port
                    // UTC enum.
                    reportParameters.DeviceUtc = Enum.GetName(typeMaker.GetDefType(ATTRIB_TYPE.ATTRIB_TIME_PORT_UTC), atsTimeZoneInfo.Utc);

                    // The format written follows exportType, not the filter the user picked in the
                    // dialog.
                    switch (exportType) {
                        case ExportFormat.Rtf:
                            DoExport(reportParameters);
                            break;
                        case ExportFormat.Csv:
                            DoExportToCsv(reportParameters);
                            break;
                    }

                    return saveFileDialog.FileName;
                } else {
                    return null;
                }
            } catch (Exception) {
                // Exceptions are not rethrown: the dialog's FileName is returned when it is
                // non-null, otherwise null.
                if (saveFileDialog.FileName != null) {
                    return saveFileDialog.FileName;
                }
                return null;
            }
        }

        /// <summary>
        /// When the presentation format is not 0 and the number is in basic form, it is parsed as
        /// format 0 and written in format 1; otherwise, or if conversion throws, the input is
        /// returned unchanged.
        /// </summary>
        string DecipherCardNumber(string cardNumber) {
            try {
                if ((CardDataConverter.PresentationFormat != 0) && CardDataConverter.IsBasicCardNo(cardNumber)) {
                    byte[] parsedBytes = CardDataConverter.ParseExact(0, cardNumber);
                    return CardDataConverter.ToString(1, parsedBytes);
                }
                return cardNumber;
            } catch (Exception) {
                return cardNumber;
            }
        }

        /// <summary>
        /// Writes a Document element whose Header holds the audit.rtf resource text and one colour
        /// block per distinct colour key, followed by an empty Content element and a Time element
        /// with datetime; the writer must be at a place where an element may start.
        /// </summary>
        void ExportMarkupHeader(XmlWriter writer, string datetime) {

            writer.WriteStartElement("Document");

            //Write document Header and Style information
            writer.WriteStartElement("Header");
            writer.WriteAttributeString("Style", "0");
            writer.WriteAttributeString("ColorSpec", "1");

            // The resource is streamed into the Header element as escaped text.
            ExportMarkupFromResources("audit.rtf", writer);

            // Several keys can map to the same colour code, so each code is written only once.
            var writtenColorNumbers = new HashSet<string>();
            // Union puts the empty key first and drops repeated keys; the empty key yields the
            // default colour entry.
            foreach (string colorNumber in new[] { string.Empty }.Union(EventTextCatalog.GetImageKeys())) {
                string key = GetRtfColorCode(colorNumber);
                if (writtenColorNumbers.Add(key)) {
                    string rgb = EventTextCatalog.GetLabel(colorNumber);

                    // The RGB text for the block is taken from EventTextCatalog.GetLabel of the
                    // same key.
                    string toWrite = new StringBuilder().AppendLine().Append('.').Append(key).AppendLine(@"Color \red")
                                                            .Append("\t").AppendLine(@"RGB")
                                        .Append("=").AppendLine(rgb)
                                        .Append("=").AppendLine(@"\green")
                                        .Append("\t").AppendLine(@"\blue")
                                        .Append("\t").AppendLine(@"\ya")
                                        .Append('}').ToString();

                    writer.WriteValue(toWrite);
                }
            }

            // Closes Header.
            writer.WriteEndElement();

            // Content is written with its attributes and closed at once, with no children.
            writer.WriteStartElement("Content");
            writer.WriteAttributeString("Style", "0");
            writer.WriteAttributeString("ColorSpec", "1");

            writer.WriteEndElement();
            writer.WriteElementString("Time", datetime);
            writer.WriteEndElement();

        }

        /// <summary>
        /// Returns color followed by the key's display text, so display text X gives colorX; a null
        /// key or a null display text gives colorDefault.
        /// </summary>
        private static string GetRtfColorCode(string str) {
            string returnValue = "color";
            string convertedString = str != null ? EventTextCatalog.GetDisplayText(str) : null;
            if (convertedString == null) convertedString = "Default";
            return returnValue + convertedString;
        }

        /// <summary>
        /// Copies a resource stream into the writer in 1000-byte pieces until a read returns 0, and
        /// disposes the stream even when writing fails.
        /// </summary>
        void ExportMarkupFromResources(string resourceName, XmlWriter writer) {
            LoaderStream ls = new LoaderStream(resourceName);
            try {
                byte[] buffer = new byte[1000];
                int nrRead;
                System.Text.ASCIIEncoding encoding = new System.Text.ASCIIEncoding();

                do {
                    nrRead = ls.Read(buffer, 0, buffer.Length);
                    if (nrRead == 0) break;
                    // ASCII maps each byte to one char, so splitting the stream into pieces cannot
                    // cut a character in half; bytes above 127 come out as question marks.
                    string toWrite = encoding.GetString(buffer, 0, nrRead);
                    writer.WriteValue(toWrite);
                } while (true);
            } finally {
                ls.Dispose();
            }
        }


        /// <summary>
        /// Deletes this device's events for the cutoff dt, then always reloads the id list and
        /// resizes the list, even when the delete throws.
        /// </summary>
        void DeleteLog(DateTime dt) {
            if (deviceItem == null) {
                return;
            }

            int portId = deviceItem.Id;
            //Delete Events OF Selected Panel Only
            try {


                using (var conn = dbFactory.CreateConnection()) {
                    using (var cmd = conn.CreateCommand()) {
                        cmd.AddParameter("@eventTime", DbType.DateTime).Value = dt;
                        cmd.AddParameter("@devId", DbType.Int32).Value = portId;
                        // Binds the cutoff and device id as parameters to the device event delete
                        // query.
                        DBMgr.ModifyData(cmd, DBMgr.DELETE_DEVICE_EVENT_QUERY_TEMPLATE);
                    }
                }
            } finally {

                // Runs whether or not the delete succeeded, so the list reflects what the database
                // now holds.
                FilterEvents();
                evtListView.BeginUpdate();

                int indexCnt = ids.Count;
                evtListView.VirtualListSize = indexCnt;
                cachedItem = null;
                evtListView.EndUpdate();

                evtListView.Invalidate();
                evtListView.Refresh();
            }
        }

        /// <summary>
        /// Print command: exports every currently listed event to RTF and opens the file; an empty
        /// list does nothing.
        /// </summary>
        void OnExportEventMenuItem(object sender, System.EventArgs e) {
            try {


                if (ids.Count == 0) {
                    return;
                }

                // A null name means the save dialog was cancelled, so nothing is opened.
                string fileName = OnExportEventLog(ids, ExportFormat.Rtf);
                if (fileName != null) {
                    System.Diagnostics.Process.Start(fileName);
                }
            } catch (Exception ex) {
                if (FailureLog().LogOn) {
                    FailureLog().Write(string.Format("Exception caught on print dialog - {0}", ex));
                }
                MessageBox.Show(ex.Message);
            }
        }

        /// <summary>
        /// Same as the print command but offers CSV in the save dialog and writes CSV.
        /// </summary>
        private void OnExportEventToCsvMenuItem(object sender, System.EventArgs e) {

            try {


                if (ids.Count == 0) {
                    return;
                }

                string fileName = OnExportEventLog(ids, ExportFormat.Csv);
                if (fileName != null) {
                    System.Diagnostics.Process.Start(fileName);
                }
            } catch (Exception ex) {
                if (FailureLog().LogOn) {
                    FailureLog().Write(string.Format("Exception caught on print dialog - {0}", ex));
                }
                MessageBox.Show(ex.Message);
            }
        }

        /// <summary>
        /// Reruns the query with the current filter controls and resets the virtual list to the new
        /// id count; does nothing until the filter strip exists.
        /// </summary>
        public void FilterEvents() {
            if (filterSettingLoaded) {
                // Stamping this time marks every refresh request made before it as handled, so
                // filterTimer_Tick does not run again for them.
                lastFilterChangeTime = DateTime.Now;
                Cursor.Current = Cursors.WaitCursor;
                evtListView.BeginUpdate();
                // The list is emptied before ids is cleared so the list view does not ask for rows
                // of a cleared list.
                evtListView.VirtualListSize = 0;

                // Clear all items from the event list and reset the index array
                ids.Clear();

                EnumFilter filter = BuildEventFilter();

                using (var conn = dbFactory.CreateConnection()) {
                    this.ids = new List<int>(filter.QueryIds(conn, panelId));
                }
                // The cached row belonged to the old id list.
                cachedItem = null;
                try {
                    // An ArgumentOutOfRangeException from the resize is ignored so EndUpdate and
                    // the cursor reset still run.
                    evtListView.VirtualListSize = ids.Count;
                } catch (ArgumentOutOfRangeException) { }
                evtListView.EndUpdate();

                Cursor.Current = Cursors.Default;

            }
        }

        /// <summary>
        /// Builds an EnumFilter from the current controls and, as a side effect, writes the range
        /// and filter labels into reportParameters for later exports.
        /// </summary>
        EnumFilter BuildEventFilter() {
            EnumFilter filter = new EnumFilter(typeMaker);

            int iValue;
            //build date clause;
            DateTime dtTimeFrom = new DateTime(dateTimepickerFrom.Value.Year, dateTimepickerFrom.Value.Month,
                                                        dateTimepickerFrom.Value.Day, 0, 0, 0);
            // The From day starts at 00:00 local and the To day ends at 23:59:59 local, both
            // converted to UTC; at UTC+2 the From bound becomes 22:00 UTC of the previous day.
            reportParameters.RangeFrom = dtTimeFrom.ToShortDateString();
            filter.FromDate = dtTimeFrom.ToUniversalTime();
            DateTime dtTimeTo = new DateTime(dateTimepickerTo.Value.Year, dateTimepickerTo.Value.Month,
                                                        dateTimepickerTo.Value.Day, 23, 59, 59);
            reportParameters.RangeTo = dtTimeTo.ToShortDateString();
            filter.ToDate = dtTimeTo.ToUniversalTime();

            reportParameters.EventName = filterNumberOfEventsTextBox.Text;
            // Only digit text sets PriorityLevel; an empty box leaves it at the filter's default.
            if (int.TryParse(filterNumberOfEventsTextBox.Text, out iValue)) {
                filter.PriorityLevel = iValue;
            }

            // A chosen list entry becomes an exact CodeFilter, typed text that matches no entry
            // becomes a NameFilter, and an empty box applies neither.
            if (filterConciergeComboBox.SelectedIndex >= 0) {
                reportParameters.ConciergeName = filterConciergeComboBox.Text;
                filter.CodeFilter = filterConciergeComboBox.Text;
            } else if (!string.IsNullOrWhiteSpace(filterConciergeComboBox.Text)) {
                reportParameters.ConciergeName = filterConciergeComboBox.Text;
                filter.NameFilter = filterConciergeComboBox.Text;
            } else {
                reportParameters.ConciergeName = CultureResources.GetString("all");
            }

            // Index 0 is the all entry, so only a later entry sets ScopeFilter.
            if (filterCardComboBox.SelectedIndex > 0) {
                reportParameters.CardNo = filterCardComboBox.Text;
                filter.ScopeFilter = filterCardComboBox.Text;
            } else {
                reportParameters.CardNo = CultureResources.GetString("all");
            }

            reportParameters.Category = filterCategoryTextBox.Text;
            // Only digit text sets OwnerId, while the report shows the raw text, empty included.
            if (int.TryParse(filterCategoryTextBox.Text, out iValue)) {
                filter.OwnerId = iValue;
            }

            // Index 0 sets no type filter; a later selection sets IdFilter to the item's GetKey
            // value, or to null for the plain all string.
            if (filterEvtTypeComboBox.SelectedIndex > 0) {
                reportParameters.EventDetails = filterEvtTypeComboBox.Text;
                // The all entry, a plain string, sorts after the blank item and sets no type filter.
                filter.IdFilter = (filterEvtTypeComboBox.SelectedItem as EventTypeItem)?.GetKey();
            } else {
                reportParameters.EventDetails = CultureResources.GetString("all");
            }

            // The report panel name falls back to the panel id when the device row was not read.
            reportParameters.PanelName = deviceItem != null ? deviceItem.Caption : panelId.ToString();

            return filter;
        }

        /// <summary>
        /// Only digits and backspace (char 8) reach the box; every other typed character is marked
        /// handled and dropped.
        /// </summary>
        void OnKeyPressNumericOnly(object source, KeyPressEventArgs e) {
            const char BACKSPACE = (char)8;
            if ((!Char.IsDigit(e.KeyChar)) && (e.KeyChar != BACKSPACE)) {
                e.Handled = true;
            }
        }

        /// <summary>
        /// TextChanged handler of the two numeric boxes: text that does not convert to an int, such
        /// as pasted letters, is cleared before a refresh is requested.
        /// </summary>
        void Filter_Changed(object sender, EventArgs e) {
            ToolStripTextBox changedTb = sender as ToolStripTextBox;
            try {
                // Convert.ToInt32 also throws for an empty string, so an emptied box is set to
                // empty again, which leaves it empty.
                Convert.ToInt32(changedTb.Text);
            } catch (Exception) {
                changedTb.Text = String.Empty;
            }
            Filter_Changed();
        }
        #region Context Menu Stuff

        /// <summary>
        /// Replaces the list's context menu with Delete (the Delete key), Print, CSV export and
        /// Copy (Ctrl+C); the shortcut keys work while the list has focus.
        /// </summary>
        public void BuildContextMenu() {
            evtListView.ContextMenuStrip = null;
            evtListView.ContextMenuStrip = new ContextMenuStrip();

            // Delete runs OnExportMenuItem, which offers an export before deleting up to the
            // chosen day.
            ToolStripMenuItem clearItem = (ToolStripMenuItem)evtListView.ContextMenuStrip.Items.Add(CultureResources.GetString("Delete"), null, new EventHandler(OnExportMenuItem));
            clearItem.Tag = "Delete";
            clearItem.ShortcutKeys = Keys.Delete;

            ((ToolStripMenuItem)evtListView.ContextMenuStrip.Items.Add(CultureResources.GetString("Print"), null, new EventHandler(OnExportEventMenuItem))).Tag = "separator";

            ((ToolStripMenuItem)evtListView.ContextMenuStrip.Items.Add(CultureResources.GetString("exportToCsv"), null, new EventHandler(OnExportEventToCsvMenuItem))).Tag = "separator";

            // Copy takes the card number cell of the selected row.
            ToolStripMenuItem copyMenuItem = (ToolStripMenuItem)evtListView.ContextMenuStrip.Items.Add(CultureResources.GetString("copyMenuItem"), null, new EventHandler(OnContextMenuStripCopy));
            copyMenuItem.Tag = "copyMenuItem";
            copyMenuItem.ShortcutKeys = Keys.Control | Keys.C;

        }
        void OnContextMenuStripCopy(object sender, System.EventArgs e) {
            try {
                // With no selected row this indexing throws, and the catch below logs it and shows
                // the message.
                int selectedIndex = evtListView.SelectedIndices[0];
                // Sub-item 5 is the card number as displayed; the copy stays on the clipboard
                // after exit, with 3 tries 200 ms apart if the clipboard is busy.
                Clipboard.SetDataObject(evtListView.Items[selectedIndex].SubItems[5].Text, true, 3, 200);
            } catch (Exception ex) {
                if (FailureLog().LogOn) {
                    FailureLog().Write(string.Format("Exception Caught OnListViewContextCopy {0}", ex));
                }
                MessageBox.Show(ex.Message, CultureResources.GetString("applicationName"), MessageBoxButtons.OK, MessageBoxIcon.Hand);
            }
        }
        #endregion

        /// <summary>
        /// Attached to Load; the help file path is set once the control loads, while the topic
        /// keyword is set in InitializeComponent.
        /// </summary>
        void OnLoad_helpProvider1(object sender, System.EventArgs e) {
            helpProvider1.HelpNamespace = BraleNix.Utilities.Extensions.HelpFilePath;
        }

        /// <summary>
        /// Runs every 300 ms and refilters only when an edit is pending and recent. An edit at t=0
        /// is seen by the next tick, at most 300 ms later, which is newer than the last
        /// FilterEvents and under 800 ms old, so FilterEvents runs and stamps lastFilterChangeTime;
        /// later ticks then skip until the next edit.
        /// </summary>
        private void filterTimer_Tick(object sender, EventArgs e) {
            if (lastRefreshRequestTime > lastFilterChangeTime && DateTime.Now - lastRefreshRequestTime < TimeSpan.FromMilliseconds(800)) {
                FilterEvents();
            }
        }

        #region Component Designer generated code

        /// <summary>
        /// Owns filterTimer, so disposing components stops and releases the timer.
        /// </summary>
        private IContainer components;
        private StatusStrip statusStrip1;
        private ListView evtListView;
        private HelpProvider helpProvider1;
        private System.Windows.Forms.Timer filterTimer;

        /// <summary>
        /// Disposes the designer components; the static card format handler is detached separately
        /// when the window handle is destroyed.
        /// </summary>
        protected override void Dispose(bool disposing) {
            if (disposing && components != null) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Designer layout: the filter strip at the top, the status strip at the bottom, the
        /// virtual details list filling the rest, and filterTimer enabled with a 300 ms interval
        /// from construction.
        /// </summary>
        private void InitializeComponent() {
            this.components = new Container();
            this.filterToolStrip = new ToolStrip();
            this.statusStrip1 = new StatusStrip();
            this.evtListView = new ListView();
            this.helpProvider1 = new HelpProvider();
            this.filterTimer = new System.Windows.Forms.Timer(this.components);
            this.SuspendLayout();
            //
            // filterToolStrip
            //
            this.filterToolStrip.ImageScalingSize = new Size(20, 20);
            this.filterToolStrip.Location = new Point(0, 0);
            this.filterToolStrip.Name = "filterToolStrip";
            this.filterToolStrip.Size = new Size(721, 25);
            this.filterToolStrip.TabIndex = 0;
            this.filterToolStrip.Text = "filterToolStrip";
            //
            // statusStrip1
            //
            this.statusStrip1.ImageScalingSize = new Size(20, 20);
            this.statusStrip1.Location = new Point(0, 545);
            this.statusStrip1.Name = "statusStrip1";
            this.statusStrip1.Padding = new Padding(1, 0, 13, 0);
            this.statusStrip1.Size = new Size(721, 24);
            this.statusStrip1.TabIndex = 1;
            this.statusStrip1.Text = "statusStrip1";
            //
            // evtListView
            //
            this.evtListView.Dock = DockStyle.Fill;
            this.evtListView.Location = new Point(0, 25);
            this.evtListView.Margin = new Padding(3, 2, 3, 2);
            this.evtListView.Name = "evtListView";
            this.evtListView.Size = new Size(721, 520);
            this.evtListView.TabIndex = 2;
            this.evtListView.UseCompatibleStateImageBehavior = false;
            this.evtListView.View = View.Details;
            this.evtListView.VirtualMode = true;
            this.evtListView.RetrieveVirtualItem += new RetrieveVirtualItemEventHandler(this.OnRetrieveVirItem);
            //
            // filterTimer
            //
            this.filterTimer.Enabled = true;
            this.filterTimer.Interval = 300;
            this.filterTimer.Tick += new EventHandler(this.filterTimer_Tick);
            //
            // LogControl
            //
            this.AutoScaleDimensions = new SizeF(8F, 16F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.Controls.Add(this.evtListView);
            this.Controls.Add(this.statusStrip1);
            this.Controls.Add(this.filterToolStrip);
            this.helpProvider1.SetHelpKeyword(this, "eventLog");
            this.helpProvider1.SetHelpNavigator(this, HelpNavigator.Topic);
            this.Margin = new Padding(3, 2, 3, 2);
            this.Name = "LogControl";
            this.helpProvider1.SetShowHelp(this, true);
            this.Size = new Size(721, 569);
            this.Load += new EventHandler(this.OnLoad_helpProvider1);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

        #region IPanelLog Members

        /// <summary>
        /// Entry point for a panel: initializes the list for panelId and returns this control,
        /// docked to fill its host.
        /// </summary>
        public Control Show(int panelId, string dbContext) {
            // panelId and deviceNameResolver must be set before InitializeEventList, which reads
            // the panel and lists rows that use the resolver.
            this.panelId = panelId;
            // The resolver gets the factory's CreateConnection as a delegate together with the
            // panel id.
            deviceNameResolver = new DeviceNameResolver(dbFactory.CreateConnection, panelId);
            Dock = DockStyle.Fill;
            InitializeEventList();
            return this;
        }

        /// <summary>
        /// Reloads with the filter values currently set, without resetting them.
        /// </summary>
        public void RefreshLog() {
            // A fresh resolver picks up device names changed since the last load.
            deviceNameResolver = new DeviceNameResolver(dbFactory.CreateConnection, panelId);
            FilterEvents();
        }

        #endregion

    }
}
