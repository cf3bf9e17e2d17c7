/*
 * Shows the progress of a walk over alarm entries as a list and a progress bar, driven through
 * IAsyncControlView. Each incoming data array updates the row that matches its identifier and
 * event type, or adds a new row. The bar's maximum follows the row count and its value follows the
 * number of passed entries. Interface calls that touch controls go through UiDispatcher.Run with
 * this form and the log. The restart button, the cancel button and closing the form send Start or
 * Close through the callback in the stored request, which SetAction or ConfigureAction must supply
 * first.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

using IXRIREL.CommandControl;
using IXRIREL.Config;
using IXRIREL.Utilities;

using UdPluginApi.Events;
using UdPluginApi.Utilities;

internal sealed partial class OperationProgressForm : Form, IAsyncControlView
{
    private readonly IUdFailureLog failureLog;
    private OperationRequest request;
    private IContainer components;
    private ProgressBar pbProgress;
    private Button btnCancel;
    private Button btnRestart;
    private ListView lvProgress;
    private ImageList ilStatus;

    public OperationProgressForm(IUdFailureLog log)
    {
        failureLog = log;
        InitializeComponent();
        // With Sorting set to Ascending, rows are ordered by ItemComparer.
        lvProgress.ListViewItemSorter = new ItemComparer();
        // Both buttons share one handler, which tells them apart by sender.
        btnRestart.Click += ((IAsyncControlView)this).OnButtonClicked;
        btnCancel.Click += ((IAsyncControlView)this).OnButtonClicked;
    }

    /// <summary>
    /// Only pass maps to image 0, the single image keyed into ilStatus; every other state gets -1,
    /// meaning no image.
    /// </summary>
    private static int GetImageIndex(AlarmWalkState state) => state switch
    {
        AlarmWalkState.pass => 0,
        _ => -1
    };

    /// <summary>
    /// Deselecting immediately keeps the list from ever showing a selection.
    /// </summary>
    private void HandleItemSelectionChanged(object? sender, ListViewItemSelectionChangedEventArgs e)
    {
        e.Item.Selected = false;
    }

    OperationRequest IAsyncControlView.GetAction()
    {
        return request;
    }

    void IAsyncControlView.SetAction(OperationRequest action)
    {
        request = action;
    }

    #region IAsyncControlView

    void IAsyncControlView.HandleIdentifiedValue(int identifier, object value)
    {
    }

    void IAsyncControlView.HandleBinaryPayload(int identifier, object[] values, byte[] payload)
    {
    }

    void IAsyncControlView.HandleObject(object value)
    {
    }

    /// <summary>
    /// Expects at least four elements, boxed as exactly short, EventType, string and
    /// AlarmWalkState; an int boxed at index 0, for example, fails the unboxing cast.
    /// </summary>
    void IAsyncControlView.HandleDataArray(object[] arguments)
    {
        UiDispatcher.Run(this, failureLog, () => UpdateItem((short)arguments[0], (EventType)arguments[1], (string)arguments[2], (AlarmWalkState)arguments[3]));
    }

    void IAsyncControlView.ResetFields()
    {
        UiDispatcher.Run(this, failureLog, ClearItems);
    }

    void IAsyncControlView.CloseView()
    {
        UiDispatcher.Run(this, failureLog, CloseForm);
    }

    void IAsyncControlView.SetOperationState(int progress)
    {
        // ProgressBar.Value throws ArgumentOutOfRangeException for a value outside Minimum to
        // Maximum.
        UiDispatcher.Run(this, failureLog, () => pbProgress.Value = progress);
    }

    void IAsyncControlView.ClearState()
    {
        UiDispatcher.Run(this, failureLog, ShowCompletedMessage);
    }

    void IAsyncControlView.HandleShortValue(short value)
    {
        // Ignore.
    }

    void IAsyncControlView.ResetForm()
    {
        UiDispatcher.Run(this, failureLog, ResetView);
    }

    #endregion

    #region Event Handlers

    /// <summary>
    /// With no callback configured, both buttons do nothing; the sender decides between Start and
    /// Close.
    /// </summary>
    void IAsyncControlView.OnButtonClicked(object? sender, EventArgs e)
    {
        if (request.Action is null)
        {
            return;
        }

        if (sender == btnRestart)
        {
            PerformAction(ServiceActions.Start);
            return;
        }

        if (sender == btnCancel)
        {
            PerformAction(ServiceActions.Close);
            return;
        }
    }

    #endregion

    #region IAsyncControlView

    void IAsyncControlView.ResetToIdentifier(int identifier)
    {
    }

    void IAsyncControlView.ConfigureAction(int deviceIdentifier, int deviceType, int commandIdentifier, EventHandler<EventUdDevicePerformOperationParameters> action)
    {
        ((IAsyncControlView)this).SetAction(new OperationRequest(deviceIdentifier, deviceType, commandIdentifier, action));
    }

    void IAsyncControlView.ShowOwnerDialog(IWin32Window? owner)
    {
        UiDispatcher.Run(this, failureLog, () => Show(owner));
    }

    #endregion

    #region Helper Methods

    /// <summary>
    /// Example: with four rows, an update for a new identifier and event type pair adds a fifth row
    /// and sets Maximum to 5 before Value changes, which keeps Value in range. The bar is recounted
    /// only on a pass update, as the number of entries whose Passed is true.
    /// </summary>
    private void UpdateItem(short identifier, EventType eventType, string text, AlarmWalkState state)
    {
        var imageIndex = GetImageIndex(state);
        if (TryFindItem(identifier, eventType, out ListViewItem? item, out AlarmWalkEntry? entry))
        {
            entry.SetState(state);
            item.ImageIndex = imageIndex;
        }
        else
        {
            var newEntry = new AlarmWalkEntry(identifier, eventType, text);
            newEntry.SetState(state);
            entry = newEntry;
            item = new ListViewItem(entry.ToString(), imageIndex)
            {
                Tag = entry
            };
            lvProgress.Items.Add(item);
            pbProgress.Maximum = lvProgress.Items.Count;
        }

        if (state == AlarmWalkState.pass)
        {
            pbProgress.Value = EnumerateItems().Count(static kvp => kvp.Key.Passed);
        }
    }

    /// <summary>
    /// Each row must carry an AlarmWalkEntry in Tag, as rows added by UpdateItem do; any other Tag
    /// fails the cast.
    /// </summary>
    private IEnumerable<KeyValuePair<AlarmWalkEntry, ListViewItem>> EnumerateItems()
    {
        foreach (ListViewItem listItem in lvProgress.Items)
        {
            var entry = (AlarmWalkEntry)listItem.Tag;
            yield return new KeyValuePair<AlarmWalkEntry, ListViewItem>(entry, listItem);
        }
    }

    /// <summary>
    /// A linear search that returns the first row with the same identifier and event type, so one
    /// identifier with two event types takes two rows.
    /// </summary>
    private bool TryFindItem(short identifier, EventType eventType, out ListViewItem item, out AlarmWalkEntry entry)
    {
        foreach (KeyValuePair<AlarmWalkEntry, ListViewItem> pair in EnumerateItems())
        {
            if (pair.Key.Identifier == identifier && pair.Key.EventType == eventType)
            {
                item = pair.Value;
                entry = pair.Key;
                return true;
            }
        }

        item = null;
        entry = null;
        return false;
    }

    private void PerformAction(ServiceActions action)
    {
        // Passes the request ids unchanged, null as the fourth argument and the action as its
        // integer value; the ?. makes this a no-op when no callback is set.
        request.Action?.Invoke(this, new EventUdDevicePerformOperationParameters(request.DeviceIdentifier, request.DeviceType, request.CommandIdentifier, null, (int)action));
    }

    private void ClearItems()
    {
        lvProgress.Items.Clear();
    }

    private void CloseForm()
    {
        UiDispatcher.Close(this, failureLog);
    }

    private void ShowCompletedMessage()
    {
        btnRestart.Enabled = false;
        MessageBox.Show(this, CultureResources.GetString(ManifestStringTable.ResolveString(-1378805131)), CultureResources.GetString(ManifestStringTable.ResolveString(-1378805157)), MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
    }

    private void ResetView()
    {
        // Maximum is left as it was, and ResetFields clears the rows through another
        // UiDispatcher.Run call.
        pbProgress.Value = 0;
        btnRestart.Enabled = false;
        ((IAsyncControlView)this).ResetFields();
        ((IAsyncControlView)this).ResetToIdentifier(0);
    }

    #endregion

    #region Event Handlers

    private void HandleFormClosed(object? sender, FormClosedEventArgs e)
    {
        // Closing the form in any way reports Close through the callback.
        PerformAction(ServiceActions.Close);
    }

    #endregion

    protected override void Dispose(bool disposing)
    {
        // components owns ilStatus, so disposing it also releases the image list.
        if (disposing && components != null)
        {
            components.Dispose();
        }

        base.Dispose(disposing);
    }

    /// <summary>
    /// Lays out the form from resources: the list uses List view without headers and takes its
    /// small images from ilStatus, and the cancel button is the form's CancelButton, so Escape
    /// clicks it.
    /// </summary>
    private void InitializeComponent()
    {
        components = new Container();
        var resources = new ComponentResourceManager(typeof(OperationProgressForm));
        pbProgress = new ProgressBar();
        btnCancel = new Button();
        btnRestart = new Button();
        lvProgress = new ListView();
        ilStatus = new ImageList(components);
        SuspendLayout();

        resources.ApplyResources(pbProgress, ManifestStringTable.ResolveString(-1378805259));
        pbProgress.Name = ManifestStringTable.ResolveString(-1378805259);

        resources.ApplyResources(btnCancel, ManifestStringTable.ResolveString(-1378805276));
        btnCancel.DialogResult = DialogResult.Cancel;
        btnCancel.Name = ManifestStringTable.ResolveString(-1378805276);
        btnCancel.UseVisualStyleBackColor = true;

        resources.ApplyResources(btnRestart, ManifestStringTable.ResolveString(-1378805292));
        btnRestart.Name = ManifestStringTable.ResolveString(-1378805292);
        btnRestart.UseVisualStyleBackColor = true;

        resources.ApplyResources(lvProgress, ManifestStringTable.ResolveString(-1378805311));
        lvProgress.HeaderStyle = ColumnHeaderStyle.None;
        lvProgress.HideSelection = false;
        lvProgress.MultiSelect = false;
        lvProgress.Name = ManifestStringTable.ResolveString(-1378805311);
        lvProgress.SmallImageList = ilStatus;
        lvProgress.Sorting = SortOrder.Ascending;
        lvProgress.TabStop = false;
        lvProgress.UseCompatibleStateImageBehavior = false;
        lvProgress.View = View.List;
        lvProgress.ItemSelectionChanged += HandleItemSelectionChanged;

        ilStatus.ImageStream = (ImageListStreamer)resources.GetObject(ManifestStringTable.ResolveString(-1378807925));
        ilStatus.TransparentColor = Color.Transparent;
        ilStatus.Images.SetKeyName(0, ManifestStringTable.ResolveString(-1378805339));

        resources.ApplyResources(this, ManifestStringTable.ResolveString(-1378810376));
        AutoScaleMode = AutoScaleMode.Font;
        CancelButton = btnCancel;
        Controls.Add(lvProgress);
        Controls.Add(btnRestart);
        Controls.Add(btnCancel);
        Controls.Add(pbProgress);
        FormBorderStyle = FormBorderStyle.SizableToolWindow;
        MaximizeBox = false;
        MinimizeBox = false;
        Name = ManifestStringTable.ResolveString(-1378805352);
        FormClosed += HandleFormClosed;
        ResumeLayout(false);
    }
}
