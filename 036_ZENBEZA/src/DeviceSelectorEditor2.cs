/*
 * Lets the user tick devices from a drop-down checked list and saves the choice to the database.
 * EditValue reads the values stored for this property, fills the list with the panel's devices and
 * pre-checks the stored ones. It then shows the drop-down and, only if the user changed the
 * selection, writes the first checked device to every key row. CheckedListBox_ItemCheck caps how
 * many items can be checked, using the limit stored in the list's Tag. The selectionChanged field
 * passes the "user changed something" signal from the SelectedValueChanged handler back to
 * EditValue. ToDisplayValue builds the same device collection from query rows.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using ZENBEZA.Config;
using ZalvaRel.Configuration;

class DeviceSelectorEditor2 : UITypeEditorDisplay
{
    /// <summary>
    /// The returned format receives the panel ID as argument {0} in EditValue; a derived editor can
    /// override it to list another set of devices.
    /// </summary>
    protected virtual string GetDeviceQueryFormat()
    {
        return StringTable.GetString2(908976347);
    }

    public override bool GetPaintValueSupported(ITypeDescriptorContext context)
    {
        return false;
    }

    /// <summary>
    /// A drop-down is offered only when there is a descriptor context, because EditValue reads both
    /// the instance and the property descriptor from it.
    /// </summary>
    public override System.Drawing.Design.UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
    {
        if (context != null)
        {
            return System.Drawing.Design.UITypeEditorEditStyle.DropDown;
        }
        return System.Drawing.Design.UITypeEditorEditStyle.None;
    }

    public override bool IsDropDownResizable
    {
        get
        {
            return true;
        }
    }

    [RefreshProperties(RefreshProperties.All)]
    public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
    {
        // The casts have no checks, so context.Instance must be a PropBag and the descriptor a
        // PropertySpecDescriptor, or the cast throws.
        IWindowsFormsEditorService windowsFormsEditorService = (IWindowsFormsEditorService)provider.GetService(typeof(IWindowsFormsEditorService));
        PropBag propBag = (PropBag)context.Instance;
        PropertySpecDescriptor propertySpecDescriptor = (PropertySpecDescriptor)context.PropertyDescriptor;
        if (windowsFormsEditorService != null)
        {
            var checkedListBox = new CheckedListBox();
            // Tag carries the most items that may be checked; a SelectCount of zero or less means
            // no real limit, stored as 32767.
            if (propertySpecDescriptor.pSpec.ExtEditorData.SelectCount > 0)
            {
                checkedListBox.Tag = propertySpecDescriptor.pSpec.ExtEditorData.SelectCount;
            }
            else
            {
                checkedListBox.Tag = 32767;
            }
            checkedListBox.CheckOnClick = true;
            checkedListBox.ItemCheck += CheckedListBox_ItemCheck;
            checkedListBox.SelectedValueChanged += CheckedListBox_SelectedValueChanged;
            // The stored-values query uses only keyValuesList[0], so the list must not be empty,
            // and the pre-checks reflect the first key even though the save loop writes to every
            // key.
            TTableData additionlData = propBag.AdditionlData;
            string selectCmdStr = string.Format(StringTable.GetString2(908905659), new object[]
            {
                propertySpecDescriptor.pSpec.Id,
                additionlData.tableName,
                additionlData.keyFieldName,
                additionlData.keyValuesList[0]
            });
            ArrayList singleValuesArray = DBMgr.GetSingleValuesArray(propBag.DBCommand, selectCmdStr);
            string text = string.Format(GetDeviceQueryFormat(), propBag.PanelID);
            foreach (object[] row in (List<object[]>)DBMgr.GetArray(propBag.DBCommand, text))
            {
                // Row columns 0 and 1 must be boxed ints and column 2 is the display text; column
                // 1 is the value compared with the stored values.
                var uideviceData = new UIDeviceData((int)row[0],
                    (int)row[1], row[2].ToString());
                var insertIndex = checkedListBox.Items.Add(uideviceData);
                // An empty current value shows every item unchecked; value must not be null,
                // because ToString is called on it.
                if (singleValuesArray != null && !value.ToString().Equals(string.Empty))
                {
                    for (int i = 0; i < singleValuesArray.Count; i++)
                    {
                        if (singleValuesArray[i] != DBNull.Value && (int)singleValuesArray[i] == (int)row[1])
                        {
                            // SetItemCheckState raises ItemCheck, so the count limit also trims
                            // pre-checked rows; it does not raise SelectedValueChanged, so
                            // preloading alone never counts as a change.
                            checkedListBox.SetItemCheckState(insertIndex, CheckState.Checked);
                        }
                    }
                }
            }
            // DropDownControl blocks until the drop-down closes, so the loop below reads the
            // user's final checks.
            windowsFormsEditorService.DropDownControl(checkedListBox);
            DeviceDataCollection deviceData = new DeviceDataCollection();
            for (int j = 0; j < checkedListBox.Items.Count; j++)
            {
                if (checkedListBox.GetItemCheckState(j) == CheckState.Checked)
                {
                    UIDeviceData uideviceData2 = checkedListBox.Items[j] as UIDeviceData;
                    deviceData.Add(uideviceData2);
                }
            }
            // With no user selection change, the original value is returned and nothing is written
            // to the database.
            if (!this.selectionChanged)
            {
                return value;
            }
            value = deviceData;
            // The flag is cleared here so that the next EditValue call starts from "unchanged".
            this.selectionChanged = false;
            foreach (long keyValue in propBag.AdditionlData.keyValuesList)
            {
                int key = (int)keyValue;
                string arg;
                // Only the first checked device is stored: with items 2 and 5 checked, item 2's
                // Index is written; with none checked, defaultValue is written.
                if (deviceData.Count > 0)
                {
                    arg = deviceData[0].Index.ToString();
                }
                else
                {
                    arg = this.defaultValue;
                }
                string cmdStr = string.Format(StringTable.GetString2(908977721), new object[]
                {
                    additionlData.tableName,
                    propertySpecDescriptor.pSpec.Id,
                    arg,
                    additionlData.keyFieldName,
                    key
                });
                DBMgr.ModifyData(propBag.DBCommand, cmdStr);
            }
        }
        return value;
    }

    private void CheckedListBox_SelectedValueChanged(object sender, EventArgs args)
    {
        this.selectionChanged = true;
    }

    /// <summary>
    /// When the limit is 1, checking an item first clears all the others, which makes the behaviour
    /// radio-like. CheckedItems does not yet include the pending change, so after that clearing the
    /// count is 0 and the new check goes through. With a limit of 3 and three items already
    /// checked, a fourth click gives a count of 3, which is at least 3, so a message is shown and
    /// the check is turned back to Unchecked.
    /// </summary>
    private void CheckedListBox_ItemCheck(object sender, ItemCheckEventArgs args)
    {
        var checkedListBox = sender as CheckedListBox;
        if (Convert.ToInt32(checkedListBox.Tag) == 1 && args.NewValue == CheckState.Checked)
        {
            for (int i = 0; i < checkedListBox.Items.Count; i++)
            {
                if (args.Index != i)
                {
                    checkedListBox.SetItemChecked(i, false);
                }
            }
        }
        if (checkedListBox.CheckedItems.Count >= Convert.ToInt32(checkedListBox.Tag))
        {
            if (args.NewValue == CheckState.Checked)
            {
                MessageBox.Show(
                    string.Format(CultureResources.GetString(StringTable.GetString2(908907930)),
                        Convert.ToInt32(checkedListBox.Tag)));
            }

            args.NewValue = CheckState.Unchecked;
        }
    }

    /// <summary>
    /// The loop stops at the first row whose column 0 is DBNull. Columns 1 and 0 are passed in the
    /// opposite order to the row layout read in EditValue.
    /// </summary>
    public override object ToDisplayValue(List<object[]> rows, TypeMaker typeMaker)
    {
        var deviceDataCollection = new DeviceDataCollection();
        for (int i = 0; i < rows.Count; i++)
        {
            if (rows[i][0] is DBNull)
            {
                break;
            }
            deviceDataCollection.Add(new UIDeviceData(Convert.ToInt32(rows[i][1]),
                Convert.ToInt32(rows[i][0]), rows[i][2].ToString()));
        }
        return deviceDataCollection;
    }

    /// <summary>
    /// The default constructor takes the "nothing selected" value from the string table; the
    /// internal constructor lets a caller supply a different one.
    /// </summary>
    public DeviceSelectorEditor2() : this(StringTable.GetString2(908968801))
    {
    }

    internal DeviceSelectorEditor2(string defaultValue)
    {
        this.defaultValue = defaultValue;
    }

    /// <summary>
    /// The value written for every key when the user leaves all devices unchecked.
    /// </summary>
    private readonly string defaultValue;

    /// <summary>
    /// Set by SelectedValueChanged and consumed and reset by EditValue.
    /// </summary>
    private bool selectionChanged;
}
