using System;
using System.Threading;
using System.Windows.Forms;
using EvteTix.CommandControl;
using EvteTix.Utilities;
using UdPluginApi.Events;
using UdPluginApi.Framework;

/// <summary>
/// A device control window the router opens for a (device, command) pair whose own window no family
/// holds (failure log, device setup): it lists the values the panel sends and
/// reports Start, Close and activation to the host, like the sensor list window.
/// </summary>
internal class DeviceControlForm : Form, ICommandExecutor
{
    private readonly ListBox valuesBox = new ListBox();
    private readonly Button startButton = new Button();
    private readonly Button closeButton = new Button();
    private CommandArgs args;

    internal DeviceControlForm(string title)
    {
        Text = title;
        Width = 400;
        Height = 300;
        valuesBox.Dock = DockStyle.Fill;
        startButton.Text = "Start";
        startButton.Dock = DockStyle.Bottom;
        closeButton.Text = "Close";
        closeButton.Dock = DockStyle.Bottom;
        closeButton.DialogResult = DialogResult.Cancel;
        Controls.Add(valuesBox);
        Controls.Add(startButton);
        Controls.Add(closeButton);
        CancelButton = closeButton;
        startButton.Click += ((ICommandExecutor)this).Execute;
        closeButton.Click += ((ICommandExecutor)this).Execute;
        FormClosed += (sender, e) => Send(ServiceActions.Close);
    }

    private void Send(ServiceActions action)
    {
        EventHandler<EventUdDevicePerformOperationParameters> handler = args == null ? null : args.Action;
        if (handler != null)
            handler(this, new EventUdDevicePerformOperationParameters(args.DeviceIdentifier, args.DeviceType, args.CommandIdentifier, null, (int)action, Array.Empty<object>()));
    }

    private void AddValues(object[] values)
    {
        if (values == null)
            return;
        UiThreadHelper.Invoke(this, delegate
        {
            foreach (object value in values)
                valuesBox.Items.Add(value == null ? string.Empty : value.ToString());
        });
    }

    CommandArgs ICommandExecutor.Execute() { return args; }

    void ICommandExecutor.Execute(CommandArgs commandArgs) { args = commandArgs; }

    void ICommandExecutor.Execute(object[] arguments) { AddValues(arguments); }

    void ICommandExecutor.PrepareQuery() { UiThreadHelper.Invoke(this, valuesBox.Items.Clear); }

    void ICommandExecutor.Stop() { UiThreadHelper.Invoke(this, Close); }

    void ICommandExecutor.Execute(int value) { }

    void ICommandExecutor.Pause() { UiThreadHelper.Invoke(this, delegate { startButton.Enabled = false; }); }

    void ICommandExecutor.Execute(short value) { AddValues(new object[] { value }); }

    void ICommandExecutor.Resume() { UiThreadHelper.Invoke(this, delegate { startButton.Enabled = true; }); }

    void ICommandExecutor.PrepareQuery(int value) { }

    void ICommandExecutor.Execute(IUdContext context, int deviceType, int commandId, EventHandler<EventUdDevicePerformOperationParameters> handler)
    {
        args = new CommandArgs(UiThreadHelper.GetContext(context), deviceType, commandId, handler);
    }

    void ICommandExecutor.Execute(IWin32Window owner)
    {
        UiThreadHelper.Invoke(this, delegate { if (!Visible) Show(owner); });
    }

    void ICommandExecutor.Execute(object sender, EventArgs e)
    {
        if (sender == startButton)
            Send(ServiceActions.Start);
        else if (sender == closeButton)
            Close();
    }

    void ICommandExecutor.Execute(int commandId, object argument) { AddValues(argument as object[]); }

    void ICommandExecutor.Execute(int commandId, object[] arguments, byte[] data) { AddValues(arguments); }

    void ICommandExecutor.Execute(object argument)
    {
        ThreadPool.QueueUserWorkItem(state => Send(ServiceActions.Activate));
    }
}

/// <summary>
/// The failure log window of an Aonir device.
/// </summary>
internal sealed class FailureLogControl : DeviceControlForm
{
    private readonly UdPluginApi.Utilities.IUdFailureLog failureLog;

    internal FailureLogControl(UdPluginApi.Utilities.IUdFailureLog failureLog)
        : base(ATSDevices.Aonir.ToString())
    {
        this.failureLog = failureLog;
    }
}

/// <summary>
/// The setup window of a Sarp device.
/// </summary>
internal sealed class DeviceSetupControl : DeviceControlForm
{
    internal DeviceSetupControl()
        : base(ATSDevices.Sarp.ToString())
    {
    }
}
