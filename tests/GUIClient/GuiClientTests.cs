using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using ConfigurationConfig.Api;
using ConfigurationConfig.Models;
using GUIClient;
using GUIClient.Api;
using GUIClient.Services;
using RalroLin.Api;
using Tests.ConfigurationConfig;
using UdPluginApi;
using UdPluginApi.Data;
using UdPluginApi.Framework;
using UdPluginApi.Utilities;
using Xunit;
using ZalvaRel.IoC;

namespace Tests.GUIClient
{
    /// <summary>
    /// The client as Program.Main builds it (Program.Register), over an application database on the SQL
    /// Server stand-in. Replaced are only what 069 reaches through hidden strings (the database
    /// provider's plug-in id and version, the plug-in file pattern and count) and, unless a class asks
    /// for it, its log table (a failed write there ends the test host, UdPanic). Modal dialogs are answered from a timer on the test thread, as a user would.
    /// </summary>
    public abstract class GuiClientTestBase : IDisposable
    {
        protected const BindingFlags Private = BindingFlags.Instance | BindingFlags.NonPublic;

        protected readonly ApplicationDatabase database = new ApplicationDatabase();
        protected readonly IServiceProvider services;
        protected readonly MemoryLogStorage logStorage = new MemoryLogStorage();
        protected readonly FailureLines failures = new FailureLines();
        private protected PanelExplorer loaded;
        private readonly List<PanelExplorer> windows = new List<PanelExplorer>();

        protected GuiClientTestBase() : this(null)
        {
        }

        /// <summary>
        /// The client started with the given command line (the program's name first), which the
        /// program's own parser reads in place of the test host's; its log in the log table when asked.
        /// </summary>
        private protected GuiClientTestBase(string[] commandLine, bool logTable = false)
        {
            IIocBuilder builder = Program.Register(IocBuilder.Create());
            if (commandLine != null)
            {
                builder = builder.Register<CommandLineArgsMultiuser>(sp => new CommandLineArgsMultiuser(sp.Resolve<IAppLog>(), commandLine));
            }
            if (!logTable)
            {
                builder = builder.RegisterInstance<ILogEventStorage>(logStorage);
            }
            services = builder
                .RegisterInstance<IUdDbConnectionFactory>(database)
                .RegisterInstance<IUdEnvironmentInfo>(database)
                .RegisterInstance<IUdFailureLog>(failures)
                .RegisterInstance<ISettingsLocations>(new SettingsFiles(database.Folder))
                .RegisterInstance<IApplicationEnvironmentInfo>(new TestEnvironment())
                .RegisterInstance<IPluginLoader>(new NoPlugins())
                .ToServiceProvider();

            database.AddOperator(services, "secret1");
        }

        /// <summary>
        /// A loaded main window's keep-alive and authorization timers stop before the database goes, and
        /// every main window made goes with its log timer, whose ticks would otherwise keep pool threads
        /// retrying the gone database through later tests.
        /// </summary>
        public virtual void Dispose()
        {
            if (loaded != null)
            {
                ((IDisposable)Field(loaded, "keepAliveTimer"))?.Dispose();
                ((IDisposable)Field(loaded, "authorizationTimer"))?.Dispose();
            }
            windows.ForEach(window => window.Dispose());
            database.Dispose();
            // The test ran on a pool thread, which keeps the context its controls set: a later pool task
            // there would post its awaits to a thread whose messages no one runs.
            SynchronizationContext.SetSynchronizationContext(null);
        }

        /// <summary>
        /// The main window as GuiClientApp makes it: user settings loaded first.
        /// </summary>
        private protected PanelExplorer MainWindow()
        {
            services.Resolve<IUserSettingsManager>().Load();
            PanelExplorer window = services.Resolve<PanelExplorer>();
            windows.Add(window);
            return window;
        }

        /// <summary>
        /// The main window after its load, with the operator logged in as GuiClientApp does first;
        /// the message that no service was found is answered.
        /// </summary>
        private protected PanelExplorer LoadedMainWindow()
        {
            PanelExplorer explorer = loaded = MainWindow();
            Assert.Equal(LoginUserResult.Success, services.Resolve<IAuthorizationManager>().Login("op", "secret1"));
            bool told = false;
            ApplicationDatabase.OnDialog("MessageBoxForm", box => { told = true; box.Close(); });

            Invoke(explorer, "PanelExplorer_Load");

            DateTime until = DateTime.Now.AddSeconds(20);
            while (Field(explorer, "keepAliveTimer") == null && DateTime.Now < until) Application.DoEvents();
            Assert.True(told);
            return explorer;
        }

        /// <summary>
        /// Runs the window's messages until the condition holds, for twenty seconds at most.
        /// </summary>
        private protected static void WaitFor(Func<bool> condition)
        {
            DateTime until = DateTime.Now.AddSeconds(20);
            while (!condition() && DateTime.Now < until)
            {
                Application.DoEvents();
                System.Threading.Thread.Sleep(10);
            }
        }

        /// <summary>
        /// Gives the operator's group (1) the permission.
        /// </summary>
        private protected void Permit(UdPermissionType permission) =>
            database.Execute("INSERT INTO [GroupPermission] ([GroupId], [PermissionType], [Value]) VALUES (1, " + (int)permission + ", 1)");

        protected static object Field(object target, string name) => target.GetType().GetField(name, Private).GetValue(target);

        private protected static void Invoke(PanelExplorer explorer, string handler) =>
            typeof(PanelExplorer).GetMethod(handler, Private).Invoke(explorer, new object[] { null, EventArgs.Empty });

        protected static IEnumerable<Control> Descendants(Control parent) =>
            parent.Controls.Cast<Control>().SelectMany(child => new[] { child }.Concat(Descendants(child)));

        protected sealed class TestEnvironment : IApplicationEnvironmentInfo
        {
            public string DatabaseUID => "5D1F3A0C-GUI";
            public int DownloaderTypeDB => 0;
            public int GetCommServicesNumber() => 1;
            public int GetDevicesNumber() => 0;
            public string GetInformativeConnectionString(string connectionString) => connectionString;
        }

        protected sealed class SettingsFiles : ISettingsLocations
        {
            private readonly string folder;
            public SettingsFiles(string folder) { this.folder = folder; }
            public string User => System.IO.Path.Combine(folder, "user.xml");
            public string Service => System.IO.Path.Combine(folder, "service.xml");
        }

        /// <summary>
        /// The failure log's lines.
        /// </summary>
        protected sealed class FailureLines : IUdFailureLog
        {
            private readonly List<string> lines = new List<string>();

            internal string[] Lines
            {
                get { lock (lines) return lines.ToArray(); }
            }

            public bool LogOn => true;

            public void Write(string message)
            {
                lock (lines) lines.Add(message);
            }
        }

        protected sealed class NoPlugins : IPluginLoader
        {
            public void LoadPlugins(IServiceProvider appServices) { }
        }

        protected sealed class MemoryLogStorage : ILogEventStorage
        {
            private readonly List<LogEvent> events = new List<LogEvent>();

            public void StoreEvent(int sessionIdentifier, LogEvent logEvent) => events.Add(logEvent);

            public IEnumerable<LogEvent> LoadNewEvents(long lastEventIdentifier, Predicate<LogEvent> accceptable) =>
                events.Skip((int)lastEventIdentifier).Where(e => accceptable(e)).ToList();

            public IEnumerable<LogEvent> LoadTaskEvents(DateTime fromDate, int taskIdentifier, int deviceIdentifier) => new LogEvent[0];
        }
    }

    /// <summary>
    /// The main window's own jobs.
    /// </summary>
    public sealed class GuiClientTests : GuiClientTestBase
    {
        /// <summary>
        /// The application's log is kept in the log table of the application database, as the program keeps it.
        /// </summary>
        public GuiClientTests() : base(null, true)
        {
        }

        /// <summary>
        /// The start: the bootstrap resolves the app (one instance behind both of its interfaces) and
        /// the main window with its panel list, application log and main toolstrip.
        /// </summary>
        [Fact]
        public void BootstrapResolvesTheAppAndTheMainWindow()
        {
            IGuiClientApp app = services.Resolve<IGuiClientApp>();
            Assert.IsType<GuiClientApp>(app);
            Assert.Same(app, services.Resolve<IWorkingMainForm>());

            PanelExplorer explorer = MainWindow();
            Assert.Same(explorer, services.Resolve<IPanelExplorer>());
            Assert.IsType<global::GUIClient.Controls.WorkingPanelsControl>(Field(explorer, "panelsControl"));
            Assert.IsType<ApplicationLogCtrl>(Field(explorer, "appLogControl"));
            Assert.NotEmpty(((ToolStrip)Field(explorer, "appMainToolStrip")).Items.Cast<ToolStripItem>());
        }

        /// <summary>
        /// Login: a wrong password is refused and the dialog stays; the right one logs the operator in.
        /// </summary>
        [Fact]
        public void LoginRefusesAWrongPassword()
        {
            var results = new List<DialogResult>();
            ApplicationDatabase.OnDialog("LoginForm", form =>
            {
                foreach (string password in new[] { "wrong", "secret1" })
                {
                    ((Control)Field(form, "_userNameTextBox")).Text = "op";
                    ((Control)Field(form, "_passwordTextBox")).Text = password;
                    form.GetType().GetMethod("OnOkClick", Private).Invoke(form, new object[] { null, EventArgs.Empty });
                    results.Add(form.DialogResult);
                }
            });

            Assert.True(services.Resolve<ILoginOperator>().Login());
            Assert.Equal(new List<DialogResult> { DialogResult.None, DialogResult.OK }, results);
            Assert.Equal("op", services.Resolve<IAuthorizationManager>().GetUserName());
        }

        /// <summary>
        /// Options: the idle timeout chosen in the options dialog is stored in the database (SYS_CONFIG),
        /// and the operator is told to restart.
        /// </summary>
        [Fact]
        public void OptionsAreSaved()
        {
            PanelExplorer explorer = MainWindow();
            bool restartWarning = false;
            ApplicationDatabase.OnDialog("ConfigOptionsForm", form =>
            {
                form.GetType().GetProperty("IdleTimeout", Private).SetValue(form, 5);
                form.DialogResult = DialogResult.OK;
                ApplicationDatabase.OnDialog("MessageBoxForm", box => { restartWarning = true; box.Close(); });
            });

            Invoke(explorer, "OptionsBtn_Click");

            Assert.Equal(5, services.Resolve<IApplicationSettings>().GetIdleTimeoutHours());
            Assert.True(restartWarning);
        }

        /// <summary>
        /// Application log: an error the application logs (help, without its file) is stored in the
        /// log table and read back from it dated when it was logged, in the session. The view, as
        /// the main window's log timer fills it, still lists no stored event: the log table keeps
        /// no session, and the multi-user client's view takes only its own session's events (or
        /// software events, which no stored event is).
        /// </summary>
        [Fact]
        public void ApplicationLogReadsLoggedErrorsBackInTheSession()
        {
            database.PassDatabaseStart(services);
            PanelExplorer explorer = LoadedMainWindow();
            IAppLog log = services.Resolve<IAppLog>();
            DateTime helped = DateTime.UtcNow;

            Invoke(explorer, "helpBtn_Click");
            log.UpdateEventList();

            LogEvent stored = services.Resolve<ILogEventStorage>().LoadNewEvents(0, logEvent => logEvent.Code == 983127).Single();
            Assert.InRange(stored.Timestamp, helped, DateTime.UtcNow);
            Assert.True(stored.Timestamp > log.SessionTimeStamp);
            Assert.DoesNotContain(log.LogList, logEvent => logEvent.Code == 983127);
            Assert.Empty(((ApplicationLogCtrl)Field(explorer, "appLogControl")).GetLastErrorMessage());
        }

        /// <summary>
        /// Change password from the main toolstrip: afterwards only the new password logs in.
        /// </summary>
        [Fact]
        public void ChangePasswordFromTheMainWindow()
        {
            PanelExplorer explorer = MainWindow();
            IAuthorizationManager authorization = services.Resolve<IAuthorizationManager>();
            Assert.Equal(LoginUserResult.Success, authorization.Login("op", "secret1"));
            ApplicationDatabase.OnDialog("PasswordChangeDialog", form =>
            {
                ((Control)Field(form, "oldPasswordTextBox")).Text = "secret1";
                ((Control)Field(form, "newPasswordTextBox")).Text = "changed2";
                ((Control)Field(form, "confirmPasswordTextBox")).Text = "changed2";
                form.GetType().GetMethod("OkButton_Click", Private).Invoke(form, new object[] { null, EventArgs.Empty });
                if (form.Visible) form.Close();
            });

            Invoke(explorer, "tsChangePas_Click");

            authorization.Logout();
            Assert.Equal(LoginUserResult.InvalidPassword, authorization.Login("op", "secret1"));
            Assert.Equal(LoginUserResult.Success, authorization.Login("op", "changed2"));
        }

        /// <summary>
        /// About shows the licence limits as the program reads them for its application type: the
        /// licence is refused (no model, no panels).
        /// </summary>
        [Fact]
        public void AboutShowsTheLicenceLimits()
        {
            PanelExplorer explorer = MainWindow();
            string text = null;
            ApplicationDatabase.OnDialog("About", form =>
            {
                text = string.Join("\n", Descendants(form).Select(control => control.Text));
                form.Close();
            });

            Invoke(explorer, "aboutBtn_Click");

            var limits = services.Resolve<LicensingModels.IModelLimits>();
            Assert.Equal(LicensingModels.LicenseModel.None, limits.Model);
            Assert.Contains("(" + services.Resolve<IAppType>().Value + ")", text);
            Assert.Contains("Licence: None, panels: 0", text);
        }

        /// <summary>
        /// Without a communication service the main window loads on, as Form.Load runs it: the
        /// operator is told, the service is marked faulted, the panel list and the application log
        /// are docked and the window is back at normal size in the taskbar. (Shown for real, Mono's
        /// X11 driver hangs when the window leaves the taskbar while it is being shown.)
        /// </summary>
        [Fact]
        public void MainWindowLoadsWithoutAService()
        {
            PanelExplorer explorer = LoadedMainWindow();

            Assert.True((bool)Field(explorer, "commServiceInFault"));
            Assert.Equal(FormWindowState.Normal, explorer.WindowState);
            Assert.True(explorer.ShowInTaskbar);
            Assert.Contains(Descendants(explorer), control => control is global::GUIClient.Controls.WorkingPanelsControl);
            Assert.Contains(Descendants(explorer), control => control is ApplicationLogCtrl);
        }

        /// <summary>
        /// Customers and sites: an operator whose group may edit them opens the customer/site view from
        /// the main toolstrip, adds a customer and a site of it; both are stored, the site linked to the customer,
        /// and the view lists them.
        /// </summary>
        [Fact]
        public void CustomerAndSiteAreAddedFromTheMainWindow()
        {
            foreach (UdPermissionType permission in new[] { UdPermissionType.UD_DevAssignSite, UdPermissionType.ConfigurationConfigEditSyncGroup, UdPermissionType.AdminAllPanels })
                Permit(permission);
            PanelExplorer explorer = MainWindow();
            Assert.Equal(LoginUserResult.Success, services.Resolve<IAuthorizationManager>().Login("op", "secret1"));
            string[] customersShown = null, sitesShown = null;
            ApplicationDatabase.OnDialog("SiteAssignmentForm", view =>
            {
                ApplicationDatabase.OnDialog("CustomerEditForm", customer =>
                {
                    // The view takes its first row for the sites without a customer while there are any (the
                    // empty site is one), and sorts its rows: the name sorts after that row's text.
                    ((Control)Field(customer, "_txtName")).Text = "Northwind";
                    ((Button)Field(customer, "_btnOk")).PerformClick();
                });
                Assert.True(((Button)Field(view, "_newCustomerButton")).Enabled);
                view.GetType().GetMethod("OnNewButtonClick", Private).Invoke(view, new object[] { null, EventArgs.Empty });
                customersShown = ((ListView)Field(view, "_customersListView")).Items.Cast<ListViewItem>().Select(item => item.Text).ToArray();
                ApplicationDatabase.OnDialog("CustomerSiteForm", site =>
                {
                    ((Control)Field(site, "txtName")).Text = "Warehouse";
                    ((Button)Field(site, "btnOK")).PerformClick();
                });
                Assert.True(((Button)Field(view, "_newSiteButton")).Enabled);
                ((Button)Field(view, "_newSiteButton")).PerformClick();
                sitesShown = ((ListView)Field(view, "_sitesListView")).Items.Cast<ListViewItem>().Select(item => item.Text).ToArray();
                view.Close();
            });

            Invoke(explorer, "customerBtn_Click");

            Assert.Equal(1L, Convert.ToInt64(database.Scalar("SELECT COUNT(*) FROM [dbo].[Customers] WHERE [name] = N'Northwind'")));
            Assert.Contains("Northwind", customersShown);
            Assert.Equal(1L, Convert.ToInt64(database.Scalar("SELECT COUNT(*) FROM [dbo].[CrossTableCustomersSites] cs INNER JOIN [dbo].[Sites] s ON s.[id] = cs.[siteId] " +
                "INNER JOIN [dbo].[Customers] c ON c.[id] = cs.[customerId] WHERE s.[name] = N'Warehouse' AND c.[name] = N'Northwind'")));
            Assert.Equal(new[] { "Warehouse" }, sitesShown);
        }

        /// <summary>
        /// Help opens the help file through the shell; the file isn't here, and the error is logged.
        /// </summary>
        [Fact]
        public void HelpWithoutItsFileLogsTheError()
        {
            PanelExplorer explorer = LoadedMainWindow();
            Predicate<LogEvent> helpError = logEvent => logEvent.Code == 983127 && logEvent.Severity == UdLogSeverity.Error;
            Assert.DoesNotContain(services.Resolve<ILogEventStorage>().LoadNewEvents(0, null), helpError);

            Invoke(explorer, "helpBtn_Click");

            Assert.Contains(services.Resolve<ILogEventStorage>().LoadNewEvents(0, null), helpError);
        }

        /// <summary>
        /// A wait notice stopped right after it is started is not left open. (A main window that
        /// isn't loaded, as other tests leave them, keeps its own notice; only this one is looked for.)
        /// </summary>
        [Fact]
        public void WaitNoticeStoppedAtOnceIsNotLeftOpen()
        {
            waitDlg.Stop();
            waitDlg.Start("Stopped at once");
            waitDlg.Stop();
            System.Threading.Thread.Sleep(1000);
            var left = (Form)typeof(waitDlg).GetField("m_WaitDialog", BindingFlags.Static | BindingFlags.NonPublic).GetValue(null);
            bool open = left != null && ((Control)Field(left, "messageLabel")).Text == "Stopped at once";
            if (open) waitDlg.Stop();

            Assert.False(open);
        }

        /// <summary>
        /// The start connects the services its configuration names up to the licence's number of
        /// services: with the program's own configuration (GUIClient.exe.config names one; run in an
        /// application domain of its own, left loaded as tests/Monitor's are) and the licensing
        /// stand-in, none is connected and the limit is logged.
        /// </summary>
        [Fact]
        public void StartLogsTheServiceLimitAndConnectsNoService()
        {
            string folder = AppDomain.CurrentDomain.BaseDirectory;
            AppDomain.CreateDomain("GUIClient", null, new AppDomainSetup { ApplicationBase = folder, ConfigurationFile = System.IO.Path.Combine(folder, "GUIClient.exe.config") })
                .DoCallBack(StartWithTheProgramsConfiguration);
        }

        private static void StartWithTheProgramsConfiguration()
        {
            try
            {
                using (var client = new GuiClientTests())
                using (PanelExplorer explorer = client.MainWindow())
                {
                    Assert.Contains(client.services.Resolve<ILogEventStorage>().LoadNewEvents(0, logEvent => true), logEvent => logEvent.Code == 983150 && logEvent.Severity == UdLogSeverity.Error);
                    Assert.Empty((IEnumerable<global::ServicesManager.ICommunicationServiceClientData>)Field(explorer, "serviceManager"));
                }
            }
            catch (Exception exception)
            {
                // Only the text crosses back: the test framework's exceptions need not serialize.
                throw new Exception(exception.ToString());
            }
        }

    }
}
