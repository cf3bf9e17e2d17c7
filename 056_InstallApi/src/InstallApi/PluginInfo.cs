namespace InstallApi
{
    using System;
    using System.Collections;
    using System.Data;

    /// <summary>
    /// Represents a UD plugin.
    /// </summary>
    internal class PluginInfo
    {
        /// <summary>
        /// Grants required for plugins to access the database.
        /// </summary>
        private static readonly string[] pluginGrants = 
        { 
            "SELECT ON [UD].[DEVICES]",
            "SELECT ON [UD].[PLUGINS]",
        };

        /// <summary>
        /// Grants required for client applications to access the database.
        /// </summary>
        private static readonly string[] applicationGrants = 
        {
            "INSERT ON [UD].[DEVICES]",
            "DELETE ON [UD].[DEVICES]",
            "UPDATE ON [UD].[DEVICES]",
        };

        /// <summary>
        /// Grants required for setup to install plugin.
        /// </summary>
        private static readonly string[] setupGrants = 
        {
            "REFERENCES ON [UD].[DEVICES]",
            "CREATE TABLE",
            "CREATE PROCEDURE",
        };

        /// <summary>
        /// Name of the database table schema.
        /// </summary>
        private readonly string schema;

        /// <summary>
        /// The GUID identifying the plugin.
        /// </summary>
        private readonly Guid pluginClass;

        /// <summary>
        /// Initializes a new instance of the <see cref="PluginInfo"/> class.
        /// </summary>
        /// <param name="schema">Database schema.</param>
        /// <param name="pluginClass">Class identifier.</param>
        private PluginInfo(string schema, Guid pluginClass)
        {
            this.pluginClass = pluginClass;
            this.schema = schema;
        }

        /// <summary>
        /// Gets identifier of the plugin.
        /// </summary>
        internal byte Identifier { get; private set; }

        /// <summary>
        /// Gets version of the plugin.
        /// </summary>
        internal string Version { get; private set; }

        /// <summary>
        /// Gets database user context to be used by the plugin.
        /// </summary>
        internal string Context { get; private set; }

        /// <summary>
        /// Gets the database to be used by the plugin.
        /// </summary>
        internal string PluginDatabase { get; private set; }

        /// <summary>
        /// Gets a value indicating whether plugin is registered.
        /// </summary>
        /// <param name="databaseConnection">Connection to the database.</param>
        /// <param name="database">Database name.</param>
        /// <returns>True when the plugin is at least install once.</returns>
        internal static bool PluginRegistered(ISqlUtilities2 databaseConnection, string database)
        {
            // True when any PLUGINS row has this DBNAME. Any query failure yields false, such as a
            // missing table or DBNAME column.
            using (IDbCommand command = databaseConnection.CreateCommand())
            {
                try
                {
                    command.CommandText = "IF EXISTS(SELECT [CLASS]             " +
                                            "FROM [PLUGINS]            " +
                                           "WHERE [DBNAME] = @DBNAME) \t" +
                                 "SELECT 1 ELSE \t" +
                                 "SELECT 0;";
                    command.Parameters.Clear();
                    command.AddParameter("@DBNAME", DbType.String, database);
                    return Convert.ToInt32(command.ExecuteScalar()) == 1;
                }
                catch (Exception)
                {
                    return false;
                }
            }
        }

        /// <summary>
        /// Gets information and creates new a UD plugin.
        /// </summary>
        /// <param name="databaseConnection">Connection to the database.</param>
        /// <param name="schema">Database schema.</param>
        /// <param name="pluginClass">Class identifier.</param>
        /// <param name="pluginContext">default provate database.</param>
        /// <returns>Registered or newly created plugin.</returns>
        internal static PluginInfo GetRegisteredPlugin(ISqlUtilities2 databaseConnection, string schema, Guid pluginClass, string pluginContext)
        {
            // The same command serves both steps. A new plugin row is created only when the class
            // is not yet registered.
            using (IDbCommand command = databaseConnection.CreateCommand())
            {
                PluginInfo info = Load(command, schema, pluginClass);

                return info ?? Create(command, schema, pluginClass, pluginContext);
            }
        }

        /// <summary>
        /// Creates plugin related database enviroment.
        /// </summary>
        /// <param name="databaseConnection">Connection to the database.</param>
        internal void CreatePluginEnviroment(ISqlUtilities2 databaseConnection)
        {
            using (IDbCommand command = databaseConnection.CreateCommand())
            {
                string pluginTable = GetPluginTable(this.schema);
                // The schema is named "UD-" plus the identifier, so identifier 7 gives "UD-7". It
                // is also the user's default schema.
                string schemaAuthorization = string.Format("UD-{0}", this.Identifier);

                try
                {
                    // The user is created first because the schema below is owned by that user.
                    CreateUser(command, this.Context, schemaAuthorization);
                }
                catch (Exception exception)
                {
                    // The cleanup removes the PLUGINS row that Create inserted, which frees the ID
                    // slot. Cleanup errors are swallowed so the original exception is what gets
                    // reported.
                    DeleteUser(command, this.Context);
                    Delete(command, pluginTable, this.Identifier);
                    throw new Exception("Unable to create environment for the plugin.", exception);
                }

                try
                {
                    CreateSchema(command, schemaAuthorization, this.Context);
                }
                catch (Exception exception)
                {
                    // This cleanup drops the schema and the PLUGINS row.
                    DeleteSchema(command, schemaAuthorization);
                    Delete(command, pluginTable, this.Identifier);
                    throw new Exception("Unable to create environment for the plugin.", exception);
                }

                try
                {
                    GrantAccess(command, this.Context, pluginGrants);
                    GrantAccess(command, this.Context, applicationGrants);
                    // Grants are applied one at a time, and a failure leaves the earlier ones in
                    // place. The setup grants can later be revoked on their own through
                    // RevokeSetupAccess.
                    GrantAccess(command, this.Context, setupGrants);
                }
                catch (Exception exception)
                {
                    DeleteSchema(command, schemaAuthorization);
                    Delete(command, pluginTable, this.Identifier);
                    throw new Exception("Unable to create environment for the plugin.", exception);
                }
            }
        }

        /// <summary>
        /// Grants access for the context user to the relevant database objects
        /// required by setup.
        /// 
        /// This function is used for updating plugin databases.
        /// </summary>
        /// <param name="databaseConnection">Connection to the database.</param>
        internal void GrantSetupAccess(ISqlUtilities2 databaseConnection)
        {
            using (IDbCommand command = databaseConnection.CreateCommand())
            {
                GrantAccess(command, this.Context, setupGrants);
            }
        }

        /// <summary>
        /// Revokes static grants for the context user to the relevant database
        /// objects required by setup.
        /// 
        /// This function is used for updating plugin databases.
        /// </summary>
        /// <param name="databaseConnection">Connection to the database.</param>
        internal void RevokeSetupAccess(ISqlUtilities2 databaseConnection)
        {
            using (IDbCommand command = databaseConnection.CreateCommand())
            {
                RevokeAccess(command, this.Context, setupGrants);
            }
        }

        /// <summary>
        /// Updates version of the plugin database.
        /// </summary>
        /// <param name="databaseConnection">Connection to the database.</param>
        /// <param name="version">Database version.</param>
        internal void UpdatePluginDatabaseVersion(ISqlUtilities2 databaseConnection, string version)
        {
            string pluginTable = GetPluginTable(this.schema);

            using (IDbCommand command = databaseConnection.CreateCommand())
            {
                // Table names cannot be parameters, so the table is formatted in while the values
                // stay parameters.
                command.CommandText = string.Format(
                    "UPDATE {0} SET [VERSION]=@VERSION WHERE [ID]=@ID", pluginTable);

                command.Parameters.Clear();
                command.AddParameter("@ID", DbType.Byte, this.Identifier);
                command.AddParameter("@VERSION", DbType.String, version);
                command.ExecuteNonQuery();

                // remember the new version
                this.Version = version;
            }
        }

        /// <summary>
        /// Creates name of plugin database table from the specified schema.
        /// </summary>
        /// <param name="schema">Table schema.</param>
        /// <returns>Encoded schema name.</returns>
        private static string GetPluginTable(string schema)
        {
            // Schema "UD" gives "[UD].[PLUGINS]". A null or empty schema gives "[PLUGINS]",
            // resolved through the user's default schema.
            return string.Format(
                "{0}[PLUGINS]", !string.IsNullOrEmpty(schema) ? string.Format("[{0}].", schema) : string.Empty);
        }

        /// <summary>
        /// Loads information about plugin from the database.
        /// </summary>
        /// <param name="command">Database command.</param>
        /// <param name="schema">Plugin schema.</param>
        /// <param name="pluginClass">Plugin class identifier.</param>
        /// <returns>The loaded plugin information.</returns>
        private static PluginInfo Load(IDbCommand command, string schema, Guid pluginClass)
        {
            string pluginTable = GetPluginTable(schema);

            command.Parameters.Clear();
            command.CommandText = string.Format(
                "SELECT [ID], [VERSION], [CONTEXT], [DBNAME] FROM {0} WHERE [CLASS]=@CLASS", pluginTable);

            command.AddParameter("@CLASS", DbType.Guid, pluginClass);
            using (IDataReader reader = command.ExecuteReader())
            {
                if (!reader.Read())
                {
                    // Null means the class is not registered, which makes GetRegisteredPlugin
                    // create it.
                    return null;
                }

                // Ordinals follow the SELECT: 0 ID, 1 VERSION, 2 CONTEXT, 3 DBNAME. Only VERSION
                // is nullable in the table definition.
                return new PluginInfo(schema, pluginClass)
                    {
                        PluginDatabase = reader.GetString(3),
                        Context = reader.GetString(2),
                        Identifier = reader.GetByte(0),
                        Version = !reader.IsDBNull(1) ? reader.GetString(1) : null,
                    };
            }
        }

        /// <summary>
        /// Creates new plugin environment in the database.
        /// </summary>
        /// <param name="command">Database command.</param>
        /// <param name="schema">Plugin schema.</param>
        /// <param name="pluginClass">Plugin class identifier.</param>
        /// <param name="pluginDatabase">Default private database.</param>
        /// <returns>The loaded plugin information.</returns>
        private static PluginInfo Create(IDbCommand command, string schema, Guid pluginClass, string pluginDatabase)
        {
            string pluginTable = GetPluginTable(schema);

            PluginInfo plugin = new PluginInfo(schema, pluginClass);
            plugin.PluginDatabase = pluginDatabase;
            // Each plugin gets a new user name of "UD-" plus a hyphenated GUID, unique per plugin.
            plugin.Context = string.Format("UD-{0:D}", Guid.NewGuid());

            // The IDs already in use are read once. The primary key still rejects any ID taken
            // after this read.
            BitArray allocatedIDs = new BitArray(255);

            // cache the currently allocated IDs
            command.Parameters.Clear();
            command.CommandText = "SELECT [ID] FROM " + pluginTable;
            using (IDataReader reader = command.ExecuteReader())
            {
                while (reader.Read())
                {
                    allocatedIDs[reader.GetByte(0)] = true;
                }
            }

            // prepare insert query
            command.Parameters.Clear();

            command.CommandText = "INSERT INTO " + pluginTable +
                                  " ([ID], [CLASS], [CONTEXT], [DBNAME]) VALUES (@ID, @CLASS, @CONTEXT, @DBNAME)";

            command.AddParameter("@CLASS", DbType.Guid, plugin.pluginClass);
            command.AddParameter("@CONTEXT", DbType.String, plugin.Context);
            command.AddParameter("@DBNAME", DbType.String, plugin.PluginDatabase);

            // try to insert the new plugin into the database
            for (int i = 0; i <= 255; ++i)
            {
                // The lowest free ID is tried first, so with 0, 1 and 3 in use the plugin gets 2.
                if (!allocatedIDs[i])
                {
                    try
                    {
                        // Only @ID changes between attempts, while the other parameters stay
                        // bound.
                        if (command.Parameters.Contains("@ID"))
                        {
                            command.Parameters.RemoveAt("@ID");
                        }

                        command.AddParameter("@ID", DbType.Byte, i);
                        // Any failed insert moves on to the next free ID.
                        command.ExecuteNonQuery();

                        plugin.Identifier = (byte)i;
                        return plugin;
                    }
                    catch (Exception)
                    {
                        // This probably means that the ID was allocated in
                        // meantime - try another ID and repeat the insert.
                        continue;
                    }
                }
            }

            // cannot allocate plugin
            throw new Exception("There is not free slot in plugins database.");
        }

        /// <summary>
        /// Deletes plugin information from the database.
        /// </summary>
        /// <param name="command">Database command.</param>
        /// <param name="pluginTable">Plugin table.</param>
        /// <param name="identifier">Plugin identifier.</param>
        private static void Delete(IDbCommand command, string pluginTable, byte identifier)
        {
            // Used only during cleanup, so a failure here is swallowed.
            command.CommandText = "DELETE FROM " + pluginTable + " WHERE [ID]=@ID";
            command.Parameters.Clear();
            command.AddParameter("@ID", DbType.Byte, identifier);

            try
            {
                command.ExecuteNonQuery();
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Creates the specified user for accessing database.
        /// </summary>
        /// <param name="command">Database command.</param>
        /// <param name="user">User to create in the database.</param>
        /// <param name="defaultSchema">Default user schema.</param>
        private static void CreateUser(IDbCommand command, string user, string defaultSchema)
        {
            // WITHOUT LOGIN makes a user that exists only in this database and is entered through
            // EXECUTE AS USER, as SwitchContext does.
            command.CommandText = string.Format("CREATE USER [{0}] WITHOUT LOGIN WITH DEFAULT_SCHEMA = [{1}]", user, defaultSchema);
            command.ExecuteNonQuery();
        }

        /// <summary>
        /// Deletes user from the database.
        /// </summary>
        /// <param name="command">Database command.</param>
        /// <param name="user">User to delete from the database.</param>
        private static void DeleteUser(IDbCommand command, string user)
        {
            try
            {
                command.CommandText = string.Format("DROP USER [{0}]", user);
                command.ExecuteNonQuery();
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Creates database schema.
        /// </summary>
        /// <param name="command">Database command.</param>
        /// <param name="schema">Schema to create in the database.</param>
        /// <param name="authorization">Schema owner.</param>
        private static void CreateSchema(IDbCommand command, string schema, string authorization)
        {
            // Running on its own command leaves the shared command's text and parameters
            // untouched.
            using (IDbCommand schemaCommand = command.Connection.CreateCommand())
            {
                schemaCommand.CommandText = string.Format("CREATE SCHEMA [{0}] AUTHORIZATION [{1}]", schema, authorization);
                schemaCommand.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Deletes schema from the database.
        /// </summary>
        /// <param name="command">Database command.</param>
        /// <param name="schema">Schema to delete from the database.</param>
        private static void DeleteSchema(IDbCommand command, string schema)
        {
            try
            {
                command.CommandText = string.Format("DROP SCHEMA [{0}]", schema);
                command.ExecuteNonQuery();
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Grants dynamic access for specified user.
        /// </summary>
        /// <param name="command">Database command.</param>
        /// <param name="user">Name of the user for which access should be granted.</param>
        /// <param name="grants">Access grants to be granted.</param>
        private static void GrantAccess(IDbCommand command, string user, params string[] grants)
        {
            foreach (string grant in grants)
            {
                // For example this builds "GRANT SELECT ON [UD].[DEVICES] TO [UD-<guid>]". A
                // failure stops the remaining grants.
                command.CommandText = string.Format("GRANT {0} TO [{1}]", grant, user);
                command.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Revokes access for specified user.
        /// </summary>
        /// <param name="command">Database command.</param>
        /// <param name="user">Name of the user for which access should be revoked.</param>
        /// <param name="grants">Access grants to be revoked.</param>
        private static void RevokeAccess(IDbCommand command, string user, params string[] grants)
        {
            foreach (string grant in grants)
            {
                command.CommandText = string.Format("REVOKE {0} FROM [{1}]", grant, user);
                command.ExecuteNonQuery();
            }
        }
    }
}
