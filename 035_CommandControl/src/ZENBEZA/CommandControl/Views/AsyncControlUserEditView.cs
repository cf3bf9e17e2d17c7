/*
 * Modal dialog that collects photo-capture options for an asynchronous device command and reports
 * the choice through a stored callback. A caller stores the request with StartOperation or
 * SetOperation, can enable and preset the options with SetOperationKind, then shows the form with
 * ConfirmWithOwner. Each checkbox unlocks its period text box, and UpdateControlsState enables OK
 * only while an enabled option is checked. Pressing OK or Cancel raises the stored action with the
 * device number, an operation code and the entered periods.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using UdPluginApi.Framework;
using UdPluginApi.Utilities;
using UdPluginApi.Events;

interface IUserEditView{Boolean ConfirmWithOwner(IWin32Window owner);void OnOperationClick(Object sender, EventArgs args);void ReceiveIntObject(Int32 code, Object value);void ReceiveIntArrays(Int32 code, Object[] values, Byte[] data);void ReceiveObject(Object value);FormActionRequest GetOperation();void SetOperation(FormActionRequest operation);void ReceiveParams(Object[] parameters);void ResetForm();void CloseView();void SetOperationKind(Int32 kind);void OnIdle();void ReceiveShort(Int16 value);void RequestReset();void ResetFormIndex(Int32 index);void StartOperation(IUdContext context, Int32 deviceType, Int32 commandIdentifier, EventHandler<EventUdDevicePerformOperationParameters> action);}

namespace ZENBEZA.CommandControl.Views {

    /// <summary>
    ///     Окно параметров асинхронной команды управления.
    /// </summary>
    public class AsyncControlUserEditView : Form, IUserEditView {
        /// <summary>
        /// Handed to each UiExtensions.InvokeSafely call made by this form.
        /// </summary>
        readonly IUdFailureLog failureLog;
        /// <summary>
        /// Current request, set by SetOperation or StartOperation and read by GetOperation and
        /// OnOperationClick.
        /// </summary>
        FormActionRequest operation;
        /// <summary>
        /// Sent both as the one-element device array and as the first parameter of each callback.
        /// </summary>
        Int32 deviceNumber;
        /// <summary>
        /// Last value given to SetOperationKind, after conversion to PhotoSettings.
        /// </summary>
        PhotoSettings operationKind;
        IContainer components;
        CheckBox checkBoxTakePhoto;
        TextBox textBoxTakePhotoPeriodPerSec;
        CheckBox checkBoxRemotePhoto;
        TextBox textBoxRemotePhotoPerMin;
        Button btnOk;
        Button btnCancel;
        PictureBox pictureBox;

        /// <summary>
        ///     Инициализирует новый экземпляр класса
        /// </summary>
        /// <param name="failureLog">Журнал ошибок.</param>
        public AsyncControlUserEditView(IUdFailureLog failureLog) {
            this.failureLog = failureLog;
            InitializeComponent();

            Text = String.Format(LocalizedStrings.GetResourceText070(), string.Empty);

            pictureBox.Visible = false;

            // The casts are needed because OnOperationClick is an explicit interface member,
            // reachable only through IUserEditView.
            btnOk.Click += ((IUserEditView)this).OnOperationClick;
            btnCancel.Click += ((IUserEditView)this).OnOperationClick;
        }


        Boolean IUserEditView.ConfirmWithOwner(IWin32Window owner) {
            // The flag is read after InvokeSafely returns, so it reports OK only if the dialog has
            // run and closed by then; otherwise false is returned.
            var confirmed = false;

            UiExtensions.InvokeSafely(
                this,
                failureLog,
                () => {
                    confirmed = ShowDialog(owner) == DialogResult.OK;
                });

            return confirmed;
        }
        void IUserEditView.OnOperationClick(Object sender, EventArgs args) {
            if (operation.Action == null) {
                return;
            }

            var action = operation.Action;

            if (action != null) {
                int operationCode = 0;
                // Operation code: OK sends 6, Cancel sends 1, and any other sender leaves 0.
                if (sender == btnOk) {
                    operationCode = 6;
                }
                else if (sender == btnCancel) {
                    operationCode = 1;
                }

                // An unchecked option sends an empty string, so both period slots are present in
                // every call; the text is passed as typed, without parsing.
                string takePhotoPeriod = string.Empty;
                if (checkBoxTakePhoto.Checked) {
                    takePhotoPeriod = textBoxTakePhotoPeriodPerSec.Text;
                }
                string remotePhotoPeriod = string.Empty;
                if (checkBoxRemotePhoto.Checked) {
                    remotePhotoPeriod = textBoxRemotePhotoPerMin.Text;
                }
                // Parameter order is device number, take-photo period, remote-photo period.
                var parameters = new object[] { deviceNumber, takePhotoPeriod, remotePhotoPeriod };
                // The event also carries the stored request's device identifier, device type and
                // command identifier.
                action(this, new EventUdDevicePerformOperationParameters(operation.DeviceIdentifier, operation.DeviceType, operation.CommandIdentifier,
                       new[] { deviceNumber }, operationCode, parameters));
            }
        }
        /// <summary>
        ///     Освобождает неуправляемые (а при необходимости и управляемые) ресурсы, используемые <see cref="T:System.Windows.Forms.Form"/>.
        /// </summary>
        /// <param name="disposing">Значение true, если следует освободить управляемые и неуправляемые ресурсы; значение false — только для освобождения неуправляемых ресурсов.</param>
        protected override void Dispose(Boolean disposing) {
            if (disposing && (components != null)) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
        /// <summary>
        /// An option counts only if its checkbox is both enabled and checked; each text box follows
        /// its option, and OK needs at least one. For example, take-photo checked but disabled,
        /// with remote-photo unchecked, leaves OK disabled.
        /// </summary>
        void UpdateControlsState() {
            var takePhoto = checkBoxTakePhoto.Enabled && checkBoxTakePhoto.Checked;
            var remotePhoto = checkBoxRemotePhoto.Enabled && checkBoxRemotePhoto.Checked;

            textBoxTakePhotoPeriodPerSec.Enabled = takePhoto;
            textBoxRemotePhotoPerMin.Enabled = remotePhoto;
            btnOk.Enabled = takePhoto || remotePhoto;
        }
        /// <summary>
        /// Enablement is recomputed first so the text box is enabled before it takes focus; focus
        /// moves only when a box becomes checked.
        /// </summary>
        void CheckBox_CheckedChanged(Object sender, EventArgs args) {
            UpdateControlsState();

            if (sender == checkBoxTakePhoto && checkBoxTakePhoto.Checked) {
                textBoxTakePhotoPeriodPerSec.Focus();
            }
            if (sender == checkBoxRemotePhoto && checkBoxRemotePhoto.Checked) {
                textBoxRemotePhotoPerMin.Focus();
            }
        }
        /// <summary>
        /// Copies each option's settings from kind onto its checkbox and text box through
        /// InvokeSafely; any change to Checked raises CheckedChanged, whose UpdateControlsState
        /// call can override the text box Enabled values set here.
        /// </summary>
        void ApplyOperationKind(PhotoSettings kind) {
            UiExtensions.InvokeSafely(this, failureLog,
                   () => {
                       checkBoxTakePhoto.Enabled = kind.TakePhoto.Enabled;
                       textBoxTakePhotoPeriodPerSec.Enabled = kind.TakePhoto.Enabled;
                       checkBoxTakePhoto.Checked = kind.TakePhoto.Use;
                       checkBoxTakePhoto.Checked = kind.TakePhoto.Period;
                       checkBoxRemotePhoto.Enabled = kind.RemotePhoto.Enabled;
                       textBoxRemotePhotoPerMin.Enabled = kind.RemotePhoto.Enabled;
                       checkBoxRemotePhoto.Checked = kind.RemotePhoto.Use;
                       checkBoxRemotePhoto.Checked = kind.RemotePhoto.Period;
                   });
        }
        void IUserEditView.SetOperation(FormActionRequest request) {
            operation = request;
        }
        FormActionRequest IUserEditView.GetOperation() {
            return operation;
        }
        void IUserEditView.ReceiveParams(Object[] parameters) {
        }
        /// <summary>
        /// UpdateControlsState is called explicitly because unchecking a box that is already
        /// unchecked raises no CheckedChanged.
        /// </summary>
        void IUserEditView.ResetForm() {
            textBoxTakePhotoPeriodPerSec.Text = string.Empty;
            textBoxRemotePhotoPerMin.Text = string.Empty;
            checkBoxTakePhoto.Checked = false;
            checkBoxRemotePhoto.Checked = false;

            UiExtensions.InvokeSafely(this, failureLog, UpdateControlsState);
        }
        void IUserEditView.SetOperationKind(Int32 kind) {
            // The integer is converted to PhotoSettings and then applied to the controls.
            operationKind = (PhotoSettings)kind;
            ApplyOperationKind(operationKind);
        }
        void IUserEditView.ResetFormIndex(Int32 index) {
        }
        void IUserEditView.ReceiveShort(Int16 value) {
        }
        /// <summary>
        /// Goes through the interface because ResetForm is implemented explicitly.
        /// </summary>
        void IUserEditView.RequestReset() {
            ((IUserEditView)this).ResetForm();
        }
        void IUserEditView.CloseView() {
            UiExtensions.InvokeSafely(this, failureLog, Close);
        }
        void IUserEditView.ReceiveIntObject(Int32 code, Object value) {
        }
        void IUserEditView.ReceiveIntArrays(Int32 code, Object[] values, Byte[] data) {
        }
        void IUserEditView.ReceiveObject(Object value) {
        }
        /// <summary>
        /// Builds a request from the context's device identifier, the device type, the command
        /// identifier and the callback, replacing any stored operation.
        /// </summary>
        void IUserEditView.StartOperation(IUdContext context, Int32 deviceType, Int32 commandIdentifier, EventHandler<EventUdDevicePerformOperationParameters> action) {
            ((IUserEditView)this).SetOperation(new FormActionRequest(UiExtensions.GetDeviceIdentifier(context), deviceType, commandIdentifier, action));
        }
        void IUserEditView.OnIdle() {
        }

        /// <summary>
        /// Layout and text come from the resource manager for each control. The CheckedChanged
        /// wiring lets both checkboxes drive UpdateControlsState. AcceptButton and CancelButton map
        /// Enter and Esc to OK and Cancel, and their DialogResult values close the modal dialog.
        /// </summary>
        void InitializeComponent() {
            var resources = new ComponentResourceManager(typeof(AsyncControlUserEditView));
            checkBoxTakePhoto = new CheckBox();
            textBoxTakePhotoPeriodPerSec = new TextBox();
            checkBoxRemotePhoto = new CheckBox();
            textBoxRemotePhotoPerMin = new TextBox();
            btnOk = new Button();
            btnCancel = new Button();
            pictureBox = new PictureBox();
            ((ISupportInitialize)pictureBox).BeginInit();
            SuspendLayout();

            resources.ApplyResources(checkBoxTakePhoto, ResourceDecoder.GetString(1698604594));
            checkBoxTakePhoto.Name = ResourceDecoder.GetString(1698604594);
            checkBoxTakePhoto.UseVisualStyleBackColor = true;
            checkBoxTakePhoto.CheckedChanged += CheckBox_CheckedChanged;

            resources.ApplyResources(textBoxTakePhotoPeriodPerSec, ResourceDecoder.GetString(1698604558));
            textBoxTakePhotoPeriodPerSec.Name = ResourceDecoder.GetString(1698604558);

            resources.ApplyResources(checkBoxRemotePhoto, ResourceDecoder.GetString(1698604571));
            checkBoxRemotePhoto.Name = ResourceDecoder.GetString(1698604571);
            checkBoxRemotePhoto.UseVisualStyleBackColor = true;
            checkBoxRemotePhoto.CheckedChanged += CheckBox_CheckedChanged;

            resources.ApplyResources(textBoxRemotePhotoPerMin, ResourceDecoder.GetString(1698604661));
            textBoxRemotePhotoPerMin.Name = ResourceDecoder.GetString(1698604661);
            textBoxRemotePhotoPerMin.UseSystemPasswordChar = true;

            resources.ApplyResources(btnOk, ResourceDecoder.GetString(1698604612));
            btnOk.DialogResult = DialogResult.OK;
            btnOk.Name = ResourceDecoder.GetString(1698604612);
            btnOk.UseVisualStyleBackColor = true;

            resources.ApplyResources(btnCancel, ResourceDecoder.GetString(1698605979));
            btnCancel.DialogResult = DialogResult.Cancel;
            btnCancel.Name = ResourceDecoder.GetString(1698605979);
            btnCancel.UseVisualStyleBackColor = true;

            resources.ApplyResources(pictureBox, ResourceDecoder.GetString(1698606069));
            pictureBox.Name = ResourceDecoder.GetString(1698606069);
            pictureBox.TabStop = false;

            AcceptButton = btnOk;
            resources.ApplyResources(this, ResourceDecoder.GetString(1698622480));
            AutoScaleMode = AutoScaleMode.Font;
            CancelButton = btnCancel;
            Controls.Add(pictureBox);
            Controls.Add(btnCancel);
            Controls.Add(btnOk);
            Controls.Add(textBoxRemotePhotoPerMin);
            Controls.Add(checkBoxRemotePhoto);
            Controls.Add(textBoxTakePhotoPeriodPerSec);
            Controls.Add(checkBoxTakePhoto);
            FormBorderStyle = FormBorderStyle.FixedSingle;
            MaximizeBox = false;
            MinimizeBox = false;
            Name = ResourceDecoder.GetString(1698604629);
            ShowIcon = false;
            SizeGripStyle = SizeGripStyle.Hide;
            ((ISupportInitialize)pictureBox).EndInit();
            ResumeLayout(false);
            PerformLayout();
        }
    }
}
