/*
 * Shows a list of items in a dialog whose ListView runs in virtual mode and draws a fixed image in
 * its fourth column. Calls through IUserEditView can arrive from other threads and are passed to
 * the UI thread with UiExtensions.InvokeSafely. List content comes in through ReceiveParams,
 * SetOperationKind and RequestReset. The only call back out is OnOperationClick, which invokes the
 * action stored by StartOperation or SetOperation.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using UdPluginApi.Events;
using UdPluginApi.Framework;
using UdPluginApi.Utilities;

/// <summary>
/// Displays a list of device items.
/// </summary>
/// <seealso cref="IUserEditView" />
internal sealed partial class ItemGridForm : Form, IUserEditView {
  /// <summary>
  /// Operation code sent when the cancel button is clicked; any other sender sends 0.
  /// </summary>
  private const int CancelOperationCode = 6;

  private readonly IUdFailureLog log;
  private readonly Image m_image;
  private FormActionRequest m_request;
  private OperationPresenter m_presenter;
  private IContainer components;
  private ListView entryList;
  private ColumnHeader firstColumn;
  private ColumnHeader secondColumn;
  private ColumnHeader thirdColumn;
  private Button cancelButton;
  private Button closeButton;
  private ColumnHeader iconColumn;
  private readonly List<WirelessSensorItem> m_items = new List<WirelessSensorItem>();

  /// <summary>
  /// Initializes a new instance of the <see cref="ItemGridForm" /> class.
  /// </summary>
  /// <param name="log">The log.</param>
  public ItemGridForm(IUdFailureLog log) {
    this.log = log;

    // Required for Windows Form Designer support
    InitializeComponent();

    m_presenter = new OperationPresenter(this);

    // The loaded image is copied into a new Bitmap so the copy stays usable after the stream and
    // the loaded image are disposed, since an image made by Image.FromStream needs its stream kept
    // open.
    using (Stream stream = Assembly.GetExecutingAssembly().GetManifestResourceStream("ZENBEZA.CommandControl.ResetIndicator.png")) {
      using (Image loaded = Image.FromStream(stream)) {
        m_image = new Bitmap(loaded);
      }
    }

    // Only the cancel button is wired to this handler; the close button ends the dialog through
    // its DialogResult.
    cancelButton.Click += ((IUserEditView)this).OnOperationClick;
  }

  private void RefreshItem(int index, WirelessSensorItem item) {
    Action action = () => UpdateItem(item);
    UiExtensions.InvokeSafely(entryList, log, action);
  }

  private void DrawTimeIcon(DrawListViewSubItemEventArgs e) {
    UiExtensions.InvokeSafely(this, log, delegate {
      // Insets the image by 4 pixels on each side: a cell at (10, 0) sized 100 by 20 gets the
      // rectangle (14, 4, 92, 12).
      e.Graphics.DrawImage(m_image, new Rectangle(e.Bounds.X + 4, e.Bounds.Y + 4, e.Bounds.Width - 8, e.Bounds.Height - 8));
    });
  }

  private void entryList_DrawColumnHeader(object sender, DrawListViewColumnHeaderEventArgs e) {
    e.DrawDefault = true;
  }

  private void entryList_DrawSubItem(object sender, DrawListViewSubItemEventArgs e) {
    // Column 3 is iconColumn, the fourth column added to the list; it gets the background and the
    // image, while other cells draw in the default way.
    if (e.ColumnIndex == 3) {
      e.DrawBackground();
      DrawTimeIcon(e);
    } else {
      e.DrawDefault = true;
    }
  }

  private void entryList_RetrieveVirtualItem(object sender, RetrieveVirtualItemEventArgs e) {
    // In virtual mode the list asks for every row it shows through this event, and WinForms throws
    // if e.Item is left unset.
    UiExtensions.InvokeSafely(this, log, () => FillItem(e));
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
    UiExtensions.InvokeSafely(this, log, () => LoadItems(values));
  }

  void IUserEditView.ResetForm() {
  }

  void IUserEditView.CloseView() {
    UiExtensions.InvokeSafely(this, log, new Action(Close));
  }

  /// <summary>
  /// In this view the operation kind says whether the sensor list is being refilled (None) or is
  /// complete (Enabled), as WirelessSensorMonitor sends it.
  /// </summary>
  void IUserEditView.SetOperationKind(int count) {
    UiExtensions.InvokeSafely(this, log, () => SetRowCount(count));
  }

  void IUserEditView.OnIdle() {
  }

  void IUserEditView.ReceiveShort(short setting) {
  }

  void IUserEditView.RequestReset() {
    UiExtensions.InvokeSafely(this, log, new Action(ClearItems));
  }

  void IUserEditView.OnOperationClick(object sender, EventArgs e) {
    // Without a stored action the click is ignored.
    if (m_request.Action == null) {
      return;
    }

    int operation = 0;

    if (sender == cancelButton) {
      operation = CancelOperationCode;
    }

    // The operation code is the only value that differs between senders; the argument list is
    // always empty.
    m_request.Action(this, new EventUdDevicePerformOperationParameters(m_request.DeviceIdentifier, m_request.DeviceType, m_request.CommandIdentifier, null, operation, Array.Empty<object>()));
  }

  void IUserEditView.ResetFormIndex(int index) {
  }

  void IUserEditView.StartOperation(IUdContext context, int control, int formatType, EventHandler<EventUdDevicePerformOperationParameters> action) {
    ((IUserEditView)this).SetOperation(new FormActionRequest(UiExtensions.GetDeviceIdentifier(context), control, formatType, action));
  }

  bool IUserEditView.ConfirmWithOwner(IWin32Window aOwner) {
    UiExtensions.InvokeSafely(this, log, () => {
      this.ShowDialog(aOwner);
    });

    // Always returns false, whatever result the dialog ends with.
    return false;
  }

  protected override void Dispose(bool disposing) {
    if (disposing && components != null) {
      components.Dispose();
    }

    base.Dispose(disposing);
  }

  /// <summary>
  /// Esc presses closeButton because it is the form's CancelButton; OwnerDraw and VirtualMode hand
  /// cell drawing and row data to the three handlers wired here.
  /// </summary>
  private void InitializeComponent() {
    ComponentResourceManager resources = new ComponentResourceManager(typeof(ItemGridForm));
    entryList = new ListView();
    firstColumn = new ColumnHeader();
    secondColumn = new ColumnHeader();
    thirdColumn = new ColumnHeader();
    iconColumn = new ColumnHeader();
    cancelButton = new Button();
    closeButton = new Button();
    SuspendLayout();
    resources.ApplyResources(entryList, ResourceDecoder.GetString(1698604541));
    entryList.Columns.AddRange(new ColumnHeader[] { firstColumn, secondColumn, thirdColumn, iconColumn });
    entryList.FullRowSelect = true;
    entryList.HeaderStyle = ColumnHeaderStyle.Nonclickable;
    entryList.MultiSelect = false;
    entryList.Name = ResourceDecoder.GetString(1698604541);
    entryList.OwnerDraw = true;
    entryList.ShowGroups = false;
    entryList.UseCompatibleStateImageBehavior = false;
    entryList.View = View.Details;
    entryList.VirtualMode = true;
    entryList.DrawColumnHeader += entryList_DrawColumnHeader;
    entryList.DrawSubItem += entryList_DrawSubItem;
    entryList.RetrieveVirtualItem += entryList_RetrieveVirtualItem;
    resources.ApplyResources(firstColumn, ResourceDecoder.GetString(1698604482));
    resources.ApplyResources(secondColumn, ResourceDecoder.GetString(1698604506));
    resources.ApplyResources(thirdColumn, ResourceDecoder.GetString(1698604082));
    resources.ApplyResources(iconColumn, ResourceDecoder.GetString(1698604043));
    resources.ApplyResources(cancelButton, ResourceDecoder.GetString(1698604141));
    cancelButton.Name = ResourceDecoder.GetString(1698604141);
    cancelButton.UseVisualStyleBackColor = true;
    resources.ApplyResources(closeButton, ResourceDecoder.GetString(1698605979));
    closeButton.DialogResult = DialogResult.OK;
    closeButton.Name = ResourceDecoder.GetString(1698605979);
    closeButton.UseVisualStyleBackColor = true;
    resources.ApplyResources(this, ResourceDecoder.GetString(1698622480));
    AutoScaleMode = AutoScaleMode.Font;
    CancelButton = closeButton;
    Controls.Add(closeButton);
    Controls.Add(cancelButton);
    Controls.Add(entryList);
    MaximizeBox = false;
    MinimizeBox = false;
    Name = ResourceDecoder.GetString(1698604153);
    SizeGripStyle = SizeGripStyle.Hide;
    ResumeLayout(false);
  }

  private void ClearItems() {
    m_items.Clear();
    // Setting VirtualListSize to 0 stops the list from asking for rows from the emptied
    // collection.
    entryList.VirtualListSize = 0;
  }
}
