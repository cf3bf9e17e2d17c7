/*
 * Static factory and lookup helpers for DGP device configuration. Each builder packs a device
 * kind, DGP id, item count, key and name field names, table name and editor type name into a
 * DGPItemData through CreateItemData. It then constructs the matching list control, calls
 * InitDataGrid and returns the control. The zone count and starting index come from the DGP's
 * first active row plus the panel model's DGP channel entry. The wireless type comes from a model
 * lookup that can chain into a second query, and ModifyStringValueToDB turns a string into a SQL
 * literal or the null expression.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Classic.Config;
using Classic.Utilities.Configuration;
using UdPluginApi.Utilities;
using ZalvaRel.Configuration;

namespace Classic.ConfigurationControl.DGP
{
    public class DGPUtils
    {
        public DGPUtils()
        {
        }

        /// <summary>
        /// A subtype whose underlying value is 0 gets 32 items; every other subtype gets 16.
        /// </summary>
        public static DGPItemList GetDGPDetailsPropBuilder(IUdFailureLog failureLog, DGPType dgpType, DGPDeviceType DGPSubType, int dgpId,
            IDbCommand dbComm, XmlPropertyParser propParser, TypeMaker typeMaker, int panelId, TypeEditorClass typeEditorsParam)
        {
            int itemsCount = 16;
            if ((int)DGPSubType == 0)
            {
                itemsCount = 32;
            }

            DGPItemList dgpPropList = new DGPItemList(failureLog,
                dgpType, DGPSubType, dgpId, itemsCount, dbComm, propParser, typeMaker, panelId, typeEditorsParam);
            dgpPropList.InitDataGrid();
            return dgpPropList;
        }

        public static DGPBaseItemList GETDGPBatchCardPropBuilder(IUdFailureLog failureLog, DGPType dgpType, DGPDeviceType DGPSubType, int dgpId,
            IDbCommand dbComm, XmlPropertyParser propParser, TypeMaker typeMaker, TypeEditorClass typeEditorsParam)
        {
            // Forty card entries, with an empty sensor type; the editor is passed by its
            // assembly-qualified type name.
            DGPItemData data = CreateItemData(DGPDeviceType.DGPCard, dgpId, 40, 
                TypesTableEntryNames.FieldNameSerial,
                TypesTableEntryNames.FieldNameSensorNo,
                string.Empty,//not needed for batched card
                TypesTableEntryNames.DGPCardsTableName,
                typeof(BatchCardEditor).AssemblyQualifiedName);

            DetailedSensorItemList dgpPropList = new DetailedSensorItemList(failureLog, data, dbComm, propParser, typeMaker, typeEditorsParam);
            dgpPropList.InitDataGrid();
            return dgpPropList;
        }

        /// <summary>
        /// Reads the panel id, DGP number and slot from the first row for this DGP id, and returns
        /// 32 when no row matches. The panel model's first channel entry at the DGP location
        /// decides the result: slot 1 or 3 doubles its ItemsCount (16 gives 32), and any other slot
        /// returns it unchanged. With no such entry the result is 0, and a missing panel model
        /// throws.
        /// </summary>
        public static int GetDGPZonesCount(IDbCommand dbComm, int dgpID)
        {
            Int32 panelID;
            int slot;
            const string panel_Channel = ZalvaRel.Configuration.TypesTableEntryNames.FieldNameSelectedSensor +
                                "," + ZalvaRel.Configuration.TypesTableEntryNames.FieldNameSensorNo +
                                "," + ZalvaRel.Configuration.TypesTableEntryNames.FieldNamesubtype;

            string q = TypesTableEntryNames.SelectActiveStatment + panel_Channel +
                TypesTableEntryNames.WhereSensorNoExpr;

            // string.Format with no arguments only parses the text and returns it unchanged, but
            // an unescaped brace throws FormatException. The id is appended directly after the
            // WHERE expression.
            string cmdText = string.Format(q + dgpID.ToString(), Array.Empty<object>());
            List<object[]> allrecords = DBMgr.GetArray(dbComm, cmdText);
            
            if (allrecords.Count == 0)
                return 32;// maximum zones
            
            // These casts need the columns boxed as int; any other type throws
            // InvalidCastException.
            panelID = (Int32)allrecords[0][0];
            int DGPNO = (int)allrecords[0][1];//it must be the same dgpID
            slot = (int)allrecords[0][2];
            
            DeviceItemData deviceData = PanelModelData.GetPanelData(dbComm, panelID);
            if (deviceData == null)
                throw (new Exception(TypesTableEntryNames.PanelDoesnotExistMsg));
            var deviceLocations = PanelModelData.GetLocationDevice(deviceData,
            PanelModelData.xmlNameSpacePrefix, PanelModelData.xmlLocationNameSpace);
            var types = deviceLocations.Get(TypesTableEntryNames.Channel);
            foreach (var typeEntry in types)
            {
                if (typeEntry.Location.Equals(ELocation.Dgp))
                {
                    if (slot.Equals(3) || slot.Equals(1))
                        return typeEntry.ItemsCount * 2;
                    else
                        return typeEntry.ItemsCount;
                }
            }
            return 0;
        }

        /// <summary>
        /// Computes this DGP's first global zone number as (DGPNO - 1) * ItemsCount +
        /// StartGlobalNo. For example, DGPNO 2, ItemsCount 16 and StartGlobalNo 1 give 17, with end
        /// 32. With no matching row, no DGP channel entry, or an ItemsCount below 2, start is not
        /// below end, so the result is 0.
        /// </summary>
        public static int GetDGPZonesStartingIndex(IDbCommand dbComm, int dgpID)
        {
            Int32 panelID;
            const string panel_Channel = ZalvaRel.Configuration.TypesTableEntryNames.FieldNameSelectedSensor +
                                "," + ZalvaRel.Configuration.TypesTableEntryNames.FieldNameSensorNo;

            string q = TypesTableEntryNames.SelectActiveStatment + panel_Channel +
                TypesTableEntryNames.WhereSensorNoExpr;

            string cmdText = string.Format(q + dgpID.ToString(), Array.Empty<object>());
            List<object[]> allrecords = DBMgr.GetArray(dbComm, cmdText);

            if (allrecords.Count == 0)
                return 0;// no panel is asociated with the selected panel

            panelID = (Int32)allrecords[0][0];
            int DGPNO = (int)allrecords[0][1];//it must be the same dgpID
            
            DeviceItemData deviceData = PanelModelData.GetPanelData(dbComm, panelID);
            if (deviceData == null)
                throw (new Exception(TypesTableEntryNames.PanelDoesnotExistMsg));
            var deviceLocations = PanelModelData.GetLocationDevice(deviceData,
            PanelModelData.xmlNameSpacePrefix, PanelModelData.xmlLocationNameSpace);
            var types = deviceLocations.Get(TypesTableEntryNames.Channel);
            int startingIndex = 0;
            int endIndex = 0;
            foreach (var typeEntry in types)
            {
                if (typeEntry.Location.Equals(ELocation.Dgp))
                {
                    startingIndex = (DGPNO - 1) * typeEntry.ItemsCount + typeEntry.StartGlobalNo;
                    endIndex = startingIndex + typeEntry.ItemsCount - 1;
                    break;
                }
            }
            if (startingIndex < endIndex)
                return startingIndex;
            return 0;
        }

        
        public static DetailPropGrid Get1230ZonePropBuilder(IUdFailureLog failureLog, DGPType dgpType, DGPDeviceType DGPSubType, int dgpId,
            IDbCommand dbComm, XmlPropertyParser propParser, TypeMaker typeMaker, TypeEditorClass typeEditorsParam)
        {
            // For DGP1230 the wireless lookup returns the empty field without querying. The
            // starting index goes through the nine-argument CreateItemData, while the other
            // builders get 0.
            string wirelessType = GetWirelessType(dgpId, dgpType, ref dbComm);
            var startingIndex = DGPUtils.GetDGPZonesStartingIndex(dbComm, dgpId);
            DGPItemData itemData = CreateItemData(DGPDeviceType.DGPZone, dgpId, 
                32,
                TypesTableEntryNames.FieldNameSerial, 
                TypesTableEntryNames.FieldNameSensorNo, wirelessType, 
                TypesTableEntryNames.DGPSensorsTable, typeof(WirelessSettingsEditor).AssemblyQualifiedName, startingIndex);

            SensorNameList dgpPropList = new SensorNameList(failureLog, itemData, dbComm, propParser, typeMaker, typeEditorsParam);
            dgpPropList.InitDataGrid();

            return dgpPropList;
        }

        public static DetailPropGrid Get1230FobPropBuilder(IUdFailureLog failureLog, DGPType dgpType, DGPDeviceType DGPSubType, int dgpId,
            IDbCommand dbComm, XmlPropertyParser propParser, TypeMaker typeMaker, TypeEditorClass typeEditorsParam)
        {
            string wirelessType = GetWirelessType(dgpId, dgpType, ref dbComm);
            // Sixteen fob entries; the eight-argument CreateItemData fixes the starting index at
            // 0.
            DGPItemData itemData = CreateItemData(DGPDeviceType.DGPFob, dgpId, 
                16,
                TypesTableEntryNames.FieldNameSerial, 
                TypesTableEntryNames.FieldNameSensorNo, wirelessType, 
                TypesTableEntryNames.DGPSensorsTable, typeof(ZoneNameEditor).AssemblyQualifiedName);
            
            DGPFobList dgpPropList = new DGPFobList(failureLog, itemData, dbComm, propParser, typeMaker, typeEditorsParam);
            dgpPropList.InitDataGrid();

            return dgpPropList;
        }

        public static DetailPropGrid GetPIDZonePropBuilder(IUdFailureLog failureLog, DGPType dgpType, DGPDeviceType DGPSubType, int dgpId,
            IDbCommand dbComm, XmlPropertyParser propParser, TypeMaker typeMaker, TypeEditorClass typeEditorsParam)
        {
            // Thirty-two zones in the zones table, with the empty text field as sensor type
            // instead of a wireless lookup.
            DGPItemData itemData = CreateItemData(DGPDeviceType.DGPZone, dgpId, 
                32,
                TypesTableEntryNames.FieldNameSerial, 
                TypesTableEntryNames.FieldNameSensorNo, 
                TypesTableEntryNames.EmptyTextField, 
                TypesTableEntryNames.DGPZonesTable, typeof(SensorPidEditor).AssemblyQualifiedName);

            DeviceZoneListControl dgpPropList = new DeviceZoneListControl(failureLog, itemData, dbComm, propParser, typeMaker, typeEditorsParam);
            dgpPropList.InitDataGrid();

            return dgpPropList;
        }

        public static DGPBaseItemList GetMacroLogicPropBuilder(IUdFailureLog failureLog, DGPType dgpType, DGPDeviceType DGPSubType, int dgpId,
            IDbCommand dbComm, XmlPropertyParser propParser, TypeMaker typeMaker, TypeEditorClass typeEditorsParam)
        {
            // Forty-eight macro entries in the macros table, with an empty sensor type.
            DGPItemData data = CreateItemData(DGPDeviceType.DGPMacroLogic, dgpId, 48,
                TypesTableEntryNames.FieldNameSerial,
                TypesTableEntryNames.FieldNameSensorNo,
                string.Empty,
                TypesTableEntryNames.DGPMacrosTable,
                typeof(MacroLogicDialogEditor).AssemblyQualifiedName);

            PidSensorItemList dgpPropList = new PidSensorItemList(failureLog, data, dbComm, propParser, typeMaker, typeEditorsParam);
            dgpPropList.InitDataGrid();
            return dgpPropList;
        }

        /// <summary>
        /// keyField is stored as keyFieldName and nameField as selectedFieldName; only this
        /// overload sets a caller-chosen startingIndex.
        /// </summary>
        private static DGPItemData CreateItemData(DGPDeviceType deviceType, int aDgpId, int aItemscount, string keyField,
            string nameField, string sensorType, string tName, string aTypeName, int startingIndex)
        {
            DGPItemData data = new DGPItemData
            {
                deviceType = deviceType,
                DGPId = aDgpId,
                itemsCount = aItemscount,
                startingIndex = startingIndex,
                keyFieldName = keyField,
                selectedFieldName = nameField,
                sensorType = sensorType,
                tableName = tName,
                typeName = aTypeName
            };
            return data;
        }

        /// <summary>
        /// Same as the overload above, with startingIndex fixed at 0.
        /// </summary>
        private static DGPItemData CreateItemData(DGPDeviceType deviceType, int aDgpId, int aItemscount, string keyField,
            string nameField, string sensorType, string tName, string aTypeName)
        {
            DGPItemData data = new DGPItemData
            {
                deviceType = deviceType,
                DGPId = aDgpId,
                itemsCount = aItemscount,
                startingIndex = 0,
                keyFieldName = keyField,
                selectedFieldName = nameField,
                sensorType = sensorType,
                tableName = tName,
                typeName = aTypeName
            };
            return data;
        }
        
        /// <summary>
        /// Reads the model from the first row. Model 3 goes to the DGP1230 branch, which returns
        /// the empty field, and any other model goes to the DGP1234 branch and its second query. No
        /// row also gives the empty field, and a DBNull model makes Convert.ToInt16 throw
        /// InvalidCastException.
        /// </summary>
        public static string GetWirelessType(int aDgpId, ref IDbCommand aCmd)
        {
            List<object[]> allRecords = DBMgr.GetArray(aCmd, string.Format(TypesTableEntryNames.WirelessTypeExpr, aDgpId));
            if (allRecords.Count >= 1)
            {
                var model = Convert.ToInt16(allRecords[0][0],System.Globalization.CultureInfo.InvariantCulture);//must be 3 ==> one way
                if (model == 3)
                    return GetWirelessType(aDgpId, DGPType.DGP1230, ref aCmd);
                else
                    return GetWirelessType(aDgpId, DGPType.DGP1234, ref aCmd);
            }
            return TypesTableEntryNames.EmptyTextField;
        }

        /// <summary>
        /// DGP1230 returns without querying. Otherwise a utility type of 1, 2 or 3 in the first row
        /// maps to HodWireless, and any other value, or no row, keeps the empty field.
        /// </summary>
        public static string GetWirelessType(int aDgpId, DGPType aType, ref IDbCommand aCmd)
        {
            string wirelessType = TypesTableEntryNames.EmptyTextField;
            if (aType == DGPType.DGP1230)
                return wirelessType;

            List<object[]> allRecords = DBMgr.GetArray(aCmd, string.Format(TypesTableEntryNames.WirelessutilTypeExpr, aDgpId));
            if (allRecords.Count >= 1)
            {
                var type = Convert.ToInt16(allRecords[0][0], System.Globalization.CultureInfo.InvariantCulture);
                switch (type)
                {
                    case 1:
                    case 2:
                    case 3:
                        wirelessType = TypesTableEntryNames.HodWireless;
                        break;
                    default:
                        wirelessType = TypesTableEntryNames.EmptyTextField;
                        break;
                }
            }
            return wirelessType;
        }

        /// <summary>
        /// Null or empty input gives the null expression. Otherwise single quotes are doubled
        /// before the text is wrapped with QuotationMark, so it's becomes it''s inside that format.
        /// </summary>
        public static string ModifyStringValueToDB(string resValue)
        {
            if (resValue == null || resValue.Length == 0)
                resValue = TypesTableEntryNames.NullExpr;
            else
                resValue = string.Format(TypesTableEntryNames.QuotationMark, resValue.Replace("'", "''"));
            return resValue;
        }
    }
}
