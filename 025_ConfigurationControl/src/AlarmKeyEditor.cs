using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing.Design;
using System.Linq;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using ZalvaRel.Configuration;

/// <summary>
/// Drop-down editor that picks items (zones, banks, alarm entries) of a numbered range. Before each edit the subclass
/// sets the range from the edited row (its settings hook gets the row's key data and the database command): the first
/// and last selectable item, how many may be checked (0: no limit), the two captions and whether the list may be
/// edited. The subclasses name the same six settings in their own ways (the value templates' maxValue, minValue and
/// defaultValue are the last and first item and the item checked while the value holds none, and useDefaultSetting
/// keeps the default: the list is not edited); the value is the checked numbers, comma separated, and stays as it was
/// when nothing was picked.
/// </summary>
internal class AlarmKeyEditor : UITypeEditorDisplay
{
    protected int maxCheckedItems;       // how many items may be checked; 0 means no limit
    protected int firstItem;       // first selectable item
    protected int lastItem;       // last selectable item
    protected string selectCaption;    // caption of the selection
    protected string willBeSelectedCaption;    // caption of what will be selected
    protected bool listEditable;      // whether the list may be edited
    protected int defaultItem;       // item checked while the value holds none; 0 for none

    protected int maxSelectableItem { get => maxCheckedItems; set => maxCheckedItems = value; }
    protected int firstSelectableItem { get => firstItem; set => firstItem = value; }
    protected int itemsInArow { get => lastItem; set => lastItem = value; }
    protected string szLblSelect { get => selectCaption; set => selectCaption = value; }
    protected string strLblWillBeSelected { get => willBeSelectedCaption; set => willBeSelectedCaption = value; }
    protected bool editableBaseWords { get => listEditable; set => listEditable = value; }

    protected int m_FieldMonBoundary { get => maxCheckedItems; set => maxCheckedItems = value; }
    protected int m_MonBoundary { get => firstItem; set => firstItem = value; }
    protected int m_FieldNumber { get => lastItem; set => lastItem = value; }
    protected string m_BCategory { get => selectCaption; set => selectCaption = value; }
    protected string m_BName { get => willBeSelectedCaption; set => willBeSelectedCaption = value; }
    protected bool m_IsBankInfo { get => listEditable; set => listEditable = value; }

    protected int maxValue { get => lastItem; set => lastItem = value; }
    protected int minValue { get => firstItem; set => firstItem = value; }
    protected int defaultValue { get => defaultItem; set => defaultItem = value; }
    protected string EN54_conf_sounder { get => selectCaption; set => selectCaption = value; }
    protected string EN54_tstep_sounder { get => willBeSelectedCaption; set => willBeSelectedCaption = value; }
    protected bool useDefaultSetting { get => !listEditable; set => listEditable = !value; }

    public AlarmKeyEditor()
    {
        firstItem = 1;
        lastItem = 16;
        listEditable = true;
    }

    // The settings hook, by the names the subclasses override; each subclass overrides one.
    protected virtual void ApplyDefaults(TTableData tableData, IDbCommand command)
    {
    }

    protected virtual void ApplyDisabledDefaults(TTableData tableData, IDbCommand command)
    {
    }

    protected virtual void ApplyDefaultSettings(TTableData tableData, IDbCommand command)
    {
    }

    protected virtual void InitializeFromKey(TTableData tableData, IDbCommand command)
    {
    }

    protected virtual void LoadZoneSettings(TTableData tableData, IDbCommand command)
    {
    }

    public override bool GetPaintValueSupported(ITypeDescriptorContext context)
    {
        return false;
    }

    public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
    {
        return context != null ? UITypeEditorEditStyle.DropDown : UITypeEditorEditStyle.None;
    }

    public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
    {
        var service = provider == null ? null : (IWindowsFormsEditorService)provider.GetService(typeof(IWindowsFormsEditorService));
        if (service == null || !(context.Instance is PropBag bag))
            return value;

        ApplyDefaults(bag.AdditionlData, bag.DBCommand);
        ApplyDisabledDefaults(bag.AdditionlData, bag.DBCommand);
        ApplyDefaultSettings(bag.AdditionlData, bag.DBCommand);
        InitializeFromKey(bag.AdditionlData, bag.DBCommand);
        LoadZoneSettings(bag.AdditionlData, bag.DBCommand);

        var selected = new HashSet<int>(Convert.ToString(value).Split(new[] { ',', ' ' }, StringSplitOptions.RemoveEmptyEntries)
            .Select(text => int.TryParse(text, out int item) ? item : -1));
        if (selected.Count == 0 && defaultItem != 0)
            selected.Add(defaultItem);
        var panel = new Panel { Height = 230 };
        var list = new CheckedListBox { CheckOnClick = true, Dock = DockStyle.Fill, Enabled = listEditable };
        panel.Controls.Add(list);
        panel.Controls.Add(new Label { Text = selectCaption + " " + willBeSelectedCaption, Dock = DockStyle.Top });
        for (int item = firstItem; item <= lastItem; item++)
            list.Items.Add(item, selected.Contains(item));
        bool picked = false;
        list.ItemCheck += (sender, e) =>
        {
            picked = true;
            if (maxCheckedItems > 0 && e.NewValue == CheckState.Checked && list.CheckedItems.Count >= maxCheckedItems)
                e.NewValue = CheckState.Unchecked;
        };

        service.DropDownControl(panel);
        return picked ? string.Join(",", list.CheckedItems.Cast<int>()) : value;
    }
}
