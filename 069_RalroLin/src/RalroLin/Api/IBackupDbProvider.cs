namespace RalroLin.Api
{
    using System.Data;
    using DatabaseProvider;

    /// <summary>
    /// Represents a component that is able to establish a connection to the backup database.
    /// </summary>
    public interface IBackupDbProvider
    {
        /// <summary>
        /// Gets the schema of the specified table.
        /// </summary>
        /// <param name="connection">Connection.</param>
        /// <param name="tableName">Table name.</param>
        /// <returns>Table schema.</returns>
        ITableSchemaInfo GetSchemaForTable(IDbConnection connection, string tableName);

        /// <summary>
        /// Gets the database connection for the specified context.
        /// </summary>
        /// <param name="context">Context.</param>
        /// <returns>Database connection.</returns>
        IDbConnection GetDbConnection(string context);
    }
}
