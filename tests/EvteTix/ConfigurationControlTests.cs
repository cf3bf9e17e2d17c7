using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Diagnostics;
using System.IO;
using Components.Api.Infrastructure;
using global::EvteTix.ConfigurationControl.Schedules.Entities;
using UdPluginApi.Utilities;
using Xunit;

namespace Tests.EvteTix
{
    /// <summary>
    /// EvteTix configuration editor (012): the calendar editor's adapter to 033's calendar on the
    /// SQL Server stand-in with the plug-in's setup tables (050 Scripts/1.0.sql), a barrier's lines
    /// beside the lift cars, and the schedule editor's time-frame overlap check.
    /// </summary>
    public sealed class ConfigurationControlTests : IDisposable
    {
        private readonly string folder = Path.Combine(Path.GetTempPath(), "EvteTixConfig" + Guid.NewGuid().ToString("N"));
        private readonly string database;

        private sealed class NoLog : IUdFailureLog
        {
            public bool LogOn => false;

            public void Write(string message)
            {
            }
        }

        public ConfigurationControlTests()
        {
            Directory.CreateDirectory(folder);
            database = Path.Combine(folder, "EvteTix.db");
            string script = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "..", "..", "050_BraleNixAVDS", "Scripts", "1.0.sql");
            global::Tests.ConfigurationConfig.ApplicationDatabase.CreateStandIn(database, script);
        }

        public void Dispose()
        {
            Directory.Delete(folder, true);
        }

        [Fact]
        public void CalendarAdapterStopsAtThePanelsProtocolQueryTheSetupHasNoTableFor()
        {
            using (DbConnection connection = DbProviderFactories.GetFactory("SqlServerStub").CreateConnection())
            {
                connection.ConnectionString = "Data Source=" + database + ";Initial Catalog=EvteTix";
                connection.Open();

                // What ContextMenuActions.ShowExternalCalendarEditor builds before handing it to 033's calendar:
                // its device lists come from Panels.Protocol and SQL Server procedures (B_GetEventZones_sl, ...),
                // which no setup script holds.
                Exception stop = Record.Exception(() => { IMINETECCalendarEvent events = new CalendarEventService(new NoLog(), 1, null, connection, false); });

                Assert.NotNull(stop);
                Assert.Contains("Panels", stop.Message);
            }
        }

        /// <summary>
        /// A new barrier's door line (ConfigServiceExtra.InitializeBarriers asks the door converter)
        /// is offered where the lifts' groups leave it free: the family's lift table declares the
        /// cars (car 3 on board 2 for barrier 9), and a car's own line is taken.
        /// </summary>
        [Fact]
        public void BarrierDoorLineIsOfferedBesideItsLiftCarsLine()
        {
            using (DbConnection connection = DbProviderFactories.GetFactory("SqlServerStub").CreateConnection())
            {
                connection.ConnectionString = "Data Source=" + database + ";Initial Catalog=EvteTix";
                connection.Open();
                using (IDbCommand command = connection.CreateCommand())
                {
                    command.CommandText = "INSERT INTO HW_LIFT_DECLARATION (car_num, door_num, local) VALUES (3, 2, '9')";
                    command.ExecuteNonQuery();
                }

                Assert.True(new RangeChoiceConverter.DoorConverter().HasMatchingEntry(1, 9, 4, connection));
                Assert.False(new RangeChoiceConverter.DoorConverter().HasMatchingEntry(1, 9, 3, connection));
            }
        }

        [Fact]
        public void TimeFramesSharingAnHourOnADayOverlapButBackToBackFramesDoNot()
        {
            var schedule = new Schedule();
            schedule.SetTimeFrames(new List<TimeFrame>
            {
                new TimeFrame { TimeFrameId = 1, Active = true, StartTime = 8, EndTime = 12, Monday = true },
                new TimeFrame { TimeFrameId = 2, Active = true, StartTime = 12, EndTime = 14, Monday = true },
            }, false);

            // The check the time-frame validator refuses a start or stop change with.
            Assert.False(schedule.AreDaysOverlap(null));
            Assert.True(schedule.AreDaysOverlap(s => { s.GetTimeFrameById(2).StartTime = 11; return s; }));
            Assert.False(schedule.AreDaysOverlap(s => { s.GetTimeFrameById(2).StartTime = 11; s.GetTimeFrameById(2).Monday = false; s.GetTimeFrameById(2).Tuesday = true; return s; }));
            // The change was tried on a copy.
            Assert.Equal(12, schedule.GetTimeFrameById(2).StartTime);
        }
    }
}
