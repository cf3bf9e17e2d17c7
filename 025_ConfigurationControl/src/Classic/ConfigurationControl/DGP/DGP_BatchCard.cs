/*
 * A modal dialog that edits one DGP_Batch row, keyed by a DGP id and an index, through the shared
 * database command. The constructor stores the command, the key and a refresh callback, and marks
 * the record as new. Load binds the strategy list and then calls LoadValues, which fills the
 * fields and clears isNew when a row exists. OK validates the four numeric fields, then inserts or
 * updates, calls the callback and closes. Delete removes the row, calls the callback and also
 * closes with OK.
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
    public class DGP_BatchCard : Form
    {
        internal TypeMaker typeMaker;
        internal IDbCommand dbCommand;

        Action refreshAction;
        internal int dgpId; // DGP ID
        internal int index; // Index
        /// <summary>
        /// LoadValues reads the result by position, so with Select * the table's first five columns
        /// must be FengLuIn, FengLuOut, MachineWater, ExtractWater and StrategyIndex.
        /// </summary>
        internal string loadSql = "Select * From DGP_Batch where DGPID = {0} and [Index] = {1};";
        /// <summary>
        /// The insert and update statements take the same argument order, and the key sits in {5}
        /// and {6}, so one call shape serves both.
        /// </summary>
        internal string insertSql = "INSERT INTO DGP_Batch (FengLuIn, FengLuOut, MachineWater, ExtractWater, StrategyIndex,DGPID,[Index]) VALUES({0}, {1}, {2}, {3}, {4}, {5}, {6});";
        internal string updateSql = "update DGP_Batch Set FengLuIn =  {0}, FengLuOut = {1}, MachineWater = {2}, ExtractWater = {3}, StrategyIndex = {4} where DGPID = {5} And [Index] = {6};";
        /// <summary>
        /// Stays true unless LoadValues finds a row, and okButton_Click uses it to choose between
        /// insert and update.
        /// </summary>
        internal bool isNew;
        internal string deleteSql = "Delete from DGP_Batch where DGPID = {0} and [Index] = {1};";

        private IContainer components;
        private Label indexLabel;
        private TextBox indexTextBox;
        private TextBox fengLuInTextBox;
        private Label label2;
        private TextBox fengLuOutTextBox;
        private Label label3;
        private TextBox machineWaterTextBox;
        private Label label4;
        private TextBox extractWaterTextBox;
        private Label label5;
        private Label strategyLabel;
        private ComboBox strategyComboBox;
        private Button okButton;
        private Button deleteButton;
        private Button cancelButton;

        internal void LoadValues()
        {
            string strSQL = string.Format(loadSql, dgpId, index);
            List<object[]> list = DBMgr.GetArray(dbCommand, strSQL);
            // With no stored row, the fields default to zero, the strategy keeps whatever the
            // binding selected, and isNew stays true, so OK inserts.
            if (list.Count == 0)
            {
                fengLuOutTextBox.Text = "0";
                machineWaterTextBox.Text = "0";
                extractWaterTextBox.Text = "0";
                fengLuInTextBox.Text = "0";
                return;
            }
            object[] data = list[0];
            fengLuInTextBox.Text = data[0].ToString();
            fengLuOutTextBox.Text = data[1].ToString();
            machineWaterTextBox.Text = data[2].ToString();
            extractWaterTextBox.Text = data[3].ToString();
            // The cast needs the column to come back as a boxed Int32, and the stored number is
            // used as a position in the enum value list.
            strategyComboBox.SelectedIndex = (int)data[4];
            isNew = false;
        }
        internal void InsertValues()
        {
            // The text goes in verbatim, and okButton_Click runs ValidateInput first, so each
            // numeric box holds an integer.
            string strSQL = string.Format(insertSql, fengLuInTextBox.Text, fengLuOutTextBox.Text, machineWaterTextBox.Text, extractWaterTextBox.Text, strategyComboBox.SelectedIndex.ToString(), dgpId.ToString(), index.ToString());
            dbCommand.CommandText = strSQL;
            dbCommand.ExecuteNonQuery();
        }
        internal void UpdateValues()
        {
            string strSQL = string.Format(updateSql, fengLuInTextBox.Text, fengLuOutTextBox.Text, machineWaterTextBox.Text, extractWaterTextBox.Text, strategyComboBox.SelectedIndex.ToString(), dgpId.ToString(), index.ToString());
            dbCommand.CommandText = strSQL;
            dbCommand.ExecuteNonQuery();
        }
        public DGP_BatchCard(IDbCommand dbCommand, TypeMaker typeMaker, int dgpID, int index, Action svrFun)
        {
            this.dbCommand = dbCommand;
            this.typeMaker = typeMaker;
            refreshAction = svrFun;
            dgpId = dgpID;
            this.index = index;
            isNew = true;
            InitializeComponent();
        }
        private void DGP_BatchCard_Load(object sender, EventArgs e)
        {
            indexTextBox.Text = index.ToString();
            // The data source must be bound before LoadValues, because setting SelectedIndex on an
            // empty list would throw.
            Type defType = typeMaker.GetDefType("EnumDGP_Strategy");
            strategyComboBox.DataSource = Enum.GetValues(defType);
            LoadValues();
        }
        private void okButton_Click(object sender, EventArgs e)
        {
            // Check
            if (!ValidateInput())
            {
                MessageBox.Show(CultureResources.GetString("ErrString58"), CultureResources.GetString("ErrString1"));
                return;
            }

            if (isNew)
            {
                InsertValues();
            }
            else
            {
                UpdateValues();
            }
            // The callback runs before the dialog closes, so the caller's view reflects the write.
            if (refreshAction != null)
                refreshAction();

            this.DialogResult = DialogResult.OK;
        }
        private void deleteButton_Click(object sender, EventArgs e)
        {
            // Runs whether or not a row was loaded. With no matching row it affects nothing, and
            // the dialog still closes with OK.
            string strSQL = string.Format(deleteSql, dgpId.ToString(), index.ToString());
            dbCommand.CommandText = strSQL;
            dbCommand.ExecuteNonQuery();
            if (refreshAction != null)
                refreshAction();
            this.DialogResult = DialogResult.OK;
        }
        /// <summary>
        /// Each of the four boxes must parse as Int32. For example, "12" passes, while "1.5" or an
        /// empty box fails. The strategy is not checked, because its DropDownList style only allows
        /// listed items.
        /// </summary>
        bool ValidateInput()
        {
            int data = 0;
            if (!Int32.TryParse(fengLuInTextBox.Text, out data))
                return false;
            if (!Int32.TryParse(fengLuOutTextBox.Text, out data))
                return false;
            if (!Int32.TryParse(machineWaterTextBox.Text, out data))
                return false;
            if (!Int32.TryParse(extractWaterTextBox.Text, out data))
                return false;
            return true;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Text and layout come from the form's resources. cancelButton closes the dialog through
        /// its DialogResult, without touching the database.
        /// </summary>
        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(DGP_BatchCard));
            indexLabel = new Label();
            indexTextBox = new TextBox();
            fengLuInTextBox = new TextBox();
            label2 = new Label();
            fengLuOutTextBox = new TextBox();
            label3 = new Label();
            machineWaterTextBox = new TextBox();
            label4 = new Label();
            extractWaterTextBox = new TextBox();
            label5 = new Label();
            strategyLabel = new Label();
            strategyComboBox = new ComboBox();
            okButton = new Button();
            deleteButton = new Button();
            cancelButton = new Button();
            this.SuspendLayout();
            // 
            // indexLabel
            // 
            resources.ApplyResources(indexLabel, "indexLabel");
            indexLabel.Name = "indexLabel";
            // 
            // indexTextBox
            // 
            resources.ApplyResources(indexTextBox, "indexTextBox");
            indexTextBox.Name = "indexTextBox";
            indexTextBox.ReadOnly = true;
            indexTextBox.TabStop = false;
            // 
            // fengLuInTextBox
            // 
            resources.ApplyResources(fengLuInTextBox, "fengLuInTextBox");
            fengLuInTextBox.Name = "fengLuInTextBox";
            // 
            // label2
            // 
            resources.ApplyResources(label2, "label2");
            label2.Name = "label2";
            // 
            // fengLuOutTextBox
            // 
            resources.ApplyResources(fengLuOutTextBox, "fengLuOutTextBox");
            fengLuOutTextBox.Name = "fengLuOutTextBox";
            // 
            // label3
            // 
            resources.ApplyResources(label3, "label3");
            label3.Name = "label3";
            // 
            // machineWaterTextBox
            // 
            resources.ApplyResources(machineWaterTextBox, "machineWaterTextBox");
            machineWaterTextBox.Name = "machineWaterTextBox";
            // 
            // label4
            // 
            resources.ApplyResources(label4, "label4");
            label4.Name = "label4";
            // 
            // extractWaterTextBox
            // 
            resources.ApplyResources(extractWaterTextBox, "extractWaterTextBox");
            extractWaterTextBox.Name = "extractWaterTextBox";
            // 
            // label5
            // 
            resources.ApplyResources(label5, "label5");
            label5.Name = "label5";
            // 
            // strategyLabel
            // 
            resources.ApplyResources(strategyLabel, "strategyLabel");
            strategyLabel.Name = "strategyLabel";
            // 
            // strategyComboBox
            // 
            strategyComboBox.DropDownStyle = ComboBoxStyle.DropDownList;
            strategyComboBox.FormattingEnabled = true;
            resources.ApplyResources(strategyComboBox, "strategyComboBox");
            strategyComboBox.Name = "strategyComboBox";
            // 
            // okButton
            // 
            resources.ApplyResources(okButton, "okButton");
            okButton.Name = "okButton";
            okButton.UseVisualStyleBackColor = true;
            okButton.Click += new EventHandler(okButton_Click);
            // 
            // deleteButton
            // 
            resources.ApplyResources(deleteButton, "deleteButton");
            deleteButton.Name = "deleteButton";
            deleteButton.UseVisualStyleBackColor = true;
            deleteButton.Click += new EventHandler(deleteButton_Click);
            // 
            // cancelButton
            // 
            cancelButton.DialogResult = DialogResult.Cancel;
            resources.ApplyResources(cancelButton, "cancelButton");
            cancelButton.Name = "cancelButton";
            cancelButton.UseVisualStyleBackColor = true;
            // 
            // DGP_BatchCard
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = AutoScaleMode.Font;
            this.Controls.Add(cancelButton);
            this.Controls.Add(deleteButton);
            this.Controls.Add(okButton);
            this.Controls.Add(strategyComboBox);
            this.Controls.Add(strategyLabel);
            this.Controls.Add(extractWaterTextBox);
            this.Controls.Add(label5);
            this.Controls.Add(machineWaterTextBox);
            this.Controls.Add(label4);
            this.Controls.Add(fengLuOutTextBox);
            this.Controls.Add(label3);
            this.Controls.Add(fengLuInTextBox);
            this.Controls.Add(label2);
            this.Controls.Add(indexTextBox);
            this.Controls.Add(indexLabel);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "DGP_BatchCard";
            this.ShowInTaskbar = false;
            this.Load += new EventHandler(DGP_BatchCard_Load);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
