/*
 * Connects the plug-in to the host's UdPluginApi. PluginActivator turns stored or edited
 * parameters into ConnectionSettings, exposes the commands held by CommandRegistry and creates the
 * device object for a context. ImportManager probes, imports and loads native device files through
 * PanelManager. UsbDeviceRecognizer matches an attached USB device by its descriptor, and
 * DeviceInfoAdapter presents discovery data as the host's device info. Services come from the
 * IServiceProvider passed to the constructors, except in Import, which resolves them from the
 * import context, and CommandRegistry is resolved again on each command query.
 */
using ZENBEZA.Utilities;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using UdPluginApi;
using UdPluginApi.Data;
using UdPluginApi.Framework;
using UdPluginApi.Framework.Context;
using UdPluginApi.Plugin;
using UdPluginApi.Utilities;
using ZalvaRel.IoC;
using ZENBEZA.PanelManager;
using ZalvaRel.Configuration;
using ZalvaRel.Templates;
using System.IO;
using ZENBEZA.PanelManager.Api;
using ZalvaRel.Usb;
using System.Net.NetworkInformation;
using ZENBEZA.Panel.Connection;

internal sealed class PluginActivator : IUdActivator
{
    private readonly IServiceProvider m_serviceProvider;

    internal PluginActivator(IServiceProvider serviceProvider)
    {
        m_serviceProvider = serviceProvider;
    }

    IUdConfigurationParameters IUdActivator.Configure(string pluginId, IUdConfigurationParameters parameters, ValidateConfigurationParameters validate)
    {
        // The short overload never requests a backup, so the done flag it gets back is discarded.
        bool done;
        return Configure(pluginId, parameters, validate, false, out done);
    }

    IUdConfigurationParameters IUdActivator.Configure(string pluginId, IUdConfigurationParameters parameters, ValidateConfigurationParameters validate, bool f_backup, out bool done)
    {
        return Configure(pluginId, parameters, validate, f_backup, out done);
    }

    /// <summary>
    /// The connection's keys, edited in the plug-in's key dialog (MasterEncryptionKeyEditor: the
    /// token, the PIN and the account code); OK is taken when the host's validate delegate accepts the
    /// settings, and done tells the caller to go on (back up) after OK when that was asked for.
    /// </summary>
    private static IUdConfigurationParameters Configure(string pluginId, IUdConfigurationParameters parameters, ValidateConfigurationParameters validate, bool backup, out bool done)
    {
        done = false;
        var settings = new ConnectionSettings(parameters);
        // The editor is seeded with the current settings text; a null result means the dialog was
        // cancelled, and the caller gets null with done left false.
        string[] keys = ZENBEZA.Plugin.Forms.MasterEncryptionKeyEditor.EditKey(pluginId, settings.ToString());
        if (keys == null)
            return null;
        // The returned array is read by position (0 token, 1 PIN, 2 account code), so it must hold
        // at least three entries.
        settings.SetToken(keys[0]);
        settings.SetPin(keys[1]);
        settings.SetAccountCode(keys[2]);
        // A missing validate delegate accepts the settings as they are; a rejecting delegate
        // discards the whole edit by returning null, with done still false.
        if (validate != null && !validate(settings))
            return null;
        // done ends up true only when the edit was accepted and a backup was requested.
        done = backup;
        return settings;
    }

    /// <summary>
    /// These two overloads rebuild settings without any dialog, either from existing parameters or
    /// from a stored configuration string.
    /// </summary>
    IUdConfigurationParameters IUdActivator.Configure(IUdConfigurationParameters parameters)
    {
        return new ConnectionSettings(parameters);
    }

    IUdConfigurationParameters IUdActivator.Configure(string configuration)
    {
        return new ConnectionSettings(configuration);
    }

    IUdCommandInfo[] IUdActivator.GetCommandsInfo()
    {
        var commands = m_serviceProvider.Resolve<CommandRegistry>();
        // Only configurable commands reach the host here, because CommandRegistry filters its list
        // that way.
        return commands.GetCommands().Select(c => (IUdCommandInfo)c).ToArray();
    }

    bool IUdActivator.IsCommandEnabled(int identifier, UdDeviceState state)
    {
        var commands = m_serviceProvider.Resolve<CommandRegistry>();
        // The lookup covers every registered command, configurable or not; an unknown identifier
        // gives null, which is reported as disabled.
        return commands.GetCommandById(identifier)?.IsEnabled(state) ?? false;
    }

    // This method returns device interface
    IUdDeviceEvents IUdActivator.CreateInstance(IUdContext context)
    {
        // Initialize is called before the object is returned, so the host receives an initialised
        // instance.
        var di = new DatabaseQueries(context, null, null);
        di.Initialize();
        return di;
    }
}

internal sealed class ImportManager : IUdImportManager
{
    private readonly IServiceProvider m_serviceProvider;

    internal ImportManager(IServiceProvider serviceProvider)
    {
        m_serviceProvider = serviceProvider;
    }

    // Returns enumeration of supported file exchange formats
    IEnumerable<IUdManagerFormatInfo> IUdImportManager.GetImportFileFilters()
    {
        // Native files are the one format offered, so Probe and Import deal with that format
        // alone.
        yield return new NativeManagerInfo();
    }

    // Identifies file as a valid import device file
    IUdManagerFormatInfo IUdImportManager.Probe(Stream stream)
    {
        var failureLog = m_serviceProvider.Resolve<IUdFailureLog>();
        var scrambler = m_serviceProvider.Resolve<IUdScrambler>();
        var templateProvider = m_serviceProvider.Resolve<IUdDeviceTemplateProvider>();
        // The probe result is compared with a decoded resource string; only a match claims the
        // stream, and null tells the host this manager does not recognise it.
        return PanelManager.ProbeNativeFile(failureLog, scrambler, templateProvider, stream) == ResourceStringDecoder.GetString(-523762025) ? new NativeManagerInfo() : null;
    }

    // Import device from file
    bool IUdImportManager.Import(IUdContext context, Stream stream)
    {
        // Unlike Probe and Load, this method resolves services from the import context, which must
        // also implement IServiceProvider or the cast throws.
        var serviceProvider = (IServiceProvider)context;
        var zenbezaSettings = serviceProvider.Resolve<IZenbezaSettings>();
        var tkm = serviceProvider.Resolve<TypeMaker>();
        var deviceTemplate = serviceProvider.Resolve<IUdDeviceTemplateProvider>();
        var udDeviceTemplateManager = serviceProvider.Resolve<UdDeviceTemplateManager>();
        var importTemplate = serviceProvider.Resolve<IImportTemplateIssueSequenceGenerator>();
        var issueName = serviceProvider.Resolve<IImportTemplateIssueGroupNames>();
        var panelDefaults = serviceProvider.Resolve<IPanelDefaultsMapping>();
        string result = new PanelManager(
            context
        ).ImportDevice(
            tkm,
            deviceTemplate,
            udDeviceTemplateManager,
            zenbezaSettings,
            importTemplate,
            issueName,
            panelDefaults,
            stream
        );

        // A null result means the import failed; any other string, even an empty one, counts as
        // success.
        if (result == null)
        {
            return false;
        }

        // Non-blank text is kept as a warning in the context log, and the import still returns
        // true.
        if (!string.IsNullOrWhiteSpace(result))
        {
            var log = serviceProvider.Resolve<IUdContextLog>();
            log.Log(UdLogSeverity.Warning, 0x374200, result);
        }

        return true;
    }

    bool IUdImportManager.Load(IUdContext context, Stream stream, Stream thumbnail)
    {
        var failureLog = m_serviceProvider.Resolve<IUdFailureLog>();
        var scrambler = m_serviceProvider.Resolve<IUdScrambler>();
        // Load uses only the activator's services and returns PanelManager's own success flag
        // unchanged.
        return PanelManager.LoadDevice(failureLog, scrambler, stream, thumbnail);
    }
}

internal sealed class UsbDeviceRecognizer : IUdUsb
{
    bool IUdUsb.Recognize(string serial)
    {
        var descriptor = UsbDevice.GetDeviceDescriptor(serial);
        // The descriptor must match the vendor and product numbers and the miscellaneous class
        // with interface association (0xEF, 2, 1); because && short-circuits, the device search by
        // the decoded GUID runs only after those match and needs at least one hit.
        return descriptor.Vendor == 0x1560 &&
               descriptor.Product == 0x8204 &&
               descriptor.DeviceClass == 0xEF &&
               descriptor.DeviceSubClass == 2 &&
               descriptor.DeviceProtocol == 1 &&
               UsbDevice.FindDevices(serial, new Guid(ResourceStringDecoder.GetString(-523761727))).Length > 0;
    }
}

internal sealed class CommandRegistry
{
    /// <summary>
    /// Holds the configurable commands, read-only and in registration order, for listing to the
    /// host.
    /// </summary>
    private readonly IList<CommandBase> m_commands;
    private readonly IDictionary<int, CommandBase> m_dict; // Speed up search

    // This method fills all commands
    internal CommandRegistry(IUdFailureLog log, IUdDbConnectionFactory dbFactory)
    {
        IEnumerable<CommandBase> commands = GetCommands(log, dbFactory);
        m_commands = new List<CommandBase>(
            commands.Where(c => c.IsConfigurable)).AsReadOnly();
        // Keyed by Identifier over all commands, so identifiers must be unique: ToDictionary
        // throws on a duplicate.
        m_dict = commands.ToDictionary(c => c.Identifier);
    }

    internal IEnumerable<CommandBase> GetCommands()
    {
        return m_commands;
    }

    internal CommandBase GetCommandById(int identifier)
    {
        CommandBase command;
        return !m_dict.TryGetValue(identifier, out command) ? null : command;
    }

    private static IEnumerable<CommandBase> GetCommands(IUdFailureLog log, IUdDbConnectionFactory dbFactory)
    {
        // The yield order here is the order in which configurable commands are listed to the host.
        yield return new SchedulableCommand3();
        yield return new ViewCommand();
        yield return new DeviceCommand3();
        yield return new DeviceCommand4();
        yield return new DeviceMaintenanceCommand();
        yield return new IconCommand();
        yield return new ActionCommand2();
        yield return new SyncDataCommand();
        yield return new SchedulableCommand2();
        yield return new ConfigurableCommand();
        yield return new DeviceCommand2();
        yield return new SyncCommand();
        yield return new ScheduledCommand();
        yield return new SyncCommandInfo();
        yield return new StandardCommand();
        yield return new StatusMessageCommand();
        yield return new IconCommand3();
        yield return new IconCommand2();
        // The diagnostic report command is the one that needs the failure log and database
        // factory.
        yield return new DiagnosticReportCommand(log, dbFactory);
        yield return new DeviceIconCommand();
        yield return new SchedulableCommand();
        yield return new SchedulerCommand2();
        yield return new SchedulableCommandAlt();
        yield return new SchedulerCommand();
        yield return new DeviceCommand();
        yield return new SchedulableCommand4();
        yield return new SyncCommand2();
        yield return new ProcessCommand2();
        yield return new ProcessCommand();
        yield return new ActionCommand();
        yield return new PlainCommand();
        yield return new PassThroughCommand();
    }
}

internal sealed class DeviceInfoAdapter : IUdDeviceInfo, IDisposable, IUdCustomDeviceInfo
{
    private readonly DeviceDiscoveryData m_data;

    // Device data passed by discovery service
    internal DeviceInfoAdapter(DeviceDiscoveryData data)
    {
        m_data = data;
    }

    // The discovery data the probe found (DeviceDiscovery.RestoreDeviceDiscoveryData)
    internal DeviceDiscoveryData Data => m_data;

    string IUdDeviceInfo.SystemIdentifier
    {
        get
        {
            // Built as Model#SerialNumber with @MacAddress added when the MAC is usable; for
            // example model A, serial 42 and an all-zero MAC give "A#42", while a real MAC gives
            // "A#42@" followed by MacAddress.
            var sysIdentifier = new StringBuilder(m_data.Model);
            sysIdentifier.Append('#');
            sysIdentifier.Append(m_data.SerialNumber);
            // The check reads RawMacAddress, while the appended text comes from MacAddress.
            if (!IsReservedHexLiteral(m_data.RawMacAddress))
            {
                sysIdentifier.Append('@');
                sysIdentifier.Append(m_data.MacAddress);
            }

            return sysIdentifier.ToString();
        }
    }

    string IUdDeviceInfo.DisplayIdentifier
    {
        get
        {
            return m_data.Name;
        }
    }

    // Returns device model
    string IUdDeviceInfo.Model
    {
        get
        {
            return m_data.Model;
        }
    }

    string IUdDeviceInfo.Version
    {
        get
        {
            return m_data.Version;
        }
    }

    void IDisposable.Dispose()
    {
        // Nothing is held to release; disposing only suppresses finalisation.
        GC.SuppressFinalize(this);
    }

    string IUdCustomDeviceInfo.CustomIdentifier
    {
        get
        {
            return m_data.CustomIdentifier;
        }
    }

    /// <summary>
    /// Checks whether the mac address is missing or reserved
    /// </summary>
    /// <returns>true if mac address is missing, FF:FF:FF:FF:FF:FF or 00:00:00:00:00:00</returns>
    private static bool IsReservedHexLiteral(PhysicalAddress mac)
    {
        if (mac == null || mac == PhysicalAddress.None)
        {
            return true;
        }

        var macBytes = mac.GetAddressBytes();
        // An empty byte array also counts as reserved, since TrueForAll returns true when there
        // are no elements.
        return Array.TrueForAll(macBytes, b => 0xFF == b) || Array.TrueForAll(macBytes, b => 0 == b);
    }
}
