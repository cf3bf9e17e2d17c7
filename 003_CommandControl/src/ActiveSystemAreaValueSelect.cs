/*
 * Shows a modal dialog that lets the user pick one entry from a list of short-keyed texts, and
 * reports the choice through the ColumnSettings view interface. The constructor stores the list,
 * and UpdatePermissionAccess (also reached from ResetView) fills the combo on the UI thread.
 * UpdateViewSetting or the Data setter stores the DeviceOperation. Each button click then goes
 * through RunAction, which turns the button into an operation code and sends it with the selected
 * key to that operation's handler. The file also holds a small id/name menu item and a comparer
 * that orders list view items by event code.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;

using UdPluginApi.Events;
using UdPluginApi.Framework;

using BraleNix.Utilities;

internal sealed partial class CommandListView : Form, ColumnSettings
{
    /// <summary>
    /// The (key, text) pairs offered in the combo: the text is what the list shows, and the key is
    /// what RunAction sends.
    /// </summary>
    private readonly ICollection<KeyValuePair<short, string>> areaValues;

    /// <summary>
    /// Source of the handler and identifiers that RunAction uses for every button click.
    /// </summary>
    private DeviceOperation LmmiOwner;

    private ActionDispatcher ownerDisposer;

    private IContainer components;

    private Label label1;

    private ComboBox areasCombo;

    private Button btnClearAll;

    private Button btnOk;
    
    private Button btnCancel;

    internal CommandListView(ICollection<KeyValuePair<short, string>> areaValues)
    {
        InitializeComponent();

        this.areaValues = areaValues;

        ownerDisposer = new ActionDispatcher(this);

        // All three buttons share one handler, and RunAction tells them apart by comparing sender
        // with each button field.
        btnOk.Click += ((ColumnSettings)this).RunAction;
        btnClearAll.Click += ((ColumnSettings)this).RunAction;
        btnCancel.Click += ((ColumnSettings)this).RunAction;
    }

    /// <summary>
    /// Passed to each Wrapper so that the combo shows only the text of a pair and never its key.
    /// </summary>
    private static string FormatItem(KeyValuePair<short, string> item)
    {
        return item.Value;
    }

    /// <summary>
    /// Returns the key of the selected pair, or -1 when SelectedIndex is -1 (nothing chosen);
    /// picking the third entry returns the key of Items[2]. The cast holds because LoadItems adds
    /// only Wrapper items.
    /// </summary>
    private short GetSelectedId()
    {
        int index = areasCombo.SelectedIndex;
        if (index >= 0)
        {
            return ((Wrapper<KeyValuePair<short, string>>)areasCombo.Items[index]).Item.Key;
        }
        return -1;
    }

    private void areasCombo_SelectedIndexChanged(object sender, EventArgs e)
    {
        UpdateVisibility(true);
    }

    /// <summary>
    /// Packs the flag and this form into a VisibilityState and runs its Apply through InvokeSafely,
    /// so callers on other threads can use it.
    /// </summary>
    private void UpdateVisibility(bool visible)
    {
        VisibilityState state = new VisibilityState();
        state.visible = visible;
        state.form = this;
        Action doit = state.Apply;

        ControlExtensions2.InvokeSafely(this, doit);
    }

    #region -- MMI handling --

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
        // nothing to do.
    }

    void ColumnSettings.UpdateCmdResult(int hwnd, object[] dataToTransfer, byte[] binaryData)
    {
    }

    void ColumnSettings.SetControlValue(object dataToUpdate)
    {
        // nothing to do.
    }

    void ColumnSettings.UpdateDeviceFlags(object[] tuple)
    {
        // nothing to do.
    }

    /// <summary>
    /// Rebuilds the combo from areaValues, marshalled to the form's UI thread.
    /// </summary>
    void ColumnSettings.UpdatePermissionAccess()
    {
        Action doit = LoadItems;

        ControlExtensions2.InvokeSafely(this, doit);
    }

    void ColumnSettings.CloseView()
    {
        ControlExtensions2.InvokeSafely(this, Close);
    }

    /// <summary>
    /// Same pattern as UpdateVisibility: the code and the form go into a CodeUpdate whose Apply
    /// runs through InvokeSafely.
    /// </summary>
    void ColumnSettings.UpdateObjectIdentifier(int state)
    {
        CodeUpdate update = new CodeUpdate();
        update.form = this;
        update.code = state;
        Action doit = update.Apply;

        ControlExtensions2.InvokeSafely(this, doit);
    }

    void ColumnSettings.RefreshView()
    {
        // nothing to do.
    }

    void ColumnSettings.UpdateLanguageIdentifier(short key)
    {
        // Nothing needed
    }

    void ColumnSettings.ResetView()
    {
        ((ColumnSettings)this).UpdatePermissionAccess();
        // Runs after the reload, so the visibility update sees the freshly filled combo.
        UpdateVisibility(true);
    }

    void ColumnSettings.RunAction(object sender, System.EventArgs e)
    {
        // With no handler stored, a click sends nothing.
        if (LmmiOwner.Action == null) return;

        EventHandler<EventUdDevicePerformOperationParameters> doit = LmmiOwner.Action;
        if (doit != null)
        {
            // Operation code per button: OK sends 7, Clear all 8, Cancel 1, and any other sender
            // 0. The selected key always goes along in aux, so Cancel with nothing chosen sends
            // code 1 with key -1.
            int arg = 0;

            if (sender == btnOk)
                arg = 7;
            else if (sender == btnClearAll)
                arg = 8;
            else if (sender == btnCancel)
                arg = 1;

            short id = GetSelectedId();
            
            object[] aux = new object[] { id };
            doit(this, new EventUdDevicePerformOperationParameters(LmmiOwner.DeviceIdentifier, LmmiOwner.DeviceType, LmmiOwner.CommandIdentifier, null, arg, aux));
        }
    }

    void ColumnSettings.UpdateStationIdentifier(int isButton) 
    {}
    #endregion

    void ColumnSettings.UpdateViewSetting(IUdContext context, int deviceIdentifier, int deviceType, EventHandler<EventUdDevicePerformOperationParameters> handle)
    {
        // The first identifier comes from the context, and the device identifier, type and handler
        // come from the arguments.
        SetMMI(new DeviceOperation(ControlExtensions2.GetDeviceIdentifier(context), deviceIdentifier, deviceType, handle));
    }

    bool ColumnSettings.CanRemove(IWin32Window parent)
    {
        // result is written inside the delegate, so the returned value reflects the dialog only
        // after that delegate has run; it is true only for DialogResult.OK.
        bool result = false;
        Action doit = delegate()
        {
            result = ShowDialog(parent) == DialogResult.OK;
        };

        ControlExtensions2.InvokeSafely(this, doit);
        return result;
    }

    protected override void Dispose(bool disposing)
    {
        if (disposing && (components != null))
        {
            components.Dispose();
        }
        base.Dispose(disposing);
    }

    private void InitializeComponent()
    {
        ComponentResourceManager resources = new ComponentResourceManager(typeof(CommandListView));
        this.label1 = new Label();
        this.areasCombo = new ComboBox();
        this.btnOk = new Button();
        this.btnClearAll = new Button();
        this.btnCancel = new Button();
        this.SuspendLayout();
        resources.ApplyResources(this.label1, ResourceStrings.GetString(366793270));
        this.label1.Name = ResourceStrings.GetString(366793270);
        this.areasCombo.FormattingEnabled = true;
        resources.ApplyResources(this.areasCombo, ResourceStrings.GetString(366793240));
        this.areasCombo.Name = ResourceStrings.GetString(366793240);
        this.areasCombo.SelectedIndexChanged += new EventHandler(this.areasCombo_SelectedIndexChanged);
        resources.ApplyResources(this.btnOk, ResourceStrings.GetString(366793727));
        this.btnOk.Name = ResourceStrings.GetString(366793727);
        this.btnOk.UseVisualStyleBackColor = true;
        resources.ApplyResources(this.btnClearAll, ResourceStrings.GetString(366793706));
        this.btnClearAll.Name = ResourceStrings.GetString(366793706);
        this.btnClearAll.UseVisualStyleBackColor = true;
        this.btnCancel.DialogResult = DialogResult.Cancel;
        resources.ApplyResources(this.btnCancel, ResourceStrings.GetString(366794251));
        this.btnCancel.Name = ResourceStrings.GetString(366794251);
        this.btnCancel.UseVisualStyleBackColor = true;
        resources.ApplyResources(this, ResourceStrings.GetString(366775240));
        this.AutoScaleMode = AutoScaleMode.Font;
        this.CancelButton = this.btnCancel;
        this.Controls.Add(this.btnCancel);
        this.Controls.Add(this.btnClearAll);
        this.Controls.Add(this.btnOk);
        this.Controls.Add(this.areasCombo);
        this.Controls.Add(this.label1);
        this.FormBorderStyle = FormBorderStyle.FixedDialog;
        this.MaximizeBox = false;
        this.MinimizeBox = false;
        this.Name = ResourceStrings.GetString(366793683);
        this.ResumeLayout(false);
        this.PerformLayout();
    }

    private void LoadItems()
    {
        try
        {
            // BeginUpdate/EndUpdate sit in try/finally, so redraw resumes even if an Add throws
            // partway through; the Items and Text are cleared first so old entries never mix with
            // new ones.
            areasCombo.BeginUpdate();
            areasCombo.Items.Clear();
            areasCombo.Text = string.Empty;
            foreach (KeyValuePair<short, string> areaValue in areaValues)
            {
                areasCombo.Items.Add(new Wrapper<KeyValuePair<short, string>>(areaValue, new Wrapper<KeyValuePair<short, string>>.Formater(FormatItem)));
            }
        }
        finally
        {
            areasCombo.EndUpdate();
        }
    }

    private sealed partial class CodeUpdate
    {
        /// <summary>
        /// Carries the form and the code to the UI thread for UpdateObjectIdentifier.
        /// </summary>
        public CommandListView form;

        public int code;
    }

    private sealed partial class VisibilityState
    {
        /// <summary>
        /// Carries the flag and the form to the UI thread for UpdateVisibility.
        /// </summary>
        public bool visible;

        public CommandListView form;
    }
}

internal sealed partial class DeviceMenuItem
{
    /// <summary>
    /// An id/name pair whose ToString returns the name, so list controls display the name while
    /// GetNumber gives the id.
    /// </summary>
    private readonly int id;

    private readonly string name;

    public DeviceMenuItem(int id, string name)
    {
        this.id = id;
        this.name = name;
    }

    public int GetNumber()
    {
        return id;
    }

    public override string ToString()
    {
        return name;
    }
}

internal sealed class ItemComparer : System.Collections.IComparer
{
    public ItemComparer()
    {

    }

    /// <summary>
    /// Orders two ListViewItems by the eventCode of their NamedEvent tags: codes 5 and 9 give -4,
    /// so the item with 5 sorts first.
    /// </summary>
    int System.Collections.IComparer.Compare(object x, object y)
    {	
        NamedEvent a = ((System.Windows.Forms.ListViewItem)x).Tag as NamedEvent;
        NamedEvent b = ((System.Windows.Forms.ListViewItem)y).Tag as NamedEvent;

        // order ascending by event code
        return a.eventCode - b.eventCode; 
    }
}
