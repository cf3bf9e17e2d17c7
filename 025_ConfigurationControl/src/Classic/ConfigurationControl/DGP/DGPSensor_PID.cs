/*
 * Edits one DGP sensor row, keyed by serial and sensor number, in a modal dialog. The Load handler
 * builds the editor lookup tables, fills the primary type list, blanks the nine numeric text boxes
 * and then reads the row. An empty result leaves the form in insert mode; otherwise the row's
 * values fill the controls. Changing either type combo rebuilds an optional extra editor panel,
 * chosen from a two-level map keyed by the primary and secondary index. The OK path inserts or
 * updates the row and records a summary in ResultText, while the other action button runs the
 * InsertQuery statement for the same key and leaves ResultText empty.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using Classic.Config;
using ZalvaRel.Configuration;

namespace Classic.ConfigurationControl.DGP
{
    public class DGPSensor_PID : Form
    {
        /// <summary>
        /// Maps type-name constants to enum types; the Load handler and both combo handlers
        /// dereference it, so it must be set before the form loads.
        /// </summary>
        internal TypeMaker TypeResolver = null;
        internal Dictionary<int, string> SensorTypeNames = null;
        /// <summary>
        /// Filled by LoadEditorMaps: the outer key is the primary combo index, the inner key the
        /// secondary combo index, and the value the builder that fills the extra config table.
        /// </summary>
        internal Dictionary<int, Dictionary<int, ITypeEditorBuilder>> EditorsBySensorType = null;
        /// <summary>
        /// Must hold the serial and sensor-number keys; the load, save and delete paths index it
        /// directly and throw KeyNotFoundException if either is missing.
        /// </summary>
        internal Dictionary<string, int> FieldValues = null;
        internal string TableName = null;
        /// <summary>
        /// One command shared by the select, insert, update and delete paths; each path either sets
        /// CommandText itself or hands the command to a helper.
        /// </summary>
        internal IDbCommand Command = null;

        internal int DeviceId = 0;
        /// <summary>
        /// {0} takes the table name, and {1} and {2} take the serial and sensor-number field-name
        /// constants, the same strings LoadRecord uses as parameter names. Column order fixes the
        /// indices LoadRecord reads: 0 is the name, 1 the primary type, 2 the secondary type, and 3
        /// to 11 the nine numeric boxes.
        /// </summary>
        internal string SelectQuery = "SELECT [Input Name],[PID_Type] ,[MMR_active_MAC_addr] ,[Alarm_Delay],[HUSH_Alarm_Delay],[MMR_Abnormal_Delay],[MMR_Smoke_Range],[MMR_Smoke_Accum_delay],[MMR_Smoke_Sensitivity],[MMR_Temp_Range],[MMR_Temp_Accum_Delay],[MMR_Temp_Sensitivity] FROM {0} where Serial = {1} and SensorNo = {2}";
        /// <summary>
        /// SET list for UpdateRecord. {0} sits inside single quotes, so the name needs its quotes
        /// doubled first; {1} to {11} are written as bare numbers in the same column order as
        /// SelectQuery.
        /// </summary>
        internal string UpdateQuery = "[Input Name]= '{0}',[PID_Type]={1} ,[MMR_active_MAC_addr]={2} ,[Alarm_Delay]={3},[HUSH_Alarm_Delay]={4},[MMR_Abnormal_Delay]={5},[MMR_Smoke_Range]={6},[MMR_Smoke_Accum_delay]={7},[MMR_Smoke_Sensitivity]={8},[MMR_Temp_Range]={9},[MMR_Temp_Accum_Delay]={10},[MMR_Temp_Sensitivity]={11}";
        /// <summary>
        /// Formatted in simpleBtnCancel_Click with the table name, serial and sensor number, then
        /// executed as it stands.
        /// </summary>
        internal string InsertQuery = TypesTableEntryNames.DeleteSensorExpr;
        /// <summary>
        /// Starts true and changes only in LoadRecord; btnOK_Click uses it to choose between
        /// InsertRecord and UpdateRecord.
        /// </summary>
        internal bool isNewRecord = true;
        private string results;
        /// <summary>
        /// Set to a summary by the OK path and to an empty string by the other action button; it
        /// stays null if the dialog is cancelled.
        /// </summary>
        public string ResultText
        {
            get
            {
                return results;
            }
        }
        internal void SetResultText(string result)
        {
            results = result;
        }
        IContainer components = null;
        Label lblAddress;
        TextBox txtInputName;
        Label lblDesc;
        TextBox txtLocation;
        Label lblAddressType;
        ComboBox cbxPrimarySensorType;
        ComboBox cbxSecondarySensorType;
        Label lblSignalSensorType;
        GroupBox grpSettings;
        TextBox txtMMRSensitivity;
        Label lblMMRSensitivity;
        TextBox txtMMRSmokeAccmDelay;
        Label lblMMRSmokeAccmDelay;
        TextBox textBox9;
        Label lblHeatSensitivity;
        TextBox txtMMRTempAccmDelay;
        Label lblMMRTempReportingAccmDelay;
        TextBox textBox6;
        Label lblHeatTACDelay;
        TextBox textBox5;
        Label lblInitSBMacroAddress;
        TextBox textBox4;
        Label lblSupSBMacroAddress;
        TextBox textBox3;
        Label lblAlarmDelay;
        TextBox textBox2;
        Label lblMMRAbnAckOutput;
        GroupBox grpAdditionalDGPRelatedConfig;
        Panel pnlAdditionalConfigPanel;
        TableLayoutPanel tblAdditionalConfigData;
        Button btnSave;
        Button btnUpdate;
        Button btnCancel;

        /// <summary>
        /// Sets no data fields; Load dereferences TypeResolver and FieldValues, so the form works
        /// only when built through the four-argument constructor.
        /// </summary>
        public DGPSensor_PID()
        {
            InitializeComponent();
        }

        public DGPSensor_PID(Dictionary<string, int> fields, string tableName, IDbCommand dbComm, TypeMaker typeMaker)
        {
            this.FieldValues = fields;
            this.TableName = tableName;
            this.Command = dbComm;
            this.TypeResolver = typeMaker;
            InitializeComponent();
        }

        /// <summary>
        /// Must run before the primary combo gets its data source, because binding can raise
        /// SelectedIndexChanged, and that handler reads both maps.
        /// </summary>
        internal void LoadEditorMaps()
        {
            SensorTypeNames = new Dictionary<int, string>();
            SensorTypeNames.Add(0, TypeMaker.CN_TYPE_DGP_Panel_Type1);
            SensorTypeNames.Add(1, TypeMaker.CN_TYPE_DGP_Panel_Type2);
            SensorTypeNames.Add(2, TypeMaker.CN_TYPE_DGP_Panel_Type3);
            SensorTypeNames.Add(3, TypeMaker.CN_TYPE_DGP_Panel_Type4);
            SensorTypeNames.Add(4, TypeMaker.CN_TYPE_DGP_Panel_Type5);
            SensorTypeNames.Add(5, TypeMaker.CN_TYPE_DGP_Panel_Type6);
            SensorTypeNames.Add(6, TypeMaker.CN_TYPE_DGP_Panel_Type7);

            // Only primary indices 1, 5 and 6 have editors. For example, primary 5 with secondary
            // 3 selects ZoneTamperBuilder, while primary 0 gets no extra panel.
            EditorsBySensorType = new Dictionary<int, Dictionary<int, ITypeEditorBuilder>>();

            Dictionary<int, ITypeEditorBuilder> type1Tables = new Dictionary<int, ITypeEditorBuilder>();
            type1Tables.Add(2, new SevenFieldEditPanel());
            type1Tables.Add(3, new SensorLayoutBinder());
            type1Tables.Add(4, new FourFieldEditPanel());
            EditorsBySensorType.Add(1, type1Tables);

            Dictionary<int, ITypeEditorBuilder> type5Tables = new Dictionary<int, ITypeEditorBuilder>();
            type5Tables.Add(2, new DoorLiftBitBinder());
            type5Tables.Add(3, new ZoneTamperBuilder());
            type5Tables.Add(4, new ThreeFieldLayoutBuilder());
            EditorsBySensorType.Add(5, type5Tables);

            Dictionary<int, ITypeEditorBuilder> type7Tables = new Dictionary<int, ITypeEditorBuilder>();
            type7Tables.Add(1, new TwoFieldLayoutBuilder());
            EditorsBySensorType.Add(6, type7Tables);
        }

        /// <summary>
        /// Fetches the row for the current key through two Int32 parameters; only the first
        /// returned row is used.
        /// </summary>
        internal void LoadRecord()
        {
            // Set before the combo assignments below, which trigger UpdateDetailPropertyGrid and
            // so pass DeviceId to the editor builders.
            this.DeviceId = FieldValues[TypesTableEntryNames.FieldNameSerial];
            string sql = string.Format(SelectQuery, TableName, TypesTableEntryNames.FieldNameSerial, TypesTableEntryNames.FieldNameSensorNo);
            Command.Parameters.Clear();
            IDbDataParameter param;

            param = Command.CreateParameter();
            param.ParameterName = TypesTableEntryNames.FieldNameSerial;
            param.Value = FieldValues[TypesTableEntryNames.FieldNameSerial];
            param.DbType = DbType.Int32;
            Command.Parameters.Add(param);

            param = Command.CreateParameter();
            param.ParameterName = TypesTableEntryNames.FieldNameSensorNo;
            param.Value = FieldValues[TypesTableEntryNames.FieldNameSensorNo];
            param.DbType = DbType.Int32;
            Command.Parameters.Add(param);
            List<object[]> recordValues = DBMgr.GetArray(Command, sql);

            // Zero rows means no record exists for this key, so the form keeps the blanks set by
            // ClearParameterTexts.
            if (recordValues.Count == 0)
            {
                isNewRecord = true;
            }
            else
            {
                txtInputName.Text = recordValues[0][0].ToString();
                // Both type columns must come back as boxed int, or the cast throws
                // InvalidCastException. Setting the primary index raises SelectedIndexChanged,
                // which rebinds the secondary combo's list.
                cbxPrimarySensorType.SelectedIndex = (int)recordValues[0][1];
                textBox2.Text = recordValues[0][3].ToString();
                textBox3.Text = recordValues[0][4].ToString();
                textBox4.Text = recordValues[0][5].ToString();
                textBox5.Text = recordValues[0][6].ToString();
                textBox6.Text = recordValues[0][7].ToString();
                txtMMRTempAccmDelay.Text = recordValues[0][8].ToString();
                textBox9.Text = recordValues[0][9].ToString();
                txtMMRSmokeAccmDelay.Text = recordValues[0][10].ToString();
                txtMMRSensitivity.Text = recordValues[0][11].ToString();
                // Set last because the primary assignment above rebinds the secondary list, which
                // would discard an earlier choice; the editor rebuild this triggers also sees the
                // text boxes already filled.
                cbxSecondarySensorType.SelectedIndex = (int)recordValues[0][2];
                isNewRecord = false;
            }
        }

        /// <summary>
        /// Shows the sensor number in the read-only location box.
        /// </summary>
        internal void ShowIdentifier()
        {
            txtLocation.Text = FieldValues[TypesTableEntryNames.FieldNameSensorNo].ToString();
        }

        /// <summary>
        /// Same order as columns 3 to 11 in LoadRecord and values {3} to {11} in UpdateRecord;
        /// UpdateDetailPropertyGrid hands this array to the editor builders.
        /// </summary>
        internal TextBox[] GetParameterTextBoxes()
        {
            TextBox[] layoutCntrls = {textBox2, textBox3, textBox4, textBox5, textBox6,
                txtMMRTempAccmDelay, textBox9, txtMMRSmokeAccmDelay, txtMMRSensitivity};
            return layoutCntrls;
        }

        /// <summary>
        /// The location value is quoted in advance with embedded quotes doubled, so it's becomes
        /// 'it''s'. Each numeric box goes through int.Parse, so a blank or non-numeric entry throws
        /// FormatException before anything is written. The output column is always 0.
        /// </summary>
        private IDictionary<string, object> GetSensorInputValues()
        {
            IDictionary<string, object> fields = new Dictionary<string, object>()
            {   {TypesTableEntryNames.FieldNameLocation,"'"+txtInputName.Text.Replace("'", "''")+"'"},
                {TypesTableEntryNames.FieldNameSerial,this.FieldValues[TypesTableEntryNames.FieldNameSerial]},
                {TypesTableEntryNames.FieldNameSensorNo,this.FieldValues[TypesTableEntryNames.FieldNameSensorNo]},
                {TypesTableEntryNames.FieldNamePrimaryType,cbxPrimarySensorType.SelectedIndex},
                {TypesTableEntryNames.FieldNameSecondType,cbxSecondarySensorType.SelectedIndex},
                {TypesTableEntryNames.FieldNameInputName,int.Parse(textBox2.Text)},
                {TypesTableEntryNames.FieldNameSmokeSens,int.Parse(textBox3.Text)},
                {TypesTableEntryNames.FieldNameSmokeAccDelay,int.Parse(textBox4.Text)},
                {TypesTableEntryNames.FieldNameSmokeR11,int.Parse(textBox5.Text)},
                {TypesTableEntryNames.FieldNameHeatSens,int.Parse(textBox6.Text)},
                {TypesTableEntryNames.FieldNameHeatTacDiff,int.Parse(txtMMRTempAccmDelay.Text)},
                {TypesTableEntryNames.FieldNameHeatR11,int.Parse(textBox9.Text)},
                {TypesTableEntryNames.FieldNameMMRAccAbnDelay,int.Parse(txtMMRSmokeAccmDelay.Text)},
                {TypesTableEntryNames.FieldNameMMRAbnAckOutput,int.Parse(txtMMRSensitivity.Text)},
                { TypesTableEntryNames.FieldNameOutput,0} };
            return fields;
        }

        internal void ClearParameterTexts()
        {
            textBox2.Text = TypesTableEntryNames.EmptyTextField;
            textBox3.Text = TypesTableEntryNames.EmptyTextField;
            textBox4.Text = TypesTableEntryNames.EmptyTextField;
            textBox5.Text = TypesTableEntryNames.EmptyTextField;
            textBox6.Text = TypesTableEntryNames.EmptyTextField;
            txtMMRTempAccmDelay.Text = TypesTableEntryNames.EmptyTextField;
            textBox9.Text = TypesTableEntryNames.EmptyTextField;
            txtMMRSmokeAccmDelay.Text = TypesTableEntryNames.EmptyTextField;
            txtMMRSensitivity.Text = TypesTableEntryNames.EmptyTextField;
        }

        /// <summary>
        /// The finally clears Parameters even when parsing or execution throws, so the shared
        /// command keeps no parameters from this insert.
        /// </summary>
        internal void InsertRecord()
        {
            try
            {
                SqlCommandBuilder.PrepareInsertSQLCommand(this.Command, TableName, GetSensorInputValues());
                Command.ExecuteNonQuery();
            }
            finally
            {
                Command.Parameters.Clear();
            }
        }

        /// <summary>
        /// Builds a literal SET list and WHERE clause from the controls and the key. Only the name
        /// gets its quotes doubled, and any non-numeric box throws FormatException before the
        /// command runs.
        /// </summary>
        internal void UpdateRecord()
        {
            string cmdText = string.Format(UpdateQuery, new Object[] { txtInputName.Text.Replace("'", "''"),
                cbxPrimarySensorType.SelectedIndex, cbxSecondarySensorType.SelectedIndex,
                int.Parse(textBox2.Text), int.Parse(textBox3.Text), int.Parse(textBox4.Text),
                int.Parse(textBox5.Text), int.Parse(textBox6.Text), int.Parse(txtMMRTempAccmDelay.Text),
                int.Parse(textBox9.Text), int.Parse(txtMMRSmokeAccmDelay.Text), int.Parse(txtMMRSensitivity.Text)});

            string criterion = string.Format(TypesTableEntryNames.CriterionExpSensorNo, FieldValues[TypesTableEntryNames.FieldNameSerial]
                , FieldValues[TypesTableEntryNames.FieldNameSensorNo]);
            string cmdTextRestriction = SqlCommandBuilder.BuildUpdateSQLCommand(TableName, cmdText, criterion);
            Command.CommandText = cmdTextRestriction;
            Command.ExecuteNonQuery();
        }

        /// <summary>
        /// Resets to the default view first. It shows the extra table and locks the basic settings
        /// group only when both indices have a builder; for example, primary 6 with secondary 1
        /// uses TwoFieldLayoutBuilder, while any other secondary under 6 leaves the basic settings
        /// editable.
        /// </summary>
        private void UpdateDetailPropertyGrid()
        {
            tblAdditionalConfigData.Controls.Clear();
            tblAdditionalConfigData.Visible = false;
            grpSettings.Enabled = true;
            grpAdditionalDGPRelatedConfig.Visible = false;
            if (EditorsBySensorType.ContainsKey(cbxPrimarySensorType.SelectedIndex))
            {
                Dictionary<int, ITypeEditorBuilder> layout = EditorsBySensorType[cbxPrimarySensorType.SelectedIndex];
                if (layout.ContainsKey(cbxSecondarySensorType.SelectedIndex))
                {
                    layout[cbxSecondarySensorType.SelectedIndex].BuildEditors(Command, tblAdditionalConfigData, TypeResolver,
                        GetParameterTextBoxes(), DeviceId);
                    tblAdditionalConfigData.Visible = true;
                    tblAdditionalConfigData.Refresh();
                    grpSettings.Enabled = false;
                    grpAdditionalDGPRelatedConfig.Visible = true;
                }
            }
        }

        /// <summary>
        /// The editor maps are built before binding because binding can fire the change handler.
        /// The boxes are blanked before loading so that a missing row leaves them empty.
        /// </summary>
        private void DGPSensor_PID_Load(object sender, EventArgs e)
        {
            LoadEditorMaps();
            Type t = TypeResolver.GetDefType(TypeMaker.CN_TYPE_DGP_SENSORTYPE);
            cbxPrimarySensorType.DataSource = Enum.GetValues(t);
            ClearParameterTexts();
            LoadRecord();
            ShowIdentifier();
        }

        /// <summary>
        /// A primary index from 0 to 6 rebinds the secondary list to that type's enum values and
        /// refreshes the editor panel. Any other index, such as -1 with nothing selected, clears
        /// and disables the secondary combo and leaves the panel unchanged.
        /// </summary>
        private void cbxComboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (SensorTypeNames.ContainsKey(cbxPrimarySensorType.SelectedIndex))
            {
                Type t = TypeResolver.GetDefType(SensorTypeNames[cbxPrimarySensorType.SelectedIndex]);
                cbxSecondarySensorType.DataSource = Enum.GetValues(t);
                cbxSecondarySensorType.Enabled = true;
                UpdateDetailPropertyGrid();
            }
            else
            {
                cbxSecondarySensorType.DataSource = null;
                cbxSecondarySensorType.Enabled = false;
            }
        }

        /// <summary>
        /// Also attached to the secondary combo's SelectedIndexChanged, so every secondary change
        /// rebuilds the editor panel.
        /// </summary>
        private void btnUpdate_Click(object sender, EventArgs e)
        {
            UpdateDetailPropertyGrid();
        }

        /// <summary>
        /// Runs on btnUpdate's Click, which as the AcceptButton also fires on Enter. Enum.GetName
        /// returns null when no enum member has the selected index as its value.
        /// </summary>
        private void btnOK_Click(object sender, EventArgs e)
        {
            if (isNewRecord)
            {
                InsertRecord();
            }
            else
            {
                UpdateRecord();
            }

            // SensorTypeNames is checked first, so a primary index outside 0 to 6 gives an empty
            // subtype name instead of an exception after the row is written.
            SetResultText(string.Format("DGP {0} -> Adding {1} in {2} Zone: {3}", new object[] {
            CultureResources.GetString(TypesTableEntryNames.SensorType),
            System.Enum.GetName(TypeResolver.GetDefType(TypeMaker.CN_TYPE_DGP_SENSORTYPE), cbxPrimarySensorType.SelectedIndex),
            CultureResources.GetString(TypesTableEntryNames.SensorSubtype),
            SensorTypeNames.ContainsKey(cbxPrimarySensorType.SelectedIndex) ? System.Enum.GetName(TypeResolver.GetDefType(SensorTypeNames[cbxPrimarySensorType.SelectedIndex]), cbxSecondarySensorType.SelectedIndex) : string.Empty
            }));
            DialogResult = DialogResult.OK;
        }

        /// <summary>
        /// Attached to btnSave's Click. It executes the InsertQuery statement for this serial and
        /// sensor number, then closes with OK and, unlike the OK path, an empty ResultText.
        /// </summary>
        private void simpleBtnCancel_Click(object sender, EventArgs e)
        {
            string cmdText = string.Format(InsertQuery, TableName,
            FieldValues[TypesTableEntryNames.FieldNameSerial], FieldValues[TypesTableEntryNames.FieldNameSensorNo]);
            Command.CommandText = cmdText;
            Command.ExecuteNonQuery();
            SetResultText(string.Empty);
            DialogResult = DialogResult.OK;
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
        /// Besides layout, this wires the events: btnUpdate runs btnOK_Click, btnSave runs
        /// simpleBtnCancel_Click, and a secondary combo change runs btnUpdate_Click. btnCancel
        /// closes with DialogResult.Cancel and does no database work.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DGPSensor_PID));
            this.lblAddress = new System.Windows.Forms.Label();
            this.txtInputName = new System.Windows.Forms.TextBox();
            this.lblDesc = new System.Windows.Forms.Label();
            this.txtLocation = new System.Windows.Forms.TextBox();
            this.lblAddressType = new System.Windows.Forms.Label();
            this.cbxPrimarySensorType = new System.Windows.Forms.ComboBox();
            this.cbxSecondarySensorType = new System.Windows.Forms.ComboBox();
            this.lblSignalSensorType = new System.Windows.Forms.Label();
            this.grpSettings = new System.Windows.Forms.GroupBox();
            this.txtMMRSensitivity = new System.Windows.Forms.TextBox();
            this.lblMMRSensitivity = new System.Windows.Forms.Label();
            this.txtMMRSmokeAccmDelay = new System.Windows.Forms.TextBox();
            this.lblMMRSmokeAccmDelay = new System.Windows.Forms.Label();
            this.textBox9 = new System.Windows.Forms.TextBox();
            this.lblHeatSensitivity = new System.Windows.Forms.Label();
            this.txtMMRTempAccmDelay = new System.Windows.Forms.TextBox();
            this.lblMMRTempReportingAccmDelay = new System.Windows.Forms.Label();
            this.textBox6 = new System.Windows.Forms.TextBox();
            this.lblHeatTACDelay = new System.Windows.Forms.Label();
            this.textBox5 = new System.Windows.Forms.TextBox();
            this.lblInitSBMacroAddress = new System.Windows.Forms.Label();
            this.textBox4 = new System.Windows.Forms.TextBox();
            this.lblSupSBMacroAddress = new System.Windows.Forms.Label();
            this.textBox3 = new System.Windows.Forms.TextBox();
            this.lblAlarmDelay = new System.Windows.Forms.Label();
            this.textBox2 = new System.Windows.Forms.TextBox();
            this.lblMMRAbnAckOutput = new System.Windows.Forms.Label();
            this.grpAdditionalDGPRelatedConfig = new System.Windows.Forms.GroupBox();
            this.pnlAdditionalConfigPanel = new System.Windows.Forms.Panel();
            this.tblAdditionalConfigData = new System.Windows.Forms.TableLayoutPanel();
            this.btnSave = new System.Windows.Forms.Button();
            this.btnUpdate = new System.Windows.Forms.Button();
            this.btnCancel = new System.Windows.Forms.Button();
            this.grpSettings.SuspendLayout();
            this.grpAdditionalDGPRelatedConfig.SuspendLayout();
            this.pnlAdditionalConfigPanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // lblAddress
            // 
            resources.ApplyResources(this.lblAddress, "lblAddress");
            this.lblAddress.Name = "lblAddress";
            // 
            // txtInputName
            // 
            resources.ApplyResources(this.txtInputName, "txtInputName");
            this.txtInputName.Name = "txtInputName";
            // 
            // lblDesc
            // 
            resources.ApplyResources(this.lblDesc, "lblDesc");
            this.lblDesc.Name = "lblDesc";
            // 
            // txtLocation
            // 
            resources.ApplyResources(this.txtLocation, "txtLocation");
            this.txtLocation.Name = "txtLocation";
            this.txtLocation.ReadOnly = true;
            // 
            // lblAddressType
            // 
            resources.ApplyResources(this.lblAddressType, "lblAddressType");
            this.lblAddressType.Name = "lblAddressType";
            // 
            // cbxPrimarySensorType
            // 
            this.cbxPrimarySensorType.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbxPrimarySensorType.FormattingEnabled = true;
            resources.ApplyResources(this.cbxPrimarySensorType, "cbxPrimarySensorType");
            this.cbxPrimarySensorType.Name = "cbxPrimarySensorType";
            this.cbxPrimarySensorType.SelectedIndexChanged += new System.EventHandler(this.cbxComboBox_SelectedIndexChanged);
            // 
            // cbxSecondarySensorType
            // 
            this.cbxSecondarySensorType.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbxSecondarySensorType.FormattingEnabled = true;
            resources.ApplyResources(this.cbxSecondarySensorType, "cbxSecondarySensorType");
            this.cbxSecondarySensorType.Name = "cbxSecondarySensorType";
            this.cbxSecondarySensorType.SelectedIndexChanged += new System.EventHandler(this.btnUpdate_Click);
            // 
            // lblSignalSensorType
            // 
            resources.ApplyResources(this.lblSignalSensorType, "lblSignalSensorType");
            this.lblSignalSensorType.Name = "lblSignalSensorType";
            // 
            // grpSettings
            // 
            this.grpSettings.Controls.Add(this.txtMMRSensitivity);
            this.grpSettings.Controls.Add(this.lblMMRSensitivity);
            this.grpSettings.Controls.Add(this.txtMMRSmokeAccmDelay);
            this.grpSettings.Controls.Add(this.lblMMRSmokeAccmDelay);
            this.grpSettings.Controls.Add(this.textBox9);
            this.grpSettings.Controls.Add(this.lblHeatSensitivity);
            this.grpSettings.Controls.Add(this.txtMMRTempAccmDelay);
            this.grpSettings.Controls.Add(this.lblMMRTempReportingAccmDelay);
            this.grpSettings.Controls.Add(this.textBox6);
            this.grpSettings.Controls.Add(this.lblHeatTACDelay);
            this.grpSettings.Controls.Add(this.textBox5);
            this.grpSettings.Controls.Add(this.lblInitSBMacroAddress);
            this.grpSettings.Controls.Add(this.textBox4);
            this.grpSettings.Controls.Add(this.lblSupSBMacroAddress);
            this.grpSettings.Controls.Add(this.textBox3);
            this.grpSettings.Controls.Add(this.lblAlarmDelay);
            this.grpSettings.Controls.Add(this.textBox2);
            this.grpSettings.Controls.Add(this.lblMMRAbnAckOutput);
            resources.ApplyResources(this.grpSettings, "grpSettings");
            this.grpSettings.Name = "grpSettings";
            this.grpSettings.TabStop = false;
            // 
            // txtMMRSensitivity
            // 
            resources.ApplyResources(this.txtMMRSensitivity, "txtMMRSensitivity");
            this.txtMMRSensitivity.Name = "txtMMRSensitivity";
            // 
            // lblMMRSensitivity
            // 
            resources.ApplyResources(this.lblMMRSensitivity, "lblMMRSensitivity");
            this.lblMMRSensitivity.Name = "lblMMRSensitivity";
            // 
            // txtMMRSmokeAccmDelay
            // 
            resources.ApplyResources(this.txtMMRSmokeAccmDelay, "txtMMRSmokeAccmDelay");
            this.txtMMRSmokeAccmDelay.Name = "txtMMRSmokeAccmDelay";
            // 
            // lblMMRSmokeAccmDelay
            // 
            resources.ApplyResources(this.lblMMRSmokeAccmDelay, "lblMMRSmokeAccmDelay");
            this.lblMMRSmokeAccmDelay.Name = "lblMMRSmokeAccmDelay";
            // 
            // textBox9
            // 
            resources.ApplyResources(this.textBox9, "textBox9");
            this.textBox9.Name = "textBox9";
            // 
            // lblHeatSensitivity
            // 
            resources.ApplyResources(this.lblHeatSensitivity, "lblHeatSensitivity");
            this.lblHeatSensitivity.Name = "lblHeatSensitivity";
            // 
            // txtMMRTempAccmDelay
            // 
            resources.ApplyResources(this.txtMMRTempAccmDelay, "txtMMRTempAccmDelay");
            this.txtMMRTempAccmDelay.Name = "txtMMRTempAccmDelay";
            // 
            // lblMMRTempReportingAccmDelay
            // 
            resources.ApplyResources(this.lblMMRTempReportingAccmDelay, "lblMMRTempReportingAccmDelay");
            this.lblMMRTempReportingAccmDelay.Name = "lblMMRTempReportingAccmDelay";
            // 
            // textBox6
            // 
            resources.ApplyResources(this.textBox6, "textBox6");
            this.textBox6.Name = "textBox6";
            // 
            // lblHeatTACDelay
            // 
            resources.ApplyResources(this.lblHeatTACDelay, "lblHeatTACDelay");
            this.lblHeatTACDelay.Name = "lblHeatTACDelay";
            // 
            // textBox5
            // 
            resources.ApplyResources(this.textBox5, "textBox5");
            this.textBox5.Name = "textBox5";
            // 
            // lblInitSBMacroAddress
            // 
            resources.ApplyResources(this.lblInitSBMacroAddress, "lblInitSBMacroAddress");
            this.lblInitSBMacroAddress.Name = "lblInitSBMacroAddress";
            // 
            // textBox4
            // 
            resources.ApplyResources(this.textBox4, "textBox4");
            this.textBox4.Name = "textBox4";
            // 
            // lblSupSBMacroAddress
            // 
            resources.ApplyResources(this.lblSupSBMacroAddress, "lblSupSBMacroAddress");
            this.lblSupSBMacroAddress.Name = "lblSupSBMacroAddress";
            // 
            // textBox3
            // 
            resources.ApplyResources(this.textBox3, "textBox3");
            this.textBox3.Name = "textBox3";
            // 
            // lblAlarmDelay
            // 
            resources.ApplyResources(this.lblAlarmDelay, "lblAlarmDelay");
            this.lblAlarmDelay.Name = "lblAlarmDelay";
            // 
            // textBox2
            // 
            resources.ApplyResources(this.textBox2, "textBox2");
            this.textBox2.Name = "textBox2";
            // 
            // lblMMRAbnAckOutput
            // 
            resources.ApplyResources(this.lblMMRAbnAckOutput, "lblMMRAbnAckOutput");
            this.lblMMRAbnAckOutput.Name = "lblMMRAbnAckOutput";
            // 
            // grpAdditionalDGPRelatedConfig
            // 
            this.grpAdditionalDGPRelatedConfig.Controls.Add(this.pnlAdditionalConfigPanel);
            resources.ApplyResources(this.grpAdditionalDGPRelatedConfig, "grpAdditionalDGPRelatedConfig");
            this.grpAdditionalDGPRelatedConfig.Name = "grpAdditionalDGPRelatedConfig";
            this.grpAdditionalDGPRelatedConfig.TabStop = false;
            // 
            // pnlAdditionalConfigPanel
            // 
            resources.ApplyResources(this.pnlAdditionalConfigPanel, "pnlAdditionalConfigPanel");
            this.pnlAdditionalConfigPanel.Controls.Add(this.tblAdditionalConfigData);
            this.pnlAdditionalConfigPanel.Name = "pnlAdditionalConfigPanel";
            // 
            // tblAdditionalConfigData
            // 
            resources.ApplyResources(this.tblAdditionalConfigData, "tblAdditionalConfigData");
            this.tblAdditionalConfigData.Name = "tblAdditionalConfigData";
            // 
            // btnSave
            // 
            resources.ApplyResources(this.btnSave, "btnSave");
            this.btnSave.Name = "btnSave";
            this.btnSave.UseVisualStyleBackColor = true;
            this.btnSave.Click += new System.EventHandler(this.simpleBtnCancel_Click);
            // 
            // btnUpdate
            // 
            resources.ApplyResources(this.btnUpdate, "btnUpdate");
            this.btnUpdate.Name = "btnUpdate";
            this.btnUpdate.UseVisualStyleBackColor = true;
            this.btnUpdate.Click += new System.EventHandler(this.btnOK_Click);
            // 
            // btnCancel
            // 
            resources.ApplyResources(this.btnCancel, "btnCancel");
            this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.UseVisualStyleBackColor = true;
            // 
            // DGPSensor_PID
            // 
            this.AcceptButton = this.btnUpdate;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.btnCancel;
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.btnUpdate);
            this.Controls.Add(this.btnSave);
            this.Controls.Add(this.grpAdditionalDGPRelatedConfig);
            this.Controls.Add(this.grpSettings);
            this.Controls.Add(this.cbxSecondarySensorType);
            this.Controls.Add(this.lblSignalSensorType);
            this.Controls.Add(this.cbxPrimarySensorType);
            this.Controls.Add(this.lblAddressType);
            this.Controls.Add(this.txtLocation);
            this.Controls.Add(this.lblDesc);
            this.Controls.Add(this.txtInputName);
            this.Controls.Add(this.lblAddress);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "DGPSensor_PID";
            this.ShowInTaskbar = false;
            this.Load += new System.EventHandler(this.DGPSensor_PID_Load);
            this.grpSettings.ResumeLayout(false);
            this.grpSettings.PerformLayout();
            this.grpAdditionalDGPRelatedConfig.ResumeLayout(false);
            this.pnlAdditionalConfigPanel.ResumeLayout(false);
            this.pnlAdditionalConfigPanel.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }
    }
}
