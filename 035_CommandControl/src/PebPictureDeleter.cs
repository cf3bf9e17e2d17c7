// Joined from EvteTix's DeletePebPicturesOperation (011): deletes every picture a PEB unit holds, on
// ZENBEZA's camera operation base.
using ZENBEZA.CommandControl.PirCam;
using ZENBEZA.Utilities;
using System;
using UdPluginApi.Utilities;

internal sealed class PebPictureDeleter : OperationBase
{
	private readonly int deviceIndex;

	private int sessionHandle;

	private ProgressInfo progressInfo;

	internal PebPictureDeleter(IUdFailureLog failureLog, Func<IControlCamera> cameraFactory, int deviceIndex, ProgressInfo progressInfo)
		: base(failureLog, cameraFactory, null)
	{
		this.progressInfo = progressInfo;
		this.deviceIndex = deviceIndex;
		// Placeholder until BeginOperation assigns the real handle. Until then, events for other
		// sessions do not match.
		sessionHandle = int.MinValue;
	}

	protected override void SubscribeEvents()
	{
		GetControl().OnSessionCompleted += HandleSessionCompleted;
		GetControl().OnDeletionProgress += HandleDeletionProgress;
	}

	protected override void UnsubscribeEvents()
	{
		GetControl().OnSessionCompleted -= HandleSessionCompleted;
		GetControl().OnDeletionProgress -= HandleDeletionProgress;
	}

	protected override void StartOperation()
	{
		// The camera supplies the handle. Both callbacks compare against it and ignore events from
		// any other session.
		sessionHandle = GetControl().DeleteAllPEBPicturesBegin(deviceIndex);
		GetControl().OperationStart(sessionHandle);
	}

	protected override bool TryCancel()
	{
		// The deletion is started once and never retried.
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
