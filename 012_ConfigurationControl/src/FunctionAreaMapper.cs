/*
 * Translates between a function type and the areas or devices it targets. GetItemsForFunction
 * picks which named item list to offer for a function, and GetAreaNumbers reads the current
 * targets out of a FunctionData as 1-based numbers. ApplyAreas writes such numbers back, either as
 * bits in one of three fixed-length bit arrays or as device indexes. Both use the same
 * function-to-field grouping, so numbers read by one can be written back by the other; IsSupported
 * reports membership in a fixed table.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using EvteTix.ConfigurationControl.Functions;
using EvteTix.Utilities;
using ZalvaRel.Configuration;
using ZalvaRel.Extensions;

internal static class FunctionAreaMapper
{
	/// <summary>
	/// Only true entries are present, so any function not listed, such as ApbReset, IoModule,
	/// IoZone or ExecuteScript, is reported unsupported.
	/// </summary>
	private static Dictionary<FunctionType, bool> isFdarSupported = new Dictionary<FunctionType, bool>
	{
		{ FunctionType.NoThreat1, true },
		{ FunctionType.NoThreat2, true },
		{ FunctionType.ControlledAccess, true },
		{ FunctionType.GrantUserAccess, true },
		{ FunctionType.PassbackSimple_PassbackStrict, true },
		{ FunctionType.ArmPulse, true },
		{ FunctionType.BurglaryDisarm, true },
		{ FunctionType.BurglaryArm_ZoneComplex, true },
		{ FunctionType.DisarmAlarm, true },
		{ FunctionType.ResetAlarm, true },
		{ FunctionType.ToggleContact, true },
		{ FunctionType.AreaOpen, true },
		{ FunctionType.AreaClose, true },
		{ FunctionType.OutputRequest, true },
		{ FunctionType.SetDateTime, true },
		{ FunctionType.AlarmAcknowledgement, true },
		{ FunctionType.AlarmAcknowledgementCrossServerReplication, true },
		{ FunctionType.AlarmPredefinedAcknowledgement, true },
	};

	/// <summary>
	/// Returns the list stored under the key for the function's group, or null for functions that
	/// are not handled, such as SetDateTime; a key missing from itemsData throws
	/// KeyNotFoundException.
	/// </summary>
	public static List<ItemData> GetItemsForFunction(
		Dictionary<string, List<ItemData>> itemsData, FunctionType function, bool areasExist)
	{
		List<ItemData> result = null;

		switch (function)
		{
			case FunctionType.NoThreat1:
			case FunctionType.NoThreat2:
			case FunctionType.BurglaryArm_ZoneComplex:
			case FunctionType.AreaClose:
				// These functions fall back to the controller list when no areas exist.
				result = areasExist ? itemsData["Areas"] : itemsData["Controllers"];
				break;
			case FunctionType.ControlledAccess:
			case FunctionType.PassbackSimple_PassbackStrict:
			case FunctionType.ArmPulse:
			case FunctionType.DisarmAlarm:
			case FunctionType.ResetAlarm:
			case FunctionType.ToggleContact:
			case FunctionType.AreaOpen:
			case FunctionType.OutputRequest:
				result = itemsData["Areas"];
				break;
			case FunctionType.ApbReset:
				result = itemsData["DevicesWithAPB"];
				break;
			case FunctionType.GrantUserAccess:
				result = itemsData["Users"];
				break;
			case FunctionType.IoModule:
			case FunctionType.BurglaryDisarm:
				result = itemsData["IoModules"];
				break;
			case FunctionType.IoZone:
				result = itemsData[StringLookup.Lookup(653561007)];
				break;
			case FunctionType.ExecuteScript:
				result = itemsData["Scripts"];
				break;
			case FunctionType.AlarmAcknowledgement:
			case FunctionType.AlarmAcknowledgementCrossServerReplication:
			case FunctionType.AlarmPredefinedAcknowledgement:
				result = itemsData["AlarmPriorityGroups"];
				break;
		}

		return result;
	}

	/// <summary>
	/// Bit i maps to number i + 1, so bits 0 and 3 set give [1, 4]. IoZone yields its four device
	/// indexes, SetDateTime yields nothing, and any other function yields the single DeviceIndex.
	/// If the selected bit array is null, these device-index branches apply instead.
	/// </summary>
	public static List<int> GetAreaNumbers(FunctionData functionData)
	{
		var result = new List<int>();
		BitArray selectedItems = null;

		switch ((FunctionType)functionData.Function)
		{
			case FunctionType.GrantUserAccess:
				selectedItems = functionData.Privileges;
				break;
			case FunctionType.NoThreat1:
			case FunctionType.NoThreat2:
			case FunctionType.BurglaryArm_ZoneComplex:
			case FunctionType.AreaClose:
				selectedItems = functionData.AreasAndGroups;
				break;
			case FunctionType.ControlledAccess:
			case FunctionType.BurglaryDisarm:
			case FunctionType.PassbackSimple_PassbackStrict:
			case FunctionType.ArmPulse:
			case FunctionType.DisarmAlarm:
			case FunctionType.ResetAlarm:
			case FunctionType.ExecuteScript:
			case FunctionType.ToggleContact:
			case FunctionType.AreaOpen:
			case FunctionType.OutputRequest:
			case FunctionType.AlarmAcknowledgement:
			case FunctionType.AlarmAcknowledgementCrossServerReplication:
			case FunctionType.AlarmPredefinedAcknowledgement:
				selectedItems = functionData.AllAreas;
				break;
		}

		if(selectedItems != null)
		{
			for (int i = 0; i < selectedItems.Length; i++)
			{
				if (selectedItems[i])
				{
					result.Add(i + 1);
				}
			}
		}
		else if((FunctionType)functionData.Function == FunctionType.IoZone)
		{
			result.Add(functionData.DeviceIndex);
			result.Add(functionData.DeviceIndex2);
			result.Add(functionData.DeviceIndex3);
			result.Add(functionData.DeviceIndex4);
		}
		else if((FunctionType)functionData.Function != FunctionType.SetDateTime)
		{
			result.Add(functionData.DeviceIndex);
		}

		return result;
	}

	/// <summary>
	/// The ContainsKey check makes functions absent from the table return false instead of
	/// throwing.
	/// </summary>
	public static bool IsSupported(FunctionType function)
	{
		return isFdarSupported.ContainsKey(function) && isFdarSupported[function];
	}

	/// <summary>
	/// Mirrors GetAreaNumbers and returns functionData after assignment. The bit arrays are rebuilt
	/// with lengths 128 for privileges, 192 for areas and groups and 64 for all areas, so every
	/// value must lie in 1..length.
	/// </summary>
	public static FunctionData ApplyAreas(FunctionData functionData,
		FunctionType function, List<int> attributesValue)
	{
		switch (function)
		{
			case FunctionType.GrantUserAccess:
				functionData.Privileges = Convert(attributesValue, 128);
				break;
			case FunctionType.NoThreat1:
			case FunctionType.NoThreat2:
			case FunctionType.BurglaryArm_ZoneComplex:
			case FunctionType.AreaClose:
				functionData.AreasAndGroups = Convert(attributesValue, 192);
				break;
			case FunctionType.ControlledAccess:
			case FunctionType.BurglaryDisarm:
			case FunctionType.PassbackSimple_PassbackStrict:
			case FunctionType.ArmPulse:
			case FunctionType.DisarmAlarm:
			case FunctionType.ResetAlarm:
			case FunctionType.ExecuteScript:
			case FunctionType.ToggleContact:
			case FunctionType.AreaOpen:
			case FunctionType.OutputRequest:
			case FunctionType.AlarmAcknowledgement:
			case FunctionType.AlarmAcknowledgementCrossServerReplication:
			case FunctionType.AlarmPredefinedAcknowledgement:
				functionData.AllAreas = Convert(attributesValue, 64);
				break;
			case FunctionType.IoZone:
				// IoZone takes up to four values in order; extra values are ignored, and indexes
				// without a value keep their previous contents.
				for (int i = 0; i < attributesValue.Count; i++)
				{
					switch (i)
					{
						case 0:
							functionData.DeviceIndex = attributesValue[i];
							break;
						case 1:
							functionData.DeviceIndex2 = attributesValue[i];
							break;
						case 2:
							functionData.DeviceIndex3 = attributesValue[i];
							break;
						case 3:
							functionData.DeviceIndex4 = attributesValue[i];
							break;
					}
				}
				functionData.Areas = 0;
				break;
			case FunctionType.SetDateTime:
				functionData.Areas = 0;
				break;
			default:
				functionData.Areas = 0;
				// Other functions store only the first value, or 0 for a null or empty list.
				functionData.DeviceIndex = attributesValue.IsNullOrEmpty() ? 0 : attributesValue[0];
				break;
		}

		return functionData;
	}

	/// <summary>
	/// Calls to Convert in this class resolve to this method, not System.Convert. Values are
	/// 1-based, so 1 sets bit 0. A value of 0 or one above length throws
	/// ArgumentOutOfRangeException, and a duplicate just sets the same bit again.
	/// </summary>
	private static BitArray Convert(List<int> values, int length)
	{
		var result = new BitArray(length);

		foreach (int value in values)
		{
			result[value - 1] = true;
		}

		return result;
	}
}
