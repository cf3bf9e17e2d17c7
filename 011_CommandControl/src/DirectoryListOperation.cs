// Joined from IXRIREL 044 (DirectoryListOperation.cs) with PirCamController: a camera's picture list, on
// 011's SessionOperationBase (044's CameraOperation), its steps under the names 011's lifecycle gives them.
using EvteTix.CommandControl.PirCam;
using EvteTix.Utilities;
using EvteTix.Utilities.common;
using System;
using System.Threading;
using UdPluginApi.Utilities;

/// <summary>
/// Requests a camera's picture directory. It forwards each entry to the chunk handlers and reports
/// progress against the expected count.
/// </summary>
internal sealed class DirectoryListOperation : SessionOperationBase
{
    private readonly int cameraId;

    private int expectedCount;

    private int requestId;

    private int receivedCount;

    private ProgressInfo progress;

    private Action<int, PictureData> chunkHandlers;

    internal DirectoryListOperation(IUdFailureLog log, Func<IControlCamera> cameraProvider, int cameraId, ProgressInfo progress)
        : base(log, cameraProvider, null)
    {
        this.cameraId = cameraId;
        // 800 is the assumed total until a memory-status event for this request supplies the real
        // picture count.
        expectedCount = 800;
        // int.MinValue is used until the request starts, so device events cannot match this
        // operation before then.
        requestId = int.MinValue;
        this.progress = progress;
    }

    internal void AddChunkHandler(Action<int, PictureData> handler)
    {
        Action<int, PictureData> current = chunkHandlers;
        // Compare-and-swap loop: it retries until no other thread changed the list between the
        // read and the swap, so no handler is lost.
        while (true)
        {
            Action<int, PictureData> previous = current;
            Action<int, PictureData> updated = (Action<int, PictureData>)Delegate.Combine(previous, handler);
            current = Interlocked.CompareExchange(ref chunkHandlers, updated, previous);
            if ((object)current == previous)
            {
                break;
            }
        }
    }

    internal void RemoveChunkHandler(Action<int, PictureData> handler)
    {
        Action<int, PictureData> current = chunkHandlers;
        Action<int, PictureData> previous = null;
        while (true)
        {
            previous = current;
            Action<int, PictureData> updated = (Action<int, PictureData>)Delegate.Remove(previous, handler);
            current = Interlocked.CompareExchange(ref chunkHandlers, updated, previous);
            if ((object)current == previous)
            {
                break;
            }
        }
    }

    protected override void Subscribe()
    {
        GetCamera().OnPebMemoryStatus += HandleMemoryStatus;
        GetCamera().OnSessionCompleted += HandleSessionCompleted;
        GetCamera().OnDirectoryChunk += HandleDirectoryChunk;
    }

    protected override void Unsubscribe()
    {
        GetCamera().OnPebMemoryStatus -= HandleMemoryStatus;
        GetCamera().OnDirectoryChunk -= HandleDirectoryChunk;
        GetCamera().OnSessionCompleted -= HandleSessionCompleted;
    }

    protected override void BeginOperation()
    {
        // The request id is stored before OperationStart, so events for it can match as soon as
        // they arrive.
        requestId = GetCamera().RequestDirectoryBegin(cameraId);
        GetCamera().OperationStart(requestId);
    }

    protected override bool CanRepeat()
    {
        return GetCamera().CancelOperation(requestId);
    }

    private void RaiseChunk(PictureData picture)
    {
        Action<int, PictureData> action = chunkHandlers;
        action?.Invoke(cameraId, picture);
    }

    private void ReportChunkProgress()
    {
        // Progress is capped at 100% by raising the expected count. For example, 900 received
        // against 800 expected reports 100.
        int count = Interlocked.Add(ref receivedCount, 1);
        int expected = expectedCount;
        if (expected < count)
        {
            expected = count;
        }

        progress(count * 100 / expected);
    }

    private void HandleSessionCompleted(int operationId, int resultCode)
    {
        if (requestId == operationId)
        {
            CompleteOperation(resultCode);
        }
    }

    private void HandleMemoryStatus(int operationId, int value1, int pictureCount, int value2, int value3)
    {
        // A count of zero or less keeps the previous expected value, which avoids dividing by
        // zero.
        if (requestId == operationId && pictureCount > 0)
        {
            expectedCount = pictureCount;
        }
    }

    private void HandleDirectoryChunk(int operationId, int pictureId, int value2, DateTime date, int value4, int value5, int value6)
    {
        if (requestId == operationId)
        {
            PictureData p = new PictureData(pictureId, value4, date, value5, value2, value6, 0);
            RaiseChunk(p);
            ReportChunkProgress();
        }
    }
}
