// Joined from BraleNix 004 (h-bnx-ed) src/BraleNix/ConfigurationControl/Editors/EditorBases.cs: the drop-down edits shared by 036's pick-list, filter and value editors (PickListEditors.cs, ValueEditors.cs).
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing.Design;
using System.Globalization;
using System.Linq;
using System.Windows.Forms;
using System.Windows.Forms.Design;

using ZalvaRel.Configuration;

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
