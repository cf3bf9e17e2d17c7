using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using ConfigurationConfig.Api;
using ConfigurationConfig.Customers;
using ConfigurationConfig.Models;
using DbBackup;
using LicensingModels;
using UdPluginApi.Data;
using UdPluginApi.Framework;
using Xunit;
using ZalvaRel.IoC;

namespace Tests.DbBackupJobs
{
    /// <summary>
    /// DbBackup's backup and restore jobs over the application database, joined as its Main joins
    /// them: 042's DBProvider gives the connections and the table schemas, the application is the
    /// one backup provider.
    /// </summary>
    public sealed class DbBackupTests : IDisposable
    {
        private const string Password = "Backup2024";

        private readonly Tests.ConfigurationConfig.ApplicationDatabase factory = new Tests.ConfigurationConfig.ApplicationDatabase();
        private readonly string file;
        private readonly View view = new View();

        public DbBackupTests()
        {
            file = Path.Combine(factory.Folder, "backup.udd");
            factory.Execute(
                // Row 1 of SYS_GROUPS (application script) is the administrators.
                "UPDATE [SYS_GROUPS] SET [NOTES] = N'all rights' WHERE [ID] = 1",
                "INSERT INTO [UD].[PLUGINS] VALUES (0, 'afff4abe-bc41-43f8-bd27-60bbd039f467', N'0.16', N'AlarmSuite', N'AlarmSuite')",
                "INSERT INTO [SYS_GROUPS] ([NAME], [NOTES]) VALUES (N'Operators', N'day shift')",
                "INSERT INTO [UD].[DEVICES] ([TYPE], [DISPLAYED_NAME]) VALUES (0, N'Panel A')",
                "INSERT INTO [UD].[DEVICES] ([TYPE], [DISPLAYED_NAME]) VALUES (0, N'Panel B')",
                "INSERT INTO [SYS_PANEL_CODE] VALUES (2, N'1234')",
                "INSERT INTO [SYS_PANEL_UUID] VALUES (2, '5b0e3f4e-8d0a-4c36-9f57-2f6f1d3f0a11')",
                "INSERT INTO [CONNECTIONS] ([DEVICE_ID], [URI], [DEF]) VALUES (2, N'tcp://127.0.0.1:3001', 1)",
                "INSERT INTO [SYS_LOG] ([Date], [AppType], [Text]) VALUES ('2024-05-06 07:08:09', 1, N'started')",
                "INSERT INTO [dbo].[Customers] ([name], [city]) VALUES (N'Customer', NULL)",
                "INSERT INTO [SYS_CONFIG] VALUES (N'monitor_refresh_delay', N'5')");
        }

        public void Dispose() => factory.Dispose();

        private sealed class View : IAppView
        {
            internal readonly List<string> Messages = new List<string>();

            public DialogResult ShowMessageBox(string text, string caption, MessageBoxButtons buttons, MessageBoxIcon icon)
            {
                Messages.Add(text);
                return DialogResult.Yes;
            }

            public void SetupProgress(int percent)
            {
            }

            public void Enable()
            {
            }

            public void Disable()
            {
            }

            public void ReleaseJob()
            {
            }
        }

        /// <summary>A licence the restore accepts, for the jobs behind the licence check.</summary>
        private sealed class SingleUserLicence : IModelLimits
        {
            public LicenseModel Model => LicenseModel.Sudl;
            public int NumOfPanelsInDB => 10;
            public int NumOfServices => 1;
            public int NumOfGUIs => 1;
            public string ProductID => "test";
            public string CompanyName => "test";
        }

        private ProcessTasks Tasks(IModelLimits licence) =>
            new ProcessTasks(factory.Provider.GetSchemaForTable, 1, licence, factory, new IBackupProvider[] { new ApplicationBackupProvider(factory) });

        private void Backup() => new BackupJob(view, Tasks(new SingleUserLicence()), file, Password).Run().Wait();

        private void Restore(string password, bool dry, IModelLimits licence = null) =>
            new RestoreJob(view, Tasks(licence ?? new SingleUserLicence()), file, password, dry).Run().Wait();

        private string Query(string sql)
        {
            using (IDbConnection connection = factory.CreateConnection())
            using (IDbCommand command = connection.CreateCommand())
            {
                command.CommandText = sql;
                using (IDataReader reader = command.ExecuteReader())
                {
                    var rows = new List<string>();
                    while (reader.Read())
                    {
                        rows.Add(string.Join("|", Enumerable.Range(0, reader.FieldCount).Select(i => Convert.ToString(reader.GetValue(i)))));
                    }
                    return string.Join(";", rows);
                }
            }
        }

        private string Contents() => string.Join(" / ",
            Query("SELECT [NAME], [NOTES] FROM [SYS_GROUPS] ORDER BY [NAME]"),
            Query("SELECT D.[DISPLAYED_NAME], C.[PANEL_CODE], U.[UUID], N.[URI], N.[DEF] FROM $DEVICES$ D LEFT JOIN [SYS_PANEL_CODE] C ON C.[PANEL_ID] = D.[ID] LEFT JOIN [SYS_PANEL_UUID] U ON U.[PANEL_ID] = D.[ID] LEFT JOIN [CONNECTIONS] N ON N.[DEVICE_ID] = D.[ID] ORDER BY D.[DISPLAYED_NAME]"),
            Query("SELECT [Date], [Text] FROM [SYS_LOG]"),
            Query("SELECT [name], [city] FROM [dbo].[Customers]"),
            Query("SELECT [ID], [VALUE] FROM [SYS_CONFIG] ORDER BY [ID]"));

        private void EmptyDatabase()
        {
            factory.Execute("DELETE FROM [SYS_PANEL_CODE]", "DELETE FROM [dbo].[Customers]", "DELETE FROM [SYS_CONFIG]", "DELETE FROM [SYS_PANEL_UUID]", "DELETE FROM [CONNECTIONS]", "DELETE FROM [SYS_LOG]",
                "DELETE FROM $DEVICES$", "DELETE FROM [SYS_GROUPS] WHERE [ID] <> 1", "DELETE FROM [GroupPermission]");
        }

        [Fact]
        public void BackupWritesEncryptedFileAndRestoreBringsRowsBackIntoEmptiedDatabase()
        {
            string before = Contents();

            Backup();

            Assert.Equal(new[] { "Process completed" }, view.Messages);
            byte[] bytes = File.ReadAllBytes(file);
            Assert.Equal(new byte[] { (byte)'U', (byte)'D', (byte)'D', 0 }, bytes.Take(4));
            Assert.DoesNotContain("Panel A", System.Text.Encoding.UTF8.GetString(bytes));

            EmptyDatabase();
            Restore(Password, false);

            Assert.Equal("Process completed.", view.Messages.Last());
            Assert.Equal(before, Contents());
            Assert.Contains("Panel B|1234|5b0e3f4e-8d0a-4c36-9f57-2f6f1d3f0a11|tcp://127.0.0.1:3001|True", before);
        }

        /// <summary>
        /// A restore over the database it was backed up from asks, clears the tables and gives the
        /// customer back once, with its common users' properties.
        /// </summary>
        [Fact]
        public void RestoreOverTheDatabaseGivesTheCustomerBackOnce()
        {
            factory.Execute("INSERT INTO [COMMON_USERS_INDEX] ([ID_CUSTOMER], [ID_INDEX]) SELECT [id], 7 FROM [dbo].[Customers]",
                "INSERT INTO [COMMON_USERS_PROPS] SELECT [ID], 1, 2, X'0A0B' FROM [COMMON_USERS_INDEX]");
            Backup();

            Restore(Password, false);

            Assert.Equal(new[] { DbBackup.Properties.Resources.ConfirmClearDatabase, "Process completed." }, view.Messages.Skip(1));
            Assert.Equal("Customer|", Query("SELECT [name], [city] FROM [dbo].[Customers]"));
            Assert.Equal("Customer|7|0A0B", Query("SELECT C.[name], I.[ID_INDEX], hex(P.[VALUE]) FROM [COMMON_USERS_PROPS] P JOIN [COMMON_USERS_INDEX] I ON I.[ID] = P.[ID] JOIN [dbo].[Customers] C ON C.[id] = I.[ID_CUSTOMER]"));
        }

        /// <summary>
        /// An operator with a customer, a site right and a group with a right, restored over the
        /// emptied database, where the operators, groups, customers and sites get other keys (rows
        /// removed before the backup left gaps): the operator logs in with the customer, the site
        /// right and the group's right.
        /// </summary>
        [Fact]
        public void OperatorWithACustomerLogsInWithTheGroupsRightsAfterARestore()
        {
            IServiceProvider services = factory.Services();
            // Group 1 has every right by default: the operators' group is another.
            factory.Execute("INSERT INTO [dbo].[Groups] ([Name]) VALUES (N'Administrators')", "INSERT INTO [dbo].[Groups] ([Name]) VALUES (N'Old')",
                "INSERT INTO [dbo].[Groups] ([Name]) VALUES (N'Operators')",
                "INSERT INTO [dbo].[cog_user] ([name]) VALUES (N'old')", "INSERT INTO [dbo].[Sites] ([name]) VALUES (N'Old')",
                "INSERT INTO [GroupPermission] ([GroupId], [PermissionType], [Value]) VALUES (3, " + (int)UdPermissionType.AdminCreatePanels + ", 1)");
            int customer = CustomerData.StoreCustomerData(factory, factory, new CustomerData { FullName = "ACME" });
            int site = new SiteData { Name = "North gate" }.Store(factory, customer);
            var user = new User { Name = "op", Hash = Tests.ConfigurationConfig.ApplicationDatabase.Hash("secret"), UserGroup = services.Resolve<IGroupService>().GetById(3), Customer = new UserCustomer { Details = new NameIdPair("ACME", customer) } };
            Assert.True(services.Resolve<IUserService>().Add(user));
            services.Resolve<IUserPermissionStore>().SaveUserPermissions(new[] { new UserPermission { SiteIdentifier = site, PermissionType = UdPermissionType.PanelRead, Value = 1 } }, user.Id);
            factory.Execute("DELETE FROM [dbo].[Groups] WHERE [Name] = N'Old'", "DELETE FROM [dbo].[cog_user] WHERE [name] = N'old'",
                "DELETE FROM [dbo].[Sites] WHERE [name] = N'Old'", "DELETE FROM [dbo].[Customers] WHERE [name] = N'Customer'");
            Backup();
            factory.Execute("DELETE FROM [dbo].[Sites]");
            EmptyDatabase();

            Restore(Password, false);

            IAuthorizationManager manager = services.Resolve<IAuthorizationManager>();
            Assert.Equal("Process completed.", view.Messages.Last());
            Assert.Equal(LoginUserResult.Success, manager.Login("op", "secret"));
            Assert.Equal("ACME", manager.Customer?.Details?.Name);
            Assert.True(manager.IsAuthorized(UdPermissionType.PanelRead, false, Convert.ToInt32(factory.Scalar("SELECT [id] FROM [dbo].[Sites]"))));
            Assert.True(manager.IsAuthorized(UdPermissionType.AdminCreatePanels, false, null));
        }

        [Fact]
        public void DryRunReadsWholeFileAndChangesNothing()
        {
            Backup();
            EmptyDatabase();
            string emptied = Contents();

            Restore(Password, true);

            Assert.Equal("Process completed.", view.Messages.Last());
            Assert.Equal(emptied, Contents());
        }

        [Fact]
        public void WrongPasswordAndRefusingLicenceStopRestoreAsCoded()
        {
            Backup();
            string before = Contents();

            Restore("Wrong-password1", false);
            Assert.Equal("Incorrect password for database restore. Please check password and try again.", view.Messages.Last());

            // The licensing stand-in grants no model, so DatabaseLicense accepts no backup.
            Restore(Password, false, Licensing.GetModelLimits(factory.CreateConnection, 1));
            Assert.Equal("Backup file version is different from the current database version. Could not restore from backup.", view.Messages.Last());

            Assert.Equal(before, Contents());
        }

        /// <summary>
        /// The plug-ins' backup providers, as Main builds them: a plug-in whose assembly holds its
        /// backup template (a plug-in assembly made here) gets a
        /// provider after the application's; its table is backed up and restored with the
        /// application's.
        /// </summary>
        [Fact]
        public void PluginWithABackupTemplateIsBackedUpAndRestored()
        {
            string name = "BackupPlugin" + Guid.NewGuid().ToString("N");
            var assembly = AppDomain.CurrentDomain.DefineDynamicAssembly(new AssemblyName(name), System.Reflection.Emit.AssemblyBuilderAccess.Save, AppDomain.CurrentDomain.BaseDirectory);
            assembly.DefineDynamicModule(name, name + ".dll").DefineManifestResource(name + ".DbBackupManifest.xml",
                new MemoryStream(System.Text.Encoding.UTF8.GetBytes("<backup-template version=\"1.0\" devices-table=\"DEVICES\"><table name=\"PLUGIN_NOTES\" /></backup-template>")), ResourceAttributes.Public);
            assembly.Save(name + ".dll");
            Guid type = Guid.NewGuid();
            factory.Execute("INSERT INTO [UD].[PLUGINS] VALUES (1, '" + type + "', N'2.0', N'AlarmSuite', N'AlarmSuite')",
                "CREATE TABLE [PLUGIN_NOTES] ([NOTE] nvarchar(50))", "INSERT INTO [PLUGIN_NOTES] VALUES (N'gate code')");
            var plugins = new Plugins { new global::RalroLin.Api.PluginDataLoader { AssemblyName = name, Class = type, Identifier = 1, Context = "AlarmSuite", Version = "2.0", DbBackupManifest = name + ".DbBackupManifest" } };
            IServiceProvider services = IocBuilder.Create(factory.Services()).RegisterInstance<global::RalroLin.Api.IAvailablePlugins>(plugins).ToServiceProvider();
            factory.PassDatabaseStart(services);

            IBackupProvider[] providers = Program.BackupProviders(services);
            var tasks = new ProcessTasks(factory.Provider.GetSchemaForTable, 1, new SingleUserLicence(), factory, providers);
            new BackupJob(view, tasks, file, Password).Run().Wait();
            EmptyDatabase();
            factory.Execute("DELETE FROM [PLUGIN_NOTES]");
            new RestoreJob(view, tasks, file, Password, false).Run().Wait();
            File.Delete(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, name + ".dll"));

            Assert.Equal(new[] { Guid.Parse("afff4abe-bc41-43f8-bd27-60bbd039f467"), type }, providers.Select(provider => provider.Identity));
            Assert.Equal("Process completed.", view.Messages.Last());
            Assert.Equal("gate code", Query("SELECT [NOTE] FROM [PLUGIN_NOTES]"));
        }

        /// <summary>
        /// ZENBEZA.Plugin.dll from bin as 069's scanner finds it, its tables in a database of their own
        /// made by its install script (059; on the stand-in, one file is one database, and 059's panel
        /// table would meet the application's Panels.Panel): its template names them, and a panel's
        /// common-user row comes back with the restored panel's new key.
        /// </summary>
        [Fact]
        public void ZenbezaPluginTablesAreBackedUpAndRestoredWithTheirPanel()
        {
            var zenbeza = new PluginDatabase(factory, Path.Combine(factory.Folder, "ZENBEZA.db"));
            Tests.ConfigurationConfig.ApplicationDatabase.CreateStandIn(zenbeza.File, Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "..", "..", "059_ZENBEZA", "Scripts", "1.0.sql"));
            factory.Execute("INSERT INTO [UD].[PLUGINS] VALUES (6, '1739a7bd-4a8e-4d51-9202-818e54696662', N'4.0.9990', N'AlarmSuite', N'AlarmSuite')",
                "INSERT INTO [UD].[DEVICES] ([TYPE], [DISPLAYED_NAME]) VALUES (6, N'Panel Z')");
            zenbeza.Execute("INSERT INTO [tZENBEZA_COMMONUSERS] ([ID_DEVICE], [MinUserNo]) VALUES (3, 200)");
            var plugins = new Plugins();
            plugins.AddRange(factory.ScanPlugin("ZENBEZA.Plugin.dll", factory));
            IServiceProvider services = IocBuilder.Create(factory.Services()).RegisterInstance<global::RalroLin.Api.IAvailablePlugins>(plugins)
                .RegisterInstance<global::RalroLin.Api.IBackupDbProvider>(zenbeza).ToServiceProvider();
            var tasks = new ProcessTasks(factory.Provider.GetSchemaForTable, 1, new SingleUserLicence(), factory, Program.BackupProviders(services));

            new BackupJob(view, tasks, file, Password).Run().Wait();
            EmptyDatabase();
            factory.Execute("INSERT INTO [UD].[DEVICES] ([TYPE], [DISPLAYED_NAME]) VALUES (0, N'Panel N')");
            zenbeza.Execute("DELETE FROM [tZENBEZA_COMMONUSERS]");
            new RestoreJob(view, tasks, file, Password, false).Run().Wait();

            Assert.Equal("Process completed.", view.Messages.Last());
            Assert.Equal(factory.Scalar("SELECT [ID] FROM $DEVICES$ WHERE [DISPLAYED_NAME] = N'Panel Z'") + "|200", zenbeza.Query("SELECT [ID_DEVICE], [MinUserNo] FROM [tZENBEZA_COMMONUSERS]"));
        }

        /// <summary>A plug-in's own database on the stand-in, as 069 hands a plug-in's context to DbBackup.</summary>
        private sealed class PluginDatabase : global::RalroLin.Api.IBackupDbProvider
        {
            private readonly Tests.ConfigurationConfig.ApplicationDatabase application;
            internal readonly string File;

            internal PluginDatabase(Tests.ConfigurationConfig.ApplicationDatabase application, string file)
            {
                this.application = application;
                File = file;
            }

            public DatabaseProvider.ITableSchemaInfo GetSchemaForTable(IDbConnection connection, string tableName) => application.Provider.GetSchemaForTable(connection, tableName);

            public IDbConnection GetDbConnection(string context)
            {
                var connection = System.Data.Common.DbProviderFactories.GetFactory("SqlServerStub").CreateConnection();
                connection.ConnectionString = "Data Source=" + File + ";Initial Catalog=" + context;
                connection.Open();
                return connection;
            }

            internal void Execute(string sql)
            {
                using (IDbConnection connection = GetDbConnection("ZENBEZA"))
                using (IDbCommand command = connection.CreateCommand())
                {
                    command.CommandText = sql;
                    command.ExecuteNonQuery();
                }
            }

            internal string Query(string sql)
            {
                using (IDbConnection connection = GetDbConnection("ZENBEZA"))
                using (IDbCommand command = connection.CreateCommand())
                {
                    command.CommandText = sql;
                    using (IDataReader reader = command.ExecuteReader())
                    {
                        return reader.Read() ? reader.GetValue(0) + "|" + reader.GetValue(1) : null;
                    }
                }
            }
        }

        private sealed class Plugins : List<global::RalroLin.Api.PluginDataLoader>, global::RalroLin.Api.IAvailablePlugins
        {
        }
    }

    /// <summary>
    /// The backup button of DbBackup's window, which the password policy enables.
    /// </summary>
    public sealed class DbBackupPasswordTests
    {
        [Theory]
        [InlineData("Abcdefg1", "Abcdefg1", true)]
        [InlineData("abcdefg!", "abcdefg!", true)]
        [InlineData("abcdefgh", "abcdefgh", false)]
        [InlineData("Abcde1", "Abcde1", false)]
        [InlineData(" Abcdefg1", " Abcdefg1", false)]
        [InlineData("Abcdefg1", "Abcdefg2", false)]
        public void BackupNeedsPasswordOfEightCharactersFromTwoClassesConfirmed(string password, string confirmation, bool enabled)
        {
            using (var form = new AppForm(new ProcessTasks(null, 1, null, null, new IBackupProvider[0])))
            {
                Control Field(string name) => (Control)typeof(AppForm).GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(form);

                Field("textBoxBackupFile").Text = "backup.udd";
                Field("textBoxBackupPassword").Text = password;
                Field("textBoxBackupConfirmPassword").Text = confirmation;

                Assert.Equal(enabled, Field("buttonBackup").Enabled);
            }
        }
    }
}
