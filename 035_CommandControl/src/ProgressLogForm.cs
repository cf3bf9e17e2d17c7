/*
 * Shows alarm reset progress as a sorted, non-selectable list of AlarmRecord rows, with a progress
 * bar that counts the successful ones. Calls through IUserEditView are passed to the UI thread
 * with InvokeSafely. AddParameters merges each status into an existing record with the same
 * control id and event type, or adds a new row. The ok button, the cancel button and closing the
 * form send Start or Close as the operation code through the stored FormActionRequest action.
 * ConfirmWithOwner reports whether the dialog ended with OK.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using ZENBEZA.CommandControl;
using ZENBEZA.Config;
using ZENBEZA.Utilities;
using UdPluginApi.Events;
using UdPluginApi.Framework;
using UdPluginApi.Utilities;

/// <summary>
/// Displays the progress of the alarm resets of the device unit.
/// </summary>
/// <seealso cref="IUserEditView" />
internal sealed partial class ProgressLogForm : Form, IUserEditView {
  private readonly IUdFailureLog log;
  private FormActionRequest m_request;
  private IContainer components;
  private ProgressBar progressBar;
  private Button cancelButton;
  private Button okButton;
  private ListView entryList;
  private ImageList imageList;

  /// <summary>
  /// Initializes a new instance of the <see cref="ProgressLogForm" /> class.
  /// </summary>
  /// <param name="log">The log.</param>
  public ProgressLogForm(IUdFailureLog log) {
    this.log = log;

    // Required for Windows Form Designer support
    InitializeComponent();

    // With Sorting set to Ascending, DeviceItemComparer orders rows as they are added, so list
    // positions don't follow insertion order.
    entryList.ListViewItemSorter = new DeviceItemComparer();
    okButton.Click += ((IUserEditView)this).OnOperationClick;
    // Both buttons share one handler, which tells them apart by sender.
    cancelButton.Click += ((IUserEditView)this).OnOperationClick;
  }

  /// <summary>
  /// Determines the icon for the alarm state that should be displayed.
  /// </summary>
  /// <param name="state">The state.</param>
  /// <returns>The icon index.</returns>
  private static int GetActionIcon(AlarmStatus state) {
    // Only Success maps to image 0, the single image in imageList; every other status, Unknown and
    // Undefined included, returns -1, which shows no image.
    switch (state) {
      case AlarmStatus.Unknown:
      case AlarmStatus.Undefined:
        return -1;

      case AlarmStatus.Success:
        return 0;

      default:
        return -1;
    }
  }

  private void entryList_ItemSelectionChanged(object sender, ListViewItemSelectionChangedEventArgs e) {
    // Undoes every selection so no row stays highlighted.
    e.Item.Selected = false;
  }

  FormActionRequest IUserEditView.GetOperation() {
    return m_request;
  }

  void IUserEditView.SetOperation(FormActionRequest request) {
    m_request = request;
  }

  void IUserEditView.ReceiveIntObject(int control, object setting) {
  }

  void IUserEditView.ReceiveIntArrays(int control, object[] cols, byte[] widths) {
  }

  void IUserEditView.ReceiveObject(object setting) {
  }

  void IUserEditView.ReceiveParams(object[] values) {
    UiExtensions.InvokeSafely(this, log, () => AddItems(values));
  }

  void IUserEditView.ResetForm() {
    UiExtensions.InvokeSafely(this, log, new Action(ClearResetList));
  }

  void IUserEditView.CloseView() {
    UiExtensions.InvokeSafely(this, log, new Action(CloseForm));
  }

  void IUserEditView.SetOperationKind(int kind) {
    UiExtensions.InvokeSafely(this, log, () => ApplyOperationKind(kind));
  }

  void IUserEditView.OnIdle() {
    UiExtensions.InvokeSafely(this, log, new Action(ShowIdleMessage));
  }

  void IUserEditView.ReceiveShort(short setting) {
  }

  void IUserEditView.RequestReset() {
    UiExtensions.InvokeSafely(this, log, new Action(DisableOkButton));
  }

  void IUserEditView.OnOperationClick(object sender, EventArgs e) {
    if (m_request.Action == null) {
      return;
    }

    if (sender == okButton) {
      SendAction(ServiceActions.Start);
    } else if (sender == cancelButton) {
      // The cancel button has DialogResult.Cancel, so the dialog also closes and OnFormClosed
      // sends Close a second time.
      SendAction(ServiceActions.Close);
    }
  }

  void IUserEditView.ResetFormIndex(int index) {
  }

  void IUserEditView.StartOperation(IUdContext context, int control, int formatType, EventHandler<EventUdDevicePerformOperationParameters> action) {
    ((IUserEditView)this).SetOperation(new FormActionRequest(UiExtensions.GetDeviceIdentifier(context), control, formatType, action));
  }

  bool IUserEditView.ConfirmWithOwner(IWin32Window aOwner) {
    bool result = false;

    UiExtensions.InvokeSafely(this, log, delegate {
                                           // result is set inside the delegate and is true only
                                           // when the dialog ended with OK; the ok button has no
                                           // DialogResult, so clicking it does not set that
                                           // result.
                                           DialogResult dialogResult = ShowDialog(aOwner);
                                           result = dialogResult == DialogResult.OK;
                                         });

    return result;
  }

  private void AddParameters(short controlId, EventType eventType, string description, AlarmStatus status) {
    int actionIndex = GetActionIcon(status);
    AlarmRecord record;
    ListViewItem item;

    // A record is identified by control id and event type together, so the same control with
    // another event type gets its own row.
    if (FindResetArea(controlId, eventType, out item, out record)) {
      record.AddStatus(status);
      // The icon follows only the latest status, even after several statuses have been added to
      // the record.
      item.ImageIndex = actionIndex;
    } else {
      record = new AlarmRecord(controlId, eventType, description);
      record.AddStatus(status);

      // The row text is taken from the record once, at creation; later statuses change the icon
      // but not the text.
      item = new ListViewItem(record.ToString(), actionIndex) { Tag = record };

      entryList.Items.Add(item);
      // Maximum follows the row count, so each new row extends the bar.
      progressBar.Maximum = entryList.Items.Count;
    }

    if (status == AlarmStatus.Success) {
      // Counts the rows that show the success icon: with 4 rows of which 3 show image 0, the bar
      // reads 3 of 4, and the count can't exceed Maximum, which is at least the row count.
      progressBar.Value = FilteredResetAreas().Count(r => r.Value.ImageIndex == 0);
    }
  }

  /// <summary>
  /// Filtered reset areas.
  /// </summary>
  /// <returns>An enumerable that lists all alarm records.</returns>
  private IEnumerable<KeyValuePair<AlarmRecord, ListViewItem>> FilteredResetAreas() {
    foreach (ListViewItem item in entryList.Items) {
      // Every row's Tag must be an AlarmRecord or this cast throws; the enumeration is lazy, so
      // entryList must not change while it is being walked.
      AlarmRecord info = (AlarmRecord)item.Tag;

      yield return new KeyValuePair<AlarmRecord, ListViewItem>(info, item);
    }
  }

  /// <summary>
  /// Attempts to find an existing alarm record with matching properties.
  /// </summary>
  /// <param name="controlId">The control identifier.</param>
  /// <param name="eventType">The event type.</param>
  /// <param name="item">The item.</param>
  /// <param name="info">The information.</param>
  /// <returns><c>true</c> if existing record found, <c>false</c> if new.</returns>
  private bool FindResetArea(short controlId, EventType eventType, out ListViewItem item, out AlarmRecord info) {
    // Linear scan that returns the first match.
    foreach (KeyValuePair<AlarmRecord, ListViewItem> pair in FilteredResetAreas()) {
      if (pair.Key.ControlId == controlId && pair.Key.EventType == eventType) {
        item = pair.Value;
        info = pair.Key;

        return true;
      }
    }

    item = null;
    info = null;

    return false;
  }

  private void SendAction(ServiceActions actionName) {
    // The action id is sent as the operation code, and nothing is sent without an action.
    m_request.Action?.Invoke(this, new EventUdDevicePerformOperationParameters(m_request.DeviceIdentifier, m_request.DeviceType, m_request.CommandIdentifier, null, (int)actionName, Array.Empty<object>()));
  }

  private void OnFormClosed(object sender, FormClosedEventArgs e) {
    // Closing by any route, the title bar included, sends Close.
    SendAction(ServiceActions.Close);
  }

  protected override void Dispose(bool disposing) {
    if (disposing && components != null) {
      components.Dispose();
    }

    base.Dispose(disposing);
  }

  /// <summary>
  /// imageList is created inside the components container, so Dispose releases it along with the
  /// form; FormClosed is wired here to OnFormClosed.
  /// </summary>
  private void InitializeComponent() {
    components = new Container();
    ComponentResourceManager resources = new ComponentResourceManager(typeof(ProgressLogForm));
    progressBar = new ProgressBar();
    cancelButton = new Button();
    okButton = new Button();
    entryList = new ListView();
    imageList = new ImageList(components);
    SuspendLayout();
    resources.ApplyResources(progressBar, ResourceDecoder.GetString(1698606302));
    progressBar.Name = ResourceDecoder.GetString(1698606302);
    resources.ApplyResources(cancelButton, ResourceDecoder.GetString(1698606889));
    cancelButton.DialogResult = DialogResult.Cancel;
    cancelButton.Name = ResourceDecoder.GetString(1698606889);
    cancelButton.UseVisualStyleBackColor = true;
    resources.ApplyResources(okButton, ResourceDecoder.GetString(1698606905));
    okButton.Name = ResourceDecoder.GetString(1698606905);
    okButton.UseVisualStyleBackColor = true;
    resources.ApplyResources(entryList, ResourceDecoder.GetString(1698606858));
    entryList.HeaderStyle = ColumnHeaderStyle.None;
    entryList.HideSelection = false;
    entryList.MultiSelect = false;
    entryList.Name = ResourceDecoder.GetString(1698606858);
    entryList.SmallImageList = imageList;
    entryList.Sorting = SortOrder.Ascending;
    entryList.TabStop = false;
    entryList.UseCompatibleStateImageBehavior = false;
    entryList.View = View.List;
    entryList.ItemSelectionChanged += entryList_ItemSelectionChanged;
    imageList.ImageStream = (ImageListStreamer)resources.GetObject(ResourceDecoder.GetString(1698612547));
    imageList.TransparentColor = Color.Transparent;
    imageList.Images.SetKeyName(0, ResourceDecoder.GetString(1698606958));
    resources.ApplyResources(this, ResourceDecoder.GetString(1698622480));
    AutoScaleMode = AutoScaleMode.Font;
    CancelButton = cancelButton;
    Controls.Add(entryList);
    Controls.Add(okButton);
    Controls.Add(cancelButton);
    Controls.Add(progressBar);
    FormBorderStyle = FormBorderStyle.SizableToolWindow;
    MaximizeBox = false;
    MinimizeBox = false;
    Name = ResourceDecoder.GetString(1698606973);
    FormClosed += OnFormClosed;
    ResumeLayout(false);
  }

  /// <summary>
  /// Clears the list of elements.
  /// </summary>
  private void ClearResetList() {
    // Only the rows are removed; progressBar.Maximum keeps its last value until the next new row.
    entryList.Items.Clear();
  }

  /// <summary>
  /// Closes the form.
  /// </summary>
  private void CloseForm() {
    UiExtensions.CloseSafely(this, log);
  }

  /// <summary>
  /// Disables the ok button and shows the description message.
  /// </summary>
  private void ShowIdleMessage() {
    okButton.Enabled = false;
    // The message box is modal, so this call returns only after it is dismissed.
    MessageBox.Show(this, CultureResources.GetString("StartReceiverTestDescriptionLabelText"), CultureResources.GetString("TestProgressFormText"), MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
  }

  /// <summary>
  /// Resets the progress and disables the ok button.
  /// </summary>
  private void DisableOkButton() {
    // The ResetForm call below clears the rows through another InvokeSafely pass, and
    // ResetFormIndex does nothing in this view.
    progressBar.Value = 0;
    okButton.Enabled = false;

    ((IUserEditView)this).ResetForm();
    ((IUserEditView)this).ResetFormIndex(0);
  }
}
