/*
 * Wraps a ToolStrip whose items are found by name and offers typed getters and setters for them:
 * two combo boxes, limit and offset text boxes, and a split button hosting a check list. The
 * constructor adds that split button unless an item with its name already exists.
 * SetOptionsEnabled clears the two text boxes when disabling, and ResetControls selects the first
 * combo entries before disabling the options.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using ZENBEZA.Config;
using ZENBEZA.Utilities;

internal sealed class FilterPanel
{
    private readonly ToolStrip toolStrip;
    /// <summary>
    /// Hosted in the split button's drop-down; GetSelectedLocations reads it back from there, not
    /// from this field.
    /// </summary>
    private readonly ToolStripCheckList checkList = new ToolStripCheckList();

    public FilterPanel(ToolStrip toolStrip)
    {
        this.toolStrip = toolStrip;
        AddLocationButton(checkList);
    }

    public bool GetDeviceButtonVisible()
    {
        return toolStrip.Items[ResourceDecoder.GetString(1698623251)].Visible;
    }

    public void SetDeviceButtonVisible(bool visible)
    {
        toolStrip.Items[ResourceDecoder.GetString(1698623251)].Visible = visible;
    }

    public ToolStripCheckList GetCheckList()
    {
        return checkList;
    }

    /// <summary>
    /// Returns null while the split button is hidden; otherwise the selected items of the check
    /// list that is its first drop-down item.
    /// </summary>
    public LocationItemData[] GetSelectedLocations()
    {
        ToolStripSplitButton locationButton = toolStrip.Items[ResourceDecoder.GetString(1698623251)] as ToolStripSplitButton;
        if (!locationButton.Visible)
        {
            return null;
        }

        return ((locationButton.DropDownItems[0] as ToolStripControlHost).Control as ToolStripCheckList).GetSelectedItems;
    }

    public DeviceInfo GetSelectedLocation()
    {
        return ((toolStrip.Items[ResourceDecoder.GetString(1698622889)] as ToolStripComboBox).SelectedItem as LabeledValue).GetDevice();
    }

    /// <summary>
    /// Empty text gives null; other text goes through Convert.ToInt32, so "12" gives 12 and
    /// non-numeric text throws FormatException.
    /// </summary>
    public int? GetLimitValue()
    {
        ToolStripTextBox textBox = toolStrip.Items[ResourceDecoder.GetString(1698622968)] as ToolStripTextBox;
        if (textBox.Text.Equals(string.Empty))
        {
            return null;
        }

        return Convert.ToInt32(textBox.Text);
    }

    /// <summary>
    /// Null clears the box, so SetLimitValue(null) followed by GetLimitValue() gives null.
    /// </summary>
    public void SetLimitValue(int? value)
    {
        (toolStrip.Items[ResourceDecoder.GetString(1698622968)] as ToolStripTextBox).Text = value.HasValue ? value.ToString() : string.Empty;
    }

    public int? GetOffsetValue()
    {
        ToolStripTextBox textBox = toolStrip.Items[ResourceDecoder.GetString(1698622864)] as ToolStripTextBox;
        if (textBox.Text.Equals(string.Empty))
        {
            return null;
        }

        return Convert.ToInt32(textBox.Text);
    }

    public void SetOffsetValue(int? value)
    {
        (toolStrip.Items[ResourceDecoder.GetString(1698622864)] as ToolStripTextBox).Text = value.HasValue ? value.ToString() : string.Empty;
    }

    /// <summary>
    /// Replaces the items and selects the first one when any exist; an empty array leaves nothing
    /// selected.
    /// </summary>
    public void SetLocationItems(object[] items)
    {
        ToolStripComboBox comboBox = toolStrip.Items[ResourceDecoder.GetString(1698622889)] as ToolStripComboBox;
        comboBox.Items.Clear();
        comboBox.Items.AddRange(items);
        if (comboBox.Items.Count > 0)
        {
            comboBox.SelectedIndex = 0;
        }
    }

    /// <summary>
    /// Same pattern as SetLocationItems, but for the second combo box and IdLabel entries.
    /// </summary>
    public void SetLocationList(List<IdLabel> items)
    {
        ToolStripComboBox comboBox = toolStrip.Items[ResourceDecoder.GetString(1698622802)] as ToolStripComboBox;
        comboBox.Items.Clear();
        ComboBox.ObjectCollection comboItems = comboBox.Items;
        object[] itemArray = items.ToArray();
        comboItems.AddRange(itemArray);
        if (comboBox.Items.Count > 0)
        {
            comboBox.SelectedIndex = 0;
        }
    }

    /// <summary>
    /// Disabling the combo box also disables the option controls and clears the limit and offset
    /// text.
    /// </summary>
    public void SetLocationEnabled(bool enabled)
    {
        (toolStrip.Items[ResourceDecoder.GetString(1698622889)] as ToolStripComboBox).Enabled = enabled;
        SetOptionsEnabled(enabled);
    }

    /// <summary>
    /// The offset and limit boxes are indexed without a null check and lose their text when
    /// disabled; the split button and the last item are skipped when missing.
    /// </summary>
    public void SetOptionsEnabled(bool enabled)
    {
        ToolStripItem item = toolStrip.Items[ResourceDecoder.GetString(1698622864)];
        item.Enabled = enabled;
        if (!enabled)
        {
            item.Text = string.Empty;
        }

        item = toolStrip.Items[ResourceDecoder.GetString(1698622968)];
        item.Enabled = enabled;
        if (!enabled)
        {
            item.Text = string.Empty;
        }

        item = toolStrip.Items[ResourceDecoder.GetString(1698623251)];
        if (item != null)
        {
            item.Enabled = enabled;
        }

        item = toolStrip.Items[ResourceDecoder.GetString(1698622920)];
        if (item != null)
        {
            item.Enabled = enabled;
        }
    }

    /// <summary>
    /// SetOptionsEnabled(false) runs last, so the limit and offset boxes end up empty and disabled.
    /// </summary>
    public void ResetControls()
    {
        SelectListIndex(0);
        SelectLocationIndex(0);
        SetOptionsEnabled(false);
    }

    /// <summary>
    /// Only an index past the end is skipped; on an empty box index 0 leaves it as is.
    /// </summary>
    private void SelectListIndex(int index)
    {
        ToolStripComboBox comboBox = toolStrip.Items[ResourceDecoder.GetString(1698622802)] as ToolStripComboBox;
        if (index >= comboBox.Items.Count)
        {
            return;
        }

        comboBox.SelectedIndex = index;
    }

    private void SelectLocationIndex(int index)
    {
        ToolStripComboBox comboBox = toolStrip.Items[ResourceDecoder.GetString(1698622889)] as ToolStripComboBox;
        if (index >= comboBox.Items.Count)
        {
            return;
        }

        comboBox.SelectedIndex = index;
    }

    /// <summary>
    /// Returns any item already carrying the button's name, so repeated calls add at most one
    /// button. A new button goes before the last strip item, which needs the strip to hold at least
    /// one item.
    /// </summary>
    private ToolStripItem AddLocationButton(UserControl control)
    {
        ToolStripItem existingItem = FindItem(ResourceDecoder.GetString(1698623251));
        if (existingItem != null)
        {
            return existingItem;
        }

        ToolStripControlHost host = new ToolStripControlHost(control);
        ToolStripSplitButton locationButton = new ToolStripSplitButton();
        locationButton.Name = ResourceDecoder.GetString(1698623251);
        locationButton.DisplayStyle = ToolStripItemDisplayStyle.Text;
        locationButton.Text = CultureResources.GetString(ResourceDecoder.GetString(1698623336));
        locationButton.DropDownItems.Add(host);
        toolStrip.Items.Insert(toolStrip.Items.Count - 1, locationButton);
        return locationButton;
    }

    /// <summary>
    /// Compares names ignoring case and returns the first match, or null.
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
