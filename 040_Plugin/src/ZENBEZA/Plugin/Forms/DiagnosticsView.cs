/*
 * Shows a dialog where the user picks which diagnostic report elements to include, using two
 * checked lists: one for devices and one for logs. The constructor stores the incoming selection
 * in the flag field before it fills either list, because each item's first check state comes from
 * a bit test against that field. Reading SelectedReportItems builds a fresh flag value by OR-ing
 * the elements of the checked items in both lists. Each of the two "select all" check boxes sets
 * every item in its own list to its state.
 */
using System.Collections.Generic;
using ZENBEZA.CommandControl;
using ZENBEZA.Config;
using UdPluginApi.Utilities;

namespace ZENBEZA.Plugin.Forms
{
    public partial class DiagnosticsView : System.Windows.Forms.Form
    {
        /// <summary>
        /// Holds the selection the lists are built from. The constructor overwrites it before any
        /// list is filled, and each read of SelectedReportItems resets and rebuilds it.
        /// </summary>
        private DiagnosticReportElement _diagnosticReportElement = DiagnosticReportElement.All;
        
        public DiagnosticsView(int deviceIdentifier, UdPluginApi.Framework.IUdDbConnectionFactory dbConnectionFactory, IUdFailureLog failureLog, DiagnosticReportElement selectedReports)
        {
            InitializeComponent();

            // None counts as "no choice yet", so the dialog opens with every item whose flag lies
            // within All already checked.
            if(selectedReports == DiagnosticReportElement.None)
                SelectedReportItems = DiagnosticReportElement.All;
            else
                SelectedReportItems = selectedReports;

            // Must follow the assignment above, because both initializers read
            // _diagnosticReportElement to decide which items start checked.
            InitializeDevicesCategory(deviceIdentifier, dbConnectionFactory, failureLog);
            InitializeEvenLogCategory();
        }

        /// <summary>
        /// Starts from None and ORs in each checked item's element from both lists. For example, if
        /// only the AlarmLog and FaultLog items are checked, the result is AlarmLog | FaultLog. If
        /// nothing is checked, the result is None.
        /// </summary>
        private DiagnosticReportElement ParseSelectedReports()
        {
            _diagnosticReportElement = DiagnosticReportElement.None;
            
            foreach(ReportItem item in deviceList.CheckedItems)
                _diagnosticReportElement |= item.GetElement();

            foreach(ReportItem item in reportList.CheckedItems) 
                _diagnosticReportElement |= item.GetElement();
            
            return _diagnosticReportElement;
        }

        /// <summary>
        /// The getter recomputes the value from the current check states on every read rather than
        /// returning the stored field. The setter casts, so a value that is not a
        /// DiagnosticReportElement throws InvalidCastException.
        /// </summary>
        public object SelectedReportItems
        {
            get => ParseSelectedReports();
            set => _diagnosticReportElement = (DiagnosticReportElement) value;
        }

        
        /// <summary>
        /// Applies the box's new state to every device item, so unchecking it clears all items,
        /// including ones the user checked by hand.
        /// </summary>
        private void SelectAll_CheckStateChanged(object sender, System.EventArgs e)
        {
            for(int i = 0; i < deviceList.Items.Count; i++)
                deviceList.SetItemChecked(i, selectCheck.Checked);
        }
        
        
        /// <summary>
        /// Works like the device handler but on the log list, driven by the second select-all box.
        /// </summary>
        private void SelectAll_CheckStateChanged1(object sender, System.EventArgs e)
        {
            for(int i = 0; i < reportList.Items.Count; i++)
                reportList.SetItemChecked(i, selectCheck1.Checked);
        }
        
        
        /// <summary>
        /// A deviceId of 0 selects the scheduler's device set. Any other id loads that device's
        /// entries through the connection factory and failure log. The list is cleared first, so a
        /// second call does not duplicate items.
        /// </summary>
        private void InitializeDevicesCategory(int deviceId, UdPluginApi.Framework.IUdDbConnectionFactory dbConnectionFactory, IUdFailureLog failureLog)
        {
            deviceList.Items.Clear();

            if(deviceId == 0)
            {
                foreach(KeyValuePair<DiagnosticReportElement, string> device in CommandControlReporter.GetSchedulerReportDevices())
                {
                    // An item starts checked when its key shares at least one bit with the stored
                    // selection.
                    bool check = (_diagnosticReportElement & device.Key) != 0;
                    deviceList.Items.Add(new ReportItem(device.Key, device.Value), check);
                }
            }
            else
            {
                var reportDevices = CommandControlReporter.GetReportDevices(deviceId, dbConnectionFactory, failureLog);
                
                foreach(KeyValuePair<DiagnosticReportElement, string> device in reportDevices)
                {
                    bool check = (_diagnosticReportElement & device.Key) != 0;
                    deviceList.Items.Add(new ReportItem(device.Key, device.Value), check);
                }
            }
        }
        
        
        /// <summary>
        /// Adds four fixed log entries with localized captions, each checked if its flag overlaps
        /// the stored selection. AllLogsDown is a separate item, so checking it does not check the
        /// other three in the list.
        /// </summary>
        private void InitializeEvenLogCategory()
        {
            reportList.Items.Clear();
            reportList.Items.Add(new ReportItem(DiagnosticReportElement.AllLogsDown, CultureResources.GetString("DiagnosticAll")),
                                         (_diagnosticReportElement & DiagnosticReportElement.AllLogsDown) != 0);
            reportList.Items.Add(new ReportItem(DiagnosticReportElement.EventLogDown, CultureResources.GetString("DiagnosticEventDown")),
                                         (_diagnosticReportElement & DiagnosticReportElement.EventLogDown) != 0);
            reportList.Items.Add(new ReportItem(DiagnosticReportElement.AlarmLog, CultureResources.GetString("DiagnosticAlarm")),
                                         (_diagnosticReportElement & DiagnosticReportElement.AlarmLog) != 0);
            reportList.Items.Add(new ReportItem(DiagnosticReportElement.FaultLog, CultureResources.GetString("DiagnosticFault")),
                                         (_diagnosticReportElement & DiagnosticReportElement.FaultLog) != 0);
        }


        internal sealed partial class ReportItem
        {
            private DiagnosticReportElement _element;
            private string _name;

            /// <summary>
            /// Passes both values to the one-argument GetElement and GetName overloads.
            /// ParseSelectedReports later reads the element back through the parameterless
            /// GetElement.
            /// </summary>
            internal ReportItem(DiagnosticReportElement element, string name)
            {
                GetElement(element);
                GetName(name);
            }

            /// <summary>
            /// The CheckedListBox shows each item by calling ToString, so the name becomes the
            /// visible caption.
            /// </summary>
            public override string ToString() => GetName();
        }
    }
}
