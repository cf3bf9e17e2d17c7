// The drop-down pick-list editors IocExtensions registers and EditorTypeProvider/DgpPropertyGridController name (KeyValueTypeEditor,
// DbBackedValueEditor, DropDownValueEditor2, DropDownEditor), written from their names on the drop-down bases of EditorBases.cs.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Windows.Forms;
using ZalvaRel.Configuration;
using ZalvaRel.Extensions;

/// <summary>
/// Drop-down list of key/label pairs; the value is the key of the one picked.
/// </summary>
internal abstract class PickListEditorBase : DropDownEditorBase<ListBox>
{
    protected override ListBox CreateControl(ITypeDescriptorContext context, object value)
    {
        ListBox listBox = new ListBox();
        listBox.Height = 200;
        listBox.DisplayMember = "Value";
        foreach (KeyValuePair<object, string> pair in GetPairs(context))
        {
            int index = listBox.Items.Add(pair);
            // Values compare as text, so a stored number matches an integer key.
            if (value != null && !(value is DBNull) && Convert.ToString(pair.Key) == value.ToString())
                listBox.SelectedIndex = index;
        }
        // A click picks the item and closes the drop-down.
        listBox.Click += (sender, e) => EditorService.CloseDropDown();
        return listBox;
    }

    protected override object ReadValue(ListBox control, object value)
    {
        // Closing the list without a pick keeps the value.
        return control.SelectedIndex >= 0 ? ((KeyValuePair<object, string>)control.SelectedItem).Key : value;
    }

    /// <summary>
    /// The pairs to offer, in display order.
    /// </summary>
    protected abstract IEnumerable<KeyValuePair<object, string>> GetPairs(ITypeDescriptorContext context);
}

/// <summary>
/// Key/value pick list: the property definition's entries, keyed by index and shown by name.
/// </summary>
internal sealed class KeyValueTypeEditor : SelectorEditorBase
{
}

/// <summary>
/// Pick list read from the database: the property's own read query, run for the panel (@PanelID),
/// gives the key (first column) and label (second column) of each row.
/// </summary>
internal sealed class DbBackedValueEditor : PickListEditorBase
{
    protected override IEnumerable<KeyValuePair<object, string>> GetPairs(ITypeDescriptorContext context)
    {
        var result = new List<KeyValuePair<object, string>>();
        PropBag bag = context.Instance as PropBag;
        PropertySpecDescriptor descriptor = context.PropertyDescriptor as PropertySpecDescriptor;
        // Outside a property bag, or for a property without a read query, there is nothing to list.
        if (bag == null || descriptor == null || string.IsNullOrEmpty(descriptor.pSpec.ReadSQL))
            return result;

        IDbCommand command = bag.DBCommand;
        command.Parameters.Clear();
        command.CommandText = descriptor.pSpec.ReadSQL;
        command.AddParameter("@PanelID", DbType.Int32).Value = bag.PanelID;
        using (IDataReader reader = command.ExecuteReader())
        {
            while (reader.Read())
            {
                object label = reader.FieldCount > 1 ? reader.GetValue(1) : reader.GetValue(0);
                result.Add(new KeyValuePair<object, string>(reader.GetValue(0), Convert.ToString(label)));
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
    protected override IEnumerable<KeyValuePair<object, string>> GetPairs(ITypeDescriptorContext context)
    {
        TypeConverter converter = context.PropertyDescriptor != null ? context.PropertyDescriptor.Converter : null;
        if (converter == null || !converter.GetStandardValuesSupported(context))
            yield break;
        foreach (object standard in (IEnumerable)converter.GetStandardValues(context))
            yield return new KeyValuePair<object, string>(standard, converter.ConvertToString(context, standard));
    }
}

/// <summary>
/// Drop-down list of the members of the property's defined type (the enum the type maker names).
/// </summary>
internal sealed class DropDownEditor : PickListEditorBase
{
    protected override IEnumerable<KeyValuePair<object, string>> GetPairs(ITypeDescriptorContext context)
    {
        PropBag bag = context.Instance as PropBag;
        PropertySpecDescriptor descriptor = context.PropertyDescriptor as PropertySpecDescriptor;
        Type type = bag != null && descriptor != null ? bag.TypeMaker.GetDefType(descriptor.pSpec.TypeName ?? string.Empty) : null;
        if (type == null || !type.IsEnum)
            yield break;
        foreach (object member in Enum.GetValues(type))
            yield return new KeyValuePair<object, string>(member, member.ToString());
    }
}
