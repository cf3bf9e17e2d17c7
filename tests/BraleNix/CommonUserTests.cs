extern alias BraleNixConfiguration;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using UdPluginApi.Framework;
using UdPluginApi.Framework.Context;
using UdPluginApi.Utilities;
using UdPluginApi.Utilities.CommonUsers;
using Xunit;
using ZalvaRel.IoC;
using ApplicationDatabase = Tests.ConfigurationConfig.ApplicationDatabase;
using CommonUserAddDoorGroup = BraleNixConfiguration::BraleNix.ConfigurationControl.Helpers.CommonUsers.CommonUserAddDoorGroup;
using CommonUserDelete = BraleNixConfiguration::BraleNix.ConfigurationControl.Helpers.CommonUsers.CommonUserDelete;
using CommonUsersLoadSelectedPrivileges = BraleNixConfiguration::BraleNix.ConfigurationControl.Helpers.CommonUsers.CommonUsersLoadSelectedPrivileges;
using CommonUserUpdate = BraleNixConfiguration::BraleNix.ConfigurationControl.Helpers.CommonUsers.CommonUserUpdate;
using CommonUserRemoveDoorGroup = BraleNixConfiguration::BraleNix.ConfigurationControl.Helpers.CommonUsers.CommonUserRemoveDoorGroup;
using CommonUserRemoveUserGroup = BraleNixConfiguration::BraleNix.ConfigurationControl.Helpers.CommonUsers.CommonUserRemoveUserGroup;

namespace BraleNix.Tests
{
    /// <summary>
    /// Users shared between panels, through 004's common-user helpers on the SQL Server stand-in with the family's setup
    /// script (051 Scripts/1.0.sql). Shared user record 100 is user 12 of panel 5 (DEF_CON), record 101 the same user on
    /// panel 6; door group 40 is privilege 2 of panel 5.
    /// </summary>
    public sealed class CommonUserTests : IDisposable, IUdDbConnectionFactory, IUdContext, IUdPocketCipher, IUdContextInfo
    {
        private readonly string folder = Path.Combine(Path.GetTempPath(), "BraleNixCommonUsers" + Guid.NewGuid().ToString("N"));
        private readonly string database;

        public CommonUserTests()
        {
            Directory.CreateDirectory(folder);
            database = Path.Combine(folder, "BraleNix.db");
            string script = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "..", "..", "051_BraleNixA", "Scripts", "1.0.sql");
            global::Tests.ConfigurationConfig.ApplicationDatabase.CreateStandIn(database, script);
            Execute("INSERT INTO [DEF_CON] ([ID], [PANEL_ID], [DEVICE_NO]) VALUES (100, 5, 12), (101, 6, 12)",
                "INSERT INTO [DevComPrivilegeReaderGroup] ([ID_DEVCOMPRIVILEGE], [ID_DOORTIMEGROUP], [ID_DEVICE]) VALUES (2, 40, 5), (100, 40, 5), (101, 40, 6)");
        }

        public void Dispose() => Directory.Delete(folder, true);

        public IDbConnection CreateConnection()
        {
            DbConnection connection = DbProviderFactories.GetFactory("SqlServerStub").CreateConnection();
            connection.ConnectionString = "Data Source=" + database + ";Initial Catalog=BraleNixASetup";
            connection.Open();
            return connection;
        }

        public object GetService(Type serviceType) => serviceType.IsInstanceOfType(this) ? this : null;
        public byte[] EncryptData(string plaintext) => Encoding.UTF8.GetBytes(plaintext);
        public string DecryptData(byte[] encryptedData) => Encoding.UTF8.GetString(encryptedData);
        public int DeviceIdentifier => 5;
        public string GetDeviceDescription(bool full) => "panel 5";

        private sealed class NoData : IUdCommonUserData
        {
            public object GetProperty(bool custom, int id) => null;
        }

        private void Execute(params string[] statements)
        {
            using (IDbConnection connection = CreateConnection())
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
            using (IDbConnection connection = CreateConnection())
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
        /// Taking door group privilege 2 of panel 5 from user 12 removes the user's door group there, marks the user for
        /// writing to panel 5, and, with no group left, deletes the user's record on panel 5; panel 6 keeps its own.
        /// </summary>
        [Fact]
        public void RemovingTheLastDoorGroupDeletesTheUsersRecordOnThatPanel()
        {
            new CommonUserRemoveDoorGroup(5, this, 12, 2).Execute();

            Assert.Equal("2:40:5 101:40:6", Rows("SELECT * FROM [DevComPrivilegeReaderGroup] ORDER BY [ID_DEVCOMPRIVILEGE]"));
            Assert.Equal("101", Rows("SELECT [ID] FROM [DEF_CON]"));
            Assert.Equal("5:12", Rows("SELECT [ID_DEVICE], [USER_INDEX] FROM [DevComUserUpdate]"));
        }

        /// <summary>
        /// User group 40 is privilege 3 of panel 5, which user 12 holds: taking it removes the user's user group there
        /// and, with no group left, deletes the user's record on panel 5; panel 6 keeps its own.
        /// </summary>
        [Fact]
        public void RemovingTheLastUserGroupDeletesTheUsersRecordOnThatPanel()
        {
            Execute("DELETE FROM [DevComPrivilegeReaderGroup] WHERE [ID_DEVCOMPRIVILEGE] = 100",
                "INSERT INTO [DevComPrivilegeGroup] ([ID_DEVCOMPRIVILEGE], [ID_PRIV_USER], [ID_DEVICE_UD6]) VALUES (3, 40, 5), (100, 40, 5)");

            new CommonUserRemoveUserGroup(5, this, 12, 3).Execute();

            Assert.Equal("3:40:5", Rows("SELECT * FROM [DevComPrivilegeGroup]"));
            Assert.Equal("101", Rows("SELECT [ID] FROM [DEF_CON]"));
            Assert.Equal("5:12", Rows("SELECT [ID_DEVICE], [USER_INDEX] FROM [DevComUserUpdate]"));
        }

        /// <summary>
        /// Giving a door group starts with the panel's door group at the privilege index, whose query is a hidden string
        /// (StringTable.bdb(-1942077089)): the job stops there and writes nothing.
        /// </summary>
        [Fact]
        public void AddingADoorGroupStopsAtTheHiddenDoorGroupQuery()
        {
            var error = Assert.ThrowsAny<DbException>(() => new CommonUserAddDoorGroup(5, this, null, 12, null, 2).Execute());

            Assert.Contains("unrecognized token: \"#\"", error.Message);
            Assert.Equal("", Rows("SELECT * FROM [DevComUserUpdate]"));
        }

        /// <summary>
        /// Shared user 1 must keep a card: an edit of it without one is refused before anything is checked or written.
        /// </summary>
        [Fact]
        public void UserOneCantBeEditedWithoutACard()
        {
            var devices = new Dictionary<int, IUdContext> { { 5, this } };

            var error = Assert.Throws<ArgumentException>(() => new CommonUserUpdate(devices, 1, new NoData()).Execute());

            Assert.Equal("strEmptyCommonUserCard", error.Message);
            Assert.Equal("", Rows("SELECT * FROM [DevComUserUpdate]"));
        }

        /// <summary>
        /// Shared user 1 belongs to no user group: removing one from it is refused before anything is read.
        /// </summary>
        [Fact]
        public void UserOneHasNoUserGroupToRemove()
        {
            var error = Assert.Throws<NotSupportedException>(() => new CommonUserRemoveUserGroup(5, this, 1, 2).Execute());

            Assert.Equal("Common ID 1 hasn't assigned to any group.", error.Message);
            Assert.Equal("100 101", Rows("SELECT [ID] FROM [DEF_CON] ORDER BY [ID]"));
        }

        /// <summary>
        /// The plug-in class's common users detach panel 5 (this context), whose shared range starts at user 10: the
        /// range is cleared and its shared users' records and group memberships go; the panel's own door group
        /// (privilege 2) and panel 6's shared user stay.
        /// </summary>
        [Fact]
        public void ThePluginsCommonUsersDetachAPanel()
        {
            Execute("INSERT INTO [DevComUserRange] ([ID_DEVICE], [MIN_USER_NO]) VALUES (5, 10)");
            using (var host = new ApplicationDatabase())
            {
                IServiceProvider plugin = new BraleNixAPlugin.BraleNixAPanelPlugin(IocBuilder.Create()
                    .RegisterInstance<IUdEnvironmentInfo>(host).RegisterInstance<IUdFailureLog>(host).RegisterInstance<IUdDbConnectionFactory>(this).ToServiceProvider());

                ((IUdCommonUsers)plugin.GetService(typeof(IUdCommonUsers))).DetachInstance(this);
            }

            Assert.Equal("5:", Rows("SELECT [ID_DEVICE], [MIN_USER_NO] FROM [DevComUserRange]"));
            Assert.Equal("101", Rows("SELECT [ID] FROM [DEF_CON]"));
            Assert.Equal("2:40:5 101:40:6", Rows("SELECT * FROM [DevComPrivilegeReaderGroup] ORDER BY [ID_DEVCOMPRIVILEGE]"));
        }

        /// <summary>
        /// Deleting shared user 12 on panels 5 and 6 takes its door groups on both and marks it for writing to both, once
        /// the caller commits the transaction it hands back.
        /// </summary>
        [Fact]
        public void DeletingASharedUserTakesItsGroupsOnEveryPanel()
        {
            var devices = new Dictionary<int, IUdContext> { { 5, this }, { 6, this } };

            using (var transaction = new CommonUserDelete(devices, 12).Execute())
                transaction.Commit();

            Assert.Equal("2:40:5", Rows("SELECT * FROM [DevComPrivilegeReaderGroup]"));
            Assert.Equal("5:12 6:12", Rows("SELECT [ID_DEVICE], [USER_INDEX] FROM [DevComUserUpdate] ORDER BY [ID_DEVICE]"));
        }

        /// <summary>
        /// User 12's privileges: door group privilege 2 of panel 5, whose door group its record there holds; panel 6 has
        /// no privileges of its own and is skipped.
        /// </summary>
        [Fact]
        public void ASharedUsersPrivilegesAreThoseOfItsPanelsGroups()
        {
            var devices = new Dictionary<int, IUdContext> { { 5, this }, { 6, this } };

            var privileges = new CommonUsersLoadSelectedPrivileges(devices, 12).Execute().ToList();

            Assert.Equal("5:2:2", string.Join(" ", privileges.Select(p => p.DeviceIdentifier + ":" + p.PrivilegeIndex + ":" + p.PrivilegeType)));
        }
    }
}
