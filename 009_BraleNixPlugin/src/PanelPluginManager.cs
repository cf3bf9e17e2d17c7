using System;
using System.IO;
using BraleNix.Panel.Connection;
using BraleNix.PanelManager;
using BraleNix.Utilities;
using UdPluginApi;
using UdPluginApi.Data;
using UdPluginApi.Framework;
using UdPluginApi.Plugin;
using UdPluginApi.Utilities;
using ZalvaRel.Configuration;
using ZalvaRel.IoC;
using ZalvaRel.Templates;

/// <summary>
/// The Manager.
/// </summary>
internal sealed class PanelPluginManager : IUdManager
{
    /// <summary>
    /// The Environement Info.
    /// </summary>
    private readonly IUdEnvironmentInfo environment;

    /// <summary>
    /// The DB factory.
    /// </summary>
    private readonly IUdDbConnectionFactory dbConnectionFactory;

    /// <summary>
    /// The Full Type Maker.
    /// </summary>
    private readonly TypeMaker fullTypeMaker;

    /// <summary>
    /// Initializes a new instance of the <see cref="PanelPluginManager"/> class.
    /// </summary>
    /// <param name="environment">The environment.</param>
    /// <param name="db">The DB.</param>
    /// <param name="fullTypeMaker">The Full Type Maker.</param>
    internal PanelPluginManager(IUdEnvironmentInfo environment, IUdDbConnectionFactory db, TypeMaker fullTypeMaker)
    {
        this.environment = environment;
        this.dbConnectionFactory = db;
        this.fullTypeMaker = fullTypeMaker;
    }

    /// <summary>
    /// Create a new device driver instance.
    /// </summary>
    /// <param name="context">Utility context for creating device.</param>
    /// <returns><see langword="true"/> if the environment is correctly set and accessible; otherwise, <see langword="false"/>.</returns>
    /// <exception cref="UdPluginException">Plug-in detected an error.</exception>
    bool IUdManager.CreateDevice(IUdContext context)
    {
        // TryResolve leaves the port null when the context holds no connection, and that case
        // creates the device without probe data.
        context.TryResolve(out IUdConnection port);
        // An online connection is not probed here, so data stays null and the pin adjustment below
        // is skipped.
        var data = port == null || port.Mode == UdConnectionMode.Online ?
            null : ProbeConnection.ProbePanel(context.Resolve<IUdFailureLog>(), port);
        // The result is discarded; the call runs only for whatever GetUserName does when it reads
        // the parameters.
        new ConfigurationParameters(port?.Parameters).GetUserName();
        var manager = new PanelManager(context);
        var final = manager.CreateDevice(data);
        // Pins are adjusted only after a successful create from probed data, so a device built
        // without a probe keeps its defaults.
        if (final && data != null)
        {
            var length = new ConfigurationParameters(port?.Parameters).GetUserName().Length;
            // A user name shorter than four characters leaves the pins unchanged; for example a
            // length of 6 calls AdjustPins(6).
            if (length >= 4)
            {
                manager.AdjustPins(length);
            }
        }

        return final;
    }

    /// <summary>
    /// Remove a device driver instance and clean-up any resources allocated to the instance.
    /// </summary>
    /// <param name="context">Utility context for removal device.</param>
    /// <exception cref="UdPluginException">Plug-in detected an error.</exception>
    void IUdManager.RemoveDevice(IUdContext context)
    {
        var manager = new PanelManager(context);
        manager.RemoveDevice();
    }

    /// <summary>
    /// Process the selected device's configuration data through a <see cref="IUdDeviceBackupService"/> to produce a backup file.
    /// </summary>
    /// <param name="context">Utility context for for backup device.</param>
    /// <param name="output">
    /// Backup service stream to write the data.$P$P This stream object is only valid within the
    /// scope of this function call. The stream object data is volatile and will not be stored beyond
    /// the scope of this call. It must not be stored permanently.
    /// A copy of the information must be forced by the plug-in for any persistent storage.
    /// </param>
    /// <exception cref="UdPluginException">Plug-in detected an error.</exception>
    void IUdManager.BackupDevice(IUdContext context, Stream output)
    {
        var manager = new PanelManager(context);
        // Interactive backups always pass no template options.
        manager.BackupDevice(output, UdDeviceTemplateOptions.None);
    }

    /// <summary>
    /// Update custom panel identifier. See IUdCustomBuilding for details of argument value.
    /// </summary>
    /// <param name="id">The panel identifier. See <see cref="IUdCustomBuilding"/> for details.</param>
    /// <param name="customBuilding">The new value of customBuilding.</param>
    /// <exception cref="UdPluginException">Plug-in detected an error.</exception>
    void IUdManager.UpdateCustomIdentifier(int id, string customBuilding)
    {
    }

    /// <summary>
    /// Process the device backup file through a <see cref="IUdDeviceBackupService"/> to restore the
    /// current device's configuration data.
    /// </summary>
    /// <param name="context">Utility context for for restore device.</param>
    /// <param name="input">
    /// Backup service stream to read the backup data.$P$P This stream object is only valid within
    /// the scope of this function call. The stream object data is volatile and will not be stored
    /// beyond the scope of this call. It must not be stored permanently.
    /// A copy of the information must be forced by the plug-in for any persistent storage.
    /// </param>
    void IUdManager.RestoreDevice(IUdContext context, Stream input)
    {
        var manager = new PanelManager(context);
        manager.RestoreDevice(input);
    }

    /// <summary>
    /// Produce a human-readable report based of the device's configuration data.
    /// </summary>
    /// <param name="context">Utility context for report generation.</param>
    /// <param name="input">
    /// Device configuration file stream $P$P This module must convert the device self description
    /// using the abstraction service.
    /// This module is responsible for closing the input stream.
    /// </param>
    /// <param name="output">
    /// Output XML stream.$P$P This stream object is only valid within the
    /// scope of this function call. The stream object data is volatile and will not be stored beyond
    /// the scope of this call. It must not be stored permanently.
    /// A copy of the information must be forced by the plug-in for any persistent storage.
    /// </param>
    void IUdManager.GenerateXmlReport(IUdContext context, Stream input, Stream output)
    {
        var manager = new PanelManager(context);
        manager.GenerateXmlReport(input, output);
    }

    /// <summary>
    /// Create a comparison report given two devices of the same type.
    /// </summary>
    /// <param name="context">The Context.</param>
    /// <param name="reportType">Type of output report.</param>
    /// <param name="firstName">Name of the first input.</param>
    /// <param name="firstInput">First input data stream, expects serialized, self-described output of Device.GenerateXmlFromDevice.</param>
    /// <param name="secondName">Name of the second input.</param>
    /// <param name="secondInput">Second input data stream, expects serialized, self-described output of Device.GenerateXmlFromDevice.</param>
    /// <param name="report">Output data stream, a report in transformed format.</param>
    /// <param name="options">Comparison flags. Indicates which streams must be applied when creating a comparison report.</param>
    void IUdManager.GenerateCompareReport(
        IUdContext context,
        UdReportType reportType,
        string firstName,
        Stream firstInput,
        string secondName,
        Stream secondInput,
        Stream report,
        UdComparisonFlags options)
    {
        var manager = new PanelManager(context);

        switch (reportType)
        {
            case UdReportType.Xml:
                // An XML comparison accepts no comparison flags, and any flag makes the call fail
                // before a report is written.
                if (options != UdComparisonFlags.None)
                {
                    throw new ArgumentException();
                }

                manager.CompareXmlReport(firstName, secondName, firstInput, secondInput, report);
                break;

            case UdReportType.Html:
                manager.CompareHtmlReport(firstName, secondName, firstInput, secondInput, report, options);
                break;

            // Any report type other than XML or HTML is rejected.
            default:
                throw new ArgumentException();
        }
    }

    /// <summary>
    /// Perform any post-processing of the generated report.
    /// $P$P
    /// This mechanism allows the generated device report to be converted to an alternate format
    /// or aligned with a customer specific standard.
    /// </summary>
    /// <param name="context">Utility context for report post-processing.</param>
    /// <param name="reportType">
    /// Type of output report, see <see cref="UdReportType"/>.
    /// This value should be set to <see cref="UdReportType.None"/> when the input stream is an obfuscated log zip file.
    /// </param>
    /// <param name="filename">
    /// Output filename of the post-processed file.$P$P A fully qualified path is supplied by the caller. If
    /// the file already exists, it must be overwritten.
    /// If the post-processing creates a file with multiple extensions, overwrite functionality is
    /// not guaranteed and the module must verify non-existence or return an error.
    /// </param>
    void IUdManager.ReportPostProcessing(IUdContext context, UdReportType reportType, string filename)
    {
        ProcessedReportType processedReportType;
        switch (reportType)
        {
            case UdReportType.Xml:
                processedReportType = ProcessedReportType.xml;
                break;
            case UdReportType.Html:
                processedReportType = ProcessedReportType.html;
                break;
            // Only XML and HTML reports can be post-processed; None and every other type throw.
            default:
                throw new ArgumentException();
        }

        var manager = new PanelManager(context);
        manager.ReportPostProcessing(processedReportType, filename);
    }

    /// <summary>
    /// Returns a list of all available DDBAT device templates, and detailed information
    /// about each template.
    /// </summary>
    /// <param name="context">Utility context for buildin templates.</param>
    /// <returns>List of all available device templates, and detailed information about each template.</returns>
    System.Collections.Generic.IEnumerable<IUdTemplateInfo> IUdManager.BuildinTemplates(IUdContext context)
    {
        return PanelManager.ListAvailableTemplates();
    }

    /// <summary>
    /// Load settings from Utility Configuration database and return a plug-in specific configuration data object.
    /// </summary>
    /// <returns>The Configuration data object.</returns>
    object IUdManager.LoadPluginSettings()
    {
        var settings = PluginSettings.Load(this.environment);
        // The type maker is not loaded from storage, so it is attached to every settings object
        // handed out.
        settings.FullTypeMaker = this.fullTypeMaker;
        return settings;
    }

    /// <summary>
    /// Save the plug-in specific configuration provided.
    /// </summary>
    /// <param name="configurationData">Configuration data object created by LoadPluginSettings.</param>
    void IUdManager.SavePluginSettings(object configurationData)
    {
        var settings = (PluginSettings)configurationData;
        PluginSettings.Save(this.environment, settings);
        // The card presentation format is a static value, so saving changes it for all later card
        // conversions in this process.
        CardDataConverter.PresentationFormat = settings.CardPresentationFormat;
    }

    /// <summary>
    /// Returns a user interface control set with the associated manager, validation, and window management interfaces.
    /// </summary>
    /// <param name="accountValidatorHelper">The account validator helper.</param>
    /// <returns>The user interface control set.</returns>
    IUdAccountCodeValidation IUdManager.GetPluginAccountValidator(IUdAccountValidatorHelper accountValidatorHelper)
    {
        return new AccountCodeValidator(accountValidatorHelper);
    }

    /// <summary>
    /// Returns the panel driver backup file version supported by the selected device.
    /// </summary>
    /// <param name="context">Utility context for the backup version.</param>
    /// <returns>The panel driver backup file version.</returns>
    string IUdManager.GetBackupVersion(IUdContext context)
    {
        var manager = new PanelManager(context);
        return manager.GetBackupVersion();
    }

    /// <summary>
    /// Check if the provided backup file version is supported or not.
    /// This is used to check if a backup file can be restored to the plugin, if not it must be migrated to a
    /// supported version.
    /// </summary>
    /// <param name="version">The version of the backup file to verify.</param>
    /// <returns>True if the backup version is supported.</returns>
    bool IUdManager.IsBackupVersionSupported(string version)
    {
        // A null result from the check means the version is supported; any returned value marks it
        // unsupported.
        return PanelManager.CheckSupportedTemplateVersion(version) == null;
    }

    /// <summary>
    /// Perform anonymization of plugin specific data in database.
    /// </summary>
    /// <param name="pluginName">The plugin System.ComponentModel.LocalizableAttribute.Name.</param>
    /// <param name="deviceSelfRemovalDateTime">The Device Self Removal Date Time.</param>
    void IUdManager.RunDataAnonymization(string pluginName, DateTime deviceSelfRemovalDateTime)
    {
        // Only history older than the removal time is purged, and the plugin name is not used
        // here.
        new HistoryPurger(this.dbConnectionFactory, deviceSelfRemovalDateTime).DeleteOldRecords();
    }
}
