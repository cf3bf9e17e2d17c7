/*
 * Reads a camera's picture directory. StartOperation requests the directory and keeps the returned
 * request number, and the subscribed control events are checked against that number. A memory
 * status update sets the expected total, each directory chunk becomes a PictureData that is
 * forwarded to handlers and counted for progress, and session-completed completes the operation.
 * Handlers are swapped in with compare-and-swap loops so they can change while events fire.
 */
using ZENBEZA.CommandControl.PirCam;
using ZENBEZA.Utilities;
using ZENBEZA.Utilities.common;
using ZalvaRel;
using UdPluginApi.Utilities;
using System;
using System.Threading;
using UdPluginApi.Events;

/// <summary>
/// Retrieves the picture directory of a camera
/// </summary>
internal sealed class PictureDirectoryOperation : OperationBase
{
    private readonly int mCameraNo;
    private readonly ProgressInfo mProgressCallback;
    private int mTotalPhotos;
    private int mRequestedNo;
    private int mRetrievedNo;
    private Action<int, PictureData> mPictureDataEvent;

    internal PictureDirectoryOperation(IUdFailureLog aLog, Func<IControlCamera> aControlCameraGetter, int aCameraNo, ProgressInfo aCallback) : base(aLog, aControlCameraGetter, null)
    {
        mCameraNo = aCameraNo;
        // The assumed total stays in place until a memory status reports a positive total for this
        // request.
        mTotalPhotos = 800;
        // Placeholder until StartOperation stores the real request number, and TryCancel before
        // then passes this value.
        mRequestedNo = Int32.MinValue;
        mProgressCallback = aCallback;
    }

    internal void AddPictureHandler(Action<int, PictureData> aEvent)
    {
        Action<int, PictureData> orgEvent = mPictureDataEvent;
        Action<int, PictureData> tmpEvent;
        // If another thread changed the field between the read and the exchange, CompareExchange
        // returns the newer value and the loop rebuilds from it.
        do
        {
            tmpEvent = orgEvent;
            Action<int, PictureData> newEvent = (Action<int, PictureData>)Delegate.Combine(tmpEvent, aEvent);
            orgEvent = Interlocked.CompareExchange(ref mPictureDataEvent, newEvent, tmpEvent);
        } while (orgEvent != tmpEvent);
    }

    internal void RemovePictureHandler(Action<int, PictureData> aEvent)
    {
        Action<int, PictureData> orgEvent = mPictureDataEvent;
        Action<int, PictureData> tmpEvent;
        do
        {
            tmpEvent = orgEvent;
            Action<int, PictureData> newEvent = (Action<int, PictureData>)Delegate.Remove(tmpEvent, aEvent);
            orgEvent = Interlocked.CompareExchange(ref mPictureDataEvent, newEvent, tmpEvent);
        } while (orgEvent != tmpEvent);
    }

    protected override void SubscribeEvents()
    {
        GetControl().OnPebMemoryStatus += AddPictureDataEvent;
        GetControl().OnSessionCompleted += AddPictureDataEvent;
        GetControl().OnDirectoryChunk += AddPictureDataEvent;
    }

    protected override void UnsubscribeEvents()
    {
        GetControl().OnPebMemoryStatus -= AddPictureDataEvent;
        GetControl().OnDirectoryChunk -= AddPictureDataEvent;
        GetControl().OnSessionCompleted -= AddPictureDataEvent;
    }

    protected override void StartOperation()
    {
        mRequestedNo = GetControl().RequestDirectoryBegin(mCameraNo);
        GetControl().OperationStart(mRequestedNo);
    }

    protected override bool TryCancel()
    {
        return GetControl().CancelOperation(mRequestedNo);
    }

    private void AddPictureDataEvent(PictureData photoEvent)
    {
        // A local copy keeps a concurrent removal from nulling the delegate between the check and
        // the call.
        Action<int, PictureData> pictureDataEvent = mPictureDataEvent;
        if (pictureDataEvent != null)
        {
            pictureDataEvent(mCameraNo, photoEvent);
        }
    }

    private void AddPictureDataEvent()
    {
        // Interlocked.Add returns the incremented count, so concurrent chunks each get a distinct
        // value.
        int done = Interlocked.Add(ref mRetrievedNo, 1);
        int total = mTotalPhotos;
        // Raising the total to the count keeps progress at or below 100: 8 of 800 gives 1 percent,
        // and 900 of 800 gives 100.
        if (total < done)
        {
            total = done;
        }
        mProgressCallback((done * 100) / total);
    }

    private void AddPictureDataEvent(int id, int camera)
    {
        if (mRequestedNo == id)
        {
            // Only the session for this request completes the operation.
            Complete(camera);
        }
    }

    private void AddPictureDataEvent(int id, int camera, int aTotalPictures, int aIndex, int aVersion)
    {
        // Non-positive totals are ignored, which leaves the previous total in place.
        if (mRequestedNo == id && aTotalPictures > 0)
        {
            mTotalPhotos = aTotalPictures;
        }
    }

    private void AddPictureDataEvent(int id, int camera, int aIndex, DateTime aTimestamp, int aExtension, int aWidth, int aHeight)
    {
        if (mRequestedNo == id)
        {
            PictureData pictureData = new PictureData(camera, aExtension, aTimestamp, aWidth, aIndex, aHeight, 0);
            // The picture is forwarded to handlers before progress is reported.
            AddPictureDataEvent(pictureData);
            AddPictureDataEvent();
        }
    }
}
