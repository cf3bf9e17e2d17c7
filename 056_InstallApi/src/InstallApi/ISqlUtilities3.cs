/*
 * Combines the setup API's utility contract with ISqlUtilities2 and adds operations for opening
 * and checking connections, switching and reverting context, managing database lifecycle, and
 * installing tables.
 */
using System;

namespace InstallApi
{
    interface ISqlUtilities3 : UdSetupApi.ISqlUtilities, ISqlUtilities2
    {
        void Open();
        /// <summary>
        /// The checkDbNames flag lets callers choose whether database names also count in the
        /// check.
        /// </summary>
        bool IsUdDatabase(String schema, Boolean checkDbNames);
        void InstallUdPluginsTable(String schema);
        bool CheckConnection();
        string SwitchDatabaseContext(string context);
        string DatabaseRevertContext(string database);
        /// <summary>
        /// The returned byte array has the same type that RevertContext takes as its cookie.
        /// </summary>
        byte[] SwitchContext(string context);
        void RevertContext(byte[] cookie);
        void CreateTableSchema(string schemaName);
        void SwitchDatabase(string database);
        void OfflineDatabase(string database);
        void OnlineDatabase(string database);
        void DropDatabase(string database);
        void CreateDatabase(string database);
        void CreateDatabaseEx(String database);
        void InstallUdLogTable(String schema);
        bool DatabaseExists(string database);
        /// <summary>
        /// Takes both the source database and a second name.
        /// </summary>
        void BackupDatabase(string database, string newDatabaseName);
        void MoveDatabase(string database);
        void CreateUser(String user);
    } // interface ISqlUtilities3
} // namespace InstallApi
