/*
 * Connects the panel plugin to the host framework's plugin interfaces. The activator builds
 * configuration objects, answers command lookups through DeviceRecord, and creates the live plugin
 * instance. The export and import managers pick a format by its identifier and pass the streams to
 * a new PanelManager created for each call. SchedulerInfo converts between scheduler command names
 * and IPC command identifiers, and reads connection settings from XML or configuration text.
 * AccountCodeValidator compares an incoming account code and hardware id with what the database
 * holds, fills in missing values where the rules allow, and returns a verification status.
 */
using System;
using System.Collections.Generic;
using System.IO;
using EvteTix.CommandControl;
using EvteTix.Log;
using EvteTix.PanelManager;
using System.Xml;
using UdPluginApi.Data;
using UdPluginApi.Framework;
using UdPluginApi.Plugin;
using UdPluginApi.Utilities;
using ZalvaRel.Export;
using UdPluginApi;
using System.Runtime.InteropServices;
using EvteTix.Panel.Connection;
using EvteTix.Panel.Connection.Probe;
using EvteTix.Config;
using ZalvaRel.Templates;
using BraleNixAVDSPlugin;

/// <summary>
/// Entry point through which the host asks for configuration, command metadata and plugin
/// instances; it keeps no state of its own beyond the two injected services.
/// </summary>
sealed internal class PluginActivator: IUdActivator
{
    /// <summary>
    /// Passed on to DeviceRecord lookups in GetCommandsInfo and IsCommandEnabled.
    /// </summary>
    readonly IUdFailureLog log;
    readonly IUdDbConnectionFactory dbFactory;

    // Do not change this constructor signature!
    internal PluginActivator(IUdFailureLog log, IUdDbConnectionFactory dbFactory) {
        this.log = log;
        this.dbFactory = dbFactory;
    }

    #region IUdActivator members

    /// <inheritdoc />
    IUdConfigurationParameters IUdActivator.Configure(string configuration, IUdConfigurationParameters parameters, ValidateConfigurationParameters validate) {
        bool goAheadConnection;
        // Same as the extended overload with the IP check turned off; the go-ahead flag it
        // produces is discarded.
        return DeviceConfigurationControl.Configure(configuration, parameters, validate, false, out goAheadConnection);
    }

    /// <inheritdoc />
    IUdConfigurationParameters IUdActivator.Configure(string configuration, IUdConfigurationParameters parameters, ValidateConfigurationParameters validate, bool checkIp, out bool goAheadConnection) {
        return DeviceConfigurationControl.Configure(configuration, parameters, validate, checkIp, out goAheadConnection);
    }

    /// <inheritdoc />
    IUdConfigurationParameters IUdActivator.Configure(IUdConfigurationParameters parameters) {
        return new ConnectionSettings(parameters);
    }

    /// <inheritdoc />
    IUdConfigurationParameters IUdActivator.Configure(string configuration)
    {
        return new ConnectionSettings(configuration);
    }

    /// <inheritdoc />
    IUdCommandInfo[] IUdActivator.GetCommandsInfo() {
        //First get the commands
        DeviceRecord[] commands = DeviceRecord.GetInstances(log, dbFactory);
        // The DeviceRecord array is copied into an array typed as the interface, so the caller
        // receives an IUdCommandInfo[] rather than the concrete record array.
        int newSize = commands.Length;

        //Create an array with the right size
        IUdCommandInfo[] allCommandsArray = new IUdCommandInfo[newSize];

        //Place the all elements from commands array into the new one
        Array.Copy(commands, allCommandsArray, newSize);

        //Return new array
        return allCommandsArray;
    }

    /// <inheritdoc />
    bool IUdActivator.IsCommandEnabled(int identifier, UdDeviceState state) {

        DeviceRecord commandInfo = DeviceRecord.GetInstance(log, dbFactory, identifier);

        // An identifier with no matching record counts as disabled instead of raising an error.
        if (commandInfo == null) {
            return false;
        }

        return commandInfo.InvokeConditions(state);
    }

    IUdDeviceEvents IUdActivator.CreateInstance(IUdContext context) {
        // A new PanelPlugin is built on every call, so each host context gets its own instance.
        PanelPlugin pnManager = new PanelPlugin(context, null, null);
        // Called before the instance is returned, so this happens before the host first uses the
        // plugin.
        pnManager.RefreshDeviceStates();

        return pnManager;
    }

    #endregion
}

/// <summary>
/// Lists the export formats and sends each export request to the matching PanelManager call.
/// </summary>
sealed internal class PanelExportManager: IUdExportManager
{
    private readonly Func<IUdScrambler> scramblerFactory;

    // Do not change this constructor signature!
    internal PanelExportManager(Func<IUdScrambler> scramblerFactory) {
        this.scramblerFactory = scramblerFactory;
    }

    #region IUdExportManager members

    /// <summary>
    /// Four formats are offered for normal export, but backups support only the native format (see
    /// GetExportBackupFileFilters).
    /// </summary>
    IEnumerable<IUdManagerFormatInfo> IUdExportManager.GetExportFileFilters() {
        yield return new ATSFileFormat();

        yield return new C4BFileFormat();
        yield return new C4BFileFormatObsolete2();

        yield return new DeviceTemplateFormatInfo();
    }

    IEnumerable<IUdManagerFormatInfo> IUdExportManager.GetExportBackupFileFilters() {
        yield return new ATSFileFormat();
    }

    void IUdExportManager.Export(IUdContext context, Stream stream, Stream exportStream,
        Guid formatIdentifier) {
        // Identifiers are checked in this order and the first match wins. Native and template
        // exports write only to exportStream, while the C4B exports read from stream as well.
        if (new Guid(ZalvaRel.Export.ATSFileFormat.FormatGUID) == formatIdentifier) {
            EvteTix.PanelManager.PanelManager panelManager = new EvteTix.PanelManager.PanelManager(context);
            panelManager.ExportDevice(exportStream, UdDeviceTemplateOptions.None);
        }
        else if (((IUdManagerFormatInfo)new C4BFileFormat()).FormatIdentifier == formatIdentifier) {
            EvteTix.PanelManager.PanelManager panelManager = new EvteTix.PanelManager.PanelManager(context);
            // The current C4B format passes 3 as the last argument and the older format passes 2;
            // this is the only difference between the two branches.
            panelManager.ExportC4B(stream, exportStream, 3);
        }
        else if (((IUdManagerFormatInfo)new C4BFileFormatObsolete2()).FormatIdentifier == formatIdentifier) {
            EvteTix.PanelManager.PanelManager panelManager = new EvteTix.PanelManager.PanelManager(context);
            panelManager.ExportC4B(stream, exportStream, 2);
        }
        else if (((IUdManagerFormatInfo)new DeviceTemplateFormatInfo()).FormatIdentifier == formatIdentifier) {
            EvteTix.PanelManager.PanelManager panelManager = new EvteTix.PanelManager.PanelManager(context);
            panelManager.ExportDevice(exportStream, UdDeviceTemplateOptions.TemplateOnly);
        }
        else {
            // Reached for any identifier that matches none of the four formats offered by
            // GetExportFileFilters.
            throw new NotSupportedException();
        }
    }

    void IUdExportManager.ExportBackup(Stream stream, Stream exportStream, Guid formatIdentifier) {
        if (new Guid(ZalvaRel.Export.ATSFileFormat.FormatGUID) == formatIdentifier) {
            // A new scrambler is taken from the factory for each backup; this path needs no host
            // context.
            EvteTix.PanelManager.PanelManager.ExportBackup(this.scramblerFactory.Invoke(), stream, exportStream);
        }
        else {
            throw new NotSupportedException();
        }
    }
    #endregion
}

/// <summary>
/// Recognises and loads the files that this plugin can import.
/// </summary>
sealed internal class PanelImportManager: IUdImportManager
{
    readonly IUdFailureLog log;
    readonly Func<IUdScrambler> scramblerFactory;
    readonly IUdDeviceTemplateProvider templateProvider;

    // Do not change this constructor signature
    internal PanelImportManager(IUdFailureLog log, Func<IUdScrambler> scramblerFactory, IUdDeviceTemplateProvider templateProvider) {
        this.log = log;
        this.scramblerFactory = scramblerFactory;
        this.templateProvider = templateProvider;
    }

    #region IUdImportManager members

    IEnumerable<IUdManagerFormatInfo> IUdImportManager.GetImportFileFilters() {
        yield return new ATSFileFormat();
        yield return new DeviceTemplateFormatInfo();
    }

    IUdManagerFormatInfo IUdImportManager.Probe(Stream stream) {

        // The probe reads the stream and returns a device type string; only the native and
        // template constants are mapped to a format.
        string deviceType = EvteTix.PanelManager.PanelManager.ProbeNativeFile(log, scramblerFactory.Invoke(), templateProvider, stream);
        switch (deviceType) {
            case EvteTix.PanelManager.PanelManager.deviceTypeNative:
                return new ATSFileFormat();

            case EvteTix.PanelManager.PanelManager.deviceTypeTemplate:
                return new DeviceTemplateFormatInfo();

            default:
                // Null means the stream is not in a format this plugin can import.
                return null;
        }
    }

    bool IUdImportManager.Import(IUdContext context, Stream stream) {
        EvteTix.PanelManager.PanelManager panelManager = new EvteTix.PanelManager.PanelManager(context);
        return panelManager.ImportDevice(stream);
    }

    /// <summary>
    /// Unlike Import, loading takes the scrambled and the unscrambled form of the data as two
    /// separate streams.
    /// </summary>
    bool IUdImportManager.Load(IUdContext context, Stream scrambledStream, Stream unscrambledStream) {
        EvteTix.PanelManager.PanelManager panelManager = new EvteTix.PanelManager.PanelManager(context);
        return panelManager.LoadDevice(scrambledStream, unscrambledStream);
    }
    #endregion
}

/// <summary>
/// Two-way mapping between scheduler command names and IPC command identifiers, plus reading of
/// connection settings in the two forms the scheduler uses.
/// </summary>
sealed internal class SchedulerInfo : IUdSchedulerInfo
{
    #region IUdSchedulerInfo members

    int IUdSchedulerInfo.GetCommandIdentifier(string name) {
        // Names match without regard to case, so "DOWNLOAD" and "download" give the same
        // identifier. An unknown name gives 0.
        switch (name.ToLower()) {
            case "query": return (int)IPCCommandIdentifier.SUPERVISION_QUERY;
            case "screaminformation": return (int)IPCCommandIdentifier.SUPERVISION_PROCESSOR;
            case "status": return (int)IPCCommandIdentifier.SUPERVISION_STATUS;
            case "version": return (int)IPCCommandIdentifier.SUPERVISION_VERSION;
            case "reload": return (int)IPCCommandIdentifier.SUPERVISION_CONTROL;
            case "home": return (int)IPCCommandIdentifier.SUPERVISION_HOME;
            case "download": return (int)IPCCommandIdentifier.DOWNLOAD;
            case "lastalarm": return (int)IPCCommandIdentifier.SUPERVISION_LASTALARM;
            case "connectionstatus": return (int)IPCCommandIdentifier.SUPERVISION_CONNECTION_STATUS;
            default: return 0;
        }
    }

    string IUdSchedulerInfo.GetCommandName(int identifier) {

        // Returns the capitalised form of each of the nine names, and GetCommandIdentifier maps
        // each of them back to the same identifier. Any other identifier comes back as its number
        // in text form.
        switch (identifier) {
            case (int)IPCCommandIdentifier.SUPERVISION_QUERY: return "Query";
            case (int)IPCCommandIdentifier.SUPERVISION_PROCESSOR: return "ScreamInformation";
            case (int)IPCCommandIdentifier.SUPERVISION_STATUS: return "Status";
            case (int)IPCCommandIdentifier.SUPERVISION_VERSION: return "Version";
            case (int)IPCCommandIdentifier.SUPERVISION_CONTROL: return "Reload";
            case (int)IPCCommandIdentifier.SUPERVISION_HOME: return "Home";
            case (int)IPCCommandIdentifier.DOWNLOAD: return "Download";
            case (int)IPCCommandIdentifier.SUPERVISION_LASTALARM: return "LastAlarm";
            case (int)IPCCommandIdentifier.SUPERVISION_CONNECTION_STATUS: return "ConnectionStatus";
            default: return identifier.ToString();
        }
    }

    IUdConfigurationParameters IUdSchedulerInfo.GetConnectionParameters(XmlNode root) {
        // Starts from an empty configuration, so any of the four settings missing from the XML
        // stays at ConnectionSettings' default.
        ConnectionSettings parameters = new ConnectionSettings(string.Empty);

        // Tag names match without regard to case and unknown children are skipped. If a tag
        // appears more than once, the last one wins.
        foreach (XmlNode child in root.ChildNodes) {
            if (child.Name.Equals(UdSchedulerPluginActivator.masterLocationTag, StringComparison.InvariantCultureIgnoreCase)) {
                parameters.Master = child.InnerText;
                continue;
            }

            if (child.Name.Equals(UdSchedulerPluginActivator.passwordTag, StringComparison.InvariantCultureIgnoreCase)) {
                parameters.Password = child.InnerText;
                continue;
            }

            if (child.Name.Equals(UdSchedulerPluginActivator.accountCodeTag, StringComparison.InvariantCultureIgnoreCase)) {
                parameters.AccountCode = child.InnerText;
                continue;
            }

            if (child.Name.Equals(UdSchedulerPluginActivator.loginCodeTag, StringComparison.InvariantCultureIgnoreCase)) {
                parameters.LoginCode = child.InnerText;
                continue;
            }
        }
        return parameters;
    }

    Dictionary<string, string> IUdSchedulerInfo.GetConnectionParameters(string configuration) {
        Dictionary<string, string> parameters = new Dictionary<string, string>();
        ConnectionSettings atsparameters = new ConnectionSettings(configuration);

        // Uses the same tag names that the XML overload reads, so both forms describe the same
        // four settings.
        parameters.Add(UdSchedulerPluginActivator.passwordTag, atsparameters.Password);
        parameters.Add(UdSchedulerPluginActivator.accountCodeTag, atsparameters.AccountCode);
        parameters.Add(UdSchedulerPluginActivator.masterLocationTag, atsparameters.Master);
        parameters.Add(UdSchedulerPluginActivator.loginCodeTag, atsparameters.LoginCode);

        return parameters;
    }

    #endregion
}

/// <summary>
/// Handles account code and hardware id validation.
/// </summary>
sealed internal class AccountCodeValidator:IUdAccountCodeValidation
{
    private readonly IUdAccountValidatorHelper validatorHelper;

    internal AccountCodeValidator(IUdAccountValidatorHelper validatorHelper)
    {
        this.validatorHelper = validatorHelper;
    }

    /// <summary>
    /// The local names are inverted: newPanelAccCode holds the account code stored for deviceId and
    /// oldPanelHwID holds the stored hardware id, while the incoming pair comes from the device and
    /// the hardwareId argument.
    /// </summary>
    UdPluginApi.UdAccVerificationStatus IUdAccountCodeValidation.VerifyOutPhysicalConnection(int deviceId, Guid hardwareId, IUdDeviceInfo device)
    {
        //Check if passed device has a handshakeID
        IUdCustomDeviceInfo newDevice = device as IUdCustomDeviceInfo;
        string newPanelAccCode;
        Guid oldPanelHwID;
        // Devices that do not send an identifier skip the account code checks.
        if ((newDevice == null) || String.IsNullOrEmpty(newDevice.CustomIdentifier))
        {
            //If there isn't then we bypass all this and just go ahead with all the normal checks except for the password
            //and handshake ones.

            if (validatorHelper.TryReadPanelCodeAndHardwareID(deviceId, 
                out newPanelAccCode, out oldPanelHwID)
                && oldPanelHwID != Guid.Empty && oldPanelHwID != hardwareId)
            {
                // A stored, non-empty hardware id that differs from the one presented is reported,
                // unlike a stored id that is empty. A failed read also falls through to the bypass
                // below.
                return UdAccVerificationStatus.AccountCodeChangedWithoutHandshakeID;
            }

            if (!this.validatorHelper.IsGuidInDB(hardwareId))
            {
                //If we receive a Guid that is not in the database we create a new database entry.
                this.validatorHelper.AdjustHwID(deviceId, hardwareId);
            }
            // The bypass is returned whether or not the hardware id was just recorded.
            return UdAccVerificationStatus.VerificationBypassedOldDevice;
        }
        //Account code is not null or empty, if format was valid we wouldn't have gotten here.
        if (!validatorHelper.TryReadPanelCodeAndHardwareID(deviceId, 
            out newPanelAccCode, out oldPanelHwID))
        {
            return UdAccVerificationStatus.ReadFromDatabaseError;
        }

        // A stored code of null is treated as empty, so the emptiness checks below cover both
        // cases.
        var newPanel = newPanelAccCode??string.Empty;
        var oldPanel = oldPanelHwID;
        
        var currentPanel = new Tuple<string, Guid>(newDevice.CustomIdentifier, hardwareId);
        
        // Codes are compared without regard to case, so a stored "A1" and an incoming "a1" count
        // as equal; if the hardware ids also match, verification succeeds.
        if (newPanel.Equals(currentPanel.Item1, StringComparison.InvariantCultureIgnoreCase))
        {
            //Passed account code exists in the database.
            //PanelCode in database is equal to the one passed
            
            if (oldPanel.Equals(currentPanel.Item2))
            {
                //Panel code and hardware id are the same in the database
                return UdAccVerificationStatus.VerificationSuccessful;
            }
            // This test comes before the empty-id test, so a record with no stored hardware id
            // still gives PanelExists when the presented hardware is already in the database.
            if (this.validatorHelper.IsGuidInDB(currentPanel.Item2))
            {
                //The hardware has an entry in the database.
                this.validatorHelper.Error(0, 0, MessageTexts.txt_MESSAGE_PANEL_IN_DATABASE, device.DisplayIdentifier);
                return UdAccVerificationStatus.PanelExists;
            }
            // Only an empty stored hardware id is filled in; a different non-empty one is reported
            // as swapped.
            if (Guid.Empty == oldPanel)
            {
                //Old hardware id is empty
                this.validatorHelper.AdjustHwID(deviceId, currentPanel.Item2);
                return UdAccVerificationStatus.VerificationSuccessful;
            }
            return UdAccVerificationStatus.SwappedHwIds;
        }
        //PanelCode in database is different than the one passed
        if (oldPanel.Equals(currentPanel.Item2))
        {
            //Same hardware id, different account codes.
            if (this.validatorHelper.IsAccountCodeInDB(currentPanel.Item1))
            {
                if (string.IsNullOrEmpty(newPanel))
                {
                    return UdAccVerificationStatus.VerificationBypassedOldDevice;
                }
                return UdAccVerificationStatus.AccCodeAlreadyInUse;
            }
            //Account code is not in database.
            if (string.IsNullOrEmpty(newPanel))
            {
                //New account code is not in db, and credential verification has been bypassed.
                this.validatorHelper.AdjustAccountCode(deviceId, currentPanel.Item1);
                return UdAccVerificationStatus.VerificationBypassedOldDevice;
            }
            return UdAccVerificationStatus.AccountCodeChanged;
        }
        //Account Code and HID are different in the database.
        if (Guid.Empty == oldPanel && !this.validatorHelper.IsGuidInDB(currentPanel.Item2) 
            && string.IsNullOrEmpty(newPanel) && !this.validatorHelper.IsAccountCodeInDB(currentPanel.Item1))
        {
            this.validatorHelper.AdjustAccountCode(deviceId, currentPanel.Item1);
            this.validatorHelper.AdjustHwID(deviceId, currentPanel.Item2);
            return UdAccVerificationStatus.VerificationBypassedOldDevice;
        }
        // Both failure paths return the same status and differ only in the message logged: the
        // first names the incoming and the stored code, the second only the device.
        if (!string.IsNullOrEmpty(newPanel))
        {
            this.validatorHelper.Error(deviceId, 0, MessageTexts.txt_MESSAGE_couldnotassign, currentPanel.Item1, newPanel);
            return UdAccVerificationStatus.ReplacedExistingAccCode;
        }
        this.validatorHelper.Error(deviceId, 0, MessageTexts.txt_MESSAGE_dbWriteFailed, device.DisplayIdentifier);
        return UdAccVerificationStatus.ReplacedExistingAccCode;
    }
    
    /// <summary>
    /// panelName stays empty unless the result is FirmwareVersionCollision and a panel id was
    /// found. The incoming identifier is used to look up the stored hardware id, and the branches
    /// below depend on that result.
    /// </summary>
    UdPluginApi.UdAccVerificationStatus IUdAccountCodeValidation.VerifyInPhysicalConnection(Guid hardwareId,IUdDeviceInfo device, out string panelName)
    {
        panelName = string.Empty;
                
        //Check if passed device has a handshakeID
        IUdCustomDeviceInfo newDevice = device as IUdCustomDeviceInfo;
        if ((newDevice == null) || String.IsNullOrEmpty(newDevice.CustomIdentifier))
        {
            return UdAccVerificationStatus.VerificationBypassedOldDevice;
        }
        
        //Handshake ID is not null or empty, if format was valid we wouldn't have gotten here.
        var currentPanel = new Tuple<Guid, string>(hardwareId, newDevice.CustomIdentifier);

        // No value means no record has this account code. Guid.Empty means a record exists but has
        // no hardware id yet.
        Guid? oldPanelHwID = validatorHelper.GetHardwareIDByPanelCode(currentPanel.Item2);
        if (!oldPanelHwID.HasValue)
        {
            if (this.validatorHelper.IsGuidInDB(hardwareId))
            {
                //if the hwid exists on the Panels table but there isnt an entry in the Devices Table with the account code we add one to the database
                int? panelId = this.validatorHelper.GetPanelId(hardwareId);
                // The firmware check runs before any write, so a colliding panel never has a code
                // assigned.
                if(!panelId.HasValue || !this.validatorHelper.CheckPanelFirmware(panelId.Value, device))
                {
                    // This runs when panelId has no value too, in which case the panel name
                    // stays empty.
                    if (panelId.HasValue)
                    {
                        panelName = this.validatorHelper.GetPanelName(panelId.Value);
                    }
                    return UdAccVerificationStatus.FirmwareVersionCollision;
                }
                // The identifier is attached only to a panel that has no code; a panel that
                // already has one gives AccountCodeChanged.
                if (string.IsNullOrEmpty(this.validatorHelper.GetPanelCodeByHardwareID(hardwareId)))
                {
                    this.validatorHelper.AdjustAccountCode(panelId.Value, currentPanel.Item2);
                    return UdAccVerificationStatus.VerificationSuccessful;
                }
                return UdAccVerificationStatus.AccountCodeChanged;
            }
            return UdAccVerificationStatus.PanelDoesntExist;
        }
        // Here the panel is looked up by its account code, because there is no stored hardware id
        // to look it up by.
        if (oldPanelHwID.Value == Guid.Empty)
        {
            var panelId = this.validatorHelper.GetPanelId(currentPanel.Item2);
            if (this.validatorHelper.IsGuidInDB(hardwareId))
            {
                //Device HID is null or empty and the tablet guid exists in the database
                if (!this.validatorHelper.CheckPanelFirmware(panelId.Value, device))
                {
                    panelName = this.validatorHelper.GetPanelName(panelId.Value);
                    return UdAccVerificationStatus.FirmwareVersionCollision;
                }
                // The presented hardware is already registered elsewhere, so it is not linked to
                // this code.
                return UdAccVerificationStatus.AccCodeAlreadyInUse;
            }
            //Tablet guid is not in Database
            if (!this.validatorHelper.CheckPanelFirmware(panelId.Value, device))
            {                    
                panelName = this.validatorHelper.GetPanelName(panelId.Value);
                return UdAccVerificationStatus.FirmwareVersionCollision;
            }
            // Links the presented hardware id to the existing code, after the firmware check has
            // passed.
            this.validatorHelper.HardwareIDToDatabase(hardwareId, currentPanel.Item2);
            return UdAccVerificationStatus.VerificationSuccessful;
        }
        // Stored and presented hardware ids match, so only firmware compatibility is left to
        // check.
        if (Equals(oldPanelHwID.Value, currentPanel.Item1))
        {
            var panelId = this.validatorHelper.GetPanelId(hardwareId);
            if(!this.validatorHelper.CheckPanelFirmware(panelId.Value, device))
            {
                //Panel Firmware versions collide.
                panelName = this.validatorHelper.GetPanelName(this.validatorHelper.GetPanelId(oldPanelHwID.Value).Value);
                return UdAccVerificationStatus.FirmwareVersionCollision;
            }
            return UdAccVerificationStatus.VerificationSuccessful;
        }
        // The stored hardware id differs. If the new hardware is already registered, it is not
        // swapped in.
        if (this.validatorHelper.IsGuidInDB(currentPanel.Item1))
        {
            //New hwid not replacing old.
            this.validatorHelper.Error(0, 0, MessageTexts.txt_MESSAGE_dbWriteFailed, device.DisplayIdentifier);
            return UdAccVerificationStatus.ReplacedExistingAccCode;
        }
        // The firmware check uses the panel of the stored hardware id, because the presented one
        // has no panel yet.
        if (!this.validatorHelper.CheckPanelFirmware(this.validatorHelper.GetPanelId(oldPanelHwID.Value).Value,
            device))
        {
            //Panel Firmware versions collide.
            panelName = this.validatorHelper.GetPanelName(this.validatorHelper.GetPanelId(oldPanelHwID.Value).Value);
            return UdAccVerificationStatus.FirmwareVersionCollision;
        }
        return UdAccVerificationStatus.SwappedHwIds;
    }

    bool IUdAccountCodeValidation.ValidateAccFormat(string accCode)
    {
        // Characters that may not appear anywhere in an account code.
        const string forbiddenCharacters = "\\/:*?\"<>|&%#$@[]{}~´`";

        // The limit is 16 characters: a code of 16 passes and one of 17 fails. An empty string
        // passes this format check, so emptiness is tested on its own through AccIsNullOrEmpty.
        if (accCode == null || accCode.Length > 16)
        {
            return false;
        }
        return !Array.Exists(accCode.ToCharArray(), c => forbiddenCharacters.IndexOf(c) >= 0);
    }
    bool IUdAccountCodeValidation.AccIsNullOrEmpty(string accCode)
    {
        return String.IsNullOrEmpty(accCode);
    }
}
