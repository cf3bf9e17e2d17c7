using System;
using System.Data;
using System.Linq;
using System.Threading;
using DatabaseProvider;
using Xunit;

namespace DatabaseProviderTests
{
    /// <summary>
    /// 042's DBProvider on the application database made by the README's create command, opened
    /// through the SQL Server stand-in (provider "SqlServerStub", registered in the tests' App.config
    /// as in the programs' App.configs).
    /// </summary>
    public sealed class DatabaseProviderTests : IDisposable
    {
        private static readonly Guid ApplicationClass = new Guid("afff4abe-bc41-43f8-bd27-60bbd039f467");

        private readonly Tests.ConfigurationConfig.ApplicationDatabase _database = new Tests.ConfigurationConfig.ApplicationDatabase();
        private DBProvider _provider => _database.Provider;
        private string _context => _database.Context;

        public void Dispose() => _database.Dispose();

        [Fact]
        public void OpenGivesContextVersionClockAndUid()
        {
            Assert.Equal("AlarmSuite", _context);
            Assert.Equal(DownloaderTypeDB.Standalone, _provider.DownloaderTypeDB);
            Assert.Equal(new Version(0, 16), _provider.GetPluginVersion(ApplicationClass));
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
            Assert.Equal(2, _provider.GetLastLogID());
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

                // 043 DatabaseDevices backs up $DEVICES$ by its schema: text, varbinary and bit columns.
                ITableSchemaInfo devices = _provider.GetSchemaForTable(connection, "$DEVICES$");
                Assert.Equal("$DEVICES$", devices.GetTableName(true));
                Assert.Equal(DbType.AnsiString, devices.GetDbType("NOTES"));
                Assert.Equal(DbType.Binary, devices.GetDbType("CONNECT_PARAMETERS"));
                Assert.Equal(256, devices.GetDbTypeSize("CONNECT_PARAMETERS"));
                Assert.Equal(DbType.Boolean, _provider.GetSchemaForTable(connection, "CONNECTIONS").GetDbType("DEF"));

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
                // 061 device list ($DEVICES$, $PLUGINS$); an [int] IDENTITY reads back as int, as 034 casts it.
                Execute(connection, "INSERT INTO $DEVICES$ (TYPE, DISPLAYED_NAME) VALUES (0, N'A'); INSERT INTO $PLUGINS$ VALUES (0, '" + ApplicationClass + "', N'0.16', N'AlarmSuite', DB_NAME())");
                Assert.Equal(1, (int) Scalar(connection, "SELECT D.ID FROM $DEVICES$ D INNER JOIN $PLUGINS$ P ON D.TYPE=P.ID WHERE P.DBNAME = @name", "@name", "AlarmSuite"));

                // 069 DeviceBackupTransaction
                for (int i = 1; i <= 2; i++)
                    Assert.Equal(i, Convert.ToInt32(Scalar(connection, "INSERT INTO Core.UDManagedConfigurations(LogicalDeviceId, TransactionDateTime, RestoreType) OUTPUT INSERTED.BackupId VALUES(@LogicalDeviceId, GETDATE(), 0)", "@LogicalDeviceId", 1)));
                Assert.Equal(2, Convert.ToInt32(Scalar(connection, "SELECT SCOPE_IDENTITY()")));
                Assert.Equal(2, Convert.ToInt32(Scalar(connection, "SELECT @@IDENTITY")));

                // 061 SysPanelData (IF NOT EXISTS ... INSERT) and 018 PropertyPanelForm (... BEGIN INSERT ... END)
                Execute(connection, "INSERT INTO SYS_TAGS (TAG) VALUES (N'a'); INSERT INTO SYS_TAGS (TAG) VALUES (N'b')");
                for (int i = 0; i < 2; i++)
                {
                    Execute(connection, "IF NOT EXISTS (SELECT PANEL_ID FROM SYS_PANEL_TAGS WHERE PANEL_ID = @PANEL_ID AND TAGS_ID = 1)     INSERT INTO [SYS_PANEL_TAGS] ([PANEL_ID], [TAGS_ID]) VALUES (@PANEL_ID, 1); ", "@PANEL_ID", 1);
                    Execute(connection, "IF NOT EXISTS(SELECT * FROM [SYS_PANEL_TAGS] WHERE [PANEL_ID]=@PANEL_ID AND [TAGS_ID]=2) BEGIN INSERT INTO [SYS_PANEL_TAGS] ([PANEL_ID], [TAGS_ID]) VALUES (@PANEL_ID, 2) END", "@PANEL_ID", 1);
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
                Execute(connection, "INSERT INTO AlarmPanel (Id, PanelCode) VALUES (1, NULL); INSERT INTO AlarmPanel (Id, PanelCode) VALUES (2, N'B''2'); INSERT INTO AlarmPanel (Id, PanelCode) VALUES (3, 'C')");
                Execute(connection, "INSERT INTO SYS_LOG ([Date], AppType, Text) VALUES (GETDATE(), 1, N'x')");

                // 066 PanelReader (TOP 1, ISNULL), 066 TaskLog (TOP 1 in a subquery), 009 PanelFilesTask (three-part names)
                Assert.Equal(2, Convert.ToInt32(Scalar(connection, "SELECT TOP 1 Id from AlarmPanel WHERE PanelCode = @PANELCODE", "@PANELCODE", "B'2")));
                Assert.Equal(2, (int) Scalar(connection, "SELECT count(*) from AlarmPanel where upper(isnull(PanelCode,'')) <> ''"));
                Assert.Equal(1, Convert.ToInt32(Scalar(connection, "SELECT Id FROM [AlarmSuite].[dbo].[AlarmPanel] WHERE Id = (SELECT TOP 1 S.Id FROM dbo.AlarmPanel S WHERE S.Id < 3 ORDER BY S.Id) ORDER BY Id DESC")));
                Assert.IsType<DateTime>(Scalar(connection, "SELECT TOP (1) [Date] FROM SYS_LOG"));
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
