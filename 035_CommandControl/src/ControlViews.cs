// The control windows ControlHost2 registers whose own window is in no part (the area set and unset
// dialogs, the camera PTZ window, the region move, the range test's results, the firmware type views),
// written from the router's registrations and the IUserEditView calls it makes, as IXRIREL's router (044)
// opens its missing line dialogs: one plain window that lists what the control sends and whose buttons send
// the control's service actions (ServiceActions; its Close button closes the control too), and one named
// subclass per registration, with the constructor the router calls.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using UdPluginApi.Events;
using UdPluginApi.Framework;
using UdPluginApi.Utilities;
using ZalvaRel.Configuration;
using ZENBEZA.CommandControl;

internal class ControlValuesForm : Form, IUserEditView
{
    private readonly IUdFailureLog failureLog;
    private readonly ListBox valuesBox = new ListBox { Dock = DockStyle.Fill };
    private readonly Label stateLabel = new Label { Dock = DockStyle.Top, AutoSize = true };
    private readonly FlowLayoutPanel buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, AutoSize = true };
    private FormActionRequest request;

    internal ControlValuesForm(IUdFailureLog failureLog, string title, params ServiceActions[] actions)
    {
        this.failureLog = failureLog;
        Text = title;
        Width = 420;
        Height = 320;
        Controls.Add(valuesBox);
        Controls.Add(stateLabel);
        Controls.Add(buttons);
        foreach (ServiceActions action in actions.Concat(new[] { ServiceActions.Close }))
        {
            var button = new Button { Text = action.ToString(), Tag = action, AutoSize = true };
            button.Click += ((IUserEditView)this).OnOperationClick;
            buttons.Controls.Add(button);
        }
    }

    /// <summary>
    /// The lines shown, in their order.
    /// </summary>
    internal IEnumerable<string> GetLines() => valuesBox.Items.Cast<object>().Select(item => item.ToString());

    /// <summary>
    /// The state the control last reported.
    /// </summary>
    internal string GetState() => stateLabel.Text;

    private void Run(Action action) => UiExtensions.InvokeSafely(this, failureLog, action);

    private static string Line(object[] values) => string.Join(" ", (values ?? new object[0]).Select(value => value == null ? string.Empty : value.ToString()));

    FormActionRequest IUserEditView.GetOperation() => request;

    void IUserEditView.SetOperation(FormActionRequest operation) => request = operation;

    void IUserEditView.StartOperation(IUdContext context, int deviceType, int commandIdentifier, EventHandler<EventUdDevicePerformOperationParameters> action)
    {
        ((IUserEditView)this).SetOperation(new FormActionRequest(UiExtensions.GetDeviceIdentifier(context), deviceType, commandIdentifier, action));
    }

    /// <summary>
    /// A button sends its service action with the selected line's values; Close also closes the
    /// window.
    /// </summary>
    void IUserEditView.OnOperationClick(object sender, EventArgs args)
    {
        var action = (ServiceActions)((Control)sender).Tag;
        EventHandler<EventUdDevicePerformOperationParameters> handler = request?.Action;
        if (handler != null)
        {
            object[] selected = valuesBox.SelectedItem is string line ? line.Split(' ') : new object[0];
            handler(this, new EventUdDevicePerformOperationParameters(request.DeviceIdentifier, request.DeviceType, request.CommandIdentifier, null, (int)action, selected));
        }

        if (action == ServiceActions.Close)
        {
            Run(Close);
        }
    }

    bool IUserEditView.ConfirmWithOwner(IWin32Window owner)
    {
        bool shown = false;
        Run(() =>
        {
            if (!Visible)
            {
                Show(owner);
                shown = true;
            }
        });
        return shown;
    }

    void IUserEditView.ReceiveParams(object[] parameters) => Run(() => valuesBox.Items.Add(Line(parameters)));

    void IUserEditView.ReceiveIntObject(int code, object value) => Run(() => valuesBox.Items.Add(code + " " + Line(value as object[] ?? new[] { value })));

    void IUserEditView.ReceiveIntArrays(int code, object[] values, byte[] data) => Run(() => valuesBox.Items.Add(code + " " + Line(values)));

    void IUserEditView.ReceiveObject(object value) => Run(() => valuesBox.Items.Add(value == null ? string.Empty : value.ToString()));

    /// <summary>
    /// A line the control takes back (a resolved alarm): the line that starts with its number.
    /// </summary>
    void IUserEditView.ReceiveShort(short value)
    {
        Run(() =>
        {
            string prefix = value + " ";
            foreach (string line in GetLines().Where(line => line.StartsWith(prefix, StringComparison.Ordinal) || line == value.ToString()).ToArray())
            {
                valuesBox.Items.Remove(line);
            }
        });
    }

    void IUserEditView.SetOperationKind(int kind) => Run(() => stateLabel.Text = kind.ToString());

    void IUserEditView.ResetFormIndex(int index) => Run(() => stateLabel.Text = index.ToString());

    void IUserEditView.ResetForm() => Run(valuesBox.Items.Clear);

    void IUserEditView.RequestReset() => ((IUserEditView)this).ResetForm();

    void IUserEditView.OnIdle()
    {
    }

    void IUserEditView.CloseView() => Run(Close);
}

/// <summary>The area set and part set dialog (the security panel's commands 1 to 3).</summary>
internal sealed class FailureLoggingControl : ControlValuesForm
{
    internal FailureLoggingControl(IUdFailureLog failureLog) : base(failureLog, "FailureLoggingControl", ServiceActions.Inhibit, ServiceActions.Forced, ServiceActions.Confirm) { }
}

/// <summary>The area unset dialog (the security panel's command 4).</summary>
internal sealed class FailureLoggingPanel : ControlValuesForm
{
    internal FailureLoggingPanel(IUdFailureLog failureLog) : base(failureLog, "FailureLoggingPanel", ServiceActions.Confirm) { }
}

/// <summary>The camera PTZ window (command 1).</summary>
internal sealed class FailureLoggingForm : ControlValuesForm
{
    internal FailureLoggingForm(IUdFailureLog failureLog) : base(failureLog, "FailureLoggingForm", ServiceActions.Start) { }
}

/// <summary>The region move of the asynchronous control (command 7).</summary>
internal sealed class AsyncControlUserMoveRegionView : ControlValuesForm
{
    internal AsyncControlUserMoveRegionView(IUdFailureLog failureLog) : base(failureLog, "AsyncControlUserMoveRegionView", ServiceActions.Start) { }
}

/// <summary>The range test's camera results (the PIR camera's command 2).</summary>
internal sealed class PirCameraQueryForm : ControlValuesForm
{
    internal PirCameraQueryForm(IUdFailureLog failureLog) : base(failureLog, "PirCameraQueryForm", ServiceActions.Activate, ServiceActions.Start) { }
}

/// <summary>The firmware's type panel (command 2).</summary>
internal sealed class TypeMakerPanel : ControlValuesForm
{
    private readonly TypeMaker typeMaker;

    internal TypeMakerPanel(IUdFailureLog failureLog, TypeMaker typeMaker) : base(failureLog, "TypeMakerPanel", ServiceActions.Begin, ServiceActions.Abort)
    {
        this.typeMaker = typeMaker;
    }
}

/// <summary>The firmware's type dialog (command 5).</summary>
internal sealed class TypeMakerDialog : ControlValuesForm
{
    private readonly TypeMaker typeMaker;

    internal TypeMakerDialog(IUdFailureLog failureLog, TypeMaker typeMaker) : base(failureLog, "TypeMakerDialog", ServiceActions.Execute, ServiceActions.BeginAuto)
    {
        this.typeMaker = typeMaker;
    }
}

/// <summary>
/// Written from its caller (ControlHost2's report of a control it has no window for): the text goes
/// to the failure log.
/// </summary>
internal static class Helpers
{
    internal static void ReportToUdFailureLog(Control view, IUdFailureLog failureLog, string text)
    {
        if (failureLog != null && failureLog.LogOn)
        {
            failureLog.Write(text);
        }
    }
}
