/*
 * Offers a property-grid drop-down listing one panel's devices as a checked list, with a cap on
 * how many may be checked. EditValue reads the ids currently stored for the edited property and
 * checks the matching rows before showing the list. If the user changed the selection, it writes
 * the first checked device's index, or the empty value when none is checked, to every key row of
 * the table. The two list event handlers share the valueChanged flag and the cap kept in the
 * list's Tag. ToDisplayValue turns query rows into a DeviceDataCollection.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using System.Drawing.Design;
using System.ComponentModel;

using ZalvaRel;
using ZalvaRel.Configuration;

class DeviceCheckedListEditor : UITypeEditorDisplay
{
    /// <summary>
    /// Text written to the database column when the user leaves no device checked.
    /// </summary>
    private readonly string _EmptyValue;
    /// <summary>
    /// Set by the list's SelectedValueChanged handler and cleared after saving; EditValue writes
    /// back only when it is set.
    /// </summary>
    private bool valueChanged = false;

    //--------------------------------------------
    public DeviceCheckedListEditor() : this(StringTable.qj(-877443585))
    {

    }


    //--------------------------------------------
    /// <param name="noneValue">Value to store when no device is selected</param>
    internal DeviceCheckedListEditor(string noneValue)
    {
        _EmptyValue = noneValue;
    }


    //--------------------------------------------
    protected virtual string GetPanelQuery() { return StringTable.qj(-877443598); }


    //--------------------------------------------
    public override bool GetPaintValueSupported(ITypeDescriptorContext context)
    {
        return false;
    }


    //--------------------------------------------
    public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
    {
        // Without a context there is no PropBag instance to read, so no editing UI is offered.
        if (context != null)
            return UITypeEditorEditStyle.DropDown;
        else
            return UITypeEditorEditStyle.None;
    }


    //--------------------------------------------
    public override bool IsDropDownResizable
    {
        get { return true; }
    }


    //--------------------------------------------
    /// <summary>
    /// Edit Value
    /// </summary>
    /// <param name="context">Context Object</param>
    /// <param name="provider">Service Provider</param>
    /// <param name="value">Input value</param>
    /// <returns>Selected devices</returns>
    [RefreshProperties(RefreshProperties.All)]
    public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
    {
        IWindowsFormsEditorService wfes = (IWindowsFormsEditorService)provider.GetService(
                                          typeof(IWindowsFormsEditorService));
        // The context instance must be a PropBag and the descriptor a PropertySpecDescriptor; any
        // other type throws on the cast.
        PropBag pBag = (PropBag)context.Instance;
        PropertySpecDescriptor descriptor = (PropertySpecDescriptor)context.PropertyDescriptor;

        if (wfes != null)
        {
            CheckedListBox box = new CheckedListBox();
            // The Tag holds the maximum number of checkable items. Without a positive SelectCount
            // the cap is short.MaxValue (32767).
            if (descriptor.pSpec.ExtEditorData.SelectCount > 0)
                box.Tag = descriptor.pSpec.ExtEditorData.SelectCount;
            else
                box.Tag = short.MaxValue;
            box.CheckOnClick = true;
            box.ItemCheck += new ItemCheckEventHandler(box_ItemCheck);
            box.SelectedValueChanged += new EventHandler(box_SelectedValueChanged);

            TTableData tableData = pBag.AdditionlData;
            // Loads the ids currently stored for this property, using only the first key value of
            // the table data.
            string sqlChecked = String.Format(StringTable.qj(-877428775), descriptor.pSpec.Id, tableData.tableName,
                                              tableData.keyFieldName, tableData.keyValuesList[0]);
            ArrayList checkedIds = DBMgr.GetSingleValuesArray(pBag.DBCommand, sqlChecked);

            //build checkbox list of values
            string sqlRelays = String.Format(GetPanelQuery(), pBag.PanelID);
            List<object[]> relays = DBMgr.GetArray(pBag.DBCommand, sqlRelays);
            UIDeviceData rd;
            int ind;
            foreach (object[] row in relays)
            {
                rd = new UIDeviceData((int)row[0], (int)row[1], row[2].ToString());
                ind = box.Items.Add(rd);
                // Items are pre-checked only when the incoming value's text is non-empty. row[1]
                // is the id compared with the stored ids, and DBNull entries are skipped.
                // SetItemCheckState raises ItemCheck, so the cap in box_ItemCheck also applies
                // during pre-checking.
                if (checkedIds != null && !(value.ToString().Equals(string.Empty)))
                {
                    for (int j = 0; j < checkedIds.Count; j++)
                    {
                        if (checkedIds[j] != DBNull.Value && (int)checkedIds[j] == (int)row[1])
                            box.SetItemCheckState(ind, CheckState.Checked);
                    }
                }

            }

            //show list
            wfes.DropDownControl(box);
            // DropDownControl returns only after the drop-down closes, so the loop below reads the
            // final check states.
            DeviceDataCollection lst = new DeviceDataCollection();

            for (int i = 0; i < box.Items.Count; i++)
            {
                if (box.GetItemCheckState(i) == CheckState.Checked)
                {
                    UIDeviceData device = box.Items[i] as UIDeviceData;
                    lst.Add(device);
                }
            }


            if (valueChanged)
            {
                value = lst;
                // The flag is instance state shared with the handler, so it is reset here for the
                // next edit made with this editor.
                valueChanged = false;

                // Each element must be a boxed long; it is narrowed to int. The same update runs
                // once per key, so all edited rows get the same value.
                foreach (long key in pBag.AdditionlData.keyValuesList)
                {
                    int keyValue = (int)key;
                    // Only the first checked device's Index is stored. For example, with devices
                    // of index 4 and 7 checked, every key row gets "4"; with none checked,
                    // _EmptyValue is written.
                    string newValue = lst.Count > 0 ? lst[0].Index.ToString() : _EmptyValue;
                    string sqlUpdate = String.Format(StringTable.qj(-877443732), tableData.tableName, descriptor.pSpec.Id,
                                                     newValue, tableData.keyFieldName, keyValue);
                    DBMgr.ModifyData(pBag.DBCommand, sqlUpdate);
                }
            }
        }

        return value;
    }


    //--------------------------------------------
    void box_SelectedValueChanged(object sender, EventArgs e)
    {
        valueChanged = true;
    }


    //--------------------------------------------
    void box_ItemCheck(object sender, ItemCheckEventArgs e)
    {
        CheckedListBox cBox = sender as CheckedListBox;
        // With a cap of 1 the list acts like a radio group: checking one item unchecks every other
        // item.
        if (Convert.ToInt32(cBox.Tag) == 1 && e.NewValue == System.Windows.Forms.CheckState.Checked)
        {
            for (int i = 0; i < cBox.Items.Count; i++)
            {
                if (e.Index != i)
                    cBox.SetItemChecked(i, false);
            }
        }

        // CheckedItems does not yet count the item being changed, so at the cap a new check is
        // refused with a message. For example, with a cap of 3 and 3 items checked, a fourth check
        // shows the message and reverts. An uncheck at the cap already targets Unchecked and is
        // unaffected.
        if (cBox.CheckedItems.Count >= Convert.ToInt32(cBox.Tag))
        {
            if (e.NewValue == CheckState.Checked)
                MessageBox.Show(string.Format(IXRIREL.Config.CultureResources.GetString("Msg_OverMaxInput"),
                                              Convert.ToInt32(cBox.Tag)));
            e.NewValue = CheckState.Unchecked;
        }
    }


    //--------------------------------------------
    public override object ToDisplayValue(System.Collections.Generic.List<object[]> lsV, TypeMaker tMaker)
    {
        DeviceDataCollection ddc = new DeviceDataCollection();

        //skip empty values
        for (int i = 0; i < lsV.Count; i++)
        {
            // Reading stops at the first row whose column 0 is DBNull, so any rows after it are
            // ignored.
            if (lsV[i][0] is DBNull)
                break;

            // Column 1 is passed as the first constructor argument and column 0 as the second, the
            // reverse of the column order used in EditValue.
            ddc.Add(new UIDeviceData(Convert.ToInt32(lsV[i][1]), Convert.ToInt32(lsV[i][0]), lsV[i][2].ToString()));
        }

        return ddc;
    }

}
