/*
 * Check-list editor whose context menu gains a restore-defaults command. ConfigureContextMenu adds
 * the separator and menu item, remembers the list box and format key, and rebuilds the table of
 * default bit masks. The click handler reads those three fields, so it works only after
 * ConfigureContextMenu has run. ToDisplayValue separately turns query rows into a device-data
 * collection.
 */
using ZalvaRel.Configuration;
using System.Collections.Generic;

internal sealed class FlagsCheckListEditor: ContextMenuEditorBase
{
    private System.Windows.Forms.CheckedListBox checkedListBox;
    private string formatKey;
    /// <summary>
    /// Maps a format key to a bit mask in which bit i set means list item i is checked by default;
    /// several keys share a mask, such as 8 or 16384.
    /// </summary>
    private System.Collections.Generic.Dictionary<string, int> defaultFlags;
    public FlagsCheckListEditor()
    {
    }

    protected override void ConfigureContextMenu(System.Windows.Forms.CheckedListBox listBox, System.Windows.Forms.ContextMenuStrip menu, string key)
    {
        System.Windows.Forms.ToolStripSeparator separator = new System.Windows.Forms.ToolStripSeparator();
        menu.Items.Add(separator);
        System.Windows.Forms.ToolStripMenuItem restoreItem = new System.Windows.Forms.ToolStripMenuItem(Classic.Config.CultureResources.GetString(StringTable.ni(-593030340)));
        restoreItem.Click += new System.EventHandler(this.OnRestoreDefaultsClick);
        menu.Items.Add(restoreItem);
        this.checkedListBox = listBox;
        this.formatKey = key;
        InitializeDefaults();
    }

    private void InitializeDefaults()
    {
        // A fresh dictionary on each call keeps repeated configuration from hitting Add's
        // duplicate-key exception; the keys added here must also be distinct from one another.
        this.defaultFlags = new System.Collections.Generic.Dictionary<string, int>();
        this.defaultFlags.Add(StringTable.ni(-593030365), 512);
        this.defaultFlags.Add(StringTable.ni(-593030383), 1);
        this.defaultFlags.Add(StringTable.ni(-593030388), 2);
        this.defaultFlags.Add(StringTable.ni(-593030280), 4);
        this.defaultFlags.Add(StringTable.ni(-593030281), 16);
        this.defaultFlags.Add(StringTable.ni(-593030299), 8);
        this.defaultFlags.Add(StringTable.ni(-593030318), 1024);
        this.defaultFlags.Add(StringTable.ni(-593030330), 128);
        this.defaultFlags.Add(StringTable.ni(-593030985), 16384);
        this.defaultFlags.Add(StringTable.ni(-593031016), 16384);
        this.defaultFlags.Add(StringTable.ni(-593031031), 64);
        this.defaultFlags.Add(StringTable.ni(-593030916), 32);
        this.defaultFlags.Add(StringTable.ni(-593030944), 8);
        this.defaultFlags.Add(StringTable.ni(-593030960), 8);
        this.defaultFlags.Add(StringTable.ni(-593030971), 256);
    }

    private void OnRestoreDefaultsClick(object sender, System.EventArgs e)
    {
        // A format key with no entry clears every item. The flag checksChanged is set in either case.
        if(this.defaultFlags.ContainsKey(this.formatKey))
        {
            int flags = this.defaultFlags[this.formatKey];
            for(int index = 0; index < this.checkedListBox.Items.Count; index++)
            {
                int bit = 1;
                // The item's index selects a bit: mask 512 is 1 << 9, so only item 9 ends up
                // checked, and mask 8 checks only item 3. Shift counts on int are taken modulo 32,
                // so an item at index 32 would test bit 0 again.
                if((bit << index & flags) == bit << index)
                {
                    this.checkedListBox.SetItemChecked(index, true);
                }
                else
                {
                    this.checkedListBox.SetItemChecked(index, false);
                }
            }
        }
        else
        {
            for(int index = 0; index < this.checkedListBox.Items.Count; index++)
            {
                this.checkedListBox.SetItemChecked(index, false);
            }
        }

        this.checksChanged = true;
    }

    public override object ToDisplayValue(System.Collections.Generic.List<object[]> rows, ZalvaRel.Configuration.TypeMaker typeMaker)
    {
        if(rows.Count == 0)
        {
            // No rows give an empty string rather than an empty collection.
            return string.Empty;
        }

        ZalvaRel.Configuration.DeviceDataCollection collection = new ZalvaRel.Configuration.DeviceDataCollection();
        foreach(object[] row in rows)
        {
            // The first column supplies both numeric arguments and the third the text; the second
            // column is not read, and the casts need boxed int values.
            ZalvaRel.Configuration.UIDeviceData deviceData = new ZalvaRel.Configuration.UIDeviceData((int)row[0], (int)row[0], row[2].ToString());
            collection.Add(deviceData);
        }

        return collection;
    }
}
