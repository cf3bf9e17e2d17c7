/*
 * Builds the ordered list of steps for a panel session from a set of SessionFlags. The flags pick
 * the device mode passed to the base operation, decide whether system and partition stage groups
 * are real or a shared default, and switch optional steps on or off. The steps run in this order:
 * a device probe, an optional preparation step, an optional recovery step, validation, upload,
 * ordering, reset and state steps for the four stage groups, and a final cleanup step.
 */
using BraleNix.Panel.Connection;
using BraleNix.Utilities;
using System;
using System.Collections.Generic;
using System.Data;
using UdPluginApi.Utilities;

internal sealed partial class DeviceTaskSession : DatabaseOperation
{
    private readonly SessionFlags flags;

    internal DeviceTaskSession(IDbConnection dbConnection, PanelConnection panel, IUdProgressIndicator progressIndicator, SessionFlags flags)
        : base(dbConnection, panel, progressIndicator, GetUpdateType(flags), null)
    {
        this.flags = flags;
    }

    /// <summary>
    /// Summary takes precedence over diff-only. With neither flag fully set, the mode is All. Each
    /// test needs every bit of the flag to be present.
    /// </summary>
    private static DeviceMode GetUpdateType(SessionFlags flags)
    {
        if ((flags & SessionFlags.ConfigFileSummary) == SessionFlags.ConfigFileSummary)
        {
            return DeviceMode.Diagnostics;
        }

        if ((flags & SessionFlags.ConfigFileDiffOnly) == SessionFlags.ConfigFileDiffOnly)
        {
            return DeviceMode.NonPartition;
        }

        return DeviceMode.All;
    }

    protected override void RunDiagnostics()
    {
        // Diagnostics mode reports progress under Diagnostics rights, and every other mode reports
        // under Upload rights. The session is finished right after that single event.
        PanelAccessRights rights = ((GetDeviceMode() == DeviceMode.Diagnostics) ? PanelAccessRights.Diagnostics : PanelAccessRights.Upload);
        GetPanelProxy().SendProgressEvent(rights, PanelAccessRights.Diagnostics, StringTable.GetString(-305083976));
        FinishSession();
    }

    protected override Step[] BuildSteps()
    {
        List<Step> list = new List<Step>();
        // ExtendedProbe is read here and again when the late partition stages are ordered.
        DeviceProbeStep probeStep = new DeviceProbeStep(GetDbConnection(), GetPanelProxy(), GetDeviceMode(), (flags & SessionFlags.ExtendedProbe) == SessionFlags.ExtendedProbe);
        // OnProbeCompleted runs when the probe step finishes.
        probeStep.SetCompletedCallback(new Action(OnProbeCompleted));
        list.Add(probeStep);
        // One error handler, which aborts the upload, is shared by every recovery, validation,
        // upload and ordering step built below.
        ErrorHandler errorHandler = new ErrorHandler(GetPanelProxy(), new Action<Exception>(AbortUpload));
        if (GetPreparationStep() != null)
        {
            list.Add(GetPreparationStep());
        }

        // Recovery is added only in Diagnostics mode and only when both the system and partition
        // flags are set.
        if (GetDeviceMode() == DeviceMode.Diagnostics && (flags & SessionFlags.IncludeSystem) == SessionFlags.IncludeSystem && (flags & SessionFlags.IncludePartitions) == SessionFlags.IncludePartitions)
        {
            list.Add(new RecoveryStep(GetPanelProxy(), errorHandler));
        }

        Validator validator = CreateValidator(list);
        // The factory delegate is cached in a static field after first use. Within this call, one
        // Lazy gives a single default stage array to every group whose flag is missing.
        Lazy<Stage[]> defaultStages = new Lazy<Stage[]>(TaskFactoryCache.TasksFactory ?? (TaskFactoryCache.TasksFactory = new Func<Stage[]>(TaskFactoryCache.Instance.CreateStages)));
        IList<Stage> systemStages = ((flags & SessionFlags.IncludeSystem) != SessionFlags.IncludeSystem) ? defaultStages.Value : GetSystemStages();
        // Partition stages come from GetPartitionStages when any IncludePartitions bit is set. The
        // other three groups need all bits of their flag.
        IList<Stage> partitionStages = ((flags & SessionFlags.IncludePartitions) == 0) ? defaultStages.Value : GetPartitionStages();
        IList<Stage> lateSystemStages = ((flags & SessionFlags.IncludeSystem) != SessionFlags.IncludeSystem) ? defaultStages.Value : GetLateSystemStages();
        IList<Stage> latePartitionStages = ((flags & SessionFlags.IncludePartitions) != SessionFlags.IncludePartitions) ? defaultStages.Value : GetLatePartitionStages();

        // Validation for all four groups is added before any upload step, so every group is
        // validated before anything is uploaded. Partition stages come before late system ones.
        AddValidationSteps(list, systemStages, validator, errorHandler);
        AddValidationSteps(list, partitionStages, validator, errorHandler);
        AddValidationSteps(list, latePartitionStages, validator, errorHandler);
        AddValidationSteps(list, lateSystemStages, validator, errorHandler);
        AddUploadSteps(list, systemStages, errorHandler);
        AddUploadSteps(list, partitionStages, errorHandler);
        AddUploadSteps(list, latePartitionStages, errorHandler);
        AddUploadSteps(list, lateSystemStages, errorHandler);
        AddOrderedSteps(list, systemStages, errorHandler, StageOrder.First);
        AddOrderedSteps(list, partitionStages, errorHandler, StageOrder.Second);
        // With ExtendedProbe, late partition stages are ordered Fourth. Without it they share
        // Second with the partition stages.
        AddOrderedSteps(list, latePartitionStages, errorHandler, ((flags & SessionFlags.ExtendedProbe) == SessionFlags.ExtendedProbe) ? StageOrder.Fourth : StageOrder.Second);
        AddOrderedSteps(list, lateSystemStages, errorHandler, StageOrder.Third);
        AddResetSteps(list, systemStages, false);
        AddResetSteps(list, lateSystemStages, false);

        // The channel loader is built only when some step first reads the Lazy's Value. All state
        // steps share that one instance.
        Lazy<IPanelStateSource> stateSource = new Lazy<IPanelStateSource>(new Func<IPanelStateSource>(CreateStateSource));
        AddStateSteps(list, systemStages, stateSource);
        // Partition reset and state steps are skipped when the partition group has no stages. Pre-
        // and post-stage steps are skipped as well in Diagnostics mode.
        if (partitionStages.Count > 0)
        {
            if (GetDeviceMode() != DeviceMode.Diagnostics)
            {
                AddPreStageSteps(list, partitionStages);
            }

            AddResetSteps(list, partitionStages, false);
            AddStateSteps(list, partitionStages, stateSource);
            if (GetDeviceMode() != DeviceMode.Diagnostics)
            {
                AddPostStageSteps(list, partitionStages);
            }
        }

        AddStateSteps(list, latePartitionStages, stateSource);
        AddStateSteps(list, lateSystemStages, stateSource);
        // Cleanup is always the last step.
        list.Add(new CleanupStep(GetDbConnection(), GetPanelProxy()));
        return list.ToArray();
    }

    private IPanelStateSource CreateStateSource()
    {
        // The channel loader loads names and states only when their own flags are fully set.
        return new ChannelLoader(GetChannelSource(), (flags & SessionFlags.LoadChannelNames) == SessionFlags.LoadChannelNames, (flags & SessionFlags.LoadChannelStates) == SessionFlags.LoadChannelStates);
    }

    [Serializable]
    private sealed partial class TaskFactoryCache
    {
        /// <summary>
        /// Holds the stage factory delegate once it is first assigned in BuildSteps, so later calls
        /// reuse it.
        /// </summary>
        public static Func<Stage[]> TasksFactory;

        /// <summary>
        /// A single shared instance whose CreateStages method backs the cached delegate.
        /// </summary>
        public static readonly TaskFactoryCache Instance = new TaskFactoryCache();
    }
}
