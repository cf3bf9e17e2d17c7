using System.Collections.Generic;
using System.Linq;

internal sealed class ZoneStateMap : Dictionary<int, IDictionary<string, bool>>
{
	/// <summary>
	/// Builds a new map in which each zone drops the entries whose key is in keys. Zones with a
	/// null value are left out. This map is not changed, and null keys throws.
	/// </summary>
	internal ZoneStateMap FilterByKeys(string[] keys)
	{
		ZoneStateMap result = new ZoneStateMap();
		foreach (KeyValuePair<int, IDictionary<string, bool>> item in this)
		{
			if (item.Value != null)
			{
				IDictionary<string, bool> value = item.Value;
				Dictionary<string, bool> dictionary = value.Where((KeyValuePair<string, bool> pair) => !keys.Contains(pair.Key)).ToDictionary((KeyValuePair<string, bool> pair) => pair.Key, (KeyValuePair<string, bool> pair) => pair.Value);
				result.Add(item.Key, dictionary);
			}
		}
		return result;
	}

	/// <summary>
	/// Builds a new map in which each zone keeps only the entries whose key is in keys. Zones with
	/// a null value are left out. This map is not changed.
	/// </summary>
	internal ZoneStateMap FilterStates(string[] keys)
	{
		ZoneStateMap result = new ZoneStateMap();
		foreach (KeyValuePair<int, IDictionary<string, bool>> item in this)
		{
			if (item.Value != null)
			{
				result.Add(item.Key, item.Value.Where((KeyValuePair<string, bool> pair) => keys.Contains(pair.Key)).ToDictionary((KeyValuePair<string, bool> pair) => pair.Key, (KeyValuePair<string, bool> pair) => pair.Value));
			}
		}
		return result;
	}
}
