/*
 * Edits which timezone each door or floor of one group uses on one panel. The constructor fills
 * the list view with the group's candidates: soft-zone doors and enabled time-schedule rows, or
 * the panel's floors. It then marks the candidates already stored for the group with a timezone
 * number and description. The context menu sets or clears a row's timezone through SelectTimezone,
 * and a row has four sub-items exactly when a timezone is assigned. OK replaces all stored rows
 * for the group with the four-sub-item rows.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using Classic.Config;
using ZalvaRel.Configuration;

namespace Classic.ConfigurationControl.Classic.Editor
{
    public class DoorFloorGroupEditor : Form
    {
        private readonly IDbCommand m_DBComm;
        private readonly TypeMaker m_TypeMaker;
        private readonly int m_GroupID;
        private readonly int m_PanelID;
        /// <summary>
        /// Fixed timezone numbers with localized descriptions, built by InitPredefined. It is also
        /// handed to SelectTimezone, so the picker offers the same entries.
        /// </summary>
        private readonly Dictionary<int, string> m_Predefined;
        /// <summary>
        /// Fixed in the constructor. It switches loading, saving and the soft-zone rule between
        /// floor groups and door groups.
        /// </summary>
        private readonly bool m_IsfloorGroup;

        private IContainer components;
        private ListView listElements;
        private ColumnHeader columnHeaderNumber;
        private ColumnHeader columnHeaderDescription;
        private ColumnHeader columnHeaderTimezone;
        private ColumnHeader columnHeaderTimezoneDescription;
        private ContextMenuStrip contextMenuStrip;
        private ToolStripMenuItem menuItemSetTimeZone;
        private ToolStripSeparator toolStripSeparator;
        private ToolStripMenuItem menuItemResetTimezone;
        private Button buttonCancel;
        private Button buttonOk;

        public DoorFloorGroupEditor(IDbCommand dbCommand, TypeMaker typeMaker, int groupid, int panelID, bool flourgroup)
        {
            this.InitializeComponent();

            m_DBComm = dbCommand;
            m_TypeMaker = typeMaker;
            m_GroupID = groupid;
            m_PanelID = panelID;
            m_IsfloorGroup = flourgroup;

            // Order matters. The predefined table must exist before LoadValues, which falls back
            // to it for descriptions. LoadTimezones must create the rows before LoadValues appends
            // timezone sub-items to them.
            m_Predefined = InitPredefined();
            LoadTimezones();
            LoadValues();
        }

        /// <summary>
        /// Builds 24 entries: 25 and 41, twenty code timezones numbered 42 to 61, then 62 and 63.
        /// </summary>
        public static Dictionary<int, string> InitPredefined()
        {
            // init timezones - pre-defined
            var result = new Dictionary<int, string>();
            result.Add(25, CultureResources.GetString("DESCRIPTION_UNLOCK_TIMEZONE"));
            result.Add(41, CultureResources.GetString("DESCRIPTION_LOCK_TIMEZONE"));

            // The key is 42 + (i-1)*4 + (j-1). For example, i=1, j=1 gives 42; i=3, j=2 gives 51;
            // i=5, j=4 gives 61. The twenty keys are contiguous and stay clear of 41 and 62.
            for (var i = 1; i <= 5; i++)
                for (var j = 1; j <= 4; j++)
                    result.Add(42 + (i - 1)*4 + j - 1, String.Format(CultureResources.GetString("DESCRIPTION_CODE_TIMEZONE"), i, j));
            result.Add(62, CultureResources.GetString("DESCRIPTION_ACCESS_RULE_TIMEZONE"));
            result.Add(63, CultureResources.GetString("TZ_DESCRIPTION_TIMEZONE_NEVER"));

            return result;
        }

        /// <summary>
        /// Each row starts with two sub-items, number and description; the timezone pair is
        /// appended later. Floor groups get the floor list instead and skip both door queries.
        /// </summary>
        private void LoadTimezones()
        {
            if (m_IsfloorGroup)
            {
                LoadfloorsList();
                return;
            }

            // load timezones
            // soft-zones
            var query = "SELECT DoorNumber,Configuration FROM Doors WHERE PanelID = {0} AND ReaderModule = 0";
            query = String.Format(query, m_PanelID);
            // Soft-zone doors are the Doors rows whose ReaderModule is 0. They are listed before
            // the enabled time-schedule rows.
            foreach (object[] rec in DBMgr.GetArray(m_DBComm, query))
            {
                var item = new ListViewItem(rec[0].ToString());
                item.SubItems.Add(rec[1].ToString());
                listElements.Items.Add(item);
            }

            // read time schedule module programming
            query = "SELECT DoorNumber,Configuration FROM tZones WHERE PanelID = {0} AND InEnabled = 1";
            query = String.Format(query, m_PanelID);
            foreach (object[] rec in DBMgr.GetArray(m_DBComm, query))
            {
                var item = new ListViewItem(rec[0].ToString());
                item.SubItems.Add(rec[1].ToString());
                listElements.Items.Add(item);
            }
        }

        /// <summary>
        /// Replaces rather than merges. Every stored row of the group is deleted first, so a row
        /// cleared with Reset, left with two sub-items, is gone from the table afterwards.
        /// </summary>
        private void SaveTimezones()
        {
            var query = "DELETE FROM DoorGroupDoor WHERE DoorGroupID = {0}";
            query = String.Format(query, m_GroupID);
            DBMgr.ModifyData(m_DBComm, query);

            foreach (ListViewItem item in listElements.Items)
            {
                // Four sub-items mean number, description, timezone and timezone description, and
                // sub-item 2 is the stored timezone. Rows with two sub-items have no timezone and
                // are not written.
                if (item.SubItems.Count == 4)
                {
                    query = @"INSERT INTO DoorGroupDoor (DoorGroupID,DoorNumber,Timezone) VALUES ({0},{1},{2})";
                    query = String.Format(query, m_GroupID, item.Text, item.SubItems[2].Text);
                    DBMgr.ModifyData(m_DBComm, query);
                }
            }
        }

        /// <summary>
        /// Uses the same two-sub-item row shape as the door lists, built from the floor number and
        /// its name.
        /// </summary>
        private void LoadfloorsList()
        {
            var query = "SELECT FloorNumber,Denomination FROM Floors WHERE PanelID = {0}";
            query = String.Format(query, m_PanelID);
            foreach (object[] rec in DBMgr.GetArray(m_DBComm, query))
            {
                var item = new ListViewItem(rec[0].ToString());
                item.SubItems.Add(rec[1].ToString());
                listElements.Items.Add(item);
            }

            // update columns
            listElements.Columns[0].Text = CultureResources.GetString("TZ_GROUP_COLUMN_CONFIGURED_FLOOR");
        }

        /// <summary>
        /// Mirrors SaveTimezones for FloorGroupFloor: it deletes all rows of the group, then
        /// inserts one per row that has a timezone.
        /// </summary>
        private void SaveFloors()
        {
            var query = "DELETE FROM FloorGroupFloor WHERE FloorGroupID={0}";
            query = string.Format(query, m_GroupID);
            DBMgr.ModifyData(m_DBComm, query);

            foreach (ListViewItem item in listElements.Items)
                if (item.SubItems.Count == 4)
                {
                    query = @"INSERT INTO FloorGroupFloor (FloorGroupID,FloorNumber,Timezone) VALUES ({0},{1},{2})";
                    query = string.Format(query, m_GroupID, item.Text, item.SubItems[2].Text);
                    DBMgr.ModifyData(m_DBComm, query);
                }
        }

        /// <summary>
        /// Runs after the rows exist. Each row whose number is stored for the group gets its
        /// timezone and a description appended, becoming a four-sub-item row; other rows stay at
        /// two.
        /// </summary>
        private void LoadValues()
        {
            Dictionary<int, string> descriptions;
            int timezone;
            string descr;

            Dictionary<int, int> selected;
            if (m_IsfloorGroup)
                selected = LoadExistingfloornsasDictionary();
            else
                selected = LoadExistingDictionary();

            // Load descriptions
            descriptions = new Dictionary<int, string>();
            // Both sources add into one dictionary with Add. A number present both in tZones and
            // among the soft-zone doors raises ArgumentException, so the numbers must be distinct
            // across the two.
            LoadDescriptions(descriptions);
            LoadSoftZDescriptions(descriptions);

            // set timezones
            foreach (ListViewItem item in listElements.Items)
            {
                // The row text must be an integer, or int.Parse throws FormatException.
                int doorId = int.Parse(item.Text);
                if (selected.ContainsKey(doorId))
                {
                    timezone = selected[doorId];
                    descr = string.Empty;
                    // The description comes from the panel's own rows first, then from the
                    // predefined table, else it stays empty. For example, timezone 25 with no row
                    // numbered 25 gets the unlock description.
                    if (descriptions.ContainsKey(timezone))
                        descr = descriptions[timezone];
                    else if (m_Predefined.ContainsKey(timezone))
                        descr = m_Predefined[timezone];

                    item.SubItems.Add(timezone.ToString());
                    item.SubItems.Add(descr);
                }
            }
        }

        /// <summary>
        /// Maps door number to stored timezone. The casts require both columns to come back as
        /// Int32, and a door stored twice for the group makes Add throw.
        /// </summary>
        private Dictionary<int, int> LoadExistingDictionary()
        {
            var query = "SELECT DoorNumber,Timezone FROM DoorGroupDoor WHERE DoorGroupID = {0}";
            query = string.Format(query, m_GroupID);
            var table = DBMgr.GetArray(m_DBComm, query);
            var result = new Dictionary<int, int>();
            foreach (object[] item in table)
            {
                int doorNumber = (int) item[0];
                int timezone = (int) item[1];

                result.Add(doorNumber, timezone);
            }
            return result;
        }

        /// <summary>
        /// Same as LoadExistingDictionary, but reads floor numbers from FloorGroupFloor.
        /// </summary>
        private Dictionary<int, int> LoadExistingfloornsasDictionary()
        {
            var query = "SELECT FloorNumber,Timezone FROM FloorGroupFloor WHERE FloorGroupID = {0}";
            query = string.Format(query, m_GroupID);
            var table = DBMgr.GetArray(m_DBComm, query);
            var result = new Dictionary<int, int>();
            foreach (object[] item in table)
            {
                int floorNumber = (int)item[0];
                int timezone = (int)item[1];

                result.Add(floorNumber, timezone);
            }
            return result;
        }

        /// <summary>
        /// Reads the same enabled tZones rows that LoadTimezones lists, keyed by their number.
        /// </summary>
        private void LoadDescriptions(Dictionary<int, string> descriptions)
        {
            var query = "SELECT DoorNumber,Configuration FROM tZones WHERE PanelID = {0} AND InEnabled = 1";
            query = String.Format(query, m_PanelID);
            var result = DBMgr.GetArray(m_DBComm, query);
            foreach (object[] rec in result)
            {
                var timezone = (int) rec[0];
                var descr = rec[1].ToString();
                descriptions.Add(timezone, descr);
            }
        }

        private void LoadSoftZDescriptions(Dictionary<int, string> descriptions)
        {
            var query = @"select DoorNumber,Configuration from Doors where PanelID={0} and ReaderModule = 0";
            query = String.Format(query, m_PanelID);
            var result = DBMgr.GetArray(m_DBComm, query);
            foreach (object[] rec in result)
            {
                var timezone = (int) rec[0];
                var descr = rec[1].ToString();
                descriptions.Add(timezone, descr);
            }
        }

        /// <summary>
        /// The menu is attached only while a row is selected, so both menu handlers can read
        /// SelectedItems[0]. With MultiSelect off, that is the only selected row.
        /// </summary>
        private void listElements_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (listElements.SelectedItems.Count == 0)
                listElements.ContextMenuStrip = null;
            else
                listElements.ContextMenuStrip = contextMenuStrip;
        }

        private void menuItemSetTimeZone_Click(object sender, EventArgs e)
        {
            var item = listElements.SelectedItems[0];
            var tzID = int.Parse(item.SubItems[0].Text);

            bool loadSoftZone = false;

            // Soft zones are offered for every floor group, and for door rows numbered 16 or less.
            // Door 12 gets them; door 20 does not.
            if (m_IsfloorGroup)
                loadSoftZone = true;
            else if (tzID <= 16)
                loadSoftZone = true;

            var dlg = new SelectTimezone(m_DBComm, m_TypeMaker, m_PanelID, loadSoftZone, m_Predefined);
            if (dlg.ShowDialog() == DialogResult.OK)
            {
                // Overwrites the existing timezone sub-items or appends them, so a row stays at
                // either two or four sub-items.
                if (item.SubItems.Count == 4)
                {
                    item.SubItems[2].Text = dlg.Timezone.ToString();
                    item.SubItems[3].Text = dlg.Description;
                }
                else
                {
                    item.SubItems.Add(dlg.Timezone.ToString());
                    item.SubItems.Add(dlg.Description);
                }
            }
        }

        private void menuItemResetTimezone_Click(object sender, EventArgs e)
        {
            var item = listElements.SelectedItems[0];
            if (item.SubItems.Count == 4)
            {
                // Index 3 is removed before index 2. Removing 2 first would shift the description
                // down to index 2, and RemoveAt(3) would then be out of range.
                item.SubItems.RemoveAt(3);
                item.SubItems.RemoveAt(2);
            }
        }

        /// <summary>
        /// Saving writes straight through the shared command, and setting DialogResult then closes
        /// the modal form. Cancel carries DialogResult.Cancel and closes without any write.
        /// </summary>
        private void buttonOk_Click(object sender, EventArgs e)
        {
            if (m_IsfloorGroup)
                SaveFloors();
            else
                SaveTimezones();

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
        /// MultiSelect is false and FullRowSelect is true, so a click selects one whole row, which
        /// the menu handlers rely on.
        /// </summary>
        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
            var resources = new ComponentResourceManager(typeof(DoorFloorGroupEditor));
            listElements = new ListView();
            columnHeaderNumber = new ColumnHeader();
            columnHeaderDescription = new ColumnHeader();
            columnHeaderTimezone = new ColumnHeader();
            columnHeaderTimezoneDescription = new ColumnHeader();
            buttonCancel = new Button();
            buttonOk = new Button();
            contextMenuStrip = new ContextMenuStrip(components);
            menuItemSetTimeZone = new ToolStripMenuItem();
            toolStripSeparator = new ToolStripSeparator();
            menuItemResetTimezone = new ToolStripMenuItem();
            contextMenuStrip.SuspendLayout();
            this.SuspendLayout();

            listElements.Columns.AddRange(new ColumnHeader[] {
                columnHeaderNumber,
                columnHeaderDescription,
                columnHeaderTimezone,
                columnHeaderTimezoneDescription});
            listElements.FullRowSelect = true;
            listElements.HideSelection = false;
            resources.ApplyResources(listElements, "listElements");
            listElements.MultiSelect = false;
            listElements.Name = "listElements";
            listElements.UseCompatibleStateImageBehavior = false;
            listElements.View = View.Details;
            listElements.SelectedIndexChanged += new EventHandler(listElements_SelectedIndexChanged);

            resources.ApplyResources(columnHeaderNumber, "columnHeaderNumber");
            resources.ApplyResources(columnHeaderDescription, "columnHeaderDescription");
            resources.ApplyResources(columnHeaderTimezone, "columnHeaderTimezone");
            resources.ApplyResources(columnHeaderTimezoneDescription, "columnHeaderTimezoneDescription");

            buttonCancel.DialogResult = DialogResult.Cancel;
            resources.ApplyResources(buttonCancel, "buttonCancel");
            buttonCancel.Name = "buttonCancel";
            buttonCancel.UseVisualStyleBackColor = true;

            resources.ApplyResources(buttonOk, "buttonOk");
            buttonOk.Name = "buttonOk";
            buttonOk.UseVisualStyleBackColor = true;
            buttonOk.Click += new EventHandler(buttonOk_Click);

            contextMenuStrip.Items.AddRange(new ToolStripItem[] {
                menuItemSetTimeZone,
                toolStripSeparator,
                menuItemResetTimezone});
            contextMenuStrip.Name = "contextMenuStrip";
            resources.ApplyResources(contextMenuStrip, "contextMenuStrip");

            menuItemSetTimeZone.Name = "menuItemSetTimeZone";
            resources.ApplyResources(menuItemSetTimeZone, "menuItemSetTimeZone");
            menuItemSetTimeZone.Click += new EventHandler(menuItemSetTimeZone_Click);

            toolStripSeparator.Name = "toolStripSeparator";
            resources.ApplyResources(toolStripSeparator, "toolStripSeparator");

            menuItemResetTimezone.Name = "menuItemResetTimezone";
            resources.ApplyResources(menuItemResetTimezone, "menuItemResetTimezone");
            menuItemResetTimezone.Click += new EventHandler(menuItemResetTimezone_Click);

            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = AutoScaleMode.Font;
            this.Controls.Add(buttonOk);
            this.Controls.Add(buttonCancel);
            this.Controls.Add(listElements);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            this.Name = "DoorFloorGroupEditor";
            ShowIcon = false;
            ShowInTaskbar = false;
            contextMenuStrip.ResumeLayout(false);
            this.ResumeLayout(false);
        }
    }
}
