/*
 * Shows a modal dialog with a checked list and a check-all box, and reports the user's choice
 * through the ColumnSettings view interface. The host stores a DeviceOperation through
 * UpdateViewSetting or Data, then sends items, an index and a key through interface calls, each
 * applied on the UI thread via InvokeSafely with a small holder object. OK sends the ids of all
 * checked items with code 3, and Cancel sends code 1 with no ids. RefreshView disables OK and
 * closes the form, while ResetView empties it.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using UdPluginApi.Events;
using UdPluginApi.Framework;

internal sealed partial class EventLogView : Form, ColumnSettings
{
    /// <summary>
    /// Supplies the handler and identifiers that RunAction uses for every button click.
    /// </summary>
    private DeviceOperation LmmiOwner;

    private ActionDispatcher ownerDisposer;

    private IContainer components;

    internal CheckedListBox itemList;

    private CheckBox setAll;

    private Button okButton;

    private Button cancelButton;

    internal EventLogView()
    {
        InitializeComponent();
        ownerDisposer = new ActionDispatcher(this);
        cancelButton.Click += ((ColumnSettings)this).RunAction;
        okButton.Click += ((ColumnSettings)this).RunAction;
    }

    // The view interface's Data (ColumnSettings), over the two methods below.
    DeviceOperation ColumnSettings.Data { get { return GetMMI(); } set { SetMMI(value); } }

    private DeviceOperation GetMMI()
    {
        return LmmiOwner;
    }

    private void SetMMI(DeviceOperation val)
    {
        LmmiOwner = val;
    }

    void ColumnSettings.UpdateFailureData(int hwnd, object thisPointer)
    {
    }

    void ColumnSettings.UpdateCmdResult(int hwnd, object[] dataToTransfer, byte[] binaryData)
    {
    }

    void ColumnSettings.SetControlValue(object dataToUpdate)
    {
    }

    void ColumnSettings.UpdateDeviceFlags(object[] tuple)
    {
        // The tuple and the form go into an ItemsUpdate whose Apply runs on the UI thread.
        ItemsUpdate update = new ItemsUpdate();
        update.items = tuple;
        update.form = this;
        System.Action action = update.Apply;
        ControlExtensions2.InvokeSafely(this, action);
    }

    void ColumnSettings.UpdatePermissionAccess()
    {
    }

    void ColumnSettings.CloseView()
    {
        ControlExtensions2.InvokeSafely(this, new System.Action(Close));
    }

    void ColumnSettings.UpdateObjectIdentifier(int state)
    {
        // Same holder pattern, carrying the index to the UI thread.
        IndexUpdate update = new IndexUpdate();
        update.form = this;
        update.index = state;
        System.Action action = update.Apply;
        ControlExtensions2.InvokeSafely(this, action);
    }

    void ColumnSettings.RefreshView()
    {
        System.Action action = delegate
        {
            // OK is disabled before the close, so it cannot fire while the form is going away.
            okButton.Enabled = false;
            Close();
        };
        ControlExtensions2.InvokeSafely(this, action);
    }

    void ColumnSettings.UpdateLanguageIdentifier(short key)
    {
        // Same holder pattern, carrying the key to the UI thread.
        KeyUpdate update = new KeyUpdate();
        update.form = this;
        update.key = key;
        System.Action action = update.Apply;
        ControlExtensions2.InvokeSafely(this, action);
    }

    void ColumnSettings.ResetView()
    {
        System.Action action = delegate
        {
            // Clears all items and leaves OK disabled until something re-enables it.
            itemList.Items.Clear();
            setAll.Checked = false;
            okButton.Enabled = false;
        };
        ControlExtensions2.InvokeSafely(this, action);
    }

    void ColumnSettings.RunAction(object sender, EventArgs e)
    {
        // With no handler stored, a click sends nothing.
        if (LmmiOwner.Action == null)
        {
            return;
        }
        EventHandler<UdPluginApi.Events.EventUdDevicePerformOperationParameters> action = LmmiOwner.Action;
        if (action != null)
        {
            List<object> ids = new List<object>();
            // Code 3 for OK with the ids of checked items only, code 1 for Cancel, and 0 for any
            // other sender; Cancel and other senders send an empty id array.
            int progressFlags = 0;
            if (sender == okButton)
            {
                progressFlags = 3;
                foreach (SelectableItem item in itemList.CheckedItems)
                {
                    ids.Add(item.GetId());
                }
            }
            else if (sender == cancelButton)
            {
                progressFlags = 1;
            }
            action(this, new EventUdDevicePerformOperationParameters(LmmiOwner.DeviceIdentifier, LmmiOwner.DeviceType, LmmiOwner.CommandIdentifier, null, progressFlags, ids.ToArray()));
        }
    }

    void ColumnSettings.UpdateStationIdentifier(int isButton)
    {
    }

    void ColumnSettings.UpdateViewSetting(IUdContext context, int deviceIdentifier, int deviceType, EventHandler<EventUdDevicePerformOperationParameters> handle)
    {
        SetMMI(new DeviceOperation(ControlExtensions2.GetDeviceIdentifier(context), deviceIdentifier, deviceType, handle));
    }

    bool ColumnSettings.CanRemove(IWin32Window parent)
    {
        bool result = false;
        System.Action function = () =>
        {
            result = ShowDialog(parent) == DialogResult.OK;
        };
        ControlExtensions2.InvokeSafely(this, function);
        return result;
    }

    protected override void Dispose(bool disposing)
    {
        if (disposing && components != null)
        {
            components.Dispose();
        }
        base.Dispose(disposing);
    }

    /// <summary>
    /// Linear search that returns the list position of the item with this id, or -1 when none
    /// matches.
    /// </summary>
    private int ItemIndexById(short areaId)
    {
        for (int i = 0; i < itemList.Items.Count; i++)
        {
            if (((SelectableItem)itemList.Items[i]).GetId() == areaId)
            {
                return i;
            }
        }
        return -1;
    }

    /// <summary>
    /// Applies the check-all state to every item, so unchecking it also clears items that were
    /// checked one by one.
    /// </summary>
    private void setAll_CheckedChanged(object sender, EventArgs e)
    {
        for (int i = 0; i < itemList.Items.Count; i++)
        {
            itemList.SetItemChecked(i, setAll.Checked);
        }
    }

    private void InitializeComponent()
    {
        ComponentResourceManager resources = new ComponentResourceManager(typeof(EventLogView));
        this.cancelButton = new Button();
        this.okButton = new Button();
        this.itemList = new CheckedListBox();
        this.setAll = new CheckBox();
        this.SuspendLayout();
        resources.ApplyResources(this.cancelButton, ResourceStrings.GetString(366791507));
        this.cancelButton.DialogResult = DialogResult.Cancel;
        this.cancelButton.Name = ResourceStrings.GetString(366791507);
        this.cancelButton.UseVisualStyleBackColor = true;
        resources.ApplyResources(this.okButton, ResourceStrings.GetString(366791488));
        this.okButton.Name = ResourceStrings.GetString(366791488);
        this.okButton.UseVisualStyleBackColor = true;
        this.itemList.CheckOnClick = true;
        this.itemList.FormattingEnabled = true;
        resources.ApplyResources(this.itemList, ResourceStrings.GetString(366791475));
        this.itemList.Name = ResourceStrings.GetString(366791475);
        resources.ApplyResources(this.setAll, ResourceStrings.GetString(366791455));
        this.setAll.Name = ResourceStrings.GetString(366791455);
        this.setAll.UseVisualStyleBackColor = true;
        this.setAll.CheckedChanged += new EventHandler(this.setAll_CheckedChanged);
        this.AcceptButton = this.cancelButton;
        resources.ApplyResources(this, ResourceStrings.GetString(366775240));
        this.AutoScaleMode = AutoScaleMode.Font;
        this.CancelButton = this.cancelButton;
        this.Controls.Add(this.setAll);
        this.Controls.Add(this.itemList);
        this.Controls.Add(this.okButton);
        this.Controls.Add(this.cancelButton);
        this.FormBorderStyle = FormBorderStyle.FixedToolWindow;
        this.Name = ResourceStrings.GetString(366791433);
        this.ResumeLayout(false);
        this.PerformLayout();
    }

    private sealed partial class SelectableItem
    {
        /// <summary>
        /// The text the list shows, returned by ToString.
        /// </summary>
        private readonly string name;

        private readonly short id;

        internal SelectableItem(short id, string name)
        {
            this.id = id;
            this.name = name;
        }

        public override string ToString()
        {
            return name;
        }
    }

    private sealed partial class ItemsUpdate
    {
        /// <summary>
        /// Carries the tuple from UpdateDeviceFlags to the UI thread.
        /// </summary>
        public object[] items;

        public EventLogView form;
    }

    private sealed partial class IndexUpdate
    {
        public EventLogView form;

        public int index;
    }

    private sealed partial class KeyUpdate
    {
        public EventLogView form;

        public short key;
    }
}
