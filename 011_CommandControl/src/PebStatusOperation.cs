// Joined from IXRIREL 044 (PebStatusOperation.cs, written there from PirCamController's GetPebStatus) with
// PirCamController, on 011's SessionOperationBase: it asks the unit's memory status and hands the
// pictures, total and free memory to its status handlers.
using EvteTix.Utilities;
using System;
using System.Threading;
using UdPluginApi.Utilities;

internal sealed class PebStatusOperation : SessionOperationBase
{
	private readonly int pebId;

	private int sessionHandle;

	private Action<int, int, int> statusHandlers;

	internal PebStatusOperation(IUdFailureLog failureLog, Func<IControlCamera> cameraFactory, IDisplayState progress, int pebId)
		: base(failureLog, cameraFactory, progress)
	{
		this.pebId = pebId;
		sessionHandle = int.MinValue;
	}

	internal void AddStatusHandler(Action<int, int, int> handler)
	{
		Action<int, int, int> current = statusHandlers;
		Action<int, int, int> original;
		do
		{
			original = current;
			current = Interlocked.CompareExchange(ref statusHandlers, (Action<int, int, int>)Delegate.Combine(original, handler), original);
		}
		while (current != original);
	}

	protected override void Subscribe()
	{
		GetCamera().OnSessionCompleted += HandleSessionCompleted;
		GetCamera().OnPebMemoryStatus += HandleMemoryStatus;
	}

	protected override void Unsubscribe()
	{
		GetCamera().OnSessionCompleted -= HandleSessionCompleted;
		GetCamera().OnPebMemoryStatus -= HandleMemoryStatus;
	}

	protected override void BeginOperation()
	{
		sessionHandle = GetCamera().GetMemoryStatusBegin(pebId);
		GetCamera().OperationStart(sessionHandle);
	}

	protected override bool CanRepeat()
	{
		return GetCamera().CancelOperation(sessionHandle);
	}

	private void HandleSessionCompleted(int session, int status)
	{
		if (sessionHandle == session)
		{
			CompleteOperation(status);
		}
	}

	private void HandleMemoryStatus(int session, int pebIndex, int pictures, int totalMemory, int freeMemory)
	{
		if (sessionHandle == session)
		{
			statusHandlers?.Invoke(pictures, totalMemory, freeMemory);
		}
	}
}
