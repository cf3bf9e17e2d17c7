/*
 * Property-grid editors for zone words and wireless settings, plus two AlarmKeyEditor subclasses
 * that set selection limits and labels. ZoneWordEditor opens a modal base-word editor for the
 * selected keys, saves the result for each key, and merges rows into summary text in
 * ToDisplayValue. WirelessSettingsEditor builds the field/value item for the edited sensor and
 * opens WirelessSettingsDialog, returning its display text on OK.
 */
using System;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using System.Xml.Serialization;
using System.ComponentModel;
using System.Data;
using System.Collections.Generic;
using Common = ZalvaRel.Configuration;
using Classic.Config;
using System.Data.Common;
using System.Drawing.Design;
using System.Collections;
using System.Text;
using Classic.Utilities;
using UdPluginApi;
using Classic.Utilities.Configuration;

/// <summary>
/// Modal editor whose value is the result text of the base-word zone editor.
/// </summary>
internal sealed class ZoneWordEditor : Common.UITypeEditorDisplay
{
    IWindowsFormsEditorService mEditorSvc;

    public ZoneWordEditor() { }

    public override bool GetPaintValueSupported(ITypeDescriptorContext context)
    {
        return false;
    }

    public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
    {
        if (context != null)
            return UITypeEditorEditStyle.Modal;
        else
            return UITypeEditorEditStyle.None;
    }

    [RefreshPropertiesAttribute(RefreshProperties.All)]
    public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
    {
        // Without a context, provider or instance, the base editor handles the value.
        if (context == null || provider == null || context.Instance == null)
            return base.EditValue(provider, value);

        mEditorSvc = (IWindowsFormsEditorService)provider.GetService(typeof(IWindowsFormsEditorService));

        Common.PropBag objectPropertyBag = (Common.PropBag)(context.Instance);
        Common.TTableData extraData = objectPropertyBag.AdditionlData;
        Common.PropertySpecDescriptor valueBG = (ZalvaRel.Configuration.PropertySpecDescriptor)context.PropertyDescriptor;

        // With no editor service available, no dialog is shown and the value is returned
        // unchanged.
        if (mEditorSvc != null)
        {
            var list = new Classic.Utilities.Common.BaseWordSelector().GetBaseWords(objectPropertyBag.DBCommand, objectPropertyBag.PanelID);
            Classic.ConfigurationControl.Classic.Editor.BaseWordZoneEditor editor = new Classic.ConfigurationControl.Classic.Editor.BaseWordZoneEditor(list, extraData.keyValuesList, objectPropertyBag.PanelID, objectPropertyBag.DBCommand, mEditorSvc);

            if (editor.ShowDialog() != DialogResult.OK)
            {
                return value;
            }

            // The same words are saved once for every key in keyValuesList, so a multi-selection
            // is updated together; the value changes only if the editor reports a change.
            if (editor.ChangedValue)
            {
                foreach (long mod_id in extraData.keyValuesList)
                {
                    object item_id = mod_id;
                    editor.SaveData(objectPropertyBag.DBCommand, Convert.ToInt32(item_id));
                }

                value = editor.ResultText;
            }
        }

        return value;
    }

    /// <summary>
    /// The first value fills a slot, and a later different value blanks it for good. Rows "A" and
    /// "A" give "A"; rows "A", "B" and "A" give an empty slot.
    /// </summary>
    private void CheckBrushEquality(string[] list, object n, int i)
    {
        if (list[i] == null)
        {
            list[i] = n.ToString();
            return;
        }

        if (list[i].ToString() != n.ToString())
        {
            list[i] = string.Empty;
        }
    }

    /// <summary>
    /// Only the first eight columns count, and they are printed as four pairs, with "&lt;&gt;" in
    /// the second slot of a pair hidden. Slots "5", "&lt;&gt;", "7", "2" and nulls give "5  7 2";
    /// only the ends are trimmed, and an empty list gives "".
    /// </summary>
    public override object ToDisplayValue(List<object[]> list, Common.TypeMaker tpMaker)
    {
        int ix;

        StringBuilder ans = new StringBuilder();
        string[] brushesList = new string[8];

        foreach (object[] item in list)
        {
            for (ix = 0; ix < item.Length; ix++)
            {
                if (ix > 7)
                    break;

                CheckBrushEquality(brushesList, item[ix], ix);
            }
        }

        for (int i = 0; i < 4; i++)
        {
            ans.Append(brushesList[2 * i]);
            ans.Append(' ');
            ans.Append(brushesList[2 * i + 1] == "<>" ? string.Empty : brushesList[2 * i + 1]);
            ans.Append(' ');
        }

        return ans.ToString().Trim();
    }
}

/// <summary>
/// Allows up to 255 selections, shown 24 per row, with base words that cannot be edited.
/// </summary>
internal sealed class SensorZoneDefaults : AlarmKeyEditor
{
    public SensorZoneDefaults() { }

    protected override void ApplyDefaultSettings(Common.TTableData extraData, IDbCommand dbComm)
    {
        maxSelectableItem = 255;
        itemsInArow = 24;
        szLblSelect = CultureResources.GetString("STR858") + "=";
        strLblWillBeSelected = CultureResources.GetString("STR1731");
        editableBaseWords = false;
    }
}

internal sealed class ZoneRangeSettings : AlarmKeyEditor
{
    public ZoneRangeSettings() { }

    /// <summary>
    /// The model number is looked up by key field. For an unknown field, or when no row is found,
    /// the key itself is used. With no key list, firstSelectableItem and itemsInArow keep their
    /// previous values.
    /// </summary>
    protected override void LoadZoneSettings(Common.TTableData extraData, IDbCommand dbComm)
    {
        if (extraData.keyValuesList != null)
        {
            int mod = (int)extraData.keyValuesList[0];
            switch (extraData.keyFieldName)
            {
                case "SgnsID":
                    {
                        string szSQLTxt = string.Format("SELECT ModelID FROM SignallerInfo WHERE SgnsID = {0}",
                            (int)extraData.keyValuesList[0]);

                        ArrayList arr = Common.DBMgr.GetSingleValuesArray(dbComm, szSQLTxt);

                        if (arr.Count > 0)
                            mod = (int)arr[0];
                    }

                    break;

                case "TelIvacID":
                    {
                        string szSQLTxt = string.Format("SELECT ModelID FROM TelIvacInfo WHERE TelIvacID = {0}",
                            (int)extraData.keyValuesList[0]);
                        ArrayList arr = Common.DBMgr.GetSingleValuesArray(dbComm, szSQLTxt);

                        if (arr.Count > 0)
                            mod = (int)arr[0];
                    }

                    break;

                case "KPID":
                    {
                        string szSQLTxt = string.Format("SELECT ModID FROM KeyPads WHERE KPID = {0}",
                            (int)extraData.keyValuesList[0]);

                        ArrayList arr = Common.DBMgr.GetSingleValuesArray(dbComm, szSQLTxt);

                        if (arr.Count > 0)
                            mod = (int)arr[0];
                    }
                    break;
            }

            // Model 2 gives a first selectable item of 2*16+1 = 33 and itemsInArow of (2+1)*16 =
            // 48.
            firstSelectableItem = mod * 16 + 1;
            itemsInArow = (mod + 1) * 16;
        }

        maxSelectableItem = 0;

        szLblSelect = CultureResources.GetString("STR856") + "=";
        strLblWillBeSelected = CultureResources.GetString("STR1731");

        editableBaseWords = true;
    }
}

/// <summary>
/// Opens WirelessSettingsDialog on the SensorItemData row identified by the grid's key and property
/// id.
/// </summary>
internal sealed class WirelessSettingsEditor : Common.UITypeEditorDisplay
{
    public WirelessSettingsEditor() { }

    public override bool GetPaintValueSupported(ITypeDescriptorContext context)
    {
        return false;
    }

    public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
    {
        if (context != null)
            return UITypeEditorEditStyle.Modal;
        else
            return UITypeEditorEditStyle.None;
    }

    [RefreshPropertiesAttribute(RefreshProperties.All)]
    public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
    {
        if (context == null || provider == null || context.Instance == null)
            return base.EditValue(provider, value);

        ZalvaRel.Configuration.PropBag objectPropertyBag = (ZalvaRel.Configuration.PropBag)(context.Instance);
        Common.TTableData extraData = objectPropertyBag.AdditionlData;
        ZalvaRel.Configuration.PropertySpecDescriptor valueBG = (ZalvaRel.Configuration.PropertySpecDescriptor)context.PropertyDescriptor;

        Dictionary<string, int> dataItem = new Dictionary<string, int>();
        // WirelessSettingsDialog reads SeSnsrNo from this dictionary when it loads, so one of the
        // two field names must be SeSnsrNo. Identical key and selected field names make Add throw
        // ArgumentException.
        dataItem.Add(extraData.keyFieldName, (int)extraData.keyValuesList[0]);
        dataItem.Add(extraData.selectedFieldName, Convert.ToInt32(valueBG.GetPropId));

        WirelessSettingsDialog si = new WirelessSettingsDialog(dataItem, "SensorItemData", objectPropertyBag.DBCommand, objectPropertyBag.TypeMaker, objectPropertyBag.mOnServiceFun);
        si.StartPosition = FormStartPosition.CenterParent;

        // Only OK replaces the value; any other result returns the original value.
        if (si.ShowDialog() == DialogResult.OK)
        {
            value = si.GetDisplayText();
        }

        return value;
    }
}
