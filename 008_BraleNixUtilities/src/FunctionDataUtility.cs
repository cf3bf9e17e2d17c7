using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Data.OleDb;
using BraleNix.Config;
using ZalvaRel.Configuration;
using ZalvaRel.Extensions;

namespace BraleNix.Utilities
{
    /// <summary>
    /// This class contains the helper methods used by AddressFunctionsForm.
    /// </summary>
    public static class FunctionDataUtility
    {
        /// <summary>
        /// Makes a PanelVersion object based on the panel's protocol and firmware version.
        /// </summary>
        public static PanelVersion GetPanelVersion(IDbCommand dbCommand, int panelId)
        {
            // If Protocol is null in the database, ToString throws a NullReferenceException.
            return new PanelVersion(DBMgr.GetSingleValueFromTable(
                dbCommand, "Panels", "PanelID", panelId, "Protocol").ToString());
        }

        /// <summary>
        /// Prepares the device list.
        /// </summary>
        /// <param name="panelId">The panel id.</param>
        /// <param name="dbCommand">The db command.</param>
        /// <param name="typeMaker">The type maker.</param>
        /// <returns></returns>
        public static Dictionary<string, List<ItemData>> PrepareDeviceList(int panelId, IDbCommand dbCommand, TypeMaker typeMaker)
        {
            // The result of this call is thrown away. It repeats the query that GetPanelVersion
            // makes on the next line.
            DBMgr.GetSingleValueFromTable(dbCommand, "Panels", "PanelID", panelId, "Protocol").ToString();
            PanelVersion panelVersion = GetPanelVersion(dbCommand, panelId);

            Dictionary<string, List<ItemData>> deviceList = new Dictionary<string, List<ItemData>>();
            string query = string.Format("B_GetEventZones_sl {0}", panelId);
            List<object[]> results = DBMgr.GetArray(dbCommand, query);
            List<ItemData> dataList = new List<ItemData>();
            foreach (object[] oRec in results)
            {
                // These procedures return the id in column 0 and the name in column 1, which is
                // the opposite order to the filter queries.
                ItemData iData = new ItemData((string)oRec[1], (int)oRec[0], false);
                dataList.Add(iData);
            }
            deviceList.Add("ActivateZones", dataList);

            // Keypads & FOBs
            query = string.Format("B_GetCommandKeypads {0}", panelId);
            results = DBMgr.GetArray(dbCommand, query);
            dataList = new List<ItemData>();
            foreach (object[] oRec in results)
            {
                ItemData iData = new ItemData((string)oRec[1], (int)oRec[0], false);
                dataList.Add(iData);
            }
            deviceList.Add("Keypads&FOBs", dataList);

            // RAS
            query = string.Format("B_GetCommandRASs {0}", panelId);
            results = DBMgr.GetArray(dbCommand, query);
            dataList = new List<ItemData>();
            foreach (object[] oRec in results)
            {
                ItemData iData = new ItemData((string)oRec[1], (int)oRec[0], false);
                dataList.Add(iData);
            }
            deviceList.Add("RAS", dataList);

            // Compatible Devices
            if ((int)panelVersion.Protocol >= 3000)
            {
                query = string.Format("B_GetCommandCompatibleDevices {0}", panelId);
            }
            else
            {
                query = string.Format("PanelDetailsDH::G_CompatibleDevices_sl {0}", panelId);
            }
            results = DBMgr.GetArray(dbCommand, query);
            dataList = new List<ItemData>();
            foreach (object[] oRec in results)
            {
                ItemData iData = new ItemData((string)oRec[1], (int)oRec[0], false);
                dataList.Add(iData);
            }
            deviceList.Add("CompatibleDevices", dataList);

            // Number Types
            dataList = new List<ItemData>();
            Type t = typeMaker.GetDefType("AtsTypes.ENumberType");
            {
                int[] ids = (int[])Enum.GetValues(t);
                string[] names = Enum.GetNames(t);
                for (int i = 0; i < names.Length; i++)
                {
                    // Ids are shifted up by one, so the first enum value maps to 1.
                    ItemData iData = new ItemData(names[i], ids[i] + 1, true);
                    dataList.Add(iData);
                }
                deviceList.Add("NumberTypes", dataList);

                // Call Numbers
                dataList = new List<ItemData>();
                try
                {
                    // The parameter stays attached to the command for both stored procedures. The
                    // finally block clears it so it does not leak into the queries that follow.
                    dbCommand.AddParameter("@panelId", DbType.Int32).Value = panelId;
                    dbCommand.CommandText = "B_GetCommandCallNumbers"; // stored procedure

                    using (IDataReader reader = dbCommand.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            int iCallNumberId = reader.GetInt32(0);
                            string iCallDescription = reader.GetString(1);
                            string localResource = CultureResources.Format("CallNumberString", new object[] { iCallNumberId });
                            // The localized label is appended only when the description differs
                            // from it, ignoring case, so the same text is not shown twice.
                            ItemData iData = new ItemData(
                                (StringComparer.CurrentCultureIgnoreCase.Equals(iCallDescription, localResource)) ? iCallDescription : iCallDescription + " (" + localResource + ")", iCallNumberId, true);
                            dataList.Add(iData);
                        }
                    }

                    dbCommand.CommandText = "B_GetCommandEmailAddresses"; // stored procedure
                    using (IDataReader reader = dbCommand.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            int iEmailAddressId = reader.GetInt32(0);
                            string iEmailDescription = reader.GetString(1);
                            string localResource = CultureResources.Format("EmailAddressString", new object[] { iEmailAddressId });
                            ItemData iData = new ItemData(
                                (StringComparer.CurrentCultureIgnoreCase.Equals(iEmailDescription, localResource)) ? iEmailDescription : iEmailDescription + " (" + localResource + ")", iEmailAddressId + 128, true);
                            dataList.Add(iData);
                        }
                    }
                }
                finally
                {
                    // The list is added even when a reader throws, so the dictionary still has
                    // this key. Any rows read before the failure are kept.
                    deviceList.Add("CallNumbers&EmailAddresses", dataList);
                    dbCommand.Parameters.Clear();
                }
            }


            // Pre-Alarm Areas
            query = string.Format("B_GetCommandPreAlarmAreas {0}", panelId);
            results = DBMgr.GetArray(dbCommand, query);
            dataList = new List<ItemData>();
            foreach (object[] oRec in results)
            {
                ItemData iData = new ItemData((string)oRec[1], (int)oRec[0], false);
                dataList.Add(iData);
            }
            deviceList.Add("PreAlarmAreas", dataList);

            // PreAlarmedAreas
            query = string.Format("B_GetCommandPreAlarmedAreas {0}", panelId);
            results = DBMgr.GetArray(dbCommand, query);
            dataList = new List<ItemData>();
            foreach (object[] oRec in results)
            {
                ItemData iData = new ItemData((string)oRec[1], (int)oRec[0], false);
                dataList.Add(iData);
            }
            deviceList.Add("PreAlarmedAreas", dataList);


            // Areas
            query = string.Format("B_GetCommandAreas {0}", panelId);
            results = DBMgr.GetArray(dbCommand, query);
            dataList = new List<ItemData>();
            foreach (object[] oRec in results)
            {
                ItemData iData = new ItemData((string)oRec[1], (int)oRec[0], false);
                dataList.Add(iData);
            }
            deviceList.Add("Areas", dataList);

            // Bypass Groups
            query = string.Format("B_GetCommandBypassGrps {0}", panelId);
            results = DBMgr.GetArray(dbCommand, query);
            dataList = new List<ItemData>();
            foreach (object[] oRec in results)
            {
                ItemData iData = new ItemData((string)oRec[1], (int)oRec[0], false);
                dataList.Add(iData);
            }
            deviceList.Add("BypassGroups", dataList);

            return deviceList;
        }

        /// <summary>
        /// Determines which type of combo box to show based on function type
        /// </summary>
        /// <param name="type">The declared function type</param>
        /// <param name="areasAvailable"><c>true</c>, if areas are available, <c>false</c> otherwise.</param>
        /// <param name="typeMaker">The type maker.</param>
        /// <returns></returns>
        public static Type GetFunctionModeType(FunctionType type, out bool areasAvailable, TypeMaker typeMaker)
        {
            Type modeType = null;
            // Only the Unset, Set, DoorBell and related cases set this to true. Every other
            // function has no area selection.
            areasAvailable = false;

            switch (type)
            {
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
                case FunctionType.DGAccess:
                case FunctionType.DoorRTE:
                case FunctionType.DoorLS:
                case FunctionType.DoorUnlocked:
                case FunctionType.None:
                    break;

                case FunctionType.OpenZones:
                case FunctionType.ZonesInAlarm:
                case FunctionType.Faults:
                case FunctionType.AlarmMemory:
                case FunctionType.OutputTest:
                    modeType = typeMaker.GetDefType(Constants_TypeMaker.UDT_EShowCmd);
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
                    modeType = typeMaker.GetDefType(Constants_TypeMaker.UDT_EShowCmd);
                    areasAvailable = true;
                    break;

                case FunctionType.DoorBell:
                case FunctionType.DoorBellRAS:
                    modeType = typeMaker.GetDefType(Constants_TypeMaker.UDT_EOutputState);
                    areasAvailable = true;
                    break;

                case FunctionType.Trigger:
                    modeType = typeMaker.GetDefType(Constants_TypeMaker.UDT_ETriggerState);
                    break;

                case FunctionType.RasControl:
                    modeType = typeMaker.GetDefType("FunctionsSERA.Rascommands");
                    break;
            }
            // A null result means the function has no mode combo box.
            return modeType;
        }

        /// <summary>
        /// Gets the selected Areas to a string to be displayed.
        /// </summary>
        /// <param name="areaBits">The area bits.</param>
        public static string GetAreasString(int areaBits)
        {
            string strSelectedAreas = string.Empty;

            // Only bits 0-15 are read, and they are shown numbered from one. For example, 0x0005
            // gives "1,3".
            for (int index = 0; index < 16; index++)
            {
                if (((int)(1 << index) & areaBits) != 0)
                {
                    if (strSelectedAreas.Equals(string.Empty))
                    {
                        strSelectedAreas = (index + 1).ToString();
                    }
                    else
                    {
                        // An empty result means no areas were selected.
                        strSelectedAreas = strSelectedAreas + "," + (index + 1).ToString();
                    }
                }
            }

            return strSelectedAreas;
        }
    }
}
