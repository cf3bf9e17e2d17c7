// Joined from EvteTix 012_ConfigurationControl/src/DeviceListEditor.cs (AtsDeviceConfigurator's editor map; NamedComponentBase derives from it).
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing.Design;
using System.Windows.Forms;
using ZalvaRel.Configuration;
using BraleNix.Config;

/// <summary>
/// Display form for multiselect handler.
/// </summary>
internal class DeviceListEditor : UITypeEditorDisplay
{
    /// <summary>
    /// Text written to the column when nothing is checked.
    /// </summary>
    private readonly string mNullItemText;
    /// <summary>
    /// Set by any check or selection change and reset after a save. It is kept on the editor
    /// instance, so it carries between edits until a save happens.
    /// </summary>
    private bool mIsValueChanged;

    public DeviceListEditor()
        : this("Select.Description")
    {}

    internal DeviceListEditor(string nullItemText)
    {
        this.mNullItemText = nullItemText;
    }

    protected virtual string GetDeviceQuery()
    {
        return "Select";
    }

    /// <summary>
    /// Text written to the column when nothing is checked.
    /// </summary>
    protected virtual string GetNullItemText()
    {
        return this.mNullItemText;
    }

    public override bool GetPaintValueSupported(ITypeDescriptorContext context)
    {
        return false;
    }

    public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
    {
        if (context == null)
        {
            return UITypeEditorEditStyle.None;
        }
        else
        {
            return UITypeEditorEditStyle.DropDown;
        }		
    }

    public override bool IsDropDownResizable
    {
        get
        {
            return true;
        }
    }

    [RefreshProperties(RefreshProperties.All)]
    public override object EditValue(ITypeDescriptorContext context,
        IServiceProvider provider, object value)
    {
        // context is used without a null check, so the grid must always pass one here.
        System.Windows.Forms.Design.IWindowsFormsEditorService edSvc =
            (System.Windows.Forms.Design.IWindowsFormsEditorService)provider.GetService(typeof(System.Windows.Forms.Design.IWindowsFormsEditorService));

        PropBag propBagData = (PropBag)context.Instance;
        PropertySpecDescriptor descriptor = (PropertySpecDescriptor)context.PropertyDescriptor;

        if (edSvc != null)
        {
            CheckedListBox multiSelectEle = new CheckedListBox();
            if (descriptor.pSpec.ExtEditorData.SelectCount > 0)
            {
                // Tag holds the maximum number of checked items. short.MaxValue means there is no
                // practical limit.
                multiSelectEle.Tag = descriptor.pSpec.ExtEditorData.SelectCount;
            }
            else
            {
                multiSelectEle.Tag = short.MaxValue;
            }
            multiSelectEle.CheckOnClick = true;
            multiSelectEle.ItemCheck += this.OnValueChanged;
            multiSelectEle.SelectedValueChanged += this.OnValueChanged;

            TTableData tableData = propBagData.AdditionlData;
            string selectedSQlString = string.Format("SELECTED_DEVICE_IDS_QUERY {0} {1} {2} {3}", descriptor.pSpec.Id,
                tableData.tableName, tableData.keyFieldName, tableData.keyValuesList[0]);
            ArrayList selectedIds = DBMgr.GetSingleValuesArray(propBagData.DBCommand, selectedSQlString);

            string query = string.Format(this.GetDeviceQuery(), propBagData.PanelID);
            List<object[]> dataSet = DBMgr.GetArray(propBagData.DBCommand, query);
            for (int i = 0; i < dataSet.Count; i++)
            {
                UIDeviceData deviceInfo = new UIDeviceData((int)dataSet[i][0], (int)dataSet[i][1], dataSet[i][2].ToString());
                int index = multiSelectEle.Items.Add(deviceInfo);
                if (selectedIds != null && value != null && !value.ToString().Equals(String.Empty))
                {
                    for (int j = 0; j < selectedIds.Count; j++)
                    {
                        // Each pass compares one saved id, so every saved device is checked.
                        if (selectedIds[j] != DBNull.Value
                            && (int)selectedIds[j] == (int)dataSet[i][1])
                        {
                            multiSelectEle.SetItemCheckState(index, CheckState.Checked);
                        }
                    }
                }
            }

            // This call blocks until the drop-down closes.
            edSvc.DropDownControl(multiSelectEle);

            DeviceDataCollection checkedData = new DeviceDataCollection();
            int checkedCount = multiSelectEle.CheckedItems.Count;
            for (int i = 0; i < multiSelectEle.Items.Count; i++)
            {
                if (multiSelectEle.GetItemCheckState(i) == CheckState.Checked)
                {
                    UIDeviceData data = multiSelectEle.Items[i] as UIDeviceData;
                    checkedData.Add(data);
                }
            }
            // When nothing changed, the database is left untouched and the original value is
            // returned.
            if (!mIsValueChanged) return value;

            value = checkedData; 
            mIsValueChanged = false;

            // Update source property
            foreach (long sourceID in propBagData.AdditionlData.keyValuesList)
            {
                int id = (int)sourceID;
                // Only the first checked item's Index is stored. With no items checked,
                // mNullItemText is written instead.
                string index = (checkedData.Count > 0) ? checkedData[0].Index.ToString() : this.GetNullItemText();
                string updateSql = String.Format("UPDATE [dbo].[{0}] set [{1}] = {2} where {3} = {4}"
                    , tableData.tableName, descriptor.pSpec.Id, index, tableData.keyFieldName, id);
                DBMgr.ModifyData(propBagData.DBCommand, updateSql);
            }
        }
        return value;
    }

    private void OnValueChanged(object sender, System.EventArgs e)
    {
        this.mIsValueChanged = true;
    }

    private void OnValueChanged(object sender, System.Windows.Forms.ItemCheckEventArgs e)
    {
        System.Windows.Forms.CheckedListBox listBox = sender as System.Windows.Forms.CheckedListBox;

        // With a limit of 1, checking one item unchecks all the others, so it behaves like a radio
        // list.
        if (Convert.ToInt32(listBox.Tag) == 1 && e.NewValue == System.Windows.Forms.CheckState.Checked)
        {
            for (int i = 0; i < listBox.Items.Count; i++)
            {
                if (e.Index != i)
                    listBox.SetItemChecked(i, false);
            }
        }
        
        // CheckedItems does not yet include this change, so once the limit is reached every new
        // check is refused. Unchecks are also forced to stay unchecked, which is harmless.
        if (listBox.CheckedItems.Count >= Convert.ToInt32(listBox.Tag))
        {
            if (e.NewValue == System.Windows.Forms.CheckState.Checked)
            {
                System.Windows.Forms.MessageBox.Show(string.Format(
                    CultureResources.GetString("MultipleSelectDisplay_SelectCountMax"),
                    Convert.ToInt32(listBox.Tag)));
            }
            e.NewValue = System.Windows.Forms.CheckState.Unchecked;
        }
    }

    public override object ToDisplayValue(System.Collections.Generic.List<object[]> list,
        TypeMaker typeMaker)
    {
        DeviceDataCollection checkedData = new DeviceDataCollection();
        for (int i = 0; i < list.Count; i++)
        {
            // Rows are read until the first DBNull. Column 1 is the index and column 0 is the id,
            // passed in the order UIDeviceData expects.
            if (list[i][0] is DBNull) { break; }

            UIDeviceData deviceInfo = new UIDeviceData(Convert.ToInt32(list[i][1]), Convert.ToInt32(list[i][0]),
                list[i][2].ToString());
            checkedData.Add(deviceInfo);
        }

        return checkedData;
    }
}
