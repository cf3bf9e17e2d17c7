/*
 * Turns a set of device types into per-type lists of selectable items for one panel. sm_dictFilter
 * pairs each type's full name with an SQL template or null. BuildDeviceLists walks that table and
 * keeps only the entries whose type appears in the requested type array. For each kept entry it
 * runs the template with the panel id through DBMgr.GetArray and shapes the rows into ItemData
 * lists. The overload without a type array and BuildDeviceTypes both derive that array from the
 * EventSrcType enum through TypeMaker.
 */
using System;
using System.Collections.Generic;
using System.Data;
using IXRIREL.Config;
using ZalvaRel.Configuration;

namespace IXRIREL.Utilities
{
    public static class FilterUtility
    {
        /// <summary>
        /// Keys are Type.ToString() full names, matched case-insensitively against the requested
        /// types; a null value means the type appears in the result only as a null entry, and no
        /// query is run for it.
        /// </summary>
        private static Dictionary<string, string> sm_dictFilter = new Dictionary<string, string>
        {
            {typeof(Holiday).ToString(),           StrRes.strFilterHolidaySQL},
            {typeof(Panel).ToString(),             StrRes.strFilterPanelSQL},
            {typeof(LibraryUser).ToString(),       StrRes.strFilterUserSQL},
            {typeof(Hub).ToString(),               StrRes.strFilterHubSQL},
            {typeof(KeypadGroup).ToString(),       null},
            {typeof(LibraryUserGroup).ToString(),  StrRes.strFilterUserGroupSQL},
            {typeof(Schedule).ToString(),          StrRes.strFilterScheduleSQL},
            {typeof(OutputGroup).ToString(),       StrRes.strFilterOutputGroupSQL},
            {typeof(Keypad).ToString(),            StrRes.strFilterKeypadSQL},
            {typeof(ZoneGroup).ToString(),         null},
            {typeof(Output).ToString(),            StrRes.strFilterOutputSQL},
            {typeof(Zone).ToString(),              StrRes.strFilterZoneSQL},
            {typeof(Area).ToString(),              StrRes.strFilterAreaSQL},
            {typeof(HolidayGroup).ToString(),      null},
            {typeof(Door).ToString(),              StrRes.strFilterDoorSQL},
            {typeof(DoorGroup).ToString(),         StrRes.strFilterDoorGroupSQL}
        };

        public static List<List<ItemData>> BuildDeviceLists(IDbCommand dbCommand, int PanelId, int DeviceIndex, Func<string, string> GetString, TypeMaker TypeMaker)
        {
            // Each EventSrcType value is turned back into its member name, and TypeMaker resolves
            // a type of that name, so the array holds one type per enum member in the order
            // GetValues returns them.
            var types = (Int32[])Enum.GetValues(TypeMaker.GetDefType("EventSrcType"));
            var typeList = new Type[types.Length];
            for(var i = 0;i < types.Length;i++)
                typeList[i] = TypeMaker.GetDefType(Enum.GetName(typeof (EventSrcType), types[i]));

            return BuildDeviceLists(typeList, dbCommand, PanelId, DeviceIndex, GetString, TypeMaker);
        }

        public static List<List<ItemData>> BuildDeviceLists(Type[] typeList, IDbCommand dbCmd, int PanelId, int DeviceIndex, Func<string, string> GetString, TypeMaker TypeMaker)
        {
            var list = new List<ItemData>();
            var listList = new List<List<ItemData>>();
            // The result gets one entry per dictionary key that matches a requested type, in the
            // dictionary's enumeration order; requested types with no key are ignored, so a result
            // index need not equal a position in typeList.
            foreach(var item in sm_dictFilter)
            {
                var insert = false;
                foreach(var type in typeList)
                {
                    if(type.ToString().Equals(item.Key,StringComparison.InvariantCultureIgnoreCase))
                    {
                        insert = true;
                        break;
                    }
                }

                if(insert)
                {
                    list = new List<ItemData>();

                    if (item.Value == null)
                    {
                        // A null list is added rather than skipping the entry, so the type still
                        // takes its place in the result.
                        listList.Add(null); 
                        continue;
                    }

                    // The template's {0} placeholder receives the panel id; each returned row is
                    // read as column 0 label string and column 1 int id.
                    var sourceSql = string.Format(item.Value, PanelId);
                    var arrayData = DBMgr.GetArray(dbCmd, sourceSql);

                    // Every kept list except user groups, schedules and output groups starts with
                    // an unspecified item whose value is 0.
                    if (!item.Key.Equals(typeof(LibraryUserGroup).ToString()) && !item.Key.Equals(typeof(Schedule).ToString()) && !item.Key.Equals(typeof(OutputGroup).ToString()))
                    {
                        // add prefix field
                        var sourceUnspecified = new ItemData(GetString("STR_SOURCE_UNSPECIFIED"), 0, false);
                        list.Add(sourceUnspecified);
                    }

                    // When the query returns no zones, 255 items numbered 1 to 255, all with the
                    // same zone label, follow the prefix, giving 256 entries.
                    if (item.Key.Equals(typeof(Zone).ToString(), StringComparison.InvariantCultureIgnoreCase) && arrayData.Count == 0)
                    {
                        for (var i = 1; i <= 255; i++)
                        {
                            var sourceData = new ItemData(GetString("STR_SECTION_ZONE"), i, false);
                            list.Add(sourceData);
                        }
                        listList.Add(list);
                    }
                    else if (item.Key.Equals(typeof(OutputGroup).ToString(), StringComparison.InvariantCultureIgnoreCase))
                    {
                        foreach (var values in arrayData)
                        {
                            // Only output groups whose id is below DeviceIndex are kept; for
                            // example DeviceIndex 4 keeps ids 1, 2 and 3.
                            if ((int)values[1] < DeviceIndex)
                            {
                                if (list == null)
                                    list = new List<ItemData>();

                                var sourceData = new ItemData((string)values[0], (int)values[1], false);
                                list.Add(sourceData);
                            }
                        }
                        listList.Add(list);
                    }
                    else 
                    {
                        Type type = null;
                        if (item.Key.Equals(typeof(Holiday).ToString(), StringComparison.InvariantCultureIgnoreCase))
                        {
                            type = TypeMaker.GetDefType("HolidayType");
                        }
                        else if (item.Key.Equals(typeof(Schedule).ToString(), StringComparison.InvariantCultureIgnoreCase))
                        {
                            type = TypeMaker.GetDefType("SchedulKind");
                        }
                        foreach (var values in arrayData)
                        {
                            if (type != null) Enum.GetName(type, (int)values[1]);
                            // Items built in this branch pass true as the third ItemData argument,
                            // unlike the prefix, zone and output group items, which pass false.
                            var sourceData = new ItemData((string)values[0], (int)values[1], true);
                            list.Add(sourceData);
                        }
                        listList.Add(list);
                    }                       
                }            
            }

            return listList;
        }

        /// <summary>
        /// Returns the same type array that the first BuildDeviceLists overload builds, so a caller
        /// can pick a subset and pass it to the second overload.
        /// </summary>
        public static Type[] BuildDeviceTypes(TypeMaker typeMaker)
        {
            var types = (Int32[])Enum.GetValues(typeMaker.GetDefType("EventSrcType"));
            var typeArray = new Type[types.Length];
            for (var i = 0; i < types.Length; i++)
                typeArray[i] = typeMaker.GetDefType(Enum.GetName(typeof(EventSrcType), types[i]));

            return typeArray;
        }
    }
}
