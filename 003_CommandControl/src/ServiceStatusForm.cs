/*
 * Shows a list of diagnostic rows with level and percentage columns, and lets the operator start a
 * device service. The host drives it through the ColumnSettings members, which
 * ControlViewRouter.HandleViewChanged calls for each view action. UpdateViewSetting, called just
 * before ResetView on DisplayingView, stores a DeviceOperation whose Action handler SendAction
 * later uses to ask the host to start, close or activate the service. Each row keeps a
 * ListItemState in its Tag. ShowValues turns that state into text, and DrawSubItem turns it into
 * bar images in columns 2 and 4. Groups are cached by name in m_Groups and cleared together with
 * the list.
 */
using BraleNix.CommandControl;
using BraleNix.Config;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using UdPluginApi.Events;
using UdPluginApi.Framework;

/// <summary>
/// Show the state of a device service operation, and let the operator start it.
/// </summary>
internal sealed partial class ServiceStatusForm : Form, ColumnSettings
{
    /// <summary>
    /// Set only through SetData; SendAction reads its identifiers and handler, so it must be set
    /// before any action is sent.
    /// </summary>
    private DeviceOperation m_Parameters;

    private readonly ActionDispatcher m_Dispatcher;
    private readonly ListViewHelper m_ListViewHelper;
    private readonly System.ComponentModel.IContainer m_ComponentModel;
    private System.Windows.Forms.ListView m_DiagnosticsList;
    private System.Windows.Forms.Button m_StartButton;
    private System.Windows.Forms.Button m_CloseButton;
    private System.Windows.Forms.ColumnHeader m_TempCountHeader;
    private System.Windows.Forms.ColumnHeader m_DiagnosticTextHeader;
    private System.Windows.Forms.ColumnHeader m_DiagnosticNumberHeader;
    private System.Windows.Forms.PictureBox m_BusyIndicator;
    private System.Windows.Forms.ColumnHeader m_SourceValueHeader;
    private System.Windows.Forms.ColumnHeader m_SinkValueHeader;

    // Image used to draw the level and percentage bars.
    private readonly Image m_LevelImage = LevelDisplay.LoadEmbeddedImage();

    // Groups shown in the list, by name.
    private readonly IDictionary<string, ListViewGroup> m_Groups =
        new Dictionary<string, ListViewGroup>();

    /// <summary>
    /// InitializeComponent must run first, because the helpers and the Click subscription below
    /// need the controls it creates.
    /// </summary>
    public ServiceStatusForm()
    {
        InitializeComponent();
        m_Dispatcher = new ActionDispatcher(this);
        m_ListViewHelper = new ListViewHelper(m_DiagnosticsList);
        // The Start button goes through the interface's RunAction, which picks the action by
        // comparing the sender.
        m_StartButton.Click += ((ColumnSettings)this).RunAction;
    }

    private static object m_LockObject = new object();

    // The view interface's Data (ColumnSettings), over the two methods below.
    DeviceOperation ColumnSettings.Data { get { return GetData(); } set { SetData(value); } }

    private DeviceOperation GetData()
    {
        return m_Parameters;
    }

    /// <summary>
    /// Capture a copy of the host's parameters for the operation shown by this dialog.
    /// </summary>
    /// <param name="parameters">The device and command identifiers, and the handler that performs operations.</param>
    private void SetData(
        DeviceOperation parameters)
    {
        m_Parameters = parameters;
    }

    /// <summary>
    /// Expects at least five values, boxed exactly as short, bool, string, string, string; any
    /// other boxed type makes the unboxing casts throw. The values are unpacked on the calling
    /// thread before the UI work is handed to InvokeSafely.
    /// </summary>
    void ColumnSettings.UpdateDeviceFlags(object[] values)
    {
        var deviceId = (short)values[0];
        var isEnabled = (bool)values[1];
        var deviceName = (string)values[2];
        var deviceType = (string)values[3];
        var deviceCommand = (string)values[4];
        ControlExtensions2.InvokeSafely(this,
            () => UpdateDeviceInfo(deviceId, isEnabled, deviceName, deviceType, deviceCommand));
    }

    /// <summary>
    /// The router calls this on HidingViewOnOldThread; rows are kept and only their values are
    /// blanked.
    /// </summary>
    void ColumnSettings.UpdatePermissionAccess()
    {
        ControlExtensions2.InvokeSafely(this, ClearItemValues);
    }

    void ColumnSettings.UpdateObjectIdentifier(int index)
    {
        ControlExtensions2.InvokeSafely(this, () => ShowItemStatus(index));
    }

    /// <summary>
    /// Called on DisplayingViewOnNewThread, and reports the service as unavailable.
    /// </summary>
    void ColumnSettings.RefreshView()
    {
        ControlExtensions2.InvokeSafely(this, ShowServiceUnavailable);
    }

    void ColumnSettings.UpdateLanguageIdentifier(short deviceBits)
    {
    }

    /// <summary>
    /// The router calls this whenever OperationStep is non-zero, and ResetItems calls it with 0.
    /// </summary>
    void ColumnSettings.UpdateStationIdentifier(int operationStep)
    {
        var step = (ControlView)operationStep;
        ControlExtensions2.InvokeSafely(this, () => ApplyStep(step));
    }

    /// <summary>
    /// Builds a new DeviceOperation from the context's device identifier and the host's handler,
    /// replacing any earlier parameters.
    /// </summary>
    void ColumnSettings.UpdateViewSetting(
        IUdContext context,
        int deviceType,
        int commandIdentifier,
        EventHandler<EventUdDevicePerformOperationParameters> action)
    {
        SetData(
            new DeviceOperation(ControlExtensions2.GetDeviceIdentifier(context), deviceType, commandIdentifier, action));
    }

    /// <summary>
    /// The lambda writes result, which starts as false and is returned after InvokeSafely.
    /// </summary>
    bool ColumnSettings.CanRemove(IWin32Window ownerWindow)
    {
        bool result = false;
        ControlExtensions2.InvokeSafely(this, () => result = ShowOwnedDialog(ownerWindow));
        return result;
    }

    /// <summary>
    /// The Close button and any other sender also send an action: Close and None respectively.
    /// </summary>
    void ColumnSettings.RunAction(object sender, EventArgs e)
    {
        if (sender == m_StartButton) {
            SendAction(ServiceActions.Start);
            return;
        }

        if (sender == m_CloseButton) {
            SendAction(ServiceActions.Close);
            return;
        }

        SendAction(ServiceActions.None);
    }

    /// <summary>
    /// Only resultType 2 adds rows. The router passes OperationStep here as resultType, so any
    /// other step is ignored.
    /// </summary>
    void ColumnSettings.UpdateFailureData(int resultType, object arguments)
    {
        var values = arguments as object[];
        if (2 == resultType) {
            ControlExtensions2.InvokeSafely(this, () => AddItems(values));
        }
    }

    void ColumnSettings.UpdateCmdResult(int resultType, object[] arguments, byte[] file)
    {
    }

    /// <summary>
    /// Activation runs on a thread-pool thread, so the host's call returns without waiting; state
    /// is not used.
    /// </summary>
    void ColumnSettings.SetControlValue(object state)
    {
        ThreadPool.QueueUserWorkItem(ActivateService);
    }

    void ColumnSettings.ResetView()
    {
        ControlExtensions2.InvokeSafely(this, ResetItems);
    }

    /// <summary>
    /// Closing raises FormClosed, which sends a Close action to the host.
    /// </summary>
    void ColumnSettings.CloseView()
    {
        ControlExtensions2.InvokeSafely(this, Close);
    }

    /// <summary>
    /// Show the level and percentage texts of a row, or blank them when the row has nothing to show.
    /// </summary>
    private static void ShowValues(ListViewItem item, ListItemState state)
    {
        // An inactive row that is not always shown gets four empty texts; any other row shows
        // level and percentage values.
        if (!state.IsActive() && !state.IsAlwaysShown()) {
            item.SubItems[1].Text = string.Empty;
            item.SubItems[2].Text = string.Empty;
            item.SubItems[3].Text = string.Empty;
            item.SubItems[4].Text = string.Empty;
            return;
        }

        // Columns 1 to 4 hold level text, level label, percent text and percent label, in that
        // order.
        item.SubItems[1].Text = LevelDisplay.FormatLevelText(state.GetLevel(), true);
        item.SubItems[2].Text = LevelDisplay.GetLevelLabel(state.GetLevel());
        item.SubItems[3].Text = LevelDisplay.FormatLevelTextInvariant(state.GetPercent(), true);
        item.SubItems[4].Text = LevelDisplay.GetPercentLabel(state.GetPercent());
    }

    private static Region GetValueRegion(ListViewItem item)
    {
        // The union of the four value cells lets UpdateItem repaint just those cells rather than
        // the whole row.
        var region = new Region();
        region.Union(item.SubItems[1].Bounds);
        region.Union(item.SubItems[2].Bounds);
        region.Union(item.SubItems[3].Bounds);
        region.Union(item.SubItems[4].Bounds);
        return region;
    }

    private static string MessageAggregate(int id, string text, string suffix)
    {
        // The suffix is appended only when it is non-empty.
        var builder = new StringBuilder().AppendFormat(ResourceStrings.aze(366794690), id, text);
        if (!string.IsNullOrEmpty(suffix)) {
            builder.AppendFormat(ResourceStrings.aze(366794672), suffix);
        }
        return builder.ToString();
    }

    /// <summary>
    /// Ask the host to perform a service action for the device of this dialog.
    /// </summary>
    private void SendAction(ServiceActions action)
    {
        // With no handler nothing is sent. The action travels as an int, with a null value and an
        // empty argument array.
        var handler = m_Parameters.Action;
        if (null != handler) {
            handler(this, new EventUdDevicePerformOperationParameters(
                m_Parameters.DeviceIdentifier,
                m_Parameters.DeviceType,
                m_Parameters.CommandIdentifier,
                null,
                (int)action,
                new object[0]));
        }
    }

    /// <summary>
    /// Find or create the list group with the given name.
    /// </summary>
    /// <param name="side">Not used.</param>
    /// <param name="text">Name of the group.</param>
    /// <returns>null for an empty name, else the group.</returns>
    private ListViewGroup RetrieveGroup(int side, string text)
    {
        // An empty name returns null, so the row is left without a group.
        var key = text;
        if (string.IsNullOrEmpty(key)) {
            return null;
        }

        ListViewGroup group;
        if (m_Groups.TryGetValue(key, out group)) {
            return group;
        }

        // The group is added both to the cache and to the list, so later lookups by name return
        // the group the list shows.
        group = new ListViewGroup(key);
        m_Groups.Add(key, group);
        m_DiagnosticsList.Groups.Add(group);
        return group;
    }

    /// <summary>
    /// Create a row with empty value columns.
    /// </summary>
    /// <param name="id">Identifier shown with the text.</param>
    /// <param name="text">Text of the row.</param>
    /// <param name="suffix">Optional text appended to the row text.</param>
    /// <param name="groupName">Name of the group the row belongs to.</param>
    private ListViewItem CreateItem(
        int id,
        string text,
        string suffix,
        string groupName)
    {
        // The four empty sub-items make indexes 1 to 4 exist, as ShowValues, GetValueRegion and
        // DrawSubItem index them directly.
        return new ListViewItem(
            MessageAggregate(id, text, suffix),
            RetrieveGroup(id, groupName))
        {
            SubItems = { string.Empty, string.Empty, string.Empty, string.Empty }
        };
    }

    /// <summary>
    /// Find the row with the given identifier.
    /// </summary>
    /// <param name="diagnosticValue">Identifier of the row.</param>
    /// <returns>null when no such row is known, else the row.</returns>
    private ListViewItem FindCDCItem(int diagnosticValue)
    {
        // Linear scan that returns the first match; rows whose Tag is not a ListItemState are
        // skipped.
        foreach (ListViewItem item in m_DiagnosticsList.Items)
        {
            var state = item.Tag as ListItemState;
            if (null != state && state.GetId() == diagnosticValue) {
                return item;
            }
        }

        return null;
    }

    /// <summary>
    /// Requires the row's Tag to be a ListItemState. Passing false to Invalidate repaints only the
    /// value cells, not child controls.
    /// </summary>
    private void UpdateItem(ListViewItem item, bool active, int? level, int? percent)
    {
        var state = item.Tag as ListItemState;
        state.SetActive(active);
        state.SetLevel(level);
        state.SetPercent(percent);
        ShowValues(item, state);
        m_DiagnosticsList.Invalidate(GetValueRegion(item), false);
    }

    private void DrawColumnHeader(object sender, DrawListViewColumnHeaderEventArgs e)
    {
        // OwnerDraw is on, so headers must ask for default drawing or they would not be painted.
        e.DrawDefault = true;
    }

    private void DrawSubItem(object sender, DrawListViewSubItemEventArgs e)
    {
        // Active rows draw a background and then a bar image in columns 2 and 4. For example, an
        // active row in column 2 uses GetLevelIndex of its level; other columns draw by default.
        var state = m_DiagnosticsList.Items[e.ItemIndex].Tag as ListItemState;
        if (!state.IsActive() && !state.IsAlwaysShown()) {
            e.DrawDefault = true;
            return;
        }

        switch (e.ColumnIndex) {
            case 2:
                e.DrawBackground();
                LevelDisplay.DrawLevelSubItem(e, m_LevelImage, LevelDisplay.GetLevelIndex(state.GetLevel()));
                return;
            case 4:
                e.DrawBackground();
                LevelDisplay.DrawLevelSubItem(e, m_LevelImage, LevelDisplay.GetPercentIndex(state.GetPercent()));
                return;
            default:
                e.DrawDefault = true;
                return;
        }
    }

    /// <summary>
    /// The host is told Close for every way the form closes, not only the Close button.
    /// </summary>
    private void OnFormClosed(object sender, FormClosedEventArgs e)
    {
        SendAction(ServiceActions.Close);
    }

    /// <summary>
    /// Clean up any resources being used.
    /// </summary>
    /// <param name="disposing">True if managed resources should be disposed.</param>
    protected override void Dispose(bool disposing)
    {
        if (disposing && (null != m_ComponentModel)) {
            m_ComponentModel.Dispose();
        }
        base.Dispose(disposing);
    }

    private void InitializeComponent()
    {
        var resources = new ComponentResourceManager(typeof(ServiceStatusForm));
        m_DiagnosticsList = new ListView();
        m_TempCountHeader = new ColumnHeader();
        m_DiagnosticTextHeader = new ColumnHeader();
        m_SourceValueHeader = new ColumnHeader();
        m_DiagnosticNumberHeader = new ColumnHeader();
        m_SinkValueHeader = new ColumnHeader();
        m_StartButton = new Button();
        m_CloseButton = new Button();
        m_BusyIndicator = new PictureBox();
        ((ISupportInitialize)m_BusyIndicator).BeginInit();
        SuspendLayout();

        resources.ApplyResources(m_DiagnosticsList, ResourceStrings.aze(366794663));
        m_DiagnosticsList.Columns.AddRange(new ColumnHeader[] {
            m_TempCountHeader,
            m_DiagnosticTextHeader,
            m_SourceValueHeader,
            m_DiagnosticNumberHeader,
            m_SinkValueHeader });
        m_DiagnosticsList.FullRowSelect = true;
        m_DiagnosticsList.Name = ResourceStrings.aze(366794663);
        m_DiagnosticsList.OwnerDraw = true;
        m_DiagnosticsList.UseCompatibleStateImageBehavior = false;
        m_DiagnosticsList.View = View.Details;
        m_DiagnosticsList.DrawColumnHeader += DrawColumnHeader;
        m_DiagnosticsList.DrawSubItem += DrawSubItem;

        resources.ApplyResources(m_TempCountHeader, ResourceStrings.aze(366794634));
        resources.ApplyResources(m_DiagnosticTextHeader, ResourceStrings.aze(366794605));
        resources.ApplyResources(m_SourceValueHeader, ResourceStrings.aze(366794577));
        resources.ApplyResources(m_DiagnosticNumberHeader, ResourceStrings.aze(366794551));
        resources.ApplyResources(m_SinkValueHeader, ResourceStrings.aze(366794520));

        resources.ApplyResources(m_StartButton, ResourceStrings.aze(366792959));
        m_StartButton.Name = ResourceStrings.aze(366792959);
        m_StartButton.UseVisualStyleBackColor = true;

        resources.ApplyResources(m_CloseButton, ResourceStrings.aze(366794251));
        m_CloseButton.DialogResult = DialogResult.Cancel;
        m_CloseButton.Name = ResourceStrings.aze(366794251);
        m_CloseButton.UseVisualStyleBackColor = true;

        resources.ApplyResources(m_BusyIndicator, ResourceStrings.aze(366794741));
        m_BusyIndicator.Name = ResourceStrings.aze(366794741);
        m_BusyIndicator.TabStop = false;

        resources.ApplyResources(this, ResourceStrings.aze(366775240));
        AutoScaleMode = AutoScaleMode.Font;
        Controls.Add(m_BusyIndicator);
        Controls.Add(m_CloseButton);
        Controls.Add(m_StartButton);
        Controls.Add(m_DiagnosticsList);
        Name = ResourceStrings.aze(366792937);
        FormClosed += OnFormClosed;
        ((ISupportInitialize)m_BusyIndicator).EndInit();
        ResumeLayout(false);
    }

    /// <summary>
    /// Sets every row inactive with null level and percent, which ShowValues then shows as blank
    /// cells.
    /// </summary>
    private void ClearItemValues()
    {
        foreach (ListViewItem lvi in m_DiagnosticsList.Items) {
            UpdateItem(lvi, false, null, null);
        }
    }

    private void ShowServiceUnavailable()
    {
        // Hides the busy indicator and disables Start before showing a modal message owned by this
        // form.
        m_BusyIndicator.Visible = false;
        m_StartButton.Enabled = false;
        MessageBox.Show(
            this,
            CultureResources.GetString(ResourceStrings.aze(366792905)),
            CultureResources.GetString(ResourceStrings.aze(366792878)),
            MessageBoxButtons.OK,
            MessageBoxIcon.Asterisk,
            MessageBoxDefaultButton.Button1);
    }

    private void ActivateService(object state)
    {
        // Exceptions from the handler are swallowed here, because an unhandled exception on a
        // thread-pool thread ends the process.
        try {
            SendAction(ServiceActions.Activate);
        }
        catch (Exception) {
        }
    }

    private void ResetItems()
    {
        // Items, list groups and the m_Groups cache are cleared together, so RetrieveGroup cannot
        // return a group the list no longer holds.
        m_DiagnosticsList.Items.Clear();
        m_DiagnosticsList.Groups.Clear();
        m_Groups.Clear();
        ((ColumnSettings)this).UpdateStationIdentifier(0);
    }

    /// <summary>
    /// State shown by one row of the list.
    /// </summary>
    private sealed partial class ListItemState
    {
        /// <summary>
        /// Id and AlwaysShown are fixed at construction. Active, level and percent change through
        /// UpdateItem, where null level and percent mean no value.
        /// </summary>
        private readonly int m_Id;
        private readonly bool m_AlwaysShown;
        private bool m_Active;
        private int? m_Level;
        private int? m_Percent;

        internal ListItemState(int id, bool alwaysShown)
        {
            m_Id = id;
            m_AlwaysShown = alwaysShown;
        }
    }
}
