/*
 * Modal picker that lists the timezones a row can use and, after OK, exposes the chosen number and
 * description. The list holds the panel's enabled time-schedule rows, predefined 25, the soft-zone
 * doors when the caller asks for them, and the other predefined entries. Selecting a row copies
 * its values into the fields behind Timezone and Description and enables OK. OK's DialogResult
 * then closes the form.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Windows.Forms;
using Classic.Config;
using ZalvaRel.Configuration;

namespace Classic.ConfigurationControl.Classic.Editor
{
    public class SelectTimezone : Form
    {
        private readonly IDbCommand m_DBComm;
        private readonly TypeMaker m_TypeMaker;
        private readonly int m_PanelID;
        /// <summary>
        /// Set by the caller. DoorFloorGroupEditor passes true for floor groups and for door rows
        /// numbered 16 or less.
        /// </summary>
        private readonly bool m_LoadSoftZone;
        private readonly Dictionary<int, string> m_Predefined;

        /// <summary>
        /// Written only by the selection handler.
        /// </summary>
        private int m_Timezone;
        private string m_Description;

        private IContainer components;
        private ListView listElements;
        private ColumnHeader columnHeaderNumber;
        private ColumnHeader columnHeaderDescription;
        private Button buttonCancel;
        private Button buttonOk;

        public SelectTimezone(IDbCommand dbCommand, TypeMaker typeMaker, int panelID, bool loadSoftZone, Dictionary<int, string> predefined)
        {
            InitializeComponent();

            m_DBComm = dbCommand;
            m_TypeMaker = typeMaker;
            m_PanelID = panelID;
            m_LoadSoftZone = loadSoftZone;
            m_Predefined = predefined;

            // initially disabled - to be changed in SelectedIndexshanged event handler
            buttonOk.Enabled = false;

            LoadTimezones();
        }

        /// <summary>
        /// Number of the last selected row. It stays 0 if nothing was ever selected, but that
        /// cannot reach OK because the button is disabled until a selection exists.
        /// </summary>
        public int Timezone
        {
            get { return m_Timezone; }
        }

        public string Description
        {
            get { return m_Description; }
        }

        /// <summary>
        /// Predefined 25 is placed right after the schedule rows, and the final loop skips it so it
        /// appears only once. The remaining predefined keys follow in dictionary enumeration order.
        /// </summary>
        private void LoadTimezones()
        {
            // read time schedule module programming
            var query = "SELECT DoorNumber,Configuration FROM tZones WHERE PanelID = {0} AND InEnabled = 1";
            query = string.Format(query, m_PanelID);
            foreach (object[] rec in DBMgr.GetArray(m_DBComm, query))
            {
                var item = new ListViewItem(rec[0].ToString());
                item.SubItems.Add(rec[1].ToString());
                listElements.Items.Add(item);
            }

            // init timezones - pre-defined

            // unlock
            if (m_Predefined.ContainsKey(25))
            {
                var prItem = new ListViewItem("25");
                prItem.SubItems.Add(m_Predefined[25]);
                listElements.Items.Add(prItem);
            }

            // soft-zones
            if (m_LoadSoftZone)
            {
                query = "SELECT DoorNumber,Configuration FROM Doors WHERE PanelID = {0} AND ReaderModule = 0";
                query = string.Format(query, m_PanelID);
                foreach (object[] rec in DBMgr.GetArray(m_DBComm, query))
                {
                    var item = new ListViewItem(rec[0].ToString());
                    item.SubItems.Add(rec[1].ToString());
                    listElements.Items.Add(item);
                }
            }

            // other
            foreach (int i in m_Predefined.Keys)
            {
                if (i != 25)
                {
                    var prItem = new ListViewItem(i.ToString());
                    prItem.SubItems.Add(m_Predefined[i]);
                    listElements.Items.Add(prItem);
                }
            }
        }

        /// <summary>
        /// Runs on every selection change, including when the selection is cleared, which disables
        /// OK again. The values read here are what the caller sees after OK, and the row text must
        /// parse as an integer.
        /// </summary>
        private void listElements_SelectedIndexChanged(object sender, System.EventArgs e)
        {
            if (listElements.SelectedItems.Count == 0)
                buttonOk.Enabled = false;
            else
            {
                var item = listElements.SelectedItems[0];
                // assign propety to m_Timezone
                m_Timezone = int.Parse(item.Text);
                // assign propety to m_Description
                m_Description = item.SubItems[1].Text;

                buttonOk.Enabled = true;
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            var resources = new ComponentResourceManager(typeof(SelectTimezone));
            listElements = new ListView();
            columnHeaderNumber = new ColumnHeader();
            columnHeaderDescription = new ColumnHeader();
            buttonCancel = new Button();
            buttonOk = new Button();
            this.SuspendLayout();

            listElements.Columns.AddRange(new ColumnHeader[] {
                columnHeaderNumber,
                columnHeaderDescription});
            listElements.FullRowSelect = true;
            listElements.HideSelection = false;
            resources.ApplyResources(listElements, "listElements");
            listElements.MultiSelect = false;
            listElements.Name = "listElements";
            listElements.UseCompatibleStateImageBehavior = false;
            listElements.View = View.Details;
            listElements.SelectedIndexChanged += new System.EventHandler(listElements_SelectedIndexChanged);

            resources.ApplyResources(columnHeaderNumber, "columnHeaderNumber");
            resources.ApplyResources(columnHeaderDescription, "columnHeaderDescription");

            buttonCancel.DialogResult = DialogResult.Cancel;
            resources.ApplyResources(buttonCancel, "buttonCancel");
            buttonCancel.Name = "buttonCancel";
            buttonCancel.UseVisualStyleBackColor = true;

            buttonOk.DialogResult = DialogResult.OK;
            resources.ApplyResources(buttonOk, "buttonOk");
            buttonOk.Name = "buttonOk";
            buttonOk.UseVisualStyleBackColor = true;

            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = AutoScaleMode.Font;
            this.Controls.Add(buttonOk);
            this.Controls.Add(buttonCancel);
            this.Controls.Add(listElements);
            MaximizeBox = false;
            MinimizeBox = false;
            this.Name = "SelectTimezone";
            ShowIcon = false;
            ShowInTaskbar = false;
            this.ResumeLayout(false);
        }
    }
}
