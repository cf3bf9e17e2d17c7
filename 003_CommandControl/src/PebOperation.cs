// Joined from EvteTix's DeletePebPicturesOperation (011_CommandControl/src/DeletePebPicturesOperation.cs) as
// BraleNix's PebOperation: clears a picture board's memory (PirCamCommandHandler's ClearPebMemory).
using BraleNix.CommandControl.PirCam;
using BraleNix.Utilities;
using System;
using UdPluginApi.Utilities;

internal sealed class PebOperation : CameraOperation
{
	private readonly int deviceIndex;

	private int sessionHandle;

	private ProgressInfo progressInfo;

	internal PebOperation(IUdFailureLog failureLog, Func<IControlCamera> cameraFactory, int deviceIndex, ProgressInfo progressInfo)
		: base(failureLog, cameraFactory, null)
	{
		this.progressInfo = progressInfo;
		this.deviceIndex = deviceIndex;
		// Placeholder until StartOperation assigns the real handle. Until then, events for other
		// sessions do not match.
		sessionHandle = int.MinValue;
	}

	protected override void SubscribeOperationEvents()
	{
		GetCamera().OnSessionCompleted += HandleSessionCompleted;
		GetCamera().OnDeletionProgress += HandleDeletionProgress;
	}

	protected override void UnsubscribeOperationEvents()
	{
		GetCamera().OnSessionCompleted -= HandleSessionCompleted;
		GetCamera().OnDeletionProgress -= HandleDeletionProgress;
	}

	protected override void StartOperation()
	{
		// The camera supplies the handle. Both callbacks compare against it and ignore events from
		// any other session.
		sessionHandle = GetCamera().DeleteAllPEBPicturesBegin(deviceIndex);
		GetCamera().OperationStart(sessionHandle);
	}

	protected override bool CancelRequest()
	{
		// A started deletion cannot be cancelled.
		return false;
	}

	private void HandleSessionCompleted(int result, int errorCode)
	{
		if (sessionHandle == result)
		{
			Complete(errorCode);
		}
	}

	private void HandleDeletionProgress(int handle, int errorCode, int percentage)
	{
		// Progress values outside 0..100 are dropped rather than passed on.
		if (sessionHandle == handle && percentage >= 0 && percentage <= 100)
		{
			progressInfo(percentage);
		}
	}
}
