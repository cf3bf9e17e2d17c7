// Joined from EvteTix 012 (DeviceSelectionForm2.LocationItem.cs) into the BraleNix family.
using System.Collections.Generic;
using System.Windows.Forms;
using ZalvaRel.Configuration;

/// <summary>
/// The rest of the device selection form: the items to commit and the location item's values.
/// </summary>
internal sealed partial class DeviceSelectionForm2
{
	/// <summary>
	/// The free items the user checked.
	/// </summary>
	private IEnumerable<LocationItem> EnumerateItems()
	{
		foreach (ListViewItem listItem in itemList.Items)
		{
			LocationItem item = listItem == null ? null : listItem.Tag as LocationItem;
			if (item != null && item.IsAvailable && listItem.Checked)
			{
				yield return item;
			}
		}
	}

	private sealed partial class LocationItem
	{
		internal ELocation Location { get => location; private set => location = value; }

		internal int DeviceNumber { get => deviceNumber; private set => deviceNumber = value; }

		internal int ItemNumber { get => itemNumber; private set => itemNumber = value; }

		/// <summary>
		/// An item no other owner uses.
		/// </summary>
		internal bool IsAvailable { get => !isDisabled; private set => isDisabled = !value; }

		internal string ItemText { get => itemText; private set => itemText = value; }

		internal string ItemName { get => itemName; private set => itemName = value; }

		internal bool IsHovered { get => isHovered; set => isHovered = value; }

		internal string NumberText => itemNumber.ToString();
	}
}
