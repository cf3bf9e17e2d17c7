// The drop-down pick-list editors IocExtensions registers and EditorTypeProvider/DgpPropertyGridController name (KeyValueTypeEditor,
// DbBackedValueEditor, DropDownValueEditor2, DropDownEditor), written from their names on one shared base.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing.Design;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using ZalvaRel.Configuration;
using ZalvaRel.Extensions;

/// <summary>
/// Drop-down editor that lists key/label pairs and returns the key of the one picked.
/// </summary>
internal abstract class PickListEditorBase : UITypeEditorDisplay
{
    public override bool GetPaintValueSupported(ITypeDescriptorContext context)
    {
        return false;
    }

    public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
    {
        if (context == null)
            return UITypeEditorEditStyle.None;
        return UITypeEditorEditStyle.DropDown;
    }

    [RefreshProperties(RefreshProperties.All)]
    public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
    {
        if (context == null || provider == null || context.Instance == null)
        {
            return base.EditValue(provider, value);
        }

        var editorService = (IWindowsFormsEditorService)provider.GetService(typeof(IWindowsFormsEditorService));
        if (editorService == null)
        {
            return value;
        }

        var items = new List<KeyValuePair<object, string>>(this.GetItems(context));
        using (var list = new ListBox())
        {
            list.BorderStyle = BorderStyle.None;
            list.IntegralHeight = false;
            list.Height = Math.Min(items.Count, 12) * list.ItemHeight + 4;
            foreach (var item in items)
            {
                list.Items.Add(item.Value);
                // The current value's entry is preselected; values compare as text so a stored
                // number matches an integer key.
                if (value != null && item.Key != null && Convert.ToString(item.Key) == Convert.ToString(value))
                {
                    list.SelectedIndex = list.Items.Count - 1;
                }
            }
            list.Click += (sender, e) => editorService.CloseDropDown();
            editorService.DropDownControl(list);

            // Closing the list without a pick keeps the value.
            if (list.SelectedIndex >= 0)
            {
                value = items[list.SelectedIndex].Key;
            }
        }
        return value;
    }

    /// <summary>
    /// The pairs to offer, in display order.
    /// </summary>
    protected abstract IEnumerable<KeyValuePair<object, string>> GetItems(ITypeDescriptorContext context);

    protected static PropertySpec GetSpec(ITypeDescriptorContext context)
    {
        return ((PropertySpecDescriptor)context.PropertyDescriptor).pSpec;
    }
}

/// <summary>
/// Key/value pick list: the property definition's device entries, keyed by index and shown by name.
/// </summary>
internal sealed class KeyValueTypeEditor : PickListEditorBase
{
    protected override IEnumerable<KeyValuePair<object, string>> GetItems(ITypeDescriptorContext context)
    {
        foreach (UIDeviceData device in GetSpec(context).AllValues)
        {
            yield return new KeyValuePair<object, string>(device.Index, device.Name);
        }
    }
}

/// <summary>
/// Pick list read from the database: the property's own read query, run for the panel, gives the
/// key (first column) and label (second column) of each row.
/// </summary>
internal sealed class DbBackedValueEditor : PickListEditorBase
{
    protected override IEnumerable<KeyValuePair<object, string>> GetItems(ITypeDescriptorContext context)
    {
        var bag = (PropBag)context.Instance;
        var spec = GetSpec(context);
        var result = new List<KeyValuePair<object, string>>();
        // A property without a read query has nothing to list.
        if (string.IsNullOrEmpty(spec.ReadSQL))
        {
            return result;
        }

        IDbCommand command = bag.DBCommand;
        command.Parameters.Clear();
        command.CommandText = spec.ReadSQL;
        command.AddParameter("@PanelID", DbType.Int32).Value = bag.PanelID;
        using (var reader = command.ExecuteReader())
        {
            while (reader.Read())
            {
                string label = reader.FieldCount > 1 ? Convert.ToString(reader.GetValue(1)) : Convert.ToString(reader.GetValue(0));
                result.Add(new KeyValuePair<object, string>(reader.GetValue(0), label));
            }
        }
        return result;
    }
}

/// <summary>
/// Drop-down list of the property's standard values, as its type converter gives them.
/// </summary>
internal sealed class DropDownValueEditor2 : PickListEditorBase
{
    protected override IEnumerable<KeyValuePair<object, string>> GetItems(ITypeDescriptorContext context)
    {
        TypeConverter converter = context.PropertyDescriptor.Converter;
        if (converter == null || !converter.GetStandardValuesSupported(context))
        {
            yield break;
        }
        foreach (object standard in (IEnumerable)converter.GetStandardValues(context))
        {
            yield return new KeyValuePair<object, string>(standard, converter.ConvertToString(context, standard));
        }
    }
}

/// <summary>
/// Drop-down list of the members of the property's defined type (an enum the type maker names).
/// </summary>
internal sealed class DropDownEditor : PickListEditorBase
{
    protected override IEnumerable<KeyValuePair<object, string>> GetItems(ITypeDescriptorContext context)
    {
        var bag = (PropBag)context.Instance;
        Type type = bag.TypeMaker.GetDefType(GetSpec(context).TypeName ?? string.Empty);
        if (type == null || !type.IsEnum)
        {
            yield break;
        }
        foreach (object member in Enum.GetValues(type))
        {
            yield return new KeyValuePair<object, string>(member, member.ToString());
        }
    }
}
