/*
 * Downloads one stored picture for a zone from the camera in chunks. Start requests the picture
 * and keeps the returned operation id. Chunk and completion events carrying that id fill an
 * ImageBuffer sized from the header and report percent progress. On completion the buffer becomes
 * an Image for the picture listeners. Both success and failure end through RaiseFailure, which
 * shuts the session down and notifies completion listeners once.
 */
using System;
using System.Drawing;
using System.Threading;
using IXRIREL.CommandControl.PirCam;
using IXRIREL.Utilities;
using IXRIREL.Utilities.common;
using UdPluginApi.Utilities;

internal sealed class PictureSession : CameraOperation
{
    private readonly int zoneNumber;
    private readonly PictureData header;
    private readonly ImageBuffer buffer;
    /// <summary>
    /// Operation id returned by RequestPictureBegin. Camera events for other ids are ignored, and
    /// this id is the one passed to CancelOperation.
    /// </summary>
    private int offsetRequestId;
    private ProgressInfo Progress;
    private Action<int, Image, PictureData> onLoaded;

    internal PictureSession(IUdFailureLog failureLog, Func<IControlCamera> camera, int _zoneNumber, PictureData _header, ProgressInfo _progress) : base(failureLog, camera, null)
    {
        zoneNumber = _zoneNumber;
        header = _header;
        // Capacity comes from the header size, which is also the 100 percent mark for progress.
        buffer = new ImageBuffer(_header.Size);
        Progress = _progress;
    }

    /// <summary>
    /// The same lock-free compare-and-swap add that the failure handlers use.
    /// </summary>
    internal void AddPictureHandler(Action<int, Image, PictureData> listener)
    {
        Action<int, Image, PictureData> current = onLoaded;
        Action<int, Image, PictureData> expected;
        do
        {
            expected = current;
            Action<int, Image, PictureData> updated = (Action<int, Image, PictureData>)Delegate.Combine(expected, listener);
            current = Interlocked.CompareExchange(ref onLoaded, updated, expected);
        }
        while (current != expected);
    }

    /// <summary>
    /// Lock-free removal mirroring AddPictureHandler.
    /// </summary>
    internal void RemovePictureHandler(Action<int, Image, PictureData> listener)
    {
        Action<int, Image, PictureData> current = onLoaded;
        Action<int, Image, PictureData> expected;
        do
        {
            expected = current;
            Action<int, Image, PictureData> updated = (Action<int, Image, PictureData>)Delegate.Remove(expected, listener);
            current = Interlocked.CompareExchange(ref onLoaded, updated, expected);
        }
        while (current != expected);
    }

    /// <summary>
    /// Both handlers attach before Start runs, and Detach removes them in reverse order during
    /// shutdown.
    /// </summary>
    protected override void Subscribe()
    {
        GetCamera().OnSessionCompleted += OnSessionCompleted;
        GetCamera().OnPictureChunk += OnDataArrived;
    }

    protected override void Detach()
    {
        GetCamera().OnPictureChunk -= OnDataArrived;
        GetCamera().OnSessionCompleted -= OnSessionCompleted;
    }

    protected override void Start()
    {
        offsetRequestId = GetCamera().RequestPictureBegin(zoneNumber, header.Id, header.Date);
        GetCamera().OperationStart(offsetRequestId);
    }

    protected override bool CancelRequest()
    {
        return GetCamera().CancelOperation(offsetRequestId);
    }

    /// <summary>
    /// Waits up to 300 for the buffer to fill, builds the image and passes it to the picture
    /// listeners, then reports success with null. Any exception along the way is logged and
    /// reported instead.
    /// </summary>
    private void OnSessionCompleted()
    {
        try
        {
            buffer.WaitUntilFull(300);
            OnLoadedHandler(buffer.ToImage());
            RaiseFailure(null);
        }
        catch (Exception exception)
        {
            if (GetLog().LogOn)
            {
                GetLog().Write(ManifestStringTable.ResolveString(-1378808777));
            }

            RaiseFailure(exception);
        }
    }

    private void OnLoadedHandler(Image image)
    {
        Action<int, Image, PictureData> action = onLoaded;
        if (action != null)
        {
            action(zoneNumber, image, header);
        }
    }

    /// <summary>
    /// Writes the chunk at its offset and reports the share written so far; for example, 5000 of
    /// 20000 bytes gives 25. A failing write is logged with its arguments and ends the session.
    /// </summary>
    private void OnDataArrived(int offset, byte[] data, int size)
    {
        try
        {
            buffer.WriteBytes(offset, data, size);
            Progress(buffer.GetWrittenCount() * 100 / header.Size);
        }
        catch (Exception exception)
        {
            if (GetLog().LogOn)
            {
                GetLog().Write(string.Format(ManifestStringTable.ResolveString(-1378808609), offset, data, size, exception));
            }

            RaiseFailure(exception);
        }
    }

    /// <summary>
    /// A non-zero status goes through RaiseFaultCode, where 30 is still treated as success.
    /// </summary>
    private void OnSessionCompleted(int operation, int status)
    {
        if (offsetRequestId == operation)
        {
            if (status == 0)
            {
                OnSessionCompleted();
            }
            else
            {
                RaiseFaultCode(status);
            }
        }
    }

    private void OnDataArrived(int operation, int offset, byte[] data, int size)
    {
        if (operation == offsetRequestId)
        {
            OnDataArrived(offset, data, size);
        }
    }
}
