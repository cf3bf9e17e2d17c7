/*
 * Downloads a picture from a camera in two stages. First it asks the camera to take a picture and
 * gets the picture's description from a directory chunk. Then it requests the picture's bytes,
 * assembles them into a buffer and passes the resulting Image to subscribers. The method field is
 * the stage counter read by SessionCompletedOperationCall. The id field holds the identifier of
 * the camera operation now running, and any camera event with another identifier is ignored.
 * Subscribe and Detach add and remove the three camera event handlers, and Start begins the first
 * operation.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Drawing;

using UdPluginApi.Utilities;
using IXRIREL.Utilities;
using IXRIREL.Utilities.common;
using IXRIREL.Config;

internal sealed class PictureDownload : CameraOperation
{
    private readonly int cameraId;

    /// <summary>
    /// Stage: 1 after Start, 2 once the take operation has completed, 3 once the byte request has
    /// begun. It is volatile so that camera callbacks on other threads see the latest stage.
    /// </summary>
    private volatile int method;

    /// <summary>
    /// Starts at int.MinValue, so no camera event matches until Start stores a real operation
    /// identifier.
    /// </summary>
    private int id;

    private PictureData picture;

    /// <summary>
    /// Set once by a compare-and-set from null when the first directory chunk arrives. Later
    /// directory chunks leave the first buffer and picture in place.
    /// </summary>
    private readonly Atomic<ImageBuffer> imageBuffer;

    private IXRIREL.CommandControl.PirCam.ProgressInfo progress;

    private Action<int, PictureData> _OnPictureDescriptor;

    private Action<int, Image, PictureData> _OnPicture;

    internal PictureDownload(IUdFailureLog failureLog, Func<IControlCamera> cap, int cameraId, IXRIREL.CommandControl.PirCam.ProgressInfo _progress) : base(failureLog,cap,null)
    {
        this.cameraId = cameraId;
        this.imageBuffer = new Atomic<ImageBuffer>(null);
        this.id = int.MinValue;
        this.progress = _progress;
    }

    internal void AddImageHandler(Action<int, PictureData> d)
    {
        // Adds without a lock: read the current list, combine it with d, and swap the result in
        // only if no other thread changed the field in between. If one did, retry with the newer
        // list.
        Action<int, PictureData> _original, _cmpValue;
        _original = _OnPictureDescriptor;
        do
        {
            _cmpValue = _original;
            Delegate _combined = Delegate.Combine(_cmpValue, d);
            _original = Interlocked.CompareExchange<Action<int, PictureData>>(ref _OnPictureDescriptor, (Action<int, PictureData>)_combined, _cmpValue);
        }
        while ((Object)_original != (Object)_cmpValue);
    }

    internal void RemoveImageHandler(Action<int, PictureData> d)
    {
        Action<int, PictureData> _original, _cmpValue;
        _original = _OnPictureDescriptor;
        do
        {
            _cmpValue = _original;
            // Removing a handler that is not in the list leaves the list unchanged; removing the
            // last handler leaves null.
            Delegate _combined = Delegate.Remove(_cmpValue, d);
            _original = Interlocked.CompareExchange<Action<int, PictureData>>(ref _OnPictureDescriptor, (Action<int, PictureData>)_combined, _cmpValue);
        }
        while ((Object)_original != (Object)_cmpValue);
    }

    internal void AddImageHandler(Action<int, Image, PictureData> d)
    {
        Action<int, Image, PictureData> _original, _cmpValue;
        _original = _OnPicture;
        do
        {
            _cmpValue = _original;
            Delegate _combined = Delegate.Combine(_cmpValue, d);
            _original = Interlocked.CompareExchange<Action<int, Image, PictureData>>(ref _OnPicture, (Action<int, Image, PictureData>)_combined, _cmpValue);
        }
        while ((Object)_original != (Object)_cmpValue);
    }

    internal void RemoveImageHandler(Action<int, Image, PictureData> d)
    {
        Action<int, Image, PictureData> _original, _cmpValue;
        _original = _OnPicture;
        do
        {
            _cmpValue = _original;
            Delegate _combined = Delegate.Remove(_cmpValue, d);
            _original = Interlocked.CompareExchange<Action<int, Image, PictureData>>(ref _OnPicture, (Action<int, Image, PictureData>)_combined, _cmpValue);
        }
        while ((Object)_original != (Object)_cmpValue);
    }

    override protected void Subscribe()
    {
        IControlCamera Semanteme = GetCamera();

        Semanteme.OnSessionCompleted += FailureCompletedCall;
        Semanteme.OnPictureChunk += HandlePictureChunk;
        Semanteme.OnDirectoryChunk += HandleDirectoryChunk;
    }

    override protected void Detach()
    {
        IControlCamera Semanteme = GetCamera();

        Semanteme.OnSessionCompleted -= FailureCompletedCall;
        Semanteme.OnPictureChunk -= HandlePictureChunk;
        Semanteme.OnDirectoryChunk -= HandleDirectoryChunk;
    }

    override protected void Start()
    {
        // The identifier is stored before OperationStart so that events for this operation pass
        // the id check.
        this.id = GetCamera().TakePictureBegin(this.cameraId);
        this.method = 1;
        this.GetCamera().OperationStart(id);
    }

    protected override bool CancelRequest()
    {
        return GetCamera().CancelOperation(id);
    }

    private void SessionCompletedOperationCall()
    {
        // Completion in stage 1 moves to stage 2 and tries to continue. Completion in stage 3
        // means the bytes have been delivered. Any other stage is reported as an
        // InvalidOperationException.
        switch (method)
        {
            case 1:
                method = 2;
                this.OetContinue();   
                break;
            case 3:
                this.GetBytesCall();
                break;
            default:
                RaiseFailure(new InvalidOperationException());
                break;
        }
    }

    /// <summary>
    /// Goes on only when the take operation has completed (stage 2) and a picture description has
    /// arrived. Both paths call it, so whichever comes last starts the byte request. For example, a
    /// directory chunk that arrives during stage 1 returns here early, and the stage 1 completion
    /// then proceeds.
    /// </summary>
    private void OetContinue()
    {
        if (this.method != 2)
        {
            return;
        }

        if (this.picture == null)
        {
            return;
        }

        // Stage 3 is set before the request so that a second call returns early. The new id
        // replaces the take operation's id, so only byte chunks from this request are written.
        this.method = 3;
        try
        {
            this.id = GetCamera().RequestPictureBegin(this.cameraId, this.picture.Id, this.picture.Date);
            this.GetCamera().OperationStart(id);
        }
        catch (Exception clone)
        {
            if (GetLog().LogOn)
            {
                GetLog().Write(String.Format("PutPictureAndFill/Exceot -> GetCamera().RequestPictureBegin {0}", clone));
            }
            RaiseFailure(clone);
        }
    }

    private void GetBytesCall()
    {
        try
        {
            ImageBuffer pictureBuffer = imageBuffer.Value;
            
            // Waits with a limit of 300 for the buffer to fill, then converts it. On success,
            // RaiseFailure is called with null.
            pictureBuffer.WaitUntilFull(300);
            this.SetImage(pictureBuffer.ToImage());
            RaiseFailure((Exception)null);
        }
        catch (Exception clone)
        {
            if (GetLog().LogOn)
            {
                GetLog().Write(String.Format("PutPictureAndFill/Exceot -> GetBytesCall {0}", clone));
            }
            RaiseFailure(clone);
        }
    }

    private void SetImage(Image g)
    {
        Action<int, Image, PictureData> handler = _OnPicture;
        if (handler != null)
        {
            handler(this.cameraId, g, this.picture);
        }
    }

    private void AssembleByte(int indexInBody, byte[] buffer, int length)
    {
        try
        {
            ImageBuffer pictureBuffer = imageBuffer.Value;
            pictureBuffer.WriteBytes(indexInBody, buffer, length);
            // Progress is written bytes times 100 over the picture size, so 5000 of 20000 gives
            // 25. A zero size throws and is reported through RaiseFailure.
            this.progress.Invoke(pictureBuffer.GetWrittenCount() * 100 / this.picture.Size);
        }
        catch (Exception clone)
        {
            if (GetLog().LogOn)
            {
                GetLog().Write(String.Format("PutPictureAndFill/Exceot -> AssembleByte({0},{1},{2}) : {3}", indexInBody, buffer, length, clone));
            }
            RaiseFailure(clone);
        }
    }

    private void SetPicture()
    {
        Action<int, PictureData> handler = _OnPictureDescriptor;
        if (handler != null)
        {
            handler(this.cameraId, this.picture);
        }
    }

    private void CrtPicture(PictureData sp)
    {
        // Only the call that replaces null with a new buffer sized to sp.Size records the picture,
        // notifies descriptor handlers and tries to continue.
        if (imageBuffer.CompareAndSet((ImageBuffer)null, new ImageBuffer(sp.Size)))
        {
            this.picture = sp;
            this.SetPicture();
            this.OetContinue();
        }
    }

    private void FailureCompletedCall(int completeId, int right)
    {
        if (this.id == completeId)
        {
            // A code of 0 advances the stage; any other code goes to RaiseFaultCode.
            if (right == 0)
            {
                this.SessionCompletedOperationCall();
            }
            else
            {
                RaiseFaultCode(right);
            }
        }
    }

    private void HandlePictureChunk(int chunkId, int indexInBody, byte[] b, int length)
    {
        // Chunks from other operations, including the earlier take operation once id has changed,
        // are ignored.
        if (this.id == chunkId)
        {
            this.AssembleByte(indexInBody, b, length);
        }
    }

    private void HandleDirectoryChunk(int chunkId, int indexInBody, int size, DateTime date, int width, int height, int bytePerPixel)
    {
        if (this.id == chunkId)
        {
            PictureData gotInformation = new PictureData(indexInBody, width, date, height, size, bytePerPixel, 0);
            this.CrtPicture(gotInformation);
        }
    }
}
