// The views the router (ControlViewRouter) registers that no family holds in any version
// (SelectionView, DeviceDetailView, AsyncControlUserMoveRegionView, TypeConfigView, TypeEditorView,
// TypeListView, AlertView), written in their plainest form from the router's calls: one plain window,
// joined from EvteTix's DeviceControlForm (011, the window it opens for its views that exist
// nowhere), on BraleNix's view interface (ColumnSettings). It lists what the control sends and
// reports Start, Close and activation to the host.
using System;
using System.Threading;
using System.Windows.Forms;
using UdPluginApi.Events;
using UdPluginApi.Framework;
using ZalvaRel.Configuration;

namespace BraleNix.CommandControl.Views
{
    internal class ControlViewForm : Form, ColumnSettings
    {
        private readonly ListBox valuesBox = new ListBox();
        private readonly Button startButton = new Button();
        private readonly Button closeButton = new Button();
        private DeviceOperation operation;

        internal ControlViewForm(string title)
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
            startButton.Click += ((ColumnSettings)this).RunAction;
            closeButton.Click += ((ColumnSettings)this).RunAction;
            FormClosed += (sender, e) => Send(ServiceActions.Close);
        }

        /// <summary>
        /// The values the view shows, one a line.
        /// </summary>
        internal ListBox.ObjectCollection Values => valuesBox.Items;

        private void Send(ServiceActions action)
        {
            EventHandler<EventUdDevicePerformOperationParameters> handler = operation?.Action;
            if (handler != null)
            {
                handler(this, new EventUdDevicePerformOperationParameters(operation.DeviceIdentifier, operation.DeviceType, operation.CommandIdentifier, null, (int)action, Array.Empty<object>()));
            }
        }

        private void AddValues(object[] values)
        {
            if (values == null)
            {
                return;
            }

            ControlExtensions2.InvokeSafely(this, delegate
            {
                foreach (object value in values)
                {
                    valuesBox.Items.Add(value == null ? string.Empty : value.ToString());
                }
            });
        }

        DeviceOperation ColumnSettings.Data { get { return operation; } set { operation = value; } }

        void ColumnSettings.UpdateDeviceFlags(object[] values) { AddValues(values); }

        void ColumnSettings.RefreshView() { ControlExtensions2.InvokeSafely(this, valuesBox.Items.Clear); }

        void ColumnSettings.CloseView() { ControlExtensions2.InvokeSafely(this, Close); }

        void ColumnSettings.UpdateObjectIdentifier(int identifier) { }

        void ColumnSettings.ResetView() { ControlExtensions2.InvokeSafely(this, delegate { startButton.Enabled = true; }); }

        void ColumnSettings.UpdateLanguageIdentifier(short identifier) { AddValues(new object[] { identifier }); }

        void ColumnSettings.UpdatePermissionAccess() { ControlExtensions2.InvokeSafely(this, delegate { startButton.Enabled = false; }); }

        void ColumnSettings.UpdateStationIdentifier(int identifier) { }

        void ColumnSettings.UpdateViewSetting(IUdContext context, int deviceType, int commandIdentifier, EventHandler<EventUdDevicePerformOperationParameters> handler)
        {
            operation = new DeviceOperation(ControlExtensions2.GetDeviceIdentifier(context), deviceType, commandIdentifier, handler);
        }

        bool ColumnSettings.CanRemove(IWin32Window owner)
        {
            ControlExtensions2.InvokeSafely(this, delegate { if (!Visible) Show(owner); });
            return true;
        }

        void ColumnSettings.RunAction(object sender, EventArgs e)
        {
            if (sender == startButton)
            {
                Send(ServiceActions.Start);
            }
            else if (sender == closeButton)
            {
                Close();
            }
        }

        void ColumnSettings.UpdateFailureData(int driverIdentifierInFailureProgress, object stackTrace) { AddValues(stackTrace as object[]); }

        void ColumnSettings.UpdateCmdResult(int driverIdentifier, object[] args, byte[] buf) { AddValues(args); }

        void ColumnSettings.SetControlValue(object tag)
        {
            ThreadPool.QueueUserWorkItem(state => Send(ServiceActions.Activate));
        }
    }

    /// <summary>
    /// The areas of an area command and their events (the panel's commands 1 to 3).
    /// </summary>
    internal sealed class SelectionView : ControlViewForm
    {
        internal SelectionView() : base(nameof(SelectionView)) { }
    }

    /// <summary>
    /// A device's details (the panel's command 4).
    /// </summary>
    internal sealed class DeviceDetailView : ControlViewForm
    {
        internal DeviceDetailView() : base(nameof(DeviceDetailView)) { }
    }

    /// <summary>
    /// A user's move to another region (the asynchronous control's command 7).
    /// </summary>
    internal sealed class AsyncControlUserMoveRegionView : ControlViewForm
    {
        internal AsyncControlUserMoveRegionView() : base(nameof(AsyncControlUserMoveRegionView)) { }
    }

    /// <summary>
    /// The panel's alerts (the panel's command 11).
    /// </summary>
    internal sealed class AlertView : ControlViewForm
    {
        internal AlertView() : base(nameof(AlertView)) { }
    }

    /// <summary>
    /// The type configuration's views (commands 1, 2 and 5), over the plug-in's type maker.
    /// </summary>
    internal sealed class TypeConfigView : ControlViewForm
    {
        private readonly TypeMaker maker;

        internal TypeConfigView(TypeMaker maker) : base(nameof(TypeConfigView)) { this.maker = maker; }
    }

    internal sealed class TypeEditorView : ControlViewForm
    {
        private readonly TypeMaker maker;

        internal TypeEditorView(TypeMaker maker) : base(nameof(TypeEditorView)) { this.maker = maker; }
    }

    internal sealed class TypeListView : ControlViewForm
    {
        private readonly TypeMaker maker;

        internal TypeListView(TypeMaker maker) : base(nameof(TypeListView)) { this.maker = maker; }
    }
}
