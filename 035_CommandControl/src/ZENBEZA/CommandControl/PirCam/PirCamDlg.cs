/*
 * Hosts a PirCamView control in a form and connects it to a device. User actions in the view
 * become PirCam commands sent through the Action handler of the stored FormActionRequest, and
 * device replies arriving through ReceiveIntObject and ReceiveIntArrays are pushed back into the
 * view. pirCamContext must be set through StartOperation or SetOperation before any request
 * handler runs, and the viewer exists only after the Load handler, so surface calls need the form
 * to be loaded. selectedPicture records which picture incoming image bytes belong to, and
 * fwUpgradeProgressDlg holds the progress dialog of the running command and is reset when that
 * command completes, fails or stops. Decoded images are cached per camera, and view updates go
 * through InvokeIfRequired.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using ZENBEZA.Config;
using UdPluginApi.Utilities;
using ZalvaRel.Extensions;
using ZalvaRel;
using UdPluginApi.Events;
using UdPluginApi.Framework;
using ZENBEZA.Utilities;
using ZENBEZA.Utilities.common;

namespace ZENBEZA.CommandControl.PirCam
{
    //
    // Main implementation class
    //
    public class PirCamDlg : Form, IPirCamViewSurface, IStateChangeNotifier, IUserEditView
    {
        private readonly IUdFailureLog logger;
        private readonly ViewBinder context;
        private PirCamView viewer = null;
        /// <summary>
        /// Multicast delegate built up by SetImageEncoder and read by ImageToBytes, which the
        /// viewer is given at load.
        /// </summary>
        private Func<Image, byte[]> additionalImageToBytes = null;
        /// <summary>
        /// Holds the device identifier, device type, command id and Action handler used by every
        /// outgoing command; null until SetOperation or StartOperation runs.
        /// </summary>
        private FormActionRequest pirCamContext = null;
        /// <summary>
        /// The picture under which the next GetPictureComplete bytes are stored. Selection and
        /// picture requests set it, and a capture request clears it first.
        /// </summary>
        private PictureData selectedPicture = null;
        /// <summary>
        /// Handed to the viewer at load; while it is null, selection changes are ignored.
        /// </summary>
        private Func<DateTime, DateTime> toLocalTime = null;

        /// <summary>
        /// Settings dialog opened for a GetPebStatus request; the status reply configures it.
        /// </summary>
        private IActivationController settingsDlg;
        /// <summary>
        /// Progress dialog of the most recent long command. Replies reset it or report progress
        /// only while it is set.
        /// </summary>
        private IDisplayState fwUpgradeProgressDlg;
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Rebuilt by UpdateCameraTree on each GetPEPs reply, in the order the PEBs arrive.
        /// </summary>
        private readonly IList<PEBData> pebDataList = new List<PEBData>();
        /// <summary>
        /// Camera array per PEB id, filled alongside pebDataList by the same parse.
        /// </summary>
        private readonly IDictionary<int, CameraData[]> perPebCameraData =
            new Dictionary<int, CameraData[]>();

        /// <summary>
        /// Decoded images keyed by camera and picture, so a reselected picture is shown without
        /// asking the device again.
        /// </summary>
        private readonly PictureCache imageCollection = new PictureCache();

        /// <summary>
        /// The time converter may be null here and supplied later through ReceiveObject.
        /// </summary>
        internal PirCamDlg(IUdFailureLog logger, Func<DateTime, DateTime> toLocalTime)
        {
            this.logger = logger;
            this.toLocalTime = toLocalTime;

            InitializeComponent();

            context = new ViewBinder(this.logger, this);
            // ReleaseViewer is registered through the same binder method that AddStateChanged uses
            // for outside handlers.
            context.AddHandlerOnMyOwnThread(ReleaseViewer);
        }

        #region Event Definitions

        /// <summary>
        /// Keys into the form's Events list. Each Add/Remove pair below stores or drops handlers
        /// under one of these objects.
        /// </summary>
        private static object ViewSelectionChangedEvent = new object();
        private static object ImageDataRequestEvent = new object();
        private static object PictureRequestEvent = new object();
        private static object DetailPictureViewEvent = new object();
        private static object DetailPictureCloseEvent = new object();
        private static object DetailPictureRequestEvent = new object();

        #endregion Event Definitions

        #region IStateChangeNotifier Interface

        void IStateChangeNotifier.AddStateChanged(EventHandler handler)
        {
            context.AddHandlerOnMyOwnThread(handler);
        }

        void IStateChangeNotifier.RemoveStateChanged(EventHandler handler)
        {
            context.RemoveHandlerOnMyOwnThread(handler);
        }

        void IStateChangeNotifier.StartNotifying()
        {
            // Not marshalled and not null-checked: viewer is only created in the Load handler, so
            // this needs the form to have loaded.
            viewer.EnableNodeTree();
        }

        void IStateChangeNotifier.StopNotifying()
        {
            // ShowDialog blocks the caller until the form closes.
            ShowDialog();
        }

        void IStateChangeNotifier.Refresh()
        {
            UiExtensions.CloseSafely(this, logger);
        }
        #endregion

        #region IPirCamViewSurface Interface

        void IPirCamViewSurface.StartViewing()
        {
            this.InvokeIfRequired(() => viewer.EnableNodeTree());
        }

        void IPirCamViewSurface.ShowMessage(int pebId, string pebName)
        {
            this.InvokeIfRequired(() => viewer.AddPeb(pebId, pebName));
        }

        void IPirCamViewSurface.SetViewIndex(int pebId)
        {
            this.InvokeIfRequired(() => viewer.SelectPeb(pebId));
        }

        void IPirCamViewSurface.ShowMessageWithCode(int cameraId, string cameraName, int pebId)
        {
            this.InvokeIfRequired(() => viewer.AddPebCamera(cameraId, cameraName, pebId));
        }

        void IPirCamViewSurface.AddPicture(PictureData picture)
        {
            this.InvokeIfRequired(() => viewer.SelectPicture(picture));
        }

        void IPirCamViewSurface.StopViewing()
        {
            this.InvokeIfRequired(() => viewer.DisableNodeTree());
        }

        /// <summary>
        /// Only the first picture shown while nothing is selected becomes the selection; later
        /// calls leave selectedPicture alone.
        /// </summary>
        void IPirCamViewSurface.ShowPicture(Image image, PictureData picture)
        {
            if (null == selectedPicture)
            {
                selectedPicture = picture;
            }
            this.InvokeIfRequired(() => viewer.AddPicture(image, picture));
        }

        void IPirCamViewSurface.ShowError(Exception exception)
        {
            this.InvokeIfRequired(() => viewer.ShowError(exception));
        }

        void IPirCamViewSurface.AddLiveEvent(LiveEventLogItem logItem)
        {
            this.InvokeIfRequired(() => viewer.AddLiveEvent(logItem));
        }

        IActivationController IPirCamViewSurface.GetPlaybackController()
        {
            // The dialog is built on the UI thread, shown modally from a fire-and-forget task, and
            // returned at once so the caller can configure it while it is open. Exceptions from
            // ShowDialog are logged when logging is on and are not rethrown.
            SettingsDialog settingsDialog = null;
            this.InvokeIfRequired(() => settingsDialog = new SettingsDialog(logger));
            ZalvaRel.Utilities.FireAndForget(logger, ResourceDecoder.GetString(1698615242), state =>
                this.InvokeIfRequired(() =>
                {
                    try
                    {
                        settingsDialog.ShowDialog(this);
                    }
                    catch (Exception ex)
                    {
                        if (logger.LogOn)
                        {
                            logger.Write(string.Format(ResourceDecoder.GetString(1698615294), ex));
                        }
                    }
                }), null);
            return settingsDialog;
        }

        IDisplayState IPirCamViewSurface.GetDisplayState()
        {
            // Same pattern as GetPlaybackController: the progress form is returned without waiting
            // for its modal display to end.
            ProgressForm progressForm = null;
            this.InvokeIfRequired(() => progressForm = new ProgressForm(logger));
            ZalvaRel.Utilities.FireAndForget(logger, ResourceDecoder.GetString(1698615258), state =>
                this.InvokeIfRequired(() => progressForm.ShowDialog(this)), null);
            return progressForm;
        }

        void IPirCamViewSurface.SetEnabled(bool enabled)
        {
            this.InvokeIfRequired(() => viewer.EnableNodeSelection(enabled));
        }

        /// <summary>
        /// The Add/Remove pairs differ only in the key object under which the handler is kept in
        /// the form's Events list.
        /// </summary>
        void IPirCamViewSurface.AddSelectionChanged(EventHandler<PirCamViewSelectionEventArgs> value)
        {
            this.Events.AddHandler(ViewSelectionChangedEvent, value);
        }

        void IPirCamViewSurface.RemoveSelectionChanged(EventHandler<PirCamViewSelectionEventArgs> value)
        {
            this.Events.RemoveHandler(ViewSelectionChangedEvent, value);
        }

        void IPirCamViewSurface.AddViewOpened(EventHandler<PirCamViewSelectionEventArgs> value)
        {
            this.Events.AddHandler(ImageDataRequestEvent, value);
        }

        void IPirCamViewSurface.RemoveViewOpened(EventHandler<PirCamViewSelectionEventArgs> value)
        {
            this.Events.RemoveHandler(ImageDataRequestEvent, value);
        }

        void IPirCamViewSurface.AddPictureListRequested(EventHandler<PirCamViewSelectionEventArgs> value)
        {
            this.Events.AddHandler(PictureRequestEvent, value);
        }

        void IPirCamViewSurface.RemovePictureListRequested(EventHandler<PirCamViewSelectionEventArgs> value)
        {
            this.Events.RemoveHandler(PictureRequestEvent, value);
        }

        void IPirCamViewSurface.AddPictureSelected(EventHandler<PirCamViewSelectionEventArgs> value)
        {
            this.Events.AddHandler(DetailPictureViewEvent, value);
        }

        void IPirCamViewSurface.RemovePictureSelected(EventHandler<PirCamViewSelectionEventArgs> value)
        {
            this.Events.RemoveHandler(DetailPictureViewEvent, value);
        }

        void IPirCamViewSurface.AddCaptureRequested(EventHandler<PirCamViewSelectionEventArgs> value)
        {
            this.Events.AddHandler(DetailPictureCloseEvent, value);
        }

        void IPirCamViewSurface.RemoveCaptureRequested(EventHandler<PirCamViewSelectionEventArgs> value)
        {
            this.Events.RemoveHandler(DetailPictureCloseEvent, value);
        }

        void IPirCamViewSurface.AddViewCancelled(EventHandler<PirCamViewSelectionEventArgs> value)
        {
            this.Events.AddHandler(DetailPictureRequestEvent, value);
        }

        void IPirCamViewSurface.RemoveViewCancelled(EventHandler<PirCamViewSelectionEventArgs> value)
        {
            this.Events.RemoveHandler(DetailPictureRequestEvent, value);
        }

        /// <summary>
        /// Encoders are combined with +=, so ClearImageEncoder must be given the same delegate
        /// instance to remove it.
        /// </summary>
        void IPirCamViewSurface.SetImageEncoder(Func<Image, byte[]> additionalImageToBytes)
        {
            this.additionalImageToBytes += additionalImageToBytes;
        }

        void IPirCamViewSurface.ClearImageEncoder(Func<Image, byte[]> additionalImageToBytes)
        {
            this.additionalImageToBytes -= additionalImageToBytes;
        }

        /// <summary>
        /// Returns null for a null image or when no encoder is registered. The delegate is copied
        /// to a local first, so a ClearImageEncoder between the check and the call cannot empty it.
        /// With several encoders registered, only the last one's bytes come back, as with any
        /// multicast Func.
        /// </summary>
        private byte[] ImageToBytes(Image img)
        {
            if (img == null)
            {
                return null;
            }
            Func<Image, byte[]> imageToBytes = additionalImageToBytes;
            if (imageToBytes == null)
            {
                return null;
            }
            return imageToBytes(img);
        }
        #endregion

        /// <summary>
        /// Undoes the six subscriptions made in PirCamDlg_Load, disposes the viewer and empties the
        /// image cache.
        /// </summary>
        private void ReleaseViewer(object sender, EventArgs e)
        {
            viewer.UnsubscribeFromViewSelectionChanged(OnPictureDataSelectionChanged);
            viewer.UnsubscribeFromImageDataRequest(RequestImageData);
            viewer.UnsubscribeFromPictureRequest(RequestPicture);
            viewer.UnsubscribeFromDetailPictureClose(DetailPictureCloseRequest);
            viewer.UnsubscribeFromDetailPictureView(DetailPictureViewRequest);
            viewer.UnsubscribeFromDetailPictureRequest(DetailPictureDataRequest);
            viewer.Dispose();

            imageCollection.ClearPictures();
        }

        /// <summary>
        /// On a cache hit the stored image is shown; on a miss the view's picture is cleared with
        /// nulls. ShowPicture keeps the selectedPicture set here, because it only assigns when
        /// nothing is selected.
        /// </summary>
        private void OnPictureDataSelectionChanged(PirCamViewSelectionEventArgs eventArgs)
        {
            // Selection is ignored while no time converter is set.
            if (null == toLocalTime || null == eventArgs.Picture)
            {
                return;
            }

            selectedPicture = eventArgs.Picture;
            Image img = imageCollection.GetPicture(eventArgs.CameraId, selectedPicture);
            if (null == img)
            {
                ((IPirCamViewSurface)this).AddPicture(null);
                ((IPirCamViewSurface)this).ShowPicture(null, null);
            }
            else
            {
                ((IPirCamViewSurface)this).AddPicture(selectedPicture);
                ((IPirCamViewSurface)this).ShowPicture(img, selectedPicture);
            }
        }

        /// <summary>
        /// Disables the tree, then asks for the picture list of the PEB and camera. Only a camera
        /// id above zero opens a new progress dialog. For example, camera 0 sends the request but
        /// leaves fwUpgradeProgressDlg as it was.
        /// </summary>
        private void RequestImageData(PirCamViewSelectionEventArgs args)
        {
            // pirCamContext must already be set; without an Action handler the request does
            // nothing.
            EventHandler<EventUdDevicePerformOperationParameters> requestImageDataAction = pirCamContext.Action;
            if (null != requestImageDataAction)
            {
                ((IPirCamViewSurface)this).StopViewing();
                requestImageDataAction(this,
                new EventUdDevicePerformOperationParameters(pirCamContext.DeviceIdentifier, pirCamContext.DeviceType, pirCamContext.CommandIdentifier,
                                                            null, (int)PirCamCommand.GetPictureList, new object[] { args.PebId, args.CameraId }));

                if (0 < args.CameraId)
                {
                    fwUpgradeProgressDlg = ((IPirCamViewSurface)this).GetDisplayState();
                    // Each EnabledChanged raised by this dialog sends a cancel through
                    // RequestImageData_DataRefresh.
                    fwUpgradeProgressDlg.AddEnabledChanged(RequestImageData_DataRefresh);
                }
            }
        }

        /// <summary>
        /// Sends the cancel-operation command with no arguments and resets the current progress
        /// dialog, if one is held.
        /// </summary>
        private void RequestImageData_DataRefresh(object sender, EventArgs e)
        {
            EventHandler<EventUdDevicePerformOperationParameters> requestImageDataAction = pirCamContext.Action;
            if (null != requestImageDataAction)
            {
                requestImageDataAction(this,
                    new EventUdDevicePerformOperationParameters(pirCamContext.DeviceIdentifier, pirCamContext.DeviceType, pirCamContext.CommandIdentifier,
                                                            null, (int)PirCamCommand.CanacelOperation, null));

                if (null != fwUpgradeProgressDlg) fwUpgradeProgressDlg.Reset();
            }
        }

        /// <summary>
        /// selectedPicture is stored before the command is sent, because ReceiveIntArrays files the
        /// returned bytes under it. The picture's id, size and date go to the device along with the
        /// PEB and camera.
        /// </summary>
        private void RequestPicture(PirCamViewSelectionEventArgs args)
        {
            /*
             * The Picture property of the event arg is just a receptacle.  It should already have data that
             * allows you to fill it with an image when it is received
             */
            selectedPicture = args.Picture;

            EventHandler<EventUdDevicePerformOperationParameters> requestImageDataAction = pirCamContext.Action;
            if (null != requestImageDataAction)
            {
                requestImageDataAction(this,
                new EventUdDevicePerformOperationParameters(pirCamContext.DeviceIdentifier, pirCamContext.DeviceType, pirCamContext.CommandIdentifier,
                                                            null, (int)PirCamCommand.GetPicture,
                                                            new object[] { args.PebId, args.CameraId, args.Picture.Id, args.Picture.Size, args.Picture.Date }));
                IDisplayState progressDlg = ((IPirCamViewSurface)this).GetDisplayState();
                progressDlg.AddEnabledChanged(RequestImageData_DataRefresh);
                // Replaces any earlier progress dialog reference, so later resets and progress
                // updates reach only this one.
                fwUpgradeProgressDlg = progressDlg;
            }
        }

        /// <summary>
        /// Sends ClearPebMemory for the PEB and opens a progress dialog, which
        /// ClearPebMemoryProgress and ClearPebMemoryComplete replies then drive.
        /// </summary>
        private void DetailPictureViewRequest(PirCamViewSelectionEventArgs args)
        {
            EventHandler<EventUdDevicePerformOperationParameters> requestImageDataAction = pirCamContext.Action;
            if (null != requestImageDataAction)
            {
                requestImageDataAction(this,
                new EventUdDevicePerformOperationParameters(pirCamContext.DeviceIdentifier, pirCamContext.DeviceType, pirCamContext.CommandIdentifier,
                                                            null, (int)PirCamCommand.ClearPebMemory, new object[] { args.PebId }));
                fwUpgradeProgressDlg = ((IPirCamViewSurface)this).GetDisplayState();
                fwUpgradeProgressDlg.AddEnabledChanged(RequestImageData_DataRefresh);
            }
        }

        /// <summary>
        /// selectedPicture is cleared before TakeAndGetPicture so that the next ShowPicture call,
        /// for example from a GetPictureList reply, adopts the new picture as the selection.
        /// </summary>
        private void DetailPictureCloseRequest(PirCamViewSelectionEventArgs args)
        {
            selectedPicture = null;

            EventHandler<EventUdDevicePerformOperationParameters> requestImageDataAction = pirCamContext.Action;
            if (null != requestImageDataAction)
            {
                requestImageDataAction(this,
                new EventUdDevicePerformOperationParameters(pirCamContext.DeviceIdentifier, pirCamContext.DeviceType, pirCamContext.CommandIdentifier,
                                                            null, (int)PirCamCommand.TakeAndGetPicture, new object[] { args.PebId, args.CameraId }));
                fwUpgradeProgressDlg = ((IPirCamViewSurface)this).GetDisplayState();
                fwUpgradeProgressDlg.AddEnabledChanged(RequestImageData_DataRefresh);
            }
        }

        /// <summary>
        /// Requests PEB status and opens the settings dialog that the GetPebStatus reply fills
        /// through Configure.
        /// </summary>
        private void DetailPictureDataRequest(PirCamViewSelectionEventArgs args)
        {
            EventHandler<EventUdDevicePerformOperationParameters> requestImageDataAction = pirCamContext.Action;
            if (null != requestImageDataAction)
            {
                requestImageDataAction(this,
                new EventUdDevicePerformOperationParameters(pirCamContext.DeviceIdentifier, pirCamContext.DeviceType, pirCamContext.CommandIdentifier,
                                                            null, (int)PirCamCommand.GetPebStatus, new object[] { args.PebId }));

                settingsDlg = ((IPirCamViewSurface)this).GetPlaybackController();
            }
        }

        /// <summary>
        /// Looks up a handler in Events using sender as the key, so sender must be one of the key
        /// objects above; otherwise nothing is raised.
        /// </summary>
        private void OnSelectedPictureChanged(object sender, PirCamViewSelectionEventArgs eventArgs)
        {
            EventHandler<PirCamViewSelectionEventArgs> selectionEventArgs =
                Events[sender] as EventHandler<PirCamViewSelectionEventArgs>;
            if (null != selectionEventArgs)
            {
                selectionEventArgs(this, eventArgs);
            }
        }

        #region IUserEditView Interface

        FormActionRequest IUserEditView.GetOperation()
        {
            return pirCamContext;
        }

        void IUserEditView.SetOperation(FormActionRequest value)
        {
            pirCamContext = value;
        }

        void IUserEditView.ReceiveParams(object[] parameters)
        {
        }

        void IUserEditView.ResetForm()
        {
        }

        void IUserEditView.CloseView()
        {
            this.InvokeIfRequired(Close);
        }

        /// <summary>
        /// The kind argument is not used: any call requests the PEB list, and the GetPEPs reply
        /// then fills the camera tree.
        /// </summary>
        void IUserEditView.SetOperationKind(int kind)
        {
            ((IUserEditView)this).OnOperationClick(PirCamCommand.GetPEPs, null);
        }

        void IUserEditView.OnIdle()
        {
        }

        void IUserEditView.ReceiveShort(short value)
        {
        }

        void IUserEditView.RequestReset()
        {
        }

        void IUserEditView.ResetFormIndex(int index)
        {
        }

        /// <summary>
        /// Builds the request context from the context's device identifier and the given type,
        /// command id and handler. Every command sender in this class reads it.
        /// </summary>
        void IUserEditView.StartOperation(IUdContext udContext, int deviceType, int commandIdentifier,
            EventHandler<EventUdDevicePerformOperationParameters> action)
        {
            ((IUserEditView)this).SetOperation(new FormActionRequest(UiExtensions.GetDeviceIdentifier(udContext), deviceType, commandIdentifier, action));
        }

        /// <summary>
        /// Only GetPictureComplete is handled; other codes return at once. The bytes are decoded
        /// into an image that keeps the raw bytes in Tag, cached under the selected picture's
        /// camera and shown. A failure is logged and rethrown, and the finally block resets the
        /// progress dialog in either case.
        /// </summary>
        void IUserEditView.ReceiveIntArrays(int resposeCode, object[] args, byte[] data)
        {
            if (resposeCode != (int)PirCamCommand.GetPictureComplete)
            {
                return;
            }
            try
            {
                // The stream stays open for the lifetime of the image, as Image.FromStream requires.
                MemoryStream ms = new MemoryStream(data);
                {
                    // Image.FromStream throws ArgumentException when the bytes are not a valid
                    // image, which sends control to the catch.
                    Image img = Image.FromStream(ms);
                    img.Tag = data;
                    /*we need the actual data we received. use the same details as the image for the picturedata object, when we get it back in image to bytes
                      it will use the image itself as the byte data */
                    imageCollection.StorePicture(selectedPicture.CameraId, img, selectedPicture);
                    ((IPirCamViewSurface)this).ShowPicture(img, selectedPicture);
                    ((IPirCamViewSurface)this).AddPicture(selectedPicture);
                }
            }
            catch (Exception ex)
            {
                if (logger.LogOn)
                {
                    logger.Write(string.Format(ResourceDecoder.GetString(1698614826), resposeCode, args, data, ex));
                }
                throw;
            }
            finally
            {
                if (null != fwUpgradeProgressDlg)
                {
                    fwUpgradeProgressDlg.Reset();
                }
            }
        }

        void IUserEditView.ReceiveObject(object value)
        {
            // A value that is not a Func<DateTime, DateTime> sets toLocalTime to null, which turns
            // off selection handling. The viewer keeps the converter it was given at load.
            toLocalTime = value as Func<DateTime, DateTime>;
        }

        /// <summary>
        /// Shows the form modally only if it is hidden. Because ShowDialog blocks, true comes back
        /// after the dialog closes, and false comes back at once when the form is already visible.
        /// </summary>
        bool IUserEditView.ConfirmWithOwner(IWin32Window windowOwner)
        {
            bool bShow = false;
            this.InvokeIfRequired(() =>
            {
                if (!Visible)
                {
                    ShowDialog(windowOwner);

                    bShow = true;
                }
            });
            return (bShow);
        }

        /// <summary>
        /// args is data cast to object[] and is null for any other type; each case reads fixed
        /// positions from it.
        /// </summary>
        void IUserEditView.ReceiveIntObject(int resposeCode, object data)
        {
            object[] args = data as object[];
            switch (resposeCode)
            {
                case (int)PirCamCommand.GetPEPs:
                    ((IPirCamViewSurface)this).StartViewing();
                    // The tree is refilled from scratch with every PEB followed by its cameras.
                    // The first PEB is selected and the tree enabled only when at least one PEB
                    // arrived.
                    UpdateCameraTree(args);
                    foreach (PEBData pebData in pebDataList)
                    {
                        ((IPirCamViewSurface)this).ShowMessage(pebData.Id, pebData.Name);
                        if (perPebCameraData.TryGetValue(pebData.Id, out CameraData[] cameraData))
                        {
                            foreach (CameraData camData in cameraData)
                            {
                                ((IPirCamViewSurface)this).ShowMessageWithCode(camData.Id, camData.Name, pebData.Id);
                            }
                        }
                    }
                    if (pebDataList.Count > 0)
                    {
                        ((IPirCamViewSurface)this).SetViewIndex(pebDataList[0].Id);
                        ((IPirCamViewSurface)this).SetEnabled(true);
                    }
                    break;

                // args holds ints at 0, 1 and 3 to 6 and a DateTime at 2, passed in that order to
                // PictureData, with no image yet.
                case (int)PirCamCommand.GetPictureList:
                    ((IPirCamViewSurface)this).ShowPicture(null, new PictureData((int)args[0], (int)args[1], (DateTime)args[2], (int)args[3], (int)args[4], (int)args[5], (int)args[6]));
                    break;
                case (int)PirCamCommand.GetPictureComplete:
                case (int)PirCamCommand.GetPictureListCompleted:
                case (int)PirCamCommand.ClearPebMemoryComplete:
                    if (null == fwUpgradeProgressDlg)
                    {
                        //
                        //  Ignore messages when we are not waiting for them.  Sometimes we get more than one.
                        //
                        break;
                    }
                    fwUpgradeProgressDlg.Reset();
                    break;
                case (int)PirCamCommand.Stop:
                    if (null != fwUpgradeProgressDlg)
                    {
                        fwUpgradeProgressDlg.Reset();
                    }
                    ((IPirCamViewSurface)this).StopViewing();
                    break;
                case (int)PirCamCommand.GetPictureListProgress:
                case (int)PirCamCommand.GetPictureProgress:
                case (int)PirCamCommand.ClearPebMemoryProgress:
                    if (null != fwUpgradeProgressDlg)
                    {
                        // args[0] is the progress value, passed straight to the dialog.
                        fwUpgradeProgressDlg.SetProgress((int)args[0]);
                    }
                    break;
                case (int)PirCamCommand.GetPebStatus:
                    if (null != settingsDlg)
                    {
                        // The three status ints are applied only when a settings dialog has been
                        // opened.
                        settingsDlg.Configure((int)args[0], (int)args[1], (int)args[2]);
                    }
                    break;
                case (int)PirCamCommand.PirCamError:
                    {
                        if (null != fwUpgradeProgressDlg)
                        {
                            fwUpgradeProgressDlg.Reset();
                        }
                        // The progress dialog is reset first in every case; a message box appears
                        // only for a non-null args[0].
                        if (args[0] != null)
                        {
                            MessageBox.Show(args[0].ToString(), LocalizedStrings.GetResourceText076(), MessageBoxButtons.OK, MessageBoxIcon.Error);
                        }
                        break;
                    }
                case (int)PirCamCommand.EventArrived:
                    {
                        // Layout: 0 is the timestamp, 1 to 5 are the numeric ids, 6 is the text, 7
                        // is the nullable area and 8 is a nullable long that defaults to 0. The
                        // area is read from 7, while the text at 6 goes into EventLogUtils.
                        LiveEventLogItem evt = new LiveEventLogItem((DateTime)args[0], (int)args[1], (int)args[2], (int)args[3], (int)args[4], (int)args[5], (int?)args[7],
                            new EventLogUtils(null, ((long?)args[8]).GetValueOrDefault(0), (string)args[6]));
                        ((IPirCamViewSurface)this).AddLiveEvent(evt);
                    }
                    break;
                default:
                    //
                    //  Ignore these items.
                    //
                    break;
            }
        }

        /// <summary>
        /// sender must be a boxed PirCamCommand, otherwise the cast throws InvalidCastException.
        /// The command is sent with no arguments only when an Action handler is set.
        /// </summary>
        void IUserEditView.OnOperationClick(object sender, EventArgs e)
        {
            PirCamCommand command = (PirCamCommand)sender;
            if (null == pirCamContext.Action)
            {
                return;
            }
            EventHandler<EventUdDevicePerformOperationParameters> requestImageDataAction = pirCamContext.Action;
            if (null != requestImageDataAction)
            {
                requestImageDataAction(this, new EventUdDevicePerformOperationParameters(pirCamContext.DeviceIdentifier, pirCamContext.DeviceType, pirCamContext.CommandIdentifier,
                                                null, (int)command, null));
            }
        }
        #endregion

        /// <summary>
        /// Parses a flat array. A marker string followed by a PEB id and name starts a PEB, and
        /// each following id, name pair is one of its cameras. For example, [marker, 1, "A", 10,
        /// "c1", 11, "c2", marker, 2, "B"] gives PEB 1 with cameras 10 and 11, and PEB 2 with an
        /// empty camera array. A repeated PEB id makes Dictionary.Add throw.
        /// </summary>
        private void UpdateCameraTree(object[] args)
        {
            pebDataList.Clear();
            perPebCameraData.Clear();
            List<CameraData> cameraDataList = new List<CameraData>();
            int currentPebId = 0;

            for (int i = 0; i < args.Length; i++)
            {
                if (args[i].Equals(ResourceDecoder.GetString(1698615203)))
                {
                    // Cameras are saved only when a PEB id above zero is current, at the next
                    // marker or after the loop.
                    if (currentPebId > 0)
                    {
                        perPebCameraData.Add(currentPebId, cameraDataList.ToArray());
                        cameraDataList.Clear();
                    }
                    PEBData pebData = new PEBData((int)args[i + 1], (string)args[i + 2]);
                    pebDataList.Add(pebData);
                    currentPebId = (int)args[i + 1];
                    // Skips the id and name just read; the loop's i++ then moves to the next item.
                    i = i + 2;
                    continue;
                }
                CameraData camData = new CameraData((int)args[i], (string)args[i + 1]);
                cameraDataList.Add(camData);
                // Skips the camera name; together with the loop's i++ this moves two items per
                // camera.
                i += 1;
            }
            if (currentPebId > 0)
            {
                perPebCameraData.Add(currentPebId, cameraDataList.ToArray());
            }
        }

        /// <summary>
        /// Sends a service action with an empty argument array; FormClosed uses it to send Close to
        /// the host.
        /// </summary>
        private void SignalDialogHost(ServiceActions action)
        {
            EventHandler<EventUdDevicePerformOperationParameters> requestImageDataAction = pirCamContext.Action;
            if (null != requestImageDataAction)
            {
                requestImageDataAction(this, new EventUdDevicePerformOperationParameters(pirCamContext.DeviceIdentifier, pirCamContext.DeviceType, pirCamContext.CommandIdentifier,
                                                null, (int)action, new object[] { }));
            }
        }

        private void PirCamDlg_FormClosed(object sender, FormClosedEventArgs e)
        {
            SignalDialogHost(ServiceActions.Close);
        }

        /// <summary>
        /// The viewer receives ImageToBytes, so it uses whatever encoders are registered when it
        /// encodes, but it receives the time converter only as it stands at load.
        /// </summary>
        private void PirCamDlg_Load(object sender, EventArgs e)
        {
            viewer = new PirCamView(logger, ImageToBytes);
            viewer.SetToLocalTime(toLocalTime);
            viewer.SubscribeToViewSelectionChanged(OnPictureDataSelectionChanged);
            viewer.SubscribeToImageDataRequest(RequestImageData);
            viewer.SubscribeToPictureRequest(RequestPicture);
            viewer.SubscribeToDetailPictureClose(DetailPictureCloseRequest);
            viewer.SubscribeToDetailPictureView(DetailPictureViewRequest);
            viewer.SubscribeToDetailPictureRequest(DetailPictureDataRequest);

            Text = ZENBEZA.Config.CultureResources.GetString(@"s_PIRCamCaption");
            Controls.Add(viewer);
            viewer.Dock = DockStyle.Fill;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Designer Code
        private void InitializeComponent()
        {
            this.SuspendLayout();
            // 
            // PirCamDlg
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(785, 758);
            this.Margin = new System.Windows.Forms.Padding(2);
            this.Name = "PirCamDlg";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.PirCamDlg_FormClosed);
            this.Load += new System.EventHandler(this.PirCamDlg_Load);
            this.ResumeLayout(false);

        }
        #endregion
    }
}
