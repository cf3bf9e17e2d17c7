/*
 * Edits up to four database row slots for one object and item in an ItemGrid, and writes all four
 * back in one batch. The constructor resolves enum types through TypeMaker. LoadItems builds one
 * item list per source type in that order, and LoadRows feeds the grid at start and on reload.
 * When saving fails, OkButton_Click leaves okButton.DialogResult at None, and
 * ItemEditDialog_FormClosing reads that marker to keep the dialog open.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Windows.Forms;
using BraleNix.Config;
using BraleNix.Utilities;
using ZalvaRel.Configuration;

internal sealed class ItemEditDialog : Form
{
    /// <summary>
    /// Source values that LoadItems treats apart from the rest.
    /// </summary>
    private const EventSrcType SourceWithDefNames = (EventSrcType)1;
    private const EventSrcType SourceWithoutNone = (EventSrcType)6;
    private const EventSrcType SourceWithoutNoneAndDefNames = (EventSrcType)7;
    private const EventSrcType SameKindSource = (EventSrcType)8;
    private const EventSrcType NumberedSource = (EventSrcType)20;

    private IDbCommand command;
    private int objectId;
    private int itemId;
    private ItemGrid grid;
    private TypeMaker typeMaker;
    private IContainer components;
    private Panel buttonPanel;
    private Button cancelButton;
    private Button okButton;
    private Panel gridPanel;

    /// <summary>
    /// {0} takes the joined slot statements, {1} objectId and {2} itemId.
    /// </summary>
    private string updateTemplate = StringTable.bdb(-1942058733);

    /// <summary>
    /// One template per slot: the first three take four values and a 0/1 flag, while the last takes
    /// three values and the flag.
    /// </summary>
    private string[] rowUpdateTemplates = new string[]
    {
        StringTable.bdb(-1942058816),
        StringTable.bdb(-1942058898),
        StringTable.bdb(-1942057988),
        StringTable.bdb(-1942058102)
    };

    /// <summary>
    /// One select per slot, formatted with objectId and itemId.
    /// </summary>
    private string[] rowSelectQueries = new string[]
    {
        StringTable.bdb(-1942058199),
        StringTable.bdb(-1942058342),
        StringTable.bdb(-1942058482),
        StringTable.bdb(-1942059678)
    };

    // query for the selectable items per event source type name; null means no list
    private Dictionary<string, string> itemQueries = new Dictionary<string, string>(StringComparer.InvariantCultureIgnoreCase)
    {
        { StringTable.bdb(-1942059796), StringTable.bdb(-1942059840) },
        { StringTable.bdb(-1942059918), StringTable.bdb(-1942059930) },
        { StringTable.bdb(-1942059994), StringTable.bdb(-1942060005) },
        { StringTable.bdb(-1942059046), StringTable.bdb(-1942059057) },
        { StringTable.bdb(-1942059121), null },
        { StringTable.bdb(-1942059166), StringTable.bdb(-1942059178) },
        { StringTable.bdb(-1942059250), StringTable.bdb(-1942059292) },
        { StringTable.bdb(-1942059351), StringTable.bdb(-1942059361) },
        { StringTable.bdb(-1942059446), StringTable.bdb(-1942059460) },
        { StringTable.bdb(-1942060574), null },
        { StringTable.bdb(-1942060584), StringTable.bdb(-1942060596) },
        { StringTable.bdb(-1942060657), StringTable.bdb(-1942060703) },
        { StringTable.bdb(-1942060758), StringTable.bdb(-1942060796) },
        { StringTable.bdb(-1942060851), StringTable.bdb(-1942060892) },
        { StringTable.bdb(-1942060975), null },
        { StringTable.bdb(-1942060983), StringTable.bdb(-1942060998) },
        { StringTable.bdb(-1942060037), StringTable.bdb(-1942060079) },
        { StringTable.bdb(-1942060140), StringTable.bdb(-1942060145) },
        { StringTable.bdb(-1942060237), StringTable.bdb(-1942060245) },
        { StringTable.bdb(-1942060334), StringTable.bdb(-1942060340) },
        { StringTable.bdb(-1942060418), StringTable.bdb(-1942060460) },
        { StringTable.bdb(-1942060517), StringTable.bdb(-1942060530) }
    };

    public ItemEditDialog()
    {
        InitializeComponent();
    }

    public ItemEditDialog(IDbCommand command, int objectId, int itemId, TypeMaker typeMaker)
    {
        InitializeComponent();
        this.typeMaker = typeMaker;
        this.command = command;
        this.objectId = objectId;
        this.itemId = itemId;

        // Resolves the source enum type, then one item type per source value, in enum order, so
        // the list in typeSet.SourceItems lines up with typeSet.EventTypes.
        TypeSet typeSet = default(TypeSet);
        typeSet.SourceType = typeMaker.GetDefType(StringTable.bdb(-1942053456));
        // The int[] cast needs the resolved enum's underlying type to be int.
        int[] sourceValues = (int[])Enum.GetValues(typeSet.SourceType);
        typeSet.EventTypes = new Type[sourceValues.Length];
        for (int i = 0; i < sourceValues.Length; i++)
        {
            // Names come from EventSrcType, so the resolved enum must share its numbers.
            typeSet.EventTypes[i] = typeMaker.GetDefType(Enum.GetName(typeof(EventSrcType), sourceValues[i]));
        }
        typeSet.EndCodeType = typeMaker.GetDefType(StringTable.bdb(-1942053461));
        // LoadItems parses these type names back into EventSrcType and looks them up in
        // itemQueries.
        typeSet.SourceItems = LoadItems(typeSet.EventTypes);

        // LoadRows gives the initial rows and, as ReloadRows, lets the grid query them again.
        grid = new ItemGrid(command, typeSet, LoadRows());
        grid.ReloadRows = new ItemGrid.RowsProvider(LoadRows);
        gridPanel.Controls.Add(grid);
        grid.Dock = DockStyle.Fill;
    }

    /// <summary>
    /// Reads slots in order and stops at the first one whose column 0 is DBNull, so 0 to 4 leading
    /// slots come back. Each query must return a row, since rows[0] is read unconditionally.
    /// </summary>
    private List<RowData> LoadRows()
    {
        List<RowData> result = new List<RowData>();
        foreach (string queryTemplate in rowSelectQueries)
        {
            string query = string.Format(queryTemplate, objectId, itemId);
            List<object[]> rows = DBMgr.GetArray(command, query);
            if (rows[0][0] == DBNull.Value)
                break;

            object[] values = rows[0];
            RowData row = new RowData();
            row.qr = (int)values[0];
            // DBNull becomes -1, which OkButton_Click writes back as a placeholder.
            row.qs = values[1] == DBNull.Value ? -1 : (int)values[1];
            row.qt = values[2] == DBNull.Value ? -1 : (int)values[2];
            // Four columns means there is no qu, so the flag is at index 3: {5, DBNull, 7, true}
            // gives qr 5, qs -1, qt 7 and qv true.
            if (values.Length == 4)
            {
                row.qv = (bool)values[3];
            }
            else
            {
                row.qu = values[3] == DBNull.Value ? -1 : (int)values[3];
                row.qv = (bool)values[4];
            }
            result.Add(row);
        }
        return result;
    }

    /// <summary>
    /// Returns one entry per type in sourceTypes order, or null where the query is null.
    /// </summary>
    private IList<IList<ItemData>> LoadItems(Type[] sourceTypes)
    {
        IList<IList<ItemData>> result = new List<IList<ItemData>>();
        foreach (Type sourceType in sourceTypes)
        {
            string sourceName = sourceType.ToString();
            // Enum.Parse ignores case but throws for unknown names, and the itemQueries indexer
            // throws for names without an entry.
            EventSrcType source = (EventSrcType)Enum.Parse(typeof(EventSrcType), sourceName, true);
            string queryTemplate = itemQueries[sourceName];
            if (queryTemplate == null)
            {
                result.Add(null);
                continue;
            }

            List<ItemData> items = new List<ItemData>();
            // Rows are read as a name in column 0 and an id in column 1.
            List<object[]> rows = DBMgr.GetArray(command, string.Format(queryTemplate, objectId));

            // All sources except these three start with a localized entry of id 0.
            if (source != SourceWithoutNone && source != SourceWithoutNoneAndDefNames && source != SameKindSource)
            {
                items.Add(new ItemData(CultureResources.GetString(StringTable.bdb(-1942053473)), 0, false));
            }

            // Without rows, ids 1 to 255 are generated, all with one localized text.
            if (source == NumberedSource && rows.Count == 0)
            {
                for (int number = 1; number <= 255; number++)
                {
                    items.Add(new ItemData(CultureResources.GetString(StringTable.bdb(-1942053518)), number, false));
                }
            }
            else if (source == SameKindSource)
            {
                // Whether value 40 is defined picks the filter: with itemId 5, ids 3 and 7 both
                // pass IsOtherItem, but only 3 passes IsBelowItem.
                Predicate<int> isSelectable = Enum.IsDefined(typeMaker.GetDefType(StringTable.bdb(-1942053536)), 40)
                    ? new Predicate<int>(IsOtherItem)
                    : new Predicate<int>(IsBelowItem);
                foreach (object[] row in rows)
                {
                    if (isSelectable((int)row[1]))
                        items.Add(new ItemData((string)row[0], (int)row[1], false));
                }
            }
            else
            {
                // Only two sources attach Enum.GetName of the id, which is null when the id is
                // undefined.
                Type nameType = null;
                if (source == SourceWithDefNames)
                    nameType = typeMaker.GetDefType(StringTable.bdb(-1942053548));
                else if (source == SourceWithoutNoneAndDefNames)
                    nameType = typeMaker.GetDefType(StringTable.bdb(-1942053582));

                foreach (object[] row in rows)
                {
                    string defName = null;
                    if (nameType != null)
                        defName = Enum.GetName(nameType, (int)row[1]);
                    items.Add(new ItemData((string)row[0], (int)row[1], defName));
                }
            }
            result.Add(items);
        }
        return result;
    }

    /// <summary>
    /// Collected rows fill slots from 0; more than four would index past rowUpdateTemplates and end
    /// in the catch block.
    /// </summary>
    private void OkButton_Click(object sender, EventArgs e)
    {
        try
        {
            List<RowData> rows = grid.CollectRows();
            string statements = string.Empty;
            int index = 0;
            for (; index < rows.Count; index++)
            {
                RowData row = rows[index];
                // -1 becomes one placeholder for the first two values and another for the last
                // two.
                string first = row.qr == -1 ? StringTable.bdb(-1942053614) : row.qr.ToString();
                string second = row.qs == -1 ? StringTable.bdb(-1942053614) : row.qs.ToString();
                string third = row.qt == -1 ? StringTable.bdb(-1942053601) : row.qt.ToString();
                string fourth = row.qu == -1 ? StringTable.bdb(-1942053601) : row.qu.ToString();
                // Slots 0 to 2 carry qu and a trailing separator, while slot 3 has neither. The
                // flag becomes 1 or 0.
                if (index < 3)
                {
                    statements += string.Format(rowUpdateTemplates[index], first, second, third, fourth, Convert.ToInt16(row.qv));
                    statements += StringTable.bdb(-1942053625);
                }
                else
                {
                    statements += string.Format(rowUpdateTemplates[index], first, second, third, Convert.ToInt16(row.qv));
                }
            }

            // remaining rows are cleared
            for (int rest = index; rest < 4; rest++)
            {
                // Unfilled slots get placeholders and flag 0, so all four are always written: two
                // rows fill slots 0 and 1 and clear slots 2 and 3.
                if (rest < 3)
                {
                    statements += string.Format(rowUpdateTemplates[rest], StringTable.bdb(-1942053614), StringTable.bdb(-1942053614), StringTable.bdb(-1942053601), StringTable.bdb(-1942053601), 0);
                    statements += StringTable.bdb(-1942053625);
                }
                else
                {
                    statements += string.Format(rowUpdateTemplates[rest], StringTable.bdb(-1942053614), StringTable.bdb(-1942053614), StringTable.bdb(-1942053601), 0);
                }
            }

            // Wrapped once so the whole batch goes out in one ModifyData call.
            statements = string.Format(updateTemplate, statements, objectId, itemId);
            DBMgr.ModifyData(command, statements);
        }
        catch (Exception)
        {
            // Any exception shows the localized error, formatted with grid.GetEntryCount() + 1.
            string message = string.Format(CultureResources.GetString(StringTable.bdb(-1942053647)), grid.GetEntryCount() + 1);
            MessageBox.Show(this, message, CultureResources.GetString(StringTable.bdb(-1942058599)), MessageBoxButtons.OK, MessageBoxIcon.Hand, MessageBoxDefaultButton.Button1);
            // This alone does not stop the close: ItemEditDialog_FormClosing sees None, cancels
            // the close and restores OK so a later click can retry.
            okButton.DialogResult = DialogResult.None;
        }
    }

    /// <summary>
    /// Runs on every close, Cancel included, and only the None marker stops it.
    /// </summary>
    private void ItemEditDialog_FormClosing(object sender, FormClosingEventArgs e)
    {
        // saving failed: keep the dialog open and restore the button
        if (okButton.DialogResult == DialogResult.None)
        {
            okButton.DialogResult = DialogResult.OK;
            e.Cancel = true;
        }
    }

    /// <summary>
    /// Same-kind filter used when value 40 is undefined.
    /// </summary>
    private bool IsBelowItem(int id)
    {
        return id < itemId;
    }

    /// <summary>
    /// Same-kind filter used when value 40 is defined.
    /// </summary>
    private bool IsOtherItem(int id)
    {
        return id != itemId;
    }

    protected override void Dispose(bool disposing)
    {
        if (disposing && components != null)
        {
            components.Dispose();
        }
        base.Dispose(disposing);
    }

    /// <summary>
    /// okButton and cancelButton also serve as the form's Enter and Escape buttons.
    /// </summary>
    private void InitializeComponent()
    {
        ComponentResourceManager resources = new ComponentResourceManager(typeof(ItemEditDialog));
        buttonPanel = new Panel();
        cancelButton = new Button();
        okButton = new Button();
        gridPanel = new Panel();
        buttonPanel.SuspendLayout();
        SuspendLayout();
        // 
        // buttonPanel
        // 
        buttonPanel.Controls.Add(cancelButton);
        buttonPanel.Controls.Add(okButton);
        resources.ApplyResources(buttonPanel, StringTable.bdb(-1942057749));
        buttonPanel.Name = StringTable.bdb(-1942057749);
        // 
        // cancelButton
        // 
        cancelButton.DialogResult = DialogResult.Cancel;
        resources.ApplyResources(cancelButton, StringTable.bdb(-1942057967));
        cancelButton.Name = StringTable.bdb(-1942057967);
        cancelButton.UseVisualStyleBackColor = true;
        // 
        // okButton
        // 
        okButton.DialogResult = DialogResult.OK;
        resources.ApplyResources(okButton, StringTable.bdb(-1942057744));
        okButton.Name = StringTable.bdb(-1942057744);
        okButton.UseVisualStyleBackColor = true;
        okButton.Click += new EventHandler(OkButton_Click);
        // 
        // gridPanel
        // 
        resources.ApplyResources(gridPanel, StringTable.bdb(-1942057723));
        gridPanel.Name = StringTable.bdb(-1942057723);
        // 
        // ItemEditDialog
        // 
        AcceptButton = okButton;
        resources.ApplyResources(this, StringTable.bdb(-1942057782));
        AutoScaleMode = AutoScaleMode.Font;
        CancelButton = cancelButton;
        Controls.Add(gridPanel);
        Controls.Add(buttonPanel);
        FormBorderStyle = FormBorderStyle.FixedToolWindow;
        Name = StringTable.bdb(-1942053653);
        FormClosing += new FormClosingEventHandler(ItemEditDialog_FormClosing);
        buttonPanel.ResumeLayout(false);
        ResumeLayout(false);
    }
}
