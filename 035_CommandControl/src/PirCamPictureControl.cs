using System;
using System.Collections.Generic;
using System.Drawing;
using System.Threading;
using ZENBEZA.CommandControl;
using ZENBEZA.CommandControl.PirCam;
using ZENBEZA.Utilities;
using ZENBEZA.Utilities.common;
using UdPluginApi;
using UdPluginApi.Data;
using UdPluginApi.Events;
using UdPluginApi.Utilities;
using ZalvaRel;

/// <summary>
/// Drives the camera detector view: each view command starts one background operation, and results,
/// progress and errors go back to the view as numbered view changes.
/// </summary>
internal sealed class PirCamPictureControl : GenericControlBase<IControlCamera, ControlKind, PirCamCommand, ControlStatus>
{
    /// <summary>
    /// Set to 1 at most once, so the Enabled action reaches the view only on the first control
    /// state.
    /// </summary>
    private int enabled;

    /// <summary>
    /// Tells OnProgress which progress command to report under. It is set just before each
    /// operation starts, so a later start changes how progress from an earlier running one is
    /// labelled.
    /// </summary>
    private PirCamCommand progressCommand;

    /// <summary>
    /// Only picture list and picture download operations are stored here, so cancel reaches only
    /// the most recent of those two.
    /// </summary>
    private OperationBase currentOperation;

    private Action stopRequested;

    private ProgressInfo currentProgress;

    private readonly PictureCache pictureCache = new PictureCache();

    internal PirCamPictureControl(IUdFailureLog failureLog, IActiveSystemControl systemControl, int id, int[] ids, EventHandler<EventUdDeviceLog> logHandler, EventHandler<EventUdDeviceControlViewChangedParameters> viewChangedHandler) : base(failureLog, systemControl, id, ControlKind.PirCam, new int[0], viewChangedHandler, logHandler, null, ControlMode.GetData)
    {
        // An exception while setting Device is swallowed, so construction still succeeds if it
        // fails.
        try { Device = ZENBEZADevices.PowerpackLink; } catch (Exception) { }
    }

    /// <summary>
    /// Passes a radio log line to the view unchanged, as view change 20.
    /// </summary>
    private void OnLogReceived(DateTime time, int pebId, int cameraId, int totalPackets, int lostPackets, int speed, string rawLine, int? port, long? ping)
    {
        this.SendViewUpdate(20, new object[]
        {
            time, pebId, cameraId, totalPackets, lostPackets, speed, rawLine, port, ping
        });
    }

    protected internal override void HandleServiceAction(ServiceActions action, params object[] args)
    {
        switch ((PirCamCommand)action)
        {
        case PirCamCommand.GetPEPs:
            if (this.GetControl() != null)
            {
                // Unsubscribes before subscribing, so repeated requests keep a single handler.
                this.GetControl().OnLogEvent -= new LogEventDelegate(this.OnLogReceived);
                this.GetControl().OnLogEvent += new LogEventDelegate(this.OnLogReceived);
            }
            PEBData[] pebList = null;
            var dictionary = new Dictionary<int, CameraData[]>();
            pebList = this.GetControl()?.GetPebs();
            // With no unit list the view gets no reply at all, not even an empty list.
            if (pebList == null)
            {
                return;
            }
            foreach (PEBData pebdata in pebList)
            {
                CameraData[] cameras = this.GetControl().GetCameras(pebdata.Id);
                // Dictionary.Add throws if two units have the same Id.
                dictionary.Add(pebdata.Id, cameras);
            }
            object[] pebArgs = this.BuildPebList(pebList, dictionary);
            this.SendViewUpdate(3, pebArgs);
            return;
        case PirCamCommand.GetPictureList:
            this.progressCommand = PirCamCommand.GetPictureListProgress;
            // Args are unit id then camera id.
            this.StartCameraPictureSession(null, new PirCamViewSelectionEventArgs((int)args[0], (int)args[1], null), new ProgressInfo(this.OnProgress));
            return;
        case PirCamCommand.GetPicture:
        {
            // Args 2 to 4 describe the picture: id, size in bytes and date. Size is also the
            // divisor for download progress.
            PictureData pictureData = new PictureData();
            pictureData.Id = (int)args[2];
            pictureData.Size = (int)args[3];
            pictureData.Date = (DateTime)args[4];
            this.progressCommand = PirCamCommand.GetPictureProgress;
            this.StartPictureDownload(null, new PirCamViewSelectionEventArgs((int)args[0], (int)args[1], pictureData), new ProgressInfo(this.OnProgress));
            return;
        }
        case PirCamCommand.CanacelOperation:
            this.CancelCurrentOperation();
            return;
        case PirCamCommand.TakeAndGetPicture:
            this.progressCommand = PirCamCommand.TakeAndGetPictureProgress;
            this.StartThumbnailSession(null, new PirCamViewSelectionEventArgs((int)args[0], (int)args[1], null), new ProgressInfo(this.OnProgress));
            return;
        case PirCamCommand.GetPebStatus:
            this.GetPebStatus(null, new PirCamViewSelectionEventArgs((int)args[0], 0, null));
            return;
        case PirCamCommand.ClearPebMemory:
            this.progressCommand = PirCamCommand.ClearPebMemoryProgress;
            this.DeletePebPictures(null, new PirCamViewSelectionEventArgs((int)args[0], 0, null), new ProgressInfo(this.OnProgress));
            return;
        default:
            return;
        }
    }

    /// <summary>
    /// Progress is a percentage, sent under whichever progress command was set last.
    /// </summary>
    private void OnProgress(int progress)
    {
        this.SendViewUpdate((short)this.progressCommand, new object[]
        {
            progress
        });
    }

    /// <summary>
    /// Flattens units into one array: a marker string, unit id, unit name, then an id and name pair
    /// for each camera. For example, one unit with two cameras gives 7 entries. A unit missing from
    /// camerasByPeb throws KeyNotFoundException.
    /// </summary>
    private object[] BuildPebList(PEBData[] pebs, Dictionary<int, CameraData[]> camerasByPeb)
    {
        List<object> list = new List<object>();
        foreach (PEBData pebdata in pebs)
        {
            list.Add(ResourceDecoder.GetString(1698615203));
            list.Add(pebdata.Id);
            list.Add(pebdata.Name);
            foreach (CameraData cameraData in camerasByPeb[pebdata.Id])
            {
                list.Add(cameraData.Id);
                list.Add(cameraData.Name);
            }
        }
        return list.ToArray();
    }

    protected internal override void OnControlState(ControlState state)
    {
        if (Interlocked.CompareExchange(ref this.enabled, 1, 0) == 0)
        {
            this.SendViewAction(PirCamCommand.Enabled);
        }
    }

    private void DeletePebPictures(object sender, PirCamViewSelectionEventArgs selection, ProgressInfo progress)
    {
        int pebId = selection.PebId;
        // Ids of zero or below are ignored without telling the view.
        if (pebId <= 0)
        {
            return;
        }
        PebPictureDeleter deleter = null;
        try
        {
            deleter = new PebPictureDeleter(this.GetFailureLog(), new Func<IControlCamera>(this.GetDeleterControl), pebId, progress);
            deleter.AddCompletedHandler(new Action<Operation, Exception>(this.OnDeleteCompleted));
            // Runs on a background thread, so this catch only covers setup failures. Failures
            // during the run come back through the completed handler.
            ZalvaRel.Utilities.FireAndForget(this.GetFailureLog(), ResourceDecoder.GetString(1698615211), new WaitCallback(this.RunOperation), deleter);
        }
        catch (Exception ex)
        {
            if (deleter != null)
            {
                // Removes the handler so a failed start leaves no subscription behind.
                this.DetachDeleter(deleter);
            }
            this.SendViewUpdate(19, new object[]
            {
                ex.Message
            });
        }
    }

    private void DetachDeleter(PebPictureDeleter deleter)
    {
        deleter.RemoveCompletedHandler(new Action<Operation, Exception>(this.OnDeleteCompleted));
    }

    private void OnDeleteCompleted(Operation operation, Exception error)
    {
        PebPictureDeleter deleter = operation as PebPictureDeleter;
        this.DetachDeleter(deleter);
        if (error != null)
        {
            this.SendViewUpdate(19, new object[]
            {
                error.Message
            });
            return;
        }
        // Success is reported as view change 18 and failure as 19, the error code shared by all
        // operations.
        this.SendViewUpdate(18, new object[]
        {
            0
        });
    }

    /// <summary>
    /// Unlike the other starts, this does not check the unit id before starting.
    /// </summary>
    private void GetPebStatus(object sender, PirCamViewSelectionEventArgs selection)
    {
        int pebId = selection.PebId;
        PebStatusSession session = null;
        try
        {
            session = new PebStatusSession(this.GetFailureLog(), new Func<IControlCamera>(this.GetStatusControl), null, pebId);
            session.AddCompletedHandler(new Action<Operation, Exception>(this.OnStatusCompleted));
            session.AddProgressHandler(new Action<int, int, int>(this.OnStatusProgress));
            ZalvaRel.Utilities.FireAndForget(this.GetFailureLog(), ResourceDecoder.GetString(1698615224), new WaitCallback(this.RunOperation), session);
        }
        catch (Exception ex)
        {
            if (session != null)
            {
                this.DetachStatus(session);
            }
            this.SendViewUpdate(19, new object[]
            {
                ex.Message
            });
        }
    }

    /// <summary>
    /// The three values go to the view in the order received, as view change 15.
    /// </summary>
    private void OnStatusProgress(int first, int second, int third)
    {
        this.SendViewUpdate(15, new object[]
        {
            first, second, third
        });
    }

    /// <summary>
    /// The progress handler is not removed here, only the completed handler.
    /// </summary>
    private void DetachStatus(PebStatusSession session)
    {
        session.RemoveCompletedHandler(new Action<Operation, Exception>(this.OnStatusCompleted));
    }

    private void OnStatusCompleted(Operation operation, Exception error)
    {
        PebStatusSession session = operation as PebStatusSession;
        this.DetachStatus(session);
        // A successful status read sends nothing more here; its data arrives through the progress
        // handler.
        if (error != null)
        {
            this.SendViewUpdate(19, new object[]
            {
                error.Message
            });
        }
    }

    public void StartCameraPictureSession(object sender, PirCamViewSelectionEventArgs selection, ProgressInfo progress)
    {
        int cameraId = selection.CameraId;
        if (cameraId <= 0)
        {
            return;
        }
        PictureDirectoryOperation directory = null;
        try
        {
            directory = new PictureDirectoryOperation(this.GetFailureLog(), new Func<IControlCamera>(this.GetDirectoryControl), cameraId, progress);
            // Stored before the run starts so a cancel can reach this operation.
            this.currentOperation = directory;
            directory.AddCompletedHandler(new Action<Operation, Exception>(this.OnDirectoryCompleted));
            directory.AddPictureHandler(new Action<int, PictureData>(this.OnPictureListed));
            ZalvaRel.Utilities.FireAndForget(this.GetFailureLog(), ResourceDecoder.GetString(1698615177), new WaitCallback(this.RunOperation), directory);
        }
        catch (Exception ex)
        {
            if (directory != null)
            {
                this.DetachDirectory(directory);
            }
            this.SendViewUpdate(19, new object[]
            {
                ex.Message
            });
        }
    }

    public void CancelCurrentOperation()
    {
        // Before any list or download has been started there is nothing to cancel.
        if (this.currentOperation != null)
        {
            this.currentOperation.Cancel();
        }
        this.SendViewUpdate(6, new object[]
        {
            0
        });
    }

    /// <summary>
    /// Worker entry for every operation. It links the operation to stopRequested for as long as it
    /// runs.
    /// </summary>
    private void RunOperation(object state)
    {
        Operation operation = state as Operation;
        try
        {
            this.stopRequested += new Action(operation.RequestStop);
            // Added after the caller's own completed handler, so that handler runs first.
            operation.AddCompletedHandler(new Action<Operation, Exception>(this.OnOperationFinished));
            operation.Run();
        }
        catch (Exception ex)
        {
            // Calls the finish path by hand because a throwing Run may never raise completion.
            this.OnOperationFinished(operation, ex);
            this.SendViewUpdate(19, new object[]
            {
                ex.Message
            });
        }
    }

    private void OnOperationFinished(Operation operation, Exception error)
    {
        // Delegates made from the same target and method compare equal, so the new instances here
        // remove the ones added in RunOperation.
        this.stopRequested -= new Action(operation.RequestStop);
        operation.RemoveCompletedHandler(new Action<Operation, Exception>(this.OnOperationFinished));
    }

    private void DetachDirectory(PictureDirectoryOperation directory)
    {
        directory.RemoveCompletedHandler(new Action<Operation, Exception>(this.OnDirectoryCompleted));
        directory.RemovePictureHandler(new Action<int, PictureData>(this.OnPictureListed));
    }

    private void OnDirectoryCompleted(Operation operation, Exception error)
    {
        PictureDirectoryOperation directory = operation as PictureDirectoryOperation;
        this.DetachDirectory(directory);
        if (error != null)
        {
            this.SendViewUpdate(19, new object[]
            {
                error.Message
            });
            return;
        }
        // View change 9 marks the end of the list; the entries were already sent one at a time as
        // view change 8.
        this.SendViewUpdate(9, new object[]
        {
            0
        });
    }

    private void OnPictureListed(int cameraId, PictureData picture)
    {
        // Same layout as OnThumbnailPicture, so the view handles listed and newly taken pictures
        // the same way.
        this.SendViewUpdate(8, new object[]
        {
            picture.Id,
            cameraId,
            picture.Date,
            picture.AlarmType,
            picture.Size,
            picture.PartNumber,
            picture.NextImageId
        });
    }

    private void StartPictureDownload(object sender, PirCamViewSelectionEventArgs selection, ProgressInfo progress)
    {
        int cameraId = selection.CameraId;
        PictureData picture = selection.Picture;
        PictureDownloadOperation download = null;
        // Kept so currentProgress holds the progress of the latest download or thumbnail session.
        this.currentProgress = progress;
        try
        {
            // The picture size sets the buffer size and is the divisor for progress.
            download = new PictureDownloadOperation(this.GetFailureLog(), new Func<IControlCamera>(this.GetDownloadControl), cameraId, picture, progress);
            this.currentOperation = download;
            download.AddCompletedHandler(new Action<Operation, Exception>(this.OnDownloadCompleted));
            download.AddChunkListener(new Action<int, Image, PictureData>(this.OnImageReceived));
            ZalvaRel.Utilities.FireAndForget(this.GetFailureLog(), ResourceDecoder.GetString(1698615198), new WaitCallback(this.RunOperation), download);
        }
        catch (Exception ex)
        {
            if (download != null)
            {
                download.RemoveCompletedHandler(new Action<Operation, Exception>(this.OnDownloadCompleted));
                download.RemoveChunkListener(new Action<int, Image, PictureData>(this.OnImageReceived));
            }
            this.SendViewUpdate(19, new object[]
            {
                ex.Message
            });
        }
    }

    private void DetachDownload(PictureDownloadOperation download)
    {
        download.RemoveCompletedHandler(new Action<Operation, Exception>(this.OnDownloadCompleted));
        download.RemoveChunkListener(new Action<int, Image, PictureData>(this.OnImageReceived));
    }

    private void OnDownloadCompleted(Operation operation, Exception error)
    {
        PictureDownloadOperation download = operation as PictureDownloadOperation;
        this.DetachDownload(download);
        if (error != null)
        {
            this.SendViewUpdate(19, new object[]
            {
                error.Message
            });
        }
    }

    private void StartThumbnailSession(object sender, PirCamViewSelectionEventArgs selection, ProgressInfo progress)
    {
        int cameraId = selection.CameraId;
        // Stored even when the camera id is rejected below.
        this.currentProgress = progress;
        if (cameraId <= 0)
        {
            return;
        }
        ChunkSession session = null;
        try
        {
            session = new ChunkSession(this.GetFailureLog(), new Func<IControlCamera>(this.GetThumbnailControl), cameraId, progress);
            session.AddCompletedHandler(new Action<Operation, Exception>(this.OnThumbnailCompleted));
            // Two overloads are registered: one for image data and one for picture details.
            session.AddPictureHandler(new Action<int, Image, PictureData>(this.OnImageReceived));
            session.AddPictureHandler(new Action<int, PictureData>(this.OnThumbnailPicture));
            ZalvaRel.Utilities.FireAndForget(this.GetFailureLog(), ResourceDecoder.GetString(1698615278), new WaitCallback(this.RunOperation), session);
        }
        catch (Exception ex)
        {
            if (session != null)
            {
                this.DetachThumbnail(session);
            }
            this.SendViewUpdate(19, new object[]
            {
                ex.Message
            });
        }
    }

    private void DetachThumbnail(ChunkSession session)
    {
        session.RemoveCompletedHandler(new Action<Operation, Exception>(this.OnThumbnailCompleted));
        // The image handler added in StartThumbnailSession is not removed here.
        session.RemovePictureHandler(new Action<int, PictureData>(this.OnThumbnailPicture));
    }

    private void OnThumbnailCompleted(Operation operation, Exception error)
    {
        ChunkSession session = operation as ChunkSession;
        this.DetachThumbnail(session);
        if (error != null)
        {
            this.SendViewUpdate(19, new object[]
            {
                error.Message
            });
        }
    }

    private void OnThumbnailPicture(int cameraId, PictureData picture)
    {
        this.SendViewUpdate(8, new object[]
        {
            picture.Id,
            cameraId,
            picture.Date,
            picture.AlarmType,
            picture.Size,
            picture.PartNumber,
            picture.NextImageId
        });
    }

    private void OnImageReceived(int cameraId, Image image, PictureData picture)
    {
        // Expects the raw image bytes in Image.Tag; a null Tag is passed on as null.
        this.SendViewChangedWithBytes(6, (byte[])image.Tag);
    }

    /// <summary>
    /// Each operation gets a provider function so it reads the current control when it runs, not
    /// when it is created.
    /// </summary>
    private IControlCamera GetDeleterControl()
    {
        return this.GetControl();
    }

    private IControlCamera GetStatusControl()
    {
        return this.GetControl();
    }

    private IControlCamera GetDirectoryControl()
    {
        return this.GetControl();
    }

    private IControlCamera GetDownloadControl()
    {
        return this.GetControl();
    }

    private IControlCamera GetThumbnailControl()
    {
        return this.GetControl();
    }
}
