extern alias Monitor;

using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.ServiceModel;
using System.ServiceModel.Configuration;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using CommunicationManager;
using ConfigurationConfig;
using ConfigurationConfig.Api;
using ConfigurationConfig.Models;
using Monitor::CommunicationMonitor;
using RalroLin;
using RalroLin.Api;
using RalroLin.Contract.CommunicationManager;
using ServicesManager;
using Tests.ConfigurationConfig;
using UdPluginApi;
using UdPluginApi.Events;
using UdPluginApi.Framework;
using UdPluginApi.Utilities;
using UdPluginApi.Utilities.Dbg;
using Xunit;
using ZalvaRel.IoC;
using ZalvaRel.Settings;

namespace Tests.Monitor
{
    /// <summary>
    /// The communication service as CommServiceApplication hosts it (WCFCommService in a ServiceHost)
    /// on the client endpoint of the domain's configuration (see <see cref="MonitorDomain"/>); its
    /// modem list comes from a service settings file with one modem, and it works in an application
    /// database on the SQL Server stand-in, which the monitor shares (its session, its panel locks).
    /// The service's start (database and licence) is not run. Its activity log (the settings' debug
    /// log of requests) tells the calls it received.
    /// </summary>
    public sealed class CommServiceFixture : IDisposable, ISettingsLocations
    {
        private readonly string settingsFile = Path.Combine(Path.GetTempPath(), "monitor_service_" + Guid.NewGuid().ToString("N") + ".xml");
        private readonly ServiceHost host;

        public CommServiceFixture()
        {
            Settings.ModemServers.Add(new ModemServerSettings { Description = "Modem 1", NetworkId = "PSTN", SerialPort = "COM1" });
            Settings.Debug = new ServiceDebugSettings { Logging = true, LogRequests = true, FilePath = Database.Folder };
            Settings.SaveToFile(settingsFile);

            IServiceProvider appTools = global::RalroLin.IocExtensions.RegisterAppTools(IocBuilder.Create(null), DefaultAppType.MINETEC, SessionType.Primary, Guid.Empty)
                .RegisterInstance<IUdDbConnectionFactory>(Database)
                .RegisterInstance<IUdEnvironmentInfo>(Database)
                .Register<IApplicationEnvironmentInfo>(sp => new TestEnvironment())
                .RegisterInstance<ISettingsLocations>(this)
                .ToServiceProvider();
            Service = new WCFCommService(appTools);
            host = new ServiceHost(Service);
            Address = ServiceModelSectionGroup.GetSectionGroup(ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None)).Client.Endpoints[0].Address;
            host.AddServiceEndpoint(typeof(IPanelConnection), new NetTcpBinding(), Address);
            host.Open();
            // Mono's ServiceHost.Open leaves an ambient transaction on the opening thread; a
            // database connection opened on it later would enlist and never commit.
            System.Transactions.Transaction.Current = null;
        }

        internal WCFCommService Service { get; }

        internal ServiceSettings Settings { get; } = new ServiceSettings();

        /// <summary>
        /// The lines of the service's activity log. The file is read sharing its writing: under Mono a
        /// line the service appends while a reader holds the file shared only for reading is lost
        /// (the service ignores its log's write failures).
        /// </summary>
        internal string[] ActivityLog
        {
            get
            {
                string file = Path.Combine(Database.Folder, "CommunicationManager.slog");
                if (!File.Exists(file)) return new string[0];
                using (var reader = new StreamReader(new FileStream(file, FileMode.Open, FileAccess.Read, FileShare.ReadWrite)))
                {
                    return reader.ReadToEnd().Split(new[] { Environment.NewLine }, StringSplitOptions.RemoveEmptyEntries);
                }
            }
        }

        internal ApplicationDatabase Database { get; } = new ApplicationDatabase();

        internal Uri Address { get; }

        string ISettingsLocations.User => settingsFile;

        string ISettingsLocations.Service => settingsFile;

        /// <summary>
        /// Reports a device state change inside the service, as a plug-in's connection does.
        /// </summary>
        internal void NotifyDeviceState(int deviceIdentifier, UdDeviceState state)
        {
            var services = (IServiceProvider)typeof(WCFCommService).GetField("services", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(Service);
            services.Resolve<DeviceEventDispatcher>().NotifyConnectionState(new EventUdConnectionStateChangedParameters(deviceIdentifier, state));
        }

        /// <summary>
        /// Writes the service's settings file again (as an installer changes it).
        /// </summary>
        internal void SaveSettings() => Settings.SaveToFile(settingsFile);

        public void Dispose()
        {
            host.Abort();
            File.Delete(settingsFile);
            Database.Dispose();
        }

        internal sealed class TestEnvironment : IApplicationEnvironmentInfo
        {
            public string DatabaseUID => "032-MONITOR-TEST";

            public int DownloaderTypeDB => 0;

            public int GetCommServicesNumber() => 1;

            public int GetDevicesNumber() => 0;

            public string GetInformativeConnectionString(string connectionString) => connectionString;
        }
    }

    /// <summary>
    /// The jobs that watch the service, each run by <see cref="MonitorTests"/> in an application
    /// domain of its own whose configuration is the monitor's (CommunicationMonitor.exe.config): the
    /// window takes its services from the client endpoints there (068 ServiceManager.Init over
    /// OpenExeConfiguration), and the test host's configuration can name none (Mono's net.tcp
    /// connects at once, and GUIClient's tests run without a service).
    /// </summary>
    public sealed class MonitorServiceTests
    {
        [Fact]
        public void LiveViewShowsTheStatesTheServiceReports() => MonitorDomain.Run(nameof(MonitorTests.LiveViewShowsTheStatesTheServiceReports));

        [Fact]
        public void CancelAndDisconnectGoToThePanelsService() => MonitorDomain.Run(nameof(MonitorTests.CancelAndDisconnectGoToThePanelsService));

        [Fact]
        public void RestartFallsBackToTheServicesOwnRestart() => MonitorDomain.Run(nameof(MonitorTests.RestartFallsBackToTheServicesOwnRestart));

        [Fact]
        public void ModemControlTakesAModemOutOfUse() => MonitorDomain.Run(nameof(MonitorTests.ModemControlTakesAModemOutOfUse));

        [Fact]
        public void RestartModemsFromTheMenuReloadsTheServicesModems() => MonitorDomain.Run(nameof(MonitorTests.RestartModemsFromTheMenuReloadsTheServicesModems));
    }

    /// <summary>
    /// Runs one of <see cref="MonitorTests"/>' service jobs, with the service of
    /// <see cref="CommServiceFixture"/>, in a new application domain configured as the monitor.
    /// </summary>
    public sealed class MonitorDomain : MarshalByRefObject
    {
        /// <summary>
        /// What a job reports when the monitor's registration with the service never settled.
        /// </summary>
        internal const string RegistrationUnsettled = "the registration did not settle";

        /// <summary>
        /// Runs the job in a new domain, left loaded (Mono hangs unloading a domain that has run a
        /// window and a WCF channel), whose configuration is CommunicationMonitor.exe.config with
        /// the service's endpoint moved to a free port on 127.0.0.1. The window's first refresh
        /// starts in its constructor, before it has a handle, so the status handlers may rebuild
        /// its lists from a pool thread; under Mono that fails at times and the registration never
        /// settles. A job whose registration didn't settle is run again, in a new domain, up to
        /// four times in all; any other failure fails the test at once.
        /// </summary>
        internal static void Run(string test)
        {
            for (int attempt = 1; ; attempt++)
            {
                try
                {
                    RunInNewDomain(test);
                    return;
                }
                catch (Exception exception) when (attempt < 4 && exception.Message.Contains(RegistrationUnsettled))
                {
                }
            }
        }

        private static void RunInNewDomain(string test)
        {
            string folder = AppDomain.CurrentDomain.BaseDirectory;
            string config = Path.Combine(Path.GetTempPath(), "monitor_" + Guid.NewGuid().ToString("N") + ".config");
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            File.WriteAllText(config, File.ReadAllText(Path.Combine(folder, "CommunicationMonitor.exe.config")).Replace("net.tcp://127.0.0.1:8550/", "net.tcp://127.0.0.1:" + port + "/"));
            AppDomain domain = AppDomain.CreateDomain("CommunicationMonitor", null,
                new AppDomainSetup { ApplicationBase = folder, ConfigurationFile = config });
            try
            {
                ((MonitorDomain)domain.CreateInstanceAndUnwrap(typeof(MonitorDomain).Assembly.FullName, typeof(MonitorDomain).FullName)).RunHere(test);
            }
            finally
            {
                File.Delete(config);
            }
        }

        public void RunHere(string test)
        {
            try
            {
                using (var fixture = new CommServiceFixture())
                using (var tests = new MonitorTests(fixture))
                {
                    typeof(MonitorTests).GetMethod(test, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(tests, null);
                }
            }
            catch (Exception exception)
            {
                // Only the text crosses back: the test framework's exceptions need not serialize.
                throw new Exception(exception.ToString());
            }
        }
    }

    /// <summary>
    /// The monitor's main window built as Program builds it (services from RegisterAppTools and
    /// RegisterConfigurationConfig), over an application database on the SQL Server stand-in (the
    /// service's, when it runs). The application log keeps its events in memory instead of the
    /// database table. Without a service the window watches none (the test host's configuration
    /// names none); the jobs that watch the service run through <see cref="MonitorServiceTests"/>.
    /// </summary>
    public sealed class MonitorTests : IDisposable
    {
        private readonly CommServiceFixture fixture;
        private readonly ApplicationDatabase database;
        private readonly RecordingFailureLog failureLog = new RecordingFailureLog();
        private readonly MemoryLogStorage logStorage = new MemoryLogStorage();
        private readonly MemorySysConfig sysConfig = new MemorySysConfig();
        private readonly IServiceProvider services;
        private readonly MainForm form;

        public MonitorTests()
            : this(null)
        {
        }

        internal MonitorTests(CommServiceFixture fixture)
        {
            this.fixture = fixture;
            database = fixture?.Database ?? new ApplicationDatabase();
            services = Services(database);
            Program.UserSettings = new UserSettings();
            // No refresh during a test: after the first, which registers the monitor, a refresh
            // renews the Faulted connection (see WaitForRegistration) and stops at 068's next log line.
            sysConfig.SetInt("monitor_refresh_delay", 120);
            form = Window(services, (IAuthorizationManager)services.GetService(typeof(IAuthorizationManager).Assembly.GetType("AllowAllAuthorizationManager")));
            if (fixture != null)
            {
                ConnectTheService();
            }
            form.Show();
        }

        /// <summary>
        /// The main window as Program builds it, over the given services and authorization manager.
        /// </summary>
        private MainForm Window(IServiceProvider services, IAuthorizationManager authorizationManager)
        {
            return new MainForm(
                services.Resolve<ITraceFactory>(),
                services.Resolve<IApplicationEnvironmentInfo>(),
                services.Resolve<IApplicationSession>(),
                services.Resolve<IUdDbConnectionFactory>(),
                services.Resolve<IDeviceLocker>(),
                new FakeFailureLogReader(),
                failureLog,
                sysConfig,
                services.Resolve<IAppType>(),
                services.Resolve<IActivityLogger>(),
                services.Resolve<ISupportedUILanguages>(),
                true,
                services.Resolve<IAppLog>(),
                services.Resolve<IUserService>(),
                services.Resolve<IAuthorizationTimerFactory>(),
                authorizationManager);
        }

        public void Dispose()
        {
            Manager().UnregisterAsync().Wait(TimeSpan.FromSeconds(10));
            form.Dispose();
            if (fixture == null) database.Dispose();
        }

        /// <summary>
        /// The monitor registers with the service, and a device state the service reports reaches
        /// the device's row.
        /// </summary>
        internal void LiveViewShowsTheStatesTheServiceReports()
        {
            int serviceId = WaitForRegistration();
            ShowDevice(7, serviceId);

            fixture.NotifyDeviceState(7, UdDeviceState.Synchronizing);

            WaitFor(() => Row(7).SubItems[6].Text == "Synchronizing");
        }

        /// <summary>
        /// Cancel and Disconnect on a selected panel are sent to the service that works on it: the
        /// service logs each request (Cancel's text is a hidden string, Disconnect's names the panel).
        /// </summary>
        internal void CancelAndDisconnectGoToThePanelsService()
        {
            int serviceId = WaitForRegistration();
            ShowDevice(7, serviceId);
            Row(7).Selected = true;

            // Disconnect is clicked once Cancel's request has arrived: Cancel is sent from a pool thread, and under
            // Mono, with the machine busy, a Cancel sent on the service's channel at the same moment as a Disconnect
            // did not arrive.
            Invoke(form, "tsCancel_Click");
            WaitFor(() => fixture.ActivityLog.Any(line => line.EndsWith("REQUEST #282920204")));
            Invoke(form, "tsDisconnect_Click");

            WaitFor(() => fixture.ActivityLog.Any(line => line.EndsWith("REQUEST ISServiceManager.command(),MethodName=7")));
            Assert.DoesNotContain(failureLog.Lines, line => line.Contains(".Cancel(") || line.Contains(".Disconnect("));
        }

        /// <summary>
        /// Without a Windows service to restart, the restart goes to the service itself.
        /// </summary>
        internal void RestartFallsBackToTheServicesOwnRestart()
        {
            WaitForRegistration();
            ICommunicationServiceClientData service = Manager().Single();

            // Awaited on the window's thread, as the window's menu awaits it.
            Task restart = Manager().RestartServiceAsync(service);
            WaitFor(() => restart.IsCompleted);

            Assert.Contains(failureLog.Lines, line => line.Contains("RestartService ( " + fixture.Address + " ) FAILED"));
            // The service's restart request (its log text is a hidden string).
            Assert.Contains(fixture.ActivityLog, line => line.EndsWith("REQUEST #282931441"));
        }

        /// <summary>
        /// Restart modems from the services list's menu, confirmed by the user: the service reads its
        /// modems again from its settings, where one has been added.
        /// </summary>
        internal void RestartModemsFromTheMenuReloadsTheServicesModems()
        {
            WaitForRegistration();
            fixture.Settings.ModemServers.Add(new ModemServerSettings { Description = "Modem 2", NetworkId = "PSTN", SerialPort = "COM2" });
            fixture.SaveSettings();
            // The menu acts on a working service; the registration left it Faulted (see WaitForRegistration).
            ((ServiceConnection)Manager().Single()).SetStatus(ServiceStatus.Working);
            var tabs = (TabControl)form.Controls.Find("tabControl", true).Single();
            tabs.SelectedTab = tabs.TabPages["pageServices"];
            ((ListView)form.Controls.Find("lvServices", true).Single()).Items[0].Selected = true;
            ApplicationDatabase.OnDialog("MessageBoxForm", box => box.DialogResult = DialogResult.Yes);

            Invoke(form, "miRestartModems_Click");

            WaitFor(() => fixture.Service.GetModemStatus().Length == 2);
            Assert.Equal("Modem 2", fixture.Service.GetModemStatus()[1].Description);
        }

        /// <summary>
        /// The modem form lists the service's modem and takes it out of use.
        /// </summary>
        internal void ModemControlTakesAModemOutOfUse()
        {
            int serviceId = WaitForRegistration();
            using (var modems = new ModemControlForm(failureLog, "service", () => Manager().GetCommunicationServiceById(serviceId)))
            {
                modems.Show();
                var list = (ListView)modems.Controls.Find("listViewModems", true).Single();
                WaitFor(() => list.Items.Count == 1 && list.Items[0].SubItems[1].Text == "In use");
                Assert.Equal("Modem 1", list.Items[0].Text);

                list.Items[0].Selected = true;
                Invoke(modems, "buttonSuspend_Click");

                WaitFor(() => list.Items[0].SubItems[1].Text == "Not in use");
                Invoke(modems, "buttonResume_Click");
                WaitFor(() => list.Items[0].SubItems[1].Text == "In use");
            }
        }

        /// <summary>
        /// Panel locks shared through the database by two sessions, a client's and the monitor's: the
        /// client's lock is refused to the monitor's session and shown in the monitor's panel list
        /// with its operator; the monitor's Release has the client let the panel go (the client's
        /// release check, as GUIClient's timer runs it), and a session that ends frees its locks.
        /// </summary>
        [Fact]
        public void PanelLocksAreSharedThroughTheDatabase()
        {
            database.Execute("INSERT INTO [UD].[DEVICES] ([TYPE], [DISPLAYED_NAME]) VALUES (1, N'Panel 1')");
            IServiceProvider client = IocBuilder.Create()
                .RegisterAppTools(DefaultAppType.GuiClient, SessionType.Client, Guid.Empty)
                .RegisterInstance<IUdDbConnectionFactory>(database)
                .ToServiceProvider();
            IDeviceLocker clientLocker = client.Resolve<IDeviceLocker>();
            IApplicationSession clientSession = client.Resolve<IApplicationSession>();
            IDeviceLocker monitorLocker = services.Resolve<IDeviceLocker>();
            IApplicationSession monitorSession = services.Resolve<IApplicationSession>();

            Assert.True(clientLocker.LockDevice(clientSession, EditLevel.Instance, 1, "other", "PC2"));
            Assert.False(monitorLocker.LockDevice(monitorSession, EditLevel.Instance, 1, "op", "PC1"));
            Assert.False(monitorLocker.IsDeviceAvailable(1, monitorSession.SessionIdentifier));

            Invoke(form, "logTimer_Tick");
            ListViewItem row = Row(1);
            Assert.Equal("Panel 1", row.SubItems[3].Text);
            Assert.Equal("other", row.SubItems[row.SubItems.Count - 1].Text);
            Assert.Empty(clientLocker.SelectDevicesToBeReleased(new[] { 1 }));

            row.Selected = true;
            Invoke(form, "cmiRelease_Click");
            Assert.Equal(new[] { 1 }, clientLocker.SelectDevicesToBeReleased(new[] { 1 }));
            Assert.True(clientLocker.ReleaseDevice(1));
            Assert.True(monitorLocker.LockDevice(monitorSession, EditLevel.Instance, 1, "op", "PC1"));
            Assert.True(monitorLocker.ReleaseDevice(1));

            Assert.True(clientLocker.LockDevice(clientSession, EditLevel.Instance, 1, "other", "PC2"));
            Invoke(form, "logTimer_Tick");
            Assert.NotNull(Row(1));
            clientSession.End();
            Assert.False(clientSession.KeepAlive());
            Invoke(form, "logTimer_Tick");
            Assert.Null(Row(1));
            Assert.True(monitorLocker.LockDevice(monitorSession, EditLevel.Instance, 1, "op", "PC1"));
        }

        /// <summary>
        /// Details of a selected panel (the toolstrip's Details) show the panel's information.
        /// </summary>
        [Fact]
        public void DetailsShowTheSelectedPanel()
        {
            ShowDevice(7, 0);
            Row(7).Selected = true;
            string details = null;
            ApplicationDatabase.OnDialog("DetailsForm", dialog =>
            {
                details = dialog.Controls.OfType<TextBox>().Single().Text;
                dialog.Close();
            });

            Invoke(form, "tsDetails_Click");

            Assert.Contains("Device Identifier:   7", details);
            Assert.Contains("Custom Identifier:   P7", details);
        }

        /// <summary>
        /// The event log shows the log's events, newest first, and the panel filter keeps one
        /// panel's events (any letter case) until it is cleared.
        /// </summary>
        [Fact]
        public void EventLogFiltersByPanel()
        {
            logStorage.Add("P1", "first");
            logStorage.Add("P2", "other");
            logStorage.Add("P1", "second");
            var log = (ListView)form.Controls.Find("lvLog", true).Single();
            services.Resolve<IAppLog>().UpdateEventList();
            WaitFor(() => log.VirtualListSize == 3);

            var filterText = (ToolStripTextBox)((ToolStrip)form.Controls.Find("toolStripLogFilter", true).Single()).Items["tbPanelId"];
            filterText.Text = "p1";
            Invoke(form, "tsFilter_Click");

            Assert.Equal(2, log.VirtualListSize);
            Assert.Equal("second", log.Items[0].SubItems[3].Text);

            Invoke(form, "tsFilterClear_Click");
            Assert.Equal(3, log.VirtualListSize);
        }

        /// <summary>
        /// The debug log shows new entries newest first and each entry once.
        /// </summary>
        [Fact]
        public void DebugLogAddsOnlyNewEntries()
        {
            var reader = new FakeFailureLogReader();
            var list = (ListView)form.Controls.Find("lvDebugLog", true).Single();
            var debugLog = new LogReader(reader, list);

            reader.Entries.Add(Tuple.Create(1L, DateTime.Now, SessionType.Service, "one"));
            reader.Entries.Add(Tuple.Create(2L, DateTime.Now, SessionType.Client, "two"));
            debugLog.Update();
            reader.Entries.Add(Tuple.Create(3L, DateTime.Now, SessionType.Client, "three"));
            debugLog.Update();

            Assert.Equal(new[] { "three", "two", "one" }, list.Items.Cast<ListViewItem>().Select(item => item.SubItems[3].Text));
        }

        /// <summary>
        /// Options: a new refresh interval is taken at once by the refresh timer.
        /// </summary>
        [Fact]
        public void OptionsSetTheRefreshInterval()
        {
            using (var options = new OptionsForm(failureLog, sysConfig, services.Resolve<ISupportedUILanguages>()))
            {
                ((NumericUpDown)options.Controls.Find("nUpdateInterval", true).Single()).Value = 45;
                Invoke(options, "btnOK_Click");
            }

            Assert.Equal(45, Program.Settings.UpdateInterval);
            Assert.Equal(45, sysConfig.GetInt("monitor_refresh_delay", 0));
            Assert.False(Program.UserSettings.Modified);
        }

        /// <summary>
        /// Change password from the window's toolstrip, for the operator logged in over the
        /// application database: afterwards only the new password logs in.
        /// </summary>
        [Fact]
        public void ChangePasswordFromTheWindow()
        {
            database.AddOperator(services, "secret1");
            IAuthorizationManager authorization = services.Resolve<IAuthorizationManager>();
            Assert.Equal(LoginUserResult.Success, authorization.Login("op", "secret1"));

            using (MainForm window = Window(services, authorization))
            {
                ApplicationDatabase.OnDialog("PasswordChangeDialog", dialog =>
                {
                    foreach (var box in new[] { "oldPasswordTextBox:secret1", "newPasswordTextBox:changed2", "confirmPasswordTextBox:changed2" })
                    {
                        ((Control)dialog.GetType().GetField(box.Split(':')[0], BindingFlags.Instance | BindingFlags.NonPublic).GetValue(dialog)).Text = box.Split(':')[1];
                    }
                    Invoke(dialog, "OkButton_Click");
                    if (dialog.Visible) dialog.Close();
                });

                Invoke(window, "tsChangePass_Click");
                ((IDisposable)typeof(MainForm).GetField("authorizationTimer", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(window)).Dispose();
            }

            authorization.Logout();
            Assert.Equal(LoginUserResult.InvalidPassword, authorization.Login("op", "secret1"));
            Assert.Equal(LoginUserResult.Success, authorization.Login("op", "changed2"));
        }

        /// <summary>
        /// The start's login (Program.Main: Login with the product title and the command line's
        /// -user and /hash, as GUIClient starts the monitor) over the application database: the
        /// operator's hash logs in at once; a wrong one is refused and the login dialog is shown,
        /// which the user cancels.
        /// </summary>
        [Fact]
        public void StartLoginRefusesAWrongHash()
        {
            database.AddOperator(services, "secret1");
            string hash = services.Resolve<IUserService>().GetByName("op").Hash;
            IAuthorizationManager authorization = services.Resolve<IAuthorizationManager>();
            bool dialogShown = false;
            ApplicationDatabase.OnDialog("LoginForm", dialog => { dialogShown = true; dialog.DialogResult = DialogResult.Cancel; });

            Assert.False(authorization.Login(Monitor::CommunicationMonitor.Properties.Resources.MonitorProductTitle, CommandLine("op", ApplicationDatabase.Hash("wrong"))));
            Assert.True(dialogShown);
            Assert.True(authorization.Login(Monitor::CommunicationMonitor.Properties.Resources.MonitorProductTitle, CommandLine("op", hash)));
            Assert.Equal("op", authorization.GetUserName());
        }

        /// <summary>
        /// The command line `CommunicationMonitor.exe -user NAME /hash=HASH` as CommonCommandLineArgs
        /// parses it.
        /// </summary>
        private static ZalvaRel.CommonCommandLineArgs CommandLine(string user, string hash)
        {
            return new ZalvaRel.CommonCommandLineArgs { Args = new Dictionary<string, string> { { "user", user }, { "hash", hash } } };
        }

        /// <summary>
        /// The monitor's services (Program's Bootstrap) over the application database.
        /// </summary>
        private IServiceProvider Services(ApplicationDatabase database)
        {
            return IocBuilder.Create()
                .RegisterAppTools(DefaultAppType.CommMonitor, SessionType.ClientApp, Program.MonitorPlugin)
                .RegisterConfigurationConfig()
                .RegisterInstance<IUdDbConnectionFactory>(database)
                .RegisterInstance<IUdEnvironmentInfo>(database)
                .RegisterInstance<IUdFailureLog>(failureLog)
                .RegisterInstance<ISettingsLocations>(database)
                .RegisterInstance<ILogEventStorage>(logStorage)
                .Register<IApplicationEnvironmentInfo>(sp => new CommServiceFixture.TestEnvironment())
                .ToServiceProvider();
        }

        /// <summary>
        /// The monitor's start connects the services its configuration names up to the licence's
        /// number of services, which the licensing stand-in makes none: the service is connected from
        /// behind that check (068's ServiceManager.Init with one service licensed), and the services
        /// are refreshed as the window's start does.
        /// </summary>
        private void ConnectTheService()
        {
            var manager = (ServiceManager)typeof(MonitorServiceManager).GetProperty("ServiceManager", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(Manager());
            Assert.Empty(manager.Cast<object>());
            manager.Init(1, ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None), null);
            ((IServiceManager)manager).UpdaterInit();
            Invoke(form, "tsRefresh_Click");
        }

        private IMonitorServiceManager Manager()
        {
            return (IMonitorServiceManager)typeof(MainForm).GetField("serviceManager", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(form);
        }

        /// <summary>
        /// The window's first refresh registers the monitor with the service and keeps the
        /// service's id. 068 then marks the connection Faulted (the resource name of its log texts
        /// is a hidden string) and, once the window has shown that, writes its failure line. The
        /// channel stays registered with the service until the next refresh renews it, which stops
        /// at the same hidden log texts.
        /// </summary>
        private int WaitForRegistration()
        {
            WaitFor(() => Manager().Single().ServiceId != 0 && failureLog.Lines.Any(line => line.StartsWith("Service_ClientRegisterAsync Exception")), MonitorDomain.RegistrationUnsettled);
            Assert.Equal(ServiceStatus.Faulted, Manager().Single().Status);
            return Manager().Single().ServiceId;
        }

        private void ShowDevice(int deviceIdentifier, int serviceId)
        {
            // The row is added on the window's thread, which WaitFor keeps pumping.
            Task shown = form.PhysicalDeviceInfo(new ServiceDeviceInfo { DeviceIdentifier = deviceIdentifier, CustomIdentifier = "P" + deviceIdentifier, DeviceState = UdDeviceState.Online, ServiceIdentifier = serviceId });
            WaitFor(() => shown.IsCompleted && Row(deviceIdentifier) != null);
        }

        private ListViewItem Row(int deviceIdentifier)
        {
            var panels = (ListView)form.Controls.Find("lvPanels", true).Single();
            return panels.Items.Cast<ListViewItem>().FirstOrDefault(item => ((DeviceItem)item.Tag).Info.DeviceIdentifier == deviceIdentifier);
        }

        private static void Invoke(object target, string method)
        {
            MethodInfo info = target.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.NonPublic);
            info.Invoke(target, info.GetParameters().Length == 0 ? new object[0] : new object[] { target, EventArgs.Empty });
        }

        private void WaitFor(Func<bool> condition, string timedOut = "timed out")
        {
            DateTime end = DateTime.UtcNow.AddSeconds(30);
            while (!condition())
            {
                Assert.True(DateTime.UtcNow < end, timedOut + "; failure log: " + string.Join(Environment.NewLine, failureLog.Lines));
                Application.DoEvents();
                Thread.Sleep(20);
            }
        }

        private sealed class RecordingFailureLog : IUdFailureLog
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

        private sealed class MemoryLogStorage : ILogEventStorage
        {
            private readonly List<LogEvent> stored = new List<LogEvent>();
            private readonly Queue<LogEvent> pending = new Queue<LogEvent>();

            internal int[] Codes
            {
                get { lock (stored) return stored.Select(e => e.Code).ToArray(); }
            }

            internal void Add(string objectIdentifier, string message)
            {
                var logEvent = new LogEvent(1, Guid.Empty, UdLogSeverity.Information, message) { ObjectIdentifier = objectIdentifier };
                lock (stored) pending.Enqueue(logEvent);
                Thread.Sleep(2);
            }

            public void StoreEvent(int sessionIdentifier, LogEvent logEvent)
            {
                lock (stored) stored.Add(logEvent);
            }

            public IEnumerable<LogEvent> LoadNewEvents(long lastEventIdentifier, Predicate<LogEvent> accceptable)
            {
                lock (stored)
                {
                    var events = pending.Where(e => accceptable == null || accceptable(e)).ToList();
                    pending.Clear();
                    return events;
                }
            }

            public IEnumerable<LogEvent> LoadTaskEvents(DateTime fromDate, int taskIdentifier, int deviceIdentifier) => new LogEvent[0];
        }

        /// <summary>
        /// The application database's sysconfig table (its SQL is a hidden string in 069).
        /// </summary>
        private sealed class MemorySysConfig : IUdSysConfig
        {
            private readonly Dictionary<string, string> values = new Dictionary<string, string>();

            public string GetString(string key) => values.TryGetValue(key, out string value) ? value : string.Empty;

            public int GetInt(string key, int defaultValue) => values.TryGetValue(key, out string value) ? int.Parse(value) : defaultValue;

            public bool GetBool(string key, int defaultValue) => values.TryGetValue(key, out string value) ? value == "1" : defaultValue == 1;

            public void SetString(string key, string value) => values[key] = value;

            public void SetBool(string key, bool value) => values[key] = value ? "1" : "0";

            public void SetInt(string key, int value) => values[key] = value.ToString();
        }

        private sealed class FakeFailureLogReader : IFailureLogReader
        {
            internal readonly List<Tuple<long, DateTime, SessionType, string>> Entries = new List<Tuple<long, DateTime, SessionType, string>>();

            public int GetLastLogID() => Entries.Count == 0 ? 0 : (int)Entries.Max(entry => entry.Item1);

            public IEnumerable<Tuple<long, DateTime, SessionType, string>> GetLastLogs(int maxCount)
            {
                return Entries.OrderByDescending(entry => entry.Item1).Take(maxCount).ToList();
            }
        }
    }
}
