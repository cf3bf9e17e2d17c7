extern alias BraleNixConfiguration;
using System;
using System.Data;
using System.Collections.Generic;
using System.Data.Common;
using System.Diagnostics;
using System.IO;
using global::BraleNix.Utilities;
using UdPluginApi;
using UdPluginApi.Framework;
using UdPluginApi.Framework.Context;
using UdPluginApi.Utilities;
using Xunit;
using ZalvaRel.CustomReports;
using DeviceDataCleaner = BraleNixConfiguration::DeviceDataCleaner;
using Schedule = BraleNixConfiguration::BraleNix.ConfigurationControl.Schedules.Entities.Schedule;
using BraleNixScheduleRepository = BraleNixConfiguration::ScheduleRepository;
using ScheduleUsageValidator = BraleNixConfiguration::ScheduleUsageValidator;
using TimeFrame = BraleNixConfiguration::BraleNix.ConfigurationControl.Schedules.Entities.TimeFrame;
using BraleNixCustomReports = BraleNixConfiguration::CustomReportsProvider;

namespace BraleNix.Tests
{
    /// <summary>
    /// BraleNix's configuration control (004) on the SQL Server stand-in, with the tables of the family's setup
    /// script (051 Scripts/1.0.sql).
    /// </summary>
    public sealed class ConfigurationTests : IDisposable
    {
        private readonly string folder = Path.Combine(Path.GetTempPath(), "BraleNixConfig" + Guid.NewGuid().ToString("N"));
        private readonly string database;

        public ConfigurationTests()
        {
            Directory.CreateDirectory(folder);
            database = Path.Combine(folder, "BraleNix.db");
            string script = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "..", "..", "051_BraleNixA", "Scripts", "1.0.sql");
            global::Tests.ConfigurationConfig.ApplicationDatabase.CreateStandIn(database, script);
        }

        public void Dispose()
        {
            Directory.Delete(folder, true);
        }

        private sealed class NoLog : IUdFailureLog
        {
            public bool LogOn => false;

            public void Write(string message)
            {
            }
        }

        /// <summary>
        /// The custom reports' device details (CustomReportsProvider, joined from EvteTix 012): the panel's MAC
        /// address through its module's board, and its firmware, from the device tables 051's script creates.
        /// </summary>
        [Fact]
        public void CustomReportsReadTheDevicesBoardAndFirmware()
        {
            var context = new ReportsContext(new PanelManagerDeviceTests.Context(database, 7));
            using (IDbConnection connection = context.Database.CreateConnection())
            using (IDbCommand command = connection.CreateCommand())
            {
                command.CommandText = "INSERT INTO [Device] ([Id], [ParentId], [unit_firmware_version]) VALUES (7, 2, 'MR_4.1');"
                    + "INSERT INTO [Module] ([Id], [Parent]) VALUES (2, 3);"
                    + "INSERT INTO [CenturionBoard] ([Id], [mac_address]) VALUES (3, '00:11:22:33:44:55')";
                command.ExecuteNonQuery();
            }

            IUdCustomReportsProvider reports = new BraleNixCustomReports(context);

            Assert.Equal("00:11:22:33:44:55", reports.GetDeviceInfo(UdCustomReportDeviceInfo.MacAddress));
            Assert.Equal(new PanelVersion("MR_4.1").ToString(), reports.GetDeviceInfo(UdCustomReportDeviceInfo.FirmwareVersion));
        }

        private sealed class ReportsContext : IUdContext, IUdContextLog
        {
            internal readonly PanelManagerDeviceTests.Context Database;

            internal ReportsContext(PanelManagerDeviceTests.Context database)
            {
                Database = database;
            }

            public object GetService(Type serviceType)
            {
                if (serviceType.IsInstanceOfType(this)) return this;
                return serviceType == typeof(IValueTranslator) ? global::BraleNix.Utilities.ValueTranslator.Instance : Database.GetService(serviceType);
            }

            public void Log(UdLogSeverity severity, int code, string message)
            {
            }
        }

        /// <summary>
        /// Deleting a device in the configuration tree (ConfigService) first clears its schedule assignments
        /// (DeviceDataCleaner): the DELETE is built by 070's SqlCommandBuilder, whose keywords are hidden
        /// (StringResources -649238479...), so it stops there; the count before it names the table
        /// schedules_assignations, which no script of the tree creates. A type that is no ATS device counts as one
        /// record without a query.
        /// </summary>
        [Fact]
        public void DeviceDeletionStopsAtTheHiddenDeleteKeywords()
        {
            DbConnection connection = DbProviderFactories.GetFactory("SqlServerStub").CreateConnection();
            connection.ConnectionString = "Data Source=" + database + ";Initial Catalog=BraleNix";
            connection.Open();
            using (connection)
            using (IDbCommand command = connection.CreateCommand())
            {
                Exception error = Record.Exception(() => DeviceDataCleaner.DeleteDeviceRecords(7, ATSDevices.UserDev, 3, command));

                Exception count = Record.Exception(() => DeviceDataCleaner.HasSingleRecord(7, "UserDev", 3, command));

                Assert.Contains("#", error.Message);
                Assert.Contains("schedules_assignations", count.Message);
                Assert.True(DeviceDataCleaner.HasSingleRecord(7, "NoDevice", 3, command));
            }
        }

        /// <summary>
        /// A schedule the configurator's schedule checks load (ScheduleRepository) is written with its time frame slots
        /// to the family's schedule tables and read back by its id, each missing slot empty; a schedule with actions
        /// would stop at the actions' function SQL (004's named string-table entries).
        /// </summary>
        [Fact]
        public void ScheduleIsSavedAndLoadedWithItsTimeFrames()
        {
            DbConnection connection = DbProviderFactories.GetFactory("SqlServerStub").CreateConnection();
            connection.ConnectionString = "Data Source=" + database + ";Initial Catalog=BraleNix";
            connection.Open();
            using (connection)
            using (IDbCommand command = connection.CreateCommand())
            {
                var schedule = new Schedule { IdPanel = 7, IdIndex = 2, Name = "Night", Active = true, StartDate = new DateTime(2026, 1, 1), EndDate = new DateTime(2026, 12, 31) };
                schedule.SetTimeFrames(new List<TimeFrame> { new TimeFrame { TimeFrameId = 1, Active = true, StartTime = 1320, EndTime = 360, Monday = true, Sunday = true } }, false);

                BraleNixScheduleRepository.SaveSchedule(command, schedule);
                Schedule loaded = BraleNixScheduleRepository.LoadSchedule(new NoLog(), command, schedule.IdSchedule);

                Assert.Equal(new object[] { 7, 2, "Night", true }, new object[] { loaded.IdPanel, loaded.IdIndex, loaded.Name, loaded.Active });
                TimeFrame frame = loaded.TimeFrames[0];
                Assert.Equal(new object[] { true, 1320, 360, true, false, true }, new object[] { frame.Active, frame.StartTime, frame.EndTime, frame.Monday, frame.Tuesday, frame.Sunday });
                Assert.Null(loaded.TimeFrames[1]);
            }
        }

        /// <summary>
        /// When the user confirms that a schedule keeps one time frame (the configurator's schedule checks), the other
        /// frames of that schedule are switched off in the family's time frame table.
        /// </summary>
        [Fact]
        public void ConfirmedSingleTimeFrameSwitchesTheOthersOff()
        {
            DbConnection connection = DbProviderFactories.GetFactory("SqlServerStub").CreateConnection();
            connection.ConnectionString = "Data Source=" + database + ";Initial Catalog=BraleNix";
            connection.Open();
            using (connection)
            using (IDbCommand command = connection.CreateCommand())
            {
                var schedule = new Schedule { IdPanel = 7, IdIndex = 1, Active = true, StartDate = new DateTime(2026, 1, 1), EndDate = new DateTime(2026, 12, 31) };
                var frames = new List<TimeFrame>();
                for (int i = 1; i <= 4; i++)
                    frames.Add(new TimeFrame { TimeFrameId = i, Active = true, StartTime = 60 * i, EndTime = 60 * i + 30, Monday = true });
                schedule.SetTimeFrames(frames, false);
                BraleNixScheduleRepository.SaveSchedule(command, schedule);

                ScheduleUsageValidator.ClearOtherTimeFrames(command, schedule.IdSchedule, 2);

                Schedule loaded = BraleNixScheduleRepository.LoadSchedule(new NoLog(), command, schedule.IdSchedule);
                Assert.Equal(new[] { false, true, false, false }, loaded.TimeFrames.ConvertAll(frame => frame.Active).ToArray());
            }
        }
    }
}
