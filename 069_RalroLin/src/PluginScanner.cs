/*
 * Loads a plugin assembly inside a new AppDomain, finds the plugin types in it and returns one
 * descriptor per type. Each type needs exactly one PLUGIN_SCRIPTS row for its class and version,
 * and its services must pass validation. Each plugin is built with its own service provider,
 * validated, then disposed. The domain is unloaded whatever the outcome, and any failure yields an
 * empty array plus an optional failure-log entry.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Security.Policy;
using RalroLin;
using RalroLin.Api;
using RalroLin.Tools;
using UdPluginApi;
using UdPluginApi.Plugin;
using UdPluginApi.Utilities;
using ZalvaRel.Extensions;
using ZalvaRel.IoC;

/// <summary>
/// Deriving from MarshalByRefObject lets LoadPlugins call ScanAssembly through a proxy, so the
/// work, including Assembly.LoadFile, runs in the new domain.
/// </summary>
internal sealed class PluginScanner : MarshalByRefObject
{
    /// <summary>
    /// The attribute may sit on the type or an ancestor, since GetAttribute walks base types. Both
    /// interfaces are needed because later code casts to IServiceProvider and IDisposable.
    /// </summary>
    private static bool IsPluginType(Type type)
    {
        return (GetAttribute<UdPluginAttribute>(type) != null) && (typeof(IServiceProvider).IsAssignableFrom(type) && typeof(IDisposable).IsAssignableFrom(type));
    }

    /// <summary>
    /// Expects a type that carries UdPluginAttribute, as checked by IsPluginType; otherwise the
    /// attribute lookup yields null and reading CommunicationType throws.
    /// </summary>
    private static bool IsValidPlugin(object plugin)
    {
        // Direct plugins must not expose IUdProbe and Probe plugins must; any other communication
        // type is rejected outright.
        switch (GetAttribute<UdPluginAttribute>(plugin.GetType()).CommunicationType)
        {
            case UdCommunicationType.Direct:
                if (((IServiceProvider) plugin).GetService(typeof(IUdProbe)) is IUdProbe)
                {
                    return false;
                }
                break;

            case UdCommunicationType.Probe:
                if (!(((IServiceProvider) plugin).GetService(typeof(IUdProbe)) is IUdProbe))
                {
                    return false;
                }
                break;

            default:
                return false;
        }
        IUdPluginInfo service = ((IServiceProvider) plugin).GetService(typeof(IUdPluginInfo)) as IUdPluginInfo;
        if (service == null)
        {
            return false;
        }
        if (string.IsNullOrEmpty(service.GetDisplayName()))
        {
            return false;
        }
        IUdActivator activator = ((IServiceProvider) plugin).GetService(typeof(IUdActivator)) as IUdActivator;
        if (activator == null)
        {
            return false;
        }
        IUdCommandInfo[] commandsInfo = activator.GetCommandsInfo();
        // A null command array counts the same as an empty one, so at least one command is
        // required.
        if ((commandsInfo == null) || (commandsInfo.Length == 0))
        {
            return false;
        }
        // The && chain stops at the first missing service, so the later GetService calls are
        // skipped.
        return (((((IServiceProvider) plugin).GetService(typeof(IUdManager)) is IUdManager) && (((IServiceProvider) plugin).GetService(typeof(IUdSchedulerInfo)) is IUdSchedulerInfo)) && (((IServiceProvider) plugin).GetService(typeof(IUdResourceDataProvider)) is IUdResourceDataProvider)) && (((IServiceProvider) plugin).GetService(typeof(IUdGuiProvider)) is IUdGuiProvider);
    }

    /// <summary>
    /// ScanAssembly throws on the first bad type, and that exception is caught here. So one invalid
    /// class makes the whole file yield no plugins, not just that class.
    /// </summary>
    internal static IEnumerable<PluginDataLoader> LoadPlugins(IAppType appType, IUdFailureLog failureLog, IDatabaseProviderInitializer databaseProvider, string target, Evidence evidence, AppDomainSetup setup)
    {
        AppDomain domain = null;
        try
        {
            domain = AppDomain.CreateDomain(target, evidence, setup);
            Type type = typeof(PluginScanner);
            // NonPublic is needed because the only constructor is private.
            return ((PluginScanner) domain.CreateInstance(type.Assembly.FullName, type.FullName, false, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.CreateInstance, null, null, null, null).Unwrap()).ScanAssembly(databaseProvider, appType, target);
        }
        catch (Exception exception)
        {
            if (failureLog.LogOn)
            {
                object[] objArray1 = new object[] { databaseProvider, target, evidence, setup, exception };
                failureLog.Write(string.Format("Plugin found controlled exception creating domain location ='{0}', target ='{1}', evidence ='{2}', setup ='{3}'\r\nException : {4}", objArray1));
            }
            return new PluginDataLoader[0];
        }
        finally
        {
            // Finally runs after ScanAssembly has produced its result or thrown. Domain stays null
            // when CreateDomain itself failed.
            if (domain != null)
            {
                AppDomain.Unload(domain);
            }
        }
    }

    /// <summary>
    /// Each level is searched with inherit false, so the nearest level declaring T wins. For
    /// example, if only the base class is marked, a derived type returns the base's attribute. More
    /// than one instance on that level returns null, as does reaching the end of the chain.
    /// </summary>
    private static T GetAttribute<T>(Type type) where T: Attribute
    {
        while (type != null)
        {
            object[] customAttributes = type.GetCustomAttributes(typeof(T), false);
            if (customAttributes.Length == 0)
            {
                type = type.BaseType;
                continue;
            }
            if (customAttributes.Length != 1)
            {
                return default(T);
            }
            return (T) customAttributes[0];
        }
        return default(T);
    }

    private PluginDataLoader[] ScanAssembly(IDatabaseProviderInitializer databaseProvider, IAppType appType, string path)
    {
        Assembly assembly = Assembly.LoadFile(path);
        // One connection and one prepared command serve every plugin type; only the parameter
        // values change per type.
        using (IDbConnection connection = databaseProvider.GetProvider().GetDbConnection(databaseProvider.GetConnectionString()))
        {
            using (IDbCommand command = connection.CreateCommand())
            {
                command.CommandText = "select\r\n  PS.PLUS_BRIDGE_TYPE, PS.PLUS_BRIDGE_SCRIPT\r\nfrom\r\n  PLUGIN_SCRIPTS PS\r\nwhere\r\n  PS.PLUS_CLASS = :PLUS_CLASS and\r\n  PS.PLUS_VERSION = :PLUS_VERSION";
                IDbDataParameter parameter = command.AddParameter("PLUS_CLASS", DbType.Guid);
                IDbDataParameter parameter2 = command.AddParameter("PLUS_VERSION", DbType.String, 50);
                command.Prepare();
                List<PluginDataLoader> list = new List<PluginDataLoader>();
                foreach (Type type in assembly.GetTypes().Where(candidate => IsPluginType(candidate)))
                {
                    UdPluginAttribute attribute = GetAttribute<UdPluginAttribute>(type);
                    UdProbeAttribute attribute2 = GetAttribute<UdProbeAttribute>(type);
                    parameter.Value = attribute.ClassIdentifier;
                    parameter2.Value = attribute.Version.ToString();
                    using (IDataReader reader = command.ExecuteReader())
                    {
                        // Zero rows and more than one row both mean the class and version pair is
                        // not uniquely defined, so both throw.
                        if (!reader.Read())
                        {
                            throw new FileLoadException("Invalid plugin definition", assembly.Location);
                        }
                        // Column 0 becomes the descriptor's Identifier and column 1 its Context;
                        // the script is also handed to the plugin's service provider.
                        byte identifier = reader.GetByte(0);
                        string item = reader.GetString(1);
                        if (reader.Read())
                        {
                            throw new FileLoadException("Invalid plugin definition", assembly.Location);
                        }
                        // Each type gets a fresh container holding the database provider, the app
                        // type and the database tools.
                        IocBuilder builder = IocBuilder.Create((IServiceProvider) null).RegisterInstance<IDatabaseProviderInitializer>(databaseProvider).RegisterInstance<IAppType>(appType);
                        PluginServiceProvider provider = new PluginServiceProvider(IocExtensions.RegisterDatabaseTools(builder).ToServiceProvider(), item);
                        // The instance exists only for validation and is disposed when this block
                        // ends.
                        using (IDisposable disposable = assembly.CreateInstance(type.FullName, false, BindingFlags.CreateInstance, null, new object[] { provider }, null, null) as IDisposable)
                        {
                            PluginData data = new PluginData(disposable, attribute.ClassIdentifier, attribute.CommunicationType, (attribute2 != null) ? attribute2.FamilyIdentifier : Guid.Empty, identifier, item);
                            // The provider gets the plugin data before IsValidPlugin starts
                            // querying the plugin's services.
                            provider.SetPluginData(data);
                            if (!IsValidPlugin(disposable))
                            {
                                throw new FileLoadException("Invalid plugin definition class", assembly.Location);
                            }
                        }
                        // The descriptor holds assembly and type names plus attribute values, not
                        // the disposed instance.
                        PluginDataLoader loader1 = new PluginDataLoader {
                            AssemblyName = assembly.FullName,
                            FullTypeName = type.FullName,
                            Class = attribute.ClassIdentifier,
                            Type = attribute.CommunicationType,
                            Identifier = identifier,
                            Context = item,
                            ProbeFamilly = (attribute2 != null) ? attribute2.FamilyIdentifier : Guid.Empty,
                            DbBackupManifest = attribute.DbBackupManifest,
                            Version = attribute.Version
                        };
                        list.Add(loader1);
                    }
                }
                return list.ToArray();
            }
        }
    }

    /// <summary>
    /// Reached through reflection in LoadPlugins.
    /// </summary>
    private PluginScanner()
    {
    }
}
