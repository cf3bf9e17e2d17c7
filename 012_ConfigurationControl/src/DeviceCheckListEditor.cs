/*
 * Shows a drop-down checked list of devices for one property of the records in a PropBag and
 * writes the checked choice back to the database. EditValue fills the list, pre-checks it, then
 * blocks in DropDownControl until the list closes. While the list is open, OnItemCheck enforces
 * the limit held in the list's Tag. OnSelectedValueChanged sets selectionChanged, which decides
 * whether an update runs for every record key.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using EvteTix.Config;
using ZalvaRel.Configuration;

internal sealed class DeviceCheckListEditor : DeviceListEditor
{
	/// <summary>
	/// This value is written for every key when no device is checked; the parameterless constructor
	/// supplies it through StringLookup.
	/// </summary>
	private readonly string defaultValue;

	private bool selectionChanged;

	private PropBag propBag;

	private int firstValue;

	private int lastUncheckedIndex;

	private TTableData tableData;

	private PropertySpecDescriptor propertyDescriptor;

	protected override string GetDeviceQuery()
	{
		return StringLookup.Lookup(653554056);
	}

	protected string GetQueryFormat()
	{
		return StringLookup.Lookup(653553729);
	}

	public DeviceCheckListEditor()
		: this(StringLookup.Lookup(653551992))
	{
	}

	internal DeviceCheckListEditor(string defaultValue)
	{
		this.defaultValue = defaultValue;
	}

	[RefreshProperties(System.ComponentModel.RefreshProperties.All)]
	public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
	{
		IWindowsFormsEditorService windowsFormsEditorService = (IWindowsFormsEditorService)provider.GetService(typeof(IWindowsFormsEditorService));
		propBag = (PropBag)context.Instance;
		propertyDescriptor = (PropertySpecDescriptor)(object)context.PropertyDescriptor;
		firstValue = (int)propBag.PropertySpecList.First().Value;
		if (windowsFormsEditorService != null)
		{
			CheckedListBox checkedListBox = new CheckedListBox();
			// The Tag carries the check limit for OnItemCheck. Without a positive SelectCount the
			// limit is 32767, so only 32767 checked items would reach it.
			if (propertyDescriptor.pSpec.ExtEditorData.SelectCount > 0)
			{
				checkedListBox.Tag = propertyDescriptor.pSpec.ExtEditorData.SelectCount;
			}
			else
			{
				checkedListBox.Tag = (short)32767;
			}
			checkedListBox.CheckOnClick = true;
			checkedListBox.ItemCheck += OnItemCheck;
			checkedListBox.SelectedValueChanged += OnSelectedValueChanged;
			tableData = propBag.AdditionlData;
			string commandText = string.Format(StringLookup.Lookup(653559526), propertyDescriptor.pSpec.Id, tableData.tableName, tableData.keyFieldName, tableData.keyValuesList[0]);
			ArrayList storedValues = DBMgr.GetSingleValuesArray(propBag.DBCommand, commandText);
			// When the first stored value is not null, the device query also takes that value;
			// otherwise the plain query takes only the panel and the first key.
			string deviceQuery = ((storedValues != null && storedValues.Count > 0 && storedValues[0] != DBNull.Value) ? string.Format(GetDeviceQuery(), propBag.PanelID, tableData.keyValuesList[0], propBag.PanelID, (int)storedValues[0]) : string.Format(GetQueryFormat(), propBag.PanelID, tableData.keyValuesList[0]));
			foreach (object[] item in DBMgr.GetArray(propBag.DBCommand, deviceQuery))
			{
				UIDeviceData uIDeviceData = new UIDeviceData((int)item[0], (int)item[1], item[2].ToString());
				int itemIndex = checkedListBox.Items.Add(uIDeviceData);
				// Pre-checking is skipped when nothing is stored or the current value prints as
				// empty, but the item is still listed.
				if (storedValues == null || value.ToString().Equals(string.Empty))
				{
					continue;
				}
				for (int i = 0; i < storedValues.Count; i++)
				{
					// Each pass compares one stored value, so every stored device is checked.
					if (storedValues[i] != DBNull.Value && (int)storedValues[i] == uIDeviceData.Index)
					{
						checkedListBox.SetItemCheckState(itemIndex, CheckState.Checked);
					}
				}
			}
			windowsFormsEditorService.DropDownControl(checkedListBox);
			DeviceDataCollection deviceDataCollection = new DeviceDataCollection();
			for (int j = 0; j < checkedListBox.Items.Count; j++)
			{
				if (checkedListBox.GetItemCheckState(j) == CheckState.Checked)
				{
					UIDeviceData deviceData = checkedListBox.Items[j] as UIDeviceData;
					deviceDataCollection.Add(deviceData);
				}
			}
			// If the selected value never changed while the list was open, the original value
			// comes back and nothing is written, even if check marks changed.
			if (!selectionChanged)
			{
				return value;
			}
			value = deviceDataCollection;
			selectionChanged = false;
			foreach (long keyValues in propBag.AdditionlData.keyValuesList)
			{
				int key = (int)keyValues;
				// Only the first checked device's Index is written. For example, checked indexes 4
				// and 9 write 4, and no checked device writes defaultValue.
				string text = ((deviceDataCollection.Count > 0) ? deviceDataCollection[0].Index.ToString() : defaultValue);
				string strSQL = string.Format(StringLookup.Lookup(653555457), tableData.tableName, propertyDescriptor.pSpec.Id, text, tableData.keyFieldName, key);
				DBMgr.ModifyData(propBag.DBCommand, strSQL);
			}
		}
		return value;
	}

	private void OnSelectedValueChanged(object sender, EventArgs e)
	{
		selectionChanged = true;
	}

	private void OnItemCheck(object sender, ItemCheckEventArgs e)
	{
		CheckedListBox checkedListBox = sender as CheckedListBox;
		// With a limit of 1, checking an item first unchecks all the others, so the count test
		// below sees 0 and lets the check through.
		if (Convert.ToInt32(checkedListBox.Tag) == 1 && e.NewValue == CheckState.Checked)
		{
			for (int i = 0; i < checkedListBox.Items.Count; i++)
			{
				if (e.Index != i)
				{
					checkedListBox.SetItemChecked(i, value: false);
				}
			}
		}
		// During ItemCheck, CheckedItems does not yet include e.Index. With a limit of 3, a fourth
		// check sees a count of 3, shows the message and is turned back to unchecked.
		if (checkedListBox.CheckedItems.Count >= Convert.ToInt32(checkedListBox.Tag))
		{
			if (e.NewValue == CheckState.Checked)
			{
				MessageBox.Show(string.Format(CultureResources.GetString(StringLookup.Lookup(653568625)), Convert.ToInt32(checkedListBox.Tag)));
			}
			e.NewValue = CheckState.Unchecked;
		}
		if (e.NewValue == CheckState.Unchecked)
		{
			UIDeviceData uIDeviceData = checkedListBox.Items[e.Index] as UIDeviceData;
			lastUncheckedIndex = uIDeviceData?.Index ?? 0;
		}
	}
}
