/*
 * Edits the time zone number stored in one column of one database row, following the same load,
 * show and save flow as RegionNAC. LoadData seeds the list with a fixed entry numbered 0 and adds
 * the panel's time zones. It then reads the row's current number and passes it to UpdateUI.
 * SaveData writes the NoTimeZone marker when the check box is ticked, and otherwise the selected
 * entry's number. It returns the entry text or an error message. Table and column names are joined
 * into SQL text only after IsSafeIdentifier accepts them.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Windows.Forms;

namespace BraleNix.ConfigurationControl.DGP.EUDC
{
    public class TimeZoneNAC : Form
    {
        /// <summary>
        /// Entries are keyed by time zone number. Key 0 belongs to the built-in entry, so a query
        /// row numbered 0 makes Add throw.
        /// </summary>
        private readonly Dictionary<int, TimeZoneEntry> regionList;
        private int idValue;
        /// <summary>
        /// Starts at NoTimeZone and keeps that value when the column holds DBNull.
        /// </summary>
        private int timeZoneId = NoTimeZone;

        private string propId;
        private string tableName;

        private IContainer components;
        private ComboBox cboRegion;
        private CheckBox chkRegion;

        public TimeZoneNAC()
        {
            InitializeComponent();

            regionList = new Dictionary<int, TimeZoneEntry>();
        }

        public void LoadData(IDbCommand command, string propID, string tablename, int panelID, int idValue)
        {
            // Added before the query, so a second call on the same form throws on the repeated key
            // 0.
            this.regionList.Add(0, new TimeZoneEntry(0, 0, Defaults.TimeZoneNAC_None));

            this.idValue = idValue;
            this.propId = propID;
            this.tableName = tablename;

            var sqlExport = Resources.SQLExportTimeZones;
            // Select all the time zones from the current panel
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
                    // Column 0 is the door id, column 1 the time zone number and dictionary key,
                    // and column 2 the name.
                    this.regionList.Add(Convert.ToInt32(values[1]), new TimeZoneEntry(Convert.ToInt32(values[0]), Convert.ToInt32(values[1]), values[2].ToString()));
                }
            }

            this.cboRegion.Items.AddRange(this.regionList.Values.ToArray());
            // The built-in entry guarantees at least one item, so index 0 always exists here.
            this.cboRegion.SelectedIndex = 0;

            if (!IsSafeIdentifier(this.propId) || !IsSafeIdentifier(this.tableName))
            {
                this.UpdateUI();
                return;
            }

            // Built only after both names pass the check, so the concatenated text contains
            // nothing but name characters.
            sqlExport = "SELECT " + propId + " FROM " + tableName + " WHERE ID = @ID";
            command.CommandText = sqlExport;
            command.Parameters.Clear();

            param = command.CreateParameter();
            param.ParameterName = Resources.SQLParamId;
            param.DbType = DbType.Int32;
            param.Value = this.idValue;
            command.Parameters.Add(param);

            // Execute
            object scalar = command.ExecuteScalar();
            // DBNull keeps the current timeZoneId, which is NoTimeZone on a fresh form and ticks
            // the none box. A missing row makes ExecuteScalar return null, which converts to 0 and
            // selects the built-in entry.
            if (!(scalar is DBNull))
            {
                this.timeZoneId = Convert.ToInt32(scalar);
            }
            this.UpdateUI();
        }

        /// <summary>
        /// Like the region version, updates the row id stored by LoadData rather than a new one.
        /// </summary>
        public string SaveData(IDbCommand command, int idValue)
        {
            int timezone;
            string tooltipInfo;
            // The box writes NoTimeZone (65535), while picking the built-in entry in the combo
            // writes 0. UpdateUI shows these two values differently on the next load.
            if (this.chkRegion.Checked)
            {
                timezone = NoTimeZone;
                tooltipInfo = Resources.RegionNAC_None;
            }
            else
            {
                var regionItem = this.cboRegion.SelectedItem as TimeZoneEntry;
                if (regionItem == null)
                {
                    return Resources.RegionNAC_InvalidRegion;
                }

                timezone = regionItem.TimeZoneIDNAC;
                tooltipInfo = regionItem.ToString();
            }

            if (!IsSafeIdentifier(this.tableName) || !IsSafeIdentifier(this.propId))
            {
                return Resources.RegionNAC_EntityUpdateError;
            }

            var sqlCommand = "UPDATE " + this.tableName + " SET " + this.propId + " = @TimeZoneIDNAC WHERE ID = @ID";
            command.CommandText = sqlCommand;
            command.Parameters.Clear();

            var param = command.CreateParameter();
            param.ParameterName = "@TimeZoneIDNAC";
            param.DbType = DbType.Int32;
            param.Value = timezone;
            command.Parameters.Add(param);

            param = command.CreateParameter();
            param.ParameterName = Resources.SQLParamId;
            param.DbType = DbType.Int32;
            param.Value = this.idValue;
            command.Parameters.Add(param);

            // Zero affected rows is reported as an update error.
            return command.ExecuteNonQuery() == 0 ? Resources.RegionNAC_EntityUpdateError : tooltipInfo;
        }

        private static bool IsSafeIdentifier(string name)
        {
            return !string.IsNullOrEmpty(name) && name.All(c => char.IsLetterOrDigit(c) || c == '_' || c == '.');
        }

        /// <summary>
        /// Ticks the box only for NoTimeZone. Any other value selects its entry when one exists,
        /// and otherwise keeps the selection made in LoadData.
        /// </summary>
        private void UpdateUI()
        {
            if (this.timeZoneId == NoTimeZone)
            {
                this.cboRegion.Enabled = false;
                this.chkRegion.Checked = true;
            }
            else if (this.regionList.ContainsKey(timeZoneId))
            {
                this.cboRegion.SelectedItem = this.regionList[timeZoneId];
            }
        }

        /// <summary>
        /// Keeps the combo usable only while the box is clear.
        /// </summary>
        private void chkRegion_CheckedChanged(object sender, EventArgs e)
        {
            this.cboRegion.Enabled = !this.chkRegion.Checked;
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
        /// The check box takes its resources and its Name from the "chkNone" entries.
        /// </summary>
        private void InitializeComponent()
        {
            var resources = new ComponentResourceManager(typeof(TimeZoneNAC));
            this.cboRegion = new ComboBox();
            this.chkRegion = new CheckBox();
            this.SuspendLayout();

            this.cboRegion.DropDownStyle = ComboBoxStyle.DropDownList;
            this.cboRegion.FormattingEnabled = true;
            resources.ApplyResources(this.cboRegion, "cboRegion");
            this.cboRegion.Name = "cboRegion";

            resources.ApplyResources(this.chkRegion, "chkNone");
            this.chkRegion.Name = "chkNone";
            this.chkRegion.UseVisualStyleBackColor = true;
            this.chkRegion.CheckedChanged += new EventHandler(this.chkRegion_CheckedChanged);

            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = AutoScaleMode.Font;
            this.Controls.Add(this.chkRegion);
            this.Controls.Add(this.cboRegion);
            this.Name = "TimeZoneNAC";
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        /// <summary>
        /// Marker stored when no time zone is chosen.
        /// </summary>
        private const int NoTimeZone = 65535;

        private sealed class TimeZoneEntry
        {
            private readonly int idDoor;
            private readonly int timeZoneIDNAC;
            private readonly string value;

            public TimeZoneEntry(int idDoor, int timeZoneIDNAC, string value)
            {
                this.idDoor = idDoor;
                this.timeZoneIDNAC = timeZoneIDNAC;
                this.value = value;
            }

            public int TimeZoneIDNAC
            {
                get { return this.timeZoneIDNAC; }
            }

            public string Value
            {
                get { return this.value; }
            }

            /// <summary>
            /// Entries numbered 0 or below, such as the built-in one, show their bare text. Others
            /// go through the resource pattern together with their number.
            /// </summary>
            public override string ToString()
            {
                if (this.TimeZoneIDNAC <= 0)
                {
                    return this.Value;
                }

                return string.Format(Resources.NeutralFormatPattern200, this.TimeZoneIDNAC, this.Value);
            }
        }
    }
}
