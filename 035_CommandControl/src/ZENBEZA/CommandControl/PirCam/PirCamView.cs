using System;
using System.Drawing;
using System.Windows.Forms;
using UdPluginApi.Utilities;
using ZENBEZA.Utilities.common;

namespace ZENBEZA.CommandControl.PirCam
{
    /// <summary>
    /// The camera view inside PirCamDlg: the panel's picture expansion boards, their cameras and
    /// pictures as lists, the picture shown, the live events and errors, and the buttons whose
    /// selections (the selected board, camera and picture) the dialog turns into panel operations
    /// (the picture list, a picture's image, a picture taken now, and the detail view). Written from
    /// PirCamDlg's calls in its plainest form, as IXRIREL's (044) is; the control was not in the tree.
    /// </summary>
    internal sealed class PirCamView : UserControl
    {
        private readonly IUdFailureLog log;
        private readonly Func<Image, byte[]> imageEncoder;
        private readonly FlowLayoutPanel buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, AutoSize = true };
        private readonly PictureBox picture = new PictureBox { Dock = DockStyle.Fill, SizeMode = PictureBoxSizeMode.Zoom };
        private readonly ListBox pebList = new ListBox { Dock = DockStyle.Left };
        private readonly ListBox cameraList = new ListBox { Dock = DockStyle.Left };
        private readonly ListBox pictureList = new ListBox { Dock = DockStyle.Left };
        private readonly ListBox statusList = new ListBox { Dock = DockStyle.Bottom, Height = 80 };
        private Func<DateTime, DateTime> toLocalTime;
        private Action<PirCamViewSelectionEventArgs> selectionChanged;
        private Action<PirCamViewSelectionEventArgs> imageDataRequested;
        private Action<PirCamViewSelectionEventArgs> pictureRequested;
        private Action<PirCamViewSelectionEventArgs> detailPictureClosed;
        private Action<PirCamViewSelectionEventArgs> detailPictureViewed;
        private Action<PirCamViewSelectionEventArgs> detailPictureRequested;

        internal PirCamView(IUdFailureLog log, Func<Image, byte[]> imageEncoder)
        {
            this.log = log;
            this.imageEncoder = imageEncoder;
            AddButton("Pictures", () => imageDataRequested);
            AddButton("Take picture", () => pictureRequested);
            AddButton("Detail", () => detailPictureViewed);
            AddButton("Picture data", () => detailPictureRequested);
            AddButton("Close detail", () => detailPictureClosed);
            Controls.Add(picture);
            Controls.Add(pictureList);
            Controls.Add(cameraList);
            Controls.Add(pebList);
            Controls.Add(statusList);
            Controls.Add(buttons);
            pictureList.SelectedIndexChanged += (sender, e) => selectionChanged?.Invoke(CreateSelection());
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

        private void AddButton(string text, Func<Action<PirCamViewSelectionEventArgs>> handler)
        {
            var button = new Button { Text = text, AutoSize = true };
            button.Click += (sender, e) => handler()?.Invoke(CreateSelection());
            buttons.Controls.Add(button);
        }

        internal void SetToLocalTime(Func<DateTime, DateTime> value) => toLocalTime = value;

        internal void EnableNodeTree() => Enabled = true;

        internal void DisableNodeTree() => Enabled = false;

        internal void EnableNodeSelection(bool enabled) => buttons.Enabled = enabled;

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

        internal void AddPebCamera(int cameraId, string name, int pebId) => cameraList.Items.Add(new Entry { Id = cameraId, PebId = pebId, Name = name });

        internal void SelectPicture(PictureData item)
        {
            if (item == null)
                pictureList.Items.Clear();
            else if (!pictureList.Items.Contains(item))
                pictureList.Items.Add(item);
        }

        /// <summary>
        /// Shows a picture; no image (a picture not loaded) clears the one shown.
        /// </summary>
        internal void AddPicture(Image image, PictureData item)
        {
            picture.Image = image;
            if (item != null && !pictureList.Items.Contains(item))
                pictureList.Items.Add(item);
        }

        internal void ShowError(Exception exception) => statusList.Items.Add(exception.Message);

        internal void AddLiveEvent(LiveEventLogItem item) => statusList.Items.Add(item.ToString());

        internal void SubscribeToViewSelectionChanged(Action<PirCamViewSelectionEventArgs> handler) => selectionChanged += handler;

        internal void UnsubscribeFromViewSelectionChanged(Action<PirCamViewSelectionEventArgs> handler) => selectionChanged -= handler;

        internal void SubscribeToImageDataRequest(Action<PirCamViewSelectionEventArgs> handler) => imageDataRequested += handler;

        internal void UnsubscribeFromImageDataRequest(Action<PirCamViewSelectionEventArgs> handler) => imageDataRequested -= handler;

        internal void SubscribeToPictureRequest(Action<PirCamViewSelectionEventArgs> handler) => pictureRequested += handler;

        internal void UnsubscribeFromPictureRequest(Action<PirCamViewSelectionEventArgs> handler) => pictureRequested -= handler;

        internal void SubscribeToDetailPictureClose(Action<PirCamViewSelectionEventArgs> handler) => detailPictureClosed += handler;

        internal void UnsubscribeFromDetailPictureClose(Action<PirCamViewSelectionEventArgs> handler) => detailPictureClosed -= handler;

        internal void SubscribeToDetailPictureView(Action<PirCamViewSelectionEventArgs> handler) => detailPictureViewed += handler;

        internal void UnsubscribeFromDetailPictureView(Action<PirCamViewSelectionEventArgs> handler) => detailPictureViewed -= handler;

        internal void SubscribeToDetailPictureRequest(Action<PirCamViewSelectionEventArgs> handler) => detailPictureRequested += handler;

        internal void UnsubscribeFromDetailPictureRequest(Action<PirCamViewSelectionEventArgs> handler) => detailPictureRequested -= handler;
    }

    /// <summary>
    /// Ties PirCamDlg's view to the dialog's lifetime: its state-changed handlers run on the dialog's
    /// thread when the dialog closes. (Written from PirCamDlg's calls, as IXRIREL's is; the class was
    /// not in the tree.)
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

        internal void AddHandlerOnMyOwnThread(EventHandler handler) => stateChanged += handler;

        internal void RemoveHandlerOnMyOwnThread(EventHandler handler) => stateChanged -= handler;
    }
}
