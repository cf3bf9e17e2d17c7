// Joined from BraleNix's PictureDownloader (003): takes a picture with a camera and downloads it chunk by
// chunk (the PIR camera control's take-and-get), on ZENBEZA's camera operation base and picture buffer.
using System;
using System.Drawing;
using System.Threading;
using UdPluginApi.Utilities;
using ZENBEZA.CommandControl.PirCam;
using ZENBEZA.Utilities;
using ZENBEZA.Utilities.common;

/// <summary>
/// Downloads a picture from the camera chunk by chunk.
/// </summary>
internal sealed class ChunkSession : OperationBase
{
    /// <summary>
    /// Line identifier
    /// </summary>
    private readonly int _line;
    /// <summary>
    /// Chunked data
    /// </summary>
    private readonly Atomic<FrameBuffer> _buffer;
    /// <summary>
    /// Progress information indicator
    /// </summary>
    private readonly ProgressInfo _progress;
    /// <summary>
    /// Operation stage
    /// </summary>
    private volatile int _stage;
    /// <summary>
    /// Operation identifier
    /// </summary>
    private int _operationId;
    /// <summary>
    /// Picture description
    /// </summary>
    private PictureData _info;
    /// <summary>
    /// Picture download started handler
    /// </summary>
    private System.Action<int, PictureData> _startedHandler;
    /// <summary>
    /// Picture ready handler
    /// </summary>
    private System.Action<int, Image, PictureData> _readyHandler;

    /// <summary>
    /// Default constructor
    /// </summary>
    /// <param name="log">Failure log instance</param>
    /// <param name="source">Camera source</param>
    /// <param name="line">Line identifier</param>
    /// <param name="progress">Progress information indicator</param>
    internal ChunkSession(IUdFailureLog log, Func<IControlCamera> source, int line, ProgressInfo progress) : base(log, source, null)
    {
        _line = line;
        _buffer = new Atomic<FrameBuffer>(null);
        // int.MinValue stands for no operation yet, so session events that arrive before OnStart
        // do not match.
        _operationId = int.MinValue;
        _progress = progress;
    }

    /// <summary>
    /// Adds a handler
    /// </summary>
    internal void AddPictureHandler(System.Action<int, PictureData> value)
    {
        var articleHandler = _startedHandler;

        var oldValue = articleHandler;

        // This is a lock-free add that retries the compare-exchange until no other thread has
        // changed the handler in between.
        do
        {
            oldValue = articleHandler;

            var newValue = Delegate.Combine(oldValue, value) as System.Action<int, PictureData>;

            articleHandler = Interlocked.CompareExchange(ref _startedHandler, newValue, oldValue);
        } while (articleHandler != oldValue);
    }

    /// <summary>
    /// Removes a handler
    /// </summary>
    internal void RemovePictureHandler(System.Action<int, PictureData> value)
    {
        var articleHandler = _startedHandler;

        var oldValue = articleHandler;

        // This removes the handler with the same compare-exchange retry loop used for adding.
        do
        {
            oldValue = articleHandler;

            var newValue = Delegate.Remove(oldValue, value) as System.Action<int, PictureData>;

            articleHandler = Interlocked.CompareExchange(ref _startedHandler, newValue, oldValue);
        } while (articleHandler != oldValue);
    }

    /// <summary>
    /// Adds a handler
    /// </summary>
    internal void AddPictureHandler(System.Action<int, Image, PictureData> value)
    {
        var articleHandler = _readyHandler;

        var oldValue = articleHandler;

        do
        {
            oldValue = articleHandler;

            var newValue = Delegate.Combine(oldValue, value) as System.Action<int, Image, PictureData>;

            articleHandler = Interlocked.CompareExchange(ref _readyHandler, newValue, oldValue);
        } while (articleHandler != oldValue);
    }

    /// <summary>
    /// Removes a handler
    /// </summary>
    internal void RemovePictureHandler(System.Action<int, Image, PictureData> value)
    {
        var articleHandler = _readyHandler;

        var oldValue = articleHandler;

        do
        {
            oldValue = articleHandler;

            var newValue = Delegate.Remove(oldValue, value) as System.Action<int, Image, PictureData>;

            articleHandler = Interlocked.CompareExchange(ref _readyHandler, newValue, oldValue);
        } while (articleHandler != oldValue);
    }

    /// <summary>
    /// Subscribes to camera events
    /// </summary>
    protected override void SubscribeEvents()
    {
        {
            GetControl().OnSessionCompleted += OnSessionCompleted;
            GetControl().OnPictureChunk += OnPictureChunk;
            GetControl().OnDirectoryChunk += OnDirectoryChunk;
        }
    }

    /// <summary>
    /// Unsubscribes from camera events
    /// </summary>
    protected override void UnsubscribeEvents()
    {
        {
            GetControl().OnSessionCompleted -= OnSessionCompleted;
            GetControl().OnPictureChunk -= OnPictureChunk;
            GetControl().OnDirectoryChunk -= OnDirectoryChunk;
        }
    }

    /// <summary>
    /// Begins operation
    /// </summary>
    protected override void StartOperation()
    {
        // The id returned here is what the event filters compare against, so it must be stored
        // before the operation starts and its events can arrive.
        _operationId = GetControl().TakePictureBegin(_line);

        // The stage is set before OperationStart so that a fast completion already sees stage 1.
        _stage = 1;

        GetControl().OperationStart(_operationId);
    }

    /// <summary>
    /// Requests discontinue of the operation
    /// </summary>
    /// <returns>Returns true if control has been initiated discontinue of the operation, otherwise - false.</returns>
    protected override bool TryCancel() => GetControl().CancelOperation(_operationId);

    /// <summary>
    /// Handles the completion of the current stage: after taking the picture requests its data, after receiving the data finalizes the function.
    /// </summary>
    private void HandleStageCompleted()
    {
        // Stage 1 means the picture was taken, 2 means it was requested, and 3 means the data is
        // arriving; a completion in stage 2 or any other value ends the operation with an error.
        switch (_stage)
        {
            case 1:
                // The stage moves to 2 here; RequestPicture then goes on only if OnPictureInfo has
                // already set _info, and otherwise OnPictureInfo issues the request later.
                _stage = 2;

                RequestPicture();

                break;
            case 3:
                FinishPicture();
                break;
            default:
                // Invocation is in incorrect order
                Complete(new InvalidOperationException());
                break;
        }
    }

    /// <summary>
    /// Requests picture data from camera.
    /// </summary>
    private void RequestPicture()
    {
        // Incorrect order
        if (_stage != 2)
            return;

        // Data hasn't been initialized
        if (_info == null)
            return;

        // Changes stage
        _stage = 3;

        // A new operation id replaces the old one, so later chunks and completions are matched to
        // the data request.
        try
        {
            // Requests data of the desired picture
            _operationId = GetControl().RequestPictureBegin(_line, _info.Id, _info.Date);

            // Begins operation
            GetControl().OperationStart(_operationId);
        }
        catch (Exception err)
        {
            if (LogCenter.LogOn)
                LogCenter.Write(string.Format("Exception thrown: {0}", err));

            Complete(err);
        }
    }

    /// <summary>
    /// Handles operation's complete event
    /// </summary>
    private void FinishPicture()
    {
        try
        {
            // Picks data
            var data = _buffer.Value;

            // Waits up to 300 ms for the last chunks before the data is converted to an image.
            data.WaitForData(300);

            // Transforms data into image
            RaiseImageReady(data.TakeImage());

            // Handles complete event
            Complete(null);
        }
        catch (Exception e)
        {
            if (LogCenter.LogOn)
                LogCenter.Write(string.Format("Exception thrown: {0}", e));
            Complete(e);
        }
    }

    /// <summary>
    /// Fires picture ready handler if it's not null
    /// </summary>
    /// <param name="picture">Picture</param>
    private void RaiseImageReady(Image picture)
    {
        var handler = _readyHandler;
        // _info is set in OnPictureInfo before any data request can be made, so it is not null by
        // the time the picture is ready.
        handler?.Invoke(_line, picture, _info);
    }

    /// <summary>
    /// Merges picture chunk
    /// </summary>
    private void AppendChunk(int offset, byte[] chunk, int length)
    {
        try
        {

            // Copies data
            var data = _buffer.Value;

            // Chunks are written at their own offsets, so they can arrive in any order.
            data.Append(offset, chunk, length);

            // Syncs progress
            _progress(data.GetWrittenCount() * 100 / _info.Size);
        }
        catch (Exception ex)
        {
            // Logs
            if (LogCenter.LogOn)
                LogCenter.Write(string.Format("Exception thrown: {0}", offset, chunk, length, ex));

            // Falls down process
            Complete(ex);
        }
    }

    /// <summary>
    /// Notifies handlers about picture download start event
    /// </summary>
    private void RaiseImageStarted()
    {
        var handler = _startedHandler;
        handler?.Invoke(_line, _info);
    }

    /// <summary>
    /// Handles image's attributes event.
    /// </summary>
    /// <param name="info">Image's attributes.</param>
    private void OnPictureInfo(PictureData info)
    {
        // Only the first directory event creates the buffer; later ones fail the compare-and-set
        // and are ignored.
        var exchange = _buffer.CompareAndSet(null, new FrameBuffer(info.Size));

        if (exchange)
        {
            _info = info;

            RaiseImageStarted();
            RequestPicture();
        }
    }

    /// <summary>
    /// Handles session completed event
    /// </summary>
    /// <param name="id">Command identifier</param>
    /// <param name="error">Error code</param>
    private void OnSessionCompleted(int id, int error)
    {
        // Filter
        if (_operationId != id)
            return;

        // Any non-zero error code ends the operation without moving to the next stage.
        if (error != 0)
            Complete(error);
        else
            HandleStageCompleted();
    }

    /// <summary>
    /// Handles incoming chunk event
    /// </summary>
    /// <param name="id">Command identifier</param>
    /// <param name="offset">Data offset</param>
    /// <param name="data">Data buffer</param>
    /// <param name="dataSize">Data size</param>
    private void OnPictureChunk(int id, int offset, byte[] data, int dataSize)
    {
        // Filter
        if (id == _operationId)
            AppendChunk(offset, data, dataSize);
    }

    /// <summary>
    /// Handles information event
    /// </summary>
    private void OnDirectoryChunk(int serial, int width, int height, System.DateTime captured, int low, int high, int size)
    {
        // Filter
        if (_operationId == serial)
        {
            // The constructor argument order differs from the event order: low comes before
            // captured and high, and the last argument is 0.
            var attributes = new PictureData(width, low, captured, high, height, size, 0);

            OnPictureInfo(attributes);
        }
    }
}
