/*
 * A modal dialog that edits one row of a DGP PID table. On Load it builds the type maps, binds the
 * device-type combo to a runtime enum, zeroes the value boxes, reads the row (setting isNew) and
 * sets the buttons. Choosing a device type rebinds the return-type combo. A device/return pair
 * with a registered IDbTablePopulator fills the layout panel in place of the value boxes. OK
 * inserts or updates by isNew, then calls DeviceDataAccess.DeleteDevice and stores a summary in
 * ResultText; Delete removes the row.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Windows.Forms;
using EvteTix.Config;
using EvteTix.ConfigurationControl.DGP;
using ZalvaRel.Configuration;

namespace EvteTix.ConfigurationControl.DGP
{
    public class DGPSensor_PID : Form
    {
        #region fields


        /// <summary>
        /// Every type it resolves goes to Enum.GetValues or Enum.GetName, so GetDefType must return
        /// enum types for "PID_DEVICES" and for each name in DefTypeNames.
        /// </summary>
        internal TypeMaker ConfigTypeMaker;

        /// <summary>
        /// Maps a device-type combo index (0 to 6) to the name of the enum that lists that device's
        /// return types. InitializeTypeMaps builds it, so it is null until Load or BuildDescription
        /// has run.
        /// </summary>
        internal Dictionary<int, string> DefTypeNames;
        // diccionario para almacenar los dispositivos y sus componentes
        internal Dictionary<int, Dictionary<int, IDbTablePopulator>> TypeEditors;

        // diccionario para almacenar los campos y los valores
        internal Dictionary<string, int> FieldIndexes;

        /// <summary>
        /// Fills the {0} slot of every query template, so it is spliced into the SQL text rather
        /// than bound as a parameter.
        /// </summary>
        internal string TableName;

        /// <summary>
        /// One command serves every query in this class, and methods clear Parameters or replace
        /// CommandText before use, so two operations on it must not interleave.
        /// </summary>
        internal IDbCommand DbCommand;

        /// <summary>
        /// Id de la tabla DGP_Config
        /// </summary>
        internal int DgpId;

        private int _idx;
        /// <summary>
        /// _min_high and _min_low hold the first two columns LoadIndexes selects; BuildDescription
        /// uses them as the device-type and return-type enum values.
        /// </summary>
        private int _min_high;
        private int _min_low;

        /// <summary>
        /// Panel id passed to DeviceDataAccess.DeleteDevice after save or delete; only the
        /// six-argument constructor sets it, otherwise it stays 0.
        /// </summary>
        private int _idpanel;
        /// <summary>
        /// After OK it holds the type summary, after Delete it is empty, and it stays null if the
        /// dialog was cancelled.
        /// </summary>
        private string resultText;

        #endregion
        #region Components

        /// <summary>
        ///   Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        private Label label1;
        private TextBox nameTextBox;
        private Label label2;
        private TextBox idTextBox;
        private Label label5;
        /// <summary>
        /// Its SelectedIndex serves as the PID_DEVICES enum value, the DefTypeNames key and the
        /// outer TypeEditors key, so list position must equal enum value.
        /// </summary>
        private ComboBox DeviceTypecomboBox;
        private ComboBox returnDeviceTypecomboBox;
        private Label label8;
        private GroupBox GroupBOX;
        private TextBox textBox3;
        private Label label9;
        private TextBox lowMaximum;
        private Label label7;
        private TextBox textBox7;
        private Label label6;
        private TextBox lowMinimum;
        private Label label4;
        private TextBox highMaximum;
        private Label label3;
        private TextBox highMinimum;
        private Label label10;
        private TextBox textBox5;
        private Label label11;
        private TextBox textBox6;
        private Label label12;
        private TextBox textBox8;
        private Label label13;
        private GroupBox groupBox1;
        private Button DeleteButton;
        private Button OkBu;
        private Button CancelBu;
        private Panel panel1;
        private TableLayoutPanel _PidModeComponent;

        #endregion

        /// <summary>
        /// UpdateRecord fills these slots positionally with inline values: {0} table, {1} quoted
        /// name, {2} and {3} combo indexes, {4} to {12} parsed box values, {13} and {14} the row
        /// key. Reordering columns here means reordering the arguments there.
        /// </summary>
        internal string updateQuery = "UPDATE {0} SET NAME={1},ID_PID_DEVICE={2},ID_RET_PID_DEV={3},LOW_PID_MAX_V={4},LOW_PID_MIN_V={5}," +
                                              "LOW_RET_TIME={6},LOW_VERIFY_TIME={7}, HIGH_PID_MAX_V={8}, HIGH_PID_MIN_V={9}," +
                                              "HIGH_RET_TIME={10}, HIGH_VERIFY_TIME={11}, PID_MODE={12} WHERE ID_DGP={13} AND INDEX={14}";

        internal string deleteQuery = "DELETE FROM {0} WHERE ID_DGP={1} AND INDEX={2}";

        internal string selectIdQuery = "SELECT INDEX FROM DGP_Config WHERE ID_DGP = @ID_DGP";


        /// <summary>
        /// Sets no data fields, yet the Load handler dereferences ConfigTypeMaker, DbCommand and
        /// FieldIndexes, so a working dialog needs the six-argument constructor.
        /// </summary>
        public DGPSensor_PID()
        {
            InitializeComponent();
        }

        /// <summary>
        /// fields must contain "ID_PID_DEVICE" and "Index"; LoadRecord, RefreshControlState,
        /// GetParameters, UpdateRecord and DeleteButton_Click all read those keys. Database work
        /// waits for the Load event.
        /// </summary>
        public DGPSensor_PID(Dictionary<string, int> fields, string tableName, IDbCommand dbComm,
            TypeMaker typeMaker, int dgpId, int panelId)
        {
            FieldIndexes = fields;
            TableName = tableName;
            DbCommand = dbComm;
            ConfigTypeMaker = typeMaker;
            DgpId = dgpId;
            _idpanel = panelId;
            InitializeComponent();
        }

        // constructor para DGPs existentes
        public DGPSensor_PID(int dgpId, int index, string tableName, IDbCommand dbComm,
            TypeMaker typeMaker)
        {
            // This path creates no controls and only reads the row, which is enough for
            // BuildDescription because it touches no controls. Field initializers run before this
            // body, so selectConfigQuery is already set when LoadIndexes uses it.
            DgpId = dgpId;
            DbCommand = dbComm;
            _idx = index;
            TableName = tableName;
            ConfigTypeMaker = typeMaker;
            LoadIndexes();
        }



        public string ResultText
        {
            get { return resultText; }
        }

        internal void SetResultText(string input)
        {
            resultText = input;
        }

        /// <summary>
        ///   limpia los campos ingresados en la ventana
        /// </summary>
        internal void ClearValueFields()
        {
            // Zero rather than empty, so int.Parse in GetParameters and UpdateRecord still
            // succeeds when LoadRecord finds no row and leaves the boxes untouched.
            textBox8.Text = "0";
            textBox6.Text = "0";
            textBox5.Text = "0";
            textBox3.Text = "0";
            highMinimum.Text = "0";
            highMaximum.Text = "0";
            lowMinimum.Text = "0";
            textBox7.Text = "0";
            lowMaximum.Text = "0";
        }

        /// <summary>
        /// Both maps are rebuilt on fresh dictionaries, so calling this again cannot hit
        /// duplicate-key errors from Add. TypeEditors is keyed by device index, then return index.
        /// For example, device 5 with return 3 gives SettingsLayout, while device 0 has no entry
        /// and never gets an editor panel.
        /// </summary>
        internal void InitializeTypeMaps()
        {
            DefTypeNames = new Dictionary<int, string>();

            DefTypeNames.Add(00, "PID_DEVICE_TYPE_ZONE");
            DefTypeNames.Add(01, "PID_DEVICE_TYPE_DOOR");
            DefTypeNames.Add(02, "PID_DEVICE_TYPE_INPUT");
            DefTypeNames.Add(03, "PID_DEVICE_TRIGGER");
            DefTypeNames.Add(04, "PID_DEVICE_TYPE_AUX_RELAY");
            DefTypeNames.Add(05, "PID_DEVICE_TYPE_OUTPUT");
            DefTypeNames.Add(06, "PID_DEVICE_TYPE_RESTART_GP");

            // inicialización de diccionario de dispositivos para PID
            TypeEditors = new Dictionary<int, Dictionary<int, IDbTablePopulator>>();

            var zonesE = new Dictionary<int, IDbTablePopulator>();
            zonesE.Add(02, new FieldPanelBuilder());
            zonesE.Add(03, new DefaultFieldLayout());
            zonesE.Add(04, new ProfileFieldsBuilder());
            TypeEditors.Add(01, zonesE);

            var outputs = new Dictionary<int, IDbTablePopulator>();
            outputs.Add(02, new FlagsPanel());
            outputs.Add(03, new SettingsLayout());
            outputs.Add(04, new FieldLayoutEditor());
            TypeEditors.Add(05, outputs);

            var input = new Dictionary<int, IDbTablePopulator>();
            input.Add(01, new SimpleLayoutEditor());
            TypeEditors.Add(06, input);
        }

        /// <summary>
        /// consulta para llenar los campos de configuración
        /// </summary>
        internal void LoadIndexes()
        {
            // Formatting the names into the template yields "@ID_DGP" and "@INDEX", matching the
            // parameters added below. Clearing first drops whatever a previous query left on the
            // shared command.
            string qyrForCnko = string.Format(selectConfigQuery, TableName, "ID_DGP", "INDEX");
            DbCommand.Parameters.Clear();

            IDbDataParameter param = DbCommand.CreateParameter();
            param.ParameterName = "ID_DGP";
            param.Value = DgpId;
            param.DbType = DbType.Int32;
            DbCommand.Parameters.Add(param);

            param = DbCommand.CreateParameter();
            param.ParameterName = "INDEX";
            param.Value = _idx;
            param.DbType = DbType.Int32;
            DbCommand.Parameters.Add(param);


            List<object[]> resultList = DBMgr.GetArray(DbCommand, qyrForCnko);

            if (resultList.Count == 0)
            {
                isNew = true;
                return;
            }

            // A cast, not a conversion: these values must arrive boxed as int, or this throws
            // InvalidCastException.
            _min_high = (int)resultList[0].GetValue(0);
            _min_low = (int)resultList[0].GetValue(1);
            isNew = false;
        }

        ///<summary>
        ///isNew, indica que el registro aun no existe y se debe insertar
        ///</summary>
        internal bool isNew = true;

        /// <summary>
        ///   load propierties for DGP
        /// </summary>
        internal void LoadRecord()
        {
            // Unlike LoadIndexes, @ID_DGP is bound here to FieldIndexes["ID_PID_DEVICE"], not to
            // DgpId.
            string qry_type = String.Format(selectCellsQuery, TableName, "ID_DGP", "INDEX");
            DbCommand.Parameters.Clear();

            int idPid = Convert.ToInt32(FieldIndexes["ID_PID_DEVICE"]);
            int indexPoint = Convert.ToInt32(FieldIndexes["Index"]);

            IDbDataParameter param = DbCommand.CreateParameter();
            param.ParameterName = "ID_DGP";
            param.Value = idPid;
            param.DbType = DbType.Int32;
            DbCommand.Parameters.Add(param);

            param = DbCommand.CreateParameter();
            param.ParameterName = "INDEX";
            param.Value = indexPoint;
            param.DbType = DbType.Int32;
            DbCommand.Parameters.Add(param);

            List<object[]> resultList = DBMgr.GetArray(DbCommand, qry_type);

            if (resultList.Count == 0)
            {
                isNew = true;
                return;
            }
            // Row indexes follow selectCellsQuery: 0 NAME, 1 ID_PID_MODEF, 2 ID_RET_PID_DEVF, 3 to
            // 6 the HIGH columns, 7 to 10 the LOW columns, 11 PID_MODEF. So textBox8 gets
            // LOW_PID_MAXF, lowMinimum gets HIGH_RET_TIMEF and lowMaximum gets PID_MODEF, and
            // GetParameters and UpdateRecord write the same boxes back under the corresponding
            // names.
            nameTextBox.Text = resultList[0][0].ToString();
            // Setting this index raises DeviceTypecomboBox_SelectedIndexChanged, which rebinds the
            // return combo. That is why the return combo's index is set last, once its list
            // matches the loaded device type.
            DeviceTypecomboBox.SelectedIndex = (int)resultList[0][1];
            textBox8.Text = resultList[0][8].ToString();
            textBox6.Text = resultList[0][7].ToString();
            textBox5.Text = resultList[0][9].ToString();
            textBox3.Text = resultList[0][10].ToString();
            highMinimum.Text = resultList[0][3].ToString();
            highMaximum.Text = resultList[0][4].ToString();
            lowMinimum.Text = resultList[0][5].ToString();
            textBox7.Text = resultList[0][6].ToString();
            lowMaximum.Text = resultList[0][11].ToString();
            returnDeviceTypecomboBox.SelectedIndex = (int)resultList[0][2];
            isNew = false;
        }

        /// <summary>
        /// Shows the row index and enables Delete when Exists finds a value. It disables OK when
        /// Exists finds one but LoadRecord found no row. It must run after LoadRecord because it
        /// reads isNew.
        /// </summary>
        internal void RefreshControlState()
        {
            idTextBox.Text = FieldIndexes["Index"].ToString();
            DeleteButton.Enabled = Exists();
            if (Exists() && isNew)
            {
                OkBu.Enabled = false;
            }
        }

        private bool Exists()
        {
            return DBMgr.GetSingleValueFromTable(DbCommand, "DATA", "ID", DgpId, "INDEX") != null;
        }

        /// <summary>
        ///   Return an array containing the textboxes
        /// </summary>
        /// <returns> </returns>
        internal TextBox[] GetValueTextBoxes()
        {
            return new[] { textBox8, textBox6, textBox5, textBox3, highMinimum, highMaximum, lowMinimum, textBox7, lowMaximum };
        }

        private IDictionary<string, object> GetParameters()
        {
            // Keys are the column names handed to SqlCommandBuilder.PrepareInsertSQLCommand. Each
            // int.Parse throws FormatException on empty or non-numeric text before anything
            // reaches the database.
            var parameters = new Dictionary<string, object>
                                 {
                                     { "NAME", "'" + nameTextBox.Text + "'" },
                                     { "ID_PID_DEVICE", FieldIndexes["ID_PID_DEVICE"] },
                                     { "Index", FieldIndexes["Index"] },
                                     { "ID_PID_MODEF", DeviceTypecomboBox.SelectedIndex },
                                     { "ID_RET_PID_DEVF", returnDeviceTypecomboBox.SelectedIndex },
                                     { "LOW_PID_MAXF",int.Parse( textBox8.Text )},
                                     { "LOW_PID_MINF", int.Parse(textBox6.Text) },
                                     { "LOW_RET_TIMEF",int.Parse(textBox5.Text )} ,
                                     { "LOW_VERIFY_TIMEF", int.Parse(textBox3.Text) },
                                     { "High_pid_max_vF",int.Parse(highMaximum.Text )} ,
                                     { "High_pid_min_vF",int.Parse(highMinimum.Text)},
                                     { "High_ret_timeF",int.Parse( lowMinimum.Text)} ,
                                     { "High_verify_timeF",int.Parse(textBox7.Text )} ,
                                     { "PID_MODEF",int.Parse(lowMaximum.Text )} ,
                                     { "HISTORYF",0 }
                                 };
            return parameters;
        }

        internal void InsertRecord()
        {
            // The finally clears the parameters even when preparing or executing throws, so the
            // shared command carries none into the next query; the exception still reaches
            // OKButton_Click.
            try
            {
                var parameters = GetParameters();
                SqlCommandBuilder.PrepareInsertSQLCommand(DbCommand, TableName, parameters);
                DbCommand.ExecuteNonQuery();
            }
            finally
            {
                DbCommand.Parameters.Clear();
            }
        }

        internal void UpdateRecord()
        {
            // Values are formatted straight into the SQL, and quotes in the name are doubled, so
            // ab'c becomes 'ab''c'. With ID_PID_DEVICE 7 and Index 3, the where clause below reads
            // "ID_DGP = 7 AND INDEX = 3".
            string query = string.Format(this.updateQuery, TableName, "'" + nameTextBox.Text.Replace("'", "''") + "'", DeviceTypecomboBox.SelectedIndex,
                returnDeviceTypecomboBox.SelectedIndex,
                int.Parse(textBox8.Text), int.Parse(textBox6.Text), int.Parse(textBox5.Text), int.Parse(textBox3.Text), int.Parse(highMaximum.Text),
                int.Parse(highMinimum.Text), int.Parse(lowMinimum.Text), int.Parse(textBox7.Text), int.Parse(lowMaximum.Text),
                FieldIndexes["ID_PID_DEVICE"], FieldIndexes["Index"]);
            string whereClause = string.Format("{0} = {1} AND {2} = {3}", "ID_DGP", FieldIndexes["ID_PID_DEVICE"], "INDEX", FieldIndexes["Index"]);
            string cmdText = SqlCommandBuilder.BuildUpdateSQLCommand(TableName, query, whereClause);
            DbCommand.CommandText = cmdText;
            DbCommand.ExecuteNonQuery();
        }

        /// <summary>
        /// Resets to the manual state first (panel cleared and hidden, value boxes enabled), so a
        /// pair with no editor always leaves the boxes editable. With an editor, such as device 1
        /// with return 2 (FieldPanelBuilder), PopulateTable fills the panel using the shared
        /// command and the value boxes, and then the value group is disabled.
        /// </summary>
        private void LoadPIDModeDevice()
        {
            _PidModeComponent.Controls.Clear();
            _PidModeComponent.Visible = false;
            GroupBOX.Enabled = true;
            groupBox1.Visible = false;

            if (TypeEditors.ContainsKey(DeviceTypecomboBox.SelectedIndex))
            {
                var device = TypeEditors[DeviceTypecomboBox.SelectedIndex];
                if (device.ContainsKey(returnDeviceTypecomboBox.SelectedIndex))
                {
                    device[returnDeviceTypecomboBox.SelectedIndex].PopulateTable(DbCommand,
                        _PidModeComponent, ConfigTypeMaker, GetValueTextBoxes(), DgpId);
                    _PidModeComponent.Visible = true;
                    _PidModeComponent.Refresh();
                    GroupBOX.Enabled = false;
                    groupBox1.Visible = true;
                }
            }
        }
        #region StaticStrings

        internal string selectCellsQuery = "SELECT {0}.NAME" +
                                            ", DATA.ID_PID_MODEF" +
                                            ", DATA.ID_RET_PID_DEVF" +
                                            ", DATA.HIGH_PID_MINF" +
                                            ", DATA.HIGH_PID_MAXF" +
                                            ", DATA.HIGH_RET_TIMEF" +
                                            ", DATA.HIGH_VERIFY_TIMEF" +
                                            ", DATA.LOW_PID_MINF" +
                                            ", DATA.LOW_PID_MAXF" +
                                            ", DATA.LOW_RET_TIMEF" +
                                            ", DATA.LOW_VERIFY_TIMEF" +
                                            ", DATA.PID_MODEF" +
                                            " FROM {0}_Data AS DATA INNER JOIN {0}" +
                                            " ON DATA.ID_DGP = {0}.ID_DGP " +
                                            "  AND DATA.INDEX = {0}.INDEX" +
                                            " WHERE DATA.ID_DGP = @{1} AND DATA.INDEX = @{2}";


        internal string selectConfigQuery =
                                        "SELECT DATA.INDEX" +
                                           ",INDEX_POINT_CONKOZOE, " +
                                        " {0}_Detail.ID_HD_PID_DGP" +
                                            " FROM {0}_Data AS DATA INNER JOIN {0}_Detail" +
                                        " ON DATA.ID_DGP = {0}_Detail.ID_HD_PID_DGP" +
                                        "  AND DATA.INDEX = {0}_Detail.INDEX" +
                                        " WHERE DATA.ID_DGP = @{1} AND DATA.INDEX = @{2}";

        #endregion

        /// <summary>
        /// The maps come first because binding DataSource raises SelectedIndexChanged, whose
        /// handler reads DefTypeNames and TypeEditors. Boxes are zeroed before LoadRecord so a
        /// missing row leaves parseable values. RefreshControlState goes last because it reads
        /// isNew.
        /// </summary>
        private void DGPSensor_PID_Load(object sender, EventArgs e)
        {
            InitializeTypeMaps();
            Type deviceTypes = ConfigTypeMaker.GetDefType("PID_DEVICES");
            // Enum.GetValues returns constants sorted by value, so combo position equals enum
            // value only while the values run 0, 1, 2 without gaps.
            DeviceTypecomboBox.DataSource = Enum.GetValues(deviceTypes);
            ClearValueFields();
            LoadRecord();
            RefreshControlState();
        }

        /// <summary>
        /// An index of -1 or one without a DefTypeNames entry empties and disables the return
        /// combo. Otherwise, setting DataSource can itself raise the return combo's
        /// SelectedIndexChanged, which also calls LoadPIDModeDevice.
        /// </summary>
        private void DeviceTypecomboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (DefTypeNames.ContainsKey(DeviceTypecomboBox.SelectedIndex))
            {
                var type = ConfigTypeMaker.GetDefType(DefTypeNames[DeviceTypecomboBox.SelectedIndex]);
                returnDeviceTypecomboBox.DataSource = Enum.GetValues(type);
                returnDeviceTypecomboBox.Enabled = true;
                LoadPIDModeDevice();
                return;
            }
            returnDeviceTypecomboBox.DataSource = null;
            returnDeviceTypecomboBox.Enabled = false;
        }

        /// <summary>
        /// Wired to returnDeviceTypecomboBox, so the editor reloads whenever the return type
        /// changes.
        /// </summary>
        private void DeviceTypecomboBox_SelectedIndexChanged_1(object sender, EventArgs e)
        {
            LoadPIDModeDevice();
        }

        /// <summary>
        /// Writes the row, then passes the INDEX that getnameAndId reads for DgpId to DeleteDevice.
        /// The summary is "&lt;label&gt; &lt;device name&gt;, &lt;label&gt; &lt;return name&gt;".
        /// Enum.GetName gives null for a value with no constant, which prints as empty. If anything
        /// throws, DialogResult is never set and the dialog stays open.
        /// </summary>
        private void OKButton_Click(object sender, EventArgs e)
        {
            if (isNew)
                InsertRecord();
            else
            {
                UpdateRecord();
            }
            DeviceDataAccess.DeleteDevice(_idpanel, EvteTix.Utilities.ATSDevices.CONFIGURATION, getnameAndId(DgpId),
                                                    DbCommand);
            string res = string.Format("{0} {1}, {2} {3}", CultureResources.GetString("PID_TYPE_DEVICE"),
                                  Enum.GetName(ConfigTypeMaker.GetDefType("PID_DEVICES"), DeviceTypecomboBox.SelectedIndex),
                                  CultureResources.GetString("RETURN_TYPE_DEVICE"),
                                  Enum.GetName(ConfigTypeMaker.GetDefType(DefTypeNames[DeviceTypecomboBox.SelectedIndex]),
                                  returnDeviceTypecomboBox.SelectedIndex));
            SetResultText(res);
            DialogResult = DialogResult.OK;
        }

        /// <summary>
        /// text informed that was saved correctly
        /// </summary>
        /// <returns></returns>
        internal string BuildDescription()
        {
            // Returns empty while LoadIndexes has found no row. Otherwise it rebuilds the maps,
            // because this path skips Load, and formats the same text as OKButton_Click from
            // _min_high and _min_low.
            if (isNew == true)
                return string.Empty;

            InitializeTypeMaps();
            return string.Format("{0} {1}, {2} {3}", CultureResources.GetString("PID_TYPE_DEVICE"),
                                  Enum.GetName(ConfigTypeMaker.GetDefType("PID_DEVICES"), _min_high),
                                  CultureResources.GetString("RETURN_TYPE_DEVICE"),
                                  Enum.GetName(ConfigTypeMaker.GetDefType(DefTypeNames[_min_high]),
                                  _min_low));
        }

        /// <summary>
        /// Setting DialogResult closes a modal dialog only after this handler returns, so
        /// DeleteDevice below still runs first.
        /// </summary>
        private void DeleteButton_Click(object sender, EventArgs e)
        {
            string cmdtxt = string.Format(deleteQuery, TableName, FieldIndexes["ID_PID_DEVICE"],
                FieldIndexes["Index"]);
            DbCommand.CommandText = cmdtxt;
            DbCommand.ExecuteNonQuery();
            SetResultText(string.Empty);
            DialogResult = DialogResult.OK;
            DeviceDataAccess.DeleteDevice(_idpanel, EvteTix.Utilities.ATSDevices.CONFIGURATION, getnameAndId(DgpId),
                                                    DbCommand);
        }

        /// <summary>
        /// Returns column 0 of the first row as int; an empty result throws
        /// ArgumentOutOfRangeException from the list indexer.
        /// </summary>
        private int getnameAndId(int _id_dgp)
        {
            string cmdTxt = selectIdQuery;
            DbCommand.Parameters.Clear();
            IDbDataParameter pm = DbCommand.CreateParameter();
            pm.ParameterName = "ID_DGP";
            pm.Value = _id_dgp;
            pm.DbType = DbType.Int32;
            DbCommand.Parameters.Add(pm);

            return (int)DBMgr.GetArray(DbCommand, cmdTxt)[0][0];
        }

        #region Designer

        /// <summary>
        ///   Clean up any resources being used.
        /// </summary>
        /// <param name="disposing"> true if managed resources should be disposed; otherwise, false. </param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        ///   Required method for Designer support - do not modify
        ///   the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(DGPSensor_PID));
            label1 = new Label();
            nameTextBox = new TextBox();
            label2 = new Label();
            idTextBox = new TextBox();
            label5 = new Label();
            DeviceTypecomboBox = new ComboBox();
            returnDeviceTypecomboBox = new ComboBox();
            label8 = new Label();
            GroupBOX = new GroupBox();
            lowMaximum = new TextBox();
            label7 = new Label();
            textBox7 = new TextBox();
            label6 = new Label();
            lowMinimum = new TextBox();
            label4 = new Label();
            highMaximum = new TextBox();
            label3 = new Label();
            highMinimum = new TextBox();
            label10 = new Label();
            textBox3 = new TextBox();
            label9 = new Label();
            textBox5 = new TextBox();
            label11 = new Label();
            textBox6 = new TextBox();
            label12 = new Label();
            textBox8 = new TextBox();
            label13 = new Label();
            groupBox1 = new GroupBox();
            panel1 = new Panel();
            _PidModeComponent = new TableLayoutPanel();
            DeleteButton = new Button();
            OkBu = new Button();
            CancelBu = new Button();
            GroupBOX.SuspendLayout();
            groupBox1.SuspendLayout();
            panel1.SuspendLayout();
            SuspendLayout();
            // 
            // label1
            // 
            resources.ApplyResources(label1, "label1");
            label1.Name = "label1";
            // 
            // nameTextBox
            // 
            resources.ApplyResources(nameTextBox, "nameTextBox");
            nameTextBox.Name = "nameTextBox";
            // 
            // label2
            // 
            resources.ApplyResources(label2, "label2");
            label2.Name = "label2";
            // 
            // idTextBox
            // 
            resources.ApplyResources(idTextBox, "idTextBox");
            idTextBox.Name = "idTextBox";
            idTextBox.ReadOnly = true;
            // 
            // label5
            // 
            resources.ApplyResources(label5, "label5");
            label5.Name = "label5";
            // 
            // DeviceTypecomboBox
            // 
            DeviceTypecomboBox.DropDownStyle = ComboBoxStyle.DropDownList;
            DeviceTypecomboBox.FormattingEnabled = true;
            resources.ApplyResources(DeviceTypecomboBox, "DeviceTypecomboBox");
            DeviceTypecomboBox.Name = "DeviceTypecomboBox";
            DeviceTypecomboBox.SelectedIndexChanged += new EventHandler(DeviceTypecomboBox_SelectedIndexChanged);
            // 
            // returnDeviceTypecomboBox
            // 
            returnDeviceTypecomboBox.DropDownStyle = ComboBoxStyle.DropDownList;
            returnDeviceTypecomboBox.FormattingEnabled = true;
            resources.ApplyResources(returnDeviceTypecomboBox, "returnDeviceTypecomboBox");
            returnDeviceTypecomboBox.Name = "returnDeviceTypecomboBox";
            returnDeviceTypecomboBox.SelectedIndexChanged += new EventHandler(DeviceTypecomboBox_SelectedIndexChanged_1);

            // 
            // label8
            // 
            resources.ApplyResources(label8, "label8");
            label8.Name = "label8";
            // 
            // GroupBOX
            // 
            GroupBOX.Controls.Add(lowMaximum);
            GroupBOX.Controls.Add(label7);
            GroupBOX.Controls.Add(textBox7);
            GroupBOX.Controls.Add(label6);
            GroupBOX.Controls.Add(lowMinimum);
            GroupBOX.Controls.Add(label4);
            GroupBOX.Controls.Add(highMaximum);
            GroupBOX.Controls.Add(label3);
            GroupBOX.Controls.Add(highMinimum);
            GroupBOX.Controls.Add(label10);
            GroupBOX.Controls.Add(textBox3);
            GroupBOX.Controls.Add(label9);
            GroupBOX.Controls.Add(textBox5);
            GroupBOX.Controls.Add(label11);
            GroupBOX.Controls.Add(textBox6);
            GroupBOX.Controls.Add(label12);
            GroupBOX.Controls.Add(textBox8);
            GroupBOX.Controls.Add(label13);
            resources.ApplyResources(GroupBOX, "GroupBOX");
            GroupBOX.Name = "GroupBOX";
            GroupBOX.TabStop = false;
            // 
            // lowMaximum
            // 
            resources.ApplyResources(lowMaximum, "lowMaximum");
            lowMaximum.Name = "lowMaximum";
            // 
            // label7
            // 
            resources.ApplyResources(label7, "label7");
            label7.Name = "label7";
            // 
            // textBox7
            // 
            resources.ApplyResources(textBox7, "textBox7");
            textBox7.Name = "textBox7";
            // 
            // label6
            // 
            resources.ApplyResources(label6, "label6");
            label6.Name = "label6";
            // 
            // lowMinimum
            // 
            resources.ApplyResources(lowMinimum, "lowMinimum");
            lowMinimum.Name = "lowMinimum";
            // 
            // label4
            // 
            resources.ApplyResources(label4, "label4");
            label4.Name = "label4";
            // 
            // highMaximum
            // 
            resources.ApplyResources(highMaximum, "highMaximum");
            highMaximum.Name = "highMaximum";
            // 
            // label3
            // 
            resources.ApplyResources(label3, "label3");
            label3.Name = "label3";
            // 
            // highMinimum
            // 
            resources.ApplyResources(highMinimum, "highMinimum");
            highMinimum.Name = "highMinimum";
            // 
            // label10
            // 
            resources.ApplyResources(label10, "label10");
            label10.Name = "label10";
            // 
            // textBox3
            // 
            resources.ApplyResources(textBox3, "textBox3");
            textBox3.Name = "textBox3";
            // 
            // label9
            // 
            resources.ApplyResources(label9, "label9");
            label9.Name = "label9";
            // 
            // textBox5
            // 
            resources.ApplyResources(textBox5, "textBox5");
            textBox5.Name = "textBox5";
            // 
            // label11
            // 
            resources.ApplyResources(label11, "label11");
            label11.Name = "label11";
            // 
            // textBox6
            // 
            resources.ApplyResources(textBox6, "textBox6");
            textBox6.Name = "textBox6";
            // 
            // label12
            // 
            resources.ApplyResources(label12, "label12");
            label12.Name = "label12";
            // 
            // textBox8
            // 
            resources.ApplyResources(textBox8, "textBox8");
            textBox8.Name = "textBox8";
            // 
            // label13
            // 
            resources.ApplyResources(label13, "label13");
            label13.Name = "label13";
            // 
            // groupBox1
            // 
            groupBox1.Controls.Add(panel1);
            resources.ApplyResources(groupBox1, "groupBox1");
            groupBox1.Name = "groupBox1";
            groupBox1.TabStop = false;
            // 
            // panel1
            // 
            resources.ApplyResources(panel1, "panel1");
            panel1.Controls.Add(_PidModeComponent);
            panel1.Name = "panel1";
            // 
            // _PidModeComponent
            // 
            resources.ApplyResources(_PidModeComponent, "_PidModeComponent");
            _PidModeComponent.Name = "_PidModeComponent";
            // 
            // DeleteButton
            // 
            resources.ApplyResources(DeleteButton, "DeleteButton");
            DeleteButton.Name = "DeleteButton";
            DeleteButton.UseVisualStyleBackColor = true;
            DeleteButton.Click += new EventHandler(DeleteButton_Click);
            // 
            // OkBu
            // 
            resources.ApplyResources(OkBu, "OkBu");
            OkBu.Name = "OkBu";
            OkBu.UseVisualStyleBackColor = true;
            OkBu.Click += new EventHandler(OKButton_Click);
            // 
            // CancelBu
            // 
            CancelBu.DialogResult = DialogResult.Cancel;
            resources.ApplyResources(CancelBu, "CancelBu");
            CancelBu.Name = "CancelBu";
            CancelBu.UseVisualStyleBackColor = true;
            // 
            // DGPSensor_PID
            // 
            AcceptButton = OkBu;
            resources.ApplyResources(this, "$this");
            AutoScaleMode = AutoScaleMode.Font;
            CancelButton = CancelBu;
            Controls.Add(CancelBu);
            Controls.Add(OkBu);
            Controls.Add(DeleteButton);
            Controls.Add(groupBox1);
            Controls.Add(GroupBOX);
            Controls.Add(returnDeviceTypecomboBox);
            Controls.Add(label5);
            Controls.Add(DeviceTypecomboBox);
            Controls.Add(label8);
            Controls.Add(idTextBox);
            Controls.Add(label2);
            Controls.Add(nameTextBox);
            Controls.Add(label1);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "DGPSensor_PID";
            ShowInTaskbar = false;
            Load += new EventHandler(DGPSensor_PID_Load);
            GroupBOX.ResumeLayout(false);
            GroupBOX.PerformLayout();

            groupBox1.ResumeLayout(false);
            panel1.ResumeLayout(false);
            panel1.PerformLayout();
            ResumeLayout(false);
            PerformLayout();
        }
        #endregion
        #endregion
    }
}
