/*
 * Turns event-source types into lists of filter items, one sub-list per matching entry of a fixed
 * table of device queries. The first BuildDeviceLists overload builds its type array the same way
 * BuildDeviceTypes does and passes it to the second overload. The second overload walks the
 * QueryList table and keeps each entry whose key matches a requested type. It then runs that
 * entry's query for the panel and shapes the rows into ItemData.
 */
using System;
using System.Collections.Generic;
using System.Data;
using BraleNix.Config;
using ZalvaRel.Configuration;

namespace BraleNix.Utilities
{
    public static class FilterUtility
    {
        /// <summary>
        /// Maps each source-type name to a query template whose {0} is filled with the panel id;
        /// rows are read as name then device_index. A null value marks a type with no query, which
        /// still takes a null slot in the result.
        /// </summary>
        private static Dictionary<string, string> QueryList = new Dictionary<string, string>()
        {
            { "Fuse", "SELECT name, device_index FROM device WHERE panel_id = {0} AND device_type = 'Fuse'" },
            { "ZonesDev", "SELECT name, device_index FROM device WHERE panel_id = {0} AND device_type = 'ZonesDev'" },
            { "ActionDev", "SELECT name, device_index FROM device WHERE panel_id = {0} AND device_type = 'ActionDev'" },
            { "RasDev", "SELECT name, device_index FROM device WHERE panel_id = {0} AND device_type = 'RasDev'" },
            { "Dl", null },
            { "Dlchg", "SELECT name, device_index FROM device WHERE panel_id = {0} AND device_type = 'Dlchg'" },
            { "MftDev", "SELECT name, device_index FROM device WHERE panel_id = {0} AND device_type = 'MftDev'" },
            { "PCConnDev", "SELECT name, device_index FROM device WHERE panel_id = {0} AND device_type = 'PCConnDev'" },
            { "DgpDev", "SELECT name, device_index FROM device WHERE panel_id = {0} AND device_type = 'DgpDev'" },
            { "Dlpwr", null },
            { "PanelDev", "SELECT name, device_index FROM device WHERE panel_id = {0} AND device_type = 'PanelDev'" },
            { "DoorDev", "SELECT name, device_index FROM device WHERE panel_id = {0} AND device_type = 'DoorDev'" },
            { "UserDev", "SELECT name, device_index FROM device WHERE panel_id = {0} AND device_type = 'UserDev'" },
            { "ReaderDev", "SELECT name, device_index FROM device WHERE panel_id = {0} AND device_type = 'ReaderDev'" },
            { "Tamper", null },
            { "FobDev", "SELECT name, device_index FROM device WHERE panel_id = {0} AND device_type = 'FobDev'" },
            { "PathOptDev", "SELECT name, device_index FROM device WHERE panel_id = {0} AND device_type = 'PathOptDev'" },
            { "CSDev", "SELECT name, device_index FROM device WHERE panel_id = {0} AND device_type = 'CSDev'" },
            { "RegionDev", "SELECT name, device_index FROM device WHERE panel_id = {0} AND device_type = 'RegionDev'" },
            { "EUDC_LiftDev", "SELECT name, device_index FROM device WHERE panel_id = {0} AND device_type = 'EUDC_LiftDev'" },
            { "SystemDev", "SELECT name, device_index FROM device WHERE panel_id = {0} AND device_type = 'SystemDev'" }
        };

        /// <summary>Build a list of the items in the device (entities) types
        /// passed in the eventSrcType parameter, for the selected panel.
        /// Overload create types from enum EventSrcType.
        /// </summary>
        public static List<List<ItemData>> BuildDeviceLists(IDbCommand dbCommand, int PanelId, int DeviceIndex, Func<string, string> GetString, TypeMaker TypeMaker)
        {
            // Reads every numeric value of the enum type made from the SourceType resource; the
            // cast to int[] needs that enum's underlying type to be int.
            int[] vals = (int[])Enum.GetValues(TypeMaker.GetDefType(EventGridResources.SourceType));
            Type[] types = new Type[vals.Length];
            // Each value is turned back into a name through EventSrcType rather than through the
            // made type, so names follow EventSrcType's numbering; each name is then made into a
            // type.
            for (int i = 0; i < vals.Length; i++)
                types[i] = TypeMaker.GetDefType(Enum.GetName(typeof(EventSrcType), vals[i]));

            return BuildDeviceLists(types, dbCommand, PanelId, DeviceIndex, GetString, TypeMaker);
        }

        /// <summary>Build a list of the items in the specified device (entities)
        /// types, for the selected panel. Except for some types in the DQL table.
        /// </summary>
        public static List<List<ItemData>> BuildDeviceLists(Type[] typeList, IDbCommand dbCmd, int PanelId, int DeviceIndex, Func<string, string> GetString, TypeMaker TypeMaker)
        {
            List<List<ItemData>> devList = new List<List<ItemData>>();
            List<ItemData> subList;
            ItemData newItem;

            // The loop runs over the table, not over typeList, so output order follows the table,
            // and a type listed twice in typeList still yields one sub-list; requested types
            // missing from the table add nothing.
            foreach (KeyValuePair<string, string> kvp in QueryList)
            {
                // A type counts as requested when its ToString text equals the table key, ignoring
                // case.
                var exists = false;

                // check if the item that we're about to process has been requested:
                foreach (var requested in typeList)
                    if (string.Equals(requested.ToString(), kvp.Key, StringComparison.InvariantCultureIgnoreCase))
                    {
                        exists = true;
                        break;
                    }

                if (exists)
                {
                    subList = new List<ItemData>();
                    // A type with no query adds a null entry so later sub-lists keep their table
                    // positions; the fresh subList is dropped.
                    if (kvp.Value == null) devList.Add(null);
                    else
                    {
                        // For example, panel 12 turns the template into a query with panel_id =
                        // 12.
                        string qry = string.Format(kvp.Value, PanelId);
                        List<object[]> srcl = DBMgr.GetArray(dbCmd, qry);

                        // add sub-list header (unless values are dynamic)
                        if (!kvp.Key.Equals(EventSrcType.Dlchg.ToString())
                            && !kvp.Key.Equals(EventSrcType.MftDev.ToString())
                            && !kvp.Key.Equals(EventSrcType.PCConnDev.ToString()))
                        {
                            // Every queried type except Dlchg, MftDev and PCConnDev starts with an
                            // any-type item of value 0; these three key checks compare
                            // case-sensitively.
                            newItem = new ItemData(GetString(EventGridResources.TypeAny), 0, false);
                            subList.Add(newItem);
                        }

                        // When the UserDev query returns no rows, 255 placeholder users numbered 1
                        // to 255 follow the header, giving 256 items; a UserDev query that returns
                        // rows falls through to the general branch below.
                        if (kvp.Key.Equals(EventSrcType.UserDev.ToString(), StringComparison.InvariantCultureIgnoreCase)
                            && srcl.Count == 0)
                        {
                            // included value for "Detect Cardholder ID" and  "Bad Cardholder ID"
                            for (int j = 1; j <= 255; ++j)
                            {
                                ItemData tmpbuff = new ItemData(GetString("Filter_User_Device"), j, false);
                                subList.Add(tmpbuff);
                            }
                            devList.Add(subList);
                        }
                        else if (kvp.Key.Equals(EventSrcType.PCConnDev.ToString(), StringComparison.InvariantCultureIgnoreCase))
                        {
                            foreach (object[] oo in srcl)
                            {
                                // Only connections whose index is below DeviceIndex are kept, so
                                // with DeviceIndex 3 the rows 0, 1 and 2 appear; this sub-list has
                                // no header.
                                if ((int)oo[1] < DeviceIndex)
                                {
                                    if (subList == null) subList = new List<ItemData>();
                                    newItem = new ItemData((string)oo[0], (int)oo[1], false);
                                    subList.Add(newItem);
                                }
                            }
                            devList.Add(subList);                            
                        }
                        else
                        {
                            // Fuse and MftDev rows get an enum name for their index, Fuse from the
                            // Fuse resource type and MftDev from the PCConnDev one; rows of every
                            // other type keep enumStr null.
                            Type enumType = null;
                            if (kvp.Key.Equals(EventSrcType.Fuse.ToString(), StringComparison.InvariantCultureIgnoreCase))
                                enumType = TypeMaker.GetDefType(EventGridResources.Fuse);
                            else if (kvp.Key.Equals(EventSrcType.MftDev.ToString(), StringComparison.InvariantCultureIgnoreCase))
                                enumType = TypeMaker.GetDefType(EventGridResources.PCConnDev);

                            foreach (object[] oo in srcl)
                            {
                                string enumStr = null;
                                //  get any enumerated text for data
                                if (enumType != null)
                                    enumStr = Enum.GetName(enumType, (int)oo[1]);

                                // Enum.GetName gives null for an index the enum doesn't define, so
                                // such rows carry no enum text.
                                newItem = new ItemData((string)oo[0], (int)oo[1], enumStr);
                                subList.Add(newItem);
                            }
                            devList.Add(subList);
                        }
                    }
                }
            }
            return devList;
        }

        /// <summary>Build Type[] for the enum EventSrcTypes that map to:
        /// Entity table: device
        /// Storred Procedure: get_conditional_event_log_device_table_indices
        /// </summary>
        public static Type[] BuildDeviceTypes(TypeMaker typeMaker)
        {
            // Same derivation as the first BuildDeviceLists overload, but the array is returned
            // instead of passed on; it has the shape the second overload takes as typeList.
            int[] vals = (int[])Enum.GetValues(typeMaker.GetDefType(EventGridResources.SourceType));
            Type[] types = new Type[vals.Length];

            for (int i = 0; i < vals.Length; i++)
                types[i] = typeMaker.GetDefType(Enum.GetName(typeof(EventSrcType), vals[i]));

            return types;
        }
    }
}
