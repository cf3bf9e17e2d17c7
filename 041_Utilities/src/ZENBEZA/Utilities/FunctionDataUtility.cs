/*
 * Builds, for one panel, keyed lists of id/name items read from its device, relay, LED, sounder,
 * schedule, calendar and day-letter tables, plus items built from an enum. It also maps a function
 * kind to the enum type of its modes, with a flag saying whether areas apply, and turns an area
 * bitmask into text. PrepareDeviceList runs its queries one after another on the caller's command,
 * turning each row into an ItemData and storing each finished list under its own key. The
 * inline-SQL queries and the parameterised relay queries share that command, so the parameter
 * collection is cleared before and after the parameterised block.
 */
using System;
using System.Collections.Generic;
using System.Data;
using ZENBEZA.Config;
using ZalvaRel.Configuration;
using ZalvaRel.Extensions;
using static ZENBEZA.Utilities.FunctionDataUtility;

namespace ZENBEZA.Utilities
{
	public static class FunctionDataUtility {
        /// <summary>
        /// Always returns eleven keys, from "radioControllers" to "dayLetters", each holding a list
        /// even when its table has no rows. Each list keeps the row order its query returns. The
        /// command is left with no parameters on a normal return.
        /// </summary>
        public static Dictionary<string, List<ItemData>> PrepareDeviceList(int panelId, IDbCommand dbCommand, TypeMaker typeMaker)
        {
            // Removes any parameters the caller left on the shared command before it is reused for
            // every query below.
            dbCommand.Parameters.Clear();
            DBMgr.GetSingleValueFromTable(dbCommand, "device", "panelID", panelId, "count(*)").ToString();
            Dictionary<string, List<ItemData>> lstDev = new Dictionary<string, List<ItemData>>();
            // panelId is an int formatted straight into the SQL text, and rows with id 0 or less
            // are skipped. Controllers and repeaters are ordered by id; points, sirens, LEDs,
            // sounders, schedules, calendars and day letters are ordered by itemAddress.
            string query = String.Format("SELECT id, name FROM radio_controler WHERE id > 0 AND panelID = {0} ORDER BY id ASC", (object)panelId);
            List<object[]> controllerRows = DBMgr.GetArray(dbCommand, query);

            

            List<ItemData> list = new List<ItemData>();
            foreach (object[] objArray in controllerRows) {
                // The casts assume column 0 comes back as an int and column 1 as a string; the
                // same shape is used for every inline-SQL list.
                ItemData itemData = new ItemData((string) objArray[1], (int) objArray[0], false);
                list.Add(itemData);
            }
            lstDev.Add("radioControllers", list);
            query = String.Format("SELECT id, name FROM radio_repeater WHERE id > 0 AND panelID = {0} ORDER BY id ASC", (object) panelId);
            List<object[]> repeaterRows = DBMgr.GetArray(dbCommand, query);
            list = new List<ItemData>();
            foreach (object[] objArray in repeaterRows) {
                ItemData itemData = new ItemData((string) objArray[1], (int) objArray[0], false);
                list.Add(itemData);
            }
            lstDev.Add("radioRepeaters", list);
            query = String.Format("SELECT id, name FROM radio_point WHERE id > 0 AND panelID = {0} ORDER BY itemAddress ASC", (object) panelId);
            List<object[]> pointRows = DBMgr.GetArray(dbCommand, query);
            list = new List<ItemData>();
            foreach (object[] objArray in pointRows) {
                ItemData itemData = new ItemData((string) objArray[1], (int) objArray[0], false);
                list.Add(itemData);
            }
            lstDev.Add("radioPoints", list);
            query = String.Format("SELECT id, name FROM radio_point_siren WHERE id > 0 AND panelID = {0} ORDER BY itemAddress ASC", (object) panelId);
            List<object[]> sirenRows = DBMgr.GetArray(dbCommand, query);
            list = new List<ItemData>();
            foreach (object[] objArray in sirenRows) {
                ItemData itemData = new ItemData((string) objArray[1], (int) objArray[0], false);
                list.Add(itemData);
            }
            lstDev.Add("radioSirens", list);
            list = new List<ItemData>();
            // The enum type is looked up by name through TypeMaker. The cast to int[] only works
            // if the enum's underlying type is int. GetValues and GetNames both list members in
            // ascending value order, so index i pairs each name with its own value.
            Type t = typeMaker.GetDefType("Dev.RASOutputFunctionValue");
            int[] outputFunctionValues = (int[]) Enum.GetValues(t);
            string[] outputFunctionNames = Enum.GetNames(t);
            for (int i = 0; i < outputFunctionNames.Length; ++i)
            {
                // Item ids are the enum values shifted up by one: a member with value 0 becomes id
                // 1, and value 4 becomes id 5.
                ItemData itemData = new ItemData(outputFunctionNames[i], outputFunctionValues[i] + 1, true);
                list.Add(itemData);
            }
            lstDev.Add("rasOutputTypes", list);
            list = new List<ItemData>();
            // The relay lists use a named parameter rather than formatted SQL. Relay controls and
            // relay points go into one combined list.
            try {
                // This single @panelId parameter serves both relay queries, which only swap
                // CommandText.
                dbCommand.AddParameter("panelId", DbType.Int32).Value = (object) panelId;
                dbCommand.CommandText = "SELECT id,name FROM relay_control WHERE id > 0 AND panelID = @panelId ORDER BY id ASC";
                using (IDataReader r = dbCommand.ExecuteReader()) {
                    while (r.Read()) {
                        int id = r.GetInt32(0);
                        string name = r.GetString(1);
                        string defName = CultureResources.Format("Dev.RAS_R{0:00}R", (object) id);
                        // If the stored name equals the default name for this id from
                        // CultureResources (ignoring case, current culture), the name is shown
                        // alone. Otherwise it is shown as "name (default)", for example "Gate
                        // (default text)".
                        ItemData itemData = new ItemData(System.StringComparer.CurrentCultureIgnoreCase.Equals(name, defName) ? name : String.Format("{0} ({1})", (object) name, (object) defName), id, true);
                        list.Add(itemData);
                    }
                }
                dbCommand.CommandText = "SELECT id,name FROM relay_point WHERE id > 0 AND panelID = @panelId ORDER BY id ASC";
                using (IDataReader r = dbCommand.ExecuteReader()) {
                    while (r.Read()) {
                        int id = r.GetInt32(0);
                        string name = r.GetString(1);
                        string defName = CultureResources.Format("Dev.RAS_H{0:00}", (object) id);
                        // Relay points share the list with relay controls, so their ids are offset
                        // by 128. Relay point 3 becomes item id 131, while relay control 3 stays
                        // 3.
                        ItemData itemData = new ItemData(System.StringComparer.CurrentCultureIgnoreCase.Equals(name, defName) ? name : String.Format("{0} ({1})", (object) name, (object) defName), id + 128, true);
                        list.Add(itemData);
                    }
                }
            } finally {
                lstDev.Add("rasRelays", list);
                // Clearing here leaves the command free of parameters for the inline-SQL queries
                // that follow and for the caller, even when a relay query throws.
                dbCommand.Parameters.Clear();
            }
            query = String.Format("SELECT id, name FROM ras_led WHERE id > 0 AND panelID = {0} ORDER BY itemAddress ASC", (object) panelId);
            List<object[]> ledRows = DBMgr.GetArray(dbCommand, query);
            list = new List<ItemData>();
            foreach (object[] objArray in ledRows) {
                ItemData itemData = new ItemData((string) objArray[1], (int) objArray[0], false);
                list.Add(itemData);
            }
            lstDev.Add("rasLeds", list);
            query = String.Format("SELECT id, name FROM ras_sounder WHERE id > 0 AND panelID = {0} ORDER BY itemAddress ASC", (object) panelId);
            List<object[]> sounderRows = DBMgr.GetArray(dbCommand, query);
            list = new List<ItemData>();
            foreach (object[] objArray in sounderRows) {
                ItemData itemData = new ItemData((string) objArray[1], (int) objArray[0], false);
                list.Add(itemData);
            }
            lstDev.Add("rasSounders", list);
            query = String.Format("SELECT id, name FROM timeSchedule WHERE id > 0 AND panelID = {0} ORDER BY itemAddress ASC", (object) panelId);
            List<object[]> scheduleRows = DBMgr.GetArray(dbCommand, query);
            list = new List<ItemData>();
            foreach (object[] objArray in scheduleRows) {
                ItemData itemData = new ItemData((string) objArray[1], (int) objArray[0], false);
                list.Add(itemData);
            }
            lstDev.Add("schedules", list);
            query = String.Format("SELECT id, name FROM calendar WHERE id > 0 AND panelID = {0} ORDER BY itemAddress ASC", (object) panelId);
            List<object[]> calendarRows = DBMgr.GetArray(dbCommand, query);
            list = new List<ItemData>();
            foreach (object[] objArray in calendarRows) {
                ItemData itemData = new ItemData((string) objArray[1], (int) objArray[0], false);
                list.Add(itemData);
            }
            lstDev.Add("calendars", list);
            query = String.Format("SELECT id, name FROM dayLetter WHERE id > 0 AND panelID = {0} ORDER BY itemAddress ASC", (object) panelId);
            List<object[]> dayLetterRows = DBMgr.GetArray(dbCommand, query);
            list = new List<ItemData>();
            foreach (object[] objArray in dayLetterRows) {
                ItemData itemData = new ItemData((string) objArray[1], (int) objArray[0], false);
                list.Add(itemData);
            }
            lstDev.Add("dayLetters", list);
            return lstDev;
        }

        /// <summary>
        /// Unset, FireReset, WalkTest and SensorReset return null with areasAvailable true. Any
        /// kind not listed returns null with areasAvailable false, so callers must handle a null
        /// type. Both set kinds and output kinds share the "Dev.PanelOutput" type.
        /// </summary>
        public static Type GetFunctionModeType(FunctionType type, out bool areasAvailable, TypeMaker typeMaker) {
            areasAvailable = false;
            Type functionModeType = null;
            switch (type) {
            case FunctionType.OpenZones:
            case FunctionType.ZonesInAlarm:
            case FunctionType.Faults:
            case FunctionType.AlarmMemory:
            case FunctionType.OutputTest:
                functionModeType = typeMaker.GetDefType("Dev.PanelOutput");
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
                functionModeType = typeMaker.GetDefType("Dev.PanelOutput");
                areasAvailable = true;
                break;
            case FunctionType.DoorBell:
            case FunctionType.DoorBellRAS:
                functionModeType = typeMaker.GetDefType("Dev.DoorBellMode");
                areasAvailable = true;
                break;
            case FunctionType.Trigger:
                functionModeType = typeMaker.GetDefType("Dev.TriggerMode");
                break;
            case FunctionType.RasControl:
                functionModeType = typeMaker.GetDefType("Dev.RasControlFunction");
                break;
            }
            return functionModeType;
        }
		/// <summary>
		/// Bits 0 to 15 become area numbers 1 to 16, in ascending order, separated by ";". For
		/// example, 0x0005 gives "1;3" and 0x8001 gives "1;16". A value with none of those bits set
		/// gives an empty string.
		/// </summary>
		public static string GetAreasString(int areaBits) {
			var setAreaBits = String.Empty;
			// Only the low 16 bits are examined; higher bits are ignored.
			for(int i=0; i<16; ++i) {
				if((areaBits & (1 << i)) != 0) {
					if(setAreaBits.Equals(String.Empty))
						setAreaBits = (i + 1).ToString();
					else
						setAreaBits = String.Format("{0};{1}", setAreaBits, i + 1);
				}
			}
			return setAreaBits;
		}

    }
}
