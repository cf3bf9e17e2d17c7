/*
 * Performs headless command-line jobs during startup in two stages and reports whether the process
 * should exit and with which code. RunAnonymous runs before login and handles a task import with
 * no status path; RunAuthorized runs after login and handles either a task import with a status
 * path or a device configuration export. Each job sets exit to true, with exitCode 1 on success
 * and 2 on failure, and the status-path jobs write a coded status file describing the outcome.
 * When no job matches, exit stays false and the caller continues to the normal interface.
 */
using System;
using System.Data;
using System.IO;
using System.Linq;
using System.Text;
using GUIClient.Extensions;
using Scheduler.Config;
using UdPluginApi.Framework;
using UdPluginApi.Plugin;
using UdPluginApi.Utilities;
using ZalvaRel;
using ZalvaRel.Extensions;
using ZalvaRel.IoC;

namespace GUIClient.Services
{
    internal sealed class ProgramBatch : Api.IProgramBatch
    {
        #region fields

        readonly IUdDbConnectionFactory appDbFactory;
        readonly RalroLin.Api.IContextFactory contextFactory;
        readonly RalroLin.Api.IRunningPlugins plugins;
        readonly IUdFailureLog failureLog;
        readonly ConfigurationConfig.Api.IAuthorizationManager authorizationManager;
        readonly IUdEnvironmentInfo enviromentInfo;
        readonly RalroLin.Api.ILog log;
        readonly Api.ICommandLineArgs args;
        readonly Api.IStatusFileMaker statusFileMaker;
        bool run = false;
        bool exit = false;
        /// <summary>
        /// Exit state is written only by the job methods; false and 0 mean no job ran and startup
        /// should continue.
        /// </summary>
        int exitCode = 0;

        #endregion

        #region internals

        internal ProgramBatch(
            IUdDbConnectionFactory appDbFactory,
            RalroLin.Api.IContextFactory contextFactory,
            RalroLin.Api.IRunningPlugins plugins,
            IUdFailureLog failureLog,
            ConfigurationConfig.Api.IAuthorizationManager authorizationManager,
            IUdEnvironmentInfo enviromentInfo,
            RalroLin.Api.ILog log,
            Api.ICommandLineArgs args,
            Api.IStatusFileMaker statusFileMaker)
        {
            this.appDbFactory = appDbFactory;
            this.contextFactory = contextFactory;
            this.plugins = plugins;
            this.failureLog = failureLog;
            this.authorizationManager = authorizationManager;
            this.enviromentInfo = enviromentInfo;
            this.log = log;
            this.args = args;
            this.statusFileMaker = statusFileMaker;
        }

        #endregion

        #region privates

        #region methods

        /// <summary>
        /// Always asks to exit with code 1 and writes no status file; an exception from the import
        /// is not caught here and reaches the caller's error handling.
        /// </summary>
        void ImportTaskWithoutStatus()
        {
            TaskWriter.Import(this.plugins, this.failureLog, this.enviromentInfo, appDbFactory, args.TaskPath, this.log, true);
            exit = true;
            exitCode = 1;
        }

        /// <summary>
        /// Validates before importing: the file must hold exactly one task for exactly one device
        /// whose panel code exists exactly once in SYS_PANEL_CODE. Each failed check writes a
        /// status file, sets exit code 2 and returns, and any exception is reported with AF and its
        /// message.
        /// </summary>
        void ImportTaskWithStatus()
        {
            try
            {
                // Parsed only to inspect its contents; the import below reads the same path again.
                var newTasks = TaskSerializer.Load(this.plugins, this.failureLog, this.enviromentInfo, this.args.TaskPath).TaskList;
                if (newTasks.Count != 1)
                {
                    statusFileMaker.MakeStatusFile("AF", Properties.Resources.ExpectedOneTaskToImport);
                    exit = true;
                    exitCode = 2;
                    return;
                }

                var newTask = newTasks[0];
                // A null device list is rejected the same way as an empty one or one with two or
                // more devices.
                if (newTask.DeviceList == null || newTask.DeviceList.Count != 1)
                {
                    statusFileMaker.MakeStatusFile("AF", Properties.Resources.ExpectedTaskForOneDevice);
                    exit = true;
                    exitCode = 2;
                    return;
                }

                using (IDbConnection connection = appDbFactory.CreateConnection())
                using (IDbCommand command = connection.CreateCommand())
                {
                    command.CommandText = "SELECT COUNT(*) FROM [SYS_PANEL_CODE] WHERE [PANEL_CODE] = @CODE";
                    command.AddParameter("@CODE", System.Data.DbType.String).Value = newTask.DeviceList[0].PanelId;

                    // Zero matches and duplicate matches both fail; only a count of exactly 1
                    // continues.
                    if (Convert.ToInt32(command.ExecuteScalar()) != 1)
                    {
                        statusFileMaker.MakeStatusFile("ONP", null);
                        exit = true;
                        exitCode = 2;
                        return;
                    }
                }

                // Import task with same name replace the old. Why i use ImportTask instead of ReplaceTask:
                //    - ReplaceTask does not support imports from exported task FW 2.6;
                //    - ReplaceTask does not support tasks with old plugin versions. 
                //      It throws Exception("Unable to replace plugin instance configuration");
                var importedTaskCount = TaskWriter.Import(plugins, failureLog, enviromentInfo, appDbFactory, args.TaskPath, log, cmdLine: true);

                // Any count other than one, including zero, is treated as an import failure.
                if (importedTaskCount != 1)
                {
                    statusFileMaker.MakeStatusFile("AF", Properties.Resources.TaskImportError);
                    exit = true;
                    exitCode = 2;
                    return;
                }

                // The newTask has different Id, so we use get the old Id and compare names.
                var taskId = TaskReader.GetTaskIdByName(appDbFactory, newTask.Name);
                if (taskId == 0)  // Task not found
                {
                    statusFileMaker.MakeStatusFile("AF", Properties.Resources.TaskNotFound);
                    exit = true;
                    exitCode = 2;
                    return;
                }

                // Note: If this is import of task for delete, TaskReader will throw exception. Get internal status value from database, instead of from newTask.
                var atiStatuses = new TaskReader(failureLog, enviromentInfo, appDbFactory).GetTasksList(plugins, new[] { taskId });
                // Single throws if none or more than one task with that name comes back, which
                // lands in the catch as AF.
                var internalTaskStatus = atiStatuses.TaskList.Where(t => t.Name == newTask.Name).Single().InternalStatus;

                // On success the status file carries AR with the stored internal status as text,
                // and the exit code is 1.
                statusFileMaker.MakeStatusFile("AR", internalTaskStatus.ToString());
                exit = true;
                exitCode = 1;
            }
            catch (Exception e)
            {
                statusFileMaker.MakeStatusFile("AF", e.Message);
                exit = true;
                exitCode = 2;
            }
        }

        /// <summary>
        /// Needs a panel code that resolves to an id, otherwise writes ONP and exits with 2. The
        /// device backup is written into memory, read back as UTF-8 text and placed in an IS status
        /// file; any failure writes IF with the message and exit code 2.
        /// </summary>
        void ExportDeviceConfig()
        {
            var panelId = args.GetPanelId(appDbFactory);
            if (panelId == null)
            {
                statusFileMaker.MakeStatusFile("ONP", null);
                exit = true;
                exitCode = 2;
                return;
            }

            using (var memoryStream = new MemoryStream())
            {
                try
                {
                    var panelData = SysPanelData.GetPanelData(appDbFactory, plugins, panelId.Value);
                    // A panel without a site passes a null site to the permission check.
                    var site = panelData.Site?.Id;
                    // The context's permission callback asks the authorization manager about the
                    // panel's site, so the backup runs under the logged-in user's rights and name.
                    var context = contextFactory.Standard(
                        panelId.Value,
                        x => authorizationManager.IsAuthorized(x, false, site),
                        authorizationManager.GetUserName());

                    panelData.PluginData.Resolve<IUdManager>().BackupDevice(context, memoryStream);

                    // Writing leaves the position at the end, so the stream is rewound; without
                    // this ReadToEnd would read nothing.
                    memoryStream.Seek(0, SeekOrigin.Begin);
                    using (var streamReader = new StreamReader(memoryStream, Encoding.UTF8))
                    {
                        var fileContent = streamReader.ReadToEnd();
                        statusFileMaker.MakeStatusFile("IS", fileContent);
                    }

                    exit = true;
                    exitCode = 1;
                }
                catch (Exception e)
                {
                    statusFileMaker.MakeStatusFile("IF", e.Message);
                    exit = true;
                    exitCode = 2;
                }
            }
        }

        #endregion

        #endregion

        #region Api.IProgramBatch

        bool Api.IProgramBatch.WantExit
        {
            get { return exit; }
        }

        int Api.IProgramBatch.SuggestedExitCode
        {
            get { return exitCode; }
        }

        /// <summary>
        /// Enabled is not consulted, so only TaskPath and StatusPath decide: a task path with no
        /// status path runs the import, anything else does nothing.
        /// </summary>
        void Api.IProgramBatch.RunAnonymous()
        {
            run = true;

            // case import of task without status is allowed for any mode and user rights.
            if (!string.IsNullOrEmpty(args.TaskPath) && string.IsNullOrEmpty(args.StatusPath))
                ImportTaskWithoutStatus();
            else
                run = false;
        }

        /// <summary>
        /// Requires a status path. Example: StatusPath and PanelCode set, TaskPath empty, arguments
        /// enabled and AnyMode false runs an export; with AnyMode true nothing runs; adding a
        /// TaskPath runs the import instead.
        /// </summary>
        void Api.IProgramBatch.RunAuthorized()
        {
            run = true;

            if (!string.IsNullOrEmpty(args.StatusPath))
            {
                // cases with status are allowed for any mode but logged user can work only with his bases or global bases.
                if (!string.IsNullOrEmpty(args.TaskPath))
                    ImportTaskWithStatus();
                else if (args.Enabled && !string.IsNullOrEmpty(args.PanelCode) && !args.AnyMode)
                    ExportDeviceConfig();
                else
                    run = false;
            }
            else
                run = false;
        }

        #endregion
    }
}
