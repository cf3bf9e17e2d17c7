using System;
using System.Windows.Forms;
using IXRIREL.CommandControl;
using IXRIREL.Utilities;
using UdPluginApi.Events;
using UdPluginApi.Framework;
using UdPluginApi.Utilities;

/// <summary>
/// A command window CommandRouter opens for a (device type, command) pair whose own window is not
/// in the tree (the local line test, status and settings, the async-control settings and the
/// device service window): it lists the values the panel sends, and its Start and Close buttons
/// send the command's operation (step 0 and 1, as CallResultDialog's buttons). Joined from
/// EvteTix's DeviceControlForm (011) on IXRIREL's IAsyncControlView.
/// </summary>
internal class DeviceCommandDialog : Form, IAsyncControlView
{
    private readonly IUdFailureLog failureLog;
    private readonly ListBox valuesBox = new ListBox();
    private readonly Button startButton = new Button();
    private readonly Button closeButton = new Button();
    private OperationRequest request;

    internal DeviceCommandDialog(IUdFailureLog failureLog, string title)
    {
        this.failureLog = failureLog;
        Text = title;
        Width = 400;
        Height = 300;
        valuesBox.Dock = DockStyle.Fill;
        startButton.Text = "Start";
        startButton.Dock = DockStyle.Bottom;
        closeButton.Text = "Close";
        closeButton.Dock = DockStyle.Bottom;
        Controls.Add(valuesBox);
        Controls.Add(startButton);
        Controls.Add(closeButton);
        CancelButton = closeButton;
        startButton.Click += ((IAsyncControlView)this).OnButtonClicked;
        closeButton.Click += ((IAsyncControlView)this).OnButtonClicked;
    }

    private void AddValues(object[] values)
    {
        if (values == null)
            return;
        UiDispatcher.Invoke(this, failureLog, delegate
        {
            foreach (object value in values)
                valuesBox.Items.Add(value == null ? string.Empty : value.ToString());
        });
    }

    OperationRequest IAsyncControlView.GetAction() => request;

    void IAsyncControlView.SetAction(OperationRequest value) => request = value;

    void IAsyncControlView.HandleDataArray(object[] data) => AddValues(data);

    void IAsyncControlView.ResetFields() { }

    void IAsyncControlView.CloseView() => UiDispatcher.Invoke(this, failureLog, Close);

    void IAsyncControlView.SetOperationState(int state) => UiDispatcher.Invoke(this, failureLog, () => startButton.Enabled = state == 0);

    void IAsyncControlView.ClearState() { }

    void IAsyncControlView.HandleShortValue(short value) => AddValues(new object[] { value });

    void IAsyncControlView.ResetForm() => UiDispatcher.Invoke(this, failureLog, valuesBox.Items.Clear);

    void IAsyncControlView.ResetToIdentifier(int identifier) { }

    void IAsyncControlView.ConfigureAction(int deviceIdentifier, int deviceType, int commandIdentifier, EventHandler<EventUdDevicePerformOperationParameters> action)
    {
        ((IAsyncControlView)this).SetAction(new OperationRequest(deviceIdentifier, deviceType, commandIdentifier, action));
    }

    void IAsyncControlView.ShowOwnerDialog(IWin32Window owner) => UiDispatcher.Invoke(this, failureLog, () => { if (!Visible) Show(owner); });

    void IAsyncControlView.OnButtonClicked(object sender, EventArgs e)
    {
        EventHandler<EventUdDevicePerformOperationParameters> action = request.Action;
        if (action != null)
        {
            action(this, new EventUdDevicePerformOperationParameters(request.DeviceIdentifier, request.DeviceType, request.CommandIdentifier, null, sender == closeButton ? 1 : 0, new object[0]));
        }
        if (sender == closeButton)
        {
            Close();
        }
    }

    void IAsyncControlView.HandleIdentifiedValue(int identifier, object value) => AddValues(value as object[] ?? new[] { value });

    void IAsyncControlView.HandleBinaryPayload(int identifier, object[] data, byte[] payload) => AddValues(data);

    void IAsyncControlView.HandleObject(object value) => AddValues(new[] { value });
}

/// <summary>The local line test (LOCALLINES commands 1 to 3).</summary>
internal sealed class LineTestDialog : DeviceCommandDialog
{
    internal LineTestDialog(IUdFailureLog failureLog) : base(failureLog, ATSDevices.LOCALLINES.ToString()) { }
}

/// <summary>The local line status (LOCALLINES command 4).</summary>
internal sealed class LineStatusDialog : DeviceCommandDialog
{
    internal LineStatusDialog(IUdFailureLog failureLog) : base(failureLog, ATSDevices.LOCALLINES.ToString()) { }
}

/// <summary>The local line settings (LOCALLINES command 6).</summary>
internal sealed class LineSettingsDialog : DeviceCommandDialog
{
    internal LineSettingsDialog(IUdFailureLog failureLog) : base(failureLog, ATSDevices.LOCALLINES.ToString()) { }
}

/// <summary>The async-control settings (ASYNCCTRL command 8).</summary>
internal sealed class AsyncControlSettingsView : DeviceCommandDialog
{
    private readonly IUdEnvironmentInfo environment;

    internal AsyncControlSettingsView(IUdFailureLog failureLog, IUdEnvironmentInfo environment) : base(failureLog, ATSDevices.ASYNCCTRL.ToString())
    {
        this.environment = environment;
    }
}

/// <summary>The PIR camera's service window (PIRCAM command 2).</summary>
internal sealed class DeviceServiceForm : DeviceCommandDialog
{
    internal DeviceServiceForm(IUdFailureLog failureLog) : base(failureLog, ATSDevices.PIRCAM.ToString()) { }
}
