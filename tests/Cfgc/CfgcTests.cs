using System;
using System.IO;
using System.Reflection;
using System.Xml;
using Xunit;

namespace Tests.Cfgc
{
    /// <summary>
    /// Runs cfgc's command-line jobs through its own Main on files in a temporary folder. Mono has
    /// no DPAPI protected-configuration provider, so there every job that encrypts connectionStrings
    /// ends on cfgc's own ErrProtectingSec path once its template has been filled in.
    /// </summary>
    public sealed class CfgcTests : IDisposable
    {
        private const string ConnectionString = "Data Source=127.0.0.1;Initial Catalog=DownloaderDB;Integrated Security=True";
        private const string EndPoint = "net.tcp://127.0.0.1:8731/ATS8550/CommunicationService/";

        private static readonly bool OnMono = Type.GetType("Mono.Runtime") != null;
        private static readonly Assembly Cfgc = typeof(global::cfgc.ExitCode).Assembly;

        private readonly string folder = Path.Combine(Path.GetTempPath(), "cfgc_" + Guid.NewGuid().ToString("N"));

        public CfgcTests() => Directory.CreateDirectory(folder);

        public void Dispose() => Directory.Delete(folder, true);

        private static int Run(params string[] args) =>
            (int)Cfgc.GetType("cfgc.Program").GetMethod("Main", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, new object[] { args });

        private string WriteConfig(string name, string xml)
        {
            string path = Path.Combine(folder, name);
            File.WriteAllText(path, xml);
            return path;
        }

        /// <summary>
        /// Each program's config job fills its template in and writes the file, then protects the
        /// Downloader connection, which Mono can't (no DPAPI provider): cfgc's error path ends the
        /// job with ErrProtectingSec (it writes no message).
        /// </summary>
        [Theory]
        [InlineData(1, "GUIClient.exe.config")]
        [InlineData(2, "ATS8550CommService.exe.config")]
        [InlineData(4, "CommunicationMonitor.exe.config")]
        [InlineData(8, "ATS8550SchedulerService.exe.config")]
        [InlineData(16, "Scheduler.exe.config")]
        [InlineData(32, "OperatorManager.exe.config")]
        [InlineData(64, "DbBackup.exe.config")]
        public void ProgramConfigJobStopsWhereItProtectsTheConnection(int component, string fileName)
        {
            int code = Run(component.ToString(), folder, ConnectionString, EndPoint, "x", "cfgc-host", "x", "2", "3");

            Assert.Equal((int)global::cfgc.ExitCode.ErrProtectingSec, code);
            Assert.True(File.Exists(Path.Combine(folder, fileName)));
        }

        [Fact]
        public void WritesServerSettingsThenVersionedSideFile()
        {
            MethodInfo generate = Cfgc.GetType("cfgc.Program").GetMethod("GenerateServerConfig", BindingFlags.NonPublic | BindingFlags.Static);
            string settings = Path.Combine(folder, "ATS8550CommServiceSettings.xml");

            generate.Invoke(null, new object[] { settings, "3" });
            generate.Invoke(null, new object[] { settings, "3" });

            var doc = new XmlDocument();
            doc.Load(settings);
            Assert.Equal("Downloader", doc.SelectSingleNode("/ServiceSettings/DatabaseConnection").InnerText);
            Assert.True(File.Exists(Path.Combine(folder, "ATS8550CommServiceSettings.3.xml")));
        }

        [Fact]
        public void AddAppSettingsAppendsKeyToConfig()
        {
            string config = WriteConfig("a.exe.config", "<configuration />");

            Assert.Equal(0, Run("/addAppSettings", config, "MINETEC/CommService/Start/Timeout", "9000"));

            var doc = new XmlDocument();
            doc.Load(config);
            Assert.Equal("9000", doc.SelectSingleNode("/configuration/appSettings/add[@key='MINETEC/CommService/Start/Timeout']/@value").Value);
        }

        [Fact]
        public void ReadConnectionWritesFirstConnectionString()
        {
            string config = WriteConfig("a.exe.config",
                "<configuration><connectionStrings><clear /><add name=\"Downloader\" connectionString=\"" + ConnectionString + "\" providerName=\"System.Data.SqlClient\" /></connectionStrings></configuration>");
            string output = Path.Combine(folder, "connection.txt");

            int code = Run("/readconnection", config, output);

            if (OnMono)
            {
                // The connection is read from a copy, which is protected again before it is
                // written out: the output file is left empty and the config as it was.
                Assert.Equal((int)global::cfgc.ExitCode.ErrProtectingSec, code);
                Assert.Equal(string.Empty, File.ReadAllText(output));
                Assert.Contains(ConnectionString, File.ReadAllText(config));
                return;
            }
            Assert.Equal(0, code);
            Assert.Equal(ConnectionString, File.ReadAllText(output));
        }

        /// <summary>
        /// Listing the SQL servers (SqlDataSourceEnumerator, or SMO 10 loaded by name) ends on the
        /// catch-all where the host lacks them: Mono's enumerator throws NotImplementedException and
        /// no SMO assembly is installed.
        /// </summary>
        [Theory]
        [InlineData("/nservers")]
        [InlineData("/smoservers")]
        public void ListSqlServersEndsOnCatchAllWhereEnumeratorIsMissing(string job)
        {
            Assert.Equal(OnMono ? (int)global::cfgc.ExitCode.UnknownError : 0, Run(job));
        }

        [Theory]
        [InlineData((int)global::cfgc.ExitCode.ErrNoArgs)]
        [InlineData((int)global::cfgc.ExitCode.ErrInvalidArgs, "/bogus")]
        [InlineData((int)global::cfgc.ExitCode.ErrInvalidType, "GuiClient", "out", "cs", "ep", "x", "dns", "x", "1")]
        public void BadArgumentsGiveTheirExitCode(int expected, params string[] args)
        {
            Assert.Equal(expected, Run(args));
            Assert.Empty(Directory.GetFileSystemEntries(folder));
        }
    }
}
