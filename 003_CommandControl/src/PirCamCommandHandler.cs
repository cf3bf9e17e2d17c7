using System;
using System.Collections.Generic;
using System.Drawing;
using System.Threading;
using BraleNix.CommandControl;
using BraleNix.CommandControl.PirCam;
using BraleNix.Utilities;
using BraleNix.Utilities.common;
using UdPluginApi.Events;
using UdPluginApi.Utilities;


/// <summary>
/// Turns camera commands arriving as service actions into threaded camera operations, and reports
/// their progress, results and errors back through RaiseActionChanged.
/// </summary>
internal sealed class PirCamCommandHandler : ControlViewBase<IControlCamera, CommandGroup, PirCamCommand, PirCamResponse>
{
    /// <summary>
    /// Data-changed id used by RaiseDataChanged when raw picture bytes are sent on.
    /// </summary>
    const short PictureImageData = 6;

    /// <summary>
    /// Set from 0 to 1 only once, by Interlocked, so Enabled is raised a single time.
    /// </summary>
    int m_registration;
    /// <summary>
    /// Remembers which progress command Progress reports under; the latest started command
    /// overwrites it.
    /// </summary>
    PirCamCommand m_progressCompletedAction;
    /// <summary>
    /// The operation CancelCurrentOperation aborts; only directory requests and picture downloads
    /// set it.
    /// </summary>
    CameraOperation m_operation;
    readonly PictureCache m_pictureCache = new PictureCache();
    System.Action m_cancelCommand;
    ProgressInfo m_progressInfo = null;

    /// <summary>
    /// Constructor
    /// </summary>
    /// <param name="failureLog"></param>
    /// <param name="activeSystem"></param>
    /// <param name="deviceId"></param>
    /// <param name="areas"></param>
    /// <param name="udDeviceLogHandler"></param>
    /// <param name="udDeviceControlViewChangedParametersHandler"></param>
    internal PirCamCommandHandler(
        IUdFailureLog failureLog,
        IActiveSystemControl activeSystem,
        int deviceId,
        int[] areas,
        EventHandler<EventUdDeviceLog> udDeviceLogHandler,
        EventHandler<EventUdDeviceControlViewChangedParameters> udDeviceControlViewChangedParametersHandler)
        : base(
            failureLog,
            activeSystem,
            deviceId,
            CommandGroup.PirCam,
            new int[0],
            udDeviceControlViewChangedParametersHandler,
            udDeviceLogHandler,
            null,
            ControlFlags.Default)
    {
        try
        {
            // A failure here is swallowed, so construction still goes ahead.
            SystemId = ATSDevices.PIRCamera;
        }
        catch (Exception)
        {
        }
    }

    void OnLogEvent(DateTime timestamp, int severity, int source, int id, int p0, int p1, String p2, int? tagId, long? tag)
    {
        // The log fields are forwarded in this fixed order as the DeviceLog payload.
        RaiseActionChanged((short)PirCamCommand.DeviceLog, new object[] { timestamp, severity, source, id, p0, p1, p2, tagId, tag });
    }

    protected internal override void ExecuteServiceAction(ServiceActions type, params object[] args)
    {
        switch ((PirCamCommand)type)
        {
            // Each board's camera array is collected first, then flattened into one reply.
            case PirCamCommand.GetPEPs:
                if (ControlTarget() != null)
                {
                    // The handler is removed before it is added, so repeated calls keep a single one.
                    ControlTarget().OnLogEvent -= OnLogEvent;
                    ControlTarget().OnLogEvent += OnLogEvent;
                }

                PEBData[] pebs = null;
                var data = new Dictionary<int, CameraData[]>();
                pebs = ControlTarget() != null ? ControlTarget().GetPebs() : null;
                // No boards means no reply is raised at all.
                if (pebs == null) return;

                foreach (var peb in pebs)
                {
                    var arr = ControlTarget().GetCameras(peb.Id);

                    data.Add(peb.Id, arr);
                }

                var rv = createGetPEPs(pebs, data);
                RaiseActionChanged((short)PirCamCommand.GetPEPs, rv);
                break;

            case PirCamCommand.GetPictureList:
                m_progressCompletedAction = PirCamCommand.GetPictureListProgress;
                // args[0] is the board id and args[1] the camera id, in the order
                // PirCamViewSelectionEventArgs takes them.
                StartDirectoryRequest(null, new PirCamViewSelectionEventArgs((int)args[0], (int)args[1], null), new ProgressInfo(Progress));
                break;
            case PirCamCommand.GetPicture:
                {
                    var picture = new PictureData();
                    // args[2] to args[4] must be the picture id, size and date; the casts throw on
                    // any other type.
                    picture.Id = (int)args[2];
                    picture.Size = (int)args[3];
                    picture.Date = (DateTime)args[4];

                    m_progressCompletedAction = PirCamCommand.GetPictureProgress;
                    OnGetPicture(
                        null,
                        new PirCamViewSelectionEventArgs((int)args[0], (int)args[1], picture),
                        new ProgressInfo(Progress));
                    break;
                }
            case PirCamCommand.CanacelOperation:
                CancelCurrentOperation();
                break;
            case PirCamCommand.TakeAndGetPicture:
                {
                    m_progressCompletedAction = PirCamCommand.TakeAndGetPictureProgress;
                    OnTakeAndGetPicture(
                        null,
                        new PirCamViewSelectionEventArgs((int)args[0], (int)args[1], null),
                        new ProgressInfo(Progress));
                    break;
                }
            case PirCamCommand.GetPebStatus:

                // Status only needs a board id, so the camera id is passed as 0.
                OnGetPEBStatus(null, new PirCamViewSelectionEventArgs((int)args[0], 0, null));

                break;
            case PirCamCommand.ClearPebMemory:
                m_progressCompletedAction = PirCamCommand.ClearPebMemoryProgress;
                OnClearPebMemory(null, new PirCamViewSelectionEventArgs((int)args[0], 0, null), new ProgressInfo(Progress));
                break;
        }
    }

    /// <summary>
    /// Progress is raised under whichever command was started last.
    /// </summary>
    void Progress(int progress)
    {
        RaiseActionChanged((short)m_progressCompletedAction, new object[] { progress });
    }

    /// <summary>
    /// Builds a flat list: for each board "0", its id and name, then an id and name pair per
    /// camera. For example, one board with two cameras gives 7 items.
    /// </summary>
    object[] createGetPEPs(PEBData[] pebs, Dictionary<int, CameraData[]> data)
    {
        List<object> rv = new List<object>();

        foreach (var peb in pebs)
        {
            rv.Add("0"); // pep id
            rv.Add(peb.Id);
            rv.Add(peb.Name);

            // Every board id must be a key in data, or the lookup throws.
            foreach (var camera in data[peb.Id])
            {
                rv.Add(camera.Id);
                rv.Add(camera.Name);
            }
        }

        return rv.ToArray();
    }


    protected internal override void OnControlStateEnter(ControlState state)
    {
        // Only the first state entry raises Enabled; later ones do nothing.
        if (Interlocked.CompareExchange(ref m_registration, 1, 0) == 0)
        {
            RaiseCountChanged(PirCamCommand.Enabled);
        }
    }


    void OnClearPebMemory(object sender, PirCamViewSelectionEventArgs e, ProgressInfo callback)
    {
        var pebId = e.PebId;

        // A board id of zero or below is ignored and no reply is raised.
        if (pebId <= 0) return;

        PebOperation service = null;

        try
        {
            service = new PebOperation(FailureLog(), () => ControlTarget(), pebId, callback);
            service.ServiceComplete(OnCloseService);
            // The operation runs on a worker; ExecuteOperation and OnCloseService take care of
            // cleanup.
            ZalvaRel.Utilities.FireAndForget(FailureLog(), "CameraControl.OnClearPebMemory", new WaitCallback(ExecuteOperation), service);
        }
        catch (Exception exception)
        {
            if (service != null)
            {
                // Undoes the completion registration if setup failed after the operation was
                // created.
                OnClearPebMemory(service);
            }

            RaiseActionChanged((short)PirCamCommand.CommandError, new object[] { exception.Message });

        }
    }

    void OnClearPebMemory(PebOperation service)
    {
        service.CloseService(OnCloseService);
    }

    void OnCloseService(IOperation serviceControl, Exception exception)
    {
        var control = serviceControl as PebOperation;

        // Unregisters first, so this completion callback runs once for each operation.
        OnClearPebMemory(control);

        if (exception != null)
        {
            RaiseActionChanged((short)PirCamCommand.CommandError, new object[] { exception.Message });
        }
        else
        {
            RaiseActionChanged((short)PirCamCommand.ClearPebMemoryCompleted, new object[] { 0 });
        }
    }


    void OnGetPEBStatus(object sender, PirCamViewSelectionEventArgs e)
    {
        var pebId = e.PebId;
        CameraSession control = null;

        try
        {
            control = new CameraSession(FailureLog(), () => ControlTarget(), null, pebId);
            control.ServiceComplete(OnGetPebStatusClosed);
            // Memory figures come back through OnPebMemoryStatus while the session runs.
            control.AddPebStatusHandler(OnPebMemoryStatus);
            ZalvaRel.Utilities.FireAndForget(FailureLog(), "CameraControl.OnGetPEBStatus", new WaitCallback(ExecuteOperation), control);
        }
        catch (Exception exception)
        {
            if (control != null)
            {
                OnGetPebStatus(control);
            }

            RaiseActionChanged((short)PirCamCommand.CommandError, new object[] { exception.Message });
        }
    }

    void OnPebMemoryStatus(int pebId, int stored, int largest)
    {
        RaiseActionChanged((short)PirCamCommand.PebMemoryStatus, new object[] { pebId, stored, largest });
    }

    void OnGetPebStatus(CameraSession control)
    {
        control.CloseService(OnGetPebStatusClosed);
    }

    void OnGetPebStatusClosed(IOperation serviceControl, Exception exception)
    {
        var control = serviceControl as CameraSession;

        OnGetPebStatus(control);

        if (exception != null)
        {
            RaiseActionChanged((short)PirCamCommand.CommandError, new object[] { exception.Message });
        }
    }


    public void StartDirectoryRequest(object sender, PirCamViewSelectionEventArgs e, ProgressInfo callback)
    {
        var cameraId = e.CameraId;

        // A camera id of zero or below is ignored and no reply is raised.
        if (cameraId <= 0) return;

        var pebId = e.PebId;
        DirectoryRequest service = null;

        try
        {
            service = new DirectoryRequest(FailureLog(), () => ControlTarget(), cameraId, callback);
            // Kept so that CancelCurrentOperation can abort this request.
            m_operation = service;
            service.ServiceComplete(OnGetPictureListComplete);
            service.AddChunkHandler(PirCam_OnGetPictureList);

            ZalvaRel.Utilities.FireAndForget(FailureLog(), "CameraControl.OnGetPictureList", new WaitCallback(ExecuteOperation), service);
        }
        catch (Exception exception)
        {
            if (service != null)
            {
                // Removes both the completion callback and the chunk handler.
                OnCloseService(service);
            }

            RaiseActionChanged((short)PirCamCommand.CommandError, new object[] { exception.Message });

        }
    }

    public void CancelCurrentOperation()
    {
        // Cancels every running operation, then aborts the current directory request or picture
        // download, if any.
        var cancel = m_cancelCommand;
        if (cancel != null) cancel();
        var operation = m_operation;
        if (operation != null) operation.Abort();
        RaiseActionChanged((short)PirCamCommand.Cancelled, new object[] { 0 });
    }

    void ExecuteOperation(object obj)
    {
        var control = obj as IOperation;

        try
        {
            // Registered so that OnOperationFinished can remove the same delegate again.
            m_cancelCommand += control.Cancel;

            control.ServiceComplete(OnOperationFinished);
            control.ExecuteCommand();
        }
        catch(Exception exception)
        {
            // Failures are passed to the finish path, so a throwing operation is still
            // unregistered.
            OnOperationFinished(control, exception);

            RaiseActionChanged((short)PirCamCommand.CommandError, new object[] { exception.Message });
        }
    }

    void OnOperationFinished(IOperation control, Exception exception)
    {
        m_cancelCommand -= control.Cancel;
        if (ReferenceEquals(m_operation, control)) m_operation = null;
        control.CloseService(OnOperationFinished);
    }

    void OnCloseService(DirectoryRequest control)
    {
        control.CloseService(OnGetPictureListComplete);
        control.RemoveChunkHandler(PirCam_OnGetPictureList);
    }


    void OnGetPictureListComplete(IOperation serviceControl, Exception exception)
    {
        var control = serviceControl as DirectoryRequest;

        OnCloseService(control);

        if (exception != null)
        {
            RaiseActionChanged((short)PirCamCommand.CommandError, new object[] { exception.Message });
        }
        else
        {
            RaiseActionChanged((short)PirCamCommand.GetPictureListCompleted, new object[] { 0 });
        }
    }

    void PirCam_OnGetPictureList(int cameraId, PictureData data)
    {
        // Payload order: id, camera, date, alarm type, size, part number and next image id.
        RaiseActionChanged((short)PirCamCommand.PictureReceived, new object[]{data.Id, cameraId, data.Date, data.AlarmType, data.Size, data.PartNumber, data.NextImageId});
    }


    void OnGetPicture(object sender, PirCamViewSelectionEventArgs e, ProgressInfo callback)
    {
        var cameraId = e.CameraId;
        var data = e.Picture;

        PictureDownload progress = null;

        // Stored on each request; nothing in this class reads it.
        m_progressInfo = callback;

        try
        {
            progress = new PictureDownload(FailureLog(), () => ControlTarget(), cameraId, data, callback);
            m_operation = progress;
            progress.ServiceComplete(OnGetPictureComplete);
            progress.AddPictureHandler(PirCam_OnImageReceived);

            ZalvaRel.Utilities.FireAndForget(FailureLog(), "CameraControl.OnGetPicture", new WaitCallback(ExecuteOperation), progress);
        }
        catch (Exception exception)
        {
            if (progress != null)
            {
                // Same cleanup as OnGetCloseService when setup fails.
                progress.CloseService(OnGetPictureComplete);
                progress.RemovePictureHandler(PirCam_OnImageReceived);
            }

            RaiseActionChanged((short)PirCamCommand.CommandError, new object[] { exception.Message });

        }
    }

    void OnGetCloseService(PictureDownload control)
    {
        control.CloseService(OnGetPictureComplete);
        control.RemovePictureHandler(PirCam_OnImageReceived);
    }


    void OnGetPictureComplete(IOperation serviceControl, Exception exception)
    {
        var control = serviceControl as PictureDownload;

        // A successful download raises nothing here; the image has already gone out through
        // PirCam_OnImageReceived.
        OnGetCloseService(control);

        if(exception != null)
        {
            RaiseActionChanged((short)PirCamCommand.CommandError, new object[] { exception.Message });
        }
    }

    void OnTakeAndGetPicture(object sender, PirCamViewSelectionEventArgs e, ProgressInfo callback)
    {
        var cameraId = e.CameraId;

        // Stored before the camera id check, so an ignored request still replaces it.
        m_progressInfo = callback;

        if (cameraId <= 0) return;

        PictureDownloader service = null;

        try
        {
            service = new PictureDownloader(FailureLog(), () => ControlTarget(), cameraId, callback);
            service.ServiceComplete(OnTakeAndGetPictureCompleted);
            // Both handler overloads are added so the image bytes and the picture details are
            // reported separately.
            service.AddImageReadyHandler(new Action<int, Image, PictureData>(PirCam_OnImageReceived));
            service.AddImageReadyHandler(new Action<int, PictureData>(PirCam_OnGetPicture));

            ZalvaRel.Utilities.FireAndForget(FailureLog(), "CameraControl.OnGetPicture", new WaitCallback(ExecuteOperation), service);
        }
        catch (Exception exception)
        {
            if (service != null)
            {
                OnTakeAndGetPicture(service);
            }

            RaiseActionChanged((short)PirCamCommand.CommandError, new object[] { exception.Message });
        }
    }

    void OnTakeAndGetPicture(PictureDownloader service)
    {
        service.CloseService(OnTakeAndGetPictureCompleted);
        // Only the details handler is removed here; the image handler added at setup stays
        // registered.
        service.RemoveImageReadyHandler(PirCam_OnGetPicture);
    }


    void OnTakeAndGetPictureCompleted(IOperation serviceControl, Exception exception)
    {
        var control = serviceControl as PictureDownloader;

        OnTakeAndGetPicture(control);

        if (exception != null)
        {
            RaiseActionChanged((short)PirCamCommand.CommandError, new object[] { exception.Message });
        }
    }

    void PirCam_OnGetPicture(int cameraId, PictureData data)
    {
        RaiseActionChanged((short)PirCamCommand.PictureReceived, new object[] { data.Id, cameraId, data.Date, data.AlarmType, data.Size, data.PartNumber, data.NextImageId });
    }

    void PirCam_OnImageReceived(int cameraId, Image image, PictureData data)
    {
        // The image Tag must hold the raw byte array, or this cast throws.
        RaiseDataChanged(PictureImageData, (byte[])image.Tag);
    }
}
