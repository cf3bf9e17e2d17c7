using System;
using System.Windows.Forms;
using UdPluginApi.Utilities;

namespace IXRIREL.CommandControl.Views
{
    /// <summary>
    /// Window for set or unset area.
    /// </summary>
    public partial class AsyncControlUserEditView : Form, IAsyncControlView
    {
        /// <summary>
        /// Failure logger.
        /// </summary>
        private readonly IUdFailureLog log;

        /// <summary>
        /// State of device control to be performed.
        /// </summary>
        private IDeviceStatusSource action;

        /// <summary>
        /// For which area is currently dialog opened.
        /// </summary>
        private int number;

        /// <summary>
        /// item which is display
        /// </summary>
        /// 
        private OperationRequest itemToPerformOperation;


        /// <summary>
        /// Initializes a new instance of the <see cref="AsyncControlUserEditView"/> class.
        /// </summary>
        /// <param name="failureLog">Failure logger.</param>
        public AsyncControlUserEditView(IUdFailureLog failureLog)
        {
            // The logger is stored before InitializeComponent so every later dispatch through
            // UiDispatcher has it.
            this.log = failureLog;
            this.InitializeComponent();

            // The title format gets an empty string as its only argument, so any placeholder in
            // the resource text renders blank.
            this.Text = string.Format(UiResources.ResourceText43(), string.Empty);
            // The picture box is laid out by the designer resources but kept hidden in this
            // dialog.
            this.pictureBox1.Visible = false;

            // Both buttons share one handler, which tells them apart by sender to pick the command
            // index.
            this.btnCancel.Click += ((IAsyncControlView)this).OnButtonClicked;
            this.btnSelect.Click += ((IAsyncControlView)this).OnButtonClicked;
        }

        /// <summary>
        /// Updates user interface section.
        /// </summary>
        private void UpdateUI()
        {
            // Despite the names, the first flag drives the user name field and the second drives
            // the PIN field.
            bool enableOkButton = this.chbUsername.Enabled && this.chbUsername.Checked;
            bool enableCancelButton = this.chbPin.Enabled && this.chbPin.Checked;

            this.txtUsername.Enabled = enableOkButton;
            this.txtPin.Enabled = enableCancelButton;
            // Confirm stays disabled until at least one of the two boxes is ticked and enabled.
            this.btnSelect.Enabled = enableOkButton | enableCancelButton;
        }

        /// <summary>
        /// User input has changed event receiver.
        /// </summary>
        /// <param name="sender">Event sender.</param>
        /// <param name="e">Event arguments.</param>
        private void Control_CheckedChanged(object sender, EventArgs e)
        {
            // The enabled state is refreshed first, because a disabled text box cannot take focus.
            this.UpdateUI();
            if (sender == this.chbUsername)
            {
                if (this.chbUsername.Checked)
                {
                    this.txtUsername.Focus();
                }
            }
            if (sender == this.chbPin)
            {
                if (this.chbPin.Checked)
                {
                    this.txtPin.Focus();
                }
            }
        }

        /// <summary>
        /// Current area has been changed.
        /// </summary>
        /// <param name="state">New area state.</param>
        private void SetAreaState(IDeviceStatusSource state)
        {
            // The view and state travel in a context object so the update can run later on the UI
            // thread.
            ViewUpdateContext context = new ViewUpdateContext();
            context.view = this;
            context.operationState = state;
            UiDispatcher.Run(this, this.log, new Action(context.UpdateView));
        }

        /// <summary>
        /// Shows the view as dialog.
        /// </summary>
        /// <param name="owner">Form owner.</param>
        void IAsyncControlView.ShowOwnerDialog(IWin32Window owner)
        {
            // show as dialog
            Action showAction = new Action(new ButtonClickContext { owner = this, window = owner }.Show);
            // Showing goes through the dispatcher so the dialog is opened on the form's own thread
            // whatever thread asks for it.
            UiDispatcher.Run(this, this.log, showAction);
        }

        /// <summary>
        /// Close button handler.
        /// </summary>
        void IAsyncControlView.CloseView()
        {
            // close form
            Action closeAction = this.Close;
            // Closing is marshalled the same way, since a form must only be closed from its UI
            // thread.
            UiDispatcher.Run(this, this.log, closeAction);
        }

        /// <summary>
        /// Gets command arguments.
        /// </summary>
        /// <returns>Operation to be performed.</returns>
        OperationRequest IAsyncControlView.GetAction()
        {
            // Null until SetAction or ConfigureAction has been called.
            return this.itemToPerformOperation;
        }

        /// <summary>
        /// Sets command arguments.
        /// </summary>
        /// <param name="value">Operation to be performed.</param>
        void IAsyncControlView.SetAction(OperationRequest value)
        {
            this.itemToPerformOperation = value;
        }

        /// <summary>
        /// Data array handler.
        /// </summary>
        /// <param name="data">Received data.</param>
        void IAsyncControlView.HandleDataArray(object[] data)
        {
        }

        /// <summary>
        /// Identified value handler.
        /// </summary>
        /// <param name="identifier">Value identifier.</param>
        /// <param name="value">Received value.</param>
        void IAsyncControlView.HandleIdentifiedValue(int identifier, object value)
        {
        }

        /// <summary>
        /// Binary payload handler.
        /// </summary>
        /// <param name="identifier">Payload identifier.</param>
        /// <param name="data">Received data.</param>
        /// <param name="payload">Received bytes.</param>
        void IAsyncControlView.HandleBinaryPayload(int identifier, object[] data, byte[] payload)
        {
        }

        /// <summary>
        /// Object handler.
        /// </summary>
        /// <param name="value">Received object.</param>
        void IAsyncControlView.HandleObject(object value)
        {
        }

        /// <summary>
        /// Reset control.
        /// </summary>
        void IAsyncControlView.ResetFields()
        {
            // set control to known state
            this.txtUsername.Text = string.Empty;
            // Texts are cleared before unticking so no stale value can be sent if a box is ticked
            // again.
            this.txtPin.Text = string.Empty;
            this.chbUsername.Checked = false;
            this.chbPin.Checked = false;
            // Unticking raises CheckedChanged, which already updates the UI; the dispatched call
            // also covers boxes that were already unticked.
            Action invoke = this.UpdateUI;
            UiDispatcher.Run(this, this.log, invoke);
        }

        /// <summary>
        /// Apply selected state.
        /// </summary>
        /// <param name="deviceType">Device state.</param>
        void IAsyncControlView.SetOperationState(int deviceType)
        {
            // The integer is cast straight to the status type with no range check, so unknown
            // values pass through.
            this.action = (IDeviceStatusSource)deviceType;
            this.SetAreaState(this.action);
        }

        /// <summary>
        /// Toggle command handler.
        /// </summary>
        void IAsyncControlView.ClearState()
        {
        }

        /// <summary>
        /// Apply command handler.
        /// </summary>
        /// <param name="commandId">Device command identifier.</param>
        void IAsyncControlView.HandleShortValue(short commandId)
        {
        }

        /// <summary>
        /// Reset form.
        /// </summary>
        void IAsyncControlView.ResetForm()
        {
            ((IAsyncControlView)this).ResetFields();
        }

        /// <summary>
        /// Apply command handler.
        /// </summary>
        /// <param name="commandId">Device command identifier.</param>
        void IAsyncControlView.ResetToIdentifier(int commandId)
        {
        }

        /// <summary>
        /// Apply command handler.
        /// </summary>
        /// <param name="deviceIdentifier">Current Device identifier.</param>
        /// <param name="deviceType">Device type.</param>
        /// <param name="commandIdentifier">Command identifier do perform.</param>
        /// <param name="action">Target action handler.</param>
        void IAsyncControlView.ConfigureAction(int deviceIdentifier, int deviceType, int commandIdentifier,
            EventHandler<UdPluginApi.Events.EventUdDevicePerformOperationParameters> action)
        {
            ((IAsyncControlView)this).SetAction(new OperationRequest(deviceIdentifier, deviceType, commandIdentifier, action));
        }

        /// <summary>
        /// User panel close handler.
        /// </summary>
        /// <param name="sender">Event sender.</param>
        /// <param name="e">Event arguments.</param>
        void IAsyncControlView.OnButtonClicked(object sender, EventArgs e)
        {
            //check action target
            if (itemToPerformOperation.Action == null)
            {
                // With no target handler the click is ignored; the cancel button still closes the
                // form through its DialogResult.
                return;
            }

            var eventHandler = itemToPerformOperation.Action;

            if (eventHandler != null)
            {
                // Stays 0 when the sender is neither button.
                int commandIndex = 0;

                if (sender == this.btnSelect)
                {
                    // ok button
                    commandIndex = 6;
                }
                else if (sender == this.btnCancel)
                {
                    // cancel button
                    commandIndex = 1;
                }

                // An unticked box always sends an empty string, even if its text box still holds
                // text.
                string user = string.Empty;

                if (this.chbUsername.Checked)
                {
                    user = this.txtUsername.Text;
                }

                string pin = string.Empty;

                if (this.chbPin.Checked)
                {
                    pin = this.txtPin.Text;
                }

                // The argument order is area number, user name, PIN; the receiving handler reads
                // them by position.
                object[] commandArguments = { this.number, user, pin };

                //perform action

                eventHandler(this, new UdPluginApi.Events.EventUdDevicePerformOperationParameters(
                    itemToPerformOperation.DeviceIdentifier, itemToPerformOperation.DeviceType,
                    itemToPerformOperation.CommandIdentifier, new int[] { this.number },
                    commandIndex, commandArguments));
            }
        }

        /// <summary>
        /// State passed to the user interface update.
        /// </summary>
        private sealed partial class ViewUpdateContext
        {
            public AsyncControlUserEditView view;

            public IDeviceStatusSource operationState;
        }

        /// <summary>
        /// State passed to the dialog display.
        /// </summary>
        private sealed partial class ButtonClickContext
        {
            public AsyncControlUserEditView owner;

            public IWin32Window window;
        }
    }
}
