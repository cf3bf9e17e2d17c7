/*
 * Deletes all PEB pictures on one device through a camera session. BeginOperation gets a session
 * handle from DeleteAllPEBPicturesBegin and starts it. The subscribed camera events are then
 * filtered by that handle: in-range progress goes to the progressInfo callback, and session
 * completion ends the operation with its error code.
 */
using EvteTix.CommandControl.PirCam;
using EvteTix.Utilities;
using System;
using UdPluginApi.Utilities;

internal sealed class DeletePebPicturesOperation : SessionOperationBase
{
	private readonly int deviceIndex;

	private int sessionHandle;

	private ProgressInfo progressInfo;

	internal DeletePebPicturesOperation(IUdFailureLog failureLog, Func<IControlCamera> cameraFactory, int deviceIndex, ProgressInfo progressInfo)
		: base(failureLog, cameraFactory, null)
	{
		this.progressInfo = progressInfo;
		this.deviceIndex = deviceIndex;
		// int.MinValue means no session yet, so events arriving before BeginOperation are ignored
		// unless their handle equals it.
		sessionHandle = int.MinValue;
	}

	protected override void Subscribe()
	{
		GetCamera().OnSessionCompleted += HandleSessionCompleted;
		GetCamera().OnDeletionProgress += HandleDeletionProgress;
	}

	protected override void Unsubscribe()
	{
		GetCamera().OnSessionCompleted -= HandleSessionCompleted;
		GetCamera().OnDeletionProgress -= HandleDeletionProgress;
	}

	protected override void BeginOperation()
	{
		sessionHandle = GetCamera().DeleteAllPEBPicturesBegin(deviceIndex);
		GetCamera().OperationStart(sessionHandle);
	}

	protected override bool CanRepeat()
	{
		return false;
	}

	private void HandleSessionCompleted(int result, int errorCode)
	{
		if (sessionHandle == result)
		{
			CompleteOperation(errorCode);
		}
	}

	private void HandleDeletionProgress(int handle, int errorCode, int percentage)
	{
		if (sessionHandle == handle && percentage >= 0 && percentage <= 100)
		{
			progressInfo(percentage);
		}
	}
}
