/*
 * Shows a Windows Forms dialog that lists commands from the Acc_Comando table for one protocol ID,
 * lets the user filter them by text and pick extra columns, and exposes the chosen command through
 * SelectedId. Filter and column changes only stamp a tick count through RunDelayedQuery. The
 * _queryRunner timer calls RunQuery, which waits at least 800 ms after the last stamp, builds the
 * SQL and queues a RefreshRequest on the thread pool. ExecuteQuery discards its rows if a newer
 * stamp has been set meanwhile, UpdateQueryResults rebuilds the list view, and SetSelectionState
 * ties the OK button to the selected ID.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Windows.Forms;

using BraleNix.Config;

using UdPluginApi;
using UdPluginApi.Framework;
using UdPluginApi.Utilities;

using ZalvaRel.Configuration;
using ZalvaRel.Extensions;



sealed partial class ResetCodeDialog : Form
{
    #region fields...

    /// <summary> Translation from column names to PropertyInfos... </summary>
    private readonly IDictionary<string, PropertyInfo> _itemMap;

    /// <summary> Database access... </summary>
    private readonly IUdDbConnectionFactory _dbConnectionFactory;

    /// <summary> Protocol ID scope... </summary>
    private readonly int _protocolId;

    /// <summary>
    ///   Indicates if the query should be executed immediately
    ///   (e.g. because the user has just changed the options)...
    /// </summary>
    private bool _executeQueryImmediately;

    /// <summary> Indicates if the dialog has been loaded... </summary>
    private bool _isDialogLoaded;

    /// <summary> Time of the previous query execution start... </summary>
    private int _previousRunQueryTickCount;

    /// <summary> The selected command ID... </summary>
    private int _selectedCommandId;

    /// <summary> Log to file for failures... </summary>
    private readonly IUdFailureLog _failureLog;

    #endregion

    // -----------------------------------------------------------------------------------------------------------------

    internal ResetCodeDialog(IUdFailureLog failureLog, IUdDbConnectionFactory dbConnectionFactory,
                               int protocolId)
    {
      // The item map is built before InitializeComponent so that it is ready before any control
      // event can lead to GetEntries.
      _failureLog = failureLog;
      _itemMap = CreateItemMap();
      _dbConnectionFactory = dbConnectionFactory;
      _protocolId = protocolId;

      InitializeComponent();

      // Each column definition becomes a 120-pixel list view column, with the definition in Tag
      // for GetEntries, and also an entry in the checklist, checked when IsDefault is set; the
      // order of ColumnDefinition.Columns fixes both orders.
      foreach (var enhancedColumn in ColumnDefinition.Columns)
      {
        _resultsView.Columns.Add(enhancedColumn.Caption, 120).Tag = enhancedColumn;
        var i = _availableColumnsList.Items.Add(enhancedColumn);
        _availableColumnsList.SetItemChecked(i, enhancedColumn.IsDefault);
      }

      SetSelectionState();

      // The first query only runs on a timer tick at least 800 ms after this stamp, and only once
      // _isDialogLoaded is true on the next line.
      RunDelayedQuery();
      _isDialogLoaded = true;
    }

    /// <summary> Log to file... </summary>
    private IUdFailureLog FailureLog => _failureLog;

    /// <summary> Get the selected command ID... </summary>
    internal int SelectedId => _selectedCommandId;

    /// <summary>
    /// Maps each QueryRow property under its DbColumn name, or under its own name when it has none;
    /// for example CommandName is stored as "Acc_Comando.Nome_MSG". The attribute type must match
    /// exactly, a later DbColumn overrides an earlier one, and Add throws if two properties share a
    /// key.
    /// </summary>
    private static IDictionary<string, PropertyInfo> CreateItemMap()
    {
      var result = new Dictionary<string, PropertyInfo>();

      foreach (var info in typeof(QueryRow).GetProperties())
      {
        var name = info.Name;
        var attributes = info.GetCustomAttributes(false);
        if (attributes.Length != 0)
          for (var j = 0; j < attributes.Length; j++)
            if (attributes[j].GetType() == typeof(DbColumn))
              name = ((DbColumn)attributes[j]).Name;
        result.Add(name, info);
      }

      return result;
    }

    /// <summary> Convert the selected row from a <see cref="QueryRow"/>
    ///   to an array of strings to be displayed...  </summary>
    private string[] GetEntries(QueryRow row)
    {
      var columns = _resultsView.Columns.Count;
      var result = new string[columns];
      for (var i = 0; i < columns; i++)
      {
        var colHdr = _resultsView.Columns[i];
        result[i] = string.Empty;

        // The ID column header carries no ColumnDefinition tag, so its cell is filled straight
        // from CommandId.
        if (colHdr == _idColHdr)
        {
          result[i] = row.CommandId.ToString();
          continue;
        }

        var displayCol = colHdr.Tag as ColumnDefinition;
        if (displayCol == null)
          continue;

        // Tries the bare name first, then the table-prefixed one: "TPC_Name" matches TacIndex
        // directly, while "Nome_MSG" only matches as "Acc_Comando.Nome_MSG". A column with no
        // match keeps the empty string.
        if (!_itemMap.TryGetValue(displayCol.Name, out var rowColInfo)
            && !_itemMap.TryGetValue("Acc_Comando." + displayCol.Name, out rowColInfo))
          continue;

        var value = rowColInfo.GetValue(row, null);
        result[i] = value == null ? string.Empty : value.ToString();
      }

      return result;
    }

    /// <summary> Schedule a refresh of the query results... </summary>
    private void RunDelayedQuery()
    {
      // Only records when the change happened and sets the flag; RunQuery measures its 800 ms
      // delay from this tick, so each new keystroke or checkbox change pushes the query back.
      _previousRunQueryTickCount = Environment.TickCount;
      _executeQueryImmediately = true;
    }

    /// <summary> Construct the command text for the required columns... </summary>
    private string BuildSqlColumns()
    {
      var sqlColumns = new System.Text.StringBuilder("Select ");

      // Every defined column is selected whatever its check state, followed by the ID column; the
      // checked items only shape the clause that follows.
      foreach (var enhancedColumn in ColumnDefinition.Columns)
        sqlColumns.Append("[Acc_Comando].[").Append(enhancedColumn.Name).Append("], ");

      sqlColumns.Append("[Acc_Comando.Id_Comando] ");

      {
        var firstColumn = false;

        for (var i = 0; i < _availableColumnsList.Items.Count; i++)
          if (_availableColumnsList.GetItemChecked(i))
          {
            var enhancedColumn =
              _availableColumnsList.Items[i] as ColumnDefinition;
            // The first checked item brings the from and join text, and each later one is joined
            // with "or "; firstColumn turns true after the first item has been appended.
            sqlColumns.Append(!firstColumn
              ? "from [Acc_Comando] inner join `Acc_CmdTranslation` on [Acc_Comando].[IdComando] = "
              : "or ");
            sqlColumns.Append('[').Append(enhancedColumn.Name).Append(" = ?");
            firstColumn = true;
          }

        // With nothing checked no clause is appended, so the text ends after the ID column.
        if (firstColumn)
          sqlColumns.Append(')');

        return sqlColumns.ToString();
      }
    }

    /// <summary> Run a select query and update the list view... </summary>
    private void ExecuteQuery(string sqlColumns, int refreshTicks, string like)
    {
      var context = new LoadContext
      {
        owner = this, requestTick = refreshTicks
      };


      using (var conn = _dbConnectionFactory.CreateConnection())

      using (var cmd = conn.CreateCommand())
      {
        cmd.CommandText = sqlColumns;
        // @tac carries the protocol scope, and @LIKE carries the filter pattern, sized to its
        // length.
        cmd.AddParameter("@tac", System.Data.DbType.Int32).Value = _protocolId;
        cmd.AddParameter("@LIKE", System.Data.DbType.String, like.Length).Value = like;
        context.rows = DBMgr.GetList<QueryRow>(FailureLog, cmd).ToArray();
      }

      // A result is applied only if no change has happened since the request was made. Example: a
      // request stamped 10000 finishes after the user types again at 10700, so 10700 != 10000 and
      // the rows are dropped.
      if (_previousRunQueryTickCount == context.requestTick)
        ControlExtensions2.InvokeSafely(this, new Action(context.ApplyResults));
    }

    /// <summary> Update the query results display from the specified results... </summary>
    private void UpdateQueryResults(QueryRow[] results)
    {
      var found = false; /* assume not found */
      // BeginUpdate and EndUpdate suppress redrawing while the list is rebuilt; the finally block
      // ends the update and resizes the columns even if building a row throws.
      _resultsView.BeginUpdate();

      try
      {
        _resultsView.Items.Clear();
        foreach (var row in results)
        {
          var item = new ListViewItem(GetEntries(row));
          item.Tag = row;
          // The row of the current selection is selected again, so a refresh keeps the user's
          // choice when that command is still in the results.
          if (row.CommandId == _selectedCommandId)
          {
            found = true;
            item.Selected = true;
          }

          _resultsView.Items.Add(item);
        }
      }
      finally
      {
        _resultsView.EndUpdate();
        _resultsView.AutoResizeColumns(ColumnHeaderAutoResizeStyle.ColumnContent);
        _resultsView.AutoResizeColumns(ColumnHeaderAutoResizeStyle.HeaderSize);
      }

      // When the selected command no longer appears, the ID goes back to 0, and SetSelectionState
      // then disables OK unless the view still has a selected row.
      if (!found)
      {
        _selectedCommandId = 0;
        SetSelectionState();
      }
    }

    /// <summary> Run query if we determine that we should... </summary>
    private void RunQuery()
    {
      // In the default unchecked context the subtraction wraps, so the delay stays correct when
      // TickCount rolls over. Example: a stamp at 10000 with a tick at 10500 gives 500 and
      // returns; a tick at 10900 gives 900 and goes on.
      var delay = Environment.TickCount - _previousRunQueryTickCount;
      if (!_isDialogLoaded || !_executeQueryImmediately || delay < 800)
        return;

      // Both flags are cleared before queuing, so later timer ticks return early until something
      // sets them again.
      _executeQueryImmediately = false;
      _isDialogLoaded = false;

      var request = new RefreshRequest();
      request.owner = this;
      request.filterClause = BuildSqlColumns();
      request.requestTick =  _previousRunQueryTickCount;
      // Wraps the filter text for a LIKE match anywhere in the value: "abc" becomes "%abc%", and
      // an empty filter gives "%%".
      request.message  = string.Format("%{0}%", _filterText.Text);

      System.Threading.ThreadPool.QueueUserWorkItem(request.Execute);
    }

    /// <summary>
    /// Only a selected row updates the ID; clearing the selection keeps the previous ID. OK is
    /// enabled only for an ID above 0, so 0 means "none chosen".
    /// </summary>
    private void SetSelectionState()
    {
      if (_resultsView.SelectedItems.Count > 0)
        if (_resultsView.SelectedItems[0].Tag is QueryRow queryRow)
          _selectedCommandId = queryRow.CommandId;
      _okButton.Enabled = _selectedCommandId > 0;
    }

    /// <summary> Events... </summary>
    private void RunQuery_Time(object sender, EventArgs e) { RunQuery(); }

    private void OnFilterTextChanged(object sender, EventArgs e) { RunDelayedQuery(); }

    /// <summary> Restart delayed query processing... </summary>
    private void OnAvailableColumnsList_ItemChecked(object sender, ItemCheckEventArgs e)
    {
        RunDelayedQuery();
    }

    private void OnResultsView_SelectedIndexChanged(object sender, EventArgs e) { SetSelectionState(); }

    /// <summary>
    /// Disposing the designer container also disposes the timer that was created in it.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
      if (disposing && components != null)
        components.Dispose();

      base.Dispose(disposing);
    }


    #region Windows Form Designer generated code

    /// <summary> Required designer variable. </summary>
    private System.ComponentModel.IContainer components;

    private Label _availableColumnsLabel;
    private ListView _resultsView;
    /// <summary>
    /// The ID column is the only column added by the designer, so it comes before the columns added
    /// in the constructor.
    /// </summary>
    private ColumnHeader _idColHdr;
    private Label _hitsLabel;
    private TextBox _filterText;
    private Label _filterLabel;
    private CheckedListBox _availableColumnsList;
    private Button _okButton;
    /// <summary>
    /// Enabled from construction, its Tick drives RunQuery, which is how all delayed queries start.
    /// </summary>
    private Timer _queryRunner;

    /// <summary> Required method for Designer support... </summary>
    private void InitializeComponent()
    {
      components = new System.ComponentModel.Container();
      var resources = new System.ComponentModel.ComponentResourceManager(typeof(ResetCodeDialog));
      _availableColumnsLabel = new Label();
      _resultsView = new ListView();
      _idColHdr = new ColumnHeader();
      _hitsLabel = new Label();
      _filterText = new TextBox();
      _filterLabel = new Label();
      _availableColumnsList = new CheckedListBox();
      _okButton = new Button();
      _queryRunner = new Timer(components);
      SuspendLayout();
      // 
      // _availableColumnsLabel
      // 
      resources.ApplyResources(_availableColumnsLabel, "_availableColumnsLabel");
      _availableColumnsLabel.Name = "_availableColumnsLabel";
      // 
      // _resultsView
      // 
      _resultsView.AllowColumnReorder = true;
      resources.ApplyResources(_resultsView, "_resultsView");
      _resultsView.Columns.AddRange(new ColumnHeader[]
      {
        _idColHdr
      });
      _resultsView.FullRowSelect = true;
      _resultsView.MultiSelect = false;
      _resultsView.Name = "_resultsView";
      _resultsView.UseCompatibleStateImageBehavior = false;
      _resultsView.View = View.Details;
      _resultsView.SelectedIndexChanged += OnResultsView_SelectedIndexChanged;
      // 
      // _idColHdr
      // 
      resources.ApplyResources(_idColHdr, "_idColHdr");
      // 
      // _hitsLabel
      // 
      resources.ApplyResources(_hitsLabel, "_hitsLabel");
      _hitsLabel.Name = "_hitsLabel";
      // 
      // _filterText
      // 
      resources.ApplyResources(_filterText, "_filterText");
      _filterText.Name = "_filterText";
      _filterText.TextChanged += OnFilterTextChanged;
      // 
      // _filterLabel
      // 
      resources.ApplyResources(_filterLabel, "_filterLabel");
      _filterLabel.Name = "_filterLabel";
      // 
      // _availableColumnsList
      // 
      resources.ApplyResources(_availableColumnsList, "_availableColumnsList");
      _availableColumnsList.FormattingEnabled = true;
      _availableColumnsList.Name = "_availableColumnsList";
      _availableColumnsList.ItemCheck += OnAvailableColumnsList_ItemChecked;
      // 
      // _okButton
      // 
      resources.ApplyResources(_okButton, "_okButton");
      _okButton.DialogResult = DialogResult.OK;
      _okButton.Name = "_okButton";
      _okButton.UseVisualStyleBackColor = true;
      // 
      // _queryRunner
      // 
      _queryRunner.Enabled = true;
      _queryRunner.Tick += RunQuery_Time;
      // 
      // ResetCodeDialog
      // 
      resources.ApplyResources(this, "$this");
      AutoScaleMode = AutoScaleMode.Font;
      Controls.Add(_okButton);
      Controls.Add(_availableColumnsList);
      Controls.Add(_filterLabel);
      Controls.Add(_filterText);
      Controls.Add(_hitsLabel);
      Controls.Add(_resultsView);
      Controls.Add(_availableColumnsLabel);
      MinimizeBox = false;
      Name = "CommandSelectDialog";
      ShowIcon = false;
      ShowInTaskbar = false;
      ResumeLayout(false);
      PerformLayout();
    }

    #endregion

    private sealed partial class LoadContext
    {
      /// <summary>
      /// requestTick holds the stamp that the request was made for, and rows holds the loaded
      /// results waiting to be applied on the form.
      /// </summary>
      public ResetCodeDialog owner;
      public int requestTick;
      public QueryRow[] rows;
    }

    private sealed partial class RefreshRequest
    {
      public ResetCodeDialog owner;
      public string filterClause;
      /// <summary>
      /// Copied from _previousRunQueryTickCount when the request is queued, so ExecuteQuery can
      /// later tell whether the request is stale.
      /// </summary>
      public int requestTick;
      /// <summary>
      /// Holds the LIKE pattern built from the filter text, such as "%abc%".
      /// </summary>
      public string message;
    }

    private sealed class ColumnDefinition
    {
      private ColumnDefinition(string name, string caption, bool isDefault)
      {
        Name = name;
        Caption = caption;
        IsDefault = isDefault;
      }

      /// <summary>
      /// A CheckedListBox shows items through ToString, so the checklist lists captions rather than
      /// column names.
      /// </summary>
      public override string ToString() { return Caption; }

      /// <summary>
      /// Names are the Acc_Comando column names used both in the SQL and in the item map lookups.
      /// Captions come from localized resources, and only the first two columns are on by default.
      /// </summary>
      private static readonly ColumnDefinition[] _columns = new[]
      {
        new ColumnDefinition("Cod_Comando", CultureResources.GetString("EnhancedColumn_CommandId"), true),
        new ColumnDefinition("TPC_Name", CultureResources.GetString("EnhancedColumn_TacName"), true),
        new ColumnDefinition("Nome_MSG", CultureResources.GetString("EnhancedColumn_MessageName"), false),
        new ColumnDefinition("Des_Comando", CultureResources.GetString("EnhancedColumn_CommandDescription"),
                           false),
        new ColumnDefinition("Des_Comandoest", CultureResources.GetString("EnhancedColumn_CommandFormat"),
                           false),
        new ColumnDefinition("TipoComando", CultureResources.GetString("EnhancedColumn_CommandType"), false),
        new ColumnDefinition("Type_Comando", CultureResources.GetString("EnhancedColumn_DataStructure"),
                           false),
        new ColumnDefinition("Commands_group", CultureResources.GetString("EnhancedColumn_CommandGroup"),
                           false),
        new ColumnDefinition("Position", CultureResources.GetString("EnhancedColumn_DisplayPosition"), false),
        new ColumnDefinition("Color_Field", CultureResources.GetString("EnhancedColumn_CommandColor"), false),
        new ColumnDefinition("Commandsstation_Indirect", CultureResources.GetString("EnhancedColumn_Litteral"),
                           false),
        new ColumnDefinition("Lit_Cmd1", CultureResources.GetString("EnhancedColumn_LiteralCommand1"), false)
      };

      public static ColumnDefinition[] Columns => _columns;

      public string Name { get; }
      public string Caption { get; }
      public bool IsDefault { get; }
    };

    private sealed class QueryRow
    {
      /// <summary>
      /// GetEntries reads CommandId directly for the ID column, and it also serves as the selection
      /// key.
      /// </summary>
      [DbColumn("Acc_Comando.Id_Comando")]
      public int CommandId { get; set; }

      [DbColumn("Acc_Comando.Cod_Comando")]
      public int CommandCode { get; set; }

      /// <summary>
      /// TPC_Name is the only key without the table prefix, so it matches the bare column name on
      /// the first lookup.
      /// </summary>
      [DbColumn("TPC_Name")]
      public string TacIndex { get; set; }

      [DbColumn("Acc_Comando.Nome_MSG")]
      public string CommandName { get; set; }

      [DbColumn("Acc_Comando.Des_Comando")]
      public string CommandDescription { get; set; }

      [DbColumn("Acc_Comando.Des_Comandoest")]
      public string CommandFormat { get; set; }

      [DbColumn("Acc_Comando.TipoComando")]
      public string CommandIndirect { get; set; }

      [DbColumn("Acc_Comando.Type_Comando")]
      public string CommandStructure { get; set; }

      [DbColumn("Acc_Comando.Commands_group")]
      public string CommandGroup { get; set; }

      [DbColumn("Acc_Comando.Position")]
      public string DisplayPosition { get; set; } 

      [DbColumn("Acc_Comando.Color_Field")]
      public string CmdColor { get; set; }

      [DbColumn("Acc_Comando.Commandsstation_Indirect")]
      public string CommandLitteral { get; set; }

      [DbColumn("Acc_Comando.Lit_Cmd1")]
      public string LitteralCommand1 { get; set; }
    }
}

/// <summary> Catch hidden control messages... </summary>
internal sealed class ListViewHelper : System.Windows.Forms.NativeWindow
{
    /// <summary>
    /// Reading list.Handle creates the list view's handle if needed, and AssignHandle then routes
    /// that window's messages through WndProc.
    /// </summary>
    public ListViewHelper(ListView list)
    {
      AssignHandle(list.Handle);
    }

    protected override void WndProc(ref Message m)
    {
      // Message 0x200 is swallowed here and never reaches the list view; every other message goes
      // on to the default handling.
      if (m.Msg == 0x200)
        return;
      base.WndProc(ref m);
    }
}
