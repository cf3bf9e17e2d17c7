/*
 * Shows a dialog for editing one function record: the user picks a function (optionally narrowing
 * it by device first), a mode, and either the items the function applies to or, for
 * Mantrap_Action, a schedule grid. The constructor pulls everything from the EditorContext,
 * resolves the runtime enum and mode types, and calls LoadFunctionData to fill the controls.
 * During that fill, isUpdating silences the change handlers that InitializeComponent attached.
 * Later, user changes to the function or device combo reload the modes, items and panels. OK
 * builds a new FunctionData from the controls, stores it as the selected function and validates
 * it, keeping the dialog open when validation fails. The form never calls CommitGridValues itself.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using ZENBEZA.Config;
using ZENBEZA.ConfigurationControl.Functions;
using ZENBEZA.Utilities;
using UdPluginApi.Utilities;
using ZalvaRel.Configuration;
using FunctionType = ZENBEZA.Utilities.FunctionType;

sealed class FunctionSettingsForm : System.Windows.Forms.Form
{
    #region member variables

    /// <summary>
    /// Handed to the schedule matrix and to the validator.
    /// </summary>
    readonly IUdFailureLog failureLog;

    readonly PropBag panel;
    readonly TypeMaker typeMaker;
    /// <summary>
    /// The runtime enum's names fill the function combo, and its parsed values are cast to
    /// FunctionType, so both enums must use the same numbers for the same functions.
    /// </summary>
    readonly Type functionEnumType;

    /// <summary>
    /// Shared with FunctionModes, FunctionMapping and FunctionValidator, so all of them see the
    /// same item lists.
    /// </summary>
    readonly Dictionary<String, List<ItemData>> itemGroups;
    readonly Type primaryModeType;
    readonly Type secondaryModeType;
    FunctionType selectedFunctionType;

    /// <summary>
    /// When the user switches to one of these functions, mode index 0 is pre-chosen; other
    /// functions pass null and let GetModeIndex decide.
    /// </summary>
    readonly IDictionary<FunctionType, int> defaultModeIndexes = new Dictionary<FunctionType, int>
    {
        {FunctionType.AlarmActOnOuput, 0},
        {FunctionType.AlarmActOffOuput, 0},
        {FunctionType.AlarmResetRelayOutput, 0}
    };

    List<FunctionData> functionList;
    List<FunctionSlot> itemList;
    /// <summary>
    /// True while controls are filled by code; the handlers return early when it is set. The
    /// ItemCheck handler also sets it around its own SetItemChecked calls so that the nested events
    /// skip its rules.
    /// </summary>
    bool isUpdating;
    bool isDeviceSelectionEnabled;
    AccessRecord configContext;
    /// <summary>
    /// Both fields are null unless Mantrap_Action is showing; a non-null scheduleGrid is how
    /// UpdateSchedulePanel knows the schedule panel is currently visible.
    /// </summary>
    DoorScheduleMatrix scheduleMatrix;
    ScheduleGridControl2 scheduleGrid;
    FunctionModes functionModes;
    FunctionData selectedFunction;

    #endregion member variables

    /// <summary>
    /// InitializeComponent must run first because every later step touches controls. The selected
    /// function, the enum type and functionModes must all be set before LoadFunctionData reads
    /// them. A mode type stays null when the translator returns null for its name.
    /// </summary>
    public FunctionSettingsForm(IUdFailureLog failureLog, EditorContext context)
    {
        this.failureLog = failureLog;
        InitializeComponent();
        panel = context.GetPanel();
        typeMaker = context.GetPanel().TypeMaker;
        itemGroups = context.GetItemGroups();
        SetSelectedFunction(context.GetFunctionData());
        itemCheckedListBox.ItemCheck += ItemCheckedListBox_ItemCheck;

        functionEnumType = typeMaker.GetDefType(context.GetTranslator().Invoke(StringTable.GetString2(908878148)));
        isDeviceSelectionEnabled = context.IsEnabled();

        functionList = context.GetFunctionList();
        itemList = context.GetItemList();
        configContext = context.GetConfigContext();
        scheduleMatrix = null;
        scheduleGrid = null;
        string primaryTypeName = context.GetTranslator().Invoke(StringTable.GetString2(908878164));
        string secondaryTypeName = context.GetTranslator().Invoke(StringTable.GetString2(908878189));
        if (primaryTypeName != null)
        {
            primaryModeType = typeMaker.GetDefType(primaryTypeName);
        }
        if (secondaryTypeName != null)
        {
            secondaryModeType = typeMaker.GetDefType(secondaryTypeName);
        }
        functionModes = new FunctionModes(typeMaker, itemGroups, primaryModeType, secondaryModeType, false);
        LoadFunctionData();
    }

    public FunctionData GetSelectedFunction()
    {
        return selectedFunction;
    }

    public void SetSelectedFunction(FunctionData function)
    {
        selectedFunction = function;
    }

    /// <summary>
    /// With no selected function this returns at once and isUpdating stays true, so the change
    /// handlers keep returning early. Otherwise the order matters: the device and function lists
    /// must exist before the function is selected by name, and modes and items are loaded before
    /// the stored selections are checked.
    /// </summary>
    void LoadFunctionData()
    {
        isUpdating = true;

        if (GetSelectedFunction() == null)
        {
            return;
        }
        // The stored number is turned into a name and parsed back, so it must be defined in the
        // runtime enum; Enum.GetName returns null for an undefined value and Enum.Parse then
        // throws.
        string text = Enum.GetName(functionEnumType, GetSelectedFunction().Function);
        selectedFunctionType = (FunctionType)Enum.Parse(functionEnumType, text);
        LoadDevicesOrFunctions(isDeviceSelectionEnabled);
        ShowDevicePanel(isDeviceSelectionEnabled);
        // If the name is missing from the device-filtered list, IndexOf gives -1 and the combo is
        // left with no selection.
        functionComboBox.SelectedIndex = functionComboBox.Items.IndexOf(text);
        LoadModes(selectedFunctionType, GetSelectedFunction().Mode, GetSelectedFunction().DeviceIndex);
        LoadItems(selectedFunctionType);
        CheckSelectedItems(GetSelectedFunction());
        UpdateSchedulePanel(selectedFunctionType);
        isUpdating = false;
    }
   
    void FunctionComboBox_DropDown(object sender, EventArgs args)
    {
        AdjustDropDownWidth(sender);
    }

    /// <summary>
    /// Handles a change made by the user; a change made by code while isUpdating is set is ignored.
    /// The new function gets its default mode with device index 1, fresh items, a default check and
    /// the matching panel.
    /// </summary>
    void FunctionComboBox_SelectedIndexChanged(object sender, EventArgs args)
    {
        if (isUpdating)
        {
            return;
        }           
        selectedFunctionType = (FunctionType)Enum.Parse(functionEnumType, ((ComboBox)sender).Text);
        int index;
        if (defaultModeIndexes.TryGetValue(selectedFunctionType, out index))
        {
            LoadModes(selectedFunctionType, index, 1);
        }
        else
        {
            LoadModes(selectedFunctionType, null, 1);
        }
        LoadItems(selectedFunctionType);
        EnsureDefaultItemChecked(selectedFunctionType);
        UpdateSchedulePanel(selectedFunctionType);
    }

    /// <summary>
    /// For these two functions at least one item must stay checked, so the first item is checked
    /// when none is; an empty list is left alone.
    /// </summary>
    void EnsureDefaultItemChecked(FunctionType functionType)
    {
        if (functionType == FunctionType.Reader_Input_Selection || functionType == FunctionType.Exit_DoorAction)
        {
            if (itemCheckedListBox.CheckedItems.Count == 0)
            {
                if (itemCheckedListBox.Items.Count > 0)
                {
                    itemCheckedListBox.SetItemChecked(0, true);
                }
            }
        }
    }
    void ModeComboBox_DropDown(object sender, EventArgs args)
    {
        AdjustDropDownWidth(sender);
    }

    /// <summary>
    /// The empty entry that LoadDevicesOrFunctions puts first maps to a null device; any other text
    /// is looked up by its device name.
    /// </summary>
    void DeviceComboBox_SelectedIndexChanged(object sender, EventArgs args)
    {
        if (isUpdating)
        {
            return;
        }            
        ZENBEZADevices? zenbeZaDevices;

        var text =  deviceComboBox.SelectedItem.ToString();
        if (String.IsNullOrEmpty(text))
        {
            zenbeZaDevices = null;
        }
        else
        {
            zenbeZaDevices = ZenbezaDeviceNames.FindDeviceByName(text);
        }

        LoadFunctionsForDevice(zenbeZaDevices);
    }
    /// <summary>
    /// Functions for which FunctionMapping.IsSupported is true skip every rule, so they allow free
    /// multi-selection. AccessModeLadderSelection allows any change until 4 items are checked;
    /// after that, new checks are refused but unchecking still works. For example, with 4 checked,
    /// clicking a fifth sees a count of 4 and CurrentValue Unchecked, so it stays unchecked. Every
    /// other function is single-choice: unchecking the only checked item is refused, and checking
    /// an item clears the rest.
    /// </summary>
    void ItemCheckedListBox_ItemCheck(object sender, ItemCheckEventArgs args)
    {
        if (isUpdating)
        {
            return;
        }

        if (FunctionMapping.IsSupported(selectedFunctionType))
        {
            return;
        }
        var checkedListBox = sender as CheckedListBox;
        if (selectedFunctionType == FunctionType.AccessModeLadderSelection)
        {
            if (checkedListBox.CheckedItems.Count < 4)
            {
                return;
            }
            if (args.CurrentValue == CheckState.Unchecked)
            {
                args.NewValue = CheckState.Unchecked;
                return;
            }
            return;
        }
        else if (checkedListBox.CheckedItems.Count == 1 && args.CurrentValue == CheckState.Checked)
        {
            args.NewValue = CheckState.Checked;
            return;
        }
        if (args.NewValue == CheckState.Checked)
        {
            for (int i = 0; i < checkedListBox.Items.Count; i++)
            {
                if (args.Index != i)
                {
                    isUpdating = true;
                    checkedListBox.SetItemChecked(i, false);
                    isUpdating = false;
                }
            }
        }
    }
    /// <summary>
    /// okButton already carries DialogResult.OK, so the form closes unless the result is reset to
    /// None here. The selected function is replaced before validation, so it holds the new data
    /// even when validation fails.
    /// </summary>
    void OkButton_Click(object sender, EventArgs args)
    {
        SetSelectedFunction(BuildFunctionData());
        string text = ValidateFunction();
        if (!String.IsNullOrEmpty(text))
        {
            MessageBox.Show(null, text,
                CultureResources.GetString(StringTable.GetString2(908906671)), MessageBoxButtons.OK, MessageBoxIcon.Hand,
                MessageBoxDefaultButton.Button1, 0);
            base.DialogResult = DialogResult.None;
        }
    }
   
    /// <summary>
    /// Each SetItemChecked raises ItemCheck, so the handler's rules still apply; under the
    /// single-choice rule, only the last item would stay checked.
    /// </summary>
    void SelectAllMenuItem_Click(object sender, EventArgs args)
    {
        for (int i = 0; i < itemCheckedListBox.Items.Count; i++)
        {
            itemCheckedListBox.SetItemChecked(i, true);
        }
    }

    void DeselectAllMenuItem_Click(object sender, EventArgs args)
    {
        for (int i = 0; i < itemCheckedListBox.Items.Count; i++)
        {
            itemCheckedListBox.SetItemChecked(i, false);
        }
    }
    /// <summary>
    /// The width only ever grows: each item's measured text width, plus a scroll bar width when
    /// there are more items than MaxDropDownItems, is compared with the current width. For example,
    /// a width of 120, a longest text of 150 and a scroll bar of 17 give a width of 167.
    /// </summary>
    void AdjustDropDownWidth(object sender)
    {
        var comboBox = (ComboBox)sender;
        var width = comboBox.DropDownWidth;
        Graphics graphics = comboBox.CreateGraphics();
        Font font = comboBox.Font;
        int scrollBarWidth = (comboBox.Items.Count > comboBox.MaxDropDownItems) ? SystemInformation.VerticalScrollBarWidth : 0;
        for (int i = 0; i < comboBox.Items.Count; i++)
        {
            string text = comboBox.Items[i].ToString();
            int itemWidth = (int)graphics.MeasureString(text, font).Width + scrollBarWidth;
            if (width < itemWidth)
            {
                width = itemWidth;
            }
        }
        comboBox.DropDownWidth = width;
    }

    /// <summary>
    /// The list and its context menu are reset on each call; a null item list from FunctionMapping
    /// leaves the box empty. The Select All / Deselect All menu is attached only for the function
    /// types listed below.
    /// </summary>
    void LoadItems(FunctionType functionType)
    {
        itemCheckedListBox.Items.Clear();

        itemCheckedListBox.ContextMenuStrip = null;
        List<ItemData> source;           
        if ((source = FunctionMapping.SelectItemList(itemGroups, functionType, isDeviceSelectionEnabled)) != null)
        {
            foreach (var itemdata in source)
            {
                itemCheckedListBox.Items.Add(itemdata);
            }
        }
        switch (functionType)
        {
            case FunctionType.Door_Contact_Input:
            case FunctionType.Request_To_Exit_Input:
            case FunctionType.Door_Relay_Output:
            case FunctionType.Lock_Time_Selection:
            case FunctionType.FirstInUser:
            case FunctionType.DoubleSwipe:
            case FunctionType.DualSpeed:
            case FunctionType.Alarm_Input:
            case FunctionType.Area_Group_Access_Enable:
            case FunctionType.AlarmModuleEvents:
            case FunctionType.AlarmPanelEvents:
            case FunctionType.CommunicationModuleEvents:
            case FunctionType.ReaderEvents:
                itemCheckedListBox.ContextMenuStrip = itemsContextMenu;
                break;
        }
    }

    /// <summary>
    /// Checks every item whose index appears in the function's stored area indexes, then applies
    /// the at-least-one rule.
    /// </summary>
    void CheckSelectedItems(FunctionData function)
    {
        List<int> intList = FunctionMapping.GetAreaIndexes(function);
        foreach (var item in intList)
        {
            for (int i = 0; i < itemCheckedListBox.Items.Count; i++)
            {
                var itemData = (ItemData)itemCheckedListBox.Items[i];
                if (intList.Contains(itemData.index))
                {
                    itemCheckedListBox.SetItemChecked(i, true);
                }
            }
        }
        EnsureDefaultItemChecked((FunctionType)function.Function);
    }

   
    /// <summary>
    /// The modes map a code to a display object and are shown in code order. A mode index that is
    /// not among the codes is replaced by the first key in the dictionary's enumeration order. For
    /// DoorModes, Lock_Time_Selection and CommunicationModuleEvents, GetModeIndex must return a
    /// value, because it is used without a null check. The find flag records whether one of those
    /// cases set its own labels; if not, the default labels are applied.
    /// </summary>
    void LoadModes(FunctionType functionType, int? mode, int deviceIndex)
    {
        bool find = false;
        Dictionary<int, object> textsByCode = functionModes.GetFunctionModes(functionType);
        if (textsByCode != null && textsByCode.Count > 0)
        {
            IEnumerable<object> orderedTexts = textsByCode.OrderBy(kvp => kvp.Key).Select(kvp => kvp.Value);
            modeComboBox.Enabled = true;
            modeComboBox.DataSource = orderedTexts.ToArray();
            var modeIndex = functionModes.GetModeIndex(functionType, mode, deviceIndex);
            if (modeIndex != null && !textsByCode.Keys.Contains((int)modeIndex))
                modeIndex = textsByCode.First().Key;

            switch (functionType)
            {
                case FunctionType.DoorModes:
                    modeComboBox.SelectedItem = textsByCode[(int)modeIndex];
                    itemsLabel.Text = CultureResources.GetString(StringTable.GetString2(908878127));
                    modeLabel.Text = CultureResources.GetString(StringTable.GetString2(908878140));
                    find = true;
                    break;
                case FunctionType.Lock_Time_Selection:
                case FunctionType.CommunicationModuleEvents:
                    modeComboBox.SelectedItem = textsByCode[(int)modeIndex];
                    itemsLabel.Text = CultureResources.GetString(StringTable.GetString2(908878202));
                    modeLabel.Text = CultureResources.GetString(StringTable.GetString2(908878098));
                    find = true;
                    break;
                default:
                    //setup the modes according to the setting
                    modeComboBox.SelectedItem = (modeIndex == null) ? orderedTexts.FirstOrDefault() : textsByCode[(int)modeIndex];
                    break;
            }
        }
        else
        {
            modeComboBox.DataSource = null;
            modeComboBox.Enabled = false;
        }
        if (!find)
        {
            modeLabel.Text = CultureResources.GetString(StringTable.GetString2(908878531));
            itemsLabel.Text = CultureResources.GetString(StringTable.GetString2(908878098));
        }
    }

    /// <summary>
    /// With devices shown, the list starts with an empty entry, followed by one name per distinct
    /// device across all runtime enum values (the HashSet drops repeats), in enum order. The
    /// current function's device is then selected and its functions are loaded. Without devices,
    /// every enum name is listed.
    /// </summary>
    void LoadDevicesOrFunctions(bool showDevices)
    {
        if (showDevices)
        {
            deviceComboBox.BeginUpdate();
            List<string> list = new List<string> { string.Empty };

            HashSet<ZENBEZADevices> hash = new HashSet<ZENBEZADevices>();

            foreach (var value in Enum.GetValues(functionEnumType))
            {
                var zenbeZaDevices = FunctionDeviceMap.GetDevice((FunctionType)(int)value);
                if(zenbeZaDevices.HasValue)
                {
                    if (hash.Add(zenbeZaDevices.Value))
                    {
                        list.Add(ZenbezaDeviceNames.GetDeviceName(zenbeZaDevices));
                    } 
                }
                
            }

            deviceComboBox.DataSource = list.ToArray();
            deviceComboBox.EndUpdate();
            var cpbDevice = (ZENBEZADevices?)FunctionDeviceMap.GetDevice(selectedFunctionType);
            deviceComboBox.SelectedItem = ZenbezaDeviceNames.GetDeviceName(cpbDevice);
            LoadFunctionsForDevice(cpbDevice);

        }
        else
        {
            functionComboBox.BeginUpdate();
            functionComboBox.DataSource = Enum.GetNames(functionEnumType);
            functionComboBox.EndUpdate();
        }
    }

   

    /// <summary>
    /// Keeps only the device's functions that the runtime enum defines, ordered by numeric value
    /// and shown by name, so Enum.Parse can read each one back.
    /// </summary>
    void LoadFunctionsForDevice(ZENBEZADevices? device)
    {
        var list = FunctionDeviceMap.GetFunctions(device).Where(IsDefinedFunction);
        functionComboBox.BeginUpdate();
        functionComboBox.DataSource = list.OrderBy(l => (int)l).Select(GetFunctionName).ToArray();
        functionComboBox.EndUpdate();
    }
   
    /// <summary>
    /// The device panel or the function panel is docked at the top, and the items panel is placed
    /// beneath whichever panels are visible. Each call with false shrinks the form by the device
    /// panel's height.
    /// </summary>
    void ShowDevicePanel(bool visible)
    {
        devicePanel.Visible = visible;
        devicePanel.Dock = (visible ? DockStyle.Top : DockStyle.None);
        functionPanel.Dock = (visible ? DockStyle.None : DockStyle.Top);
        itemsPanel.Location = new System.Drawing.Point(0, visible ? functionPanel.Height + devicePanel.Height : functionPanel.Height);
        if (!visible)
        {
            Height -= devicePanel.Height;
        }
    }
    /// <summary>
    /// Acts only on a change in state: it shows the schedule grid when entering Mantrap_Action with
    /// no grid, and hides it when leaving with a grid present. Size changes are exact opposites, so
    /// the layout is restored. For example, an items panel 300 wide and a schedule panel 618 wide
    /// widen the form and move both buttons right by 318. The grid's key is the first entry of
    /// keyValuesList.
    /// </summary>
    void UpdateSchedulePanel(FunctionType functionType)
    {
        //mantrap
        if (functionType == FunctionType.Mantrap_Action && scheduleGrid == null)
        {
            CreateScheduleGrid(panel.DBCommand, (int)panel.AdditionlData.keyValuesList[0], panel.PanelID);

            itemsPanel.Visible = false;
            schedulePanel.Visible = true;
            schedulePanel.BringToFront();
            Height = Height - itemsPanel.Height + schedulePanel.Height;
            Width = Width - itemsPanel.Width + schedulePanel.Width;
            okButton.Left = okButton.Left - itemsPanel.Width + schedulePanel.Width;
            cancelButton.Left = cancelButton.Left - itemsPanel.Width + schedulePanel.Width;
        }
        else if(functionType != FunctionType.Mantrap_Action && scheduleGrid != null)
        {
            itemsPanel.Visible = true;
            schedulePanel.Visible = false;
            schedulePanel.SendToBack();
            // Nulling both fields means that choosing Mantrap_Action again builds a new grid,
            // which is loaded again from the database.
            schedulePanel.Controls.Remove(scheduleGrid);
            Height = Height - schedulePanel.Height + itemsPanel.Height;
            Width = Width - schedulePanel.Width + itemsPanel.Width;
            okButton.Left = okButton.Left - schedulePanel.Width + itemsPanel.Width;
            cancelButton.Left = cancelButton.Left - schedulePanel.Width + itemsPanel.Width;

            scheduleMatrix = null;
            scheduleGrid = null;
        }
    }

    /// <summary>
    /// The panel is sized to the grid plus margins: 18 is twice the 9-pixel left offset, and 29 is
    /// the 20-pixel top offset plus 9. For example, a 600x400 grid gives a 618x429 panel.
    /// </summary>
    void CreateScheduleGrid(IDbCommand command, int key, int panelId)
    {
        scheduleMatrix = new DoorScheduleMatrix(failureLog, command, key, panelId);
        scheduleMatrix.Initialize(null);
        scheduleGrid = new ScheduleGridControl2(scheduleMatrix, new System.Drawing.Size(itemCheckedListBox.Width, itemCheckedListBox.Height), new System.Drawing.Size(600, 400));
        schedulePanel.Controls.Add(scheduleGrid);
        scheduleGrid.Location = new System.Drawing.Point(9, 20);
        scheduleGrid.Visible = true;
        schedulePanel.Size = new System.Drawing.Size(scheduleGrid.Size.Width + 18, scheduleGrid.Size.Height + 29);
    }

    /// <summary>
    /// Saves the grid cells only when Mantrap_Action is selected; UpdateSchedulePanel has created
    /// the grid by then.
    /// </summary>
    public void CommitGridValues()
    {
        if (selectedFunctionType == FunctionType.Mantrap_Action)
        {
            ZENBEZA.ConfigurationControl.DoorGroupsSchedules.CellValue[,] arr = scheduleGrid.GetCellValues();
            scheduleMatrix.SaveCells(arr);
        }
    }

    /// <summary>
    /// The function comes from the combo text through the runtime enum. For the three listed
    /// functions the mode item is an ItemData whose index is used; for the others the item itself
    /// is cast to int. FillFunctionMode and ApplyAreaIndexes return the record to use from then on.
    /// </summary>
    FunctionData BuildFunctionData()
    {
        FunctionData functionData = new FunctionData();
        functionData.Function = (int)Enum.Parse(functionEnumType, functionComboBox.Text);

        int? modeIndex = null;
        if (modeComboBox.SelectedItem != null)
        {
            if (functionData.Function == (int)FunctionType.Lock_Time_Selection
                || functionData.Function == (int)FunctionType.DoorModes
                || functionData.Function == (int)FunctionType.CommunicationModuleEvents)
            {
                var itemData = (ItemData)modeComboBox.SelectedItem;
                modeIndex = itemData.index;
            }
            else
                modeIndex = (int)modeComboBox.SelectedItem;
        }

        functionData = functionModes.FillFunctionMode(functionData, (FunctionType)functionData.Function, modeIndex);
        List<int> list = new List<int>();
        for (int i = 0; i < itemCheckedListBox.Items.Count; i++)
        {
            if (itemCheckedListBox.GetItemChecked(i))
            {
                var itemData = (ItemData)itemCheckedListBox.Items[i];
                list.Add(itemData.index);
            }
        }
         functionData = FunctionMapping.ApplyAreaIndexes(functionData, (FunctionType)functionData.Function, list);
        return functionData;
    }

    /// <summary>
    /// Checks for duplicates before conflicts and returns the first failure message; an empty
    /// string means the function passed. A null or empty list skips its check.
    /// </summary>
    string ValidateFunction()
    {
        FunctionValidator validator = new FunctionValidator(failureLog, itemGroups);
        if (functionList != null && functionList.Count > 0)
        {
            RecordOverride result = validator.FindDuplicateFunction(functionList, GetSelectedFunction(), selectedFunctionType);
            if (!result.IsValid())
            {
                return validator.BuildFunctionMessage(result, selectedFunctionType);
            }
        }
        if (itemList != null && itemList.Count > 0)
        {
            RecordOverride result = validator.FindConflictingEntries(itemList, configContext, GetSelectedFunction(), selectedFunctionType);
            if (!result.IsValid())
            {
                return validator.BuildFunctionMessage(result, selectedFunctionType);
            }
        }
        return string.Empty;
    }
    #region member variables for UI elements

    System.ComponentModel.IContainer components;
    System.Windows.Forms.Panel functionPanel;
    System.Windows.Forms.CheckedListBox itemCheckedListBox;
    System.Windows.Forms.ComboBox modeComboBox;
    System.Windows.Forms.ComboBox functionComboBox;
    System.Windows.Forms.Label itemsLabel;
    System.Windows.Forms.Label modeLabel;
    System.Windows.Forms.Label functionLabel;
    System.Windows.Forms.Panel buttonPanel;
    System.Windows.Forms.Button okButton;
    System.Windows.Forms.Button cancelButton;
    System.Windows.Forms.ContextMenuStrip itemsContextMenu;
    System.Windows.Forms.ToolStripMenuItem selectAllMenuItem;
    System.Windows.Forms.ToolStripMenuItem deselectAllMenuItem;
    System.Windows.Forms.ComboBox deviceComboBox;
    System.Windows.Forms.Label deviceLabel;
    System.Windows.Forms.Panel devicePanel;
    System.Windows.Forms.Panel itemsPanel;
    System.Windows.Forms.Panel schedulePanel;
    
    #endregion member variables for UI elements

    protected override void Dispose(bool disposing)
    {
        if (disposing && components != null)
        {
            components.Dispose();
        }
        base.Dispose(disposing);
    }

    /// <summary>
    /// Wires up every event handler before any data is loaded, which is why LoadFunctionData needs
    /// isUpdating to keep those handlers quiet.
    /// </summary>
    void InitializeComponent()
    {
        components = new System.ComponentModel.Container();
        var resources = new System.ComponentModel.ComponentResourceManager(typeof(FunctionSettingsForm));
        functionPanel = new System.Windows.Forms.Panel();
        modeComboBox = new System.Windows.Forms.ComboBox();
        functionComboBox = new System.Windows.Forms.ComboBox();
        modeLabel = new System.Windows.Forms.Label();
        functionLabel = new System.Windows.Forms.Label();
        schedulePanel = new System.Windows.Forms.Panel();
        itemCheckedListBox = new System.Windows.Forms.CheckedListBox();
        itemsLabel = new System.Windows.Forms.Label();
        deviceComboBox = new System.Windows.Forms.ComboBox();
        deviceLabel = new System.Windows.Forms.Label();
        buttonPanel = new System.Windows.Forms.Panel();
        okButton = new System.Windows.Forms.Button();
        cancelButton = new System.Windows.Forms.Button();
        itemsContextMenu = new System.Windows.Forms.ContextMenuStrip(components);
        selectAllMenuItem = new System.Windows.Forms.ToolStripMenuItem();
        deselectAllMenuItem = new System.Windows.Forms.ToolStripMenuItem();
        devicePanel = new System.Windows.Forms.Panel();
        itemsPanel = new System.Windows.Forms.Panel();
        functionPanel.SuspendLayout();
        buttonPanel.SuspendLayout();
        itemsContextMenu.SuspendLayout();
        devicePanel.SuspendLayout();
        itemsPanel.SuspendLayout();
        SuspendLayout();
        //
        // functionPanel
        //
        functionPanel.Controls.Add(modeComboBox);
        functionPanel.Controls.Add(functionComboBox);
        functionPanel.Controls.Add(modeLabel);
        functionPanel.Controls.Add(functionLabel);
        resources.ApplyResources(functionPanel, StringTable.GetString2(908907571));
        functionPanel.Name = StringTable.GetString2(908907571);
        //
        // modeComboBox
        //
        modeComboBox.DropDownStyle = ComboBoxStyle.DropDownList;
        modeComboBox.FormattingEnabled = true;
        resources.ApplyResources(modeComboBox, StringTable.GetString2(908878546));
        modeComboBox.Name = StringTable.GetString2(908878546);
        modeComboBox.DropDown += ModeComboBox_DropDown;
        //
        // functionComboBox
        //

        functionComboBox.DropDownStyle = ComboBoxStyle.DropDownList;
        functionComboBox.FormattingEnabled = true;
        resources.ApplyResources(functionComboBox, StringTable.GetString2(908878562));
        functionComboBox.Name = StringTable.GetString2(908878562);
        functionComboBox.DropDown += FunctionComboBox_DropDown;
        functionComboBox.SelectedIndexChanged += FunctionComboBox_SelectedIndexChanged;

        resources.ApplyResources(modeLabel, StringTable.GetString2(908878590));
        modeLabel.Name = StringTable.GetString2(908878590);

        resources.ApplyResources(functionLabel, StringTable.GetString2(908906611));
        functionLabel.Name = StringTable.GetString2(908906611);
        //
        // schedulePanel
        //
        resources.ApplyResources(schedulePanel, StringTable.GetString2(908878478));
        schedulePanel.Name = StringTable.GetString2(908878478);
        //
        // itemCheckedListBox
        //
        itemCheckedListBox.CheckOnClick = true;
        itemCheckedListBox.FormattingEnabled = true;
        resources.ApplyResources(itemCheckedListBox, StringTable.GetString2(908878497));
        itemCheckedListBox.Name = StringTable.GetString2(908878497);
        //
        // itemsLabel
        //
        resources.ApplyResources(itemsLabel, StringTable.GetString2(908878525));
        itemsLabel.Name = StringTable.GetString2(908878525);
        //
        // deviceComboBox
        //
        deviceComboBox.DropDownStyle = ComboBoxStyle.DropDownList;
        deviceComboBox.FormattingEnabled = true;
        resources.ApplyResources(deviceComboBox, StringTable.GetString2(908878410));
        deviceComboBox.Name = StringTable.GetString2(908878410);
        deviceComboBox.SelectedIndexChanged += DeviceComboBox_SelectedIndexChanged;

        resources.ApplyResources(deviceLabel, StringTable.GetString2(908878424));
        deviceLabel.Name = StringTable.GetString2(908878424);
        //
        // buttonPanel
        //
        buttonPanel.Controls.Add(okButton);
        buttonPanel.Controls.Add(cancelButton);
        resources.ApplyResources(buttonPanel, StringTable.GetString2(908907997));
        buttonPanel.Name = StringTable.GetString2(908907997);
        //
        // okButton
        //
        okButton.DialogResult = DialogResult.OK;
        resources.ApplyResources(okButton, StringTable.GetString2(908878453));
        okButton.Name = StringTable.GetString2(908878453);
        okButton.UseVisualStyleBackColor = true;
        okButton.Click += OkButton_Click;
        //
        // cancelButton
        //

        cancelButton.DialogResult = DialogResult.Cancel;
        resources.ApplyResources(cancelButton, StringTable.GetString2(908907815));
        cancelButton.Name = StringTable.GetString2(908907815);
        cancelButton.UseVisualStyleBackColor = true;
        //
        // itemsContextMenu
        //
        itemsContextMenu.Items.AddRange(new System.Windows.Forms.ToolStripItem[]
        {
            selectAllMenuItem,
            deselectAllMenuItem
        });
        itemsContextMenu.Name = StringTable.GetString2(908878457);
        resources.ApplyResources(itemsContextMenu, StringTable.GetString2(908878457));
        //
        // selectAllMenuItem
        //

        selectAllMenuItem.Name = StringTable.GetString2(908878353);
        resources.ApplyResources(selectAllMenuItem, StringTable.GetString2(908878353));
        selectAllMenuItem.Click += SelectAllMenuItem_Click;
        //
        // deselectAllMenuItem
        //
        deselectAllMenuItem.Name = StringTable.GetString2(908878384);
        resources.ApplyResources(deselectAllMenuItem, StringTable.GetString2(908878384));
        deselectAllMenuItem.Click += DeselectAllMenuItem_Click;
        //
        // devicePanel
        //

        devicePanel.Controls.Add(deviceComboBox);
        devicePanel.Controls.Add(deviceLabel);
        resources.ApplyResources(devicePanel, StringTable.GetString2(908878814));
        devicePanel.Name = StringTable.GetString2(908878814);
        //
        // itemsPanel
        //
        itemsPanel.Controls.Add(itemCheckedListBox);
        itemsPanel.Controls.Add(itemsLabel);
        resources.ApplyResources(itemsPanel, StringTable.GetString2(908878827));
        itemsPanel.Name = StringTable.GetString2(908878827);
        //
        // FunctionSettingsForm
        //
        resources.ApplyResources(this, StringTable.GetString2(908908028));
        AutoScaleMode = AutoScaleMode.Font;
        Controls.Add(buttonPanel);
        Controls.Add(schedulePanel);
        Controls.Add(itemsPanel);
        Controls.Add(devicePanel);
        Controls.Add(functionPanel);
        FormBorderStyle = FormBorderStyle.FixedToolWindow;
        Name = StringTable.GetString2(908878842);
        functionPanel.ResumeLayout(false);
        functionPanel.PerformLayout();
        buttonPanel.ResumeLayout(false);
        itemsContextMenu.ResumeLayout(false);
        devicePanel.ResumeLayout(false);
        devicePanel.PerformLayout();
        itemsPanel.ResumeLayout(false);
        itemsPanel.PerformLayout();
        ResumeLayout(false);
    }

    /// <summary>
    /// Used to drop FunctionType values that the runtime enum does not define.
    /// </summary>
    bool IsDefinedFunction(FunctionType functionType)
    {
        return Enum.IsDefined(functionEnumType, (int)functionType);
    }

    string GetFunctionName(FunctionType functionType)
    {
        return Enum.GetName(functionEnumType, (int)functionType);
    }
}
