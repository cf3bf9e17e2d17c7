using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing.Design;
using System.Linq;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using SYTELOR.Config;
using SYTELOR.Utilities;
using ZalvaRel.Configuration;

/// <summary>
/// Device Selector editor
/// </summary>
internal sealed partial class RegionEditor : UITypeEditorDisplay
{
    /// <summary>
    /// Converts between stored region values and display names, and supplies the unknown index and
    /// the default device count.
    /// </summary>
    private readonly IValueTranslator valueTranslator;

    /// <summary>
    /// Constructor
    /// </summary>
    internal RegionEditor(IValueTranslator valueTranslator)
    {
        this.valueTranslator = valueTranslator;
    }

    /// <summary>
    /// Indicates whether the UITypeEditor provides a PaintValue method.
    /// </summary>
    /// <returns>Always returns false since the types handle there own rendering</returns>
    public override bool GetPaintValueSupported(ITypeDescriptorContext context)
    {
        return false;
    }

    /// <summary>
    /// Gets the editor style to use for a given editor.
    /// </summary>
    /// <param name="context">An ITypeDescriptorContext that can be used to gain additional context information.</param>
    /// <returns>UITypeEditorEditStyle.Modal if a Context is available and EditStyle is supported else the default edit style None is returned.</returns>
    public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
    {
        // The list opens as a modal drop-down only when a context exists. Without one the grid
        // offers no editing.
        return context != null ? UITypeEditorEditStyle.Modal : UITypeEditorEditStyle.None;
    }

    /// <summary>
    /// Values the edit value.
    /// </summary>
    /// <param name="context">The context.</param>
    /// <param name="provider">The provider.</param>
    /// <param name="value">The value.</param>
    /// <returns></returns>
    [RefreshProperties(RefreshProperties.All)]
    public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
    {

        // normally we should not override EditValue, but for this one at limited number of supported devices
        // generatign all strings is an excessive overhead - to store only index we need to do lots of calls to
        // SetValue and  GetValue - where one edit call is much better here

        if (context == null || provider == null || context.Instance == null)
        {
            // Without a context, a provider or an instance there is no record to read or update,
            // so the base editor handles the value.
            return base.EditValue(provider, value);
        }

        IWindowsFormsEditorService windowsFormService = (IWindowsFormsEditorService)provider.GetService(typeof(IWindowsFormsEditorService));

        if (windowsFormService != null)
        {
            var spd = (PropertySpecDescriptor)context.PropertyDescriptor;
            CheckedListBox checkedList = new CheckedListBox();
            bool hasChanged = false;
            checkedList.CheckOnClick = true;
            // The flag is set through BeginInvoke so it runs after the check change has been
            // applied. DropDownControl pumps messages while the list is open, so queued actions
            // run before it returns.
            checkedList.ItemCheck += (_, __) => checkedList.BeginInvoke(new Action(() => hasChanged = true));
            checkedList.SelectedValueChanged += (_, __) => checkedList.BeginInvoke(new Action(() => hasChanged = true));

            var pb = (PropBag)context.Instance;
            var tableTable = pb.AdditionlData;
            // Stored values are one-based and device indexes are zero-based. A stored 3 becomes
            // index 2, and the update below writes index + 1 back.
            var currentIndex = Convert.ToInt32(DBMgr.GetSingleValuesArray(pb.DBCommand,
                string.Format("SELECT {0} FROM {1} WHERE {2}='{3}';",
                spd.pSpec.Id, tableTable.tableName, tableTable.keyFieldName, EscapeSqlLiteral(tableTable.keyValuesList[0])))[0]) - 1;

            var list = EnumerateDevices().ToArray();
            Array.Sort(list); // sorted them by index
            checkedList.Items.AddRange(list);
            // If no device matches the stored index, nothing is checked and the result is -1.
            int selectedIndex = Array.FindIndex(list, d => d.Index == currentIndex);
            if (selectedIndex >= 0)
            {
                checkedList.SetItemChecked(selectedIndex, true);
            }

            // Scrolls so the checked item has up to two rows above it. A selection at 5 gives a
            // top row of 3, and an unmatched -1 clamps to 0.
            checkedList.TopIndex = Math.Max(0, selectedIndex - 2);

            windowsFormService.DropDownControl(checkedList);
            if (hasChanged)
            {
                // CheckOnClick lets several items be checked, but only the first checked one is
                // used. When none is checked, the unknown region index is written.
                var uds = checkedList.CheckedIndices.Count > 0 ? list[checkedList.CheckedIndices[0]] : null;
                string newValue = uds != null ? uds.Name : CultureResources.GetString("UDS_UNKNOWN_NAME_SHORT");
                var newDevIndex = uds?.Index ?? valueTranslator.RegionIndexUnknown;
                string data = string.Format("UPDATE {0} SET {1}= {2} WHERE {3} ='{4}'",
                    tableTable.tableName, spd.pSpec.Id, (newDevIndex + 1), tableTable.keyFieldName, EscapeSqlLiteral(tableTable.keyValuesList[0]));
                DBMgr.ModifyData(pb.DBCommand, data);

                // The display name is returned, not the stored number, so the grid shows the
                // chosen name directly.
                return newValue;     // we no longer want to mimic string - always return homebaked one
            }
        }
        return value;
    }

    /// <summary>
    /// Converts to displayvalue.
    /// </summary>
    /// <param name="inlist">The inlist.</param>
    /// <returns></returns>
    public override object ToDisplayValue(List<object[]> inlist, TypeMaker temp)
    {
        // The first column of the first row holds the one-based stored value; it is shifted to a
        // zero-based index before formatting.
        return valueTranslator.FormatRegionName(Convert.ToInt32(inlist[0][0]) - 1);
    }

    /// <summary>
    /// Gets the choices.
    /// </summary>
    /// <returns>Enumerable of UIDeviceData</returns>
    private IEnumerable<UIDeviceData> EnumerateDevices()
    {
        // An empty or absent dictionary falls back to generated names 1..MaxDevicesPerU3v. Keys
        // stay one-based and become zero-based indexes below.
        IDictionary<int, string> region = valueTranslator.CombinedRegionNames ?? new Dictionary<int,string>();

        // do not have any definition for devices - generate 1..99 + UNKNOWN FOR UNKNOWN => 100
        if (!region.Any())
        {
            string name = CultureResources.GetString(CultureResources.REGION_0_NAME_SHORT);
            for (int i = 1, n = valueTranslator.MaxDevicesPerU3v; i <= n; i++)
            {
                region.Add(i, string.Format(name, i));
            }
        }

        return region.OrderBy(kv => kv.Key).Select(kv => new UIDeviceData(kv.Key - 1, kv.Key - 1, kv.Value));
    }

    private static string EscapeSqlLiteral(object value)
    {
        // Doubles single quotes so the key value stays inside its quoted SQL literal. A null value
        // becomes an empty string.
        return (Convert.ToString(value) ?? string.Empty).Replace("'", "''");
    }
}
