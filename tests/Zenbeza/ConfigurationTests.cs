using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using UdPluginApi.Utilities;
using Xunit;
using ZENBEZA.PanelManager;

namespace Tests.Zenbeza
{
    /// <summary>
    /// 036's configuration editors (ZENBEZA.ConfigurationControl) on the SQL Server stand-in with
    /// the family's setup script (059 Scripts/1.0.sql). The dialogs are made as their editors
    /// make them.
    /// </summary>
    public sealed class ConfigurationTests : IDisposable
    {
        private readonly string folder = Path.Combine(Path.GetTempPath(), "ZenbezaConfiguration" + Guid.NewGuid().ToString("N"));
        private readonly IDbConnection connection;

        private sealed class FailureLog : IUdFailureLog
        {
            public bool LogOn => false;
            public void Write(string message) { }
        }

        public ConfigurationTests()
        {
            Directory.CreateDirectory(folder);
            string database = Path.Combine(folder, "Zenbeza.db");
            string script = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "..", "..", "059_ZENBEZA", "Scripts", "1.0.sql");
            global::Tests.ConfigurationConfig.ApplicationDatabase.CreateStandIn(database, script);
            DbConnection opened = DbProviderFactories.GetFactory("SqlServerStub").CreateConnection();
            opened.ConnectionString = "Data Source=" + database + ";Initial Catalog=ZENBEZA";
            opened.Open();
            connection = opened;
        }

        public void Dispose()
        {
            connection.Dispose();
            Directory.Delete(folder, true);
        }

        private void Execute(string sql)
        {
            using (IDbCommand command = connection.CreateCommand())
            {
                command.CommandText = sql;
                command.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// The single-value editor's dialog (SingleSelectDialog, a DevicePropertyDialog) opens on a
        /// stored panel: it reads the panel and its model's variant from the definition file, then
        /// stops at the type maker's hidden XPath (070 XmlConfigLoader, StringTable -649232767).
        /// </summary>
        [Fact]
        public void EditorDialogOpensOnTheStoredPanelToTheTypeMakersHiddenXPath()
        {
            Execute("INSERT INTO [Region.Panel] (panelName, regionIndex, regionId) VALUES ('Panel', 1, 7)");
            Execute("INSERT INTO [panel] (panelid, panelModel, panelFwVersion, panelSerialNumber, panelLanguage, panelZoneScheme, panelWithXtdMode, panelWithOsdpSupport) VALUES (7, 'ATS1700', 'RTM_4.1.0', '123', 0, 0, 0, 0)");
            Type dialog = Assembly.Load("ZENBEZA.ConfigurationControl").GetType("SingleSelectDialog", true);
            using (IDbCommand command = connection.CreateCommand())
            {
                var error = Assert.Throws<TargetInvocationException>(() => Activator.CreateInstance(dialog,
                    BindingFlags.Instance | BindingFlags.NonPublic, null, new object[] { new FailureLog(), 7, 7, 0, command, null }, null));
                Assert.IsType<System.Xml.XPath.XPathException>(error.InnerException);
                Assert.Contains("XmlConfigLoader", error.InnerException.StackTrace);
            }
        }

        /// <summary>
        /// A restore's template version is checked against the definition file's variants: the
        /// family's database version is supported, an older defined one is not, and a number that
        /// is no protocol version is refused as unknown.
        /// </summary>
        [Fact]
        public void TemplateVersionIsCheckedAgainstTheDefinitionFile()
        {
            Assert.Null(PanelManager.CheckSupportedTemplateVersion("4001"));
            Assert.IsType<FileLoadException>(PanelManager.CheckSupportedTemplateVersion("3002"));
            Assert.IsType<FileLoadException>(PanelManager.CheckSupportedTemplateVersion("17"));
        }

        /// <summary>
        /// A special day as the function-schedule builder stores it (FunctionScheduleBuilder.SaveSpecialDay's
        /// insert, its key left to the database) gets a key, so the calendar adapter's special-day store
        /// (SpecialDayStore) saves its days and reads them back.
        /// </summary>
        [Fact]
        public void StoredSpecialDayKeepsItsCalendarDays()
        {
            using (IDbCommand command = connection.CreateCommand())
            {
                ZalvaRel.Configuration.DBMgr.InsertSingle(command, new ZENBEZA.ConfigurationControl.ExternalCalendar.ScheSpecialDay { IdPanel = 7, IdIndex = 3, Name = "Holidays" });
            }
            object store = Activator.CreateInstance(Assembly.Load("ZENBEZA.ConfigurationControl").GetType("SpecialDayStore", true), new FailureLog(), 7, connection);
            var calendar = new global::Components.Api.Models.SpecialDayCalendar(3, new Dictionary<int, bool> { { 40, true }, { 41, false } });

            Assert.True((bool)store.GetType().GetMethod("ModifySpecialDayCalendar").Invoke(store, new object[] { calendar }));
            var read = (List<global::Components.Api.Models.SpecialDayCalendar>)store.GetType().GetMethod("GetSpecialDayCalendar").Invoke(store, null);
            Assert.Equal(3, Assert.Single(read).Index);
            Assert.Equal(calendar.DaysRecurrent, read[0].DaysRecurrent);
        }

        /// <summary>
        /// The schedule editor's schedule-entity query (the one its command callback sets on the dialog's
        /// command, with the door group's count as its limit) reads the family's schedule time frames.
        /// </summary>
        [Fact]
        public void ScheduleEditorsEntityQueryReadsTheFamilysTimeFrames()
        {
            Execute("INSERT INTO [TimeFrame] (IdSchedule, IdType, Active) VALUES ('1', 1, 1)");
            Execute("INSERT INTO [TimeFrame] (IdSchedule, IdType, Active) VALUES ('1', 2, 1)");
            var query = (string)Assembly.Load("ZENBEZA.ConfigurationControl").GetType("SqlQueries", true).GetField("SelectScheduleEntitiesLimitSql", BindingFlags.Static | BindingFlags.NonPublic).GetValue(null);

            using (IDbCommand command = connection.CreateCommand())
            {
                command.CommandText = query;
                IDbDataParameter limit = command.CreateParameter();
                limit.ParameterName = "@Limit";
                limit.Value = 1;
                command.Parameters.Add(limit);
                using (IDataReader reader = command.ExecuteReader())
                {
                    Assert.True(reader.Read());
                    Assert.Equal(1, Convert.ToInt32(reader["IdType"]));
                    Assert.False(reader.Read());
                }
            }
        }
    }
}
