/*
 * Dialog that lets the user pick diagnostic report elements, which are combined as bit flags. The
 * constructor fills two checked lists: device entries come from CommandControlReporter, and the
 * preview list has four fixed entries. Each item starts checked when its flag overlaps the
 * incoming selection. Reading SelectedReportItems ignores that incoming value and ORs together the
 * flags of every checked item in both lists. Each toggle checkbox checks or unchecks all items in
 * its own list.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using IXRIREL.CommandControl;
using IXRIREL.Config;
using UdPluginApi.Framework;
using UdPluginApi.Utilities;

namespace ATS1000APlugin
{
    /// <seealso cref="System.Windows.Forms.Form" />
    public partial class DiagnosticsView : Form
    {
        #region ListItems
        /// <summary>
        /// Pairs one report flag with its display text; ToString returns the text, which the
        /// CheckedListBox shows as the item label.
        /// </summary>
        internal sealed class ReportItem
        {
            #region Private data

            private DiagnosticReportElement reportElement;
            private string commandDescription;

            #endregion Private data

            #region Constructor
            internal ReportItem(DiagnosticReportElement commandId, string description)
            {
                ReportElement = commandId;
                CommandDescription = description;
            }
            #endregion Constructor

            #region Properties
            internal DiagnosticReportElement ReportElement
            {
                get => reportElement;
                private set => reportElement = value;
            }

            internal string CommandDescription
            {
                get => commandDescription;
                private set => commandDescription = value;
            }
            #endregion Properties

            #region Public ovveride
            public override string ToString() => CommandDescription;
            #endregion Public ovveride
        }
        #endregion ListItems

        #region Private data
        /// <summary>
        /// Used as the mask that decides which items start checked; the constructor overwrites it
        /// before either list is filled.
        /// </summary>
        private DiagnosticReportElement selectedReportItems = DiagnosticReportElement.All;
        private readonly IUdEnvironmentInfo environmentInfo;
        #endregion Private data

        #region Constructor
        public DiagnosticsView(IUdFailureLog failureLog, IUdEnvironmentInfo environmentInfo, int deviceIdentifier, Func<System.Data.IDbConnection> dbConnectionFactory, DiagnosticReportElement selectedReports)
        {
            InitializeComponent();
            this.environmentInfo = environmentInfo;
            // An Undefined selection is replaced by All, so every item whose flag overlaps All
            // starts checked.
            if (selectedReports == DiagnosticReportElement.Undefined)
                SelectedReportItems = DiagnosticReportElement.All;
            else
                SelectedReportItems = selectedReports;
            // The selection must be stored before these calls, because both readers test each
            // item's flag against selectedReportItems.
            ReadListDevices(deviceIdentifier, dbConnectionFactory, failureLog);
            ReadListPreview();
        }
        #endregion Constructor

        #region Properties
        private DiagnosticReportElement CalculateSelectedItems()
        {
            // Overwrites the field, so reading the property also replaces the stored selection
            // with the current check states. Example: with only AllParameter and Calibration
            // checked, the result is AllParameter | Calibration.
            selectedReportItems = DiagnosticReportElement.Undefined;
            foreach (ReportItem command in schedulerReportList.CheckedItems)
            {
                selectedReportItems |= command.ReportElement;
            }
            foreach (ReportItem command in reportList.CheckedItems)
            {
                selectedReportItems |= command.ReportElement;
            }
            return selectedReportItems;
        }

        /// <summary>
        /// The setter only stores the value and does not re-check any list items; the getter always
        /// rebuilds the result from the check states.
        /// </summary>
        public object SelectedReportItems
        {
            get => CalculateSelectedItems();
            set => selectedReportItems = (DiagnosticReportElement) value;
        }
        #endregion Properties

        #region Controls Event Handler

        /// <summary>
        /// Sets every item to the toggle's current state, so clearing the toggle unchecks the whole
        /// list.
        /// </summary>
        private void ToggleDevicesState(object sender, EventArgs e)
        {
            for (int i = 0; i < schedulerReportList.Items.Count; i++)
            {
                schedulerReportList.SetItemChecked(i, toggleDevicesState.Checked);
            }
        }
        private void TogglePreviewState(object sender, EventArgs e)
        {
            for (int i = 0; i < reportList.Items.Count; i++)
            {
                reportList.SetItemChecked(i, togglePreviewState.Checked);
            }
        }
        #endregion Controls Event Handler

        #region Private methods

        private void ReadListDevices(int deviceIdentifier, Func<System.Data.IDbConnection> dbConnectionFactory, IUdFailureLog failureLog)
        {
            schedulerReportList.Items.Clear();
            // An identifier of zero selects the scheduler device set, which needs no failure log
            // or database connection.
            if (deviceIdentifier == 0)
            {
                foreach (KeyValuePair<DiagnosticReportElement, string> item in CommandControlReporter.GetSchedulerReportDevices())
                {
                    // Any shared bit is enough. Example: if the selection is AllParameter |
                    // Calibration and the item key is Calibration, the AND is nonzero and the item
                    // starts checked.
                    bool isSelected = (selectedReportItems & item.Key) != 0;
                    schedulerReportList.Items.Add(new ReportItem(item.Key, item.Value), isSelected);
                }

                return;
            }
            foreach (KeyValuePair<DiagnosticReportElement, string> item in CommandControlReporter.GetReportDevices(failureLog, environmentInfo, deviceIdentifier, dbConnectionFactory))
            {
                bool isSelected = (selectedReportItems & item.Key) != 0;
                schedulerReportList.Items.Add(new ReportItem(item.Key, item.Value), isSelected);
            }
        }

        /// <summary>
        /// Always adds the same four entries, each labelled from culture resources by a command
        /// name and pre-checked against the stored selection.
        /// </summary>
        private void ReadListPreview()
        {
            reportList.Items.Clear();
            reportList.Items.Add(new ReportItem(DiagnosticReportElement.AllParameter, CultureResources.GetString(nameof(Dl500Commands.CmdReadAllData))), (selectedReportItems & DiagnosticReportElement.AllParameter) != 0);
            reportList.Items.Add(new ReportItem(DiagnosticReportElement.PerformanceData, CultureResources.GetString(nameof(Dl500Commands.CmdReadInhalationFlowData))), (selectedReportItems & DiagnosticReportElement.PerformanceData) != 0);
            reportList.Items.Add(new ReportItem(DiagnosticReportElement.Calibration, CultureResources.GetString(nameof(Dl500Commands.CmdReadCalibration))), (selectedReportItems & DiagnosticReportElement.Calibration) != 0);
            reportList.Items.Add(new ReportItem(DiagnosticReportElement.DiarrheaPackets, CultureResources.GetString(nameof(Dl500Commands.CmdDiarrheas))), (selectedReportItems & DiagnosticReportElement.DiarrheaPackets) != 0);
        }
        #endregion Private methods

        #region Protected methods

        /// <summary>
        /// Releases the unmanaged resources used by the <see cref="T:System.Windows.Forms.Control" /> and its child controls and optionally releases the managed resources.
        /// </summary>
        /// <param name="disposing">true to release both managed and unmanaged resources; false to release only unmanaged resources.</param>
        protected override void Dispose(bool disposing)
        {
            // Managed components are released only on an explicit dispose, not during
            // finalization.
            if (disposing)
            {
                components?.Dispose();
            }
            base.Dispose(disposing);
        }
        #endregion Protected methods
    }
}
