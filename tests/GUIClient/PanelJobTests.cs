using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using ConfigurationConfig.Api;
using ConfigurationConfig.Customers;
using GUIClient;
using Tests.ConfigurationConfig;
using UdPluginApi.Data;
using RalroLin;
using Xunit;
using ZalvaRel.IoC;

namespace Tests.GUIClient
{
    /// <summary>
    /// The jobs of the panel list's toolstrip, on a panel of <see cref="TestPanelPlugin"/> opened
    /// from the main window's panel selection.
    /// </summary>
    public sealed class PanelJobTests : GuiClientTestBase
    {
        private readonly TestPanelPlugin plugin;
        private readonly int panel;
        private readonly List<string> told = new List<string>();
        private readonly Timer messageBoxes = new Timer { Interval = 100 };
        private DialogResult boxAnswer = DialogResult.Cancel;

        public PanelJobTests()
        {
            // 069's own connections (its authorization helper, settings) work in the test database.
            database.PassDatabaseStart(services);
            plugin = TestPanelPlugin.Register(services, database);
            panel = TestPanelPlugin.AddPanel(database, "Panel 1");
            // Message boxes the jobs show are read and closed, as the operator would.
            // Another dialog still open after five seconds was not expected: it is closed and named.
            var opened = new Dictionary<Form, DateTime>();
            messageBoxes.Tick += (sender, args) =>
            {
                foreach (Form box in Application.OpenForms.Cast<Form>().Where(form => form.GetType().Name == "MessageBoxForm" && form.Visible).ToList())
                {
                    told.Add((string)box.GetType().GetField("msgbox_text", Private).GetValue(box));
                    box.DialogResult = boxAnswer;
                }
                foreach (Form dialog in Application.OpenForms.Cast<Form>().Where(form => form.Modal && form.Visible).ToList())
                {
                    if (!opened.ContainsKey(dialog)) opened[dialog] = DateTime.Now;
                    else if (DateTime.Now - opened[dialog] > TimeSpan.FromSeconds(5))
                    {
                        told.Add("closed " + dialog.GetType().Name);
                        opened.Remove(dialog);
                        dialog.Close();
                    }
                }
            };
        }

        public override void Dispose()
        {
            messageBoxes.Dispose();
            // A window a job left open would hold up the next test's dialogs.
            foreach (Form form in Application.OpenForms.Cast<Form>().Where(form => !(form is PanelExplorer)).ToList()) form.Close();
            base.Dispose();
        }

        /// <summary>
        /// Opens the panel as the operator does: Panels (the dialog lists its panels to look at),
        /// all panels to the working set, OK; the panel is locked for this session and shown selected
        /// in the panel list.
        /// </summary>
        private PanelExplorer OpenPanel(int? opened = null, Action<IList<PanelDescription>> look = null)
        {
            int panel = opened ?? this.panel;
            PanelExplorer explorer = LoadedMainWindow();
            messageBoxes.Start();
            ApplicationDatabase.OnDialog("SelectPanelDlg", dialog =>
            {
                look?.Invoke((IList<PanelDescription>)dialog.GetType().GetProperty("allAvailablePanels", Private).GetValue(dialog));
                dialog.GetType().GetMethod("addAllBtn_Click", Private).Invoke(dialog, new object[] { null, EventArgs.Empty });
                ((Button)Field(dialog, "OkBtn")).PerformClick();
            });
            Invoke(explorer, "panelsBtn_Click");
            DateTime until = DateTime.Now.AddSeconds(20);
            while ((Field(explorer, "selectPanelsActive") != null || !explorer.Enabled) && DateTime.Now < until) Application.DoEvents();
            for (int i = 0; i < 20; i++) { Application.DoEvents(); System.Threading.Thread.Sleep(10); }
            var list = (global::GUIClient.Controls.WorkingPanelsControl)Field(explorer, "panelsControl");
            // The window isn't shown (see GuiClientTestBase.LoadedMainWindow): the list's handle is
            // made for its selection to hold.
            Assert.NotEqual(IntPtr.Zero, ((ListView)Field(list, "listView")).Handle);
            // The list may still be filled from the database after the dialog: the panel is selected once it is there.
            WaitFor(() => { list.SelectPanel(panel); return list.SelectedPanel?.Id == panel; });
            Assert.Equal(panel, list.SelectedPanel?.Id);
            return explorer;
        }

        private global::GUIClient.Controls.WorkingPanelsControl PanelList(PanelExplorer explorer) =>
            (global::GUIClient.Controls.WorkingPanelsControl)Field(explorer, "panelsControl");

        private static void Run(PanelExplorer explorer, string job) =>
            typeof(PanelExplorer).GetMethod(job, Private).Invoke(explorer, new object[0]);

        private IServiceProvider OtherClient() => IocBuilder.Create()
            .RegisterAppTools(global::RalroLin.Api.DefaultAppType.GuiClient, global::RalroLin.Api.SessionType.Client, Guid.Empty)
            .RegisterInstance<UdPluginApi.Framework.IUdDbConnectionFactory>(database)
            .ToServiceProvider();

        /// <summary>
        /// Panel selection opens the panel through its plug-in and locks it for this client's
        /// session in the database: another client's lock is refused; a panel another client holds
        /// is not opened.
        /// </summary>
        [Fact]
        public void OpeningAPanelLocksIt()
        {
            int held = TestPanelPlugin.AddPanel(database, "Panel 2");
            IServiceProvider other = OtherClient();
            var otherSession = other.Resolve<global::RalroLin.Api.IApplicationSession>();
            Assert.True(other.Resolve<global::RalroLin.Api.IDeviceLocker>().LockDevice(otherSession, global::RalroLin.Api.EditLevel.Instance, held, "other", "PC2"));

            PanelExplorer explorer = OpenPanel();

            Assert.Equal("Panel 1", PanelList(explorer).SelectedPanel.Name);
            Assert.Equal(1, ((global::GUIClient.PanelList)Field(explorer, "panelList")).Count);
            Assert.Contains("CreateInstance", plugin.Calls);
            Assert.False(other.Resolve<global::RalroLin.Api.IDeviceLocker>().LockDevice(otherSession, global::RalroLin.Api.EditLevel.Instance, panel, "other", "PC2"));
            Assert.Equal("op", other.Resolve<global::RalroLin.Api.IDeviceLocker>().GetOperatorName(panel));
        }

        /// <summary>
        /// A double click on the panel opens its editor: the plug-in's device runs its view command
        /// (0) and the panel's tab shows the plug-in's view. A plug-in command of the panel's menu,
        /// enabled by the operator's rights and the plug-in, runs on the device by its number.
        /// </summary>
        [Fact]
        public void DoubleClickAndPluginCommandsRunOnThePanelsDevice()
        {
            Permit(UdPermissionType.UEReadCore);
            Permit(UdPermissionType.DeviceAccessBrowse);
            var run = new List<int>();
            var users = (UdPluginApi.Plugin.IUdCommandInfo)Fake.Create((property, arguments) => property == "get_Identifier" ? 5 : property == "get_IconEnabled" ? (object)true : null, plugin.Calls, typeof(UdPluginApi.Plugin.IUdCommandInfo));
            plugin.Answer = (method, arguments) =>
            {
                switch (method)
                {
                    case "GetCommandsInfo": return new[] { users };
                    case "IsCommandEnabled": return true;
                    case "ExecuteCommand": lock (run) run.Add((int)arguments[0]); return true;
                    default: return null;
                }
            };
            PanelExplorer explorer = OpenPanel();
            SysPanelData data = ((global::GUIClient.PanelList)Field(explorer, "panelList"))[panel];

            typeof(PanelExplorer).GetMethod("PanelDblClickAsyncEvent", Private).Invoke(explorer, new object[] { data });
            WaitFor(() => run.Count == 1);
            ToolStripItem command = data.DeviceBinData.ContextMenu.Single(item => item.Tag == users);
            WaitFor(() => command.Enabled);
            Assert.True(command.Enabled);
            command.PerformClick();
            WaitFor(() => run.Count == 2);

            Assert.Equal(new[] { 0, 5 }, run);
            TabPage tab = ((TabControl)Field(explorer, "tabControl1")).TabPages.Cast<TabPage>().Single();
            Assert.Equal(panel, tab.Tag);
            Assert.IsType<Panel>(Assert.Single(tab.Controls.Cast<Control>()));
        }

        /// <summary>
        /// New panel and import from a file stop at the licence: the refusing licence stand-in
        /// allows no panel in the database, and the operator is told so.
        /// </summary>
        [Fact]
        public void NewPanelAndImportAreRefusedByTheLicence()
        {
            PanelExplorer explorer = OpenPanel();

            Run(explorer, "AddNewPanelAsyncEvent");
            Run(explorer, "ImportDeviceAsyncEvent");
            WaitFor(() => told.Count == 2);

            Assert.Equal(new[] { global::GUIClient.Properties.Resources.PanelNumbersLimitReached, global::GUIClient.Properties.Resources.PanelNumbersLimitReached }, told);
            Assert.DoesNotContain("CreateDevice", plugin.Calls);
        }

        /// <summary>
        /// A new panel on a site, from where the panel form's OK stores it (the new-panel path
        /// stops at the licence before): the device row has its site row, so the panel selection
        /// lists the panel with its site, and selecting it reads its site; a new panel without a site reads none.
        /// </summary>
        [Fact]
        public void NewPanelOnASiteIsSelectedWithItsSite()
        {
            int site = new SiteData { Name = "South gate" }.Store(database, CustomerData.StoreCustomerData(database, database, new CustomerData { FullName = "Initech" }));
            var data = new SysPanelData { Name = "Panel 2", PluginData = global::RalroLin.Api.PluginDataExtensions.GetPlugin(services.Resolve<global::RalroLin.Api.IRunningPlugins>(), TestPanelPlugin.Type), Site = new NameIdPair("South gate", site) };
            int created = SysPanelData.StorePanelData(database, data, skipSite: false);

            string listed = null;

            OpenPanel(created, panels => listed = panels.Single(p => p.Id == created).SiteName);

            Assert.Equal("South gate", listed);
            Assert.Equal(site, DeviceSiteMapping.GetSite(database, created));
            Assert.Null(DeviceSiteMapping.GetSite(database, SysPanelData.StorePanelData(database, new SysPanelData { Name = "Panel 3", PluginData = data.PluginData }, skipSite: false)));
        }

        /// <summary>
        /// Delete, once confirmed: the plug-in removes its data, the panel leaves the database and
        /// the working set, and its lock is released.
        /// </summary>
        [Fact]
        public void DeleteRemovesThePanelAndItsLock()
        {
            PanelExplorer explorer = OpenPanel();
            boxAnswer = DialogResult.OK;

            Run(explorer, "ConfirmAndDeleteSelectedDevice");
            WaitFor(() => PanelList(explorer).SelectedPanel == null);

            Assert.Equal(new[] { global::GUIClient.Properties.Resources.DeletePanel }, told);
            Assert.Contains("RemoveDevice", plugin.Calls);
            Assert.Equal(0L, Convert.ToInt64(database.Scalar("SELECT COUNT(*) FROM [UD].[DEVICES] WHERE [ID] = " + panel)));
            Assert.Equal(0L, Convert.ToInt64(database.Scalar("SELECT COUNT(*) FROM [SYS_DEVICE_WRITER]")));
        }

        /// <summary>
        /// Assignments and credentials both begin by reading the panel's connection parameters
        /// through 069's authorization helper, whose account-code SQL is hidden: the assignments
        /// form doesn't open (the exception leaves the click), the credentials edit is logged as
        /// failed and nothing reaches the plug-in.
        /// </summary>
        [Fact]
        public void AssignmentsAndCredentialsStopAtTheHiddenAccountCodeQuery()
        {
            PanelExplorer explorer = OpenPanel();
            int calls = plugin.Calls.Count;

            Exception assignments = Assert.ThrowsAny<Exception>(() => Run(explorer, "EditSelectedDeviceAssigments")).InnerException;
            Run(explorer, "EditSelectedDeviceCredentialsAsyncEvent");
            WaitFor(() => failures.Lines.Any(line => line.StartsWith("GUIClient.PanelExplorer.EditDeviceCredentials( " + panel + " ) FAILED")));

            Assert.Contains("AuthorizationParametersHelper.UdPluginApi.Framework.IUdAuthorizationParametersHelper.Read", assignments.StackTrace);
            Assert.Contains("GUIClient.PanelForm..ctor", assignments.StackTrace);
            Assert.Contains(failures.Lines, line => line.StartsWith("GUIClient.PanelExplorer.EditDeviceCredentials( " + panel + " ) FAILED") && line.Contains("AuthorizationParametersHelper"));
        }

        /// <summary>
        /// Create a restore point: the plug-in writes the panel's backup, then 069's restore-point
        /// helper logs it, which reads the operator by hidden SQL (AppEventLog.GetOperatorName): the
        /// restore point isn't stored.
        /// </summary>
        [Fact]
        public void CreatingARestorePointStopsAtTheLogsHiddenOperatorQuery()
        {
            PanelExplorer explorer = OpenPanel();
            ApplicationDatabase.OnDialog("DeviceRestorePoints", dialog =>
            {
                ApplicationDatabase.OnDialog("CreateDeviceRestorePoint", name =>
                {
                    name.Controls.OfType<TextBox>().Single().Text = "before";
                    name.DialogResult = DialogResult.OK;
                });
                ((Button)Field(dialog, "buttonCreate")).PerformClick();
            });

            Run(explorer, "SelectedRestorePoints");

            Assert.Contains("BackupDevice", plugin.Calls);
            Assert.Contains(failures.Lines, line => line.StartsWith("GUIClient.PanelExplorer.BackupDevice( " + panel + ", before,") && line.Contains("AppEventLog.GetOperatorName"));
            Assert.Equal(0L, Convert.ToInt64(database.Scalar("SELECT COUNT(*) FROM [SYS_DEVICE_BACKUP]")));
        }

        /// <summary>
        /// Removing the panel's restore point deletes it.
        /// </summary>
        [Fact]
        public void RemovingARestorePointDeletesIt()
        {
            PanelExplorer explorer = OpenPanel();
            AddRestorePoint();
            boxAnswer = DialogResult.Yes;
            ApplicationDatabase.OnDialog("DeviceRestorePoints", dialog =>
            {
                ((ListView)Field(dialog, "listView")).Items[0].Selected = true;
                ((Button)Field(dialog, "buttonRemove")).PerformClick();
                dialog.Close();
            });

            Run(explorer, "SelectedRestorePoints");

            Assert.Equal(0L, Convert.ToInt64(database.Scalar("SELECT COUNT(*) FROM [SYS_DEVICE_BACKUP]")));
        }

        /// <summary>
        /// Restoring the restore point, once confirmed, reads its backup through 069's backup
        /// transaction, which casts the chunk count (COUNT(*), an int) to a 64-bit value
        /// (DeviceBackupTransaction.ReadBackupBytes): the restore fails before the plug-in is asked.
        /// </summary>
        [Fact]
        public void RestoringARestorePointStopsAtTheBackupQuery()
        {
            PanelExplorer explorer = OpenPanel();
            AddRestorePoint();
            boxAnswer = DialogResult.Yes;
            ApplicationDatabase.OnDialog("DeviceRestorePoints", dialog =>
            {
                ((ListView)Field(dialog, "listView")).Items[0].Selected = true;
                ((Button)Field(dialog, "buttonRestore")).PerformClick();
            });

            Run(explorer, "SelectedRestorePoints");
            WaitFor(() => failures.Lines.Any(line => line.StartsWith("GUIClient.PanelExplorer.RestoreDevice(")));

            Assert.Equal(global::GUIClient.Properties.Resources.DeviceRestoreConfirmation, told.First());
            Assert.Contains(failures.Lines, line => line.StartsWith("GUIClient.PanelExplorer.RestoreDevice( " + panel + ", 1 ) FAILED") && line.Contains("DeviceBackupTransaction.ReadBackupBytes"));
            Assert.DoesNotContain("RestoreDevice", plugin.Calls);
        }

        /// <summary>
        /// Comparing the restore point with the panel asks where to write the HTML and XML reports,
        /// then reads the restore point's backup, which stops as the restore does.
        /// </summary>
        [Fact]
        public void ComparingARestorePointStopsAtTheBackupQuery()
        {
            PanelExplorer explorer = OpenPanel();
            AddRestorePoint();
            ApplicationDatabase.OnDialog("DeviceRestorePoints", dialog =>
            {
                ((ListView)Field(dialog, "listView")).Items[0].Selected = true;
                ApplicationDatabase.OnDialog("DialogForm", html =>
                {
                    ApplicationDatabase.OnDialog("DialogForm", xml => SaveAs(xml, System.IO.Path.Combine(database.Folder, "compare.xml")));
                    SaveAs(html, System.IO.Path.Combine(database.Folder, "compare.html"));
                });
                ((Button)Field(dialog, "buttonCompare")).PerformClick();
                dialog.Close();
            });

            Run(explorer, "SelectedRestorePoints");

            Assert.Contains(failures.Lines, line => line.StartsWith("GUIClient.TemplateComparisonReport.CreateComparisonReport(") && line.Contains("DeviceBackupTransaction.ReadBackupBytes"));
        }

        /// <summary>
        /// Exporting the restore point to the plug-in's file format reads its backup first, which
        /// stops as the restore does; no file is written.
        /// </summary>
        [Fact]
        public void ExportingARestorePointStopsAtTheBackupQuery()
        {
            PanelExplorer explorer = OpenPanel();
            AddRestorePoint();
            string file = System.IO.Path.Combine(database.Folder, "backup.tpf");
            ApplicationDatabase.OnDialog("DeviceRestorePoints", dialog =>
            {
                ((ListView)Field(dialog, "listView")).Items[0].Selected = true;
                ApplicationDatabase.OnDialog("DialogForm", save => SaveAs(save, file));
                ((Button)Field(dialog, "buttonExport")).PerformClick();
                dialog.Close();
            });

            Run(explorer, "SelectedRestorePoints");

            Assert.Contains(failures.Lines, line => line.StartsWith("GUIClient.PanelExplorer.ExportBackup( " + panel + ", 1 ) FAILED") && line.Contains("DeviceBackupTransaction.ReadBackupBytes"));
            Assert.DoesNotContain("ExportBackup", plugin.Calls);
            Assert.False(System.IO.File.Exists(file));
        }

        /// <summary>
        /// A restore point of the panel, as 069's restore-point helper stores it (its own storing
        /// stops earlier, see above).
        /// </summary>
        private void AddRestorePoint()
        {
            database.Execute("INSERT INTO [SYS_DEVICE_BACKUP] ([PANEL_ID], [DESCRIPTION], [SESSION_ID]) VALUES (" + panel + ", N'before', 1)");
        }

        /// <summary>
        /// Compare templates: the comparison report reads the panel's description through 069's
        /// device context, whose SQL is hidden (DeviceContextInfo.GetDeviceDescription); the
        /// exception leaves the click before the comparison dialog opens.
        /// </summary>
        [Fact]
        public void CompareTemplatesStopsAtTheHiddenDeviceDescription()
        {
            PanelExplorer explorer = OpenPanel();

            Exception compare = Assert.ThrowsAny<Exception>(() => Run(explorer, "SelectedCompare")).InnerException;

            Assert.Contains("BuildinTemplates", plugin.Calls);
            Assert.Contains("DeviceContextInfo.UdPluginApi.Framework.Context.IUdContextInfo.GetDeviceDescription", compare.StackTrace);
            Assert.Contains("GUIClient.TemplateComparisonReport", compare.StackTrace);
        }

        /// <summary>
        /// Export to the plug-in's file format: the universal template of the panel is built first,
        /// which reads the panel's connection parameters by 069's hidden account-code SQL
        /// (DeviceAppTemplateBuilder.ExportSettings); nothing reaches the plug-in's export.
        /// </summary>
        [Fact]
        public void ExportStopsAtTheHiddenAccountCodeQuery()
        {
            PanelExplorer explorer = OpenPanel();
            string file = System.IO.Path.Combine(database.Folder, "panel.tpf");
            ApplicationDatabase.OnDialog("DialogForm", save => SaveAs(save, file));

            Run(explorer, "ExportSelectedDevice");

            Assert.Contains("GetExportFileFilters", plugin.Calls);
            Assert.Contains(failures.Lines, line => line.StartsWith("GUIClient.TemplateSaver.Export() FAILED") && line.Contains("GUIClient.DeviceAppTemplateBuilder.ExportSettings"));
            Assert.DoesNotContain("Export", plugin.Calls);
        }

        /// <summary>
        /// The universal template of the panel, as the export builds it (its connection parameters
        /// given here: 069's own account-code query is hidden, see above), read back through the
        /// plug-ins' device data helper, as the C4B exporters read it: name, location, account
        /// code and connection string are the panel's. Its connections stop at the helper's
        /// hidden selection (StringLookup -1350911738).
        /// </summary>
        [Fact]
        public void ExportTemplateIsReadBackByTheDeviceDataHelper()
        {
            database.Execute("UPDATE [UD].[DEVICES] SET [LOCATION] = N'Hall' WHERE [ID] = " + panel);
            var parameters = Fake.Create((method, arguments) => method == "get_AccountCode" ? "4711" : method == "get_ConnectionString" ? "Data Source=ü" : null, plugin.Calls, typeof(IUdConfigurationParameters));
            var authorization = (UdPluginApi.Framework.IUdAuthorizationParametersHelper)Fake.Create((method, arguments) => parameters, plugin.Calls, typeof(UdPluginApi.Framework.IUdAuthorizationParametersHelper));
            var template = new System.IO.MemoryStream();
            using (var writer = System.Xml.XmlWriter.Create(template))
            {
                new DeviceAppTemplateBuilder(database, failures, authorization, SysPanelData.GetPanelData(database, services.Resolve<global::RalroLin.Api.IRunningPlugins>(), panel), writer, DeviceAppTemplateBuilder.DefaultVersion).Prepare();
            }
            template.Position = 0;

            var read = ((IServiceProvider)plugin).Resolve<ZalvaRel.Export.IUdAppDeviceDataHelper>().Read(template);

            Assert.Equal(new[] { "Panel 1", "Hall", "4711", "Data Source=ü" }, new[] { read.Name, read.Location, read.Account, read.ConnectionString });
            Assert.Throws<System.Xml.XPath.XPathException>(() => read.EnumConnections().ToList());
        }

        /// <summary>
        /// Connect opens the panel's connection list, which names each connection by its type from
        /// 069's resources, whose resource name is hidden (StringLookup -1350922246): the connection
        /// is listed as not supported, which disables Connect for it.
        /// </summary>
        [Fact]
        public void ConnectStopsAtTheConnectionListsHiddenTypeNames()
        {
            PanelExplorer explorer = OpenPanel();
            global::RalroLin.Connection.Data.TcpIpClientConnectionData.Register();
            // The panel's connection, as the list's editor stores it.
            database.Execute("INSERT INTO [CONNECTIONS] ([DEVICE_ID], [DESCRIPTION], [URI], [DEF]) VALUES (" + panel + ", N'Office', '" + new global::RalroLin.Connection.Data.TcpIpClientConnectionData("127.0.0.1", 3001).Uri + "', 1)");
            string listed = null;
            ApplicationDatabase.OnDialog("ClientConnections", dialog =>
            {
                listed = ((ListView)Field(dialog, "listView")).Items.Cast<ListViewItem>().Single().SubItems[1].Text;
                dialog.Close();
            });

            Run(explorer, "ConnectSelectedDeviceAsyncEvent");

            Assert.Equal("Not supported", listed);
            Assert.Contains(failures.Lines, line => line.StartsWith("GUIClient.Connections.Client.ClientConnections.InitializeContents() FAILED") && line.Contains("#-1350922246.resources"));
        }

        /// <summary>
        /// A connection the list can't name can still be set as the panel's default: its row is
        /// marked as the default.
        /// </summary>
        [Fact]
        public void AnUnsupportedConnectionIsSetAsDefault()
        {
            PanelExplorer explorer = OpenPanel();
            global::RalroLin.Connection.Data.TcpIpClientConnectionData.Register();
            database.Execute("INSERT INTO [CONNECTIONS] ([DEVICE_ID], [DESCRIPTION], [URI], [DEF]) VALUES (" + panel + ", N'Office', '" + new global::RalroLin.Connection.Data.TcpIpClientConnectionData("127.0.0.1", 3001).Uri + "', 0)");
            string marked = null;
            ApplicationDatabase.OnDialog("ClientConnections", dialog =>
            {
                ListViewItem item = ((ListView)Field(dialog, "listView")).Items.Cast<ListViewItem>().Single();
                try
                {
                    dialog.GetType().GetMethod("SetAsDefault", Private).Invoke(dialog, new object[] { item });
                    marked = item.SubItems[3].Text;
                }
                catch (Exception exception)
                {
                    marked = exception.GetBaseException().GetType().Name;
                }
                dialog.Close();
            });

            Run(explorer, "ConnectSelectedDeviceAsyncEvent");

            Assert.Equal(global::GUIClient.Properties.Resources.DefaultConnectionYes, marked);
        }

        /// <summary>
        /// Disconnect and the connection test ask the panel's communication service, which the
        /// client hasn't got: the disconnect's failure is logged; the connection test tells the
        /// operator of the null service.
        /// </summary>
        [Fact]
        public void DisconnectAndConnectionTestFindNoCommunicationService()
        {
            PanelExplorer explorer = OpenPanel();

            Run(explorer, "DisconnectSelectedDeviceAsyncEvent");
            Run(explorer, "SelectedConnectionTestAsyncEvent");
            WaitFor(() => told.Count > 0 && failures.Lines.Any(line => line.StartsWith("GUIClient.PanelExplorer.DisconnectServiceAsync")));

            Assert.Contains(failures.Lines, line => line.StartsWith("GUIClient.PanelExplorer.DisconnectServiceAsync " + panel + " ERROR System.NullReferenceException"));
            Assert.Contains(failures.Lines, line => line.StartsWith("GUIClient.PanelExplorer.CompleteDeviceConnectionsReport() FAILED. Exception: System.NullReferenceException"));
            Assert.StartsWith("Object reference not set", Assert.Single(told));
        }

        /// <summary>
        /// Discover with the plug-in opens the connection editor; its serial connection, the
        /// first, can't be confirmed: its default baud rate is a hidden string (#-1350922017),
        /// which its check can't read as a number (SerialClientConnectionEditor.IsValid), so the
        /// editor stays open and nothing is discovered.
        /// </summary>
        [Fact]
        public void DiscoverStopsAtTheSerialEditorsHiddenNames()
        {
            PanelExplorer explorer = OpenPanel();
            ApplicationDatabase.OnDialog("ClientConnectionEditor", editor => Descendants(editor).OfType<Button>().Single(button => button.Text == "OK").PerformClick());

            typeof(PanelExplorer).GetMethod("DiscoveryAsyncEvent", Private).Invoke(explorer, new object[] { ((IEnumerable<global::RalroLin.Api.PluginData>)services.GetService(typeof(global::RalroLin.Api.IRunningPlugins))).Single() });
            WaitFor(() => told.Contains("closed ClientConnectionEditor"));

            Assert.Contains(failures.Lines, line => line.StartsWith("GUIClient.Connections.Client.SerialClientConnectionEditor.IsValid FAILED. Exception: System.FormatException"));
            Assert.DoesNotContain(failures.Lines, line => line.StartsWith("GUIClient.PanelExplorer.Discovery("));
        }

        /// <summary>
        /// Answers Mono's save file dialog with the given file.
        /// </summary>
        private static void SaveAs(Form dialog, string file)
        {
            Descendants(dialog).OfType<ComboBox>().Single(box => box.GetType() == typeof(ComboBox) && box.Items.Count == 0 || box.Name == "fileNameComboBox").Text = file;
            Descendants(dialog).OfType<Button>().Single(button => button.Text == "Save").PerformClick();
        }
    }
}
