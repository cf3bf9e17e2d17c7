using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Reflection;
using UdSetupApi;
using Xunit;

namespace Tests.Setup
{
    /// <summary>
    /// Records the text of every script a setup hands over, unzipping it when the setup says it is gzipped.
    /// </summary>
    internal sealed class RecordingSqlUtilities : ISqlUtilities
    {
        internal readonly List<string> Scripts = new List<string>();

        public void ExecuteScript(Stream scriptSource, bool gzipped)
        {
            using (Stream input = gzipped ? new GZipStream(scriptSource, CompressionMode.Decompress) : scriptSource)
            using (var reader = new StreamReader(input))
            {
                Scripts.Add(reader.ReadToEnd());
            }
        }

        public void Dispose()
        {
        }
    }

    public class DatabaseSetupTests
    {
        private static readonly Dictionary<string, Func<IUdDatabaseSetup>> Setups = new Dictionary<string, Func<IUdDatabaseSetup>>
        {
            { "Ats8550Setup", () => new Ats8550Setup.DatabaseSetup("UD") },
            { "BraleNixAVDSSetup", () => new BraleNixAVDSSetup.DatabaseSetup() },
            { "BraleNixASetup", () => new BraleNixASetup.DatabaseSetup() },
            { "CDC4Setup", () => new CDC4Setup.DatabaseSetup() },
            { "AtsAdvancedSetup", () => new AtsAdvancedSetup.DatabaseSetup() },
            { "AtsClassicSetup", () => new AtsClassicSetup.DatabaseSetup() },
            { "ZENBEZA.Setup", () => new ZENBEZA.Setup.DatabaseSetup() },
        };

        /// <summary>
        /// Installed version, then the scripts (resource names without prefix and ".sql.gz") the chain must run.
        /// </summary>
        public static IEnumerable<object[]> Chains => new[]
        {
            new object[] { "Ats8550Setup", "", "appCreateTables,appUpdateTo-04,appUpdateTo-05,appUpdateTo-06,appUpdateTo-07,appUpdateTo-08,appUpdateTo-09,appUpdateTo-10,appUpdateTo-11,appUpdateTo-12,appUpdateTo-14,appUpdateTo-15,appUpdateTo-16" },
            new object[] { "Ats8550Setup", "0.2", "appUpdateTo-03,appUpdateTo-04,appUpdateTo-05,appUpdateTo-06,appUpdateTo-07,appUpdateTo-08,appUpdateTo-09,appUpdateTo-10,appUpdateTo-11,appUpdateTo-12,appUpdateTo-14,appUpdateTo-15,appUpdateTo-16" },
            new object[] { "Ats8550Setup", "0.12", "appUpdateTo-14,appUpdateTo-15,appUpdateTo-16" },
            new object[] { "BraleNixAVDSSetup", "", "1.0,1.1,3.0,4.0,4.1,4.1_2,4.2,4.21,4.21_2,4.22,4.23,4.24" },
            new object[] { "BraleNixASetup", null, "1.0,1.1,3.0,4.0,4.1,4.1_2,4.2,4.3,4.4,4.5,4.5_2,4.6,4.7,4.8,4.9,4.10,4.12,4.12_1" },
            new object[] { "BraleNixASetup", "2.1.0", "3.0,4.0_without_2.1,4.1,4.1_2,4.2,4.3,4.4,4.5,4.5_2,4.6,4.7,4.8,4.9,4.10,4.12,4.12_1" },
            new object[] { "CDC4Setup", "", "10.00,10.01,10.02,10.02_1,10.05" },
            new object[] { "AtsAdvancedSetup", "", "019.019.0082,020,021,022,023,024,025,026,027,027_1,028" },
            new object[] { "AtsAdvancedSetup", "024.024.0121", "025,026,027,027_1,028" },
            new object[] { "AtsClassicSetup", "", "ClassicCreateTables,04_11_01,04_11_09,04_11_11,04_11_11_1,04_11_11_2" },
            new object[] { "ZENBEZA.Setup", "", "1.0,2.0,3.0,3.1,3.2,4.0,4.1" },
        };

        [Theory]
        [MemberData(nameof(Chains))]
        public void InstallRunsTheScriptsAfterTheInstalledVersion(string setupName, string installed, string expectedScripts)
        {
            IUdDatabaseSetup setup = Setups[setupName]();
            var connection = new RecordingSqlUtilities();

            setup.Install(connection, installed);

            Assembly assembly = setup.GetType().Assembly;
            var expected = expectedScripts.Split(',').Select(name => ReadScript(assembly, setupName + ".Scripts." + name + ".sql.gz")).ToList();
            Assert.Equal(expected, connection.Scripts);
        }

        [Fact]
        public void ApplicationScriptsGetTheSchemaName()
        {
            var connection = new RecordingSqlUtilities();

            ((IUdDatabaseSetup)new Ats8550Setup.DatabaseSetup("UD")).Install(connection, "");

            Assert.Contains("REFERENCES [UD].[DEVICES]", connection.Scripts[0]);
            Assert.DoesNotContain("{0}", string.Concat(connection.Scripts));
        }

        [Theory]
        [MemberData(nameof(SetupNames))]
        public void InstallAtTheCurrentVersionRunsNothingAndRefusesAnUnknownVersion(string setupName)
        {
            IUdDatabaseSetup setup = Setups[setupName]();
            var connection = new RecordingSqlUtilities();

            setup.Install(connection, setup.Version);
            Assert.Throws<NotSupportedException>(() => setup.Install(connection, "99.99.99"));

            Assert.Empty(connection.Scripts);
        }

        public static IEnumerable<object[]> SetupNames => Setups.Keys.Select(name => new object[] { name });

        internal static IUdDatabaseSetup Create(string setupName) => Setups[setupName]();

        private static string ReadScript(Assembly assembly, string resourceName)
        {
            using (Stream stream = assembly.GetManifestResourceStream(resourceName))
            {
                Assert.True(stream != null, "missing resource " + resourceName);
                using (var reader = new StreamReader(new GZipStream(stream, CompressionMode.Decompress)))
                {
                    string text = reader.ReadToEnd();
                    return assembly.GetName().Name == "Ats8550Setup" ? string.Format(text, "UD") : text;
                }
            }
        }
    }

    public class InstallStandaloneCommandLineTests
    {
        private static readonly string BinDirectory = AppDomain.CurrentDomain.BaseDirectory;

        /// <summary>
        /// Runs InstallStandalone.exe in a scratch folder against a closed port on this machine, so each job
        /// fails at its first SQL Server call; returns the exit code and dberror.log (null when not written).
        /// Mono's runtime can fault as the tool ends (its timer thread, aborted at shutdown, ends the process with
        /// 1): the tool is then run again, up to three times, as tests/run does with a crashed test host.
        /// </summary>
        private static Tuple<int, string> Run(params string[] args)
        {
            for (int attempt = 1; ; attempt++)
            {
                string folder = Path.Combine(Path.GetTempPath(), "InstallStandaloneTest-" + Guid.NewGuid().ToString("N"));
                Directory.CreateDirectory(folder);
                try
                {
                    var start = new ProcessStartInfo("mono", "\"" + Path.Combine(BinDirectory, "InstallStandalone.exe") + "\" " + string.Join(" ", args.Select(a => "\"" + a + "\"")))
                    {
                        WorkingDirectory = folder,
                        UseShellExecute = false,
                        RedirectStandardError = true,
                    };
                    var errors = new System.Text.StringBuilder();
                    using (Process process = Process.Start(start))
                    {
                        process.ErrorDataReceived += (sender, e) => { lock (errors) errors.AppendLine(e.Data); };
                        process.BeginErrorReadLine();
                        Assert.True(process.WaitForExit(60000), "InstallStandalone did not end");
                        process.WaitForExit();
                        if (attempt < 3 && process.ExitCode == 1 && errors.ToString().Contains("System.Threading.Timer+Scheduler"))
                            continue;
                        string log = Path.Combine(folder, "dberror.log");
                        return Tuple.Create(process.ExitCode, File.Exists(log) ? File.ReadAllText(log) : null);
                    }
                }
                finally
                {
                    Directory.Delete(folder, true);
                }
            }
        }

        [Theory]
        [InlineData("database", "CreateDatabase")]
        [InlineData("dbplugin", "CreatePlugin")]
        [InlineData("dbuser", "CreateUser")]
        [InlineData("standaloneAdvanced", "CreateAdvanced")]
        public void EachJobReachesSqlServer(string job, string step)
        {
            Tuple<int, string> result = Run("/tp=" + job, "/s=127.0.0.1,1;Connect Timeout=1", "/login=sa", "/pass=x",
                "/database=DownloaderDB", "/assembly=AtsClassicSetup.dll", "/class=AtsClassicSetup.DatabaseSetup", "/user=installer");

            Assert.Equal(255, result.Item1);
            Assert.Contains("SqlException", result.Item2);
            Assert.Contains("InstallStandalone.Program." + step + " ", result.Item2);
        }

        /// <summary>
        /// The typical install takes none of the command line's server settings: it goes to its fixed
        /// local instance (.\ATS8550), whose port it asks this machine's SQL Server Browser for,
        /// which isn't here.
        /// </summary>
        [Fact]
        public void TypicalInstallGoesToTheFixedLocalInstance()
        {
            Tuple<int, string> result = Run("/tp=standaloneTypical", "/s=127.0.0.1,1;Connect Timeout=1", "/database=Other");

            Assert.Equal(255, result.Item1);
            Assert.Contains("SqlException", result.Item2);
            Assert.Contains("SSRP.GetPortByInstanceName", result.Item2);
            Assert.Contains("InstallStandalone.Program.CreateAdvanced ", result.Item2);
        }

        [Fact]
        public void AnUnknownJobEndsWithoutTouchingTheDatabase()
        {
            Tuple<int, string> result = Run("/tp=unknown", "/s=127.0.0.1,1");

            Assert.Equal(255, result.Item1);
            Assert.Null(result.Item2);
        }
    }
}

namespace Tests.Setup
{
    /// <summary>
    /// The installer's own script runner (056 MsSqlUtilities: the UD tables, then each setup's chain split
    /// on ';') on the SQL Server stand-in: every setup's scripts run through it, each into a database file
    /// of its own (on SQL Server each plug-in has a schema of its own).
    /// </summary>
    public class StandInInstallTests
    {
        public static IEnumerable<object[]> FreshInstalls => new[]
        {
            new object[] { "Ats8550Setup", "" }, new object[] { "BraleNixAVDSSetup", "" }, new object[] { "BraleNixASetup", null },
            new object[] { "CDC4Setup", "" }, new object[] { "AtsAdvancedSetup", "" }, new object[] { "AtsClassicSetup", "" },
            new object[] { "ZENBEZA.Setup", "" },
        };

        [Theory]
        [MemberData(nameof(FreshInstalls))]
        public void InstallRunsOnTheStandIn(string setupName, string installed)
        {
            string folder = Path.Combine(Path.GetTempPath(), "standin-install-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            try
            {
                System.Data.Common.DbConnection connection = System.Data.Common.DbProviderFactories.GetFactory("SqlServerStub").CreateConnection();
                connection.ConnectionString = "Data Source=" + Path.Combine(folder, "AlarmSuite.db") + ";Initial Catalog=AlarmSuite";
                connection.Open();
                Type utilitiesType = Assembly.LoadFrom(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "InstallStandalone.exe")).GetType("InstallApi.MsSqlUtilities", true);
                object utilities = Activator.CreateInstance(utilitiesType, BindingFlags.Instance | BindingFlags.NonPublic, null, new object[] { connection }, null);
                using ((IDisposable)utilities)
                {
                    if (setupName == "Ats8550Setup")
                    {
                        utilitiesType.GetInterface("InstallApi.ISqlUtilities3").GetMethod("InstallUdPluginsTable").Invoke(utilities, new object[] { "UD" });
                        utilitiesType.GetInterface("InstallApi.ISqlUtilities2").GetMethod("InstallUdDevicesTable").Invoke(utilities, new object[] { "UD" });
                    }

                    DatabaseSetupTests.Create(setupName).Install((ISqlUtilities)utilities, installed);

                    if (setupName == "Ats8550Setup")
                    {
                        using (var command = connection.CreateCommand())
                        {
                            command.CommandText = "SELECT [VERSION], [CONTEXT] FROM [PluginVersions] WHERE [CLASS] = 'afff4abe-bc41-43f8-bd27-60bbd039f467'";
                            using (var reader = command.ExecuteReader())
                            {
                                Assert.True(reader.Read());
                                Assert.Equal(new object[] { "0.16", "AlarmSuite" }, new[] { reader[0], reader[1] });
                            }
                        }
                    }
                }
            }
            finally
            {
                Directory.Delete(folder, true);
            }
        }
    }
}
