/*
 * Runs a dialog that edits one macro-state record made of five condition slots and three AND/OR
 * choices. Each slot has a logic-kind combo, a dependent property combo and a NOT checkbox. The
 * constructor reads three lookup tables keyed by panelID. LoadData must be called next: it binds
 * the enum lists, fills each slot from the record keyed by id, and sets the radio buttons. Each
 * logic combo keeps its property combo in Tag, and the SelectedIndexChanged handlers use that link
 * to swap property lists. SaveData writes everything back through the same shared command, and a
 * paint handler draws connector arrows between the controls.
 */
namespace Classic.ConfigurationControl.Classic.Editor
{
    using global::Classic.Config;
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Data;
    using System.Drawing;
    using System.Drawing.Drawing2D;
    using System.Windows.Forms;
    using ZalvaRel.Configuration;

    public class BaseMacroLogicEditor : Form
    {
        readonly TypeMaker typeMaker;

        /// <summary>
        /// Every query and write in this form goes through this one command, and each write
        /// overwrites its CommandText before executing.
        /// </summary>
        readonly IDbCommand dbCommand;

        /// <summary>
        /// Key of the macro-state record being edited; load and save queries substitute it for
        /// their {0} or {3} placeholder.
        /// </summary>
        readonly int id;

        /// <summary>
        /// Substituted into the lookup-table queries in CreateTable, so the property lists depend
        /// on the panel rather than on the record.
        /// </summary>
        readonly int panelID;

        /// <summary>
        /// IDs 0 through 255 with no extra row; it backs a property combo whenever the matching
        /// logic combo is at index 0.
        /// </summary>
        readonly DataTable bytePropertyTable;

        /// <summary>
        /// Row 0 is the localized System entry, followed by IDs 1 through 255; it backs slots 1 to
        /// 4 when their logic combo is at a nonzero index.
        /// </summary>
        readonly DataTable textPropertyTable;

        /// <summary>
        /// Same shape as textPropertyTable but built from numberPropertySQL; only slot 5 uses it.
        /// </summary>
        readonly DataTable numberPropertyTable;

        private IContainer components ;

        private TableLayoutPanel tableLayoutPanel1;

        private ComboBox otherPropertyCB1;

        private CheckBox notCB1;

        private ComboBox passablePropertyCB;

        private ComboBox otherPropertyCB2;

        private CheckBox notCB2;

        private ComboBox dynLenPropertyCB;

        private CheckBox notCB3;

        private CheckBox notCB4;

        private Panel logicLine1;

        private RadioButton andRB1;

        private RadioButton orRB1;

        private Panel logicLine2;

        private RadioButton andRB2;

        private RadioButton orRB2;

        private Panel logicLine3;

        private RadioButton andRB3;

        private RadioButton orRB3;

        private ComboBox newSpriteCB;

        private CheckBox notCB5;

        private Label customLabel;

        private Label sysLabel;

        private Label propertyLabel;

        private ComboBox otherPropertyCB3;

        private ComboBox otherPropertyCB4;

        private ComboBox otherPropertyCB5;

        private ComboBox otherPropertyCB6;

        private ComboBox otherPropertyCB7;

        /// <summary>
        /// Returns slot 1's logic index, property value and NOT flag in that column order, which
        /// LoadComboBox reads as row[0], row[1] and row[2]; the other slot queries differ only in
        /// column number.
        /// </summary>
        internal string loadSlot1Query = "SELECT [" + CN.StateForMacroSet_OtherProperty1 + "], ["

                                                + CN.StateForMacroSet_OtherPropertyValue1 + "], ["

                                                + CN.StateForMacroSet_OtherProperty1_Not + "] from ["

                                                + CN.StateForMacroSet_TableName + "] where ["

                                                + CN.StateForMacroSet_ID + "] = {0}";

        internal string loadSlot2Query = "SELECT [" + CN.StateForMacroSet_OtherProperty2 + "], ["

                                                + CN.StateForMacroSet_OtherPropertyValue2 + "], ["

                                                + CN.StateForMacroSet_OtherProperty2_Not + "] from ["

                                                + CN.StateForMacroSet_TableName + "] where ["

                                                + CN.StateForMacroSet_ID + "] = {0}";

        internal string loadSlot3Query = "SELECT [" + CN.StateForMacroSet_OtherProperty3 + "], ["

                                                + CN.StateForMacroSet_OtherPropertyValue3 + "], ["

                                                + CN.StateForMacroSet_OtherProperty3_Not + "] from ["

                                                + CN.StateForMacroSet_TableName + "] where ["

                                                + CN.StateForMacroSet_ID + "] = {0}";

        internal string loadSlot4Query = "SELECT [" + CN.StateForMacroSet_OtherProperty4 + "], ["

                                                + CN.StateForMacroSet_OtherPropertyValue4 + "], ["

                                                + CN.StateForMacroSet_OtherProperty4_Not + "] from ["

                                                + CN.StateForMacroSet_TableName + "] where ["

                                                + CN.StateForMacroSet_ID + "] = {0}";

        internal string loadSlot5Query = "SELECT [" + CN.StateForMacroSet_OtherProperty5 + "], ["

                                                + CN.StateForMacroSet_OtherPropertyValue5 + "], ["

                                                + CN.StateForMacroSet_OtherProperty5_Not + "] from ["

                                                + CN.StateForMacroSet_TableName + "] where ["

                                                + CN.StateForMacroSet_ID + "] = {0}";

        /// <summary>
        /// The three columns come back as row[0] to row[2] in LoadData, where nonzero means AND and
        /// null or zero means OR.
        /// </summary>
        internal string loadSettingsQuery = "select [" + CN.StateForMacroSet_OtherProperty1

                                               + "], [" + CN.StateForMacroSet_OtherProperty2 + "], ["

                                               + CN.StateForMacroSet_OtherProperty3 + "] from ["

                                               + CN.StateForMacroSet_TableName + "] where ["

                                               + CN.StateForMacroSet_ID + "] = {0}";

        internal string saveSlot1Query = "";

        internal string saveSlot2Query = "";

        internal string saveSlot3Query = "";

        internal string saveSlot4Query = "";

        /// <summary>
        /// Placeholders are the three logic flags followed by id, matching the argument order in
        /// SaveData.
        /// </summary>
        internal string saveSettingsQuery = "INSERT INTO " + CN.TB_StateForMacroSet + "(" + CN.StateForMacroSet_OtherProperty1

                                    + " , " + CN.StateForMacroSet_OtherProperty2 + " , "

                                    + CN.StateForMacroSet_OtherProperty3 + " ," + CN.StateForMacroSet_ID + ") VALUES ( {0} , {1} , {2} , {3})";

        internal string saveSlot5Query = "";

        /// <summary>
        /// The unioned constant row has an ID above 255, so CreateTable's 0 to 255 loop never
        /// copies it into the table.
        /// </summary>
        readonly string lineTableSQLDesign = "select [" + CN.TypeLine_ID + "] ,[" + CN.TypeLine_LineDesc + "] from ["

                                             + CN.TB_LineDesign + "] where ["

                                             + CN.SpriteList_MapID + "] = {0} union select 10007,N'" + CultureResources.GetString("System") + "'";

        /// <summary>
        /// Both {0} placeholders receive the same panelID, and the result merges sprite and
        /// line-design IDs into one ID-to-name list.
        /// </summary>
        readonly string allSpriteName = "select [" + CN.SpriteList_ID + "] ,[" + CN.SpriteList_SpriteName + "] from ["

                                        + CN.TB_SpriteList + "] where ["

                                        + CN.SpriteList_MapID + "] = {0} "

                                        + "union select [" + CN.TypeLine_ID + "] ,[" + CN.TypeLine_LineDesc + "] from ["

                                        + CN.TB_LineDesign + "] where ["

                                        + CN.SpriteList_MapID + "] = {0} "

                                        + "order by " + CN.SpriteList_ID + "";

        /// <summary>
        /// CreateTable fills {0} with panelID and reads only the first two columns as ID and name.
        /// </summary>
        readonly string numberPropertySQL = "SELECT [" + CN.StateForMacroSet_OtherProperty6 + "], ["

                                                + CN.StateForMacroSet_OtherPropertyValue6 + "], ["

                                                + CN.StateForMacroSet_OtherProperty6_Not + "] from ["

                                                + CN.StateForMacroSet_TableName + "] where ["

                                                + CN.StateForMacroSet_ID + "] = {0}";

        protected override void Dispose(bool disposing)
        {
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows 窗体设计器生成的代码

        /// <summary>
        /// 设计器支持所需的方法 - 不要
        /// 使用代码编辑器修改此方法的内容。
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(BaseMacroLogicEditor));
            this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
            this.passablePropertyCB = new System.Windows.Forms.ComboBox();
            this.otherPropertyCB2 = new System.Windows.Forms.ComboBox();
            this.notCB2 = new System.Windows.Forms.CheckBox();
            this.otherPropertyCB1 = new System.Windows.Forms.ComboBox();
            this.notCB1 = new System.Windows.Forms.CheckBox();
            this.dynLenPropertyCB = new System.Windows.Forms.ComboBox();
            this.notCB3 = new System.Windows.Forms.CheckBox();
            this.logicLine1 = new System.Windows.Forms.Panel();
            this.andRB1 = new System.Windows.Forms.RadioButton();
            this.orRB1 = new System.Windows.Forms.RadioButton();
            this.logicLine2 = new System.Windows.Forms.Panel();
            this.andRB2 = new System.Windows.Forms.RadioButton();
            this.orRB2 = new System.Windows.Forms.RadioButton();
            this.logicLine3 = new System.Windows.Forms.Panel();
            this.andRB3 = new System.Windows.Forms.RadioButton();
            this.orRB3 = new System.Windows.Forms.RadioButton();
            this.newSpriteCB = new System.Windows.Forms.ComboBox();
            this.notCB5 = new System.Windows.Forms.CheckBox();
            this.customLabel = new System.Windows.Forms.Label();
            this.sysLabel = new System.Windows.Forms.Label();
            this.propertyLabel = new System.Windows.Forms.Label();
            this.notCB4 = new System.Windows.Forms.CheckBox();
            this.otherPropertyCB3 = new System.Windows.Forms.ComboBox();
            this.otherPropertyCB4 = new System.Windows.Forms.ComboBox();
            this.otherPropertyCB5 = new System.Windows.Forms.ComboBox();
            this.otherPropertyCB6 = new System.Windows.Forms.ComboBox();
            this.otherPropertyCB7 = new System.Windows.Forms.ComboBox();
            this.tableLayoutPanel1.SuspendLayout();
            this.logicLine1.SuspendLayout();
            this.logicLine2.SuspendLayout();
            this.logicLine3.SuspendLayout();
            this.SuspendLayout();
            // 
            // tableLayoutPanel1
            // 
            resources.ApplyResources(this.tableLayoutPanel1, "tableLayoutPanel1");
            this.tableLayoutPanel1.Controls.Add(this.passablePropertyCB, 0, 4);
            this.tableLayoutPanel1.Controls.Add(this.otherPropertyCB2, 0, 2);
            this.tableLayoutPanel1.Controls.Add(this.notCB2, 2, 2);
            this.tableLayoutPanel1.Controls.Add(this.otherPropertyCB1, 0, 1);
            this.tableLayoutPanel1.Controls.Add(this.notCB1, 2, 1);
            this.tableLayoutPanel1.Controls.Add(this.dynLenPropertyCB, 0, 3);
            this.tableLayoutPanel1.Controls.Add(this.notCB3, 2, 3);
            this.tableLayoutPanel1.Controls.Add(this.logicLine1, 3, 1);
            this.tableLayoutPanel1.Controls.Add(this.logicLine2, 4, 2);
            this.tableLayoutPanel1.Controls.Add(this.logicLine3, 5, 3);
            this.tableLayoutPanel1.Controls.Add(this.newSpriteCB, 0, 6);
            this.tableLayoutPanel1.Controls.Add(this.notCB5, 2, 6);
            this.tableLayoutPanel1.Controls.Add(this.customLabel, 0, 0);
            this.tableLayoutPanel1.Controls.Add(this.sysLabel, 1, 0);
            this.tableLayoutPanel1.Controls.Add(this.propertyLabel, 0, 5);
            this.tableLayoutPanel1.Controls.Add(this.notCB4, 2, 4);
            this.tableLayoutPanel1.Controls.Add(this.otherPropertyCB3, 1, 1);
            this.tableLayoutPanel1.Controls.Add(this.otherPropertyCB4, 1, 2);
            this.tableLayoutPanel1.Controls.Add(this.otherPropertyCB5, 1, 3);
            this.tableLayoutPanel1.Controls.Add(this.otherPropertyCB6, 1, 4);
            this.tableLayoutPanel1.Controls.Add(this.otherPropertyCB7, 1, 6);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            this.tableLayoutPanel1.Paint += new System.Windows.Forms.PaintEventHandler(this.MacroLogicEditor_Paint);
            // 
            // passablePropertyCB
            // 
            this.passablePropertyCB.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.passablePropertyCB.FormattingEnabled = true;
            resources.ApplyResources(this.passablePropertyCB, "passablePropertyCB");
            this.passablePropertyCB.Name = "passablePropertyCB";
            this.passablePropertyCB.SelectedIndexChanged += new System.EventHandler(this.OtherCB_SelectedIndexChanged);
            // 
            // otherPropertyCB2
            // 
            this.otherPropertyCB2.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.otherPropertyCB2.FormattingEnabled = true;
            resources.ApplyResources(this.otherPropertyCB2, "otherPropertyCB2");
            this.otherPropertyCB2.Name = "otherPropertyCB2";
            this.otherPropertyCB2.SelectedIndexChanged += new System.EventHandler(this.OtherCB_SelectedIndexChanged);
            // 
            // notCB2
            // 
            resources.ApplyResources(this.notCB2, "notCB2");
            this.notCB2.Name = "notCB2";
            this.notCB2.UseVisualStyleBackColor = true;
            // 
            // otherPropertyCB1
            // 
            this.otherPropertyCB1.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.otherPropertyCB1.FormattingEnabled = true;
            resources.ApplyResources(this.otherPropertyCB1, "otherPropertyCB1");
            this.otherPropertyCB1.Name = "otherPropertyCB1";
            this.otherPropertyCB1.SelectedIndexChanged += new System.EventHandler(this.OtherCB_SelectedIndexChanged);
            // 
            // notCB1
            // 
            resources.ApplyResources(this.notCB1, "notCB1");
            this.notCB1.Name = "notCB1";
            this.notCB1.UseVisualStyleBackColor = true;
            // 
            // dynLenPropertyCB
            // 
            this.dynLenPropertyCB.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.dynLenPropertyCB.FormattingEnabled = true;
            resources.ApplyResources(this.dynLenPropertyCB, "dynLenPropertyCB");
            this.dynLenPropertyCB.Name = "dynLenPropertyCB";
            this.dynLenPropertyCB.SelectedIndexChanged += new System.EventHandler(this.OtherCB_SelectedIndexChanged);
            // 
            // notCB3
            // 
            resources.ApplyResources(this.notCB3, "notCB3");
            this.notCB3.Name = "notCB3";
            this.notCB3.UseVisualStyleBackColor = true;
            // 
            // logicLine1
            // 
            this.logicLine1.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.logicLine1.Controls.Add(this.andRB1);
            this.logicLine1.Controls.Add(this.orRB1);
            resources.ApplyResources(this.logicLine1, "logicLine1");
            this.logicLine1.Name = "logicLine1";
            this.tableLayoutPanel1.SetRowSpan(this.logicLine1, 2);
            // 
            // andRB1
            // 
            resources.ApplyResources(this.andRB1, "andRB1");
            this.andRB1.Name = "andRB1";
            this.andRB1.TabStop = true;
            this.andRB1.UseVisualStyleBackColor = true;
            // 
            // orRB1
            // 
            resources.ApplyResources(this.orRB1, "orRB1");
            this.orRB1.Name = "orRB1";
            this.orRB1.TabStop = true;
            this.orRB1.UseVisualStyleBackColor = true;
            // 
            // logicLine2
            // 
            this.logicLine2.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.logicLine2.Controls.Add(this.andRB2);
            this.logicLine2.Controls.Add(this.orRB2);
            resources.ApplyResources(this.logicLine2, "logicLine2");
            this.logicLine2.Name = "logicLine2";
            this.tableLayoutPanel1.SetRowSpan(this.logicLine2, 2);
            // 
            // andRB2
            // 
            resources.ApplyResources(this.andRB2, "andRB2");
            this.andRB2.Name = "andRB2";
            this.andRB2.TabStop = true;
            this.andRB2.UseVisualStyleBackColor = true;
            // 
            // orRB2
            // 
            resources.ApplyResources(this.orRB2, "orRB2");
            this.orRB2.Name = "orRB2";
            this.orRB2.TabStop = true;
            this.orRB2.UseVisualStyleBackColor = true;
            // 
            // logicLine3
            // 
            this.logicLine3.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.logicLine3.Controls.Add(this.andRB3);
            this.logicLine3.Controls.Add(this.orRB3);
            resources.ApplyResources(this.logicLine3, "logicLine3");
            this.logicLine3.Name = "logicLine3";
            this.tableLayoutPanel1.SetRowSpan(this.logicLine3, 2);
            // 
            // andRB3
            // 
            resources.ApplyResources(this.andRB3, "andRB3");
            this.andRB3.Name = "andRB3";
            this.andRB3.TabStop = true;
            this.andRB3.UseVisualStyleBackColor = true;
            // 
            // orRB3
            // 
            resources.ApplyResources(this.orRB3, "orRB3");
            this.orRB3.Name = "orRB3";
            this.orRB3.TabStop = true;
            this.orRB3.UseVisualStyleBackColor = true;
            // 
            // newSpriteCB
            // 
            this.newSpriteCB.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.newSpriteCB.FormattingEnabled = true;
            resources.ApplyResources(this.newSpriteCB, "newSpriteCB");
            this.newSpriteCB.Name = "newSpriteCB";
            this.newSpriteCB.SelectedIndexChanged += new System.EventHandler(this.NPCCB_SelectedIndexChanged);
            // 
            // notCB5
            // 
            resources.ApplyResources(this.notCB5, "notCB5");
            this.notCB5.Name = "notCB5";
            this.notCB5.UseVisualStyleBackColor = true;
            // 
            // customLabel
            // 
            resources.ApplyResources(this.customLabel, "customLabel");
            this.customLabel.Name = "customLabel";
            // 
            // sysLabel
            // 
            resources.ApplyResources(this.sysLabel, "sysLabel");
            this.sysLabel.Name = "sysLabel";
            // 
            // propertyLabel
            // 
            resources.ApplyResources(this.propertyLabel, "propertyLabel");
            this.propertyLabel.Name = "propertyLabel";
            // 
            // notCB4
            // 
            resources.ApplyResources(this.notCB4, "notCB4");
            this.notCB4.Name = "notCB4";
            this.notCB4.UseVisualStyleBackColor = true;
            // 
            // otherPropertyCB3
            // 
            this.otherPropertyCB3.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.otherPropertyCB3.FormattingEnabled = true;
            resources.ApplyResources(this.otherPropertyCB3, "otherPropertyCB3");
            this.otherPropertyCB3.Name = "otherPropertyCB3";
            // 
            // otherPropertyCB4
            // 
            this.otherPropertyCB4.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.otherPropertyCB4.FormattingEnabled = true;
            resources.ApplyResources(this.otherPropertyCB4, "otherPropertyCB4");
            this.otherPropertyCB4.Name = "otherPropertyCB4";
            // 
            // otherPropertyCB5
            // 
            this.otherPropertyCB5.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.otherPropertyCB5.FormattingEnabled = true;
            resources.ApplyResources(this.otherPropertyCB5, "otherPropertyCB5");
            this.otherPropertyCB5.Name = "otherPropertyCB5";
            // 
            // otherPropertyCB6
            // 
            this.otherPropertyCB6.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.otherPropertyCB6.FormattingEnabled = true;
            resources.ApplyResources(this.otherPropertyCB6, "otherPropertyCB6");
            this.otherPropertyCB6.Name = "otherPropertyCB6";
            // 
            // otherPropertyCB7
            // 
            this.otherPropertyCB7.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.otherPropertyCB7.FormattingEnabled = true;
            resources.ApplyResources(this.otherPropertyCB7, "otherPropertyCB7");
            this.otherPropertyCB7.Name = "otherPropertyCB7";
            // 
            // BaseMacroLogicEditor
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.tableLayoutPanel1);
            this.Name = "BaseMacroLogicEditor";
            this.Paint += new System.Windows.Forms.PaintEventHandler(this.MacroLogicEditor_Paint);
            this.tableLayoutPanel1.ResumeLayout(false);
            this.tableLayoutPanel1.PerformLayout();
            this.logicLine1.ResumeLayout(false);
            this.logicLine1.PerformLayout();
            this.logicLine2.ResumeLayout(false);
            this.logicLine2.PerformLayout();
            this.logicLine3.ResumeLayout(false);
            this.logicLine3.PerformLayout();
            this.ResumeLayout(false);

        }

        #endregion

        /// <summary>
        /// The lookup tables are built before InitializeComponent, so they already exist when any
        /// combo event can fire; dbCommand must therefore be usable at construction time.
        /// </summary>
        public BaseMacroLogicEditor(IDbCommand dbCommand, TypeMaker typeMaker, int id, int panelID)
        {
            this.typeMaker = typeMaker;
            this.dbCommand = dbCommand;
            this.id = id;
            this.panelID = panelID;

            bytePropertyTable = CreateTable(lineTableSQLDesign, "Default", 0, 255, false);
            textPropertyTable = CreateTable(allSpriteName, "Default", 1, 255, true);
            numberPropertyTable = CreateTable(numberPropertySQL, "Default", 1, 255, true);

            InitializeComponent();
        }

        /// <summary>
        /// Load Data
        /// </summary>
        public void LoadData()
        {
            // Binds the logic combos first, while their Tag is still null, so any
            // SelectedIndexChanged raised by binding returns early instead of touching property
            // combos.
            InitGUI();

            // The fifth call pairs slot 5 with numberPropertyTable, mirroring
            // NPCCB_SelectedIndexChanged, while slots 1 to 4 use textPropertyTable like
            // OtherCB_SelectedIndexChanged.
            LoadComboBox(loadSlot1Query, otherPropertyCB1, otherPropertyCB3, notCB1, bytePropertyTable, textPropertyTable);
            LoadComboBox(loadSlot2Query, otherPropertyCB2, otherPropertyCB4, notCB2, bytePropertyTable, textPropertyTable);
            LoadComboBox(loadSlot3Query, dynLenPropertyCB, otherPropertyCB5, notCB3, bytePropertyTable, textPropertyTable);
            LoadComboBox(loadSlot4Query, passablePropertyCB, otherPropertyCB6, notCB4, bytePropertyTable, textPropertyTable);
            LoadComboBox(loadSlot5Query, newSpriteCB, otherPropertyCB7, notCB5, bytePropertyTable, numberPropertyTable);

            string sql = string.Format(loadSettingsQuery, id);

            List<object[]> resultAL = DBMgr.GetArray(dbCommand, sql);

            // With no settings row, the three radio groups keep the OR defaults set by InitGUI.
            if (resultAL.Count == 0)
            {
                return;
            }

            object[] row = resultAL[0];

            // The cast requires a boxed int, so a column of another numeric type would throw
            // InvalidCastException here.
            if (row[0] == null || row[0] is DBNull || (int) row[0] == 0)
            {
                orRB1.Checked = true;
            }
            else
            {
                andRB1.Checked = true;
            }

            if (row[1] == null || row[1] is DBNull || (int) row[1] == 0)
            {
                orRB2.Checked = true;
            }
            else
            {
                andRB2.Checked = true;
            }

            if (row[2] == null || row[2] is DBNull || (int) row[2] == 0)
            {
                orRB3.Checked = true;
            }
            else
            {
                andRB3.Checked = true;
            }
        }

        public void SaveData()
        {
            SaveComboBox(saveSlot1Query, otherPropertyCB1, otherPropertyCB3, notCB1);
            SaveComboBox(saveSlot2Query, otherPropertyCB2, otherPropertyCB4, notCB2);
            SaveComboBox(saveSlot3Query, dynLenPropertyCB, otherPropertyCB5, notCB3);
            SaveComboBox(saveSlot4Query, passablePropertyCB, otherPropertyCB6, notCB4);
            SaveComboBox(saveSlot5Query, newSpriteCB, otherPropertyCB7, notCB5);

            // AND is stored as 1 and OR as 0, the inverse of the nonzero test used in LoadData.
            byte logicType = 0;
            byte logicType1 = 0;
            byte logicType2 = 0;

            if (andRB1.Checked)
            {
                logicType = 1;
            }

            if (andRB2.Checked)
            {
                logicType1 = 1;
            }

            if (andRB3.Checked)
            {
                logicType2 = 1;
            }

            // Arguments follow the saveSettingsQuery placeholder order: the three flags, then id.
            string sqlCommandText = string.Format(saveSettingsQuery, logicType, logicType1, logicType2, id);

            dbCommand.CommandText = sqlCommandText;
            dbCommand.ExecuteNonQuery();
        }

        /// <summary>
        /// Builds an ID-to-name table covering every integer from min to max inclusive, so each ID
        /// in that range has a row even when the database lacks it.
        /// </summary>
        private DataTable CreateTable(string sql, string defaultString, int min, int max, bool hasDefault)
        {
            // Only {0} is filled, and always with panelID.
            string ssql = string.Format(sql, panelID);
            List<object[]> global = DBMgr.GetArray(dbCommand, ssql);
            DataTable dataTable = new DataTable();

            dataTable.Columns.Add(CN.TypeWord_ID, typeof(int));
            dataTable.Columns.Add(CN.TypeWord_WordDesc, typeof(string));

            Dictionary<int, string> localWordDictionary = new Dictionary<int, string>();

            for (int i = 0; i < global.Count; i++)
            {
                object[] data = global[i];
                // The first column must be a boxed int; a duplicate ID makes Dictionary.Add throw
                // ArgumentException.
                int id = (int) data[0];
                string name = data[1].ToString();
                localWordDictionary.Add(id, name);
            }

            // The default row takes ID 0, so callers pass min 1 with it. For example, min 1 and
            // max 255 give rows 0, 1, …, 255, which is 256 rows in all.
            if (hasDefault)
            {
                AddRow(dataTable, 0, CultureResources.GetString("System"));
            }

            // IDs outside min..max returned by the query are dropped here.
            for (int j = min; j <= max; j++)
            {
                if (localWordDictionary.ContainsKey(j))
                {
                    AddRow(dataTable, j, localWordDictionary[j]);
                }
                else
                {
                    // A missing ID gets a generated label; with j = 7 the name is the localized
                    // defaultString text followed by "-Z7".
                    AddRow(dataTable, j, CultureResources.GetString(defaultString) + "-Z" + j);
                }
            }
            return dataTable;
        }

        /// <summary>
        /// The column names must match the ValueMember and DisplayMember set in LoadComboBox.
        /// </summary>
        private void AddRow(DataTable dataTable, int id, string name)
        {
            DataRow row = dataTable.NewRow();

            row[CN.TypeWord_ID] = id;
            row[CN.TypeWord_WordDesc] = name;

            dataTable.Rows.Add(row);
        }

        /// <summary>
        /// Links logicalCB to objectCB through Tag, then restores one slot from the record. Setting
        /// SelectedIndex can fire the change handler, which rebinds objectCB and selects index 0.
        /// The method therefore rebinds objectCB itself afterwards, which also covers the case
        /// where the stored index equals the current one and no event fires.
        /// </summary>
        private void LoadComboBox(string sql, ComboBox logicalCB, ComboBox objectCB, CheckBox notCB, DataTable emptyDT,
                                  DataTable idDT)
        {
            string sqlCommand = string.Format(sql, id);
            List<object[]> resultAL = DBMgr.GetArray(dbCommand, sqlCommand);

            // The Tag link must exist before SelectedIndex is set, otherwise the change handler
            // returns without updating the property combo.
            logicalCB.Tag = objectCB;
            objectCB.ValueMember = CN.TypeWord_ID;
            objectCB.DisplayMember = CN.TypeWord_WordDesc;

            // With no record, the property combo stays unbound while its logic combo keeps the
            // index from InitGUI.
            if (resultAL.Count == 0)
            {
                return;
            }

            object[] row = resultAL[0];

            // A DBNull value renders as an empty string, so a null column leaves the current
            // selection unchanged; a value past the end of the enum list throws
            // ArgumentOutOfRangeException.
            if (!string.IsNullOrEmpty(row[0].ToString()))
            {
                logicalCB.SelectedIndex = (int) row[0];
            }

            objectCB.ValueMember = CN.TypeWord_ID;
            objectCB.DisplayMember = CN.TypeWord_WordDesc;

            if (logicalCB.SelectedIndex == 0)
            {
                // Copies are bound so the combos never share one DataTable and currency position.
                objectCB.DataSource = emptyDT.Copy();
            }
            else
            {
                objectCB.DataSource = idDT.Copy();
            }

            if (!string.IsNullOrEmpty(row[1].ToString()))
            {
                objectCB.SelectedValue = (int) row[1];
            }
            else
            {
                // ID 0 exists in both table shapes: as the first numbered row in emptyDT and as
                // the System row in idDT.
                objectCB.SelectedValue = 0;
            }

            if (!string.IsNullOrEmpty(row[2].ToString()))
            {
                // bool.Parse accepts only True or False text, in any case and with surrounding
                // whitespace, so an integer-valued column would throw FormatException. A null
                // column leaves the checkbox unchanged.
                if (bool.Parse(row[2].ToString()))
                {
                    notCB.Checked = true;
                }
                else
                {
                    notCB.Checked = false;
                }
            }
        }

        /// <summary>
        /// Writes one slot with placeholders {0} logic index, {1} property ID, {2} NOT flag as 0 or
        /// 1, and {3} id.
        /// </summary>
        private void SaveComboBox(string sql, ComboBox logicalCb, ComboBox objectCb, CheckBox notCb)
        {
            int notC = 0;
            int value = 0;

            if (notCb.Checked)
            {
                notC = 1;
            }

            // An empty combo text means no selection, so 0 is written; otherwise SelectedValue is
            // the int ID column from the bound table.
            if (!string.IsNullOrEmpty(objectCb.Text))
            {
                value = (int) objectCb.SelectedValue;
            }

            string sqlCommandText = string.Format(sql, logicalCb.SelectedIndex, value, notC, id);

            dbCommand.CommandText = sqlCommandText;
            dbCommand.ExecuteNonQuery();
        }

        /// <summary>
        /// The logic combos list the values of the types typeMaker returns. The saved and loaded
        /// number is the position in that list, not the enum value.
        /// </summary>
        protected void InitGUI()
        {
            Type byteLogicType = typeMaker.GetDefType(CN.TypeLogic_Name_PropertyLogic);
            Type byteLogicType2 = typeMaker.GetDefType(CN.TypeLogic_Name_SpriteLogic);
            otherPropertyCB1.DataSource = Enum.GetValues(byteLogicType);
            otherPropertyCB2.DataSource = Enum.GetValues(byteLogicType);
            dynLenPropertyCB.DataSource = Enum.GetValues(byteLogicType);
            passablePropertyCB.DataSource = Enum.GetValues(byteLogicType);
            newSpriteCB.DataSource = Enum.GetValues(byteLogicType2);
            // These are the defaults that LoadData keeps when the settings row is missing.
            orRB1.Checked = true;
            orRB2.Checked = true;
            orRB3.Checked = true;
        }

        /// <summary>
        /// CheckNumber
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void NumberTB_Validating(object sender, CancelEventArgs e)
        {
        }

        /// <summary>
        /// Number TB Leave
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void NumberTB_Leave(object sender, EventArgs e)
        {
            // An empty box is left as is, so clearing the field is allowed.
            if (string.IsNullOrEmpty(((TextBox) sender).Text))
            {
                return;
            }
            int num = 0;

            // Non-numeric text is cleared. Values are clamped into 0 to 255: for example, "300"
            // becomes "255" and "-4" becomes "0".
            if (!int.TryParse(((TextBox) sender).Text, out num))
            {
                ((TextBox) sender).Text = string.Empty;
                return;
            }

            if (num < 0)
            {
                ((TextBox) sender).Text = "0";
                return;
            }
            if (num > 255)
            {
                ((TextBox) sender).Text = "255";
                return;
            }
        }

        /// <summary>
        /// Other CB SelectedIndexChanged
        /// </summary>
        private void OtherCB_SelectedIndexChanged(object sender, EventArgs e)
        {
            ComboBox logicCB = sender as ComboBox;

            // Tag is null until LoadComboBox runs, so events raised during InitGUI binding do
            // nothing.
            if (logicCB.Tag == null)
            {
                return;
            }

            ComboBox propertyCB = logicCB.Tag as ComboBox;

            // Index 0 selects the 0 to 255 table and any other index selects the table with the
            // System row, so the property combo's list depends on the logic kind.
            if (logicCB.SelectedIndex == 0)
            {
                propertyCB.DataSource = bytePropertyTable.Copy();
            }
            else
            {
                propertyCB.DataSource = textPropertyTable.Copy();
            }

            // Resets the property selection after every rebind; LoadComboBox later overrides it
            // with the stored value.
            propertyCB.SelectedIndex = 0;
        }

        /// <summary>
        /// NPCCB SelectedIndexChanged
        /// </summary>
        private void NPCCB_SelectedIndexChanged(object sender, EventArgs e)
        {
            ComboBox logicCB = sender as ComboBox;

            if (logicCB.Tag == null)
            {
                return;
            }

            ComboBox propertyCB = logicCB.Tag as ComboBox;

            // Differs from OtherCB_SelectedIndexChanged only in using numberPropertyTable for
            // nonzero indexes.
            if (logicCB.SelectedIndex == 0)
            {
                propertyCB.DataSource = bytePropertyTable.Copy();
            }
            else
            {
                propertyCB.DataSource = numberPropertyTable.Copy();
            }

            propertyCB.SelectedIndex = 0;
        }

        /// <summary>
        /// Paint
        /// </summary>
        private void MacroLogicEditor_Paint(object sender, PaintEventArgs e)
        {
            Graphics g = e.Graphics;
            // Both pens are 4 pixels wide and are disposed at the end of every paint.
            Pen arrowPen = new Pen(Color.Black);

            arrowPen.EndCap = LineCap.ArrowAnchor;
            arrowPen.Width = 4;

            Pen pen = new Pen(Color.Black);
            pen.Width = 4;

            // Control Left and Top are relative to each control's parent, so these points use the
            // coordinates of the surface hosting the controls.
            Draw(g, arrowPen, notCB1, logicLine1);
            Draw(g, arrowPen, notCB2, logicLine1);

            Draw(g, arrowPen, notCB3, logicLine2);
            Draw(g, arrowPen, notCB4, logicLine3);

            // These link each AND/OR box to the next one, and DrawReturn runs from the last box
            // back to slot 5's checkbox.
            Draw(g, arrowPen, pen, logicLine1, logicLine2);
            Draw(g, arrowPen, pen, logicLine2, logicLine3);
            DrawReturn(g, arrowPen, pen, notCB5, logicLine3);

            arrowPen.Dispose();
            pen.Dispose();
        }

        /// <summary>
        /// draw
        /// </summary>
        private void Draw(Graphics g, Pen arrowPen, Control fc, Control tc)
        {
            // Draws a horizontal arrow from the right edge of fc at its vertical middle to tc's
            // left edge at the same height. For example, Left 200, Width 50, Top 30 and Height 20
            // start the arrow at (250, 40).
            float fx = fc.Left + fc.Width;
            float fy = fc.Top + (fc.Height / 2f);

            float tx = tc.Left;
            float ty = fy;

            g.DrawLine(arrowPen, fx, fy, tx, ty);
        }

        /// <summary>
        /// draw
        /// </summary>
        private void Draw(Graphics g, Pen arrowPen, Pen linePen, Control fc, Control tc)
        {
            // Draws a 6-pixel stub down from the middle of fc's bottom edge, then an arrow at that
            // depth to tc's left edge.
            float fx = fc.Left + (fc.Width / 2f);
            float fy = fc.Top + fc.Height;

            float tx = fx;
            float ty = fy + 6;

            g.DrawLine(linePen, fx, fy, tx, ty);

            // Starting 2 pixels left, half the pen width, makes the horizontal stroke cover the
            // stub's corner.
            fx = fx - 2;
            fy = ty;

            tx = tc.Left;
            ty = fy;

            g.DrawLine(arrowPen, fx, fy, tx, ty);
        }

        /// <summary>
        /// draw
        /// </summary>
        private void DrawReturn(Graphics g, Pen pen1, Pen pen2, Control fc, Control tc)
        {
            //直线
            float fx = tc.Left + (tc.Width / 2f);
            // The vertical line runs from the middle of tc's bottom edge down to fc's vertical
            // middle, then an arrow runs left to fc's right edge.
            float fy = tc.Top + tc.Height;

            float tx = fx;
            float ty = fc.Top + (fc.Height / 2f);

            g.DrawLine(pen2, fx, fy, tx, ty);

            //箭头
            fx = fx + 2;
            // Offsetting 2 pixels right, half the pen width, joins the arrow to the vertical
            // stroke's corner.
            fy = ty;

            tx = fc.Left + fc.Width;

            g.DrawLine(pen1, fx, fy, tx, ty);
        }
    }
}
