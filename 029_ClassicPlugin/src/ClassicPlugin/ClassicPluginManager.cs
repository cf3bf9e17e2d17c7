/*
 * Connects the host's plugin interface to the Classic panel logic through explicit interface
 * methods. The constructor stores four framework services. Per-device operations build a new
 * PanelManager from the supplied context on every call and delegate to it, so no panel state is
 * kept between calls. Settings calls use the stored environment info and system configuration.
 * Account-code work uses the stored connection factory, and the periodic purge does too.
 */
using System;
using System.Collections.Generic;
using System.Runtime.ExceptionServices;
using System.Windows.Forms;
using ClassicPlugin;
using ZalvaRel.IoC;

namespace ClassicPlugin
{
    /// <summary>
    /// La classe di interazione principale con il Plugin
    /// </summary>
    internal sealed class ClassicPluginManager : UdPluginApi.Plugin.IUdManager
    {
        /// <summary>
        /// Set once in the constructor and never reassigned. Only the settings, account and purge
        /// methods read them; device operations take their services from each call's context
        /// instead.
        /// </summary>
        private readonly UdPluginApi.Framework.IUdEnvironmentInfo environmentInfo;
        private readonly UdPluginApi.Framework.IUdSysConfig sysConfig;
        private readonly UdPluginApi.Framework.IUdDbConnectionFactory connectionFactory;
        private readonly UdPluginApi.IUdAccountValidatorHelper accountValidator;

        /// <summary>
        /// Costruttore
        /// </summary>
        internal ClassicPluginManager(

            /// <summary>
            /// Info about the current environment
            /// </summary>
            UdPluginApi.Framework.IUdEnvironmentInfo environmentInfo

            /// <summary>
            /// Plugin system configuration
            /// </summary>
            , UdPluginApi.Framework.IUdSysConfig sysConfig

            /// <summary>
            /// Factory to create DB connections
            /// </summary>
            , UdPluginApi.Framework.IUdDbConnectionFactory connectionFactory

            /// <summary>
            /// Helper for account validation
            /// </summary>
            , UdPluginApi.IUdAccountValidatorHelper accountValidator
            )
        {
            this.environmentInfo = environmentInfo;
            this.sysConfig = sysConfig;
            this.connectionFactory = connectionFactory;
            this.accountValidator = accountValidator;
        }

        /// <summary>
        /// Returns true when a probed device was created directly; otherwise the result of the
        /// interactive creation is returned.
        /// </summary>
        bool UdPluginApi.Plugin.IUdManager.CreateDevice(UdPluginApi.Framework.IUdContext context)
        {
            UdPluginApi.Plugin.IUdDeviceInfo device = null;

            // The device stays null when the context cannot resolve a connection or when the
            // connection mode is Interactive. In either case the method falls through to
            // interactive creation. The probe resolves its own failure log and environment info
            // from the context, not from the stored fields, and builds its authorization
            // configuration from the connection parameters.
            if (context.TryResolve(out UdPluginApi.Framework.IUdConnection connection))
            {
                if (connection.Mode != UdPluginApi.Data.UdConnectionMode.Interactive)
                {
                    // Interactive creation doesn't use a prepared device

                    device = ClassicDevice.ProbePanel(context.Resolve<UdPluginApi.Utilities.IUdFailureLog>(), connection, new AuthorizationConfigurationBuilder(context.Resolve<UdPluginApi.Framework.IUdEnvironmentInfo>(), connection.Parameters), true);
                }
            }

            Classic.PanelManager.PanelManager mediator = new Classic.PanelManager.PanelManager(context);
            // A probe that returns null also leads to the interactive path rather than to a
            // failure.
            if (device != null)
            {
                mediator.CreatePanel(device);
                return true;
            }
            else
            {
                return mediator.CreatePanelInteractive();
            }
        }

        /// <summary>
        /// Removal, backup, restore, version lookup and post-processing each build a throwaway
        /// PanelManager bound to the context and forward the call.
        /// </summary>
        void UdPluginApi.Plugin.IUdManager.RemoveDevice(UdPluginApi.Framework.IUdContext context)
        {
            Classic.PanelManager.PanelManager mediator = new Classic.PanelManager.PanelManager(context);
            mediator.RemovePanel();
        }

        void UdPluginApi.Plugin.IUdManager.BackupDevice(UdPluginApi.Framework.IUdContext context, System.IO.Stream backupStream)
        {
            Classic.PanelManager.PanelManager mediator = new Classic.PanelManager.PanelManager(context);
            // Backups are always written with no template options.
            mediator.BackupDevice(backupStream, ZalvaRel.Templates.UdDeviceTemplateOptions.None);
        }

        void UdPluginApi.Plugin.IUdManager.RestoreDevice(UdPluginApi.Framework.IUdContext context, System.IO.Stream backupStream)
        {
            Classic.PanelManager.PanelManager mediator = new Classic.PanelManager.PanelManager(context);
            mediator.RestoreDevice(backupStream);
        }

        object UdPluginApi.Plugin.IUdManager.LoadPluginSettings()
        {
            // Settings are read and written only through the environment info and system
            // configuration held from construction.
            return Classic.PanelManager.PluginSettings.Load(environmentInfo, sysConfig);
        }

        void UdPluginApi.Plugin.IUdManager.SavePluginSettings(object values)
        {
            Classic.PanelManager.PluginSettings.Save(environmentInfo, sysConfig, values);
        }

        void UdPluginApi.Plugin.IUdManager.GenerateXmlReport(UdPluginApi.Framework.IUdContext context, System.IO.Stream input, System.IO.Stream output)
        {
            // Not supported

            return;
        }

        void UdPluginApi.Plugin.IUdManager.GenerateCompareReport(UdPluginApi.Framework.IUdContext context, UdPluginApi.Data.UdReportType reportType, string stylesheet, System.IO.Stream inputPanel, string inputBackup, System.IO.Stream inputStream, System.IO.Stream outputStream, UdPluginApi.Data.UdComparisonFlags flags)
        {
            Classic.PanelManager.PanelManager mediator = new Classic.PanelManager.PanelManager(context);
            // Xml comparison rejects any flags other than NONE with an ArgumentException, Html
            // comparison passes the flags through, and every other report type throws. Both
            // branches pass the backup path before the panel stream, an order that differs from
            // this method's parameter list.
            switch (reportType)
            {
                case UdPluginApi.Data.UdReportType.Xml:
                    if (flags != UdPluginApi.Data.UdComparisonFlags.NONE)
                    {
                        throw new System.ArgumentException();
                    }

                    mediator.CompareXmlReport(stylesheet, inputBackup, inputPanel, inputStream, outputStream);
                    break;
                case UdPluginApi.Data.UdReportType.Html:
                    mediator.CompareHtmlReport(stylesheet, inputBackup, inputPanel, inputStream, outputStream, flags);
                    break;
                default:
                    throw new System.ArgumentException();
            }
        }

        void UdPluginApi.Plugin.IUdManager.ReportPostProcessing(UdPluginApi.Framework.IUdContext context, UdPluginApi.Data.UdReportType reportType, string outputFile)
        {
            Classic.PanelManager.PanelManager mediator = new Classic.PanelManager.PanelManager(context);
            mediator.ReportPostProcessing(reportType, outputFile);
        }

        IEnumerable<UdPluginApi.Data.IUdTemplateInfo> UdPluginApi.Plugin.IUdManager.BuildinTemplates(UdPluginApi.Framework.IUdContext context)
        {
            return Classic.PanelManager.PanelManager.ListAvailableTemplates();
        }

        void UdPluginApi.Plugin.IUdManager.UpdateCustomIdentifier(int icbId, string identifier)
        {
            // A new connection and command are created for each update and disposed when the using
            // blocks end, including when an exception is thrown.
            using (System.Data.IDbConnection connection = connectionFactory.CreateConnection())
            using (System.Data.IDbCommand cmd = connection.CreateCommand())
            {
                // Uses the validator helper stored at construction, not one passed in per call.
                Classic.Utilities.AccCode.UpdateCustomIdentifier(accountValidator, icbId, identifier, cmd);
            }
        }


        UdPluginApi.Plugin.IUdAccountCodeValidation UdPluginApi.Plugin.IUdManager.GetPluginAccountValidator(UdPluginApi.IUdAccountValidatorHelper accountValidatorHelper)
        {
            // The returned validator receives the helper passed to this method rather than the
            // stored field, together with the stored connection factory.
            return new AccountCodeValidator(connectionFactory, accountValidatorHelper);
        }

        string UdPluginApi.Plugin.IUdManager.GetBackupVersion(UdPluginApi.Framework.IUdContext context)
        {
            Classic.PanelManager.PanelManager mediator = new Classic.PanelManager.PanelManager(context);
            return mediator.GetBackupVersion();
        }

        bool UdPluginApi.Plugin.IUdManager.IsBackupVersionSupported(string backupVersion)
        {
            // A null result from the version check means supported. Any non-null value means the
            // backup version is rejected.
            return Classic.PanelManager.PanelManager.CheckSupportedTemplateVersion(backupVersion) == null;
        }

        void UdPluginApi.Plugin.IUdManager.RunDataAnonymization(string fieldType, System.DateTime scheduleDateTime)
        {
            // Builds a cleanup object for the given schedule time and runs the purge immediately.
            // The field type argument is not passed along.
            new DatabaseCleanup(connectionFactory, scheduleDateTime).PurgeOldRecords();
        }
    }
}
