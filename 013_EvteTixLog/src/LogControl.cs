/*
 * Shows and maintains the event log of one panel. Show records the panel id and runs
 * InitializeData, which reads the panel's device record, builds the type maker, the toolbar filter
 * and the context menu, loads the matching event ids and sets up the panel's time zone. The list
 * runs in virtual mode: _idList holds only evt_id values, and each visible row is queried from
 * gk_evts when the list asks for it, with a one-row cache. Filter edits only stamp _loadFinish,
 * and a 300 ms timer compares that with _loadStart to decide when to reload the ids. The context
 * menu exports the current ids to XML or text through CreateFile and the shared _printArguments,
 * copies a card number, or deletes events older than a chosen day after an optional export.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Text;
using System.IO;
using System.Text;
using System.Windows.Forms;
using System.Linq;
using System.Xml;
using UdPluginApi.Framework;
using UdPluginApi.Utilities;
using ZalvaRel.Configuration;
using EvteTix.Config;
using EvteTix.Utilities;
using ZalvaRel.Extensions;

namespace EvteTix.Log
{
    /// <summary>
    /// Panel event log control.
    /// </summary>
    public partial class LogControl : UserControl, IPanelLog, IPluginControl
    {
        #region fields
        /// <summary>
        /// Failure logger; every message is written only when its LogOn flag is set, while the user
        /// still gets a message box.
        /// </summary>
        private readonly IUdFailureLog _failureLog;
        /// <summary>
        /// Each query opens its own connection from this factory and disposes it at the end of its
        /// using block, so no connection is held between calls.
        /// </summary>
        private readonly IUdDbConnectionFactory _dbConnectionFactory;

        /// <summary>
        /// evt_id values that match the current filter. Row N of the virtual list shows the event
        /// whose id is at index N, so the list size is always set from this count. FilterEvents and
        /// ToolBar_ExecuteEventsFilter replace the list.
        /// </summary>
        private IList<int> _idList;
        /// <summary>
        /// Ids of the events older than the cutoff chosen in Filter_Print; these are exported, and
        /// the same predicate is then deleted.
        /// </summary>
        private IList<int> _result;
        /// <summary>
        /// One-item cache for the virtual list, paired with _cacheIndex. It is cleared whenever
        /// _idList is replaced, so a row index of the new list is never given an item built for the
        /// old list.
        /// </summary>
        private ListViewItem _cache;
        private int _cacheIndex;
        private ToolStripComboBox _events;
        private ToolStripComboBox _types;
        private ToolStripTextBox _cardNumber;
        private ToolStripControlHost _dateStart;
        private ToolStripControlHost _dateEnd;
        private DateTimePicker _dateFrom;
        private DateTimePicker _dateFinish;
        private ToolStrip[] _toolbars;
        private ToolStripButton _filterExecute;
        private ToolStripTextBox _floor;
        private DateTime _start;
        private DateTime _finish;
        private string _operatorName;
        private bool _loaded = false;
        /// <summary>
        /// Replaced by a new combo box in ToolBar_Init, which is the instance that is added to the
        /// toolbar.
        /// </summary>
        private ToolStripComboBox _deviceEvents = new ToolStripComboBox();
        private Dictionary<string, string> _toolTips;
        /// <summary>
        /// Filter description and export target shared by several methods. GetEventFilter fills in
        /// the text of each filter setting, and CreateFile adds the ids, file name, device and time
        /// zone just before a file is written.
        /// </summary>
        private PrintArguments _printArguments;
        /// <summary>
        /// Panel device row read in InitializeData. Its Model and FwVersion choose the type maker,
        /// and its Id keys the time zone query, the old-event deletion and the exports.
        /// </summary>
        private DeviceItemData _device;

        /// <summary>
        /// Built for the panel's model and firmware; it supplies the enum types whose names label
        /// event codes, event types and entry types in the list, the filter and the exports.
        /// </summary>
        private TypeMaker _tpMaker;
        /// <summary>
        /// Panel time zone. Stored event dates are treated as UTC and converted through this zone
        /// for display and export.
        /// </summary>
        private AtsTimeZoneInfo _zone;

        private EventDetailsEnumTypes _eventEnum;
        private XmlLocationParser _xmlParser;
        private int _panelId;
        private LogFinder _logFinder;
        /// <summary>
        /// Time of the last FilterEvents run. It is paired with _loadFinish, the time of the last
        /// filter edit, in the timer's reload check.
        /// </summary>
        private DateTime _loadStart;
        private DateTime _loadFinish;

        private IContainer components;
        private ToolStrip toolbar1;
        private StatusStrip statusStrip1;
        private ListView _eventsList;
        private HelpProvider helpProv1;
        private Timer timerMonitoring;
        #endregion

        /// <summary>
        /// Log Control constructor.
        /// </summary>
        /// <param name="failureLog">Logger</param>
        /// <param name="dbConnectionFactory">DB connection factory.</param>
        public LogControl(IUdFailureLog failureLog, IUdDbConnectionFactory dbConnectionFactory)
        {
            _failureLog = failureLog;
            _dbConnectionFactory = dbConnectionFactory;
            InitializeComponent();
            // CardDataConverter.OnChanged is static, so the subscription follows the window
            // handle. It is added when the handle is created, again if the handle is recreated,
            // and removed when the handle is destroyed, so the static event does not keep a
            // destroyed control alive.
            HandleCreated += LogControl_HandleCreated;
            HandleDestroyed += LogControl_HandleDestroyed;
        }

        private void LogControl_HandleCreated(object sender, EventArgs e)
        {
            Utilities.CardDataConverter.OnChanged += CardDataConverter_OnChanged;
        }

        private void LogControl_HandleDestroyed(object sender, EventArgs e)
        {
            Utilities.CardDataConverter.OnChanged -= CardDataConverter_OnChanged;
        }

        private void CardDataConverter_OnChanged(object sender, EventArgs e)
        {
            // Repaints the list so card numbers are drawn again after the converter's presentation
            // format changes.
            _eventsList.Refresh();
        }

        /// <summary>
        /// Initialize form.
        /// </summary>
        private void InitializeData()
        {
            // Tooltip texts keyed by the item names given to the toolbar controls in ToolBar_Init.
            _toolTips = new Dictionary<string, string>
            {
                { "toolDatePickerFrom", "Date from" },
                { "toolDatePickerFinish", "Date to" },
                { "toolEventsBox", "Events" },
                { "toolTypesBox", "Types" },
                { "toolAccessCardNumber", "Card number" },
                { "toolDeviceEventsBox", "Events" },
                { "toolActionBtn", "Apply filter" },
                { "toolFloorBox", "Floor" }
            };

            _eventsList.FullRowSelect = true;
            _eventsList.MultiSelect = false;
            _eventsList.GridLines = true;
            _eventsList.Font = new Font(new FontFamily(GenericFontFamilies.SansSerif), 8.25f, FontStyle.Regular,
                GraphicsUnit.Point, 238);

            // A width of -2 sizes each column to its header text. The column order here must match
            // the order in which EventsList_RetrieveVirtualItem adds subitems: time, entity name,
            // event code name, event type name, action name, card, entry type name, description.
            _eventsList.Columns.Add(CultureResources.GetString("EventTime"), -2, HorizontalAlignment.Left);
            _eventsList.Columns.Add(CultureResources.GetString("Alias"), -2, HorizontalAlignment.Left);
            _eventsList.Columns.Add(CultureResources.GetString("EventType"), -2, HorizontalAlignment.Left);
            _eventsList.Columns.Add(CultureResources.GetString("DeviceName"), -2, HorizontalAlignment.Left);
            _eventsList.Columns.Add(CultureResources.GetString("EntryName"), -2, HorizontalAlignment.Left);
            _eventsList.Columns.Add(CultureResources.GetString("Card"), -2, HorizontalAlignment.Left);
            _eventsList.Columns.Add(CultureResources.GetString("Floor"), -2, HorizontalAlignment.Left);
            _eventsList.Columns.Add(CultureResources.GetString("EventDescr"), -2, HorizontalAlignment.Center);
            _eventsList.RetrieveVirtualItem += new RetrieveVirtualItemEventHandler(EventsList_RetrieveVirtualItem);
            // Owner drawing lets the event type column (index 2) show a status icon. Headers and
            // the other cells keep the default drawing.
            _eventsList.OwnerDraw = true;
            _eventsList.DrawColumnHeader += (s, e) => { e.DrawDefault = true; };
            _eventsList.DrawSubItem += EventsList_OnDrawSubItem;

            _idList = new List<int>();
            _result = new List<int>();

            _printArguments = new PrintArguments();

            // The panel record must be read first, because its model and firmware version decide
            // the location parser, type maker and event enum built next.
            using (var cn = _dbConnectionFactory.CreateConnection())
            using (var cmd = cn.CreateCommand())
            {
                _device = PanelModelData.GetPanelData(cmd, _panelId);
            }

            var model = PanelModelData.ValueOf((PanelModel)_device.Model);
            _xmlParser = model.GetLocationDevice(_device.FwVersion);

            _tpMaker = model.GetTypeMaker(_failureLog, _device.FwVersion);

            _eventEnum = new EventDetailsEnumTypes(_tpMaker);

            // ToolBar_Init must run after the type maker is built, because it calls
            // SetFilterEnums, which fills the combo boxes only when _tpMaker is set. It also sets
            // _loaded, which FilterEvents checks on the next line.
            ToolBar_Init(toolbar1);//create toolbar

            FilterEvents();

            // Sets _zone, which EventsList_RetrieveVirtualItem and CreateLog use to show times in
            // the panel's zone.
            CreateTimeZoneInfo();

            BuildContextMenu();
        }

        /// <summary>
        /// Marks the filter as changed; the timer reloads the events.
        /// </summary>
        private void MarkFilterChanged()
        {
            // Only stamps the edit time; timerMonitoring_Tick reloads when this stamp is newer
            // than _loadStart. A burst of keystrokes therefore leads to at most one reload per
            // timer tick, not one query per key.
            _loadFinish = DateTime.Now;
        }

        private void DrawEventIcon(DrawListViewSubItemEventArgs e)
        {
            // InvokeIfRequired runs the icon drawing on the control's own thread when it is called
            // from another thread.
            this.InvokeIfRequired(() => e.ShowEventIcon());
        }

        private void EventsList_OnDrawSubItem(object sender, DrawListViewSubItemEventArgs e)
        {
            // Column 2 holds the event code name, and its subitem Tag carries the event status set
            // in EventsList_RetrieveVirtualItem. That cell is drawn with its background and an
            // icon; every other cell is drawn by the list.
            if (e.ColumnIndex == 2)
            {
                e.DrawBackground();
                DrawEventIcon(e);
            }
            else
            {
                e.DrawDefault = true;
            }
        }

        /// <summary>
        /// Retrieve events from DB to display.
        /// </summary>
        /// <param name="sender">Event originator.</param>
        /// <param name="arguments">Arguments.</param>
        private void EventsList_RetrieveVirtualItem(object sender, RetrieveVirtualItemEventArgs arguments)
        {
            List<object[]> table = null;

            try
            {
                // Requests for rows past the end of _idList leave the item unset.
                if (arguments.ItemIndex < _idList.Count)
                {
                    // A repeated request for the same row reuses the cached item instead of
                    // running the query again.
                    if (_cache != null && _cacheIndex == arguments.ItemIndex)
                    {
                        arguments.Item = _cache;
                    }
                    else
                    {
                        // The selected columns by position are 0 date, 1 code, 2 d1, 3 action
                        // name, 4 d2, 5 d3, 6 entity name and 8 card. The indexes used below read
                        // these positions, so the column order of the query must not change.
                        const string commandText = "SELECT ev.evt_date, ev.evt_code, ev.evt_d1, act.act_name," +
                                                   " ev.evt_d2, ev.evt_d3, ent.ent_name, act.act_code, ev.evt_card," +
                                                   " ev.evt_push_descr, ent.ent_def_type FROM gk_evts ev" +
                                                   " LEFT OUTER JOIN gk_acts act ON ev.evt_ptype = act.act_ptype" +
                                                   " LEFT OUTER JOIN gk_ents ent ON ev.evt_eid = ent.ent_id" +
                                                   " WHERE ev.evt_no = {0} AND ev.evt_ptype = {1} AND" +
                                                   " ev.evt_id = {2}";

                        // The id is an int taken from _idList and formatted into the text. The
                        // first placeholder takes PanelModelData.DefaultEvtptypeInCommand, and the
                        // ptype is fixed at 1.
                        string commandString =
                            string.Format(commandText, PanelModelData.DefaultEvtptypeInCommand, 1, _idList[arguments.ItemIndex]);

                        using (var cn = _dbConnectionFactory.CreateConnection())
                        using (var cmd = cn.CreateCommand())
                        {
                            table = DBMgr.GetArray(cmd, commandString);
                        }

                        if (table.Count > 0)
                        {
                            // The event code names the first type cell, chooses the status stored
                            // in that cell's Tag, and is passed to the description lookup.
                            var typeEvent = Convert.ToInt32(table[0][1]);
                            var el = Convert.ToDateTime(table[0][0]);
                            // The stored date is taken as UTC and converted into the panel's time
                            // zone, not the zone of the computer running the program.
                            el = DateTime.SpecifyKind(el, DateTimeKind.Utc);
                            var strLocal = _zone.ConvertToLocal(el).ToString();
                            arguments.Item = new ListViewItem(strLocal);

                            // With the left outer join, a missing entity leaves ent_name as
                            // DBNull, which is shown as empty text.
                            if (table[0][6] != DBNull.Value)
                            {
                                arguments.Item.SubItems.Add(table[0][6].ToString());
                            }
                            else
                            {
                                arguments.Item.SubItems.Add(string.Empty);
                            }

                            // Enum.GetName returns null for a code that has no name in the enum,
                            // which leaves the cell blank. The Tag holds the status that the icon
                            // drawing in column 2 uses.
                            arguments.Item.SubItems.Add(Enum.GetName(_tpMaker.GetDefType(DbSelectCommands.DevicetypeCmd), typeEvent)).Tag = EventStatus.GetStatus(typeEvent);
                            arguments.Item.SubItems.Add(Enum.GetName(_tpMaker.GetDefType(DbSelectCommands.EventtypeCmd), Convert.ToInt32(table[0][2].ToString())));
                            var cardNo = string.Empty;
                            // The card text comes from column 8. A basic card number is
                            // re-rendered in the current presentation format, which is why
                            // CardDataConverter_OnChanged repaints the list.
                            if (_device != null)
                            {
                                cardNo = table[0][8].ToString();
                                if (CardDataConverter.IsBasicCardNo(cardNo))
                                {
                                    var cd = CardDataConverter.ParseExact(0, cardNo);
                                    cardNo = Utilities.CardDataConverter.ToString(CardDataConverter.PresentationFormat, cd);
                                }
                            }
                            // The action name goes in before the card, which matches the column
                            // order EntryName, then Card.
                            arguments.Item.SubItems.Add(table[0][3].ToString());

                            arguments.Item.SubItems.Add(cardNo);
                            // evt_d2 is named through the entry-type enum and shown under the
                            // Floor header.
                            arguments.Item.SubItems.Add(Enum.GetName(_tpMaker.GetDefType(DbSelectCommands.EntrytypeCmd), Convert.ToInt32(table[0][4].ToString())));
                            // The description column comes from evt_d3, resolved by
                            // EventLogUtils.GetName with the event code and _logFinder.FindName as
                            // the lookup. It is null when evt_d3 is DBNull.
                            arguments.Item.SubItems.Add(table[0][5] != DBNull.Value
                                ? EventLogUtils.GetName(typeEvent, Convert.ToInt64(table[0][5]), _eventEnum, _logFinder.FindName)
                                : null);

                            // Only an item built from a found row is cached.
                            _cache = arguments.Item;
                            _cacheIndex = arguments.ItemIndex;
                        }
                        else
                        {
                            // When the id returns no row, the list gets eight blank cells for now.
                            // BeginInvoke runs the clearing after this handler returns, so the
                            // list is not resized while it is still retrieving an item. The list
                            // then stays empty until the next reload.
                            arguments.Item = new ListViewItem(Enumerable.Repeat(string.Empty, 8).ToArray());
                            _cache = null;
                            BeginInvoke(new Action(() =>
                            {
                                _idList.Clear();
                                _eventsList.VirtualListSize = 0;
                                _cache = null;
                            }));
                        }
                    }
                }
            }
            catch (Exception exception)
            {
                // On an error the message is logged when logging is on and always shown in a
                // message box, and the requested row gets no item.
                if (_failureLog.LogOn)
                {
                    _failureLog.Write($@"Failed to retrieve log information for item {arguments.ItemIndex}: {exception}");
                }

                MessageBox.Show(exception.Message);
            }
        }

        /// <summary>
        /// Reset the filter and display all log events.
        /// </summary>
        /// <param name="sender">Event originator.</param>
        /// <param name="arguments">Arguments.</param>
        private void ToolBar_ExecuteEventsFilter(object sender, EventArgs arguments)
        {
            // The button resets every filter control and reloads at once instead of waiting for
            // the timer. The date range starts at the same fixed start date that ToolBar_Init uses
            // and runs up to now.
            Cursor.Current = Cursors.WaitCursor;

            //From 01.01.2000
            var start = new DateTime(2000, 1, 1, 0, 0, 0);
            // Setting these controls raises their change handlers, which stamp _loadFinish. This
            // method does not update _loadStart, so the timer may run FilterEvents once more
            // shortly afterwards.
            _dateFrom.Value = start;
            _dateFinish.Value = DateTime.Now;
            _events.Text = string.Empty;
            _types.SelectedIndex = 0;
            _cardNumber.Text = string.Empty;
            _deviceEvents.SelectedIndex = 0;
            _floor.Text = string.Empty;
            // GetEventFilter, called below, overwrites these print arguments with the description
            // of the reset controls.
            _printArguments.DtS = _dateFrom.Value.ToShortDateString();
            _printArguments.DtF = _dateFinish.Value.ToShortDateString();
            _printArguments.DeviceEvent = null;
            _printArguments.Type = null;
            _printArguments.Card = null;
            _printArguments.Event = null;
            _printArguments.Floor = null;
            _idList.Clear();
            var filter = GetEventFilter();
            _idList = new List<int>(filter.GetEvents(_dbConnectionFactory, _panelId));
            // The cache is cleared before the list is resized, so no row of the new list is given
            // the old list's item.
            _cache = null;
            _eventsList.VirtualListSize = _idList.Count;
            Cursor.Current = Cursors.Default;
        }

        /// <summary>
        /// Create the toolbar.
        /// </summary>
        private ToolStrip ToolBar_Init(ToolStrip tb)
        {
            _filterExecute = new ToolStripButton
            {
                Tag = @"Filter",
                Image = IconResources.GetIcon(GetType(), "filter.ico"),
                ToolTipText = CultureResources.GetString("ToolTipFilter")
            };
            // The filter button runs the immediate reset in ToolBar_ExecuteEventsFilter.
            _filterExecute.Click += new EventHandler(ToolBar_ExecuteEventsFilter);

            // The date pickers sit on the toolbar through ToolStripControlHost. Both raise
            // ToolBar_FilterValueChanged, so a date edit leads to a timer reload.
            _dateFrom = new DateTimePicker();
            _dateFrom.Name = "DateFrom";
            _dateFrom.Format = DateTimePickerFormat.Short;
            _dateFrom.Font = new Font(new FontFamily(GenericFontFamilies.SansSerif), 8.25f, FontStyle.Regular, GraphicsUnit.Point, 238);
            var beg = new DateTime(2000, 1, 1, 0, 0, 0);
            _start = beg;
            _dateFrom.Value = beg;
            _dateFrom.Width = 86;
            _dateFrom.ValueChanged += new EventHandler(ToolBar_FilterValueChanged);
            _finish = DateTime.Now;
            _dateFinish = new DateTimePicker();
            _dateFinish.Name = "DateEnd";
            _dateFinish.Format = DateTimePickerFormat.Short;
            _dateFinish.Font = new Font(new FontFamily(GenericFontFamilies.SansSerif), 8.25f, FontStyle.Regular, GraphicsUnit.Point, 238);
            _dateFinish.Width = 86;
            _dateFinish.ValueChanged += new EventHandler(ToolBar_FilterValueChanged);

            _dateStart = new ToolStripControlHost(_dateFrom)
            {
                Name = "toolDatePickerFrom",
                ToolTipText = CultureResources.GetString("ToolTipDateFrom")
            };
            _dateEnd = new ToolStripControlHost(_dateFinish)
            {
                Name = "toolDatePickerFinish",
                ToolTipText = CultureResources.GetString("ToolTipDateFinish")
            };

            // Editable combo box: a picked item filters by its exact event name, and typed text
            // goes to FilterEvent, as GetEventFilter decides. Both text changes and selection
            // changes mark the filter as changed.
            _events = new ToolStripComboBox
            {
                Name = "toolEventsBox",
                FlatStyle = FlatStyle.System
            };
            // ComboBox_DropDown widens the drop-down to fit the longest entry. It casts each item
            // to string, which SetFilterEnums keeps true here by filling this box with enum names
            // only.
            _events.DropDown += ComboBox_DropDown;
            _events.DropDownStyle = ComboBoxStyle.DropDown;
            _events.Sorted = true;
            _events.ToolTipText = CultureResources.GetString("ToolTipEvents");
            _events.Text = string.Empty;
            _events.TextChanged += ToolBar_FilterValueChanged;
            _events.SelectedIndexChanged += ToolBar_FilterValueChanged;
            _events.ComboBox.HandleCreated += ToolTipHelper.ForComboBox(CultureResources.GetString("EventType"));

            // Fixed list; GetEventFilter treats index 0 as no type filter.
            _types = new ToolStripComboBox
            {
                Name = "toolTypesBox",
                FlatStyle = FlatStyle.System,
                DropDownStyle = ComboBoxStyle.DropDownList,
                Sorted = true
            };
            _types.Items.Add(CultureResources.GetString("ShortAll"));
            _types.ToolTipText = CultureResources.GetString("ToolTipTypes");
            _types.SelectedIndex = 0;
            _types.SelectedIndexChanged += ToolBar_FilterValueChanged;

            // Card filter, limited to five digits. The largest value is 99999, which int.TryParse
            // in GetEventFilter always accepts.
            _cardNumber = new ToolStripTextBox
            {
                Name = "toolAccessCardNumber",
                AutoSize = false,
                Width = 60,
                ToolTipText = CultureResources.GetString("ToolTipCardNumber"),
                MaxLength = 5
            };

            // KeyPress blocks typed non-digits. TextChanged clears text that still cannot be read
            // as a number, for example pasted text.
            _cardNumber.KeyPress += ToolBar_FilterByCard;
            _cardNumber.TextChanged += ToolBar_FilterTextValueChanged;
            _cardNumber.TextBox.HandleCreated += ToolTipHelper.ForTextBox(CultureResources.GetString("EntryName"));

            // Floor filter, limited to two digits (0 to 99), with the same input guards as the
            // card box.
            _floor = new ToolStripTextBox
            {
                Name = "toolFloorBox",
                ToolTipText = CultureResources.GetString("ToolTipFloor")
            };
            _floor.MaxLength = 2; _floor.AutoSize = false;
            _floor.Width = 30;
            _floor.KeyPress += ToolBar_FilterByCard;
            _floor.TextChanged += ToolBar_FilterTextValueChanged;
            _floor.TextBox.HandleCreated += ToolTipHelper.ForTextBox(CultureResources.GetString("Alias"));

            // Owner-drawn so each status entry can show its icon; GetEventFilter reads index 0 as
            // any status.
            _deviceEvents = new ToolStripComboBox
            {
                Name = "toolDeviceEventsBox",
                FlatStyle = FlatStyle.System
            };
            _deviceEvents.Items.Add(CultureResources.GetString("ShortAny"));
            _deviceEvents.ToolTipText = CultureResources.GetString("ToolTipDeviceEvents");
            _deviceEvents.SelectedIndex = 0;
            _deviceEvents.DropDownStyle = ComboBoxStyle.DropDownList;
            _deviceEvents.Sorted = true;
            _deviceEvents.ComboBox.DrawMode = DrawMode.OwnerDrawFixed;
            _deviceEvents.ComboBox.DrawItem += ComboBox_DrawItem;
            _deviceEvents.SelectedIndexChanged += ToolBar_FilterValueChanged;

            var vSeparator1 = new ToolStripSeparator();
            var vSeparator2 = new ToolStripSeparator();

            // Items appear from left to right in the order they are added.
            tb.TabStop = true;
            tb.Items.Add(_dateStart);
            tb.Items.Add(_dateEnd);
            tb.Items.Add(vSeparator1);
            tb.Items.Add(_floor);
            tb.Items.Add(_events);
            tb.Items.Add(_types);
            tb.Items.Add(_cardNumber);
            tb.Items.Add(_deviceEvents);
            tb.Items.Add(vSeparator2);
            tb.Items.Add(_filterExecute);

            // Set before SetFilterEnums so that later calls to FilterEvents can run. The control
            // changes made in SetFilterEnums only stamp _loadFinish, and InitializeData's
            // FilterEvents call then moves _loadStart past that stamp, so the timer does not
            // reload again.
            _loaded = true;
            SetFilterEnums();
            _toolbars = new[] { tb };
            return tb;
        }

        /// <summary>
        /// Display events for any filter parameters changed.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="arguments"></param>
        private void ToolBar_FilterValueChanged(object sender, EventArgs arguments)
        {
            // Every filter control routes its changes here.
            MarkFilterChanged();
        }

        /// <summary>
        /// Draw a device event item with its icon.
        /// </summary>
        private void ComboBox_DrawItem(object sender, DrawItemEventArgs arguments)
        {
            // Items are LoadingItem objects, except the plain padded Any text, which has no code
            // and is drawn without an icon.
            var item = _deviceEvents.Items[arguments.Index];
            string txt = item.ToString();

            var loadingItem = item as LoadingItem;

            var bounds = arguments.Bounds;

            // The default of -4 cancels the +4 padding below, so entries without an icon draw
            // their text from the left edge. With an icon the offset is the item height minus 2: a
            // 17-pixel item gets a 15-pixel icon at left+2 and text from left+19.
            var iconOffset = -4;
            arguments.DrawBackground();
            arguments.DrawFocusRectangle();

            // Only LoadingItem entries can get an icon, and only when GetItemCode returns a value.
            var itemIconName = loadingItem?.GetItemCode();
            if (itemIconName != null)
            {
                var icon = EventStatus.GetIcon(itemIconName);
                iconOffset = bounds.Height - 2;

                arguments.Graphics.DrawImage(icon, new Rectangle(bounds.Left + 2, bounds.Top + 1, iconOffset, iconOffset),
                        new Rectangle(0, 0, icon.Width, icon.Height),
                        GraphicsUnit.Pixel);
            }

            // The text is trimmed, so the padded Any entry is drawn without its leading spaces. It
            // is cut with an ellipsis when it is too long and drawn in the highlight color when
            // selected.
            TextRenderer.DrawText(arguments.Graphics, txt.Trim(), arguments.Font,
                    new Rectangle(
                        bounds.Left + iconOffset + 4,
                        bounds.Top,
                        bounds.Width - iconOffset - 4, bounds.Height),
                    ((arguments.State & DrawItemState.Selected) != 0)
                        ? SystemColors.HighlightText
                        : SystemColors.WindowText, TextFormatFlags.EndEllipsis | TextFormatFlags.SingleLine | TextFormatFlags.VerticalCenter);
        }

        /// <summary>
        /// Init timezone.
        /// </summary>
        public void CreateTimeZoneInfo()
        {
            // The query is UtcOffsetCmd formatted with the device id, so _device must already be
            // loaded.
            var sqlCommTz = string.Format(DbSelectCommands.UtcOffsetCmd, _device.Id);
            var dataTz = new List<object[]>();

            using (var cn = _dbConnectionFactory.CreateConnection())
            using (var cmd = cn.CreateCommand())
            {
                dataTz = DBMgr.GetArray(cmd, sqlCommTz);
            }

            // The five columns of the first row build the zone. An empty result throws here, and
            // each value is unboxed with (int), which throws unless the provider returns Int32
            // values.
            _zone = new AtsTimeZoneInfo((int)dataTz[0][0], (int)dataTz[0][1], (int)dataTz[0][2], (int)dataTz[0][3], (int)dataTz[0][4]);
        }

        /// <summary>
        /// Load events and types for the filter.
        /// </summary>
        public void SetFilterEnums()
        {
            // Does nothing until the type maker exists; ToolBar_Init calls it after InitializeData
            // has set _tpMaker.
            if (_tpMaker != null)
            {
                // The events box lists the names of the device-type enum, the same enum that
                // labels column 2 of the list, and keeps that type in its Tag.
                var t = _tpMaker.GetDefType(DbSelectCommands.DevicetypeCmd);
                _events.Tag = t;
                _events.Items.Clear();
                _events.Items.AddRange(Enum.GetNames(t).Distinct().ToArray());
                _events.ToolTipText = CultureResources.GetString("ToolTipEvents");
                _events.Text = string.Empty;

                t = _tpMaker.GetDefType(DbSelectCommands.EventtypeCmd);
                _types.Tag = t;
                _types.Items.Clear();
                _types.Items.AddRange(Enum.GetNames(t).Distinct().ToArray());
                // The All entry is padded with leading spaces. With Sorted on, GetEventFilter
                // treats whatever sits at index 0 as no type filter.
                _types.Items.Add($"       {CultureResources.GetString("ShortAll")}");
                _types.ToolTipText = CultureResources.GetString("ToolTipTypes");
                _types.SelectedIndex = 0;

                _deviceEvents.Items.Clear();
                // Adds one LoadingItem per known status, then the padded Any text and a
                // LoadingItem with an empty code. Index 0 is again read as no filter.
                _deviceEvents.Items.AddRange(EventStatus.GetStatuses().Select(x => new LoadingItem(x)).ToArray());
                _deviceEvents.Items.Add($"       {CultureResources.GetString("ShortAny")}");
                _deviceEvents.Items.Add(new LoadingItem(string.Empty));
                _deviceEvents.ToolTipText = CultureResources.GetString("ToolTipDeviceEvents");
                _deviceEvents.SelectedIndex = 0;
            }
        }

        /// <summary>
        /// Dropdown menu enumeration is examined to determine the width of the adjustable pop-up window.
        /// </summary>
        private void ComboBox_DropDown(object sender, EventArgs e)
        {
            var param = (ToolStripComboBox)sender;

            // The width only grows, because it starts from the current DropDownWidth.
            int maxValue = param.DropDownWidth;
            int curValue;

            using (Graphics g = param.ComboBox.CreateGraphics())
            {
                var font = param.Font;

                // A list with more items than MaxDropDownItems shows a vertical scroll bar, so
                // that bar's width is added to each measured text.
                int vertScrollBarWidth =
                        (param.Items.Count > param.MaxDropDownItems) ? SystemInformation.VerticalScrollBarWidth : 0;

                foreach (string value in ((ToolStripComboBox)sender).Items)
                {
                    curValue = (int)g.MeasureString(value, font).Width + vertScrollBarWidth;

                    if (maxValue < curValue)
                    {
                        maxValue = curValue;
                    }
                }

                param.DropDownWidth = maxValue;
            }
        }

        /// <summary>
        /// Export and remove old events.
        /// </summary>
        /// <param name="sender">Event originator</param>
        /// <param name="e">Arguments.</param>
        private void Filter_Print(object sender, EventArgs e)
        {
            try
            {
                // Asks for a cutoff day, collects the ids of this device's events before it into
                // _result, offers an export, and then deletes those events. It does nothing when
                // the current list is empty or no device record was loaded.
                if (_idList.Count == 0 || _device == null)
                {
                    return;
                }

                DateTime end;
                using (var dlg = new DataChoice(DateTime.Now))
                {
                    dlg.StartPosition = FormStartPosition.CenterParent;
                    if (dlg.ShowDialog() != DialogResult.OK)
                    {
                        return;
                    }
                    // The cutoff is the last second of the chosen day, 23:59:59, converted to UTC
                    // like the stored dates. The same value is used to collect ids and to delete,
                    // both with "<".
                    end = new DateTime(dlg.GetDate().Year, dlg.GetDate().Month, dlg.GetDate().Day, 23, 59, 59).ToUniversalTime();
                }

                //Collect old events.
                _result.Clear();

                using (var cn = _dbConnectionFactory.CreateConnection())
                using (var cmd = cn.CreateCommand())
                {
                    // The named parameters :p7 and :p8 bind the cutoff and device id.
                    // DeleteOldEvents binds the same names with the same predicate, so the rows
                    // deleted match the ids collected here.
                    cmd.AddParameter("p7", DbType.DateTime).Value = end;
                    cmd.AddParameter("p8", DbType.Int32).Value = _device.Id;
                    cmd.CommandText =
                        @"SELECT evt_id FROM gk_evts WHERE evt_date < :p7 AND evt_rid = :p8";

                    using (var rdr = cmd.ExecuteReader())
                    {
                        while (rdr.Read())
                        {
                            _result.Add(rdr.GetInt32(0));
                        }
                    }
                }

                // When there are no old events, nothing is exported or deleted, and the list is
                // left as it is.
                if (_result.Count <= 0)
                {
                    return;
                }

                // The answer decides whether the old events are exported first. When they are,
                // DeleteOldEvents below runs only once the file is written: a cancelled save
                // dialog or a failed export keeps them.
                if (MessageBox.Show(CultureResources.GetString("DeleteQst"),
                        CultureResources.GetString("DeletingRecords"),
                        MessageBoxButtons.YesNo, MessageBoxIcon.Question,
                        MessageBoxDefaultButton.Button1, 0) == DialogResult.Yes)
                {
                    //All old events upload.
                    var urlString = CreateFile(_result, FileTypes.XML);

                    // CreateFile returns null when the dialog is cancelled or writing the file fails.
                    if (string.IsNullOrEmpty(urlString))
                    {
                        return;
                    }
                    // Opens the exported file with the shell's default program for its type.
                    Process.Start(urlString);
                }
                //Delete old events.
                DeleteOldEvents(end);
            }
            catch (Exception exception)
            {
                // Errors, including those from the delete, are logged when logging is enabled and
                // then shown. DeleteOldEvents has already refreshed the list in its finally block
                // before such an error gets here.
                if (_failureLog.LogOn)
                {
                    _failureLog.Write($@"Failed to print events: {exception}");
                }
                MessageBox.Show(exception.Message);
            }
        }

        /// <summary>
        /// Creating a file name.
        /// </summary>
        /// <param name="title">File name prefix.</param>
        /// <param name="dateTime">Current date and time.</param>
        /// <param name="ext">File extension.</param>
        public string BuildFileName(string title, DateTime dateTime, string ext)
        {
            StringBuilder str = new StringBuilder();
            // The leading backslash lets the result be appended to a folder path, as CreateFile
            // does.
            str.Append('\\');
            str.Append(title);
            // The parts are not zero-padded: month 7, day 3, hour 9 and minute 5 give "7.3_9.5"
            // after the year. A null ext leaves the name without an extension.
            str.Append(dateTime.Year.ToString());
            str.Append('.');
            str.Append(dateTime.Month.ToString());
            str.Append('.');
            str.Append(dateTime.Day.ToString());
            str.Append('_');
            str.Append(dateTime.Hour.ToString());
            str.Append('.');
            str.Append(dateTime.Minute.ToString());

            if (ext != null)
            {
                str.Append('.');
                str.Append(ext);
            }

            return str.ToString();
        }

        /// <summary>
        /// Builds the text line of an event.
        /// </summary>
        /// <param name="id">Item ID.</param>
        /// <param name="getName">Delegate to get item name.</param>
        /// <returns>Event code and string of the event.</returns>
        private KeyValuePair<int, string> CreateLog(int id, Func<ATSDevices, int, string> getName)
        {
            // Builds one semicolon-separated line with the fields in the order of the list
            // columns: local time, entity name, event code name, event type name, action name, raw
            // card, entry type name and description.
            var strEventDescr = new StringBuilder();
            const string commandText = "SELECT ev.evt_date, ev.evt_code, ev.evt_d1, act.act_name," +
                                       " ev.evt_d2, ev.evt_d3, ent.ent_name, act.act_code, ev.evt_card, ev.evt_push_descr," +
                                       " ent.ent_def_type FROM gk_evts ev" +
                                       " LEFT OUTER JOIN gk_acts act ON ev.evt_ptype = act.act_ptype" +
                                       " LEFT OUTER JOIN gk_ents ent ON ev.evt_eid = ent.ent_id" +
                                       " WHERE ev.evt_no = {0} AND ev.evt_ptype = {1} AND" +
                                       " ev.evt_id = {2}";

            // Same query and placeholders as in EventsList_RetrieveVirtualItem, so the columns are
            // read by the same positions.
            string commandString =
                string.Format(commandText, PanelModelData.DefaultEvtptypeInCommand, 1, id);
            var dataEvents = new List<object[]>();

            using (var cn = _dbConnectionFactory.CreateConnection())
            using (var cmd = cn.CreateCommand())
            {
                dataEvents = DBMgr.GetArray(cmd, commandString);
            }
            // ticks receives the event code (evt_code) and is returned as the Key; for an id with
            // no row it stays 0 and the text stays empty.
            var ticks = 0;

            if (dataEvents.Count > 0)
            {
                // The date is parsed back from its string form and then taken as UTC, as in the
                // list.
                var el = DateTime.Parse(dataEvents[0][0].ToString());
                el = DateTime.SpecifyKind(el, DateTimeKind.Utc);
                var strLocal = _zone.ConvertToLocal(el).ToString();
                strEventDescr.Append(strLocal);
                strEventDescr.Append(';');
                strEventDescr.Append(dataEvents[0][6] != DBNull.Value
                    ? dataEvents[0][6].ToString()
                    : string.Empty);
                strEventDescr.Append(';');
                ticks = Convert.ToInt32(dataEvents[0][1]);
                strEventDescr.Append(Enum.GetName(_tpMaker.GetDefType(DbSelectCommands.DevicetypeCmd),
                            Convert.ToInt32(dataEvents[0][1])));
                strEventDescr.Append(';');
                strEventDescr.Append(
                    Enum.GetName(_tpMaker.GetDefType(DbSelectCommands.EventtypeCmd),
                            Convert.ToInt32(dataEvents[0][2].ToString())));
                strEventDescr.Append(';');
                strEventDescr.Append(dataEvents[0][3].ToString());
                strEventDescr.Append(';');

                // The raw column 8 value is written here. WriteXmlReport passes it through
                // ConvertCardString; the text export writes it as is.
                strEventDescr.Append(dataEvents[0][8] != DBNull.Value ? dataEvents[0][8].ToString() : string.Empty);

                strEventDescr.Append(';');
                strEventDescr.Append(Enum.GetName(_tpMaker.GetDefType(DbSelectCommands.EntrytypeCmd), Convert.ToInt32(dataEvents[0][4].ToString())));
                strEventDescr.Append(';');
                // The description is appended only when evt_d3 is present and the resolved name is
                // not blank. Otherwise the line ends with the separator, which leaves an empty
                // last field.
                if (dataEvents[0][5] != DBNull.Value)
                {
                    var ent_name = EventLogUtils.GetName(ticks, Convert.ToInt64(dataEvents[0][5]), _eventEnum, getName);

                    if (!string.IsNullOrWhiteSpace(ent_name))
                    {
                        strEventDescr.Append(ent_name);
                    }
                }
            }

            return new KeyValuePair<int, string>(ticks, strEventDescr.ToString());
        }

        /// <summary>
        /// Asks for a file name and saves the events to it.
        /// </summary>
        /// <param name="result">The list of events.</param>
        /// <param name="fileType">File type.</param>
        /// <returns>File name, or null when the dialog is cancelled or writing the file fails.</returns>
        private string CreateFile(IList<int> result, FileTypes fileType)
        {
            // The default name is the Personal folder plus BuildFileName without an extension.
            // AddExtension then adds the extension from the selected filter pattern, or
            // DefaultExt.
            var dlg = new SaveFileDialog();

            try
            {
                dlg.FileName = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
                dlg.FileName += BuildFileName(CultureResources.GetString("Filter"),
                    DateTime.Now, null);
                dlg.AddExtension = true;
                dlg.DefaultExt = ".txt";
                if (fileType == FileTypes.XML)
                {
                    dlg.Filter = "(*.xml)|*.xml";
                }
                else
                {
                    dlg.Filter = "(*.txt)|*.txt";
                }

                if (dlg.ShowDialog() == DialogResult.OK)
                {
                    // DoEvents processes pending messages, so the area under the closed dialog can
                    // repaint before the export runs on this thread.
                    Application.DoEvents();
                    // The ids and file name go into the shared _printArguments. Its filter fields
                    // still hold what the last GetEventFilter call wrote.
                    _printArguments.results = result;
                    _printArguments.fileName = dlg.FileName;

                    if (_device != null)
                    {
                        _printArguments.dev = _device.ToString();
                        _printArguments.nId = _device.Id;
                    }
                    else
                    {
                        _printArguments.dev = string.Empty;
                    }

                    // The time zone label is the name of _zone.Utc in the type maker's
                    // "UndefasUTC" enum.
                    _printArguments.tz = Enum.GetName(_tpMaker.GetDefType(@"UndefasUTC"), _zone.Utc);

                    if (fileType == FileTypes.XML)
                    {
                        CreateXmlFile(_printArguments);
                    }
                    else
                    {
                        CreateTxtFile(_printArguments);
                    }

                    // CreateTxtFile and CreateXmlFile clear the name when writing fails.
                    return _printArguments.fileName;
                }

                return null;
            }
            catch (Exception)
            {
                // If an exception reaches here, the method returns the dialog's file name whenever
                // it is set, rather than null.
                if (dlg.FileName != null)
                {
                    return dlg.FileName;
                }
                return null;
            }
        }

        /// <summary>
        /// Save to the txt file.
        /// </summary>
        /// <param name="arguments">Arguments.</param>
        private void CreateTxtFile(object arguments)
        {
            // A LogFinder for the device id in args.nId supplies the name lookups used for event
            // descriptions.
            var args = (PrintArguments)arguments;
            var logFinder = new LogFinder(_dbConnectionFactory,
                args.nId);
            IList<int> results = args.results;
            string fileName = args.fileName;
            //Logging to TXT file.
            try
            {
                var file = new FileInfo(fileName);
                // File.CreateText creates the file or overwrites an existing one, writing UTF-8.
                var sw = File.CreateText(fileName);
                try
                {
                    sw.WriteLine(CultureResources.GetString("ReportHeader"));
                    sw.WriteLine(string.Format("{0} {1}; {2} {3}",
                            CultureResources.GetString("PrintDate"), DateTime.Now,
                            CultureResources.GetString("PrintOperator"), _operatorName));

                    sw.WriteLine(string.Format("{0}: {1}",
                        CultureResources.GetString("Timezone"), args.tz));

                    sw.WriteLine(CultureResources.GetString("PrintDescrParams"));
                    sw.WriteLine(CultureResources.GetString("Devices") + ": " + args.dev);

                    var dtstr = string.Format(CultureResources.GetString("IntervalDate"),
                        args.DtS, args.DtF);
                    sw.WriteLine(dtstr);

                    sw.WriteLine(CultureResources.GetString("Alias") + ": " + args.Floor);

                    // Empty filter fields are replaced with default texts, and these are stored
                    // back into args, so later reports reuse them.
                    if (args.Event == null)
                    {
                        args.Event = CultureResources.GetString("ShortAnyEvent");
                    }

                    sw.WriteLine(CultureResources.GetString("EventType") + ": " + args.Event);

                    if (args.Type == null)
                    {
                        args.Type = CultureResources.GetString("ShortAll");
                    }

                    sw.WriteLine(CultureResources.GetString("DeviceName") + ": " + args.Type);

                    sw.WriteLine(CultureResources.GetString("EntryName") + ": " + args.Card);

                    if (args.DeviceEvent == null)
                    {
                        args.DeviceEvent = CultureResources.GetString("Floor");
                    }

                    sw.WriteLine(CultureResources.GetString("Floor") + ": " + args.DeviceEvent);

                    // The column header line uses the same field order as the lines CreateLog
                    // builds.
                    var cstr = string.Format("{0};{1};{2};{3};{4};{5};{6};{7}", CultureResources.GetString("EventTime"),
                        CultureResources.GetString("Alias"), CultureResources.GetString("EventType"),
                        CultureResources.GetString("DeviceName"), CultureResources.GetString("EntryName"), CultureResources.GetString("Card"), CultureResources.GetString("Floor"),
                        CultureResources.GetString("EventDescr"));
                    sw.WriteLine(cstr);

                    // An empty list leaves a file with only the header, and the finally block
                    // still closes it.
                    if (args.results.Count == 0)
                    {
                        return;
                    }

                    var perStep = (double)(1D / results.Count);
                    var per = 0D;

                    foreach (var item in results)
                    {
                        sw.WriteLine(CreateLog(item, logFinder.FindName).Value);
                        per += perStep;
                    }
                }
                finally
                {
                    sw.Dispose();
                }
            }
            catch (Exception exception)
            {
                // On failure the error is logged and shown, and fileName is set to null, which
                // CreateFile returns as its failure result.
                if (_failureLog.LogOn)
                {
                    _failureLog.Write($@"Failed to create file holding events {args}: {exception}");
                }
                MessageBox.Show(exception.Message);
                args.fileName = null;
            }
        }

        /// <summary>
        /// Save to the xml file.
        /// </summary>
        /// <param name="arguments">Arguments.</param>
        private void CreateXmlFile(object arguments)
        {
            // Wraps WriteXmlReport. On an error it logs and shows the message and clears fileName,
            // so CreateFile returns null.
            var args = (PrintArguments)arguments;
            string fileName = args.fileName;
            try
            {
                var file = new FileInfo(fileName);
                WriteXmlReport(args);
            }
            catch (Exception exception)
            {
                if (_failureLog.LogOn)
                {
                    _failureLog.Write($@"Failed to create file holding events {args}: {exception}");
                }
                MessageBox.Show(exception.Message);
                args.fileName = null;
            }
        }

        /// <summary>
        /// Write the xml report.
        /// </summary>
        /// <param name="arguments">Arguments.</param>
        private void WriteXmlReport(PrintArguments arguments)
        {
            // The StreamWriter owns the file. CloseOutput is false, so closing the XmlWriter
            // leaves the stream open, and the finally block disposes it.
            var xmlFile = new StreamWriter(arguments.fileName);
            try
            {
                var settings = new XmlWriterSettings();

                settings.Indent = true;
                settings.IndentChars = "\t";
                settings.CloseOutput = false;

                XmlWriter writer = XmlWriter.Create(xmlFile, settings);

                // WriteStartDocument(true) writes standalone="yes" in the XML declaration.
                writer.WriteStartDocument(true);
                // eventlog holds the style block written by WriteReportHeader, then reportparams,
                // which holds the description values and the table.
                writer.WriteStartElement(@"eventlog");

                WriteReportHeader(writer, CultureResources.GetString("ReportHeader"));

                writer.WriteStartElement(@"reportparams");
                writer.WriteElementString(@"valuename", CultureResources.GetString("ReportHeader"));
                writer.WriteElementString(@"value", string.Format("{0} {1}; {2} {3}",
                        CultureResources.GetString("PrintDate"), DateTime.Now,
                        CultureResources.GetString("PrintOperator"), _operatorName));

                writer.WriteElementString(
                    @"value", string.Format("{0}: {1}",
                        CultureResources.GetString("Timezone"), arguments.tz));

                writer.WriteElementString(@"value", CultureResources.GetString("PrintDescrParams"));
                writer.WriteElementString(@"value",
                    CultureResources.GetString("Devices") + ": " + arguments.dev);

                var dtFormat = string.Format(CultureResources.GetString("IntervalDate"),
                    arguments.DtS, arguments.DtF);
                writer.WriteElementString(@"value", dtFormat);

                writer.WriteElementString(@"value",
                    CultureResources.GetString("Alias") + ": " + arguments.Floor);

                if (arguments.Event == null)
                {
                    arguments.Event = CultureResources.GetString("ShortAnyEvent");
                }
                writer.WriteElementString(@"value",
                    CultureResources.GetString("EventType") + ": " + arguments.Event);

                if (arguments.Type == null)
                {
                    arguments.Type = CultureResources.GetString("ShortAll");
                }
                writer.WriteElementString(@"value",
                    CultureResources.GetString("DeviceName") + ": " + arguments.Type);

                writer.WriteElementString(@"value",
                    CultureResources.GetString("EntryName") + ": " + arguments.Card);

                if (arguments.DeviceEvent == null)
                {
                    arguments.DeviceEvent = CultureResources.GetString("ShortAny");
                }
                writer.WriteElementString(@"value",
                    CultureResources.GetString("Floor") + ": " + arguments.DeviceEvent);

                //Table creation.
                writer.WriteStartElement(@"table");
                writer.WriteAttributeString(@"style", @"resTbl");
                // Split into at most 8 parts, so any semicolons inside the last field, the
                // description, stay in it.
                char[] splitChar = { ';' };

                var i = 0;

                writer.WriteStartElement(@"tablehead");
                writer.WriteStartElement(@"tablerow");//Status line..
                // "&nbsp;" is written as element text, so XmlWriter escapes its ampersand, and a
                // reader gets the literal text &nbsp;.
                writer.WriteElementString(@"header", @"&nbsp;");
                writer.WriteElementString(@"header", CultureResources.GetString("EventTime"));
                writer.WriteElementString(@"header", CultureResources.GetString("Alias"));
                writer.WriteElementString(@"header", CultureResources.GetString("EventType"));
                writer.WriteElementString(@"header", CultureResources.GetString("DeviceName"));
                writer.WriteElementString(@"header", CultureResources.GetString("EntryName"));
                writer.WriteElementString(@"header", CultureResources.GetString("Card"));
                writer.WriteElementString(@"header", CultureResources.GetString("Floor"));
                writer.WriteElementString(@"header", CultureResources.GetString("EventDescr"));
                writer.WriteEndElement();//endRow
                writer.WriteEndElement();//tableHead

                writer.WriteStartElement(@"tablebody");

                // An empty list returns before any row is written.
                if (arguments.results.Count == 0)
                {
                    return;
                }

                var perStep = (double)(1D / arguments.results.Count);
                var per = 0D;
                //Body table.
                var logFinder =
                    new LogFinder(_dbConnectionFactory,
                        arguments.nId);

                foreach (var item in arguments.results)
                {
                    i++;
                    var eventString = CreateLog(item, logFinder.FindName);
                    var eventSubStrings = eventString.Value.Split(splitChar, 8);
                    writer.WriteStartElement(@"tablerow");
                    // The first cell is a row number that starts at 1.
                    writer.WriteElementString(@"align", i.ToString());
                    writer.WriteElementString(@"align",
                        !string.IsNullOrWhiteSpace(eventSubStrings[0]) ? eventSubStrings[0] : @"&nbsp;");
                    writer.WriteElementString(@"align",
                        !string.IsNullOrWhiteSpace(eventSubStrings[1]) ? eventSubStrings[1] : @"&nbsp;");
                    writer.WriteStartElement(@"align");
                    // The class matches one of the Status classes written by WriteReportHeader,
                    // because both use GetStyleName on the status of the event code.
                    writer.WriteAttributeString(@"class", GetStyleName(EventStatus.GetStatus(eventString.Key)));
                    writer.WriteValue(!string.IsNullOrWhiteSpace(eventSubStrings[2])
                        ? eventSubStrings[2]
                        : @"&nbsp;");
                    writer.WriteEndElement();
                    writer.WriteElementString(@"align",
                        !string.IsNullOrWhiteSpace(eventSubStrings[3]) ? eventSubStrings[3] : @"&nbsp;");
                    writer.WriteElementString(@"align",
                        !string.IsNullOrWhiteSpace(eventSubStrings[4]) ? eventSubStrings[4] : @"&nbsp;");
                    // Only the XML report converts the card field; the text export writes the raw
                    // value.
                    var cardString = ConvertCardString(eventSubStrings[5]);
                    writer.WriteElementString(@"align", !string.IsNullOrWhiteSpace(cardString) ? cardString : @"&nbsp;");
                    writer.WriteElementString(@"align",
                        !string.IsNullOrWhiteSpace(eventSubStrings[6]) ? eventSubStrings[6] : @"&nbsp;");
                    writer.WriteElementString(@"align",
                        !string.IsNullOrWhiteSpace(eventSubStrings[7]) ? eventSubStrings[7] : @"&nbsp;");
                    writer.WriteEndElement();
                    per += perStep;
                }

                writer.WriteEndElement(); //tableBody
                writer.WriteEndElement(); //table
                writer.WriteEndElement(); //reportparams
                writer.WriteEndElement(); //eventlog
                writer.WriteEndDocument();

                writer.Flush();
                writer.Close();
            }
            finally
            {
                xmlFile.Dispose();
            }
        }

        /// <summary>
        /// Rewrites a basic card number in unsigned form when the current presentation format is
        /// not Card. Otherwise, or when parsing throws, the text is returned unchanged.
        /// </summary>
        private string ConvertCardString(string cardString)
        {
            try
            {
                if (CardDataConverter.PresentationFormat != KeyTypes.Card && CardDataConverter.IsBasicCardNo(cardString))
                {
                    var cardData = CardDataConverter.ParseExact(0, cardString);
                    return CardDataConverter.ToString(KeyTypes.UnsignedCard, cardData);
                }
                else
                    return cardString;
            }
            catch (Exception)
            {
                return cardString;
            }
        }

        /// <summary>
        /// Write header.
        /// </summary>
        /// <param name="xmlW">XmlWriter.</param>
        /// <param name="headerText">Text.</param>
        private void WriteReportHeader(XmlWriter xmlW, string headerText)
        {
            // Opens the style and rule elements. The CSS file and the status classes are written
            // as text inside rule, which the first WriteEndElement below closes; computedStyle and
            // valuename then follow inside style.
            xmlW.WriteStartElement(@"style");
            xmlW.WriteStartElement(@"rule");
            xmlW.WriteAttributeString(@"selector", @"body");
            xmlW.WriteAttributeString(@"definition", @"{font-size : 11px}");
            LoadStyle(@"xtbl.css", xmlW);

            HashSet<string> fontStyles = new HashSet<string>();

            // The empty status comes first, then every known status. Union drops repeated values.
            foreach (string item in Enumerable.Repeat(string.Empty, 1).Union(EventStatus.GetStatuses()))
            {
                string colorStr = GetStyleName(item);
                // Several statuses can map to the same class name; the HashSet makes sure each
                // class is written only once.
                if (fontStyles.Add(colorStr))
                {
                    string fontcolorhex = EventStatus.GetColorHex(item);
                    // Builds one CSS class block, such as ".StatusRed {" for a color name Red,
                    // with the text from GetColorHex inserted as one line.
                    string styleString = new StringBuilder()
                            .AppendLine()
                            .Append('.').Append(colorStr)
                            .AppendLine(@" {")
                            .Append('\t').AppendLine(@"font-size:inherit;")
                            .Append("\t").AppendLine(fontcolorhex)
                            .Append("\t").AppendLine(@"font-weight:normal;")
                            .Append('\t').AppendLine(@"text-align:left;")
                            .Append('\t').AppendLine(@"vertical-align:top;")
                            .Append('}').ToString();
                    xmlW.WriteValue(styleString);
                }
            }
            xmlW.WriteEndElement();
            xmlW.WriteStartElement(@"computedStyle");
            xmlW.WriteAttributeString("selector", @".HeaderReport1");
            xmlW.WriteAttributeString("property", @"font-family");
            xmlW.WriteEndElement();
            xmlW.WriteElementString(@"valuename", headerText);
            xmlW.WriteEndElement();
        }

        /// <summary>
        /// Style class name of an event status.
        /// </summary>
        /// <param name="status">Event status.</param>
        /// <returns>Style class name.</returns>
        private static string GetStyleName(string status)
        {
            // A null status, or one that has no color name, gets StatusDefault.
            string prefix = @"Status";
            string name = status != null ? EventStatus.GetColorName(status) : null;
            if (name == null)
            {
                name = @"Default";
            }
            return prefix + name;
        }

        /// <summary>
        /// Copy style from file to XML stream.
        /// </summary>
        /// <param name="fileName">Style file name.</param>
        /// <param name="writer">XmlWriter.</param>
        private void LoadStyle(String fileName, XmlWriter writer)
        {
            using (var reader =
                new LoaderStream(fileName))
            {
                // Reads the file in 1000-byte blocks and decodes each block as ASCII, in which
                // every byte is one character, so a block boundary never splits a character. Bytes
                // above 127 decode as '?'.
                var b = new byte[1000];
                int numread;
                var enc = new ASCIIEncoding();
                for (; ; ) //Read All file and write it to XmlWriter
                {
                    numread = reader.Read(b, 0, b.Length); //Read block from file to stream
                    if (numread == 0)
                    {
                        break; //Reading is completed, file has ended
                    }
                    string text = enc.GetString(b, 0, numread);
                    writer.WriteValue(text);
                }
            }
        }

        /// <summary>
        /// Remove events.
        /// </summary>
        /// <param name="endLog">End date to remove to.</param>
        private void DeleteOldEvents(DateTime endLog)
        {
            if (_device == null)
            {
                return;
            }

            var deviceId = _device.Id;
            // Same predicate and parameter names as the id query in Filter_Print.
            var cmdText = @"DELETE FROM gk_evts WHERE evt_date < :p7 AND evt_rid = :p8";

            try
            {
                using (var cn = _dbConnectionFactory.CreateConnection())
                using (var cmd = cn.CreateCommand())
                {
                    var param = cmd.CreateParameter();
                    param.DbType = DbType.DateTime;
                    param.ParameterName = "p7";
                    param.Value = endLog;
                    cmd.Parameters.Add(param);
                    var param2 = cmd.CreateParameter();
                    param2.DbType = DbType.Int32;
                    param2.ParameterName = "p8";
                    param2.Value = deviceId;
                    cmd.Parameters.Add(param2);

                    DBMgr.ModifyData(cmd, cmdText);
                }
            }
            finally //Refresh log.
            {
                // The list is reloaded whether the delete succeeds or throws; an exception then
                // carries on to Filter_Print.
                FilterEvents();

                // FilterEvents has already sized the list. Setting the size again, clearing the
                // cache and refreshing makes the visible rows get retrieved again, so deleted
                // events disappear from view.
                _eventsList.BeginUpdate();
                var temp = _idList.Count;
                _eventsList.VirtualListSize = temp;
                _cache = null;
                _eventsList.EndUpdate();
                _eventsList.Invalidate();
                _eventsList.Refresh();
            }
        }

        /// <summary>
        /// Unloading events on an XML schema.
        /// </summary>
        /// <param name="sender">Event originator.</param>
        /// <param name="e">Arguments.</param>
        private void File_GenerateXml(object sender, EventArgs e)
        {
            try
            {
                // Exports every id of the current filter, not only the rows that are visible.
                if (_idList.Count == 0)
                {
                    return;
                }

                // CreateFile shows the save dialog and writes the file; it returns null on cancel
                // or when writing fails.
                var urlString = CreateFile(_idList, FileTypes.XML);

                if (urlString != null)
                {
                    Process.Start(urlString);
                }
            }
            catch (Exception exception)
            {
                if (_failureLog.LogOn)
                {
                    _failureLog.Write($@"Failed to generate file with events: {exception}");
                }

                MessageBox.Show(exception.Message);
            }
        }

        /// <summary>
        /// Unloading events in a text file.
        /// </summary>
        /// <param name="sender">Event originator.</param>
        /// <param name="e">Arguments.</param>
        private void File_GenerateTxt(object sender, EventArgs e)
        {
            try
            {
                if (_idList.Count == 0)
                {
                    return;
                }

                var urlString = CreateFile(_idList, FileTypes.TXT);

                if (urlString != null)
                {
                    Process.Start(urlString);
                }
            }
            catch (Exception exception)
            {
                if (_failureLog.LogOn)
                {
                    _failureLog.Write($@"Failed to generate file with events: {exception}");
                }

                MessageBox.Show(exception.Message);
            }
        }

        /// <summary>
        /// Load data and display logs.
        /// </summary>
        public void FilterEvents()
        {
            // Before ToolBar_Init the filter controls do not exist, and GetEventFilter reads them.
            if (!_loaded)
                return;

            // The start stamp tells the timer that the edits made before this point are handled.
            _loadStart = DateTime.Now;
            Cursor.Current = Cursors.WaitCursor;
            _eventsList.BeginUpdate();
            // The list is emptied before the ids are replaced, and is sized to the new count only
            // after the cache is cleared.
            _eventsList.VirtualListSize = 0;
            _idList.Clear();
            var filter = GetEventFilter();
            _idList = new List<int>(filter.GetEvents(_dbConnectionFactory, _panelId));
            _cache = null;
            // An ArgumentOutOfRangeException from setting the size is ignored.
            try
            {
                _eventsList.VirtualListSize = _idList.Count;
            }
            catch (ArgumentOutOfRangeException)
            {
            }

            _eventsList.EndUpdate();
            Cursor.Current = Cursors.Default;
        }

        private EventFilter GetEventFilter()
        {
            var filter = new EventFilter(_tpMaker);

            // Whole days are used: from local midnight of the start day to 23:59:59 of the end
            // day, both converted to UTC like the stored dates. At UTC+3, 00:00 of the start day
            // becomes 21:00 UTC on the day before.
            var dfrom = new DateTime(_dateFrom.Value.Year, _dateFrom.Value.Month, _dateFrom.Value.Day, 0, 0, 0);
            _printArguments.DtS = dfrom.ToShortDateString();
            filter.FilterDateStart(dfrom.ToUniversalTime());

            var dto = new DateTime(_dateFinish.Value.Year, _dateFinish.Value.Month, _dateFinish.Value.Day, 23, 59, 59);
            _printArguments.DtF = dto.ToShortDateString();
            filter.FilterDateFinish(dto.ToUniversalTime());

            _printArguments.Floor = _floor.Text;

            // Empty or non-numeric floor text adds no floor filter.
            if (int.TryParse(_floor.Text, out int floor))
            {
                filter.FilterFloor(floor);
            }

            // A selected item filters by its exact name. Typed text with no selection filters
            // through FilterEvent. Empty text means any event.
            if (_events.SelectedIndex >= 0)
            {
                _printArguments.Event = _events.Text;
                filter.FilterEvtName(_events.Text);
            }
            else if (!string.IsNullOrWhiteSpace(_events.Text))
            {
                _printArguments.Event = _events.Text;
                filter.FilterEvent(_events.Text);
            }
            else
            {
                _printArguments.Event = CultureResources.GetString("ShortAnyEvent");
            }

            // Index 0 is the All entry, so only a later index adds a type filter.
            if (_types.SelectedIndex > 0)
            {
                _printArguments.Type = _types.Text;
                filter.FilterEventTypeName(_types.Text);
            }
            else
            {
                _printArguments.Type = CultureResources.GetString("ShortAll");
            }

            _printArguments.Card = _cardNumber.Text;

            // An empty card box adds no card filter.
            if (int.TryParse(_cardNumber.Text, out int card))
            {
                filter.FilterCardNumber(card);
            }

            // Any selection other than index 0 filters by the status code of the selected
            // LoadingItem.
            if (_deviceEvents.SelectedIndex > 0)
            {
                _printArguments.DeviceEvent = _deviceEvents.Text;

                filter.FilterEventCode((_deviceEvents.SelectedItem as LoadingItem).GetItemCode());
            }
            else
            {
                _printArguments.DeviceEvent = CultureResources.GetString("ShortAny");
            }

            // GetEventFilter stores the device caption here; CreateFile later replaces it with the
            // device's ToString text.
            _printArguments.dev = _device != null ? _device.Caption : _panelId.ToString();

            return filter;
        }

        /// <summary>
        /// Blocks the wrong keystrokes to text fields.
        /// </summary>
        /// <param name="sender">Event originator.</param>
        /// <param name="e">Arguments.</param>
        private void ToolBar_FilterByCard(object sender, KeyPressEventArgs e)
        {
            // Lets through digits and Backspace only. Pasted text does not pass through KeyPress,
            // so ToolBar_FilterTextValueChanged checks it.
            if (!char.IsDigit(e.KeyChar) && e.KeyChar != (char)Keys.Back)
            {
                e.Handled = true;
            }
        }

        /// <summary>
        /// Filters the value entered in a filter.
        /// </summary>
        /// <param name="sender">Event originator.</param>
        /// <param name="e">Arguments.</param>
        private void ToolBar_FilterTextValueChanged(object sender, EventArgs e)
        {
            var param = sender as ToolStripTextBox;

            try
            {
                // Convert.ToInt32 throws for empty or non-numeric text, and the box is then
                // cleared. For empty text this sets the same empty value again. Either way the
                // filter is marked as changed.
                Convert.ToInt32(param.Text);
            }
            catch (Exception)
            {
                param.Text = string.Empty;
            }

            MarkFilterChanged();
        }

        /// <summary>
        /// Building a context menu for the list.
        /// </summary>
        public void BuildContextMenu()
        {
            //Befor rebuild - Clear Old one. 
            _eventsList.ContextMenuStrip = null;

            // The old menu is dropped and a new one is built with four items: export and delete,
            // XML export, text export and copy.
            _eventsList.ContextMenuStrip = new ContextMenuStrip();

            var mPrint = (ToolStripMenuItem)_eventsList.ContextMenuStrip.Items.Add(CultureResources.GetString("Filter"), null, Filter_Print);
            mPrint.Tag = @"Print";
            // The Delete key opens the export-and-delete flow in Filter_Print.
            mPrint.ShortcutKeys = Keys.Delete;

            var xmlFile = (ToolStripMenuItem)_eventsList.ContextMenuStrip.Items.Add(CultureResources.GetString("ToXml"), null, File_GenerateXml);
            xmlFile.Tag = @"XMLFile";

            var txtFile = (ToolStripMenuItem)_eventsList.ContextMenuStrip.Items.Add(CultureResources.GetString("ToTxt"), null, File_GenerateTxt);
            txtFile.Tag = @"XMLFile";

            var file = (ToolStripMenuItem)_eventsList.ContextMenuStrip.Items.Add(CultureResources.GetString("Copy"), null, FileMenuCopy);
            file.Tag = @"TXTFile";
            // Ctrl+C copies the card number of the selected row.
            file.ShortcutKeys = Keys.C | Keys.Control;
        }

        /// <summary>
        /// Copying information in the clipboard.
        /// </summary>
        /// <param name="sender">Event originator.</param>
        /// <param name="e">Arguments.</param>
        private void FileMenuCopy(object sender, EventArgs e)
        {
            try
            {
                // When no row is selected, indexing throws, and the catch reports it.
                // SetDataObject keeps the data after exit and retries 3 times, 200 ms apart, if
                // the clipboard is busy.
                var selDevice = _eventsList.SelectedIndices[0];
                Clipboard.SetDataObject(
                        _eventsList.Items[selDevice].
                                SubItems[5].Text.ToString(), true, 3, 200);
            }
            catch (Exception exception)
            {
                if (_failureLog.LogOn)
                {
                    _failureLog.Write($@"Failed to copy text: {exception}");
                }

                MessageBox.Show(exception.Message, CultureResources.GetString("Copying"), MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Show controls.
        /// </summary>
        /// <param name="panelId">Panel Id.</param>
        /// <param name="dbContext">DB context.</param>
        /// <returns>Control.</returns>
        public Control Show(int panelId, string dbContext)
        {
            // _panelId must be set before InitializeData, which reads the panel record by it.
            _panelId = panelId;
            _logFinder = new LogFinder(_dbConnectionFactory, panelId);
            Dock = DockStyle.Fill;
            InitializeData();
            return this;
        }

        public void RefreshLog()
        {
            // Replaces the name lookup for the panel and reloads the ids with the current filter
            // settings.
            _logFinder = new LogFinder(_dbConnectionFactory, _panelId);
            FilterEvents();
        }

        /// <summary>
        /// Start help system.
        /// </summary>
        /// <param name="sender">Event originator.</param>
        /// <param name="e">Arguments</param>
        private void LogControl_Load(object sender, EventArgs e)
        {
            // Points the help provider at the help file; the Log.htm topic is set in
            // InitializeComponent.
            helpProv1.HelpNamespace = Utilities.Extensions.HelpFilePath;
        }

        private void timerMonitoring_Tick(object sender, EventArgs e)
        {
            // Worked case: an edit at 0 ms and a tick at 250 ms. _loadFinish is newer than
            // _loadStart and only 250 ms old, so the ids reload and _loadStart moves past the
            // edit. Later ticks skip until the next edit. An edit that is already more than 800 ms
            // old when a tick checks it is not reloaded.
            if (_loadFinish > _loadStart && DateTime.Now - _loadFinish < TimeSpan.FromMilliseconds(800))
            {
                FilterEvents();
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                // components holds the monitoring timer, so disposing it also stops the ticks.
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Designer layout. The list is virtual in Details view. The timer is enabled from
        /// construction at 300 ms, but before any edit both stamps are equal, so it does not
        /// reload. The fill-docked list is added first, so the toolbar and status strip, added
        /// after it, take their edges before the list fills the rest.
        /// </summary>
        private void InitializeComponent()
        {
            components = new Container();
            toolbar1 = new ToolStrip();
            statusStrip1 = new StatusStrip();
            _eventsList = new ListView();
            helpProv1 = new HelpProvider();
            timerMonitoring = new Timer(components);
            SuspendLayout();
            // 
            // toolbar1
            // 
            toolbar1.ImageScalingSize = new Size(20, 20);
            toolbar1.Location = new Point(0, 0);
            toolbar1.Name = "toolbar1";
            toolbar1.Size = new Size(721, 25);
            toolbar1.TabIndex = 0;
            toolbar1.Text = "toolbar1";
            // 
            // statusStrip1
            // 
            statusStrip1.ImageScalingSize = new Size(20, 20);
            statusStrip1.Location = new Point(0, 545);
            statusStrip1.Name = "statusStrip1";
            statusStrip1.Padding = new Padding(1, 0, 13, 0);
            statusStrip1.Size = new Size(721, 24);
            statusStrip1.TabIndex = 1;
            statusStrip1.Text = "statusStrip1";
            // 
            // _eventsList
            // 
            _eventsList.Dock = DockStyle.Fill;
            _eventsList.Location = new Point(0, 25);
            _eventsList.Margin = new Padding(3, 2, 3, 2);
            _eventsList.Name = "_eventsList";
            _eventsList.Size = new Size(721, 520);
            _eventsList.TabIndex = 2;
            _eventsList.UseCompatibleStateImageBehavior = false;
            _eventsList.View = View.Details;
            _eventsList.VirtualMode = true;
            _eventsList.RetrieveVirtualItem += new RetrieveVirtualItemEventHandler(EventsList_RetrieveVirtualItem);
            // 
            // timerMonitoring
            // 
            timerMonitoring.Enabled = true;
            timerMonitoring.Interval = 300;
            timerMonitoring.Tick += new EventHandler(timerMonitoring_Tick);
            // 
            // LogControl
            // 
            AutoScaleDimensions = new SizeF(8F, 16F);
            AutoScaleMode = AutoScaleMode.Font;
            Controls.Add(_eventsList);
            Controls.Add(statusStrip1);
            Controls.Add(toolbar1);
            helpProv1.SetHelpKeyword(this, "Log.htm");
            helpProv1.SetHelpNavigator(this, HelpNavigator.Topic);
            Margin = new Padding(3, 2, 3, 2);
            Name = "LogControl";
            helpProv1.SetShowHelp(this, true);
            Size = new Size(721, 569);
            Load += new EventHandler(LogControl_Load);
            ResumeLayout(false);
            PerformLayout();
        }

        /// <summary>
        /// Device event status item of the filter.
        /// </summary>
        private sealed partial class LoadingItem
        {
            /// <summary>
            /// Status code handed to the event filter and to GetItemCode-based icon drawing.
            /// </summary>
            private readonly string _code;
            /// <summary>
            /// Display text looked up once in the constructor.
            /// </summary>
            private readonly string _text;

            internal LoadingItem(string code)
            {
                _code = code;
                _text = EventStatus.GetStatusText(_code);
            }

            /// <summary>
            /// The combo box and ComboBox_DrawItem show this text.
            /// </summary>
            public override string ToString()
            {
                return _text;
            }
        }

        /// <summary>
        /// Report arguments.
        /// </summary>
        private sealed class PrintArguments
        {
            /// <summary>
            /// Ids written by the export, set by CreateFile.
            /// </summary>
            public IList<int> results;
            /// <summary>
            /// Target path; the writers set it to null when writing fails.
            /// </summary>
            public string fileName;
            /// <summary>
            /// Short date texts of the filter range in local time, set by GetEventFilter.
            /// </summary>
            public string DtS;
            public string DtF;
            public string Event;
            public string Type;
            public string Card;
            public string DeviceEvent;
            /// <summary>
            /// Device text for the report header.
            /// </summary>
            public string dev;
            public string Floor;
            /// <summary>
            /// Device id used to create the LogFinder for description lookups.
            /// </summary>
            public int nId;
            public Form mwin;
            /// <summary>
            /// Time zone label written into the report header.
            /// </summary>
            public string tz;
        }
    }
}
