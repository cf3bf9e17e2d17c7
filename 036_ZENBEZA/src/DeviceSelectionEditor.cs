/*
 * Drops down a checked list of devices under a property grid cell and writes the chosen device's
 * index back to a database column. EditValue reads the column's current value for the first key
 * and picks one of two query formats depending on whether that value is null. It fills the list,
 * pre-checks the matching item and then blocks in the dropdown. The ItemCheck handler enforces the
 * selection limit kept in the list's Tag, and the SelectedValueChanged handler sets the flag that
 * decides whether anything is written. On write, every key row receives the first checked item's
 * index or the default string.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Windows.Forms.Design;
using ZalvaRel.Configuration;
using ZENBEZA.Config;
using System.Drawing.Design;
using System.Windows.Forms;
using System.Collections.Generic;
using System.Linq;
using ZENBEZA.Utilities;

#region UiTypeEditor

internal sealed class DeviceSelectionEditor : DeviceSelectorEditor2
{
    /// <summary>
    /// Text written to the column when no device is checked.
    /// </summary>
    private readonly string _default;

    public DeviceSelectionEditor():this(StringTable.GetString2(908968801))
    {
    }

    internal DeviceSelectionEditor(string defValue)
    {
        _default = defValue;
    }

    protected override string GetDeviceQueryFormat()
    {
        return StringTable.GetString2(908977586);
    }

    protected string GetLabelFormat()
    {
        return StringTable.GetString2(908977913);
    }

    private bool _editorVisible;
    private PropBag _propBag;
    private int _prevIndex;
    private int _uncheckedIndex;
    private TTableData _tableData;
    private PropertySpecDescriptor _prevPspecDesc;

    [RefreshProperties(RefreshProperties.All)]
    public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
    {
        IWindowsFormsEditorService svc = (IWindowsFormsEditorService)provider.GetService(typeof(IWindowsFormsEditorService));

        _propBag = (PropBag)context.Instance;
        _prevPspecDesc = (PropertySpecDescriptor)context.PropertyDescriptor;

        _prevIndex = (int)_propBag.PropertySpecList.First().Value;

        if (svc != null)
        {
            CheckedListBox clb = new CheckedListBox();

            // Tag carries the maximum number of checked items. A SelectCount of zero or less
            // becomes short.MaxValue, which in effect means no limit.
            if (_prevPspecDesc.pSpec.ExtEditorData.SelectCount > 0)
                clb.Tag = _prevPspecDesc.pSpec.ExtEditorData.SelectCount;
            else
                clb.Tag = short.MaxValue;
            clb.CheckOnClick = true;
            clb.ItemCheck += clb_ItemCheck;
            clb.SelectedValueChanged += clb_SelectedValueChanged;

            _tableData = _propBag.AdditionlData;

            string str = string.Format(@"SELECT {0} FROM {1} WHERE {2}={3}",
                                       _prevPspecDesc.pSpec.Id, _tableData.tableName, _tableData.keyFieldName,
                                       _tableData.keyValuesList[0]);

            var arrayValue = DBMgr.GetSingleValuesArray(_propBag.DBCommand, str);

            // A non-null current value selects the device query, formatted with panel id, key,
            // panel id and that value. A null one selects the label query with only panel id and
            // key.
            string strQuery = arrayValue[0] != DBNull.Value
                              ? string.Format(GetDeviceQueryFormat(), _propBag.PanelID, _tableData.keyValuesList[0], _propBag.PanelID, (int)arrayValue[0])
                              : string.Format(GetLabelFormat(), _propBag.PanelID, _tableData.keyValuesList[0]);

            List<object[]> objArray = DBMgr.GetArray(_propBag.DBCommand, strQuery);
            foreach (object[] subArr in objArray)
            {
                // Each result row is read as index, a second integer and display text, in columns
                // 0, 1 and 2.
                string value1 = subArr[2].ToString();
                int resKey = (int)subArr[0];

                UIDeviceData ud = new UIDeviceData(resKey, (int)subArr[1], value1);
                var chkitem = clb.Items.Add(ud);

                if (arrayValue != null)
                    if (value != null && !value.ToString().Equals(String.Empty))
                        for (int selectIndex = 0; selectIndex < arrayValue.Count; selectIndex++)
                        {
                            if (arrayValue[0] != DBNull.Value && (int)arrayValue[0] == ud.Index)
                                clb.SetItemCheckState(chkitem, CheckState.Checked);
                        }
            }
            // Blocks until the dropdown closes; the handlers below run while it is open.
            svc.DropDownControl(clb);
            var deviceasd = new DeviceDataCollection();

            var count = clb.CheckedItems.Count;
            for (int i = 0; i < clb.Items.Count; i++)
            {
                if ((clb.GetItemCheckState(i) == CheckState.Checked))
                {
                    var emailTableEntry = clb.Items[i] as UIDeviceData;
                    deviceasd.Add(emailTableEntry);
                }
            }

            // If the user never changed the selection, the original value is returned and no
            // update is issued.
            if (!_editorVisible) return value;
            value = deviceasd;

            _editorVisible = false;

            foreach (long keyValue in _propBag.AdditionlData.keyValuesList)
            {
                int keyTableValue = (int)keyValue;
                // Only the first checked item is persisted, even when the limit allows several,
                // and the same value goes to every key row.
                var updateStr = deviceasd.Count > 0 ? deviceasd[0].Index.ToString() : (_default);

                string query = string.Format(StringTable.GetString2(908977721),
                                             _tableData.tableName, _prevPspecDesc.pSpec.Id, updateStr,
                                             _tableData.keyFieldName, keyTableValue);

                DBMgr.ModifyData(_propBag.DBCommand, query);
            }
        }
        return value;
    }

    private void clb_SelectedValueChanged(object sender, EventArgs e)
    {
        _editorVisible = true;
    }

    private void clb_ItemCheck(object sender, ItemCheckEventArgs e)
    {
        var clb = sender as CheckedListBox;

        // With a limit of one, checking an item unchecks all the others, so the list acts as a
        // single choice.
        if (Convert.ToInt32(clb.Tag) == 1 && e.NewValue == CheckState.Checked)
        {
            for (int i = 0; i < clb.Items.Count; i++)
            {
                if (e.Index != i)
                    clb.SetItemChecked(i, false);
            }
        }

        // During ItemCheck, CheckedItems still reflects the state before this change. With a limit
        // of 3 and three items checked, checking a fourth shows the message and the new check is
        // reverted to unchecked.
        if (clb.CheckedItems.Count >= Convert.ToInt32(clb.Tag))
        {
            if (e.NewValue == CheckState.Checked)
            {
                MessageBox.Show(string.Format(CultureResources.GetString(@"Configereze_Just_{0}_Emails_Allowed"), Convert.ToInt32(clb.Tag)));
            }
            e.NewValue = CheckState.Unchecked;
        }

        if ((int)e.NewValue == (int)CheckState.Unchecked)
        {
            var ud = clb.Items[e.Index] as UIDeviceData;
            _uncheckedIndex = ud != null ? ud.Index : 0;
        }

    }
}
#endregion
