/*
 * Wires DGP device steps into two chains and returns the first step of each. Every step gets the
 * next step's Execute as its continuation and the caller's onDone as its abort action.
 */
using Ace.Ats;
using System;

internal sealed class DgpSequenceBuilder : IHandlerRegistry
{
	private readonly IDatabaseContext database;

	private readonly AtsDgpDevice device;

	internal DgpSequenceBuilder(IDatabaseContext database, AtsDgpDevice device)
	{
		this.database = database;
		this.device = device;
	}

	Action IHandlerRegistry.AttachHandler(Action onDone)
	{
		// The chain is built from its end, so the returned cleanup step leads to finish, commit,
		// connect and the store, and the store continues to onDone.
		var store = new MessageStore(database, device, onDone, onDone);
		var connectStage = new ConnectStage(database, device, onDone, store.Execute);
		var commitStep = new DeviceCommitStep(database, device, onDone, connectStage.Execute);
		var finishStep = new DeviceFinishStep(database, device, onDone, commitStep.Execute);
		var cleanupStep = new DeviceCleanupStep(database, device, onDone, finishStep.Execute);
		return cleanupStep.Execute;
	}

	Action IHandlerRegistry.DetachHandler(Action onDone)
	{
		// Built the same way, so it runs close, check, warm-up, the info query and startup, with
		// startup continuing to onDone.
		var startupStep = new DeviceStartupStep(database, device, onDone, onDone);
		var infoQuery = new DgpDeviceInfoQuery(database, device, onDone, startupStep.Execute);
		var warmupStep = new DgpWarmupStep(database, device, onDone, infoQuery.Execute);
		var checkStep = new DgpCheckStep(database, device, onDone, warmupStep.Execute);
		var closeStage = new CloseStage(database, device, onDone, checkStep.Execute);
		return closeStage.Execute;
	}
}
