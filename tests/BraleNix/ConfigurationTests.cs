extern alias BraleNixConfiguration;
using System;
using System.Data;
using System.Data.Common;
using System.Diagnostics;
using System.IO;
using global::BraleNix.Utilities;
using Xunit;
using DeviceDataCleaner = BraleNixConfiguration::DeviceDataCleaner;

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
            var start = new ProcessStartInfo("mono", "\"" + Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "SqlServerStub.exe") + "\" \"" + database + "\" \"" + script + "\"")
                { UseShellExecute = false, RedirectStandardError = true };
            using (Process process = Process.Start(start))
            {
                string errors = process.StandardError.ReadToEnd();
                process.WaitForExit();
                Assert.True(process.ExitCode == 0, errors);
            }
        }

        public void Dispose()
        {
            Directory.Delete(folder, true);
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
    }
}
