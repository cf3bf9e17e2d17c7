// Joined from EvteTix 011 (DeletePebPicturesOperation.cs) into the IXRIREL family as the camera
// operation PirCamController names: the deletion of every picture on a camera unit, with progress.
using IXRIREL.CommandControl.PirCam;
using IXRIREL.Utilities;
using System;
using UdPluginApi.Utilities;

internal sealed class PirPictureDeletion : CameraOperation
{
	private readonly int deviceIndex;

	private int sessionHandle;

	private ProgressInfo progressInfo;

	internal PirPictureDeletion(IUdFailureLog failureLog, Func<IControlCamera> cameraFactory, int deviceIndex, ProgressInfo progressInfo)
		: base(failureLog, cameraFactory, null)
	{
		this.progressInfo = progressInfo;
		this.deviceIndex = deviceIndex;
		// Placeholder until Start assigns the real handle. Until then, events for other
		// sessions do not match.
		sessionHandle = int.MinValue;
	}

	protected override void Subscribe()
	{
		GetCamera().OnSessionCompleted += HandleSessionCompleted;
		GetCamera().OnDeletionProgress += HandleDeletionProgress;
	}

	protected override void Detach()
	{
		GetCamera().OnSessionCompleted -= HandleSessionCompleted;
		GetCamera().OnDeletionProgress -= HandleDeletionProgress;
	}

	protected override void Start()
	{
		// The camera supplies the handle. Both callbacks compare against it and ignore events from
		// any other session.
		sessionHandle = GetCamera().DeleteAllPEBPicturesBegin(deviceIndex);
		GetCamera().OperationStart(sessionHandle);
	}

	protected override bool CancelRequest()
	{
		// The deletion is started once and never retried.
		return false;
	}

	private void HandleSessionCompleted(int result, int errorCode)
	{
		if (sessionHandle == result)
		{
			RaiseFaultCode(errorCode);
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
