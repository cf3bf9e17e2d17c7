/*
 * Shows a dialog where the user chooses which diagnostic report parts to produce, as two checked
 * lists: one of devices and one of event-log options. The constructor takes a starting flag mask,
 * where zero means all, and fills both lists, checking each item whose flag overlaps that mask.
 * Reading SelectedReportItems rebuilds the mask by OR-ing the flags of every checked item in both
 * lists, so it reflects the boxes at the moment of reading rather than the value passed in. Each
 * list has a select-all checkbox that sets every item to its own state.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using BraleNix.CommandControl;
using BraleNix.Config;
using ZalvaRel.Configuration;
using UdPluginApi.Framework;
using UdPluginApi.Utilities;

namespace BraleNixAPlugin
{
    public partial class DiagnosticsView : Form
    {
        private readonly IUdFailureLog failureLog;
        private readonly TypeMaker typeMaker;
        /// <summary>
        /// Mask used to decide initial check states while the lists load; CollectSelectedReports
        /// overwrites it later.
        /// </summary>
        private DiagnosticReportElement selectedReports = DiagnosticReportElement.ALL;
        private IContainer components;
        private FlowLayoutPanel flpButtons;
        private Button btnCancel;
        private Button btnOk;
        private CheckBox chkSelectAllReports;
        internal CheckedListBox DeviceReportList;
        private GroupBox grpReports;
        private GroupBox grpEvents;
        internal CheckedListBox OptionList;
        private CheckBox chkSelectAllEvents;

        public DiagnosticsView(IUdFailureLog failureLog, TypeMaker fullTypeMaker, int deviceIdentifier, IUdDbConnectionFactory dbConnectionFactory,
            DiagnosticReportElement selectedReports)
        {
            this.failureLog = failureLog;
            typeMaker = fullTypeMaker;
            // Must run before the loads below, because it creates the lists they fill.
            InitializeComponent();
            // A zero mask would leave every box unchecked, so it is widened to all flags.
            if (selectedReports == 0)
            {
                SelectedReportItems = DiagnosticReportElement.ALL;
            }
            else
            {
                SelectedReportItems = selectedReports;
            }

            // Both loads read selectedReports, so they must come after the mask is stored above.
            LoadReportDevices(deviceIdentifier, dbConnectionFactory);
            LoadEventLogOptions();
        }

        private IUdFailureLog GetFailureLog()
        {
            return failureLog;
        }

        private TypeMaker GetTypeMaker()
        {
            return typeMaker;
        }

        /// <summary>
        /// Starts from zero and ORs in each checked item's flag; for example, a checked device with
        /// flag A and a checked option with flag B give A|B, and nothing checked gives zero.
        /// </summary>
        private DiagnosticReportElement CollectSelectedReports()
        {
            selectedReports = 0;
            foreach (ReportItem item in DeviceReportList.CheckedItems)
            {
                selectedReports |= item.GetReportElement();
            }

            foreach (ReportItem option in OptionList.CheckedItems)
            {
                selectedReports |= option.GetReportElement();
            }

            return selectedReports;
        }

        public object SelectedReportItems
        {
            get { return CollectSelectedReports(); }
            // Only stores the mask; the lists read it while loading, so setting it afterwards does
            // not change any check box.
            set { selectedReports = (DiagnosticReportElement) value; }
        }

        // --- Select All for Report Generation ---
        private void chkSelectAllReports_CheckedChanged(object sender, EventArgs e)
        {
            // Turning select-all off also unchecks items the user had checked one by one.
            for (int index = 0; index < DeviceReportList.Items.Count; index++)
                DeviceReportList.SetItemChecked(index, chkSelectAllReports.Checked);
        }

        // --- Select All for Event Logs ---
        private void chkSelectAllEvents_CheckedChanged(object sender, EventArgs e)
        {
            for (int index = 0; index < OptionList.Items.Count; index++)
                OptionList.SetItemChecked(index, chkSelectAllEvents.Checked);
        }

        private void LoadReportDevices(int deviceIdentifier, IUdDbConnectionFactory dbConnectionFactory)
        {
            DeviceReportList.Items.Clear();

            // Zero selects the scheduler device set with no database lookup; any other identifier
            // queries devices through the failure log, type maker and connection factory.
            if (deviceIdentifier == 0)
            {
                foreach (KeyValuePair<DiagnosticReportElement, string> device in CommandControlReporter.GetSchedulerReportDevices())
                {
                    // An item starts checked when any bit of its flag is in the mask.
                    bool isChecked = (selectedReports & device.Key) != 0;
                    DeviceReportList.Items.Add(new ReportItem(device.Key, device.Value), isChecked);
                }
            }
            else
            {
                foreach (KeyValuePair<DiagnosticReportElement, string> device in
                    CommandControlReporter.GetReportDevices(GetFailureLog(), GetTypeMaker(), deviceIdentifier, dbConnectionFactory))
                {
                    bool isChecked = (selectedReports & device.Key) != 0;
                    DeviceReportList.Items.Add(new ReportItem(device.Key, device.Value), isChecked);
                }
            }

        }

        /// <summary>
        /// Adds four fixed options with localized labels, each checked when its flag is in the
        /// mask.
        /// </summary>
        private void LoadEventLogOptions()
        {
            OptionList.Items.Clear();
            OptionList.Items.Add(new ReportItem(DiagnosticReportElement.LOCAL_EVENT_LOG_4X00,
                CultureResources.GetString(StringDecoder.aap(-721620631))), ((selectedReports & DiagnosticReportElement.LOCAL_EVENT_LOG_4X00) != 0));
            OptionList.Items.Add(new ReportItem(DiagnosticReportElement.LOCAL_EVENT_LOG_5X00,
                CultureResources.GetString(StringDecoder.aap(-721620599))), ((selectedReports & DiagnosticReportElement.LOCAL_EVENT_LOG_5X00) != 0));
            OptionList.Items.Add(new ReportItem(DiagnosticReportElement.EVENT_DETAIL_DATA,
                CultureResources.GetString(StringDecoder.aap(-721620568))), ((selectedReports & DiagnosticReportElement.EVENT_DETAIL_DATA) != 0));
            OptionList.Items.Add(new ReportItem(DiagnosticReportElement.SIMPLE_EVENT_DATA,
                CultureResources.GetString(StringDecoder.aap(-721620527))), ((selectedReports & DiagnosticReportElement.SIMPLE_EVENT_DATA) != 0));
        }

        protected override void Dispose(bool disposing)
        {
            if ((disposing) && (components != null))
            {
                components.Dispose();
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// Layout is suspended while controls are added and resumed at the end; OK and Cancel carry
        /// dialog results and are bound to Enter and Escape.
        /// </summary>
        private void InitializeComponent()
        {
            var resources = new System.ComponentModel.ComponentResourceManager(typeof (DiagnosticsView));
            this.flpButtons = new System.Windows.Forms.FlowLayoutPanel();
            this.btnCancel = new System.Windows.Forms.Button();
            this.btnOk = new System.Windows.Forms.Button();
            this.chkSelectAllReports = new System.Windows.Forms.CheckBox();
            this.DeviceReportList = new System.Windows.Forms.CheckedListBox();
            this.grpReports = new System.Windows.Forms.GroupBox();
            this.grpEvents = new System.Windows.Forms.GroupBox();
            this.chkSelectAllEvents = new System.Windows.Forms.CheckBox();
            this.OptionList = new System.Windows.Forms.CheckedListBox();
            this.flpButtons.SuspendLayout();
            this.grpReports.SuspendLayout();
            this.grpEvents.SuspendLayout();
            this.SuspendLayout();
            this.flpButtons.Controls.Add(this.btnCancel);
            this.flpButtons.Controls.Add(this.btnOk);
            resources.ApplyResources(this.flpButtons, StringDecoder.aap(-721620499));
            this.flpButtons.Name = StringDecoder.aap(-721620499);
            this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            resources.ApplyResources(this.btnCancel, StringDecoder.aap(-721620965));
            this.btnCancel.Name = StringDecoder.aap(-721620965);
            this.btnCancel.UseVisualStyleBackColor = true;
            this.btnOk.DialogResult = System.Windows.Forms.DialogResult.OK;
            resources.ApplyResources(this.btnOk, StringDecoder.aap(-721620981));
            this.btnOk.Name = StringDecoder.aap(-721620981);
            this.btnOk.UseVisualStyleBackColor = true;
            resources.ApplyResources(this.chkSelectAllReports, StringDecoder.aap(-721620929));
            this.chkSelectAllReports.Name = StringDecoder.aap(-721620929);
            this.chkSelectAllReports.UseVisualStyleBackColor = true;
            this.chkSelectAllReports.CheckedChanged += new System.EventHandler(this.chkSelectAllReports_CheckedChanged);
            this.DeviceReportList.BackColor = System.Drawing.SystemColors.Control;
            this.DeviceReportList.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.DeviceReportList.CheckOnClick = true;
            this.DeviceReportList.FormattingEnabled = true;
            resources.ApplyResources(this.DeviceReportList, StringDecoder.aap(-721620951));
            this.DeviceReportList.Name = StringDecoder.aap(-721620951);
            this.grpReports.Controls.Add(this.chkSelectAllReports);
            this.grpReports.Controls.Add(this.DeviceReportList);
            resources.ApplyResources(this.grpReports, StringDecoder.aap(-721620907));
            this.grpReports.Name = StringDecoder.aap(-721620907);
            this.grpReports.TabStop = false;
            this.grpEvents.Controls.Add(this.chkSelectAllEvents);
            this.grpEvents.Controls.Add(this.OptionList);
            resources.ApplyResources(this.grpEvents, StringDecoder.aap(-721620917));
            this.grpEvents.Name = StringDecoder.aap(-721620917);
            this.grpEvents.TabStop = false;
            resources.ApplyResources(this.chkSelectAllEvents, StringDecoder.aap(-721620869));
            this.chkSelectAllEvents.Name = StringDecoder.aap(-721620869);
            this.chkSelectAllEvents.UseVisualStyleBackColor = true;
            this.chkSelectAllEvents.CheckedChanged += new System.EventHandler(this.chkSelectAllEvents_CheckedChanged);
            this.OptionList.BackColor = System.Drawing.SystemColors.Control;
            this.OptionList.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.OptionList.CheckOnClick = true;
            resources.ApplyResources(this.OptionList, StringDecoder.aap(-721620894));
            this.OptionList.FormattingEnabled = true;
            this.OptionList.Name = StringDecoder.aap(-721620894);
            this.AcceptButton = this.btnOk;
            resources.ApplyResources(this, StringDecoder.aap(-721619330));
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.btnCancel;
            this.Controls.Add(this.grpEvents);
            this.Controls.Add(this.grpReports);
            this.Controls.Add(this.flpButtons);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = StringDecoder.aap(-721620850);
            this.ShowIcon = false;
            this.flpButtons.ResumeLayout(false);
            this.grpReports.ResumeLayout(false);
            this.grpReports.PerformLayout();
            this.grpEvents.ResumeLayout(false);
            this.grpEvents.PerformLayout();
            this.ResumeLayout(false);
        }

        internal sealed partial class ReportItem
        {
            /// <summary>
            /// Pairs one report flag with its label; ToString returns the label, which the checked
            /// lists display.
            /// </summary>
            private DiagnosticReportElement reportElement;
            private string displayText;

            internal ReportItem(DiagnosticReportElement element, string text)
            {
                SetReportElement(element);
                SetDisplayText(text);
            }

            public override string ToString()
            {
                return GetDisplayText();
            }
        }
    }
}
