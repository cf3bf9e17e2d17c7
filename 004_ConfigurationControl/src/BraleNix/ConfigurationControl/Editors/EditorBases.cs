// Written: the drop-down edits shared by the property editors of AtsDeviceConfigurator's editor map (Editors/*.cs).
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing.Design;
using System.Globalization;
using System.Linq;
using System.Windows.Forms;
using System.Windows.Forms.Design;

using ZalvaRel.Configuration;
using ZalvaRel.Extensions;

/// <summary>
/// Shows a control in the property grid's drop-down and reads the new value from it once the
/// drop-down closes. Without a context or an editor service the value stays as it is.
/// </summary>
internal abstract class DropDownEditorBase<TControl> : UITypeEditorDisplay where TControl : Control
{
	/// <summary>
	/// The service of the current edit; a control closes the drop-down through it.
	/// </summary>
	protected IWindowsFormsEditorService EditorService { get; private set; }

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

	public override bool IsDropDownResizable => true;

	[RefreshProperties(RefreshProperties.All)]
	public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
	{
		EditorService = provider?.GetService(typeof(IWindowsFormsEditorService)) as IWindowsFormsEditorService;
		if (context == null || EditorService == null)
			return value;

		TControl control = CreateControl(context, value);
		EditorService.DropDownControl(control);
		return ReadValue(control, value);
	}

	/// <summary>
	/// Builds the drop-down control showing the current value.
	/// </summary>
	protected abstract TControl CreateControl(ITypeDescriptorContext context, object value);

	/// <summary>
	/// Gives the edited value from the closed control.
	/// </summary>
	protected abstract object ReadValue(TControl control, object value);

	/// <summary>
	/// The items the property definition offers for this property (none outside a property bag).
	/// </summary>
	protected static IList<UIDeviceData> GetItems(ITypeDescriptorContext context)
	{
		PropertySpecDescriptor descriptor = context.PropertyDescriptor as PropertySpecDescriptor;
		return descriptor != null ? descriptor.pSpec.AllValues : new UIDeviceData[0];
	}

	/// <summary>
	/// The numbers of a comma list such as "1,4,7"; an empty or null value gives none.
	/// </summary>
	protected static int[] ParseList(object value)
	{
		string text = value == null || value is DBNull ? string.Empty : value.ToString();
		return text.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries)
			.Select(x => int.Parse(x.Trim(), CultureInfo.InvariantCulture)).ToArray();
	}
}

/// <summary>
/// Picks one of the property's items from a list; the value is the picked item's index.
/// </summary>
internal abstract class SelectorEditorBase : DropDownEditorBase<ListBox>
{
	protected override ListBox CreateControl(ITypeDescriptorContext context, object value)
	{
		ListBox listBox = new ListBox();
		listBox.Height = 200;
		foreach (UIDeviceData item in GetItems(context))
		{
			int index = listBox.Items.Add(item);
			if (value != null && !(value is DBNull) && value.ToString() == item.Index.ToString(CultureInfo.InvariantCulture))
				listBox.SelectedIndex = index;
		}
		// A click picks the item and closes the drop-down.
		listBox.Click += (sender, e) => EditorService.CloseDropDown();
		return listBox;
	}

	protected override object ReadValue(ListBox control, object value)
	{
		UIDeviceData item = control.SelectedItem as UIDeviceData;
		return item != null ? item.Index : value;
	}
}

/// <summary>
/// Checks any of the property's items; the value is the comma list of the checked items' indexes.
/// </summary>
internal abstract class CheckedListEditorBase : DropDownEditorBase<CheckedListBox>
{
	protected override CheckedListBox CreateControl(ITypeDescriptorContext context, object value)
	{
		int[] checkedIndexes = ParseList(value);
		CheckedListBox listBox = new CheckedListBox();
		listBox.Height = 200;
		listBox.CheckOnClick = true;
		foreach (UIDeviceData item in GetItems(context))
			listBox.Items.Add(item, checkedIndexes.Contains(item.Index));
		return listBox;
	}

	protected override object ReadValue(CheckedListBox control, object value)
	{
		return string.Join(",", control.CheckedItems.Cast<UIDeviceData>().Select(x => x.Index.ToString(CultureInfo.InvariantCulture)));
	}
}

/// <summary>
/// Checks the bits of a number. Bit n is named by the property's item n, or by its number n + 1
/// where the definition gives no items.
/// </summary>
internal abstract class BitMaskEditorBase : DropDownEditorBase<CheckedListBox>
{
	/// <summary>
	/// How many bits are offered when the definition gives no items.
	/// </summary>
	protected virtual int BitCount => 16;

	protected override CheckedListBox CreateControl(ITypeDescriptorContext context, object value)
	{
		long mask = value == null || value is DBNull ? 0 : Convert.ToInt64(value, CultureInfo.InvariantCulture);
		IList<UIDeviceData> items = GetItems(context);
		int count = items.Count > 0 ? items.Count : BitCount;
		CheckedListBox listBox = new CheckedListBox();
		listBox.Height = 200;
		listBox.CheckOnClick = true;
		for (int bit = 0; bit < count; bit++)
		{
			object label = items.Count > 0 ? (object)items[bit].Name : bit + 1;
			listBox.Items.Add(label, (mask & (1L << bit)) != 0);
		}
		return listBox;
	}

	protected override object ReadValue(CheckedListBox control, object value)
	{
		long mask = 0;
		foreach (int bit in control.CheckedIndices)
			mask |= 1L << bit;
		return value is long ? (object)mask : (int)mask;
	}
}

/// <summary>
/// Edits text in a box that takes only the allowed characters.
/// </summary>
internal abstract class FilteredTextEditorBase : DropDownEditorBase<TextBox>
{
	/// <summary>
	/// The characters the box takes (case as given).
	/// </summary>
	protected abstract string AllowedCharacters { get; }

	protected override TextBox CreateControl(ITypeDescriptorContext context, object value)
	{
		TextBox textBox = new TextBox();
		textBox.Text = ToText(value);
		textBox.KeyPress += (sender, e) =>
		{
			if (e.KeyChar == '\r')
				EditorService.CloseDropDown();
			// Control keys (backspace, paste...) pass; other characters must be allowed.
			e.Handled = !char.IsControl(e.KeyChar) && AllowedCharacters.IndexOf(e.KeyChar) < 0;
		};
		return textBox;
	}

	protected override object ReadValue(TextBox control, object value)
	{
		string text = new string(control.Text.Where(c => AllowedCharacters.IndexOf(c) >= 0).ToArray());
		return FromText(text, value);
	}

	/// <summary>
	/// The text shown for the value.
	/// </summary>
	protected virtual string ToText(object value)
	{
		return value == null || value is DBNull ? string.Empty : value.ToString();
	}

	/// <summary>
	/// The value for the edited text.
	/// </summary>
	protected virtual object FromText(string text, object value)
	{
		return text;
	}
}

/// <summary>
/// Picks a number among the property's items and tells whether a number is still free: a number
/// is taken when another record of the panel already holds it.
/// </summary>
internal abstract class NumberSelectorEditorBase : SelectorEditorBase
{
	/// <summary>
	/// Counts the other records of the panel holding a number; takes @panelId, @id and @number.
	/// </summary>
	protected abstract string TakenCountQuery { get; }

	internal bool IsAvailable(int panelId, int id, int number, IDbConnection connection)
	{
		using (IDbCommand command = connection.CreateCommand())
		{
			command.CommandText = TakenCountQuery;
			command.AddParameter("@panelId", DbType.Int32).Value = panelId;
			command.AddParameter("@id", DbType.Int32).Value = id;
			command.AddParameter("@number", DbType.Int32).Value = number;
			return Convert.ToInt32(command.ExecuteScalar(), CultureInfo.InvariantCulture) == 0;
		}
	}
}
