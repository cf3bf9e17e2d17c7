/*
 * Discovers, loads and registers plugins, reads and writes configuration values in a database, and
 * exposes the registry's assemblies as a sequence. PluginLoader scans every matching file in the
 * application base directory in parallel, checks that the number of loaders found equals a count
 * read from the database, runs the loaders in parallel, and only then adds the collected
 * assemblies and plugins to the registry. ConfigStore opens a fresh connection for each read or
 * write. On a read error it logs and falls back to the caller's default. On a write error it
 * retries with a second statement.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using RalroLin.Api;
using UdPluginApi;
using UdPluginApi.Framework;
using UdPluginApi.Utilities;
using ZalvaRel;
using ZalvaRel.Extensions;
using ZalvaRel.IoC;

sealed partial class AssemblySource : IPluginComponents, IEnumerable<Assembly>
{
    private readonly IEnumerable<Assembly> assemblies;

    IEnumerator<Assembly> IEnumerable<Assembly>.GetEnumerator() => assemblies.GetEnumerator();
    IEnumerator IEnumerable.GetEnumerator() => assemblies.GetEnumerator();

    /// <summary>
    /// The registry's sequence is taken once here, and each enumeration of this object enumerates
    /// that same sequence again.
    /// </summary>
    private AssemblySource(IPluginRegistry registry) { assemblies = registry.GetAssemblies(); }
}

sealed partial class ConfigStore : IUdSysConfig
{
    private readonly ConnectionFactory connectionFactory;
    private readonly IUdFailureLog failureLog;

    /// <summary>
    /// A found value is true only if it is a string equal to the looked-up text, so DBNull or a
    /// non-string value gives false. With no row or a read error, the default is read as 1 meaning
    /// true, so 0 or 2 give false.
    /// </summary>
    bool IUdSysConfig.GetBool(string key, int defaultValue) => TryReadSetting(key, out var value) ? value as string == StringLookup.yq(-1350920347) : defaultValue == 1;

    /// <summary>
    /// A stored DBNull gives 0, not the default. The default is used only when no row was read.
    /// </summary>
    int IUdSysConfig.GetInt(string key, int defaultValue) => TryReadSetting(key, out var value) ? (value is DBNull ? 0 : Convert.ToInt32(value)) : defaultValue;

    string IUdSysConfig.GetString(string key) => TryReadSetting(key, out var value) && value != null ? Convert.ToString(value) : string.Empty;

    void IUdSysConfig.SetBool(string key, bool value) => WriteSetting(key, value ? 1.ToString() : 0.ToString());

    void IUdSysConfig.SetInt(string key, int value) => WriteSetting(key, value.ToString());

    void IUdSysConfig.SetString(string key, string value) => WriteSetting(key, value);

    /// <summary>
    /// Only the first row is used. A DbException is logged (when logging is on) and swallowed, so
    /// callers fall back to their defaults. Other exception types propagate.
    /// </summary>
    private bool TryReadSetting(string key, out object? value)
    {
        using (var connection = connectionFactory.CreateConnection())
        using (var command = connection.CreateCommand())
        {
            command.CommandText = StringLookup.yq(-1350916175);
            command.AddParameter(StringLookup.yq(-1350914598), DbType.String).Value = key;
            try
            {
                using var reader = command.ExecuteReader();
                if (reader.Read())
                {
                    value = reader[StringLookup.yq(-1350916099)];
                    return true;
                }
            }
            catch (DbException exception)
            {
                if (failureLog.LogOn) failureLog.Write(string.Format(StringLookup.yq(-1350916111), key, exception));
            }
        }

        value = null;
        return false;
    }

    /// <summary>
    /// The second statement reuses the same command and its key and value parameters, changing only
    /// the text. If it also fails, the error is logged and the caller is not told.
    /// </summary>
    public void WriteSetting(string key, string value)
    {
        using (var connection = connectionFactory.CreateConnection())
        using (var command = connection.CreateCommand())
        {
            command.CommandText = StringLookup.yq(-1350916292);
            command.AddParameter(StringLookup.yq(-1350914598), DbType.String).Value = key;
            command.AddParameter(StringLookup.yq(-1350916099), DbType.String).Value = value;
            try
            {
                command.ExecuteNonQuery();
                // Returning here skips the fallback statement once the first one succeeds.
                return;
            }
            catch (DbException)
            {
                command.CommandText = StringLookup.yq(-1350916225);
                try
                {
                    command.ExecuteNonQuery();
                }
                catch (DbException exception)
                {
                    if (failureLog.LogOn) failureLog.Write(string.Format(StringLookup.yq(-1350916477), key, value, exception));
                }
            }
        }
    }

    private ConfigStore(ConnectionFactory factory, IUdFailureLog log)
    {
        connectionFactory = factory;
        failureLog = log;
    }
}

sealed partial class PluginLoader : IPluginLoader, IAvailablePlugins, IEnumerable<PluginDataLoader>
{
    private readonly IAppType appType;
    private readonly IUdFailureLog logger;
    private readonly IDatabaseProviderInitializer pluginHost;
    private readonly AppDomainSetup domainSetup;
    private readonly System.Security.Policy.Evidence evidence;
    private readonly string[] pluginFiles;

    IEnumerator<PluginDataLoader> IEnumerable<PluginDataLoader>.GetEnumerator() => EnumeratePlugins().GetEnumerator();
    IEnumerator IEnumerable.GetEnumerator() => EnumeratePlugins().GetEnumerator();
    /// <summary>
    /// The registry must hold no plugins yet, or this throws. Loader failures surface from WaitAll
    /// as an AggregateException before the registry is touched, so a failed load registers nothing.
    /// </summary>
    void IPluginLoader.LoadPlugins(IServiceProvider serviceProvider)
    {
        var registry = serviceProvider.Resolve<IPluginRegistry>();
        if (registry.GetPlugins().Any()) throw new InvalidOperationException(StringLookup.yq(-1350917713));
        // Materialising the scan here means the files are scanned once for the checks and loading
        // below.
        var files = LoadPluginFiles().ToArray();
        var emptyFiles = files.Where(entry => entry.Key.Length == 0).ToList();
        // Warnings are written only when an ILog resolves. Those entries are excluded from loading
        // either way.
        if (emptyFiles.Count > 0)
            foreach (var file in emptyFiles)
                if (serviceProvider.TryResolve<ILog>(out var log))
                    log.Add(new LogEvent(2508544, log.DefaultComponent, UdLogSeverity.Warning, string.Format(Messages.PluginFileHasNoName(), file.Key)));
        var filesWithPlugins = files.Where(entry => entry.Key.Length > 0).ToArray();
        // Loaders are counted across files, so files yielding 3 and 1 loaders need a registered
        // count of exactly 4.
        var pluginCount = filesWithPlugins.Sum(entry => entry.Value.Count());
        if (pluginCount != CountRegisteredPlugins(serviceProvider.Resolve<ConnectionFactory>())) throw new Exception(Messages.zr());
        var sync = new object();
        var assemblies = new List<Assembly>();
        var plugins = new List<PluginData>();
        var tasks = new Task[filesWithPlugins.Length];
        for (var index = 0; index < filesWithPlugins.Length; index++)
        {
            var fileName = filesWithPlugins[index].Key;
            var loaders = filesWithPlugins[index].Value;
            // Tasks are created unstarted and all started afterwards. Each closure captures its
            // own fileName and loaders copied inside the loop body, not the shared index.
            tasks[index] = new Task(() =>
            {
                foreach (var loader in loaders)
                {
                    var (assembly, plugin) = loader.Load(fileName, serviceProvider);
                    // The lists are shared by all tasks, so additions are locked. Their order
                    // depends on task timing.
                    if (assembly != null) lock (sync) assemblies.Add(assembly);
                    if (plugin != null) lock (sync) plugins.Add(plugin);
                }
            });
        }

        foreach (var task in tasks) task.Start();
        Task.WaitAll(tasks);
        // Assemblies are added before plugins.
        foreach (var assembly in assemblies) registry.AddAssembly(assembly);
        foreach (var plugin in plugins) registry.AddPlugin(plugin);
    }

    /// <summary>
    /// The Guid parameter is parsed from looked-up text on each call, and the scalar result is
    /// converted to int.
    /// </summary>
    private int CountRegisteredPlugins(ConnectionFactory factory)
    {
        using (IDbConnection connection = factory.CreateConnection())
        using (IDbCommand command = connection.CreateCommand())
        {
            command.CommandText = StringLookup.yq(-1350917686);
            command.AddParameter(StringLookup.yq(-1350917837), DbType.Guid).Value = new Guid(StringLookup.yq(-1350910027));
            command.AddParameter(StringLookup.yq(-1350917852), DbType.String, 50).Value = StringLookup.yq(-1350909972);
            return Convert.ToInt32(command.ExecuteScalar());
        }
    }

    /// <summary>
    /// Each enumeration reruns LoadPluginFiles, so each foreach over this loader rescans all plugin
    /// files.
    /// </summary>
    private IEnumerable<PluginDataLoader> EnumeratePlugins()
    {
        foreach (var file in LoadPluginFiles())
        foreach (var loader in file.Value)
            yield return loader;
    }

    /// <summary>
    /// As an iterator this does no work until first enumerated. It then scans all files in
    /// parallel, waits for every scan, and yields pairs in pluginFiles order. Each result is a
    /// List, so enumerating a file's loaders again does not rescan it.
    /// </summary>
    private IEnumerable<KeyValuePair<string, IEnumerable<PluginDataLoader>>> LoadPluginFiles()
    {
        var tasks = new Task<IEnumerable<PluginDataLoader>>[pluginFiles.Length];
        for (var index = 0; index < pluginFiles.Length; index++)
        {
            var owner = this;
            var file = pluginFiles[index];
            tasks[index] = new Task<IEnumerable<PluginDataLoader>>(() =>
            {
                var result = new List<PluginDataLoader>();
                // Every file is scanned with the same evidence and domain setup, taken from the
                // current domain at construction.
                result.AddRange(PluginScanner.LoadPlugins(owner.appType, owner.logger, owner.pluginHost, file, owner.evidence, owner.domainSetup));

                return result;
            });
        }

        foreach (var task in tasks) task.Start();
        Task.WaitAll(tasks);
        for (var index = 0; index < pluginFiles.Length; index++) yield return new KeyValuePair<string, IEnumerable<PluginDataLoader>>(pluginFiles[index], tasks[index].Result);
    }

    private PluginLoader(IAppType type, IUdFailureLog log, IDatabaseProviderInitializer host)
    {
        appType = type;
        logger = log;
        pluginHost = host;
        // The file list is fixed here, top-level files only, so files added later are not seen by
        // this instance.
        var baseDirectory = AppDomain.CurrentDomain.BaseDirectory;
        domainSetup = new AppDomainSetup {ApplicationBase = baseDirectory};
        evidence = AppDomain.CurrentDomain.Evidence;
        pluginFiles = Directory.GetFiles(baseDirectory, StringLookup.yq(-1350917759), SearchOption.TopDirectoryOnly);
    }
}
