using System;
using UdPluginApi.Framework;
using ZalvaRel.Extensions;

/// <summary>
/// Database helpers.
/// </summary>
internal sealed class DatabaseCleanup
{
    #region members
    /// <summary>
    /// Db member.
    /// </summary>
    private readonly IUdDbConnectionFactory m_database;

    /// <summary>
    /// Oldest possible date time arg.
    /// </summary>
    private readonly DateTime m_oldest;
    #endregion

    #region Constructor
    /// <summary>
    /// Memberwise constructor.
    /// </summary>
    /// <param name="database"></param>
    /// <param name="oldest"></param>
    internal DatabaseCleanup(IUdDbConnectionFactory database, DateTime oldest)
    {
        m_database = database;
        m_oldest = oldest;
    }
    #endregion

    #region Internal methods
    /// <summary>
    /// Removes records older than the oldest date.
    /// </summary>
    internal void PurgeOldRecords()
    {
        using (var connection = m_database.CreateConnection())
        using (var command = connection.CreateCommand())
        {
            // One date parameter is bound once and shared by all four statements that run on this
            // command.
            command.AddParameter("sd", System.Data.DbType.DateTime).Value = m_oldest;
            command.CommandText = StringLookup.kt(2076192958);
            // The statements run in a fixed order with no transaction, so a failure part way
            // leaves the earlier deletions in effect.
            command.ExecuteNonQuery();
            command.CommandText = StringLookup.kt(2076192779);
            command.ExecuteNonQuery();
            command.CommandText = StringLookup.kt(2076192864);
            command.ExecuteNonQuery();
            command.CommandText = StringLookup.kt(2076193725);
            command.ExecuteNonQuery();
        }//using
    }
    #endregion
}
