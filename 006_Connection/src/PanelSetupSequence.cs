// Joined from EvteTix 014 (PanelSetupSequence.cs) into the BraleNix family.
using System.Collections.Generic;
using BraleNix.Panel.Connection;
using UdPluginApi.Utilities;

internal sealed class PanelSetupSequence : BlockSelector {
    internal PanelSetupSequence(System.Data.IDbConnection connection, PanelConnection panel, IUdProgressIndicator progress, System.Collections.BitArray selection) : base(connection, panel, progress, PanelMode.Setup, selection) {
    }

    /// <summary>
    /// The connection step comes first so panel verification fails the job before any data steps
    /// run.
    /// </summary>
    protected override IJobStep[] CreateSteps() {
        List<IJobStep> steps = new List<IJobStep>();
        IList<PanelHost> firstHosts;
        IList<PanelHost> secondHosts;
        ResultFilter filter;
        IList<PanelHost> thirdHosts, primaryHosts;
        PanelConnectionStep connectionStep = new PanelConnectionStep(this.le(), this.bdj(), this.ph(), false);
        // bdq is hooked to run once the connection checks have passed.
        connectionStep.AddCompleted(this.bdq);
        steps.Add(connectionStep);
        filter = new ResultFilter();
        // This step and the later steps that take it share the same filter instance.
        steps.Add(new PanelHost.PrepareResultsStep(this.bdj(), filter));
        this.ph(steps);
        primaryHosts = this.bdm();
        firstHosts = this.pj();
        secondHosts = this.pi();
        thirdHosts = this.pk();
        base.ph(steps, primaryHosts, (MessageCache) null);
        base.ph(steps, firstHosts, (MessageCache) null);
        base.ph(steps, secondHosts, (MessageCache) null);
        base.ph(steps, thirdHosts, (MessageCache) null);
        this.ph(steps, primaryHosts, null, PanelHost.ResultKind.Primary);
        this.ph(steps, firstHosts, null, PanelHost.ResultKind.Secondary);
        this.ph(steps, secondHosts, null, PanelHost.ResultKind.Secondary);
        this.ph(steps, thirdHosts, null, PanelHost.ResultKind.Tertiary);
        this.ph(steps, primaryHosts, false);
        this.ph(steps, primaryHosts, filter);
        // Each host group adds its extra steps only when the group has members.
        if (firstHosts.Count > 0) {
            this.ph(steps, firstHosts);
            this.ph(steps, firstHosts, false);
            this.ph(steps, firstHosts, filter);
            this.pi(steps, firstHosts);
        }

        if (secondHosts.Count > 0) {
            this.ph(steps, true, secondHosts);
            this.ph(steps, secondHosts, true);
            this.ph(steps, secondHosts, filter);
            this.pj(steps, secondHosts);
        }

        if (thirdHosts.Count > 0) {
            this.ph(steps, thirdHosts, false);
            this.ph(steps, thirdHosts, filter);
        }

        // The panel info writer goes last, after every data step was added.
        steps.Add(new PanelInfoWriter(this.le(), this.bdj()));
        return steps.ToArray();
    }
}
