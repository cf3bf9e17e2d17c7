/*
 * Maps service-action commands for a PIR camera device onto camera operations and reports the
 * outcomes back through SendParameterView, SendBinaryView and SendModeView. HandleServiceAction
 * sends each command to a start method. That method builds an operation object, attaches
 * completion and data handlers and passes it to Utilities.FireAndForget with RunOperation as the
 * callback. RunOperation records the operation's Abort, registers a generic finish handler and
 * runs the operation. The specific finish handlers detach their handlers and send view code 19
 * with the error message, or a success code where one is defined. The camera providers fetch the
 * device each time they are called.
 */
using IXRIREL.CommandControl;
using IXRIREL.CommandControl.PirCam;
using IXRIREL.Utilities;
using IXRIREL.Utilities.common;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Threading;
using UdPluginApi.Utilities;
using ZalvaRel;

internal sealed class PirCamController : TypedControl<IControlCamera, CameraOperationMode, PirCamCommand, OperationContext>
{
    /// <summary>
    /// 0 until the first state entry, then 1. Changed by CompareExchange so Enabled is sent only
    /// once.
    /// </summary>
    private int enabledSent;

    private readonly ImageCache imageCache = new ImageCache();

    /// <summary>
    /// One value shared by all operations: each progress-reporting start overwrites it, so
    /// ReportProgress sends under the command of the most recent start.
    /// </summary>
    private PirCamCommand progressCommand;

    /// <summary>
    /// Set only by the directory-list and single-picture starts. CancelCurrentOperation acts on it.
    /// </summary>
    private CameraOperation currentOperation;

    /// <summary>
    /// Multicast list of the Abort methods of the sessions that RunOperation has started and that
    /// have not yet finished.
    /// </summary>
    private Action abortHandlers;

    private ProgressInfo progressInfo;

    internal PirCamController(IUdFailureLog log, IActiveSystemControl systemControl, int id, int[] deviceIds, EventHandler<UdPluginApi.Events.EventUdDeviceLog> logHandler, EventHandler<UdPluginApi.Events.EventUdDeviceControlViewChangedParameters> viewChangedHandler)
        : base(log, systemControl, id, CameraOperationMode.Standard, new int[0], viewChangedHandler, logHandler, null, ControlMode2.Standard)
    {
        // Any exception from assigning ATSDevice is swallowed, so construction still completes.
        try
        {
            ATSDevice = ATSDevices.Pir;
        }
        catch (Exception)
        {
        }
    }

    private void OnCameraLog(DateTime time, int value1, int value2, int value3, int value4, int value5, string text, int? optionalValue, long? optionalLong)
    {
        // Forwards each device log entry unchanged under view code 20.
        SendParameterView(20, time, value1, value2, value3, value4, value5, text, optionalValue, optionalLong);
    }

    protected internal override void HandleServiceAction(ServiceActions action, params object[] args)
    {
        PEBData[] pebs = null;
        PictureData p0 = null;
        PirCamCommand command = (PirCamCommand)action;
        switch (command)
        {
        case PirCamCommand.GetPEPs:
            // The log handler is removed before it is added, so repeated requests keep a single
            // subscription.
            if (GetDevice() != null)
            {
                GetDevice().OnLogEvent -= OnCameraLog;
                GetDevice().OnLogEvent += OnCameraLog;
            }

            pebs = null;
            Dictionary<int, CameraData[]> camerasByPeb = new Dictionary<int, CameraData[]>();
            // Returns without sending anything when there is no device or it reports no PEB list.
            // A repeated PEB id would throw at Add below.
            pebs = GetDevice()?.GetPebs();
            if (pebs == null)
            {
                return;
            }

            foreach (PEBData pEBData in pebs)
            {
                CameraData[] cameras = GetDevice().GetCameras(pEBData.Id);
                camerasByPeb.Add(pEBData.Id, cameras);
            }

            // Sends the flattened PEB and camera list under view code 3.
            SendParameterView(3, BuildPebList(pebs, camerasByPeb));
            break;
        case PirCamCommand.GetPictureList:
        {
            progressCommand = PirCamCommand.GetPictureListProgress;
            PirCamViewSelectionEventArgs p01 = new PirCamViewSelectionEventArgs((int)args[0], (int)args[1], null);
            ProgressInfo p2 = ReportProgress;
            StartPictureListOperation(null, p01, p2);
            break;
        }
        case PirCamCommand.GetPicture:
        {
            // args[2], args[3] and args[4] carry the id, size and date of the picture to fetch.
            PictureData pictureData = new PictureData();
            pictureData.Id = (int)args[2];
            pictureData.Size = (int)args[3];
            pictureData.Date = (DateTime)args[4];
            p0 = pictureData;
            progressCommand = PirCamCommand.GetPictureProgress;
            ProgressInfo p3 = ReportProgress;
            StartPictureOperation(null, new PirCamViewSelectionEventArgs((int)args[0], (int)args[1], p0), p3);
            break;
        }
        case PirCamCommand.CanacelOperation:
            CancelCurrentOperation();
            break;
        case PirCamCommand.TakeAndGetPicture:
        {
            progressCommand = PirCamCommand.TakeAndGetPictureProgress;
            PirCamViewSelectionEventArgs p01 = new PirCamViewSelectionEventArgs((int)args[0], (int)args[1], null);
            ProgressInfo p4 = ReportProgress;
            StartTakePictureOperation(null, p01, p4);
            break;
        }
        case PirCamCommand.GetPebStatus:
            RequestPebStatus(null, new PirCamViewSelectionEventArgs((int)args[0], 0, null));
            break;
        case PirCamCommand.ClearPebMemory:
        {
            progressCommand = PirCamCommand.ClearPebMemoryProgress;
            PirCamViewSelectionEventArgs p01 = new PirCamViewSelectionEventArgs((int)args[0], 0, null);
            ProgressInfo p5 = ReportProgress;
            StartPebMemoryClear(null, p01, p5);
            break;
        }
        // Progress and completion commands are outgoing codes and need no action when received.
        case PirCamCommand.GetPictureListCompleted:
        case PirCamCommand.GetPictureListProgress:
        case PirCamCommand.GetPictureProgress:
        case PirCamCommand.TakeAndGetPictureProgress:
            break;
        }
    }

    private void ReportProgress(int percent)
    {
        SendParameterView((short)progressCommand, percent);
    }

    private object[] BuildPebList(PEBData[] pebs, Dictionary<int, CameraData[]> camerasByPeb)
    {
        // Flattened layout per PEB: a marker string, the PEB id, the PEB name, then an id and name
        // pair for each camera. Example: one PEB with two cameras gives 3 + 4 = 7 entries.
        List<object> list = new List<object>();
        foreach (PEBData pEBData in pebs)
        {
            list.Add(ManifestStringTable.ResolveString(-1378811322));
            list.Add(pEBData.Id);
            list.Add(pEBData.Name);
            foreach (CameraData cameraData in camerasByPeb[pEBData.Id])
            {
                list.Add(cameraData.Id);
                list.Add(cameraData.Name);
            }
        }

        return list.ToArray();
    }

    protected internal override void OnStateEntered(ControlState state)
    {
        // Only the caller that changes 0 to 1 sends Enabled, even when several threads enter
        // states at once.
        if (Interlocked.CompareExchange(ref enabledSent, 1, 0) == 0)
        {
            SendModeView(PirCamCommand.Enabled);
        }
    }

    private void StartPebMemoryClear(object sender, PirCamViewSelectionEventArgs selection, ProgressInfo progress)
    {
        int pebId = selection.PebId;
        // Non-positive PEB ids are ignored without a reply.
        if (pebId <= 0)
        {
            return;
        }

        PirPictureDeletion deletion = null;
        try
        {
            deletion = new PirPictureDeletion(GetFailureLog(), GetDeletionCamera, pebId, progress);
            deletion.AddFailureHandler(OnDeletionFinished);
            Utilities.FireAndForget(GetFailureLog(), ManifestStringTable.ResolveString(-1378802615), RunOperation, deletion);
        }
        catch (Exception ex)
        {
            // If construction or scheduling throws, the finish handler is removed again and the
            // error is reported as code 19.
            if (deletion != null)
            {
                DetachDeletion(deletion);
            }

            SendParameterView(19, ex.Message);
        }
        finally
        {
        }
    }

    private void DetachDeletion(PirPictureDeletion deletion)
    {
        deletion.RemoveFailureHandler(OnDeletionFinished);
    }

    private void OnDeletionFinished(ControlSessionBase session, Exception error)
    {
        PirPictureDeletion deletion = session as PirPictureDeletion;
        DetachDeletion(deletion);
        if (error != null)
        {
            SendParameterView(19, error.Message);
        }
        else
        {
            // A successful clear is reported as code 18 with 0.
            SendParameterView(18, 0);
        }
    }

    private void RequestPebStatus(object sender, PirCamViewSelectionEventArgs selection)
    {
        int pebId = selection.PebId;
        PebStatusOperation statusOperation = null;
        try
        {
            // Unlike the memory clear, no PEB id check is made here. Status values arrive through
            // OnPebStatus.
            statusOperation = new PebStatusOperation(GetFailureLog(), GetStatusCamera, null, pebId);
            statusOperation.AddFailureHandler(OnPebStatusFinished);
            statusOperation.AddStatusHandler(OnPebStatus);
            Utilities.FireAndForget(GetFailureLog(), ManifestStringTable.ResolveString(-1378802615), RunOperation, statusOperation);
        }
        catch (Exception ex)
        {
            if (statusOperation != null)
            {
                DetachPebStatus(statusOperation);
            }

            SendParameterView(19, ex.Message);
        }
    }

    private void OnPebStatus(int value1, int value2, int value3)
    {
        // Forwards the three status values under view code 15.
        SendParameterView(15, value1, value2, value3);
    }

    private void DetachPebStatus(PebStatusOperation statusOperation)
    {
        statusOperation.RemoveFailureHandler(OnPebStatusFinished);
    }

    private void OnPebStatusFinished(ControlSessionBase session, Exception error)
    {
        PebStatusOperation statusOperation = session as PebStatusOperation;
        DetachPebStatus(statusOperation);
        if (error != null)
        {
            SendParameterView(19, error.Message);
        }
    }

    public void StartPictureListOperation(object sender, PirCamViewSelectionEventArgs selection, ProgressInfo progress)
    {
        int cameraId = selection.CameraId;
        // Non-positive camera ids are ignored without a reply.
        if (cameraId <= 0)
        {
            return;
        }

        int pebId = selection.PebId;
        DirectoryListOperation listOperation = null;
        try
        {
            listOperation = new DirectoryListOperation(GetFailureLog(), GetDirectoryCamera, cameraId, progress);
            // Recorded before scheduling so that a cancel can reach the listing as soon as it
            // starts.
            currentOperation = listOperation;
            listOperation.AddFailureHandler(OnDirectoryListFinished);
            listOperation.AddChunkHandler(OnDirectoryEntry);
            Utilities.FireAndForget(GetFailureLog(), ManifestStringTable.ResolveString(-1378811330), RunOperation, listOperation);
        }
        catch (Exception ex)
        {
            if (listOperation != null)
            {
                DetachDirectoryList(listOperation);
            }

            SendParameterView(19, ex.Message);
        }
    }

    public void CancelCurrentOperation()
    {
        // Calls StartWatch on the tracked operation, if any. Code 6 with 0 is sent in every case,
        // even when no operation is tracked.
        currentOperation?.StartWatch();
        SendParameterView(6, 0);
    }

    private void RunOperation(object state)
    {
        ControlSessionBase session = state as ControlSessionBase;
        try
        {
            // Removal in OnOperationFinished works because a new delegate over the same instance
            // and method compares equal to this one.
            abortHandlers = (Action)Delegate.Combine(abortHandlers, new Action(session.Abort));
            session.AddFailureHandler(OnOperationFinished);
            session.Run();
        }
        catch (Exception ex)
        {
            // A failure to start or run is cleaned up through the same finish path, then reported
            // as code 19.
            OnOperationFinished(session, ex);
            SendParameterView(19, ex.Message);
        }
    }

    private void OnOperationFinished(ControlSessionBase session, Exception error)
    {
        abortHandlers = (Action)Delegate.Remove(abortHandlers, new Action(session.Abort));
        session.RemoveFailureHandler(OnOperationFinished);
    }

    private void DetachDirectoryList(DirectoryListOperation listOperation)
    {
        listOperation.RemoveFailureHandler(OnDirectoryListFinished);
        listOperation.RemoveChunkHandler(OnDirectoryEntry);
    }

    private void OnDirectoryListFinished(ControlSessionBase session, Exception error)
    {
        DirectoryListOperation listOperation = session as DirectoryListOperation;
        DetachDirectoryList(listOperation);
        if (error != null)
        {
            SendParameterView(19, error.Message);
        }
        else
        {
            // A listing that completes without error is reported as code 9 with 0.
            SendParameterView(9, 0);
        }
    }

    private void OnDirectoryEntry(int cameraId, PictureData picture)
    {
        // Each directory entry is sent under code 8 with the picture's fields, with the handler's
        // camera id second.
        SendParameterView(8, picture.Id, cameraId, picture.Date, picture.AlarmType, picture.Size, picture.PartNumber, picture.NextImageId);
    }

    private void StartPictureOperation(object sender, PirCamViewSelectionEventArgs selection, ProgressInfo progress)
    {
        int cameraId = selection.CameraId;
        PictureData picture = selection.Picture;
        PictureSession pictureSession = null;
        progressInfo = progress;
        try
        {
            // No camera id check is made for single-picture fetches.
            pictureSession = new PictureSession(GetFailureLog(), GetPictureCamera, cameraId, picture, progress);
            currentOperation = pictureSession;
            pictureSession.AddFailureHandler(OnPictureFinished);
            pictureSession.AddPictureHandler(OnImageReceived);
            Utilities.FireAndForget(GetFailureLog(), ManifestStringTable.ResolveString(-1378811345), RunOperation, pictureSession);
        }
        catch (Exception ex)
        {
            if (pictureSession != null)
            {
                pictureSession.RemoveFailureHandler(OnPictureFinished);
                pictureSession.RemovePictureHandler(OnImageReceived);
            }

            SendParameterView(19, ex.Message);
        }
    }

    private void DetachPicture(PictureSession pictureSession)
    {
        pictureSession.RemoveFailureHandler(OnPictureFinished);
        pictureSession.RemovePictureHandler(OnImageReceived);
    }

    private void OnPictureFinished(ControlSessionBase session, Exception error)
    {
        PictureSession pictureSession = session as PictureSession;
        DetachPicture(pictureSession);
        if (error != null)
        {
            SendParameterView(19, error.Message);
        }
    }

    private void StartTakePictureOperation(object sender, PirCamViewSelectionEventArgs selection, ProgressInfo progress)
    {
        int cameraId = selection.CameraId;
        progressInfo = progress;
        if (cameraId > 0)
        {
            PictureDownload download = null;
            try
            {
                // Runs only for positive camera ids. Each image goes to two handlers, so it
                // produces both a binary view and a code-8 entry.
                download = new PictureDownload(GetFailureLog(), GetDownloadCamera, cameraId, progress);
                download.AddFailureHandler(OnTakePictureFinished);
                download.AddImageHandler(OnImageReceived);
                download.AddImageHandler(OnPictureEntry);
                Utilities.FireAndForget(GetFailureLog(), ManifestStringTable.ResolveString(-1378811364), RunOperation, download);
            }
            catch (Exception ex)
            {
                if (download != null)
                {
                    DetachDownload(download);
                }

                SendParameterView(19, ex.Message);
            }
        }
    }

    private void DetachDownload(PictureDownload download)
    {
        download.RemoveFailureHandler(OnTakePictureFinished);
        download.RemoveImageHandler(OnPictureEntry);
    }

    private void OnTakePictureFinished(ControlSessionBase session, Exception error)
    {
        PictureDownload download = session as PictureDownload;
        DetachDownload(download);
        if (error != null)
        {
            SendParameterView(19, error.Message);
        }
    }

    private void OnPictureEntry(int cameraId, PictureData picture)
    {
        SendParameterView(8, picture.Id, cameraId, picture.Date, picture.AlarmType, picture.Size, picture.PartNumber, picture.NextImageId);
    }

    private void OnImageReceived(int cameraId, Image image, PictureData picture)
    {
        // Expects the image's Tag to hold its encoded bytes, which are sent under binary code 6.
        SendBinaryView(6, (byte[])image.Tag);
    }

    /// <summary>
    /// Each provider returns the current camera at call time, so sessions see whatever GetDevice() returns
    /// when they use it.
    /// </summary>
    private IControlCamera GetDeletionCamera()
    {
        return GetDevice();
    }

    private IControlCamera GetStatusCamera()
    {
        return GetDevice();
    }

    private IControlCamera GetDirectoryCamera()
    {
        return GetDevice();
    }

    private IControlCamera GetPictureCamera()
    {
        return GetDevice();
    }

    private IControlCamera GetDownloadCamera()
    {
        return GetDevice();
    }
}
