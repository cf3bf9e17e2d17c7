/*
 * Picks a backend from the downloader type, returns that backend's application context through the
 * out parameter, and then forwards every public member to the same backend. Because it derives
 * from MarshalByRefObject, it can be called through a proxy from another application domain.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data;

namespace DatabaseProvider
{
    public class DBProvider : MarshalByRefObject
    {
        /// <summary>
        /// Assigned only at the end of the constructor. It is the single target of all forwarding
        /// members, so it never changes for the life of the instance.
        /// </summary>
        readonly IProviderBackend m_provider;

        /// <summary>
        /// None, Multiuser (its backend is not in this build) and any undefined value throw
        /// ArgumentException; a null connection throws
        /// ArgumentNullException before that.
        /// </summary>
        public DBProvider(ConnectionStringSettings connection, DownloaderTypeDB type, Guid applicationClass, out string applicationContext)
        {
            if (connection == null)
                throw new ArgumentNullException();

            IProviderBackend provider;

            // Standalone and Standard share ATSStandalone's value, so they reach the same case.
            // Multiuser and Extended share ATSMultiuser's value and fall to default.
            switch (type)
            {
                case DownloaderTypeDB.ATSStandalone:
                    provider = new StandaloneDbProvider(connection);
                    break;

                default:
                    throw new ArgumentException();
            }



            // The context is queried before m_provider is assigned. Any exception from the
            // backend, such as a connection failure after all retries, therefore propagates and no
            // instance is created.
            string tmpString = provider.GetApplicationContext(applicationClass);

            applicationContext = tmpString;

            m_provider = provider;
        }

        public DownloaderTypeDB DownloaderTypeDB => m_provider.GetDownloaderTypeDB();

        public ITableSchemaInfo GetSchemaForTable(IDbConnection connection, string tableName) => m_provider.GetSchemaForTable(connection, tableName);

        public Version GetPluginVersion(Guid context) => m_provider.GetPluginVersion(context);

        public DateTime GetDBCurrentDateTime() => m_provider.GetDBCurrentDateTime();

        public IDbConnection GetDbConnection(string context) => m_provider.GetDbConnection(context);

        public int GetLastLogID() => m_provider.GetLastLogID();

        public IEnumerable<Tuple<long, DateTime, SessionType, string>> GetLastLogs(int maxCount) => m_provider.GetLastLogs(maxCount);

        public void WriteToLog(string text, byte appType) => m_provider.WriteToLog(text, appType);

        public string GetDatabaseUID(string context) => m_provider.GetDatabaseUID(context);

        public string GetInformativeConnectionString(string connectionString) => m_provider.GetInformativeConnectionString(connectionString);
    }
}
