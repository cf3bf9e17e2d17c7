extern alias BraleNixConfiguration;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.IO;
using System.Linq;
using Components.Api.Models;
using UdPluginApi.Utilities;
using Xunit;
using Components.Api.Infrastructure;
using BraleNixCalendarEvents = BraleNixConfiguration::CalendarEventService;
using BraleNixSpecialDays = BraleNixConfiguration::SpecialDayCalendarRepository;

namespace BraleNix.Tests
{
    /// <summary>
    /// The configuration tree's calendar editor (004 ConfigService's SHOW_EXTERNAL_EDITOR action, ContextMenuActions and
    /// its CalendarEventService) on the SQL Server stand-in with the family's setup script (051 Scripts/1.0.sql).
    /// </summary>
    public sealed class CalendarTests : IDisposable
    {
        private readonly string folder = Path.Combine(Path.GetTempPath(), "BraleNixCalendar" + Guid.NewGuid().ToString("N"));
        private readonly DbConnection connection;

        public CalendarTests()
        {
            Directory.CreateDirectory(folder);
            string database = Path.Combine(folder, "BraleNix.db");
            string script = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "..", "..", "051_BraleNixA", "Scripts", "1.0.sql");
            global::Tests.ConfigurationConfig.ApplicationDatabase.CreateStandIn(database, script);
            connection = DbProviderFactories.GetFactory("SqlServerStub").CreateConnection();
            connection.ConnectionString = "Data Source=" + database + ";Initial Catalog=BraleNix";
            connection.Open();
        }

        public void Dispose()
        {
            connection.Dispose();
            Directory.Delete(folder, true);
        }

        private sealed class NoLog : IUdFailureLog
        {
            public bool LogOn => false;

            public void Write(string message)
            {
            }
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
        /// The menu action (ContextMenuActions.ShowExternalCalendarEditor) builds the calendar service before it opens
        /// 033's calendar (whose WPF half Mono can't load): its schedule lists read the panel's protocol (Panels) and
        /// device procedures (B_GetEventZones_sl, ...), which no setup script holds, so it stops there, as EvteTix's does.
        /// </summary>
        [Fact]
        public void CalendarEditorStopsAtThePanelsProtocolQuery()
        {
            Exception stop = Record.Exception(() => { IMINETECCalendarEvent events = new BraleNixCalendarEvents(new NoLog(), 7, null, connection, false); });

            Assert.NotNull(stop);
            Assert.Contains("Panels", stop.Message);
        }

        /// <summary>
        /// The special-day calendars the editor shows are the panel's named special days with their calendar days; a
        /// changed calendar replaces the stored days, then stops where the changed days' device records are cleared
        /// (DeviceDataCleaner's DELETE, built with 070's hidden keywords), so the save reports false.
        /// </summary>
        [Fact]
        public void SpecialDayCalendarIsReadAndItsNewDaysStoredBeforeTheHiddenDeviceClear()
        {
            Execute("INSERT INTO SCHE_SPECIALDAYS (ID_PANEL, ID_INDEX, SPECIALDAY_NAME) VALUES (7, 3, 'Holidays')");
            Execute("INSERT INTO SCHE_SPECIALDAYS (ID_PANEL, ID_INDEX, SPECIALDAY_NAME) VALUES (8, 3, 'Other panel')");
            Execute("INSERT INTO SCHE_CALENDAR (ID_SPECIALDAY, DAYTYPE, ACTIVEDAY, RECURRING) VALUES (1, 0, 359, 1)");
            Execute("INSERT INTO SCHE_CALENDAR (ID_SPECIALDAY, DAYTYPE, ACTIVEDAY, RECURRING) VALUES (1, 0, 1, 0)");
            var repository = new BraleNixSpecialDays(new NoLog(), 7, connection);

            SpecialDayCalendar calendar = repository.LoadSpecialDays().Single();
            Assert.Equal(3, calendar.Index);
            Assert.Equal(new[] { 1, 359 }, calendar.DaysRecurrent.Keys.OrderBy(day => day).ToArray());
            Assert.True(calendar.DaysRecurrent[359]);

            calendar.DaysRecurrent.Remove(1);
            calendar.DaysRecurrent[61] = false;
            Assert.False(repository.TrySave(calendar));

            SpecialDayCalendar stored = repository.LoadSpecialDays().Single();
            Assert.Equal(new[] { 61, 359 }, stored.DaysRecurrent.Keys.OrderBy(day => day).ToArray());
        }
    }
}
