// Joined from ZENBEZA's PictureDownloadOperation (035_CommandControl/src/PictureDownloadOperation.cs) as
// BraleNix's PictureDownload: downloads a stored picture (PirCamCommandHandler's GetPicture).
using System;
using System.Drawing;
using System.Threading;
using BraleNix.CommandControl.PirCam;
using BraleNix.Utilities;
using BraleNix.Utilities.common;
using UdPluginApi;
using UdPluginApi.Utilities;
using ZalvaRel;

/// <summary>
/// Downloads one stored picture in chunks into a buffer, reports percent progress and hands the
/// finished image to the listeners. Events from other sessions are ignored by session id.
/// </summary>
internal sealed class PictureDownload : CameraOperation
{
    internal PictureDownload(IUdFailureLog failureLog, Func<IControlCamera> controlProvider, int cameraId, PictureData picture, ProgressInfo progress) : base(failureLog, controlProvider, null)
    {
        this.cameraId = cameraId;
        this.picture = picture;
        this.buffer = new PictureBuffer(picture.Size);
        this.progress = progress;
    }

    /// <summary>
    /// Lock-free add: retries the compare-exchange until no other thread has changed the list in
    /// between.
    /// </summary>
    internal void AddPictureHandler(Action<int, Image, PictureData> listener)
    {
        Action<int, Image, PictureData> action = this.chunkListeners;
        Action<int, Image, PictureData> comparand;
        do
        {
            comparand = action;
            Action<int, Image, PictureData> value = (Action<int, Image, PictureData>)Delegate.Combine(comparand, listener);
            action = Interlocked.CompareExchange<Action<int, Image, PictureData>>(ref this.chunkListeners, value, comparand);
        }
        while (action != comparand);
    }

    internal void RemovePictureHandler(Action<int, Image, PictureData> listener)
    {
        Action<int, Image, PictureData> action = this.chunkListeners;
        Action<int, Image, PictureData> comparand;
        do
        {
            comparand = action;
            Action<int, Image, PictureData> value = (Action<int, Image, PictureData>)Delegate.Remove(comparand, listener);
            action = Interlocked.CompareExchange<Action<int, Image, PictureData>>(ref this.chunkListeners, value, comparand);
        }
        while (action != comparand);
    }

    protected override void SubscribeOperationEvents()
    {
        this.GetControl().OnSessionCompleted += new SessionCompletedDelegate(this.OnSessionCompleted);
        this.GetControl().OnPictureChunk += new PictureChunkDelegate(this.OnPictureChunk);
    }

    protected override void UnsubscribeOperationEvents()
    {
        this.GetControl().OnPictureChunk -= new PictureChunkDelegate(this.OnPictureChunk);
        this.GetControl().OnSessionCompleted -= new SessionCompletedDelegate(this.OnSessionCompleted);
    }

    protected override void StartOperation()
    {
        // The returned id filters the control's shared events down to this download.
        this.requestId = this.GetControl().RequestPictureBegin(this.cameraId, this.picture.Id, this.picture.Date);
        this.GetControl().OperationStart(this.requestId);
    }

    protected override bool CancelRequest()
    {
        return this.GetControl().CancelOperation(this.requestId);
    }

    private void Finish()
    {
        try
        {
            // Waits up to 300 ms for any late data before building the image, because completion
            // can arrive before the last chunk is written.
            this.buffer.Prepare(300);
            this.Deliver(this.buffer.ToImage());
            base.Complete(null);
        }
        catch (Exception ex)
        {
            if (LogCenter.LogOn)
            {
                LogCenter.Write(string.Format(ResourceStrings.GetString(1698613733), ex));
            }
            this.Complete(ex);
        }
    }

    private void Deliver(Image image)
    {
        Action<int, Image, PictureData> action = this.chunkListeners;
        if (action != null)
        {
            action(this.cameraId, image, this.picture);
        }
    }

    private void OnChunk(int offset, byte[] data, int length)
    {
        try
        {
            this.buffer.Write(offset, data, length);
            // Percent of the expected size. For example, 3000 of 12000 bytes gives 25. Size 0
            // throws DivideByZeroException, which the catch turns into a failed completion.
            int num = this.buffer.GetLength() * 100 / this.picture.Size;
            this.progress(num);
        }
        catch (Exception ex)
        {
            if (LogCenter.LogOn)
            {
                LogCenter.Write(string.Format(ResourceStrings.GetString(1698613299), new object[]
                {
                    offset,
                    data,
                    length,
                    ex
                }));
            }
            this.Complete(ex);
        }
    }

    private void OnSessionCompleted(int sessionId, int result)
    {
        // The control's events are shared, so events for other sessions are skipped.
        if (this.requestId == sessionId)
        {
            if (result == 0)
            {
                this.Finish();
                return;
            }
            // A non-zero result ends the download with that result code, and no image is
            // delivered.
            this.Complete(result);
        }
    }

    private void OnPictureChunk(int sessionId, int offset, byte[] data, int length)
    {
        if (sessionId != this.requestId)
        {
            return;
        }
        this.OnChunk(offset, data, length);
    }

    private readonly int cameraId;

    private readonly PictureData picture;

    private readonly PictureBuffer buffer;

    private readonly ProgressInfo progress;

    private int requestId;

    private Action<int, Image, PictureData> chunkListeners;
}
