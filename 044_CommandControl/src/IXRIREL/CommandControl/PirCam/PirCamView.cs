using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using IXRIREL.Utilities.common;
using UdPluginApi.Utilities;

namespace IXRIREL.CommandControl.PirCam
{
    /// <summary>
    /// The camera view inside PirCamDlg: the panel's picture expansion boards, their cameras and
    /// pictures as lists, the picture shown, the camera's status lines, a loading note and the
    /// buttons whose selections (the selected board, camera and picture) the dialog turns into panel
    /// operations (picture, image, video, refresh, active download, hangover setting). Written from
    /// PirCamDlg's calls in its plainest form; the control was not in the tree.
    /// </summary>
    internal sealed class PirCamView : UserControl
    {
        private readonly IUdFailureLog log;
        private readonly Func<Image, byte[]> imageEncoder;
        private readonly Label loadingLabel = new Label { Dock = DockStyle.Top, Visible = false, Text = "..." };
        private readonly FlowLayoutPanel buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, AutoSize = true };
        private readonly PictureBox picture = new PictureBox { Dock = DockStyle.Fill, SizeMode = PictureBoxSizeMode.Zoom };
        private readonly ListBox pebList = new ListBox { Dock = DockStyle.Left };
        private readonly ListBox cameraList = new ListBox { Dock = DockStyle.Left };
        private readonly ListBox pictureList = new ListBox { Dock = DockStyle.Left };
        private readonly ListBox statusList = new ListBox { Dock = DockStyle.Bottom, Height = 80 };
        private Func<DateTime, DateTime> convertToLocal;
        private Action<PirCamViewSelectionEventArgs> pictureSelected;
        private Action<PirCamViewSelectionEventArgs> imageSelected;
        private Action<PirCamViewSelectionEventArgs> videoSelected;
        private Action<PirCamViewSelectionEventArgs> refreshSelected;
        private Action<PirCamViewSelectionEventArgs> activeDownloadSelected;
        private Action<PirCamViewSelectionEventArgs> hangoverSettingSelected;

        internal PirCamView(IUdFailureLog log, Func<Image, byte[]> imageEncoder)
        {
            this.log = log;
            this.imageEncoder = imageEncoder;
            AddButton("Picture", () => pictureSelected);
            AddButton("Image", () => imageSelected);
            AddButton("Video", () => videoSelected);
            AddButton("Refresh", () => refreshSelected);
            AddButton("Active download", () => activeDownloadSelected);
            AddButton("Hangover", () => hangoverSettingSelected);
            Controls.Add(picture);
            Controls.Add(pictureList);
            Controls.Add(cameraList);
            Controls.Add(pebList);
            Controls.Add(statusList);
            Controls.Add(loadingLabel);
            Controls.Add(buttons);
            pictureList.SelectedIndexChanged += (sender, e) => pictureSelected?.Invoke(CreateSelection());
        }

        private PirCamViewSelectionEventArgs CreateSelection()
        {
            var peb = pebList.SelectedItem as Entry;
            var camera = cameraList.SelectedItem as Entry;
            return new PirCamViewSelectionEventArgs(peb == null ? 0 : peb.Id, camera == null ? 0 : camera.Id, pictureList.SelectedItem as PictureData);
        }

        /// <summary>
        /// A board, or a camera of a board, as a list item.
        /// </summary>
        private sealed class Entry
        {
            internal int Id;
            internal int PebId;
            internal string Name;

            public override string ToString() => Name;
        }

        internal void AddPeb(int pebId, string name) => pebList.Items.Add(new Entry { Id = pebId, PebId = pebId, Name = name });

        internal void SelectPeb(int pebId)
        {
            foreach (Entry entry in pebList.Items)
            {
                if (entry.Id == pebId)
                {
                    pebList.SelectedItem = entry;
                }
            }
        }

        internal void AddCamera(int cameraId, string name, int pebId) => cameraList.Items.Add(new Entry { Id = cameraId, PebId = pebId, Name = name });

        internal void AddPicture(PictureData item)
        {
            if (item == null)
                pictureList.Items.Clear();
            else if (!pictureList.Items.Cast<PictureData>().Any(listed => listed.Id == item.Id && listed.CameraId == item.CameraId))
                pictureList.Items.Add(item);
        }

        /// <summary>
        /// Shows the image; its picture entry (the controller reports each entry without an image)
        /// is listed, once.
        /// </summary>
        internal void ShowImage(Image image, PictureData item)
        {
            picture.Image = image;
            if (item != null)
                AddPicture(item);
        }

        internal void AddStatus(string text) => statusList.Items.Add(text);

        private void AddButton(string text, Func<Action<PirCamViewSelectionEventArgs>> handler)
        {
            var button = new Button { Text = text, AutoSize = true };
            button.Click += (sender, e) => handler()?.Invoke(CreateSelection());
            buttons.Controls.Add(button);
        }

        internal void ShowLoading() => loadingLabel.Visible = true;

        internal void HideLoading() => loadingLabel.Visible = false;

        internal void Enable(bool enabled) => buttons.Enabled = enabled;

        internal void AddConvertToLocalHandler(Func<DateTime, DateTime> handler) => convertToLocal += handler;

        internal void AddOnPictureSelected(Action<PirCamViewSelectionEventArgs> handler) => pictureSelected += handler;

        internal void RemoveOnPictureSelected(Action<PirCamViewSelectionEventArgs> handler) => pictureSelected -= handler;

        internal void AddOnImageSelected(Action<PirCamViewSelectionEventArgs> handler) => imageSelected += handler;

        internal void RemoveOnImageSelected(Action<PirCamViewSelectionEventArgs> handler) => imageSelected -= handler;

        internal void AddOnVideoSelected(Action<PirCamViewSelectionEventArgs> handler) => videoSelected += handler;

        internal void RemoveOnVideoSelected(Action<PirCamViewSelectionEventArgs> handler) => videoSelected -= handler;

        internal void AddOnRefreshSelected(Action<PirCamViewSelectionEventArgs> handler) => refreshSelected += handler;

        internal void RemoveOnRefreshSelected(Action<PirCamViewSelectionEventArgs> handler) => refreshSelected -= handler;

        internal void AddOnActiveDownloadSelected(Action<PirCamViewSelectionEventArgs> handler) => activeDownloadSelected += handler;

        internal void RemoveOnActiveDownloadSelected(Action<PirCamViewSelectionEventArgs> handler) => activeDownloadSelected -= handler;

        internal void AddOnHangoverSettingSelected(Action<PirCamViewSelectionEventArgs> handler) => hangoverSettingSelected += handler;

        internal void RemoveOnHangoverSettingSelected(Action<PirCamViewSelectionEventArgs> handler) => hangoverSettingSelected -= handler;
    }

    /// <summary>
    /// Ties PirCamDlg's view to the dialog's lifetime: its state-changed handlers run when the
    /// dialog closes. (Written from PirCamDlg's calls; the class was not in the tree.)
    /// </summary>
    internal sealed class ViewBinder
    {
        private readonly IUdFailureLog log;
        private EventHandler stateChanged;

        internal ViewBinder(IUdFailureLog log, Form owner)
        {
            this.log = log;
            owner.FormClosed += (sender, e) => stateChanged?.Invoke(owner, EventArgs.Empty);
        }

        internal void AddStateChangedHandler(EventHandler handler) => stateChanged += handler;

        internal void RemoveStateChangedHandler(EventHandler handler) => stateChanged -= handler;
    }
}

namespace IXRIREL.CommandControl.PirCam
{
    /// <summary>
    /// The methods of PirCamDlg's closure classes that the dialog calls but the file doesn't hold
    /// (written from their callers): each passes its values to the camera view.
    /// </summary>
    public partial class PirCamDlg
    {
        private sealed partial class PebLabelContext
        {
            internal void AddPeb() => owner.pirCameraView.AddPeb(pebId, name);
        }

        private sealed partial class CameraRequestContext
        {
            internal void SelectPeb() => owner.pirCameraView.SelectPeb(pebId);
        }

        private sealed partial class CameraLabelContext
        {
            internal void AddCamera() => owner.pirCameraView.AddCamera(cameraId, name, pebId);
        }

        private sealed partial class ImageUpdateContext
        {
            internal void ShowImage() => owner.pirCameraView.ShowImage(image, picture);
        }

        private sealed partial class PictureUpdateContext
        {
            internal void AddPicture() => owner.pirCameraView.AddPicture(picture);
        }

        private sealed partial class ExceptionContext
        {
            internal void ShowError() => owner.pirCameraView.AddStatus(exception.Message);
        }

        private sealed partial class EventLogContext
        {
            internal void AddStatus() => owner.pirCameraView.AddStatus(item.ToString());
        }
    }
}

/// <summary>
/// The progress window of a PIR camera download (PirCamDlg.GetEventSource): a bar, a caption and a
/// cancel button. (Written from PirCamDlg's calls; the form was not in the tree.)
/// </summary>
internal sealed class ProgressDialog : System.Windows.Forms.Form, IViewActionSource
{
    private readonly UdPluginApi.Utilities.IUdFailureLog failureLog;
    private readonly System.Windows.Forms.ProgressBar bar = new System.Windows.Forms.ProgressBar { Dock = System.Windows.Forms.DockStyle.Top };
    private readonly System.Windows.Forms.Button cancel = new System.Windows.Forms.Button { Text = "Cancel", Dock = System.Windows.Forms.DockStyle.Bottom };
    private System.EventHandler action;

    internal ProgressDialog(UdPluginApi.Utilities.IUdFailureLog failureLog)
    {
        this.failureLog = failureLog;
        Width = 300;
        Height = 120;
        Controls.Add(bar);
        Controls.Add(cancel);
    }

    void IViewActionSource.AddActionHandler(System.EventHandler handler) => action += handler;

    void IViewActionSource.RemoveActionHandler(System.EventHandler handler) => action -= handler;

    void IViewActionSource.SetActionText(string text) => UiDispatcher.Invoke(this, failureLog, () => Text = text);

    void IViewActionSource.SetActionValue(int value) => ((IViewActionSource)this).SetProgress(value);

    void IViewActionSource.RaiseAction() => action?.Invoke(this, System.EventArgs.Empty);

    void IViewActionSource.AddOnCancelSelected(System.EventHandler handler) => cancel.Click += handler;

    void IViewActionSource.CloseDialog() => UiDispatcher.Invoke(this, failureLog, Close);

    void IViewActionSource.SetProgress(int percent) => UiDispatcher.Invoke(this, failureLog, () => bar.Value = System.Math.Max(bar.Minimum, System.Math.Min(bar.Maximum, percent)));
}
