/*
 * A dialog that lets the user pick a fixed asset from a combo box and answer with one of three
 * buttons; it creates an OperationPresenter with itself as the view through IUserEditView.
 * StartOperation stores a FormActionRequest, and each button click raises that request's Action
 * handler with a per-button option code and the selected asset key. Calls that touch controls go
 * through UiExtensions.InvokeSafely with the failure log, some of them via small closure objects
 * that hold their arguments. The combo is filled only when ResetForm or RequestReset runs, not in
 * the constructor.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using ZENBEZA.Utilities;
using UdPluginApi.Events;
using UdPluginApi.Framework;
using UdPluginApi.Utilities;

internal sealed partial class OperationDialog : Form, IUserEditView
{
    private readonly IUdFailureLog fLog;
    #region Atributos
    /// <summary>
    /// Kept as given and enumerated again on each refill of the combo.
    /// </summary>
    private readonly ICollection<KeyValuePair<short, string>> assets;
    /// <summary>
    /// Set by StartOperation or SetOperation; OnOperationClick reads its Action, device and command
    /// identifiers.
    /// </summary>
    private FormActionRequest operation;
    private OperationPresenter presenter;
    #endregion

    private IContainer components;
    private Label assetLabel;
    private ComboBox assetsCombo;
    private Button acceptButton;
    private Button ignoreButton;
    private Button cancelButton;

    //------------------------------------------------------------------------------

    #region Control de visualización de la forma
    /// <summary>
    /// Crea la forma.
    /// </summary>
    /// <param name="fLog">Log de errores.</param>
    /// <param name="assets">Colección con los activos fijos (pares clave-valor
    /// que se muestran en el picklist).</param>
    internal OperationDialog(IUdFailureLog fLog, ICollection<KeyValuePair<short, string>> assets)
    {
        // Buttons are wired after InitializeComponent creates them; all three share
        // OnOperationClick, which tells them apart by sender.
        this.fLog = fLog;
        InitializeComponent();
        this.assets = assets;
        presenter = new OperationPresenter(this);
        acceptButton.Click += ((IUserEditView)this).OnOperationClick;
        ignoreButton.Click += ((IUserEditView)this).OnOperationClick;
        cancelButton.Click += ((IUserEditView)this).OnOperationClick;
    }
    #endregion

    //------------------------------------------------------------------------------

    #region Auxiliar assets combobox
    /// <summary>
    /// Devuelve el nombre de un parámetro.
    /// </summary>
    /// <param name="param">Par clave-valor.</param>
    /// <returns>Nombre del parámetro en formato texto.</returns>
    private static string ComboTextSelector(KeyValuePair<short, string> param)
    {
        return param.Value;
    }

    /// <summary>
    /// Devuelve la clave de la selección en el combo.
    /// </summary>
    /// <returns>Clave del activo seleccionado, o -1 si no hay selección.</returns>
    private short GetSelectedAsset()
    {
        int index = this.assetsCombo.SelectedIndex;
        // Items are Wrapper objects added by QH_FillAssetsPickList; with no selection, including
        // right after a refill, this returns -1.
        return index >= 0 ? ((Wrapper<KeyValuePair<short, string>>)assetsCombo.Items[index]).Item.Key : (short)-1;
    }
    #endregion

    //------------------------------------------------------------------------------

    #region Control de activación de botones
    private void ChangedAssetSelection(object sender, EventArgs e)
    {
        // The combo's change event always reports busy as true.
        ChangedAssetSelection(true);
    }

    private void ChangedAssetSelection(bool busy)
    {
        Action doIt = new BusyClosure { Busy = busy, Owner = this }.Run;
        UiExtensions.InvokeSafely(this, fLog, doIt);
    }
    #endregion

    //------------------------------------------------------------------------------

    #region IUserEditView Members
    FormActionRequest IUserEditView.GetOperation()
    {
        return operation;
    }
    void IUserEditView.SetOperation(FormActionRequest value)
    {
        operation = value;
    }
    /// <summary>
    /// Several interface members from here on, like OnIdle, are empty in this view.
    /// </summary>
    void IUserEditView.ReceiveParams(object[] parameters)
    {
    }
    void IUserEditView.ReceiveIntObject(int index, object parameter)
    {
    }
    void IUserEditView.ReceiveIntArrays(int index, object[] parameters, byte[] indexes)
    {
    }
    void IUserEditView.ReceiveObject(object parameter)
    {
    }
    void IUserEditView.ResetForm()
    {
        // Refilling clears the combo, so any earlier asset choice is lost.
        Action doIt = QH_FillAssetsPickList;
        UiExtensions.InvokeSafely(this, fLog, doIt);
    }
    void IUserEditView.CloseView()
    {
        UiExtensions.InvokeSafely(this, fLog, new Action(Close));
    }
    void IUserEditView.SetOperationKind(int kind)
    {
        Action doIt = new SelectionClosure { Owner = this, Index = kind }.Run;
        UiExtensions.InvokeSafely(this, fLog, doIt);
    }
    void IUserEditView.OnIdle()
    {
    }
    void IUserEditView.ReceiveShort(short value)
    {
    }
    void IUserEditView.RequestReset()
    {
        ((IUserEditView)this).ResetForm();
        ChangedAssetSelection(true);
    }

    /// <summary>
    /// Nothing is raised until an operation with a handler has been set.
    /// </summary>
    void IUserEditView.OnOperationClick(object sender, EventArgs e)
    {
        if (operation.Action == null)
        {
            return;
        }
        EventHandler<EventUdDevicePerformOperationParameters> eventHandlers = operation.Action;
        if (eventHandlers != null)
        {
            // Option codes are 7 for accept, 8 for ignore, 1 for cancel and 0 for any other
            // sender. The handler receives the selected asset key, or -1 when none is selected, as
            // its only parameter.
            int option = 0;
            if (sender == acceptButton)
            {
                option = 7;
            }
            else if (sender == ignoreButton)
            {
                option = 8;
            }
            else if (sender == cancelButton)
            {
                // cancelButton also has DialogResult.Cancel, and Escape clicks it through
                // CancelButton, so Escape raises option 1 as well.
                option = 1;
            }
            short sel = GetSelectedAsset();
            object[] parameters = { sel };
            eventHandlers(this, new EventUdDevicePerformOperationParameters(operation.DeviceIdentifier,
                operation.DeviceType, operation.CommandIdentifier, null, option, parameters));
        }
    }

    void IUserEditView.ResetFormIndex(int index)
    {
    }
    /// <summary>
    /// Replaces any earlier request with one built from the context's device identifier, the device
    /// id and type, and the handler.
    /// </summary>
    void IUserEditView.StartOperation(IUdContext context, int deviceId,
        int deviceType, EventHandler<EventUdDevicePerformOperationParameters> eventHandle)
    {
        ((IUserEditView)this).SetOperation(new FormActionRequest(UiExtensions.GetDeviceIdentifier(context), deviceId, deviceType, eventHandle));
    }

    /// <summary>
    /// Result starts false and is returned unchanged unless ShowDialogClosure.Run sets it; it is
    /// read after InvokeSafely returns.
    /// </summary>
    bool IUserEditView.ConfirmWithOwner(IWin32Window owner)
    {
        ShowDialogClosure closure = new ShowDialogClosure();
        closure.Owner = this;
        closure.ParentWindow = owner;
        closure.Result = false;
        UiExtensions.InvokeSafely(this, fLog, closure.Run);
        return closure.Result;
    }
    #endregion

    //------------------------------------------------------------------------------

    #region Dispose
    /// <summary>
    /// Libera los recursos usados.
    /// </summary>
    /// <param name="disposing">true si se liberan los recursos administrados.</param>
    protected override void Dispose(bool disposing)
    {
        if (disposing && (components != null))
        {
            components.Dispose();
        }
        base.Dispose(disposing);
    }
    #endregion

    //------------------------------------------------------------------------------

    #region Diseño de la forma
    private void InitializeComponent()
    {
        ComponentResourceManager resources = new ComponentResourceManager(typeof(OperationDialog));
        assetLabel = new Label();
        assetsCombo = new ComboBox();
        acceptButton = new Button();
        ignoreButton = new Button();
        cancelButton = new Button();
        SuspendLayout();
        resources.ApplyResources(assetLabel, ResourceDecoder.GetString(1698604982));
        assetLabel.Name = ResourceDecoder.GetString(1698604982);
        assetsCombo.FormattingEnabled = true;
        resources.ApplyResources(assetsCombo, ResourceDecoder.GetString(1698604936));
        assetsCombo.Name = ResourceDecoder.GetString(1698604936);
        assetsCombo.SelectedIndexChanged += ChangedAssetSelection;
        resources.ApplyResources(acceptButton, ResourceDecoder.GetString(1698605039));
        acceptButton.Name = ResourceDecoder.GetString(1698605039);
        acceptButton.UseVisualStyleBackColor = true;
        resources.ApplyResources(ignoreButton, ResourceDecoder.GetString(1698605050));
        ignoreButton.Name = ResourceDecoder.GetString(1698605050);
        ignoreButton.UseVisualStyleBackColor = true;
        cancelButton.DialogResult = DialogResult.Cancel;
        resources.ApplyResources(cancelButton, ResourceDecoder.GetString(1698605979));
        cancelButton.Name = ResourceDecoder.GetString(1698605979);
        cancelButton.UseVisualStyleBackColor = true;
        resources.ApplyResources(this, ResourceDecoder.GetString(1698622480));
        AutoScaleMode = AutoScaleMode.Font;
        CancelButton = cancelButton;
        Controls.Add(cancelButton);
        Controls.Add(ignoreButton);
        Controls.Add(acceptButton);
        Controls.Add(assetsCombo);
        Controls.Add(assetLabel);
        FormBorderStyle = FormBorderStyle.FixedDialog;
        MaximizeBox = false;
        MinimizeBox = false;
        Name = ResourceDecoder.GetString(1698605011);
        ResumeLayout(false);
        PerformLayout();
    }
    #endregion

    //------------------------------------------------------------------------------

    #region Métodos para el formulario
    /// <summary>
    /// Rellena el picklist de los activos.
    /// </summary>
    private void QH_FillAssetsPickList()
    {
        // EndUpdate in the finally block runs even if adding items throws. Each pair is wrapped
        // with ComboTextSelector, so the combo shows the Value while GetSelectedAsset reads the
        // Key.
        try
        {
            this.assetsCombo.BeginUpdate();
            this.assetsCombo.Items.Clear();
            // Clearing the text as well empties the edit box of an editable combo.
            this.assetsCombo.Text = string.Empty;
            foreach (KeyValuePair<short, string> param in this.assets)
            {
                this.assetsCombo.Items.Add(new Wrapper<KeyValuePair<short, string>>(param, ComboTextSelector));
            }
        }
        finally
        {
            this.assetsCombo.EndUpdate();
        }
    }
    #endregion

    //------------------------------------------------------------------------------

    private sealed partial class ShowDialogClosure
    {
        /// <summary>
        /// Filled by ConfirmWithOwner; Result is read back after Run.
        /// </summary>
        public OperationDialog Owner;
        public IWin32Window ParentWindow;
        public bool Result;
    }

    private sealed partial class SelectionClosure
    {
        /// <summary>
        /// Filled by SetOperationKind with the kind as Index.
        /// </summary>
        public OperationDialog Owner;
        public int Index;
    }

    private sealed partial class BusyClosure
    {
        /// <summary>
        /// Filled by ChangedAssetSelection with its busy flag.
        /// </summary>
        public bool Busy;
        public OperationDialog Owner;
    }
}
