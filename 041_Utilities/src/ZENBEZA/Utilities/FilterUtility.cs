/*
 * Builds the item lists that filter selectors offer for one panel by running a SQL query for each
 * requested type and shaping the rows into ItemData entries. A static map ties each filter type
 * name to a query template whose {0} is filled with the panel ID, and types with a null template
 * get a null placeholder list. BuildDeviceTypes and the first BuildDeviceLists overload derive the
 * type list from the core's EventSrcType definition. The second overload walks the map and
 * produces one list per key matched by a type in that list. The result has no keys, so its order
 * follows the map's enumeration order.
 */
using System;
using System.Collections.Generic;
using System.Data;

using ZalvaRel.Configuration;

namespace ZENBEZA.Utilities
{
    public static class FilterUtility
    {
        /// <summary>
        /// Only keys matched by a requested type produce an entry, and entries appear in the order
        /// this dictionary enumerates. DIMType has no {0}, so its query ignores the panel ID.
        /// </summary>
        private static Dictionary<string, string> filItmTblNmQry = new Dictionary<string, string>()
        {
            { "ZNDEFType",   "SELECT ZNDEFName, ZNDEFNumber FROM ZNDEF Where PANEL_INFO_ID={0} ORDER BY ZNDEFNumber" },
            { "CSDEFType",   "SELECT CSDEFName, CSDEFNumber FROM CSDEF Where PANEL_INFO_ID={0} ORDER BY CSDEFNumber" },
            { "IONType",     "SELECT IONName, IONNumber FROM ION Where PANEL_INFO_ID={0} Order By IONNumber" },
            { "RASType",     "SELECT RASName, RASNumber FROM RAS Where PANEL_INFO_ID={0} Order By RASNumber" },
            { "CPPENQManagedPanels", null },
            { "DGPType",     "SELECT DGPName, DGPNumber FROM DGP Where PANEL_INFO_ID={0} ORDER By DGPNumber" },
            { "TimeZoneType",    "SELECT TimeZoneTbl.TimeZoneName, TimeZoneTbl.TimeZoneNumber, MonthTbl.Description FROM TimeZoneTbl, MonthTbl Where PANEL_INFO_ID={0} and TimeZoneTbl.MonthId=MonthTbl.MonthId ORDER By TimeZoneTbl.TimeZoneNumber" },
            { "AccessedAreaDef", "SELECT IONName, IONNumber FROM ION Where PANEL_INFO_ID={0} AND Info2=1 Order By IONNumber" },
            { "DCDEFType",   "SELECT DCDEFName, DCDEFNumber FROM DCDEF Where PANEL_INFO_ID={0} ORDER BY DCDEFNumber" },
            { "PanelLists", null },
            { "USRType",     "SELECT USRName, USRNumber FROM USR Where PANEL_INFO_ID={0} Order By USRNumber" },
            { "PTHOPTType",  "SELECT PTHOPTName, PTHOPTNumber FROM PTHOPT Where PANEL_INFO_ID={0} Order By PTHOPTNumber" },
            { "NamedZoneFilter","SELECT ZNDEFName, ZNDEFNumber FROM ZNDEF Where PANEL_INFO_ID={0} ORDER BY ZNDEFNumber" },  // for customized filter only
            { "DLOGPNTDEF",  "SELECT DLOGPNTDEFName, DLOGPNTDEFNumber FROM DLOGPNTDEF Where PANEL_INFO_ID={0} ORDER BY DLOGPNTDEFNumber"},
            { "PanelSelectableEventTypes", null },
            { "CSNameDef",   "SELECT CSNameDefName, CSNameDefNumber FROM CSNameDEF Where PANEL_INFO_ID={0} ORDER BY CSNameDefNumber" },
            { "DIMType",     "SELECT DIMName, DIMNumber FROM DIM ORDER BY DIMNumber" },
            { "DIMCSAddr",   "SELECT DimNameDefName, DimNameDefNumber FROM DIMNAMEDEFBase Where PANEL_INFO_ID={0} AND DimNameDefDriver=4 ORDER BY DimNameDefNumber" },
            { "OfflineGroupDef", "SELECT OfflineGrpDefName, OfflineGrpDefNumber FROM UDOFFLINEGRPDEF Where PANEL_INFO_ID={0} Order By  OfflineGrpDefNumber" },
            { "GenericAreaDef",  "SELECT IONName, IONNumber FROM ION Where PANEL_INFO_ID={0} AND BaseType=155 Order By IONNumber" },
            { "SpecialAreaDef",  "SELECT IONName, IONNumber FROM ION Where PANEL_INFO_ID={0} AND BaseType=152 AND Info1 IN (19,20) Order By IONNumber" }
        };

        /// <summary>
        /// Builds the same type list as BuildDeviceTypes and passes it to the other overload.
        /// </summary>
        public static List<List<ItemData>> BuildDeviceLists(IDbCommand dbCommand, int PanelId, int DeviceIndex, Func<string, string> GetString, TypeMaker TypeMaker)
        {
            int[] sourceTypeValues = (int[])Enum.GetValues(TypeMaker.GetDefType("EventSrcType"));
            var typeList = new Type[sourceTypeValues.Length];
            for (int count = 0; count < sourceTypeValues.Length; count++)
            {
                // Each value from the core enum is named through the local EventSrcType enum, and
                // that name is turned into a definition type.
                typeList[count] = TypeMaker.GetDefType(Enum.GetName(typeof(EventSrcType), sourceTypeValues[count]));
            }

            return BuildDeviceLists(typeList, dbCommand, PanelId, DeviceIndex, GetString, TypeMaker);
        }

        /// <summary>
        /// Returns one entry per matching map key: null for a null template, otherwise a list that
        /// usually starts with an "All" item of value 0.
        /// </summary>
        public static List<List<ItemData>> BuildDeviceLists(Type[] typeList, IDbCommand dbCmd, int PanelId, int DeviceIndex, Func<string, string> GetString, TypeMaker TypeMaker)
        {
            List<ItemData> ItemList;
            List<List<ItemData>> newItemData = new List<List<ItemData>>();
            ItemData itmRowEntry;

            foreach (KeyValuePair<string, string> filItmTblNm in filItmTblNmQry)
            {
                bool needIt = false;
                foreach (Type t in typeList)
                {
                    // Matches on the type's ToString() text, case-insensitively, so the type must
                    // render exactly as the key.
                    if (t.ToString().Equals(filItmTblNm.Key, StringComparison.InvariantCultureIgnoreCase))
                    {
                        needIt = true;
                        break;
                    }
                }

                if (needIt)
                {
                    ItemList = new List<ItemData>();
                    if (filItmTblNm.Value == null)
                    {   // we need to insert a list that we won't use.
                        // The null entry keeps later lists at the same positions as their keys in
                        // the map order, and continue skips the query.
                        newItemData.Add(null);
                        continue;
                    }

                    // PanelId is inserted as a number into the SQL text.
                    string filterTableQry = string.Format(filItmTblNm.Value, PanelId);
                    List<object[]> filterTable = DBMgr.GetArray(dbCmd, filterTableQry);

                    // we add the default "all" (as first item in the device list) for all but the devices listed in the following "Equals" list.
                    if (!(filItmTblNm.Key.Equals("DGPType") ||
                          filItmTblNm.Key.Equals("TimeZoneType") ||
                          filItmTblNm.Key.Equals("AccessedAreaDef")))
                    {
                        itmRowEntry = new ItemData(GetString("ItemAllText"), 0, false);
                        ItemList.Add(itmRowEntry);
                    }

                    // With no named zones in the database, NamedZoneFilter offers the numbers 1 to
                    // 255, each with the same resource text as its name.
                    if (filItmTblNm.Key.Equals("NamedZoneFilter", StringComparison.InvariantCultureIgnoreCase) && (filterTable.Count == 0))
                    {
                        // we add numbers 1-255
                        for (int New = 1; New <= 255; New++)
                        {
                            ItemData itmRowEntryNew = new ItemData(GetString("NamedZoneFilter"), New, false);
                            ItemList.Add(itmRowEntryNew);
                        }

                        newItemData.Add(ItemList);
                    }
                    else if (filItmTblNm.Key.Equals("AccessedAreaDef", StringComparison.InvariantCultureIgnoreCase))
                    {
                        foreach (object[] row in filterTable)
                        {
                            // Only areas numbered below DeviceIndex are listed; for example,
                            // DeviceIndex 10 keeps areas numbered up to 9. This list has no All
                            // item.
                            if ((int)row[1] < DeviceIndex)
                            {
                                if (ItemList == null)
                                    ItemList = new List<ItemData>();
                                itmRowEntry = new ItemData((string)row[0], (int)row[1], false);
                                ItemList.Add(itmRowEntry);
                            }
                        }
                        newItemData.Add(ItemList);
                    }
                    else
                    {
                        // Items with a description type are shown by: Number - Description
                        Type typeDef = null;
                        // Zone and time zone rows get a description from the enum member named by
                        // their number; an undefined number gives a null description.
                        if (filItmTblNm.Key.Equals("ZNDEFType", StringComparison.InvariantCultureIgnoreCase))
                            typeDef = TypeMaker.GetDefType("AsZNType");
                        else if (filItmTblNm.Key.Equals("TimeZoneType", StringComparison.InvariantCultureIgnoreCase))
                            typeDef = TypeMaker.GetDefType("AsNZType");
                        foreach (object[] row in filterTable)
                        {
                            string description = null;
                            if (typeDef != null)
                                description = Enum.GetName(typeDef, (int)row[1]);

                            // Column 0 must be a string and column 1 an int; other column types
                            // make these casts throw InvalidCastException.
                            itmRowEntry = new ItemData((string)row[0], (int)row[1], description);
                            ItemList.Add(itmRowEntry);
                        }

                        newItemData.Add(ItemList);
                    }
                }
            }
            return newItemData;
        }

        // This module returns the event source types that this application supports based on what is available in the core.
        public static Type[] BuildDeviceTypes(TypeMaker typeMaker)
        {
            // Values come from the core's EventSrcType definition and names from the local
            // EventSrcType enum, so the result holds one type per core value.
            int[] sourceTypeValues = (int[])Enum.GetValues(typeMaker.GetDefType("EventSrcType"));
            var typeList = new Type[sourceTypeValues.Length];
            for (int count = 0; count < sourceTypeValues.Length; count++)
            {
                typeList[count] = typeMaker.GetDefType(Enum.GetName(typeof(EventSrcType), sourceTypeValues[count]));
            }

            return typeList;
        }
    }
}
