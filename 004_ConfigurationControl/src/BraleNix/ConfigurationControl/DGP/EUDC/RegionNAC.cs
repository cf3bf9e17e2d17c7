/*
 * Edits which region entry one database row points to, using a form with a combo box of entries
 * and a "none" check box. LoadData must run first. It fills the combo from the panel's region
 * query, keeps the table name, column name and row id, reads the row's current value and lets
 * UpdateUI show it. SaveData then writes either the selected entry's location number or the
 * NoRegion marker back into that same column and row. It returns text describing the choice, or an
 * error message. Both methods check the table and column names with IsSafeIdentifier before
 * formatting them into SQL text.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Windows.Forms;

namespace BraleNix.ConfigurationControl.DGP.EUDC
{
    public class RegionNAC : Form
    {
        /// <summary>
        /// Entries are keyed by their location number, the second result column, so UpdateUI can
        /// find the entry that matches a stored value. Add throws on a repeated location number.
        /// </summary>
        private readonly Dictionary<int, RegionEntry> regionList;
        private int idValue;
        /// <summary>
        /// Stays at NoRegion until LoadData reads the column. A form whose names fail the check
        /// therefore opens with the none box ticked and the combo disabled.
        /// </summary>
        private int regionId = NoRegion;

        private string propId;
        private string tableName;

        private IContainer components;
        private CheckBox chkNone;
        private ComboBox cboRegion;

        public RegionNAC()
        {
            InitializeComponent();

            regionList = new Dictionary<int, RegionEntry>();
        }

        /// <summary>
        /// Expects the region query to return, in order, a door id, a location number and a display
        /// text. Calling it twice on the same form adds the same keys again and throws.
        /// </summary>
        public void LoadData(IDbCommand command, string propID, string tablename, int panelID, int idValue)
        {
            this.idValue = idValue;
            this.propId = propID;
            this.tableName = tablename;

            var sqlExport = Resources.SQLExportRegions;
            // Select all the regions from the current panel
            command.CommandText = sqlExport;
            command.Parameters.Clear();

            var param = command.CreateParameter();
            param.ParameterName = Resources.SQLParamIdEntity;
            param.DbType = DbType.Int32;
            param.Value = panelID;
            command.Parameters.Add(param);

            // Execute
            object[] values = null;
            using (var reader = command.ExecuteReader())
            {
                while (reader.Read())
                {
                    values = new object[reader.FieldCount];
                    reader.GetValues(values);
                    // Column 0 becomes the door id, column 1 both the location and the dictionary
                    // key, and column 2 the display text.
                    this.regionList.Add(Convert.ToInt32(values[1]), new RegionEntry(Convert.ToInt32(values[0]), Convert.ToInt32(values[1]), values[2].ToString()));
                }
            }

            // The combo shows each entry through RegionEntry.ToString, in the dictionary's
            // enumeration order.
            this.cboRegion.Items.AddRange(this.regionList.Values.ToArray());
            // Selects the first region when the panel has any. An empty combo keeps no
            // selection.
            if (this.cboRegion.Items.Count > 0)
            {
                this.cboRegion.SelectedIndex = 0;
            }

            // Without usable table and column names nothing can be read, so the UI is updated from
            // the current regionId alone.
            if (!IsSafeIdentifier(this.propId) || !IsSafeIdentifier(this.tableName))
            {
                this.UpdateUI();
                return;
            }

            sqlExport = string.Format(Resources.SQLExportRegionByEntity, this.propId, this.tableName);
            command.CommandText = sqlExport;
            command.Parameters.Clear();

            param = command.CreateParameter();
            param.ParameterName = Resources.SQLParamId;
            param.DbType = DbType.Int32;
            param.Value = this.idValue;
            command.Parameters.Add(param);

            // Execute
            object scalar = command.ExecuteScalar();
            // DBNull maps to 0. A missing row also gives 0, because ExecuteScalar then returns
            // null and Convert.ToInt32(null) yields 0. Since 0 is not NoRegion, it is looked up as
            // a location like any other value.
            this.regionId = scalar is DBNull ? 0 : Convert.ToInt32(scalar);
            this.UpdateUI();
        }

        /// <summary>
        /// Updates the row whose id LoadData stored. Returns the text for the saved choice, or an
        /// error message when nothing is selected, a name fails the check or no row changes.
        /// </summary>
        public string SaveData(IDbCommand command, int idValue)
        {
            // The placeholders take the table first and then the column. The parameter name from
            // Resources.SQLParamId has to match @ID in this text for the row to be found.
            const string sqlSave = @"UPDATE {0} SET {1} = @CRxLocation WHERE ID = @ID";

            int location;
            string tooltipInfo;
            // A ticked none box takes precedence over any combo selection and writes NoRegion.
            if (this.chkNone.Checked)
            {
                location = NoRegion;
                tooltipInfo = Resources.RegionNAC_None;
            }
            else
            {
                var regionItem = this.cboRegion.SelectedItem as RegionEntry;
                if (regionItem == null)
                {
                    return Resources.RegionNAC_InvalidRegion;
                }

                location = regionItem.CRxLocationNAC;
                tooltipInfo = regionItem.ToString();
            }

            if (!IsSafeIdentifier(this.tableName) || !IsSafeIdentifier(this.propId))
            {
                return Resources.RegionNAC_EntityUpdateError;
            }

            var sqlCommand = string.Format(sqlSave, this.tableName, this.propId);
            command.CommandText = sqlCommand;
            command.Parameters.Clear();

            var param = command.CreateParameter();
            param.ParameterName = "@CRxLocation";
            param.DbType = DbType.Int32;
            param.Value = location;
            command.Parameters.Add(param);

            param = command.CreateParameter();
            param.ParameterName = Resources.SQLParamId;
            param.DbType = DbType.Int32;
            param.Value = this.idValue;
            command.Parameters.Add(param);

            // Zero affected rows, for example an id with no row, counts as a failure.
            return command.ExecuteNonQuery() == 0 ? Resources.RegionNAC_EntityUpdateError : tooltipInfo;
        }

        private static bool IsSafeIdentifier(string name)
        {
            // Accepts only non-empty names made of letters, digits, underscores and dots. For
            // example, "dbo.DOORS" passes and "DOORS WHERE" fails on the space.
            // char.IsLetterOrDigit also admits non-ASCII letters.
            return !string.IsNullOrEmpty(name) && name.All(c => char.IsLetterOrDigit(c) || c == '_' || c == '.');
        }

        private void UpdateUI()
        {
            // Ticking the box also raises CheckedChanged, which disables the combo again. A value
            // that matches no entry leaves whatever LoadData selected.
            if (this.regionId == NoRegion)
            {
                this.cboRegion.Enabled = false;
                this.chkNone.Checked = true;
            }
            else if (this.regionList.ContainsKey(regionId))
            {
                this.cboRegion.SelectedItem = this.regionList[regionId];
            }
        }

        /// <summary>
        /// Keeps the combo usable only while the none box is clear.
        /// </summary>
        private void chkNone_CheckedChanged(object sender, EventArgs e)
        {
            this.cboRegion.Enabled = !this.chkNone.Checked;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && this.components != null)
            {
                this.components.Dispose();
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds both controls with their localized layout from the form's resources and hooks the
        /// check box to chkNone_CheckedChanged.
        /// </summary>
        private void InitializeComponent()
        {
            var resources = new ComponentResourceManager(typeof(RegionNAC));
            this.chkNone = new CheckBox();
            this.cboRegion = new ComboBox();
            this.SuspendLayout();

            resources.ApplyResources(this.chkNone, "chkNone");
            this.chkNone.Name = "chkNone";
            this.chkNone.UseVisualStyleBackColor = true;
            this.chkNone.CheckedChanged += new EventHandler(this.chkNone_CheckedChanged);

            resources.ApplyResources(this.cboRegion, "cboRegion");
            this.cboRegion.DropDownStyle = ComboBoxStyle.DropDownList;
            this.cboRegion.FormattingEnabled = true;
            this.cboRegion.Name = "cboRegion";

            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = AutoScaleMode.Font;
            this.Controls.Add(this.chkNone);
            this.Controls.Add(this.cboRegion);
            this.Name = "RegionNAC";
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        /// <summary>
        /// Marker location that SaveData writes for "none" and UpdateUI recognizes.
        /// </summary>
        private const int NoRegion = 256;

        /// <summary>
        /// One row of the region query. Its ToString gives both the combo text and the text
        /// SaveData returns.
        /// </summary>
        private sealed class RegionEntry
        {
            private int idDoor;
            private int crxLocationNAC;
            private string value;

            public RegionEntry(int idDoor, int crxLocationNAC, string value)
            {
                this.IdDoor = idDoor;
                this.CRxLocationNAC = crxLocationNAC;
                this.Value = value;
            }

            public int IdDoor
            {
                get { return this.idDoor; }
                private set { this.idDoor = value; }
            }

            public int CRxLocationNAC
            {
                get { return this.crxLocationNAC; }
                private set { this.crxLocationNAC = value; }
            }

            public string Value
            {
                get { return this.value; }
                private set { this.value = value; }
            }

            public override string ToString()
            {
                // Fills the resource pattern with the location number and the display text.
                return string.Format(Resources.NeutralFormatPattern200, this.CRxLocationNAC, this.Value);
            }
        }
    }
}
