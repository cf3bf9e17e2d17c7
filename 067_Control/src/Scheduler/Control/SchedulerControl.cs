using System;
using System.Linq;
using System.Windows.Forms;
using RalroLin.Api;
using Scheduler.Config;
using Scheduler.Control.Tabs;
using UdPluginApi.Framework;
using UdPluginApi.Utilities;
using UnifiedPlugins;
using ZalvaRel;
using ZalvaRel.Settings;

namespace Scheduler.Control
{
    /// <summary>
    /// The scheduler's main screen: the task list (TaskReader) with the task wizard (new and edit),
    /// delete, enable and disable, the task's log (TaskLog), task file import and export
    /// (TaskWriter) and the options dialog. The static members are the host's settings the screens
    /// share.
    /// </summary>
    public class SchedulerControl : UserControl
    {
        private static readonly UdHelp help = new UdHelp("ATS8550main.chm");

        /// <summary>
        /// The help file the screens point their help at.
        /// </summary>
        public static string HelpFilePath
        {
            get { return help.Location; }
        }

        /// <summary>
        /// True when the control is hosted inside another program, which then owns the UI
        /// language.
        /// </summary>
        public static bool EmbeddedControl { get; set; }

        /// <summary>
        /// The user's settings (UI culture), loaded and saved by the host.
        /// </summary>
        public static UserSettings Settings { get; set; } = new UserSettings();

        private readonly IRunningPlugins plugins;
        private readonly IUdFailureLog failureLog;
        private readonly IUdEnvironmentInfo environmentInfo;
        private readonly IUdDbConnectionFactory appDbFactory;
        private readonly IUdSysConfig sysConfig;
        private readonly ISupportedUILanguages supportedUILanguages;
        private readonly ILog log;
        private readonly ILogEventStorage logEventStorage;

        private readonly ToolStrip toolStrip = new ToolStrip();
        private readonly ListView taskListView = new ListView();

        public SchedulerControl(IRunningPlugins plugins, IUdFailureLog failureLog, IUdEnvironmentInfo environmentInfo,
            IUdDbConnectionFactory appDbFactory, IUdSysConfig sysConfig, ISupportedUILanguages supportedUILanguages, ILog log,
            ILogEventStorage logEventStorage)
        {
            this.plugins = plugins;
            this.failureLog = failureLog;
            this.environmentInfo = environmentInfo;
            this.appDbFactory = appDbFactory;
            this.sysConfig = sysConfig;
            this.supportedUILanguages = supportedUILanguages;
            this.log = log;
            this.logEventStorage = logEventStorage;

            this.toolStrip.Items.Add("New task", null, (s, e) => this.NewTask());
            this.toolStrip.Items.Add("Edit", null, (s, e) => this.EditTask());
            this.toolStrip.Items.Add("Delete", null, (s, e) => this.DeleteTasks());
            this.toolStrip.Items.Add("Enable", null, (s, e) => this.EnableTasks(true));
            this.toolStrip.Items.Add("Disable", null, (s, e) => this.EnableTasks(false));
            this.toolStrip.Items.Add("Log", null, (s, e) => this.ShowTaskLog());
            this.toolStrip.Items.Add("Import", null, (s, e) => this.ImportTasks());
            this.toolStrip.Items.Add("Export", null, (s, e) => this.ExportTasks());
            this.toolStrip.Items.Add("Options", null, (s, e) => SchedulerOptionsForm.DisplayDialog(this.sysConfig, this.supportedUILanguages));
            this.toolStrip.Items.Add("Refresh", null, (s, e) => this.RefreshTasks());

            this.taskListView.Dock = DockStyle.Fill;
            this.taskListView.View = View.Details;
            this.taskListView.FullRowSelect = true;
            this.taskListView.Columns.Add("Name", 200);
            this.taskListView.Columns.Add("Next run", 140);
            this.taskListView.Columns.Add("Devices", 60);
            this.taskListView.Columns.Add("Actions", 60);

            this.Controls.Add(this.taskListView);
            this.Controls.Add(this.toolStrip);
        }

        internal ListView TaskListView
        {
            get { return this.taskListView; }
        }

        /// <summary>
        /// Reloads the task list from the database.
        /// </summary>
        public void RefreshTasks()
        {
            Tasks tasks = new TaskReader(this.failureLog, this.environmentInfo, this.appDbFactory).GetTasksList(this.plugins);
            this.taskListView.BeginUpdate();
            this.taskListView.Items.Clear();
            foreach (TaskData task in tasks.TaskList)
            {
                var item = new ListViewItem(task.Name) { Tag = task };
                item.SubItems.Add(task.ExecutionTime.HasValue ? task.ExecutionTime.Value.ToLocalTime().ToString() : string.Empty);
                item.SubItems.Add(task.DeviceList.Count.ToString());
                item.SubItems.Add(task.ActionList.Count.ToString());
                this.taskListView.Items.Add(item);
            }
            this.taskListView.EndUpdate();
        }

        /// <summary>
        /// The wizard over a task: the date and time page, then the devices and actions page.
        /// </summary>
        internal WizardPage CreateTaskWizard(TaskData task)
        {
            var wizard = new WizardPage(task);

            var triggerTab = new TriggerDateTimeTab();
            triggerTab.Init(this.environmentInfo);
            wizard.AddPage(triggerTab);

            var actionsTab = new ActionsTab();
            actionsTab.SetRunningPlugins(this.plugins);
            actionsTab.SetFailureLog(this.failureLog);
            actionsTab.SetDbConnectionFactory(this.appDbFactory);
            wizard.AddPage(actionsTab);

            return wizard;
        }

        /// <summary>
        /// A new date and time task, named after the existing ones ("Task (n)").
        /// </summary>
        internal TaskData CreateTask()
        {
            var task = new TaskData(this.environmentInfo);
            task.Name = TaskReader.GetFailedTaskName(this.appDbFactory, "Task", 0);
            return task;
        }

        /// <summary>
        /// Writes a task the wizard finished and lists it.
        /// </summary>
        internal void AddTask(TaskData task)
        {
            new TaskWriter(this.failureLog, this.environmentInfo, this.appDbFactory).AddTask(task);
            this.RefreshTasks();
        }

        private void NewTask()
        {
            TaskData task = this.CreateTask();
            using (WizardPage wizard = this.CreateTaskWizard(task))
            {
                if (wizard.ShowDialog(this) == DialogResult.OK)
                {
                    this.AddTask(task);
                }
            }
        }

        private TaskData[] SelectedTasks()
        {
            return this.taskListView.SelectedItems.Cast<ListViewItem>().Select(item => (TaskData)item.Tag).ToArray();
        }

        /// <summary>
        /// The selected task, read again from the database, in the wizard; written back when the
        /// wizard is finished.
        /// </summary>
        private void EditTask()
        {
            TaskData selected = this.SelectedTasks().FirstOrDefault();
            if (selected == null)
            {
                return;
            }
            new TaskReader(this.failureLog, this.environmentInfo, this.appDbFactory).EditTaskWithDialog(this.plugins, selected.Identifier, task =>
            {
                using (WizardPage wizard = this.CreateTaskWizard(task))
                {
                    return wizard.ShowDialog(this);
                }
            });
            this.RefreshTasks();
        }

        private void DeleteTasks()
        {
            new TaskWriter(this.failureLog, this.environmentInfo, this.appDbFactory).DeleteTask(this.SelectedTasks().Select(task => (long)task.Identifier).ToArray());
            this.RefreshTasks();
        }

        /// <summary>
        /// Enables the selected tasks (TaskWriter.EnableTask), or disables them (TaskWriter.DisableTask).
        /// </summary>
        private void EnableTasks(bool enable)
        {
            var writer = new TaskWriter(this.failureLog, this.environmentInfo, this.appDbFactory);
            long[] identifiers = this.SelectedTasks().Select(task => (long)task.Identifier).ToArray();
            if (enable)
            {
                writer.EnableTask(identifiers);
            }
            else
            {
                writer.DisableTask(identifiers);
            }
            this.RefreshTasks();
        }

        /// <summary>
        /// The selected task's log since the task's date, panel by panel (TaskLog), in a plain form.
        /// </summary>
        private void ShowTaskLog()
        {
            TaskData task = this.SelectedTasks().FirstOrDefault();
            if (task == null)
            {
                return;
            }
            using (var form = new Form { Text = task.Name, Width = 700, Height = 400, StartPosition = FormStartPosition.CenterParent })
            {
                var events = new ListView { Dock = DockStyle.Fill, View = View.Details, FullRowSelect = true };
                events.Columns.Add("Panel", 100);
                events.Columns.Add("Time", 140);
                events.Columns.Add("Severity", 80);
                events.Columns.Add("Message", 360);
                foreach (Device device in task.DeviceList)
                {
                    foreach (LogEvent logEvent in new TaskLog(this.logEventStorage, task, device.PanelId).LoadEvents(task.Date, task.Identifier, device.Id))
                    {
                        events.Items.Add(new ListViewItem(new[] { device.PanelId, logEvent.Timestamp.ToLocalTime().ToString(), logEvent.Severity.ToString(), logEvent.Message }));
                    }
                }
                form.Controls.Add(events);
                form.ShowDialog(this);
            }
        }

        private void ImportTasks()
        {
            using (var dialog = new OpenFileDialog { Filter = "XML (*.xml)|*.xml|*.*|*.*" })
            {
                if (dialog.ShowDialog(this) == DialogResult.OK)
                {
                    TaskWriter.Import(this.plugins, this.failureLog, this.environmentInfo, this.appDbFactory, dialog.FileName, this.log, false);
                    this.RefreshTasks();
                }
            }
        }

        /// <summary>
        /// Exports the selected tasks, or all listed tasks when none is selected.
        /// </summary>
        private void ExportTasks()
        {
            var tasks = new Tasks();
            var items = this.taskListView.SelectedItems.Count > 0 ? this.taskListView.SelectedItems.Cast<ListViewItem>() : this.taskListView.Items.Cast<ListViewItem>();
            foreach (ListViewItem item in items)
            {
                tasks.Add((TaskData)item.Tag);
            }
            using (var dialog = new SaveFileDialog { Filter = "XML (*.xml)|*.xml" })
            {
                if (dialog.ShowDialog(this) == DialogResult.OK)
                {
                    TaskWriter.Export(this.failureLog, tasks, dialog.FileName, this.log);
                }
            }
        }
    }
}
