using System;
using System.Collections.Generic;
using System.Windows.Forms;
using BraleNix.Config;
using BraleNix.Utilities;

/// <summary>
/// Items are looked up by name and cast with as. A missing item, or one of another type, throws
/// NullReferenceException wherever there is no null check.
/// </summary>
internal sealed partial class StatusFilter
{
    private readonly ToolStrip _toolStrip;
    private readonly ToolStripCheckList _generic = new ToolStripCheckList();

    public StatusFilter(ToolStrip toolStrip)
    {
        this._toolStrip = toolStrip;
        // The location split button is added, or reused if present, at construction.
        this.InsertControl(_generic);
    }

    public bool IsLocationVisible()
    {
        return _toolStrip.Items[ResourceStrings.Get(366778741)].Visible;
    }

    public void SetLocationVisible(bool value)
    {
        _toolStrip.Items[ResourceStrings.Get(366778741)].Visible = value;
    }

    public ToolStripCheckList GetCheckList()
    {
        return _generic;
    }

    public LocationItemData[] GetSelectedLocations()
    {
        var ts = _toolStrip.Items[ResourceStrings.Get(366778741)] as ToolStripSplitButton;
        if (!ts.Visible)
        {
            // Null means hidden, as distinct from an empty selection.
            return null;
        }
        // The first drop-down item is the host that InsertControl created.
        return ((ts.DropDownItems[0] as ToolStripControlHost).Control as ToolStripCheckList).GetSelectedItems;
    }

    public ViewMode2 GetSelectedItem()
    {
        return ((_toolStrip.Items[ResourceStrings.Get(366774897)] as ToolStripComboBox).SelectedItem as ModeMenuItem).GetMode();
    }

    /// <summary>The first index of the range (the filter's first number box).</summary>
    public int? GetRangeStart()
    {
        var txt = _toolStrip.Items[ResourceStrings.Get(366774816)] as ToolStripTextBox;
        // Empty text gives null. Otherwise Convert.ToInt32 throws on non-digits or values beyond
        // int range, and leading zeros are lost ("0123" gives 123).
        if (txt.Text.Equals(string.Empty))
        {
            return null;
        }
        return Convert.ToInt32(txt.Text);
    }

    public void SetRangeStart(int? value)
    {
        (_toolStrip.Items[ResourceStrings.Get(366774816)] as ToolStripTextBox).Text = value.HasValue ? value.ToString() : string.Empty;
    }

    /// <summary>The last index of the range (the filter's second number box).</summary>
    public int? GetRangeEnd()
    {
        // Same parsing rules as GetRangeStart.
        var txt = _toolStrip.Items[ResourceStrings.Get(366774856)] as ToolStripTextBox;
        if (txt.Text.Equals(string.Empty))
        {
            return null;
        }
        return Convert.ToInt32(txt.Text);
    }

    public void SetRangeEnd(int? value)
    {
        (_toolStrip.Items[ResourceStrings.Get(366774856)] as ToolStripTextBox).Text = value.HasValue ? value.ToString() : string.Empty;
    }

    public void SetComboItems(object[] s)
    {
        var cb = _toolStrip.Items[ResourceStrings.Get(366774897)] as ToolStripComboBox;
        cb.Items.Clear();
        cb.Items.AddRange(s);
        // Throws ArgumentOutOfRangeException when the list is empty.
        cb.SelectedIndex = 0;
    }

    public void SetComboListItems(List<DeviceMenuItem> range)
    {
        var cb = _toolStrip.Items[ResourceStrings.Get(366774922)] as ToolStripComboBox;
        cb.Items.Clear();
        cb.Items.AddRange(range.ToArray());
        cb.SelectedIndex = 0;
    }

    public void SetComboEnabled(bool s)
    {
        (_toolStrip.Items[ResourceStrings.Get(366774897)] as ToolStripComboBox).Enabled = s;

        SetInputsEnabled(s);
    }

    /// <summary>
    /// Disabling also clears the range end and start text. Those two items must exist, but the
    /// last two are optional.
    /// </summary>
    public void SetInputsEnabled(bool value)
    {
        var tsi = _toolStrip.Items[ResourceStrings.Get(366774856)];
        tsi.Enabled = value;
        if (!value)
        {
            tsi.Text = string.Empty;
        }

        tsi = _toolStrip.Items[ResourceStrings.Get(366774816)];
        tsi.Enabled = value;
        if (!value)
        {
            tsi.Text = string.Empty;
        }
        tsi = _toolStrip.Items[ResourceStrings.Get(366778741)];
        if(tsi != null)
        {
            tsi.Enabled = value;
        }
        tsi = _toolStrip.Items[ResourceStrings.Get(366774800)];
        if (tsi != null)
        {
            tsi.Enabled = value;
        }
    }

    /// <summary>
    /// Indexes are set only if the lists have items. Disabling the inputs clears their text.
    /// </summary>
    public void ResetControls()
    {
        SelectedIndex(0);
        SelectedIndexB(0);
        SetInputsEnabled(false);
    }

    private void SelectedIndex(int value)
    {
        var cb = _toolStrip.Items[ResourceStrings.Get(366774922)] as ToolStripComboBox;
        if (value >= cb.Items.Count)
        {
            return;
        }
        cb.SelectedIndex = value;
    }

    private void SelectedIndexB(int value)
    {
        var cb = _toolStrip.Items[ResourceStrings.Get(366774897)] as ToolStripComboBox;
        if (value >= cb.Items.Count)
        {
            return;
        }
        cb.SelectedIndex = value;
    }

    /// <summary>
    /// Needs at least one toolstrip item, because inserting at Count - 1 throws on an empty strip.
    /// </summary>
    private ToolStripItem InsertControl(UserControl uc)
    {
        var tsi = InsertControl(ResourceStrings.Get(366778741));
        // - > if the control is found - return it
        if (tsi != null)
        {
            return tsi;
        }

        var tsch = new ToolStripControlHost(uc); // -  > create a host for the ucontrol list checkbox

        var tssb = new ToolStripSplitButton(); // - >  create a button for the list checkbox
        tssb.Name = ResourceStrings.Get(366778741); // - >  name it 
        tssb.DisplayStyle = ToolStripItemDisplayStyle.Text; // - >  display text
        tssb.Text = CultureResources.GetString(ResourceStrings.Get(366778722)); // - >  this button text
        tssb.DropDownItems.Add(tsch); // - >  add the host

        _toolStrip.Items.
            Insert(  // - >  insert before the last item
            _toolStrip.Items.Count - 1, // - >  last item
            tssb // - >  button
            );
        return tssb; // - >  return the button
    }

    private ToolStripItem InsertControl(string name)
    {
        foreach (ToolStripItem tsi in _toolStrip.Items) // - >  in all items of the toolstrip
        {
            if (tsi.Name.Equals(name, StringComparison.InvariantCultureIgnoreCase)) // - >  compare insensitive
            {
                return tsi; // - >  return it if found
            }
        }
        return null; // - >  null if not found
    }
}
