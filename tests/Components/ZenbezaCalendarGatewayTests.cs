using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using UdPluginApi.Utilities;
using Xunit;
using ApiSchedule = Components.Api.Models.Schedule;
using ApiTimeFrame = Components.Api.Models.TimeFrame;

namespace Tests.Components
{
    /// <summary>
    /// 036's calendar adapter (CalendarEventGateway) on the SQL Server stand-in with ZENBEZA's setup
    /// script (059 Scripts/1.0.sql) and the schedule table its store writes ({ModelName}_Schedules,
    /// which no script creates). Its constructor stops at the panel's type definitions (hidden), so
    /// the schedule store it hands 033's calls to (ScheduleService) is run as it joins it.
    /// </summary>
    public sealed class ZenbezaCalendarGatewayTests : IDisposable
    {
        private readonly string folder = Path.Combine(Path.GetTempPath(), "ZenbezaCalendar" + Guid.NewGuid().ToString("N"));
        private readonly DbConnection connection;
        private readonly object store;

        private sealed class NoLog : IUdFailureLog
        {
            public bool LogOn => false;

            public void Write(string message)
            {
            }
        }

        public ZenbezaCalendarGatewayTests()
        {
            Directory.CreateDirectory(folder);
            string database = Path.Combine(folder, "Zenbeza.db");
            string script = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "..", "..", "059_ZENBEZA", "Scripts", "1.0.sql");
            global::Tests.ConfigurationConfig.ApplicationDatabase.CreateStandIn(database, script);
            connection = DbProviderFactories.GetFactory("SqlServerStub").CreateConnection();
            connection.ConnectionString = "Data Source=" + database + ";Initial Catalog=ZENBEZA";
            connection.Open();
            using (IDbCommand command = connection.CreateCommand())
            {
                command.CommandText = "CREATE TABLE [ZENBEZA_Schedules] ([IdSchedule] [int] IDENTITY(1,1) PRIMARY KEY, [IdPanel] [int], [IdIndex] [int], [Name] [nvarchar](255), "
                    + "[Description] [nvarchar](255), [Filter] [int] NULL, [StartDate] [datetime], [EndDate] [datetime], [Active] [bit])";
                command.ExecuteNonQuery();
            }
            // null stands for the gateway's FunctionScheduleBuilder, whose constructor stops at the
            // hidden type definitions; a schedule without actions doesn't use it.
            Type type = Assembly.Load("ZENBEZA.ConfigurationControl").GetType("ScheduleService", true);
            store = Activator.CreateInstance(type, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null,
                new object[] { new NoLog(), 1, connection, null }, null);
        }

        public void Dispose()
        {
            connection.Dispose();
            Directory.Delete(folder, true);
        }

        private object Call(string method, params object[] arguments)
        {
            try
            {
                return store.GetType().GetMethod(method).Invoke(store, arguments);
            }
            catch (TargetInvocationException error)
            {
                throw error.InnerException;
            }
        }

        [Fact]
        public void InsertScheduleWritesTheScheduleRowThenStopsAtTheGivenUpsertOfItsFirstTimeFrame()
        {
            var schedule = new ApiSchedule
            {
                Index = 3, Name = "Office", Active = true, Start = new DateTime(2026, 3, 2), End = new DateTime(2026, 12, 31),
                TimeFrames = new List<ApiTimeFrame> { new ApiTimeFrame { Index = 1, StartTime = 480, EndTime = 1020, Days = new List<int> { 0, 4 } } },
                Actions = new List<global::Components.Api.Models.Action>(),
                SpecialDays = new List<global::Components.Api.Models.SpecialDay>(),
            };

            // InsertSchedule: the schedule row is inserted, then each time frame is saved with the
            // given "UPDATE OR INSERT … MATCHING" (Firebird's upsert), which the stand-in can't run.
            Exception stop = Record.Exception(() => Call("Save", schedule));
            Assert.Contains("syntax error", stop.Message);

            using (IDbCommand command = connection.CreateCommand())
            {
                command.CommandText = "SELECT IdPanel, IdIndex, Name, Active FROM ZENBEZA_Schedules";
                using (IDataReader reader = command.ExecuteReader())
                {
                    Assert.True(reader.Read());
                    Assert.Equal(new object[] { 1L, 3L, "Office", true }, new object[] { Convert.ToInt64(reader[0]), Convert.ToInt64(reader[1]), reader[2], Convert.ToBoolean(reader[3]) });
                }
            }
        }

        [Fact]
        public void GetSchedulesStopsAtTheQueryCatalogueAndDeleteScheduleAtItsHiddenSql()
        {
            // GetSchedules reads the panel's schedules (none), then their functions, whose query the
            // catalogue doesn't hold (its SQL is in no part).
            var missing = Assert.Throws<KeyNotFoundException>(() => Call("LoadSchedules"));
            Assert.Contains("Select_IdPanel_Idfunc_Window", missing.Message);

            // DeleteSchedule: its SQL is hidden (StringTable 908879402).
            Exception stop = Record.Exception(() => Call("DeleteSchedule", 3));
            Assert.Contains("#908879402", stop.Message);
        }
    }
}
