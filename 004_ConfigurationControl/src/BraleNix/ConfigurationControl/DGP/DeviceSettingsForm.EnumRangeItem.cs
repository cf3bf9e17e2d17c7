// Written: the accessors of DeviceSettingsForm's EnumRangeItem (control.edit.cs declares its fields and constructor) and
// CollectionHelper.HasItems, the has-items check its constructor makes on the screens.
using System;
using System.Collections.Generic;
using System.Linq;

internal sealed partial class DeviceSettingsForm
{
	private sealed partial class EnumRangeItem
	{
		internal String GetName()
		{
			return name;
		}

		internal Int32 GetStart()
		{
			return start;
		}

		internal Int32 GetCount()
		{
			return count;
		}

		private void SetName(String value)
		{
			name = value;
		}

		private void SetStart(Int32 value)
		{
			start = value;
		}

		private void SetCount(Int32 value)
		{
			count = value;
		}
	}
}

/// <summary>
/// True when a collection is not null and holds at least one item.
/// </summary>
internal static class CollectionHelper
{
	internal static bool HasItems<T>(IEnumerable<T> items)
	{
		return items != null && items.Any();
	}
}
