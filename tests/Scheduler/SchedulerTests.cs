using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Resources;
using System.Windows.Forms;
using System.Xml;
using ConfigurationConfig;
using RalroLin;
using RalroLin.Api;
using Scheduler.Config;
using Scheduler.Control;
using Scheduler.Control.Tabs;
using UdPluginApi;
using UdPluginApi.Data;
using UdPluginApi.Events;
using UdPluginApi.Framework;
using UdPluginApi.Framework.Context;
using UdPluginApi.Plugin;
using UdPluginApi.Utilities;
using Xunit;
using ZalvaRel.IoC;

namespace Tests.TaskScheduler
{
    /// <summary>
    /// The application database (with the scheduler's task tables), one AlarmPanel row of the test
    /// plugin, and the services the scheduler code takes; the application log's events are kept by the
    /// program's own log (069's, over the database) in <see cref="Program"/>.
    /// </summary>
    public sealed class SchedulerDatabase : IDisposable, IUdDbConnectionFactory, IUdEnvironmentInfo, IUdFailureLog, ILog
    {
        private readonly Tests.ConfigurationConfig.ApplicationDatabase database = new Tests.ConfigurationConfig.ApplicationDatabase();

        public SchedulerDatabase()
        {
            database.Execute("INSERT INTO AlarmPanel (Id, PanelName, PanelCode, Type) VALUES (5, N'Front', N'1234', " + TestPlugin.Identifier + ")");
            Program = database.Services();
        }

        public IServiceProvider Program { get; }

        public DateTime Now { get; set; } = new DateTime(2026, 1, 5, 10, 0, 0, DateTimeKind.Utc);

        public IDbConnection CreateConnection() => database.CreateConnection();

        public string File(string name) => Path.Combine(database.Folder, name);

        public void Execute(params string[] statements) => database.Execute(statements);

        public object Scalar(string sql) => database.Scalar(sql);

        public void Dispose() => database.Dispose();

        bool IUdEnvironmentInfo.IsStandalone => true;
        bool IUdEnvironmentInfo.IsMultiuser => false;
        string IUdEnvironmentInfo.SettingsLocation => database.Folder;
        DateTime IUdEnvironmentInfo.GetCurrentTime() => Now;
        bool IUdEnvironmentInfo.IsClient => true;
        bool IUdEnvironmentInfo.IsScheduler => true;
        bool IUdEnvironmentInfo.IsService => false;

        bool IUdFailureLog.LogOn => false;
        void IUdFailureLog.Write(string message) { }

        public List<LogEvent> Events { get; } = new List<LogEvent>();
        Guid ILog.DefaultComponent => Guid.Empty;
        void ILog.Add(LogEvent logEvent) => Events.Add(logEvent);
    }

    /// <summary>
    /// A plugin with one scheduler command (7, "Upload") whose devices are given by account code.
    /// </summary>
    public sealed class TestPlugin : IServiceProvider, IUdActivator, IUdSchedulerInfo, IUdPluginInfo, IUdResourceDataProvider
    {
        public const int Identifier = 42;
        public static readonly Guid Type = new Guid("0b7d3a53-95c6-4b55-a1d4-5e21a4d4c0aa");

        public static PluginData Create() => new PluginData(new TestPlugin(), Type, UdCommunicationType.Direct, Guid.Empty, Identifier, "AlarmSuite");

        object IServiceProvider.GetService(Type serviceType) => serviceType.IsInstanceOfType(this) ? this : null;

        string IUdPluginInfo.GetDisplayName() => "Test panels";

        object IUdResourceDataProvider.Get(UdResourceDataType dataType, int resourceIdentifier) => new Bitmap(16, 16);

        IUdCommandInfo[] IUdActivator.GetCommandsInfo() => new IUdCommandInfo[] { new UploadCommand() };
        IUdConfigurationParameters IUdActivator.Configure(string description, IUdConfigurationParameters configuration, ValidateConfigurationParameters validator) => configuration;
        IUdConfigurationParameters IUdActivator.Configure(string description, IUdConfigurationParameters configuration, ValidateConfigurationParameters validator, bool discovery, out bool canceled) { canceled = false; return configuration; }
        IUdConfigurationParameters IUdActivator.Configure(IUdConfigurationParameters configuration) => configuration;
        IUdConfigurationParameters IUdActivator.Configure(string configuration) => new Parameters(configuration);
        bool IUdActivator.IsCommandEnabled(int commandId, UdDeviceState deviceState) => true;
        IUdDeviceEvents IUdActivator.CreateInstance(IUdContext context) => null;

        int IUdSchedulerInfo.GetCommandIdentifier(string name) => name == "Upload" ? 7 : 0;
        string IUdSchedulerInfo.GetCommandName(int id) => id == 7 ? "Upload" : null;
        IUdConfigurationParameters IUdSchedulerInfo.GetConnectionParameters(XmlNode node) => new Parameters(node["AccountCode"]?.InnerText);
        Dictionary<string, string> IUdSchedulerInfo.GetConnectionParameters(string parameters) => new Dictionary<string, string> { { "AccountCode", parameters } };

        private sealed class UploadCommand : IUdCommandInfo, IUdCommandConfiguration
        {
            public int Identifier => 7;
            public bool IsSync => false;
            public string Text => "Upload";
            public string Hint => "Upload the configuration";
            public bool Process => true;
            public bool IconEnabled => true;
            public bool SchedulerEnabled => true;
            public bool DeactivationRequired => false;
            public UdPermissionType Permission => UdPermissionType.None;
            public UdComplexPermission ComplexPermissions => default(UdComplexPermission);
            public byte[] Configure(byte[] input, params object[] args) => input;
            public byte[] ReadParameters(XmlNode node) => null;
            public void WriteParameters(XmlWriter writer, byte[] parameters) { }
        }

        private sealed class Parameters : IUdConfigurationParameters
        {
            public Parameters(string accountCode) { AccountCode = accountCode; }
            public string ConnectionString => AccountCode;
            public string AccountCode { get; set; }
            public int DeviceIdentifier { get; set; }
            public void Commit() { }
            public void Rollback() { }
            public void Dispose() { }
        }
    }

    public sealed class Plugins : IRunningPlugins
    {
        private readonly List<PluginData> plugins = new List<PluginData> { TestPlugin.Create() };
        public PluginData None => null;
        public PluginData NotSupported(Guid pluginType) => null;
        public IEnumerator<PluginData> GetEnumerator() => plugins.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => plugins.GetEnumerator();
    }

    // A modal dialog disables every open form under Mono, so the other class's clicks would be lost: not in parallel.
    [Collection("Scheduler dialogs")]
    public sealed class SchedulerTests : IDisposable
    {
        private readonly SchedulerDatabase database = new SchedulerDatabase();
        private readonly Plugins plugins = new Plugins();

        public void Dispose() => database.Dispose();

        private SchedulerControl CreateControl(IUdSysConfig sysConfig = null)
        {
            return new SchedulerControl(plugins, database, database, database, sysConfig, null, database, database.Program.Resolve<ILogEventStorage>());
        }

        /// <summary>
        /// The task list in a window, as Scheduler.exe shows it (a list view selects only once shown);
        /// the window goes with the list.
        /// </summary>
        private SchedulerControl ShownControl()
        {
            SchedulerControl control = CreateControl();
            var window = new Window();
            window.Controls.Add(control);
            control.Disposed += (sender, args) => window.Dispose();
            window.Show();
            return control;
        }

        /// <summary>
        /// Imports a task file with the daily task "Nightly" (Upload on panel 1234), as the list's
        /// Import does; the import's closing message comes from the scheduler's hidden string table.
        /// </summary>
        private void ImportNightly()
        {
            string importFile = database.File("import.xml");
            System.IO.File.WriteAllText(importFile,
                "<Tasks><Task><PluginType>" + TestPlugin.Type + "</PluginType><Name>Nightly</Name><TaskType>1</TaskType>" +
                "<TaskActions><Module><Name>Upload</Name></Module></TaskActions>" +
                "<TaskDevices><Device><AccountCode>1234</AccountCode></Device></TaskDevices>" +
                "<TaskTriggers><Trigger><TriggerType>2</TriggerType><StartDate>2026-01-06T08:00:00</StartDate><EndDate>2026-01-06T08:00:00</EndDate></Trigger></TaskTriggers>" +
                "</Task></Tasks>");
            Assert.Throws<MissingManifestResourceException>(() =>
                TaskWriter.Import(plugins, database, database, database, importFile, database, false));
        }

        /// <summary>
        /// The listed task selected, then the list's toolstrip item clicked.
        /// </summary>
        private static void ClickOnTheTask(SchedulerControl control, string item)
        {
            control.RefreshTasks();
            control.TaskListView.Items[0].Selected = true;
            control.Controls.OfType<ToolStrip>().Single().Items.Cast<ToolStripItem>().Single(i => i.Text == item).PerformClick();
        }

        private sealed class Window : Form
        {
        }

        private static TaskData Listed(SchedulerControl control) => (TaskData)Assert.Single(control.TaskListView.Items.Cast<ListViewItem>()).Tag;

        /// <summary>
        /// Edit: the selected task in the wizard, made a one-time task there, is stored so.
        /// </summary>
        [Fact]
        public void TaskIsEditedWithTheWizardFromTheList()
        {
            ImportNightly();
            using (SchedulerControl control = ShownControl())
            {
                Tests.ConfigurationConfig.ApplicationDatabase.OnDialog("WizardPage", form =>
                {
                    var wizard = (global::UnifiedPlugins.WizardPage)form;
                    ((RadioButton)wizard.Controls.Find("rbTypeOnce", true).Single()).Checked = true;
                    wizard.MoveForward();
                    Assert.True(wizard.Finish());
                });

                ClickOnTheTask(control, "Edit");

                Assert.Equal(TriggerType.OneTime, Assert.Single(Listed(control).TriggerList).Type);
            }
        }

        /// <summary>
        /// Delete: the selected task is removed from the database.
        /// </summary>
        [Fact]
        public void TaskIsDeletedFromTheList()
        {
            ImportNightly();
            using (SchedulerControl control = ShownControl())
            {
                ClickOnTheTask(control, "Delete");

                Assert.Empty(control.TaskListView.Items);
                Assert.Empty(new TaskReader(database, database, database).GetTasksList(plugins).TaskList);
            }
        }

        /// <summary>
        /// Disable and Enable: the selected task is stored disabled, then enabled again; an auto-delete
        /// task keeps its flag (only editing the task clears it, UpdateSchedulerTask).
        /// </summary>
        [Fact]
        public void TaskIsDisabledAndEnabledFromTheList()
        {
            ImportNightly();
            database.Execute("INSERT INTO autoDelete (tskNumber) VALUES (1)", "UPDATE tasks SET autoDelete = 1");
            using (SchedulerControl control = ShownControl())
            {
                ClickOnTheTask(control, "Disable");
                Assert.False(Listed(control).Enabled);
                Assert.Equal(1, Convert.ToInt32(database.Scalar("SELECT autoDelete FROM tasks")));

                ClickOnTheTask(control, "Enable");
                Assert.True(Listed(control).Enabled);
            }
        }

        /// <summary>
        /// Log: the selected task's events on its panel, as the program's log stores them, are listed,
        /// not another task's.
        /// </summary>
        [Fact]
        public void TaskLogListsTheTasksEventsFromTheList()
        {
            ImportNightly();
            using (SchedulerControl control = ShownControl())
            {
                control.RefreshTasks();
                int task = Listed(control).Identifier;
                // Each with its operator, as a logged-in program's log gives it (without one, the log looks the panel's up by a hidden query).
                ILog log = database.Program.Resolve<ILog>();
                log.Add(new LogEvent(1, Guid.Empty, UdLogSeverity.Error, "upload failed") { TaskIdentifier = task, ObjectIndex = 5, Operator = "op" });
                log.Add(new LogEvent(1, Guid.Empty, UdLogSeverity.Information, "other task") { TaskIdentifier = task + 1, ObjectIndex = 5, Operator = "op" });
                string[][] listed = null;
                Tests.ConfigurationConfig.ApplicationDatabase.OnDialog("Form", form =>
                {
                    listed = form.Controls.OfType<ListView>().Single().Items.Cast<ListViewItem>()
                        .Select(item => item.SubItems.Cast<ListViewItem.ListViewSubItem>().Select(sub => sub.Text).ToArray()).ToArray();
                    form.Close();
                });

                ClickOnTheTask(control, "Log");

                string[] row = Assert.Single(listed);
                Assert.Equal(new[] { "1234", UdLogSeverity.Error.ToString(), "upload failed" }, new[] { row[0], row[2], row[3] });
            }
        }

        /// <summary>
        /// A new task through the wizard: its trigger page, then the actions page, where the plugin's
        /// Upload is added to the task and the panel is chosen from the database's panels; the
        /// finished task is listed with them.
        /// </summary>
        [Fact]
        public void TaskAddedThroughTheWizardIsListed()
        {
            using (SchedulerControl control = CreateControl())
            {
                TaskData task = control.CreateTask();

                using (var wizard = control.CreateTaskWizard(task))
                {
                    wizard.Show();
                    Assert.IsType<TriggerDateTimeTab>(wizard.CurrentPage);
                    wizard.MoveForward();
                    ActionsTab actions = Assert.IsType<ActionsTab>(wizard.CurrentPage);
                    var commands = (ListView)actions.Controls.Find("actionSelectListView", true).Single();
                    commands.Items.Cast<ListViewItem>().Single(item => item.Text == "Upload").Selected = true;
                    ((Button)actions.Controls.Find("addActionButton", true).Single()).PerformClick();
                    Tests.ConfigurationConfig.ApplicationDatabase.OnDialog("PanelSelectForm", form =>
                    {
                        var panels = form.Controls.OfType<CheckedListBox>().Single();
                        panels.SetItemChecked(panels.Items.Cast<PanelData>().ToList().FindIndex(panel => panel.PanelCode == "1234"), true);
                        ((Button)form.AcceptButton).PerformClick();
                    });
                    ((Button)actions.Controls.Find("RefreshPanelsButton", true).Single()).PerformClick();
                    Assert.True(wizard.Finish());
                }
                control.AddTask(task);

                ListViewItem listedItem = Assert.Single(control.TaskListView.Items.Cast<ListViewItem>());
                Assert.Equal("Task (1)", listedItem.Text);
                var listed = (TaskData)listedItem.Tag;
                Device device = Assert.Single(listed.DeviceList);
                Assert.Equal(new object[] { 5, "1234" }, new object[] { device.Id, device.PanelId });
                Assert.Equal(7, Assert.Single(listed.ActionList).Identifier);
                Assert.Equal(TestPlugin.Type, listed.PluginType);
                Trigger trigger = Assert.Single(listed.TriggerList);
                Assert.Equal(TriggerType.OneTime, trigger.Type);
                Assert.Equal(database.Now, listed.ExecutionTime);
            }
        }

        private sealed class RecordingSysConfig : IUdSysConfig
        {
            public readonly Dictionary<string, string> Values = new Dictionary<string, string>();
            public string GetString(string key) => Values.TryGetValue(key, out var value) ? value : string.Empty;
            public int GetInt(string key, int defaultValue) => Values.TryGetValue(key, out var value) ? int.Parse(value) : defaultValue;
            public bool GetBool(string key, int defaultValue) => Values.TryGetValue(key, out var value) ? value == "1" : defaultValue == 1;
            public void SetString(string key, string value) => Values[key] = value;
            public void SetBool(string key, bool value) => Values[key] = value ? "1" : "0";
            public void SetInt(string key, int value) => Values[key] = value.ToString();
        }

        [Fact]
        public void OptionsAreSavedToTheSystemConfiguration()
        {
            var sysConfig = new RecordingSysConfig();
            SchedulerControl.EmbeddedControl = true;
            using (var form = new SchedulerOptionsForm(sysConfig, null))
            {
                form.Show();
                var retries = (NumericUpDown)form.Controls.Find("retriesNumericUpDown", true).Single();
                Assert.Equal(Scheduler.Config.SysConfig.SCHEDULER_CONNECTION_RETRIES_DEFAULT, (int)retries.Value);
                retries.Value = 4;
                ((Button)form.Controls.Find("btnOk", true).Single()).PerformClick();
            }
            Assert.Equal("4", sysConfig.Values[Scheduler.Config.SysConfig.SCHEDULER_CONNECTION_RETRIES]);
            Assert.Equal("0", sysConfig.Values[Scheduler.Config.SysConfig.SCHEDULER_LOG_ERRORS]);
        }

        [Fact]
        public void TaskFileIsImportedAndExported()
        {
            ImportNightly();

            var reader = new TaskReader(database, database, database);
            Tasks tasks = reader.GetTasksList(plugins);
            TaskData task = Assert.Single(tasks.TaskList);
            Assert.Equal("Nightly", task.Name);
            Assert.Equal("1234", Assert.Single(task.DeviceList).PanelId);
            Assert.Equal(TriggerType.Daily, Assert.Single(task.TriggerList).Type);

            string exportFile = database.File("export.xml");
            Assert.Throws<MissingManifestResourceException>(() => TaskWriter.Export(database, tasks, exportFile, database));
            var exported = new XmlDocument();
            exported.Load(exportFile);
            Assert.Equal("Nightly", exported.SelectSingleNode("/Tasks/Task/Name").InnerText);
            Assert.Equal("1234", exported.SelectSingleNode("/Tasks/Task/TaskDevices/Device/AccountCode").InnerText);
            Assert.Equal("Upload", exported.SelectSingleNode("/Tasks/Task/TaskActions/Action/Name").InnerText);
        }

        [Fact]
        public void NextRunTimeFollowsTheTriggerRule()
        {
            var helper = new TaskExecutionHelper(database, database, database);
            DateTime start = new DateTime(2026, 1, 1, 8, 0, 0, DateTimeKind.Utc); // a Thursday; now is Monday 5th, 10:00
            DateTime? NextRun(TriggerType type, Action<Trigger> setup = null)
            {
                var task = new TaskData(database);
                var trigger = new Trigger(start) { Type = type };
                setup?.Invoke(trigger);
                task.TriggerList.Add(trigger);
                return helper.GetNextRunTime(task);
            }

            Assert.Equal(new DateTime(2026, 1, 6, 8, 0, 0, DateTimeKind.Utc), NextRun(TriggerType.Daily));
            Assert.Equal(new DateTime(2026, 1, 9, 8, 0, 0, DateTimeKind.Utc), NextRun(TriggerType.Weekly, t => t.ScheduleByDaysOfWeek.Add((int)DayOfWeek.Friday)));
            DateTime localStart = start.ToLocalTime();
            Assert.Equal(new DateTime(2026, 2, 3, localStart.Hour, localStart.Minute, 0, DateTimeKind.Local).ToUniversalTime(),
                NextRun(TriggerType.Monthly, t => { t.ScheduleByMonths.Add(1); t.ScheduleByMonths.Add(2); t.ScheduleByDaysOfMonth.Add(3); }));
            Assert.Null(NextRun(TriggerType.OneTime));
            Assert.Null(NextRun(TriggerType.Daily, t => { t.EnabledEndDate = true; t.EndDate = new DateTime(2026, 1, 3, 0, 0, 0, DateTimeKind.Utc); }));
        }

        /// <summary>
        /// A run on the last day of February, past in a leap year, comes the next year on the 28th.
        /// </summary>
        [Fact]
        public void LastDayOfFebruaryRunsTheNextYear()
        {
            database.Now = new DateTime(2028, 3, 1, 10, 0, 0, DateTimeKind.Utc);
            var task = new TaskData(database);
            var trigger = new Trigger(new DateTime(2028, 1, 1, 8, 0, 0, DateTimeKind.Utc)) { Type = TriggerType.Monthly };
            trigger.ScheduleByMonths.Add(2);
            trigger.ScheduleByDaysOfMonth.Add(0);
            task.TriggerList.Add(trigger);
            DateTime local = trigger.StartDate.ToLocalTime();
            Assert.Equal(new DateTime(2029, 2, 28, local.Hour, local.Minute, 0, DateTimeKind.Local).ToUniversalTime(),
                new TaskExecutionHelper(database, database, database).GetNextRunTime(task));
        }

        /// <summary>
        /// A weekly run takes its weekday and its date from one local date: at 20:00 UTC on Monday it
        /// is Tuesday in Tokyo, and a Friday trigger (08:00 UTC, 17:00 in Tokyo) runs that Friday.
        /// </summary>
        [Fact]
        public void WeeklyRunCountsItsWeekdayOnTheLocalDate()
        {
            string zone = Environment.GetEnvironmentVariable("TZ");
            Environment.SetEnvironmentVariable("TZ", "Asia/Tokyo");
            TimeZoneInfo.ClearCachedData();
            try
            {
                database.Now = new DateTime(2026, 1, 5, 20, 0, 0, DateTimeKind.Utc);
                var task = new TaskData(database);
                var trigger = new Trigger(new DateTime(2026, 1, 1, 8, 0, 0, DateTimeKind.Utc)) { Type = TriggerType.Weekly };
                trigger.ScheduleByDaysOfWeek.Add((int)DayOfWeek.Friday);
                task.TriggerList.Add(trigger);

                Assert.Equal(new DateTime(2026, 1, 9, 8, 0, 0, DateTimeKind.Utc), new TaskExecutionHelper(database, database, database).GetNextRunTime(task));
            }
            finally
            {
                Environment.SetEnvironmentVariable("TZ", zone);
                TimeZoneInfo.ClearCachedData();
            }
        }

        [Fact]
        public void TriggerEndingBeforeItsStartIsRefused()
        {
            var task = new TaskData(database);
            task.TriggerList.Add(new Trigger(database.Now)
            {
                Type = TriggerType.Daily,
                EnabledEndDate = true,
                EndDate = database.Now.AddDays(-1),
            });
            using (var tab = new TriggerDateTimeTab())
            {
                tab.Init(database);
                tab.SetTag(task);
                tab.OnShowPage();
                Assert.False(tab.CanMoveForward());

                task.TriggerList[0].EndDate = database.Now.AddDays(1);
                tab.OnShowPage();
                Assert.True(tab.CanMoveForward());
            }
        }
    }

    /// <summary>
    /// Scheduler.exe's start (Program.Main), as GUIClient starts it with -user and /hash.
    /// </summary>
    // A modal dialog disables every open form under Mono, so the other class's clicks would be lost: not in parallel.
    [Collection("Scheduler dialogs")]
    public sealed class SchedulerStartTests
    {
        /// <summary>
        /// Started from bin/, Main loads the plug-ins as GUIClient does (069's PluginLoader): the files
        /// are found by a hidden pattern, and their count is checked against the registered plug-ins
        /// before any is loaded, by a query whose first database call goes through 069's database start,
        /// which stops at the application's hidden plug-in id (the count query names it too).
        /// </summary>
        [Fact]
        public void StartStopsAtTheHiddenApplicationPluginId()
        {
            var start = new System.Diagnostics.ProcessStartInfo("mono", "\"" + Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Scheduler.exe") + "\" -user op /hash=0")
            {
                WorkingDirectory = AppDomain.CurrentDomain.BaseDirectory,
                UseShellExecute = false,
                RedirectStandardError = true,
            };
            using (System.Diagnostics.Process process = System.Diagnostics.Process.Start(start))
            {
                string errors = process.StandardError.ReadToEnd();
                Assert.True(process.WaitForExit(60000));
                Assert.NotEqual(0, process.ExitCode);
                Assert.Contains("FormatException", errors);
                Assert.Contains("DatabaseInitializer.GetPluginId", errors);
                Assert.Contains("PluginLoader.CountRegisteredPlugins", errors);
                Assert.Contains("Scheduler.Program.Main", errors);
            }
        }

        /// <summary>
        /// Behind that stop, Main's login and its gate (Program.LogIn) over the application database
        /// with its services: the operator's hash logs in (a wrong one falls back to the login
        /// dialog), and the task list is shown only to an operator whose group may run the scheduler.
        /// </summary>
        [Fact]
        public void LoginByHashNeedsTheSchedulerRight()
        {
            using (var database = new Tests.ConfigurationConfig.ApplicationDatabase())
            {
                IServiceProvider services = ZalvaRel.IoC.IocBuilder.Create()
                    .RegisterAppTools(DefaultAppType.GuiClient, SessionType.ClientApp, new Guid("afff4abe-bc41-43f8-bd27-60bbd039f467"))
                    .RegisterConfigurationConfig()
                    .RegisterInstance<IUdDbConnectionFactory>(database)
                    .RegisterInstance<IUdEnvironmentInfo>(database)
                    .RegisterInstance<IUdFailureLog>(database)
                    .RegisterInstance<ISettingsLocations>(database)
                    .ToServiceProvider();
                // Group 1 is the administrators', whose operators may do everything; "op" is in group 2.
                database.Execute("INSERT INTO [dbo].[Groups] ([Name]) VALUES (N'Administrators')", "INSERT INTO [dbo].[Groups] ([Name]) VALUES (N'Operators')");
                var users = services.Resolve<global::ConfigurationConfig.Api.IUserService>();
                Assert.True(users.Add(new global::ConfigurationConfig.Models.User { Name = "op", Hash = Tests.ConfigurationConfig.ApplicationDatabase.Hash("secret1"), UserGroup = services.Resolve<global::ConfigurationConfig.Api.IGroupService>().GetById(2), Customer = new global::ConfigurationConfig.Models.UserCustomer() }));
                string hash = users.GetByName("op").Hash;
                var authorization = services.Resolve<global::ConfigurationConfig.Api.IAuthorizationManager>();
                string told = null;
                bool refusalShown = false;

                // A wrong hash falls back to the login dialog, which first looks for operators in
                // category 0: an operator added there has no category row, which the listing reads
                // as category 0, so the dialog opens; it is cancelled.
                Tests.ConfigurationConfig.ApplicationDatabase.OnDialog("LoginForm", dialog => { told = dialog.GetType().Name; dialog.DialogResult = DialogResult.Cancel; });
                Assert.False(global::Scheduler.Program.LogIn(services, CommandLine("op", Tests.ConfigurationConfig.ApplicationDatabase.Hash("wrong"))));
                Assert.Equal("LoginForm", told);
                Assert.Null(authorization.GetUserName());

                Tests.ConfigurationConfig.ApplicationDatabase.OnDialog("MessageBoxForm", box => { refusalShown = true; box.Close(); });
                Assert.False(global::Scheduler.Program.LogIn(services, CommandLine("op", hash)));
                Assert.True(refusalShown);
                Assert.Equal("op", authorization.GetUserName());

                database.Execute("INSERT INTO [GroupPermission] ([GroupId], [PermissionType], [Value]) VALUES (2, " + (int)UdPermissionType.RunSchedulerAccess + ", 1)");
                authorization.Logout();
                Assert.True(global::Scheduler.Program.LogIn(services, CommandLine("op", hash)));
            }
        }

        private static ZalvaRel.CommonCommandLineArgs CommandLine(string user, string hash)
        {
            return new ZalvaRel.CommonCommandLineArgs { Args = new Dictionary<string, string> { { "user", user }, { "hash", hash } } };
        }
    }
}
