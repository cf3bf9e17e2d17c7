using System;
using System.Configuration;
using System.Data;
using System.Data.Common;
using System.IO;
using System.Linq;
using System.Threading;
using DatabaseProvider;
using Xunit;

namespace DatabaseProviderTests
{
    /// <summary>
    /// 042's DBProvider on a database file made from its own T-SQL script, opened through the SQL
    /// Server stand-in (provider "SqlServerStub", registered in the tests' App.config as in the
    /// programs' App.configs).
    /// </summary>
    public sealed class DatabaseProviderTests : IDisposable
    {
        private static readonly Guid ApplicationClass = new Guid("0f4c3a52-6c43-4d8a-9a51-2a0c4b7b9d11");

        private readonly string _folder = Path.Combine(Path.GetTempPath(), "dbprovider-" + Guid.NewGuid().ToString("N"));
        private readonly ConnectionStringSettings _settings;
        private readonly DBProvider _provider;
        private readonly string _context;

        public DatabaseProviderTests()
        {
            Directory.CreateDirectory(_folder);
            _settings = new ConnectionStringSettings("Downloader",
                "Data Source=" + Path.Combine(_folder, "AlarmSuite.db") + ";Initial Catalog=AlarmSuite;Integrated Security=True", "SqlServerStub");

            // The script runs batch by batch (GO) through the stand-in, as the README's command does.
            using (DbConnection connection = DbProviderFactories.GetFactory(_settings.ProviderName).CreateConnection())
            {
                connection.ConnectionString = _settings.ConnectionString;
                connection.Open();
                Execute(connection, File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "DatabaseProvider.sql")));
                Execute(connection, "INSERT INTO [dbo].[PluginVersions] ([CLASS], [VERSION], [CONTEXT]) VALUES ('" + ApplicationClass + "', N'2.5.1.0', N'AlarmSuite')");
            }

            _provider = new DBProvider(_settings, DownloaderTypeDB.Standard, ApplicationClass, out _context);
        }

        public void Dispose()
        {
            Directory.Delete(_folder, true);
        }

        [Fact]
        public void OpenGivesContextVersionClockAndUid()
        {
            Assert.Equal("AlarmSuite", _context);
            Assert.Equal(DownloaderTypeDB.Standalone, _provider.DownloaderTypeDB);
            Assert.Equal(new Version(2, 5, 1, 0), _provider.GetPluginVersion(ApplicationClass));
            Assert.Null(_provider.GetPluginVersion(Guid.NewGuid()));
            Assert.InRange(_provider.GetDBCurrentDateTime(), DateTime.Now.AddMinutes(-1), DateTime.Now.AddMinutes(1));
            Assert.True(Guid.TryParse(_provider.GetDatabaseUID(_context), out _));
            Assert.Equal("Data Source=db.example;Initial Catalog=AlarmSuite",
                _provider.GetInformativeConnectionString("Data Source=db.example;Initial Catalog=AlarmSuite;User ID=sa;Password=secret"));
        }

        [Fact]
        public void SessionLogIsWrittenOnceAndReadNewestFirst()
        {
            _provider.WriteToLog("first", (byte) SessionType.Client);
            Thread.Sleep(20);
            _provider.WriteToLog("second", (byte) SessionType.Service);
            _provider.WriteToLog("second", (byte) SessionType.Service);

            var all = _provider.GetLastLogs(10).ToList();
            Assert.Equal(new[] { "second", "first" }, all.Select(x => x.Item4));
            Assert.Equal(SessionType.Service, all[0].Item3);
            Assert.Single(_provider.GetLastLogs(1));
            Assert.Equal(0, _provider.GetLastLogID());
        }

        [Fact]
        public void ConnectionGivesSchemaAndRollsBackOpenTransactionsOnClose()
        {
            using (IDbConnection connection = _provider.GetDbConnection(_context))
            {
                ITableSchemaInfo schema = _provider.GetSchemaForTable(connection, "Sessions");
                Assert.Equal(DbType.Int64, schema.GetDbType("session_id"));
                Assert.Equal(DbType.DateTime, schema.GetDbType("start_time"));
                Assert.Equal(DbType.Byte, schema.GetDbType("type"));
                Assert.Equal(DbType.String, schema.GetDbType("work"));
                Assert.Equal(4000, schema.GetDbTypeSize("work"));

                IDbTransaction transaction = connection.BeginTransaction();
                Execute(connection, "INSERT Sessions (type, work) VALUES (1, 'pending')", transaction);
            }

            using (IDbConnection connection = _provider.GetDbConnection(_context))
                Assert.Equal(0, (int) Scalar(connection, "SELECT COUNT(*) FROM [].dbo.Sessions"));
        }

        /// <summary>
        /// The T-SQL other parts send over 042's connection (IUdDbConnectionFactory hands it out).
        /// </summary>
        [Fact]
        public void ConnectionRunsInsertsAsOtherPartsSendThem()
        {
            using (IDbConnection connection = _provider.GetDbConnection(_context))
            {
                Execute(connection, "CREATE TABLE [dbo].[SYS_CONFIG] ([ID] [nvarchar](50) NOT NULL PRIMARY KEY, [VALUE] [nvarchar](max) NULL)\r\nGO\r\n" +
                                    "CREATE TABLE Core.UDManagedConfigurations ([BackupId] [int] IDENTITY(1,1) NOT NULL, [Identifier] nvarchar(50), CONSTRAINT [PK_X] PRIMARY KEY CLUSTERED ([BackupId]))\r\nGO\r\n" +
                                    "CREATE TABLE [SYS_PANEL_TAGS] ([PANEL_ID] int NOT NULL, [TAGS_ID] int NOT NULL)");

                // 069 DeviceBackupTransaction, 034 SiteData, 061 SysPanelData
                Assert.Equal(1, Convert.ToInt32(Scalar(connection, "INSERT INTO Core.UDManagedConfigurations(Identifier) OUTPUT INSERTED.BackupId VALUES(@Identifier)", "@Identifier", "a")));
                Execute(connection, "INSERT INTO Core.UDManagedConfigurations(Identifier) VALUES(@Identifier)", "@Identifier", "b");
                Assert.Equal(2, Convert.ToInt32(Scalar(connection, "SELECT SCOPE_IDENTITY()")));
                Assert.Equal(2, Convert.ToInt32(Scalar(connection, "SELECT @@IDENTITY")));

                // 061 SysPanelData (IF NOT EXISTS ... INSERT) and 018 PropertyPanelForm (... BEGIN INSERT ... END)
                for (int i = 0; i < 2; i++)
                {
                    Execute(connection, "IF NOT EXISTS (SELECT PANEL_ID FROM SYS_PANEL_TAGS WHERE PANEL_ID = @PANEL_ID AND TAGS_ID = 7)     INSERT INTO [SYS_PANEL_TAGS] ([PANEL_ID], [TAGS_ID]) VALUES (@PANEL_ID, 7); ", "@PANEL_ID", 5);
                    Execute(connection, "IF NOT EXISTS(SELECT * FROM [SYS_PANEL_TAGS] WHERE [PANEL_ID]=@PANEL_ID AND [TAGS_ID]=8) BEGIN INSERT INTO [SYS_PANEL_TAGS] ([PANEL_ID], [TAGS_ID]) VALUES (@PANEL_ID, 8) END", "@PANEL_ID", 5);
                }
                // COUNT is an int, as 069 and others cast it.
                Assert.Equal(2, (int) Scalar(connection, "select count(*) from SYS_PANEL_TAGS"));

                // 061 ApplicationSettings: INSERT, then DELETE without FROM
                Execute(connection, "INSERT INTO SYS_CONFIG ( ID, VALUE ) VALUES ( 'IDLETIMEOUT', @VALUE )", "@VALUE", "30");
                Assert.Equal(1, Execute(connection, "DELETE SYS_CONFIG WHERE ID='IDLETIMEOUT'"));
            }
        }

        [Fact]
        public void ConnectionRunsQueriesAsOtherPartsSendThem()
        {
            using (IDbConnection connection = _provider.GetDbConnection(_context))
            {
                Execute(connection, "CREATE TABLE AlarmPanel (Id int NOT NULL, PanelCode nvarchar(20) NULL, Stamp datetime NULL)");
                Execute(connection, "INSERT INTO AlarmPanel VALUES (1, NULL, GETDATE()); INSERT INTO AlarmPanel VALUES (2, N'B''2', GETDATE()); INSERT INTO AlarmPanel VALUES (3, 'C', GETDATE())");

                // 066 PanelReader (TOP 1, ISNULL), 066 TaskLog (TOP 1 in a subquery), 009 PanelFilesTask (three-part names)
                Assert.Equal(2, Convert.ToInt32(Scalar(connection, "SELECT TOP 1 Id from AlarmPanel WHERE PanelCode = @PANELCODE", "@PANELCODE", "B'2")));
                Assert.Equal(2, (int) Scalar(connection, "SELECT count(*) from AlarmPanel where upper(isnull(PanelCode,'')) <> ''"));
                Assert.Equal(1, Convert.ToInt32(Scalar(connection, "SELECT Id FROM [AlarmSuite].[dbo].[AlarmPanel] WHERE Id = (SELECT TOP 1 S.Id FROM dbo.AlarmPanel S WHERE S.Id < 3 ORDER BY S.Id) ORDER BY Id DESC")));
                Assert.IsType<DateTime>(Scalar(connection, "SELECT TOP (1) Stamp FROM AlarmPanel"));
            }
        }

        private static int Execute(IDbConnection connection, string sql, string name = null, object value = null)
        {
            return Command(connection, sql, name, value, null).ExecuteNonQuery();
        }

        private static void Execute(IDbConnection connection, string sql, IDbTransaction transaction)
        {
            Command(connection, sql, null, null, transaction).ExecuteNonQuery();
        }

        private static object Scalar(IDbConnection connection, string sql, string name = null, object value = null)
        {
            return Command(connection, sql, name, value, null).ExecuteScalar();
        }

        private static IDbCommand Command(IDbConnection connection, string sql, string name, object value, IDbTransaction transaction)
        {
            IDbCommand command = connection.CreateCommand();
            command.CommandText = sql;
            command.Transaction = transaction;
            if (name != null)
            {
                IDbDataParameter parameter = command.CreateParameter();
                parameter.ParameterName = name;
                parameter.Value = value;
                command.Parameters.Add(parameter);
            }
            return command;
        }
    }
}
