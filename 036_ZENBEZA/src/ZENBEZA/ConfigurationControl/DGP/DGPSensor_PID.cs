/*
 * Edits one stored configuration row in the Windows Forms dialog: a point text, a type index, an
 * address index and nine integer alarm levels, all read from and written to TableName through the
 * shared Command. On Load the editor maps are built, the type list is filled from an enum, the
 * boxes are reset, the saved row is read and the buttons are enabled or disabled. Changing the
 * type or address swaps in a matching ILayoutBinder that fills tableLayoutPanel and disables the
 * alarm-level group. Done inserts or updates the row depending on m_bIsNew. Clear deletes it. Both
 * then call DeviceSqlHelper.DeleteDeviceRow and set ResultText before closing with OK.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Windows.Forms;
using ZENBEZA.Config;
using ZENBEZA.Utilities;
using ZalvaRel.Configuration;

namespace ZENBEZA.ConfigurationControl.DGP
{
    public partial class DGPSensor_PID : Form
    {
        #region Fields

        /// <summary>
        /// Resolves enum Types by name; these enums fill both combo boxes and turn stored indices
        /// back into display names.
        /// </summary>
        internal TypeMaker DefinitionProvider = null;

        /// <summary>
        /// Maps a type index (0–6) to the name of the enum that lists that type's address choices;
        /// filled by InitializeEditorMaps.
        /// </summary>
        internal Dictionary<int, string> DefTypeNames = null;
        /// <summary>
        /// Nested lookup of type index, then address index, to the binder that builds the extra
        /// panel, e.g. [5][3] is a TableLayoutBinder.
        /// </summary>
        internal Dictionary<int, Dictionary<int, ILayoutBinder>> EditorsByType = null;
        /// <summary>
        /// Key values for this row. The entries read with the 908915972 and 908904359 keys feed the
        /// WHERE parameters, the inserted row and txbPanelID, so both keys must be present.
        /// </summary>
        internal Dictionary<string, int> FieldValues = null;
        internal string TableName;

        /// <summary>
        /// One command object shared by every query here; each method rewrites CommandText and most
        /// clear Parameters first, so calls must not overlap.
        /// </summary>
        internal IDbCommand Command = null;
        internal int DgpId = 0;

        /// <summary>
        /// Row index paired with DgpId when LoadSavedTypes looks up the saved type and address.
        /// </summary>
        private int m_index = 0;
        /// <summary>
        /// Saved type and address indices from LoadSavedTypes; stay 0 when no row exists and are
        /// only read by GetSelectionSummary.
        /// </summary>
        private int m_iBfType = 0;
        private int m_iBfAdr = 0;

        /// <summary>
        /// True selects InsertRecord on Done, false selects UpdateRecord; set by LoadSavedTypes or
        /// LoadParameterValues depending on whether a row came back.
        /// </summary>
        internal bool m_bIsNew = true;

        /// <summary>
        /// Format templates: {0} is filled with TableName and later slots with parameter names or
        /// values by the methods that use them.
        /// </summary>
        internal string SelectTypeSql = StringTable.GetString2(908899525);
        internal string UpdateValuesSql = StringTable.GetString2(908899466);
        internal string DeleteRowSql = StringTable.GetString2(908899786);
        internal string SelectRowSql = StringTable.GetString2(908888990);
        internal string SelectIdSql = StringTable.GetString2(908899726);

        /// <summary>
        /// Panel number passed on to DeviceSqlHelper.DeleteDeviceRow after Done or Clear.
        /// </summary>
        private int m_panelId = 0;
        private string m_strResultText = null;

        #endregion


        #region constructor

        /// <summary>
        /// Parameterless constructor that only builds the controls; every field stays null or 0.
        /// </summary>
        public DGPSensor_PID()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Constructor for editing one row: stores the keys, table, command, enum provider, DgpId
        /// and panel number, then builds the controls so Load can query with them.
        /// </summary>
        public DGPSensor_PID(Dictionary<string, int> fields, string tableName, IDbCommand dbComm,
                                TypeMaker typeMaker, int dgpId, int panelId)
        {
            FieldValues = fields;
            TableName = tableName;
            Command = dbComm;
            DefinitionProvider = typeMaker;
            DgpId = dgpId;
            m_panelId = panelId;
            InitializeComponent();
        }

        /// <summary>
        /// Constructor that reads the saved type and address straight away through LoadSavedTypes,
        /// so GetSelectionSummary can report them without showing the dialog.
        /// </summary>
        public DGPSensor_PID(int dgpId, int index, string tableName, IDbCommand dbComm, TypeMaker typeMaker)
        {
            DgpId = dgpId;
            Command = dbComm;
            m_index = index;
            TableName = tableName;
            DefinitionProvider = typeMaker;
            LoadSavedTypes();
        }

        #endregion

        #region properties

        public string ResultText => m_strResultText;

        #endregion

        #region methods

        internal void SetResultText(string text)
        {
            m_strResultText = text;
        }

        /// <summary>
        /// Puts the same default string into all nine alarm boxes; Load runs this before
        /// LoadParameterValues so the defaults stay when no saved row exists.
        /// </summary>
        internal void ClearParameterBoxes()
        {
            this.txbAlarmLevel1.Text = StringTable.GetString2(908903932);
            this.txbAlarmLevel2.Text = StringTable.GetString2(908903932);     
            this.txbAlarmLevel3.Text = StringTable.GetString2(908903932);     
            this.txbAlarmLevel4.Text = StringTable.GetString2(908903932);     
            this.txbAlarmLevel5.Text = StringTable.GetString2(908903932);     
            this.txbAlarmLevel6.Text = StringTable.GetString2(908903932);
            this.txbAlarmLevel7.Text = StringTable.GetString2(908903932);
            this.txbAlarmLevel8.Text = StringTable.GetString2(908903932);
            this.txbAlarmLevel9.Text = StringTable.GetString2(908903932);
        }

        /// <summary>
        /// Rebuilds both lookup tables from scratch; types 1, 5 and 6 get binders, types 0, 2, 3
        /// and 4 get an address list but no panel.
        /// </summary>
        internal void InitializeEditorMaps()
        {
            DefTypeNames = new Dictionary<int, string>();
            DefTypeNames.Add(0, StringTable.GetString2(908899655));
            DefTypeNames.Add(1, StringTable.GetString2(908899673));
            DefTypeNames.Add(2, StringTable.GetString2(908899708));
            DefTypeNames.Add(3, StringTable.GetString2(908899613));
            DefTypeNames.Add(4, StringTable.GetString2(908899645));
            DefTypeNames.Add(5, StringTable.GetString2(908900061));
            DefTypeNames.Add(6, StringTable.GetString2(908900081));

            EditorsByType = new Dictionary<int, Dictionary<int, ILayoutBinder>>();
            Dictionary<int, ILayoutBinder> dAdr = new Dictionary<int, ILayoutBinder>();
            dAdr.Add(2, new SensorTableBuilder());
            dAdr.Add(3, new DeviceFieldBinder());
            dAdr.Add(4, new PulseRangeEditor());
            EditorsByType.Add(1, dAdr);
            dAdr = new Dictionary<int, ILayoutBinder>();
            dAdr.Add(2, new BitmaskFormBinder());
            dAdr.Add(3, new TableLayoutBinder());
            dAdr.Add(4, new PanelLayoutBinder());
            EditorsByType.Add(5, dAdr);
            dAdr = new Dictionary<int, ILayoutBinder>();
            dAdr.Add(1, new SingleLayoutBinder());
            EditorsByType.Add(6, dAdr);
        }

        /// <summary>
        /// Reads the saved type and address for (DgpId, m_index); an empty result leaves both at 0
        /// and marks the record as new.
        /// </summary>
        internal void LoadSavedTypes()
        {
            var enumID = 0;
            var adrID = 0;
       
            // The table name and both parameter names are formatted into the template, and the
            // matching parameters are added below in the same order.
            string commandText = string.Format(SelectTypeSql, TableName, StringTable.GetString2(908915711), StringTable.GetString2(908913337));
            Command.Parameters.Clear();
       
            IDbDataParameter dbPara = Command.CreateParameter();
            dbPara.ParameterName = StringTable.GetString2(908915711);
            dbPara.Value = DgpId;
            dbPara.DbType = DbType.Int32;
            Command.Parameters.Add(dbPara);
       
            dbPara = Command.CreateParameter();
            dbPara.ParameterName = StringTable.GetString2(908913337);
            dbPara.Value = m_index;
            dbPara.DbType = DbType.Int32;
            Command.Parameters.Add(dbPara);
            var data = DBMgr.GetArray(Command, commandText);
            if (data.Count == 0)
            {
                m_bIsNew = true;
            }
            else
            {
                // Column 0 of the first row is the type and column 1 the address; the casts need
                // boxed Int32 values.
                enumID = (int)data[0].GetValue(0);
                adrID = (int)data[0].GetValue(1);
                m_bIsNew = false;
            }

            m_iBfType = enumID;
            m_iBfAdr = adrID;
        }

        /// <summary>
        /// Loads the saved row into the controls; the row is selected by the two FieldValues keys
        /// rather than by DgpId.
        /// </summary>
        internal void LoadParameterValues()
        {
            string commandText = string.Format(SelectRowSql, TableName, StringTable.GetString2(908915711), StringTable.GetString2(908913337));

            Command.Parameters.Clear();

            IDbDataParameter dbPara = Command.CreateParameter();
            dbPara.ParameterName = StringTable.GetString2(908915711);
            dbPara.Value = FieldValues[StringTable.GetString2(908915972)];
            dbPara.DbType = DbType.Int32;
            Command.Parameters.Add(dbPara);

            dbPara = Command.CreateParameter();
            dbPara.ParameterName = StringTable.GetString2(908913337);
            dbPara.Value = FieldValues[StringTable.GetString2(908904359)];
            dbPara.DbType = DbType.Int32;
            Command.Parameters.Add(dbPara);

            var data = DBMgr.GetArray(Command, commandText);
            if (data.Count == 0)
                m_bIsNew = true;
            else
            {
                // Columns: 0 point text, 1 type index, 2 address index, 3–11 alarm levels 1–9.
                txbPoint.Text = data[0][0].ToString();
                // Setting the type raises cmbType_SelectedIndexChanged, which gives cmbAdr a new
                // data source; so the address index must be set afterwards, as at the end of this
                // block, or it would be reset.
                cmbType.SelectedIndex = (int)data[0][1];
                this.txbAlarmLevel1.Text = data[0][3].ToString();     
                this.txbAlarmLevel2.Text = data[0][4].ToString();     
                this.txbAlarmLevel3.Text = data[0][5].ToString();     
                this.txbAlarmLevel4.Text = data[0][6].ToString();     
                this.txbAlarmLevel5.Text = data[0][7].ToString();     
                this.txbAlarmLevel6.Text = data[0][8].ToString();     
                this.txbAlarmLevel7.Text = data[0][9].ToString();     
                this.txbAlarmLevel8.Text = data[0][10].ToString();    
                this.txbAlarmLevel9.Text = data[0][11].ToString();    
                cmbAdr.SelectedIndex = (int)data[0][2];
                m_bIsNew = false;
            }
        }

        /// <summary>
        /// Clear is enabled only when IsInDB finds nothing; Done is disabled when IsInDB finds a
        /// value but no row was loaded for this record.
        /// </summary>
        internal void UpdateButtonStates()
        {
            txbPanelID.Text = FieldValues[StringTable.GetString2(908904359)].ToString();
            btnClear.Enabled = !IsInDB();
            if (IsInDB() && m_bIsNew == true)
                btnDone.Enabled = false;
        }

        /// <summary>
        /// True when the single-value lookup keyed by DgpId returns anything other than null.
        /// </summary>
        private bool IsInDB()
        {
            object value = DBMgr.GetSingleValueFromTable(Command, StringTable.GetString2(908915834), StringTable.GetString2(908915972), DgpId, StringTable.GetString2(908917317));
            return value != null;
        }

        /// <summary>
        /// Boxes in level order 1–9; binders receive this array and may fill or read it by
        /// position.
        /// </summary>
        internal TextBox[] GetParameterBoxes()
        {
            return new[] { this.txbAlarmLevel1, this.txbAlarmLevel2, this.txbAlarmLevel3, this.txbAlarmLevel4, this.txbAlarmLevel5, this.txbAlarmLevel6, this.txbAlarmLevel7, this.txbAlarmLevel8, this.txbAlarmLevel9 };
        }

        /// <summary>
        /// Column-to-value map for InsertRecord. The point text is wrapped in the same string on
        /// both sides and the last column is always 0. int.Parse throws FormatException if any
        /// alarm box is not an integer, before anything is written.
        /// </summary>
        private IDictionary<string, object> GetDBRow()
        {
            return new Dictionary<string, object>
            {
                { StringTable.GetString2(908899989), StringTable.GetString2(908900003) + txbPoint.Text + StringTable.GetString2(908900003) },
                { StringTable.GetString2(908915972), FieldValues[StringTable.GetString2(908915972)] },
                { StringTable.GetString2(908904359), FieldValues[StringTable.GetString2(908904359)] },
                { StringTable.GetString2(908900011), cmbType.SelectedIndex },
                { StringTable.GetString2(908900028), cmbAdr.SelectedIndex },
                { StringTable.GetString2(908899905), int.Parse(txbAlarmLevel1.Text)},
                { StringTable.GetString2(908899923), int.Parse(txbAlarmLevel2.Text)},
                { StringTable.GetString2(908899941), int.Parse(txbAlarmLevel3.Text)},
                { StringTable.GetString2(908899959), int.Parse(txbAlarmLevel4.Text)},
                { StringTable.GetString2(908899961), int.Parse(txbAlarmLevel5.Text)},
                { StringTable.GetString2(908899851), int.Parse(txbAlarmLevel6.Text)},
                { StringTable.GetString2(908899869), int.Parse(txbAlarmLevel7.Text)},
                { StringTable.GetString2(908899887), int.Parse(txbAlarmLevel8.Text)},
                { StringTable.GetString2(908899889), int.Parse(txbAlarmLevel9.Text)},            
                { StringTable.GetString2(908900291), 0 }
            };
        }

        internal void InsertRecord()
        {
            try
            {
                // The finally block clears Parameters even when the insert throws, so the next
                // query on the shared command starts empty.
                SqlCommandBuilder.PrepareInsertSQLCommand(Command, TableName, GetDBRow());
                Command.ExecuteNonQuery();
            }
            finally
            {
                Command.Parameters.Clear();
            }
        }

        /// <summary>
        /// Builds the SET text by formatting values directly into the template. Single quotes in
        /// the point text are doubled first, e.g. O'Neil becomes O''Neil. The WHERE text uses the
        /// two FieldValues keys.
        /// </summary>
        internal void UpdateRecord()
        {
            string commandText = string.Format(UpdateValuesSql,
                txbPoint.Text.Replace("'", "''"),
                cmbType.SelectedIndex,
                cmbAdr.SelectedIndex,
                int.Parse(this.txbAlarmLevel1.Text),
                int.Parse(this.txbAlarmLevel2.Text),
                int.Parse(this.txbAlarmLevel3.Text),
                int.Parse(this.txbAlarmLevel4.Text),
                int.Parse(this.txbAlarmLevel5.Text),
                int.Parse(this.txbAlarmLevel6.Text),
                int.Parse(this.txbAlarmLevel7.Text),
                int.Parse(this.txbAlarmLevel8.Text),
                int.Parse(this.txbAlarmLevel9.Text)
                );

            string whereSql = string.Format(StringTable.GetString2(908900309), FieldValues[StringTable.GetString2(908915972)], FieldValues[StringTable.GetString2(908904359)]);

            string sql = SqlCommandBuilder.BuildUpdateSQLCommand(TableName, commandText, whereSql);

            Command.CommandText = sql;
            Command.ExecuteNonQuery();
        }

        /// <summary>
        /// Resets to the plain state first (panel emptied and hidden, alarm group enabled), then
        /// shows a binder's panel only when both indices have an entry in EditorsByType, e.g. type
        /// 6 with address 1.
        /// </summary>
        private void UpdateUnitPanel()
        {
            tableLayoutPanel.Controls.Clear();
            tableLayoutPanel.Visible = false;
            gAlarmLevel.Enabled = true;
            gPID.Visible = false;

            if (EditorsByType.ContainsKey(cmbType.SelectedIndex))
            {
                Dictionary<int, ILayoutBinder> dAdr = EditorsByType[cmbType.SelectedIndex];
                if (dAdr.ContainsKey(cmbAdr.SelectedIndex))
                {
                    // The binder fills tableLayoutPanel and gets the alarm boxes and DgpId; the
                    // alarm group is then disabled.
                    dAdr[cmbAdr.SelectedIndex].BindControls(Command, tableLayoutPanel, DefinitionProvider, GetParameterBoxes(), DgpId);
                    tableLayoutPanel.Visible = true;
                    tableLayoutPanel.Refresh();
                    gAlarmLevel.Enabled = false;
                    gPID.Visible = true;
                }
            }
        }

        #endregion

        #region events

        /// <summary>
        /// InitializeEditorMaps must come before the DataSource assignment, because filling cmbType
        /// can raise its SelectedIndexChanged handler, which reads DefTypeNames and EditorsByType.
        /// </summary>
        private void DevicePID_Load(object sender, EventArgs e)
        {
            InitializeEditorMaps();
            Type statusType = DefinitionProvider.GetDefType(StringTable.GetString2(908900351));
            cmbType.DataSource = Enum.GetValues(statusType);
            ClearParameterBoxes();
            LoadParameterValues();
            UpdateButtonStates();
        }

        /// <summary>
        /// Types 0–6 get an address list from their named enum and refresh the panel; any other
        /// index empties and disables the address box.
        /// </summary>
        private void cmbType_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (DefTypeNames.ContainsKey(cmbType.SelectedIndex))
            {
                Type typeType = DefinitionProvider.GetDefType(DefTypeNames[cmbType.SelectedIndex]);
                cmbAdr.DataSource = Enum.GetValues(typeType);
                cmbAdr.Enabled = true;
                UpdateUnitPanel();
            }
            else
            {
                cmbAdr.DataSource = null;
                cmbAdr.Enabled = false;
            }
        }

        private void cmbAdr_SelectedIndexChanged(object sender, EventArgs e)
        {
            UpdateUnitPanel();
        }

        /// <summary>
        /// After saving, the device row is removed using the id from GetTimestamp. The summary
        /// passes combo indices to Enum.GetName as enum values, so the names match only when each
        /// enum's values equal their list positions. DefTypeNames must contain the selected type.
        /// </summary>
        private void btnDone_Click(object sender, EventArgs e)
        {
            if (m_bIsNew)
                InsertRecord();
            else
                UpdateRecord();
            DeviceSqlHelper.DeleteDeviceRow(m_panelId, ZENBEZADevices.DGP, GetTimestamp(DgpId), Command);
            SetResultText(String.Format(StringTable.GetString2(908900247),
                CultureResources.GetString(StringTable.GetString2(908900268)),
                Enum.GetName(DefinitionProvider.GetDefType(StringTable.GetString2(908900351)), cmbType.SelectedIndex),
                CultureResources.GetString(StringTable.GetString2(908900280)),
                Enum.GetName(DefinitionProvider.GetDefType(DefTypeNames[cmbType.SelectedIndex]), cmbAdr.SelectedIndex)));
            DialogResult = DialogResult.OK;
        }

        /// <summary>
        /// Returns an empty string for a new record. Otherwise it rebuilds the maps, because
        /// DefTypeNames is filled only by InitializeEditorMaps, and formats the saved type and
        /// address names the same way Done does.
        /// </summary>
        internal string GetSelectionSummary()
        {
            if (m_bIsNew == true)
                return String.Empty;

            InitializeEditorMaps();
            return String.Format(StringTable.GetString2(908900247),
                CultureResources.GetString(StringTable.GetString2(908900268)),
                Enum.GetName(DefinitionProvider.GetDefType(StringTable.GetString2(908900351)), m_iBfType),
                CultureResources.GetString(StringTable.GetString2(908900280)),
                Enum.GetName(DefinitionProvider.GetDefType(DefTypeNames[m_iBfType]), m_iBfAdr));
        }

        /// <summary>
        /// Deletes the row matched by the two FieldValues keys, empties ResultText, sets
        /// DialogResult to OK, and then removes the device row with the id from GetTimestamp.
        /// </summary>
        private void btnClear_Click(object sender, EventArgs e)
        {
            string commandText = string.Format(DeleteRowSql, TableName, FieldValues[StringTable.GetString2(908915972)], FieldValues[StringTable.GetString2(908904359)]);

            Command.CommandText = commandText;
            Command.ExecuteNonQuery();

            SetResultText(String.Empty);
            DialogResult = DialogResult.OK;
            DeviceSqlHelper.DeleteDeviceRow(m_panelId, ZENBEZADevices.DGP, GetTimestamp(DgpId), Command);
        }

        #endregion
        
        /// <summary>
        /// Runs SelectIdSql with the value bound to the 908915711 parameter and returns column 0 of
        /// the first row as an int; at least one row with an Int32 there is expected.
        /// </summary>
        private int GetTimestamp(int panel_id)
        {
            string commandText = SelectIdSql;

            Command.Parameters.Clear();
            IDbDataParameter paramterID = Command.CreateParameter();
            paramterID.ParameterName = StringTable.GetString2(908915711);
            paramterID.Value = panel_id;
            paramterID.DbType = DbType.Int32;
            Command.Parameters.Add(paramterID);

            var data = DBMgr.GetArray(Command, commandText);

            int timestamp = (int)data[0][0];

            return timestamp;
        }
    }
}
