// Joined from IXRIREL 044 (PirCamController.cs) into the EvteTix family: the control behind 011's PIR
// camera window (PirCamDlg, which implements 011's IPirCamController, 044's IPirCamView). It stands on
// 011's ControlCommandBase (044's TypedControl: RaiseCommandEvent, RaiseDataEvent and RaiseValueEvent are
// its SendParameterView, SendBinaryView and SendModeView) and reports under the key 011's router opens the
// window for, (PIRCam, 1); its camera operations are 044's, joined on 011's SessionOperationBase (the
// picture deletion is 011's DeletePebPicturesOperation, from which 044's PirPictureDeletion was joined).
using EvteTix.CommandControl;
using EvteTix.CommandControl.PirCam;
using EvteTix.Utilities;
using EvteTix.Utilities.common;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Threading;
using UdPluginApi.Utilities;
using ZalvaRel;

/// <summary>
/// Bridges control-view commands to camera sessions. Results go back as numbered parameter views:
/// 19 for errors, 8 for picture entries, 3 for the unit list.
/// </summary>
internal sealed class PirCamController : ControlCommandBase<IControlCamera, CameraOperationMode, PirCamCommand, OperationContext>
{
    private int enabledSent;

    private readonly ImageCache imageCache = new ImageCache();

    private PirCamCommand progressCommand;

    private SessionOperationBase currentOperation;

    private Action abortHandlers;

    private ProgressInfo progressInfo;

    internal PirCamController(IUdFailureLog log, IActiveSystemControl systemControl, int id, int[] deviceIds, EventHandler<UdPluginApi.Events.EventUdDeviceLog> logHandler, EventHandler<UdPluginApi.Events.EventUdDeviceControlViewChangedParameters> viewChangedHandler)
        : base(log, systemControl, id, CameraOperationMode.Standard, new int[0], viewChangedHandler, logHandler, null, ControlMode.Standard)
    {
        try
        {
            // Any exception from this assignment is swallowed, so construction still completes.
            Device = ATSDevices.PIRCam;
        }
        catch (Exception)
        {
        }
    }

    private void OnCameraLog(DateTime time, int value1, int value2, int value3, int value4, int value5, string text, int? optionalValue, long? optionalLong)
    {
        RaiseCommandEvent(20, time, value1, value2, value3, value4, value5, text, optionalValue, optionalLong);
    }

    /// <summary>
    /// The args layout depends on the command. args[0] is the unit id and args[1] the camera id.
    /// GetPicture also reads args[2] through args[4] as the picture id, size and date.
    /// </summary>
    protected internal override void HandleServiceAction(ServiceActions action, params object[] args)
    {
        // The window's close (ServiceActions.Close, PirCamCommand.Enabled's number) releases the
        // panel's camera control, as the output test's close does.
        if (action == ServiceActions.Close)
        {
            ((IErrorHolder)this).ClearError();
            return;
        }

        PEBData[] pebs = null;
        PictureData picture = null;
        PirCamCommand command = (PirCamCommand)action;
        switch (command)
        {
        case PirCamCommand.GetPEPs:
            // The log handler is removed before it is added, so repeated requests keep a single
            // subscription.
            if (GetControl() != null)
            {
                GetControl().OnLogEvent -= OnCameraLog;
                GetControl().OnLogEvent += OnCameraLog;
            }

            pebs = null;
            Dictionary<int, CameraData[]> camerasByPeb = new Dictionary<int, CameraData[]>();
            pebs = GetControl()?.GetPebs();
            // If there is no unit list, nothing is sent to the view.
            if (pebs == null)
            {
                return;
            }

            foreach (PEBData peb in pebs)
            {
                CameraData[] cameras = GetControl().GetCameras(peb.Id);
                camerasByPeb.Add(peb.Id, cameras);
            }

            RaiseCommandEvent(3, BuildPebList(pebs, camerasByPeb));
            break;
        case PirCamCommand.GetPictureList:
        {
            // progressCommand is one shared field. Starting a new operation changes which code
            // later progress reports are sent under.
            progressCommand = PirCamCommand.GetPictureListProgress;
            PirCamViewSelectionEventArgs selection = new PirCamViewSelectionEventArgs((int)args[0], (int)args[1], null);
            ProgressInfo progress = ReportProgress;
            StartPictureListOperation(null, selection, progress);
            break;
        }
        case PirCamCommand.GetPicture:
        {
            PictureData pictureData = new PictureData();
            pictureData.Id = (int)args[2];
            pictureData.Size = (int)args[3];
            pictureData.Date = (DateTime)args[4];
            picture = pictureData;
            progressCommand = PirCamCommand.GetPictureProgress;
            ProgressInfo progress = ReportProgress;
            StartPictureOperation(null, new PirCamViewSelectionEventArgs((int)args[0], (int)args[1], picture), progress);
            break;
        }
        case PirCamCommand.CanacelOperation:
            CancelCurrentOperation();
            break;
        case PirCamCommand.TakeAndGetPicture:
        {
            progressCommand = PirCamCommand.TakeAndGetPictureProgress;
            PirCamViewSelectionEventArgs selection = new PirCamViewSelectionEventArgs((int)args[0], (int)args[1], null);
            ProgressInfo progress = ReportProgress;
            StartTakePictureOperation(null, selection, progress);
            break;
        }
        case PirCamCommand.GetPebStatus:
            RequestPebStatus(null, new PirCamViewSelectionEventArgs((int)args[0], 0, null));
            break;
        case PirCamCommand.ClearPebMemory:
        {
            progressCommand = PirCamCommand.ClearPebMemoryProgress;
            PirCamViewSelectionEventArgs selection = new PirCamViewSelectionEventArgs((int)args[0], 0, null);
            ProgressInfo progress = ReportProgress;
            StartPebMemoryClear(null, selection, progress);
            break;
        }
        // Progress and completion codes are outgoing only, so receiving them does nothing.
        case PirCamCommand.GetPictureListCompleted:
        case PirCamCommand.GetPictureListProgress:
        case PirCamCommand.GetPictureProgress:
        case PirCamCommand.TakeAndGetPictureProgress:
            break;
        }
    }

    private void ReportProgress(int percent)
    {
        RaiseCommandEvent((short)progressCommand, percent);
    }

    /// <summary>
    /// Flat layout per unit: a marker string, the unit id and name, then an id and name pair for
    /// each camera. For two cameras that is 7 entries.
    /// </summary>
    private object[] BuildPebList(PEBData[] pebs, Dictionary<int, CameraData[]> camerasByPeb)
    {
        List<object> list = new List<object>();
        foreach (PEBData peb in pebs)
        {
            list.Add(StringResolver.GetString(-1378811322));
            list.Add(peb.Id);
            list.Add(peb.Name);
            // Every unit must have a dictionary entry, or the indexer throws.
            foreach (CameraData cameraData in camerasByPeb[peb.Id])
            {
                list.Add(cameraData.Id);
                list.Add(cameraData.Name);
            }
        }

        return list.ToArray();
    }

    protected internal override void OnControlState(ControlState state)
    {
        // The Enabled mode is sent only on the first state entry, even if several threads enter at
        // once.
        if (Interlocked.CompareExchange(ref enabledSent, 1, 0) == 0)
        {
            RaiseValueEvent(PirCamCommand.Enabled);
        }
    }

    private void StartPebMemoryClear(object sender, PirCamViewSelectionEventArgs selection, ProgressInfo progress)
    {
        int pebId = selection.PebId;
        // Unit ids of zero or less are ignored without any view message.
        if (pebId <= 0)
        {
            return;
        }

        DeletePebPicturesOperation deletion = null;
        try
        {
            deletion = new DeletePebPicturesOperation(GetFailureLog(), GetDeletionCamera, pebId, progress);
            deletion.AddCompletedHandler(OnDeletionFinished);
            ZalvaRel.Utilities.FireAndForget(GetFailureLog(), StringResolver.GetString(-1378802615), RunOperation, deletion);
        }
        catch (Exception ex)
        {
            if (deletion != null)
            {
                DetachDeletion(deletion);
            }

            RaiseCommandEvent(19, ex.Message);
        }
        finally
        {
        }
    }

    private void DetachDeletion(DeletePebPicturesOperation deletion)
    {
        deletion.RemoveCompletedHandler(OnDeletionFinished);
    }

    private void OnDeletionFinished(ControlLifecycle session, Exception error)
    {
        DeletePebPicturesOperation deletion = session as DeletePebPicturesOperation;
        DetachDeletion(deletion);
        if (error != null)
        {
            RaiseCommandEvent(19, error.Message);
        }
        else
        {
            RaiseCommandEvent(18, 0);
        }
    }

    private void RequestPebStatus(object sender, PirCamViewSelectionEventArgs selection)
    {
        int pebId = selection.PebId;
        PebStatusOperation statusOperation = null;
        try
        {
            statusOperation = new PebStatusOperation(GetFailureLog(), GetStatusCamera, null, pebId);
            statusOperation.AddCompletedHandler(OnPebStatusFinished);
            statusOperation.AddStatusHandler(OnPebStatus);
            ZalvaRel.Utilities.FireAndForget(GetFailureLog(), StringResolver.GetString(-1378802615), RunOperation, statusOperation);
        }
        catch (Exception ex)
        {
            if (statusOperation != null)
            {
                DetachPebStatus(statusOperation);
            }

            RaiseCommandEvent(19, ex.Message);
        }
    }

    private void OnPebStatus(int value1, int value2, int value3)
    {
        RaiseCommandEvent(15, value1, value2, value3);
    }

    private void DetachPebStatus(PebStatusOperation statusOperation)
    {
        statusOperation.RemoveCompletedHandler(OnPebStatusFinished);
    }

    private void OnPebStatusFinished(ControlLifecycle session, Exception error)
    {
        PebStatusOperation statusOperation = session as PebStatusOperation;
        DetachPebStatus(statusOperation);
        if (error != null)
        {
            RaiseCommandEvent(19, error.Message);
        }
    }

    public void StartPictureListOperation(object sender, PirCamViewSelectionEventArgs selection, ProgressInfo progress)
    {
        int cameraId = selection.CameraId;
        if (cameraId <= 0)
        {
            return;
        }

        int pebId = selection.PebId;
        DirectoryListOperation listOperation = null;
        try
        {
            listOperation = new DirectoryListOperation(GetFailureLog(), GetDirectoryCamera, cameraId, progress);
            currentOperation = listOperation;
            listOperation.AddCompletedHandler(OnDirectoryListFinished);
            listOperation.AddChunkHandler(OnDirectoryEntry);
            ZalvaRel.Utilities.FireAndForget(GetFailureLog(), StringResolver.GetString(-1378811330), RunOperation, listOperation);
        }
        catch (Exception ex)
        {
            if (listOperation != null)
            {
                DetachDirectoryList(listOperation);
            }

            RaiseCommandEvent(19, ex.Message);
        }
    }

    public void CancelCurrentOperation()
    {
        currentOperation?.RequestCancel();
        RaiseCommandEvent(6, 0);
    }

    /// <summary>
    /// Runs on the fire-and-forget worker. The session's Abort joins the shared abort list for as
    /// long as it runs.
    /// </summary>
    private void RunOperation(object state)
    {
        ControlLifecycle session = state as ControlLifecycle;
        try
        {
            abortHandlers = (Action)Delegate.Combine(abortHandlers, new Action(session.Stop));
            session.AddCompletedHandler(OnOperationFinished);
            session.Start();
        }
        catch (Exception ex)
        {
            // The failure path cleans up the same way a normal finish does, then reports the error
            // to the view.
            OnOperationFinished(session, ex);
            RaiseCommandEvent(19, ex.Message);
        }
    }

    private void OnOperationFinished(ControlLifecycle session, Exception error)
    {
        // Removes the same Abort delegate that was combined in, which undoes the registration.
        abortHandlers = (Action)Delegate.Remove(abortHandlers, new Action(session.Stop));
        session.RemoveCompletedHandler(OnOperationFinished);
    }

    private void DetachDirectoryList(DirectoryListOperation listOperation)
    {
        listOperation.RemoveCompletedHandler(OnDirectoryListFinished);
        listOperation.RemoveChunkHandler(OnDirectoryEntry);
    }

    private void OnDirectoryListFinished(ControlLifecycle session, Exception error)
    {
        DirectoryListOperation listOperation = session as DirectoryListOperation;
        DetachDirectoryList(listOperation);
        if (error != null)
        {
            RaiseCommandEvent(19, error.Message);
        }
        else
        {
            // Code 9 marks the end of the list for the view when no error occurred.
            RaiseCommandEvent(9, 0);
        }
    }

    private void OnDirectoryEntry(int cameraId, PictureData picture)
    {
        RaiseCommandEvent(8, picture.Id, cameraId, picture.Date, picture.AlarmType, picture.Size, picture.PartNumber, picture.NextImageId);
    }

    private void StartPictureOperation(object sender, PirCamViewSelectionEventArgs selection, ProgressInfo progress)
    {
        int cameraId = selection.CameraId;
        PictureData picture = selection.Picture;
        PictureSession pictureSession = null;
        progressInfo = progress;
        try
        {
            pictureSession = new PictureSession(GetFailureLog(), GetPictureCamera, cameraId, picture, progress);
            currentOperation = pictureSession;
            pictureSession.AddCompletedHandler(OnPictureFinished);
            pictureSession.AddPictureHandler(OnImageReceived);
            ZalvaRel.Utilities.FireAndForget(GetFailureLog(), StringResolver.GetString(-1378811345), RunOperation, pictureSession);
        }
        catch (Exception ex)
        {
            if (pictureSession != null)
            {
                pictureSession.RemoveCompletedHandler(OnPictureFinished);
                pictureSession.RemovePictureHandler(OnImageReceived);
            }

            RaiseCommandEvent(19, ex.Message);
        }
    }

    private void DetachPicture(PictureSession pictureSession)
    {
        pictureSession.RemoveCompletedHandler(OnPictureFinished);
        pictureSession.RemovePictureHandler(OnImageReceived);
    }

    private void OnPictureFinished(ControlLifecycle session, Exception error)
    {
        PictureSession pictureSession = session as PictureSession;
        DetachPicture(pictureSession);
        if (error != null)
        {
            RaiseCommandEvent(19, error.Message);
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
                download = new PictureDownload(GetFailureLog(), GetDownloadCamera, cameraId, progress);
                download.AddCompletedHandler(OnTakePictureFinished);
                download.AddImageHandler(OnImageReceived);
                download.AddImageHandler(OnPictureEntry);
                ZalvaRel.Utilities.FireAndForget(GetFailureLog(), StringResolver.GetString(-1378811364), RunOperation, download);
            }
            catch (Exception ex)
            {
                if (download != null)
                {
                    DetachDownload(download);
                }

                RaiseCommandEvent(19, ex.Message);
            }
        }
    }

    private void DetachDownload(PictureDownload download)
    {
        download.RemoveCompletedHandler(OnTakePictureFinished);
        download.RemoveImageHandler(OnPictureEntry);
    }

    private void OnTakePictureFinished(ControlLifecycle session, Exception error)
    {
        PictureDownload download = session as PictureDownload;
        DetachDownload(download);
        if (error != null)
        {
            RaiseCommandEvent(19, error.Message);
        }
    }

    private void OnPictureEntry(int cameraId, PictureData picture)
    {
        RaiseCommandEvent(8, picture.Id, cameraId, picture.Date, picture.AlarmType, picture.Size, picture.PartNumber, picture.NextImageId);
    }

    private void OnImageReceived(int cameraId, Image image, PictureData picture)
    {
        // The view receives the raw bytes stored in the image's Tag, not re-encoded pixels.
        RaiseDataEvent(6, (byte[])image.Tag);
    }

    /// <summary>
    /// Each provider returns the current camera at call time, so sessions see whatever GetControl() returns
    /// when they use it.
    /// </summary>
    private IControlCamera GetDeletionCamera()
    {
        return GetControl();
    }

    private IControlCamera GetStatusCamera()
    {
        return GetControl();
    }

    private IControlCamera GetDirectoryCamera()
    {
        return GetControl();
    }

    private IControlCamera GetPictureCamera()
    {
        return GetControl();
    }

    private IControlCamera GetDownloadCamera()
    {
        return GetControl();
    }
}

/// <summary>
/// The PIR camera control's command: the camera window, command 1 of PIRCam in 011's router.
/// </summary>
internal enum CameraOperationMode
{
    Standard = 1
}

internal enum OperationContext
{
}
