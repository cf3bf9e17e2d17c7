/*
 * Creates the application's database provider once, on demand, and shares it. GetProvider builds a
 * PluginProvider under a lock, checks the stored plugin version, publishes the provider in
 * _provider and then runs the actions queued through WhenDbInitialized. Interface members that
 * need the provider go through GetProvider, while TryGetDatabaseProvider only reads what has
 * already been published.
 */
using System;
using System.Collections.Concurrent;
using System.Threading;
using DatabaseProvider;
using RalroLin.Api;
using RalroLin.Errors;

internal sealed partial class DatabaseInitializer : MarshalByRefObject, IDatabaseProviderInitializer,
    IApplicationDatabaseInitializer, IDbApiConnectionString
{
    private readonly IAppType _appType;

    private readonly IConnectionStringsSettings _connectionStringsSettings;

    private PluginProvider _provider;

    /// <summary>
    /// Holds actions waiting for the provider; ProcessQueue drains it once _provider is set.
    /// </summary>
    private readonly ConcurrentQueue<Action> _queue = new ConcurrentQueue<Action>();

    private readonly object _syncRoot = new object();

    private DatabaseInitializer(IAppType appType,
                                IConnectionStringsSettings connectionStringsSettings)
    {
        _appType = appType;
        _connectionStringsSettings = connectionStringsSettings;
    }

    private static Guid GetPluginId()
    {
        return new Guid(StringLookup.ResolveString(-1350910027));
    }

    DBProvider IDatabaseProviderInitializer.GetProvider()
    {
        return GetProvider(null);
    }

    string IDatabaseProviderInitializer.GetConnectionString()
    {
        return GetProvider(null).GetConnectionString();
    }

    string IDbApiConnectionString.Value =>
        _connectionStringsSettings.Value.ConnectionString;

    /// <summary>
    /// Never triggers creation, and returns false until GetProvider has succeeded.
    /// </summary>
    bool IDatabaseProviderInitializer.TryGetDatabaseProvider(out DBProvider provider)
    {
        provider = _provider;
        return provider != null;
    }

    void IApplicationDatabaseInitializer.EnsureInitialized(Action<Exception> errorHandler)
    {
        GetProvider(errorHandler);
    }

    void IApplicationDatabaseInitializer.WhenDbInitialized(Action action)
    {
        // The action is enqueued before _provider is checked. If the provider appears between the
        // two steps, GetProvider's own ProcessQueue call still runs the action.
        _queue.Enqueue(action);

        if (_provider != null)
        {
            ProcessQueue();
        }
    }

    private void ProcessQueue()
    {
        while (_queue.TryDequeue(out var action))
        {
            try
            {
                // An exception from one action is swallowed so the rest of the queue still runs.
                action();
            }
            catch (Exception)
            {
            }
        }
    }

    private static DownloaderTypeDB GetDownloaderType(IAppType appType)
    {
        string value = appType.Value;
        // Extended only when the value matches one of the two later strings and not the first;
        // anything else, including null, gives Standard.
        if (value == StringLookup.ResolveString(-1350920347) ||
            value != StringLookup.ResolveString(-1350910019) &&
            value != StringLookup.ResolveString(-1350909964))
        {
            return DownloaderTypeDB.Standard;
        }

        return DownloaderTypeDB.Extended;
    }

    private PluginProvider GetProvider(Action<Exception> errorHandler)
    {
        if (_provider != null)
        {
            return _provider;
        }

        bool lockTaken = false;
        try
        {
            // With an error handler the lock is tried without waiting; without one the wait lasts
            // up to 5000 ms. If the lock still isn't held, the method returns null.
            if (errorHandler != null)
            {
                Monitor.TryEnter(_syncRoot, ref lockTaken);
            }
            else
            {
                Monitor.TryEnter(_syncRoot, 5000, ref lockTaken);
            }

            if (_provider != null)
            {
                return _provider;
            }

            if (!lockTaken)
            {
                return null;
            }

            PluginProvider provider = null;
            // With a handler, construction is retried until it succeeds, and each failure is
            // passed to the handler; without a handler the first failure propagates.
            while (provider == null)
            {
                try
                {
                    provider = new PluginProvider(_connectionStringsSettings,
                                                  GetDownloaderType(_appType));
                }
                catch (Exception exception)
                {
                    if (errorHandler == null)
                    {
                        throw;
                    }

                    errorHandler(exception);
                }
            }

            Version actualVersion = provider.GetPluginVersion(GetPluginId());
            Version expectedVersion = new Version(StringLookup.ResolveString(-1350909972));
            // On a mismatch the exception propagates and _provider stays null, so a later call
            // tries again.
            if (actualVersion != expectedVersion)
            {
                throw new VersionMismatchException(actualVersion, expectedVersion);
            }

            _provider = provider;
            // A null argument tells the handler that initialization succeeded.
            errorHandler?.Invoke(null);
            ProcessQueue();
        }
        finally
        {
            if (lockTaken)
            {
                Monitor.Exit(_syncRoot);
            }
        }

        return _provider;
    }

    private sealed partial class PluginProvider : DBProvider, IBackupDbProvider
    {
        private readonly string _connectionString;

        // The provider looks up this application's context in the database; that context is the
        // connection string the application's connections are opened with.
        internal PluginProvider(IConnectionStringsSettings settings, DownloaderTypeDB type)
            : base(settings.Value, type, GetPluginId(), out string applicationContext)
        {
            _connectionString = applicationContext;
        }

        internal string GetConnectionString()
        {
            return _connectionString;
        }
    }
}
