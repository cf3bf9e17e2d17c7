using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using ConfigurationConfig.Api;
using GUIClient;
using GUIClient.Api;
using RalroLin.Contract.CommunicationManager;
using Tests.ConfigurationConfig;
using UdPluginApi;
using UdPluginApi.Data;
using Xunit;
using ZalvaRel.IoC;

namespace Tests.GUIClient
{
    /// <summary>
    /// The main window's jobs beside the panel list: connected devices, common users, starting the
    /// Scheduler and the Monitor, the idle warning and anonymization, each from its handler.
    /// </summary>
    public sealed class MainWindowJobTests : GuiClientTestBase
    {
        private readonly TestPanelPlugin plugin;
        private readonly int panel;
        private readonly List<string> told = new List<string>();
        private readonly Timer messageBoxes = new Timer { Interval = 100 };

        public MainWindowJobTests()
        {
            database.PassDatabaseStart(services);
            plugin = TestPanelPlugin.Register(services, database);
            panel = TestPanelPlugin.AddPanel(database, "Panel 1");
            // Message boxes the jobs show are read and closed, as the operator would.
            messageBoxes.Tick += (sender, args) =>
            {
                foreach (Form box in Application.OpenForms.Cast<Form>().Where(form => form.GetType().Name == "MessageBoxForm" && form.Visible).ToList())
                {
                    told.Add((string)box.GetType().GetField("msgbox_text", Private).GetValue(box));
                    box.DialogResult = DialogResult.OK;
                }
            };
        }

        public override void Dispose()
        {
            messageBoxes.Dispose();
            base.Dispose();
        }

        /// <summary>
        /// A device the communication service reports to the main window (its callback), not yet
        /// assigned to a panel, or in conflict with the panel; the connected devices dialog its
        /// arrival raises is closed.
        /// </summary>
        private void Arrive(PanelExplorer explorer, UdAccVerificationStatus status)
        {
            var device = new ServiceDeviceInfo
            {
                DeviceIdentifier = status == UdAccVerificationStatus.ReceivedFromUnassignedDevice ? 0 : panel,
                SystemIdentifier = "SN-4711",
                DisplayIdentifier = "SN-4711",
                CustomIdentifier = "9999",
                PluginType = TestPanelPlugin.Type,
                DeviceSystemIdentifier = Guid.NewGuid(),
                PanelCodeStatus = status,
            };
            ApplicationDatabase.OnDialog("ConnectedDevices", dialog => dialog.Close());
            ((ICommunicationServiceCallback)explorer).DeviceArrived(device);
            WaitFor(() => !Application.OpenForms.Cast<Form>().Any(form => form.GetType().Name == "ConnectedDevices" && form.Visible) && ConnectedDevicesList().Items.Count == 1);
        }

        /// <summary>
        /// The connected devices dialog's list (the dialog is one, made by the main window).
        /// </summary>
        private static ListView ConnectedDevicesList()
        {
            Form dialog = (Form)typeof(PanelExplorer).Assembly.GetType("GUIClient.ConnectedDevices").GetField("instance", System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.NonPublic).GetValue(null);
            return (ListView)Field(dialog, "listView");
        }

        /// <summary>
        /// Connected devices, New on an unassigned device: the import stops at the licence, which
        /// allows no panel in the database, and the operator is told so.
        /// </summary>
        [Fact]
        public void ConnectedDeviceImportIsRefusedByTheLicence()
        {
            Permit(UdPermissionType.EditDevices);
            PanelExplorer explorer = LoadedMainWindow();
            Arrive(explorer, UdAccVerificationStatus.ReceivedFromUnassignedDevice);
            messageBoxes.Start();
            string group = null;
            ApplicationDatabase.OnDialog("ConnectedDevices", dialog =>
            {
                ListViewItem item = ConnectedDevicesList().Items[0];
                group = item.Group.Header;
                item.Selected = true;
                ((Button)Field(dialog, "buttonNew")).PerformClick();
                dialog.Close();
            });

            Invoke(explorer, "ConnectedDevicesBtn_Click");
            WaitFor(() => told.Count > 0);

            Assert.Equal(global::GUIClient.Properties.Resources.ConnectedDeviceGroupUnassigned, group);
            Assert.Equal(new[] { global::GUIClient.Properties.Resources.PanelNumbersLimitReached }, told);
            Assert.DoesNotContain("CreateDevice", plugin.Calls);
        }

        /// <summary>
        /// Connected devices, Assign an unassigned device to the panel: the panel is offered, and
        /// the assignment reads the panel's connection parameters through 069's authorization
        /// helper, whose account-code SQL is hidden: it is logged as failed before the service is
        /// asked.
        /// </summary>
        [Fact]
        public void ConnectedDeviceAssignStopsAtTheHiddenAccountCodeQuery()
        {
            // The plug-in's probe finds the panel as the device's (the test plug-in serves none).
            var own = (Dictionary<Type, object>)Field(plugin, "own");
            own[typeof(UdPluginApi.Plugin.IUdProbe)] = Fake.Create((method, arguments) => method == "Find" ? new[] { panel } : null, plugin.Calls, typeof(UdPluginApi.Plugin.IUdProbe));
            PanelExplorer explorer = LoadedMainWindow();
            Arrive(explorer, UdAccVerificationStatus.ReceivedFromUnassignedDevice);
            messageBoxes.Start();
            string offered = null;
            ApplicationDatabase.OnDialog("ConnectedDevices", dialog =>
            {
                ConnectedDevicesList().Items[0].Selected = true;
                ApplicationDatabase.OnDialog("AssignConnectedDevice", assign =>
                {
                    ListViewItem candidate = ((ListView)Field(assign, "listView")).Items.Cast<ListViewItem>().Single();
                    offered = candidate.Text;
                    candidate.Selected = true;
                    ((Button)Field(assign, "buttonOk")).PerformClick();
                });
                ((Button)Field(dialog, "buttonAssign")).PerformClick();
                dialog.Close();
            });

            Invoke(explorer, "ConnectedDevicesBtn_Click");
            WaitFor(() => failures.Lines.Any(line => line.StartsWith("GUIClient.PanelExplorer.AssignDevice(")));

            Assert.Equal("Panel 1", offered);
            Assert.Contains(failures.Lines, line => line.StartsWith("GUIClient.PanelExplorer.AssignDevice(") && line.Contains("AuthorizationParametersHelper"));
        }

        /// <summary>
        /// Connected devices, Resolve a device in conflict with the panel: the choice of account
        /// code reaches the main window's resolve, which asks the device's communication service,
        /// which the client hasn't got: the failure is logged.
        /// </summary>
        [Fact]
        public void ConnectedDeviceResolveFindsNoCommunicationService()
        {
            PanelExplorer explorer = LoadedMainWindow();
            Arrive(explorer, UdAccVerificationStatus.ExistDifferentCodes);
            messageBoxes.Start();
            string group = null;
            ApplicationDatabase.OnDialog("ConnectedDevices", dialog =>
            {
                ListViewItem item = ConnectedDevicesList().Items[0];
                group = item.Group.Header;
                item.Selected = true;
                ApplicationDatabase.OnDialog("ConflictedDevices", conflict => Descendants(conflict).OfType<Button>().Single(button => button.Text == "OK").PerformClick());
                ((Button)Field(dialog, "buttonResolve")).PerformClick();
                dialog.Close();
            });

            Invoke(explorer, "ConnectedDevicesBtn_Click");
            WaitFor(() => failures.Lines.Any(line => line.StartsWith("GUIClient.PanelExplorer.ResolveDevice(")));

            Assert.Equal(global::GUIClient.Properties.Resources.ConnectedDeviceGroupConflict, group);
            Assert.Contains(failures.Lines, line => line.StartsWith("GUIClient.PanelExplorer.ResolveDevice(") && line.Contains("System.NullReferenceException"));
        }

        /// <summary>
        /// A device command for a panel that isn't selected: the panel is locked and added to the
        /// working set; when its registration fails it leaves the set, its lock is released and
        /// the operator is told.
        /// </summary>
        [Fact]
        public void DeviceCommandOnAnUnselectedPanelUndoesAFailedRegistration()
        {
            PanelExplorer explorer = LoadedMainWindow();
            messageBoxes.Start();
            plugin.Answer = (method, arguments) => method == nameof(UdPluginApi.Plugin.IUdActivator.GetCommandsInfo) ? throw new InvalidOperationException("no commands") : null;

            ((IPanelExplorer)explorer).CallDeviceCommand(panel, 1);
            WaitFor(() => told.Count > 0);

            Assert.Equal(new[] { "no commands" }, told);
            Assert.Null(((global::GUIClient.PanelList)Field(explorer, "panelList"))[panel]);
            Assert.Equal(0L, Convert.ToInt64(database.Scalar("SELECT COUNT(*) FROM [SYS_DEVICE_WRITER]")));
        }

        /// <summary>
        /// Common users: a global operator picks among the customers with common users; adding a
        /// user stores it at the customer's lowest user number.
        /// </summary>
        [Fact]
        public void CommonUsersAddsAUser()
        {
            // The customer and its common-user settings, as the customer editor writes them.
            const int customer = 7;
            database.Execute(
                "INSERT INTO [dbo].[Customers] ([id], [name]) VALUES (" + customer + ", N'Common Ltd')",
                "INSERT INTO [CUSTOMER_COMMON_USERS] ([ID_CUSTOMER], [ExtraDuressCode], [PinLength], [MINUSERNO], [MAXUSERNO]) VALUES (" + customer + ", 0, 4, 5, 50)");
            PanelExplorer explorer = LoadedMainWindow();
            messageBoxes.Start();
            string[] customers = null;
            int users = -1;
            ApplicationDatabase.OnDialog("CommonUserEditorForm", form =>
            {
                customers = ((ComboBox)Field(form, "customerComboBox")).Items.Cast<object>().Select(item => item.ToString()).ToArray();
                Descendants(form).OfType<Button>().Single(button => button.Text == global::GUIClient.Properties.Resources.New).PerformClick();
                users = ((ListView)Field(form, "usersListView")).Items.Count;
                form.Close();
            });

            Invoke(explorer, "CommonUsersClick");

            Assert.Equal(new[] { "Common Ltd" }, customers);
            Assert.Equal(1, users);
            Assert.Equal(5L, Convert.ToInt64(database.Scalar("SELECT [ID_INDEX] FROM [COMMON_USERS_INDEX] WHERE [ID_CUSTOMER] = " + customer)));
        }

        /// <summary>
        /// Scheduler and Monitor: with the operator's rights, each program is started from the
        /// client's folder and handed the operator's name and password hash. (Under test the
        /// client's folder is the test host's, where neither program is.)
        /// </summary>
        [Fact]
        public void SchedulerAndMonitorStartWithTheOperator()
        {
            Permit(UdPermissionType.ManagementAccessSchedulerApplication);
            Permit(UdPermissionType.ManagementAccessMonitorFlowsApplication);
            PanelExplorer explorer = MainWindow();
            Assert.Equal(LoginUserResult.Success, services.Resolve<IAuthorizationManager>().Login("op", "secret1"));
            string hash = services.Resolve<IAuthorizationManager>().GetUserHash();

            foreach (var (handler, program) in new[] { ("btnScheduler_Click", "Scheduler"), ("btnMonitor_Click", "CommunicationMonitor") })
            {
                Assert.Equal(program + ".exe -user op /hash=" + hash + " ", Started(() => Invoke(explorer, handler), hash));
            }
            Assert.DoesNotContain(failures.Lines, line => line.Contains("_Click("));
        }

        /// <summary>
        /// The command line of the program the action starts (named by the given text in it),
        /// which is then stopped. Mono runs the program; it is held at its start (Mono's debugger
        /// agent waits for this test) so that its command line can be read before it ends.
        /// </summary>
        private static string Started(Action start, string mark)
        {
            var debugger = new System.Net.Sockets.TcpListener(System.Net.IPAddress.Loopback, 0);
            debugger.Start();
            try
            {
                Environment.SetEnvironmentVariable("MONO_ENV_OPTIONS", "--debugger-agent=transport=dt_socket,server=n,suspend=y,address=127.0.0.1:" + ((System.Net.IPEndPoint)debugger.LocalEndpoint).Port);
                try
                {
                    start();
                }
                finally
                {
                    Environment.SetEnvironmentVariable("MONO_ENV_OPTIONS", null);
                }
                System.Threading.Tasks.Task<System.Net.Sockets.TcpClient> held = debugger.AcceptTcpClientAsync();
                if (!held.Wait(20000)) return null;
                using (held.Result)
                {
                    foreach (string folder in System.IO.Directory.GetDirectories("/proc").Where(folder => System.IO.Path.GetFileName(folder).All(char.IsDigit)))
                    {
                        string commandLine;
                        try
                        {
                            commandLine = System.IO.File.ReadAllText(folder + "/cmdline").Replace('\0', ' ');
                        }
                        catch (System.IO.IOException)
                        {
                            continue;
                        }
                        if (commandLine.Contains(mark))
                        {
                            using (var program = System.Diagnostics.Process.GetProcessById(int.Parse(System.IO.Path.GetFileName(folder))))
                            {
                                program.Kill();
                            }
                            return commandLine.Substring(commandLine.IndexOf(' ') + 1);
                        }
                    }
                    return null;
                }
            }
            finally
            {
                debugger.Stop();
            }
        }

        /// <summary>
        /// The idle warning, with a panel online: other windows are closed, the warning counts down
        /// five minutes; Disconnect has the panel disconnected, and finds no communication service
        /// for it (the one found at the start, as a panel online has it, has gone since): the
        /// failure is logged.
        /// </summary>
        [Fact]
        public void IdleWarningCountsDownAndFindsNoServiceToDisconnect()
        {
            PanelExplorer explorer = LoadedMainWindow();
            typeof(PanelExplorer).GetField("commServiceInFault", Private).SetValue(explorer, false);
            var list = (global::GUIClient.PanelList)Field(explorer, "panelList");
            // The panel in the working set, as its arrival adds it, and online.
            list.Add(panel, SysPanelData.GetPanelData(database, services.Resolve<global::RalroLin.Api.IRunningPlugins>(), panel));
            list[panel].DeviceState = UdDeviceState.Online;
            var other = new Form();
            other.Show();
            string countdown = null;
            ApplicationDatabase.OnDialog("IdleWarningPopup", popup =>
            {
                countdown = ((Label)Field(popup, "labelTimeLeft")).Text;
                ((Button)Field(popup, "buttonDisconnect")).PerformClick();
            });

            ((IPanelExplorer)explorer).IdleDetector_OnWarningPopup(null, EventArgs.Empty);
            WaitFor(() => failures.Lines.Any(line => line.StartsWith("GUIClient.PanelExplorer.DisconnectServiceAsync")));

            Assert.Equal("05:00", countdown);
            Assert.True(other.IsDisposed);
            Assert.Contains(failures.Lines, line => line.StartsWith("GUIClient.PanelExplorer.DisconnectServiceAsync 1 ERROR System.NullReferenceException"));
        }

        /// <summary>
        /// Smart notifications: the engine the client starts reads the plug-ins' notification
        /// channels; a channel with a message brings up the main window's notifications item,
        /// whose click lists the message.
        /// </summary>
        [Fact]
        public void SmartNotificationsAreListedFromTheMainWindow()
        {
            string channel = System.IO.Path.Combine(database.Folder, "notice.txt");
            System.IO.File.WriteAllText(channel, "firmware 2.1");
            var own = (Dictionary<Type, object>)Field(plugin, "own");
            own[typeof(UdPluginApi.Utilities.IUdSmartNotyficationChannels)] = Fake.Create(
                (method, arguments) => method == "GetChannels" ? new[] { new Uri(channel) } : method == "FormatMessage" ? (object)("Panels: " + arguments[1]) : null,
                plugin.Calls, typeof(UdPluginApi.Utilities.IUdSmartNotyficationChannels));
            PanelExplorer explorer = LoadedMainWindow();
            var engine = services.Resolve<ISmartNotificationEngine>();
            engine.SetMessageReader(services.Resolve<ISmartMessageReader>());
            engine.Start();
            var item = (ToolStripItem)Field(explorer, "smartMessageslToolStripItem");
            WaitFor(() => item.Enabled);
            Assert.True(item.Enabled && item.Available);
            string listed = null;
            ApplicationDatabase.OnDialog("Form", form =>
            {
                listed = Descendants(form).OfType<TextBox>().Single().Text;
                form.Close();
            });

            item.PerformClick();

            Assert.Equal("Panels: firmware 2.1", listed);
            Assert.False(item.Enabled);
        }

        /// <summary>
        /// Anonymization: the period set in the options is stored, and the anonymizer the client
        /// starts has each plug-in anonymize its data older than that many days.
        /// </summary>
        [Fact]
        public void AnonymizationRunsOverDataOlderThanThePeriod()
        {
            PanelExplorer explorer = MainWindow();
            ApplicationDatabase.OnDialog("ConfigOptionsForm", form =>
            {
                form.GetType().GetProperty("AnonymizationPeriod", Private).SetValue(form, (int?)30);
                form.DialogResult = DialogResult.OK;
                ApplicationDatabase.OnDialog("MessageBoxForm", box => box.Close());
            });
            Invoke(explorer, "OptionsBtn_Click");
            DateTime? olderThan = null;
            plugin.Answer = (method, arguments) =>
            {
                if (method == nameof(UdPluginApi.Plugin.IUdManager.RunDataAnonymization)) olderThan = (DateTime)arguments[1];
                return null;
            };

            var anonymizer = services.Resolve<IAnonymizer>();
            anonymizer.Start();
            WaitFor(() => olderThan != null);
            anonymizer.Close();

            Assert.Equal(30, services.Resolve<IApplicationSettings>().GetAnonymizationPeriod());
            Assert.InRange(olderThan.Value, DateTime.UtcNow.AddDays(-30).AddMinutes(-1), DateTime.UtcNow.AddDays(-30));
        }
    }
}
