/*
 * Wires device steps into callback chains. Every step gets the shared done action, and as its next
 * action the Run method of the step built just before it. Each builder returns the Run of the step
 * built last.
 */
using System;
using Ace.Ats;

internal sealed class DeviceChainBuilder : ChainBuilder
{
    private readonly IPanelContext context;
    private readonly AtsDgpDevice device;

    internal DeviceChainBuilder(IPanelContext context, AtsDgpDevice device)
    {
        this.context = context;
        this.device = device;
    }

    /// <summary>
    /// The returned entry is CompleteStep.Run; its next is commit.Run, then verify, then configure,
    /// then prepare, whose next is done itself, so done is also PrepareStep's failure and success
    /// target.
    /// </summary>
    Action ChainBuilder.BuildChain(Action done)
    {
        var prepare = new PrepareStep(this.context, this.device, done, done);
        var configure = new ConfigureStep(this.context, this.device, done, prepare.Run);
        var verify = new VerifyStep(this.context, this.device, done, configure.Run);
        var commit = new CommitStep(this.context, this.device, done, verify.Run);
        return new CompleteStep(this.context, this.device, done, commit.Run).Run;
    }

    /// <summary>
    /// The retry wiring has no commit step and puts DeviceInfoLoader between ConfigureRetryStep and
    /// PrepareRetryStep.
    /// </summary>
    Action ChainBuilder.BuildRetryChain(Action done)
    {
        var prepare = new PrepareRetryStep(this.context, this.device, done, done);
        var load = new DeviceInfoLoader(this.context, this.device, done, prepare.Run);
        var configure = new ConfigureRetryStep(this.context, this.device, done, load.Run);
        var verify = new VerifyRetryStep(this.context, this.device, done, configure.Run);
        return new CompleteRetryStep(this.context, this.device, done, verify.Run).Run;
    }
}
