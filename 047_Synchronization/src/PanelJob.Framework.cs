// Joined from EvteTix 014 (PanelJob.Framework.cs: the job-step framework written there from its callers) into the
// IXRIREL family, with what 047's upload and panel-master synchronization (DiagnosticPanelJob, PanelConnectionStep,
// IJobStep) reach; the partial download's members (PanelSetupSequence, block selection) are left out, since IXRIREL's
// PanelConnection has no partial download. A job's host groups are the panel model's definitions: IXRIREL's model
// (049 PanelModelData) names one, the synchronization definition, so the first group has its host and the other
// three are empty.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Xml;
using IXRIREL.Config;
using IXRIREL.Panel.Connection;
using UdPluginApi.Utilities;

/// <summary>
/// Progress of a job step: the step and the value it reported.
/// </summary>
internal delegate void ProgressHandler(IJobStep step, ProgressEventArgs e);

/// <summary>
/// Carries a progress position and a text message; both fields are set once.
/// </summary>
internal sealed class ProgressEventArgs : EventArgs
{
    internal readonly int Index;
    internal readonly string Message;

    internal ProgressEventArgs(int index, string message)
    {
        this.Index = index;
        this.Message = message;
    }
}

/// <summary>
/// What a job does with the panel: it decides the access asked for and the checks of the connection step.
/// </summary>
internal enum PanelMode
{
    Full,
    Light,
    Setup,
    Upload,
    Download,
    Compare,
    Offline
}

/// <summary>
/// Shared by the filtered steps of one job: a definition that several host groups name is written once.
/// </summary>
internal sealed class ResultFilter
{
    private readonly HashSet<string> written = new HashSet<string>(StringComparer.OrdinalIgnoreCase);

    internal bool Accept(PanelHost host)
    {
        return written.Add(host.GetDefinition());
    }

    internal void Clear()
    {
        written.Clear();
    }
}

/// <summary>
/// One block of a job: a definition file of the connected panel's model.
/// </summary>
internal sealed class PanelHost
{
    internal enum ResultKind
    {
        Control,
        Patient,
        PatientDetailed,
        Calibration,
        Primary,
        Secondary,
        Tertiary
    }

    private readonly PanelConnection connection;
    private readonly string definition;

    internal PanelHost(PanelConnection connection, string definition)
    {
        this.connection = connection;
        this.definition = definition;
    }

    internal PanelConnection GetConnection()
    {
        return connection;
    }

    internal string GetDefinition()
    {
        return definition;
    }

    /// <summary>
    /// Reads the block's definition file (the family's definition files, embedded in EvteTix.Utilities).
    /// </summary>
    internal XmlDocument Load()
    {
        XmlDocument document = new XmlDocument();

        using (LoaderStream stream = new LoaderStream(definition))
        {
            document.Load(stream);
        }

        return document;
    }

    /// <summary>
    /// A step on one host: it reads the host's definition and reports itself done.
    /// </summary>
    internal sealed class HostStep : IJobStep
    {
        private readonly PanelHost host;
        private readonly Func<PanelHost, bool> accept;

        internal HostStep(string name, PanelHost host, Func<PanelHost, bool> accept) : base(1, CultureResources.GetString(name))
        {
            this.host = host;
            this.accept = accept;
        }

        internal override void Execute()
        {
            if (accept == null || accept(host))
            {
                host.Load();
            }

            ReportWithMessage(100, GetName());
        }
    }
}

/// <summary>
/// Light mode's error report: the faults the job collected so far go to the failure log.
/// </summary>
internal sealed class ErrorReportStep : IJobStep
{
    private readonly PanelConnection panel;
    private readonly MessageCache cache;

    internal ErrorReportStep(PanelConnection panel, MessageCache cache) : base(1, CultureResources.GetString("ErrorReportText"))
    {
        this.panel = panel;
        this.cache = cache;
    }

    internal override void Execute()
    {
        IUdFailureLog log = panel.GetFailureLog();
        ConnectionOperation operation = panel.GetActiveOperation();

        if (operation != null && log != null && log.LogOn)
        {
            foreach (Exception fault in operation.GetFaults())
            {
                log.Write(fault.ToString());
            }
        }

        Report(100);
    }
}

/// <summary>
/// A job run as a list of steps on the connection: it connects (LogDiagnostics), builds its steps
/// (CreateSteps) and runs them in order, reporting their progress.
/// </summary>
internal abstract class BlockSelector : ConnectionOperation
{
    private readonly IDbConnection database;
    private readonly PanelMode mode;
    private readonly BitArray selection;

    protected BlockSelector(IDbConnection database, PanelConnection connection, IUdProgressIndicator progress, PanelMode mode, BitArray selection) : base(connection, progress)
    {
        this.database = database;
        this.mode = mode;
        this.selection = selection;
    }

    /// <summary>
    /// The definition of host group i: IXRIREL's model names the synchronization definition only.
    /// </summary>
    private static string GetDefinition(PanelConnection connection, int group)
    {
        return group == 0 ? connection.GetSynchronizationDefinition2() : null;
    }

    protected PanelMode GetMode()
    {
        return mode;
    }

    protected IDbConnection GetDatabase()
    {
        return database;
    }

    /// <summary>
    /// A step a job adds after the connection step; none in this family.
    /// </summary>
    protected virtual IJobStep GetExtraStep()
    {
        return null;
    }

    protected abstract IJobStep[] CreateSteps();

    /// <summary>
    /// Connects with the access of the job, then runs it; DiagnosticPanelJob asks for its own access.
    /// </summary>
    protected virtual void LogDiagnostics()
    {
        GetConnection().ConnectWithOptions(ConnectOptions.Download, ConnectOptions.None, "Download");
        StartJob();
    }

    /// <summary>
    /// Builds the steps and runs them in order; a step that throws ends the job.
    /// </summary>
    protected void StartJob()
    {
        IJobStep[] steps = CreateSteps();

        for (int index = 0; index < steps.Length; index++)
        {
            int done = index;
            ProgressHandler handler = (step, e) => GetProgressIndicator()?.Progress((done * 100 + Math.Min(100, e.Index)) / steps.Length, e.Message);

            steps[index].AddChangeHandler(handler);

            try
            {
                steps[index].Execute();
            }
            finally
            {
                steps[index].RemoveChangeHandler(handler);
            }
        }
    }

    /// <summary>
    /// The connection step's checks passed: the panel's name is shown.
    /// </summary>
    protected void OnConnected()
    {
        GetProgressIndicator()?.Progress(0, GetConnection().Info?.Name);
    }

    protected void OnError(Exception exception)
    {
        ReportFault(exception);
    }

    /// <summary>
    /// Adds the step that reads the panel's fields and returns the table it fills.
    /// </summary>
    protected FieldIdTable BuildFieldIdTable(ICollection<IJobStep> steps)
    {
        FieldIdTable fields = new FieldIdTable();

        steps.Add(new PropertyReader(GetConnection(), "Ats:QueryPanelProperties", fields));

        return fields;
    }

    protected IList<PanelHost> GetControlHosts()
    {
        return GetHosts(0);
    }

    protected IList<PanelHost> GetPatientHosts()
    {
        return GetHosts(1);
    }

    protected IList<PanelHost> GetResultHosts()
    {
        return GetHosts(2);
    }

    protected IList<PanelHost> GetOtherHosts()
    {
        return GetHosts(3);
    }

    /// <summary>
    /// The group's host, unless the job's selection leaves the group out.
    /// </summary>
    private IList<PanelHost> GetHosts(int group)
    {
        List<PanelHost> hosts = new List<PanelHost>();

        if (selection == null || (group < selection.Length && selection[group]))
        {
            string definition = GetDefinition(GetConnection(), group);

            if (definition != null)
            {
                hosts.Add(new PanelHost(GetConnection(), definition));
            }
        }

        return hosts;
    }

    private static void AddSteps(List<IJobStep> steps, IList<PanelHost> hosts, string name, Func<PanelHost, bool> accept)
    {
        foreach (PanelHost host in hosts)
        {
            steps.Add(new PanelHost.HostStep(name, host, accept));
        }
    }

    protected void AddFieldSteps(List<IJobStep> steps, IList<PanelHost> hosts, FieldIdTable fields, MessageCache cache)
    {
        AddSteps(steps, hosts, "ReadFieldsText", null);
    }

    protected void AddCacheSteps(List<IJobStep> steps, IList<PanelHost> hosts, MessageCache cache)
    {
        AddSteps(steps, hosts, "ReadCacheText", null);
    }

    protected void AddResultSteps(List<IJobStep> steps, IList<PanelHost> hosts, MessageCache cache, PanelHost.ResultKind kind)
    {
        AddSteps(steps, hosts, "Read" + kind + "Text", null);
    }

    protected void AddDownloadSteps(List<IJobStep> steps, IList<PanelHost> hosts, bool users)
    {
        AddSteps(steps, hosts, users ? "DownloadUsersText" : "DownloadText", null);
    }

    protected void AddFilteredSteps(List<IJobStep> steps, IList<PanelHost> hosts, ResultFilter filter)
    {
        AddSteps(steps, hosts, "WriteResultsText", filter.Accept);
    }

    protected void AddRunStep(List<IJobStep> steps, IList<PanelHost> hosts)
    {
        AddSteps(steps, hosts, "RunText", null);
    }

    protected void AddFinishStep(List<IJobStep> steps, IList<PanelHost> hosts)
    {
        AddSteps(steps, hosts, "FinishText", null);
    }

    internal override bool IsRelevant(Ace.IMessage message)
    {
        return false;
    }

    protected override void OnStarted()
    {
        GetProgressIndicator()?.Progress(0, null);
    }

    protected override void Prepare()
    {
    }

    protected override void Execute()
    {
        LogDiagnostics();
    }

    protected override void OnFinished()
    {
        GetProgressIndicator()?.Finish();
    }
}
