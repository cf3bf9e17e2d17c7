/*
 * Shows a dialog where the user picks a function, an optional parameter and a set of checked
 * items, and turns those choices into a FunctionSettings object. The constructor resolves the enum
 * types through TypeMaker, then LoadSettings fills the function combo and restores the checks from
 * the incoming settings. Changing the function refills the parameter combo and the item list
 * through FillParameters and FillItems. ItemsListBox_ItemCheck limits how many items each function
 * may have checked, and OkButton_Click builds a new FunctionSettings that stores the checks as a
 * bit mask, a 64-bit BitArray, up to four item indexes or a single index. The shared updating flag
 * makes the change handlers return early while the code itself is changing the controls.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;
using ZalvaRel.Configuration;
using IXRIREL.Utilities;
using IXRIREL.Config;
using System.Diagnostics;

internal sealed partial class FunctionItemsForm : Form
{
    /// <summary>
    /// Starting parameter value used when the user switches to one of these functions;
    /// FunctionCombo_SelectedIndexChanged uses 1 for every function not listed here.
    /// </summary>
    private readonly IDictionary<FunctionType, int> defaultParameters = new Dictionary<FunctionType, int>
    {
        { FunctionType.EmailList, 0 },
        { FunctionType.OutputCapture, 0 },
        { FunctionType.OutputCapture2, 0 }
    };

    /// <summary>
    /// Resolves type names into runtime enum types, both in the constructor and in FillParameters.
    /// </summary>
    private readonly TypeMaker typeMaker;

    /// <summary>
    /// Runtime enum whose values fill the function combo; its numeric values are cast straight to
    /// FunctionType, so the two must line up.
    /// </summary>
    private readonly Type functionEnumType;

    /// <summary>
    /// Item lists keyed by string; FillItems and FillParameters index it directly, so every key
    /// they use must be present or the Dictionary indexer throws.
    /// </summary>
    private readonly Dictionary<string, List<ItemData>> itemLists;

    /// <summary>
    /// Optional enum for the parameter combo of the general function group; null leaves that combo
    /// disabled.
    /// </summary>
    private readonly Type parameterEnumType;

    /// <summary>
    /// Optional enum for the EmailList and OutputCapture parameter combo; null leaves that combo
    /// disabled.
    /// </summary>
    private readonly Type secondaryParameterEnumType;

    /// <summary>
    /// Function currently shown; it decides which rule ItemsListBox_ItemCheck applies and how
    /// OkButton_Click packs the checks.
    /// </summary>
    private FunctionType selectedFunction;

    /// <summary>
    /// While true, FunctionCombo_SelectedIndexChanged and ItemsListBox_ItemCheck return at once, so
    /// filling the controls from code does not start their logic.
    /// </summary>
    private bool updating;

    /// <summary>
    /// Settings that were passed in, replaced by a new object when OK is clicked; null means
    /// nothing is restored.
    /// </summary>
    private FunctionSettings settings;

    /// <summary>
    /// FldParse maps the looked-up strings to type names, and any of them may come back null.
    /// </summary>
    public FunctionItemsForm(TypeMaker tm, Dictionary<string, List<ItemData>> getItemArray, FunctionSettings pm, Func<string, string> FldParse)
    {
        // Must run first so that every control exists before the settings are loaded into them.
        this.InitializeComponent();
        this.typeMaker = tm;
        this.itemLists = getItemArray;
        this.SetSettings(pm);
        // Attached here in code rather than in the designer; it runs before each check change is
        // applied.
        this.itemsListBox.ItemCheck += this.ItemsListBox_ItemCheck;
        // The function enum is required, because LoadSettings passes it straight to
        // Enum.GetValues.
        this.functionEnumType = tm.GetDefType(FldParse(StringTable.qj(-877430489)));
        string parameterTypeName = FldParse(StringTable.qj(-877430473));
        string secondaryParameterTypeName = FldParse(StringTable.qj(-877430562));
        // A missing parameter type name leaves the field null, and FillParameters then disables
        // the combo.
        if (parameterTypeName != null)
        {
            this.parameterEnumType = tm.GetDefType(parameterTypeName);
        }
        if (secondaryParameterTypeName != null)
        {
            this.secondaryParameterEnumType = tm.GetDefType(secondaryParameterTypeName);
        }
        // Runs last because it needs the settings and all three enum types set above.
        this.LoadSettings();
    }

    public FunctionSettings GetSettings()
    {
        return this.settings;
    }

    public void SetSettings(FunctionSettings value)
    {
        this.settings = value;
    }

    /// <summary>
    /// Fills the function combo and then restores the parameter and checks from the settings. The
    /// whole pass runs with updating set, because setting DataSource and SelectedItem raises
    /// SelectedIndexChanged and checking items raises ItemCheck.
    /// </summary>
    private void LoadSettings()
    {
        this.updating = true;
        this.functionCombo.BeginUpdate();
        this.functionCombo.DataSource = Enum.GetValues(this.functionEnumType);
        this.functionCombo.EndUpdate();
        // With no settings the combo shows its first value, but the parameter combo and item list
        // stay empty until the user picks a function.
        if (this.GetSettings() == null)
        {
            this.updating = false;
            return;
        }
        // The stored number is turned into a name and parsed back into the runtime enum, so
        // SelectedItem compares equal to a boxed value in the DataSource; the number must be a
        // defined member, because Enum.Parse throws on a null name.
        string name = Enum.GetName(this.functionEnumType, this.GetSettings().op());
        this.functionCombo.SelectedItem = Enum.Parse(this.functionEnumType, name);
        this.selectedFunction = (FunctionType)Enum.Parse(this.functionEnumType, name);
        this.FillParameters(this.selectedFunction, this.GetSettings().oq(), this.GetSettings().os());
        // FillItems must run before the switch, because the loops below look at the freshly filled
        // item list.
        this.FillItems(this.selectedFunction);
        switch (this.selectedFunction)
        {
            case FunctionType.FileMirroring:
            {
                BitArray bitArray = this.GetSettings().zi();
                for (int i = 0; i < this.itemsListBox.Items.Count; i++)
                {
                    ItemData itemData = (ItemData)this.itemsListBox.Items[i];
                    // BitArray positions are zero-based and item indexes start at 1, so item index
                    // 1 reads bit 0.
                    if (bitArray[itemData.index - 1])
                    {
                        this.itemsListBox.SetItemChecked(i, true);
                    }
                }
                break;
            }
            case FunctionType.MomentaryAverage:
            case FunctionType.Totalize:
            case FunctionType.Cumulative:
            case FunctionType.ServerConnectionStatus:
            case FunctionType.HistoryCollectionStatus:
            case FunctionType.MWTXServer:
            case FunctionType.DigitalIOBit:
            case FunctionType.BitInput:
            case FunctionType.FileEntryCount:
            case FunctionType.CustomSensorValue:
            case FunctionType.OutputCapture:
            case FunctionType.OutputCapture2:
            case FunctionType.FileTrendArchive:
            {
                for (int j = 0; j < this.itemsListBox.Items.Count; j++)
                {
                    ItemData itemData = (ItemData)this.itemsListBox.Items[j];
                    // Shift binds tighter than &, so this tests (1 << (index - 1)) & ot(). For
                    // example, ot() = 5 (binary 101) checks the items with index 1 and 3.
                    if ((1 << itemData.index - 1 & this.GetSettings().ot()) != 0)
                    {
                        this.itemsListBox.SetItemChecked(j, true);
                    }
                }
                break;
            }
            case FunctionType.Custom:
            {
                for (int k = 0; k < this.itemsListBox.Items.Count; k++)
                {
                    ItemData itemData = (ItemData)this.itemsListBox.Items[k];
                    // Custom keeps up to four chosen item indexes in separate slots, and an item
                    // is checked if it matches any of them.
                    if (itemData.index == this.GetSettings().os() || itemData.index == this.GetSettings().ou() || itemData.index == this.GetSettings().ov() || itemData.index == this.GetSettings().ow())
                    {
                        this.itemsListBox.SetItemChecked(k, true);
                    }
                }
                break;
            }
            default:
            {
                for (int l = 0; l < this.itemsListBox.Items.Count; l++)
                {
                    if (((ItemData)this.itemsListBox.Items[l]).index == this.GetSettings().os())
                    {
                        this.itemsListBox.SetItemChecked(l, true);
                    }
                }
                // Single-choice functions always keep one item checked: when the stored index
                // matched nothing, the first item is checked.
                if (this.itemsListBox.CheckedItems.Count == 0 && this.itemsListBox.Items.Count > 0)
                {
                    this.itemsListBox.SetItemChecked(0, true);
                }
                break;
            }
        }
        this.updating = false;
    }

    /// <summary>
    /// Widens a combo's drop-down to fit its longest item text and never narrows it. When there are
    /// more items than MaxDropDownItems, a scroll bar will show, so its width is added to every
    /// measured item.
    /// </summary>
    private void AdjustDropDownWidth(object sender)
    {
        ComboBox comboBox = (ComboBox)sender;
        int dropDownWidth = comboBox.DropDownWidth;
        Graphics graphics = comboBox.CreateGraphics();
        Font font = comboBox.Font;
        int scrollBarWidth = (comboBox.Items.Count > comboBox.MaxDropDownItems) ? SystemInformation.VerticalScrollBarWidth : 0;
        for (int i = 0; i < comboBox.Items.Count; i++)
        {
            string s = comboBox.Items[i].ToString();
            int itemWidth = (int)graphics.MeasureString(s, font).Width + scrollBarWidth;
            if (dropDownWidth < itemWidth)
            {
                dropDownWidth = itemWidth;
            }
        }
        comboBox.DropDownWidth = dropDownWidth;
    }

    private void FunctionCombo_DropDown(object sender, EventArgs e)
    {
        this.AdjustDropDownWidth(sender);
    }

    private void FunctionCombo_SelectedIndexChanged(object sender, EventArgs e)
    {
        // Skips the refill while LoadSettings sets the DataSource and selection from code.
        if (this.updating)
        {
            return;
        }
        // Combo Text is the enum member name, so Parse gives the runtime value, which is then cast
        // to FunctionType.
        this.selectedFunction = (FunctionType)Enum.Parse(this.functionEnumType, ((ComboBox)sender).Text);
        int defaultParameter;
        if (!this.defaultParameters.TryGetValue(this.selectedFunction, out defaultParameter))
        {
            defaultParameter = 1;
        }
        // Passing 1 as the third argument makes the parameter lookups by item start from index 1
        // when the function is picked by hand.
        this.FillParameters(this.selectedFunction, defaultParameter, 1);
        this.FillItems(this.selectedFunction);
        // MomentaryMax and MomentaryMin start with the first item checked, so their single choice
        // is never empty.
        if (this.selectedFunction == FunctionType.MomentaryMax || this.selectedFunction == FunctionType.MomentaryMin)
        {
            if (this.itemsListBox.CheckedItems.Count == 0 && this.itemsListBox.Items.Count > 0)
            {
                this.itemsListBox.SetItemChecked(0, true);
            }
        }
    }

    /// <summary>
    /// Rebuilds the item list for a function. The context menu with check-all and uncheck-all is
    /// attached only for the functions that allow many checks; the rest get none.
    /// </summary>
    private void FillItems(FunctionType functionType)
    {
        this.itemsListBox.Items.Clear();
        // Cleared first so a single-choice function does not keep the menu from an earlier
        // multi-choice one.
        this.itemsListBox.ContextMenuStrip = null;
        switch (functionType)
        {
            case FunctionType.MomentaryAverage:
            case FunctionType.Totalize:
            case FunctionType.Cumulative:
            case FunctionType.HistoryCollectionStatus:
            case FunctionType.MWTXServer:
            case FunctionType.DigitalIOBit:
            case FunctionType.BitInput:
            case FunctionType.FileEntryCount:
            case FunctionType.FileTrendArchive:
            {
                foreach (ItemData itemData in this.itemLists[StringTable.qj(-877430547)])
                {
                    this.itemsListBox.Items.Add(itemData);
                }
                this.itemsListBox.ContextMenuStrip = this.itemsContextMenu;
                return;
            }
            case FunctionType.MomentaryMax:
            {
                foreach (ItemData itemData in this.itemLists[StringTable.qj(-877430529)])
                {
                    this.itemsListBox.Items.Add(itemData);
                }
                return;
            }
            case FunctionType.FileMirroring:
            {
                foreach (ItemData itemData in this.itemLists[StringTable.qj(-877430644)])
                {
                    this.itemsListBox.Items.Add(itemData);
                }
                this.itemsListBox.ContextMenuStrip = this.itemsContextMenu;
                return;
            }
            case FunctionType.MomentaryMin:
            case FunctionType.ServerConnectionStatus:
            {
                foreach (ItemData itemData in this.itemLists[StringTable.qj(-877430632)])
                {
                    this.itemsListBox.Items.Add(itemData);
                }
                return;
            }
            case FunctionType.Custom:
            {
                foreach (ItemData itemData in this.itemLists[StringTable.qj(-877430611)])
                {
                    this.itemsListBox.Items.Add(itemData);
                }
                return;
            }
            case FunctionType.CustomSensorValue:
            {
                foreach (ItemData itemData in this.itemLists[StringTable.qj(-877430595)])
                {
                    this.itemsListBox.Items.Add(itemData);
                }
                return;
            }
            // These functions, and any function not listed, leave the list empty.
            case FunctionType.BarCodeReader:
            case FunctionType.RemovableMediaSensor:
            case FunctionType.DateTimeSensor:
            case FunctionType.OperatingModeSensor:
            case FunctionType.EmailList:
            case FunctionType.Constant:
            case FunctionType.Stopwatch:
            case FunctionType.Variable:
            case FunctionType.AlarmOutputControl:
            case FunctionType.DelimitedInput:
            case FunctionType.OutputCapture:
            case FunctionType.OutputCapture2:
            case FunctionType.OpcDaSensorBrowsing:
            case FunctionType.MathOperation:
            {
                return;
            }
            default:
            {
                return;
            }
        }
    }

    /// <summary>
    /// Sets up the parameter combo for a function. Enum parameters are selected by numeric value,
    /// and the value must name a defined member or Enum.Parse throws. FileMirroring and
    /// CustomSensorValue instead choose an ItemData from a list. A function not handled by any case
    /// leaves the combo as it was.
    /// </summary>
    private void FillParameters(FunctionType functionType, int value, int extraValue)
    {
        FunctionItemsForm.SelectionContext selection = new FunctionItemsForm.SelectionContext();
        // The context's Index is what the Find predicates below match items against.
        selection.Index = extraValue;
        switch (functionType)
        {
            case FunctionType.MomentaryMax:
            {
                this.parameterCombo.Enabled = true;
                Type defType = this.typeMaker.GetDefType(StringTable.qj(-877430707));
                this.parameterCombo.DataSource = Enum.GetValues(defType);
                string name = Enum.GetName(defType, value);
                this.parameterCombo.SelectedItem = Enum.Parse(defType, name);
                break;
            }
            case FunctionType.Cumulative:
            case FunctionType.ServerConnectionStatus:
            {
                this.parameterCombo.Enabled = true;
                Type defType = this.typeMaker.GetDefType(StringTable.qj(-877430702));
                this.parameterCombo.DataSource = Enum.GetValues(defType);
                string name = Enum.GetName(defType, value);
                this.parameterCombo.SelectedItem = Enum.Parse(defType, name);
                break;
            }
            case FunctionType.FileMirroring:
            {
                // The list is copied with ToArray, so the combo binds to a snapshot of it.
                this.parameterCombo.DataSource = this.itemLists[StringTable.qj(-877430659)].ToArray();
                this.parameterCombo.Enabled = true;
                // Find returns null when no item matches, which leaves the combo with no
                // selection.
                ItemData selectedItem = this.itemLists[StringTable.qj(-877430659)].Find(new Predicate<ItemData>(selection.MatchesMirroringItem));
                this.parameterCombo.SelectedItem = selectedItem;
                // These two functions set their own label texts here, and the check at the end
                // keeps them.
                this.parameterLabel.Text = CultureResources.GetString(StringTable.qj(-877430776));
                this.itemsLabel.Text = CultureResources.GetString(StringTable.qj(-877430768));
                break;
            }
            case FunctionType.CustomSensorValue:
            {
                this.parameterCombo.DataSource = this.itemLists[StringTable.qj(-877430721)].ToArray();
                this.parameterCombo.Enabled = true;
                ItemData selectedItem = this.itemLists[StringTable.qj(-877430721)].Find(new Predicate<ItemData>(selection.MatchesSensorItem));
                this.parameterCombo.SelectedItem = selectedItem;
                this.parameterLabel.Text = CultureResources.GetString(StringTable.qj(-877430733));
                this.itemsLabel.Text = CultureResources.GetString(StringTable.qj(-877429794));
                break;
            }
            case FunctionType.MomentaryMin:
            {
                this.parameterCombo.Enabled = true;
                Type defType3 = this.typeMaker.GetDefType(StringTable.qj(-877429801));
                this.parameterCombo.DataSource = Enum.GetValues(defType3);
                string name3 = Enum.GetName(defType3, value);
                this.parameterCombo.SelectedItem = Enum.Parse(defType3, name3);
                break;
            }
            case FunctionType.Latest:
            {
                // Clears the choices but leaves Enabled as it was.
                this.parameterCombo.DataSource = null;
                break;
            }
            case FunctionType.MomentaryAverage:
            case FunctionType.HistoryCollectionStatus:
            case FunctionType.MWTXServer:
            case FunctionType.DigitalIOBit:
            case FunctionType.Constant:
            case FunctionType.Stopwatch:
            case FunctionType.Variable:
            case FunctionType.AlarmOutputControl:
            case FunctionType.Custom:
            case FunctionType.OpcDaSensorBrowsing:
            case FunctionType.MathOperation:
            {
                if (this.parameterEnumType == null)
                {
                    this.parameterCombo.DataSource = null;
                    this.parameterCombo.Enabled = false;
                    break;
                }
                this.parameterCombo.Enabled = true;
                Type type = this.parameterEnumType;
                this.parameterCombo.DataSource = Enum.GetValues(type);
                string name4 = Enum.GetName(type, value);
                this.parameterCombo.SelectedItem = Enum.Parse(type, name4);
                break;
            }
            case FunctionType.EmailList:
            case FunctionType.OutputCapture:
            case FunctionType.OutputCapture2:
            {
                if (this.secondaryParameterEnumType == null)
                {
                    this.parameterCombo.DataSource = null;
                    this.parameterCombo.Enabled = false;
                    break;
                }
                this.parameterCombo.Enabled = true;
                Type type2 = this.secondaryParameterEnumType;
                this.parameterCombo.DataSource = Enum.GetValues(type2);
                string name5 = Enum.GetName(type2, value);
                this.parameterCombo.SelectedItem = Enum.Parse(type2, name5);
                break;
            }
            case FunctionType.Totalize:
            case FunctionType.BarCodeReader:
            case FunctionType.RemovableMediaSensor:
            case FunctionType.DateTimeSensor:
            case FunctionType.OperatingModeSensor:
            case FunctionType.BitInput:
            case FunctionType.DelimitedInput:
            case FunctionType.FileEntryCount:
            case FunctionType.FileTrendArchive:
            {
                this.parameterCombo.DataSource = null;
                this.parameterCombo.Enabled = false;
                break;
            }
        }
        // Every other function gets the common label texts.
        if (functionType != FunctionType.FileMirroring && functionType != FunctionType.CustomSensorValue)
        {
            this.itemsLabel.Text = CultureResources.GetString(StringTable.qj(-877429787));
            this.parameterLabel.Text = CultureResources.GetString(StringTable.qj(-877430768));
        }
    }

    private void ParameterCombo_DropDown(object sender, EventArgs e)
    {
        this.AdjustDropDownWidth(sender);
    }

    /// <summary>
    /// Runs before the check state changes, so CheckedItems still shows the state before this
    /// click.
    /// </summary>
    private void ItemsListBox_ItemCheck(object sender, ItemCheckEventArgs e)
    {
        if (this.updating)
        {
            return;
        }
        CheckedListBox checkedListBox = sender as CheckedListBox;
        switch (this.selectedFunction)
        {
            case FunctionType.MomentaryAverage:
            case FunctionType.Totalize:
            case FunctionType.Cumulative:
            case FunctionType.FileMirroring:
            case FunctionType.ServerConnectionStatus:
            case FunctionType.HistoryCollectionStatus:
            case FunctionType.MWTXServer:
            case FunctionType.DigitalIOBit:
            case FunctionType.BitInput:
            case FunctionType.FileEntryCount:
            case FunctionType.FileTrendArchive:
                // Functions that allow many items are not limited.
                return;
            case FunctionType.Custom:
                // Custom allows at most four checks. Once four are checked, an attempt to check
                // one more is turned back to unchecked, while unchecking still works.
                if (checkedListBox.CheckedItems.Count < 4)
                {
                    return;
                }
                if (e.CurrentValue == CheckState.Unchecked)
                {
                    e.NewValue = CheckState.Unchecked;
                    return;
                }
                return;
            default:
            {
                // Single-choice rule: unchecking the only checked item is refused, so one item
                // always stays checked.
                if (checkedListBox.CheckedItems.Count == 1 && e.CurrentValue == CheckState.Checked)
                {
                    e.NewValue = CheckState.Checked;
                    return;
                }
                if (e.NewValue == CheckState.Checked)
                {
                    for (int i = 0; i < checkedListBox.Items.Count; i++)
                    {
                        if (e.Index != i)
                        {
                            // Setting updating around each call makes the ItemCheck events raised
                            // by these unchecks return early.
                            this.updating = true;
                            checkedListBox.SetItemChecked(i, false);
                            this.updating = false;
                        }
                    }
                    return;
                }
                return;
            }
        }
    }

    /// <summary>
    /// Always builds a new FunctionSettings, so values not written below keep that object's
    /// defaults instead of the incoming settings.
    /// </summary>
    private void OkButton_Click(object sender, EventArgs e)
    {
        this.SetSettings(new FunctionSettings());
        this.GetSettings().op((int)Enum.Parse(this.functionEnumType, this.functionCombo.Text));
        if (this.parameterCombo.SelectedItem != null)
        {
            // For function values 5 and 24 the parameter combo holds ItemData rather than an enum,
            // so its index goes to os() and oq() is 0.
            if (this.GetSettings().op() == 5 || this.GetSettings().op() == 24)
            {
                ItemData itemData = (ItemData)this.parameterCombo.SelectedItem;
                this.GetSettings().oq(0);
                this.GetSettings().os(itemData.index);
            }
            else
            {
                this.GetSettings().oq((int)this.parameterCombo.SelectedItem);
            }
        }
        else
        {
            // No selected parameter, as for a disabled combo, is stored as 0.
            this.GetSettings().oq(0);
        }
        switch (this.selectedFunction)
        {
            case FunctionType.FileMirroring:
            {
                // A fixed 64 positions, so checked item indexes must lie between 1 and 64.
                BitArray bitArray = new BitArray(64);
                for (int j = 0; j < this.itemsListBox.Items.Count; j++)
                {
                    if (this.itemsListBox.GetItemChecked(j))
                    {
                        ItemData itemData = (ItemData)this.itemsListBox.Items[j];
                        bitArray[itemData.index - 1] = true;
                    }
                }
                this.GetSettings().op(bitArray);
                return;
            }
            case FunctionType.MomentaryAverage:
            case FunctionType.Totalize:
            case FunctionType.Cumulative:
            case FunctionType.ServerConnectionStatus:
            case FunctionType.HistoryCollectionStatus:
            case FunctionType.MWTXServer:
            case FunctionType.DigitalIOBit:
            case FunctionType.BitInput:
            case FunctionType.FileEntryCount:
            case FunctionType.CustomSensorValue:
            case FunctionType.FileTrendArchive:
            {
                int checkedMask = 0;
                for (int i = 0; i < this.itemsListBox.Items.Count; i++)
                {
                    if (this.itemsListBox.GetItemChecked(i))
                    {
                        ItemData itemData = (ItemData)this.itemsListBox.Items[i];
                        // Item index n sets bit n - 1. For example, checking indexes 1 and 4 gives
                        // mask 1 | 8 = 9.
                        checkedMask = (1 << itemData.index - 1 | checkedMask);
                    }
                }
                this.GetSettings().ot(checkedMask);
                return;
            }
            case FunctionType.Custom:
            {
                // Checked items are taken in list order and fill os, ou, ov and ow, and slots with
                // no checked item keep their defaults.
                for (int k = 0; k < this.itemsListBox.CheckedItems.Count; k++)
                {
                    switch (k)
                    {
                        case 0:
                            this.GetSettings().os(((ItemData)this.itemsListBox.CheckedItems[k]).index);
                            break;
                        case 1:
                            this.GetSettings().ou(((ItemData)this.itemsListBox.CheckedItems[k]).index);
                            break;
                        case 2:
                            this.GetSettings().ov(((ItemData)this.itemsListBox.CheckedItems[k]).index);
                            break;
                        case 3:
                            this.GetSettings().ow(((ItemData)this.itemsListBox.CheckedItems[k]).index);
                            break;
                    }
                }
                this.GetSettings().ot(0);
                return;
            }
            default:
            {
                this.GetSettings().ot(0);
                // Single choice: the first checked item's index, or 0 when none is checked.
                this.GetSettings().os((this.itemsListBox.CheckedItems.Count > 0) ? ((ItemData)this.itemsListBox.CheckedItems[0]).index : 0);
                return;
            }
        }
    }

    /// <summary>
    /// Each SetItemChecked goes through ItemsListBox_ItemCheck, so the function's check rules still
    /// apply.
    /// </summary>
    private void CheckAllMenuItem_Click(object sender, EventArgs e)
    {
        for (int i = 0; i < this.itemsListBox.Items.Count; i++)
        {
            this.itemsListBox.SetItemChecked(i, true);
        }
    }

    private void UncheckAllMenuItem_Click(object sender, EventArgs e)
    {
        for (int i = 0; i < this.itemsListBox.Items.Count; i++)
        {
            this.itemsListBox.SetItemChecked(i, false);
        }
    }

    private sealed partial class SelectionContext
    {
        /// <summary>
        /// Holds the extraValue given to FillParameters, which the Find predicates there read.
        /// </summary>
        public int Index;
    }
}
