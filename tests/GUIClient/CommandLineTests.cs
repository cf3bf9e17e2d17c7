using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Resources;
using GUIClient;
using GUIClient.Api;
using ConfigurationConfig.Api;
using RalroLin;
using RalroLin.Api;
using Scheduler.Config;
using Tests.ConfigurationConfig;
using Xunit;
using ZalvaRel.IoC;

namespace Tests.GUIClient
{
    /// <summary>
    /// The client's command-line batch, started as GuiClientApp starts it (the program's own parser
    /// on the given command line, then ProgramBatch's anonymous and authorized runs), its results
    /// read from the application database and the status file; and the main window opening the
    /// panel the command line names.
    /// </summary>
    public sealed class CommandLineTests : IDisposable
    {
        private readonly string folder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "guiclient-cmdline-" + Guid.NewGuid().ToString("N"))).FullName;
        private Client client;

        public void Dispose()
        {
            client?.Dispose();
            Directory.Delete(folder, true);
        }

        private string TaskFile => Path.Combine(folder, "task.xml");

        private string StatusFile => Path.Combine(folder, "status.txt");

        private Client Start(params string[] options)
        {
            var commandLine = new string[options.Length + 1];
            commandLine[0] = "GUIClient.exe";
            options.CopyTo(commandLine, 1);
            return client = new Client(commandLine);
        }

        /// <summary>
        /// A task file of the scheduler's test plug-in: one upload of the panel with code 1234.
        /// </summary>
        private void WriteTaskFile()
        {
            File.WriteAllText(TaskFile,
                "<Tasks><Task><PluginType>" + Tests.TaskScheduler.TestPlugin.Type + "</PluginType><Name>Nightly</Name><TaskType>1</TaskType>" +
                "<TaskActions><Module><Name>Upload</Name></Module></TaskActions>" +
                "<TaskDevices><Device><AccountCode>1234</AccountCode></Device></TaskDevices>" +
                "<TaskTriggers><Trigger><TriggerType>2</TriggerType><StartDate>2026-01-06T08:00:00</StartDate><EndDate>2026-01-06T08:00:00</EndDate></Trigger></TaskTriggers>" +
                "</Task></Tasks>");
        }

        /// <summary>
        /// /task alone: the anonymous run imports the task into the database, then stops at the
        /// import's closing log text, which the scheduler's hidden string table holds.
        /// </summary>
        [Fact]
        public void TaskFileIsImported()
        {
            WriteTaskFile();
            Client started = Start("/task:" + TaskFile);
            started.AddSchedulerPlugin();
            IProgramBatch batch = started.Services.Resolve<IProgramBatch>();

            Assert.Throws<MissingManifestResourceException>(() => batch.RunAnonymous());

            Assert.NotEqual(0, TaskReader.GetTaskIdByName(started.Database, "Nightly"));
            Assert.False(batch.WantExit);
        }

        /// <summary>
        /// /task with /status: the logged-in run checks the task's panel code, imports the task and
        /// writes the failure to the status file (AF and the message), stopping at the same hidden
        /// closing text; a panel code no panel has is reported as ONP.
        /// </summary>
        [Fact]
        public void TaskImportWritesItsStatusFile()
        {
            WriteTaskFile();
            Client started = Start("/task:" + TaskFile, "/status:" + StatusFile);
            started.AddSchedulerPlugin();
            started.Login();
            IProgramBatch batch = started.Services.Resolve<IProgramBatch>();

            batch.RunAnonymous();
            Assert.False(batch.WantExit);
            batch.RunAuthorized();
            Assert.Equal("ONP" + Environment.NewLine, File.ReadAllText(StatusFile));
            Assert.Equal(0, TaskReader.GetTaskIdByName(started.Database, "Nightly"));
            Assert.Equal(2, batch.SuggestedExitCode);

            client.Dispose();
            File.Delete(StatusFile);
            started = Start("/task:" + TaskFile, "/status:" + StatusFile);
            started.AddSchedulerPlugin();
            started.Login();
            int panel = TestPanelPlugin.AddPanel(started.Database, "Panel 1");
            started.Database.Execute("INSERT INTO [SYS_PANEL_CODE] ([PANEL_ID], [PANEL_CODE]) VALUES (" + panel + ", N'1234')");
            batch = started.Services.Resolve<IProgramBatch>();

            batch.RunAuthorized();

            string[] status = File.ReadAllLines(StatusFile);
            Assert.Equal("AF", status[0]);
            Assert.Contains("resources", status[1]);
            Assert.NotEqual(0, TaskReader.GetTaskIdByName(started.Database, "Nightly"));
            Assert.True(batch.WantExit);
        }

        /// <summary>
        /// /panel with /status and no mode: the logged-in run asks the panel's plug-in for its
        /// backup and writes it to the status file after IS.
        /// </summary>
        [Fact]
        public void BackupIsExportedToTheStatusFile()
        {
            Client started = Start("/panel:'1234'", "/status:" + StatusFile);
            started.Database.PassDatabaseStart(started.Services);
            TestPanelPlugin plugin = TestPanelPlugin.Register(started.Services, started.Database);
            int panel = TestPanelPlugin.AddPanel(started.Database, "Panel 1");
            started.Database.Execute("INSERT INTO [SYS_PANEL_CODE] ([PANEL_ID], [PANEL_CODE]) VALUES (" + panel + ", N'1234')");
            plugin.Answer = (method, arguments) =>
            {
                if (method != "BackupDevice") return null;
                var backup = System.Text.Encoding.UTF8.GetBytes("<Backup>Panel 1</Backup>");
                ((Stream)arguments[1]).Write(backup, 0, backup.Length);
                return null;
            };
            started.Login();
            IProgramBatch batch = started.Services.Resolve<IProgramBatch>();

            batch.RunAnonymous();
            batch.RunAuthorized();

            Assert.Equal("IS" + Environment.NewLine + "<Backup>Panel 1</Backup>", File.ReadAllText(StatusFile));
            Assert.True(batch.WantExit);
            Assert.Equal(1, batch.SuggestedExitCode);
        }

        /// <summary>
        /// /panel with /mode: the main window opens the panel named on the command line; offline and
        /// online lock it for the session, read-only doesn't; the Scheduler's button (the operator
        /// may start it) is enabled only online.
        /// </summary>
        [Theory]
        [InlineData("offline", true, false)]
        [InlineData("online", true, true)]
        [InlineData("readonly", false, false)]
        public void PanelModeOpensTheNamedPanel(string mode, bool locked, bool scheduler)
        {
            Client started = Start("/panel:'1234'", "/mode:" + mode);

            PanelExplorer explorer = started.LoadWithPanel(out int panel);

            Assert.NotNull(Client.Panels(explorer)[panel]);
            Assert.Equal(locked, started.Services.Resolve<IDeviceLocker>().IsDeviceLocked(panel));
            Assert.Equal(scheduler, Client.Button(explorer, global::GUIClient.Properties.Resources.Scheduler).Enabled);
        }

        /// <summary>
        /// The main window's release check (its two-second log timer) closes only a panel this
        /// session locked and was asked to let go: a panel opened read-only (without a lock) stays
        /// open past it; a panel opened offline (locked) stays until the Monitor's Release marks
        /// it, then is closed and its lock freed.
        /// </summary>
        [Fact]
        public void ReleaseCheckKeepsAReadOnlyPanelAndClosesAReleasedOne()
        {
            PanelExplorer explorer = Start("/panel:'1234'", "/mode:readonly").LoadWithPanel(out int panel);
            DateTime checkedAgain = DateTime.Now.AddSeconds(3);
            Client.Until(() => DateTime.Now > checkedAgain);
            Assert.NotNull(Client.Panels(explorer)[panel]);
            explorer.Dispose();
            client.Dispose();

            Client started = Start("/panel:'1234'", "/mode:offline");
            explorer = started.LoadWithPanel(out panel);
            checkedAgain = DateTime.Now.AddSeconds(3);
            Client.Until(() => DateTime.Now > checkedAgain);
            Assert.NotNull(Client.Panels(explorer)[panel]);
            IocBuilder.Create().RegisterAppTools(DefaultAppType.CommMonitor, SessionType.ClientApp, Guid.Empty)
                .RegisterInstance<UdPluginApi.Framework.IUdDbConnectionFactory>(started.Database).ToServiceProvider()
                .Resolve<IDeviceLocker>().MarkDeviceToBeReleased(panel);
            Client.Until(() => Client.Panels(explorer)[panel] == null);

            Assert.Null(Client.Panels(explorer)[panel]);
            Assert.False(started.Services.Resolve<IDeviceLocker>().IsDeviceLocked(panel));
        }

        private sealed class Client : GuiClientTestBase
        {
            internal Client(string[] commandLine) : base(commandLine)
            {
            }

            internal IServiceProvider Services => services;

            internal ApplicationDatabase Database => database;

            internal void Login() => Assert.Equal(LoginUserResult.Success, services.Resolve<IAuthorizationManager>().Login("op", "secret1"));

            /// <summary>
            /// The main window loaded, with a panel of the test plug-in whose code is 1234 (the
            /// command line's) and the operator logged in, whose group may start the Scheduler.
            /// </summary>
            internal PanelExplorer LoadWithPanel(out int panel)
            {
                database.PassDatabaseStart(services);
                TestPanelPlugin.Register(services, database);
                panel = TestPanelPlugin.AddPanel(database, "Panel 1");
                database.Execute("INSERT INTO [SYS_PANEL_CODE] ([PANEL_ID], [PANEL_CODE]) VALUES (" + panel + ", N'1234')");
                Permit(UdPluginApi.Data.UdPermissionType.ManagementAccessSchedulerApplication);
                return LoadedMainWindow();
            }

            internal static PanelList Panels(PanelExplorer explorer) => (PanelList)Field(explorer, "panelList");

            internal static System.Windows.Forms.ToolStripItem Button(PanelExplorer explorer, string text) =>
                ((System.Windows.Forms.ToolStrip)Field(explorer, "appMainToolStrip")).Items.Cast<System.Windows.Forms.ToolStripItem>().Single(item => item.Text == text);

            /// <summary>
            /// Runs the window's messages until the condition holds (twenty seconds at most).
            /// </summary>
            internal static void Until(Func<bool> condition) => WaitFor(condition);

            /// <summary>
            /// The scheduler tests' plug-in (a scheduler command, devices by account code) among the
            /// client's running plug-ins.
            /// </summary>
            internal void AddSchedulerPlugin()
            {
                database.Execute("INSERT INTO [UD].[PLUGINS] ([ID], [CLASS], [VERSION], [CONTEXT], [DBNAME]) VALUES (" + Tests.TaskScheduler.TestPlugin.Identifier + ", '" + Tests.TaskScheduler.TestPlugin.Type + "', '1.0', 'AlarmSuite', 'AlarmSuite')");
                Type registry = typeof(IAppType).Assembly.GetType("IPluginRegistry", true);
                registry.GetMethod("AddPlugin").Invoke(services.GetService(registry), new object[] { Tests.TaskScheduler.TestPlugin.Create() });
            }
        }
    }
}
