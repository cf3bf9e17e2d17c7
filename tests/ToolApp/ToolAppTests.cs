using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Diagnostics;
using System.IO;
using Xunit;

namespace Tests.ToolApp
{
    /// <summary>
    /// Runs ATS8550ToolApp.exe /RemoveEndpoint in a folder of its own, with the files cfgc writes
    /// beside it (the service's .config and its settings file) and a database on the SQL Server
    /// stand-in.
    /// </summary>
    public sealed class ToolAppTests : IDisposable
    {
        private const string ToolConfig = @"<?xml version=""1.0"" encoding=""utf-8""?>
<configuration>
  <system.data>
    <DbProviderFactories>
      <add name=""SqlServerStub"" invariant=""SqlServerStub"" description=""SQL Server stand-in on SQLite"" type=""SqlServerStub.SqlServerStubFactory, SqlServerStub"" />
    </DbProviderFactories>
  </system.data>
  <connectionStrings>
    <clear />
    <add name=""Downloader"" connectionString=""Data Source=AlarmSuite.db;Initial Catalog=AlarmSuite"" providerName=""SqlServerStub"" />
  </connectionStrings>
</configuration>";

        private const string ServiceConfig = @"<?xml version=""1.0"" encoding=""utf-8""?>
<configuration>
  <system.serviceModel>
    <services>
      <service name=""CommunicationManager.WCFCommService"">
        <host>
          <baseAddresses>
            <add baseAddress=""net.tcp://127.0.0.1:8731/ATS8550/CommunicationService/"" />
          </baseAddresses>
        </host>
      </service>
    </services>
  </system.serviceModel>
</configuration>";

        private readonly string folder = Path.Combine(Path.GetTempPath(), "toolapp_" + Guid.NewGuid().ToString("N"));

        public ToolAppTests()
        {
            Directory.CreateDirectory(folder);
            foreach (string file in new[] { "ATS8550ToolApp.exe", "ZalvaRel.dll", "UdPluginApi.dll", "SqlServerStub.exe" })
            {
                File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, file), Path.Combine(folder, file));
            }
            File.WriteAllText(Path.Combine(folder, "ATS8550ToolApp.exe.config"), ToolConfig);
            File.WriteAllText(Path.Combine(folder, "ATS8550CommService.exe.config"), ServiceConfig);
            File.WriteAllText(Path.Combine(folder, "ATS8550CommServiceSettings.xml"),
                "<?xml version=\"1.0\" encoding=\"utf-8\"?><ServiceSettings><DatabaseConnection>Downloader</DatabaseConnection></ServiceSettings>");
            Execute("CREATE TABLE [UD].[PLUGINS] ([ID] [tinyint] NOT NULL PRIMARY KEY, [CLASS] [uniqueidentifier] NOT NULL, [VERSION] [nvarchar](50) NULL, [CONTEXT] [nvarchar](40) NOT NULL, [DBNAME] [nvarchar](40) NOT NULL)",
                "INSERT INTO [UD].[PLUGINS] VALUES (0, 'afff4abe-bc41-43f8-bd27-60bbd039f467', N'0.16', N'AlarmSuite', N'AlarmSuite')",
                "CREATE TABLE [SYS_CONFIG] ([ID] [nvarchar](100) NOT NULL PRIMARY KEY, [VALUE] [nvarchar](4000) NULL)",
                "INSERT INTO [SYS_CONFIG] VALUES (N'endpoint1', N'net.tcp://127.0.0.1:8731/')",
                "INSERT INTO [SYS_CONFIG] VALUES (N'endpoint2', N'net.tcp://127.0.0.2:8731/')",
                "INSERT INTO [SYS_CONFIG] VALUES (N'server', N'net.tcp://127.0.0.1:8731/')");
        }

        public void Dispose() => Directory.Delete(folder, true);

        private DbConnection Open()
        {
            DbConnection connection = DbProviderFactories.GetFactory("SqlServerStub").CreateConnection();
            connection.ConnectionString = "Data Source=" + Path.Combine(folder, "AlarmSuite.db");
            connection.Open();
            return connection;
        }

        private void Execute(params string[] statements)
        {
            using (DbConnection connection = Open())
            {
                foreach (string statement in statements)
                {
                    using (DbCommand command = connection.CreateCommand())
                    {
                        command.CommandText = statement;
                        command.ExecuteNonQuery();
                    }
                }
            }
        }

        private List<string> ConfigIds()
        {
            var ids = new List<string>();
            using (DbConnection connection = Open())
            using (DbCommand command = connection.CreateCommand())
            {
                command.CommandText = "SELECT [ID] FROM [SYS_CONFIG] ORDER BY [ID]";
                using (DbDataReader reader = command.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        ids.Add(reader.GetString(0));
                    }
                }
            }
            return ids;
        }

        private (string output, string error) Run(params string[] args)
        {
            bool mono = Type.GetType("Mono.Runtime") != null;
            string exe = Path.Combine(folder, "ATS8550ToolApp.exe");
            var start = new ProcessStartInfo(mono ? "mono" : exe, (mono ? "\"" + exe + "\" " : "") + string.Join(" ", args))
            {
                WorkingDirectory = folder,
                UseShellExecute = false,
                RedirectStandardOutput = true,
                RedirectStandardError = true,
            };
            using (Process process = Process.Start(start))
            {
                string output = process.StandardOutput.ReadToEnd();
                string error = process.StandardError.ReadToEnd();
                process.WaitForExit();
                return (output, error);
            }
        }

        [Fact]
        public void RemoveEndpointDeletesOnlyThisMachinesEndpointRow()
        {
            var (output, error) = Run("/RemoveEndpoint");

            Assert.Contains("DatabaseConnectionName: Downloader", output);
            Assert.Equal("", error);
            Assert.Equal(new[] { "endpoint2", "server" }, ConfigIds());
        }

        [Fact]
        public void MissingSettingsFileFallsBackToFirstConnectionAndMissingServiceConfigIsReported()
        {
            File.Delete(Path.Combine(folder, "ATS8550CommServiceSettings.xml"));
            File.Move(Path.Combine(folder, "ATS8550CommService.exe.config"), Path.Combine(folder, "saved.config"));

            var (output, error) = Run("/RemoveEndpoint");

            Assert.Contains("DatabaseConnectionName: <<null>>", output);
            Assert.Contains("ATS8550CommService.exe.config", error);
            Assert.Equal(3, ConfigIds().Count);

            File.Move(Path.Combine(folder, "saved.config"), Path.Combine(folder, "ATS8550CommService.exe.config"));
            Run("/RemoveEndpoint");
            Assert.Equal(new[] { "endpoint2", "server" }, ConfigIds());
        }

        /// <summary>
        /// A tool config that keeps the machine-wide connection strings (no clear element) and no settings file:
        /// the fallback takes the tool's own connection, not the first inherited one.
        /// </summary>
        [Fact]
        public void MissingSettingsFileFallsBackToTheToolsOwnConnection()
        {
            File.Delete(Path.Combine(folder, "ATS8550CommServiceSettings.xml"));
            File.WriteAllText(Path.Combine(folder, "ATS8550ToolApp.exe.config"), ToolConfig.Replace("<clear />", string.Empty));

            var (output, error) = Run("/RemoveEndpoint");

            Assert.Equal("", error);
            Assert.Equal(new[] { "endpoint2", "server" }, ConfigIds());
        }
    }
}
