/*
 * Builds the ordered list of job steps for a Setup-mode panel session. The list starts with a
 * connection check, result preparation with a shared ResultFilter, and the field id table steps.
 * It then adds cache and result steps for four host groups, followed by run, download, filter and
 * finish steps, and ends with a PanelInfoWriter. Cache and result steps are added for every group,
 * even an empty one. The control hosts always get download and filtered steps, while the other
 * three groups get their later steps only when they have hosts.
 */
using System.Collections.Generic;
using EvteTix.Panel.Connection;
using UdPluginApi.Utilities;

internal sealed class PanelSetupSequence : BlockSelector {
    internal PanelSetupSequence(System.Data.IDbConnection connection, PanelConnection panel, IUdProgressIndicator progress, System.Collections.BitArray selection) : base(connection, panel, progress, PanelMode.Setup, selection) {
    }

    protected override IJobStep[] CreateSteps() {
        List<IJobStep> steps = new List<IJobStep>();
        IList<PanelHost> firstHosts;
        IList<PanelHost> secondHosts;
        ResultFilter filter;
        IList<PanelHost> thirdHosts, primaryHosts;
        // Setup mode always runs the full check in Execute, so the false flag has no effect here.
        PanelConnectionStep connectionStep = new PanelConnectionStep(this.GetDatabase(), this.GetConnection(), this.GetMode(), false);
        // OnConnected is hooked to run once the connection checks have passed.
        connectionStep.AddCompleted(this.OnConnected);
        steps.Add(connectionStep);
        // One filter instance is shared by the prepare step and every AddFilteredSteps call below.
        filter = new ResultFilter();
        steps.Add(new PanelHost.PrepareResultsStep(this.GetConnection(), filter));
        this.BuildFieldIdTable(steps);
        primaryHosts = this.GetControlHosts();
        firstHosts = this.GetPatientHosts();
        secondHosts = this.GetResultHosts();
        thirdHosts = this.GetOtherHosts();
        // Cache steps for all four groups come before any result step in the array, and the array
        // order is the run order.
        base.AddCacheSteps(steps, primaryHosts, (MessageCache) null);
        base.AddCacheSteps(steps, firstHosts, (MessageCache) null);
        base.AddCacheSteps(steps, secondHosts, (MessageCache) null);
        base.AddCacheSteps(steps, thirdHosts, (MessageCache) null);
        // Control hosts use the Primary kind, patient and result hosts use Secondary, and other
        // hosts use Tertiary.
        this.AddResultSteps(steps, primaryHosts, null, PanelHost.ResultKind.Primary);
        this.AddResultSteps(steps, firstHosts, null, PanelHost.ResultKind.Secondary);
        this.AddResultSteps(steps, secondHosts, null, PanelHost.ResultKind.Secondary);
        this.AddResultSteps(steps, thirdHosts, null, PanelHost.ResultKind.Tertiary);
        this.AddDownloadSteps(steps, primaryHosts, false);
        this.AddFilteredSteps(steps, primaryHosts, filter);
        if (firstHosts.Count > 0) {
            this.AddRunStep(steps, firstHosts);
            this.AddDownloadSteps(steps, firstHosts, false);
            this.AddFilteredSteps(steps, firstHosts, filter);
            this.AddFinishStep(steps, firstHosts);
        }

        if (secondHosts.Count > 0) {
            // Result hosts use the users run and finish variants, and only their download steps
            // are added with true.
            this.AddUsersRunStep(steps, true, secondHosts);
            this.AddDownloadSteps(steps, secondHosts, true);
            this.AddFilteredSteps(steps, secondHosts, filter);
            this.AddUsersFinishStep(steps, secondHosts);
        }

        if (thirdHosts.Count > 0) {
            this.AddDownloadSteps(steps, thirdHosts, false);
            this.AddFilteredSteps(steps, thirdHosts, filter);
        }

        // Added last, after every host group's steps.
        steps.Add(new PanelInfoWriter(this.GetDatabase(), this.GetConnection()));
        return steps.ToArray();
    }
}
