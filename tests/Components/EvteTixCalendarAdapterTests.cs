using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Diagnostics;
using System.IO;
using System.Linq;
using UdPluginApi.Utilities;
using Xunit;
using ApiSchedule = Components.Api.Models.Schedule;
using ApiTimeFrame = Components.Api.Models.TimeFrame;

namespace Tests.Components
{
    /// <summary>
    /// 012's calendar adapter (CalendarEventService) on the SQL Server stand-in with the plug-in's
    /// setup tables (050 Scripts/1.0.sql). Its constructor stops at the panel's type definitions
    /// (hidden), so the stores it hands 033's calls to are run as it joins them.
    /// </summary>
    public sealed class EvteTixCalendarAdapterTests : IDisposable
    {
        private readonly string folder = Path.Combine(Path.GetTempPath(), "EvteTixCalendar" + Guid.NewGuid().ToString("N"));
        private readonly DbConnection connection;

        private sealed class NoLog : IUdFailureLog
        {
            public bool LogOn => false;

            public void Write(string message)
            {
            }
        }

        public EvteTixCalendarAdapterTests()
        {
            Directory.CreateDirectory(folder);
            string database = Path.Combine(folder, "EvteTix.db");
            string script = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "..", "..", "050_BraleNixAVDS", "Scripts", "1.0.sql");
            global::Tests.ConfigurationConfig.ApplicationDatabase.CreateStandIn(database, script);
            connection = DbProviderFactories.GetFactory("SqlServerStub").CreateConnection();
            connection.ConnectionString = "Data Source=" + database + ";Initial Catalog=EvteTix";
            connection.Open();
        }

        public void Dispose()
        {
            connection.Dispose();
            Directory.Delete(folder, true);
        }

        [Fact]
        public void AScheduleIsWrittenWithItsSlotsUntilTheHiddenFunctionSqlAndReadBack()
        {
            // null stands for the adapter's ScheduleBuilder2, whose constructor stops at the hidden
            // type definitions; a schedule without actions doesn't use it.
            var store = new ScheduleStore(new NoLog(), 1, connection, null);
            var schedule = new ApiSchedule
            {
                Index = 3, Name = "Office", Active = true, Start = new DateTime(2026, 3, 2), End = new DateTime(2026, 12, 31),
                TimeFrames = new List<ApiTimeFrame> { new ApiTimeFrame { Index = 1, StartTime = 480, EndTime = 1020, Days = new List<int> { 0, 4 } } },
                Actions = new List<global::Components.Api.Models.Action>(),
                SpecialDays = new List<global::Components.Api.Models.SpecialDay>(),
            };

            // InsertSchedule: every action slot is saved with its function, whose SQL is hidden.
            Exception stop = Record.Exception(() => store.WriteData(schedule));
            Assert.Contains("#653535309", stop.Message);

            using (IDbCommand command = connection.CreateCommand())
            {
                // GetSchedules reads the schedule with its slots so, then stops at its function SQL (hidden too).
                var loaded = ScheduleRepository.LoadSchedules(new NoLog(), command, 1).Single();
                Assert.Equal(new object[] { 3, "Office", true }, new object[] { loaded.IdIndex, loaded.Name, loaded.Active });
                var frame = loaded.TimeFrames[0];
                Assert.Equal(new object[] { true, false, true, 480, 1020 }, new object[] { frame.Monday, frame.Tuesday, frame.Friday, frame.StartTime, frame.EndTime });
                Assert.False(loaded.TimeFrames[1].Active);
            }
        }

        [Fact]
        public void SpecialDayCalendarsAreReadGroupedByTheirIndex()
        {
            using (IDbCommand command = connection.CreateCommand())
            {
                command.CommandText = "INSERT INTO active_days (obj_type_idx, subscr_idx, ID_INDEX, ACTIVEDAY, RECURRING) VALUES (@panel, @order, @index, @day, @recurring)";
                foreach (var row in new[] { new object[] { 1, 1, 1, 359, true }, new object[] { 1, 2, 1, 1, false }, new object[] { 1, 3, 2, 100, true }, new object[] { 2, 4, 1, 200, true } })
                {
                    command.Parameters.Clear();
                    string[] names = { "@panel", "@order", "@index", "@day", "@recurring" };
                    for (int i = 0; i < names.Length; i++)
                    {
                        IDbDataParameter parameter = command.CreateParameter();
                        parameter.ParameterName = names[i];
                        parameter.Value = row[i];
                        command.Parameters.Add(parameter);
                    }
                    command.ExecuteNonQuery();
                }
            }

            // GetSpecialDayCalendar of panel 1.
            var calendars = new SpecialDayCalendarRepository(new NoLog(), 1, connection).LoadSpecialDays();

            Assert.Equal(new[] { 1, 2 }, calendars.Select(c => c.Index));
            Assert.Equal(new Dictionary<int, bool> { [359] = true, [1] = false }, calendars[0].DaysRecurrent);
            Assert.Equal(new Dictionary<int, bool> { [100] = true }, calendars[1].DaysRecurrent);
        }
            [Fact]
        public void SavingASpecialDayCalendarDeletesItsOldDaysBeforeWritingTheNewOnes()
        {
            using (IDbCommand command = connection.CreateCommand())
            {
                command.CommandText = "INSERT INTO TB_CALENDAR (DayMonth, IsRecurring, IdCalendar, IdSpecialDay) VALUES ('10', 1, '7', '7')";
                command.ExecuteNonQuery();

                // SyncSpecialDays: the DELETE binds the parameter it names, then the new days go to
                // SCHE_CALENDAR, which 050's script doesn't create.
                var stored = new List<RecurrenceRule> { new RecurrenceRule(new KeyValuePair<int, bool>(10, true)) };
                var device = new List<RecurrenceRule> { new RecurrenceRule(new KeyValuePair<int, bool>(20, false)) };
                Exception stop = Record.Exception(() => SpecialDayRepository.SyncSpecialDays(command, 1, 7, stored, device));
                Assert.Contains("SCHE_CALENDAR", stop.Message);

                command.Parameters.Clear();
                command.CommandText = "SELECT COUNT(*) FROM TB_CALENDAR";
                Assert.Equal(0, Convert.ToInt32(command.ExecuteScalar()));
            }
        }
    }
}
