namespace InstallApi
{
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.IO;
    using System.IO.Compression;
    using System.Text;
    using UdSetupApi;

    /// <summary>
    /// Ms Sql database implementation of the database API.
    /// </summary>
    internal class MsSqlUtilities : ISqlUtilities3
    {
        /// <summary>
        /// Connection to the target database.
        /// </summary>
        private readonly IDbConnection connection;

        /// <summary>
        /// Initializes a new instance of the <see cref="MsSqlUtilities"/> class.
        /// </summary>
        /// <param name="connection">Connection to the target database.</param>
        internal MsSqlUtilities(IDbConnection connection)
        {
            this.connection = connection;
        }

        /// <summary>
        /// Creates database connection string from data.
        /// </summary>
        /// <param name="server">Server name.</param>
        /// <param name="login">User name.</param>
        /// <param name="password">User password.</param>
        /// <returns>Connection string created from parameters.</returns>
        internal static string BuildSqlConnectionString(string server, string login, string password)
        {
            // An empty or null login selects Windows authentication, and any other login selects
            // SQL authentication. Values are appended as given: server "srv", login "sa" and
            // password "pw" give "Data Source=srv;User ID=sa; Password=pw;".
            StringBuilder connection = new StringBuilder();

            connection.Append("Data Source=").Append(server).Append(";");

            if (string.IsNullOrEmpty(login))
            {
                connection.Append("Integrated Security=True;");
            }
            else
            {
                connection.Append("User ID=").Append(login).Append("; Password=").Append(password).Append(";");
            }

            return connection.ToString();
        }

        #region IDisposable Members

        /// <summary>
        /// Do clean up.
        /// </summary>
        void IDisposable.Dispose()
        {
            // This instance owns the connection, so every command obtained through CreateCommand
            // stops working after disposal.
            this.connection.Dispose();
            GC.SuppressFinalize(this);
        }
        #endregion

        #region ISqlUtilities Members

        /// <summary>
        /// Opens database connection.
        /// </summary>
        void ISqlUtilities3.Open()
        {
            this.connection.Open();
        }

        /// <summary>
        /// Checks whether the database at specified location is UD database
        /// with specified layout.
        /// </summary>
        /// <param name="schema">Table schema.</param>
        /// <param name="checkDbNames">True in order to check if DBNAME column exist.</param>
        /// <returns>True when database is UD database with specified layout; otherwise, false.</returns>
        bool ISqlUtilities3.IsUdDatabase(string schema, bool checkDbNames)
        {
            return this.IsUdDatabase(schema, checkDbNames);
        }

        /// <summary>
        /// Installs or updates database for UD plugins.
        /// </summary>
        /// <param name="schema">Table schema.</param>
        void ISqlUtilities3.InstallUdPluginsTable(string schema)
        {
            // do not update when database is upgraded
            if (this.IsUdDatabase(schema, true))
            {
                return;
            }

            // If PLUGINS exists without DBNAME, only the column is added. Its DB_NAME() default
            // lets the NOT NULL column be filled for existing rows with the current database name.
            // Otherwise the whole table is created.
            string query = this.IsUdDatabase(schema, false)
                               ? "ALTER TABLE [{0}].[PLUGINS] ADD [DBNAME] [nvarchar](40) NOT NULL DEFAULT DB_NAME()"
                               : @"CREATE TABLE [{0}].[PLUGINS] (
                        [ID]       [tinyint]          NOT NULL,
                        [CLASS]    [uniqueidentifier] NOT NULL,
                        [VERSION]  [nvarchar](50)     NULL,
                        [CONTEXT]  [nvarchar](40)     NOT NULL,
                        [DBNAME]   [nvarchar](40)     NOT NULL,
                        CONSTRAINT [PK_PLUGINS] PRIMARY KEY ([ID]),
                        CONSTRAINT [UQ_PLUGINS] UNIQUE ([CLASS] ASC)
                    )";

            using (IDbCommand command = this.connection.CreateCommand())
            {
                command.CommandText = String.Format(query, schema);
                command.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Installs UD database.
        /// </summary>
        void ISqlUtilities3.InstallUdLogTable(string schema)
        {
            // do not update when database is upgraded
            if (this.IsUdlogDatabase(schema))
            {
                return;
            }

            using (IDbCommand command = this.connection.CreateCommand())
            {
                command.CommandText = string.Format(@"CREATE TABLE [{0}].[LOG](
    [ID]       [bigint]        NOT NULL,
    [Date]     [datetime]      NOT NULL,
    [AppType]  [tinyint]       NOT NULL,
    [Text]     [varchar](4000) NOT NULL,
    CONSTRAINT [PK_LOG] PRIMARY KEY ([ID] ASC) ON [PRIMARY],
    CONSTRAINT [UQ_LOG] UNIQUE ([ID] ASC) ON [PRIMARY]
)", schema);
                command.ExecuteNonQuery();
            }

            // This point is reached only when the LOG table was just created. The table is
            // pre-filled with placeholder rows: 1000 for the UD schema and 10000 for any other
            // schema, with IDs running from 1 to that count.
            int containsMsgs = schema == "UD" ? 1000 : 10000;

            int i = 0;
            using (IDbCommand command = this.connection.CreateCommand())
            {
                // Rows go in batches of at most 1000, which is the SQL Server limit for one INSERT
                // ... VALUES list. With 10000 rows the first batch inserts IDs 1..1000 and the
                // tenth inserts 9001..10000.
                while (i < containsMsgs)
                {
                    StringBuilder query = new StringBuilder();

                    int assignedId = i + 1;
                    // Math.Min clamps the last batch, so no ID ever exceeds containsMsgs.
                    i = Math.Min(i + 1000, containsMsgs);

                    query.AppendFormat("INSERT INTO [{0}].[LOG](ID, Date, AppType, Text) VALUES ({1}, GETDATE(), 0, ' ')", schema, assignedId);
                    for (int j = assignedId + 1; j <= i; j++)
                        query.AppendFormat(", ({0}, GETDATE(), 0, ' ')", j);

                    command.CommandText = query.ToString();
                    command.ExecuteNonQuery();
                }
            }
        }

        /// <summary>
        /// Installs or updates database for UD devices.
        /// </summary>
        /// <param name="schema">Table schema.</param>
        void ISqlUtilities2.InstallUdDevicesTable(string schema)
        {
            // Existence is tested by selecting from the table. Any failure, including a missing
            // schema or a permission error, leads to the CREATE attempt below.
            using (IDbCommand command = this.connection.CreateCommand())
            {
                // test whether the table exists
                command.CommandText = string.Format("SELECT * FROM [{0}].[DEVICES]", schema);

                try
                {
                    using (IDataReader reader = command.ExecuteReader())
                    {
                        // The result of Read is ignored, so an empty DEVICES table still counts as
                        // existing.
                        reader.Read();
                        return;
                    }
                }
                catch (Exception)
                {
                    // cannot read - create the table
                }

                command.CommandText = string.Format(
                    @"CREATE TABLE [{0}].[DEVICES](
                        [ID]                 [int] IDENTITY(1,1) NOT NULL,
                        [TYPE]               [tinyint]           NOT NULL,
                        [DISPLAYED_NAME]     [nvarchar](50)      NULL,
                        [LOCATION]           [nvarchar](50)      NULL,
                        [NOTES]              [text]              NULL,
                        [CONNECT_PARAMETERS] [VARBINARY](256),
                        CONSTRAINT [PK_DEVICES] PRIMARY KEY ([ID])
                      )",
                    schema);

                command.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Creates database command.
        /// </summary>
        /// <returns>The new database command.</returns>
        IDbCommand ISqlUtilities2.CreateCommand()
        {
            return this.connection.CreateCommand();
        }

        /// <summary>
        /// Checks database connection.
        /// </summary>
        /// <returns>True when the connection is established; otherwise, false.</returns>
        bool ISqlUtilities3.CheckConnection()
        {
            // A failed Open propagates as an exception, so this method either throws or returns
            // true.
            this.connection.Open();
            this.connection.Close();
            return true;
        }

        /// <summary>
        /// Switches the database context.
        /// </summary>
        /// <param name="context">Context for which database should be switched.</param>
        /// <returns>Database needed to revert context or empty string when context does not exist.</returns>
        string ISqlUtilities3.SwitchDatabaseContext(string context)
        {
            using (IDbCommand command = this.connection.CreateCommand())
            {
                // remember the database context for revert context process
                command.CommandText = "SELECT DB_NAME()";
                // This is the database active before the switch. It is returned so the caller can
                // hand it to DatabaseRevertContext.
                string swo = command.ExecuteScalar().ToString();

                // determine the database context
                command.CommandText = "SELECT [DBNAME] FROM [PLUGINS] WHERE [CONTEXT] = @CONTEXT";
                // PLUGINS is unqualified here, so it resolves through the caller's default schema
                // in the current database.
                command.Parameters.Clear();
                command.AddParameter("@CONTEXT", DbType.String, context);

                // If no row matches the context, ExecuteScalar returns null and no USE runs.
                object dbNameValue = command.ExecuteScalar();
                command.Parameters.Clear();
                if (dbNameValue == null)
                {
                    return string.Empty;
                }

                string dbName = dbNameValue.ToString();

                // switch context (does not support parameters)
                command.CommandText = "USE " + dbName + ";";
                command.ExecuteNonQuery();

                // The returned name is the database from before the USE, not the one switched
                // into.
                return swo;
            }
        }

        /// <summary>
        /// Switches database to new database context.
        /// </summary>
        /// <param name="database">Database to switch into.</param>
        /// <returns>Current database.</returns>
        string ISqlUtilities3.DatabaseRevertContext(string database)
        {
            using (IDbCommand command = this.connection.CreateCommand())
            {
                // remember the database context for revert context process
                command.CommandText = "SELECT DB_NAME()";
                // The previous database is returned, so switches can be nested by reverting with
                // each returned name in turn.
                string swo = command.ExecuteScalar().ToString();

                // switch context to the target database
                command.CommandText = "USE [" + database + "];";
                command.ExecuteNonQuery();

                return swo;
            }
        }

        /// <summary>
        /// Switches the database user context to the specified context.
        /// </summary>
        /// <param name="context">Context to switch database to.</param>
        /// <returns>Database user cookie.</returns>
        byte[] ISqlUtilities3.SwitchContext(string context)
        {
            using (IDbCommand command = this.connection.CreateCommand())
            {
                // Single quotes are doubled to keep the user name one T-SQL literal; "a'b" becomes
                // 'a''b'. A null context formats as an empty name.
                command.CommandText = string.Format(
                    "DECLARE @cookie varbinary(100); EXECUTE AS USER = '{0}' WITH COOKIE INTO @cookie; SELECT @cookie",
                    context == null ? null : context.Replace("'", "''"));

                // The cookie is the only way to undo this impersonation. It has to go to
                // RevertContext on this same connection.
                return (Byte[])command.ExecuteScalar();
            }
        }

        /// <summary>
        /// Reverts database user context.
        /// </summary>
        /// <param name="cookie">Database user cookie.</param>
        void ISqlUtilities3.RevertContext(byte[] cookie)
        {
            using (IDbCommand command = this.connection.CreateCommand())
            {
                command.Parameters.Clear();
                // REVERT succeeds only with the exact cookie bytes that SwitchContext received for
                // the active impersonation.
                command.CommandText = "REVERT WITH COOKIE = CAST(@COOKIE AS varbinary(100))";

                IDbDataParameter cookieParam = command.CreateParameter();
                cookieParam.ParameterName = "@COOKIE";
                cookieParam.DbType = DbType.Binary;
                cookieParam.Value = cookie;
                command.Parameters.Add(cookieParam);

                command.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Creates database table schema.
        /// </summary>
        /// <param name="schemaName">The name of the new schema name.</param>
        void ISqlUtilities3.CreateTableSchema(string schemaName)
        {
            using (IDbCommand command = this.connection.CreateCommand())
            {
                // CREATE SCHEMA has to be the only statement in its batch, so it runs in a command
                // of its own.
                command.CommandText = "CREATE SCHEMA [" + schemaName + "];";
                command.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Switches database.
        /// </summary>
        /// <param name="database">Name of the database to switch into.</param>
        void ISqlUtilities3.SwitchDatabase(string database)
        {
            using (IDbCommand command = this.connection.CreateCommand())
            {
                command.CommandText = "USE [" + database + "];";
                command.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Makes database offline.
        /// </summary>
        /// <param name="database">The database that needs to be offline.</param>
        void ISqlUtilities3.OfflineDatabase(string database)
        {
            using (IDbCommand command = this.connection.CreateCommand())
            {
                sqlOfflineDatabase(command, database);
            }
        }

        /// <summary>
        /// Makes database online.
        /// </summary>
        /// <param name="database">The database that needs to be online.</param>
        void ISqlUtilities3.OnlineDatabase(string database)
        {
            using (IDbCommand command = this.connection.CreateCommand())
            {
                // MULTI_USER undoes the single-user mode set by OfflineDatabase and DropDatabase.
                command.CommandText = "ALTER DATABASE [" + database + "] SET MULTI_USER WITH ROLLBACK IMMEDIATE;";
                command.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Drops the specified database.
        /// </summary>
        /// <param name="database">Name of the database to be dropped.</param>
        void ISqlUtilities3.DropDatabase(string database)
        {
            using (IDbCommand command = this.connection.CreateCommand())
            {
                command.CommandText = "SELECT DB_NAME()";
                string currentDB = command.ExecuteScalar().ToString();
                // A database cannot be dropped while this session is using it, so the session
                // first moves to master. The name comparison ignores case.
                if (StringComparer.InvariantCultureIgnoreCase.Equals(currentDB, database))
                {
                    command.CommandText = "USE master";
                    command.ExecuteNonQuery();
                }

                // Single-user mode with ROLLBACK IMMEDIATE disconnects other sessions and rolls
                // back their transactions, so DROP DATABASE is not blocked by them.
                sqlOfflineDatabase(command, database);

                command.CommandText = "Drop database [" + database + "];";
                command.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Creates a new empty database.
        /// </summary>
        /// <param name="database">Name of the database.</param>
        void ISqlUtilities3.CreateDatabase(string database)
        {
            using (IDbCommand command = this.connection.CreateCommand())
            {
                command.CommandType = CommandType.Text;
                command.CommandText = "Create database [" + database + "];";
                command.ExecuteNonQuery();

                // The database already exists at this point. The TRY/CATCH keeps a server that
                // rejects the AUTO_CLOSE change from failing the call.
                command.CommandText = "BEGIN TRY "
                    + "    ALTER DATABASE [" + database + "] SET AUTO_CLOSE OFF WITH NO_WAIT "
                + "END TRY "
                + "BEGIN CATCH "
                + "END CATCH;";
                command.ExecuteNonQuery();
            }
        }
        /// <summary>
        /// Creates a new empty database.
        /// </summary>
        /// <param name="database">Name of the database.</param>
        void ISqlUtilities3.CreateDatabaseEx(string database)
        {
            using (IDbCommand command = this.connection.CreateCommand())
            {
                command.CommandType = CommandType.Text;
                bool success = true;
                // When the plain CREATE fails, leftover <database>.mdf and <database>_log.ldf
                // files are taken as the obstacle. They are deleted and creation is retried, and a
                // failure of the retry propagates.
                try
                {
                    command.CommandText = "Create database [" + database + "];";
                    command.ExecuteNonQuery();
                }
                catch (Exception)
                {
                    success = false;
                }
                if (!success)
                {
                    // A non-empty result names the directory where a leftover file could not be
                    // deleted. The retry then places date-suffixed files there, while an empty
                    // result retries with default file locations.
                    string dir = RemoveDatabaseFile(command, database);
                    if (dir != "")
                    {
                        CreateSQLDatabase(command, database, dir);
                    }
                    else
                    {
                        CreateSQLDatabase(command, database);
                    }
                }

                command.CommandText = "BEGIN TRY "
                    + "    ALTER DATABASE [" + database + "] SET AUTO_CLOSE OFF WITH NO_WAIT "
                + "END TRY "
                + "BEGIN CATCH "
                + "END CATCH;";
                command.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Collects the distinct directories of every database file on the server, then deletes
        /// &lt;database&gt;.mdf and &lt;database&gt;_log.ldf in each. It returns "" when the list
        /// can't be read or no delete failed. Otherwise it returns the first directory whose delete
        /// failed and stops there.
        /// </summary>
        private string RemoveDatabaseFile(IDbCommand command, string database)
        { 
            IDataReader reader = null;
            List<string> fileDir = new List<string>();
            try
            {
                command.CommandText = "select physical_name from master.sys.master_files";
                reader = command.ExecuteReader();
                while(reader.Read())
                {
                    // Directories are compared with exact string equality, so paths differing only
                    // in case are probed twice.
                    string dir = Path.GetDirectoryName(reader.GetValue(0).ToString());
                    if (fileDir.IndexOf(dir)==-1)
                    {
                        fileDir.Add(dir);
                    }
                }
            }
            catch(Exception)
            {
                // Nothing has been deleted yet when the file list cannot be read.
                return "";
            }
            finally
            {
                if (reader != null)
                {
                    reader.Close();
                }
            }
            
            foreach (string str in fileDir)
            {
                if (File.Exists(Path.Combine(str, database + ".mdf")))
                {
                    try
                    {
                        File.Delete(Path.Combine(str, database + ".mdf"));
                    }
                    catch (Exception)
                    {
                        return str;
                    }
                }
                if (File.Exists(Path.Combine(str, database + "_log.ldf")))
                {
                    try
                    {
                        File.Delete(Path.Combine(str, database + "_log.ldf"));
                    }
                    catch (Exception)
                    {
                        return str;
                    }
                }
            }
            return "";

        }

        /// <summary>
        /// Suffixing the file names with the current date (yyyyMMdd) keeps the new files apart
        /// from the undeletable ones in the same directory. The logical names become
        /// &lt;database&gt;_data and &lt;database&gt;_log.
        /// </summary>
        private void CreateSQLDatabase(IDbCommand command, string database, string dir)
        {
            command.CommandType = CommandType.Text;
            command.CommandText = "USE master;\n"
                + "\n"
                + "CREATE DATABASE [" + database + "] \n"
                + "ON \n"
                + "( NAME = [" + database + "_data], \n"
                + " FILENAME = '" + Path.Combine(dir, database + DateTime.Now.ToString("yyyyMMdd") + ".mdf") + "' ) \n"
                + "LOG ON \n"
                + "( NAME = [" + database + "_log], \n"
                + " FILENAME = '" + Path.Combine(dir, database + DateTime.Now.ToString("yyyyMMdd") + ".ldf") + "' ) ;";
            command.ExecuteNonQuery();
            command.CommandText = "BEGIN TRY "
                + "    ALTER DATABASE [" + database + "] SET AUTO_CLOSE OFF WITH NO_WAIT "
            + "END TRY "
            + "BEGIN CATCH "
            + "END CATCH;";
            command.ExecuteNonQuery();
        }

        private void CreateSQLDatabase(IDbCommand query, string database)
        {
            query.CommandText = "Create database [" + database + "];";
            query.ExecuteNonQuery();
            query.CommandText = "BEGIN TRY "
                    + "    ALTER DATABASE [" + database + "] SET AUTO_CLOSE OFF WITH NO_WAIT "
                + "END TRY "
                + "BEGIN CATCH "
                + "END CATCH;";
            query.ExecuteNonQuery();
        }
        /// <summary>
        /// Checks existence of the database.
        /// </summary>
        /// <param name="database">Name of the database.</param>
        /// <returns>True when the database exists; otherwise, false.</returns>
        bool ISqlUtilities3.DatabaseExists(string database)
        {
            using (IDbCommand command = this.connection.CreateCommand())
            {
                bool exists = false;

                // Determine current database and store the name
                string current = string.Empty;
                // Existence is tested by trying USE. A database this login cannot enter, or one
                // held in single-user mode by another session, reports false.
                try
                {
                    command.CommandText = "SELECT DB_NAME()";
                    current = command.ExecuteScalar().ToString();
                }
                catch (Exception)
                {
                }

                // Test database existence
                try
                {
                    command.CommandText = "USE [" + database + "];";
                    command.ExecuteNonQuery();

                    exists = true;
                }
                catch (Exception)
                {
                    exists = false;
                }

                // Switch back to previous database if possible
                try
                {
                    // If the current name could not be read, the connection stays in the probed
                    // database when it exists.
                    if (!string.IsNullOrEmpty(current))
                    {
                        command.CommandText = "USE [" + current + "];";
                        command.ExecuteNonQuery();
                    }

                    // A failure to switch back is ignored, and the connection may then remain in
                    // the probed database.
                    return exists;
                }
                catch (Exception)
                {
                    return exists;
                }
            }
        }

        /// <summary>
        /// Backups the specified database.
        /// </summary>
        /// <param name="database">Database which needs to be backed up.</param>
        /// <param name="newDatabaseName">New database and backup file name.</param>
        void ISqlUtilities3.BackupDatabase(string database, string newDatabaseName)
        {
            // Copies the database: a full backup goes to a .bak file beside the source data file,
            // then is restored as newDatabaseName under files of matching names.
            using (IDbCommand command = this.connection.CreateCommand())
            {
                // In sys.master_files type 0 is the data (ROWS) file and type 1 the log file.
                // Without a data file path the copy cannot be placed, so it throws.
                string databasePath = sqlGetDatabasePhisicalFile(command, database, 0);
                if (string.IsNullOrEmpty(databasePath))
                    throw new ArgumentNullException("path");

                string databaseLogical = sqlGetDatabaseLogicalFile(command, database, 0);
                string logLogical = sqlGetDatabaseLogicalFile(command, database, 1);

                string backupFileName = newDatabaseName;
                // Spaces become underscores and invalid file-name characters are removed. "UD
                // copy" gives "UD_copy", so the backup is "<data dir>\UD_copy.bak".
                backupFileName = backupFileName.Replace(" ", "_");

                foreach (char invalidFileChar in Path.GetInvalidFileNameChars())
                    backupFileName = backupFileName.Replace(invalidFileChar.ToString(), "");

                // The restored files reuse this base name: UD_copy.mdf and UD_copy.ldf in the same
                // directory.
                databasePath = Path.Combine(Path.GetDirectoryName(databasePath), backupFileName) + ".bak";

                // INIT overwrites the backup sets in an existing file of the same name, so the
                // file holds only this backup.
                command.CommandText = string.Format(
                     "BACKUP DATABASE [{0}] TO  DISK = N'{1}' WITH NOFORMAT, INIT,  NAME = N'{2}-FullDatabaseBackup', SKIP, NOREWIND, NOUNLOAD,  STATS = 10",
                     database, databasePath, backupFileName);

                command.ExecuteNonQuery();
                // FILE = 1 restores the first backup set in the .bak. The MOVE clauses map the
                // source's logical data and log files to new paths so the source's files are not
                // touched.
                command.CommandText = string.Format(
                 "RESTORE DATABASE [{0}] FROM  DISK = N'{1}' WITH  FILE = 1, MOVE N'{2}' TO N'{4}', MOVE N'{3}' TO N'{5}',  NOUNLOAD,  STATS = 5",
                 newDatabaseName, databasePath, databaseLogical, logLogical,
                 Path.ChangeExtension(databasePath, "mdf"),
                 Path.ChangeExtension(databasePath, "ldf")
                );

                command.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Renames a database out of the way. It detaches the database, renames both files to
        /// &lt;database&gt; + "yyyyMMddhhmmss" (hh being the 12-hour clock), and reattaches them
        /// under that name. The original name is then free.
        /// </summary>
        void ISqlUtilities3.MoveDatabase(string database)
        {
            using (IDbCommand command = this.connection.CreateCommand())
            {
                command.CommandText = "SELECT DB_NAME()";
                string currentDB = command.ExecuteScalar().ToString();

                Dictionary<int, string> files = new Dictionary<int, string>();
                files = sqlGetDatabasePhisicalFiles(command, database);

                string backupname = database + DateTime.Now.ToString("yyyyMMddhhmmss");
                sqlOfflineDatabase(command, database);
                // sp_detach_db needs no other users, which the preceding single-user step ensures.
                command.CommandText = "EXEC sp_detach_db [" + database + "];";
                command.ExecuteNonQuery();

                // Both keys must exist, so the database must have a data and a log file or
                // KeyNotFoundException is thrown. Only the base name of the full path is
                // substituted: "D:\Data\UD.mdf" with backup name "UDX" gives "D:\Data\UDX.mdf".
                string bkMDFFile = Path.Combine(Path.GetDirectoryName(files[0]), backupname + Path.GetExtension(files[0]));
                string bkLDFFile = Path.Combine(Path.GetDirectoryName(files[1]), backupname + Path.GetExtension(files[1]));
                // The files can be renamed only while the database is detached.
                File.Move(files[0], bkMDFFile);
                File.Move(files[1], bkLDFFile);

                // FOR ATTACH registers the renamed files as a new database under the backup name.
                command.CommandText =
                    "CREATE DATABASE [" + backupname + "] ON " +
                    "\t( FILENAME = N'" + bkMDFFile + "'), " +
                    "\t( FILENAME = N'" + bkLDFFile + "') FOR ATTACH ";
                command.ExecuteNonQuery();

                command.CommandText = "BEGIN TRY "
                    + "    ALTER DATABASE [" + database + "] SET AUTO_CLOSE OFF WITH NO_WAIT "
                + "END TRY "
                + "BEGIN CATCH "
                + "END CATCH;";
                command.ExecuteNonQuery();

                command.CommandText = "USE [" + backupname + "] ";
                command.ExecuteNonQuery();

                // The logical names are expected to be <database> and <database>_log. They are
                // renamed to follow the new database name.
                command.CommandText = "ALTER DATABASE [" + backupname + "] "
                + "   MODIFY FILE (NAME=N'" + database + "', NEWNAME=N'" + backupname + "') ";
                command.ExecuteNonQuery();

                command.CommandText = "ALTER DATABASE [" + backupname + "] "
                    + "   MODIFY FILE (NAME=N'" + database + "_log', NEWNAME=N'" + backupname + "_log') ";
                command.ExecuteNonQuery();

                // Returns the session to the database that was active at the start.
                command.CommandText = "USE [" + currentDB + "] ";
                command.ExecuteNonQuery();
            }
        }

        #endregion
        #region ISqlUtilities Members

        /// <summary>
        /// Performs transacted sql script execution.
        /// </summary>
        /// <param name="scriptSource">Stream to the script source.</param>
        /// <param name="gzipped">True when script source is ZIP archive with only one entry.</param>
        void UdSetupApi.ISqlUtilities.ExecuteScript(Stream scriptSource, bool gzipped)
        {
            // Disposing the GZipStream also closes scriptSource. In the other branch the
            // SqlScriptReader closes it, so the caller's stream ends up closed either way.
            if (gzipped)
            {
                using (GZipStream input = new GZipStream(scriptSource, CompressionMode.Decompress))
                {
                    this.ExecuteScript(input);
                }
            }
            else
            {
                this.ExecuteScript(scriptSource);
            }
        }
        /// <summary>
        /// Create a user
        /// </summary>
        /// <param name="user">the name of the user</param>
        void ISqlUtilities3.CreateUser(string user)
        {
            using (IDbCommand command = this.connection.CreateCommand())
            {
                // The existence check can use a parameter, but CREATE LOGIN cannot, so the name is
                // formatted into brackets. The login is a Windows login.
                command.CommandText = string.Format("IF NOT EXISTS(SELECT name FROM master.dbo.syslogins WHERE name = @USER) "
                    + "BEGIN CREATE LOGIN [{0}] FROM WINDOWS END", user);
                command.Parameters.Clear();
                command.AddParameter("@USER", DbType.String, user);
                command.ExecuteNonQuery();
                command.Parameters.Clear();

                // sysadmin membership is requested on every call, whether or not the login was
                // just created.
                command.CommandText = string.Format("EXEC master..sp_addsrvrolemember @loginame = [{0}], @rolename = 'sysadmin'", user);
                command.ExecuteNonQuery();
            }
        }
        #endregion

        /// <summary>
        /// Determines whether the database is already a UD database or not.
        /// </summary>
        /// <param name="schema">Table schema.</param>
        /// <param name="checkDbNames">True in order to test if DBNAME column exists in the PLUGIN table</param>
        /// <returns>True when the database is already a UD database; otherwise, false.</returns>
        private bool IsUdDatabase(string schema, bool checkDbNames)
        {
            using (IDbCommand command = this.connection.CreateCommand())
            {
                // The query fails when the table or any listed column is missing, and that failure
                // is the test. The result of Read is ignored, so an empty table still passes, and
                // with checkDbNames DBNAME must exist too.
                command.CommandText = string.Format(
                    "SELECT [ID], [CLASS], [VERSION], [CONTEXT]{0} FROM [{1}].[PLUGINS]",
                    checkDbNames ? ", [DBNAME]" : string.Empty,
                    schema);

                try
                {
                    using (IDataReader reader = command.ExecuteReader())
                    {
                        reader.Read();
                        return true;
                    }
                }
                catch (Exception)
                {
                    return false;
                }
            }
        }

        /// <summary>
        /// Determines whether the database is already a UD database or not.
        /// </summary>
        /// <param name="schema">Table schema.</param>
        /// <returns>True when the database is already a UD database; otherwise, false.</returns>
        private bool IsUdlogDatabase(string schema)
        {
            using (IDbCommand command = this.connection.CreateCommand())
            {
                // Same rule as IsUdDatabase: the LOG layout is what is tested, not whether it
                // holds rows.
                command.CommandText = string.Format("SELECT TOP 1 [ID], [Date], [AppType], [Text] FROM [{0}].[LOG]", schema);

                try
                {
                    using (IDataReader reader = command.ExecuteReader())
                    {
                        reader.Read();
                        return true;
                    }
                }
                catch (Exception)
                {
                    return false;
                }
            }
        }

        /// <summary>
        /// Performs transacted sql script execution.
        /// </summary>
        /// <param name="scriptSource">Stream to the script source.</param>
        private void ExecuteScript(Stream scriptSource)
        {
            // Statements run one by one in script order. The first failing statement throws and
            // stops the script, with earlier statements already executed.
            using (IDbCommand command = this.connection.CreateCommand())
            using (SqlScriptReader reader = new SqlScriptReader(scriptSource))
            {
                string sql;
                while ((sql = reader.Read()) != null)
                {
                    command.CommandText = sql;
                    command.ExecuteNonQuery();
                }
            }
        }
        /// <summary>
        /// Despite the name, this sets SINGLE_USER and the database stays online. Other sessions
        /// are disconnected and their open transactions rolled back.
        /// </summary>
        private static void sqlOfflineDatabase(IDbCommand query, string database)
        {
            query.CommandText = "ALTER DATABASE [" + database + "] SET SINGLE_USER WITH ROLLBACK IMMEDIATE;";
            query.ExecuteNonQuery();
        }

        /// <summary>
        /// Returns the first file of the given type, 0 for data and 1 for log. It returns an empty
        /// string when the database is unknown or has no such file.
        /// </summary>
        private static string sqlGetDatabasePhisicalFile(IDbCommand query, string database, int type)
        {
            query.CommandType = CommandType.Text;
            query.CommandText = "SELECT F.physical_name " +
                                  "  FROM master.sys.databases D " +
                                       "       LEFT JOIN master.sys.master_files F " +
                                              "              ON D.database_id = F.database_id" + " " +
                                  "WHERE D.name = @DBNAME " +
                                  "  AND type = @FTYPE";
            query.Parameters.Clear();
            query.AddParameter("@DBNAME", DbType.String, database);
            query.AddParameter("@FTYPE", DbType.Int32, type);
            object val = query.ExecuteScalar();
            if (val == null || val == DBNull.Value)
            {
                return string.Empty;
            }
            return Convert.ToString(val);
        }

        private static string sqlGetDatabaseLogicalFile(IDbCommand query, string database, int type)
        {
            query.CommandType = CommandType.Text;
            query.CommandText = "SELECT F.name " +
                                  "  FROM master.sys.databases D " +
                                       "       LEFT JOIN master.sys.master_files F " +
                                              "              ON D.database_id = F.database_id" + " " +
                                  "WHERE D.name = @DBNAME " +
                                  "  AND type = @FTYPE";
            query.Parameters.Clear();
            query.AddParameter("@DBNAME", DbType.String, database);
            query.AddParameter("@FTYPE", DbType.Int32, type);
            object val = query.ExecuteScalar();
            if (val == null || val == DBNull.Value)
            {
                return string.Empty;
            }
            return Convert.ToString(val);
        }

        /// <summary>
        /// Key 0 holds the data file path and key 1 the log file path. A key is absent when no such
        /// file was found.
        /// </summary>
        private static Dictionary<int, string> sqlGetDatabasePhisicalFiles(IDbCommand query, string database)
        {
            Dictionary<int, string> files = new Dictionary<int, string>();

            string mdfFile = sqlGetDatabasePhisicalFile(query, database, 0);
            string ldfFile = sqlGetDatabasePhisicalFile(query, database, 1);

            if (!string.IsNullOrEmpty(mdfFile))
            {
                files.Add(0, mdfFile);
            }

            if (!string.IsNullOrEmpty(ldfFile))
            {
                files.Add(1, ldfFile);
            }

            return files;
        }
    }
}
