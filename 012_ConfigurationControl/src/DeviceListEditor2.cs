/*
 * Property-grid editor that lets the user pick an ordered group of devices for one ALTERNATIVE_PTZ
 * key and stores that group. EditValue loads every DEVICE row of the bag's panel and the current
 * group, and shows them in a DeviceSelectionForm limited by the spec's SelectCount. On OK it
 * replaces the stored group through SavePtzGroup. ToDisplayValue turns query rows into a
 * DeviceDataCollection for display.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing.Design;
using System.Windows.Forms;
using ZalvaRel.Configuration;

internal sealed class DeviceListEditor2 : UITypeEditorDisplay
{
    public override void PaintValue(PaintValueEventArgs e)
    {
    }

    public override bool GetPaintValueSupported(ITypeDescriptorContext context)
    {
        return false;
    }

    public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
    {
        if (context != null)
        {
            return UITypeEditorEditStyle.Modal;
        }
        return UITypeEditorEditStyle.None;
    }

    [RefreshProperties(RefreshProperties.All)]
    public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
    {
        if (context == null || provider == null || context.Instance == null)
        {
            return base.EditValue(provider, value);
        }
        PropBag propBag = (PropBag)context.Instance;
        PropertySpecDescriptor propertySpecDescriptor = (PropertySpecDescriptor)context.PropertyDescriptor;
        List<UIDeviceData> uIDeviceDataList = GetDeviceList(propBag.PanelID, propBag.DBCommand);
        // The PTZ key is the first key value of the bag's table data and must be a boxed int.
        List<int> list = GetPtzGroup((int)propBag.AdditionlData.keyValuesList[0], propBag.DBCommand);
        DeviceSelectionForm selectionForm = new DeviceSelectionForm(uIDeviceDataList, list, propertySpecDescriptor.pSpec.ExtEditorData.SelectCount);
        selectionForm.StartPosition = FormStartPosition.CenterParent;
        // Only OK writes to the database and changes the returned value; any other result returns
        // the incoming value untouched.
        if (selectionForm.ShowDialog() == DialogResult.OK)
        {
            SavePtzGroup((int)propBag.AdditionlData.keyValuesList[0], selectionForm.GetSelectedIds(), propBag.DBCommand);
            value = 5;
        }
        return value;
    }

    private List<UIDeviceData> GetDeviceList(int panelId, IDbCommand dbCommand)
    {
        List<UIDeviceData> list = new List<UIDeviceData>();
        string command = string.Format("Select * from DEVICE where PANEL_ID={0}", panelId);
        foreach (object[] item in DBMgr.GetArray(dbCommand, command))
        {
            // Each DEVICE row must hold ints in its first two columns and a string in its third,
            // or the casts throw.
            UIDeviceData val = new UIDeviceData((int)item[0], (int)item[1], (string)item[2]);
            list.Add(val);
        }
        return list;
    }

    private List<int> GetPtzGroup(int ptzId, IDbCommand dbCommand)
    {
        List<int> group = new List<int>();
        string command = string.Format("Select * from ALTERNATIVE_PTZ where PTZ_ID={0}", ptzId);
        List<object[]> rows = DBMgr.GetArray(dbCommand, command);
        // Rows are ordered by their second column through Sorten, and the first column of each is
        // collected.
        rows.Sort(new Comparison<object[]>(Sorten));
        foreach (object[] row in rows)
        {
            group.Add((int)row[0]);
        }
        return group;
    }

    private static int Sorten(object[] fv, object[] sv)
    {
        if ((int)fv[1] == (int)sv[1])
        {
            return 0;
        }
        if ((int)fv[1] > (int)sv[1])
        {
            return 1;
        }
        return -1;
    }

    /// <summary>
    /// Replaces the group by deleting every row for the key and inserting one per selected id,
    /// numbered from 1 in list order: ids [7, 3] become ORDER_NUM 1 for 7 and 2 for 3; an empty
    /// list leaves no rows.
    /// </summary>
    private void SavePtzGroup(int ptzId, List<int> selected, IDbCommand dbCommand)
    {
        string command = string.Format("DELETE FROM ALTERNATIVE_PTZ WHERE PTZ_ID={0}", ptzId);
        DBMgr.ModifyData(dbCommand, command);
        int order = 1;
        foreach (int deviceId in selected)
        {
            command = string.Format("INSERT INTO ALTERNATIVE_PTZ (PTZ_ID,ORDER_NUM,DEVICE_ID) VALUES ({0}, {1}, {2})", ptzId, order, deviceId);
            DBMgr.ModifyData(dbCommand, command);
            order++;
        }
    }

    public override object ToDisplayValue(List<object[]> rows, TypeMaker typeMaker)
    {
        DeviceDataCollection deviceDataCollection = new DeviceDataCollection();
        for (int i = 0; i < rows.Count; i++)
        {
            // Reading stops at the first row whose first column is DBNull, so later rows are not
            // shown.
            if (rows[i][0] is DBNull)
            {
                break;
            }
            // The second column is passed as the first argument and the first column as the
            // second.
            UIDeviceData val = new UIDeviceData(Convert.ToInt32(rows[i][1]), Convert.ToInt32(rows[i][0]), rows[i][2].ToString());
            deviceDataCollection.Add(val);
        }
        return deviceDataCollection;
    }
}
