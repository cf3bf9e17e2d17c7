/*
 * Shows a device operation's progress as rows in a four-column list, with a progress bar and a
 * label, and is driven through the IUserEditView calls it implements. ReceiveParams reads a
 * leading code and hands the rest of the array to one of several update overloads, most of which
 * run their UI work through UiExtensions.InvokeSafely. Rows are kept in commandMap under an
 * (innerIndex, outerIndex) pair, so repeated updates for the same pair rewrite one row instead of
 * adding new ones. Button clicks become ServiceActions that OnOperationClick passes to the stored
 * operation's Action delegate, so SetOperation or StartOperation has to run before a click can
 * reach a device.
 */
#region Using Directives

using System;
using System.Collections.Generic;
using System.ComponentModel;

using System.Windows.Forms;

using ZENBEZA.CommandControl;
using ZENBEZA.Config;

using UdPluginApi.Events;
using UdPluginApi.Framework;
using UdPluginApi.Utilities;

using ZalvaRel.Configuration;

#endregion

/// <summary>
/// Dialog showing the progress of a device operation
/// </summary>
internal sealed partial class OperationProgressForm : Form, IUserEditView
{
  #region Private Fields

  private readonly IUdFailureLog failureLog;
  private readonly Type navigateTypeType;
  private readonly Type cameraTypeType;
  private readonly Type actionTypeType;
  private readonly string defaultText;
  /// <summary>
  /// Maps each (innerIndex, outerIndex) pair to its list row; the update overloads lock on this
  /// dictionary while they look up or add a row.
  /// </summary>
  private readonly IDictionary<KeyValuePair<int, int>, ListViewItem> commandMap;
  /// <summary>
  /// Holds the device identifier, device type, command identifier and callback that
  /// OnOperationClick sends with every forwarded action; SetOperation and StartOperation replace
  /// it.
  /// </summary>
  private FormActionRequest operation;

  private IContainer components;
  private ListView commandListView;
  private ColumnHeader firstColumnHeader;
  private ColumnHeader secondColumnHeader;
  private ColumnHeader thirdColumnHeader;
  private ColumnHeader fourthColumnHeader;
  private ProgressBar progressBar;
  private Label timeLabel;
  private CheckBox checkBox_Next;
  private Button button_Next;
  private Button okButton;
  private Button button_Abort;
  private Button closeButton;

  #endregion

  #region Construction

  /// <summary>
  /// Creates  the dialog
  /// </summary>
  internal OperationProgressForm(IUdFailureLog failureLog, TypeMaker typeMaker)
  {
    this.failureLog = failureLog;
    this.commandMap = new Dictionary<KeyValuePair<int, int>, ListViewItem>();

    // Resolves enum types through typeMaker; navigateTypeType is what the single-int
    // SafeChangeIndAndProgress uses to turn a value into a name.
    navigateTypeType = typeMaker.GetDefType(ResourceDecoder.GetString(1698603352));
    cameraTypeType   = typeMaker.GetDefType(ResourceDecoder.GetString(1698603450));
    actionTypeType   = typeMaker.GetDefType(ResourceDecoder.GetString(1698603495));

    // Creates the controls, so every later line that touches a control has to come after this
    // call.
    InitializeComponent();

    commandMap.Clear();
    commandListView.Items.Clear();
    // Keeps the form caption as it stands after InitializeComponent has applied its resources.
    defaultText       = this.Text;
    // The three action buttons start disabled.
    button_Abort.Enabled  = false;
    okButton.Enabled  = false;
    button_Next.Enabled = false;
  }

  #endregion

  #region Public Properties

  FormActionRequest IUserEditView.GetOperation()
  {
    return operation;
  }

  void IUserEditView.SetOperation(FormActionRequest request)
  {
    operation = request;
  }

  #endregion

  #region Public Operations

  /// <summary>
  /// parameters[0] picks the handler and the remaining items must be boxed in exactly the types
  /// each case casts to, or the cast throws; for example {2, 3, 0, 7, "x"} updates the row for pair
  /// (3, 0) with value 7 and text "x". Unknown codes are ignored.
  /// </summary>
  void IUserEditView.ReceiveParams(object[] parameters)
  {
    switch ((int)parameters[0])
    {
      case 1:
        SafeChangeIndAndProgress((int)parameters[1], (int)parameters[2], (int)parameters[3], (bool)parameters[4]);
        break;
      case 2:
        SafeChangeIndAndProgress((int)parameters[1], (int)parameters[2], (int)parameters[3], (string)parameters[4]);
        break;
      case 3:
        SafeChangeIndAndProgress((int)parameters[1], (int)parameters[2], (string)parameters[3], (string)parameters[4]);
        break;
      case 4:
        SafeChangeClsButton();
        break;
      case 5:
        SafeChangeIndAndProgress((int)parameters[1], (string)parameters[2], (DateTime)parameters[3]);
        break;
      default:
        break;
    }
  }

  /// <summary>
  /// Passes the result code to ShowResult through InvokeSafely.
  /// </summary>
  void IUserEditView.SetOperationKind(int result)
  {
    UiExtensions.InvokeSafely(this, failureLog, () => ShowResult(result));
  }

  void IUserEditView.StartOperation(IUdContext context, int deviceType, int commandIdentifier, EventHandler<EventUdDevicePerformOperationParameters> action)
  {
    ((IUserEditView)this).SetOperation(new FormActionRequest(UiExtensions.GetDeviceIdentifier(context), deviceType, commandIdentifier, action));
  }

  /// <summary>
  /// result is read only after InvokeSafely returns, so it holds what ShowConfirmation returned if
  /// the lambda ran by then, and false otherwise.
  /// </summary>
  bool IUserEditView.ConfirmWithOwner(IWin32Window owner)
  {
    bool result = false;
    UiExtensions.InvokeSafely(this, failureLog, () => result = ShowConfirmation(owner));
    return result;
  }

  void IUserEditView.OnOperationClick(object sender, EventArgs e)
  {
    ServiceActions action = ((ServiceActionEventArgs)e).GetActions();
    // Only actions whose enum value lies between Release and Hold inclusive are forwarded; any
    // other action is dropped without notice.
    if (action >= ServiceActions.Release && action <= ServiceActions.Hold)
    {
      // Sends the stored operation's identifiers and the action as an int, with no extra
      // arguments; nothing is sent if no callback is set.
      operation.Action?.Invoke(this, new EventUdDevicePerformOperationParameters(operation.DeviceIdentifier, operation.DeviceType, operation.CommandIdentifier, null, (int)action, Array.Empty<object>()));
    }
  }

  void IUserEditView.OnIdle()
  {
  }

  void IUserEditView.ReceiveIntArrays(int index, object[] values, byte[] data)
  {
  }

  void IUserEditView.ReceiveIntObject(int index, object value)
  {
  }

  void IUserEditView.ReceiveShort(short value)
  {
  }

  void IUserEditView.RequestReset()
  {
  }

  void IUserEditView.ResetForm()
  {
  }

  void IUserEditView.ReceiveObject(object value)
  {
  }

  void IUserEditView.ResetFormIndex(int index)
  {
  }

  /// <summary>
  /// Closes the form; Dispose below then releases the designer components.
  /// </summary>
  void IUserEditView.CloseView()
  {
    Close();
  }

  #endregion

  #region Protected Operations

  protected override void Dispose(bool disposing)
  {
    if (disposing && components != null)
    {
      components.Dispose();
    }
    base.Dispose(disposing);
  }

  #endregion

  #region Private Operations

  private void SafeChangeIndAndProgress(int innerIndex, int outerIndex, string text, string detail)
  {
    UiExtensions.InvokeSafely(this, failureLog, () => ShowItemText(innerIndex, outerIndex, text, detail));
  }

  /// <summary>
  /// Creates the row for a new pair with text in the first and last columns; for an existing row
  /// only the last column takes the new text before the other columns are rewritten below.
  /// </summary>
  private void SafeChangeIndAndProgress(int innerIndex, int outerIndex, int value, string text)
  {
    UiExtensions.InvokeSafely(this, failureLog,
      delegate()
      {
        // The local name hides the field but refers to the same dictionary, so the lock is shared
        // with the other overloads.
        IDictionary<KeyValuePair<int, int>, ListViewItem> commandMap = this.commandMap;
        lock (commandMap)
        {
          KeyValuePair<int, int> innerKey = new KeyValuePair<int,int>(innerIndex, outerIndex);
          ListViewItem item;
          if (!commandMap.TryGetValue(innerKey, out item))
          {
            item = new ListViewItem(text);
            item.SubItems.Add(string.Empty);
            item.SubItems.Add(string.Empty);
            item.SubItems.Add(text);
            commandListView.Items.Add(item);
            commandMap.Add(innerKey, item);
          }
          else
          {
            item.SubItems[3].Text = text;
          }
          // With outerIndex 0, innerIndex is read as a navigation kind: a listed PtzNavigateType
          // shows its localized name in column 0, and any other value leaves column 0 empty and
          // shows the value in column 1.
          if (outerIndex == 0)
          {
            string name;
            switch (innerIndex)
            {
              case (int)PtzNavigateType.GoHome:
                name = CultureResources.GetString("Devices.PtzNavigateTypes.GoHome");
                break;
              case (int)PtzNavigateType.SetHome:
                name = CultureResources.GetString("Devices.PtzNavigateTypes.SetHome");
                break;
              case (int)PtzNavigateType.NoPan:
                name = CultureResources.GetString("Devices.PtzNavigateTypes.NoPan");
                break;
              case (int)PtzNavigateType.NoTilt:
                name = CultureResources.GetString("Devices.PtzNavigateTypes.NoTilt");
                break;
              case (int)PtzNavigateType.NoPanTilt:
                name = CultureResources.GetString("Devices.PtzNavigateTypes.NoPanTilt");
                break;
              default:
                name = string.Empty;
                break;
            }
            if (string.IsNullOrEmpty(name))
            {
              item.SubItems[0].Text = string.Empty;
              item.SubItems[1].Text = value.ToString();
            }
            else
            {
              item.SubItems[0].Text = name;
              item.SubItems[1].Text = string.Empty;
            }
            item.SubItems[2].Text = string.Empty;
          }
          else
          {
            // For a nonzero outerIndex, column 1 shows a localized camera-type name or the raw
            // number, and column 0 shows text or falls back to value. For example, outer 9 with no
            // matching name, empty text, value 12 and inner 2 gives "12", "9", "2".
            string name;
            switch (outerIndex)
            {
              case (int)CameraType.PanTiltZooom:
                name = CultureResources.GetString("Devices.CameraTypes.PanTiltZooom");
                break;
              case (int)CameraType.Preset:
                name = CultureResources.GetString("Devices.CameraTypes.Preset");
                break;
              case (int)CameraType.Relative:
                name = CultureResources.GetString("Devices.CameraTypes.Relative");
                break;
              default:
                name = null;
                break;
            }
            if (string.IsNullOrEmpty(name))
            {
              item.SubItems[1].Text = outerIndex.ToString();
            }
            else
            {
              item.SubItems[1].Text = name;
            }
            if (string.IsNullOrEmpty(text))
            {
              item.SubItems[0].Text = value.ToString();
            }
            else
            {
              item.SubItems[0].Text = text;
            }
            item.SubItems[2].Text = innerIndex.ToString();
          }
        }
      });
  }

  /// <summary>
  /// Only makes sure a blank four-column row exists for the pair; an existing row is left as it is.
  /// </summary>
  private void SafeChangeIndAndProgress(int innerIndex, int outerIndex, int value, bool nullParameter)
  {
    UiExtensions.InvokeSafely(this, failureLog,
      delegate()
      {
        IDictionary<KeyValuePair<int, int>, ListViewItem> commandMap = this.commandMap;
        lock (commandMap)
        {
          KeyValuePair<int, int> innerKey = new KeyValuePair<int, int>(innerIndex, outerIndex);
          ListViewItem item;
          if (!commandMap.TryGetValue(innerKey, out item))
          {
            item = new ListViewItem(string.Empty);
            item.SubItems.Add(string.Empty);
            item.SubItems.Add(string.Empty);
            item.SubItems.Add(string.Empty);
            commandListView.Items.Add(item);
            commandMap.Add(innerKey, item);
          }
        }
      });
  }

  /// <summary>
  /// Type 0 gives an empty string; any other value gives its name in navigateTypeType, which
  /// Enum.GetName returns as null if no constant has that value.
  /// </summary>
  private string SafeChangeIndAndProgress(int type)
  {
    return type == 0 ? string.Empty : Enum.GetName(navigateTypeType, type);
  }

  private void SafeChangeIndAndProgress(int state, string name, DateTime time)
  {
    UiExtensions.InvokeSafely(this, failureLog,
      delegate()
      {
        timeLabel.Text = name;
        // ProgressBar.Value throws if state lies outside the bar's Minimum to Maximum range.
        progressBar.Value = state;
      });
  }

  /// <summary>
  /// Resets the label, the bar, the list and the row map together, so no map entry is left pointing
  /// at a removed row; this runs directly, so it must be called on the UI thread.
  /// </summary>
  private void SafeChangeCmndIdx()
  {
    timeLabel.Text = string.Empty;
    progressBar.Value = 0;
    commandListView.Items.Clear();
    commandMap.Clear();
  }

  /// <summary>
  /// Sends Execute, which is forwarded only if it falls within the Release to Hold range.
  /// </summary>
  private void OnAbortClick(object sender, EventArgs e)
  {
    ((IUserEditView)this).OnOperationClick(this, new ServiceActionEventArgs(ServiceActions.Execute));
  }

  /// <summary>
  /// Sends Hold when the check box is ticked and Release when it is not, both inside the forwarded
  /// range.
  /// </summary>
  private void OnEndClick(object sender, EventArgs e)
  {
    ((IUserEditView)this).OnOperationClick(this, new ServiceActionEventArgs(checkBox_Next.Checked ? ServiceActions.Hold : ServiceActions.Release));
  }

  /// <summary>
  /// Sends Abort, which is forwarded only if it falls within the Release to Hold range.
  /// </summary>
  private void OnNextClick(object sender, EventArgs e)
  {
    ((IUserEditView)this).OnOperationClick(this, new ServiceActionEventArgs(ServiceActions.Abort));
  }

  private void CloseButtonClick(object sender, EventArgs e)
  {
    Close();
  }

  /// <summary>
  /// Appends a row with a localized message in column 1; it is not added to commandMap, so keyed
  /// updates never reach it.
  /// </summary>
  private void SafeChangeClsButton()
  {
    UiExtensions.InvokeSafely(this, failureLog,
      delegate()
      {
        ListViewItem item = new ListViewItem(string.Empty);
        item.SubItems.Add(CultureResources.GetString(ResourceDecoder.GetString(1698603227)));
        commandListView.Items.Add(item);
      });
  }

  #endregion

  #region Component Designer

  /// <summary>
  /// Applies the localized resources to each control by name and wires the handlers: button_Next
  /// runs OnEndClick, okButton runs OnAbortClick, button_Abort runs OnNextClick and closeButton
  /// closes the form.
  /// </summary>
  private void InitializeComponent()
  {
    ComponentResourceManager resources = new ComponentResourceManager(typeof(OperationProgressForm));
    this.commandListView = new ListView();
    this.firstColumnHeader = new ColumnHeader();
    this.secondColumnHeader = new ColumnHeader();
    this.thirdColumnHeader = new ColumnHeader();
    this.fourthColumnHeader = new ColumnHeader();
    this.progressBar = new ProgressBar();
    this.timeLabel = new Label();
    this.checkBox_Next = new CheckBox();
    this.button_Next = new Button();
    this.okButton = new Button();
    this.button_Abort = new Button();
    this.closeButton = new Button();
    this.SuspendLayout();
    //
    // commandListView
    //
    this.commandListView.AllowColumnReorder = true;
    resources.ApplyResources(this.commandListView, ResourceDecoder.GetString(1698603463));
    this.commandListView.Columns.AddRange(new ColumnHeader[] {
      this.firstColumnHeader,
      this.secondColumnHeader,
      this.thirdColumnHeader,
      this.fourthColumnHeader});
    this.commandListView.FullRowSelect = true;
    this.commandListView.GridLines = true;
    this.commandListView.HeaderStyle = ColumnHeaderStyle.Nonclickable;
    this.commandListView.MultiSelect = false;
    this.commandListView.Name = ResourceDecoder.GetString(1698603463);
    this.commandListView.UseCompatibleStateImageBehavior = false;
    this.commandListView.View = View.Details;
    //
    // column headers
    //
    resources.ApplyResources(this.firstColumnHeader, ResourceDecoder.GetString(1698603480));
    resources.ApplyResources(this.secondColumnHeader, ResourceDecoder.GetString(1698603055));
    resources.ApplyResources(this.thirdColumnHeader, ResourceDecoder.GetString(1698603065));
    resources.ApplyResources(this.fourthColumnHeader, ResourceDecoder.GetString(1698603023));
    //
    // progressBar
    //
    resources.ApplyResources(this.progressBar, ResourceDecoder.GetString(1698603026));
    this.progressBar.Name = ResourceDecoder.GetString(1698603026);
    //
    // timeLabel
    //
    resources.ApplyResources(this.timeLabel, ResourceDecoder.GetString(1698603125));
    this.timeLabel.Name = ResourceDecoder.GetString(1698603125);
    //
    // checkBox_Next
    //
    resources.ApplyResources(this.checkBox_Next, ResourceDecoder.GetString(1698603080));
    this.checkBox_Next.Name = ResourceDecoder.GetString(1698603080);
    this.checkBox_Next.UseVisualStyleBackColor = true;
    //
    // button_Next
    //
    resources.ApplyResources(this.button_Next, ResourceDecoder.GetString(1698603168));
    this.button_Next.Name = ResourceDecoder.GetString(1698603168);
    this.button_Next.UseVisualStyleBackColor = true;
    this.button_Next.Click += new EventHandler(this.OnEndClick);
    //
    // okButton
    //
    resources.ApplyResources(this.okButton, ResourceDecoder.GetString(1698603194));
    this.okButton.Name = ResourceDecoder.GetString(1698603194);
    this.okButton.UseVisualStyleBackColor = true;
    this.okButton.Click += new EventHandler(this.OnAbortClick);
    //
    // button_Abort
    //
    resources.ApplyResources(this.button_Abort, ResourceDecoder.GetString(1698603158));
    this.button_Abort.Name = ResourceDecoder.GetString(1698603158);
    this.button_Abort.UseVisualStyleBackColor = true;
    this.button_Abort.Click += new EventHandler(this.OnNextClick);
    //
    // closeButton
    //
    resources.ApplyResources(this.closeButton, ResourceDecoder.GetString(1698603232));
    this.closeButton.Name = ResourceDecoder.GetString(1698603232);
    this.closeButton.UseVisualStyleBackColor = true;
    this.closeButton.Click += new EventHandler(this.CloseButtonClick);
    //
    // form
    //
    resources.ApplyResources(this, ResourceDecoder.GetString(1698622480));
    this.AutoScaleMode = AutoScaleMode.Font;
    this.Controls.Add(this.closeButton);
    this.Controls.Add(this.button_Abort);
    this.Controls.Add(this.okButton);
    this.Controls.Add(this.button_Next);
    this.Controls.Add(this.checkBox_Next);
    this.Controls.Add(this.timeLabel);
    this.Controls.Add(this.progressBar);
    this.Controls.Add(this.commandListView);
    this.Name = ResourceDecoder.GetString(1698603250);
    this.ShowIcon = false;
    this.SizeGripStyle = SizeGripStyle.Show;
    this.ResumeLayout(false);
    this.PerformLayout();
  }

  #endregion
}
