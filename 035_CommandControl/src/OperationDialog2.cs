/*
 * A modal Windows Forms dialog that acts as the IUserEditView for an OperationPresenter it creates
 * itself. StartOperation or SetOperation stores a FormActionRequest. A click on the perform button
 * turns that request into an EventUdDevicePerformOperationParameters, carrying a sub-operation
 * code and the tags of every item in the available list, and passes it to the request's handler.
 * The Receive methods fill the available list. ReceiveShort relabels the dialog for a language.
 * ResetFormIndex shows a queue position and locks the selected list, and SetOperationKind unlocks
 * it again. Almost every interface call wraps its control changes in an action run through
 * UiExtensions.InvokeSafely with the failure log.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using ZENBEZA.CommandControl;
using ZENBEZA.Config;
using ZENBEZA.Utilities;
using UdPluginApi.Events;
using UdPluginApi.Framework;
using UdPluginApi.Utilities;

/// <summary>
/// A service mode dialog.
/// </summary>
internal sealed class OperationDialog2 : Form, IUserEditView
{
    #region Fields

    /// <summary>
    /// Failure log.
    /// </summary>
    private readonly IUdFailureLog log;

    /// <summary>
    /// Current request. Can be <c>null</c>.
    /// </summary>
    private FormActionRequest parameters;

    /// <summary>
    /// Presenter of this view.
    /// </summary>
    private OperationPresenter presenter;

    /// <summary>
    /// Designer components.
    /// </summary>
    private IContainer components;

    /// <summary>
    /// Cancel button.
    /// </summary>
    private Button cancelButton;

    /// <summary>
    /// Perform button.
    /// </summary>
    private Button performButton;

    /// <summary>
    /// List of available actions.
    /// </summary>
    private ListView availableList;

    /// <summary>
    /// Label of the available actions.
    /// </summary>
    private Label availableLabel;

    /// <summary>
    /// Group of the selected items.
    /// </summary>
    private GroupBox selectedGroup;

    /// <summary>
    /// List of the selected items.
    /// </summary>
    private ListView selectedList;

    #endregion

    #region Constructors and destructors

    /// <summary>
    /// Initializes a new instance of the <see cref="OperationDialog2"/> class.
    /// </summary>
    /// <param name="log">Failure log.</param>
    public OperationDialog2(IUdFailureLog log)
    {
        // The log must be set before the presenter exists, because every InvokeSafely call passes
        // it.
        this.log = log;
        // This must run first, because the lines below use controls that exist only after it.
        this.InitializeComponent();
        this.presenter = new OperationPresenter(this);

        // The two lists get different image lists: class images for the available actions and
        // icons for the selected items.
        this.availableList.SmallImageList = UiExtensions.CreateClassImageList();
        this.selectedList.SmallImageList = UiExtensions.CreateIconList();
        
        // These are the same three fixed entries that ReceiveShort puts back after clearing the
        // list.
        this.selectedList.Items.Add(LocalizedStrings.GetResourceText113());
        this.selectedList.Items.Add(LocalizedStrings.GetResourceText114());
        this.selectedList.Items.Add(LocalizedStrings.GetResourceText115());
        
        // OnOperationClick is implemented explicitly, so it can only be reached through the
        // interface cast.
        this.performButton.Click += ((IUserEditView)this).OnOperationClick;
    }

    #endregion

    #region IUserEditView Members

    /// <inheritdoc />
    FormActionRequest IUserEditView.GetOperation()
    {
        // This is null until StartOperation or SetOperation has run.
        return this.parameters;
    }

    /// <inheritdoc />
    void IUserEditView.SetOperation(FormActionRequest value)
    {
        this.parameters = value;
    }

    /// <inheritdoc />
    void IUserEditView.ReceiveIntObject(int value, object argument)
    {
    }

    /// <inheritdoc />
    void IUserEditView.ReceiveIntArrays(int value, object[] arguments, byte[] data)
    {
    }

    /// <inheritdoc />
    void IUserEditView.ReceiveObject(object value)
    {
    }

    /// <inheritdoc />
    void IUserEditView.ReceiveParams(object[] actions)
    {
        // Items are appended, not replaced. ResetForm is what clears earlier entries.
        Action action = () =>
            {
                foreach (var o in actions)
                {
                    // Each object in actions becomes one list item through
                    // ControlCommandService.GetListViewItem, in array order.
                    this.availableList.Items.Add(ControlCommandService.GetListViewItem(o));
                }
            };

        UiExtensions.InvokeSafely(this, this.log, action);
    }

    /// <inheritdoc />
    void IUserEditView.ResetForm()
    {
        // Passing the Clear method group avoids allocating a lambda.
        UiExtensions.InvokeSafely(this, this.log, this.availableList.Items.Clear);
    }

    /// <inheritdoc />
    void IUserEditView.CloseView()
    {
        UiExtensions.InvokeSafely(this, this.log, this.Close);
    }

    /// <inheritdoc />
    void IUserEditView.SetOperationKind(int count)
    {
        Action action = () =>
            {
                // A count of 0 shows the cancel-queue caption, and any other count shows the close
                // caption.
                this.performButton.Text = count == 0 ? Resources.Get("service.cancelQueue.caption") : Resources.Get("actionbar.close");
                // This undoes the disabling done by ResetFormIndex.
                this.selectedList.Enabled = true;
            };

        UiExtensions.InvokeSafely(this, this.log, action);
    }

    /// <inheritdoc />
    void IUserEditView.OnIdle()
    {
        // This resets the cancel button caption to its localized text.
        Action action = this.UpdateCancelCaption;
        UiExtensions.InvokeSafely(this, this.log, action);
    }

    /// <inheritdoc />
    void IUserEditView.ReceiveShort(short languageKey)
    {
        Action action = () =>
            {
                // The short is cast directly to Language, so it must match one of that enum's
                // values.
                Language lang = (Language)languageKey;

                // Update language
                this.availableLabel.Text = Resources.Get("service.non-executing.caption", lang);
                this.selectedList.Text = Resources.Get("service.executing.caption", lang);

                // Update selected list items
                this.selectedList.Items.Clear();
                // Unlike the two captions above, these entries come from LocalizedStrings with no
                // language argument.
                this.selectedList.Items.Add(LocalizedStrings.GetResourceText113());
                this.selectedList.Items.Add(LocalizedStrings.GetResourceText114());
                this.selectedList.Items.Add(LocalizedStrings.GetResourceText115());
            };

        UiExtensions.InvokeSafely(this, this.log, action);
    }

    /// <inheritdoc />
    void IUserEditView.RequestReset()
    {
        Action action = this.ResetControls;
        // ResetControls itself calls two interface methods that go through InvokeSafely again.
        UiExtensions.InvokeSafely(this, this.log, action);
    }

    /// <inheritdoc />
    void IUserEditView.OnOperationClick(object sender, EventArgs e)
    {
        // This dereferences parameters, so a click before StartOperation or SetOperation throws a
        // NullReferenceException.
        if (this.parameters.Action == null)
        {
            return;
        }

        EventHandler<EventUdDevicePerformOperationParameters> handler = this.parameters.Action;
        if (handler != null)
        {
            var argument = new List<object>();
            // The sub-operation code is chosen by sender. The perform button gives 3 plus every
            // available item's tag, in list order: three listed items give a three-element array.
            // The cancel button gives 1, and any other sender gives 0; both send an empty array.
            int subOperation = 0;
            if (sender == this.performButton)
            {
                subOperation = 3;
                foreach (ListViewItem item in this.availableList.Items)
                {
                    argument.Add(item.Tag);
                }
            }
            else if (sender == this.cancelButton)
            {
                subOperation = 1;
            }
            
            // The request's CommandIdentifier is passed in the third position, and the fourth
            // argument is always null.
            handler(this, new EventUdDevicePerformOperationParameters(this.parameters.DeviceIdentifier, this.parameters.DeviceType, this.parameters.CommandIdentifier, null, subOperation, argument.ToArray()));
        }
    }

    /// <inheritdoc />
    void IUserEditView.ResetFormIndex(int index)
    {
        Action action = () =>
            {
                this.selectedList.Enabled = false;
                this.selectedList.Items.Clear();
                // The index is formatted into the localized queue text. For example, ResetControls
                // passes 0.
                this.selectedList.Items.Add(Resources.Get("service.queue.queued").Localize(index));
            };

        UiExtensions.InvokeSafely(this, this.log, action);
    }

    /// <inheritdoc />
    void IUserEditView.StartOperation(IUdContext context, int deviceType, int deviceIdentifier, EventHandler<EventUdDevicePerformOperationParameters> eventHandler)
    {
        // This replaces any earlier request. The value derived from context goes first, and the
        // deviceIdentifier argument goes third.
        this.parameters = new FormActionRequest(UiExtensions.GetDeviceIdentifier(context), deviceType, deviceIdentifier, eventHandler);
    }

    /// <inheritdoc />
    bool IUserEditView.ConfirmWithOwner(IWin32Window parent)
    {
        bool result = false;
        // The lambda writes the captured local, so result stays false unless ShowDialog returns
        // OK.
        Action action = () =>
            {
                // ShowDialog blocks until the dialog closes. The cancel button is the form's
                // CancelButton, so pressing it ends the dialog with Cancel.
                DialogResult dialogResult = this.ShowDialog(parent);
                result = dialogResult == DialogResult.OK;
            };

        UiExtensions.InvokeSafely(this, this.log, action);
        return result;
    }

    #endregion

    #region Methods

    /// <inheritdoc />
    protected override void Dispose(bool disposing)
    {
        // Child components are disposed only on an explicit dispose, but base.Dispose runs in both
        // cases.
        if (disposing && this.components != null)
        {
            this.components.Dispose();
        }

        base.Dispose(disposing);
    }

    /// <summary>
    /// Creates the controls of the dialog.
    /// </summary>
    private void InitializeComponent()
    {
        ComponentResourceManager resources = new ComponentResourceManager(typeof(OperationDialog2));
        this.cancelButton = new Button();
        this.performButton = new Button();
        this.availableList = new ListView();
        this.availableLabel = new Label();
        this.selectedGroup = new GroupBox();
        this.selectedList = new ListView();
        this.selectedGroup.SuspendLayout();
        this.SuspendLayout();

        resources.ApplyResources(this.cancelButton, ResourceDecoder.GetString(1698606700));
        this.cancelButton.DialogResult = DialogResult.Cancel;
        this.cancelButton.Name = ResourceDecoder.GetString(1698606700);
        this.cancelButton.UseVisualStyleBackColor = true;

        resources.ApplyResources(this.performButton, ResourceDecoder.GetString(1698606599));
        this.performButton.Name = ResourceDecoder.GetString(1698606599);
        this.performButton.UseVisualStyleBackColor = true;

        resources.ApplyResources(this.availableList, ResourceDecoder.GetString(1698607068));
        this.availableList.BackColor = SystemColors.Info;
        this.availableList.BorderStyle = BorderStyle.FixedSingle;
        this.availableList.HideSelection = false;
        this.availableList.Name = ResourceDecoder.GetString(1698607068);
        this.availableList.UseCompatibleStateImageBehavior = false;
        this.availableList.View = View.List;

        resources.ApplyResources(this.availableLabel, ResourceDecoder.GetString(1698607042));
        this.availableLabel.Name = ResourceDecoder.GetString(1698607042);

        resources.ApplyResources(this.selectedGroup, ResourceDecoder.GetString(1698607002));
        this.selectedGroup.Controls.Add(this.selectedList);
        this.selectedGroup.Name = ResourceDecoder.GetString(1698607002);
        this.selectedGroup.TabStop = false;

        resources.ApplyResources(this.selectedList, ResourceDecoder.GetString(1698607094));
        this.selectedList.BackColor = SystemColors.Control;
        this.selectedList.BorderStyle = BorderStyle.None;
        this.selectedList.HideSelection = false;
        this.selectedList.Name = ResourceDecoder.GetString(1698607094);
        this.selectedList.TabStop = false;
        this.selectedList.UseCompatibleStateImageBehavior = false;
        this.selectedList.View = View.List;

        resources.ApplyResources(this, ResourceDecoder.GetString(1698622480));
        this.AutoScaleMode = AutoScaleMode.Font;
        this.CancelButton = this.cancelButton;
        this.Controls.Add(this.cancelButton);
        this.Controls.Add(this.performButton);
        this.Controls.Add(this.availableList);
        this.Controls.Add(this.availableLabel);
        this.Controls.Add(this.selectedGroup);
        this.Name = ResourceDecoder.GetString(1698604407);
        this.selectedGroup.ResumeLayout(false);
        this.ResumeLayout(false);
    }

    /// <summary>
    /// Updates the caption of the cancel button.
    /// </summary>
    private void UpdateCancelCaption()
    {
        this.cancelButton.Text = LocalizedStrings.GetResourceText009();
    }

    /// <summary>
    /// Disables the perform button and resets the lists.
    /// </summary>
    private void ResetControls()
    {
        // The perform button is disabled first. The available list is then cleared, and the
        // selected list is locked and shows queue position 0.
        this.performButton.Enabled = false;
        ((IUserEditView)this).ResetForm();
        ((IUserEditView)this).ResetFormIndex(0);
    }

    #endregion
}
