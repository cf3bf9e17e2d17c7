using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using ConfigurationConfig.Api;
using ConfigurationConfig.Customers;
using ConfigurationConfig.Models;
using OperatorManager;
using RalroLin.Api;
using Tests.ConfigurationConfig;
using UdPluginApi.Data;
using UdPluginApi.Framework;
using UdPluginApi.Utilities;
using Xunit;
using ZalvaRel.IoC;
using ZalvaRel.Settings;

namespace Tests.OperatorManager
{
    /// <summary>
    /// The operator manager's main window as Program.Main builds it, over an application database on
    /// the SQL Server stand-in, with the administrator "admin" logged in. Its dialogs are answered
    /// by a timer while they are open.
    /// </summary>
    public sealed class OperatorManagerTests : IDisposable
    {
        private readonly ApplicationDatabase database = new ApplicationDatabase();
        private readonly IServiceProvider services;
        private readonly IAuthorizationManager authorization;
        private readonly OperatorForm form;
        private readonly Queue<Action<Form>> answers = new Queue<Action<Form>>();
        private readonly Timer dialogTimer = new Timer { Interval = 50 };
        private Form answeredDialog;
        private readonly Tests.Sytelor.SytelorTests.ListLog failures = new Tests.Sytelor.SytelorTests.ListLog();

        public OperatorManagerTests()
        {
            // The program's settings store writes its failures to a log the tests read.
            Assembly ralroLin = typeof(IAppType).Assembly;
            services = IocBuilder.Create(database.Services())
                .RegisterInstance<IUdFailureLog>(failures)
                .RegisterSingle<IUdSysConfig>(ralroLin.GetType("ConfigStore", true), ralroLin.GetType("ConnectionFactory", true), typeof(IUdFailureLog))
                .ToServiceProvider();
            database.Execute("INSERT INTO [dbo].[Groups] ([Name]) VALUES (N'Administrators')");
            database.Execute("INSERT INTO [dbo].[Groups] ([Name]) VALUES (N'Operators')");
            // Category 1, as the category editor stores a first category (see AddsACategory).
            database.Execute("INSERT INTO [CATEGORIES] ([NAMN], [LFT], [RGT]) VALUES (N'Region', 1, 2)");
            AddOperator("admin", 1, 1);
            AddOperator("op", 2, 1);
            authorization = services.Resolve<IAuthorizationManager>();
            Assert.Equal(LoginUserResult.Success, authorization.Login("admin", "secret"));
            typeof(OperatorForm).Assembly.GetType("OperatorManager.Program")
                .GetProperty("UserSettings", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, new UserSettings());

            form = new OperatorForm(
                services.Resolve<IUdDbConnectionFactory>(),
                services.Resolve<IUdEnvironmentInfo>(),
                services.Resolve<IUdFailureLog>(),
                services.Resolve<IUdSysConfig>(),
                services.Resolve<IAppType>(),
                services.Resolve<ISettingsLocations>(),
                services.Resolve<IActivityLogger>(),
                services.Resolve<ISupportedUILanguages>(),
                services.Resolve<IPresenterService>(),
                services.Resolve<IUserService>(),
                services.Resolve<IAuthorizationTimerFactory>(),
                services.Resolve<IUserPresentationService>(),
                services.Resolve<IGroupService>(),
                authorization);
            form.Show();
            dialogTimer.Tick += AnswerOpenDialog;
            dialogTimer.Start();
        }

        public void Dispose()
        {
            dialogTimer.Dispose();
            form.Dispose();
            database.Dispose();
        }

        /// <summary>
        /// Adds an operator through the program's user service, which stores its category as a
        /// cog_user_category row, except category 0, which it stores as no row.
        /// </summary>
        private void AddOperator(string name, int groupId, int category)
        {
            User user = new User { Name = name, Hash = ApplicationDatabase.Hash("secret"), UserGroup = services.Resolve<IGroupService>().GetById(groupId), Customer = new UserCustomer(), Category = category };
            Assert.True(services.Resolve<IUserService>().Add(user));
        }

        private static T Field<T>(object owner, string name)
        {
            return (T)owner.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(owner);
        }

        /// <summary>
        /// Runs one of the main window's event handlers, as a click does.
        /// </summary>
        private void Click(string handler)
        {
            Click(form, handler);
        }

        private static void Click(object owner, string handler)
        {
            owner.GetType().GetMethod(handler, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(owner, new object[] { null, EventArgs.Empty });
        }

        private static Button ButtonOf(Control owner, string text)
        {
            foreach (Control control in owner.Controls)
            {
                Button found = control is Button button && button.Text == text ? button : ButtonOf(control, text);
                if (found != null)
                {
                    return found;
                }
            }
            return null;
        }

        /// <summary>
        /// Runs a step that opens a further dialog once the timer's tick is over (the timer doesn't
        /// tick inside its own handler), then closes the dialog.
        /// </summary>
        private static void ThenClose(Form dialog, Action step)
        {
            dialog.BeginInvoke(new Action(() => { step(); dialog.Close(); }));
        }

        private long Count(string sql) => Convert.ToInt64(database.Scalar(sql));

        /// <summary>
        /// Answers the modal dialogs in the order they open; one that has no answer left (a message
        /// box) is closed.
        /// </summary>
        private void OnDialogs(params Action<Form>[] answers)
        {
            foreach (Action<Form> answer in answers)
            {
                this.answers.Enqueue(answer);
            }
        }

        private void AnswerOpenDialog(object sender, EventArgs e)
        {
            Form dialog = Application.OpenForms.Cast<Form>().LastOrDefault(f => f.Modal);
            if (dialog == null || dialog == answeredDialog)
            {
                return;
            }
            answeredDialog = dialog;
            if (answers.Count > 0)
            {
                answers.Dequeue()(dialog);
            }
            else
            {
                dialog.Close();
            }
        }

        private ListView Operators => Field<ListView>(form, "lvOperators");

        private string[] ListedLogins => Operators.Items.Cast<ListViewItem>().Select(item => item.Text).OrderBy(login => login).ToArray();

        private void Select(string login)
        {
            Operators.Items.Cast<ListViewItem>().Single(item => item.Text == login).Selected = true;
        }

        private string[] ActivityCodes => ((string)database.Scalar("SELECT GROUP_CONCAT(DATA_1) FROM actlog") ?? string.Empty).Split(',');

        /// <summary>
        /// The list shows the operators of the logged operator's category; one of category 0, which
        /// the user service stores as no category row, is left out by the listing's inner join.
        /// Filtering by a right keeps those whose group holds it.
        /// </summary>
        [Fact]
        public void ListsAndFiltersOperators()
        {
            AddOperator("unsorted", 2, 0);
            Click("btnClear_Click");
            Assert.Equal(new[] { "admin", "op" }, ListedLogins);
            Assert.Equal(3, Count("SELECT COUNT(*) FROM cog_user"));

            ToolStripCheckedComboBox rights = Field<ToolStripCheckedComboBox>(form, "cRights");
            rights.SetItemChecked(rights.Items.Cast<Permission>().ToList().FindIndex(p => p.Type == UdPermissionType.AdminOperators), true);
            Click("btnFilter_Click");
            Assert.Equal(new[] { "admin" }, ListedLogins);

            Click("btnClear_Click");
            Assert.Equal(new[] { "admin", "op" }, ListedLogins);
        }

        /// <summary>
        /// An empty login is refused and the dialog stays open; with a login and a password the new
        /// operator is stored, listed and logged.
        /// </summary>
        [Fact]
        public void AddsAnOperatorButNotWithAnEmptyLogin()
        {
            string emptyLoginError = null;
            OnDialogs(dialog =>
            {
                Field<Button>(dialog, "buttonOK").PerformClick();
                emptyLoginError = Field<ErrorProvider>(dialog, "errorProviderUser").GetError(Field<TextBox>(dialog, "textBoxUserName"));
                Field<TextBox>(dialog, "textBoxUserName").Text = "newop";
                Field<MaskedTextBox>(dialog, "maskedTextBoxPassword").Text = "pw";
                Field<MaskedTextBox>(dialog, "maskedTextBoxPassword2").Text = "pw";
                Field<Button>(dialog, "buttonOK").PerformClick();
            });
            Click("btnAdd_Click");

            Assert.False(string.IsNullOrEmpty(emptyLoginError));
            Assert.Equal(1, Convert.ToInt32(database.Scalar("SELECT COUNT(*) FROM cog_user WHERE name = 'newop'")));
            Assert.Contains(((int)ActivityType.createOperator).ToString(), ActivityCodes);
        }

        /// <summary>
        /// Editing the selected operator stores the changed fields and logs the change.
        /// </summary>
        [Fact]
        public void EditsAnOperator()
        {
            Select("op");
            OnDialogs(dialog =>
            {
                Field<TextBox>(dialog, "textBoxFirstName").Text = "Olle";
                Field<Button>(dialog, "buttonOK").PerformClick();
            });
            Click("btnEdit_Click");

            Assert.Equal("Olle", database.Scalar("SELECT firstname FROM cog_user WHERE name = 'op'"));
            Assert.Contains(((int)ActivityType.modifyOperator).ToString(), ActivityCodes);
        }

        /// <summary>
        /// The password of the selected operator is changed through the password dialog.
        /// </summary>
        [Fact]
        public void ChangesAnOperatorsPassword()
        {
            Select("op");
            OnDialogs(dialog =>
            {
                Field<MaskedTextBox>(dialog, "oldPasswordTextBox").Text = "secret";
                Field<MaskedTextBox>(dialog, "newPasswordTextBox").Text = "changed";
                Field<MaskedTextBox>(dialog, "confirmPasswordTextBox").Text = "changed";
                Field<Button>(dialog, "okButton").PerformClick();
            });
            Click("btnChangePassword_Click");

            authorization.Logout();
            Assert.Equal(LoginUserResult.Success, authorization.Login("op", "changed"));
        }

        /// <summary>
        /// The options dialog sets the shown last login in the user settings, which then asks for a
        /// restart.
        /// </summary>
        [Fact]
        public void SetsOptions()
        {
            UserSettings settings = (UserSettings)typeof(OperatorForm).Assembly.GetType("OperatorManager.Program")
                .GetProperty("UserSettings", BindingFlags.Static | BindingFlags.NonPublic).GetValue(null);
            bool showLastLogin = settings.ShowLastLogin;
            OnDialogs(dialog =>
            {
                CheckBox checkBox = dialog.Controls.OfType<CheckBox>().Single();
                checkBox.Checked = !checkBox.Checked;
                ((Button)dialog.AcceptButton).PerformClick();
            });
            Click("miOptions_Click");

            Assert.Equal(!showLastLogin, settings.ShowLastLogin);
            Assert.True(settings.Modified);
        }

        /// <summary>
        /// Deleting the selected operator, once confirmed, removes it and logs it.
        /// </summary>
        [Fact]
        public void DeletesAnOperator()
        {
            Select("op");
            OnDialogs(dialog => dialog.DialogResult = DialogResult.OK);
            Click("btnDelete_Click");

            Assert.Equal(new[] { "admin" }, ListedLogins);
            Assert.Equal(0, Count("SELECT COUNT(*) FROM cog_user WHERE name = 'op'"));
            Assert.Contains(((int)ActivityType.deleteOperator).ToString(), ActivityCodes);
        }

        /// <summary>
        /// The permissions dialog lists the sites; a panel right checked for a site is stored.
        /// </summary>
        [Fact]
        public void SetsAnOperatorsPermissions()
        {
            int siteId = new SiteData { Name = "North gate" }.Store(database, CustomerData.StoreCustomerData(database, database, new CustomerData { FullName = "ACME" }));
            Select("op");
            OnDialogs(dialog =>
            {
                dialog.Controls.OfType<DataGridView>().Single().Rows[0].Cells[0].Value = true;
                ((Button)dialog.AcceptButton).PerformClick();
            });
            Click("btnPermissions_Click");

            Assert.Equal(1, Count("SELECT COUNT(*) FROM UserPermission WHERE SiteIdentifier = " + siteId + " AND Value = 1"));
        }

        /// <summary>
        /// A group added in the operator groups dialog is stored.
        /// </summary>
        [Fact]
        public void AddsAnOperatorGroup()
        {
            OnDialogs(
                groups => ThenClose(groups, () => ButtonOf(groups, "+").PerformClick()),
                group =>
                {
                    Field<TextBox>(group, "name").Text = "Night shift";
                    ((Button)group.AcceptButton).PerformClick();
                });
            Click("miOperatorGroups_Click");

            Assert.Equal(1, Count("SELECT COUNT(*) FROM Groups WHERE Name = 'Night shift'"));
        }

        /// <summary>
        /// A customer made in the customers and sites dialog is stored once.
        /// </summary>
        [Fact]
        public void AddsACustomer()
        {
            OnDialogs(
                view => ThenClose(view, () => Click(view, "OnNewButtonClick")),
                customer =>
                {
                    Field<TextBox>(customer, "_txtName").Text = "ACME";
                    Field<Button>(customer, "_btnOk").PerformClick();
                });
            Click("miCustomerAndSites_Click");

            Assert.Equal(1, Count("SELECT COUNT(*) FROM Customers WHERE name = 'ACME'"));
        }

        /// <summary>
        /// A refresh keeps the selected customer, whose Id differs from its place in the list.
        /// </summary>
        [Fact]
        public void RefreshKeepsTheSelectedCustomer()
        {
            database.Execute("INSERT INTO [dbo].[Customers] ([name]) VALUES (N'B')");
            database.Execute("INSERT INTO [dbo].[Customers] ([name]) VALUES (N'A')");
            MethodInfo refresh = typeof(OperatorForm).GetMethod("Refresh", BindingFlags.Instance | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
            refresh.Invoke(form, null);
            ToolStripComboBox customers = Field<ToolStripComboBox>(form, "cCustomers");
            customers.SelectedIndex = 1;

            refresh.Invoke(form, null);

            Assert.Equal("A", customers.Text);
        }

        /// <summary>
        /// A category added in the category editor is stored, beside the operators' category, when
        /// the editor is confirmed.
        /// </summary>
        [Fact]
        public void AddsACategory()
        {
            OnDialogs(editor =>
            {
                ButtonOf(editor, "+").PerformClick();
                ButtonOf(editor, "OK").PerformClick();
            });
            Click("toolStripButtonCategories_Click");

            Assert.Equal(2, Count("SELECT COUNT(*) FROM CATEGORIES"));
        }

        /// <summary>
        /// The activity report lists the activity log.
        /// </summary>
        [Fact]
        public void ShowsTheActivityReport()
        {
            database.Execute("INSERT INTO actlog (SOURCE_NAME, ORIGINATOR_USER_NAME, DATA_1) VALUES (N'PC', N'op', N'1')");
            int rows = -1;
            OnDialogs(report =>
            {
                rows = report.Controls.OfType<DataGridView>().Single().Rows.Count;
                report.Close();
            });
            Click("miActivityReport_Click");

            Assert.Equal(1, rows);
        }

        /// <summary>
        /// The cleanup writes the events older than the days kept to the chosen file and deletes
        /// them; the cleanup is logged and the days kept go into the user settings.
        /// </summary>
        [Fact]
        public void CleansUpTheActivityLog()
        {
            database.Execute("INSERT INTO actlog (EVENT_DATE, SOURCE_NAME, ORIGINATOR_USER_NAME, DATA_1) VALUES ('2001-02-03 04:05:06', N'PC-OLD', N'op', N'old')");
            string file = Path.Combine(database.Folder, "activity.xml");
            OnDialogs(export =>
            {
                Field<TextBox>(export, "fileNameTextBox").Text = file;
                Field<NumericUpDown>(export, "timeSpanPicker").Value = 100;
                Field<Button>(export, "startButton").PerformClick();
            });
            Click("toolStripButtonActivityCleanup_Click");

            Assert.Contains("PC-OLD", File.ReadAllText(file));
            Assert.Equal(0, Count("SELECT COUNT(*) FROM actlog WHERE DATA_1 = 'old'"));
            Assert.Contains(((int)ActivityType.activityCleanup).ToString(), ActivityCodes);
            Assert.Equal(100, UserSettings.LoadFromFile(services.Resolve<IUdFailureLog>(), services.Resolve<ISettingsLocations>().User).Value.ActivityLogCleanupLevel);
        }

        /// <summary>
        /// The activity export (the cleanup's export form) writes, besides the events it deletes, the
        /// activity of the period it keeps, which the report's data source reads from the application
        /// database the program's configuration names: run in an application domain whose
        /// configuration names this test's database (left loaded, as tests/Monitor's are).
        /// </summary>
        [Fact]
        public void ExportWritesTheActivityOfThePeriod()
        {
            string config = Path.Combine(Path.GetTempPath(), "operators_" + Guid.NewGuid().ToString("N") + ".config");
            File.Copy(AppDomain.CurrentDomain.SetupInformation.ConfigurationFile, config);
            try
            {
                AppDomain.CreateDomain("OperatorManager", null, new AppDomainSetup { ApplicationBase = AppDomain.CurrentDomain.BaseDirectory, ConfigurationFile = config })
                    .DoCallBack(ExportWithTheDatabaseConfigured);
            }
            finally
            {
                File.Delete(config);
            }
        }

        private static void ExportWithTheDatabaseConfigured()
        {
            try
            {
                using (var tests = new OperatorManagerTests())
                {
                    string config = AppDomain.CurrentDomain.SetupInformation.ConfigurationFile;
                    System.Xml.Linq.XDocument document = System.Xml.Linq.XDocument.Load(config);
                    document.Root.Add(System.Xml.Linq.XElement.Parse("<connectionStrings><clear /><add name=\"Downloader\" providerName=\"SqlServerStub\" connectionString=\"Data Source=" +
                        Path.Combine(tests.database.Folder, "AlarmSuite.db") + ";Initial Catalog=AlarmSuite\" /></connectionStrings>"));
                    document.Save(config);
                    tests.services.Resolve<IActivityLogger>().StoreEvent(new ActivityEvent("op", "PC-RECENT", 1) { Timestamp = DateTime.Now.AddDays(-1) });
                    string file = Path.Combine(tests.database.Folder, "activity.xml");
                    tests.OnDialogs(export =>
                    {
                        Field<TextBox>(export, "fileNameTextBox").Text = file;
                        Field<NumericUpDown>(export, "timeSpanPicker").Value = 100;
                        Field<Button>(export, "startButton").PerformClick();
                    });
                    tests.database.Execute("INSERT INTO actlog (EVENT_DATE, SOURCE_NAME, ORIGINATOR_USER_NAME, DATA_1) VALUES ('2001-02-03 04:05:06', N'PC-OLD', N'op', N'old')");

                    tests.Click("toolStripButtonActivityCleanup_Click");

                    string xml = File.ReadAllText(file);
                    Assert.Contains("PC-RECENT", xml);
                    // The period's rows follow the header row.
                    Assert.InRange(xml.IndexOf("PC-RECENT"), xml.IndexOf("\"HeaderRow\""), int.MaxValue);
                    Assert.Equal(1, tests.Count("SELECT COUNT(*) FROM actlog WHERE SOURCE_NAME = 'PC-RECENT'"));
                }
            }
            catch (Exception exception)
            {
                // Only the text crosses back: the test framework's exceptions need not serialize.
                throw new Exception(exception.ToString());
            }
        }

        /// <summary>
        /// User management off (the toolstrip's switch): the operator is told to restart, and the
        /// groups and the customers and sites are closed until then. The switch goes through 069's
        /// settings store (IUdSysConfig), past its database start here, whose SQL is hidden
        /// (StringLookup -1350916292, then -1350916225): both tries fail, the failure is logged
        /// (its hidden text, -1350916477) and nothing is stored.
        /// </summary>
        [Fact]
        public void SwitchesUserManagementOff()
        {
            database.PassDatabaseStart(services);
            ToolStripButton usersOn = Field<ToolStripButton>(form, "tsEnable");
            usersOn.Checked = false;
            string told = null;
            OnDialogs(box =>
            {
                told = (string)box.GetType().GetField("msgbox_text", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(box);
                box.Close();
            });
            typeof(OperatorForm).GetMethod("tsEnable_Click", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(form, new object[] { usersOn, EventArgs.Empty });

            Assert.Equal(typeof(OperatorForm).Assembly.GetType("OperatorManager.Properties.Resources").GetProperty("RestartApplicationText", BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.Public).GetValue(null), told);
            Assert.False(Field<ToolStripItem>(form, "miOperatorGroups").Enabled);
            Assert.False(Field<ToolStripItem>(form, "miCustomerAndSites").Enabled);
            Assert.Equal(0, Count("SELECT COUNT(*) FROM SYS_CONFIG"));
            Assert.Contains("#-1350916477", failures.Lines);
        }
    }
}
