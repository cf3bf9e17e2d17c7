/*
 * Shows one panel's access log in a virtual ListView, filters it from toolbar controls and exports
 * chosen events to CSV or XML files. Show stores the panel id and runs ConfigureLogControl, which
 * loads the panel row, its firmware-specific type maker and time zone, builds the toolbar and then
 * calls FilterEvents. FilterEvents fills eventIds with the HourCounter keys returned by a filter
 * query and sets the list size. RetrieveVirtualItem then builds each visible row on demand with
 * one query per key, keeping the last built row as a one-entry cache. Filter edits only stamp a
 * time, and a 300 ms timer re-runs FilterEvents, while the exportThread record carries filter
 * descriptions, ids and the file name into the export writers.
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
using System.Linq;
using System.Text;
using System.Windows.Forms;
using System.Xml;

using IXRIREL.Config;
using IXRIREL.Utilities;

using ZalvaRel.Configuration;
using ZalvaRel.Extensions;

using UdPluginApi.Framework;
using UdPluginApi.Utilities;

namespace IXRIREL.Log
{
	public partial class LogControl : UserControl, IPanelLog, IPluginControl
	{
        /// <summary>
        /// Error sink used by the catch blocks; they write to it only when its LogOn flag is set,
        /// and still show the message to the user either way.
        /// </summary>
        private readonly IUdFailureLog     failure;
		/// <summary>
		/// Every query in this control opens its own connection from this factory and disposes it
		/// at the end of a using block; no connection is kept between calls.
		/// </summary>
		private readonly IUdDbConnectionFactory      dbConnectionFactory;

		// event ids matching log criteria (filtering results)
		// refresh will update this array!
		private IList<int> eventIds;

        // event ids for export
        private IList<int> exportEventIds;

		/// <summary>
		/// Last row built by lvwLog_RetrieveVirtualItem. Together with curBuffItem it forms a
		/// one-entry cache, so a repeated request for the same index skips the database. Every path
		/// that replaces eventIds sets it to null, because a kept item could otherwise appear under
		/// a reused index that now holds another key.
		/// </summary>
		private ListViewItem buffItem;
		/// <summary>
		/// Index in eventIds that buffItem was built for; it is only meaningful while buffItem is
		/// not null.
		/// </summary>
		private int curBuffItem;

		#region Filtering Controls
		/// <summary>
		/// Editable combo that SetFilterEnums fills with the EventId_Tp enum names; GetFilterQuery
		/// reads either its selected entry or free typed text.
		/// </summary>
		private ToolStripComboBox filterEvent;
		/// <summary>
		/// List-only combo holding the CardType_tp enum names plus an all entry; GetFilterQuery
		/// ignores it while SelectedIndex is 0.
		/// </summary>
		private ToolStripComboBox filterCardType;
		/// <summary>
		/// Digits-only text box limited to 3 characters, so any number it passes to the filter is
		/// between 0 and 999.
		/// </summary>
		private ToolStripTextBox filterCardNumber;
		/// <summary>
		/// Toolbar hosts for the two date pickers; their Name values are the keys used in
		/// filterColumnTooltip.
		/// </summary>
		private ToolStripControlHost filterDateFrom;
		private ToolStripControlHost filterDateTo;

		/// <summary>
		/// Only the day part of each picker is used: the From day starts at 00:00:00 and the To day
		/// ends at 23:59:59 in GetFilterQuery.
		/// </summary>
		private DateTimePicker dateTimePickerFrom;
		private DateTimePicker dateTimePickerTo;
		#endregion

		/// <summary>
		/// Holds the single toolbar built by CreateToolStrip.
		/// </summary>
		private ToolStrip[] toolStrips;

	    private ToolStripButton clearFilterBtn;
        /// <summary>
        /// Numeric user id filter limited to 2 digits, so values run from 0 to 99.
        /// </summary>
        private ToolStripTextBox logUserBox;

        private DateTime minRangeDate;
		private DateTime maxRangeDate;

		/// <summary>
		/// Name written after the "by" label in the CSV and XML export headers.
		/// </summary>
		private string logOnUser;

		/// <summary>
		/// Gate for FilterEvents. It stays false until CreateToolStrip sets it, so FilterEvents
		/// does nothing before the filter controls and lists it reads exist.
		/// </summary>
		private bool loading;
		/// <summary>
		/// Tooltip texts keyed by the Name given to each toolbar item in CreateToolStrip.
		/// </summary>
		private Dictionary<string, string> filterColumnTooltip;

		/// <summary>
		/// ExportToText record shared by the filter and export paths. GetFilterQuery and
		/// clearFilterBtn_Click write text descriptions of the active filters into it. PromptFile
		/// then adds ids, file name, device and time zone before passing it to RunCsvExport or
		/// RunXmlExport.
		/// </summary>
		private ExportToText         exportThread;
		/// <summary>
		/// Lookup from a card type value to the table and column that hold its text card number;
		/// GetTextCardNumber returns an empty string for any key missing here.
		/// </summary>
		private Dictionary<int, QueryParams> filterQueries;

        /// <summary>
        /// Panel row loaded in ConfigureLogControl. Its Id, Model, FwVersion and Caption feed the
        /// type maker, the time zone query, card number lookups and export headers.
        /// </summary>
        private DeviceItemData devItem;
        /// <summary>
        /// Gives the firmware-specific enum types by name, such as EventId_Tp, CardType_tp,
        /// AccessMode_tp and TmeZone_tp; Enum.GetName over these types turns stored integers into
        /// display names.
        /// </summary>
        private TypeMaker typeMaker;
        /// <summary>
        /// Built from the DevicePanel row in CreateTimeZoneInfo; converts the UTC event times read
        /// from the log tables to panel local time.
        /// </summary>
        private Utilities.AtsTimeZoneInfo    _timeZone;
        private EventDetailsEnumTypes eventDetailsEnumTypes;

        private XmlLocationParser xmlLocationParser;
        /// <summary>
        /// Set by Show before ConfigureLogControl runs, and passed to the filter query's Build.
        /// </summary>
        private int panelId;
        /// <summary>
        /// Time of the last FilterEvents run; the timer re-filters only when a filter edit is newer
        /// than this.
        /// </summary>
        private DateTime lastFiltered;
        /// <summary>
        /// Stamped by FilterChanged on every filter edit, not by the virtual item handler;
        /// updateFilterTimer_Tick compares it with lastFiltered.
        /// </summary>
        private DateTime lastRetrieveVirtualItem;

        private IContainer components;
        private ToolStrip toolStrip1;
        private StatusStrip statusStrip1;
        private ListView logView;
        private HelpProvider helpProvider1;
        /// <summary>
        /// Ticks every 300 ms from construction and drives the delayed re-filter in
        /// updateFilterTimer_Tick.
        /// </summary>
        private Timer updateFilterTimer;

        /// <summary>
        /// The instance created here is replaced in CreateToolStrip, and only the replacement is
        /// placed on the toolbar.
        /// </summary>
        private ToolStripComboBox filterUserCombo = new ToolStripComboBox();

        /// <summary>
        /// Index of the owner-drawn column. lvwLog_RetrieveVirtualItem puts the event name there
        /// and stores an event id label in its Tag.
        /// </summary>
        private const int CardTypeColumn = 2;

        /// <summary>
        /// Window after a filter edit within which a timer tick still applies it. A tick that
        /// arrives more than 800 ms after the last edit skips the re-filter.
        /// </summary>
        private static readonly TimeSpan FilterTimeout = TimeSpan.FromMilliseconds(800);

        /// <summary>
        /// {0} takes the column list, {1} the joined tables and {2} one HourCounter key from
        /// eventIds, so each use fetches the rows of a single key.
        /// </summary>
        private const string LogSelectNormal = @"SELECT {0} FROM {1} WHERE [LOGS_DESC1].[HourCounter] = {2}";
        /// <summary>
        /// Fields come back in this order, positions 0 to 7. The list and export readers index them
        /// by position, so reordering this list changes what each display column shows.
        /// </summary>
        private const string LogSelectColumns = @"[LOGS_DESC1].[eventTime], [LOGS_DESC1].[utc], [LOGS_DESC1].[eventId_FK], [LOGS_DESC1].[cardtype], [LOGS_DESC1].[cardNumber], [LOGS_DESC2].[cardState], [LOGS_DESC2].[accessMode], [LOGS_DESC1].[cardNumberTxt]";
        /// <summary>
        /// The join matches on panel, eventTime and CardCnt, pairing each LogsDesc1 row with its
        /// LogsDesc2 row.
        /// </summary>
        private const string LogSelectTables = @"[LogsDesc1] AS LOGS_DESC1 INNER JOIN [LogsDesc2] AS LOGS_DESC2 ON (LOGS_DESC1.panelId_FK = LOGS_DESC2.panelId_FK AND LOGS_DESC1.eventTime = LOGS_DESC2.eventTime AND LOGS_DESC1.CardCnt = LOGS_DESC2.CardCnt)";

        /// <summary>
        /// Only stores the dependencies and builds the controls. Configuration waits for Show
        /// because it needs the panel id.
        /// </summary>
        public LogControl(
            IUdFailureLog  failureLog,
            IUdDbConnectionFactory dbConnectionFactory)
		{
            this.failure = failureLog;
            this.dbConnectionFactory = dbConnectionFactory;

			InitializeComponent();

		    // The static CardDataConverter.OnChanged event is joined when the window handle
		    // appears and left when it goes. A destroyed control therefore stays off the static
		    // event's invocation list.
		    this.HandleCreated += LogControl_HandleCreated;
            this.HandleDestroyed += LogControl_HandleDestroyed;
		}

        private void LogControl_HandleCreated(object sender, EventArgs e)
        {
            CardDataConverter.OnChanged += CardDataConverter_OnChanged;
        }

        private void LogControl_HandleDestroyed(object sender, EventArgs e)
        {
            CardDataConverter.OnChanged -= CardDataConverter_OnChanged;
        }

        private void CardDataConverter_OnChanged(object sender, EventArgs e)
        {
            // Repaints the list when the card number conversion settings change, since the card
            // number text is produced through CardDataConverter.
            logView.Refresh();
        }

        //	Inicializa posiciones, configuraciones, combos, etc.
        //
        //      panelId debe establecerse ya
        //  
        private void ConfigureLogControl()
		{
			// The keys are the Name values of the toolbar items created in CreateToolStrip.
			filterColumnTooltip = new Dictionary<string,string>();
			filterColumnTooltip.Add(@"':TitleFrom'", @"(dd/mm/aaaa;dd/mm/aaaa)");
			filterColumnTooltip.Add(@"':TitleTo'", @"(dd/mm/aaaa;dd/mm/aaaa)");
			filterColumnTooltip.Add(@":TitleCardType", @"(dd/mm/aaaa;dd/mm/aaaa)");
			filterColumnTooltip.Add(@"EventType", @"(dd/mm/aaaa;dd/mm/aaaa)");
			filterColumnTooltip.Add(@":TitleCardNumber", @"(dd/mm/aaaa;dd/mm/aaaa)");
			filterColumnTooltip.Add(@"LogUserChangeCombo", @"(dd/mm/aaaa;dd/mm/aaaa)");
			filterColumnTooltip.Add(@"LastDays2", @"(dd/mm/aaaa;dd/mm/aaaa)");
			filterColumnTooltip.Add(@":TitleLogUser", @"(dd/mm/aaaa;dd/mm/aaaa)");
			
			logView.FullRowSelect = true;
			logView.MultiSelect = false;
			logView.GridLines = true;
			logView.Font = new Font(
				new FontFamily(GenericFontFamilies.SansSerif),
				8.25F,
				FontStyle.Regular,
				GraphicsUnit.Point,
				((byte)(238)));

			// Eight columns at width -2, which WinForms sizes to the header text. The count must
			// match the eight sub items built in lvwLog_RetrieveVirtualItem and the eight blank
			// strings used when a key has no row.
			logView.Columns.Add(CultureResources.GetString(@":ColTitleNumExEv"), -2, HorizontalAlignment.Left);
			logView.Columns.Add(CultureResources.GetString(@":ColTitleCardType"), -2, HorizontalAlignment.Left);
			logView.Columns.Add(CultureResources.GetString(@":ColTitleCardNumber"), -2, HorizontalAlignment.Left);
			logView.Columns.Add(CultureResources.GetString(@":ColTitleDateTime"), -2, HorizontalAlignment.Left);
			logView.Columns.Add(CultureResources.GetString(@":ColTitleEvent"), -2, HorizontalAlignment.Left);
			logView.Columns.Add(CultureResources.GetString(@":ColTitleVSuite"), -2, HorizontalAlignment.Left);
			logView.Columns.Add(CultureResources.GetString(@":ColTitleTraffDir"), -2, HorizontalAlignment.Left);
			logView.Columns.Add(CultureResources.GetString(@":ColTitleLogUserInter"), -2, HorizontalAlignment.Center);
			logView.RetrieveVirtualItem += lvwLog_RetrieveVirtualItem;
			// With OwnerDraw on, the header and cell handlers must draw. Both let WinForms draw by
			// default, except the card type column.
			logView.OwnerDraw = true;
			logView.DrawColumnHeader += lvwLog_DrawColumnHeader;
			logView.DrawSubItem += lvwLog_DrawSubItem;
			
			eventIds = new List<int>();
            exportEventIds = new List<int>();
		    exportThread = new ExportToText();

			filterQueries = new Dictionary<int,QueryParams>();

            // The order below matters. devItem must exist before the type maker and time zone are
            // built. SetFilterEnums, called from CreateToolStrip, needs typeMaker. FilterEvents
            // needs the loading flag that CreateToolStrip sets.
            using (var connection = dbConnectionFactory.CreateConnection())
            using (var dbCommand = connection.CreateCommand())
            {
                devItem = PanelModelData.GetPanelData(dbCommand, panelId);
            }
            // The panel model picks the location parser and the type maker that match the device
            // firmware version.
            var model = PanelModelData.ValueOf((PanelModel) devItem.Model);
            xmlLocationParser = model.GetLocationDevice(devItem.FwVersion);
            typeMaker = model.GetTypeMaker(failure, devItem.FwVersion);
            eventDetailsEnumTypes = new EventDetailsEnumTypes(typeMaker);

            CreateToolStrip(toolStrip1);
            CreateTimeZoneInfo();
            FilterEvents();

            BuildContextMenu();
        }

        /// <summary>
        /// Only records the time of the edit. updateFilterTimer_Tick does the actual re-query, so
        /// several quick edits do not each run a query immediately.
        /// </summary>
        private void FilterChanged()
        {
            lastRetrieveVirtualItem = DateTime.Now;
        }

        /// <summary>
        /// Runs ShowIcon on the control's thread through InvokeIfRequired, and again only for the
        /// card type column.
        /// </summary>
        private void DrawSubItemIcon(DrawListViewSubItemEventArgs e)
        {
			Action a = delegate(){if (e.ColumnIndex == CardTypeColumn) {ShowIcon(e);} };
			this.InvokeIfRequired(a);
        }

		/// <summary>
		/// The card type column gets its background and then the icon drawn by hand; every other
		/// cell is drawn by WinForms.
		/// </summary>
		private void lvwLog_DrawSubItem(object sender, DrawListViewSubItemEventArgs e)
		{
			if (e.ColumnIndex == CardTypeColumn) {
				e.DrawBackground();
				DrawSubItemIcon(e);
				return;
			}
			e.DrawDefault = true;
		}

		private void lvwLog_DrawColumnHeader(object sender, DrawListViewColumnHeaderEventArgs e)
		{
			e.DrawDefault = true;
		}

		//	ListView.RetrieveVirtualItem
		//	 
        void lvwLog_RetrieveVirtualItem(object sender, RetrieveVirtualItemEventArgs e) 
		{
            List<object[]>    dr = null;
			try { 
				if ( e.ItemIndex < eventIds.Count ) {
					// Cache hit: the same index was built last time, so no query is run.
					if ( buffItem != null && curBuffItem == e.ItemIndex ) {
						e.Item = buffItem;
						return;
					}

					// Normal select
					string     sql;
					// For example, if eventIds[5] is 1234 the query ends with HourCounter = 1234
					// and returns that key's joined rows, of which only the first is used.
					sql = string.Format(LogSelectNormal,
                        LogSelectColumns,
						LogSelectTables,
						eventIds[e.ItemIndex]);

				    using (var dbConnection = dbConnectionFactory.CreateConnection())
				    using (var dbCommand = dbConnection.CreateCommand())
                    {
                        dr = DBMgr.GetArray(dbCommand, sql); 
                    }

					if (dr.Count > 0) {
                        var val1 = Convert.ToInt32(dr[0][1]);

                        var time = Convert.ToDateTime(dr[0][0]);
                        // The stored time is marked as UTC before _timeZone converts it to local
                        // time, so the conversion does not treat it as a local or unspecified
                        // time.
                        time = DateTime.SpecifyKind(time, DateTimeKind.Utc);
						string  eventDate = string.Empty;

					    eventDate = _timeZone.ConvertToLocal(time).ToString();
					    // The item text becomes the first column. Each SubItems.Add below fills
					    // the next column in order, so the sequence of adds must follow the
					    // headers created in ConfigureLogControl.
					    e.Item = new ListViewItem(eventDate);
					    if ( dr[0][6] != DBNull.Value ) {
					        e.Item.SubItems.Add(dr[0][6].ToString());
					    } else {
					        e.Item.SubItems.Add(string.Empty);
					    }
					    // This sub item sits in the owner-drawn column and carries the event id
					    // label in its Tag. The value at position 1 is used both as the EventId_Tp
					    // number and as the label's input.
					    e.Item.SubItems.Add(Enum.GetName(typeMaker.GetDefType("EventId_Tp"), val1)).Tag = LabelHelper.CreateEventIdLabel(val1);
					    e.Item.SubItems.Add(Enum.GetName(typeMaker.GetDefType("CardType_tp"), Convert.ToInt32(dr[0][2].ToString())));

					    // cardnumber => v1
                        var v1 = string.Empty;

					    // The card number text is resolved in steps: first the lookup table via
					    // GetTextCardNumber, then the text at position 7. That text is reformatted
					    // to the presentation format when CardDataConverter recognises it as a
					    // basic card number. Without devItem the column stays empty.
					    if ( devItem != null ) {
					        
					        v1 = GetTextCardNumber(devItem.Id, 
					            Convert.ToInt32(dr[0][2]), 
					            Convert.ToInt32(dr[0][3]));
					        
					        if ( v1 == string.Empty ) {
					            v1 = (dr[0][7]).ToString();
					            
					            if ( CardDataConverter.IsBasicCardNo(v1) ) {
					                var bnr = CardDataConverter.ParseExact(0, v1);
					                v1 = CardDataConverter.ToString(CardDataConverter.PresentationFormat, bnr);
					            }
					        }
					    }
					    e.Item.SubItems.Add(dr[0][3].ToString());
                        e.Item.SubItems.Add(v1);
																															  
					    e.Item.SubItems.Add(Enum.GetName(typeMaker.GetDefType("AccessMode_tp"), Convert.ToInt32(dr[0][4].ToString())));

					    string desc = null;
					    // The description at position 5 is optional, so a DBNull leaves the last
					    // column without text.
					    if (dr[0][5] != DBNull.Value)
					    {
					        desc = EventLogUtils.GetName(val1, Convert.ToInt64(dr[0][5]), eventDetailsEnumTypes);
					    }
					    e.Item.SubItems.Add(desc);

					    // Remembers this row so the next request for the same index is served from
					    // memory.
					    buffItem    = e.Item;
						curBuffItem = e.ItemIndex;
					} else {
						e.Item = new ListViewItem(Enumerable.Repeat(string.Empty, 8).ToArray());
						buffItem = null;
						BeginInvoke(new Action(() => {
							eventIds.Clear();
							logView.VirtualListSize = 0;
							buffItem = null;
						}));
					}
				}
			}
			catch (Exception ex) {
				// On any failure the error is logged when enabled and shown, and e.Item may stay
				// unset.
				if ( failure.LogOn ) {
				    failure.Write(
				        string.Format(
				            @"Error RetrieveVirtualItem : object '{0}'. ({1})", e.ItemIndex, ex));
                }
				MessageBox.Show(ex.Message);
			}
		}

        //	toolbar filtering event fires RefreshDataGrid()
        //
        private void clearFilterBtn_Click(object sender, EventArgs e)
        {
            // Resets every filter to its widest value and queries right away. Setting the controls
            // also fires Filter_ValueChanged, so the timer runs FilterEvents once more shortly
            // after.
            Cursor.Current = Cursors.WaitCursor;

            // filters
            var minDate = new DateTime(2000, 1, 1, 0, 0, 0);
            dateTimePickerFrom.Value = minDate;

            dateTimePickerTo.Value = DateTime.Now;
            filterEvent.Text = string.Empty;
            // Index 0 is the state GetFilterQuery treats as no card type filter and no user
            // interface filter.
            filterCardType.SelectedIndex = 0;
            filterCardNumber.Text = string.Empty;
            filterUserCombo.SelectedIndex = 0;
            logUserBox.Text = string.Empty;

            // GetFilterQuery, called below, writes these export description fields again from the
            // reset controls.
            exportThread.DateFrom = dateTimePickerFrom.Value.ToShortDateString();
            exportThread.DateTo = dateTimePickerTo.Value.ToShortDateString();
            exportThread.UserFilter = null;
            exportThread.CardTypeFilter = null;
            exportThread.CardNumberFilter = null;
            exportThread.EventFilter = null;
            exportThread.LogUserFilter = null;

            eventIds.Clear();

            // fill in event list
            var     filterquery = GetFilterQuery();
            // Build runs the filter on this connection and returns the matching HourCounter keys
            // for the panel.
            using (var connection = dbConnectionFactory.CreateConnection())
            {
                eventIds = new List<int>(filterquery.Build(connection, panelId));
            }

            // Drops the cached row before the new size is set, since old indexes now point to
            // other keys.
            buffItem = null;
            logView.VirtualListSize = eventIds.Count;

            Cursor.Current = Cursors.Default;
        }

		private ToolStrip CreateToolStrip(ToolStrip toolStrip)
		{
			// Creates the filter controls, wires their change events and adds them to the given
			// toolbar in display order. It then turns on the loading flag and fills the lists from
			// the type maker, and returns the same toolbar.
			ToolStripComboBox  cboxFilter;

			// Controls
		    clearFilterBtn = new ToolStripButton();
		    clearFilterBtn.Tag = @"EventFiltering";
		    clearFilterBtn.Image = ResourceLoader.LoadImage(GetType(), "IXRIREL.Log.Resources.conmarcht_16.gif");
		    clearFilterBtn.ToolTipText = CultureResources.GetString(@":btnClearFilterToolTip");
		    clearFilterBtn.Click += clearFilterBtn_Click;

		    dateTimePickerFrom = new DateTimePicker();
			dateTimePickerFrom.Name = @"DateTimePickerFrom";
			dateTimePickerFrom.Format = DateTimePickerFormat.Short;
			dateTimePickerFrom.Font = new Font( new FontFamily(GenericFontFamilies.SansSerif), 8.25F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(238)));
			// The earliest default From day; clearFilterBtn_Click resets the picker to the same
			// value.
			var minDate = new DateTime(2000, 1, 1, 0, 0, 0);
			minRangeDate = minDate;
			dateTimePickerFrom.Value = minDate;
			dateTimePickerFrom.Width = 86;
			dateTimePickerFrom.ValueChanged += Filter_ValueChanged;

            maxRangeDate = DateTime.Now;
			dateTimePickerTo = new DateTimePicker();
			dateTimePickerTo.Name = @"DateTimePickerTo";
			dateTimePickerTo.Format = DateTimePickerFormat.Short;
			dateTimePickerTo.Font = new Font( new FontFamily(GenericFontFamilies.SansSerif), 8.25F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(238)));
            dateTimePickerTo.Width = 86;
			dateTimePickerTo.ValueChanged += Filter_ValueChanged;

			filterDateFrom = new ToolStripControlHost(dateTimePickerFrom);
			// Names are set to the keys used in filterColumnTooltip.
			filterDateFrom.Name = @"':TitleFrom'";
			filterDateFrom.ToolTipText = CultureResources.GetString(@":TitleDateFrom");

			filterDateTo = new ToolStripControlHost(dateTimePickerTo);
			filterDateTo.Name = @"':TitleTo'";
			filterDateTo.ToolTipText = CultureResources.GetString(@":TitleDateTo");

			// This editable combo becomes filterEvent. Both TextChanged and SelectedIndexChanged
			// mark a change, so typed text and picked entries both count as filter input.
			cboxFilter                   = new ToolStripComboBox();
			cboxFilter.Name              = @":TitleCardType";
			cboxFilter.FlatStyle         = FlatStyle.System;
			// Widens the drop-down to its longest entry each time it opens.
			cboxFilter.DropDown         += ResizeDropDownList;
			cboxFilter.DropDownStyle     = ComboBoxStyle.DropDown;
			cboxFilter.Sorted            = true;
			cboxFilter.ToolTipText       = CultureResources.GetString(@":msgFilterCardType1");
			cboxFilter.Text              = string.Empty;
			cboxFilter.TextChanged      += Filter_ValueChanged;
			cboxFilter.SelectedIndexChanged += Filter_ValueChanged;
			cboxFilter.ComboBox.HandleCreated += CueBanner.ForComboBox(CultureResources.GetString(@":ColTitleCardNumber"));
			filterEvent = cboxFilter;

			// This list-only combo becomes filterCardType; it starts with a single all entry until
			// SetFilterEnums refills it.
			cboxFilter                      = new ToolStripComboBox();
			cboxFilter.Name                 = @"EventType";
			cboxFilter.FlatStyle            = FlatStyle.System;
			cboxFilter.DropDownStyle        = ComboBoxStyle.DropDownList;
			cboxFilter.Sorted               = true;
			cboxFilter.Items.Add(CultureResources.GetString(@"All_Title"));
			cboxFilter.ToolTipText          = CultureResources.GetString(@":ColTitleVSuite");
			cboxFilter.SelectedIndex        = 0;
			cboxFilter.SelectedIndexChanged += Filter_ValueChanged;
			filterCardType = cboxFilter;

			// Typed keys are limited to digits and backspace by the KeyPress handler. ValueToText
			// empties any text that still does not parse as an integer, such as pasted letters.
			filterCardNumber                   = new ToolStripTextBox();
			filterCardNumber.Name              = @":TitleCardNumber";
			filterCardNumber.AutoSize          = false;
			filterCardNumber.Width             = 60;
			filterCardNumber.ToolTipText       = CultureResources.GetString(@":MsgFilterCardNumber");
			filterCardNumber.MaxLength         = 3;
			filterCardNumber.KeyPress         +=filterCardNumber_KeyPress;
			filterCardNumber.TextChanged      += ValueToText;
			filterCardNumber.TextBox.HandleCreated += CueBanner.ForTextBox(CultureResources.GetString(@":ColTitleEvent"));
			
			// Same digit-only handling as the card number box, but limited to two characters.
			logUserBox = new ToolStripTextBox();
            logUserBox.Name = @":TitleLogUser";
		    logUserBox.ToolTipText = CultureResources.GetString(@":MsgLogUser");
		    logUserBox.MaxLength = 2;
		    logUserBox.AutoSize = false;
		    logUserBox.Width = 30;
		    logUserBox.KeyPress += filterCardNumber_KeyPress;
		    logUserBox.TextChanged += ValueToText;
		    logUserBox.TextBox.HandleCreated += CueBanner.ForTextBox(CultureResources.GetString(@":ColTitleCardType"));

            // Owner-drawn so each LabelResource item can show its icon next to its text.
            filterUserCombo = new ToolStripComboBox();
		    filterUserCombo.Name = @"LogUserChangeCombo";
		    filterUserCombo.FlatStyle = FlatStyle.System;
            filterUserCombo.Items.Add(CultureResources.GetString(@"msgValueAll"));
		    filterUserCombo.ToolTipText = CultureResources.GetString(@"msgShowEventsUser");
		    filterUserCombo.SelectedIndex = 0;
		    filterUserCombo.DropDownStyle = ComboBoxStyle.DropDownList;
		    filterUserCombo.Sorted = true;
		    filterUserCombo.ComboBox.DrawMode = DrawMode.OwnerDrawFixed;
		    filterUserCombo.ComboBox.DrawItem += ComboBox1_DrawItem;
		    filterUserCombo.SelectedIndexChanged += Filter_ValueChanged;

			var filterSeparator   = new ToolStripSeparator();
			var filterUserSeparator = new ToolStripSeparator();

			// Items appear left to right in the order they are added below.
			toolStrip.TabStop = true;
			toolStrip.Items.Add(filterDateFrom);
			toolStrip.Items.Add(filterDateTo);
			toolStrip.Items.Add(filterSeparator);
			toolStrip.Items.Add(logUserBox);
			toolStrip.Items.Add(filterEvent);
            toolStrip.Items.Add(filterCardType);
			toolStrip.Items.Add(filterCardNumber);
			toolStrip.Items.Add(filterUserCombo);
			toolStrip.Items.Add(filterUserSeparator);
			toolStrip.Items.Add(clearFilterBtn);

			// From here FilterEvents runs queries. The change events raised while SetFilterEnums
			// fills the lists only stamp a time.
			loading = true;

			SetFilterEnums();
			
			toolStrips = new ToolStrip[] {toolStrip};
		    
			return toolStrip;
		}

		private void Filter_ValueChanged(object sender, EventArgs e)
		{
		    FilterChanged();
		}

        private void ComboBox1_DrawItem(object sender, DrawItemEventArgs e)
        {
            // Items can be LabelResource objects or plain strings; only LabelResource items with a
            // resource name get an icon.
            object item = filterUserCombo.Items[e.Index];
            var label1 = item.ToString();

            var drawBounds = e.Bounds;
            e.DrawBackground();
            e.DrawFocusRectangle();

            // With no icon, imageWidth -4 cancels the 4-pixel text gap, so the text starts at the
            // left edge. With a 16-pixel row, the icon is 14 by 14 at Left + 2 and the text starts
            // at Left + 18.
            int imageWidth = -4;
            var imageResourceName = item as LabelResource;
            var imageTag = imageResourceName != null ? imageResourceName.GetResourceName() : null;
            if (imageTag != null)
            {
                var image = LabelHelper.LoadImage(imageTag);
                imageWidth = drawBounds.Height - 2;
                e.Graphics.DrawImage(image, new Rectangle(drawBounds.Left + 2, drawBounds.Top + 1, imageWidth, imageWidth), new Rectangle(0, 0, image.Width, image.Height), GraphicsUnit.Pixel);
            }
            // Selected rows use the highlight text colour; text is single-line, vertically centred
            // and cut with an ellipsis.
            TextRenderer.DrawText(e.Graphics, label1.Trim(), e.Font, new Rectangle(drawBounds.Left + imageWidth + 4, drawBounds.Top, drawBounds.Width - imageWidth - 4, drawBounds.Height), ((e.State & DrawItemState.Selected) != DrawItemState.Selected) ? SystemColors.WindowText : SystemColors.HighlightText, TextFormatFlags.SingleLine | TextFormatFlags.VerticalCenter | TextFormatFlags.EndEllipsis);
        }

	    /// <summary>
	    /// Looks up a text card number for one event. The key picks the table and column from
	    /// filterQueries, presInfo is matched in that column, and panel limits the panel. The first
	    /// value found is returned, or an empty string when the key is unknown or nothing matches.
	    /// </summary>
	    private string  GetTextCardNumber(int panel, int key, int presInfo)
		{
		    if (!filterQueries.ContainsKey(key)) return string.Empty;

		    var panelInfo = filterQueries[key];

		    var sql = string.Format(@"SELECT [TextCardNumber] FROM [{0}] WHERE [{1}] = {2} AND [PanelId_FK] = {3}",
		                panelInfo.GetTableName(),
		                panelInfo.GetColumnName(), 
		                presInfo, 
		                panel);
            
            var v1 = new ArrayList();

            using (var connection = dbConnectionFactory.CreateConnection())
            using (var dbCommand = connection.CreateCommand())
            {
                v1 = DBMgr.GetSingleValuesArray(dbCommand, sql);
            }

            if ( v1 != null && v1.Count > 0 ) {
                return v1[0].ToString();
            }

            return string.Empty;
		}

        /// <summary>
        /// Reads the panel's UTC flag and offsets from DevicePanel and builds _timeZone from them.
        /// devItem must already be loaded, and the five values are cast straight to int.
        /// </summary>
        public void CreateTimeZoneInfo()
		{
			// get time zone offsets
			var sql = string.Format(@"SELECT           
										[Utc],              
										[UtcOffsetHour],    
										[UtcOffsetMinute],  
										[LocalOffsetHour],  
										[LocalOffsetMinute] 
										FROM [DevicePanel] WHERE [Id] = {0}", devItem.Id);
			var dr = new List<object[]>();

            using (var connection = dbConnectionFactory.CreateConnection())
            using (var dbCommand = connection.CreateCommand())
            {
                dr = DBMgr.GetArray(dbCommand, sql);
            }
            // set timezone info
            _timeZone = new Utilities.AtsTimeZoneInfo((int)dr[0][0], (int)dr[0][1], (int)dr[0][2], (int)dr[0][3], (int)dr[0][4]);
        }

        /// <summary>
        /// Empties the list without querying again. BeginUpdate and EndUpdate make the list redraw
        /// only once.
        /// </summary>
        private void ForceRefreshEvents()
        {
            logView.BeginUpdate();
            eventIds.Clear();
            logView.VirtualListSize = 0;
            buffItem = null;
            logView.EndUpdate();
        }

        public void SetFilterEnums()
		{
		    // Without a type maker there are no enum types, so the lists keep their current
		    // contents.
		    if (typeMaker == null) return;

		    var eventType = typeMaker.GetDefType(@"EventId_Tp");
            filterEvent.Tag = eventType;
            filterEvent.Items.Clear();
            // filterEvent has no all entry; an empty text with no selection means no event filter
            // in GetFilterQuery.
            filterEvent.Items.AddRange(Enum.GetNames(eventType).Distinct().ToArray());
            filterEvent.ToolTipText = CultureResources.GetString(@":msgFilterCardType1");
            filterEvent.Text = string.Empty;

            var cardType = typeMaker.GetDefType(@"CardType_tp");
            filterCardType.Tag = cardType;
            filterCardType.Items.Clear();
            filterCardType.Items.AddRange(Enum.GetNames(cardType).Distinct().ToArray());
		    // The all entry is appended after the card type names, and the sorted combo decides
		    // where it appears.
		    filterCardType.Items.Add(@"<" + CultureResources.GetString(@"All_Title"));
		    filterCardType.ToolTipText = CultureResources.GetString(@":ColTitleVSuite");
            filterCardType.SelectedIndex = 0;

            filterUserCombo.Items.Clear();
            // One LabelResource per known label name, then the all entry as a plain string and a
            // LabelResource with an empty resource name. GetFilterQuery applies only LabelResource
            // selections at an index above 0.
            filterUserCombo.Items.AddRange(LabelHelper.GetLabelNames().Select(name => new LabelResource(name)).ToArray());
            filterUserCombo.Items.Add(@"<" + CultureResources.GetString(@"msgValueAll"));
		    filterUserCombo.Items.Add(new LabelResource(string.Empty));
		    filterUserCombo.ToolTipText = CultureResources.GetString(@"msgShowEventsUser");
            filterUserCombo.SelectedIndex = 0;
		}

	    /// <summary>
	    /// Measures every item's text and adds the scroll bar width when there are more items than
	    /// MaxDropDownItems. The drop-down only ever grows, never shrinks below its current width.
	    /// </summary>
	    private void ResizeDropDownList(object sender, EventArgs e)
		{
			var cbo = (ToolStripComboBox)sender;
			int width = cbo.DropDownWidth;
			Graphics g = cbo.ComboBox.CreateGraphics();
			Font font = cbo.Font;
			int scrollWidth;
			if (cbo.Items.Count > cbo.MaxDropDownItems)
				scrollWidth = SystemInformation.VerticalScrollBarWidth;
			else
				scrollWidth = 0;

			foreach (object item in ((ToolStripComboBox)sender).Items)
			{
				string txt = item.ToString();
				int newWidth = (int)g.MeasureString(txt, font).Width
					+ scrollWidth;
				if (width < newWidth)
				{
					width = newWidth;
				}
			}
			cbo.DropDownWidth = width;
		}

		/// <summary>
		/// Asks for a day and collects the HourCounter keys of events from the end of that day
		/// onward. It offers to export them to XML and open the file, then calls UpdateLogsUntil
		/// and re-filters.
		/// </summary>
		private void exportButton_Click(object sender, EventArgs e)
		{
            try {
                // Nothing happens without a loaded panel or while the filtered list is empty.
                if (eventIds.Count == 0 || devItem == null) return;

                var d = new ExportFilterForm(DateTime.Now);
                DateTime dateLimit;

                using(d){
                    d.StartPosition = FormStartPosition.CenterParent;
                    if (d.ShowDialog() != DialogResult.OK) return;
                    // The chosen day is extended to 23:59:59 so the whole day is included, and
                    // converted to UTC like the stored event times.
                    dateLimit = new DateTime(d.GetSelectedDate().Year, d.GetSelectedDate().Month, d.GetSelectedDate().Day, 23, 59, 59).ToUniversalTime();
                }

                exportEventIds.Clear();

                using (var connection = dbConnectionFactory.CreateConnection())
                using (var dbCommand = connection.CreateCommand())
                {
                    dbCommand.AddParameter(@"dateTime", DbType.DateTime).Value = dateLimit;
                    dbCommand.AddParameter(@"PanelNo", DbType.Int32).Value = devItem.Id;

                    // Distinct keys for this panel whose LogsDesc2 eventTime is at or after the
                    // limit, newest key first; the date and panel are passed as parameters.
                    dbCommand.CommandText = @"select DISTINCT [LOGS_DESC1].[HourCounter] " +
                            @"  from  [dbo].[LogsDesc1] as LOGS_DESC1, [dbo].[LogsDesc2] as LOGS_DESC2 Where [LOGS_DESC1].panelId_FK = @" + @"PanelNo and " +
                            @"[LOGS_DESC2].eventTime >= @" + @"dateTime and " +
                            @"[LOGS_DESC1].panelId_FK = [LOGS_DESC2].panelId_FK and " +
                            @"[LOGS_DESC1].eventTime = [LOGS_DESC2].eventTime and " +
                            @"[LOGS_DESC1].CardCnt = [LOGS_DESC2].CardCnt" + @" order by[LOGS_DESC1]. HourCounter " + @"DESC";
                    using (var dr = dbCommand.ExecuteReader())
                    {
                        while (dr.Read()) {       
                            exportEventIds.Add(dr.GetInt32(0));
                        }
                    }
                }

                // With no matching keys there is no prompt and UpdateLogsUntil is not called.
                if (exportEventIds.Count <= 0) return;

                var rs = MessageBox.Show(CultureResources.GetString(@":MsgStartBackup"), CultureResources.GetString(@":TitleBackup"),
                    MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button1, 0);
                // Answering No skips the file but still reaches UpdateLogsUntil below.
                // Process.Start opens the written file with the program associated with its
                // extension.
                if (rs == DialogResult.Yes) {
                    var path = PromptFile(exportEventIds, ExportFileType.Xml);
                    if (!string.IsNullOrEmpty(path)) Process.Start(path);
                }
                UpdateLogsUntil(dateLimit);
            }
			catch (Exception ex) {
				if (failure.LogOn) {
				    failure.Write(string.Format(@":ErrorExportButtonClick : {0}", ex));
				}
                MessageBox.Show(ex.Message);
			}
		}

		//	Construct file name
		//	out: File name
		//
		public string     BuildFileName(
			string title, 
			DateTime dateTime, 
			string ext)
		{
			var cn = new StringBuilder();

			cn.Append('\\');
			cn.Append(title);
			cn.Append(dateTime.Year.ToString());
			cn.Append('.');
			cn.Append(dateTime.Month.ToString());
			cn.Append('.');
			cn.Append(dateTime.Day.ToString());
			cn.Append('_');
			cn.Append(dateTime.Hour.ToString());
			cn.Append('.');
			cn.Append(dateTime.Minute.ToString());

			if ( ext != null ) {
				cn.Append('.');
				cn.Append(ext);
			}

			return cn.ToString();
		}

		private KeyValuePair<int, string> getCsvRowByIndex(int eventId, int key)
		{
			// Builds one export row for an HourCounter key. It returns the value at position 1,
			// which is 0 when no row is found, and eight fields joined by ';' in the same column
			// order as the list.
			var row = new StringBuilder();

            var sql = string.Format(LogSelectNormal, LogSelectColumns, LogSelectTables, eventId);
            var dr = new List<object[]>();

            using (var connection = dbConnectionFactory.CreateConnection())
            using (var dbCommand = connection.CreateCommand())
            {
                dr = DBMgr.GetArray(dbCommand, sql);
            }

            var val1 = 0;

            if (dr.Count > 0) {
                // The time is parsed from its string form, marked as UTC and converted to panel
                // local time, as in the list view.
                var time = DateTime.Parse(dr[0][0].ToString());
                time = DateTime.SpecifyKind(time, DateTimeKind.Utc);
                string     eventDate = _timeZone.ConvertToLocal(time).ToString();

                row.Append(eventDate);
                row.Append(';');
                if ( dr[0][6] != DBNull.Value ) {
                    row.Append(dr[0][6].ToString());
                }
                row.Append(';');
				
				val1 = Convert.ToInt32(dr[0][1]);
				row.Append(Enum.GetName(typeMaker.GetDefType("EventId_Tp"), Convert.ToInt32(dr[0][1])));
                row.Append(';');
                row.Append(Enum.GetName(typeMaker.GetDefType("CardType_tp"), Convert.ToInt32(dr[0][2].ToString())));
                row.Append(';');
				row.Append(dr[0][3].ToString());
                row.Append(';');

				// cardnumber => v1
				var v1 = string.Empty;

				// The order differs from the list view here: the stored text at position 7 comes
				// first, and the lookup table is used only when that field is DBNull.
				if ( dr[0][7] != DBNull.Value ) {
					v1 = dr[0][7].ToString();
				} else {
					v1 = GetTextCardNumber(key, Convert.ToInt32(dr[0][2]), Convert.ToInt32(dr[0][3]));
				}
				row.Append(v1);
				row.Append(';');
				row.Append(Enum.GetName(typeMaker.GetDefType("AccessMode_tp"), Convert.ToInt32(dr[0][4].ToString())));
                row.Append(';');

                string desc = null;
			    if (dr[0][5] != DBNull.Value)
			    {
			        desc = EventLogUtils.GetName(val1, Convert.ToInt64(dr[0][5]), eventDetailsEnumTypes);
			    }
			    row.Append(desc);
            }

            return new KeyValuePair<int, string>(val1, row.ToString());
        }

        private string PromptFile(IList<int> ids, ExportFileType type)
        {
            // Pre-fills the dialog with the user's documents folder plus a timestamped name. When
            // the user confirms, it finishes exportThread and runs the chosen writer on this
            // thread. It returns the file name on success, null on cancel, and whatever FileName
            // holds if an exception escapes.
            using(var f = new SaveFileDialog())
            {
                try {
                    f.FileName = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
                    f.FileName += BuildFileName(CultureResources.GetString(@"FileNameLogs"), DateTime.Now, null);
                    f.AddExtension = true;
                    f.DefaultExt = @"log";
                    const string csvExtension = "Csv file (*.csv)|*.csv";
                    const string xmlExtension = "Xml file (*.xml)|*.xml";
                    f.Filter = type == ExportFileType.Xml ? xmlExtension : csvExtension;
                    if (f.ShowDialog() == DialogResult.OK) {
                        // Lets pending window messages run before the export blocks the UI thread.
                        Application.DoEvents();

                        exportThread.EventIds  = ids;
                        exportThread.FileName  = f.FileName;

                        if (devItem != null) {
                            exportThread.Device = devItem.ToString();
                            exportThread.DeviceId = devItem.Id;
                        } else {
                            exportThread.Device = string.Empty;
                        }

                        // The time zone label is the TmeZone_tp enum name of the panel's Utc
                        // value.
                        exportThread.TimeZoneInfo = Enum.GetName(typeMaker.GetDefType("TmeZone_tp"),_timeZone.Utc);

                        if (type == ExportFileType.Xml) {
                            RunXmlExport(exportThread);
                        } else {
                            RunCsvExport(exportThread);
                        }

                        return f.FileName;
                    }
                    return null;
                }
                catch (Exception) {
                    if (f.FileName != null) {
                        return f.FileName;
                    }
                    return null;
                }
            }
        }

        /// <summary>
        /// Takes the shared ExportToText record as object. It writes header lines describing the
        /// filters, then a title row, then one getCsvRowByIndex line per key in the given order.
        /// </summary>
        private void RunCsvExport(object state)
		{
            var parameters = (ExportToText) state;
            var ids = parameters.EventIds;

            try {
		        using(var outfile = File.CreateText(parameters.FileName))
                {
                    outfile.WriteLine(CultureResources.GetString(@":titleAccessLogExport"));
                    outfile.WriteLine(string.Format(@"{0}: {1}; {2}: {3}", 
                        CultureResources.GetString(@"FieldDate"), DateTime.Now, CultureResources.GetString(@"FieldBy"),
                        logOnUser));
                    outfile.WriteLine(string.Format(@"{0}: {1}", CultureResources.GetString(@"TimeZoneExportColumn"), parameters.TimeZoneInfo));
                    outfile.WriteLine(CultureResources.GetString(@"ExportFilterHeader"));
                    outfile.WriteLine(CultureResources.GetString(@":ColTitleDevice") + @": " + parameters.Device);

                    var sDateRange = string.Format(CultureResources.GetString(@"FilterDateRangeExport"), parameters.DateFrom, parameters.DateTo);

                    outfile.WriteLine(sDateRange);
                    outfile.WriteLine(CultureResources.GetString(@":ColTitleCardType") + @": " + parameters.LogUserFilter);
                    // Missing filter descriptions are replaced in the shared record itself, so
                    // later exports see the replaced text.
                    if ( parameters.EventFilter == null ) {
                        parameters.EventFilter = CultureResources.GetString(@"msgValueAll");
                    }
                    outfile.WriteLine(CultureResources.GetString(@":ColTitleCardNumber") + @": " + parameters.EventFilter);
                    if ( parameters.CardTypeFilter == null ) {
                        parameters.CardTypeFilter = CultureResources.GetString(@"All_Title");
                    }
                    outfile.WriteLine(CultureResources.GetString(@":ColTitleDateTime") + @": " + parameters.CardTypeFilter);
                    outfile.WriteLine(CultureResources.GetString(@":ColTitleEvent") + @": " + parameters.CardNumberFilter);
                    if (parameters.UserFilter == null)
                    {
                        parameters.UserFilter = CultureResources.GetString(@":ColTitleTraffDir");
                    }
                    outfile.WriteLine(CultureResources.GetString(@":ColTitleTraffDir") + @": " + parameters.UserFilter);

                    outfile.WriteLine(string.Format(@"{0};{1};{2};{3};{4};{5};{6};{7}", 
                        CultureResources.GetString(@":ColTitleNumExEv"),
                        CultureResources.GetString(@":ColTitleCardType"),
                        CultureResources.GetString(@":ColTitleCardNumber"),
                        CultureResources.GetString(@":ColTitleDateTime"),
                        CultureResources.GetString(@":ColTitleEvent"),
                        CultureResources.GetString(@":ColTitleVSuite"),
                        CultureResources.GetString(@":ColTitleTraffDir"),
                        CultureResources.GetString(@":ColTitleLogUserInter")));

                    // With no keys, the file keeps only the header lines; the using block still
                    // closes it.
                    if (parameters.EventIds.Count == 0) return;

                    foreach (var eventId in ids) {
                        var kv = getCsvRowByIndex(eventId, parameters.DeviceId);
                        outfile.WriteLine(kv.Value);
                    }
                }
            }
            catch (Exception ex) {
                if (failure.LogOn) {
                    failure.Write(string.Format(@"Error exporting csv '{0}' : {1}", parameters, ex));
                }
                MessageBox.Show(ex.Message);
            }
		}

        /// <summary>
        /// Wraps WriteXml so any error is logged when enabled and shown instead of reaching
        /// PromptFile.
        /// </summary>
        private void RunXmlExport(object state)
        {
            var parameters = (ExportToText) state;

            try {
                WriteXml(parameters);
            }
            catch (Exception ex) {
                if (failure.LogOn) {
                    failure.Write(string.Format(@"Error exporting xml '{0}' : {1}", parameters, ex));
                }
                MessageBox.Show(ex.Message);
            }
        }

	    private void WriteXml(ExportToText parameters)
		{
			// Runs from 1 and is written as the first cell of each row, numbering the rows in
			// export order.
			var actualEventsProcessed = 0;

		    using (var oSW = new StreamWriter(parameters.FileName))
            {
			    var writerSettings = new XmlWriterSettings();

			    writerSettings.Indent = true;
			    writerSettings.IndentChars = @"    ";
			    // Closing the XmlWriter leaves the StreamWriter open; the using block disposes it.
			    writerSettings.CloseOutput = false;

		        var xmlWriter = XmlWriter.Create(oSW, writerSettings);

			    // The document is written as: a log root with a header block and then messageInfo.
			    // messageInfo holds the title, the date lines and the event element, and event
			    // holds the column headings and the rows.
			    xmlWriter.WriteStartDocument(true);
			    xmlWriter.WriteStartElement(@"log");
			    //	header info
			    this.LogWriteXmlPageStyle(xmlWriter, CultureResources.GetString(@":titleAccessLogExport"));
			    xmlWriter.WriteStartElement(@"messageInfo");
			    xmlWriter.WriteElementString(@"title", CultureResources.GetString(@":titleAccessLogExport"));
			    xmlWriter.WriteElementString(@"date", string.Format(@"{0}: {1}; {2}: {3}", CultureResources.GetString(@"FieldDate"), DateTime.Now, CultureResources.GetString(@"FieldBy"), logOnUser));
			    xmlWriter.WriteElementString(@"date", string.Format(@"{0}: {1}", CultureResources.GetString(@"TimeZoneExportColumn"), parameters.TimeZoneInfo));
			    xmlWriter.WriteElementString(@"date", CultureResources.GetString(@"ExportFilterHeader"));
			    xmlWriter.WriteElementString(@"date", CultureResources.GetString(@":ColTitleDevice") + @": " + parameters.Device);
			    var sDateRange = string.Format(CultureResources.GetString(@"FilterDateRangeExport"), parameters.DateFrom, parameters.DateTo);
			    xmlWriter.WriteElementString(@"date", sDateRange);
			    xmlWriter.WriteElementString(@"date", CultureResources.GetString(@":ColTitleCardType") + @": " + parameters.LogUserFilter);
			    if ( parameters.EventFilter == null ) {
                    parameters.EventFilter = CultureResources.GetString(@"msgValueAll");
			    }
			    xmlWriter.WriteElementString(@"date", CultureResources.GetString(@":ColTitleCardNumber") + @": " + parameters.EventFilter);
			    if ( parameters.CardTypeFilter == null ) {
                    parameters.CardTypeFilter = CultureResources.GetString(@"All_Title");
			    }
			    xmlWriter.WriteElementString(@"date", CultureResources.GetString(@":ColTitleDateTime") + @": " + parameters.CardTypeFilter);
			    xmlWriter.WriteElementString(@"date", CultureResources.GetString(@":ColTitleEvent") + @": " + parameters.CardNumberFilter);
			    if ( parameters.UserFilter == null ) {
                    parameters.UserFilter = CultureResources.GetString(@"msgValueAll");
			    }
			    xmlWriter.WriteElementString(@"date", CultureResources.GetString(@":ColTitleTraffDir") + @": " + parameters.UserFilter);

			    // rows (exported events log)
			    xmlWriter.WriteStartElement(@"event");
			    xmlWriter.WriteAttributeString(@"class", @"events");

			    var charSeparators = new char[] {';'};

			    // The first heading is blank and stands over the row counter, followed by the
			    // eight column titles, which gives nine headings for the nine cnt cells of each
			    // row.
			    xmlWriter.WriteStartElement(@"attributes");
			    xmlWriter.WriteStartElement(@"values");
			    xmlWriter.WriteElementString(@"attribute", @"");
			    xmlWriter.WriteElementString(@"attribute", CultureResources.GetString(@":ColTitleNumExEv"));
			    xmlWriter.WriteElementString(@"attribute", CultureResources.GetString(@":ColTitleCardType"));
			    xmlWriter.WriteElementString(@"attribute", CultureResources.GetString(@":ColTitleCardNumber"));
			    xmlWriter.WriteElementString(@"attribute", CultureResources.GetString(@":ColTitleDateTime"));
			    xmlWriter.WriteElementString(@"attribute", CultureResources.GetString(@":ColTitleEvent"));
			    xmlWriter.WriteElementString(@"attribute", CultureResources.GetString(@":ColTitleVSuite"));
			    xmlWriter.WriteElementString(@"attribute", CultureResources.GetString(@":ColTitleTraffDir"));
			    xmlWriter.WriteElementString(@"attribute", CultureResources.GetString(@":ColTitleLogUserInter"));
			    xmlWriter.WriteEndElement();
			    xmlWriter.WriteEndElement();

			    xmlWriter.WriteStartElement(@"rows");

			    if (parameters.EventIds.Count == 0) return;

			    foreach ( int eventid_key in parameters.EventIds ) {
				    actualEventsProcessed++;
				    //  get row<key> string 
				    var kv = getCsvRowByIndex(eventid_key, parameters.DeviceId);
				    // split 
				    string[] columns = kv.Value.Split(charSeparators, 8);

				    xmlWriter.WriteStartElement(@"values");

				    xmlWriter.WriteElementString(@"cnt", actualEventsProcessed.ToString());
				    xmlWriter.WriteElementString(@"cnt", !string.IsNullOrWhiteSpace(columns[0])?columns[0]:@"");
				    xmlWriter.WriteElementString(@"cnt", !string.IsNullOrWhiteSpace(columns[1])?columns[1]:@"");
				    xmlWriter.WriteStartElement(@"cnt");
				    // The attribute value has the same "kind" plus kind name form used for the CSS
				    // class names written by LogWriteXmlPageStyle.
				    xmlWriter.WriteAttributeString(@"cardnumbertype", GetShortName(LabelHelper.CreateEventIdLabel(kv.Key)));
				    xmlWriter.WriteValue(!string.IsNullOrWhiteSpace(columns[2])?columns[2]:@"");
				    xmlWriter.WriteEndElement();
				    xmlWriter.WriteElementString(@"cnt", !string.IsNullOrWhiteSpace(columns[3])?columns[3]:@"");
				    xmlWriter.WriteElementString(@"cnt", !string.IsNullOrWhiteSpace(columns[4])?columns[4]:@"");
				    xmlWriter.WriteElementString(@"cnt", !string.IsNullOrWhiteSpace(columns[5])?columns[5]:@"");
				    xmlWriter.WriteElementString(@"cnt", !string.IsNullOrWhiteSpace(columns[6])?columns[6]:@"");
				    xmlWriter.WriteElementString(@"cnt", !string.IsNullOrWhiteSpace(columns[7]) ? columns[7] : @"");
				    xmlWriter.WriteEndElement();
			    }

			    // These four calls close rows, event, messageInfo and log, in that order.
			    xmlWriter.WriteEndElement();
			    xmlWriter.WriteEndElement();
			    xmlWriter.WriteEndElement();
			    xmlWriter.WriteEndElement();
			    xmlWriter.WriteEndDocument();
			    xmlWriter.Flush();
			    xmlWriter.Close();
            }
		}

	    /// <summary>
	    /// Writes the header element with a CSS style block: the embedded stylesheet first, then
	    /// one rule per distinct short name. Meta content type and the title follow.
	    /// </summary>
	    private void LogWriteXmlPageStyle(XmlWriter xw, string title)
		{
			// style def for rendering in the browser
			xw.WriteStartElement(@"header");
			xw.WriteStartElement(@"style");
			xw.WriteAttributeString(@"type", @"text/css");
			xw.WriteAttributeString(@"title", @"XSL style");
			
			writeFileContent("IXRIREL.Log.Resources.logExportStyle.css",xw);

			var colorsType = new HashSet<string>();

			foreach (
				 var definition in Enumerable.Union(new[] {string.Empty}, LabelHelper.GetLabelNames()) 
				) {
				var fld = GetShortName(definition);
				if (colorsType.Add(fld)) {
					var resourceName = LabelHelper.GetCssBackground(definition);
					// Each rule sets the label background and leaves 24 pixels of left padding so
					// text does not sit on it.
					var css = new StringBuilder()
						.AppendLine()
						.Append('.')
						.Append(fld)
						.AppendLine(@" {")
						.Append('\t')
						.AppendLine(@"background-repeat:no-repeat;")
						.Append("\t")
						.AppendLine(resourceName)
						.Append("\t")
						.AppendLine(@"background-attachment:fixed;")
						.Append('\t')
						.AppendLine(@"padding-left:24px;")
						.Append('\t')
						.AppendLine(@"line-height:22px;")
						.Append('}')
						.ToString();
					 xw.WriteValue(css);
				}
			}

			// <end> style def for rendering in the browser
			xw.WriteEndElement();
			xw.WriteStartElement(@"meta");
			xw.WriteAttributeString(@"http-equiv", @"Content-Type");
			xw.WriteAttributeString(@"content", @"text/html; charset=utf-8");
			xw.WriteEndElement();
			xw.WriteElementString(@"title", title);
			xw.WriteEndElement();
		}

	    private static string GetShortName(string type)
	    {
	        const string kindShortName = @"kind";

            // The name is "kind" plus the kind name of the label; a null type or a null kind name
            // falls back to "misc.gif".
            var locType = (type != null) ? LabelHelper.GetKindName(type) : null;
            if (locType == null) locType = @"misc.gif";

            return kindShortName + locType;
	    }

	    private void writeFileContent(string itemResourceId, XmlWriter prmWriter)
        {
            // Copies an embedded resource into the XML as text in 1000-byte chunks. ASCII decoding
            // uses one byte per character, so no character is split between chunks, and bytes
            // above 127 become '?'. WriteValue escapes markup characters.
            var reader = new LoaderStream(itemResourceId);
            try {

                var buffer = new byte[1000];
                var enconder = new ASCIIEncoding();
                while (true) {
                    var read = reader.Read(buffer, 0, buffer.Length);
                    if (read == 0) break;
                    var strWrite = enconder.GetString(buffer, 0, read);
                    prmWriter.WriteValue(strWrite);
                }
                
            }
            finally {
                reader.Dispose();
            }
        }

		void UpdateLogsUntil(DateTime utc)
		{
		    if (devItem == null) return;
		    
		    const string sql = @"SELECT [panelTimeDate] "
		            + @"FROM [LogsDesc2] WHERE "
		            + @"[eventTime] <= @dt AND "
		            + @"[panelId_FK] = @panelId ORDER BY "
		            + @"[eventTime] DESC";
		            
		    // Uses devItem.Id; this local hides the panelId field within the method.
		    var panelId = devItem.Id;

		    IDbDataParameter p;

		    try {

                using (var connection = dbConnectionFactory.CreateConnection())
                using (var dbCommand = connection.CreateCommand())
                {
                    p = dbCommand.CreateParameter();
                    p.DbType = DbType.DateTime;
                    p.ParameterName = @"dt";
                    p.Value = utc;
                    dbCommand.Parameters.Add(p);

                    p = dbCommand.CreateParameter();
                    p.DbType = DbType.Int32;
                    p.ParameterName = @"panelId";
                    p.Value = panelId;
                    dbCommand.Parameters.Add(p);

                    // The query runs through DBMgr.ModifyData with the cut-off time and panel
                    // bound as parameters.
                    DBMgr.ModifyData(dbCommand, sql);
                }
            }
            finally {
			    // Runs even when the database call throws, so the list is re-filtered and redrawn,
			    // and the exception still reaches the caller.
			    FilterEvents();
				logView.BeginUpdate();
			    var itemCount = eventIds.Count;
			    logView.VirtualListSize = itemCount;
			    buffItem = null;
				logView.EndUpdate();
				logView.Invalidate();
				logView.Refresh();
            }
		}

        /// <summary>
        /// Exports the currently filtered keys as XML, opens the file when one was written, and
        /// logs and shows any error.
        /// </summary>
        private void buttonExportToTxt_Click(object sender, EventArgs e)
		{
			try {
                if (eventIds.Count == 0) return;

			    var path = PromptFile(eventIds, ExportFileType.Xml);
			    if (path != null) {
			        Process.Start(path);
			    }
			}
			catch (Exception ex) {
				if (failure.LogOn) {
				    failure.Write(string.Format(@":ErrorButtonExportToTxtClick : {0}", ex));
				}
                MessageBox.Show(ex.Message);
			}			
		}

		/// <summary>
		/// Same flow as buttonExportToTxt_Click, with its own error text in the log.
		/// </summary>
		private void buttonExportToXML_Click(object sender, EventArgs e)
		{
			try {
                if (eventIds.Count == 0) return;

			    var path = PromptFile(eventIds, ExportFileType.Xml);
			    if (path != null) {
			        Process.Start(path);
			    }
            }
			catch (Exception ex) {
                if (failure.LogOn) {
				    failure.Write(string.Format(@":ErrorExportToXMLRecordsClick : {0}", ex));
				}
                MessageBox.Show(ex.Message);
			}
		}

        #region FilterEvents members

        public void FilterEvents()
        {
            if (loading) {
                // Stamped first so the timer does not re-run the filter for edits made before this
                // run.
                lastFiltered = DateTime.Now;

                Cursor.Current = Cursors.WaitCursor;

                logView.BeginUpdate();

                // The size drops to 0 before eventIds is cleared, so the ListView does not ask for
                // indexes of an emptied list.
                logView.VirtualListSize = 0;
                eventIds.Clear();

                // fill in event list
                var     filterquery = GetFilterQuery();
                using (var connection = dbConnectionFactory.CreateConnection())
                {
                    eventIds = new List<int>(filterquery.Build(connection, panelId));
                }

                buffItem = null;

                // An ArgumentOutOfRangeException while resizing is ignored, so EndUpdate and the
                // cursor reset still run.
                try {
                    logView.VirtualListSize = eventIds.Count;
                } 
                catch (ArgumentOutOfRangeException) { }

                logView.EndUpdate();

                Cursor.Current = Cursors.Default;
            }
        }

        /// <summary>
        /// Builds the filter from the toolbar and, as a side effect, writes a text description of
        /// each filter into exportThread for the export headers. Numeric boxes that do not parse
        /// add no filter.
        /// </summary>
        private FilterEventParams GetFilterQuery()
        {
            var filterQuery = new FilterEventParams(typeMaker);

            // From/to filter
            var tval = dateTimePickerFrom.Value;
            // Both days are taken in local time and converted to UTC. Picking the same day in both
            // pickers covers 00:00:00 to 23:59:59 local time of that day.
            var tmDateFrom = new DateTime(tval.Year, tval.Month, tval.Day, 0, 0, 0);
            exportThread.DateFrom = tmDateFrom.ToShortDateString();
            filterQuery.SetDate1(tmDateFrom.ToUniversalTime());

            tval = dateTimePickerTo.Value;
            var tmDateTo = new DateTime(tval.Year, tval.Month, tval.Day, 23, 59, 59);
            exportThread.DateTo = tmDateTo.ToShortDateString();
            filterQuery.SetDate2(tmDateTo.ToUniversalTime());

            int tmUserId;
            exportThread.LogUserFilter = logUserBox.Text;
            if (int.TryParse(logUserBox.Text, out tmUserId)) {
                filterQuery.SetUserId(tmUserId);
            }


            // A picked entry filters by exact event name, typed text with no matching selection
            // uses the text filter, and an empty box means all events.
            if (filterEvent.SelectedIndex >= 0) {
                exportThread.EventFilter = filterEvent.Text;
                filterQuery.SetEvent(filterEvent.Text);
            } else if (!string.IsNullOrWhiteSpace(filterEvent.Text)) {
                exportThread.EventFilter = filterEvent.Text;
                filterQuery.SetEventText(filterEvent.Text);
            }
            else {
                exportThread.EventFilter = CultureResources.GetString(@"msgValueAll");
            }


            if (filterCardType.SelectedIndex > 0) {
                exportThread.CardTypeFilter = filterCardType.Text;
                filterQuery.SetCardType(filterCardType.Text);
            }
            else {
                exportThread.CardTypeFilter = CultureResources.GetString(@"All_Title");
            }


            // The description keeps the raw text even when it does not parse and adds no card
            // number filter.
            exportThread.CardNumberFilter = filterCardNumber.Text;
            int tmCardNumber;
            if (int.TryParse(filterCardNumber.Text, out tmCardNumber)) {
                filterQuery.SetCardNumber(tmCardNumber);
            }


            // The all entry, a plain string, sorts after the blank item and sets no user filter.
            if (filterUserCombo.SelectedIndex > 0 && filterUserCombo.SelectedItem is LabelResource) {
                exportThread.UserFilter = filterUserCombo.Text;
                filterQuery.SetUserInterface((filterUserCombo.SelectedItem as LabelResource).GetResourceName());
            }
            else {
                exportThread.UserFilter = CultureResources.GetString(@"msgValueAll");
            }

            // Falls back to the panel id when no panel row was loaded.
            exportThread.Device = (devItem != null) ? devItem.Caption : panelId.ToString();

            return filterQuery;
        }

        private void filterCardNumber_KeyPress(object sender, KeyPressEventArgs e)
        {
            // Character 8 is backspace; every other non-digit key is swallowed.
            if (char.IsDigit(e.KeyChar) || (e.KeyChar == 8)) return;
            e.Handled = true;
        }

        private void ValueToText(object sender, EventArgs e)
        {
            var myText = sender as ToolStripTextBox;
            try {
                // Clears any text that does not convert to an integer, including pasted text, then
                // marks a filter change.
                Convert.ToInt32(myText.Text);
            } catch (Exception) {
                myText.Text = string.Empty;                
            }
            FilterChanged();
        }

        #endregion

		/// <summary>
		/// Replaces the list's context menu with four entries: export from a day, two XML exports
		/// of the current list, and copy card number. Delete and Ctrl+C are set as their shortcut
		/// keys.
		/// </summary>
		public void BuildContextMenu()
		{
			// popup
			logView.ContextMenuStrip = null;
			logView.ContextMenuStrip = new System.Windows.Forms.ContextMenuStrip();

			var pmc = (ToolStripMenuItem)logView.ContextMenuStrip.Items.Add(
				CultureResources.GetString(@"Report_Export") 
				, null 
				, exportButton_Click);
			pmc.Tag = @"Exportar";
			pmc.ShortcutKeys = (Keys.Delete);

			pmc = (ToolStripMenuItem) logView.ContextMenuStrip.Items.Add(
				CultureResources.GetString(@":ShowMenuTxt")
				, null 
				, buttonExportToTxt_Click);
			pmc.Tag = @"ShowMenuTxt";
			pmc = (ToolStripMenuItem) logView.ContextMenuStrip.Items.Add(
				CultureResources.GetString(@":ShowMenuXML")
				, null 
				, buttonExportToXML_Click);
			pmc.Tag = @"ShowMenuTxt";

			pmc = (ToolStripMenuItem) logView.ContextMenuStrip.Items.Add(
				CultureResources.GetString(@"copyAccesCardNum")
				, null 
				, contextMenuCopy_Click);
			pmc.Tag = @"copyAccesCardNum";
			pmc.ShortcutKeys = Keys.Control | Keys.C;
		}

        /*
         *  Copy card number to clipboard
         */
        private void contextMenuCopy_Click(object sender, EventArgs e) {
			try
			{
                // Throws when nothing is selected; the catch shows that as a message box.
                var i = logView.SelectedIndices[0];
                // card number
                var x = logView.Items[i].SubItems[5].Text;
				// true keeps the text on the clipboard after the program exits, with up to 3 tries
				// 200 ms apart if the clipboard is busy.
				Clipboard.SetDataObject(x,true,3,200);
			}
			catch (Exception ex)
			{
				MessageBox.Show(ex.Message,CultureResources.GetString(@"copyAccesCardNumTitle"),MessageBoxButtons.OK, MessageBoxIcon.Hand);
			}
		}
        
        public Control Show(int panelId, string dbContext)
        {
            // ConfigureLogControl reads panelId, so it is stored first.
            this.panelId = panelId;

            Dock = DockStyle.Fill;

            ConfigureLogControl();

            return this;
        }

        public void RefreshLog()
        {
            // Re-runs the query with the current filter values.
            FilterEvents();
        }

        private void LogControl_Load(object sender, EventArgs e)
        {
            helpProvider1.HelpNamespace = Utilities.Extensions.HelpFilePath;
        }

        private void updateFilterTimer_Tick(object sender, EventArgs e)
        {
            // Re-filters only when an edit is newer than the last filter run and less than 800 ms
            // old. With an edit at 0 s, a tick at 0.3 s runs FilterEvents, which stamps
            // lastFiltered so the next tick does nothing. A tick delayed past 0.8 s skips that
            // edit.
            if (lastRetrieveVirtualItem <= lastFiltered || 
                DateTime.Now - lastRetrieveVirtualItem >= 
                FilterTimeout) return;
            
            FilterEvents();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// The list runs in virtual mode, so rows exist only through RetrieveVirtualItem. The timer
        /// starts here, before Show has configured anything, and FilterEvents stays idle until
        /// loading is set. The fill-docked list is added first so the two strips claim their edges
        /// before it.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new Container();
            this.toolStrip1 = new ToolStrip();
            this.statusStrip1 = new StatusStrip();
            this.logView = new ListView();
            this.helpProvider1 = new HelpProvider();
            this.updateFilterTimer = new Timer(this.components);
            this.SuspendLayout();
            // 
            // toolStrip1
            // 
            this.toolStrip1.Location = new Point(0, 0);
            this.toolStrip1.Name = @"toolStrip1";
            this.toolStrip1.Size = new Size(541, 25);
            this.toolStrip1.TabIndex = 0;
            this.toolStrip1.Text = @"toolStrip1";
            // 
            // statusStrip1
            // 
            this.statusStrip1.Location = new Point(0, 440);
            this.statusStrip1.Name = @"statusStrip1";
            this.statusStrip1.Padding = new Padding(1, 0, 10, 0);
            this.statusStrip1.Size = new Size(541, 22);
            this.statusStrip1.TabIndex = 1;
            this.statusStrip1.Text = @"statusStrip1";
            // 
            // logView
            // 
            this.logView.Dock = DockStyle.Fill;
            this.logView.Location = new Point(0, 25);
            this.logView.Margin = new Padding(2);
            this.logView.Name = @"logView";
            this.logView.Size = new Size(541, 415);
            this.logView.TabIndex = 2;
            this.logView.UseCompatibleStateImageBehavior = false;
            this.logView.View = View.Details;
            this.logView.VirtualMode = true;
            this.logView.RetrieveVirtualItem += lvwLog_RetrieveVirtualItem;
            // 
            // updateFilterTimer
            // 
            this.updateFilterTimer.Enabled = true;
            this.updateFilterTimer.Interval = 300;
            this.updateFilterTimer.Tick += updateFilterTimer_Tick;
            // 
            // LogControl
            // 
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.Controls.Add(this.logView);
            this.Controls.Add(this.statusStrip1);
            this.Controls.Add(this.toolStrip1);
            this.helpProvider1.SetHelpKeyword(this, @"Log");
            this.helpProvider1.SetHelpNavigator(this, HelpNavigator.Topic);
            this.Margin = new Padding(2);
            this.Name = @"LogControl";
            this.helpProvider1.SetShowHelp(this, true);
            this.Size = new Size(541, 462);
            this.Load += LogControl_Load;
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        /// <summary>
        /// Pairs a label resource name with its display text, looked up once at construction.
        /// ToString gives the text the combo shows, and GetResourceName gives the name used for the
        /// icon and the user interface filter.
        /// </summary>
        private sealed class LabelResource
        {
            private readonly string resourceName;
            private readonly string text;

            internal LabelResource(string resourceName)
            {
                this.resourceName = resourceName;
                text = LabelHelper.GetDisplayText(this.resourceName);
            }

            public string GetResourceName()
            {
                return resourceName;
            }

            public override string ToString()
            {
                return text;
            }
        }

        /// <summary>
        /// Mutable record with public fields. GetFilterQuery, clearFilterBtn_Click and PromptFile
        /// fill it, and RunCsvExport and WriteXml read it, replacing null filter descriptions in
        /// place.
        /// </summary>
        private sealed class ExportToText
        {
            public IList<int> EventIds;
            public string FileName;
            public string DateFrom;
            public string DateTo;
            public string EventFilter;
            public string CardTypeFilter;
            public string CardNumberFilter;
            public string UserFilter;
            public string Device;
            public string LogUserFilter;
            public int DeviceId;
            public Form ProgressForm;
            public string TimeZoneInfo;
        }
    }
}
