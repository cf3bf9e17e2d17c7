using System;
using System.Collections.Generic;
using System.Data;
using System.Configuration;
using System.Data.Common;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using ConfigurationConfig;
using ConfigurationConfig.Api;
using ConfigurationConfig.Categories;
using ConfigurationConfig.Customers;
using ConfigurationConfig.Models;
using RalroLin;
using RalroLin.Api;
using UdPluginApi.Framework;
using UdPluginApi.Utilities;
using Xunit;
using ZalvaRel.IoC;

namespace Tests.ConfigurationConfig
{
    /// <summary>
    /// An application database on the SQL Server stand-in, made by the README's create command; its
    /// connections come from 042's DBProvider, as 069 hands them to the programs.
    /// </summary>
    public sealed class ApplicationDatabase : IDisposable, IUdDbConnectionFactory, IUdEnvironmentInfo, IUdFailureLog, ISettingsLocations
    {
        private readonly string folder = Path.Combine(Path.GetTempPath(), "cfgcfg_" + Guid.NewGuid().ToString("N"));
        private readonly global::DatabaseProvider.DBProvider provider;
        private readonly string context;

        public ApplicationDatabase()
        {
            Directory.CreateDirectory(folder);
            string database = Path.Combine(folder, "AlarmSuite.db");
            // mono bin/SqlServerStub.exe bin/AlarmSuite.db --schema=UD stubs/SqlServerStub/sql/UdTables.sql 053_Ats8550Setup/Scripts/app*.sql
            string root = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "..", "..");
            var scripts = new[] { Path.Combine(root, "stubs", "SqlServerStub", "sql", "UdTables.sql") }
                .Concat(Directory.GetFiles(Path.Combine(root, "053_Ats8550Setup", "Scripts"), "app*.sql").OrderBy(x => x, StringComparer.Ordinal));
            CreateStandIn(database, new[] { "--schema=UD" }.Concat(scripts).ToArray());
            var settings = new ConnectionStringSettings("Downloader", "Data Source=" + database + ";Initial Catalog=AlarmSuite", "SqlServerStub");
            provider = new global::DatabaseProvider.DBProvider(settings, global::DatabaseProvider.DownloaderTypeDB.Standard, new Guid("afff4abe-bc41-43f8-bd27-60bbd039f467"), out context);
        }

        /// <summary>
        /// Makes a database on the SQL Server stand-in from scripts, as the README's create command does
        /// (mono bin/SqlServerStub.exe DATABASE [--schema=NAME] SCRIPT...), and fails the test with the stand-in's errors.
        /// </summary>
        public static void CreateStandIn(string database, params string[] arguments)
        {
            var start = new ProcessStartInfo("mono", string.Join(" ", new[] { Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "SqlServerStub.exe"), database }
                .Concat(arguments).Select(x => "\"" + x + "\""))) { UseShellExecute = false, RedirectStandardError = true };
            using (Process process = Process.Start(start))
            {
                string errors = process.StandardError.ReadToEnd();
                process.WaitForExit();
                Assert.True(process.ExitCode == 0, errors);
            }
        }

        public string Folder => folder;

        /// <summary>
        /// The password hash 034 stores (its PasswordHash is internal).
        /// </summary>
        public static string Hash(string password)
        {
            return (string)typeof(IAuthorizationManager).Assembly.GetType("PasswordHash")
                .GetMethod("Hash", BindingFlags.Static | BindingFlags.NonPublic).Invoke(null, new object[] { password });
        }

        /// <summary>
        /// Operator "op" of group 1 ("Operators") in category 0, as the programs' tests log in.
        /// </summary>
        public void AddOperator(IServiceProvider services, string password)
        {
            Execute("INSERT INTO [dbo].[Groups] ([Name]) VALUES (N'Operators')");
            var user = new User { Name = "op", Hash = Hash(password), UserGroup = services.Resolve<IGroupService>().GetById(1), Customer = new UserCustomer() };
            Assert.True(services.Resolve<IUserService>().Add(user));
            Execute("INSERT INTO [dbo].[cog_user_category] ([userId], [categoryId]) VALUES (1, 0)");
        }

        /// <summary>
        /// Runs the action on the first visible open form of the given type, from a timer on the test
        /// thread (within the form's modal loop), as a user would.
        /// </summary>
        public static void OnDialog(string typeName, Action<System.Windows.Forms.Form> action)
        {
            var timer = new System.Windows.Forms.Timer { Interval = 100 };
            timer.Tick += (sender, args) =>
            {
                System.Windows.Forms.Form form = System.Windows.Forms.Application.OpenForms.Cast<System.Windows.Forms.Form>()
                    .FirstOrDefault(open => open.GetType().Name == typeName && open.Visible);
                if (form == null) return;
                timer.Stop();
                timer.Dispose();
                action(form);
            };
            timer.Start();
        }

        public global::DatabaseProvider.DBProvider Provider => provider;

        public string Context => context;

        /// <summary>
        /// 069's PluginScanner on one plug-in assembly in bin/, as a GUIClient scans its folder (a domain of its own),
        /// against this database's PLUGIN_SCRIPTS: its DatabaseInitializer is set past the hidden application plug-in
        /// id (which stops PluginProvider's constructor) with this database's own DBProvider.
        /// </summary>
        public global::RalroLin.Api.PluginDataLoader[] ScanPlugin(string assemblyFile, IUdFailureLog log)
        {
            Assembly ralroLin = typeof(IAppType).Assembly;
            object appType = Activator.CreateInstance(ralroLin.GetType("AppType"), BindingFlags.Instance | BindingFlags.NonPublic, null,
                new object[] { DefaultAppType.GuiClient, SessionType.NormalLogging, Guid.Empty }, null);
            Type initializerType = ralroLin.GetType("DatabaseInitializer");
            object initializer = Activator.CreateInstance(initializerType, BindingFlags.Instance | BindingFlags.NonPublic, null, new[] { appType, null }, null);
            Type providerType = initializerType.GetNestedType("PluginProvider", BindingFlags.NonPublic);
            object pluginProvider = System.Runtime.Serialization.FormatterServices.GetUninitializedObject(providerType);
            for (Type type = typeof(global::DatabaseProvider.DBProvider); type != typeof(object); type = type.BaseType)
                foreach (FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    field.SetValue(pluginProvider, field.GetValue(provider));
            providerType.GetField("_connectionString", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(pluginProvider, context);
            initializerType.GetField("_provider", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(initializer, pluginProvider);
            string bin = AppDomain.CurrentDomain.BaseDirectory;
            var setup = new AppDomainSetup { ApplicationBase = bin, ConfigurationFile = AppDomain.CurrentDomain.SetupInformation.ConfigurationFile };
            var loaders = (IEnumerable<global::RalroLin.Api.PluginDataLoader>)ralroLin.GetType("PluginScanner").GetMethod("LoadPlugins", BindingFlags.Static | BindingFlags.NonPublic)
                .Invoke(null, new object[] { appType, log, initializer, Path.Combine(bin, assemblyFile), null, setup });
            return loaders.ToArray();
        }

        /// <summary>
        /// Sets the services' own 069 database start (DatabaseInitializer) past the hidden application
        /// plug-in id with this database's DBProvider, as <see cref="ScanPlugin"/> does for its scanner,
        /// so that what 069 reaches through its own connections (its settings store…) works here.
        /// </summary>
        public void PassDatabaseStart(IServiceProvider services)
        {
            Type initializerType = typeof(IAppType).Assembly.GetType("DatabaseInitializer");
            Type providerType = initializerType.GetNestedType("PluginProvider", BindingFlags.NonPublic);
            object pluginProvider = System.Runtime.Serialization.FormatterServices.GetUninitializedObject(providerType);
            for (Type type = typeof(global::DatabaseProvider.DBProvider); type != typeof(object); type = type.BaseType)
                foreach (FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    field.SetValue(pluginProvider, field.GetValue(provider));
            providerType.GetField("_connectionString", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(pluginProvider, context);
            initializerType.GetField("_provider", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(services.GetService(initializerType), pluginProvider);
        }

        public IDbConnection CreateConnection() => provider.GetDbConnection(context);

        public object Scalar(string sql)
        {
            using (IDbConnection connection = CreateConnection())
            using (IDbCommand command = connection.CreateCommand())
            {
                command.CommandText = sql;
                return command.ExecuteScalar();
            }
        }

        public void Execute(params string[] statements)
        {
            using (IDbConnection connection = CreateConnection())
            {
                foreach (string sql in statements)
                {
                    using (IDbCommand command = connection.CreateCommand())
                    {
                        command.CommandText = sql;
                        command.ExecuteNonQuery();
                    }
                }
            }
        }

        /// <summary>
        /// The services of the operator manager (app type "2") over this database.
        /// </summary>
        public IServiceProvider Services()
        {
            return IocBuilder.Create()
                .RegisterAppTools(DefaultAppType.Dot4, SessionType.Dedicated, Guid.Empty)
                .RegisterConfigurationConfig()
                .RegisterInstance<IUdDbConnectionFactory>(this)
                .RegisterInstance<IUdEnvironmentInfo>(this)
                .RegisterInstance<IUdFailureLog>(this)
                .RegisterInstance<ISettingsLocations>(this)
                .ToServiceProvider();
        }

        public void Dispose()
        {
            try { Directory.Delete(folder, true); } catch (IOException) { }
        }

        bool IUdEnvironmentInfo.IsStandalone => false;
        bool IUdEnvironmentInfo.IsMultiuser => true;
        string IUdEnvironmentInfo.SettingsLocation => folder;
        DateTime IUdEnvironmentInfo.GetCurrentTime() => DateTime.Now;
        bool IUdEnvironmentInfo.IsClient => true;
        bool IUdEnvironmentInfo.IsScheduler => false;
        bool IUdEnvironmentInfo.IsService => false;
        bool IUdFailureLog.LogOn => false;
        void IUdFailureLog.Write(string message) { }
        string ISettingsLocations.User => Path.Combine(folder, "UserSettings.xml");
        string ISettingsLocations.Service => folder;
    }

    // Logging in fills 034's permission list once, unguarded: the classes that log in don't run side by side.
    [Collection("ConfigurationConfig login")]
    public sealed class LoginTests : IDisposable
    {
        private readonly ApplicationDatabase database = new ApplicationDatabase();
        private readonly IServiceProvider services;

        public LoginTests()
        {
            services = database.Services();
            database.Execute("INSERT INTO [dbo].[Groups] ([Name]) VALUES (N'Operators')");
            User user = new User { Name = "op", Hash = ApplicationDatabase.Hash("secret"), UserGroup = services.Resolve<IGroupService>().GetById(1), Customer = new UserCustomer() };
            Assert.True(services.Resolve<IUserService>().Add(user));
        }

        public void Dispose() => database.Dispose();

        /// <summary>
        /// An operator logs in with the right password only, and after a password change only with
        /// the new one.
        /// </summary>
        [Fact]
        public void LoginAndPasswordChange()
        {
            IAuthorizationManager manager = services.Resolve<IAuthorizationManager>();

            Assert.Equal(LoginUserResult.InvalidPassword, manager.Login("op", "wrong"));
            Assert.Equal(LoginUserResult.InvalidUsername, manager.Login("nobody", "secret"));
            Assert.Equal(LoginUserResult.Success, manager.Login("op", "secret"));
            Assert.Equal("op", manager.GetUserName());

            MethodInfo updateUser = manager.GetType().GetMethod("UpdateUser", BindingFlags.Instance | BindingFlags.NonPublic);
            Assert.Equal(ActionOutcome.UnauthorizedOldPassword, updateUser.Invoke(manager, new object[] { manager.UserIdentifier, "wrong", "changed" }));
            Assert.Equal(ActionOutcome.ChangeSuccessful, updateUser.Invoke(manager, new object[] { manager.UserIdentifier, "secret", "changed" }));

            manager.Logout();
            Assert.Equal(LoginUserResult.InvalidPassword, manager.Login("op", "secret"));
            Assert.Equal(LoginUserResult.Success, manager.Login("op", "changed"));
        }

        /// <summary>
        /// After twenty failed logins the account is locked, even for the right password.
        /// </summary>
        [Fact]
        public void RepeatedFailuresLockTheAccount()
        {
            IAuthorizationManager manager = services.Resolve<IAuthorizationManager>();

            for (int attempt = 0; attempt < 20; attempt++)
            {
                Assert.Equal(LoginUserResult.InvalidPassword, manager.Login("op", "wrong"));
            }
            Assert.Equal(LoginUserResult.UserLocked, manager.Login("op", "wrong"));
            Assert.Equal(LoginUserResult.UserLocked, manager.Login("op", "secret"));
        }
    }

    public sealed class CustomerSiteCategoryTests : IDisposable
    {
        private readonly ApplicationDatabase database = new ApplicationDatabase();

        public void Dispose() => database.Dispose();

        /// <summary>
        /// A customer with a site is stored and read back.
        /// </summary>
        [Fact]
        public void CustomerAndSiteAreStoredAndReadBack()
        {
            CustomerData customer = new CustomerData { FullName = "ACME", City = "Springfield", Phone = "555" };
            int customerId = CustomerData.StoreCustomerData(database, database, customer);
            SiteData site = new SiteData { Name = "North gate" };
            int siteId = site.Store(database, customerId);

            CustomerData read = CustomerData.GetCustomerData(database, customerId, false, false);

            Assert.Equal("ACME", read.FullName);
            Assert.Equal("Springfield", read.City);
            Assert.Equal(new[] { siteId }, read.Sites.Select(s => s.Id.Value));
            Assert.Equal("North gate", read.Sites[0].Name);
        }

        /// <summary>
        /// A site stored for a customer names that customer, as the panel form shows it.
        /// </summary>
        [Fact]
        public void SiteNamesItsCustomer()
        {
            int customerId = CustomerData.StoreCustomerData(database, database, new CustomerData { FullName = "ACME" });
            int siteId = new SiteData { Name = "North gate" }.Store(database, customerId);

            Assert.Equal("ACME", SiteData.GetSiteCustomer(database, siteId));
        }

        /// <summary>
        /// A tag stored in the tag picker is listed, and can be removed again.
        /// </summary>
        [Fact]
        public void StoredTagIsListedAndRemoved()
        {
            int id = TagData.StoreTag(database, new TagData("Gate"));

            Assert.Equal(new[] { "Gate" }, TagData.GetAllTags(database).Select(t => t.Tag));
            TagData.RemoveTag(database, id);
            Assert.Empty(TagData.GetAllTags(database));
        }

        /// <summary>
        /// A tag given to a contact person, a site or a customer is read back with it.
        /// </summary>
        [Fact]
        public void TagsAreReadBack()
        {
            var tag = new TagData(TagData.StoreTag(database, new TagData("Gate")), "Gate");
            var contact = new ContactPersonData { Name = "Ann" };
            contact.Tags.Add(tag);
            int contactId = ContactPersonData.StoreContactPerson(database, contact);

            Assert.Equal(new[] { "Gate" }, ContactPersonData.GetContactPerson(database, contactId).Tags.Select(t => t.Tag));
            var customer = new CustomerData { FullName = "ACME" };
            customer.Tags.Add(tag);
            int customerId = CustomerData.StoreCustomerData(database, database, customer);
            Assert.Equal(new[] { "Gate" }, CustomerData.GetCustomerData(database, customerId, false, true).Tags.Select(t => t.Tag));
            var site = new SiteData { Name = "North gate" };
            site.Tags.Add(tag);
            int siteId = site.Store(database, null);
            Assert.Equal(new[] { "Gate" }, SiteData.GetSite(database, siteId, false).Tags.Select(t => t.Tag));
        }

        /// <summary>
        /// A contact edited in the contact form keeps its fields when the form is cancelled.
        /// </summary>
        [Fact]
        public void CancelledContactEditLeavesTheContact()
        {
            var contact = new ContactPersonData { Name = "Ann" };
            Type formType = typeof(IAuthorizationManager).Assembly.GetType("ContactPersonForm");
            using (var form = (System.Windows.Forms.Form)Activator.CreateInstance(formType, BindingFlags.Instance | BindingFlags.NonPublic, null, new object[] { null, database, contact }, null))
            {
                ApplicationDatabase.OnDialog("ContactPersonForm", shown =>
                {
                    ((System.Windows.Forms.TextBox)formType.GetField("nameTextBox", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(shown)).Text = "Bob";
                    ((System.Windows.Forms.Button)shown.CancelButton).PerformClick();
                });
                form.ShowDialog();
            }

            Assert.Equal("Ann", contact.Name);
        }

        /// <summary>
        /// Categories form a nested-set tree: a child lies inside its parent, not the other way
        /// round, and the tree loads back with its names and shape.
        /// </summary>
        [Fact]
        public void CategoriesAreStoredAsATree()
        {
            ITree<int, string> tree = new CategoryService(database, null);

            int root = tree.AddRoot("Region");
            int child = tree.AddChild(root, "City");

            Assert.True(tree.Contains(root, child));
            Assert.False(tree.Contains(child, root));
            Assert.Equal("City", tree.LoadItem(child));
            tree.AddRoot("Coast");
            ITreeNode<int, string>[] roots = tree.LoadTree();
            Assert.Equal(new[] { "Region", "Coast" }, roots.Select(r => r.Item.Value));
            Assert.Equal("City", roots[0].Nodes.Single().Item.Value);
            Assert.True(tree.Delete(root, true));
            Assert.Null(tree.LoadItem(child));
        }
    }
}

namespace Tests.ConfigurationConfig
{
    public sealed class ActivityLogCleanupTests : IDisposable
    {
        private readonly ApplicationDatabase database = new ApplicationDatabase();

        public void Dispose() => database.Dispose();

        /// <summary>
        /// As the export form starts it: the report writer gets the backup report header.
        /// </summary>
        public static object CreateReportWriter(string file, DateTime startDateUtc)
        {
            Type writerType = typeof(IAuthorizationManager).Assembly.GetType("ActivityReportWriter");
            object writer = Activator.CreateInstance(writerType, BindingFlags.Instance | BindingFlags.NonPublic, null, new object[] { file, true }, null);
            writerType.GetMethod("WriteBackupReport", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(writer, new object[] { DateTime.UtcNow, startDateUtc, 30 });
            return writer;
        }

        /// <summary>
        /// Events older than the days to keep are written to the XML file and deleted; newer ones
        /// stay.
        /// </summary>
        [Fact]
        public void CleanupWritesOldEventsToXmlAndDeletesThem()
        {
            database.Execute("INSERT INTO actlog (EVENT_DATE, SOURCE_NAME, ORIGINATOR_USER_NAME, DATA_1, CUSTOMER_ID) VALUES ('2001-02-03 04:05:06', N'PC-OLD', N'op', N'old', 0)");
            database.Execute("INSERT INTO actlog (EVENT_DATE, SOURCE_NAME, ORIGINATOR_USER_NAME, DATA_1, CUSTOMER_ID) VALUES (GETDATE(), N'PC-NEW', N'op', N'new', 0)");
            string file = Path.Combine(database.Folder, "activity.xml");

            Assembly assembly = typeof(IAuthorizationManager).Assembly;
            Type cleanerType = assembly.GetType("ActivityLogCleaner");
            Type loggerType = assembly.GetType("RalroLin.IActivityLogger");
            var start = System.Linq.Expressions.Expression.Parameter(typeof(DateTime));
            Delegate factory = System.Linq.Expressions.Expression.Lambda(
                typeof(Func<,>).MakeGenericType(typeof(DateTime), loggerType),
                System.Linq.Expressions.Expression.Convert(
                    System.Linq.Expressions.Expression.Call(GetType().GetMethod(nameof(CreateReportWriter)), System.Linq.Expressions.Expression.Constant(file), start),
                    loggerType),
                start).Compile();
            object cleaner = Activator.CreateInstance(cleanerType, BindingFlags.Instance | BindingFlags.NonPublic, null,
                new object[] { database.CreateConnection(), database, 30, factory }, null);
            var errors = new List<Exception>();
            cleanerType.GetMethod("AddErrorListener", BindingFlags.Instance | BindingFlags.NonPublic, null, new[] { typeof(Action<Exception>) }, null)
                .Invoke(cleaner, new object[] { new Action<Exception>(errors.Add) });

            cleanerType.GetMethod("Start", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(cleaner, null);
            ((System.Threading.Thread)cleanerType.GetField("workerThread", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(cleaner)).Join(30000);

            Assert.Equal(new Exception[] { null }, errors);
            Assert.Equal(1L, Convert.ToInt64(database.Scalar("SELECT COUNT(*) FROM actlog")));
            string xml = File.ReadAllText(file);
            Assert.Contains("PC-OLD", xml);
            Assert.DoesNotContain("PC-NEW", xml);
        }

        /// <summary>
        /// A cleanup cancelled while it runs (the export form's close) reports its end, and deletes
        /// nothing.
        /// </summary>
        [Fact]
        public void CancelledCleanupReportsItsEnd()
        {
            database.Execute("INSERT INTO actlog (EVENT_DATE, SOURCE_NAME, ORIGINATOR_USER_NAME, DATA_1, CUSTOMER_ID) VALUES ('2001-02-03 04:05:06', N'PC-OLD', N'op', N'old', 0)");
            Type cleanerType = typeof(IAuthorizationManager).Assembly.GetType("ActivityLogCleaner");
            object cleaner = Activator.CreateInstance(cleanerType, BindingFlags.Instance | BindingFlags.NonPublic, null,
                new object[] { database.CreateConnection(), database, 30, null }, null);
            MethodInfo AddListener(Type type) => cleanerType.GetMethod("AddErrorListener", BindingFlags.Instance | BindingFlags.NonPublic, null, new[] { type }, null);
            var errors = new List<Exception>();
            AddListener(typeof(Action<Exception>)).Invoke(cleaner, new object[] { new Action<Exception>(errors.Add) });
            // The close comes once the old events are read.
            AddListener(typeof(Action<int>)).Invoke(cleaner, new object[] { new Action<int>(progress =>
            {
                if (progress == 20) cleanerType.GetMethod("Cancel", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(cleaner, null);
            }) });

            cleanerType.GetMethod("Start", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(cleaner, null);
            ((System.Threading.Thread)cleanerType.GetField("workerThread", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(cleaner)).Join(30000);

            Assert.IsType<OperationCanceledException>(Assert.Single(errors));
            Assert.Equal(1L, Convert.ToInt64(database.Scalar("SELECT COUNT(*) FROM actlog")));
        }
    }
}
