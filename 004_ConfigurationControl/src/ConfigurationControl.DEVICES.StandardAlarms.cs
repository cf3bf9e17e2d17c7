/*
 * Gives a property grid a modal editor that lets the user pick up to two records of the panel. It
 * also converts raw query rows into the same DeviceDataCollection that the editor returns.
 * EditValue reads the records through DeviceQueryIterator, keys them by card number and preselects
 * the current values in PeriodSelectDialog. On OK it builds a new collection from the chosen ids.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Drawing.Design;
using System.Linq;
using System.Windows.Forms;
using BraleNix.Config;
using UdPluginApi;
using ZalvaRel.Configuration;

/// <summary>Editor that picks up to two records for a device property</summary>
internal sealed partial class DevicePairEditor : UITypeEditorDisplay
{
    public override bool GetPaintValueSupported(ITypeDescriptorContext context)
    {
        return false;
    }
    
    public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
    {
        // Without a context the grid shows no edit button.
        if (context == null) return UITypeEditorEditStyle.None;

        return UITypeEditorEditStyle.Modal;
    }

    [RefreshProperties(RefreshProperties.All)]
    public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
    {
        // A missing context, provider or instance falls back to the base editor.
        if (context == null || provider == null || context.Instance == null)
            return base.EditValue(provider, value);

        var propBag = (PropBag)context.Instance;
        var data = propBag.AdditionlData;
        var pspecdes = (PropertySpecDescriptor)context.PropertyDescriptor;
        var pSpec = pspecdes.pSpec;

        // ToDictionary throws if two records share a card number.
        var bankDict = GetBanks(propBag.DBCommand, propBag.PanelID).ToDictionary(x => x.GetStdCardNumber());
        // With no records the dialog is not shown and the value stays as it was.
        if (bankDict.Count <= 0) return value;
        
        var st = value as DeviceDataCollection;
        using (var frm = new PeriodSelectDialog(bankDict))
        {
            if (st != null)
            {
                // Only the first two items of an existing value are preselected.
                if (st.Count >= 1) frm.SetFirstId(st[0].Index);
                if (st.Count >= 2) frm.SetSecondId(st[1].Index);
            }
            // The ADDITIONALCARDS attribute of the property spec decides whether the second choice
            // is disabled.
            var add = Convert.ToBoolean(pSpec.GetAttribute(MarkersConsts.ADDITIONALCARDS));
            frm.SetSecondDisabled(add);
            // A cancelled dialog returns the original value unchanged.
            if (frm.ShowDialog() == DialogResult.OK)
            {
                var devices = new DeviceDataCollection();

                var firstLocalStandardBank = frm.GetFirstId();
                if (firstLocalStandardBank != null)
                {
                    var bank = bankDict[firstLocalStandardBank.Value];

                    devices.Add(new UIDeviceData(bank.GetStdPointPropLine(), bank.GetStdCardLine(), bank.GetStdCardName()));
                }

                // The same variable is reused for the second choice; each chosen id must be a key
                // of bankDict.
                firstLocalStandardBank = frm.GetSecondId();
                if (firstLocalStandardBank != null)
                {
                    var bank = bankDict[firstLocalStandardBank.Value];

                    devices.Add(new UIDeviceData(bank.GetStdPointPropLine(), bank.GetStdCardLine(), bank.GetStdCardName()));
                }
                value = devices;
            }
        }
        return value;
    }

    private System.Collections.Generic.IEnumerable<AdditionalRecord> GetBanks(IDbCommand pComm, int pPanelId)
    {
        return new DeviceQueryIterator(pComm, pPanelId);
    }

    public override object ToDisplayValue(System.Collections.Generic.List<object[]> objRaw, TypeMaker tm)
    {
        var standardBanks = new DeviceDataCollection();

        for (var r = 0; r < objRaw.Count; r++)
        {
            // Reading stops at the first row whose column 0 is DBNull; column 1 is passed first
            // and column 0 second to UIDeviceData.
            if (objRaw[r][0] is DBNull) break;
            standardBanks.Add(new UIDeviceData(Convert.ToInt32(objRaw[r][1]), Convert.ToInt32(objRaw[r][0]), objRaw[r][2].ToString()));
        }
        return standardBanks;
    }
}
