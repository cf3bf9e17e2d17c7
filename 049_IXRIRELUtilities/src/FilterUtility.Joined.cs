// Joined from the EvteTix utilities (016 FilterUtility.cs, the TypeMaker-based copy) into the IXRIREL family; IXRIREL's own
// FilterUtility.cs (entity-typed) stays out of the build: its entity types and StrRes exist nowhere.
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Data.OleDb;
using System.Windows.Forms;
using ZalvaRel.Configuration;
using ZalvaRel.Extensions;

namespace IXRIREL.Utilities
{
    /// <summary>
    /// This class contains the functions used by filtering and importing event log to fill combo boxes.
    /// </summary>
    public static class FilterUtility
    {
        /// <summary>
        /// The key order here fixes the order of the lists BuildDeviceLists returns, because
        /// callers index into that list. A null query still keeps a null placeholder in its
        /// position.
        /// </summary>
        private static Dictionary<string, string> _queryFilterList = new Dictionary<string, string>
        {
          {"EventSrcZone", "B_GetEventZones"},
          {"EventSrcArea", "B_GetEventAreas"},
          {"EventSrcDgp",  "B_GetEventDGPs"},
          {"EventSrcDoor", "B_GetEventDoors"},
          {"EventSrcBypassGroup", null},
          {"EventSrcPctrPt","B_GetEventPictures"},
          {"EventSrcCommunicator","B_GetEventCommands"},
          {"EventSrcRAS",  "B_GetEventRAS"},
          {"EventSrcReader","B_GetEventReaders"},
          {"EventSrcZoneGroup",null},
          {"EventSrcKeyMaster","B_GetEventCommPaths"},
          {"EventSrcVideoVerification","B_GetEventVideoPres"},
          {"EventSrcPIVZone","B_GetEventPIVZones"},
          {"EventSrcVideoMonitoring","B_GetEventMonPres"},
          {"EventSrcControlGroup",null},
          {"EventSrcUsedUser","B_GetEventUsers"},
          {"EventSrcAccessGrp","B_GetEventAccessGrps"},
          {"EventSrcReaderGroup","B_GetEventReaderGrps"},
          {"EventSrcWeekSchedule","B_GetEventWeekScheds"},
          {"EventSrcClipDevice","B_GetEventFobs"},
          {"EventSrcLNetDevice","B_GetEventLNetDevices"}
        };

        /// <summary>
        /// Builds the device lists.
        /// </summary>
        /// <param name="dbCommand">The db command.</param>
        /// <param name="PanelId">The panel id.</param>
        /// <param name="DeviceIndex">Highest device index.</param>
        /// <param name="GetString">A string resource retrieval function: Func&lt;string, string&gt;.</param>
        /// <param name="TypeMaker">The type maker.</param>
        /// <returns>A nested, ordered, and indexed list of device lists</returns>
        public static List<List<ItemData>> BuildDeviceLists(
            IDbCommand dbCommand, int PanelId, int DeviceIndex, Func<string, string> GetString, TypeMaker TypeMaker)
        {
            // One definition type is gathered for each EventSrcType value. Each type's name is
            // later matched against the keys of _queryFilterList.
            int[] evSrcValues = (int[])Enum.GetValues(TypeMaker.GetDefType(Constants_TypeMaker.UDT_EventSrcType));
            Type[] typeList = new Type[evSrcValues.Length];
            for (int i = 0; i < evSrcValues.Length; i++)
            {
                typeList[i] = TypeMaker.GetDefType(Enum.GetName(typeof(EventSrcType), evSrcValues[i]));
            }

            return BuildDeviceLists(typeList, dbCommand, PanelId, DeviceIndex, GetString, TypeMaker);
        }

        /// <summary>
        /// Filters the types by panel and area based.
        /// </summary>
        /// <param name="typeList">The type list.</param>
        /// <param name="dbCmd">The db CMD.</param>
        /// <param name="PanelId">The panel id.</param>
        /// <param name="DeviceIndex">Highest panel device index.</param>
        /// <param name="GetString">A string resource retrieval function: Func&lt;string, string&gt;.</param>
        /// <param name="TypeMaker">The type maker.</param>
        /// <returns></returns>
        public static List<List<ItemData>> BuildDeviceLists(Type[] typeList, IDbCommand dbCmd, int PanelId, int DeviceIndex, Func<string, string> GetString, TypeMaker TypeMaker)
        {
            List<ItemData> localList;

            List<List<ItemData>> returnList = new List<List<ItemData>>();
            foreach (KeyValuePair<string, string> kv in _queryFilterList)
            {
                bool isValidSrcType = false;
                foreach (Type iType in typeList)
                {
                    // The match uses Type.ToString(), which includes any namespace, so a type in a
                    // namespace will not match these bare keys.
                    if (iType.ToString().Equals(kv.Key, StringComparison.InvariantCultureIgnoreCase))
                    {
                        isValidSrcType = true;
                        break;
                    }
                }

                if (isValidSrcType)
                {
                    localList = new List<ItemData>();
                    if (kv.Value == null)
                    {
                        // The null entry keeps the positions of the later lists aligned.
                        returnList.Add(null);
                    }
                    else
                    {
                        // The query strings have no {0} placeholder, so PanelId does not end up in
                        // the query text.
                        string query = string.Format(kv.Value, PanelId);
                        List<object[]> results = DBMgr.GetArray(dbCmd, query);

                        // Don't add <None> for pictures, commands and RAS
                        if (!kv.Key.Equals("EventSrcPctrPt") &&
                            !kv.Key.Equals("EventSrcCommunicator") &&
                            !kv.Key.Equals("EventSrcRAS"))
                        {
                            ItemData iDataNone = new ItemData(GetString("StrNone"), 0, false);
                            localList.Add(iDataNone);
                        }

                        #region Check for Zones table
                        // If the database returns no PIV zones, default entries numbered 1 to 255
                        // are used, added after the <None> item.
                        if (kv.Key.Equals("EventSrcPIVZone", StringComparison.InvariantCultureIgnoreCase) && results.Count == 0)
                        {
                            // Fill the default values.
                            for (int index = 1; index <= 255; index++)
                            {
                                ItemData iData = new ItemData(GetString("StrZone"), index, false);
                                localList.Add(iData);
                            }
                            returnList.Add(localList);
                        }
                        #endregion

                        #region Filter RAS
                        else if (kv.Key.Equals("EventSrcRAS", StringComparison.InvariantCultureIgnoreCase))
                        {
                            foreach (object[] oRec in results)
                            {
                                // Only RAS rows with an index below DeviceIndex are kept. Rows are
                                // read as name, then index.
                                if ((int)oRec[1] < DeviceIndex)
                                {
                                    if (localList == null)
                                    {
                                        localList = new List<ItemData>();
                                    }

                                    ItemData iData = new ItemData((string)oRec[0], (int)oRec[1], false);
                                    localList.Add(iData);
                                }
                            }
                            returnList.Add(localList);
                        }
                        #endregion

                        #region Fill rest of lists
                        else
                        {
                            Type tEnumType = null;
                            string enumString = null;
                            if (kv.Key.Equals("EventSrcZone", StringComparison.InvariantCultureIgnoreCase))
                            {
                                tEnumType = TypeMaker.GetDefType("PBTypes.EZoneType");
                            }
                            else if (kv.Key.Equals("EventSrcCommunicator", StringComparison.InvariantCultureIgnoreCase))
                            {
                                tEnumType = TypeMaker.GetDefType("PBTypes.ECommand");
                            }

                            foreach (object[] oRec in results)
                            {
                                enumString = null;
                                if (tEnumType != null)
                                {
                                    // GetName returns null for a value the enum does not define.
                                    enumString = Enum.GetName(tEnumType, (int)oRec[1]);
                                }

                                ItemData iData = new ItemData((string)oRec[0], (int)oRec[1], enumString);
                                localList.Add(iData);
                            }
                            returnList.Add(localList);
                        }
                        #endregion
                    }
                }
            }
            return returnList;
        }

        /// <summary>
        /// Builds the device types by panel and area based.
        /// </summary>
        /// <param name="typeMaker">The type maker.</param>
        /// <returns></returns>
        public static Type[] BuildDeviceTypes(TypeMaker typeMaker)
        {
            int[] evSrcValues = (int[])Enum.GetValues(typeMaker.GetDefType(Constants_TypeMaker.UDT_EventSrcType));
            Type[] typeList = new Type[evSrcValues.Length];
            for (int i = 0; i < evSrcValues.Length; i++)
            {
                typeList[i] = typeMaker.GetDefType(Enum.GetName(typeof(EventSrcType), evSrcValues[i]));
            }

            return typeList;
        }
    }
}
