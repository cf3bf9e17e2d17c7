/*
 * Gathers panel data for configuring functions. PrepareDeviceList loads id/label lists from
 * DLRT_OBJECT_INFO plus the HolidayType enum. GetFunctionModeType tells, for a FunctionType, which
 * mode enum applies and whether areas can be chosen. GetAreasString renders an area bitmask as
 * text. The three methods share no state, and each can be called on its own.
 */
using System;
using System.Collections.Generic;
using System.Data;
using ZalvaRel.Configuration;

namespace IXRIREL.Utilities
{
    public static class FunctionDataUtility
    {
		/// <summary>
		/// Runs one query per category on the given command, each limited to rows with isDeleted =
		/// 0 and parentId equal to panelId and sorted by id. It stores the lists under fixed keys
		/// such as AREAS, DOORS and SCHEDULE; a category with no rows gets an empty list, not a
		/// missing key.
		/// </summary>
		public static Dictionary<string, List<ItemData>> PrepareDeviceList(int panelId, IDbCommand dbCommand, TypeMaker typeMaker)
		{
			var result = new Dictionary<string, List<ItemData>>();

			// Areas 
			var sqlSource = string.Format("SELECT areaId, label1 FROM DLRT_OBJECT_INFO WHERE isDeleted = 0 AND parentId = {0} ORDER by areaId;", panelId);
			var values = DBMgr.GetArray(dbCommand, sqlSource);
			var items = new List<ItemData>();
			foreach (var value in values)
			{
				// Here rows are read as column 0 int id and column 1 label string; a column of
				// another type makes the cast throw.
				var item = new ItemData((string)value[1], (int)value[0], false);
				items.Add(item);
			}
			// Dictionary.Add throws on a repeated key, so each category key may be added only
			// once.
			result.Add("AREAS", items);			

			//Doors
			sqlSource = string.Format("SELECT doorId, label1 FROM DLRT_OBJECT_INFO WHERE isDeleted = 0 AND parentId = {0} ORDER by doorId;", panelId);
			values = DBMgr.GetArray(dbCommand, sqlSource);
			items = new List<ItemData>();
			foreach (var value in values)
			{
				var item = new ItemData((string)value[1], (int)value[0], false);
				items.Add(item);
			}
			result.Add("DOORS", items);

			//Zones
			sqlSource = string.Format("SELECT zoneId, label1 FROM DLRT_OBJECT_INFO WHERE isDeleted = 0 AND parentId = {0} ORDER by zoneId;", panelId);
			values = DBMgr.GetArray(dbCommand, sqlSource);
			items = new List<ItemData>();
			foreach (var value in values)
			{
				var item = new ItemData((string)value[1], (int)value[0], false);
				items.Add(item);
			}
			result.Add("ZONES", items);

			//Outputs
			sqlSource = string.Format("SELECT outputId, label1 FROM DLRT_OBJECT_INFO WHERE isDeleted = 0 AND parentId = {0} ORDER by outputId;", panelId);
			values = DBMgr.GetArray(dbCommand, sqlSource);
			items = new List<ItemData>();
			foreach (var value in values)
			{
				var item = new ItemData((string)value[1], (int)value[0], false);
				items.Add(item);
			}
			result.Add("OUTPUTS", items);

			items = new List<ItemData>();
			// Holiday types come from the HolidayType enum rather than the database. GetValues and
			// GetNames return members in the same order, so index i pairs a name with its value;
			// the int[] cast needs an int-based enum.
			var htype = typeMaker.GetDefType("HolidayType");
			var htypeValues = (int[])Enum.GetValues(htype);
			var htypeNames = Enum.GetNames(htype);
			for (var i = 0; i < htypeNames.Length; i++)
			{
				ItemData item = new ItemData(htypeNames[i], htypeValues[i], true);
				items.Add(item);
			}
			result.Add("HOLIDAY_TYPE", items);

			//Groups
			sqlSource = string.Format("SELECT groupId, label1 FROM DLRT_OBJECT_INFO WHERE isDeleted = 0 AND parentId = {0} ORDER by groupId;", panelId);
			values = DBMgr.GetArray(dbCommand, sqlSource);
			items = new List<ItemData>();
			foreach (var value in values)
			{
				var item = new ItemData((string)value[1], (int)value[0], false);
				items.Add(item);
			}
			result.Add("GROUPS", items);

			//HolidayGroups
			sqlSource = string.Format("SELECT groupId, label1 FROM DLRT_OBJECT_INFO WHERE isDeleted = 0 AND parentId = {0} ORDER by groupId;", panelId);
			values = DBMgr.GetArray(dbCommand, sqlSource);
			items = new List<ItemData>();
			foreach (var value in values)
			{
				var item = new ItemData((string)value[1], (int)value[0], false);
				items.Add(item);
			}
			result.Add("HOLIDAY_GROUP", items);

			//Schedules
			sqlSource = string.Format("SELECT scheduleId, label1 FROM DLRT_OBJECT_INFO WHERE isDeleted = 0 AND parentId = {0} ORDER by scheduleId;", panelId);
			values = DBMgr.GetArray(dbCommand, sqlSource);
			items = new List<ItemData>();
			foreach (var value in values)
			{
				var item = new ItemData((string)value[1], (int)value[0], false);
				items.Add(item);
			}
			result.Add("SCHEDULE", items);
		     
			return result;
		}

	    /// <summary>
	    /// Returns the enum type whose members are the mode choices for a function, or null when
	    /// the function has none, and reports through areasAvailable whether areas can be chosen;
	    /// for example Set gives TargetMode_D510 with areas, and Trigger gives Action without
	    /// areas.
	    /// </summary>
	    public static Type GetFunctionModeType(FunctionType type, out bool areasAvailable, TypeMaker typeMaker)
	    {
		    // The out parameter is set first, so every return path, including the early one,
		    // leaves it false unless a case sets it.
		    areasAvailable = false;

		    Type location = null;
		    switch (type)
		    {
				case FunctionType.None:
	            case FunctionType.UserGroupControl:
	            case FunctionType.InhibitZone:
	            case FunctionType.PerformTestCall:
	            case FunctionType.PCConnection:
	            case FunctionType.EnableServiceIn:
	            case FunctionType.PanicAlarm:
	            case FunctionType.ZonesToAck:
	            case FunctionType.TakePicture:
			    case FunctionType.FireAlarm:
			    case FunctionType.MedicalAlarm:
				    return location;
		        case FunctionType.OpenZones:
	            case FunctionType.ZonesInAlarm:
	            case FunctionType.Faults:
	            case FunctionType.AlarmMemory:
	            case FunctionType.OutputTest:
				    location = typeMaker.GetDefType("TargetMode_D510");
				    break;
		        case FunctionType.Unset:
	            case FunctionType.FireReset:
	            case FunctionType.WalkTest:
	            case FunctionType.SensorReset:
				    areasAvailable = true;
				    break;
		        case FunctionType.Set:
	            case FunctionType.Partset:
	            case FunctionType.SecondPartset:
	            case FunctionType.SetWithoutExitTimer:
				    location = typeMaker.GetDefType("TargetMode_D510");
				    areasAvailable = true;
				    break;
				case FunctionType.DoorBell:
	            case FunctionType.DoorBellRAS:
				    location = typeMaker.GetDefType("DoorOption");
				    areasAvailable = true;
				    break;
		        case FunctionType.Trigger:
				    location = typeMaker.GetDefType("Action");
				    break;
		        case FunctionType.RasControl:
				    location = typeMaker.GetDefType("OnOff");
				    break;
		    }

		    // Function types not listed in the switch return null with areasAvailable false, as
		    // None does.
		    return location;
	    }

		/// <summary>
		/// Bits 0 to 15 stand for areas 1 to 16. Set bits are listed in ascending order joined by
		/// ', ', so 0x0005 gives '1, 3', 0 gives an empty string, and bits above 15 are ignored.
		/// </summary>
		public static string GetAreasString(int areaBits)
		{
			var areasCollection = string.Empty; // Collection of all selected area numbers
			for (var i = 0; i < 16; i++)
			{
				if (((1 << i) & areaBits) != 0)
				{
					if (areasCollection.Equals(string.Empty))
					{
						areasCollection = (i + 1).ToString();
					}
					else
					{
						areasCollection = string.Format("{0}, {1}", areasCollection, i + 1);
					}
				}
			}
			return areasCollection;
		}
	}
}
