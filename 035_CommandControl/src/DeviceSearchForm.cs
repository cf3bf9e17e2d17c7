/*
 * Lets the user search the SYSDOCS table for rows of one logical device and pick one, and
 * GetSelectedId returns that row's ID. Editing the key text or the column checks only restarts a
 * countdown. A timer tick launches a query on the thread pool once 800 ms pass with no edit and no
 * other query running. Results are shown only if no edit happened meanwhile, and each row is
 * turned into column strings by reflection over ResultRow. OK is enabled only while a row ID above
 * zero is chosen.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using ZENBEZA.Config;
using UdPluginApi.Framework;
using UdPluginApi.Utilities;
using ZalvaRel.Configuration;
using ZalvaRel.Extensions;

internal sealed partial class DeviceSearchForm : Form
{
    private readonly IUdFailureLog fLog;
    /// <summary>
    /// Maps a database column name to the ResultRow property that holds it; GetValues reads it.
    /// </summary>
    private readonly IDictionary<string, PropertyInfo> dbColumns;
    private readonly IUdDbConnectionFactory dbc;
    private readonly int deviceId;
    private bool enableSearch;
    /// <summary>
    /// False while a query runs on the thread pool, so only one runs at a time; the worker's
    /// finally block sets it back to true.
    /// </summary>
    private bool canFinishTimer;
    /// <summary>
    /// TickCount at the latest edit; it times the quiet period and tags each query so that stale
    /// results are dropped.
    /// </summary>
    private int lastTick;
    /// <summary>
    /// ID of the chosen row, or 0 when none is chosen.
    /// </summary>
    private int selectedLogicalDevice;
    private IContainer components;
    private Label resultsLabel;
    private ListView resultsList;
    private ColumnHeader ldCol;
    private Label keyInLabel;
    private TextBox keyInText;
    private Label columnsLabel;
    private CheckedListBox selectedColumns;
    private Button okButton;
    private System.Windows.Forms.Timer searchTimer;

    /// <summary>
    /// The map is built first, and the controls must exist before each ColumnDefinition gets a list
    /// column and a checkbox item, ticked by its default.
    /// </summary>
    internal DeviceSearchForm(IUdFailureLog fLog, IUdDbConnectionFactory dbc, int deviceId)
    {
        this.fLog = fLog;
        this.dbc = dbc;
        this.deviceId = deviceId;
        dbColumns = GetSysdocsProperties();
        InitializeComponent();
        foreach (ColumnDefinition columnData in ColumnDefinition.Enumerate())
        {
            resultsList.Columns.Add(columnData.ToString(), 120).Tag = columnData;
            int i = selectedColumns.Items.Add(columnData);
            selectedColumns.SetItemChecked(i, columnData.Checked);
        }
        VerifyButtonsEnabled();
        StartTimer();
        // Set after StartTimer so that the first tick at least 800 ms later launches the initial
        // search.
        canFinishTimer = true;
    }

    internal int GetSelectedId()
    {
        return selectedLogicalDevice;
    }

    /// <summary>
    /// Keys each public ResultRow property by the Name of its DbColumn attribute, or by the
    /// property name when it has none. Only the exact DbColumn type counts, and Dictionary.Add
    /// throws if two keys collide.
    /// </summary>
    private static IDictionary<string, PropertyInfo> GetSysdocsProperties()
    {
        Dictionary<string, PropertyInfo> done = new Dictionary<string, PropertyInfo>();
        foreach (PropertyInfo pi in typeof(ResultRow).GetProperties())
        {
            string id = pi.Name;
            object[] attrs = pi.GetCustomAttributes(false);
            if (attrs.Length > 0)
            {
                for (int i = 0; i < attrs.Length; i++)
                {
                    if (attrs[i].GetType() == typeof(DbColumn))
                    {
                        id = ((DbColumn)attrs[i]).Name;
                    }
                }
            }
            done.Add(id, pi);
        }
        return done;
    }

    /// <summary>
    /// Builds one string per resultsList.Columns entry in collection order, which subitems follow
    /// even after the user reorders columns. ldCol takes ID, other columns look up their DbName,
    /// and a missing property or a null value gives an empty string.
    /// </summary>
    private string[] GetValues(ResultRow instance)
    {
        int max = resultsList.Columns.Count;
        string[] done = new string[max];
        for (int i = 0; i < max; i++)
        {
            ColumnHeader column = resultsList.Columns[i];
            done[i] = string.Empty;
            if (column == ldCol)
            {
                done[i] = instance.ID.ToString();
                continue;
            }
            PropertyInfo pi;
            var tag = column.Tag as ColumnDefinition;
            if ((tag != null) && dbColumns.TryGetValue(tag.DbName, out pi))
            {
                object seg = pi.GetValue(instance, null);
                done[i] = (seg != null) ? seg.ToString() : string.Empty;
            }
        }
        return done;
    }

    private void StartTimer()
    {
        // The unchecked subtraction in CheckEnableSearch still gives the right elapsed time when
        // TickCount wraps.
        lastTick = System.Environment.TickCount;
        enableSearch = true;
    }

    private string GetSelector()
    {
        StringBuilder seg = new StringBuilder("SELECT [ID]");
        foreach (ColumnDefinition item in ColumnDefinition.Enumerate())
        {
            seg.Append(", [").Append(item.DbName).Append(']');
        }
        seg.Append(" FROM [SYSDOCS]");
        bool start = false;
        for (int i = 0; i < selectedColumns.Items.Count; i++)
        {
            if (selectedColumns.GetItemChecked(i))
            {
                var item = selectedColumns.Items[i] as ColumnDefinition;
                seg.Append(start ? " OR " : " WHERE [LOGICALDEVICEID] = @LOGICALDEVICEID AND (");
                seg.Append('[').Append(item.DbName).Append("] LIKE @KEYIN");
                start = true;
            }
        }
        if (start)
        {
            seg.Append(')');
        }
        return seg.ToString();
    }

    /// <summary>
    /// Runs on a thread-pool thread, and tick is lastTick at launch. Any later edit changes
    /// lastTick, so these rows are dropped in favour of the newer pending search.
    /// </summary>
    private void GetResults(string query, int tick, string pattern)
    {
        ResultRow[] data;
        using (IDbConnection connection = dbc.CreateConnection())
        using (IDbCommand command = connection.CreateCommand())
        {
            command.CommandText = query;
            command.AddParameter("@LOGICALDEVICEID", DbType.Int32).Value = this.deviceId;
            command.AddParameter("@KEYIN", DbType.String, pattern.Length).Value = pattern;
            data = DBMgr.GetList<ResultRow>(fLog, command).ToArray();
        }
        if (lastTick == tick)
        {
            // Routed through InvokeIfRequired because the ListView belongs to the form's thread.
            this.InvokeIfRequired(() => ShowResults(data));
        }
    }

    /// <summary>
    /// Rebuilds the list and reselects the row that matches selectedLogicalDevice; if that row is
    /// gone, the choice is cleared and OK is disabled.
    /// </summary>
    private void ShowResults(ResultRow[] data)
    {
        bool selected = false;
        resultsList.BeginUpdate();
        try
        {
            resultsList.Items.Clear();
            foreach (ResultRow instance in data)
            {
                var item = new ListViewItem(GetValues(instance));
                item.Tag = instance;
                if (instance.ID == selectedLogicalDevice)
                {
                    selected = true;
                    item.Selected = true;
                }
                resultsList.Items.Add(item);
            }
        }
        finally
        {
            resultsList.EndUpdate();
            resultsList.AutoResizeColumns(ColumnHeaderAutoResizeStyle.ColumnContent);
            resultsList.AutoResizeColumns(ColumnHeaderAutoResizeStyle.HeaderSize);
        }
        if (!selected)
        {
            selectedLogicalDevice = 0;
            VerifyButtonsEnabled();
        }
    }

    /// <summary>
    /// An edit at tick 10000 and a timer tick at 10900 give an elapsed time of 900, so the search
    /// starts; a tick at 10500 waits.
    /// </summary>
    private void CheckEnableSearch()
    {
        int elapsed = System.Environment.TickCount - lastTick;
        if (enableSearch && canFinishTimer && (elapsed >= 800))
        {
            canFinishTimer = false;
            enableSearch = false;
            // Query, tick and pattern are read here on the form's thread; a key text of "ab"
            // becomes "%ab%", which matches anywhere in a column.
            var query = GetSelector();
            var tick = lastTick;
            var pattern = string.Format("%{0}%", keyInText.Text);
            // The finally block re-arms canFinishTimer even if the query throws.
            ThreadPool.QueueUserWorkItem(x => { try { GetResults(query, tick, pattern); } finally { canFinishTimer = true; } });
        }
    }

    /// <summary>
    /// With nothing selected the previous ID is kept; only ShowResults clears it.
    /// </summary>
    private void VerifyButtonsEnabled()
    {
        if (resultsList.SelectedItems.Count > 0)
        {
            if (resultsList.SelectedItems[0].Tag is ResultRow instance)
            {
                selectedLogicalDevice = instance.ID;
            }
        }
        okButton.Enabled = selectedLogicalDevice > 0;
    }

    private void OnSearchTimerTick(object sender, EventArgs e)
    {
        CheckEnableSearch();
    }

    private void OnKeyInTextChanged(object sender, EventArgs e)
    {
        StartTimer();
    }

    private void OnSelectedColumnsItemCheck(object sender, ItemCheckEventArgs e)
    {
        StartTimer();
    }

    private void OnResultsSelectedIndexChanged(object sender, EventArgs e)
    {
        VerifyButtonsEnabled();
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
    /// searchTimer starts enabled and is owned by components, which Dispose frees; the OK button
    /// returns DialogResult.OK.
    /// </summary>
    private void InitializeComponent()
    {
        components = new Container();
        ComponentResourceManager resources = new ComponentResourceManager(typeof(DeviceSearchForm));
        resultsLabel = new Label();
        resultsList = new ListView();
        ldCol = new ColumnHeader();
        keyInLabel = new Label();
        keyInText = new TextBox();
        columnsLabel = new Label();
        selectedColumns = new CheckedListBox();
        okButton = new Button();
        searchTimer = new System.Windows.Forms.Timer(components);
        SuspendLayout();
        resources.ApplyResources(resultsLabel, ResourceDecoder.GetString(1698615948));
        resultsLabel.Name = ResourceDecoder.GetString(1698615948);
        resultsList.AllowColumnReorder = true;
        resources.ApplyResources(resultsList, ResourceDecoder.GetString(1698615967));
        resultsList.Columns.AddRange(new ColumnHeader[] { ldCol });
        resultsList.FullRowSelect = true;
        resultsList.MultiSelect = false;
        resultsList.Name = ResourceDecoder.GetString(1698615967);
        resultsList.UseCompatibleStateImageBehavior = false;
        resultsList.View = View.Details;
        resultsList.SelectedIndexChanged += OnResultsSelectedIndexChanged;
        resources.ApplyResources(ldCol, ResourceDecoder.GetString(1698616043));
        resources.ApplyResources(keyInLabel, ResourceDecoder.GetString(1698616015));
        keyInLabel.Name = ResourceDecoder.GetString(1698616015);
        resources.ApplyResources(keyInText, ResourceDecoder.GetString(1698616025));
        keyInText.Name = ResourceDecoder.GetString(1698616025);
        keyInText.TextChanged += OnKeyInTextChanged;
        resources.ApplyResources(columnsLabel, ResourceDecoder.GetString(1698614581));
        columnsLabel.Name = ResourceDecoder.GetString(1698614581);
        resources.ApplyResources(selectedColumns, ResourceDecoder.GetString(1698614529));
        selectedColumns.FormattingEnabled = true;
        selectedColumns.Name = ResourceDecoder.GetString(1698614529);
        selectedColumns.ItemCheck += OnSelectedColumnsItemCheck;
        resources.ApplyResources(okButton, ResourceDecoder.GetString(1698614628));
        okButton.DialogResult = DialogResult.OK;
        okButton.Name = ResourceDecoder.GetString(1698614628);
        okButton.UseVisualStyleBackColor = true;
        searchTimer.Enabled = true;
        searchTimer.Tick += OnSearchTimerTick;
        resources.ApplyResources(this, ResourceDecoder.GetString(1698622480));
        AutoScaleMode = AutoScaleMode.Font;
        Controls.Add(okButton);
        Controls.Add(selectedColumns);
        Controls.Add(columnsLabel);
        Controls.Add(keyInText);
        Controls.Add(keyInLabel);
        Controls.Add(resultsList);
        Controls.Add(resultsLabel);
        MinimizeBox = false;
        Name = ResourceDecoder.GetString(1698614645);
        ShowIcon = false;
        ShowInTaskbar = false;
        ResumeLayout(false);
        PerformLayout();
    }

    private sealed partial class ColumnDefinition
    {
        /// <summary>
        /// Column name used in the SQL and in the dbColumns lookup.
        /// </summary>
        private string dbName;
        private string text;
        private bool isChecked;

        private ColumnDefinition(string dbName, string text, bool isChecked)
        {
            this.dbName = dbName;
            this.text = text;
            this.isChecked = isChecked;
        }

        /// <summary>
        /// Thirteen definitions, the first two ticked by default; this order sets the order of the
        /// list columns, the checkbox items and the SQL columns.
        /// </summary>
        private static ColumnDefinition[] all = new ColumnDefinition[]
        {
            new ColumnDefinition(ResourceDecoder.GetString(1698615807), CultureResources.GetString(ResourceDecoder.GetString(1698615759)), true),
            new ColumnDefinition(ResourceDecoder.GetString(1698615333), CultureResources.GetString(ResourceDecoder.GetString(1698615345)), true),
            new ColumnDefinition(ResourceDecoder.GetString(1698615308), CultureResources.GetString(ResourceDecoder.GetString(1698615327)), false),
            new ColumnDefinition(ResourceDecoder.GetString(1698615413), CultureResources.GetString(ResourceDecoder.GetString(1698615364)), false),
            new ColumnDefinition(ResourceDecoder.GetString(1698615378), CultureResources.GetString(ResourceDecoder.GetString(1698615468)), false),
            new ColumnDefinition(ResourceDecoder.GetString(1698615429), CultureResources.GetString(ResourceDecoder.GetString(1698615444)), false),
            new ColumnDefinition(ResourceDecoder.GetString(1698615531), CultureResources.GetString(ResourceDecoder.GetString(1698615544)), false),
            new ColumnDefinition(ResourceDecoder.GetString(1698615508), CultureResources.GetString(ResourceDecoder.GetString(1698616097)), false),
            new ColumnDefinition(ResourceDecoder.GetString(1698616121), CultureResources.GetString(ResourceDecoder.GetString(1698616087)), false),
            new ColumnDefinition(ResourceDecoder.GetString(1698616168), CultureResources.GetString(ResourceDecoder.GetString(1698616186)), false),
            new ColumnDefinition(ResourceDecoder.GetString(1698616147), CultureResources.GetString(ResourceDecoder.GetString(1698616227)), false),
            new ColumnDefinition(ResourceDecoder.GetString(1698616254), CultureResources.GetString(ResourceDecoder.GetString(1698616203)), false),
            new ColumnDefinition(ResourceDecoder.GetString(1698616291), CultureResources.GetString(ResourceDecoder.GetString(1698616318)), false)
        };

        /// <summary>
        /// Supplies the text of the list header and of the checkbox item.
        /// </summary>
        public override string ToString()
        {
            return Text;
        }
    }

    private sealed partial class ResultRow
    {
        /// <summary>
        /// One row of the query result, filled by DBMgr.GetList and shown through GetValues.
        /// </summary>
        private int id;
        private int number;
        private string text1;
        private string text2;
        private string text3;
        private string text4;
        private string text5;
        private string text6;
        private string text7;
        private string text8;
        private string text9;
        private string text10;
        private string text11;
        private string text12;
    }
}
