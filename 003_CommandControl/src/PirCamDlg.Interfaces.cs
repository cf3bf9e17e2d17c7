// Joined from IXRIREL's command and control (044 IPirCamView.cs, IEventSource.cs, IViewActionSource.cs, IProgressSource.cs):
// the PIR camera window's interfaces (PirCamDlg, its progress and info dialogs).
using System;
using System.Drawing;
using BraleNix.CommandControl.PirCam;

/// <summary>
/// PIR camera view.
/// </summary>
internal interface IPirCamView : IEventSource
{
    /// <summary>
    /// Add and remove pairs must get the same delegate instance, otherwise removal has no effect.
    /// </summary>
    void AddViewSelectedHandler(EventHandler<PirCamViewSelectionEventArgs> handler);

    void RemoveViewSelectedHandler(EventHandler<PirCamViewSelectionEventArgs> handler);

    /// <summary>
    /// Unlike the other events, view changed and status handlers have no remove method here.
    /// </summary>
    void AddViewChangedHandler(EventHandler<PirCamViewSelectionEventArgs> handler);

    void AddPictureReadyHandler(EventHandler<PirCamViewSelectionEventArgs> handler);

    void RemovePictureReadyHandler(EventHandler<PirCamViewSelectionEventArgs> handler);

    void AddErrorHandler(EventHandler<PirCamViewSelectionEventArgs> handler);

    void RemoveErrorHandler(EventHandler<PirCamViewSelectionEventArgs> handler);

    void AddCompletedHandler(EventHandler<PirCamViewSelectionEventArgs> handler);

    void RemoveCompletedHandler(EventHandler<PirCamViewSelectionEventArgs> handler);

    void AddProgressHandler(EventHandler<PirCamViewSelectionEventArgs> handler);

    void RemoveProgressHandler(EventHandler<PirCamViewSelectionEventArgs> handler);

    void AddStatusHandler(EventHandler<PirCamViewSelectionEventArgs> handler);

    /// <summary>
    /// Encoders turn an image into bytes; removal needs the same delegate instance.
    /// </summary>
    void AddImageEncoder(Func<Image, byte[]> encoder);

    void RemoveImageEncoder(Func<Image, byte[]> encoder);

    /// <summary>
    /// ShowLoading and HideLoading are expected to be called as a pair.
    /// </summary>
    void ShowLoading();

    void ShowMessage(int code, string message);

    /// <summary>
    /// The detail value comes with the message and code.
    /// </summary>
    void ShowMessageWithCode(int code, string message, int detail);

    void ShowProgress(int progress);

    void ShowPicture(BraleNix.Utilities.common.PictureData picture);

    void HideLoading();

    /// <summary>
    /// Shows an image that is already decoded together with its picture record.
    /// </summary>
    void ShowImageWithData(Image image, BraleNix.Utilities.common.PictureData picture);

    void ShowException(Exception exception);

    void ShowLogItem(BraleNix.CommandControl.LiveEventLogItem item);

    /// <summary>
    /// Progress reported here drives the view's progress display.
    /// </summary>
    IProgressSource GetProgressSource();

    IViewActionSource GetEventSource();

    /// <summary>
    /// False disables the view's controls while an operation runs.
    /// </summary>
    void SetEnabledState(bool enabled);
}


/// <summary>
/// Source of state change events that can be started and stopped.
/// </summary>
internal interface IEventSource
{
    /// <summary>
    /// Handlers added here are called when the source's state changes.
    /// </summary>
    void AddStateChangedHandler(EventHandler handler);

    void RemoveStateChangedHandler(EventHandler handler);

    /// <summary>
    /// Start and Stop control whether state change events are raised.
    /// </summary>
    void Start();

    void Stop();

    void Refresh();
}


/// <summary>
/// Source of view actions.
/// </summary>
internal interface IViewActionSource
{
    /// <summary>
    /// Handlers run when RaiseAction is called.
    /// </summary>
    void AddActionHandler(EventHandler handler);

    void RemoveActionHandler(EventHandler handler);

    void SetActionText(string text);

    /// <summary>
    /// Numeric value attached to the next raised action.
    /// </summary>
    void SetActionValue(int value);

    void RaiseAction();

    // PirCamDlg's progress dialog (ProgressDialog): its cancel button, closing and progress.
    void AddOnCancelSelected(EventHandler handler);

    void CloseDialog();

    void SetProgress(int percent);
}


/// <summary>
/// Source of progress notifications.
/// </summary>
internal interface IProgressSource
{
    /// <summary>
    /// Handlers are called when the dialog closes.
    /// </summary>
    void AddProgressChangedHandler(EventHandler handler);

    void RemoveProgressChangedHandler(EventHandler handler);

    /// <summary>
    /// The three values the dialog shows (InfoDialog: offset, unique and parent id).
    /// </summary>
    void SetDialogParameters(int offsetUniqueId, int uniqueId, int parentUniqueId);

    void CloseDialog();
}
