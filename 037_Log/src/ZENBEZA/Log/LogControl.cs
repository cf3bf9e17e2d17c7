/*
 * Shows one panel's event log in a virtual, owner-drawn ListView, with a toolbar of filters and a
 * context menu to purge, export and copy events. Show sets the panel id and device lookup, then
 * InitializeLog loads the panel record and type maker, builds the toolbar, runs the first filter,
 * reads the panel time zone and builds the menu, in that order. A filter run stores only the ids
 * of matching events in logItems; RetrieveVirtualItem then reads each visible row from the
 * database on demand and keeps the last built row as a one-entry cache. Filter edits stamp
 * lastChangeTime, and a 300 ms timer compares that stamp with lastFilterTime to rerun the query.
 * BuildFilter also records readable filter texts in argsExport, and the XML and text exports write
 * those texts into their report headers.
 */
namespace ZENBEZA.Log
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Data;
    using System.Diagnostics;
    using System.IO;
    using System.Linq;
    using System.Text;
    using System.Windows.Forms;  
    using System.Xml;

    using ZENBEZA.Log.Api;
    using ZENBEZA.Config;
    using ZENBEZA.Log.Controls.EventLog;
    using ZENBEZA.Utilities;

    using UdPluginApi.Framework;
    using UdPluginApi.Utilities;

    using ZalvaRel.Configuration;
    using ZalvaRel.Extensions;

    using Bitmap = System.Drawing.Bitmap;
    using BgColor = System.Drawing.SystemColors;
    using Color = System.Drawing.Color;
    using Font = System.Drawing.Font;
    using FontFamily = System.Drawing.FontFamily;
    using FontStyle = System.Drawing.FontStyle;
    using FormStartPosition = System.Windows.Forms.FormStartPosition;
    using GraphicsUnit = System.Drawing.GraphicsUnit;
    using HorizontalAlignment = System.Windows.Forms.HorizontalAlignment;
    using Image = System.Drawing.Image;
    using Rectangle = System.Drawing.Rectangle;
    using Size = System.Drawing.Size;
    using SystemFonts = System.Drawing.SystemFonts;
    using Text = System.Drawing.Text;
    using ImgResource = ZENBEZA.Log.Resources.Images;

    public partial class LogControl : UserControl, ZalvaRel.Configuration.IPanelLog, ZalvaRel.Configuration.IPluginControl
    {
        /// <summary>
        /// Failure log; every handler here writes to it only when LogOn is set.
        /// </summary>
        private readonly IUdFailureLog failureLog;
        /// <summary>
        /// Each query opens its own connection and command and disposes both before returning.
        /// </summary>
        private readonly IUdDbConnectionFactory dbConnectionFactory;
        /// <summary>
        /// Raises the card presentation change; the subscription exists only while this control has
        /// a window handle.
        /// </summary>
        private readonly IZenbezaSettingsChanged settingsChanged;
        private readonly IZenbezaSettings zenbezaSettings;
        private readonly IEventClassificationMap eventClassificationMap;

        /// <summary>
        /// Ids of the events that match the current filter, in query order. A row index of the
        /// virtual list is an index into this list, and its Count is the list's VirtualListSize.
        /// </summary>
        private IList<int> logItems;
        /// <summary>
        /// Ids of the events a purge would remove, collected in OnClearLogButtonClick and handed to
        /// the export before deletion.
        /// </summary>
        private IList<int> excludedList;
        /// <summary>
        /// One-entry row cache: the last ListViewItem built by RetrieveVirtualItem and the row
        /// index it was built for. Every path that replaces or empties logItems also sets item to
        /// null so a stale row is not returned.
        /// </summary>
        private ListViewItem item;
        private int startIndex;

        private ToolStripComboBox typesCombo;
        private ToolStripComboBox typeParamCombo;
        private ToolStripTextBox accCodeBox;
        private ToolStripControlHost startHost;
        private ToolStripControlHost endHost;
        private DateTimePicker startPicker;
        private DateTimePicker endPicker;
        /// <summary>
        /// Holds the single toolbar after ToolStripApp has filled it.
        /// </summary>
        private ToolStrip[] tools;

        private ToolStripButton updateFilterButton;
        private ToolStripTextBox smStatusBox;
        private DateTime cleanDateTime;
        private DateTime endDateTime;
        
        private string logOwner;
        /// <summary>
        /// FilterEvents does nothing while this is false. ToolStripApp sets it once the controls
        /// read by BuildFilter exist.
        /// </summary>
        private bool filter = false;

        /// <summary>
        /// Replaced by a fully set-up combo in ToolStripApp.
        /// </summary>
        private ToolStripComboBox typeCategoryCombo = new ToolStripComboBox();

        private Dictionary<string, string> colors;
        /// <summary>
        /// Shared export request. BuildFilter writes the filter description texts, EventExport adds
        /// ids, file name, device and time zone, and the writers substitute default texts for
        /// nulls.
        /// </summary>
        private ExportRequest argsExport;

        /// <summary>
        /// The panel's database record, loaded in InitializeLog; its Id scopes purges and its Model
        /// and FwVersion choose the type maker.
        /// </summary>
        private DeviceItemData panelData;
        /// <summary>
        /// Supplies, per log column, the enum type used to turn stored integers into names.
        /// </summary>
        private TypeMaker eventTypeMaker;
        /// <summary>
        /// Panel time zone built by CreateTimeZoneInfo; stored event times are UTC and are
        /// converted through it for display and export.
        /// </summary>
        private AtsTimeZoneInfo deviceTzInfo;
        private EventDetailsEnumTypes eventDetailedEnumTypes;
        private XmlLocationParser defaultXmlParser;
        private int panelId;
        /// <summary>
        /// Device name source passed to the detail text builder; recreated in Show and RefreshLog.
        /// </summary>
        private DeviceDatabaseLookup deviceLookup;
        /// <summary>
        /// Start time of the last FilterEvents run and time of the last filter edit;
        /// OnRefreshTimerTick compares the two.
        /// </summary>
        private DateTime lastFilterTime;
        private DateTime lastChangeTime;

        private IContainer components;
        private ToolStrip toolStrip;
        private StatusStrip statusStrip;
        private ListView listLogView;
        private HelpProvider EventLogHelpProvider;
        /// <summary>
        /// Ticks every 300 ms from construction onward, driving the delayed refilter.
        /// </summary>
        private System.Windows.Forms.Timer refreshTimer;

        /// <summary>
        /// Stores the dependencies and builds the designer controls only; no log data is read until
        /// Show is called.
        /// </summary>
        public LogControl(IUdFailureLog failureLog, IUdDbConnectionFactory dbConnectionFactory,
            IZenbezaSettingsChanged settingsChanged, IZenbezaSettings zenbezaSettings, IEventClassificationMap eventClassificationMap)
        {
            this.failureLog = failureLog;
            this.dbConnectionFactory = dbConnectionFactory;
            this.settingsChanged = settingsChanged;
            this.zenbezaSettings = zenbezaSettings;
            this.eventClassificationMap = eventClassificationMap;

            this.InitializeComponent();

            // Tying the settings subscription to the window handle keeps the settings object from
            // holding this control after its handle is gone.
            this.HandleCreated += this.OnHandleCreated;
            this.HandleDestroyed += this.OnHandleDestroyed;
        }

        private void OnHandleCreated(object sender, EventArgs e)
        {
            this.settingsChanged.OnCardPresentationFormatChanged += this.OnCardPresentationFormatChanged;
        }

        private void OnHandleDestroyed(object sender, EventArgs e)
        {
            this.settingsChanged.OnCardPresentationFormatChanged -= this.OnCardPresentationFormatChanged;
        }

        /// <summary>
        /// Repaints the list; row text is produced in RetrieveVirtualItem, which reads the card
        /// presentation setting each time it builds a row.
        /// </summary>
        private void OnCardPresentationFormatChanged(object sender, EventArgs e)
        {
            this.listLogView.Refresh();
        }

        /// <summary>
        /// Sets up the list and loads everything the rows depend on. ToolStripApp must come before
        /// FilterEvents, because FilterEvents returns at once until ToolStripApp sets the filter
        /// flag, and BuildFilter reads the toolbar controls.
        /// </summary>
        private void InitializeLog()
        {
            this.InitColorsTable();

            this.listLogView.FullRowSelect = true;
            this.listLogView.MultiSelect = false;
            this.listLogView.GridLines = true;

            this.listLogView.Font = new Font(new FontFamily(System.Drawing.Text.GenericFontFamilies.SansSerif), 8.25F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(238)));
            // The eight columns match the eight values built per row in RetrieveVirtualItem and
            // per line in BuildLogString. A width of -2 sizes each column to its header text.
            this.listLogView.Columns.Add(CultureResources.GetString(TextResEnum.ColumnTime), -2
                , HorizontalAlignment.Left);
            this.listLogView.Columns.Add(CultureResources.GetString(TextResEnum.ColumnId), -2
                , HorizontalAlignment.Left);
            this.listLogView.Columns.Add(CultureResources.GetString(TextResEnum.ColumnDesc), -2
                , HorizontalAlignment.Left);
            this.listLogView.Columns.Add(CultureResources.GetString(TextResEnum.ColumnSource), -2
                , HorizontalAlignment.Left);
            this.listLogView.Columns.Add(CultureResources.GetString(TextResEnum.ColumnModule), -2
                , HorizontalAlignment.Left);
            this.listLogView.Columns.Add(CultureResources.GetString(TextResEnum.ColumnData), -2
                , HorizontalAlignment.Left);
            this.listLogView.Columns.Add(CultureResources.GetString(TextResEnum.ColumnEmployee), -2
                , HorizontalAlignment.Left);
            this.listLogView.Columns.Add(CultureResources.GetString(TextResEnum.ColumnStatus), -2
                , HorizontalAlignment.Center);
            this.listLogView.RetrieveVirtualItem += this.OnListLogView_RetrieveVirtualItem;
            // With OwnerDraw on, OnDrawSubItem draws only the description column itself and lets
            // Windows draw the rest; headers are drawn by default.
            this.listLogView.OwnerDraw = true;
            this.listLogView.DrawColumnHeader += this.OnDrawColumnHeader;
            this.listLogView.DrawSubItem += this.OnDrawSubItem;

            this.logItems = new List<int>();
            this.excludedList = new List<int>();
            this.argsExport = new ExportRequest();

            // Two different things are named panelData here: the field is the panel's database
            // record, while this local is the model-level data picked from that record's Model.
            // The local supplies the location parser and the type maker for the record's firmware
            // version.
            PanelModelData panelData;

            using (var conn = this.dbConnectionFactory.CreateConnection())
            {
                using (var cmd = conn.CreateCommand())
                {
                    this.panelData = PanelModelData.GetPanelData(cmd, this.panelId);
                }
            }

            // The record's Model value is cast to PanelModel to select the matching model data.
            panelData = PanelModelData.ValueOf((PanelModel)this.panelData.Model);

            this.defaultXmlParser = panelData.GetLocationDevice(this.panelData.FwVersion);
            this.eventTypeMaker = panelData.GetTypeMaker(this.failureLog, this.panelData.FwVersion, null);
            // Wraps the type maker for the detail text that EventLogUtils.GetDetails builds for
            // each row.
            this.eventDetailedEnumTypes = new EventDetailsEnumTypes(this.eventTypeMaker);

            this.ToolStripApp(this.toolStrip);
            
            this.FilterEvents();

            this.CreateTimeZoneInfo();

            this.BuildContextMenu();
        }

        /// <summary>
        /// Fills the key-to-resource map from the image resources. The UiMessages key reuses the
        /// Door entry.
        /// </summary>
        private void InitColorsTable()
        {
            colors = new Dictionary<string, string>();
            colors.Add(ImgResource.ImageKeys.Controller, ImgResource.Controller);
            colors.Add(ImgResource.ImageKeys.Reader, ImgResource.Reader);
            colors.Add(ImgResource.ImageKeys.Door, ImgResource.Door);
            colors.Add(ImgResource.ImageKeys.System, ImgResource.System);
            colors.Add(ImgResource.ImageKeys.TaConsole, ImgResource.TaConsole);
            colors.Add(ImgResource.ImageKeys.UiMessages, ImgResource.Door);
            colors.Add(ImgResource.ImageKeys.Web, ImgResource.Web);
            colors.Add(ImgResource.ImageKeys.AccessPoint, ImgResource.AccessPoint);
        }

        /// <summary>
        /// Only stamps the time; the refresh timer decides whether to rerun the filter.
        /// </summary>
        private void MarkSearchParameterChanged()
        {
            this.lastChangeTime = DateTime.Now;
        }

        /// <summary>
        /// Runs the nested invoker's Draw with these arguments and this control as owner, through
        /// InvokeIfRequired.
        /// </summary>
        private void DrawSubItemOverriden(DrawListViewSubItemEventArgs e)
        {
            Action drawSubItemOverriden = new SubItemDrawInvoker { DrawArgs = e, Owner = this }.Draw;
            this.InvokeIfRequired(drawSubItemOverriden);
        }

        /// <summary>
        /// Column 2 is the description column. Its sub-item carries the event's category key in
        /// Tag, set in RetrieveVirtualItem, so it is drawn here after the default background; every
        /// other column uses default drawing.
        /// </summary>
        private void OnDrawSubItem(object sender, DrawListViewSubItemEventArgs e)
        {
            if (e.ColumnIndex == 2)
            {
                e.DrawBackground();
                this.DrawSubItemOverriden(e);
            }
            else
            {
                e.DrawDefault = true;
            }
        }

        private void OnDrawColumnHeader(object sender, DrawListViewColumnHeaderEventArgs e)
        {
            e.DrawDefault = true;
        }

        /// <summary>
        /// Builds the row the virtual list asks for by reading one event by id. Example: a request
        /// for row 5 reads logItems[5], say id 1234, formats the single-event query with the log
        /// table and id column, and turns the returned row into eight cells. A repeated request for
        /// row 5 returns the cached item without a query. Row columns 0, 6, 1, 2, 3, the card text,
        /// 4 and the EventLogUtils details fill the cells in display order.
        /// </summary>
        private void OnListLogView_RetrieveVirtualItem(object sender, RetrieveVirtualItemEventArgs e)
        {
            var arrObj = new List<object[]>();
            try
            {
                // A request past the end of logItems leaves e.Item unset.
                if (e.ItemIndex < this.logItems.Count)
                {
                    // Cache hit: the same index as the last built row.
                    if (this.item != null && this.startIndex == e.ItemIndex)
                    {
                        e.Item = this.item;
                        return;
                    }

                    string insertSQL = string.Format(Resources.SqlCommands.FilterForIdSingleEvent,
                                        EventLogTable.LogTable.FullTableName,
                                        EventLogTable.LogColumns.Id,
                                        this.logItems[e.ItemIndex]);

                    using (var conn = this.dbConnectionFactory.CreateConnection())
                    using (var cmd = conn.CreateCommand())
                    {
                        arrObj = DBMgr.GetArray(cmd, insertSQL);
                    }

                    if (arrObj.Count > 0)
                    {
                        int logTypeID = Convert.ToInt32(arrObj[0][1]);

                        // The stored time is marked as UTC without shifting its value, then
                        // converted to the panel's zone; a stored 10:00 is read as 10:00 UTC.
                        DateTime priorTime = Convert.ToDateTime(arrObj[0][0]); //Time of event
                        priorTime = DateTime.SpecifyKind(priorTime, DateTimeKind.Utc);
                        string converted = this.deviceTzInfo.ConvertToLocal(priorTime).ToString();

                        e.Item = new ListViewItem(converted);
                        e.Item.SubItems.Add((arrObj[0][6] != DBNull.Value) ? arrObj[0][6].ToString() : string.Empty);
                        // Enum.GetName returns null for a value the enum does not define, so
                        // unknown type ids fall back to the formatted unknown-message text
                        // carrying the number.
                        string value = Enum.GetName(this.eventTypeMaker.GetDefType(EventLogTable.LogColumns.TypeId), logTypeID);
                        if (string.IsNullOrWhiteSpace(value))
                            value = string.Format(Resources.ApplicationText.NotifierUnknownMessageId, logTypeID);
                        // The category key stored in Tag is what the custom drawing of column 2
                        // uses.
                        e.Item.SubItems.Add(value).Tag = this.eventClassificationMap.GetEventCategoryKey(logTypeID);
                        e.Item.SubItems.Add((arrObj[0][2] != DBNull.Value) ? Enum.GetName(this.eventTypeMaker.GetDefType(EventLogTable.LogColumns.Source), Convert.ToInt32(arrObj[0][2].ToString())) : string.Empty);
                        // EventLogUtils gets column 7 text, column 5 as a long (0 when null) and
                        // column 8 text; its EventText feeds the card cell and GetDetails the last
                        // cell.
                        EventLogUtils utils = new EventLogUtils(((arrObj[0][7]) != DBNull.Value) ? arrObj[0][7].ToString() : null,
                            (arrObj[0][5]) != DBNull.Value ? Convert.ToInt64(arrObj[0][5]) : 0,
                            (arrObj[0][8]) != DBNull.Value ? arrObj[0][8].ToString() : null);
                        string accCode = string.Empty;

                        if (this.panelData != null)
                        {
                            accCode = utils.EventText;
                            // Only a basic card number is reformatted: it is parsed from the ddddd
                            // form into bytes and printed in the configured presentation format;
                            // any other text is shown as stored.
                            if (CardDataConverter.IsBasicCardNo(accCode))
                            {
                                byte[] bys = CardDataConverter.ParseExact(Format.ddddd, accCode);
                                accCode = CardDataConverter.ToString((Format)this.zenbezaSettings.CardPresentationFormat, bys);
                            }
                        }

                        e.Item.SubItems.Add((arrObj[0][3]) != DBNull.Value ? arrObj[0][3].ToString() : string.Empty);
                        e.Item.SubItems.Add(accCode);

                        e.Item.SubItems.Add((arrObj[0][4]) != DBNull.Value ? Enum.GetName(this.eventTypeMaker.GetDefType(EventLogTable.LogColumns.State), Convert.ToInt32(arrObj[0][4].ToString())) : string.Empty);

                        e.Item.SubItems.Add(utils.GetDetails(this.eventDetailedEnumTypes, this.deviceLookup.GetDeviceName) ?? string.Empty);

                        // Remember this row so a repeated request for the same index is answered
                        // without a query.
                        this.item = e.Item;
                        this.startIndex = e.ItemIndex;
                    }
                    else
                    {
                        // The id at this index no longer returns a row, for example after a purge.
                        // A blank row is returned now, and the whole list is emptied right after
                        // this request rather than showing a gap; the cache is dropped with it.
                        e.Item = new ListViewItem(Enumerable.Repeat(string.Empty, 8).ToArray());
                        this.item = null;
                        // BeginInvoke runs the reset on the UI thread after this handler returns,
                        // so the list size is not changed while the list is still retrieving this
                        // item.
                        this.BeginInvoke(new Action(() =>
                        {
                            this.logItems.Clear();
                            this.listLogView.VirtualListSize = 0;
                            this.item = null;
                        }));
                    }
                }
            }
            catch (Exception ex)
            {
                // A failing row is logged when logging is on and its message shown; the list keeps
                // whatever e.Item held.
                if (this.failureLog.LogOn)
                {
                    this.failureLog.Write(string.Format(Resources.ApplicationText.RetriewItemError, e.ItemIndex, ex));
                }

                MessageBox.Show(ex.Message);
            }
        }

        /// <summary>
        /// Resets every filter control to its default and queries again: start at the fixed first
        /// date, end now, empty type and code texts, and index 0 of the parameter and category
        /// combos, which BuildFilter treats as no filter. Setting the controls raises their change
        /// handlers, and this method does not stamp lastFilterTime, so the refresh timer may run
        /// FilterEvents once more with the same values.
        /// </summary>
        private void OnToolbarUpdateFilterButtonClick(object sender, EventArgs e)
        {
            Cursor.Current = Cursors.WaitCursor;

            DateTime dtTime = new DateTime(2000, 1, 1, 0, 0, 0);
            this.startPicker.Value = dtTime;
            this.endPicker.Value = DateTime.Now;
            this.typesCombo.Text = string.Empty;
            this.typeParamCombo.SelectedIndex = 0;
            this.accCodeBox.Text = string.Empty;
            this.typeCategoryCombo.SelectedIndex = 0;
            this.smStatusBox.Text = string.Empty;

            // BuildFilter below writes these export texts again from the reset controls.
            this.argsExport.StartDateText = this.startPicker.Value.ToShortDateString();
            this.argsExport.EndDateText = this.endPicker.Value.ToShortDateString();
            this.argsExport.CategoryText = null;
            this.argsExport.TypeText = null;
            this.argsExport.IdText = null;
            this.argsExport.EventNameText = null;
            this.argsExport.CodeText = null;

            this.logItems.Clear();
            
            EnumNameMatchers updateLog = this.BuildFilter();

            this.logItems = new List<int>(updateLog.QueryEventIds(this.dbConnectionFactory, this.panelId));
            // The id list was replaced, so the cached row no longer matches its index.
            this.item = null;
            this.listLogView.VirtualListSize = this.logItems.Count;
            Cursor.Current = Cursors.Default;
        }

        /// <summary>
        /// adding components to the toolstrip
        /// </summary>
        private ToolStrip ToolStripApp(ToolStrip tools)
        {
            ////add refresh button//
            this.updateFilterButton = new ToolStripButton();
            // Builds the filter controls and adds them to the given toolbar, then enables
            // filtering and fills the combos from the panel's enums. Every filter control stamps
            // lastChangeTime on change so the timer can refilter.
            this.updateFilterButton.Tag = Resources.ToolStripNames.ToolStripRefreshButton;
            this.updateFilterButton.Image = ResourceLoader.LoadBitmap(this.GetType(), Resources.Images.FilterRefreshButton);
            this.updateFilterButton.ToolTipText = CultureResources.GetString(TextResEnum.ToolStripRefreshHint);
            this.updateFilterButton.Click += this.OnToolbarUpdateFilterButtonClick;

            //add start time//
            this.startPicker = new DateTimePicker();
            this.startPicker.Name = Resources.ToolStripNames.ToolStripDateStart;
            this.startPicker.Format = DateTimePickerFormat.Short;
            this.startPicker.Font = new Font(new FontFamily(System.Drawing.Text.GenericFontFamilies.SansSerif), 8.25F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(238)));
            // Same default start date that the refresh button restores.
            DateTime dtTime = new DateTime(2000, 1, 1, 0, 0, 0);
            this.cleanDateTime = dtTime;
            this.startPicker.Value = dtTime;
            this.startPicker.Width = 86;
            this.startPicker.ValueChanged += this.OnSearchParameterChanged;

            ////add end time//
            this.endDateTime = DateTime.Now;
            this.endPicker = new DateTimePicker();
            this.endPicker.Name = Resources.ToolStripNames.ToolStripDateEnd;
            this.endPicker.Format = DateTimePickerFormat.Short;
            this.endPicker.Font = new Font(new FontFamily(System.Drawing.Text.GenericFontFamilies.SansSerif), 8.25F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(238)));
            this.endPicker.Width = 86;
            this.endPicker.ValueChanged += this.OnSearchParameterChanged;

            this.startHost = new ToolStripControlHost(this.startPicker);
            this.startHost.Name = Resources.ToolStripNames.ToolStriDateRoomStart;
            this.startHost.ToolTipText = CultureResources.GetString(TextResEnum.ToolStripDateStartHint);

            this.endHost = new ToolStripControlHost(this.endPicker);
            this.endHost.Name = Resources.ToolStripNames.ToolStriDateRoomEnd;
            this.endHost.ToolTipText = CultureResources.GetString(TextResEnum.ToolStipDateEndHint);

            ////add two combos/////
            this.typesCombo = new ToolStripComboBox();
            this.typesCombo.Name = Resources.ToolStripNames.ToolStripCmbTypes;
            this.typesCombo.FlatStyle = FlatStyle.System;
            this.typesCombo.DropDown += this.OnTypesCombo_DropDown;
            // An editable drop-down: the user may pick an item or type text. BuildFilter uses an
            // exact filter for a picked item and a different filter for typed text.
            this.typesCombo.DropDownStyle = ComboBoxStyle.DropDown;
            this.typesCombo.Sorted = true;
            this.typesCombo.ToolTipText = CultureResources.GetString(TextResEnum.ToolStripFilterType);
            this.typesCombo.Text = string.Empty;
            this.typesCombo.TextChanged += this.OnSearchParameterChanged;
            this.typesCombo.SelectedIndexChanged += this.OnSearchParameterChanged;
            this.typesCombo.ComboBox.HandleCreated += WindowMessaging.CreateSecondaryTextHandler(CultureResources.GetString(TextResEnum.ColumnDesc));

            this.typeParamCombo = new ToolStripComboBox();
            this.typeParamCombo.Name = Resources.ToolStripNames.ToolStripCmbTypeParam;
            this.typeParamCombo.FlatStyle = FlatStyle.System;
            // A list-only combo, so its text is always one of its items.
            this.typeParamCombo.DropDownStyle = ComboBoxStyle.DropDownList;
            this.typeParamCombo.Sorted = true;
            this.typeParamCombo.Items.Add(CultureResources.GetString(TextResEnum.ToolStripFilterParamAll));
            this.typeParamCombo.ToolTipText = CultureResources.GetString(TextResEnum.ToolStripFilterTypeParam);
            // Selects the placeholder entry until SetFilterEnums replaces the items.
            this.typeParamCombo.SelectedIndex = 0;
            this.typeParamCombo.SelectedIndexChanged += this.OnSearchParameterChanged;

            //two string boxs////////////	
            this.accCodeBox = new ToolStripTextBox();
            this.accCodeBox.Name = Resources.ToolStripNames.ToolStripAccCodeBox;
            this.accCodeBox.AutoSize = false;
            this.accCodeBox.Width = 60;
            this.accCodeBox.ToolTipText = CultureResources.GetString(TextResEnum.ToolStripAccCodeBoxHint);
            // At most five characters. KeyPress lets through only digits and backspace, and
            // TextChanged clears any text that is not an integer.
            this.accCodeBox.MaxLength = 5;
            this.accCodeBox.KeyPress += this.OnNumericTextBoxes_KeyPress;
            this.accCodeBox.TextChanged += this.OnNumericTextBoxes_TextChanged;
            this.accCodeBox.TextBox.HandleCreated += WindowMessaging.CreateTextHandler(CultureResources.GetString(TextResEnum.ColumnModule));

            this.smStatusBox = new ToolStripTextBox();
            this.smStatusBox.Name = Resources.ToolStripNames.ToolStripSmStatusBox;
            this.smStatusBox.ToolTipText = CultureResources.GetString(TextResEnum.ToolStripSmStatusBoxHint);
            // At most two characters, with the same digit-only handlers as the code box.
            this.smStatusBox.MaxLength = 2;
            this.smStatusBox.AutoSize = false;
            this.smStatusBox.Width = 30;
            this.smStatusBox.KeyPress += this.OnNumericTextBoxes_KeyPress;
            this.smStatusBox.TextChanged += this.OnNumericTextBoxes_TextChanged;
            this.smStatusBox.TextBox.HandleCreated += WindowMessaging.CreateTextHandler(CultureResources.GetString(TextResEnum.ColumnId));

            this.typeCategoryCombo = new ToolStripComboBox();
            this.typeCategoryCombo.Name = Resources.ToolStripNames.ToolStripCmbCategory;
            this.typeCategoryCombo.FlatStyle = FlatStyle.System;
            this.typeCategoryCombo.Items.Add(CultureResources.GetString(TextResEnum.ToolStripFilterCategoryAll));
            this.typeCategoryCombo.ToolTipText = CultureResources.GetString(TextResEnum.ToolStripFilterCategory);
            this.typeCategoryCombo.SelectedIndex = 0;
            this.typeCategoryCombo.DropDownStyle = ComboBoxStyle.DropDownList;
            this.typeCategoryCombo.Sorted = true;
            // Owner-drawn so OnTypeCategoryCombo_DrawItem can put each category's image before its
            // text.
            this.typeCategoryCombo.ComboBox.DrawMode = DrawMode.OwnerDrawFixed;
            this.typeCategoryCombo.ComboBox.DrawItem += this.OnTypeCategoryCombo_DrawItem;
            this.typeCategoryCombo.SelectedIndexChanged += this.OnSearchParameterChanged;

            ////separators////
            var separator1 = new ToolStripSeparator();
            var separator2 = new ToolStripSeparator();

            tools.TabStop = true;
            // Toolbar order: dates, separator, status box, type and source combos, code box,
            // category combo, separator, refresh button.
            tools.Items.Add(this.startHost);	//0
            tools.Items.Add(this.endHost);		//1
            tools.Items.Add(separator1);	//2
            tools.Items.Add(this.smStatusBox);	//3
            tools.Items.Add(this.typesCombo);  //4
            tools.Items.Add(this.typeParamCombo); //5
            tools.Items.Add(this.accCodeBox); //6
            tools.Items.Add(this.typeCategoryCombo); //7
            tools.Items.Add(separator2); //8
            tools.Items.Add(this.updateFilterButton);//9
            // From here on FilterEvents runs queries, since every control BuildFilter reads now
            // exists.
            this.filter = true;

            this.SetFilterEnums();

            this.tools = new ToolStrip[] { tools };
            return tools;
        }

        private void OnSearchParameterChanged(object sender, EventArgs e)
        {
            this.MarkSearchParameterChanged();
        }

        /// <summary>
        /// Draws one category entry: for a CategoryItem with a category id, the category image
        /// scaled to a square of the item height minus 2 at the left, then the text after it.
        /// Example: a 16-pixel row gets a 14 by 14 image at left+2 and text from left+18. Entries
        /// without an id keep ofs at -4, so the text starts at the left edge.
        /// </summary>
        private void OnTypeCategoryCombo_DrawItem(object sender, DrawItemEventArgs e)
        {
            var item = this.typeCategoryCombo.Items[e.Index];
            string txt = item.ToString();

            var comboItem = item as CategoryItem;
            Rectangle bounds = e.Bounds;
            e.DrawBackground();
            e.DrawFocusRectangle();
            int ofs = -4;
            string categoryKey = comboItem != null ? comboItem.GetCategoryId() : null;
            if (categoryKey != null)
            {
                Image img = this.eventClassificationMap.GetEventCategoryImage(categoryKey);
                ofs = bounds.Height - 2;
                e.Graphics.DrawImage(img, new Rectangle(bounds.Left + 2, bounds.Top + 1, ofs, ofs), new Rectangle(0, 0, img.Width, img.Height), GraphicsUnit.Pixel);
            }
            // Single line, vertically centred, cut with an ellipsis, in highlight colour when the
            // entry is selected.
            TextRenderer.DrawText(e.Graphics, txt.Trim(), e.Font,
                new Rectangle(bounds.Left + ofs + 4, bounds.Top, bounds.Width - ofs - 4, bounds.Height),
                (e.State & DrawItemState.Selected) != 0 ? BgColor.HighlightText : BgColor.WindowText,
                TextFormatFlags.EndEllipsis | TextFormatFlags.SingleLine | TextFormatFlags.VerticalCenter);
        }

        /// <summary>
        /// Reads the panel's time settings and builds deviceTzInfo. Column 5 is a UTC flag: when it
        /// is true all five values from columns 0 to 4 are used, otherwise only column 0 with the
        /// other four set to 0. The query must return at least one row, and the (int) casts unbox,
        /// so those columns must come back as Int32 values.
        /// </summary>
        public void CreateTimeZoneInfo()
        {
            var arrObj = new List<object[]>();
            string selectStmt = string.Format(GeneralQueries.PanelConfig.SelectTime, this.panelData.Id);

            using (var conn = this.dbConnectionFactory.CreateConnection())
            using (var cmd = conn.CreateCommand())
            {
                arrObj = DBMgr.GetArray(cmd, selectStmt);
            }

            var isUtc = Convert.ToBoolean(arrObj[0][5]);
            this.deviceTzInfo = isUtc ? new AtsTimeZoneInfo((int)arrObj[0][0], (int)arrObj[0][1], (int)arrObj[0][2], (int)arrObj[0][3], (int)arrObj[0][4])
                : new AtsTimeZoneInfo((int)arrObj[0][0], 0, 0, 0, 0);

        }

        /// <summary>
        /// Fills the filter combos from the type maker's enums; it does nothing when no type maker
        /// is set. Each combo's Tag keeps the enum type its names come from.
        /// </summary>
        public void SetFilterEnums()
        {
            if (this.eventTypeMaker != null)
            {
                ////filling combo boxes with enums/////////
                Type LOG_TYPE = this.eventTypeMaker.GetDefType(EventLogTable.LogColumns.TypeId);
                this.typesCombo.Tag = LOG_TYPE;
                this.typesCombo.Items.Clear();
                object[] list = Enum.GetNames(LOG_TYPE).Distinct().ToArray();
                this.typesCombo.Items.AddRange(list);
                this.typesCombo.ToolTipText = CultureResources.GetString(TextResEnum.ToolStripFilterType);
                this.typesCombo.Text = string.Empty;

                Type PARAM_TYPE = this.eventTypeMaker.GetDefType(EventLogTable.LogColumns.Source);
                this.typeParamCombo.Tag = PARAM_TYPE;
                this.typeParamCombo.Items.Clear();
                list = Enum.GetNames(PARAM_TYPE).Distinct().ToArray();
                this.typeParamCombo.Items.AddRange(list);

                // The source and category combos are sorted, and BuildFilter treats index 0 as no
                // filter, so this prefixed entry is the one meant to sit at index 0.
                this.typeParamCombo.Items.Add(Resources.ToolStripNames.ItemAllPrefix + CultureResources.GetString(TextResEnum.ToolStripFilterParamAll));
                this.typeParamCombo.ToolTipText = CultureResources.GetString(TextResEnum.ToolStripFilterTypeParam);
                this.typeParamCombo.SelectedIndex = 0;

                this.typeCategoryCombo.Items.Clear();
                // One CategoryItem per category, shown by its description and carrying its id for
                // BuildFilter and the drawing code.
                var filterCategories = this.eventClassificationMap
                    .GetCategories()
                    .Select(c => new CategoryItem(c, this.eventClassificationMap.GetEventCategoryDescription(c)))
                    .ToArray();
                this.typeCategoryCombo.Items.AddRange(filterCategories);
                this.typeCategoryCombo.Items.Add(Resources.ToolStripNames.ItemAllPrefix + CultureResources.GetString(TextResEnum.ToolStripFilterCategoryAll));
                // An extra entry for the empty category id, with that id's description.
                this.typeCategoryCombo.Items.Add(new CategoryItem(string.Empty, this.eventClassificationMap.GetEventCategoryDescription(string.Empty)));
                this.typeCategoryCombo.ToolTipText = CultureResources.GetString(TextResEnum.ToolStripFilterCategory);
                this.typeCategoryCombo.SelectedIndex = 0;
            }
        }

        /// <summary>
        /// Widens the type list's drop-down to its longest item before it opens. Example: a width
        /// of 100 and a longest item measuring 180 pixels, with more items than MaxDropDownItems,
        /// gives 180 plus the scroll bar width. The loop casts each item to string, which holds for
        /// typesCombo since SetFilterEnums fills it with enum names.
        /// </summary>
        private void OnTypesCombo_DropDown(object sender, EventArgs e)
        {
            ToolStripComboBox senderComboBox = (ToolStripComboBox)sender;
            int width = senderComboBox.DropDownWidth;
            System.Drawing.Graphics g = senderComboBox.ComboBox.CreateGraphics();
            Font font = senderComboBox.Font;
            int vertScrollBarWidth =
                (senderComboBox.Items.Count > senderComboBox.MaxDropDownItems)
                ? SystemInformation.VerticalScrollBarWidth : 0;

            foreach (string s in ((ToolStripComboBox)sender).Items)
            {
                int newWidth = (int)g.MeasureString(s, font).Width
                    + vertScrollBarWidth;
                if (width < newWidth)
                {
                    width = newWidth;
                }
            }
            senderComboBox.DropDownWidth = width;
        }

        /// <summary>
        /// Purges events up to the end of a chosen day, after an optional XML export of those
        /// events. Nothing happens with an empty list, without a panel, on a cancelled date prompt,
        /// or when the query finds no events for that time and panel.
        /// </summary>
        private void OnClearLogButtonClick(object sender, EventArgs e)
        {
            try
            {
                if (this.logItems.Count == 0 || this.panelData == null)
                    return;

                DateTime purgeToTime;
                using (var purgePrompt = new DatePickerForm(DateTime.Now))
                {
                    purgePrompt.StartPosition = FormStartPosition.CenterParent;
                    if (purgePrompt.ShowDialog() != DialogResult.OK)
                    {
                        return;
                    }

                    // Purging covers the whole chosen day, up to 23:59:59 of that date, converted
                    // to UTC like the stored event times.
                    purgeToTime = new DateTime(purgePrompt.GetSelectedDate().Year, purgePrompt.GetSelectedDate().Month, purgePrompt.GetSelectedDate().Day, 23, 59, 59).ToUniversalTime();
                }

                // The ids come from the same time and panel parameters that DeleteDataFromDB uses,
                // so the export covers the events about to be deleted.
                this.excludedList.Clear();
                using (var conn = this.dbConnectionFactory.CreateConnection())
                using (var cmd = conn.CreateCommand())
                {
                    cmd.AddParameter(EventLogTable.LogColumns.EventTime, DbType.DateTime).Value = purgeToTime;
                    cmd.AddParameter(EventLogTable.LogColumns.DeviceId, DbType.Int32).Value = this.panelData.Id;
                    cmd.CommandText = EventLogTable.FilterForIdAllEvents;

                    using (var rdr = cmd.ExecuteReader())
                    {
                        while (rdr.Read())
                        {
                            this.excludedList.Add(rdr.GetInt32(0));
                        }
                    }
                }

                if (this.excludedList.Count <= 0)
                    return;

                // Yes is the default button.
                DialogResult dr = MessageBox.Show(CultureResources.GetString(TextResEnum.EventLogExportMsgClear),
                    CultureResources.GetString(TextResEnum.EventLogExportTitle),
                    MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button1, (MessageBoxOptions)0);

                if (dr == DialogResult.Yes)
                {
                    //Export of table
                    string stPath = this.EventExport(this.excludedList, ExportLogType.XmlFile);

                    // A cancelled save dialog or a failed export keeps the events.
                    if (string.IsNullOrEmpty(stPath))
                        return;
                    Process.Start(stPath);
                }
                // Deletion runs whether the user answers Yes or No. The answer only decides
                // whether an XML export of the affected events is written and opened first.
                this.DeleteDataFromDB(purgeToTime);
            }
            catch (Exception ex)
            {
                if (this.failureLog.LogOn)
                {
                    this.failureLog.Write(string.Format(Resources.ApplicationText.ClearEvents, ex));
                }
                MessageBox.Show(ex.Message);
            }
        }

        /// <summary>
        /// Builds a name beginning with a backslash so EventExport can append it straight to a
        /// folder path. Parts are not zero-padded: a title T at 9:05 on day 3 of month 7 ends in
        /// "T&lt;year&gt;.7.3_9.5", followed by "." and the extension when one is given.
        /// </summary>
        public string BuildFileName(string title, DateTime dateTime, string ext)
        {
            StringBuilder filename = new StringBuilder();
            filename.Append('\\');
            filename.Append(title);
            filename.Append(dateTime.Year.ToString());
            filename.Append('.');
            filename.Append(dateTime.Month.ToString());
            filename.Append('.');
            filename.Append(dateTime.Day.ToString());
            filename.Append('_');
            filename.Append(dateTime.Hour.ToString());
            filename.Append('.');
            filename.Append(dateTime.Minute.ToString());
            if (ext != null)
            {
                filename.Append('.');
                filename.Append(ext);
            }
            return filename.ToString();
        }

        /// <summary>
        /// Builds one export line for an event id: the same eight values as a list row, in column
        /// order, joined by semicolons, with the time converted to the panel zone. Returns the
        /// event's type id as the key, used for its category, and the line. When the id no longer
        /// has a row, the result is 0 and an empty string.
        /// </summary>
        private KeyValuePair<int, string> BuildLogString(int priorID, Func<ZENBEZADevices, int, string> getLocationName)
        {
            var arrObj = new List<object[]>();

            StringBuilder strBuilder = new StringBuilder();
            string insertSQL = string.Format(Resources.SqlCommands.FilterForIdSingleEvent, EventLogTable.LogTable.FullTableName, EventLogTable.LogColumns.Id,
               priorID);
            arrObj = new List<object[]>();
            using (var conn = this.dbConnectionFactory.CreateConnection())
            using (var cmd = conn.CreateCommand())
            {
                arrObj = DBMgr.GetArray(cmd, insertSQL);
            }

            int id = 0;

            if (arrObj.Count > 0)
            {
                // The time is parsed from its string form here, while the list uses
                // Convert.ToDateTime; either way it is then marked as UTC.
                DateTime priorTime = DateTime.Parse(arrObj[0][0].ToString()); //Time of event
                priorTime = DateTime.SpecifyKind(priorTime, DateTimeKind.Utc);
                string converted = this.deviceTzInfo.ConvertToLocal(priorTime).ToString();

                strBuilder.Append(converted);
                strBuilder.Append(';');
                strBuilder.Append((arrObj[0][6] != DBNull.Value) ? arrObj[0][6].ToString() : string.Empty);
                strBuilder.Append(';');
                id = Convert.ToInt32(arrObj[0][1]);
                string value = Enum.GetName(this.eventTypeMaker.GetDefType(EventLogTable.LogColumns.TypeId), Convert.ToInt32(arrObj[0][1]));
                if (string.IsNullOrWhiteSpace(value))
                    value = string.Format(Resources.ApplicationText.NotifierUnknownMessageId, id);
                strBuilder.Append(value);
                strBuilder.Append(';');
                strBuilder.Append((arrObj[0][2]) != DBNull.Value ? Enum.GetName(this.eventTypeMaker.GetDefType(EventLogTable.LogColumns.Source), Convert.ToInt32(arrObj[0][2].ToString())) : string.Empty);
                strBuilder.Append(';');
                strBuilder.Append((arrObj[0][3]) != DBNull.Value ? arrObj[0][3].ToString() : string.Empty);
                strBuilder.Append(';');

                EventLogUtils utils = new EventLogUtils(((arrObj[0][7]) != DBNull.Value) ? arrObj[0][7].ToString() : null,
                    (arrObj[0][5]) != DBNull.Value ? Convert.ToInt64(arrObj[0][5]) : 0,
                    (arrObj[0][8]) != DBNull.Value ? arrObj[0][8].ToString() : null);
                var accCodeString = utils.EventText;
                if (CardDataConverter.IsBasicCardNo(accCodeString))
                {
                    byte[] bys = CardDataConverter.ParseExact(Format.ddddd, accCodeString);
                    accCodeString = CardDataConverter.ToString((Format)this.zenbezaSettings.CardPresentationFormat, bys);
                }
                strBuilder.Append(accCodeString ?? string.Empty);
                strBuilder.Append(';');
                strBuilder.Append((arrObj[0][4]) != DBNull.Value ? Enum.GetName(this.eventTypeMaker.GetDefType(EventLogTable.LogColumns.State), Convert.ToInt32(arrObj[0][4].ToString())) : string.Empty);
                strBuilder.Append(';');
                // The details are the last field, so semicolons inside them stay in the last part
                // when WriteXmlLog splits with a count of 8.
                strBuilder.Append(utils.GetDetails(this.eventDetailedEnumTypes, this.deviceLookup.GetDeviceName) ?? string.Empty);
            }

            return new KeyValuePair<int, string>(id, strBuilder.ToString());
        }

        /// <summary>
        /// Asks for a target file, defaulting to the Documents folder plus a time-stamped name,
        /// then fills argsExport and runs the XML or text writer. Returns the chosen path, or null
        /// when the dialog is cancelled or the writer cleared FileName after a failure. An
        /// exception outside the writers returns the dialog's file name when it is not null.
        /// </summary>
        private string EventExport(IList<int> logIds, ExportLogType logType)
        {
            SaveFileDialog sfd = new SaveFileDialog();
            try
            {
                sfd.FileName = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
                sfd.FileName += this.BuildFileName(CultureResources.GetString(TextResEnum.EventLogExportName), DateTime.Now, null);
                sfd.AddExtension = true;
                sfd.DefaultExt = Resources.ToolStripNames.XML;             
                if (logType == ExportLogType.XmlFile)
                {
                    sfd.Filter = Resources.ApplicationText.XmlFileFilter;
                }
                else
                {
                    sfd.Filter = Resources.ApplicationText.TextFileFilter;
                }

                if (sfd.ShowDialog() == DialogResult.OK)
                {
                    // Lets pending window messages, such as the repaint after the dialog closes,
                    // run before the export.
                    Application.DoEvents();

                    this.argsExport.EventIds = logIds;
                    this.argsExport.FileName = sfd.FileName;

                    if (this.panelData != null)
                    {
                        this.argsExport.DeviceName = this.panelData.ToString();
                        this.argsExport.PanelId = this.panelData.Id;
                    }
                    else
                    {
                        this.argsExport.DeviceName = string.Empty;
                    }

                    // The time zone is named by the panel time enum value for deviceTzInfo.Utc.
                    this.argsExport.TimeZoneName = Enum.GetName(this.eventTypeMaker.GetDefType(Resources.MetadataEnumTypeNames.PanelTimeTypeEnum), this.deviceTzInfo.Utc);

                    if (logType == ExportLogType.XmlFile)
                    {
                        this.XmlFileExport(this.argsExport);
                    }
                    else
                    {
                        this.TxtFileExport(this.argsExport);
                    }
                    // TxtFileExport and XmlFileExport clear the name when writing fails.
                    return this.argsExport.FileName;

                }
                else
                {
                    return null;
                }
            }
            catch (Exception)
            {
                if (sfd.FileName != null)
                {
                    return sfd.FileName;
                }
                return null;
            }
        }

        /// <summary>
        /// Writes a plain-text report: title, export time and owner, time zone, the filter texts
        /// with defaults for nulls, a column title row, then one semicolon line per id from
        /// BuildLogString. On any error it logs when logging is on, shows the message and sets
        /// FileName to null so EventExport returns null.
        /// </summary>
        private void TxtFileExport(object param)
        {
            ExportRequest arg = (ExportRequest)param;

            // Device names for the lines come from a lookup for the request's panel id.
            var exportLogger = new DeviceDatabaseLookup(this.dbConnectionFactory, arg.PanelId);
            IList<int> logIds = arg.EventIds;
            string logFilePath = arg.FileName;

            try
            {
                FileInfo logInfo = new FileInfo(logFilePath);
                using (StreamWriter fileLogger = File.CreateText(logFilePath))
                {
                    fileLogger.WriteLine(CultureResources.GetString(TextResEnum.EventLogExportName));
                    fileLogger.WriteLine(string.Format(Resources.ApplicationText.ExportLogSummary,
                        CultureResources.GetString(TextResEnum.EventLogExportExportedOn),
                        DateTime.Now,
                        CultureResources.GetString(TextResEnum.EventLogEportExportedBy),
                        this.logOwner));
                    fileLogger.WriteLine(string.Format(Resources.ApplicationText.TimeZoneInfo, CultureResources.GetString(TextResEnum.EventLogExportTimeZoneInfo), arg.TimeZoneName));
                    fileLogger.WriteLine(CultureResources.GetString(TextResEnum.EventLogExportSearchCriteria));
                    fileLogger.WriteLine(CultureResources.GetString(TextResEnum.ControlPanelEnum) + Resources.ApplicationText.ValueSeperator + arg.DeviceName);
                    string dates = string.Format(CultureResources.GetString(TextResEnum.EventLogExportDates), arg.StartDateText, arg.EndDateText);
                    fileLogger.WriteLine(dates);
                    fileLogger.WriteLine(CultureResources.GetString(TextResEnum.ColumnId) + Resources.ApplicationText.ValueSeperator + arg.CodeText);
                    if (arg.EventNameText == null)
                    {
                        arg.EventNameText = CultureResources.GetString(TextResEnum.ToolStripFilterTypeAll);
                    }
                    fileLogger.WriteLine(CultureResources.GetString(TextResEnum.ColumnDesc) + Resources.ApplicationText.ValueSeperator + arg.EventNameText);
                    if (arg.TypeText == null)
                    {
                        arg.TypeText = CultureResources.GetString(TextResEnum.ToolStripFilterParamAll);
                    }
                    fileLogger.WriteLine(CultureResources.GetString(TextResEnum.ColumnSource) + Resources.ApplicationText.ValueSeperator + arg.TypeText);
                    fileLogger.WriteLine(CultureResources.GetString(TextResEnum.ColumnModule) + Resources.ApplicationText.ValueSeperator + arg.IdText);
                    if (arg.CategoryText == null)
                    {
                        arg.CategoryText = CultureResources.GetString(TextResEnum.ColumnEmployee);
                    }
                    fileLogger.WriteLine(CultureResources.GetString(TextResEnum.ColumnEmployee) + Resources.ApplicationText.ValueSeperator + arg.CategoryText);
                    string title = string.Format(Resources.ApplicationText.TxtExportVirtualListTitleRow,
                                                           CultureResources.GetString(TextResEnum.ColumnTime),
                                                           CultureResources.GetString(TextResEnum.ColumnId),
                                                           CultureResources.GetString(TextResEnum.ColumnDesc),
                                                           CultureResources.GetString(TextResEnum.ColumnSource),
                                                           CultureResources.GetString(TextResEnum.ColumnModule),
                                                           CultureResources.GetString(TextResEnum.ColumnData),
                                                           CultureResources.GetString(TextResEnum.ColumnEmployee),
                                                           CultureResources.GetString(TextResEnum.ColumnStatus));
                    fileLogger.WriteLine(title);//table   header
                    // With no ids the file keeps only its header; returning inside the using block
                    // still closes the writer.
                    if (arg.EventIds.Count == 0) return;
                    foreach (int id in logIds)
                    {
                        fileLogger.WriteLine(this.BuildLogString(id, exportLogger.GetDeviceName).Value);
                    }
                }
            }
            catch (Exception ex)
            {
                if (this.failureLog.LogOn)
                {
                    this.failureLog.Write(string.Format(Resources.ApplicationText.TxtExportLog, arg, ex));
                }
                MessageBox.Show(ex.Message);
                arg.FileName = null;
            }
        }

        /// <summary>
        /// Writes the XML report through WriteXmlLog. On error it logs when logging is on, shows
        /// the message and nulls FileName, which EventExport then returns.
        /// </summary>
        private void XmlFileExport(object param) //export to Xml file
        {
            ExportRequest arg = (ExportRequest)param;
            string logFilePath = arg.FileName;

            try
            {
                // Constructing a FileInfo checks the path's form and throws into the catch on an
                // invalid path before anything is written.
                new FileInfo(logFilePath);
                this.WriteXmlLog(arg);
            }
            catch (Exception ex)
            {
                if (this.failureLog.LogOn)
                {
                    this.failureLog.Write(string.Format(Resources.ApplicationText.TxtExportLog, arg, ex));
                }
                MessageBox.Show(ex.Message);
                arg.FileName = null;
            }
        }

        /// <summary>
        /// Writes the report as XML shaped like HTML: a root holding a head with style sheet and
        /// title, then meta header lines with the filter texts, then a table with a column title
        /// row and one row per event id.
        /// </summary>
        private void WriteXmlLog(ExportRequest arg)
        {
            IList<int> logIds = arg.EventIds;

            using (StreamWriter writer = new StreamWriter(arg.FileName))
            {
                XmlWriterSettings settings = new XmlWriterSettings();
                settings.Indent = true;
                settings.IndentChars = Resources.XmlSettings.IndentChars;
                // CloseOutput is false, so closing the XmlWriter leaves the StreamWriter open for
                // its using block to close.
                settings.CloseOutput = false;
                XmlWriter xWriter = XmlWriter.Create(writer, settings);

                xWriter.WriteStartDocument(true);
                xWriter.WriteStartElement(Resources.ApplicationText.LogReportRootElement);//log report
                //StyleSheet
                this.StyleSheetExport(xWriter, CultureResources.GetString(TextResEnum.EventLogExportName));

                xWriter.WriteStartElement(Resources.LogReport.Meta);//log report meta info
                xWriter.WriteElementString(Resources.LogReport.Header1,
                    CultureResources.GetString(TextResEnum.EventLogExportName));//start log report header	
                xWriter.WriteElementString(Resources.LogReport.Header2,
                    string.Format(Resources.ApplicationText.ExportLogSummary,
                                  CultureResources.GetString(TextResEnum.EventLogExportExportedOn),
                                  DateTime.Now,
                                  CultureResources.GetString(TextResEnum.EventLogEportExportedBy),
                                  this.logOwner));

                xWriter.WriteElementString(Resources.LogReport.Header2,
                    string.Format(Resources.ApplicationText.TimeZoneInfo, CultureResources.GetString(TextResEnum.EventLogExportTimeZoneInfo),
                    arg.TimeZoneName));

                xWriter.WriteElementString(Resources.LogReport.Header2,
                    CultureResources.GetString(TextResEnum.EventLogExportSearchCriteria));
                xWriter.WriteElementString(Resources.LogReport.Header2,
                    CultureResources.GetString(TextResEnum.ControlPanelEnum) + Resources.ApplicationText.ValueSeperator + arg.DeviceName);
                string dates = string.Format(CultureResources.GetString(TextResEnum.EventLogExportDates), arg.StartDateText, arg.EndDateText);
                xWriter.WriteElementString(Resources.LogReport.Header2, dates);

                xWriter.WriteElementString(Resources.LogReport.Header2,
                    CultureResources.GetString(TextResEnum.ColumnId) + Resources.ApplicationText.ValueSeperator + arg.CodeText);
                if (arg.EventNameText == null)
                {
                    arg.EventNameText = CultureResources.GetString(TextResEnum.ToolStripFilterTypeAll);
                }
                xWriter.WriteElementString(Resources.LogReport.Header2,
                    CultureResources.GetString(TextResEnum.ColumnDesc) + Resources.ApplicationText.ValueSeperator + arg.EventNameText);
                if (arg.TypeText == null)
                {
                    arg.TypeText = CultureResources.GetString(TextResEnum.ToolStripFilterParamAll);
                }
                xWriter.WriteElementString(Resources.LogReport.Header2,
                    CultureResources.GetString(TextResEnum.ColumnSource) + Resources.ApplicationText.ValueSeperator + arg.TypeText);
                xWriter.WriteElementString(Resources.LogReport.Header2,
                    CultureResources.GetString(TextResEnum.ColumnModule) + Resources.ApplicationText.ValueSeperator + arg.IdText);
                if (arg.CategoryText == null)
                {
                    arg.CategoryText = CultureResources.GetString(TextResEnum.ToolStripFilterCategoryAll);
                }
                xWriter.WriteElementString(Resources.LogReport.Header2,
                    CultureResources.GetString(TextResEnum.ColumnEmployee) + Resources.ApplicationText.ValueSeperator + arg.CategoryText);

                xWriter.WriteStartElement(Resources.LogReport.Data);//start table
                xWriter.WriteAttributeString(Resources.LogReport.Border, Resources.ApplicationText.TableBorderSize);//border attr
                char[] delimiters = new char[] { ';' };
                int i = 0;

                xWriter.WriteStartElement(Resources.LogReport.TableRow);
                xWriter.WriteStartElement(Resources.LogReport.Row);//row
                // The blank first cell lines the titles up with the row counter cell of each data
                // row.
                xWriter.WriteElementString(Resources.LogReport.Data, Resources.LogReport.NbspHtmlBlank);
                xWriter.WriteElementString(Resources.LogReport.Data,
                    CultureResources.GetString(TextResEnum.ColumnTime));
                xWriter.WriteElementString(Resources.LogReport.Data,
                    CultureResources.GetString(TextResEnum.ColumnId));
                xWriter.WriteElementString(Resources.LogReport.Data,
                    CultureResources.GetString(TextResEnum.ColumnDesc));
                xWriter.WriteElementString(Resources.LogReport.Data,
                    CultureResources.GetString(TextResEnum.ColumnSource));
                xWriter.WriteElementString(Resources.LogReport.Data,
                    CultureResources.GetString(TextResEnum.ColumnModule));
                xWriter.WriteElementString(Resources.LogReport.Data,
                    CultureResources.GetString(TextResEnum.ColumnData));
                xWriter.WriteElementString(Resources.LogReport.Data,
                    CultureResources.GetString(TextResEnum.ColumnEmployee));
                xWriter.WriteElementString(Resources.LogReport.Data,
                    CultureResources.GetString(TextResEnum.ColumnStatus));
                xWriter.WriteEndElement();//row
                xWriter.WriteEndElement();
                xWriter.WriteStartElement(Resources.LogReport.Rowset);
                if (logIds.Count == 0)
                {
                    return;
                }

                var exportLogger = new DeviceDatabaseLookup(this.dbConnectionFactory, arg.PanelId);
                // The counter i gives each row a 1-based number in the first cell.
                foreach (int id in logIds)
                {
                    i++;
                    KeyValuePair<int, string> kvPair = this.BuildLogString(id, exportLogger.GetDeviceName);
                    // A count of 8 gives at most eight parts, so semicolons inside the last field,
                    // the details, do not create extra cells.
                    string[] logArgs = kvPair.Value.Split(delimiters, 8); //separating line with delimiter				
                    xWriter.WriteStartElement(Resources.LogReport.Row);

                    xWriter.WriteElementString(Resources.XmlSettings.Data, i.ToString());
                    // Empty or whitespace fields become a non-breaking-space placeholder so each
                    // cell has content.
                    xWriter.WriteElementString(Resources.XmlSettings.Data, (!string.IsNullOrWhiteSpace(logArgs[0])) ? logArgs[0] : Resources.LogReport.NbspHtmlBlank);

                    xWriter.WriteElementString(Resources.XmlSettings.Data, (!string.IsNullOrWhiteSpace(logArgs[1])) ? logArgs[1] : Resources.LogReport.NbspHtmlBlank);
                    xWriter.WriteStartElement(Resources.XmlSettings.Data);
                    // The description cell gets the CSS class of the event type's category and the
                    // type id, formatted as a column ordinal, as an attribute.
                    xWriter.WriteAttributeString(Resources.XmlSettings.Class, this.renderEventCategoryClass(this.eventClassificationMap.GetEventCategoryKey(kvPair.Key)));
                    xWriter.WriteAttributeString(Resources.LogReport.Value, kvPair.Key.ToString(Resources.ApplicationText.ColumnOrdinalFormat));
                    xWriter.WriteValue((!string.IsNullOrWhiteSpace(logArgs[2])) ? logArgs[2] : Resources.LogReport.NbspHtmlBlank);
                    xWriter.WriteEndElement();

                    xWriter.WriteElementString(Resources.XmlSettings.Data, (!string.IsNullOrWhiteSpace(logArgs[3])) ? logArgs[3] : Resources.LogReport.NbspHtmlBlank);

                    xWriter.WriteElementString(Resources.XmlSettings.Data, (!string.IsNullOrWhiteSpace(logArgs[4])) ? logArgs[4] : Resources.LogReport.NbspHtmlBlank);
                    // The card field passes through TextValueReplace before it is written.
                    string temp = this.TextValueReplace(logArgs[5]);
                    xWriter.WriteElementString(Resources.XmlSettings.Data, (!string.IsNullOrWhiteSpace(temp)) ? temp : Resources.LogReport.NbspHtmlBlank);
                    xWriter.WriteElementString(Resources.XmlSettings.Data, (!string.IsNullOrWhiteSpace(logArgs[6])) ? logArgs[6] : Resources.LogReport.NbspHtmlBlank);
                    xWriter.WriteElementString(Resources.XmlSettings.Data, (!string.IsNullOrWhiteSpace(logArgs[7])) ? logArgs[7] : Resources.LogReport.NbspHtmlBlank);
                    xWriter.WriteEndElement();
                }//end foreach 
                xWriter.WriteEndElement();//end rowset
                xWriter.WriteEndElement();//end table
                xWriter.WriteEndElement();//end meta info
                xWriter.WriteEndElement();//end log report
                xWriter.WriteEndDocument();
                xWriter.Flush();
                xWriter.Close();
            }
        }

        /// <summary>
        /// Returns the card text in the HH_AAAAA form when a non-zero presentation format is set
        /// and the text is a basic card number. Returns the input unchanged in every other case,
        /// including any exception while converting.
        /// </summary>
        private string TextValueReplace(string inputString)
        {
            try
            {
                if (this.zenbezaSettings.CardPresentationFormat != 0)
                {
                    if (CardDataConverter.IsBasicCardNo(inputString))
                    {
                        byte[] bys = CardDataConverter.ParseExact(Format.ddddd, inputString);
                        return CardDataConverter.ToString(Format.HH_AAAAA, bys);
                    }
                    else
                        return inputString;
                }
                else
                    return inputString;
            }
            catch (Exception)
            {
                return inputString;
            }

        }

        /// <summary>
        /// Writes the head element: a style element with the base CSS resource plus one
        /// background-image rule per category class, then a title element and a meta description
        /// holding the title.
        /// </summary>
        private void StyleSheetExport(XmlWriter xWriter, string title)
        {
            xWriter.WriteStartElement(Resources.HtmlHeadElementNames.Head);
            xWriter.WriteStartElement(Resources.HtmlHeadElementNames.Style);
            xWriter.WriteAttributeString(Resources.HtmlHeadElementNames.Type, Resources.HtmlHeadElementNames.TypeValue);//type
            xWriter.WriteAttributeString(Resources.HtmlHeadElementNames.HtmlType, Resources.HtmlHeadElementNames.PlainText);//type					
            this.StyleSheetToWriter(Resources.ZenbezaStyleSheet.Css, xWriter);
            HashSet<string> exportedStyles = new HashSet<string>();
            // The empty category is listed first so a rule exists for events without a category.
            // The set keeps a rule from being written twice when several categories render to the
            // same class name.
            foreach (string category in Enumerable.Union(Enumerable.Repeat(string.Empty, 1), this.eventClassificationMap.GetCategories()))
            {
                string className = this.renderEventCategoryClass(category);
                if (exportedStyles.Add(className))
                {
                    string classImage = this.eventClassificationMap.GetCssImage(category);
                    var cssImage = new StringBuilder()
                        .AppendLine()
                        .Append('.').Append(className).AppendLine(Resources.ClassCssHelper.Style)
                        .Append('\t').AppendLine(Resources.ClassCssHelper.StyleBs)
                        .Append(Resources.ClassCssHelper.StyleBg).AppendLine(classImage).Append(Resources.ClassCssHelper.StyleBg).AppendLine(Resources.ClassCssHelper.StyleCln)
                        .Append('\t').AppendLine(Resources.ClassCssHelper.StyleBo)
                        .Append('\t').AppendLine(Resources.ClassCssHelper.StyleBu)
                        .Append('}').ToString();
                    xWriter.WriteValue(cssImage);
                }
            }
            xWriter.WriteEndElement();//end style				

            //title

            xWriter.WriteStartElement(Resources.HtmlHeadElementNames.Title);
            xWriter.WriteAttributeString(Resources.HtmlHeadElementNames.HtmlType, Resources.HtmlHeadElementNames.PlainText);
            xWriter.WriteAttributeString(Resources.HtmlHeadElementNames.TitleTextType, Resources.HtmlHeadElementNames.TitleTextTypeValue);
            xWriter.WriteEndElement();//end title

            xWriter.WriteElementString(Resources.HtmlHeadElementNames.MetaDesc, title);//meta name
            xWriter.WriteEndElement();//end head	
        }

        /// <summary>
        /// Returns the CSS class for a category: the category prefix plus the map's class for that
        /// id. A null id, or an id the map gives no class for, gets the default class name.
        /// </summary>
        private string renderEventCategoryClass(string categoryId)
        {
            string classPrefix = Resources.EventLogPanel.CssEventCategoryPrefix;
            string categoryClass = categoryId != null ? this.eventClassificationMap.GetCssClass(categoryId) : null;
            if (categoryClass == null)
            {
                categoryClass = Resources.EventLogPanel.CssEventCategoryDefault;
            }
            return classPrefix + categoryClass;
        }

        /// <summary>
        /// Copies a resource text into the writer in chunks of up to 1000 bytes, decoded as ASCII
        /// and written as escaped text. ASCII is one byte per character, so a chunk boundary never
        /// splits a character.
        /// </summary>
        private void StyleSheetToWriter(string name, XmlWriter xW)
        {
            LoaderStream lstream = new LoaderStream(name);
            try
            {
                const int cBufferSize = 1000;
                byte[] buffer = new byte[cBufferSize];
                int bytesRead;
                ASCIIEncoding encoding = new ASCIIEncoding();
                do
                {
                    bytesRead = lstream.Read(buffer, 0, buffer.Length);

                    // End of Stream?
                    if (0 == bytesRead)
                        break;

                    var value = encoding.GetString(buffer, 0, bytesRead);
                    xW.WriteValue(value);
                } while (true);
            }
            finally
            {
                lstream.Dispose();
            }
        }

        /// <summary>
        /// Deletes this panel's events for the given time. The finally block runs whether or not
        /// the delete throws: it refilters, sizes the list to the new result, drops the cached row
        /// and repaints. Exceptions still reach the caller.
        /// </summary>
        private void DeleteDataFromDB(DateTime startTime)
        {
            if (this.panelData == null) return;
            int devID = this.panelData.Id;
            try
            {
                using (var conn = this.dbConnectionFactory.CreateConnection())
                using (var cmd = conn.CreateCommand())
                {
                    cmd.AddParameter(EventLogTable.LogColumns.EventTime, DbType.DateTime).Value = startTime;
                    cmd.AddParameter(EventLogTable.LogColumns.DeviceId, DbType.Int32).Value = devID;
                    DBMgr.ModifyData(cmd, EventLogTable.DeleteForTime);
                }
            }
            finally
            {
                this.FilterEvents();

                this.listLogView.BeginUpdate();
                int cnt = this.logItems.Count;
                this.listLogView.VirtualListSize = cnt;
                this.item = null;
                this.listLogView.EndUpdate();
                this.listLogView.Invalidate();
                this.listLogView.Refresh();
            }
        }

        /// <summary>
        /// Exports the current filtered ids to an XML file and opens it when a path comes back.
        /// </summary>
        private void OnExportLocalButtonClick(object sender, EventArgs e)
        {
            try
            {
                if (this.logItems.Count == 0)
                    return;

                string stPath = this.EventExport(this.logItems, ExportLogType.XmlFile);
                if (stPath != null)
                    Process.Start(stPath);
            }
            catch (Exception ex)
            {
                if (this.failureLog.LogOn)
                {
                    this.failureLog.Write(string.Format(Resources.ApplicationText.ButtonLocalExport, ex));
                }
                MessageBox.Show(ex.Message);
            }

        }

        /// <summary>
        /// Exports the current filtered ids to a text file and opens it when a path comes back.
        /// </summary>
        private void OnExportGlobalButtonClick(object sender, EventArgs e)
        {
            try
            {
                if (this.logItems.Count == 0)
                    return;

                string stPath = this.EventExport(this.logItems, ExportLogType.TxtFile);
                if (stPath != null)
                    Process.Start(stPath);
            }
            catch (Exception ex)
            {
                if (this.failureLog.LogOn)
                {
                    this.failureLog.Write(string.Format(Resources.ApplicationText.ButtonLocalExport, ex));
                }
                MessageBox.Show(ex.Message);
            }
        }

        /// <summary>
        /// Reruns the query for the current filter controls. Stamping lastFilterTime first marks
        /// all earlier edits as applied, so the timer does not repeat this run.
        /// </summary>
        public void FilterEvents()
        {
            if (this.filter)
            {
                this.lastFilterTime = DateTime.Now;
                Cursor.Current = Cursors.WaitCursor;
                this.listLogView.BeginUpdate();
                // The list is shrunk to 0 before logItems is cleared, so it does not ask for rows
                // of the old list while the new one is built.
                this.listLogView.VirtualListSize = 0;
                this.logItems.Clear();
                EnumNameMatchers updateLog = this.BuildFilter();
                this.logItems = new List<int>(updateLog.QueryEventIds(this.dbConnectionFactory, this.panelId));
                this.item = null;
                try
                {
                    this.listLogView.VirtualListSize = this.logItems.Count;
                }
                catch (ArgumentOutOfRangeException)
                {
                }
                this.listLogView.EndUpdate();
                Cursor.Current = Cursors.Default;
            }
        }

        /// <summary>
        /// Turns the toolbar state into a matcher set and records readable texts for the export
        /// header. Dates span from 00:00:00 of the start day to 23:59:59 of the end day in local
        /// time, converted to UTC like the stored times.
        /// </summary>
        private EnumNameMatchers BuildFilter()
        {
            var matchers = new EnumNameMatchers(this.eventTypeMaker, this.eventClassificationMap);

            DateTime fromTime = new DateTime(this.startPicker.Value.Year, this.startPicker.Value.Month, this.startPicker.Value.Day, 0, 0, 0);
            this.argsExport.StartDateText = fromTime.ToShortDateString();
            matchers.SetFromTime(fromTime.ToUniversalTime());

            DateTime toTime = new DateTime(this.endPicker.Value.Year, this.endPicker.Value.Month, this.endPicker.Value.Day, 23, 59, 59);
            this.argsExport.EndDateText = toTime.ToShortDateString();
            matchers.SetToTime(toTime.ToUniversalTime());

            this.argsExport.CodeText = this.smStatusBox.Text;
            int code;
            // An empty or non-numeric status box adds no filter.
            if (int.TryParse(this.smStatusBox.Text, out code))
            {
                matchers.SetThreadId(code);
            }

            // A picked type item uses SetMethodFilter; typed text that is not an item has
            // SelectedIndex -1 and uses SetClassFilter; an empty box adds no type filter.
            if (this.typesCombo.SelectedIndex >= 0)
            {
                this.argsExport.EventNameText = this.typesCombo.Text;
                matchers.SetMethodFilter(this.typesCombo.Text);
            }
            else if (!string.IsNullOrWhiteSpace(this.typesCombo.Text))
            {
                this.argsExport.EventNameText = this.typesCombo.Text;
                matchers.SetClassFilter(this.typesCombo.Text);
            }
            else
            {
                this.argsExport.EventNameText = CultureResources.GetString(TextResEnum.ToolStripFilterTypeAll);
            }

            if (this.typeParamCombo.SelectedIndex > 0)
            {
                this.argsExport.TypeText = this.typeParamCombo.Text;
                matchers.SetExtraFilter(this.typeParamCombo.Text);
            }
            else
            {
                this.argsExport.TypeText = CultureResources.GetString(TextResEnum.ToolStripFilterParamAll);
            }

            this.argsExport.IdText = this.accCodeBox.Text;
            int accCode;
            if (int.TryParse(this.accCodeBox.Text, out accCode))
            {
                matchers.SetProcessId(accCode);
            }

            if (this.typeCategoryCombo.SelectedIndex > 0)
            {
                this.argsExport.CategoryText = this.typeCategoryCombo.Text;
                // The as-cast assumes every entry past index 0 is a CategoryItem, so the
                // plain-string entry for all categories has to sort to index 0.
                matchers.SetCategoryFilter((this.typeCategoryCombo.SelectedItem as CategoryItem).GetCategoryId());
            }
            else
            {
                this.argsExport.CategoryText = CultureResources.GetString(TextResEnum.ToolStripFilterCategoryAll);
            }

            // EventExport later replaces this name with the record's ToString when a record is
            // loaded.
            this.argsExport.DeviceName = this.panelData != null ? this.panelData.Caption : this.panelId.ToString();
            return matchers;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Marks every key other than a digit or backspace as handled, so it is not typed in.
        /// Char.IsDigit also accepts non-ASCII digits; TextChanged then clears text that does not
        /// convert.
        /// </summary>
        private void OnNumericTextBoxes_KeyPress(object sender, KeyPressEventArgs e)
        {
            if (!Char.IsDigit(e.KeyChar) && e.KeyChar != '\b')
            {
                e.Handled = true;
            }
        }

        /// <summary>
        /// Clears the box when its text does not convert to an Int32, such as pasted "12a", then
        /// stamps the filter change. Empty text also fails the conversion and is set to empty
        /// again.
        /// </summary>
        private void OnNumericTextBoxes_TextChanged(object sender, EventArgs e)
        {
            ToolStripTextBox textBox = sender as ToolStripTextBox;
            try
            {
                Convert.ToInt32(textBox.Text);
            }
            catch (Exception)
            {
                textBox.Text = string.Empty;
            }

            this.OnSearchParameterChanged(sender, e);
        }

        /// <summary>
        /// Replaces the list's context menu with four entries: purge with the Delete key, XML
        /// export, text export, and copy with Ctrl+C.
        /// </summary>
        public void BuildContextMenu()
        {
            this.listLogView.ContextMenuStrip = null;     // remove any existing menu
            this.listLogView.ContextMenuStrip = new ContextMenuStrip();

            ////Delete all /////
            ToolStripMenuItem deleteLog = (ToolStripMenuItem)this.listLogView.ContextMenuStrip.Items.Add(CultureResources.GetString(TextResEnum.EventLogClearEventLogMenu), null, this.OnClearLogButtonClick);
            deleteLog.Tag = Resources.LogContextMenu.ContextMenuDeleteLog;
            deleteLog.ShortcutKeys = Keys.Delete;

            ////Local XML Export /////
            ((ToolStripMenuItem)this.listLogView.ContextMenuStrip.Items.Add(CultureResources.GetString(TextResEnum.EventLogExportTheFilteredEventLogMenu), null, this.OnExportLocalButtonClick)).Tag = Resources.LogContextMenu.ContextMenuLocalExport;

            //// Global Export /////
            ((ToolStripMenuItem)this.listLogView.ContextMenuStrip.Items.Add(CultureResources.GetString(TextResEnum.EventLogExportAllEventLogMenu), null, this.OnExportGlobalButtonClick)).Tag = Resources.LogContextMenu.ContextMenuLocalExport;

            ////Move to clipboard////
            ToolStripMenuItem cpToClipboard = (ToolStripMenuItem)this.listLogView.ContextMenuStrip.Items.Add(CultureResources.GetString(TextResEnum.EventLogClipboardEventLogMenu), null, this.OnCopyToClipboardButtonClick);
            cpToClipboard.Tag = Resources.LogContextMenu.ContextMenuCopyToClipboard;
            cpToClipboard.ShortcutKeys = Keys.C | Keys.Control;
        }

        /// <summary>
        /// Copies the card column, sub-item 5, of the selected row. With no selection, reading
        /// SelectedIndices[0] throws, and the error is logged when logging is on and shown. The
        /// clipboard call retries 3 times, 200 ms apart.
        /// </summary>
        private void OnCopyToClipboardButtonClick(object sender, EventArgs e)
        {
            try
            {
                int id = this.listLogView.SelectedIndices[0];
                Clipboard.SetDataObject(this.listLogView.Items[id].SubItems[5].Text, true, 3, 200);
            }
            catch (Exception ex)
            {
                if (this.failureLog.LogOn)
                {
                    this.failureLog.Write(string.Format(Resources.ApplicationText.ClipboardCopy, ex));
                }
                MessageBox.Show(ex.Message, CultureResources.GetString(TextResEnum.SimpleCommandError), MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        #region IPanelLog Members

        /// <summary>
        /// Entry point for the host: stores the panel id, creates the device lookup, fills the
        /// parent and runs InitializeLog before returning this control.
        /// </summary>
        public System.Windows.Forms.Control Show(int panelId, string dbContext)
        {
            this.panelId = panelId;
            this.deviceLookup = new DeviceDatabaseLookup(this.dbConnectionFactory, panelId);
            this.Dock = DockStyle.Fill;
            this.InitializeLog();
            return this;
        }

        /// <summary>
        /// Recreates the device lookup so device names are read again, then reruns the current
        /// filter.
        /// </summary>
        public void RefreshLog()
        {
            this.deviceLookup = new DeviceDatabaseLookup(this.dbConnectionFactory, this.panelId);
            this.FilterEvents();
        }

        #endregion

        private void LogControl_Load(object sender, EventArgs e)
        {
            this.EventLogHelpProvider.HelpNamespace = ZENBEZA.Utilities.Extensions.HelpFilePath;
        }

        /// <summary>
        /// Reruns the filter when an edit is newer than the last run and less than 800 ms old.
        /// Example: an edit at time t is seen by a tick at t+100 ms and filtered; the next tick
        /// finds lastFilterTime newer and does nothing. Before Show both stamps hold their default
        /// value, so ticks do nothing.
        /// </summary>
        private void OnRefreshTimerTick(object sender, EventArgs e)
        {
            if (this.lastChangeTime > this.lastFilterTime)
            {
                if (DateTime.Now - this.lastChangeTime < TimeSpan.FromMilliseconds(800))
                {
                    this.FilterEvents();
                }
            }
        }

        /// <summary>
        /// Creates the toolbar, status bar, virtual details list and 300 ms timer. The filled list
        /// is added before the two strips so it takes the space they leave.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new Container();
            this.toolStrip = new ToolStrip();
            this.statusStrip = new StatusStrip();
            this.listLogView = new ListView();
            this.EventLogHelpProvider = new HelpProvider();
            this.refreshTimer = new System.Windows.Forms.Timer(this.components);
            this.SuspendLayout();
            // 
            // toolStrip
            // 
            this.toolStrip.ImageScalingSize = new Size(20, 20);
            this.toolStrip.Location = new System.Drawing.Point(0, 0);
            this.toolStrip.Name = nameof(toolStrip);
            this.toolStrip.Size = new Size(721, 25);
            this.toolStrip.TabIndex = 0;
            this.toolStrip.Text = nameof(toolStrip);
            // 
            // statusStrip
            // 
            this.statusStrip.ImageScalingSize = new Size(20, 20);
            this.statusStrip.Location = new System.Drawing.Point(0, 545);
            this.statusStrip.Name = nameof(statusStrip);
            this.statusStrip.Padding = new Padding(1, 0, 13, 0);
            this.statusStrip.Size = new Size(721, 24);
            this.statusStrip.TabIndex = 1;
            this.statusStrip.Text = nameof(statusStrip);
            // 
            // listLogView
            // 
            this.listLogView.Dock = DockStyle.Fill;
            this.listLogView.Location = new System.Drawing.Point(0, 25);
            this.listLogView.Margin = new Padding(3, 2, 3, 2);
            this.listLogView.Name = nameof(listLogView);
            this.listLogView.Size = new Size(721, 520);
            this.listLogView.TabIndex = 2;
            this.listLogView.UseCompatibleStateImageBehavior = false;
            this.listLogView.View = View.Details;
            this.listLogView.VirtualMode = true;
            this.listLogView.RetrieveVirtualItem += this.OnListLogView_RetrieveVirtualItem;
            // 
            // refreshTimer
            // 
            this.refreshTimer.Enabled = true;
            this.refreshTimer.Interval = 300;
            this.refreshTimer.Tick += this.OnRefreshTimerTick;
            // 
            // LogControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(8F, 16F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.Controls.Add(this.listLogView);
            this.Controls.Add(this.statusStrip);
            this.Controls.Add(this.toolStrip);
            this.EventLogHelpProvider.SetHelpKeyword(this, Resources.EventLogPanel.HelpKeyword);
            this.EventLogHelpProvider.SetHelpNavigator(this, HelpNavigator.Topic);
            this.Margin = new Padding(3, 2, 3, 2);
            this.Name = nameof(LogControl);
            this.EventLogHelpProvider.SetShowHelp(this, true);
            this.Size = new Size(721, 569);
            this.Load += this.LogControl_Load;
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private sealed partial class SubItemDrawInvoker
        {
            /// <summary>
            /// Arguments and owner the invoker's Draw works with.
            /// </summary>
            public DrawListViewSubItemEventArgs DrawArgs;

            public LogControl Owner;
        }

        private sealed partial class CategoryItem
        {
            /// <summary>
            /// ToString returns the title, so the combo shows and sorts categories by description
            /// while the id stays available.
            /// </summary>
            private readonly string title;
            private readonly string categoryId;

            internal CategoryItem(string categoryId, string title)
            {
                this.categoryId = categoryId;
                this.title = title;
            }

            public override string ToString()
            {
                return this.title;
            }
        }

        /// <summary>
        /// Carries everything an export needs: the ids, target file, header texts and device data.
        /// The writers set FileName to null after a failure, which EventExport reports as null.
        /// </summary>
        private sealed class ExportRequest
        {
            public IList<int> EventIds;

            public string FileName;

            public string StartDateText;

            public string EndDateText;

            public string EventNameText;

            public string TypeText;

            public string IdText;

            public string CategoryText;

            public string DeviceName;

            public string CodeText;

            /// <summary>
            /// Used to build the device lookup for export lines; stays 0 when no panel record is
            /// loaded.
            /// </summary>
            public int PanelId;

            public Form OwnerForm;

            public string TimeZoneName;
        }
    }
}
