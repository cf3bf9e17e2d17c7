/*
 * Public types shared by the facade and its backends: the downloader kind with alias names, the
 * session kind that log queries report, and the schema-lookup contract returned for a table.
 */
using System;
using System.Collections.Generic;
using System.Data;

namespace DatabaseProvider
{
    public enum DownloaderTypeDB
    {
        None,
        ATSStandalone,
        ATSMultiuser,
        /// <summary>
        /// These aliases do not add new values. Standalone and Standard compare equal to
        /// ATSStandalone, and Multiuser and Extended compare equal to ATSMultiuser.
        /// </summary>
        Standalone = ATSStandalone,
        Multiuser = ATSMultiuser,
        Standard = ATSStandalone,
        Extended = ATSMultiuser,
    }

    public enum SessionType
    {
        Service,
        Client,
        Scheduler,
        Converter,
        Loger,
    }

    public interface ITableSchemaInfo
    {
        string GetTableName(bool raw);
        string GetColumnName(string columnName, bool raw); 
        IEnumerable<string> GetColumnNames();
        DbType GetDbType(string columnName);
        int GetDbTypeSize(string columnName);
        Type GetValueType(string columnName);
    }
}
