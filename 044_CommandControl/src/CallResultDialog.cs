/*
 * Shows the outcome of one call test in a fixed dialog and, through IAsyncControlView, lets a
 * router configure it, feed it results and close it. The router first stores an OperationRequest
 * through ConfigureAction. Result arrays then arrive in HandleDataArray and are applied on the UI
 * thread through UiDispatcher together with the failure log. Pressing the close button sends the
 * stored device, type and command identifiers back through the request's handler. Reset, close and
 * show calls are also marshalled through UiDispatcher, each as its own dispatched action.
 */
using IXRIREL.Utilities;
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using UdPluginApi.Events;
using UdPluginApi.Utilities;

internal sealed partial class CallResultDialog : Form, IAsyncControlView
{
    private readonly IUdFailureLog failureLog;
    /// <summary>
    /// The three status images are read from embedded resources by field initializers, which run
    /// before the constructor body, so a resource that cannot be read fails construction rather
    /// than a later update.
    /// </summary>
    private readonly Image firstStateImage = Image.FromStream(typeof(CallResultDialog).Assembly.GetManifestResourceStream(ManifestStringTable.ResolveString(-1378785530)));
    private readonly Image secondStateImage = Image.FromStream(typeof(CallResultDialog).Assembly.GetManifestResourceStream(ManifestStringTable.ResolveString(-1378785325)));
    private readonly Image thirdStateImage = Image.FromStream(typeof(CallResultDialog).Assembly.GetManifestResourceStream(ManifestStringTable.ResolveString(-1378785376)));
    /// <summary>
    /// Holds the device, type and command identifiers and the handler that OnButtonClicked reports
    /// to; it is set through SetAction or ConfigureAction.
    /// </summary>
    private OperationRequest request;
    private ItemProvider itemProvider;
    private IContainer components;
    private Button closeButton;
    private Label messageLabel;
    private PictureBox statusPictureBox;

    /// <summary>
    /// InitializeComponent must run before the click wiring because it creates closeButton, and the
    /// caption that the designer resources may set is cleared afterwards.
    /// </summary>
    public CallResultDialog(IUdFailureLog failureLog)
    {
        this.failureLog = failureLog;
        this.InitializeComponent();
        this.itemProvider = new ItemProvider(this);
        this.Text = string.Empty;
        this.closeButton.Click += new EventHandler(((IAsyncControlView) this).OnButtonClicked);
    }

    OperationRequest IAsyncControlView.GetAction() => 
        this.request;

    void IAsyncControlView.SetAction(OperationRequest action)
    {
        this.request = action;
    }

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
    /// values[0] is not read; values[1] must box a TestCallState and values[2] a bool, or the
    /// unboxing casts throw before anything is dispatched. The captured ResultState lets the UI
    /// thread apply both values together.
    /// </summary>
    void IAsyncControlView.HandleDataArray(object[] values)
    {
        ResultState state = new ResultState {
            Owner = this,
            CallState = (TestCallState) values[1],
            IsOk = (bool) values[2]
        };
        UiDispatcher.Invoke(this, this.failureLog, new Action(state.ApplyResult));
    }

    void IAsyncControlView.ResetFields()
    {
    }

    void IAsyncControlView.CloseView()
    {
        UiDispatcher.Invoke(this, this.failureLog, new Action(this.Close));
    }

    void IAsyncControlView.SetOperationState(int state)
    {
    }

    void IAsyncControlView.ClearState()
    {
    }

    void IAsyncControlView.HandleShortValue(short value)
    {
    }

    /// <summary>
    /// Returns the dialog to its idle look, with controls disabled and the NONE call state.
    /// </summary>
    void IAsyncControlView.ResetForm()
    {
        this.ApplyState(false, TestCallState.NONE);
    }

    /// <summary>
    /// The reported step is 1 when the close button raised the click and 0 for any other sender.
    /// The handler is copied to a local so that the null test and the call use the same delegate.
    /// The event carries the stored identifiers, no extra value and an empty argument array.
    /// </summary>
    void IAsyncControlView.OnButtonClicked(object sender, EventArgs e)
    {
        if (this.request.Action != null)
        {
            EventHandler<EventUdDevicePerformOperationParameters> action = this.request.Action;
            int action_Step = 0;
            if (action != null)
            {
                if (sender == this.closeButton)
                {
                    action_Step = 1;
                }
                action(this, new EventUdDevicePerformOperationParameters(this.request.DeviceIdentifier, this.request.DeviceType, this.request.CommandIdentifier, null, action_Step, new object[0]));
            }
        }
    }

    void IAsyncControlView.ResetToIdentifier(int identifier)
    {
    }

    void IAsyncControlView.ConfigureAction(int deviceIdentifier, int deviceType, int commandIdentifier, EventHandler<EventUdDevicePerformOperationParameters> action)
    {
        ((IAsyncControlView) this).SetAction(new OperationRequest(deviceIdentifier, deviceType, commandIdentifier, action));
    }

    /// <summary>
    /// The owner window is captured in a context object so that the show can run on the dialog's UI
    /// thread.
    /// </summary>
    void IAsyncControlView.ShowOwnerDialog(IWin32Window owner)
    {
        Action show = new ParentWindowContext {
            Owner = this,
            Parent = owner
        }.ShowWithParent;
        UiDispatcher.Invoke(this, this.failureLog, show);
    }

    /// <summary>
    /// The call state is dispatched before the control update, so both reach the UI thread as two
    /// separate actions in that order.
    /// </summary>
    private void ApplyState(bool enable, TestCallState state)
    {
        this.ApplyCallState(state);
        this.ApplyStateControls(enable, state);
    }

    private void ApplyStateControls(bool enable, TestCallState state)
    {
        Action update = new StateUpdateContext {
            Enable = enable,
            Owner = this,
            State = state
        }.Apply;
        UiDispatcher.Invoke(this, this.failureLog, update);
    }

    private void ApplyCallState(TestCallState state)
    {
        Action update = new CallStateContext {
            Owner = this,
            State = state
        }.Apply;
        UiDispatcher.Invoke(this, this.failureLog, update);
    }

    protected override void Dispose(bool disposing)
    {
        if (disposing && (this.components != null))
        {
            this.components.Dispose();
        }
        base.Dispose(disposing);
    }

    /// <summary>
    /// Builds the three controls with layout and text taken from the form's resource file, keyed by
    /// resolved names. The close button is both AcceptButton and CancelButton with
    /// DialogResult.Cancel, so Enter, Escape and a click each end a modal showing and also raise
    /// Click. Picture-box initialization and layout are suspended while the properties are applied.
    /// </summary>
    private void InitializeComponent()
    {
        ComponentResourceManager resources = new ComponentResourceManager(typeof(CallResultDialog));
        this.closeButton = new Button();
        this.messageLabel = new Label();
        this.statusPictureBox = new PictureBox();
        ((ISupportInitialize) this.statusPictureBox).BeginInit();
        base.SuspendLayout();
        resources.ApplyResources(this.closeButton, ManifestStringTable.ResolveString(-1378787217));
        this.closeButton.DialogResult = DialogResult.Cancel;
        this.closeButton.Name = ManifestStringTable.ResolveString(-1378787217);
        this.closeButton.UseVisualStyleBackColor = true;
        resources.ApplyResources(this.messageLabel, ManifestStringTable.ResolveString(-1378811711));
        this.messageLabel.BorderStyle = BorderStyle.Fixed3D;
        this.messageLabel.Name = ManifestStringTable.ResolveString(-1378811711);
        this.messageLabel.UseMnemonic = false;
        resources.ApplyResources(this.statusPictureBox, ManifestStringTable.ResolveString(-1378787230));
        this.statusPictureBox.Name = ManifestStringTable.ResolveString(-1378787230);
        this.statusPictureBox.TabStop = false;
        base.AcceptButton = this.closeButton;
        resources.ApplyResources(this, ManifestStringTable.ResolveString(-1378810376));
        this.AutoScaleMode = AutoScaleMode.Font;
        base.CancelButton = this.closeButton;
        base.Controls.Add(this.statusPictureBox);
        base.Controls.Add(this.messageLabel);
        base.Controls.Add(this.closeButton);
        base.FormBorderStyle = FormBorderStyle.FixedDialog;
        base.MaximizeBox = false;
        base.MinimizeBox = false;
        this.Name = ManifestStringTable.ResolveString(-1378787251);
        ((ISupportInitialize) this.statusPictureBox).EndInit();
        base.ResumeLayout(false);
    }

    private sealed partial class ResultState
    {
        /// <summary>
        /// Captures the owner and the two unboxed result values so that ApplyResult can run later
        /// on the UI thread.
        /// </summary>
        public CallResultDialog Owner;
        public bool IsOk;
        public TestCallState CallState;

        public ResultState()
        {
        }
    }

    private sealed partial class ParentWindowContext
    {
        /// <summary>
        /// The owner window for ShowWithParent, captured on the calling thread.
        /// </summary>
        public CallResultDialog Owner;
        public IWin32Window Parent;
    }

    private sealed partial class StateUpdateContext
    {
        /// <summary>
        /// Values captured for the deferred control update.
        /// </summary>
        public bool Enable;
        public CallResultDialog Owner;
        public TestCallState State;
    }

    private sealed partial class CallStateContext
    {
        public CallResultDialog Owner;
        public TestCallState State;
    }
}
