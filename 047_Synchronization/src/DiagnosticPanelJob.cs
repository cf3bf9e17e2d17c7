// Joined from EvteTix 014 (DiagnosticPanelJob.cs) into the IXRIREL family for PanelConnection's upload, panel-master synchronization and log upload.
using IXRIREL.Panel.Connection;
using System;
using System.Collections.Generic;
using System.Data;
using UdPluginApi.Utilities;

internal sealed class DiagnosticPanelJob : BlockSelector
{
    private bool _fullResults;

    internal DiagnosticPanelJob(IDbConnection connection, PanelConnection panelConnection, IUdProgressIndicator progress, bool light, bool fullResults)
    : base(connection, panelConnection, progress, light ? PanelMode.Light : PanelMode.Full, null) =>
        _fullResults = fullResults;

    protected override void LogDiagnostics()
    {
        ConnectOptions options = GetMode() == PanelMode.Light ? ConnectOptions.Light : ConnectOptions.Full;
        GetConnection().ConnectWithOptions(options, ConnectOptions.Diagnostics, "download patients");
        StartJob();
    }

    /// <summary>
    /// Steps run in the order added: connect, optional extra and error report steps, then field,
    /// cache and result steps for every host group before any downloads.
    /// </summary>
    protected override IJobStep[] CreateSteps()
    {
        List<IJobStep> steps = new List<IJobStep>();

        MessageCache cache;
        IList<PanelHost> patientHosts, controlHosts, otherHosts;
        FieldIdTable fieldIds;
        IList<PanelHost> resultHosts;
        ResultFilter filter;

        PanelConnectionStep connect = new PanelConnectionStep(GetDatabase(), GetConnection(), GetMode(), _fullResults);
        connect.AddCompleted(new Action(OnConnected));
        steps.Add(connect);

        cache = new MessageCache(GetConnection(), new Action<Exception>(OnError));
        if (GetExtraStep() != null)
        {
            steps.Add(GetExtraStep());
        }

        if (GetMode() == PanelMode.Light)
        { 
            ErrorReportStep errorReport = new ErrorReportStep(GetConnection(), cache);
            steps.Add(errorReport);
        }

        // Built after the connect, extra and error report steps have been added, and receives that
        // list.
        fieldIds = BuildFieldIdTable(steps as ICollection<IJobStep>);

        controlHosts = GetControlHosts();
        patientHosts = GetPatientHosts();
        resultHosts = GetResultHosts();
        otherHosts = GetOtherHosts();

        AddFieldSteps(steps, controlHosts, fieldIds, cache);
        AddFieldSteps(steps, patientHosts, fieldIds, cache);
        AddFieldSteps(steps, resultHosts, fieldIds, cache);
        AddFieldSteps(steps, otherHosts, fieldIds, cache);

        // Each phase covers all four host groups in the same order: control, patient, result,
        // other.
        AddCacheSteps(steps, controlHosts, cache);
        AddCacheSteps(steps, patientHosts, cache);
        AddCacheSteps(steps, resultHosts, cache);
        AddCacheSteps(steps, otherHosts, cache);

        AddResultSteps(steps, controlHosts, cache, PanelHost.ResultKind.Control);
        AddResultSteps(steps, patientHosts, cache, PanelHost.ResultKind.Patient);
        // Result hosts get detailed patient results only when full results were requested.
        AddResultSteps(steps, resultHosts, cache, _fullResults ? PanelHost.ResultKind.PatientDetailed : PanelHost.ResultKind.Patient);
        AddResultSteps(steps, otherHosts, cache, PanelHost.ResultKind.Calibration);

        // Control and other hosts are downloaded before the patient block; result hosts get no
        // download step here.
        AddDownloadSteps(steps, controlHosts, false);        
        AddDownloadSteps(steps, otherHosts, false);

        // One filter instance is shared by every filtered step, so all groups are filtered
        // together.
        filter = new ResultFilter();
        AddFilteredSteps(steps, controlHosts, filter);

        // The patient block is skipped entirely when there are no patient hosts, so no run or
        // finish step is added.
        if (patientHosts.Count > 0)
        {
            // Run and finish steps surround the patient download only in full mode.
            if (GetMode() != PanelMode.Light)
                AddRunStep(steps, patientHosts);

            AddDownloadSteps(steps, patientHosts, false);
            AddFilteredSteps(steps, patientHosts, filter);

            if (GetMode() != PanelMode.Light)
                AddFinishStep(steps, patientHosts);
        }

        AddFilteredSteps(steps, resultHosts, filter);
        AddFilteredSteps(steps, otherHosts, filter);

        // Added last, after every download and filter step.
        steps.Add(new PanelInfoWriter(GetDatabase(), GetConnection()));

        return steps.ToArray();
    }
}
