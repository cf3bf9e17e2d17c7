using System;
using System.Drawing;
using System.Windows.Forms;
using BraleNix.Utilities;
using UdPluginApi.Events;
using UdPluginApi.Framework;

/// <summary>
/// Popup for initialize test calls control
/// </summary>
internal sealed partial class DeviceOperationDialog : Form, ColumnSettings
{
    /// <summary>
    /// Operation control data
    /// </summary>
    private DeviceOperation _operation;

    /// <summary>
    /// Popup display data processor
    /// </summary>
    private ActionDispatcher _dispatcher;
    /// <summary>
    /// Required designer variable.
    /// </summary>
    private System.ComponentModel.IContainer components;
    private Button _BtnOk;
    private PictureBox _PicInit;
    private TextBox _TbInit;

    /// <summary>
    /// Picture shown while initializing
    /// </summary>
    private readonly Image _initializingImage = Image.FromStream(typeof(DeviceOperationDialog).Assembly.GetManifestResourceStream("testInitializing3.gif"));
    /// <summary>
    /// Picture shown on failure
    /// </summary>
    private readonly Image _failureImage = Image.FromStream(typeof(DeviceOperationDialog).Assembly.GetManifestResourceStream("failure.gif"));
    /// <summary>
    /// Picture shown on success
    /// </summary>
    private readonly Image _successImage = Image.FromStream(typeof(DeviceOperationDialog).Assembly.GetManifestResourceStream("success.gif"));

    /// <summary>
    /// Default constructor
    /// </summary>
    public DeviceOperationDialog()
    {
        InitializeComponent();

        // The dispatcher is created after InitializeComponent so that it receives a fully built
        // form.
        _dispatcher = new ActionDispatcher(this);

        Text = string.Empty;
        // Click goes through the explicit interface method; the button's DialogResult of Cancel
        // still closes the dialog after the handler runs.
        _BtnOk.Click += ((ColumnSettings)this).RunAction;
    }

    /// <summary>
    /// Getter of <see cref="DeviceOperation"/>
    /// </summary>
    /// <returns></returns>
    // The view interface's Data (ColumnSettings), over the two methods below.
    DeviceOperation ColumnSettings.Data { get { return GetOperation(); } set { SetOperation(value); } }

    private DeviceOperation GetOperation() => _operation;

    /// <summary>
    /// Setter of <see cref="DeviceOperation"/>
    /// </summary>
    /// <param name="operation"><see cref="DeviceOperation"/></param>
    private void SetOperation(DeviceOperation operation)
    {
        _operation = operation;
    }

    void ColumnSettings.UpdateFailureData(int transactionId, object status)
    {
    }

    void ColumnSettings.UpdateCmdResult(int transactionId, object[] status, byte[] data)
    {
    }

    void ColumnSettings.SetControlValue(object state)
    {
    }

    /// <summary>
    /// Initialization status changed
    /// </summary>
    /// <param name="values">Initialization status</param>
    void ColumnSettings.UpdateDeviceFlags(object[] values)
    {
        _ = values[0];
        // The status array holds ok at index 2 and state at index 1; indexes 3 to 6 are title,
        // body, footer and code. Each is cast directly, so an array shorter than seven entries or
        // with other types throws here.
        var (ok, state, title, body, footer, code) = ((bool)values[2], (TestCallState)values[1], (string)values[3], (string)values[4], (string)values[5], (int)values[6]);

        // Status can arrive from a non-UI thread, so the update is marshalled onto the form's
        // thread.
        ControlExtensions2.InvokeSafely(this, () => UpdateView(ok, state, title, body, footer, code));
    }

    void ColumnSettings.UpdatePermissionAccess()
    {
    }

    void ColumnSettings.CloseView() => ControlExtensions2.InvokeSafely(this, Close);

    void ColumnSettings.UpdateObjectIdentifier(int testId)
    {
    }

    void ColumnSettings.RefreshView()
    {
    }

    void ColumnSettings.UpdateLanguageIdentifier(short line)
    {
    }

    /// <summary>
    /// Resetting uses ok false with the default state, so the view ends in the finished layout with
    /// the button visible.
    /// </summary>
    void ColumnSettings.ResetView() => UpdateView(false, default, string.Empty, string.Empty, string.Empty, 0);

    /// <summary>
    /// Button click handler
    /// </summary>
    /// <param name="sender">Event source</param>
    /// <param name="e">Event context</param>
    void ColumnSettings.RunAction(object sender, EventArgs e)
    {
        // An operation whose Action is null sends nothing; _operation must have been set through
        // SetOperation or Initialize before any click, or this line throws.
        if (_operation.Action == null)
            return;

        var action = _operation.Action;
        var command = 0;
        if (action != null)
        {
            // Command is 1 only when the click comes from _BtnOk; any other sender sends 0.
            if (sender == _BtnOk)
                command = 1;

            // Perform command
            action.Invoke(this, new EventUdDevicePerformOperationParameters(_operation.DeviceIdentifier, _operation.DeviceType, _operation.CommandIdentifier, null, command));
        }
    }

    void ColumnSettings.UpdateStationIdentifier(int testId)
    {
    }

    /// <summary>
    /// Prepares the form
    /// </summary>
    /// <param name="context">Context for popup display</param>
    /// <param name="deviceType">Device type</param>
    /// <param name="commandIdentifier">Command identifier</param>
    /// <param name="handler">Close test call handler</param>
    void ColumnSettings.UpdateViewSetting(IUdContext context, int deviceType, int commandIdentifier, EventHandler<EventUdDevicePerformOperationParameters> handler) => SetOperation(new DeviceOperation(ControlExtensions2.GetDeviceIdentifier(context), deviceType, commandIdentifier, handler));

    /// <summary>
    /// Shows the form as a dialog
    /// </summary>
    /// <param name="owner">Owner window</param>
    bool ColumnSettings.CanRemove(IWin32Window owner)
    {
        var result = false;

        // ShowDialog blocks until the form closes; the result is true only when the dialog closed
        // with OK.
        ControlExtensions2.InvokeSafely(this, () => result = ShowDialog(owner) == DialogResult.OK);

        return result;
    }

    /// <summary>
    /// State change handler
    /// </summary>
    /// <param name="ok">New state</param>
    /// <param name="state">New test call state</param>
    /// <param name="title">TCP message</param>
    /// <param name="body">OCP message</param>
    /// <param name="footer">Message data</param>
    /// <param name="code">Message identifier</param>
    private void UpdateView(bool ok, TestCallState state, string title, string body, string footer, int code)
    {
        // The text is set before the layout, because the shrink branch sizes the form from the
        // text box.
        UpdateText(state, title, body, footer, code);
        UpdateView(ok, state);
    }

    /// <summary>
    /// Process message for changing control status
    /// </summary>
    /// <param name="ok">New state</param>
    /// <param name="state">New test call state</param>
    private void UpdateView(bool ok, TestCallState state)
    {
        ControlExtensions2.InvokeSafely(this, () =>
        {
            _TbInit.Visible = !ok;
            _PicInit.Visible = true;

            // This is the horizontal margin around the text box, kept so the width can be rebuilt
            // after a resize.
            var outerWidthDeltaSize = ClientSize.Width - _TbInit.Width;

            if (ok)
            {
                _PicInit.Image = _initializingImage;

                if (state == TestCallState.StandBy)
                    _BtnOk.Visible = true;
                else
                {
                    _PicInit.Visible = false;
                    _BtnOk.Visible = false;

                    // While a non-standby call is running, the picture and button are hidden and
                    // the form shrinks to the text box plus 20 pixels of height.
                    ClientSize = new Size(_TbInit.Size.Width + outerWidthDeltaSize, _TbInit.Height + 20);
                }
            }
            else
            {
                // Once finished, the form may grow back to fit the button and the result picture.
                AutoSizeMode = AutoSizeMode.GrowAndShrink;
                _BtnOk.Visible = true;

                // Only Malfunction shows the failure picture; every other finished state shows the
                // success picture.
                if (state == TestCallState.Malfunction)
                    _PicInit.Image = _failureImage;
                else
                    _PicInit.Image = _successImage;

                _TbInit.AutoSize = false;
            }
        });
    }

    /// <summary>
    /// Process message for changing control data
    /// </summary>
    /// <param name="state">Test call state</param>
    /// <param name="title">TCP message data</param>
    /// <param name="body">OCP message data</param>
    /// <param name="footer">Message data</param>
    /// <param name="code">Message identifier</param>
    private void UpdateText(TestCallState state, string title, string body, string footer, int code)
    {
        ControlExtensions2.InvokeSafely(this, () =>
        {
            // Only in StandBy is the footer rebuilt from the code, title and body; in other states
            // the footer is shown as given.
            if (state == TestCallState.StandBy)
                TestInitMessage.Compose(ref footer, (TestInitCodes)code, title, body);

            _TbInit.Text = footer;
        });
    }

    /// <summary>
    /// Performs application-defined tasks associated with freeing, releasing, or resetting unmanaged resources.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
        if (disposing && (components != null))
            components.Dispose();
        base.Dispose(disposing);
    }

    private void InitializeComponent()
    {
        var resources = new System.ComponentModel.ComponentResourceManager(typeof(DeviceOperationDialog));
        _BtnOk = new Button();
        _PicInit = new PictureBox();
        _TbInit = new TextBox();
        ((System.ComponentModel.ISupportInitialize)_PicInit).BeginInit();
        SuspendLayout();
        // 
        // _BtnOk
        // 
        resources.ApplyResources(_BtnOk, "_BtnOk");
        _BtnOk.DialogResult = DialogResult.Cancel;
        _BtnOk.Name = "_BtnOk";
        _BtnOk.UseVisualStyleBackColor = true;
        // 
        // _PicInit
        // 
        resources.ApplyResources(_PicInit, "_PicInit");
        _PicInit.Name = "_PicInit";
        _PicInit.TabStop = false;
        // 
        // _TbInit
        // 
        resources.ApplyResources(_TbInit, "_TbInit");
        _TbInit.BackColor = System.Drawing.SystemColors.Menu;
        _TbInit.Name = "_TbInit";
        _TbInit.ReadOnly = true;
        // 
        // TestInitializingWindow
        // 
        AcceptButton = _BtnOk;
        resources.ApplyResources(this, "$this");
        AutoScaleMode = AutoScaleMode.Font;
        CancelButton = _BtnOk;
        Controls.Add(_TbInit);
        Controls.Add(_PicInit);
        Controls.Add(_BtnOk);
        FormBorderStyle = FormBorderStyle.FixedDialog;
        MaximizeBox = false;
        MinimizeBox = false;
        Name = "TestInitializingWindow";
        ((System.ComponentModel.ISupportInitialize)_PicInit).EndInit();
        ResumeLayout(false);
        PerformLayout();

    }
}
