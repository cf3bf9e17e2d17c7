/*
 * Shows a live list of the modems that the communication service reports, and lets the user
 * suspend or resume the selected one. A one-second WinForms timer starts a thread-pool refresh
 * that fetches every modem status. The refresh then passes each insert, update and remove step
 * back to the UI thread with Invoke, while a dictionary keyed by modem identifier mirrors the list
 * rows. Button clicks send a control action on a background task and, once it completes, start
 * another refresh so the availability column and button states catch up.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using System.Threading.Tasks;
using System.Threading;
using UdPluginApi.Utilities;
using RalroLin.Contract.CommunicationManager;

namespace CommunicationMonitor
{
    internal class ModemControlForm : Form
    {
        private readonly IUdFailureLog failureLog;
        /// <summary>
        /// Called each time a service is needed, so every refresh and control action asks for the
        /// current instance.
        /// </summary>
        private readonly Func<ICommunicationService> getService;
        /// <summary>
        /// Keyed by modem identifier; each entry pairs the last status seen with its list row, and
        /// is changed only by the methods run through Invoke.
        /// </summary>
        private readonly IDictionary<int, Status> modemStatus;
        /// <summary>
        /// Refresh guard: 0 when idle, 1 while a refresh task runs; switched with Interlocked so
        /// overlapping timer ticks skip instead of stacking.
        /// </summary>
        private int refreshingStatus;
        private IContainer components;
        private ListView listViewModems;
        private ColumnHeader columnDescription;
        private ColumnHeader columnHeaderAvailability;
        private Button buttonUnuse;
        private Button buttonUse;
        private System.Windows.Forms.Timer timer;

        internal ModemControlForm(IUdFailureLog failureLog, string title, Func<ICommunicationService> getService)
        {
            this.failureLog = failureLog;
            this.getService = getService;
            this.modemStatus = new Dictionary<int, Status>();
            InitializeComponent();
            if (!string.IsNullOrEmpty(title))
            {
                string ft = this.Text;
                // With a form text A and a title B the caption becomes "A [B]"; an empty form text
                // gives just B.
                this.Text = string.IsNullOrEmpty(ft) ? title : string.Format("{0} [{1}]", ft, title);
            }
            // Nothing is selected yet, so both buttons start disabled.
            UpdateControls();
            timer.Enabled = true;
        }

        /// <summary>
        /// Runs on a thread-pool thread; each list change goes to the UI thread with Invoke, which
        /// waits for it to finish before the loop continues.
        /// </summary>
        private void RefreshStatus(ModemStatus[] modemStatus)
        {
            // Starts as a copy of every known modem, and each one found in the new snapshot is
            // struck off, so the modems left over are no longer reported and are removed
            // afterwards. E.g. known {1,2,3}, snapshot {2,3,4}: 2 and 3 update, 4 is inserted, 1
            // is removed.
            var remainingStatus = new Dictionary<int, Status>(this.modemStatus);
            Action<ModemStatus> insertStatus = InsertStatus;
            Action<ModemStatus> updateStatus = UpdateStatus;
            Action<ModemStatus> removeStatus = RemoveStatus;
            try
            {
                foreach (var modem in modemStatus)
                {
                    object[] arg = { modem };
                    Status m;
                    if (this.modemStatus.TryGetValue(modem.Identifier, out m))
                    {
                        remainingStatus.Remove(modem.Identifier);
                        Invoke(updateStatus, arg);
                    }
                    else
                    {
                        Invoke(insertStatus, arg);
                    }
                }
                foreach (var entry in remainingStatus)
                    Invoke(removeStatus, entry.Value.Modem);
            }
            finally
            {
                // Runs even when a step throws, so the buttons follow the selected modem's new
                // Suspended value or its removal.
                Action updateControls = UpdateControls;
                Invoke(updateControls);
            }
        }

        private void RemoveStatus(ModemStatus modem)
        {
            Status m;
            if (!modemStatus.TryGetValue(modem.Identifier, out m))
                return;
            ListViewItem li = m.ListItem;
            // The row is removed only if it still belongs to a list view.
            if (li.ListView != null)
                li.ListView.Items.Remove(li);
            modemStatus.Remove(modem.Identifier);
        }

        private static string GetModemAvailability(ModemStatus modem)
        {
            return modem.Suspended ? CommunicationMonitor.Properties.Resources.ModemUnused : CommunicationMonitor.Properties.Resources.ModemUsed;
        }

        private void UpdateStatus(ModemStatus modem)
        {
            Status m;
            if (!modemStatus.TryGetValue(modem.Identifier, out m))
                return;
            ListViewItem li = m.ListItem;
            // Stores the fresh snapshot so UpdateControls and the click handlers read the current
            // Suspended flag.
            m.Modem = modem;
            li.Text = modem.Description;
            li.Group = GetGroup(modem.NetworkIdentifier);
            // Sub-item 1 is the availability column added by InsertStatus.
            li.SubItems[1].Text = GetModemAvailability(modem);
        }

        private void InsertStatus(ModemStatus modem)
        {
            Status m = new Status();
            ListViewItem li = new ListViewItem();
            m.ListItem = li;
            m.Modem = modem;
            // The identifier in Tag is how GetSelectedStatus maps a selected row back to its
            // dictionary entry.
            li.Tag = modem.Identifier;
            li.Text = modem.Description;
            li.Group = GetGroup(modem.NetworkIdentifier);
            li.SubItems.Add(GetModemAvailability(modem));
            modemStatus.Add(modem.Identifier, m);
            listViewModems.Items.Add(li);
        }

        /// <summary>
        /// Groups rows by network identifier. Null or empty gives no group; otherwise an existing
        /// group whose header matches ordinally is reused, or a new one is added.
        /// </summary>
        private ListViewGroup GetGroup(string name)
        {
            if (string.IsNullOrEmpty(name))
                return null;
            foreach(ListViewGroup g in listViewModems.Groups)
            {
                if (StringComparer.Ordinal.Equals(g.Header, name))
                    return g;
            }
            ListViewGroup newGroup = new ListViewGroup(name);
            listViewModems.Groups.Add(newGroup);
            return newGroup;
        }

        /// <summary>
        /// Returns null unless exactly one row is selected, its Tag is an int and that identifier
        /// is still in the dictionary.
        /// </summary>
        private Status GetSelectedStatus()
        {
            int? sel = (listViewModems.SelectedItems.Count != 1) ? null : listViewModems.SelectedItems[0].Tag as int?;
            Status m;
            if (!sel.HasValue)
                return null;
            if (!modemStatus.TryGetValue(sel.Value, out m))
                return null;
            if (m == null)
                return null;
            return m;
        }

        private void StartRefresh()
        {
            Task.Run(async () =>
            {
                // Only the caller that flips the flag from 0 to 1 goes on; a tick arriving while a
                // refresh runs returns at once.
                if (Interlocked.CompareExchange(ref refreshingStatus, 1, 0) != 0)
                    return;
                try
                {
                    RefreshStatus(await this.getService().GetModemStatusAsync());
                }
                catch(Exception ex)
                {
                    // A failure from the service call or from Invoke is only logged, and the next
                    // timer tick tries again.
                    if (this.failureLog.LogOn)
                        this.failureLog.Write(string.Format("CommMonitor.ModemControlForm.StatusRefresh() FAILED. Exception: {0}", ex));
                }
                finally { Interlocked.CompareExchange(ref refreshingStatus, 0, 1); }
            });
        }

        /// <summary>
        /// Use is enabled only for a suspended modem and Unuse only for one that is not, so each
        /// button offers the opposite of the current state.
        /// </summary>
        private void UpdateControls()
        {
            Status m = GetSelectedStatus();
            if (m == null)
                buttonUse.Enabled = buttonUnuse.Enabled = false;
            else
            {
                bool s = m.Modem.Suspended;
                buttonUse.Enabled = s;
                buttonUnuse.Enabled = !s;
            }
        }

        private void StartModemControl(ServiceControlAction action, int modemIdentifier)
        {
            try
            {
                var service = getService();
                // The task holds the form only weakly, so a pending service call does not keep a
                // closed form alive. After the call, a refresh runs only if the form still exists
                // and is not disposed.
                WeakReference<ModemControlForm> formReference = new WeakReference<ModemControlForm>(this);
                IUdFailureLog failureLog = this.failureLog;
                Task.Run(async () => {
                    try
                    {
                        await service.ServiceControlAsync(action, new object[] { modemIdentifier });
                        ModemControlForm f;
                        if (formReference.TryGetTarget(out f) && !f.IsDisposed)
                        {
                            Action refresh = f.StartRefresh;
                            // StartRefresh is called on the UI thread and then does its own work
                            // on a new task.
                            f.Invoke(refresh);
                        }
                    }
                    catch(Exception ex)
                    {
                        if(failureLog.LogOn)
                            failureLog.Write(string.Format("CommMonitor.ModemControlForm.StartModemControl ASYNC() FAILED. Exception: {0}", ex));
                    }
                });
            }
            catch(Exception ex)
            {
                // Catches failures raised before the task starts, such as from getService;
                // failures inside the task are logged by the inner handler.
                if (this.failureLog.LogOn)
                    this.failureLog.Write(string.Format("CommMonitor.ModemControlForm.StartModemControl( {0}, {1} ) FAILED. Exception: {2}", action, modemIdentifier, ex));
            }
        }

        private void timer_Tick(object sender, EventArgs e)
        {
            StartRefresh();
        }

        /// <summary>
        /// Wired to buttonUnuse: suspends the selected modem.
        /// </summary>
        private void buttonSuspend_Click(object sender, EventArgs e)
        {
            Status m = GetSelectedStatus();
            if(m != null)
                StartModemControl(ServiceControlAction.SuspendModem, m.Modem.Identifier);
        }

        /// <summary>
        /// Wired to buttonUse: resumes the selected modem.
        /// </summary>
        private void buttonResume_Click(object sender, EventArgs e)
        {
            Status m = GetSelectedStatus();
            if (m != null)
                StartModemControl(ServiceControlAction.ResumeModem, m.Modem.Identifier);
        }

        private void listViewModems_SelectedIndexChanged(object sender, EventArgs e)
        {
            UpdateControls();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                // The timer was created with this container, so disposing it stops the ticks.
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds the single-select details list with description and availability columns, the two
        /// buttons, and the timer with a 1000 ms interval; layout and text come from the form's
        /// resources.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ModemControlForm));
            this.listViewModems = new System.Windows.Forms.ListView();
            this.columnDescription = new System.Windows.Forms.ColumnHeader();
            this.columnHeaderAvailability = new System.Windows.Forms.ColumnHeader();
            this.buttonUnuse = new System.Windows.Forms.Button();
            this.buttonUse = new System.Windows.Forms.Button();
            this.timer = new System.Windows.Forms.Timer(this.components);
            this.SuspendLayout();
            // 
            // listViewModems
            // 
            resources.ApplyResources(this.listViewModems, "listViewModems");
            this.listViewModems.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.columnDescription,
            this.columnHeaderAvailability});
            this.listViewModems.FullRowSelect = true;
            this.listViewModems.HideSelection = false;
            this.listViewModems.MultiSelect = false;
            this.listViewModems.Name = "listViewModems";
            this.listViewModems.UseCompatibleStateImageBehavior = false;
            this.listViewModems.View = System.Windows.Forms.View.Details;
            this.listViewModems.SelectedIndexChanged += new System.EventHandler(this.listViewModems_SelectedIndexChanged);
            // 
            // columnDescription
            // 
            resources.ApplyResources(this.columnDescription, "columnDescription");
            // 
            // columnHeaderAvailability
            // 
            resources.ApplyResources(this.columnHeaderAvailability, "columnHeaderAvailability");
            // 
            // buttonUnuse
            // 
            resources.ApplyResources(this.buttonUnuse, "buttonUnuse");
            this.buttonUnuse.Name = "buttonUnuse";
            this.buttonUnuse.UseVisualStyleBackColor = true;
            this.buttonUnuse.Click += new System.EventHandler(this.buttonSuspend_Click);
            // 
            // buttonUse
            // 
            resources.ApplyResources(this.buttonUse, "buttonUse");
            this.buttonUse.Name = "buttonUse";
            this.buttonUse.UseVisualStyleBackColor = true;
            this.buttonUse.Click += new System.EventHandler(this.buttonResume_Click);
            // 
            // timer
            // 
            this.timer.Interval = 1000;
            this.timer.Tick += new System.EventHandler(this.timer_Tick);
            // 
            // ModemControlForm
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.buttonUse);
            this.Controls.Add(this.buttonUnuse);
            this.Controls.Add(this.listViewModems);
            this.Name = "ModemControlForm";
            this.ResumeLayout(false);
        }

        /// <summary>
        /// Entry in modemStatus pairing a modem's last reported status with the row that shows it.
        /// </summary>
        class Status
        {
            internal ModemStatus Modem { get; set; }
            internal ListViewItem ListItem { get; set; }
        }
    }
}
