/*
 * Acts as a modal Windows Forms view for a camera component. User picks in the embedded PirCamView
 * become operation requests sent through the delegate in performOperationParameters, each tagged
 * with one of the numeric action codes. Replies come back through HandleIdentifiedValue, keyed by
 * the same codes, and through HandleBinaryPayload for image bytes. Those replies fill the PEB and
 * camera lists, drive progress dialogs, cache decoded images and add event log rows.
 * ConfigureAction or SetAction must run before any request is sent, otherwise each request
 * silently does nothing. The time converter must arrive before Load, because OnLoad passes it on
 * to PirCamView.
 */
using IXRIREL.Config;
using IXRIREL.Utilities.common;
using IXRIREL.Utilities;
using System;
using System.Drawing;
using System.ComponentModel;
using System.IO;
using System.Windows.Forms;
using UdPluginApi;
using UdPluginApi.Events;
using ZalvaRel;
using ZalvaRel.Extensions;
using System.Collections.Generic;

namespace IXRIREL.CommandControl.PirCam
{
    public partial class PirCamDlg : Form, IPirCamView, IEventSource, IAsyncControlView
    {
        /// <summary>
        /// Action codes used in both directions: they tag requests passed to the operation delegate
        /// and identify replies in HandleIdentifiedValue and HandleBinaryPayload.
        /// </summary>
        private const int PepListAction = 3;
        private const int VideoAction = 5;
        private const int ImageAction = 6;
        private const int PictureAction = 8;
        private const int DownloadDoneAction = 9;
        private const int DownloadProgressAction = 11;
        private const int CancelDownloadAction = 12;
        private const int ReloadAction = 13;
        private const int ReloadProgressAction = 14;
        private const int HangoverAction = 15;
        private const int ActiveDownloadAction = 16;
        private const int ActiveDownloadProgressAction = 17;
        private const int PicturesDoneAction = 18;
        private const int MessageAction = 19;
        private const int EventLogAction = 20;

        private readonly UdPluginApi.Utilities.IUdFailureLog log;
        /// <summary>
        /// The ViewBinder's state-changed event triggers OnPirCamStatusLoad, and IEventSource
        /// handler registrations are forwarded to it.
        /// </summary>
        private readonly ViewBinder status;
        private PirCamView pirCameraView;
        /// <summary>
        /// A multicast delegate built by AddImageEncoder; invoking it returns only the result of
        /// the last subscribed encoder.
        /// </summary>
        private Func<Image, byte[]> getImageJpgBytes;
        /// <summary>
        /// Supplies the device id, device type and command id copied into every outgoing request,
        /// plus the delegate that sends it.
        /// </summary>
        private OperationRequest performOperationParameters;
        /// <summary>
        /// The picture last recorded by a picture or video selection; HandleBinaryPayload caches
        /// and shows incoming image bytes under it.
        /// </summary>
        private PictureData picture;
        private Func<DateTime, DateTime> convertToLocalTime;
        /// <summary>
        /// Each download-style operation replaces this with a new dialog, and reply handlers update
        /// or close only that latest one.
        /// </summary>
        private IViewActionSource activeDownloadProgressDlg;
        /// <summary>
        /// Set by the hangover operation; HangoverAction replies fill its parameters.
        /// </summary>
        private IProgressSource pantiltDlg;
        private IContainer components;
        /// <summary>
        /// Both lists are cleared and rebuilt by AddDevice on each PEB list reply; cams is keyed by
        /// PEB id.
        /// </summary>
        private readonly List<PEBData> peps = new List<PEBData>();
        private readonly Dictionary<int, CameraData[]> cams = new Dictionary<int, CameraData[]>();
        private readonly ImageCache imageCache = new ImageCache();

        internal PirCamDlg(UdPluginApi.Utilities.IUdFailureLog log, Func<DateTime, DateTime> convertToLocalTime)
        {
            this.log = log;
            this.convertToLocalTime = convertToLocalTime;
            this.InitializeComponent();
            this.status = new ViewBinder(this.log, this);
            this.status.AddStateChangedHandler(this.OnPirCamStatusLoad);
        }

        /// <summary>
        /// Identity-only keys into the form's EventHandlerList; the keys are static, but each form
        /// instance has its own handler list.
        /// </summary>
        private static readonly object viewSelectedEvent = new object();
        private static readonly object viewChangedEvent = new object();
        private static readonly object pictureReadyEvent = new object();
        private static readonly object errorEvent = new object();
        private static readonly object completedEvent = new object();
        private static readonly object progressEvent = new object();
        private static readonly object statusEvent = new object();

        void IEventSource.AddStateChangedHandler(EventHandler handler) => this.status.AddStateChangedHandler(handler);

        void IEventSource.RemoveStateChangedHandler(EventHandler handler) => this.status.RemoveStateChangedHandler(handler);

        void IEventSource.Start() => this.pirCameraView.ShowLoading();

        void IEventSource.Stop() => this.ShowDialog();

        void IEventSource.Refresh() => UiDispatcher.CenterOnParent(this, this.log);

        /// <summary>
        /// Every IPirCamView member routes its control work through InvokeIfRequired instead of
        /// touching controls directly.
        /// </summary>
        void IPirCamView.ShowLoading() => this.InvokeIfRequired(() => this.pirCameraView.ShowLoading());

        void IPirCamView.ShowMessage(int pebId, string name)
        {
            // The arguments are captured in a context object so that a parameterless method of
            // that object can be handed to InvokeIfRequired.
            var context = new PebLabelContext { owner = this, pebId = pebId, name = name };
            this.InvokeIfRequired(context.AddPeb);
        }

        void IPirCamView.ShowProgress(int pebId)
        {
            var context = new CameraRequestContext { owner = this, pebId = pebId };
            this.InvokeIfRequired(context.SelectPeb);
        }

        void IPirCamView.ShowMessageWithCode(int cameraId, string name, int pebId)
        {
            var context = new CameraLabelContext { owner = this, cameraId = cameraId, name = name, pebId = pebId };
            this.InvokeIfRequired(context.AddCamera);
        }

        void IPirCamView.ShowPicture(PictureData item)
        {
            var context = new PictureUpdateContext { owner = this, picture = item };
            this.InvokeIfRequired(context.AddPicture);
        }

        void IPirCamView.HideLoading() => this.InvokeIfRequired(() => this.pirCameraView.HideLoading());

        void IPirCamView.ShowImageWithData(Image thumbnail, PictureData item)
        {
            var context = new ImageUpdateContext { owner = this, image = thumbnail, picture = item };
            this.InvokeIfRequired(context.ShowImage);
        }

        void IPirCamView.ShowException(Exception e)
        {
            var context = new ExceptionContext { exception = e, owner = this };
            this.InvokeIfRequired(context.ShowError);
        }

        void IPirCamView.ShowLogItem(LiveEventLogItem item)
        {
            var context = new EventLogContext { owner = this, item = item };
            this.InvokeIfRequired(context.AddStatus);
        }

        IProgressSource IPirCamView.GetProgressSource()
        {
            // The dialog is created through InvokeIfRequired, then shown modally with this form as
            // owner by a fire-and-forget call. The reference is returned without waiting for the
            // dialog to close, so the caller can feed it values while it is on screen.
            InfoDialog dlg = null;
            this.InvokeIfRequired(() => { dlg = new InfoDialog(this.log); });
            ZalvaRel.Utilities.FireAndForget(this.log, ManifestStringTable.ResolveString(-1378811380), (x) => this.InvokeIfRequired(() => dlg.ShowDialog(this)), null);
            return dlg;
        }

        IViewActionSource IPirCamView.GetEventSource()
        {
            // Same pattern as GetProgressSource, but it yields the ProgressDialog that download
            // replies update and whose cancel button leads to
            // PerformOperationActiveDownloadCancel.
            ProgressDialog dlg = null;
            this.InvokeIfRequired(() => { dlg = new ProgressDialog(this.log); });
            ZalvaRel.Utilities.FireAndForget(this.log, ManifestStringTable.ResolveString(-1378811140), (x) => this.InvokeIfRequired(() => dlg.ShowDialog(this)), null);
            return dlg;
        }

        void IPirCamView.SetEnabledState(bool enabled) => this.InvokeIfRequired(() => this.pirCameraView.Enable(enabled));

        /// <summary>
        /// AddHandler combines with any handler already stored under the same key, so several
        /// subscribers can share one event.
        /// </summary>
        void IPirCamView.AddViewSelectedHandler(EventHandler<PirCamViewSelectionEventArgs> action) => this.Events.AddHandler(viewSelectedEvent, action);

        void IPirCamView.RemoveViewSelectedHandler(EventHandler<PirCamViewSelectionEventArgs> action) => this.Events.RemoveHandler(viewSelectedEvent, action);

        void IPirCamView.AddViewChangedHandler(EventHandler<PirCamViewSelectionEventArgs> action) => this.Events.AddHandler(viewChangedEvent, action);

        /// <summary>
        /// Each Add/Remove pair adds to or removes from its own event key.
        /// </summary>
        void IPirCamView.AddPictureReadyHandler(EventHandler<PirCamViewSelectionEventArgs> action) => this.Events.AddHandler(pictureReadyEvent, action);

        void IPirCamView.RemovePictureReadyHandler(EventHandler<PirCamViewSelectionEventArgs> action) => this.Events.RemoveHandler(pictureReadyEvent, action);

        void IPirCamView.AddErrorHandler(EventHandler<PirCamViewSelectionEventArgs> action) => this.Events.AddHandler(errorEvent, action);

        void IPirCamView.RemoveErrorHandler(EventHandler<PirCamViewSelectionEventArgs> action) => this.Events.RemoveHandler(errorEvent, action);

        void IPirCamView.AddCompletedHandler(EventHandler<PirCamViewSelectionEventArgs> action) => this.Events.AddHandler(completedEvent, action);

        void IPirCamView.RemoveCompletedHandler(EventHandler<PirCamViewSelectionEventArgs> action) => this.Events.RemoveHandler(completedEvent, action);

        void IPirCamView.AddProgressHandler(EventHandler<PirCamViewSelectionEventArgs> action) => this.Events.AddHandler(progressEvent, action);

        void IPirCamView.RemoveProgressHandler(EventHandler<PirCamViewSelectionEventArgs> action) => this.Events.RemoveHandler(progressEvent, action);

        void IPirCamView.AddStatusHandler(EventHandler<PirCamViewSelectionEventArgs> action) => this.Events.AddHandler(statusEvent, action);

        void IPirCamView.AddImageEncoder(Func<Image, byte[]> func) => this.getImageJpgBytes += func;

        void IPirCamView.RemoveImageEncoder(Func<Image, byte[]> func) => this.getImageJpgBytes -= func;

        /// <summary>
        /// A null image short-circuits to null, and with no encoder registered the null-conditional
        /// also yields null.
        /// </summary>
        private byte[] GetImageJpgBytes(Image image) => image == null ? null : this.getImageJpgBytes?.Invoke(image);

        /// <summary>
        /// Undoes the six registrations made in OnLoad before disposing the view, then drops all
        /// cached images.
        /// </summary>
        private void OnPirCamStatusLoad(object sender, EventArgs e)
        {
            this.pirCameraView.RemoveOnPictureSelected(this.ShowCachedPicture);
            this.pirCameraView.RemoveOnImageSelected(this.PerformOperationSelectImage);
            this.pirCameraView.RemoveOnVideoSelected(this.PerformOperationSelectVideo);
            this.pirCameraView.RemoveOnRefreshSelected(this.PerformOperationRefresh);
            this.pirCameraView.RemoveOnActiveDownloadSelected(this.PerformOperationActiveDownload);
            this.pirCameraView.RemoveOnHangoverSettingSelected(this.PerformOperationHangover);

            this.pirCameraView.Dispose();
            this.imageCache.Clear();
        }

        private void ShowCachedPicture(PirCamViewSelectionEventArgs args)
        {
            // Nothing is shown until a time converter has been supplied.
            if (this.convertToLocalTime == null) return;
            if (args.Picture == null) return;
            this.picture = args.Picture;
            // Only the cache is consulted. On a miss, both displays are cleared with nulls and
            // nothing is fetched from the device.
            var cachedImage = this.imageCache.TryGetCached(args.CameraId, this.picture);
            if (cachedImage == null)
            {
                ((IPirCamView)this).ShowPicture(null);
                ((IPirCamView)this).ShowImageWithData(null, null);
                return;
            }
            ((IPirCamView)this).ShowPicture(this.picture);
            ((IPirCamView)this).ShowImageWithData(cachedImage, this.picture);
        }

        private void PerformOperationSelectImage(PirCamViewSelectionEventArgs args)
        {
            var action = this.performOperationParameters.Action;
            if (action != null)
            {
                // Sends PictureAction with the PEB and camera ids; the PictureAction reply later
                // shows the picture's data with no image.
                action(this, new EventUdDevicePerformOperationParameters(this.performOperationParameters.DeviceIdentifier, this.performOperationParameters.DeviceType, this.performOperationParameters.CommandIdentifier, null, PictureAction, new object[] { args.PebId, args.CameraId }));

                // A progress dialog with a cancel option opens only for a positive camera id. For
                // example, CameraId 0 still sends the request but opens no dialog.
                if (args.CameraId > 0)
                {
                    this.activeDownloadProgressDlg = ((IPirCamView)this).GetEventSource();
                    this.activeDownloadProgressDlg.AddOnCancelSelected(this.PerformOperationActiveDownloadCancel);
                }
            }
        }

        /// <summary>
        /// Sends CancelDownloadAction with no parameters and then closes the current progress
        /// dialog. It does neither when no delegate is configured.
        /// </summary>
        private void PerformOperationActiveDownloadCancel(object sender, EventArgs e)
        {
            var action = this.performOperationParameters.Action;
            if (action != null)
            {
                action(this, new EventUdDevicePerformOperationParameters(this.performOperationParameters.DeviceIdentifier, this.performOperationParameters.DeviceType, this.performOperationParameters.CommandIdentifier, null, CancelDownloadAction, null));

                this.activeDownloadProgressDlg?.CloseDialog();
            }
        }

        private void PerformOperationSelectVideo(PirCamViewSelectionEventArgs args)
        {
            // Stored before sending so that a later ImageAction payload is cached under this
            // picture. args.Picture must not be null, because its Id, Size and Date are read
            // below.
            this.picture = args.Picture;
            var action = this.performOperationParameters.Action;
            if (action != null)
            {
                action(this, new EventUdDevicePerformOperationParameters(this.performOperationParameters.DeviceIdentifier, this.performOperationParameters.DeviceType, this.performOperationParameters.CommandIdentifier, null, VideoAction, new object[] { args.PebId, args.CameraId, args.Picture.Id, args.Picture.Size, args.Picture.Date }));

                this.activeDownloadProgressDlg = ((IPirCamView)this).GetEventSource();
                this.activeDownloadProgressDlg.AddOnCancelSelected(this.PerformOperationActiveDownloadCancel);
            }
        }

        /// <summary>
        /// Requests a reload for one camera; ReloadProgressAction replies then advance the progress
        /// dialog opened here.
        /// </summary>
        private void PerformOperationRefresh(PirCamViewSelectionEventArgs args)
        {
            var action = this.performOperationParameters.Action;
            if (action != null)
            {
                action(this, new EventUdDevicePerformOperationParameters(this.performOperationParameters.DeviceIdentifier, this.performOperationParameters.DeviceType, this.performOperationParameters.CommandIdentifier, null, ReloadAction, new object[] { args.PebId, args.CameraId }));

                this.activeDownloadProgressDlg = ((IPirCamView)this).GetEventSource();
                this.activeDownloadProgressDlg.AddOnCancelSelected(this.PerformOperationActiveDownloadCancel);
            }
        }

        private void PerformOperationActiveDownload(PirCamViewSelectionEventArgs args)
        {
            var action = this.performOperationParameters.Action;
            if (action != null)
            {
                action(this, new EventUdDevicePerformOperationParameters(this.performOperationParameters.DeviceIdentifier, this.performOperationParameters.DeviceType, this.performOperationParameters.CommandIdentifier, null, ActiveDownloadAction, new object[] { args.PebId }));

                this.activeDownloadProgressDlg = ((IPirCamView)this).GetEventSource();
                this.activeDownloadProgressDlg.AddOnCancelSelected(this.PerformOperationActiveDownloadCancel);
            }
        }

        /// <summary>
        /// Unlike the other operations, this opens an InfoDialog progress source rather than a
        /// cancellable progress dialog.
        /// </summary>
        private void PerformOperationHangover(PirCamViewSelectionEventArgs args)
        {
            var action = this.performOperationParameters.Action;
            if (action != null)
            {
                action(this, new EventUdDevicePerformOperationParameters(this.performOperationParameters.DeviceIdentifier, this.performOperationParameters.DeviceType, this.performOperationParameters.CommandIdentifier, null, HangoverAction, new object[] { args.PebId }));

                this.pantiltDlg = ((IPirCamView)this).GetProgressSource();
            }
        }

        /// <summary>
        /// The cast yields null when no handler is stored under the key, so raising an event with
        /// no subscribers does nothing.
        /// </summary>
        private void RaiseSelectionEvent(object key, PirCamViewSelectionEventArgs args)
        {
            var handler = this.Events[key] as EventHandler<PirCamViewSelectionEventArgs>;
            handler?.Invoke(this, args);
        }

        OperationRequest IAsyncControlView.GetAction()
        {
            return this.performOperationParameters;
        }

        void IAsyncControlView.SetAction(OperationRequest value)
        {
            this.performOperationParameters = value;
        }

        /// <summary>
        /// This view ignores these generic IAsyncControlView inputs; its data arrives through
        /// HandleIdentifiedValue, HandleBinaryPayload and HandleObject.
        /// </summary>
        void IAsyncControlView.HandleDataArray(object[] values) { }

        void IAsyncControlView.ResetFields() { }

        void IAsyncControlView.CloseView() => this.InvokeIfRequired(() => this.Close());

        /// <summary>
        /// The device state is ignored. Any state update asks for the PEB list by passing the
        /// GetPEPs command as sender, which OnButtonClicked turns into its integer action code.
        /// </summary>
        void IAsyncControlView.SetOperationState(int deviceState) => ((IAsyncControlView)this).OnButtonClicked(PirCamCommand.GetPEPs, null);

        void IAsyncControlView.ClearState() { }

        void IAsyncControlView.HandleShortValue(short value) { }

        void IAsyncControlView.ResetForm() { }

        void IAsyncControlView.ResetToIdentifier(int identifier) { }

        /// <summary>
        /// Must run before any operation is sent: every PerformOperation method does nothing while
        /// the stored delegate is null.
        /// </summary>
        void IAsyncControlView.ConfigureAction(int deviceIdentifier, int deviceType, int commandIdentifier, EventHandler<EventUdDevicePerformOperationParameters> action)
        {
            ((IAsyncControlView)this).SetAction(new OperationRequest(deviceIdentifier, deviceType, commandIdentifier, action));
        }

        void IAsyncControlView.HandleBinaryPayload(int action, object[] parameters, byte[] txData)
        {
            // Only image data is handled here; payloads tagged with any other action are dropped.
            if (action == ImageAction)
            {
                MemoryStream stream = null;
                try
                {
                    // The stream is kept open rather than disposed, because an Image created by
                    // Image.FromStream needs its source stream for as long as the image is in use.
                    stream = new MemoryStream(txData);
                    Image image = Image.FromStream(stream);
                    // The raw bytes stay on the image in Tag alongside the decoded bitmap.
                    image.Tag = txData;
                    // If no picture has been selected, reading this.picture.CameraId throws, and
                    // the exception is logged and rethrown like a decoding failure.
                    this.imageCache.StoreImage(this.picture.CameraId, image, this.picture);
                    ((IPirCamView)this).ShowImageWithData(image, this.picture);
                    ((IPirCamView)this).ShowPicture(this.picture);
                }
                catch (Exception ex)
                {
                    // The failure is logged only when logging is on, and the bare throw keeps the
                    // original stack trace.
                    if (this.log.LogOn)
                        this.log.Write(string.Format(ManifestStringTable.ResolveString(-1378811156), action, parameters, txData, ex));
                    throw;
                }
                finally
                {
                    // Runs on success and failure alike, so the progress dialog never stays open
                    // after a payload.
                    this.activeDownloadProgressDlg?.CloseDialog();
                }
            }
        }

        void IAsyncControlView.HandleObject(object value)
        {
            // The as cast turns any non-delegate value into null, which switches off
            // ShowCachedPicture until a valid converter is supplied.
            this.convertToLocalTime = value as Func<DateTime, DateTime>;
        }

        void IAsyncControlView.ShowOwnerDialog(IWin32Window owner)
        {
            this.InvokeIfRequired(() =>
            {
                // The visibility check avoids calling ShowDialog on a form that is already
                // showing, which Windows Forms rejects with an exception.
                if (!this.Visible)
                    this.ShowDialog(owner);
            });
        }

        void IAsyncControlView.HandleIdentifiedValue(int columnId, object Result)
        {
            // A Result that is not an object array leaves args null; the cases that index args
            // would then throw.
            object[] args = Result as object[];
            switch (columnId)
            {
                // Rebuilds the lists, then emits each PEB followed by its cameras. The first PEB
                // is selected and controls are enabled only when at least one PEB arrived.
                case PepListAction:
                    ((IPirCamView)this).ShowLoading();
                    this.AddDevice(args);
                    foreach (var ped in this.peps)
                    {
                        ((IPirCamView)this).ShowMessage(ped.Id, ped.Name);
                        if (this.cams.TryGetValue(ped.Id, out var array))
                            foreach (var cam in array)
                                ((IPirCamView)this).ShowMessageWithCode(cam.Id, cam.Name, ped.Id);
                    }
                    if (this.peps.Count > 0)
                    {
                        ((IPirCamView)this).ShowProgress(this.peps[0].Id);
                        ((IPirCamView)this).SetEnabledState(true);
                    }
                    break;
                case PictureAction:
                    ((IPirCamView)this).ShowImageWithData(null, new PictureData((int)args[0], (int)args[1], (DateTime)args[2], (int)args[3], (int)args[4], (int)args[5], (int)args[6]));
                    break;
                case ImageAction:
                case DownloadDoneAction:
                case CancelDownloadAction:
                    if (this.activeDownloadProgressDlg != null)
                        this.activeDownloadProgressDlg.CloseDialog();
                    break;
                // Marks the end of a picture listing, so the loading indicator is hidden as well
                // as the progress dialog being closed.
                case PicturesDoneAction:
                    if (this.activeDownloadProgressDlg != null)
                        this.activeDownloadProgressDlg.CloseDialog();
                    ((IPirCamView)this).HideLoading();
                    break;
                case DownloadProgressAction:
                case ReloadProgressAction:
                case ActiveDownloadProgressAction:
                    if (this.activeDownloadProgressDlg != null)
                        this.activeDownloadProgressDlg.SetProgress((int)args[0]);
                    break;
                case HangoverAction:
                    if (this.pantiltDlg != null)
                        this.pantiltDlg.SetDialogParameters((int)args[0], (int)args[1], (int)args[2]);
                    break;
                case MessageAction:
                    if (this.activeDownloadProgressDlg != null)
                        this.activeDownloadProgressDlg.CloseDialog();
                    // The progress dialog is closed even when the message is null; only the
                    // message box is skipped.
                    if (args[0] == null) return;
                    MessageBox.Show(args[0].ToString(), UiResources.ResourceText49(), MessageBoxButtons.OK, MessageBoxIcon.Hand);
                    break;
                case EventLogAction:
                    // Expects nine elements; the nullable casts accept either a boxed value or
                    // null for area and details.
                    var eventLogItem = new LiveEventLogItem((DateTime)args[0], (int)args[1], (int)args[2], (int)args[3], (int)args[4], (int)args[5], (string)args[6], (int?)args[7], (long?)args[8]);
                    ((IPirCamView)this).ShowLogItem(eventLogItem);
                    break;
                default:
                    break;
            }
        }

        void IAsyncControlView.OnButtonClicked(object sender, EventArgs e)
        {
            // The sender must be a PirCamCommand; any other object makes the cast throw. Its
            // integer value is sent as the action, with no parameters.
            var action = ((PirCamCommand)sender);
            if (this.performOperationParameters.Action != null)
            {
                if (this.performOperationParameters.Action != null)
                    this.performOperationParameters.Action(this, new EventUdDevicePerformOperationParameters(this.performOperationParameters.DeviceIdentifier, this.performOperationParameters.DeviceType, this.performOperationParameters.CommandIdentifier, null, (int)action, null));
            }
        }

        /// <summary>
        /// Parses a flat array in which the marker string, followed by an id and a name, opens a
        /// PEB, and each other pair is a camera id and name for the latest PEB. For example,
        /// [marker, 7, "A", 1, "c1", 2, "c2", marker, 9, "B"] gives PEBs 7 and 9, with cams[7] =
        /// {c1, c2} and cams[9] empty. A repeated PEB id makes Dictionary.Add throw.
        /// </summary>
        private void AddDevice(object[] args)
        {
            this.peps.Clear();
            this.cams.Clear();

            var camList = new List<CameraData>();
            int pepId = 0;
            for (int indx = 0; indx < args.Length; indx++)
            {
                if (args[indx].Equals(ManifestStringTable.ResolveString(-1378811322)))
                {
                    // A PEB's cameras are stored only when the next marker or the end of the array
                    // is reached.
                    if (pepId > 0)
                    {
                        this.cams.Add(pepId, camList.ToArray());
                        camList.Clear();
                    }
                    this.peps.Add(new PEBData((int)args[indx + 1], (string)args[indx + 2]));
                    pepId = (int)args[indx + 1];
                    // Together with the loop increment, this skips the id and name just consumed.
                    indx += 2;
                }
                else
                {
                    camList.Add(new CameraData((int)args[indx], (string)args[indx + 1]));
                    indx += 1;
                }
            }
            if (pepId > 0)
                this.cams.Add(pepId, camList.ToArray());
        }

        /// <summary>
        /// Sends a service action with an empty parameter array rather than null, and does nothing
        /// if no delegate is configured.
        /// </summary>
        private void PerformOperationNotIdle(ServiceActions serviceAction)
        {
            var action = this.performOperationParameters.Action;
            if (action != null)
                action(this, new EventUdDevicePerformOperationParameters(this.performOperationParameters.DeviceIdentifier, this.performOperationParameters.DeviceType, this.performOperationParameters.CommandIdentifier, null, (int)serviceAction, Array.Empty<object>()));
        }

        private void OnFormClosed(object sender, FormClosedEventArgs e) 
        {
            this.PerformOperationNotIdle(ServiceActions.Close);
        }

        private void OnLoad(object sender, EventArgs e)
        {
            // Built on load, so convertToLocalTime must already be set by the constructor or HandleObject or a null
            // converter is passed on.
            this.pirCameraView = new PirCamView(this.log, this.GetImageJpgBytes);
            this.pirCameraView.AddConvertToLocalHandler(this.convertToLocalTime);
            this.pirCameraView.AddOnPictureSelected(this.ShowCachedPicture);
            this.pirCameraView.AddOnImageSelected(this.PerformOperationSelectImage);
            this.pirCameraView.AddOnVideoSelected(this.PerformOperationSelectVideo);
            this.pirCameraView.AddOnRefreshSelected(this.PerformOperationRefresh);
            this.pirCameraView.AddOnActiveDownloadSelected(this.PerformOperationActiveDownload);
            this.pirCameraView.AddOnHangoverSettingSelected(this.PerformOperationHangover);
                        
            this.Text = CultureResources.GetString("s_PirCam");
            this.Controls.Add(this.pirCameraView);
            // Fill docking makes the view take the form's whole client area.
            this.pirCameraView.Dock = DockStyle.Fill;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (this.components != null))
                this.components.Dispose();
            base.Dispose(disposing);
        }

        /// <summary>
        /// Wires the Load and FormClosed handlers that create the view and send the close service
        /// action.
        /// </summary>
        private void InitializeComponent()
        {
            SuspendLayout();
            AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            AutoScaleMode = AutoScaleMode.Font;
            ClientSize = new System.Drawing.Size(785, 758);
            Margin = new Padding(2);
            Name = "PirCamDlg";
            StartPosition = FormStartPosition.CenterParent;
            FormClosed += new FormClosedEventHandler(this.OnFormClosed);
            Load += new System.EventHandler(this.OnLoad);
            ResumeLayout(false);
        }

        private sealed partial class PebLabelContext
        {
            /// <summary>
            /// Each context object carries the dialog plus the call's arguments for its method run
            /// through InvokeIfRequired.
            /// </summary>
            public PirCamDlg owner;
            public int pebId;
            public string name;
        }

        private sealed partial class CameraRequestContext
        {
            public PirCamDlg owner;
            public int pebId;
        }

        private sealed partial class CameraLabelContext
        {
            public PirCamDlg owner;
            public int cameraId;
            public string name;
            public int pebId;
        }

        private sealed partial class ImageUpdateContext
        {
            public PirCamDlg owner;
            public Image image;
            public PictureData picture;
        }

        private sealed partial class PictureUpdateContext
        {
            public PirCamDlg owner;
            public PictureData picture;
        }

        private sealed partial class ExceptionContext
        {
            public Exception exception;
            public PirCamDlg owner;
        }

        private sealed partial class EventLogContext
        {
            public PirCamDlg owner;
            public LiveEventLogItem item;
        }
    }
}
