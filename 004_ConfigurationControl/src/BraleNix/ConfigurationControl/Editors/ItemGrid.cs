// Joined from EvteTix 012_ConfigurationControl/src/EntryListPanel.cs, SpecialDayRecord.cs and TypeMapping.cs under BraleNix's names:
// ItemEditDialog's grid of event rows (ItemGrid), its rows (RowData) and the types its rows offer (TypeSet).
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Windows.Forms;
using BraleNix.Config;
using ZalvaRel.Configuration;
using ZalvaRel.Forms;

/// <summary>
/// Hosts one EnumPairSelector per entry in a flow panel; only the last selector has its control 5
/// enabled, so items can only be appended after it.
/// </summary>
internal sealed class ItemGrid : UserControl
{
    private IDbCommand command;

    public CountChangedHandler countChanged;

    /// <summary>
    /// Reads the rows again from the database (set by ItemEditDialog).
    /// </summary>
    public RowsProvider ReloadRows;

    private TypeSet typeMapping;

    private List<RowData> entries;

    private int entryCount;

    private IContainer components;

    private Panel pnNames;

    private FlowLayoutPanel pnTopNames;

    private Panel pnBottomNames;

    private Label label2;

    private Label lbSensorDescroption;

    private Label lbName;

    private Label label1;

    private Label label3;

    /// <summary>
    /// Selectors not backed by a stored record; the panel reports empty to countChanged only while
    /// this list is empty.
    /// </summary>
    private List<EnumPairSelector> newSelectors = new List<EnumPairSelector>();

    public ItemGrid(IDbCommand eCommand, TypeSet mapping, List<RowData> records)
    {
        InitializeComponent();
        command = eCommand;
        typeMapping = mapping;
        entries = records;
        FillSelectors();
    }

    private void FillSelectors()
    {
        pnTopNames.AutoScroll = true;
        pnTopNames.VerticalScroll.Visible = true;
        pnTopNames.HorizontalScroll.Visible = true;
        // An empty or null list still shows one blank selector so the user has something to fill
        // in.
        if (entries == null || entries.Count == 0)
        {
            AddSelector(null, true);
            return;
        }
        for (int num = 0; num < entries.Count; num++)
        {
            bool flag = false;
            if (num == entries.Count - 1)
            {
                flag = true;
            }
            AddSelector(entries[num], flag);
        }
    }

    public int GetEntryCount()
    {
        return entryCount;
    }

    private void AddSelector(RowData record, bool isLast)
    {
        EnumPairSelector selector = new EnumPairSelector(typeMapping.SourceType, typeMapping.EventTypes, typeMapping.SourceItems, typeMapping.EndCodeType);
        selector.SetSelection(record);
        if (record == null)
        {
            newSelectors.Add(selector);
        }
        // Control 5 is enabled only on the last selector; every other selector keeps it disabled.
        if (isLast)
        {
            selector.SetControlEnabled(5, isLast);
        }
        pnTopNames.Controls.Add(selector);
        selector.secondActionRequested = InsertSelectorAfter;
        selector.firstActionRequested = RemoveSelector;
        selector.selectionChanging = OnSelectionChanging;
    }

    private void InsertSelectorAfter(Control control)
    {
        // Caps the list at four selectors; a fifth insert shows the limit message instead.
        if (pnTopNames.Controls.Count == 4)
        {
            MessageBox.Show(this, CultureResources.GetString("ArrayLimit"), CultureResources.GetString("Error"), MessageBoxButtons.OK, MessageBoxIcon.Hand, MessageBoxDefaultButton.Button1);
            return;
        }
        EnumPairSelector selector = new EnumPairSelector(typeMapping.SourceType, typeMapping.EventTypes, typeMapping.SourceItems, typeMapping.EndCodeType);
        newSelectors.Add(selector);
        pnTopNames.Controls.Add(selector);
        selector.secondActionRequested = InsertSelectorAfter;
        selector.firstActionRequested = RemoveSelector;
        selector.selectionChanging = OnSelectionChanging;
        ((EnumPairSelector)control).SetControlEnabled(5, false);
        int num = pnTopNames.Controls.GetChildIndex(control);
        num++;
        // The new selector keeps control 5 only when it lands at the end. Example: with 3
        // selectors, inserting after index 2 gives index 3, the last of 4.
        if (num == pnTopNames.Controls.Count - 1)
        {
            selector.SetControlEnabled(5, true);
        }
        else
        {
            selector.SetControlEnabled(5, false);
        }
        pnTopNames.Controls.SetChildIndex(selector, num);
        if (countChanged != null)
        {
            countChanged(false);
        }
    }

    private void RemoveSelector(Control control)
    {
        // Drops the selector from the new list first so the count callback reflects the removal.
        OnSelectionChanging(control);
        // The only selector is cleared instead of removed, so the panel never becomes empty.
        if (pnTopNames.Controls.Count == 1)
        {
            ((EnumPairSelector)control).ResetSelection();
            return;
        }
        int childIndex = pnTopNames.Controls.GetChildIndex(control);
        // Removing the last selector passes control 5 to the one before it.
        if (childIndex == pnTopNames.Controls.Count - 1)
        {
            ((EnumPairSelector)pnTopNames.Controls[childIndex - 1]).SetControlEnabled(5, true);
        }
        pnTopNames.Controls.Remove(control);
    }

    private void OnSelectionChanging(Control control)
    {
        if (control != null)
        {
            newSelectors.Remove((EnumPairSelector)control);
        }
        if (newSelectors.Count == 0)
        {
            if (countChanged != null)
            {
                countChanged(true);
            }
        }
        else if (countChanged != null)
        {
            countChanged(false);
        }
    }

    /// <summary>
    /// Rebuilds the caller's list in place from the selectors in display order; entryCount is only
    /// current after this call.
    /// </summary>
    public List<RowData> CollectRows()
    {
        if (entries == null)
        {
            entries = new List<RowData>();
        }
        entries.Clear();
        entryCount = 0;
        foreach (EnumPairSelector item in pnTopNames.Controls)
        {
            entries.Add(item.GetSelection());
            entryCount++;
        }
        return entries;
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
        System.ComponentModel.ComponentResourceManager componentResourceManager = new System.ComponentModel.ComponentResourceManager(typeof(ItemGrid));
        pnNames = new System.Windows.Forms.Panel();
        pnTopNames = new System.Windows.Forms.FlowLayoutPanel();
        pnBottomNames = new System.Windows.Forms.Panel();
        label3 = new System.Windows.Forms.Label();
        label2 = new System.Windows.Forms.Label();
        lbSensorDescroption = new System.Windows.Forms.Label();
        lbName = new System.Windows.Forms.Label();
        label1 = new System.Windows.Forms.Label();
        pnNames.SuspendLayout();
        pnBottomNames.SuspendLayout();
        SuspendLayout();
        pnNames.Controls.Add(pnTopNames);
        pnNames.Controls.Add(pnBottomNames);
        componentResourceManager.ApplyResources(pnNames, "pnNames");
        pnNames.Name = "pnNames";
        pnTopNames.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
        componentResourceManager.ApplyResources(pnTopNames, "pnTopNames");
        pnTopNames.Name = "pnTopNames";
        pnBottomNames.Controls.Add(label3);
        pnBottomNames.Controls.Add(label2);
        pnBottomNames.Controls.Add(lbSensorDescroption);
        pnBottomNames.Controls.Add(lbName);
        pnBottomNames.Controls.Add(label1);
        componentResourceManager.ApplyResources(pnBottomNames, "pnBottomNames");
        pnBottomNames.Name = "pnBottomNames";
        componentResourceManager.ApplyResources(label3, "Label3");
        label3.Name = "Label3";
        componentResourceManager.ApplyResources(label2, "Label2");
        label2.Name = "Label2";
        componentResourceManager.ApplyResources(lbSensorDescroption, "lbSensorDescroption");
        lbSensorDescroption.Name = "lbSensorDescroption";
        componentResourceManager.ApplyResources(lbName, "lbName");
        lbName.Name = "lbName";
        componentResourceManager.ApplyResources(label1, "Label1");
        label1.Name = "Label1";
        componentResourceManager.ApplyResources(this, "$this");
        AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
        Controls.Add(pnNames);
        Name = "SensorsNamesEditor";
        pnNames.ResumeLayout(false);
        pnBottomNames.ResumeLayout(false);
        pnBottomNames.PerformLayout();
        ResumeLayout(false);
    }

    public delegate void CountChangedHandler(bool isEmpty);

    public delegate List<RowData> RowsProvider();
}

/// <summary>
/// One event row: source, event, item, end code (-1 for none) and the flag.
/// </summary>
internal sealed class RowData
{
    public int qr;
    public int qs;
    public int qt;
    public int qu;
    public bool qv;
}

/// <summary>
/// The types an event row offers: the source enum (SourceType), the event enum of each source (EventTypes), the
/// end-code enum (EndCodeType) and the items of each source (SourceItems, null where a source has none).
/// </summary>
internal struct TypeSet
{
    public System.Type SourceType;
    public System.Type[] EventTypes;
    public System.Type EndCodeType;
    public IList<IList<ItemData>> SourceItems;
}
