// The camera operation framework under CameraOperation (joined from ZENBEZA's OperationBase), which
// no family holds: written from its callers (PirCamCommandHandler, which starts, cancels and closes
// the operations, and the operations themselves: DirectoryRequest, PictureDownloader, the joined
// PebOperation and PictureDownload, and CameraSession below), after the ZENBEZA and EvteTix operations
// (035 PictureDirectoryOperation/PictureDownloadOperation, 011 DeletePebPicturesOperation), which
// run on the same members under other names.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Threading;
using BraleNix.Utilities;
using UdPluginApi.Utilities;

/// <summary>
/// A camera operation as its starter sees it: completion handlers, start and cancel.
/// </summary>
internal interface IOperation
{
    void ServiceComplete(Action<IOperation, Exception> handler);
    void CloseService(Action<IOperation, Exception> handler);
    void ExecuteCommand();
    void Cancel();
}

/// <summary>
/// The view state an operation may be bound to (CameraOperation): its enabled-changed event, its
/// notification and its closing.
/// </summary>
internal interface IDisplayState
{
    void AddEnabledChanged(EventHandler handler);
    void RemoveEnabledChanged(EventHandler handler);
    void Notify(int deviceIdentifier);
    void Close();
}

/// <summary>
/// One session on the panel's camera control: it subscribes the camera's events, starts the
/// session, and completes once, with the session's status, an error or a cancellation, telling the
/// completion handlers.
/// </summary>
internal abstract class Operation : IOperation
{
    private readonly IUdFailureLog failureLog;
    private readonly Func<IControlCamera> camera;
    private Action<IOperation, Exception> completed;
    private int finished;

    protected Operation(IUdFailureLog failureLog, Func<IControlCamera> camera)
    {
        this.failureLog = failureLog;
        this.camera = camera;
    }

    protected IUdFailureLog LogCenter => this.failureLog;

    protected IUdFailureLog GetLog() => this.failureLog;

    /// <summary>
    /// The panel's camera control (every name the operations give it).
    /// </summary>
    protected IControlCamera Control() => this.camera();

    protected IControlCamera GetCamera() => this.camera();

    protected IControlCamera GetControl() => this.camera();

    protected abstract void SubscribeOperationEvents();

    protected abstract void UnsubscribeOperationEvents();

    protected abstract void StartOperation();

    /// <summary>
    /// Asks the panel to cancel the session; false when it refused.
    /// </summary>
    protected abstract bool CancelRequest();

    protected virtual void DetachHandlers()
    {
    }

    /// <summary>
    /// The devices of the view changed: the session no longer belongs to them.
    /// </summary>
    protected virtual void OnDevicesChanged()
    {
        this.Abort();
    }

    public void ServiceComplete(Action<IOperation, Exception> handler)
    {
        lock (this)
        {
            this.completed += handler;
        }
    }

    public void CloseService(Action<IOperation, Exception> handler)
    {
        lock (this)
        {
            this.completed -= handler;
        }
    }

    /// <summary>
    /// Subscribes the camera's events and starts the session; a start that throws unsubscribes
    /// again and passes the error on.
    /// </summary>
    public void ExecuteCommand()
    {
        this.SubscribeOperationEvents();
        try
        {
            this.StartOperation();
        }
        catch (Exception)
        {
            this.UnsubscribeOperationEvents();
            throw;
        }
    }

    /// <summary>
    /// Asks the panel to cancel; a refused cancel ends the operation here.
    /// </summary>
    public void Cancel()
    {
        if (!this.CancelRequest())
        {
            this.Complete(new OperationCanceledException());
        }
    }

    /// <summary>
    /// Cancels the session and ends the operation at once.
    /// </summary>
    internal void Abort()
    {
        try
        {
            this.CancelRequest();
        }
        catch (Exception ex)
        {
            if (this.failureLog != null && this.failureLog.LogOn)
            {
                this.failureLog.Write(ex.ToString());
            }
        }

        this.Complete(new OperationCanceledException());
    }

    /// <summary>
    /// The session ended with the panel's status: 0 is success, another status ends the operation
    /// with it as error.
    /// </summary>
    protected void Complete(int status)
    {
        this.Complete(status == 0 ? null : new InvalidOperationException(string.Format(CultureInfo.InvariantCulture, "Camera session status {0}", status)));
    }

    /// <summary>
    /// Ends the operation once: the camera's events are unsubscribed and the completion handlers
    /// get the error (null on success).
    /// </summary>
    protected void Complete(Exception error)
    {
        if (Interlocked.Exchange(ref this.finished, 1) != 0)
        {
            return;
        }

        try
        {
            this.UnsubscribeOperationEvents();
        }
        catch (Exception ex)
        {
            if (this.failureLog != null && this.failureLog.LogOn)
            {
                this.failureLog.Write(ex.ToString());
            }
        }

        this.DetachHandlers();
        Action<IOperation, Exception> handler;
        lock (this)
        {
            handler = this.completed;
        }

        handler?.Invoke(this, error);
    }
}

/// <summary>
/// The memory status of one picture board (PEB): how many pictures it holds and its free memory.
/// </summary>
internal sealed class CameraSession : CameraOperation
{
    private readonly int pebId;
    private int sessionId = int.MinValue;
    private Action<int, int, int> pebStatusHandler;

    internal CameraSession(IUdFailureLog failureLog, Func<IControlCamera> camera, IDisplayState displayState, int pebId)
        : base(failureLog, camera, displayState)
    {
        this.pebId = pebId;
    }

    /// <summary>
    /// The handler gets the board, its number of pictures and its free memory.
    /// </summary>
    internal void AddPebStatusHandler(Action<int, int, int> handler)
    {
        lock (this)
        {
            this.pebStatusHandler += handler;
        }
    }

    internal void RemovePebStatusHandler(Action<int, int, int> handler)
    {
        lock (this)
        {
            this.pebStatusHandler -= handler;
        }
    }

    protected override void SubscribeOperationEvents()
    {
        this.Control().OnPebMemoryStatus += this.OnPebMemoryStatus;
        this.Control().OnSessionCompleted += this.OnSessionCompleted;
    }

    protected override void UnsubscribeOperationEvents()
    {
        this.Control().OnPebMemoryStatus -= this.OnPebMemoryStatus;
        this.Control().OnSessionCompleted -= this.OnSessionCompleted;
    }

    protected override void StartOperation()
    {
        this.sessionId = this.Control().GetMemoryStatusBegin(this.pebId);
        this.Control().OperationStart(this.sessionId);
    }

    protected override bool CancelRequest()
    {
        return this.Control().CancelOperation(this.sessionId);
    }

    private void OnPebMemoryStatus(int session, int pebIndex, int pictures, int totalMem, int freeMem)
    {
        if (session == this.sessionId)
        {
            this.pebStatusHandler?.Invoke(pebIndex, pictures, freeMem);
        }
    }

    private void OnSessionCompleted(int session, int status)
    {
        if (session == this.sessionId)
        {
            this.Complete(status);
        }
    }
}

/// <summary>
/// The chunks of one picture as they arrive (at their offsets, in any order), then the picture.
/// </summary>
internal sealed class PictureBuffer
{
    private readonly byte[] data;
    private readonly bool[] written;
    private int length;

    internal PictureBuffer(int size)
    {
        this.data = new byte[size];
        this.written = new bool[size];
    }

    internal void Write(int offset, byte[] chunk, int count)
    {
        lock (this)
        {
            Array.Copy(chunk, 0, this.data, offset, count);
            for (int i = offset; i < offset + count; i++)
            {
                if (!this.written[i])
                {
                    this.written[i] = true;
                    this.length++;
                }
            }

            Monitor.PulseAll(this);
        }
    }

    /// <summary>
    /// The number of bytes written so far.
    /// </summary>
    internal int GetLength()
    {
        lock (this)
        {
            return this.length;
        }
    }

    /// <summary>
    /// Waits up to the given milliseconds for late chunks, since the session's end can come before
    /// its last chunk is written.
    /// </summary>
    internal void Prepare(int timeout)
    {
        DateTime end = DateTime.UtcNow.AddMilliseconds(timeout);
        lock (this)
        {
            while (this.length < this.data.Length)
            {
                TimeSpan left = end - DateTime.UtcNow;
                if (left <= TimeSpan.Zero || !Monitor.Wait(this, left))
                {
                    break;
                }
            }
        }
    }

    /// <summary>
    /// The picture; its Tag holds the picture's bytes.
    /// </summary>
    internal Image ToImage()
    {
        byte[] bytes;
        lock (this)
        {
            bytes = (byte[])this.data.Clone();
        }

        Image image = Image.FromStream(new MemoryStream(bytes));
        image.Tag = bytes;
        return image;
    }
}
