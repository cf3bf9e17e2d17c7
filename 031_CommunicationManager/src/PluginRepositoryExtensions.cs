/*
 * Extension methods on a connection factory that read, insert, update and delete plugin records
 * and write plugin event rows. Every method opens its own connection from the factory, creates one
 * command, takes its SQL text and parameter names from StringLookup, and disposes both through
 * using blocks. A missing row is reported as a false return, zero, null, Guid.Empty or an empty
 * string, depending on the method. TryRegisterPlugin and LogPluginEvent run several statements on
 * one command, so the order of text changes and parameter bindings there matters.
 */
using System;
using System.Data;
using RalroLin.Api;

using ZalvaRel.Extensions;

internal static class PluginRepositoryExtensions
{
    /// <summary>
    /// Looks a plugin up by integer id and reads only the first row: column 0 is the name, mapped
    /// to null when it holds a database null, and column 1 is the Guid, which is read without a
    /// null check and so must hold a value.
    /// </summary>
    internal static bool TryGetPluginNameAndId(
            this Func<IDbConnection> connectionFactory,
            int pluginId,
            out string name,
            out Guid id)
    {
        using (IDbConnection connection = connectionFactory())
        {
            using (IDbCommand command = connection.CreateCommand())
            {
                command.CommandText = StringLookup.GetString(282948168);

                command.AddParameter(StringLookup.GetString(282948572),
                        DbType.Int32).Value = pluginId;

                using (IDataReader reader = command.ExecuteReader())
                {
                    // With no row, both outputs get their empty defaults and false is returned, so
                    // callers must check the result before using name or id.
                    if (!reader.Read())
                    {
                        name = null;
                        id = Guid.Empty;
                        return false;
                    }

                    name = !reader.IsDBNull(0) ? reader.GetString(0) : null;
                    id = reader.GetGuid(1);
                    return true;
                }
            }
        }
    }

    /// <summary>
    /// Same pattern as TryGetPluginNameAndId, but it matches on a string key and reads three
    /// columns: the int id at 0, the nullable name at 1 and the Guid at 2.
    /// </summary>
    internal static bool TryGetPluginByName(
            this Func<IDbConnection> connectionFactory,
            string key,
            out int pluginId,
            out string name,
            out Guid id)
    {
        using (IDbConnection connection = connectionFactory())
        {
            using (IDbCommand command = connection.CreateCommand())
            {
                command.CommandText = StringLookup.GetString(282948550);

                command.AddParameter(StringLookup.GetString(282947731),
                        DbType.String).Value = key;

                using (IDataReader reader = command.ExecuteReader())
                {
                    if (!reader.Read())
                    {
                        pluginId = 0;
                        name = null;
                        id = Guid.Empty;
                        return false;
                    }

                    pluginId = reader.GetInt32(0);
                    name = !reader.IsDBNull(1) ? reader.GetString(1) : null;
                    id = reader.GetGuid(2);
                    return true;
                }
            }
        }
    }

    /// <summary>
    /// Binds four parameters, of which two are always DBNull, then runs the insert. When exactly
    /// one row is affected, the same command, with its parameters still bound, gets a second text
    /// whose scalar becomes the new id.
    /// </summary>
    internal static bool TryRegisterPlugin(this Func<IDbConnection> connectionFactory,
            string name,
            PluginData pluginData,
            out int id)
    {
        using (IDbConnection connection = connectionFactory())
        {
            using (IDbCommand command = connection.CreateCommand())
            {
                // Both null and "" are stored as DBNull, so an empty name cannot be told apart
                // from no name.
                command.AddParameter(StringLookup.GetString(282947716),
                        DbType.String).Value = !string.IsNullOrEmpty(name) ?
                        (object)name : DBNull.Value;
                command.AddParameter(StringLookup.GetString(282947720),
                        DbType.String).Value = DBNull.Value;
                command.AddParameter(StringLookup.GetString(282947768),
                        DbType.Int16).Value = pluginData.PluginIdentifier;
                command.AddParameter(StringLookup.GetString(282947756),
                        DbType.String).Value = DBNull.Value;
                command.CommandText = StringLookup.GetString(282947795);
                // Any affected-row count other than 1 falls through to id 0 and false.
                if (command.ExecuteNonQuery() == 1)
                {
                    command.CommandText = StringLookup.GetString(282947630);
                    // Convert.ToInt32 accepts whatever numeric type the provider returns, so a
                    // decimal 42 becomes 42.
                    id = Convert.ToInt32(command.ExecuteScalar());

                    return true;
                }
            }
        }

        id = 0;
        return false;
    }

    internal static void UpdatePluginGuid(this Func<IDbConnection> connectionFactory,
            int id,
            Guid guid)
    {
        using (IDbConnection connection = connectionFactory())
        {
            using (IDbCommand command = connection.CreateCommand())
            {
                // Any exception from binding or executing the update is caught and dropped, so the
                // caller receives no sign of whether the Guid was stored.
                try
                {
                    command.CommandText = StringLookup.GetString(282947654);
                    command.AddParameter(StringLookup.GetString(282936109),
                            DbType.Int32).Value = id;
                    command.AddParameter(StringLookup.GetString(282935451),
                            DbType.Guid).Value = guid;
                    command.ExecuteNonQuery();
                }
                catch (Exception)
                {
                }
            }
        }
    }

    internal static Guid GetPluginGuid(this Func<IDbConnection> connectionFactory, int id)
    {
        using (IDbConnection connection = connectionFactory())
        {
            using (IDbCommand command = connection.CreateCommand())
            {
                command.CommandText = StringLookup.GetString(282947847);
                command.AddParameter(StringLookup.GetString(282948572),
                        DbType.Int32).Value = id;
                using (IDataReader reader = command.ExecuteReader())
                {
                    // A missing row yields Guid.Empty, the same value a stored empty Guid would
                    // give.
                    return !reader.Read() ? Guid.Empty : reader.GetGuid(0);
                }
            }
        }
    }

    internal static string GetPluginValueText(this Func<IDbConnection> connectionFactory, int id)
    {
        using (IDbConnection connection = connectionFactory())
        {
            using (IDbCommand command = connection.CreateCommand())
            {
                command.CommandText = StringLookup.GetString(282947908);
                command.AddParameter(StringLookup.GetString(282948572),
                        DbType.Int32).Value = id;
                var result = command.ExecuteScalar();
                // Both a database null and a null scalar (no row) map to "", so an empty result
                // means the value is missing or null.
                return DBNull.Value == result || result is null ? string.Empty : result.ToString();
            }
        }
    }

    internal static int? FindPluginIdByGuid(this Func<IDbConnection> connectionFactory,
            Guid guid)
    {
        using (IDbConnection connection = connectionFactory())
        {
            using (IDbCommand command = connection.CreateCommand())
            {
                command.CommandText = StringLookup.GetString(282947203);
                command.AddParameter(StringLookup.GetString(282947267),
                        DbType.Guid).Value = guid;
                var result = command.ExecuteScalar();
                // The (int) cast unboxes, so the scalar must be a boxed Int32. A missing row or a
                // database null gives a null result instead of an id.
                return DBNull.Value == result || result is null ? (int?)null : (int)result;
            }
        }
    }

    /// <summary>
    /// The affected-row count is ignored, so deleting an id with no row completes without error.
    /// </summary>
    internal static void DeletePluginRecord(this Func<IDbConnection> connectionFactory,
            int id)
    {
        using (IDbConnection connection = connectionFactory())
        {
            using (IDbCommand command = connection.CreateCommand())
            {
                command.CommandText = StringLookup.GetString(282947316);
                command.AddParameter(StringLookup.GetString(282936109),
                        DbType.Int32).Value = id;
                command.ExecuteNonQuery();
            }
        }
    }

    /// <summary>
    /// Reports the id through an out parameter and a bool rather than a nullable int. It reads only
    /// the first row, and on a miss it sets id to 0 and returns false.
    /// </summary>
    internal static bool TryGetPluginIdByGuid(this Func<IDbConnection> connectionFactory,
            Guid guid,
            out int id)
    {
        using (IDbConnection connection = connectionFactory())
        {
            using (IDbCommand command = connection.CreateCommand())
            {
                command.CommandText = StringLookup.GetString(282951319);
                command.AddParameter(StringLookup.GetString(282951382),
                        DbType.Guid).Value = guid;
                using (IDataReader reader = command.ExecuteReader())
                {
                    if (!reader.Read())
                    {
                        id = 0;
                        return false;
                    }

                    id = reader.GetInt32(0);
                    return true;
                }
            }
        }
    }

    /// <summary>
    /// Runs up to three statements on one command. It first counts existing rows for this plugin id
    /// and source and returns early when that count is above zero, so a given pair is written only
    /// once.
    /// </summary>
    internal static void LogPluginEvent(this Func<IDbConnection> connectionFactory,
            ILog log,
            Uri source,
            string action,
            int pluginId)
    {
        using (IDbConnection connection = connectionFactory())
        {
            using (IDbCommand command = connection.CreateCommand())
            {
                command.CommandText = StringLookup.GetString(282947099);
                command.AddParameter(StringLookup.GetString(282936109),
                        DbType.Int32).Value = pluginId;
                command.AddParameter(StringLookup.GetString(282947189),
                        DbType.String,
                        300).Value = source.ToString();

                if (Convert.ToInt32(command.ExecuteScalar()) > 0)
                {
                    return;
                }

                // Reuses the id and source parameters still bound from the first query; isDefault
                // is true only when this second scalar is 0.
                command.CommandText = StringLookup.GetString(282947198);

                bool isDefault = Convert.ToInt32(command.ExecuteScalar()) == 0;

                // The insert binds id and source again, so clearing first stops duplicate
                // parameter names from being left on the command.
                command.Parameters.Clear();
                command.CommandText = StringLookup.GetString(282947532);
                command.AddParameter(StringLookup.GetString(282936109),
                        DbType.Int32).Value = pluginId;
                command.AddParameter(StringLookup.GetString(282947421),
                        DbType.String,
                        50).Value = action;
                // The source URI is written as text with a size of 300, matching the size used for
                // the earlier lookup.
                command.AddParameter(StringLookup.GetString(282947189),
                        DbType.String,
                        300).Value = source.ToString();
                command.AddParameter(StringLookup.GetString(282947393),
                        DbType.Boolean).Value = isDefault;

                command.ExecuteNonQuery();
            }
        }
    }

    internal static bool MatchesPluginCode(this Func<IDbConnection> connectionFactory,
            int expected,
            string key)
    {
        using (IDbConnection connection = connectionFactory())
        {
            using (IDbCommand command = connection.CreateCommand())
            {
                command.CommandText = StringLookup.GetString(282947402);
                command.AddParameter(StringLookup.GetString(282946739),
                        DbType.String).Value = key;
                // A missing row gives a null scalar, whose unboxing throws; that failure and any
                // database error are caught and yield false.
                try
                {
                    return (int)command.ExecuteScalar() != expected;
                }
                catch (Exception)
                {
                    return false;
                }
            }
        }
    }
}
