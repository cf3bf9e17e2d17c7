/*
 * Shows a modal dialog where the user picks one identifier from a list of short/string pairs, then
 * passes the chosen key to an operation handler. Callers store an OperationRequest through
 * ConfigureAction or SetAction, fill and enable the dialog with ResetForm, and open it with
 * ShowOwnerDialog. All three buttons lead to OnButtonClicked, which calls the stored handler with
 * a code for the button and the selected key. Changes to controls go through UiDispatcher.SafeCall
 * with the failure log.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;

using IXRIREL.Config;
using IXRIREL.Utilities;
using UdPluginApi;
using UdPluginApi.Events;
using UdPluginApi.Utilities;


/// <summary>
/// Dialog of the ud get data.
/// </summary>
internal sealed partial class OperationDialog2 : Form, IAsyncControlView
{
    /// <summary>
    /// The ud fail log.
    /// </summary>
    private readonly IUdFailureLog udFailLog;

    /// <summary>
    /// Pairs listed in the combo box: the key is what a click sends and the value is the text
    /// shown. The collection is held by reference and read again on every FillIdentifierList.
    /// </summary>
    private readonly ICollection<KeyValuePair<short, string>> udCollection;

    /// <summary>
    /// Request stored by SetAction or ConfigureAction; OnButtonClicked reads its handler and device
    /// fields, so it must be set before any button is pressed.
    /// </summary>
    private OperationRequest dpii;

    private ItemProvider cacheControl;

    private IContainer components;

    private Label udLabel;

    private ComboBox udBox;

    private Button okButton;

    private Button previewButton;

    private Button cancelButton;

    /// <summary>
    /// Constructed method.
    /// </summary>
    internal OperationDialog2(IUdFailureLog spudlog, ICollection<KeyValuePair<short, string>> spudids)
    {
        this.udFailLog = spudlog;

        // The buttons are created here, so this call must come before the Click handlers below are
        // attached.
        this.InitializeComponent();

        this.udCollection = spudids;

        this.cacheControl = new ItemProvider(this);

        // One handler serves all three buttons and tells them apart by the sender.
        this.okButton.Click += ((IAsyncControlView)this).OnButtonClicked;
        this.previewButton.Click += ((IAsyncControlView)this).OnButtonClicked;
        this.cancelButton.Click += ((IAsyncControlView)this).OnButtonClicked;
    }

    /// <summary>
    /// Get Format.
    /// </summary>
    private static String SetUdFormat(KeyValuePair<short, String> kvp)
    {
        // Passed to each Wrapper as its formatter, so the combo box shows the string value of each
        // pair.
        return kvp.Value;
    }

    /// <summary>
    /// Get the selected identifier.
    /// </summary>
    /// <returns>The UD identifier.</returns>
    private short GetSelectedUDIdentifier()
    {
        int select = this.udBox.SelectedIndex;
        // Gives -1 when nothing is selected. Otherwise the item is the Wrapper added in
        // FillIdentifierList, and the key of its pair is returned.
        return select < 0 ? (short)-1 : ((Wrapper<KeyValuePair<short, string>>)udBox.Items[select]).Item.Key;
    }

    private void FormStart(object sender, EventArgs e)
    {
        // Hooked to SelectedIndexChanged, so each new selection applies the enabled state again
        // with true.
        this.FormStart(true);
    }

    private void FormStart(bool set)
    {
        Action act = delegate ()
        {
            this.ApplyEnabled(set);
        };

        UiDispatcher.SafeCall(this, udFailLog, act);
    }

    /// <summary>
    /// Fill the identifier list.
    /// </summary>
    private void FillIdentifierList()
    {
        try
        {
            // BeginUpdate stops redrawing while the items are replaced. The finally block makes
            // EndUpdate run even if reading the collection throws.
            udBox.BeginUpdate();
            udBox.Items.Clear();
            udBox.Text = String.Empty;
            foreach (KeyValuePair<short, string> kvp in udCollection)
            {
                udBox.Items.Add(new Wrapper<KeyValuePair<short, string>>(kvp, SetUdFormat));
            }
        }
        finally
        {
            udBox.EndUpdate();
        }
    }

    /// <summary>
    /// Get the current request.
    /// </summary>
    /// <returns>
    /// The request.
    /// </returns>
    OperationRequest IAsyncControlView.GetAction()
    {
        return dpii;
    }

    /// <summary>
    /// Set the request.
    /// </summary>
    void IAsyncControlView.SetAction(OperationRequest d)
    {
        dpii = d;
    }

    void IAsyncControlView.HandleDataArray(object[] oa)
    {
    }

    void IAsyncControlView.HandleIdentifiedValue(int manual,object value)
    {

    }

    void IAsyncControlView.HandleBinaryPayload(int manual, object[] oa, byte[] ea)
    {

    }

    void IAsyncControlView.HandleObject(object o)
    {

    }


    void IAsyncControlView.ResetFields()
    {
        Action refresha = this.FillIdentifierList;

        UiDispatcher.SafeCall(this, udFailLog, refresha);
    }

    void IAsyncControlView.CloseView()
    {
        UiDispatcher.SafeCall(this, udFailLog, Close);
    }

    void IAsyncControlView.SetOperationState(int code)
    {
        Action act = delegate ()
        {
            this.ApplyOperationState(code);
        };

        UiDispatcher.SafeCall(this, udFailLog, act);
    }

    void IAsyncControlView.ClearState()
    {
    }

    void IAsyncControlView.HandleShortValue(short socket)
    {

    }

    void IAsyncControlView.ResetForm()
    {
        (this as IAsyncControlView).ResetFields();
        // Refills the list first and then enables the controls; both steps go through SafeCall.
        FormStart(true);
    }

    void IAsyncControlView.OnButtonClicked(object sender, EventArgs e)
    {
        if (dpii.Action != null)
        {
            EventHandler<EventUdDevicePerformOperationParameters> hd = dpii.Action;

            if (hd != null)
            {
                // Button codes: ok gives 7, preview gives 8 and cancel gives 1. Any other sender
                // leaves 0.
                int method = 0;
                if (sender == okButton)
                {
                    method = 7;
                }
                else if (sender == previewButton)
                {
                    method = 8;
                }
                else if (sender == cancelButton)
                {
                    method = 1;
                }
                // The selected key, or -1 when nothing is selected, is the only parameter. It is
                // sent with the device, type and command identifiers of the stored request.
                short ssi = GetSelectedUDIdentifier();
                object[] parameters = new object[] { ssi };
                hd(this, new EventUdDevicePerformOperationParameters(dpii.DeviceIdentifier, dpii.DeviceType, dpii.CommandIdentifier, null, method, parameters));
            }
        }
    }

    void IAsyncControlView.ResetToIdentifier(int arg) { }

    void IAsyncControlView.ConfigureAction(int dg, int picid, int ud, EventHandler<EventUdDevicePerformOperationParameters> handle)
    {
        (this as IAsyncControlView).SetAction(new OperationRequest(dg, picid, ud, handle));
    }

    void IAsyncControlView.ShowOwnerDialog(IWin32Window owner)
    {
        Action act = delegate ()
        {
            this.ShowDialog(owner);
        };

        UiDispatcher.SafeCall(this, udFailLog, act);
    }

    protected override void Dispose(bool disposing)
    {
        // Designer components are released only on an explicit dispose; the base form then does
        // its own cleanup.
        if (disposing && components != null)
        {
            components.Dispose();
        }
        base.Dispose(disposing);
    }

    private void InitializeComponent()
    {
        ComponentResourceManager resources = new ComponentResourceManager(typeof(OperationDialog2));
        this.udLabel = new Label();
        this.udBox = new ComboBox();
        this.okButton = new Button();
        this.previewButton = new Button();
        this.cancelButton = new Button();
        this.SuspendLayout();
        // 
        // udLabel
        // 
        resources.ApplyResources(this.udLabel, ManifestStringTable.ResolveString(-1378787278));
        this.udLabel.Name = ManifestStringTable.ResolveString(-1378787278);
        // 
        // udBox
        // 
        this.udBox.FormattingEnabled = true;
        resources.ApplyResources(this.udBox, ManifestStringTable.ResolveString(-1378787308));
        this.udBox.Name = ManifestStringTable.ResolveString(-1378787308);
        this.udBox.SelectedIndexChanged += new EventHandler(this.FormStart);
        // 
        // okButton
        // 
        resources.ApplyResources(this.okButton, ManifestStringTable.ResolveString(-1378787077));
        this.okButton.Name = ManifestStringTable.ResolveString(-1378787077);
        this.okButton.UseVisualStyleBackColor = true;
        // 
        // previewButton
        // 
        resources.ApplyResources(this.previewButton, ManifestStringTable.ResolveString(-1378787098));
        this.previewButton.Name = ManifestStringTable.ResolveString(-1378787098);
        this.previewButton.UseVisualStyleBackColor = true;
        // 
        // cancelButton
        // 
        this.cancelButton.DialogResult = DialogResult.Cancel;
        resources.ApplyResources(this.cancelButton, ManifestStringTable.ResolveString(-1378786121));
        this.cancelButton.Name = ManifestStringTable.ResolveString(-1378786121);
        this.cancelButton.UseVisualStyleBackColor = true;
        // 
        // OperationDialog2
        // 
        resources.ApplyResources(this, ManifestStringTable.ResolveString(-1378810376));
        this.AutoScaleMode = AutoScaleMode.Font;
        this.CancelButton = this.cancelButton;
        this.Controls.Add(this.cancelButton);
        this.Controls.Add(this.previewButton);
        this.Controls.Add(this.okButton);
        this.Controls.Add(this.udBox);
        this.Controls.Add(this.udLabel);
        this.FormBorderStyle = FormBorderStyle.FixedDialog;
        this.MaximizeBox = false;
        this.MinimizeBox = false;
        this.Name = ManifestStringTable.ResolveString(-1378787121);
        this.ResumeLayout(false);
        this.PerformLayout();
    }
}
