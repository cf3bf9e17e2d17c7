/*
 * Holds three unrelated property-grid helpers: a modal editor that opens DefinitionEditorForm for
 * the selected property, a host-name validator, and a lookup between devices and their localized
 * display names. The editor reads its object id and database connection from the PropBag behind
 * the grid row. It signals changes only through the bag's callback.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.ComponentModel;
using System.Drawing.Design;
using System.Linq;
using ZalvaRel;
using ZalvaRel.Configuration;
using BraleNix.Utilities;
using System.Windows.Forms;
using BraleNix.Config;
using System.Data;
using System.Collections;
using Newtonsoft.Json;

internal class TableEditorDisplay : UITypeEditorDisplay
{
    public override bool GetPaintValueSupported(ITypeDescriptorContext context)
    {
        return false;
    }

    /// <summary>
    /// Without a context, the grid shows no edit button.
    /// </summary>
    public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
    {
        if (context == null)
            return UITypeEditorEditStyle.None;
        return UITypeEditorEditStyle.Modal;
    }

    /// <summary>
    /// Needs context.Instance to be a PropBag and the descriptor to be a PropertySpecDescriptor;
    /// other types throw on the casts below.
    /// </summary>
    [RefreshProperties(RefreshProperties.All)]
    public override object EditValue(
        ITypeDescriptorContext context,
        IServiceProvider provider, object value)
    {
        //invoke out parameter form editor
        if ((context == null) || (provider == null) || (context.Instance == null))
            return base.EditValue(provider, value);

        PropBag propBag = (PropBag)context.Instance;
        TTableData DBLocation = propBag.AdditionlData;
        PropertySpecDescriptor ps = (PropertySpecDescriptor)context.PropertyDescriptor;

        //From TTableData Data index only first for Attribution
        int objId = (int)DBLocation.keyValuesList[0];
        var propId = Convert.ToInt32(ps.GetPropId);
        using (DefinitionEditorForm arPress = new DefinitionEditorForm(objId, propId, propBag.DBCommand.Connection, propBag.TypeMaker))
        {
            // Only OK and Ignore run the bag's mOnServiceFun callback, and the returned value is
            // always the one passed in.
            switch (arPress.ShowDialog())
            {
                case DialogResult.OK:
                case DialogResult.Ignore:
                    propBag.mOnServiceFun.Invoke();
                    break;
            }
        }
        return value;
    }
}

/// <summary>
/// Property Converter for Validate host name or IPv4 address
/// </summary>
internal class HostNameValidator : StringConverterValidate
{
    public HostNameValidator()
    {

    }

    /// <summary>
    /// Empty text passes and anything over 32 characters fails. Otherwise DNS names and IPv4 pass
    /// while IPv6 and unrecognized text fail, so "host-1" passes and "::1" fails.
    /// </summary>
    public override bool Validate(PropBag propBag, string val)
    {
        if (val.Length > 32)
            return false;
        else if (val.Length == 0)
            return true;

        var Valid = Uri.CheckHostName(val);

        if (Valid == UriHostNameType.Unknown || Valid == UriHostNameType.IPv6)
            return false;
        else
            return true;
    }
}

//display names of the selectable devices
internal class DeviceCatalog
{
    public DeviceCatalog()
    {
    }

    //display name per device
    private static IDictionary<ATSDevices, string> display = new Dictionary<ATSDevices, string>
    {
        {ATSDevices.DevA, CultureResources.GetString("ArResume_DevType_1")},
        {ATSDevices.DevX, CultureResources.GetString("ArResume_DevType_2")},
        {ATSDevices.DevB, CultureResources.GetString("ArResume_DevType_3")},
        {ATSDevices.DevAA_1, CultureResources.GetString("ArResume_DevType_4")},
        {ATSDevices.DevAA_2, CultureResources.GetString("ArResume_DevType_5")},
        {ATSDevices.DevAA_3, CultureResources.GetString("ArResume_DevType_6")}
    };

    //device whose display name matches the value
    public static ATSDevices? FindDevice(string value)
    {
        //set value as Nullable<ATSDevices>
        var resale = display
            .Where(pair => pair.Value == value)
            .Select(pair => (ATSDevices?)pair.Key)
            .SingleOrDefault();
        // Null when no name matches; SingleOrDefault throws if two devices share a display name.
        return resale;
    }

    /// <summary>
    /// A null device gives an empty string, but a device missing from the table gives null, because
    /// TryGetValue overwrites resale.
    /// </summary>
    public static string GetDeviceName(ATSDevices? value)
    {
        //set resale as string
        string resale = string.Empty;
        if (value.HasValue)
        {
            //display value set resale
            display.TryGetValue(value.Value, out resale);
        }
        return resale;
    }

    /// <summary>
    /// Sorted by numeric enum value, not by insertion order.
    /// </summary>
    public static List<string> GetDeviceNames()
    {
        return display
            .OrderBy(pair => (int)pair.Key)
            .Select(pair => pair.Value)
            .ToList();
    }
}
