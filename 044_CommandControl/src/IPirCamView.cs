/*
 * Contract for the PIR camera view. On top of IEventSource's state-change handlers and Start, Stop
 * and Refresh, it registers handlers for selection, change, picture, error, completion, progress
 * and status events, each typed with PirCamViewSelectionEventArgs. Show and Hide methods push
 * results, messages and pictures into the view, and SetEnabledState toggles it.
 */
using System;
using System.Drawing;
using IXRIREL.CommandControl.PirCam;

/// <summary>
/// PIR camera view.
/// </summary>
internal interface IPirCamView : IEventSource
{
    void AddViewSelectedHandler(EventHandler<PirCamViewSelectionEventArgs> handler);

    void RemoveViewSelectedHandler(EventHandler<PirCamViewSelectionEventArgs> handler);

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
    /// Encoders convert an Image to a byte array; they are added and removed by delegate, like the
    /// event handlers.
    /// </summary>
    void AddImageEncoder(Func<Image, byte[]> encoder);

    void RemoveImageEncoder(Func<Image, byte[]> encoder);

    void ShowLoading();

    void ShowMessage(int code, string message);

    /// <summary>
    /// Takes the same code and message as ShowMessage, plus one extra integer detail argument.
    /// </summary>
    void ShowMessageWithCode(int code, string message, int detail);

    void ShowProgress(int progress);

    void ShowPicture(IXRIREL.Utilities.common.PictureData picture);

    void HideLoading();

    void ShowImageWithData(Image image, IXRIREL.Utilities.common.PictureData picture);

    void ShowException(Exception exception);

    void ShowLogItem(IXRIREL.CommandControl.LiveEventLogItem item);

    IProgressSource GetProgressSource();

    IViewActionSource GetEventSource();

    void SetEnabledState(bool enabled);
}
