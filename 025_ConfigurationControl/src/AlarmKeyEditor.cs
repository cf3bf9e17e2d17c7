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
    protected int fe;       // how many items may be checked; 0 means no limit
    protected int ff;       // first selectable item
    protected int fg;       // last selectable item
    protected string fh;    // caption of the selection
    protected string fi;    // caption of what will be selected
    protected bool fj;      // whether the list may be edited
    protected int fk;       // item checked while the value holds none; 0 for none

    protected int maxSelectableItem { get => fe; set => fe = value; }
    protected int firstSelectableItem { get => ff; set => ff = value; }
    protected int itemsInArow { get => fg; set => fg = value; }
    protected string szLblSelect { get => fh; set => fh = value; }
    protected string strLblWillBeSelected { get => fi; set => fi = value; }
    protected bool editableBaseWords { get => fj; set => fj = value; }

    protected int m_FieldMonBoundary { get => fe; set => fe = value; }
    protected int m_MonBoundary { get => ff; set => ff = value; }
    protected int m_FieldNumber { get => fg; set => fg = value; }
    protected string m_BCategory { get => fh; set => fh = value; }
    protected string m_BName { get => fi; set => fi = value; }
    protected bool m_IsBankInfo { get => fj; set => fj = value; }

    protected int maxValue { get => fg; set => fg = value; }
    protected int minValue { get => ff; set => ff = value; }
    protected int defaultValue { get => fk; set => fk = value; }
    protected string EN54_conf_sounder { get => fh; set => fh = value; }
    protected string EN54_tstep_sounder { get => fi; set => fi = value; }
    protected bool useDefaultSetting { get => !fj; set => fj = !value; }

    public AlarmKeyEditor()
    {
        ff = 1;
        fg = 16;
        fj = true;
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
        if (selected.Count == 0 && fk != 0)
            selected.Add(fk);
        var panel = new Panel { Height = 230 };
        var list = new CheckedListBox { CheckOnClick = true, Dock = DockStyle.Fill, Enabled = fj };
        panel.Controls.Add(list);
        panel.Controls.Add(new Label { Text = fh + " " + fi, Dock = DockStyle.Top });
        for (int item = ff; item <= fg; item++)
            list.Items.Add(item, selected.Contains(item));
        bool picked = false;
        list.ItemCheck += (sender, e) =>
        {
            picked = true;
            if (fe > 0 && e.NewValue == CheckState.Checked && list.CheckedItems.Count >= fe)
                e.NewValue = CheckState.Unchecked;
        };

        service.DropDownControl(panel);
        return picked ? string.Join(",", list.CheckedItems.Cast<int>()) : value;
    }
}
