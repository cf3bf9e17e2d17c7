using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using System.Drawing.Text;
using System.Globalization;
using System.IO;
using System.Text;
using System.Windows.Forms;
using Classic.Config;
using Classic.Utilities;
using Classic.Utilities.Configuration;
using UdPluginApi.Framework;
using UdPluginApi.Utilities;
using UdPluginConfig.Ui;
using ZalvaRel;
using ZalvaRel.Configuration;

namespace Classic.Log
{
    public class LogControl : UserControl, IPanelLog, IPluginControl
    {
        /// <summary>
        /// The listed controls are owned by the form's control tree rather than by components.
        /// </summary>
        [SuppressMessage("Microsoft.Usage", "CA2213:DisposableFieldsShouldBeDisposed", MessageId = "logGrid")]
        [SuppressMessage("Microsoft.Usage", "CA2213:DisposableFieldsShouldBeDisposed", MessageId = "timeStrip")]
        [SuppressMessage("Microsoft.Usage", "CA2213:DisposableFieldsShouldBeDisposed", MessageId = "bufferTypeCombo")]
        [SuppressMessage("Microsoft.Usage", "CA2213:DisposableFieldsShouldBeDisposed", MessageId = "eventTypeCombo")]
        [SuppressMessage("Microsoft.Usage", "CA2213:DisposableFieldsShouldBeDisposed", MessageId = "separator1")]
        [SuppressMessage("Microsoft.Usage", "CA2213:DisposableFieldsShouldBeDisposed", MessageId = "separator2")]
        [SuppressMessage("Microsoft.Usage", "CA2213:DisposableFieldsShouldBeDisposed", MessageId = "refreshButton")]
        [SuppressMessage("Microsoft.Usage", "CA2213:DisposableFieldsShouldBeDisposed", MessageId = "resetButton")]
        [SuppressMessage("Microsoft.Usage", "CA2213:DisposableFieldsShouldBeDisposed", MessageId = "separator5")]
        [SuppressMessage("Microsoft.Usage", "CA2213:DisposableFieldsShouldBeDisposed", MessageId = "helpProvider")]
        [SuppressMessage("Microsoft.Design", "CA1024:UsePropertiesWhereAppropriate")]
        [SuppressMessage("Microsoft.Reliability", "CA2000:DisposeObjectsBeforeLosingScope")]
        public LogControl( IUdFailureLog failureLog, IUdDbConnectionFactory dbConnectionFactory )
        {
            // The dependencies are stored before InitializeComponent so they are available to any
            // code that runs later.
            log = failureLog;
            connectionFactory = dbConnectionFactory;

            InitializeComponent( );
        }

        /// <summary>
        /// Adds readable text columns next to the numeric IDs in the loaded table. It must run
        /// after LoadEventTypes, because it resolves names through the enum types set there.
        /// </summary>
        private void FillEventColumns(DataTable table)
        {
            table.Columns.Add("EVT_TYPE", typeof( string ));
            table.Columns.Add("EVB_TYPE", typeof( string ));
            table.Columns.Add("EVT_INFO", typeof( string ));

            foreach ( DataRow row in table.Rows )
            {
                row["EVT_TYPE"] = Enum.GetName( eventTypeEnum, (int)row["EVT_TYPE_ID"] );
                row["EVB_TYPE"] = Enum.GetName( bufferEventTypeEnum, (int)row["EVB_TYPE_ID"] );
                List<string> eventInfoList = new List<string>();
                int evtID;
                const string separator = ":";
                string eventInfo;
                // Each row has five event slots. A slot with an ID of 0 or less is empty and is
                // skipped.
                for( var i = 1; i <= 5; i++ )
                {
                    object eventData;
                    string eventText;
                    const string id = "EVT_ID{0}";
                    const string data = "EVT_DATA{0}";
                    string infoColumn = String.Format(id, i);
                    evtID = Convert.ToInt32( row[infoColumn] );
                    if ( evtID > 0 )
                    {
                        string eventName = Enum.GetName( eventEnum, evtID );
                        eventData = row[String.Format(data, i)];
                        // For ID 30, the data value is itself a code and is shown as a name from
                        // the control event enum. All other IDs show their raw data.
                        if ( evtID == 30 )
                        {
                            eventText = Enum.GetName( controlEventTypeEnum, Convert.ToInt32( eventData ) );
                        }
                        else
                        {
                            eventText = Convert.ToString(eventData);
                        }
                        eventInfoList.Add(eventName + separator + eventText);
                    }
                }

                eventInfo = row["MISC_DATA"].ToString();
                if ( !string.IsNullOrWhiteSpace( eventInfo ) )
                {
                    eventInfoList.Add( eventInfo );
                }

                // The parts are joined with the culture list separator plus a space. For example,
                // "A:1", "B:2" and the misc text become "A:1, B:2, text" when the separator is a
                // comma.
                row["EVT_INFO"] =  String.Join( CultureInfo.CurrentUICulture.TextInfo.ListSeparator + " ",
                                                eventInfoList);
            }
        }

        /// <summary>
        /// Only the first five columns are visible. The hidden ID and misc columns keep those
        /// values reachable from the grid rows. miscDataColumnIndex is read by the clipboard copy.
        /// </summary>
        private void SetupGridColumns()
        {
            logGrid.Columns.Clear();
            logGrid.AddColumn( CultureResources.GetString( "LOG_COLUMN_EVT_TIME" ), typeof( DateTime ), "EVT_TIME", true );
            logGrid.AddColumn( CultureResources.GetString( "LOG_COLUMN_TYPE" ), typeof( string ), "EVB_TYPE", true );
            logGrid.AddColumn( CultureResources.GetString( "LOG_COLUMN_SRC" ), typeof( string ), "EVT_TYPE", true );
            this.infoColumnIndex = logGrid.AddColumn( CultureResources.GetString( "LOG_COLUMN_INFO" ), typeof( string ), "EVT_INFO", true );
            logGrid.AddColumn( CultureResources.GetString( "LOG_COLUMN_SYS_TIME" ), typeof( DateTime ), "SERVER_TIME",
                          true );
            logGrid.AddColumn( CultureResources.GetString( "" ), typeof( int ), "EVB_TYPE_ID", false );
            logGrid.AddColumn( CultureResources.GetString( "" ), typeof( int ), "EVT_TYPE_ID", false );
            logGrid.AddColumn( CultureResources.GetString( "" ), typeof( int ), "EVT_ID1", false );
            logGrid.AddColumn( CultureResources.GetString( "" ), typeof( int ), "EVT_ID2", false );
            logGrid.AddColumn( CultureResources.GetString( "" ), typeof( int ), "EVT_ID3", false );
            logGrid.AddColumn( CultureResources.GetString( "" ), typeof( int ), "EVT_ID4", false );
            logGrid.AddColumn( CultureResources.GetString( "" ), typeof( int ), "EVT_ID5", false );
            this.miscDataColumnIndex = logGrid.AddColumn(CultureResources.GetString(""), typeof(int), "MISC_DATA", false);
            logGrid.DataSource = logBindingSource;
            logGrid.ContextMenuStrip = logContextMenu;
            logGrid.MultiSelect = true;
            logGrid.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
            logGrid.ShowEditingIcon = false;
            logGrid.ShowRowErrors = false;
            logGrid.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.None;
            logGrid.AllowUserToResizeColumns = true;
            logGrid.RowHeadersWidthSizeMode = DataGridViewRowHeadersWidthSizeMode.EnableResizing;
            logGrid.Font = new Font(new FontFamily(GenericFontFamilies.SansSerif), 8.25F, FontStyle.Regular,
                               GraphicsUnit.Point, ( (byte)( 238 ) ));
            logGrid.ReadOnly = true;
            logGrid.DataSource = logBindingSource;
        }

        /// <summary>
        /// Order matters here. The panel data supplies typeMaker, typeMaker supplies the enums, and
        /// the enums are needed to load the table and fill the combos. If the panel data is
        /// missing, the control stays unloaded.
        /// </summary>
        private void LoadPanel()
        {
            using (IDbConnection connection = connectionFactory.CreateConnection())
            {
                using (IDbCommand command = connection.CreateCommand())
                {
                    this.panelData = PanelModelData.GetPanelData(command, currentPanelId);
                }
            }
            if ( panelData == null )
            {
                return;
            }
            this.locationParser = PanelModelData.GetLocationDevice( panelData, PanelModelData.xmlNameSpacePrefix, PanelModelData.xmlLocationNameSpace );
            typeMaker = PanelModelData.GetTypeMaker( log, panelData, this.locationParser, PanelModelData.xmlNameSpacePrefix, PanelModelData.xmlTypesNameSpace );
            LoadEventTypes( );
            try
            {
                // filterByDate is still false at this point, so the first load shows every entry
                // for the panel.
                logBindingSource.DataSource = LoadLogTable();
            }
            catch ( Exception )
            {
            }

            SetupGridColumns( );
            LocalizeControls( );
            FillFilterCombos( );
            // The date pickers are preset to the last seven days, each at midnight. They are only
            // applied once Refresh turns on date filtering.
            DateTime currentDate = DateTime.Now;
            DateTime myNewDateTime = currentDate.AddDays( -7 );
            toDatePicker.Value = new DateTime( currentDate.Year, currentDate.Month, currentDate.Day );
            fromDatePicker.Value = new DateTime( myNewDateTime.Year, myNewDateTime.Month, myNewDateTime.Day );
        }

        /// <summary>
        /// Reloads using the current filters. On failure the previous data stays bound and the
        /// error is shown to the user.
        /// </summary>
        public void RefreshLog()
        {
            try
            {
                logBindingSource.DataSource = LoadLogTable();
            }
            catch (Exception exception )
            {
                if ( log.LogOn )
                {
                    log.Write( string.Format( "Unable to refresh the log: {0}", exception ) );
                }
                MessageBox.Show( exception.Message, "Refresh Log Error" );
            }
        }

        [SuppressMessage( "Microsoft.Security", "CA2100:ReviewSqlQueriesForSecurityVulnerabilities" )]
        private DataTable LoadLogTable()
        {
            using ( IDbConnection connection = connectionFactory.CreateConnection( ) )
            {
                using ( IDbCommand command = connection.CreateCommand( ) )
                {
                    DataTable table = new DataTable( );
                    string query =  BuildFilter( command );
                    command.CommandText = @"
SELECT EVT_TIME, 
       ID, 
       EVT_TYPE_ID, 
       EVB_TYPE_ID, 
       EVT_ID1, 
       EVT_DATA1, 
       EVT_ID2, 
       EVT_DATA2, 
       EVT_ID3, 
       EVT_DATA3, 
       EVT_ID4, 
       EVT_DATA4, 
       EVT_ID5, 
       EVT_DATA5, 
       SERVER_TIME, 
       MISC_DATA
FROM PANELEVENTS
WHERE PANID=@PANID " + query +
@"ORDER BY EVT_TIME DESC,
         ID DESC;";

                    command.AddParameter( "@PANID", DbType.Int32 ).Value = currentPanelId;
                    IDataReader dataReader = command.ExecuteReader( );
                        table.Load(dataReader );
                    FillEventColumns( table );
                    return table;
                }
            }
        }

        /// <summary>
        /// Adds one AND clause and its parameter for each active filter, so the WHERE clause only
        /// grows. Index 0 of every combo means "no filter". Returns an empty string when no filter
        /// is active.
        /// </summary>
        private string BuildFilter(IDbCommand cmd)
        {
            StringBuilder query = new StringBuilder();
            if ( filterByDate )
            {
                // Start is inclusive and end is exclusive. Only the Refresh action turns on
                // filterByDate, and Reset turns it off.
                query.AppendLine( "AND EVT_TIME >=@START_DATE\r\nAND EVT_TIME <@END_DATE" );

                // The end is the day after the "to" date at midnight, so the whole "to" day is
                // included. For example, a "to" date of 5 March gives EVT_TIME < 6 March 00:00.
                DateTime endDate = toDatePicker.Value.AddDays( 1 );
                cmd.AddParameter( "@START_DATE", DbType.DateTime ).Value = fromDatePicker.Value;
                cmd.AddParameter( "@END_DATE", DbType.DateTime ).Value =
                    new DateTime( endDate.Year, endDate.Month, endDate.Day );
            }
            if ( eventTypeCombo.SelectedIndex > 0 )
            {
                query.AppendLine( "AND EVT_TYPE_ID=@EVT_TYPE_ID" );
                // The selected position itself is sent as the ID. This only matches when item N of
                // the combo stands for ID N, which requires the enum names to be listed in value
                // order starting at 0.
                cmd.AddParameter( "@EVT_TYPE_ID", DbType.Int32 ).Value = eventTypeCombo.SelectedIndex;
            }
            if ( bufferTypeCombo.SelectedIndex > 0 )
            {
                query.AppendLine( "AND EVB_TYPE_ID=@EVB_TYPE_ID" );
                cmd.AddParameter( "@EVB_TYPE_ID", DbType.Int32 ).Value = bufferTypeCombo.SelectedIndex;
            }
            if ( eventSourceCombo.SelectedIndex > 0 )
            {
                query.AppendLine( "AND EVT_ID1=@EVT_ID1" );
                // The source filter checks only the first event slot (EVT_ID1), not slots 2 to 5.
                cmd.AddParameter( "@EVT_ID1", DbType.Int32 ).Value = eventSourceCombo.SelectedIndex;
            }
            if ( eventTimeCombo.SelectedIndex > 0 )
            {
                query.AppendLine( "AND EVT_TIME=@EVT_TIME" );
                // This is an exact match on a time taken from the list that FillEventTimes built.
                cmd.AddParameter( "@EVT_TIME", DbType.DateTime ).Value = eventTimeCombo.SelectedItem;
            }
            return query.ToString();
        }

        private void LocalizeControls()
        {
            this.refreshButton.ToolTipText = CultureResources.GetString( "LOG_REFRESH_TOOLTIP" );
            this.resetButton.ToolTipText = CultureResources.GetString( "LOG_RESET_TOOLTIP" );
            this.fromDatePicker.ToolTipText = CultureResources.GetString( "LOG_TIME_FROM_TOOLTIP" );
            this.toDatePicker.ToolTipText = CultureResources.GetString( "LOG_TIME_TO_TOOLTIP" );
            this.timeFromLabel.Text = CultureResources.GetString( "LOG_TIME" );
            this.eventTypeCombo.ToolTipText = CultureResources.GetString( "LOG_TYPE_TOOLTIP" );
            this.eventSourceCombo.ToolTipText = CultureResources.GetString( "LOG_SRC_TOOLTIP" );
            this.eventTimeCombo.ToolTipText = CultureResources.GetString( "LOG_LIST_DATES" );
            this.bufferTypeCombo.ToolTipText = CultureResources.GetString( "LOG_TYPE_TOOLTIP" );
            this.removeEntriesMenuItem.Text = CultureResources.GetString( "LOG_REMOVE" );
            this.htmlReportMenuItem.Text = CultureResources.GetString( "LOG_HTML_REPORT" );
            this.csvReportMenuItem.Text = CultureResources.GetString( "LOG_CSV_REPORT" );
            this.copyToClipboardMenuItem.Text = CultureResources.GetString( "LOG_COPY_TO_CLIPBOARD" );
        }

        /// <summary>
        /// Fills the combo only when a typeMaker exists. Selecting index 0 leaves that filter
        /// inactive.
        /// </summary>
        private void FillCombo(ToolStripComboBox toolStripComboBox, Type type)
        {
            if ( typeMaker != null )
            {
                string[] types = Enum.GetNames( type );
                    toolStripComboBox.Items.Clear();
                toolStripComboBox.Items.AddRange(types);
                toolStripComboBox.SelectedIndex = 0;
            }
        }

        private void LoadEventTypes()
        {
            eventTypeEnum = typeMaker.GetDefType(DEF.EvType);
            bufferEventTypeEnum = typeMaker.GetDefType(DEF.EvbEvType);
            eventEnum = typeMaker.GetDefType(DEF.EvtEvent);
            controlEventTypeEnum = typeMaker.GetDefType(DEF.EventTypeControl);
        }

        private void FillFilterCombos()
        {
            FillCombo( eventTypeCombo, eventTypeEnum );
            FillCombo( bufferTypeCombo, bufferEventTypeEnum );
            FillCombo( eventSourceCombo, eventEnum );
            FillEventTimes( );
        }

        /// <summary>
        /// Lists every entry time for the panel, newest first, after an "All" item at index 0.
        /// Index 0 therefore disables the exact-time filter.
        /// </summary>
        private void FillEventTimes()
        {
            using (IDbConnection connection = connectionFactory.CreateConnection())
            {
                using (IDbCommand command = connection.CreateCommand())
                {
                    DataTable table = new DataTable();
                    command.CommandText = "SELECT EVT_TIME from PANELEVENTS where PANID=@PANID ORDER BY EVT_TIME DESC";
                    command.AddParameter( "@PANID", DbType.Int32 ).Value = currentPanelId;
                    IDataReader dataReader = command.ExecuteReader( );
                    table.Load(dataReader );
                    eventTimeCombo.Items.Clear();
                    eventTimeCombo.Items.Add(CultureResources.GetString("All"));
                    DateTimeFormatInfo format = CultureInfo.InvariantCulture.DateTimeFormat;
                foreach (DataRow row in table.Rows)
                {
                        // Times are converted with the invariant culture, so the result does not
                        // depend on the user's locale.
                        eventTimeCombo.Items.Add( Convert.ToDateTime( row[0], format ) );
                    }
                    eventTimeCombo.SelectedIndex = 0;
                }
            }
        }

        /// <summary>
        /// Entry point from the host. The panel ID has to be set before LoadPanel, because every
        /// query filters on it.
        /// </summary>
        public Control Show(int panelId, string dbContext)
        {
            currentPanelId = panelId;
            Dock = DockStyle.Fill;
            LoadPanel( );
            return this;
        }

        private void OnRefreshClick(object sender, EventArgs e)
        {
            filterByDate = true;
            RefreshLog( );
        }

        private void OnResetClick(object sender, EventArgs e)
        {
            filterByDate = false;
            bufferTypeCombo.SelectedIndex = 0;
            eventSourceCombo.SelectedIndex = 0;
            eventTypeCombo.SelectedIndex = 0;
            eventTimeCombo.SelectedIndex = 0;
            RefreshLog( );
        }

        /// <summary>
        /// Builds a path fragment that starts with a directory separator and has no zero padding.
        /// For example, title "Log" at 9 March 14:05 gives "\Log" followed by the year and
        /// ".3.9_14.5". A null ext leaves the extension off.
        /// </summary>
        public string BuildFileName(string title, DateTime dateTime, string ext)
        {
            StringBuilder fileName = new StringBuilder();

            fileName.Append( Path.DirectorySeparatorChar );
            fileName.Append( title );
            fileName.Append( dateTime.Year.ToString( ) );
            fileName.Append( '.' );
            fileName.Append( dateTime.Month.ToString( ) );
            fileName.Append( '.' );
            fileName.Append( dateTime.Day.ToString( ) );
            fileName.Append( '_' );
            fileName.Append( dateTime.Hour.ToString( ) );
            fileName.Append( '.' );
            fileName.Append( dateTime.Minute.ToString( ) );

            if ( ext != null )
            {
                fileName.Append( '.' );
                fileName.Append( ext );
            }

            return fileName.ToString( );
        }

        /// <summary>
        /// Returns null when the dialog is cancelled or anything throws. The caller then writes
        /// nothing.
        /// </summary>
        private LogReportData GetReportData(string ext, string filter)
        {
            LogReportData data = new LogReportData( );
            SaveFileDialog saveFileDialog = new SaveFileDialog( );
            try
            {
                // The proposed name is the user's Personal folder followed by the separator-led
                // name from BuildFileName.
                saveFileDialog.FileName = Environment.GetFolderPath( Environment.SpecialFolder.Personal );
                saveFileDialog.FileName += BuildFileName(CultureResources.GetString( "LOG_RPT_NAME" ),
                                                         DateTime.Now, null );
                saveFileDialog.AddExtension = true;
                saveFileDialog.DefaultExt = ext;
                saveFileDialog.Filter = filter;
                if ( saveFileDialog.ShowDialog( ) == DialogResult.OK )
                {
                    Application.DoEvents( );

                    data.FileName = saveFileDialog.FileName;
                    data.EventBufferType = bufferTypeCombo.Text;
                    data.EventSrc = eventSourceCombo.Text;
                    data.EventType = eventTypeCombo.Text;
                    // The filter labels and dates describe the current UI state, which may differ
                    // from the data that was last loaded.
                    data.PanelName = panelData.ToString( );
                    data.StartDate = fromDatePicker.Value.ToShortDateString( );
                    data.EndDate = toDatePicker.Value.ToShortDateString( );
                    return data;
                }
                return null;
            }
            catch ( Exception )
            {
                return null;
            }
        }

        /// <summary>
        /// The grid data is loaded before the save dialog is shown. Once generated, the file is
        /// opened with its associated application.
        /// </summary>
        private void GenerateReport(LogReport logReport)
        {
            try
            {
                if (logReport.LoadData( logGrid ))
                {
                    logReport.Data = GetReportData( logReport.DefaultExt, logReport.Filter );

                    if ( logReport.Data != null )
                    {
                        logReport.Generate( );
                        string fileName = logReport.Data.FileName;
                        if ( fileName != null )
                        {
                            System.Diagnostics.Process.Start( fileName );
                        }
                    }
                }
            }
            catch ( Exception exception )
            {
                if ( log.LogOn )
                {
                    log.Write( string.Format( "Unable to generate report: {0}", exception ) );
                }
                MessageBox.Show( exception.Message );
            }
        }

        /// <summary>
        /// Copies the hidden MISC_DATA value of each selected row, one per line, in SelectedRows
        /// order. Trailing newline characters are trimmed. The second argument keeps the data on
        /// the clipboard after the application exits.
        /// </summary>
        private void OnCopyToClipboardClick(object sender, EventArgs e)
        {
            string rows = string.Empty;
            foreach ( DataGridViewRow row in logGrid.SelectedRows )
            {
                rows = rows + Convert.ToString( row.Cells[miscDataColumnIndex].Value ) + Environment.NewLine;
            }
            rows = rows.TrimEnd( Environment.NewLine.ToCharArray( ) );
            Clipboard.SetDataObject( rows, true );
        }

        /// <summary>
        /// Deletes every entry of this panel up to and including the chosen date at midnight,
        /// because the time of day is dropped. A cancelled dialog deletes nothing.
        /// </summary>
        private void OnRemoveEntriesClick(object sender, EventArgs e)
        {
            DateTime currentTime;
            using (DateSelectDialog dialog = new DateSelectDialog(DateTime.Now))
            {
                if ( dialog.ShowDialog( ) != DialogResult.OK )
                {
                    return;
                }
                currentTime = dialog.GetSelectedDate( );
            }
            using (IDbConnection connection = connectionFactory.CreateConnection())
            {
                using (IDbCommand command = connection.CreateCommand())
                {
                    command.CommandText = "DELETE FROM PANELEVENTS WHERE EVT_TIME <= @CURRENT_TIME AND panid = @PANID";
                    command.AddParameter( "@CURRENT_TIME", DbType.Date ).Value =
                        new DateTime( currentTime.Year, currentTime.Month,
                                      currentTime.Day );
                    command.AddParameter( "@PANID", DbType.Int32 ).Value = currentPanelId;
                    command.ExecuteNonQuery( );
                    // The grid is reloaded and the time list refilled, so that neither still shows
                    // removed entries.
                    RefreshLog( );
                    FillEventTimes( );
                }
            }
        }

        private void OnHtmlReportClick(object sender, EventArgs e)
        {
            GenerateReport( new LogHtmlReport( ) );
        }

        private void OnCsvReportClick(object sender, EventArgs e)
        {
            GenerateReport( new LogCsvReport( ) );
        }

        /// <summary>
        /// Only components is disposed here. It holds the binding source and the context menu.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if ( disposing && components != null )
            {
                components.Dispose( );
            }
            base.Dispose( disposing );
        }

        #region Private Fields

        [SuppressMessage( "Microsoft.Design", "CA1051:DoNotDeclareVisibleInstanceFields" )]
        private readonly IUdFailureLog log;
        [SuppressMessage( "Microsoft.Design", "CA1051:DoNotDeclareVisibleInstanceFields" )]
        private readonly IUdDbConnectionFactory connectionFactory;
        private DeviceItemData panelData;
        private TypeMaker typeMaker;
        private XmlLocationParser locationParser;
        private int currentPanelId;
        /// <summary>
        /// This stays false until Refresh is clicked, so date filtering is opt-in.
        /// </summary>
        private bool filterByDate;
        private Type eventTypeEnum;
        private Type bufferEventTypeEnum;
        private Type eventEnum;
        private Type controlEventTypeEnum;

        private int infoColumnIndex;
        private int miscDataColumnIndex;

        #endregion

        #region Private Code

        [SuppressMessage( "Microsoft.Maintainability", "CA1502" )]
        [SuppressMessage( "Microsoft.Usage", "CA2214:DoNotCallOverridableMethodsInConstructors" )]
        [SuppressMessage( "Microsoft.Usage", "CA2208:InstantiateArgumentExceptionsCorrectly" )]
        [SuppressMessage( "Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling" )]
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container( );
            this.timeStrip = new System.Windows.Forms.ToolStrip( );
            this.timeFromLabel = new System.Windows.Forms.ToolStripLabel( );
            this.fromDatePicker = new System.Windows.Forms.ToolStripDateTimePicker( );
            this.toLabel = new System.Windows.Forms.ToolStripLabel( );
            this.toDatePicker = new System.Windows.Forms.ToolStripDateTimePicker( );
            this.separator5 = new System.Windows.Forms.ToolStripSeparator( );
            this.eventTypeCombo = new System.Windows.Forms.ToolStripComboBox( );
            this.eventSourceCombo = new System.Windows.Forms.ToolStripComboBox( );
            this.bufferTypeCombo = new System.Windows.Forms.ToolStripComboBox( );
            this.separator1 = new System.Windows.Forms.ToolStripSeparator( );
            this.eventTimeCombo = new System.Windows.Forms.ToolStripComboBox( );
            this.separator2 = new System.Windows.Forms.ToolStripSeparator( );
            this.refreshButton = new System.Windows.Forms.ToolStripButton( );
            this.resetButton = new System.Windows.Forms.ToolStripButton( );
            this.statusStrip = new System.Windows.Forms.StatusStrip( );
            this.logListView = new System.Windows.Forms.ListView( );
            this.helpProvider = new System.Windows.Forms.HelpProvider( );
            this.logBindingSource = new System.Windows.Forms.BindingSource( this.components );
            this.logGrid = new System.Windows.Forms.DataGridView( );
            this.logContextMenu = new System.Windows.Forms.ContextMenuStrip( this.components );
            this.removeEntriesMenuItem = new System.Windows.Forms.ToolStripMenuItem( );
            this.htmlReportMenuItem = new System.Windows.Forms.ToolStripMenuItem( );
            this.copyToClipboardMenuItem = new System.Windows.Forms.ToolStripMenuItem( );
            this.refreshMenuItem = new System.Windows.Forms.ToolStripMenuItem( );
            this.resetFiltersMenuItem = new System.Windows.Forms.ToolStripMenuItem( );
            this.csvReportMenuItem = new System.Windows.Forms.ToolStripMenuItem( );
            this.timeStrip.SuspendLayout( );
            ( (System.ComponentModel.ISupportInitialize)( this.logBindingSource ) ).BeginInit( );
            ( (System.ComponentModel.ISupportInitialize)( this.logGrid ) ).BeginInit( );
            this.logContextMenu.SuspendLayout( );
            this.SuspendLayout( );
            // 
            // timeStrip
            // 
            this.timeStrip.Font = new System.Drawing.Font( "Microsoft Sans Serif", 8F );
            this.timeStrip.Items.AddRange( new System.Windows.Forms.ToolStripItem[]
                {
                    this.timeFromLabel,
                    this.fromDatePicker,
                    this.toLabel,
                    this.toDatePicker,
                    this.separator5,
                    this.eventTypeCombo,
                    this.eventSourceCombo,
                    this.bufferTypeCombo,
                    this.separator1,
                    this.eventTimeCombo,
                    this.separator2,
                    this.refreshButton,
                    this.resetButton
                } );
            this.timeStrip.Location = new System.Drawing.Point( 0, 0 );
            this.timeStrip.Name = "DataCeneterLogTimeStrip";
            this.timeStrip.Padding = new System.Windows.Forms.Padding( 0 );
            this.timeStrip.Size = new System.Drawing.Size( 1036, 29 );
            this.timeStrip.TabIndex = 0;
            this.timeStrip.Text = "DataCeneterLogTimeStrip";
            // 
            // timeFromLabel
            // 
            this.timeFromLabel.Name = "timeFromLabel";
            this.timeFromLabel.Size = new System.Drawing.Size( 61, 26 );
            this.timeFromLabel.Text = "Time from:";
            // 
            // fromDatePicker
            // 
            this.fromDatePicker.AutoToolTip = true;
            this.fromDatePicker.BackColor = System.Drawing.Color.Transparent;
            this.fromDatePicker.Name = "LogFromTime";
            this.fromDatePicker.Size = new System.Drawing.Size( 92, 26 );
            this.fromDatePicker.ToolTipText = "From date";
            this.fromDatePicker.Value = new System.DateTime( 2000, 1, 1, 0, 0, 0, 0 );
            // 
            // toLabel
            // 
            this.toLabel.Name = "toLabel";
            this.toLabel.Size = new System.Drawing.Size( 11, 26 );
            this.toLabel.Text = "to:";
            // 
            // toDatePicker
            // 
            this.toDatePicker.AutoToolTip = true;
            this.toDatePicker.BackColor = System.Drawing.Color.Transparent;
            this.toDatePicker.Name = "LogToTime";
            this.toDatePicker.Size = new System.Drawing.Size( 92, 26 );
            this.toDatePicker.Text = "Start Stop End";
            this.toDatePicker.Value = new System.DateTime( 2000, 1, 1, 0, 0, 0, 0 );
            // 
            // separator5
            // 
            this.separator5.Name = "toolStripSeparator5";
            this.separator5.Size = new System.Drawing.Size( 6, 29 );
            // 
            // eventTypeCombo
            // 
            this.eventTypeCombo.BackColor = System.Drawing.SystemColors.Window;
            this.eventTypeCombo.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.eventTypeCombo.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.eventTypeCombo.Name = "LogEvTypeCombo";
            this.eventTypeCombo.Size = new System.Drawing.Size( 200, 29 );
            // 
            // eventSourceCombo
            // 
            this.eventSourceCombo.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.eventSourceCombo.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.eventSourceCombo.Name = "LogEventSrcCombo";
            this.eventSourceCombo.Size = new System.Drawing.Size( 121, 29 );
            // 
            // bufferTypeCombo
            // 
            this.bufferTypeCombo.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.bufferTypeCombo.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.bufferTypeCombo.Name = "LogEvPanelTypeCombo";
            this.bufferTypeCombo.Size = new System.Drawing.Size( 121, 29 );
            // 
            // separator1
            // 
            this.separator1.Name = "toolStripSeparator1";
            this.separator1.Size = new System.Drawing.Size( 6, 29 );
            // 
            // eventTimeCombo
            // 
            this.eventTimeCombo.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.eventTimeCombo.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.eventTimeCombo.Name = "LogEventTimeCombo";
            this.eventTimeCombo.Size = new System.Drawing.Size( 121, 29 );
            // 
            // separator2
            // 
            this.separator2.Name = "toolStripSeparator2";
            this.separator2.Size = new System.Drawing.Size( 6, 29 );
            // 
            // refreshButton
            // 
            this.refreshButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.refreshButton.Image = IconLibrary.LogRefresh( );
            this.refreshButton.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.refreshButton.Name = "LogRefreshButton";
            this.refreshButton.Size = new System.Drawing.Size( 23, 26 );
            this.refreshButton.Text = "Refresh";
            this.refreshButton.Click += new System.EventHandler( this.OnRefreshClick );
            // 
            // resetButton
            // 
            this.resetButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.resetButton.Image = IconLibrary.LogClear( );
            this.resetButton.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.resetButton.Name = "LogResetButton";
            this.resetButton.Size = new System.Drawing.Size( 23, 26 );
            this.resetButton.Text = "Reset";
            this.resetButton.Click += new System.EventHandler( this.OnResetClick );
            // 
            // statusStrip
            // 
            this.statusStrip.Location = new System.Drawing.Point( 0, 440 );
            this.statusStrip.Name = "statusStrip1";
            this.statusStrip.Padding = new System.Windows.Forms.Padding( 1, 0, 10, 0 );
            this.statusStrip.Size = new System.Drawing.Size( 1036, 22 );
            this.statusStrip.TabIndex = 1;
            this.statusStrip.Text = "statusStrip1";
            // 
            // logListView
            // 
            this.logListView.Dock = System.Windows.Forms.DockStyle.Fill;
            this.logListView.Location = new System.Drawing.Point( 0, 0 );
            this.logListView.Margin = new System.Windows.Forms.Padding( 2 );
            this.logListView.Name = "DataCenterLog";
            this.logListView.Size = new System.Drawing.Size( 1036, 462 );
            this.logListView.TabIndex = 2;
            this.logListView.UseCompatibleStateImageBehavior = false;
            this.logListView.View = System.Windows.Forms.View.Details;
            this.logListView.VirtualMode = true;
            // 
            // logGrid
            // 
            this.logGrid.AllowUserToAddRows = false;
            this.logGrid.AllowUserToDeleteRows = false;
            this.logGrid.AllowUserToResizeRows = false;
            this.logGrid.AutoGenerateColumns = false;
            this.logGrid.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.logGrid.ContextMenuStrip = this.logContextMenu;
            this.logGrid.DataSource = this.logBindingSource;
            this.logGrid.Dock = System.Windows.Forms.DockStyle.Fill;
            this.logGrid.Location = new System.Drawing.Point( 0, 29 );
            this.logGrid.Name = "LogDatagrid";
            this.logGrid.ReadOnly = true;
            this.logGrid.RowTemplate.Height = 20;
            this.logGrid.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            this.logGrid.Size = new System.Drawing.Size( 1036, 411 );
            this.logGrid.TabIndex = 0;
            // 
            // logContextMenu
            // 
            this.logContextMenu.Items.AddRange( new System.Windows.Forms.ToolStripItem[]
                {
                    this.removeEntriesMenuItem,
                    this.csvReportMenuItem,
                    this.htmlReportMenuItem,
                    this.copyToClipboardMenuItem,
                    this.refreshMenuItem,
                    this.resetFiltersMenuItem
                } );
            this.logContextMenu.Name = "LogContextMenu";
            this.logContextMenu.Size = new System.Drawing.Size( 214, 158 );
            // 
            // removeEntriesMenuItem
            // 
            this.removeEntriesMenuItem.Name = "RemoveLogEntriesContextMenu";
            this.removeEntriesMenuItem.ShortcutKeys = System.Windows.Forms.Keys.Delete;
            this.removeEntriesMenuItem.Size = new System.Drawing.Size( 213, 22 );
            this.removeEntriesMenuItem.Text = "Remove Log Entries";
            this.removeEntriesMenuItem.Click += new System.EventHandler( this.OnRemoveEntriesClick );
            // 
            // htmlReportMenuItem
            // 
            this.htmlReportMenuItem.Name = "HtmlReportContextMenu";
            this.htmlReportMenuItem.ShortcutKeys = System.Windows.Forms.Keys.H | System.Windows.Forms.Keys.Control;
            this.htmlReportMenuItem.Size = new System.Drawing.Size( 213, 22 );
            this.htmlReportMenuItem.Text = "Html Report";
            this.htmlReportMenuItem.Click += new System.EventHandler( this.OnHtmlReportClick );
            // 
            // copyToClipboardMenuItem
            // 
            this.copyToClipboardMenuItem.Name = "CopyToClipboardContextMenu";
            this.copyToClipboardMenuItem.ShortcutKeys = System.Windows.Forms.Keys.C | System.Windows.Forms.Keys.Control;
            this.copyToClipboardMenuItem.Size = new System.Drawing.Size( 213, 22 );
            this.copyToClipboardMenuItem.Text = "Copy to clipboard";
            this.copyToClipboardMenuItem.Click += new System.EventHandler( this.OnCopyToClipboardClick );
            // 
            // refreshMenuItem
            // 
            this.refreshMenuItem.Name = "RefreshContextMenu";
            this.refreshMenuItem.ShortcutKeys = System.Windows.Forms.Keys.F | System.Windows.Forms.Keys.Control;
            this.refreshMenuItem.Size = new System.Drawing.Size( 213, 22 );
            this.refreshMenuItem.Text = "Refresh";
            this.refreshMenuItem.Visible = false;
            this.refreshMenuItem.Click += new System.EventHandler( this.OnRefreshClick );
            // 
            // resetFiltersMenuItem
            // 
            this.resetFiltersMenuItem.Name = "ResetFiltersContextMenu";
            this.resetFiltersMenuItem.ShortcutKeys = System.Windows.Forms.Keys.L | System.Windows.Forms.Keys.Control;
            this.resetFiltersMenuItem.Size = new System.Drawing.Size( 213, 22 );
            this.resetFiltersMenuItem.Text = "Reset Filters";
            this.resetFiltersMenuItem.Visible = false;
            this.resetFiltersMenuItem.Click += new System.EventHandler( this.OnResetClick );
            // 
            // csvReportMenuItem
            // 
            this.csvReportMenuItem.Name = "CsvReportContextMenu";
            this.csvReportMenuItem.ShortcutKeys = System.Windows.Forms.Keys.R | System.Windows.Forms.Keys.Control;
            this.csvReportMenuItem.Size = new System.Drawing.Size( 213, 22 );
            this.csvReportMenuItem.Text = "Csv Report";
            this.csvReportMenuItem.Click += new System.EventHandler( this.OnCsvReportClick );
            // 
            // LogControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF( 6F, 13F );
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ContextMenuStrip = this.logContextMenu;
            this.Controls.Add( this.logGrid );
            this.Controls.Add( this.statusStrip );
            this.Controls.Add( this.timeStrip );
            this.Controls.Add( this.logListView );
            this.helpProvider.SetHelpKeyword( this, "DataCenterTroubleshooting.htm#_Toc231954566" );
            this.helpProvider.SetHelpNavigator( this, System.Windows.Forms.HelpNavigator.Topic );
            this.Margin = new System.Windows.Forms.Padding( 2 );
            this.Name = "Classic.Log.LogControl";
            this.helpProvider.SetShowHelp( this, true );
            this.Size = new System.Drawing.Size( 1036, 462 );
            this.timeStrip.ResumeLayout( false );
            this.timeStrip.PerformLayout( );
            ( (System.ComponentModel.ISupportInitialize)( this.logBindingSource ) ).EndInit( );
            ( (System.ComponentModel.ISupportInitialize)( this.logGrid ) ).EndInit( );
            this.logContextMenu.ResumeLayout( false );
            this.ResumeLayout( false );
            this.PerformLayout( );
        }
        #endregion

        #region Controls

        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.ToolStrip timeStrip;
        private System.Windows.Forms.StatusStrip statusStrip;
        private System.Windows.Forms.ListView logListView;
        private System.Windows.Forms.HelpProvider helpProvider;
        private System.Windows.Forms.BindingSource logBindingSource;
        private System.Windows.Forms.DataGridView logGrid;
        private System.Windows.Forms.ToolStripDateTimePicker fromDatePicker;
        private System.Windows.Forms.ToolStripDateTimePicker toDatePicker;
        private System.Windows.Forms.ToolStripSeparator separator5;
        private System.Windows.Forms.ToolStripComboBox eventTypeCombo;
        private System.Windows.Forms.ToolStripComboBox bufferTypeCombo;
        private System.Windows.Forms.ToolStripSeparator separator1;
        private System.Windows.Forms.ToolStripButton refreshButton;
        private System.Windows.Forms.ToolStripButton resetButton;
        private System.Windows.Forms.ToolStripComboBox eventSourceCombo;
        private System.Windows.Forms.ToolStripComboBox eventTimeCombo;
        private System.Windows.Forms.ToolStripSeparator separator2;
        private System.Windows.Forms.ContextMenuStrip logContextMenu;
        private System.Windows.Forms.ToolStripMenuItem htmlReportMenuItem;
        private System.Windows.Forms.ToolStripMenuItem removeEntriesMenuItem;
        private System.Windows.Forms.ToolStripMenuItem copyToClipboardMenuItem;
        private System.Windows.Forms.ToolStripMenuItem refreshMenuItem;
        private System.Windows.Forms.ToolStripMenuItem resetFiltersMenuItem;
        private System.Windows.Forms.ToolStripLabel toLabel;
        private System.Windows.Forms.ToolStripLabel timeFromLabel;
        private System.Windows.Forms.ToolStripMenuItem csvReportMenuItem;

        #endregion

    }
}
