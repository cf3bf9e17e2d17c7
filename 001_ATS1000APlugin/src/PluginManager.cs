/*
 * Serves the host's manager calls by creating a new PanelManager around the supplied context for
 * each operation and delegating to it. The class keeps only the environment info, connection
 * factory and type maker given at construction. Settings are loaded and saved through
 * PluginSettings. Saving also updates the process-wide card presentation format. It additionally
 * hands out the account-code validator and runs data cleanup.
 */
using System.Collections.Generic;
using System.IO;
using UdPluginApi;
using UdPluginApi.Data;
using UdPluginApi.Framework;
using UdPluginApi.Plugin;
using UdPluginApi.Utilities;
using IXRIREL.PanelManager;
using IXRIREL.Utilities;
using ZalvaRel;
using ZalvaRel.Configuration;
using ZalvaRel.IoC;
using ZalvaRel.Templates;
using IXRIREL.Panel.Connection;

/// <summary>
/// The Manager object provides the core functionality of the device plugin.
/// </summary>
internal sealed class PluginManager : IUdManager
{
    private readonly IUdEnvironmentInfo _environmentInfo;
    private readonly IUdDbConnectionFactory _connectionFactory;
    private readonly TypeMaker _typeMaker;

    internal PluginManager(IUdEnvironmentInfo environmentInfo, IUdDbConnectionFactory connectionFactory, TypeMaker typeMaker)
    {
        _environmentInfo = environmentInfo;
        _typeMaker = typeMaker;
        _connectionFactory = connectionFactory;
    }

    bool IUdManager.CreateDevice(IUdContext context)
    {
        // The connection is optional, and TryResolve leaves it null when none is registered.
        // Detection runs only when the connection's Mode is not the enum's default value.
        // Otherwise PanelManager.CreateDevice receives null discovery data.
        context.TryResolve(out IUdConnection connection);
        var discoveryData = (connection == null) ? null : connection.Mode != default(UdConnectionMode) ? ProbeHelper.Detect(context.Resolve<IUdFailureLog>(), connection) : null;

        new ConfigurationParameters(connection?.Parameters).ConnectionLine1();          

        using (var dbConnection = context.Resolve<IUdDbConnectionFactory>().CreateConnection())
        {
            var manager = new IXRIREL.PanelManager.PanelManager(context);
            var ret = manager.CreateDevice(discoveryData);
            // Pins are adjusted only after a successful creation with detected data, and only when
            // at least four connection entries exist. For example, 3 entries means no call, and 6
            // entries means AdjustPins(6).
            if (ret && discoveryData != null)
            {
                var children = new ConfigurationParameters(connection?.Parameters).ConnectionLine1();

                if (children.Length >= 4)
                {
                    manager.AdjustPins(children.Length);
                }
            }

            return ret;
        }
    }

    void IUdManager.RemoveDevice(IUdContext context)
    {
        var manager = new IXRIREL.PanelManager.PanelManager(context);
        manager.RemoveDevice();
    }

    void IUdManager.BackupDevice(IUdContext context, Stream stream)
    {
        var manager = new IXRIREL.PanelManager.PanelManager(context);
        manager.BackupDevice(stream);
    }

    void IUdManager.UpdateCustomIdentifier(int deviceMgrId, string customIdentifier)
    {
    }

    void IUdManager.RestoreDevice(IUdContext context, Stream stream)
    {
        var manager = new IXRIREL.PanelManager.PanelManager(context);
        manager.RestoreDevice(stream);
    }

    void IUdManager.GenerateXmlReport(IUdContext context, Stream stream1, Stream stream2)
    {
        var manager = new IXRIREL.PanelManager.PanelManager(context);
        manager.GenerateXmlReport(stream1, stream2);
    }

    void IUdManager.GenerateCompareReport(IUdContext context, UdReportType reportType, string oldReportPath, Stream oldStream1, string newReportPath, Stream newStream1, Stream outputStream, UdComparisonFlags flags)
    {
        var manager = new IXRIREL.PanelManager.PanelManager(context);
        switch (reportType)
        {
            case UdReportType.Xml:
                // XML comparison rejects any flag other than None with ArgumentException, while
                // HTML passes the flags through.
                if (flags != UdComparisonFlags.None)
                {
                    // This version does not support flags for XML reports
                    throw new System.ArgumentException();
                }
                manager.CompareXmlReport(oldReportPath, newReportPath, oldStream1, newStream1, outputStream);
                return;

            case UdReportType.Html:
                manager.CompareHtmlReport(oldReportPath, newReportPath, oldStream1, newStream1, outputStream, flags);
                return;
            default:
                // Any report type other than Xml or Html is rejected.
                throw new System.ArgumentException();
        }
    }

    void IUdManager.ReportPostProcessing(IUdContext context, UdReportType reportType, string outputFileName)
    {
        ProcessedReportType postProcessingReportType;
        // The mapping is done before a manager is created, so an unsupported type throws without
        // building one.
        switch (reportType)
        {
            case UdReportType.Xml:
                postProcessingReportType = ProcessedReportType.Xml;
                break;
            case UdReportType.Html:
                postProcessingReportType = ProcessedReportType.Html;
                break;
            default:
                throw new System.ArgumentException();
        }

        var manager = new IXRIREL.PanelManager.PanelManager(context);
        manager.ReportPostProcessing(postProcessingReportType, outputFileName);
    }

    IEnumerable<IUdTemplateInfo> IUdManager.BuildinTemplates(IUdContext context)
    {
        return IXRIREL.PanelManager.PanelManager.ListAvailableTemplates();
    }

    object IUdManager.LoadPluginSettings()
    {
        var settings = PluginSettings.Load(_environmentInfo);
        // The type maker from construction is attached to every settings object this returns.
        settings.FullTypeMaker = _typeMaker;
        return settings;
    }

    void IUdManager.SavePluginSettings(object settings)
    {
        // Objects that are not PluginSettings, null included, are ignored without saving.
        if (!(settings is PluginSettings pluginSettings))
        {
            return;
        }

        PluginSettings.Save(_environmentInfo, pluginSettings);
        // CardDataConverter.PresentationFormat is set through the type, so the new format takes
        // effect for every later conversion in the process, not only this plugin instance.
        CardDataConverter.PresentationFormat = pluginSettings.CardPresentationFormat;
    }

    IUdAccountCodeValidation IUdManager.GetPluginAccountValidator(IUdAccountValidatorHelper helper)
    {
        return new AccountCodeValidator(helper);
    }

    string IUdManager.GetBackupVersion(IUdContext context)
    {
        var manager = new IXRIREL.PanelManager.PanelManager(context);
        return manager.GetBackupVersion();
    }

    bool IUdManager.IsBackupVersionSupported(string version)
    {
        // A version counts as supported exactly when the template version check returns null.
        return IXRIREL.PanelManager.PanelManager.CheckSupportedTemplateVersion(version) == null;
    }

    void IUdManager.RunDataAnonymization(string connectionString, System.DateTime timeLimit)
    {
        // The cleanup job uses the connection factory injected at construction and deletes rows
        // that have expired relative to timeLimit.
        var cleanupJob = new CleanupJob(_connectionFactory, timeLimit);
        cleanupJob.DeleteExpiredRows();
    }
}
