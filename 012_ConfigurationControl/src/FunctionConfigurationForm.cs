/*
 * Edits one function assignment in a dialog. The constructor pulls the prop bag, item map,
 * existing functions and current FunctionData from an EditorState, then RefreshCurrentFunctionData
 * fills the device, function and mode combos and the checked list from that data. Selection
 * handlers rebuild the mode list, the item list and the schedule grid as the user changes function
 * or device, while the shared _EditMode flag silences them during updates made by code. On OK,
 * ReturnFunctionData builds a new FunctionData from the controls and stores it, and
 * ValidateFunctionData checks it against the other functions, keeping the dialog open on a
 * conflict.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows.Forms;
using UdPluginApi.Utilities;
using ZalvaRel.Configuration;
using EvteTix.ConfigurationControl.DoorGroupsSchedules;
using EvteTix.ConfigurationControl.Functions;
using EvteTix.Config;
using EvteTix.Utilities;

internal sealed class FunctionConfigurationForm : Form
{
    private readonly IUdFailureLog _FailureLog;
    private readonly PropBag _PropBag;
    private readonly TypeMaker _TypeMaker;
    private readonly Type _FunctionType;
    private readonly Dictionary<string, List<ItemData>> _Items;
    /// <summary>
    /// When one of these functions is picked from the combo, a fixed mode of 0 is passed to
    /// ReloadFunctionMode instead of null.
    /// </summary>
    private readonly IDictionary<FunctionType, int> _ExtDeviceFunctions = new Dictionary<FunctionType, int>() { {FunctionType.AccessControlActivationDurable, 0}, { FunctionType.ConsiderInactiveFireAlarmUntilDoorLocked, 0 }, { FunctionType.ConsiderInactiveSecurityAlarmUntilDoorLocked, 0 } };
    private readonly Type _DriverFunctionType;
    private readonly Type _OpdFunctionType;
    private FunctionType _Function;
    private List<FunctionData> _EditFunctionsData;
    private List<FunctionAssignment> _EdgeRanges;
    /// <summary>
    /// Set while code fills or changes controls. While it is true, the combo, device and check
    /// handlers return early, so changes made by code trigger no rebuilds and no single-selection
    /// rules.
    /// </summary>
    private bool _EditMode;
    private bool _IsTokenPassTime;
    private ValidityPeriod _FunctionMain;
    private DoorGroupScheduleCells _DGSchedules;
    private ScheduleGrid _FunctionDGSPanel;
    private FunctionModes _FunctionModes;
    private FunctionData _Data;

    private System.ComponentModel.IContainer components = null;
    private System.Windows.Forms.Panel _PanelControl;
    private System.Windows.Forms.CheckedListBox _ListBox;
    private System.Windows.Forms.ComboBox _CBDataSource;
    private System.Windows.Forms.ComboBox _CBFunction;
    private System.Windows.Forms.Label _LableSensors;
    private System.Windows.Forms.Label _LabelMode;
    private System.Windows.Forms.Label _LabelFunction;
    private System.Windows.Forms.Panel _PanelButtons;
    private System.Windows.Forms.Button _Okay;
    private System.Windows.Forms.Button _Cancel;
    private System.Windows.Forms.ContextMenuStrip _ContextMenu;
    private System.Windows.Forms.ToolStripMenuItem _MenuSelectAll;
    private System.Windows.Forms.ToolStripMenuItem _MenuSelectNone;
    private System.Windows.Forms.ComboBox _CBDevice;
    private System.Windows.Forms.Label _LabelDevice;
    private System.Windows.Forms.Panel _PanelFunctions;
    private System.Windows.Forms.Panel _PanelConfiguration;
    private System.Windows.Forms.Panel _Panel1;

    public FunctionConfigurationForm(IUdFailureLog failureLog, EditorState state)
    {
        _FailureLog = failureLog;
        InitializeComponent();

        _PropBag = state.GetPropBag();
        _TypeMaker = state.GetPropBag().TypeMaker;
        _Items = state.GetItemMap();

        // The data must be stored before RefreshCurrentFunctionData at the end of the constructor,
        // which reads it back through GetFunctionData.
        SetFunctionData(state.GetFunction());

        _ListBox.ItemCheck += new ItemCheckEventHandler(ListBoxItemCheck);

        _FunctionType = _TypeMaker.GetDefType(state.GetTranslator()("FUNCTION"));
        _IsTokenPassTime = state.GetFlag();
        _EditFunctionsData = state.GetFunctionList();
        _EdgeRanges = state.GetImList();
        _FunctionMain = state.GetEditorRef();
        _DGSchedules = null;
        _FunctionDGSPanel = null;

        // Either mode type name may translate to null; the matching type field then stays null and
        // is passed to FunctionModes as it is.
        string access = state.GetTranslator()("ACCESSCONTROLDRIVERMODES");
        string opdMode = state.GetTranslator()("OPDFUNCTIONMODES");
        if (access != null)
            _DriverFunctionType = _TypeMaker.GetDefType(access);
        if (opdMode != null)
            _OpdFunctionType = _TypeMaker.GetDefType(opdMode);

        // Built before the refresh below, because ReloadFunctionMode reads modes from it.
        _FunctionModes = new FunctionModes(_TypeMaker, _Items, _DriverFunctionType, _OpdFunctionType, false);
        RefreshCurrentFunctionData();
    }

    public FunctionData GetFunctionData()
    {
        return _Data;
    }

    public void SetFunctionData(FunctionData data)
    {
        _Data = data;
    }

    private void RefreshCurrentFunctionData()
    {
        _EditMode = true;
        // With no data the method returns here with _EditMode still true, so the combos stay
        // unfilled and the selection and check handlers keep returning early.
        if (GetFunctionData() == null)
            return;

        // The stored function number is turned into its name in _FunctionType, and that name is
        // used both to parse the FunctionType and to find the combo entry.
        string name = Enum.GetName(_FunctionType, GetFunctionData().Function);
        _Function = (FunctionType)Enum.Parse(_FunctionType, name);
        // Initialize fills the combos first so that setting SelectedIndex below can find the name.
        // With the flag set, the function combo holds only the functions of the mapped device.
        Initialize(_IsTokenPassTime);
        TogglePassageFunctions(_IsTokenPassTime);
        _CBFunction.SelectedIndex = _CBFunction.Items.IndexOf(name);
        ReloadFunctionMode(_Function, GetFunctionData().Mode, GetFunctionData().DeviceIndex);
        CreateListBoxControl(_Function);
        RefreshControlFromFunctionData(GetFunctionData());
        UpdateScheduleGrid(_Function);
        _EditMode = false;
    }

    private void ComboBoxFunctionSelectedIndexChanged(object sender, EventArgs e)
    {
        if (_EditMode)
            return;

        // Parses the combo text, so the text must be a name in _FunctionType. Example: picking one
        // of the three functions in _ExtDeviceFunctions passes mode 0 and device index 1; any
        // other function passes a null mode.
        _Function = (FunctionType)Enum.Parse(_FunctionType, _CBFunction.Text);

        if (_ExtDeviceFunctions.TryGetValue(_Function, out int mode))
            ReloadFunctionMode(_Function, mode, 1);
        else
            ReloadFunctionMode(_Function, null, 1);

        CreateListBoxControl(_Function);
        // Order matters: the list must be rebuilt before EnsureItemSelected can check its first
        // entry, and ValidateData may then clear and disable it.
        EnsureItemSelected(_Function);
        UpdateScheduleGrid(_Function);
        ValidateData(_Function, _CBDataSource.SelectedIndex);
    }

    private void EnsureItemSelected(FunctionType function)
    {
        // Door shunt functions need at least one checked item. When none is checked and the list
        // has entries, the first entry is checked.
        if (function == FunctionType.Door1Shunt || function == FunctionType.Door2Shunt)
        {
            if (_ListBox.CheckedItems.Count == 0 && _ListBox.Items.Count > 0)
                _ListBox.SetItemChecked(0, true);
        }
    }

    private void OnValueMemberChanged(object sender, EventArgs e)
    {
        ValidateData(_Function, _CBDataSource.SelectedIndex);
    }

    private void OnDropDownFunction(object sender, EventArgs e)
    {
        CB_DropDown(sender);
    }

    private void OnDropDownFunctionMode(object sender, EventArgs e)
    {
        CB_DropDown(sender);
    }

    private void OnDeviceSelection(object sender, EventArgs e)
    {
        if (_EditMode)
            return;

        ATSDevices? device;
        // The empty first entry added by Initialize maps to a null device.
        string name = _CBDevice.SelectedItem.ToString();
        if (string.IsNullOrEmpty(name))
            device = null;
        else
            device = DeviceNames.FindDeviceByName(name);
        FillFunctions(device);
    }

    private void ListBoxItemCheck(object sender, ItemCheckEventArgs e)
    {
        if (_EditMode)
            return;
        // Functions supported by FunctionAreaMapper skip these rules and allow any combination of
        // checks.
        if (FunctionAreaMapper.IsSupported(_Function))
            return;

        var control = sender as CheckedListBox;
        // CheckedItems still reflects the state before this change. For AlarmZoneControlActivation
        // up to four items may be checked: with four already checked, an attempt to check a fifth
        // is reverted.
        if (_Function == FunctionType.AlarmZoneControlActivation)
        {
            if (control.CheckedItems.Count < 4)  // don't enforce
                return;
            else if (e.CurrentValue == CheckState.Unchecked)
                e.NewValue = CheckState.Unchecked;
        }
        else if (control.CheckedItems.Count == 1 && e.CurrentValue == CheckState.Checked)
        {
            // Other functions allow exactly one checked item. Unchecking the only checked one is
            // refused, and checking a new one unchecks the rest.
            e.NewValue = CheckState.Checked;
        }
        else if (e.NewValue == CheckState.Checked)
        {
            for (int index = 0; index < control.Items.Count; ++index)
            {
                if (e.Index != index)
                {
                    // _EditMode is raised around each SetItemChecked, so the ItemCheck event it
                    // raises returns at once instead of re-entering this loop.
                    _EditMode = true;
                    control.SetItemChecked(index, false);
                    _EditMode = false;
                }
            }
        }
    }

    private void ButtonOkayClick(object sender, EventArgs e)
    {
        // The candidate is stored before validation because ValidateFunctionData reads it through
        // GetFunctionData. It stays stored even when validation fails.
        SetFunctionData(ReturnFunctionData());

        string errorMessage = ValidateFunctionData();
        if (!string.IsNullOrEmpty(errorMessage))
        {
            MessageBox.Show(null, errorMessage, CultureResources.GetString("FormErrorCaption"), MessageBoxButtons.OK, MessageBoxIcon.Error, MessageBoxDefaultButton.Button1, 0);
            // None cancels the OK DialogResult of the button, so the form stays open for
            // correction.
            DialogResult = DialogResult.None;
            return;
        }
    }

    private void ButtonSelectAllClick(object sender, EventArgs e)
    {
        for (var i = 0; i < _ListBox.Items.Count; i++)
        {
            _ListBox.SetItemChecked(i, true);
        }
    }

    private void ButtonSelectNoneClick(object sender, EventArgs e)
    {
        for (var i = 0; i < _ListBox.Items.Count; i++)
        {
            _ListBox.SetItemChecked(i, false);
        }
    }

    private void CB_DropDown(object sender)
    {
        // Widens the drop-down to fit the widest item text and never narrows it. Example: with
        // width 121, a longest item measuring 180 px, and 20 items against MaxDropDownItems 8, a
        // 17 px scroll bar is added, so the width becomes 197.
        var cb = (ComboBox)sender;
        var max = cb.DropDownWidth;
        var g = cb.CreateGraphics();
        var f = cb.Font;
        var scroll = cb.Items.Count > cb.MaxDropDownItems
              ? SystemInformation.VerticalScrollBarWidth
              : 0;
        for (var i = 0; i < cb.Items.Count; i++)
        {
            string s = cb.Items[i].ToString();
            var it = (int)g.MeasureString(s, f).Width + scroll;
            if (max < it)
                max = it;
        }
        cb.DropDownWidth = max;
    }

    private void CreateListBoxControl(FunctionType function)
    {
        // The context menu is cleared first and attached again only for the group and Alarm
        // functions below, which alone offer select all and select none.
        _ListBox.Items.Clear();
        _ListBox.ContextMenuStrip = null;

        List<ItemData> list = FunctionAreaMapper.GetItemsForFunction(_Items, function, _IsTokenPassTime);
        if (list != null)
            foreach (ItemData item in list)
            {
                _ListBox.Items.Add(item);
            }

        switch (function)
        {
            case FunctionType.OPDGroup1:
            case FunctionType.OPDGroup2:
            case FunctionType.OPDGroup3:
            case FunctionType.Alarm:
            case FunctionType.OPDGroup4:
            case FunctionType.OPDGroup5:
            case FunctionType.OPDGroup6:
            case FunctionType.DriverGroup2:
            case FunctionType.DriverGroup3:
            case FunctionType.DriverGroup4:
            case FunctionType.DriverGroup5:
            case FunctionType.DriverGroup1:
            case FunctionType.DriverGroup6:
                _ListBox.ContextMenuStrip = _ContextMenu;
                break;
            default:
                break;
        }
    }

    private void RefreshControlFromFunctionData(FunctionData data)
    {
        // Checks every list entry whose item index is among the area numbers of the data; entries
        // not listed keep their state.
        List<int> indexes = FunctionAreaMapper.GetAreaNumbers(data);
        foreach (var i in indexes)
        {
            for (int j = 0; j < _ListBox.Items.Count; ++j)
            {
                ItemData listItem = (ItemData)_ListBox.Items[j];
                if (indexes.Contains(listItem.index))
                {
                    _ListBox.SetItemChecked(j, true);
                }
            }
        }

        EnsureItemSelected((FunctionType)data.Function);
    }

    private void ReloadFunctionMode(FunctionType function, int? mode, int deviceIndex)
    {
        bool modeVisible = false;
        // Modes come keyed by number, and the combo shows them in ascending key order.
        Dictionary<int, object> functionMode = _FunctionModes.GetFunctionModes(function);
        if (functionMode != null && functionMode.Count > 0)
        {
            IEnumerable<object> allFunctionsModes = functionMode.OrderBy(p => p.Key).Select(p => p.Value);
            _CBDataSource.Enabled = true;
            _CBDataSource.DataSource = allFunctionsModes.ToArray();
            int? defaultValue = _FunctionModes.GetModeIndex(function, mode, deviceIndex);
            // A mode index that is not a key falls back to the dictionary's first entry. The three
            // relabelled cases below index with defaultValue.Value, so they depend on GetModeIndex
            // returning a value.
            if (defaultValue.HasValue && !functionMode.Keys.Contains(defaultValue.Value))
                defaultValue = functionMode.First().Key;
            switch (function)
            {
                case FunctionType.OPDDisplayMode:
                    _CBDataSource.SelectedItem = functionMode[defaultValue.Value];
                    _LableSensors.Text = CultureResources.GetString("OpdDisplayMode");
                    _LabelMode.Text = CultureResources.GetString("ModeFunctionsAssociated");
                    modeVisible = true;
                    break;
                case FunctionType.Alarm:
                case FunctionType.DriverGroup1:
                    _CBDataSource.SelectedItem = functionMode[defaultValue.Value];
                    _LableSensors.Text = CultureResources.GetString("Time");
                    _LabelMode.Text = CultureResources.GetString("Sensors");
                    modeVisible = true;
                    break;
                default:
                    // Without a default, the first mode in key order is selected.
                    _CBDataSource.SelectedItem = (defaultValue != null) ? functionMode[defaultValue.Value] : allFunctionsModes.FirstOrDefault();
                    break;
            }
        }
        else
        {
            _CBDataSource.DataSource = null;
            _CBDataSource.Enabled = false;
        }

        // Functions without their own labels get the NA mode text and the Sensors list caption.
        if (!modeVisible)
        {
            _LabelMode.Text = CultureResources.GetString("NA");
            _LableSensors.Text = CultureResources.GetString("Sensors");
        }
    }

    private void Initialize(bool editMode)
    {
        // The parameter is the pass-time flag from the constructor. True shows a device combo
        // whose functions depend on the chosen device; false lists every name of _FunctionType.
        if (editMode)
        {
            _CBDevice.BeginUpdate();
            // An empty first entry lets the user choose no device, which OnDeviceSelection maps to
            // null.
            List<string> strings = new List<string> { string.Empty };
            strings.AddRange(DeviceNames.GetDeviceNames());
            _CBDevice.DataSource = strings.ToArray();
            _CBDevice.EndUpdate();
            ATSDevices? device = DeviceFunctionMap.GetDevice(_Function);
            _CBDevice.SelectedItem = DeviceNames.GetDeviceName(device);
            FillFunctions(device);
        }
        else
        {
            _CBFunction.BeginUpdate();
            _CBFunction.DataSource = Enum.GetNames(_FunctionType);
            _CBFunction.EndUpdate();
        }
    }

    private void FillFunctions(ATSDevices? device)
    {
        List<FunctionType> functions = DeviceFunctionMap.GetFunctions(device);
        _CBFunction.BeginUpdate();
        // Functions are listed by ascending numeric value and shown by their names in
        // _FunctionType.
        _CBFunction.DataSource = functions.OrderBy(p => (int)p).Select(p => GetFunctionName(p)).ToArray();
        _CBFunction.EndUpdate();
    }

    private void TogglePassageFunctions(bool show)
    {
        _PanelFunctions.Visible = show;
        _PanelFunctions.Dock = show ? DockStyle.Top : DockStyle.None;
        _PanelControl.Dock = show ? DockStyle.None : DockStyle.Top;
        // Places the configuration panel under whichever panels are shown. Example: a control
        // panel 60 high and a device panel 30 high put it at y 90 when shown and at 60 when
        // hidden, and when hidden the form shrinks by 30.
        _PanelConfiguration.Location = new System.Drawing.Point(0, show ? _PanelControl.Height + _PanelFunctions.Height : _PanelControl.Height);
        if (!show)
            this.Height -= _PanelFunctions.Height;
    }

    private void UpdateScheduleGrid(FunctionType function)
    {
        // Switching to Node swaps the configuration panel for a newly built schedule grid; the
        // null check keeps the grid from being built twice.
        if (function == FunctionType.Node && _FunctionDGSPanel == null)
        {
            CreateDoorGroupSchedulesControl(_PropBag.DBCommand, (int)_PropBag.AdditionlData.keyValuesList[0], _PropBag.PanelID);
            _PanelConfiguration.Visible = false;
            _Panel1.Visible = true;
            _Panel1.BringToFront();
            // Form size and button positions change by the size difference of the two panels.
            // Example: a 300 px wide configuration panel and a 618 px wide grid panel widen the
            // form and move both buttons right by 318 px.
            this.Height = this.Height - _PanelConfiguration.Height + _Panel1.Height;
            this.Width = this.Width - _PanelConfiguration.Width + _Panel1.Width;
            _Okay.Left = _Okay.Left - _PanelConfiguration.Width + _Panel1.Width;
            _Cancel.Left = _Cancel.Left - _PanelConfiguration.Width + _Panel1.Width;
            return;
        }

        // Leaving Node reverses the same resize and drops the grid, so returning to Node builds a
        // fresh one.
        if (function != FunctionType.Node && _FunctionDGSPanel != null)
        {
            _PanelConfiguration.Visible = true;
            _Panel1.Visible = false;
            _Panel1.SendToBack();
            _Panel1.Controls.Remove(_FunctionDGSPanel);
            this.Height = this.Height - _Panel1.Height + _PanelConfiguration.Height;
            this.Width = this.Width - _Panel1.Width + _PanelConfiguration.Width;
            _Okay.Left = _Okay.Left - _Panel1.Width + _PanelConfiguration.Width;
            _Cancel.Left = _Cancel.Left - _Panel1.Width + _PanelConfiguration.Width;
            _DGSchedules = null;
            _FunctionDGSPanel = null;
        }
    }

    private void CreateDoorGroupSchedulesControl(IDbCommand command, int panelIndex, int deviceIndex)
    {
        _DGSchedules = new DoorGroupScheduleCells(_FailureLog, command, panelIndex, deviceIndex);
        _DGSchedules.Initialize(null);
        _FunctionDGSPanel = new ScheduleGrid(_DGSchedules, new System.Drawing.Size(_ListBox.Width, _ListBox.Height), new System.Drawing.Size(600, 400));
        _Panel1.Controls.Add(_FunctionDGSPanel);
        // The grid sits 9 px from the left and 20 px from the top; the panel adds 18 px of width
        // and 29 px of height around it, leaving 9 px on the right and bottom.
        _FunctionDGSPanel.Location = new System.Drawing.Point(9, 20);
        _FunctionDGSPanel.Visible = true;
        _Panel1.Size = new System.Drawing.Size(_FunctionDGSPanel.Size.Width + 18, _FunctionDGSPanel.Size.Height + 29);
    }

    public void SaveScheduleGrid()
    {
        // Only acts for Node, after UpdateScheduleGrid has created the grid and its cell source;
        // the cells read from the grid are written back through DoorGroupScheduleCells.
        if (_Function == FunctionType.Node)
        {
            CellValue[,] cells = _FunctionDGSPanel.GetCalenderData();
            _DGSchedules.SaveCellValues(cells);
        }
    }

    private FunctionData ReturnFunctionData()
    {
        FunctionData functionData = new FunctionData();

        functionData.Function = (int)Enum.Parse(_FunctionType, _CBFunction.Text);
        int? modeData = null;
        if (_CBDataSource.SelectedItem != null)
        {
            // For these three functions the mode combo holds ItemData entries and their index is
            // taken; for all other functions the entries are unboxed as int.
            if (functionData.Function == (int)FunctionType.Alarm ||
                functionData.Function == (int)FunctionType.OPDDisplayMode ||
                functionData.Function == (int)FunctionType.DriverGroup1)
            {
                var item = (ItemData)_CBDataSource.SelectedItem;
                modeData = item.index;
            }
            else
                modeData = (int)_CBDataSource.SelectedItem;
        }

        // The mode is applied first and the checked areas after; each helper returns the
        // FunctionData that is carried on to the next step.
        functionData = _FunctionModes.FillFunctionMode(functionData, (FunctionType)functionData.Function, modeData);

        List<int> data = new List<int>();
        for (int i = 0; i < _ListBox.Items.Count; i++)
        {
            if (_ListBox.GetItemChecked(i))
            {
                var item = (ItemData)_ListBox.Items[i];
                data.Add(item.index);
            }
        }
        functionData = FunctionAreaMapper.ApplyAreas(functionData, (FunctionType)functionData.Function, data);
        return functionData;
    }

    private string ValidateFunctionData()
    {
        FunctionValidator validator = new FunctionValidator(_FailureLog, _Items);
        // The checks run in order and the first failed one yields the message. An empty string
        // means the data passed, and a check is skipped when its list is null or empty.
        if (_EditFunctionsData != null && _EditFunctionsData.Count > 0)
        {
            RecurrenceSettings reply = validator.FindFunctionConflict(_EditFunctionsData, GetFunctionData(), _Function);
            if (!reply.GetFlag())
                return validator.BuildErrorMessage(reply, _Function);
        }

        if (_EdgeRanges != null && _EdgeRanges.Count > 0)
        {
            RecurrenceSettings functionRangeMatch = validator.FindSameObjectConflict(_EdgeRanges, _FunctionMain, GetFunctionData(), _Function);
            if (!functionRangeMatch.GetFlag())
                return validator.BuildErrorMessage(functionRangeMatch, _Function);
        }

        return string.Empty;
    }

    private void ValidateData(FunctionType function, int modeIndex)
    {
        _ListBox.Enabled = true;
        if (function == FunctionType.Alarm || function == FunctionType.DriverGroup1)
        {
            // For Alarm and DriverGroup1, mode index 0 on a panel whose protocol is below 3000
            // clears every check and disables the list; otherwise the list stays enabled by the
            // line above.
            EvteTix.Utilities.PanelVersion pVersion = FunctionDataUtility.GetPanelVersion(_PropBag.DBCommand, _PropBag.PanelID);
            if (modeIndex == 0 && pVersion.Protocol < 3000)
            {
                for (int i = 0; i < _ListBox.Items.Count; i++)
                    _ListBox.SetItemChecked(i, false);
                _ListBox.Enabled = false;
            }
        }
    }

    private string GetFunctionName(FunctionType function)
    {
        // Looks the name up by number, so it yields null for a FunctionType value with no
        // counterpart in _FunctionType.
        return Enum.GetName(_FunctionType, (int)function);
    }

    protected override void Dispose(bool disposing)
    {
        if (disposing && components != null)
        {
            components.Dispose();
        }
        base.Dispose(disposing);
    }

    private void InitializeComponent()
    {
        this.components = new System.ComponentModel.Container();
        System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FunctionConfigurationForm));
        this._PanelControl = new System.Windows.Forms.Panel();
        this._CBDataSource = new System.Windows.Forms.ComboBox();
        this._CBFunction = new System.Windows.Forms.ComboBox();
        this._LabelMode = new System.Windows.Forms.Label();
        this._LabelFunction = new System.Windows.Forms.Label();
        this._Panel1 = new System.Windows.Forms.Panel();
        this._ListBox = new System.Windows.Forms.CheckedListBox();
        this._LableSensors = new System.Windows.Forms.Label();
        this._CBDevice = new System.Windows.Forms.ComboBox();
        this._LabelDevice = new System.Windows.Forms.Label();
        this._PanelButtons = new System.Windows.Forms.Panel();
        this._Okay = new System.Windows.Forms.Button();
        this._Cancel = new System.Windows.Forms.Button();
        this._ContextMenu = new System.Windows.Forms.ContextMenuStrip(this.components);
        this._MenuSelectAll = new System.Windows.Forms.ToolStripMenuItem();
        this._MenuSelectNone = new System.Windows.Forms.ToolStripMenuItem();
        this._PanelFunctions = new System.Windows.Forms.Panel();
        this._PanelConfiguration = new System.Windows.Forms.Panel();
        this._PanelControl.SuspendLayout();
        this._PanelButtons.SuspendLayout();
        this._ContextMenu.SuspendLayout();
        this._PanelFunctions.SuspendLayout();
        this._PanelConfiguration.SuspendLayout();
        this.SuspendLayout();
        // 
        // _PanelControl
        // 
        this._PanelControl.Controls.Add(this._CBDataSource);
        this._PanelControl.Controls.Add(this._CBFunction);
        this._PanelControl.Controls.Add(this._LabelMode);
        this._PanelControl.Controls.Add(this._LabelFunction);
        resources.ApplyResources(this._PanelControl, "_PanelControl");
        this._PanelControl.Name = "_PanelControl";
        // 
        // _CBDataSource
        // 
        this._CBDataSource.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
        this._CBDataSource.FormattingEnabled = true;
        resources.ApplyResources(this._CBDataSource, "_CBDataSource");
        this._CBDataSource.Name = "_CBDataSource";
        this._CBDataSource.DropDown += new System.EventHandler(this.OnDropDownFunctionMode);
        this._CBDataSource.SelectedIndexChanged += new System.EventHandler(this.OnValueMemberChanged);
        // 
        // _CBFunction
        // 
        this._CBFunction.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
        this._CBFunction.FormattingEnabled = true;
        resources.ApplyResources(this._CBFunction, "_CBFunction");
        this._CBFunction.Name = "_CBFunction";
        this._CBFunction.DropDown += new System.EventHandler(this.OnDropDownFunction);
        this._CBFunction.SelectedIndexChanged += new System.EventHandler(this.ComboBoxFunctionSelectedIndexChanged);
        // 
        // _LabelMode
        // 
        resources.ApplyResources(this._LabelMode, "_LabelMode");
        this._LabelMode.Name = "_LabelMode";
        // 
        // _LabelFunction
        // 
        resources.ApplyResources(this._LabelFunction, "_LabelFunction");
        this._LabelFunction.Name = "_LabelFunction";
        // 
        // _Panel1
        // 
        resources.ApplyResources(this._Panel1, "_Panel1");
        this._Panel1.Name = "_Panel1";
        // 
        // _ListBox
        // 
        this._ListBox.CheckOnClick = true;
        this._ListBox.FormattingEnabled = true;
        resources.ApplyResources(this._ListBox, "_ListBox");
        this._ListBox.Name = "_ListBox";
        // 
        // _LableSensors
        // 
        resources.ApplyResources(this._LableSensors, "_LableSensors");
        this._LableSensors.Name = "_LableSensors";
        // 
        // _CBDevice
        // 
        this._CBDevice.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
        this._CBDevice.FormattingEnabled = true;
        resources.ApplyResources(this._CBDevice, "_CBDevice");
        this._CBDevice.Name = "_CBDevice";
        this._CBDevice.SelectedIndexChanged += new System.EventHandler(this.OnDeviceSelection);
        // 
        // _LabelDevice
        // 
        resources.ApplyResources(this._LabelDevice, "_LabelDevice");
        this._LabelDevice.Name = "_LabelDevice";
        // 
        // _PanelButtons
        // 
        this._PanelButtons.Controls.Add(this._Okay);
        this._PanelButtons.Controls.Add(this._Cancel);
        resources.ApplyResources(this._PanelButtons, "_PanelButtons");
        this._PanelButtons.Name = "_PanelButtons";
        // 
        // _Okay
        // 
        this._Okay.DialogResult = System.Windows.Forms.DialogResult.OK;
        resources.ApplyResources(this._Okay, "_Okay");
        this._Okay.Name = "_Okay";
        this._Okay.UseVisualStyleBackColor = true;
        this._Okay.Click += new System.EventHandler(this.ButtonOkayClick);
        // 
        // _Cancel
        // 
        this._Cancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
        resources.ApplyResources(this._Cancel, "_Cancel");
        this._Cancel.Name = "_Cancel";
        this._Cancel.UseVisualStyleBackColor = true;
        // 
        // _ContextMenu
        // 
        this._ContextMenu.Items.AddRange(new System.Windows.Forms.ToolStripItem[] { this._MenuSelectAll, this._MenuSelectNone });
        this._ContextMenu.Name = "_ContextMenu";
        resources.ApplyResources(this._ContextMenu, "_ContextMenu");
        // 
        // _MenuSelectAll
        // 
        this._MenuSelectAll.Name = "_MenuSelectAll";
        resources.ApplyResources(this._MenuSelectAll, "_MenuSelectAll");
        this._MenuSelectAll.Click += new System.EventHandler(this.ButtonSelectAllClick);
        // 
        // _MenuSelectNone
        // 
        this._MenuSelectNone.Name = "_MenuSelectNone";
        resources.ApplyResources(this._MenuSelectNone, "_MenuSelectNone");
        this._MenuSelectNone.Click += new System.EventHandler(this.ButtonSelectNoneClick);
        // 
        // _PanelFunctions
        // 
        this._PanelFunctions.Controls.Add(this._CBDevice);
        this._PanelFunctions.Controls.Add(this._LabelDevice);
        resources.ApplyResources(this._PanelFunctions, "_PanelFunctions");
        this._PanelFunctions.Name = "_PanelFunctions";
        // 
        // _PanelConfiguration
        // 
        this._PanelConfiguration.Controls.Add(this._ListBox);
        this._PanelConfiguration.Controls.Add(this._LableSensors);
        resources.ApplyResources(this._PanelConfiguration, "_PanelConfiguration");
        this._PanelConfiguration.Name = "_PanelConfiguration";
        // 
        // FunctionConfigurationForm
        // 
        resources.ApplyResources(this, "$this");
        this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
        this.Controls.Add(this._PanelButtons);
        this.Controls.Add(this._Panel1);
        this.Controls.Add(this._PanelConfiguration);
        this.Controls.Add(this._PanelFunctions);
        this.Controls.Add(this._PanelControl);
        this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
        this.Name = "FunctionConfigurationForm";
        this._PanelControl.ResumeLayout(false);
        this._PanelControl.PerformLayout();
        this._PanelButtons.ResumeLayout(false);
        this._ContextMenu.ResumeLayout(false);
        this._PanelFunctions.ResumeLayout(false);
        this._PanelFunctions.PerformLayout();
        this._PanelConfiguration.ResumeLayout(false);
        this._PanelConfiguration.PerformLayout();
        this.ResumeLayout(false);
    }
}
