using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using RalroLin.Api;
using Tests.ConfigurationConfig;
using UdPluginApi.Data;
using UdPluginApi.Framework;
using UdPluginApi.Framework.Context;
using UdPluginApi.Utilities;
using UdPluginApi.Utilities.CommonUsers;
using Xunit;

namespace Tests.Zenbeza
{
    /// <summary>
    /// Users shared between panels through the ZENBEZA plug-in's IUdCommonUsers (040 CommonUsers), which runs 036's
    /// common-user helpers and their SQL (ChgSQLDBQuery) on the SQL Server stand-in with the family's setup script
    /// (059 Scripts/1.0.sql). Shared user record 100 is user 12 of panel 5.
    /// </summary>
    public sealed class CommonUserTests : IDisposable
    {
        private readonly string folder = Path.Combine(Path.GetTempPath(), "ZenbezaCommonUsers" + Guid.NewGuid().ToString("N"));
        private readonly string database;
        private readonly IUdCommonUsers commonUsers;

        private sealed class Panel : IUdContext, IUdContextInfo, IUdDbConnectionFactory, IUdPocketCipher, IUdCommonUsersSettings
        {
            private readonly string database;
            private readonly IServiceProvider plugin;

            internal Panel(string database, int deviceIdentifier, bool withPlugin = false)
            {
                this.database = database;
                DeviceIdentifier = deviceIdentifier;
                if (withPlugin)
                    plugin = new ZENBEZA.Plugin.ZENBEZAPanelPlugin(new Host(new Panel(database, 0)));
            }

            // The plug-in class's host: the environment and the database.
            private sealed class Host : IServiceProvider, IUdEnvironmentInfo
            {
                private readonly Panel panel;
                internal Host(Panel panel) => this.panel = panel;
                public object GetService(Type serviceType) => serviceType.IsInstanceOfType(this) ? this : panel.GetService(serviceType);
                public bool IsStandalone => true;
                public bool IsMultiuser => false;
                public string SettingsLocation => Path.GetTempPath();
                public DateTime GetCurrentTime() => DateTime.Now;
                public bool IsClient => false;
                public bool IsScheduler => false;
                public bool IsService => false;
            }

            public int DeviceIdentifier { get; }
            public string GetDeviceDescription(bool full) => "panel";
            public byte[] EncryptData(string plaintext) => Encoding.UTF8.GetBytes(plaintext);
            public string DecryptData(byte[] encryptedData) => Encoding.UTF8.GetString(encryptedData);
            public object GetService(Type serviceType) => serviceType.IsInstanceOfType(this) ? this : plugin?.GetService(serviceType);
            public UdCommonUsers.Duress Duress => UdCommonUsers.Duress.Disable;
            public int PinLength => 4;
            public int MinimumUserNumber => 10;

            public IDbConnection CreateConnection()
            {
                DbConnection connection = DbProviderFactories.GetFactory("SqlServerStub").CreateConnection();
                connection.ConnectionString = "Data Source=" + database + ";Initial Catalog=ZENBEZA";
                connection.Open();
                return connection;
            }
        }

        private sealed class NoData : IUdCommonUserData
        {
            public object GetProperty(bool custom, int id) => null;
        }

        public CommonUserTests()
        {
            Directory.CreateDirectory(folder);
            database = Path.Combine(folder, "Zenbeza.db");
            string script = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "..", "..", "059_ZENBEZA", "Scripts", "1.0.sql");
            global::Tests.ConfigurationConfig.ApplicationDatabase.CreateStandIn(database, script);
            commonUsers = (IUdCommonUsers)Activator.CreateInstance(Assembly.Load("ZENBEZA.Plugin").GetType("CommonUsers", true),
                BindingFlags.Instance | BindingFlags.NonPublic, null, new object[] { null }, null);
            Execute("INSERT INTO [t_property] ([x_id], [c_object_id], [c_property_id]) VALUES (100, 5, 12), (101, 6, 12), (102, 8, 12), (103, 5, 3)",
                "INSERT INTO [securitymodule_commonuserdoorgroup_port] ([id], [port_index], [config_index]) VALUES (40, 5, 2)",
                "INSERT INTO [securitymodule_commonuserdoorgroup_user] ([privilege_id], [user_id]) VALUES (40, 100), (41, 101), (42, 102), (40, 103)");
        }

        public void Dispose() => Directory.Delete(folder, true);

        private Panel Device(int deviceIdentifier) => new Panel(database, deviceIdentifier);

        private void Execute(params string[] statements)
        {
            using (IDbConnection connection = Device(0).CreateConnection())
                foreach (string sql in statements)
                    using (IDbCommand command = connection.CreateCommand())
                    {
                        command.CommandText = sql;
                        command.ExecuteNonQuery();
                    }
        }

        private string Rows(string sql)
        {
            var rows = new List<string>();
            using (IDbConnection connection = Device(0).CreateConnection())
            using (IDbCommand command = connection.CreateCommand())
            {
                command.CommandText = sql;
                using (IDataReader reader = command.ExecuteReader())
                    while (reader.Read())
                    {
                        var values = new object[reader.FieldCount];
                        reader.GetValues(values);
                        rows.Add(string.Join(":", values));
                    }
            }
            return string.Join(" ", rows);
        }

        /// <summary>
        /// Detaching panel 5 clears its shared range (from user 10) and takes the shared users in it off the panel:
        /// their door groups and records go and its user 10 is no longer shared; user 3 below the range and panel 6
        /// stay.
        /// </summary>
        [Fact]
        public void DetachTakesThePanelsSharedRangeOff()
        {
            Execute("INSERT INTO [tZENBEZA_COMMONUSERS] ([ID_DEVICE], [MinUserNo]) VALUES (5, 10)",
                "INSERT INTO [tZENBEZA_USER] ([ID_DEVICE], [ResID], [CAppID]) VALUES (5, 3, 3), (5, 12, 12)");

            commonUsers.DetachInstance(Device(5));

            Assert.Equal("", Rows("SELECT [MinUserNo] FROM [tZENBEZA_COMMONUSERS]"));
            Assert.Equal("101 102 103", Rows("SELECT [x_id] FROM [t_property] ORDER BY [x_id]"));
            Assert.Equal("101 102 103", Rows("SELECT [user_id] FROM [securitymodule_commonuserdoorgroup_user] ORDER BY [user_id]"));
            Assert.Equal("3:3 12:", Rows("SELECT [ResID], [CAppID] FROM [tZENBEZA_USER] ORDER BY [ResID]"));
        }

        /// <summary>
        /// Deleting shared user 12 from panels 5 and 6 (Edit without user data) removes its access levels and door
        /// groups there once the caller commits; panel 8's stay, as do user 13's.
        /// </summary>
        [Fact]
        public void DeleteRemovesTheUsersPrivilegesOnItsPanels()
        {
            Execute("INSERT INTO [DEVICE] ([ID_DEVICE], [TACCESSLEVEL]) VALUES (5, 3), (8, 9)",
                "INSERT INTO [CDH_UCOM_PRIVILEGE] ([ID_USER_COMMON], [TACCESSLEVEL]) VALUES (12, 3), (12, 9), (13, 3)");

            using (IUdTransaction transaction = commonUsers.Edit(new Dictionary<int, IUdContext> { { 5, Device(5) }, { 6, Device(6) } }, 12, null))
                transaction.Commit();

            Assert.Equal("12:9 13:3", Rows("SELECT [ID_USER_COMMON], [TACCESSLEVEL] FROM [CDH_UCOM_PRIVILEGE] ORDER BY [ID_USER_COMMON]"));
            Assert.Equal("102 103", Rows("SELECT [user_id] FROM [securitymodule_commonuserdoorgroup_user] ORDER BY [user_id]"));
        }

        /// <summary>
        /// Deleting shared user 12 from panels 1 to 1200 (sent in batches of 999) takes its device-function rows off
        /// those panels only: its row on panel 1500 and user 13's stay.
        /// </summary>
        [Fact]
        public void DeleteFromManyPanelsKeepsTheUsersOtherRows()
        {
            Execute("INSERT INTO [DeviceFunction] ([IdDev], [IdFec]) VALUES (12, 5), (12, 1100), (12, 1500), (13, 5)");

            using (IUdTransaction transaction = commonUsers.Edit(Enumerable.Range(1, 1200).ToDictionary(id => id, id => (IUdContext)Device(id)), 12, null))
                transaction.Commit();

            Assert.Equal("12:1500 13:5", Rows("SELECT [IdDev], [IdFec] FROM [DeviceFunction] ORDER BY [IdDev]"));
        }

        /// <summary>
        /// Taking door group 2 from user 12 of panel 5 removes the membership and, with nothing left, the shared user
        /// record; the group's other member stays.
        /// </summary>
        [Fact]
        public void RemovingTheLastDoorGroupRemovesTheRecord()
        {
            commonUsers.UpdatePrivilege(Device(5), 12, 2, 2, null);

            Assert.Equal("101 102 103", Rows("SELECT [x_id] FROM [t_property] ORDER BY [x_id]"));
            Assert.Equal("41:101 42:102 40:103", Rows("SELECT [privilege_id], [user_id] FROM [securitymodule_commonuserdoorgroup_user] ORDER BY [user_id]"));
        }

        /// <summary>
        /// User 1 (the master user) may only join user group 1: joining group 2 is refused and nothing is written.
        /// </summary>
        [Fact]
        public void MasterUserJoinsOnlyTheMasterGroup()
        {
            Execute("INSERT INTO [t_property] ([x_id], [c_object_id], [c_property_id]) VALUES (104, 5, 1)",
                "INSERT INTO [securitymodule_commonusergroup_port] ([id], [port_index], [config_index]) VALUES (50, 5, 2)");

            var error = Assert.Throws<NotSupportedException>(() => commonUsers.UpdatePrivilege(Device(5), 1, 1, 2, new NoData()));

            Assert.Equal("Master user only can be assigned to master level.", error.Message);
            Assert.Equal("", Rows("SELECT [user_id] FROM [securitymodule_commonusergroup_user]"));
        }

        /// <summary>
        /// User 20 of panel 5 (record 105) joins door group 2 (group 40): the record is the member, the group its
        /// privilege (the positional insert took them the other way round).
        /// </summary>
        [Fact]
        public void AddingADoorGroupMakesTheRecordItsMember()
        {
            Execute("INSERT INTO [t_property] ([x_id], [c_object_id], [c_property_id]) VALUES (105, 5, 20)");

            commonUsers.UpdatePrivilege(Device(5), 20, 2, 2, new NoData());

            Assert.Equal("40:105", Rows("SELECT [privilege_id], [user_id] FROM [securitymodule_commonuserdoorgroup_user] WHERE [user_id] = 105 OR [privilege_id] = 105"));
        }

        /// <summary>
        /// Assigning the shared users to panel 5 first reads the panel's duress mode, code length and model by its
        /// hidden query (036 PanelLoader, StringTable 908861342), and stops there.
        /// </summary>
        [Fact]
        public void AssignStopsAtThePanelLoadersHiddenQuery()
        {
            var error = Assert.ThrowsAny<DbException>(() => commonUsers.AssignInstance(Device(5), false, new Dictionary<int, IUdCommonUserData>(), null));

            Assert.Contains("#908861342", error.Message);
        }

        /// <summary>
        /// Listing all privileges of shared user 12 on panels 5 and 6 (the panels' contexts over the plug-in class)
        /// describes each access level by its card identification format: level 3 of panel 5, and the public level 0,
        /// which panel 6 has, for the first panel with it.
        /// </summary>
        [Fact]
        public void AllPrivilegesAreDescribedByTheirCardFormats()
        {
            Execute("INSERT INTO [DEVICE] ([ID_DEVICE], [TACCESSLEVEL], [ID_CARDIDENTIFICATIONFORMAT]) VALUES (5, 3, 7), (6, 0, 1)");

            var privileges = commonUsers.LoadPrivileges(new Dictionary<int, IUdContext> { { 5, new Panel(database, 5, true) }, { 6, Device(6) } }, 12, true);

            Assert.Equal(new[] { "7:5", "1:6" }, privileges.Select(privilege => privilege.PrivilegeIndexDescription + ":" + privilege.DeviceIdentifier));
        }

        /// <summary>
        /// Listing the privileges shared user 12 holds on panels 5 and 6 gives only its own access level 3 of panel 5,
        /// not panel 6's level 4, which it doesn't hold.
        /// </summary>
        [Fact]
        public void SelectedPrivilegesAreTheUsersOwn()
        {
            Execute("INSERT INTO [DEVICE] ([ID_DEVICE], [TACCESSLEVEL], [ID_CARDIDENTIFICATIONFORMAT]) VALUES (5, 3, 7), (6, 4, 1)",
                "INSERT INTO [CDH_UCOM_PRIVILEGE] ([ID_USER_COMMON], [TACCESSLEVEL]) VALUES (12, 3)");

            var privileges = commonUsers.LoadPrivileges(new Dictionary<int, IUdContext> { { 5, new Panel(database, 5, true) }, { 6, Device(6) } }, 12, false);

            Assert.Equal(new[] { "7:5" }, privileges.Select(privilege => privilege.PrivilegeIndexDescription + ":" + privilege.DeviceIdentifier));
        }
    }

    /// <summary>
    /// The ZENBEZA plug-in (040) as the programs load it: 069's PluginScanner scans bin/ZENBEZA.Plugin.dll in a domain
    /// of its own against the application database's PLUGIN_SCRIPTS row and builds the plug-in class, whose services
    /// pass its checks (a probe plug-in; its display name is the resource key, the family's text table not being in
    /// the tree): the scanner returns its loader. Behind it the manager's device creation stops at the type maker's
    /// hidden XPath (PluginTests).
    /// </summary>
    public sealed class PluginClassTests : IDisposable
    {
        private readonly ApplicationDatabase database = new ApplicationDatabase();

        public void Dispose() => database.Dispose();

        private sealed class Log : MarshalByRefObject, IUdFailureLog
        {
            internal readonly List<string> Lines = new List<string>();

            public bool LogOn => true;

            public void Write(string message) => Lines.Add(message);
        }

        [Fact]
        public void ScannerBuildsThePluginClass()
        {
            var log = new Log();

            PluginDataLoader loader = Assert.Single(database.ScanPlugin("ZENBEZA.Plugin.dll", log));

            Assert.Empty(log.Lines);
            Assert.Equal("ZENBEZA.Plugin.ZENBEZAPanelPlugin", loader.FullTypeName);
            Assert.Equal(new Guid("1739A7BD-4A8E-4D51-9202-818E54696662"), loader.Class);
            Assert.Equal(new Guid("00BA7A7E-8E20-4bba-BD3F-2A54CEFCB958"), loader.ProbeFamilly);
        }
    }
}
