/*
 * Internal contracts. A small family of enumerator-style interfaces pairs item access with an
 * explicit Release. IProviderBackend lists the operations that DBProvider forwards and that
 * StandaloneDbProvider implements.
 */
using System;
using System.Collections.Generic;
using System.Data;
using DatabaseProvider;

interface IDataSource { IEnumeratorSource CreateReader(); }
interface IEnumerableSource<TypeArgument> : IDataSource { IGenericEnumerator<TypeArgument> GetEnumerator(); }
interface IReleasable { void Release(); }

interface IEnumeratorSource
{ 
    bool MoveNext(); 
    object Current { get; } 
    void Reset();
}

/// <summary>
/// The new Current hides the object-typed Current of IEnumeratorSource, giving callers a typed
/// value.
/// </summary>
interface IGenericEnumerator<T> : IEnumeratorSource, IReleasable { new T Current { get; } }

interface IProviderBackend
{
    DownloaderTypeDB GetDownloaderTypeDB();
    /// <summary>
    /// Each pair maps a placeholder token (Key) to the concrete database name (Value). The expand
    /// and collapse helpers consume the pairs, and so does TableSchemaInfo when it resolves table
    /// names.
    /// </summary>
    IEnumerable<KeyValuePair<string, string>> EnumParameterDBName();
    ITableSchemaInfo GetSchemaForTable(IDbConnection connection, string tableName);
    IDbConnection GetDbConnection(string context);
    Version GetPluginVersion(Guid context);
    string GetApplicationContext(Guid context);
    DateTime GetDBCurrentDateTime();
    int GetLastLogID();
    IEnumerable<Tuple<long, DateTime, SessionType, string>> GetLastLogs(int maxCount);
    void WriteToLog(string text, byte applicationType);
    string GetDatabaseUID(string context);
    string GetInformativeConnectionString(string connectionString);
}
