/*
 * Builds the attach and detach step chains for a DGP device. Steps are created last to first
 * because each one takes the next step's Execute as its fourth argument. Every step gets done as
 * its third argument, and the final step also gets done as its next action. Each method returns
 * the first step's Execute without running it.
 */
using System;
using Ace.Ats;

internal sealed class PipelineBuilder : IHandlerRegistry
{
    private readonly IDatabaseContext context;
    private readonly AtsDgpDevice device;
    internal PipelineBuilder(IDatabaseContext context, AtsDgpDevice device)
    {
        this.context = context;
        this.device = device;
    }
    Action IHandlerRegistry.AttachHandler(Action done)
    {
        // Run order: cleanup, finish, commit, connect, then done.
        ConnectStage connect = new ConnectStage(this.context, this.device, done, done);
        DeviceCommitStep commit = new DeviceCommitStep(this.context, this.device, done, connect.Execute);
        DeviceFinishStep finish = new DeviceFinishStep(this.context, this.device, done, commit.Execute);
        return new DeviceCleanupStep(this.context, this.device, done, finish.Execute).Execute;
    }
    Action IHandlerRegistry.DetachHandler(Action done)
    {
        // Run order: close, check, warmup, device info query, then done.
        DgpDeviceInfoQuery query = new DgpDeviceInfoQuery(this.context, this.device, done, done);
        DgpWarmupStep warmup = new DgpWarmupStep(this.context, this.device, done, query.Execute);
        DgpCheckStep check = new DgpCheckStep(this.context, this.device, done, warmup.Execute);
        return new CloseStage(this.context, this.device, done, check.Execute).Execute;
    }
}
