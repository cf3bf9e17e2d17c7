/*
 * Implements the host's IUdManager by turning each call into a PanelManager operation. Most
 * methods create a new PanelManager for the given context and resolve that call's collaborators,
 * such as the template manager and value translator, from the context. Plugin-wide services such
 * as TypeMaker, SettingsAdapter and the database connection factory come from the service provider
 * given at construction. Apart from that provider, no state is kept between calls.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using ZENBEZA.Panel.Connection;
using ZENBEZA.PanelManager;
using ZENBEZA.Utilities;
using UdPluginApi;
using UdPluginApi.Data;
using UdPluginApi.Framework;
using UdPluginApi.Plugin;
using UdPluginApi.Utilities;
using UdPluginApi.Utilities.C4;
using UdPluginApi.Utilities.CommonUsers;
using ZalvaRel.Configuration;
using ZalvaRel.IoC;
using ZalvaRel.Templates;

namespace ZENBEZA.Plugin
{
    internal sealed class UdManagerAdapter : IUdManager
    {
        /// <summary>
        /// Plugin-level container. Per-device services are resolved from each call's IUdContext
        /// instead.
        /// </summary>
        private readonly IServiceProvider _serviceProvider;

        internal UdManagerAdapter(IServiceProvider serviceProvider)
        {
            _serviceProvider = serviceProvider;
        }

        #region IUdManager (devices)

        /// <summary>
        /// Discovery data is restored only when a connection resolves and is not offline; otherwise
        /// null goes to PanelManager.CreateDevice. The method returns PanelManager's success flag
        /// unchanged.
        /// </summary>
        public bool CreateDevice(IUdContext context)
        {
            DeviceDiscoveryData discoveryData = null;
            // The && short-circuits, so Mode is read only when TryResolve has produced a
            // connection.
            if(context.TryResolve(out IUdConnection connection) && connection.Mode != UdConnectionMode.Offline)
                discoveryData = DeviceDiscovery.RestoreDeviceDiscoveryData(connection, context);

            PanelManager.PanelManager panelManager = new PanelManager.PanelManager(context);

            IUdDeviceTemplateProvider deviceTemplateProvider = context.Resolve<IUdDeviceTemplateProvider>();
            UdDeviceTemplateManager deviceTemplateManager = context.Resolve<UdDeviceTemplateManager>();
            return panelManager.CreateDevice(deviceTemplateProvider, deviceTemplateManager, discoveryData);
        }

        public void RemoveDevice(IUdContext context) =>
            new PanelManager.PanelManager(context).RemoveDevice();

        public void BackupDevice(IUdContext context, Stream data)
        {
            UdDeviceTemplateManager deviceTemplateManager = context.Resolve<UdDeviceTemplateManager>();
            new PanelManager.PanelManager(context).BackupDevice(deviceTemplateManager, data);
        }

        /// <summary>
        /// Has an empty body, so custom identifier updates have no effect here.
        /// </summary>
        public void UpdateCustomIdentifier(int customIdentifier, string value)
        {
        }

        public void RestoreDevice(IUdContext context, Stream data)
        {
            UdDeviceTemplateManager deviceTemplateManager = context.Resolve<UdDeviceTemplateManager>();
            new PanelManager.PanelManager(context).RestoreDevice(deviceTemplateManager, data);
        }

        #region Reports

        public void GenerateXmlReport(IUdContext context, Stream labels, Stream resultStream)
        {
            IValueTranslator valueTranslator = context.Resolve<IValueTranslator>();
            UdDeviceTemplateManager deviceTemplateManager = context.Resolve<UdDeviceTemplateManager>();
            // TypeMaker comes from the plugin container, while the translator and template manager
            // come from the device context. Both streams are passed through untouched.
            new PanelManager.PanelManager(context).GenerateXmlReport(_serviceProvider.Resolve<TypeMaker>(), valueTranslator, deviceTemplateManager, labels, resultStream);
        }

        public void GenerateCompareReport(IUdContext context, UdReportType readerType, string s1, Stream c1, string s2, Stream c2, Stream defaultValues, UdComparisonFlags flags)
        {
            // The Lazy wrappers mean each service is resolved only by the branch that uses it. The
            // HTML branch never resolves IValueTranslator, and an unknown report type throws
            // before resolving anything.
            Lazy<IValueTranslator> valueTranslator = new Lazy<IValueTranslator>(() => context.Resolve<IValueTranslator>());
            Lazy<UdDeviceTemplateManager> deviceTemplateManager = new Lazy<UdDeviceTemplateManager>(() => context.Resolve<UdDeviceTemplateManager>());

            PanelManager.PanelManager panelManager = new PanelManager.PanelManager(context);
            switch(readerType)
            {
                case UdReportType.Xml:
                    // The XML comparison accepts no comparison flags and throws ArgumentException
                    // for any of them. Only the HTML branch passes flags on.
                    if(flags != UdComparisonFlags.None)
                        throw new ArgumentException();

                    panelManager.CompareXmlReport(_serviceProvider.Resolve<TypeMaker>(), valueTranslator.Value, deviceTemplateManager.Value, s1, s2, c1, c2, defaultValues);
                    break;

                case UdReportType.Html:
                    panelManager.CompareHtmlReport(deviceTemplateManager.Value, s1, s2, c1, c2, defaultValues, flags);
                    break;

                default:
                    throw new ArgumentException();
            }
        }

        /// <summary>
        /// Maps the host report type one-to-one onto ProcessedReportType. Any other value throws
        /// before a PanelManager is created.
        /// </summary>
        public void ReportPostProcessing(IUdContext context, UdReportType readerType, string path)
        {
            ProcessedReportType processedReportType;
            switch(readerType)
            {
                case UdReportType.Xml:
                    processedReportType = ProcessedReportType.Xml;
                    break;
                case UdReportType.Html:
                    processedReportType = ProcessedReportType.Html;
                    break;
                default:
                    throw new ArgumentException();
            }

            new PanelManager.PanelManager(context).ReportPostProcessing(processedReportType, path);
        }

        /// <summary>
        /// Ignores the context and returns PanelManager's static template list.
        /// </summary>
        public IEnumerable<IUdTemplateInfo> BuildinTemplates(IUdContext context) => PanelManager.PanelManager.ListAvailableTemplates();

        #endregion Reports

        #endregion IUdManager (devices)

        #region IUdManager (plugin settings)

        /// <summary>
        /// Loading needs TypeMaker, while saving passes the settings object straight to
        /// SettingsAdapter.ApplySettings.
        /// </summary>
        public object LoadPluginSettings() =>
            _serviceProvider.Resolve<SettingsAdapter>().LoadWithTypeMaker(_serviceProvider.Resolve<TypeMaker>());

        public void SavePluginSettings(object settings) =>
            _serviceProvider.Resolve<SettingsAdapter>().ApplySettings(settings);

        public IUdAccountCodeValidation GetPluginAccountValidator(IUdAccountValidatorHelper action) =>
            new AccountCodeValidator(action);

        public string GetBackupVersion(IUdContext context) =>
            new PanelManager.PanelManager(context).GetBackupVersion();

        /// <summary>
        /// A null result from CheckSupportedTemplateVersion means the version is supported. Any
        /// non-null result makes this method return false.
        /// </summary>
        public bool IsBackupVersionSupported(string version) =>
            PanelManager.PanelManager.CheckSupportedTemplateVersion(version) == null;

        #endregion IUdManager (plugin settings)

        #region IUdManager (anonymization)

        /// <summary>
        /// Builds a DataAnonymizer from the plugin's database connection factory and endDate, then
        /// calls CreateAnonymizationReport on it.
        /// </summary>
        public void RunDataAnonymization(string outFile, DateTime endDate)
        {
            new DataAnonymizer(_serviceProvider.Resolve<IUdDbConnectionFactory>(), endDate).CreateAnonymizationReport();
        }

        #endregion IUdManager (anonymization)
    }
}
