/*
 * Wraps an existing ToolStrip and reaches its items by resource-string names. Through those names
 * it reads and sets a device-type combo box, a location combo box, minimum and maximum text boxes,
 * and a split button whose drop-down hosts a check list. The constructor adds that split button,
 * once, just before the strip's last item. Getters turn control contents into typed values,
 * reading an empty text box as null, and ResetSelections returns the bar to its first choices with
 * the inputs disabled.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using SYTELOR.Utilities;
using SYTELOR.Config;

internal sealed class ToolStripDeviceBar
{
    private readonly ToolStrip toolStrip;
    /// <summary>
    /// The check list shown in the split button's drop-down; it is created with the bar and
    /// returned by GetCheckList.
    /// </summary>
    private readonly ToolStripCheckList checkList = new ToolStripCheckList();

    public ToolStripDeviceBar(ToolStrip toolStrip)
    {
        this.toolStrip = toolStrip;
        AddCheckListButton(checkList);
    }

    public bool GetCheckListVisible()
    {
        return toolStrip.Items[ResourceStrings.Get(2145153693)].Visible;
    }

    public void SetCheckListVisible(bool visible)
    {
        toolStrip.Items[ResourceStrings.Get(2145153693)].Visible = visible;
    }

    public ToolStripCheckList GetCheckList()
    {
        return checkList;
    }

    /// <summary>
    /// Returns null while the split button is hidden. Otherwise it returns the selection of the
    /// check list hosted as the first drop-down item.
    /// </summary>
    public LocationItemData[] GetSelectedLocations()
    {
        ToolStripSplitButton splitButton = toolStrip.Items[ResourceStrings.Get(2145153693)] as ToolStripSplitButton;
        if (!splitButton.Visible)
        {
            return null;
        }
        ToolStripControlHost host = splitButton.DropDownItems[0] as ToolStripControlHost;
        return (host.Control as ToolStripCheckList).GetSelectedItems;
    }

    public DeviceSelection GetSelectedDeviceType()
    {
        ToolStripComboBox comboBox = toolStrip.Items[ResourceStrings.Get(2145150165)] as ToolStripComboBox;
        // The selected combo item is cast to DeviceItem and asked for its selection.
        return (comboBox.SelectedItem as DeviceItem).GetSelection();
    }

    /// <summary>
    /// Empty text means no bound and gives null. Other text goes through Convert.ToInt32, so
    /// non-numeric text throws FormatException and out-of-range text throws OverflowException.
    /// </summary>
    public int? GetMinimumValue()
    {
        ToolStripTextBox textBox = toolStrip.Items[ResourceStrings.Get(2145150090)] as ToolStripTextBox;
        if (textBox.Text.Equals(string.Empty))
        {
            return null;
        }
        return Convert.ToInt32(textBox.Text);
    }

    public void SetMinimumValue(int? value)
    {
        ToolStripTextBox textBox = toolStrip.Items[ResourceStrings.Get(2145150090)] as ToolStripTextBox;
        // A null value clears the box, so GetMinimumValue reads it back as null.
        textBox.Text = value.HasValue ? value.ToString() : string.Empty;
    }

    public int? GetMaximumValue()
    {
        ToolStripTextBox textBox = toolStrip.Items[ResourceStrings.Get(2145150178)] as ToolStripTextBox;
        if (textBox.Text.Equals(string.Empty))
        {
            return null;
        }
        return Convert.ToInt32(textBox.Text);
    }

    public void SetMaximumValue(int? value)
    {
        ToolStripTextBox textBox = toolStrip.Items[ResourceStrings.Get(2145150178)] as ToolStripTextBox;
        textBox.Text = value.HasValue ? value.ToString() : string.Empty;
    }

    /// <summary>
    /// Replaces all items and selects the first; an empty array makes setting index 0 throw.
    /// </summary>
    public void SetDeviceTypes(object[] deviceTypes)
    {
        ToolStripComboBox comboBox = toolStrip.Items[ResourceStrings.Get(2145150165)] as ToolStripComboBox;
        comboBox.Items.Clear();
        comboBox.Items.AddRange(deviceTypes);
        comboBox.SelectedIndex = 0;
    }

    /// <summary>
    /// Locations are shown by label through LabeledId.ToString, and the first one is selected.
    /// </summary>
    public void SetLocations(List<LabeledId> locations)
    {
        ToolStripComboBox comboBox = toolStrip.Items[ResourceStrings.Get(2145149984)] as ToolStripComboBox;
        comboBox.Items.Clear();
        object[] items = locations.ToArray();
        comboBox.Items.AddRange(items);
        comboBox.SelectedIndex = 0;
    }

    /// <summary>
    /// Toggles the device-type combo box together with the inputs that SetInputsEnabled handles.
    /// </summary>
    public void SetFiltersEnabled(bool enabled)
    {
        (toolStrip.Items[ResourceStrings.Get(2145150165)] as ToolStripComboBox).Enabled = enabled;
        SetInputsEnabled(enabled);
    }

    /// <summary>
    /// Disabling also clears the maximum and minimum boxes, so their getters then return null. The
    /// split button and one further named item are toggled only when the strip has them.
    /// </summary>
    public void SetInputsEnabled(bool enabled)
    {
        ToolStripItem item = toolStrip.Items[ResourceStrings.Get(2145150178)];
        item.Enabled = enabled;
        if (!enabled)
        {
            item.Text = string.Empty;
        }

        item = toolStrip.Items[ResourceStrings.Get(2145150090)];
        item.Enabled = enabled;
        if (!enabled)
        {
            item.Text = string.Empty;
        }

        item = toolStrip.Items[ResourceStrings.Get(2145153693)];
        if (item != null)
        {
            item.Enabled = enabled;
        }

        item = toolStrip.Items[ResourceStrings.Get(2145150138)];
        if (item != null)
        {
            item.Enabled = enabled;
        }
    }

    /// <summary>
    /// Selects the first location and the first device type where they exist, then disables and
    /// clears the inputs.
    /// </summary>
    public void ResetSelections()
    {
        SelectLocation(0);
        SelectDeviceType(0);
        SetInputsEnabled(false);
    }

    /// <summary>
    /// An index at or past the item count is ignored, so an empty combo box is left without a
    /// selection.
    /// </summary>
    private void SelectLocation(int index)
    {
        ToolStripComboBox comboBox = toolStrip.Items[ResourceStrings.Get(2145149984)] as ToolStripComboBox;
        if (index >= comboBox.Items.Count)
        {
            return;
        }
        comboBox.SelectedIndex = index;
    }

    private void SelectDeviceType(int index)
    {
        ToolStripComboBox comboBox = toolStrip.Items[ResourceStrings.Get(2145150165)] as ToolStripComboBox;
        if (index >= comboBox.Items.Count)
        {
            return;
        }
        comboBox.SelectedIndex = index;
    }

    /// <summary>
    /// Adds a split button hosting the control unless an item with that name already exists; in
    /// that case the existing item is returned unchanged. Inserting at Count - 1 places the button
    /// just before the current last item.
    /// </summary>
    private ToolStripItem AddCheckListButton(UserControl control)
    {
        ToolStripItem existing = FindItem(ResourceStrings.Get(2145153693));
        if (existing != null)
        {
            return existing;
        }

        ToolStripControlHost host = new ToolStripControlHost(control);
        ToolStripSplitButton splitButton = new ToolStripSplitButton
        {
            Name = ResourceStrings.Get(2145153693),
            DisplayStyle = ToolStripItemDisplayStyle.Text,
            Text = CultureResources.GetString(ResourceStrings.Get(2145153716))
        };
        splitButton.DropDownItems.Add(host);
        toolStrip.Items.Insert(toolStrip.Items.Count - 1, splitButton);
        return splitButton;
    }

    /// <summary>
    /// Returns the first item whose Name equals name ignoring case, or null.
    /// </summary>
    private ToolStripItem FindItem(string name)
    {
        foreach (ToolStripItem item in toolStrip.Items)
        {
            if (item.Name.Equals(name, StringComparison.InvariantCultureIgnoreCase))
            {
                return item;
            }
        }
        return null;
    }
}
