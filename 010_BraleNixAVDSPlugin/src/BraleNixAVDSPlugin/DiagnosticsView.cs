/*
 * Dialog that lets the user choose which diagnostics sections to include, shown as two checked
 * lists: one filled from CommandControlReporter and one with three fixed extra options. The
 * selection is kept as a DiagnosticReportElement flag mask. The constructor stores the incoming
 * mask, the two Initialize methods read it to set each item's starting check state, and
 * SelectedReportItems later rebuilds the mask from the checked items of both lists. Each list has
 * its own select-all checkbox that checks or clears all of its items.
 */
using System;
using System.Windows.Forms;
using EvteTix.CommandControl;
using EvteTix.Config;
using UdPluginApi.Framework;
using UdPluginApi.Utilities;

namespace BraleNixAVDSPlugin
{
    /// <summary>
    /// Form to customize BraleNix Diagnostics report. User can select what he/she wants to get (panel info, zones info etc.).
    /// </summary>
    public class DiagnosticsView : Form
    {
        /// <summary>
        /// Current state of the checkbox list
        /// </summary>
        private DiagnosticReportElement reportElements = DiagnosticReportElement.IoBoardA | (DiagnosticReportElement)4 | DiagnosticReportElement.MaintenanceContact | DiagnosticReportElement.IoBoardB;

        #region Constructors

        public DiagnosticsView(IUdFailureLog failureLog, int deviceIdentifier, IUdDbConnectionFactory dbConnectionFactory, DiagnosticReportElement selectedReports)
        {
            InitializeComponent();

            // A zero mask means there is no earlier selection, so the default mask is used: both
            // IO boards, the maintenance contact and the flag with value 4. This must happen
            // before the lists are filled, since they read the mask.
            if (selectedReports == 0)
                SelectedReportItems = DiagnosticReportElement.IoBoardA | (DiagnosticReportElement)4 | DiagnosticReportElement.MaintenanceContact | DiagnosticReportElement.IoBoardB;
            else
                SelectedReportItems = selectedReports;

            // Initialize the list of report elements
            InitializeReportWindow(failureLog, deviceIdentifier, dbConnectionFactory);
            // Runs after the mask is stored, so the three extra options start checked or cleared
            // according to it.
            InitializeReportWindowExtraOptions();
        }

        #endregion

        #region Methods

        #region Private

        /// <summary>
        /// Get the diagnostic report elements selected on the form
        /// </summary>
        private DiagnosticReportElement GetReportElements()
        {
            // Reset first so that items unchecked since the last read drop out. The result is the
            // bitwise OR of every checked item in both lists, and a flag that appears in both
            // lists counts only once.
            reportElements = 0;

            foreach (ReportListItem item in this.schedulerReportList.CheckedItems)
            {
                reportElements |= item.ReportType;
            }
            foreach (ReportListItem item in this.reportList.CheckedItems)
            {
                reportElements |= item.ReportType;
            }

            return reportElements;
        }

        #endregion

        #region Event handling methods

        /// <summary>
        /// Enables/Disables all the options in the checkbox list based in the checkbox value
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void chkSelectAll_CheckedChanged(object sender, EventArgs e)
        {
            // Affects only the first list; the extra options have their own select-all handler.
            for (var i = 0; i < this.schedulerReportList.Items.Count; i++)
            {
                this.schedulerReportList.SetItemChecked(i, this.chkSelectAll.Checked);
            }
        }

        private void OnExtraOptionsSelectAllCheckChanged(object sender, EventArgs e)
        {
            for (var i = 0; i < this.reportList.Items.Count; i++)
            {
                this.reportList.SetItemChecked(i, this.chkExtraOptionsSelectAll.Checked);
            }
        }

        #endregion

        #region Initialization

        /// <summary>
        /// Initializes the list of checkboxes.
        /// </summary>
        /// <param name="failureLog"></param>
        /// <param name="deviceIdentifier"></param>
        /// <param name="dbConnectionFactory"></param>
        private void InitializeReportWindow(IUdFailureLog failureLog, int deviceIdentifier, IUdDbConnectionFactory dbConnectionFactory)
        {
            // Cleared so that filling the list again does not add duplicate items.
            this.schedulerReportList.Items.Clear();

            // no selected item
            if (deviceIdentifier == 0)
            {
                // scheduler report does not include panel options
                foreach (var pair in CommandControlReporter.GetSchedulerReportDevices())
                {
                    // An item starts checked if any of its key's bits are set in the current mask.
                    bool isChecked = (reportElements & pair.Key) != 0;
                    this.schedulerReportList.Items.Add(new ReportListItem(pair.Key, pair.Value), isChecked);
                }
            }
            else
            {
                // Normal report includes the panel options.
                foreach (var pair in CommandControlReporter.GetReportDevices(failureLog, deviceIdentifier, dbConnectionFactory))
                {
                    bool isChecked = (reportElements & pair.Key) != 0;
                    this.schedulerReportList.Items.Add(new ReportListItem(pair.Key, pair.Value), isChecked);
                }
            }
        }

        private void InitializeReportWindowExtraOptions()
        {
            // Cleared before the three fixed options are added, each checked when its flag is in
            // the mask.
            this.reportList.Items.Clear();
            this.reportList.Items.Add(new ReportListItem(DiagnosticReportElement.IoBoardA, CultureResources.GetString("IDC_DIAGNOSTICS_EXTRA_OPTION_IO_BOARD_A")), (reportElements & DiagnosticReportElement.IoBoardA) != 0);
            this.reportList.Items.Add(new ReportListItem(DiagnosticReportElement.IoBoardB, CultureResources.GetString("IDC_DIAGNOSTICS_EXTRA_OPTION_IO_BOARD_B")), (reportElements & DiagnosticReportElement.IoBoardB) != 0);
            this.reportList.Items.Add(new ReportListItem(DiagnosticReportElement.MaintenanceContact, CultureResources.GetString("IDC_DIAGNOSTICS_EXTRA_OPTION_MAINTENANCE_CONTACT")), (reportElements & DiagnosticReportElement.MaintenanceContact) != 0);
        }

        #endregion

        #endregion

        #region Properties

        /// <summary>
        /// Get selected user options of the checkboxes
        /// </summary>
        public object SelectedReportItems
        {
            // Each read rebuilds the mask from the lists and overwrites the stored value.
            get { return GetReportElements(); }
            // The value must be a boxed DiagnosticReportElement, or the cast throws. Setting it
            // changes only the starting check states used by the Initialize methods, not items
            // that are already in the lists.
            set { reportElements = (DiagnosticReportElement) value; }
        }

        #endregion

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            var resources = new System.ComponentModel.ComponentResourceManager(typeof(DiagnosticsView));
            this.flowLayoutPanel1 = new System.Windows.Forms.FlowLayoutPanel();
            this.buttonCancel = new System.Windows.Forms.Button();
            this.buttonOK = new System.Windows.Forms.Button();
            this.chkSelectAll = new System.Windows.Forms.CheckBox();
            this.schedulerReportList = new System.Windows.Forms.CheckedListBox();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.groupBox2 = new System.Windows.Forms.GroupBox();
            this.chkExtraOptionsSelectAll = new System.Windows.Forms.CheckBox();
            this.reportList = new System.Windows.Forms.CheckedListBox();
            this.flowLayoutPanel1.SuspendLayout();
            this.groupBox1.SuspendLayout();
            this.groupBox2.SuspendLayout();
            this.SuspendLayout();
            // 
            // flowLayoutPanel1
            // 
            this.flowLayoutPanel1.Controls.Add(this.buttonCancel);
            this.flowLayoutPanel1.Controls.Add(this.buttonOK);
            resources.ApplyResources(this.flowLayoutPanel1, "flowLayoutPanel1");
            this.flowLayoutPanel1.Name = "flowLayoutPanel1";
            // 
            // buttonCancel
            // 
            this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            resources.ApplyResources(this.buttonCancel, "buttonCancel");
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.UseVisualStyleBackColor = true;
            // 
            // buttonOK
            // 
            this.buttonOK.DialogResult = System.Windows.Forms.DialogResult.OK;
            resources.ApplyResources(this.buttonOK, "buttonOK");
            this.buttonOK.Name = "buttonOK";
            this.buttonOK.UseVisualStyleBackColor = true;
            // 
            // chkSelectAll
            // 
            resources.ApplyResources(this.chkSelectAll, "chkSelectAll");
            this.chkSelectAll.Name = "chkSelectAll";
            this.chkSelectAll.UseVisualStyleBackColor = true;
            this.chkSelectAll.CheckedChanged += new System.EventHandler(this.chkSelectAll_CheckedChanged);
            // 
            // schedulerReportList
            // 
            this.schedulerReportList.BackColor = System.Drawing.SystemColors.Control;
            this.schedulerReportList.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.schedulerReportList.CheckOnClick = true;
            this.schedulerReportList.FormattingEnabled = true;
            resources.ApplyResources(this.schedulerReportList, "chklReportOption");
            this.schedulerReportList.Name = "chklReportOption";
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.chkSelectAll);
            this.groupBox1.Controls.Add(this.schedulerReportList);
            resources.ApplyResources(this.groupBox1, "groupBox1");
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.TabStop = false;
            // 
            // groupBox2
            // 
            this.groupBox2.Controls.Add(this.chkExtraOptionsSelectAll);
            this.groupBox2.Controls.Add(this.reportList);
            resources.ApplyResources(this.groupBox2, "groupBox2");
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.TabStop = false;
            // 
            // chkExtraOptionsSelectAll
            // 
            resources.ApplyResources(this.chkExtraOptionsSelectAll, "chkExtraOptionsSelectAll");
            this.chkExtraOptionsSelectAll.Name = "chkExtraOptionsSelectAll";
            this.chkExtraOptionsSelectAll.UseVisualStyleBackColor = true;
            this.chkExtraOptionsSelectAll.CheckedChanged += new System.EventHandler(this.OnExtraOptionsSelectAllCheckChanged);
            // 
            // reportList
            // 
            this.reportList.BackColor = System.Drawing.SystemColors.Control;
            this.reportList.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.reportList.CheckOnClick = true;
            resources.ApplyResources(this.reportList, "extraOptions");
            this.reportList.FormattingEnabled = true;
            this.reportList.Name = "extraOptions";
            // 
            // DiagnosticsView
            // 
            this.AcceptButton = this.buttonOK;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.buttonCancel;
            this.Controls.Add(this.groupBox2);
            this.Controls.Add(this.groupBox1);
            this.Controls.Add(this.flowLayoutPanel1);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "DiagnosticsView";
            this.ShowIcon = false;
            this.flowLayoutPanel1.ResumeLayout(false);
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.groupBox2.ResumeLayout(false);
            this.groupBox2.PerformLayout();
            this.ResumeLayout(false);
        }

        #endregion

        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.FlowLayoutPanel flowLayoutPanel1;
        private System.Windows.Forms.Button buttonCancel;
        private System.Windows.Forms.Button buttonOK;
        private System.Windows.Forms.CheckBox chkSelectAll;
        /// <summary>
        /// Internal rather than private, so other types in the assembly can read this list; the
        /// same applies to reportList.
        /// </summary>
        internal System.Windows.Forms.CheckedListBox schedulerReportList;
        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.GroupBox groupBox2;
        internal System.Windows.Forms.CheckedListBox reportList;
        private System.Windows.Forms.CheckBox chkExtraOptionsSelectAll;

        /// <summary>
        /// Pairs a flag with its display text. ToString returns Name because CheckedListBox shows
        /// each item through ToString.
        /// </summary>
        internal sealed class ReportListItem
        {
            internal ReportListItem(DiagnosticReportElement type, string name)
            {
                ReportType = type;
                Name = name;
            }

            /// <summary>
            /// The private setter keeps the flag fixed after construction.
            /// </summary>
            public DiagnosticReportElement ReportType { get; private set; }

            public string Name { get; private set; }

            public override string ToString()
            {
                return Name;
            }
        }
    }
}
