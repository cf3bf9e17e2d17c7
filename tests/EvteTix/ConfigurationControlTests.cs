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

        // Faults of 012's files that a run shows.

        private sealed class Database : UdPluginApi.Framework.IUdDbConnectionFactory
        {
            private readonly string file;

            internal Database(string file) => this.file = file;

            public IDbConnection CreateConnection()
            {
                DbConnection connection = DbProviderFactories.GetFactory("SqlServerStub").CreateConnection();
                connection.ConnectionString = "Data Source=" + file + ";Initial Catalog=EvteTix";
                connection.Open();
                return connection;
            }
        }

        /// <summary>
        /// Taking user group privilege 2 of panel 7 from shared user 12 marks the panel's device with that user
        /// (BulkParameterUpdater.UpdateInBatches), not with user 1; the group stays, as privilege 41 still holds it.
        /// </summary>
        [Fact]
        public void RemovingAUserGroupMarksThePanelWithThatUser()
        {
            var factory = new Database(database);
            using (IDbConnection connection = factory.CreateConnection())
                foreach (string sql in new[]
                {
                    "INSERT INTO [Device] ([Id], [AttachedID]) VALUES (7, 0), (8, 0)",
                    "INSERT INTO [COMUSER_PRIVILEGE] ([ID_COMUSER_PRIVILEGE], [ID_DEVICE], [PRIVILEGEINDEX]) VALUES (40, 7, 2)",
                    "INSERT INTO [och_ldap] ([id], [subscriber_id], [obj_type_idx]) VALUES (100, 7, 12)",
                    "INSERT INTO [COMUSER_USER_USERGROUP] ([ID_USERGROUP], [ID_COMUSER_PRIVILEGE]) VALUES (100, 40), (100, 41)",
                })
                    using (IDbCommand command = connection.CreateCommand())
                    {
                        command.CommandText = sql;
                        command.ExecuteNonQuery();
                    }

            new global::EvteTix.ConfigurationControl.Helpers.CommonUsers.CommonUserRemoveUserGroup(7, factory, 12, 2).Execute();

            using (IDbConnection connection = factory.CreateConnection())
            using (IDbCommand command = connection.CreateCommand())
            {
                command.CommandText = "SELECT [Id], [AttachedID] FROM [Device] ORDER BY [Id]";
                var rows = new List<string>();
                using (IDataReader reader = command.ExecuteReader())
                    while (reader.Read())
                        rows.Add(reader.GetValue(0) + ":" + reader.GetValue(1));
                Assert.Equal("7:12 8:0", string.Join(" ", rows));
            }
        }

        /// <summary>
        /// Enabling time frame 2 of a schedule running over several days (property armScheduleEnable2), where the frame
        /// has a weekday set, passes the time-frame validator's empty-frame check on frame 2.
        /// </summary>
        [Fact]
        public void EnablingATimeFrameWithADayChecksThatFrame()
        {
            var schedule = new Schedule { StartDate = new DateTime(2026, 1, 5), EndDate = new DateTime(2026, 1, 9) };
            schedule.SetTimeFrames(new List<TimeFrame>
            {
                new TimeFrame { TimeFrameId = 1, Active = true, StartTime = 8, EndTime = 12, Monday = true },
                new TimeFrame { TimeFrameId = 2, Active = false, StartTime = 14, EndTime = 18, Tuesday = true },
            }, false);
            var property = new ZalvaRel.Configuration.PropertySpecDescriptor(
                new ZalvaRel.Configuration.PropertySpec(new ZalvaRel.Configuration.TPropertyData { Id = "armScheduleEnable2" }, null), null, null, null, null);

            using (var validator = new TimeFrameValidator(null, property, 1, schedule))
                Assert.True(validator.ValidateEmptyTimeFrame(1));
        }

        [Fact]
        public void AMultiDayScheduleWhoseFramesHaveWeekdaysIsRecurrent()
        {
            var schedule = new Schedule { StartDate = new DateTime(2026, 3, 2), EndDate = new DateTime(2026, 12, 31) };
            schedule.SetTimeFrames(new List<TimeFrame>
            {
                new TimeFrame { TimeFrameId = 1, Active = true, StartTime = 480, EndTime = 1020, Monday = true, Friday = true },
            }, false);

            // The check the HTTP command validator (RecurrenceValidator) accepts a command with.
            Assert.True(schedule.IsRecurrent(null));
            Assert.False(schedule.IsRecurrent(s => { s.GetTimeFrameById(1).Monday = false; s.GetTimeFrameById(1).Friday = false; return s; }));
        }

        [Fact]
        public void AMinutesAndSecondsFieldOfAnHourOrMoreKeepsItsValue()
        {
            // The property grid's converter of a minutes:seconds field, which Validate lets take up to 999 minutes.
            var converter = new MinuteSecondsConverter();

            Assert.Equal("62:05", converter.ConvertTo(null, null, 3725, typeof(string)));
            Assert.Equal(4500, converter.ConvertFrom(null, null, "75:00"));
        }
    }
}
