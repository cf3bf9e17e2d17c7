/*
 * Creates or updates the database rows that make up a blocklock setup for one panel: zones of
 * several types, filters, outputs, area-zone links and RAS area rows. Subclasses implement Create
 * and call the protected helpers with a shared IDbTransaction. Each helper opens its own command
 * on that transaction's connection, so all writes land in the caller's transaction. A device row
 * is found by panel id and index through GetDeviceId. If none is found, an insert is built from
 * property-bag defaults, per-type values and overrides; if one is found, an update keyed by panel
 * and index is built instead. CreateFilter keeps lastFilterIndex so that successive filters take
 * free slots above the previous one, and it records each new filter in createdElements.
 */
using EvteTix.Config;
using EvteTix.Utilities;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using ZalvaRel.Configuration;
using ZalvaRel.Extensions;
using UdPluginApi.Framework;

namespace EvteTix.ConfigurationControl.Blocklock.Creators
{
    /// <summary>
    /// Every lookup, insert and update condition issued by an instance uses the single panelId
    /// given to the constructor, so one instance serves exactly one panel.
    /// </summary>
    public abstract class BaseCreator
    {
        protected readonly IUdDbConnectionFactory dbConnectionFactory;

        protected bool filterCreated;
        /// <summary>
        /// Bound as the panel parameter in GetDeviceId, written into the PanelField column on
        /// inserts, and used as the PanelId condition on updates.
        /// </summary>
        protected int panelId;
        /// <summary>
        /// Supplies the default column values for a device type through PropertyBagCreator and the
        /// free-position searches used for filters.
        /// </summary>
        private PropertyBuilder propertyBuilder;
        /// <summary>
        /// Each descriptor gives the table name, key, panel and index column names, and DevType for
        /// one device kind. GetDeviceId and the insert and update builders read them, so one set of
        /// helpers serves zones, outputs, filters, RAS and areas.
        /// </summary>
        protected TTreeDeviceData zonesDev;
        protected TTreeDeviceData outputDev;
        protected TTreeDeviceData filtersDev;
        protected TTreeDeviceData rasDev;
        protected TTreeDeviceData areasDev;
        /// <summary>
        /// Starts at 0. CreateFilter searches for a free filter slot above this value and then
        /// stores the index it received, so successive calls on one instance get rising filter
        /// indexes.
        /// </summary>
        private int lastFilterIndex;

        /// <summary>
        /// Implemented by each concrete creator; the result can carry the filter descriptions that
        /// CreateFilter adds to createdElements.
        /// </summary>
        public abstract CreatedElements Create(ConfigurationOptions options);

        /// <summary>
        /// Shared across all helper calls on this instance; CreateFilter appends a line to
        /// filtersCreated for every filter it inserts.
        /// </summary>
        protected CreatedElements createdElements = new CreatedElements();

        protected BaseCreator(TTreeDeviceData zonesDev, TTreeDeviceData outputDev, TTreeDeviceData filtersDev, TTreeDeviceData rasDev, TTreeDeviceData areasDev, IUdDbConnectionFactory dbConnectionFactory, PropertyBuilder propBuilder, int panelId)
        {
            this.dbConnectionFactory = dbConnectionFactory;
            this.zonesDev = zonesDev;
            this.outputDev = outputDev;
            this.filtersDev = filtersDev;
            this.rasDev = rasDev;
            this.areasDev = areasDev;
            this.propertyBuilder = propBuilder;
            this.panelId = panelId;
        }

        /// <summary>
        /// Gets the device identifier.
        /// </summary>
        /// <param name="deviceIndex">Index of the device.</param>
        /// <param name="command">The command.</param>
        /// <param name="deviceData">The device data.</param>
        /// <returns></returns>
        protected int GetDeviceId(int deviceIndex, IDbCommand command, TTreeDeviceData deviceData)
        {
            // Cleared first because callers reuse the same command, and parameters left from an
            // earlier statement would otherwise be sent along with this query.
            command.Parameters.Clear();
            // The resource format is filled with the descriptor's key column, table, panel column
            // and index column, so the same lookup works for every device kind.
            command.CommandText = string.Format(Resources.SQLgetItemIdForIndex, deviceData.KeyField, deviceData.TableName,deviceData.PanelField, deviceData.IndexField);
            command.AddParameter(Resources.SQLParamPanelId, DbType.Int32).Value = panelId;
            command.AddParameter(Resources.SQLparamIndex, DbType.Int32).Value = deviceIndex;

            // Stays 0 when no row matches. Callers treat 0 as absent: the zone and output methods
            // then insert, and SetAreasZonesAssign skips its writes.
            int itemId = 0;

            using (IDataReader reader = command.ExecuteReader())
            {
                if (reader.Read())
                {
                    itemId = reader.GetInt32(0);
                }
            }
            // Cleared again so the caller can put its own text and parameters on the same command
            // straight after the lookup.
            command.Parameters.Clear();

            return itemId;
        }


        /// <summary>
        /// Prepares the insert zone.
        /// </summary>
        /// <param name="zoneIndex">Index of the zone.</param>
        /// <param name="command">The command.</param>
        /// <param name="zoneType">Type of the zone.</param>
        /// <param name="parameters"></param>
        protected void PrepareInsertZone(int zoneIndex, IDbCommand command, int zoneType,
            Dictionary<string, object> parameters)
        {
            // Builds the column map in three layers: property-bag defaults, then the zone type's
            // values, then the caller's parameters, with later layers winning. For example, type
            // 11 sets DoorA to 1, the lock monitor parameters set DoorA to 0, and 0 is inserted.
            IDictionary<string, object> insertDefaults = propertyBuilder.PropertyBagCreator(zonesDev.DevType).GetDefaultsForDB();
            // Index and panel are written before the overlays, so a type value or parameter using
            // the same key would replace them.
            insertDefaults[zonesDev.IndexField] = zoneIndex;
            insertDefaults[zonesDev.PanelField] = panelId;

            // Type values replace bag defaults with the same key, and keys the bag lacks become
            // extra columns of the insert.
            foreach (var item in GetDefaultValuesForZoneType(zoneType))
            {
                if (insertDefaults.ContainsKey(item.Key))
                {
                    insertDefaults[item.Key] = item.Value;
                }
                else
                {
                    insertDefaults.Add(item);
                }
            }

            // Applied last, so an entry such as NameD from the caller overrides the 0 that the
            // type 1, 7 and 11 defaults give it.
            foreach (var parametar in parameters)
            {
                if (insertDefaults.ContainsKey(parametar.Key))
                {
                    insertDefaults[parametar.Key] = parametar.Value;
                }
                else
                {
                    insertDefaults.Add(parametar);
                }

            }

            // Only sets the command text and string parameters; the caller runs ExecuteNonQuery
            // afterwards.
            InsertSQLBuilder(command, insertDefaults, zonesDev.TableName);
        }
        /// <summary>
        /// Buildes the SQL Insert command.
        /// </summary>
        /// <param name="command">The command.</param>
        /// <param name="insertDefaults">The insert defaults.</param>
        /// <param name="tableName">Name of the table.</param>
        protected void InsertSQLBuilder(IDbCommand command, IDictionary<string, object> insertDefaults, string tableName)
        {
            // Builds "insert into T(k1,k2,...) values (v1,v2,...)". Keys and values are walked in
            // two separate loops, so they line up only because one dictionary, unchanged between
            // loops, yields them in the same order.
            command.Parameters.Clear();
            int i = 1;
            string valueToAdd;
            StringBuilder queryBuilder = new StringBuilder(@"insert into " + tableName + @"(");

            i = 1;
            foreach (string key in insertDefaults.Keys)
            {
                
                // The last key is written with no separator. The ")" that closes the column list
                // is added with " values (" after the loop.
                if (i == insertDefaults.Count)
                {
                    queryBuilder.Append(key);
                }
                else
                {
                    queryBuilder.Append(key+ ",");
                    i++;
                }

            }
            queryBuilder.Append(") values (");

            i = 1;
            // Example: {a:"x", b:true, c:null, d:5} on table T gives "insert into T(a,b,c,d)
            // values (@value1,1,null,5)". Only the string is sent as a parameter; every other
            // value is written into the SQL text.
            foreach (object value in insertDefaults.Values)
            {
                valueToAdd = string.Empty;
                if (value == null)
                {
                    valueToAdd = "null";
                }
                else if (value.GetType() == typeof(string))
                {
                    // The parameter name carries i, which equals the value's 1-based position,
                    // because i rises only for entries that are not last; the second value, if it
                    // is a string, becomes @value2.
                    valueToAdd = @"@value" + i;
                    command.AddParameter(valueToAdd, DbType.String).Value = value;
                }
                else if (value.GetType() == typeof(bool))
                {
                    // Booleans are written as the literals 1 and 0 rather than True or False.
                    if (value.ToString() == "True")
                    {
                        valueToAdd = @"1";
                    }
                    else
                    {
                        valueToAdd = @"0";
                    }
                }
                else
                {
                    // Numbers and other non-string values go in as their ToString text.
                    valueToAdd = value.ToString();
                }
                // The last value closes the values list with ")", matching the ")" that closed the
                // column list before " values (".
                if (i == insertDefaults.Count)
                {
                    queryBuilder.Append(valueToAdd + ")");
                }
                else
                {
                    queryBuilder.Append(valueToAdd + ",");
                    i++;
                }
            }
            command.CommandText = queryBuilder.ToString();
        }
        /// <summary>
        /// Gets the default values for type of the zone.
        /// </summary>
        /// <param name="zonetype">The zonetype.</param>
        /// <returns></returns>
        protected Dictionary<string, object> GetDefaultValuesForZoneType(int zonetype)
        {
            // Returns a new dictionary on each call, so callers may add to it or change it. An
            // unknown type code yields an empty map, so the insert then uses bag defaults only.
            // Null entries become SQL null in InsertSQLBuilder and use the null format in
            // PrepareUpdateCommandForItem.
            switch (zonetype)
            {
                // In case of choosing Door Contact for zone type
                case 1:
                    return new Dictionary<string, object>
                         {
                              {@"ztype",1},
                              {@"BilateralOpt",0},
                              {@"ArmAllIfG1",0},
                              {@"autoReset",0},
                              {@"followZ",0},
                              {@"HierarchyClass",0},
                              {@"EntryDly",0},
                              {@"ExitDly",0},
                              {@"InputP",1 },
                              {@"TReset",1 },
                              {@"onE",0 },
                              {@"oship",0  },
                              {@"otime",0  },
                              {@"attr",null},
                              {@"ool",null},
                              {@"CDevType",0 },
                              {@"bp6",0 },
                              {@"bp7",0 },
                              {@"NameD",0 },
                              {@"NameP",0 },
                              {@"BiDoorTimeout",0 },
                              {@"DoorA",1},
                         };
                // In case of choosing Tamper for zone type
                case 7:
                    return new Dictionary<string, object>
                              {
                              {@"ztype",7},
                              {@"FinalDly", 0},
                              {@"BypassSAMZ", 0},
                              {@"ARDelayLevel", 0},
                              {@"ARDelayMode", 0},
                              {@"TSO", 0},
                              {@"RSO", 0},
                              {@"EOL", 0},
                              {@"DwellTime", 0},
                              {@"onE", 0},
                              {@"oship", 0},
                              {@"otime", 0},
                              {@"BilateralOpt", 0},
                              {@"ArmAllIfG1", 0},
                              {@"autoReset", 0},
                              {@"followZ", 0},
                              {@"HierarchyClass", 0},
                              {@"EntryDly", 0},
                              {@"ExitDly", 0},
                              {@"InputP", 1},
                              {@"TReset", 1},
                              {@"attr", null},
                              {@"ool", null},
                              {@"CDevType", 0},
                              {@"bp6", 0},
                              {@"bp7", 0},
                              {@"NameD", 0},
                              {@"NameP", 0},
                              {@"NameS", 0},
                              {@"NameE", 0},
                              {@"BiDoorTimeout", 0},
                              {@"DoorA",1}
                         };
                // Unlike the other types, it sets autoReset to 2 and BilateralOpt to 1, adds OthZ,
                // LockMode, LockLevel and LockDelay, and has no attr, ool or BiDoorTimeout entry.
                case 9:
                    return new Dictionary<string, object>
                              {
                              {@"ztype", 9},
                              {@"autoReset",2 },
                              {@"BilateralOpt", 1},
                              {@"OthZ", 1},
                              {@"LockMode", 0},
                              {@"ARDelayLevel", 0},
                              {@"ARDelayMode", 0},
                              {@"TSO", 0},
                              {@"RSO", 0},
                              {@"LockLevel", 0},
                              {@"LockDelay", 0},
                              {@"EOL", 0},
                              {@"DwellTime", 0},
                              {@"onE", 0},
                              {@"oship", 0},
                              {@"HierarchyClass", 0},
                              {@"followZ", 0},
                              {@"EntryDly", 0},
                              {@"ExitDly", 0},
                              {@"otime", 0},
                              {@"CDevType", 0},
                              {@"bp6", 0},
                              {@"bp7", 0},
                              {@"NameD", 0},
                              {@"NameP", 0},
                              {@"NameS", 0},
                              {@"NameE", 0},
                              {@"DoorA",1}
                         };

                // The set used by UpdateLockMonitorZoneForBlocklock. It has no EntryDly,
                // HierarchyClass, followZ or TReset key, which is why that method can add them
                // with Add.
                case 11:
                    return new Dictionary<string, object>
                              {
                              {@"ztype", 11},
                              {@"TSO", 0},
                              {@"DwellTime", 0},
                              {@"onE", 0},
                              {@"oship", 0},
                              {@"BilateralOpt", 0},
                              {@"ArmAllIfG1", 0},
                              {@"autoReset", 0},
                              {@"FinalDly", 0},
                              {@"BypassSAMZ", 0},
                              {@"attr", null},
                              {@"ool", null},
                              {@"bp6", 0},
                              {@"bp7", 0},
                              {@"NameD", 0},
                              {@"NameP", 0},
                              {@"NameS", 0},
                              {@"NameE", 0},
                              {@"BiDoorTimeout", 0},
                              {@"DoorA", 1}
                         };
                default:
                    return new Dictionary<string, object>();
            }
        }

        protected void AddParameter(IDbCommand command, string propertyName, int value)
        {
            // The first ')' must be the one closing the column list, so no earlier ')' may appear
            // in the text.
            command.CommandText = command.CommandText.Insert(command.CommandText.IndexOf(')'), @"," + propertyName);
            // The last ')' must be the one closing the values list.
            command.CommandText = command.CommandText.Insert(command.CommandText.LastIndexOf(')'), @",@" + propertyName);
            command.AddParameter(@"@" + propertyName, DbType.Int32).Value = value;
        }

        /// <summary>
        /// Same column insertion as above, but the parameter is bound to DBNull.Value so the column
        /// is written as null.
        /// </summary>
        protected void AddParameter(IDbCommand command, string propertyName)
        {
            command.CommandText = command.CommandText.Insert(command.CommandText.IndexOf(')'), @"," + propertyName);
            command.CommandText = command.CommandText.Insert(command.CommandText.LastIndexOf(')'), @",@" + propertyName);
            command.AddParameter(@"@" + propertyName,DbType.Int32).Value = DBNull.Value;
        }
        /// <summary>
        /// Keeps the result within 16 characters by trimming the name, never the suffix. Example:
        /// "Front Entrance Door" with "CWM" allows 16 - 4 = 12 name characters and gives "Front
        /// Entran CWM"; "Block A" with "Alarm SC" fits exactly (7 + 1 + 8 = 16).
        /// </summary>
        protected string CreateName(string name, string suffix)
        {
            // The extra 1 accounts for the space placed between name and suffix.
            if (name.Length <= 16 - (suffix.Length + 1))
            {
                return string.Format(@"{0} {1}", name, suffix);
            }
            return string.Format(@"{0} {1}", name.Substring(0, 16 - (suffix.Length + 1)), suffix);
        }
        /// <summary>
        /// Initialize command for valus update.
        /// </summary>
        /// <param name="command">The command.</param>
        /// <param name="values">The values to update.</param>
        /// <param name="conditions">The update conditions.</param>
        /// <param name="nodeType">Type of the node.</param>
        protected void PrepareUpdateCommandForItem(IDbCommand command,
                                                   Dictionary<string, object> values,
                                                   Dictionary<string, int> conditions,
                                                   TTreeDeviceData nodeType)
        {
            // Each entry is formatted with its key; non-null values are written into the text
            // directly, and null values use the separate null format that takes only the key.
            StringBuilder updateValues = new StringBuilder();

            foreach (var val in values)
            {
                if (val.Value == null)
                {
                    updateValues.Append(string.Format(Resources.UpdateComaString, val.Key));
                }
                else
                {
                    updateValues.Append(string.Format(Resources.UpdateCommandString, val.Key, val.Value));
                }
            }

            // Example: {PanelId:5, zoneIndex:12} gives "PanelId=5 and zoneIndex=12".
            string updateConditions = string.Join(@" and ", conditions.Select(condition => condition.Key + @"=" + condition.Value));

            // Removes the first two characters of the joined text, so the formats must begin with
            // a two-character separator. The values map must not be empty, because Remove throws
            // on an empty builder.
            updateValues.Remove(0, 2);         
            // No parameters are used, since every value sits in the text; clearing drops leftovers
            // from the earlier GetDeviceId call.
            command.Parameters.Clear();
            command.CommandText = SqlCommandBuilder.BuildUpdateSQLCommand(nodeType.TableName, updateValues.ToString(), updateConditions);
        }

        /// <summary>
        /// Updates Areas_Zones.DEVICE for selected Zone.
        /// </summary>
        /// <param name="command">The command.</param>
        /// <param name="idZone">Id of the zone.</param>
        /// <param name="areaIndex">Index of the area.</param>
        /// <returns></returns>
        protected int SetAreasZonesAssign(IDbCommand command,int idZone, int areaIndex)
        {
            // Returns the area's key id, or 0 when the area index has no row on this panel.
            int idArea = 0;

            idArea = GetDeviceId(areaIndex, command, areasDev);

            // When the area is missing, nothing is written and the zone keeps whatever links it
            // had.
            if (idArea > 0)
            {
                command.Parameters.Clear();
                // The first statement gets only the zone id and runs as a non-query with its
                // result ignored; the new relation is inserted after it.
                command.CommandText = Resources.SQLCheckAreaZoneRelation;
                command.AddParameter(Resources.SQLParamIDZONE, DbType.Int32).Value = idZone;
                command.ExecuteNonQuery();
                command.Parameters.Clear();

                command.CommandText = Resources.SQLCreateAreaZoneRelation;
                command.AddParameter(Resources.SQLParamIDZONE, DbType.Int32).Value = idZone;
                command.AddParameter(Resources.SQLParamIDAREA, DbType.Int32).Value = idArea;
                command.ExecuteNonQuery();
                command.Parameters.Clear();
            }
            return idArea;
        }
      
        /// <summary>
        /// Makes sure both the RAS area row and the RAS area state row exist for this keypad and
        /// area pair. Each row is checked and created separately, so an existing one is kept.
        /// Running in the caller's transaction lets the checks see rows inserted earlier in it.
        /// </summary>
        protected void UpdateRasData(int keypadIndex, int areaIndex, IDbTransaction transaction)
        {
            if (!CheckExistRasArea(keypadIndex, areaIndex, transaction))
            {
                CreateRasArea(keypadIndex, areaIndex, transaction);
            }

            if (!CheckExistRasAreaState(keypadIndex, areaIndex, transaction))
            {
                CreateRasAreaState(keypadIndex, areaIndex, transaction);
            }
        }

        private void CreateRasAreaState(int keypadIndex, int areaIndex, IDbTransaction transaction)
        {
            // A fresh command is tied to the caller's transaction so that the insert joins it.
            using (IDbCommand command = transaction.Connection.CreateCommand())
            {
                command.Transaction = transaction;
                // Both ids are resolved again here rather than passed in. A missing keypad or area
                // gives 0, and that 0 is bound unchanged.
                int KPAreaKeyId = GetDeviceId(keypadIndex, command, rasDev);
                int areaKeyId = GetDeviceId(areaIndex, command, areasDev);

                command.CommandText = Resources.SQLInsertIntoRAS_ARSTATE;
                command.AddParameter(Resources.SQLParamIDAREA, DbType.Int32).Value = areaKeyId;
                command.AddParameter(Resources.SQLParamIDRAS, DbType.Int32).Value = KPAreaKeyId;
                command.ExecuteNonQuery();
                command.Parameters.Clear();
            }
        }

        private void CreateRasArea(int keypadIndex, int areaIndex, IDbTransaction transaction)
        {
            using (IDbCommand command = transaction.Connection.CreateCommand())
            {
                command.Transaction = transaction;
                int KPAreaKeyId = GetDeviceId(keypadIndex, command, rasDev);
                int areaKeyId = GetDeviceId(areaIndex, command, areasDev);
                command.CommandText = Resources.SQLInsertintoRas_Area;
                command.AddParameter(Resources.SQLParamIDAREA, DbType.Int32).Value = areaKeyId;
                command.AddParameter(Resources.SQLParamIDRAS, DbType.Int32).Value = KPAreaKeyId;
                command.ExecuteNonQuery();
                command.Parameters.Clear();
            }
        }

        /// <summary>
        /// True when the select returns a positive count for the keypad and area ids.
        /// </summary>
        private bool CheckExistRasArea(int keypadIndex, int areaIndex, IDbTransaction transaction)
        {
            int exist = 0;

            using (IDbCommand command = transaction.Connection.CreateCommand())
            {
                command.Transaction = transaction;
                int KPAreaKeyId = GetDeviceId(keypadIndex, command, rasDev);
                int areaKeyId = GetDeviceId(areaIndex, command, areasDev);
                command.CommandText = Resources.SQLSelectFromRas_Area;
                command.AddParameter(Resources.SQLParamIDAREA, DbType.Int32).Value = areaKeyId;
                command.AddParameter(Resources.SQLParamIDRAS, DbType.Int32).Value = KPAreaKeyId;
                // The cast throws if the scalar is null or is not an Int32, so the query must
                // return an integer value.
                exist = (int)command.ExecuteScalar();
                command.Parameters.Clear();
            }

            return exist > 0;
        }

        private bool CheckExistRasAreaState(int keypadIndex, int areaIndex, IDbTransaction transaction)
        {
            int exist = 0;

            using (IDbCommand command = transaction.Connection.CreateCommand())
            {
                command.Transaction = transaction;
                int KPAreaKeyId = GetDeviceId(keypadIndex, command, rasDev);
                int areaKeyId = GetDeviceId(areaIndex, command, areasDev);
                command.CommandText = Resources.SQLSelectFromRAS_ARSTATE;
                command.AddParameter(Resources.SQLParamIDAREA, DbType.Int32).Value = areaKeyId;
                command.AddParameter(Resources.SQLParamIDRAS, DbType.Int32).Value = KPAreaKeyId;
                exist = (int)command.ExecuteScalar();
                command.Parameters.Clear();
            }

            return exist > 0;
        }

        /// <summary>
        /// Updates the lock monitor zone for blocklock.
        /// </summary>
        /// <param name="lockMonitorZoneIndex">Index of the lock monitor zone.</param>
        /// <param name="transaction">The transaction.</param>
        /// <param name="areaIndex">Index of the area.</param>
        /// <param name="blocklockName">Name of the blocklock.</param>
        /// <param name="name">Name of the zone.</param>
        /// <returns></returns>
        protected string UpdateLockMonitorZoneForBlocklock(int lockMonitorZoneIndex, IDbTransaction transaction, int areaIndex, string blocklockName, string name)
        {
            string createdZoneName;
            int idZone;

            using (IDbCommand command = transaction.Connection.CreateCommand())
            {
                command.Transaction = transaction;
                // 0 means no zone row at this index, so one is inserted; otherwise the existing
                // row is updated.
                idZone = GetDeviceId(lockMonitorZoneIndex, command, zonesDev);
                if (idZone == 0)
                {
                    // These overrides are applied after the type 11 values in PrepareInsertZone,
                    // so DoorA and TReset become 0 instead of the type's 1.
                    Dictionary<string, object> parameters = new Dictionary<string, object>();
                    parameters.Add("EntryDly", 0);
                    parameters.Add("HierarchyClass", 0);
                    parameters.Add("followZ", 0);
                    parameters.Add("DoorA", 0);
                    parameters.Add("TReset", 0);
                    parameters.Add("NameD", CreateName(blocklockName,name));
                    // Kept so the caller can report the name of the zone it created.
                    createdZoneName = parameters["NameD"].ToString();
                    PrepareInsertZone(lockMonitorZoneIndex, command, 11, parameters);                    
                }
                else
                {
                    // The update writes every type 11 value plus the overrides; NameD, NameP,
                    // NameS and NameE come from the type values as 0.
                    Dictionary<string, object> insertDefaults = GetDefaultValuesForZoneType(11);
                    insertDefaults.Add("EntryDly", 0);
                    insertDefaults.Add("HierarchyClass", 0);
                    insertDefaults.Add("followZ", 0);
                    // DoorA already exists in the type 11 map, so it is set by indexer; Add would
                    // throw for an existing key.
                    insertDefaults["DoorA"] = 0;
                    insertDefaults.Add("TReset", 0);
                    
                    // The update matches rows on the PanelId and zoneIndex columns named here.
                    Dictionary<string, int> conditions = new Dictionary<string, int>
                             {{"PanelId", panelId},
                              {"zoneIndex", lockMonitorZoneIndex}
                             };
                    createdZoneName = string.Empty;
                    PrepareUpdateCommandForItem(command, insertDefaults, conditions, zonesDev);
                }
                // Runs whichever insert or update the branch prepared, inside the caller's
                // transaction.
                command.ExecuteNonQuery();
                // Called on the same command after the write, with this panel, the zones kind and
                // the zone index.
                DeviceDataAccess.DeleteDevice(panelId, ATSDevices.zones, lockMonitorZoneIndex, command);

                // Looked up again because on the insert path idZone was 0 before the row existed.
                idZone = GetDeviceId(lockMonitorZoneIndex, command, zonesDev);
                SetAreasZonesAssign(command, idZone, areaIndex);
            }

            return createdZoneName;
        }

        /// <summary>
        /// Updates the door contact zone for blocklock.
        /// </summary>
        /// <param name="doorContactZoneIndex">Index of the door contact zone.</param>
        /// <param name="transaction">The transaction.</param>
        /// <param name="areaIndex">Index of the area.</param>
        /// <param name="blocklockName">Name of the blocklock.</param>
        /// <returns></returns>
        protected string UpdateDoorContactZoneForBlocklock(int doorContactZoneIndex, IDbTransaction transaction, int areaIndex, string blocklockName)
        {
            string createdZoneName;
            using (IDbCommand command = transaction.Connection.CreateCommand())
            {
                command.Transaction = transaction;
                int idZone = GetDeviceId(doorContactZoneIndex, command, zonesDev);
                if (idZone == 0)
                {
                    Dictionary<string, object> parameters = new Dictionary<string, object>();
                    parameters.Add("NameD", CreateName(blocklockName, Resources.MovementSensorEnclosed));
                    createdZoneName = parameters["NameD"].ToString();
                    PrepareInsertZone(doorContactZoneIndex, command, 1, parameters);
                }
                else
                {
                    Dictionary<string, object> insertDefaults = GetDefaultValuesForZoneType(1);
                    Dictionary<string, int> conditions = new Dictionary<string, int>
                             {
                              {@"PanelId",panelId},
                              {@"zoneIndex",doorContactZoneIndex}
                             };
                    createdZoneName = string.Empty;
                    PrepareUpdateCommandForItem(command, insertDefaults, conditions, zonesDev);
                }
                command.ExecuteNonQuery();
                DeviceDataAccess.DeleteDevice(panelId, ATSDevices.zones, doorContactZoneIndex, command);
                
                idZone = GetDeviceId(doorContactZoneIndex, command, zonesDev);                
                SetAreasZonesAssign(command, idZone, areaIndex);
            }
            return createdZoneName;
        }

        /// <summary>
        /// Updates the tamper zone for blocklock.
        /// </summary>
        /// <param name="tamperZoneIndex">Index of the tamper zone.</param>
        /// <param name="transaction">The transaction.</param>
        /// <param name="areaIndex">Index of the area.</param>
        /// <param name="blocklockName">Name of the blocklock.</param>
        /// <returns></returns>
        protected string UpdateTamperZoneForBlocklock(int tamperZoneIndex, IDbTransaction transaction, int areaIndex, string blocklockName)
        {
            string createdZoneName;
            using (IDbCommand command = transaction.Connection.CreateCommand())
            {
                command.Transaction = transaction;
                int idZone = GetDeviceId(tamperZoneIndex, command, zonesDev);
                if (idZone == 0)
                {
                    Dictionary<string, object> parameters = new Dictionary<string, object>();
                    parameters.Add("NameD", CreateName(blocklockName, Resources.Tamper));
                    createdZoneName = parameters["NameD"].ToString();
                    PrepareInsertZone(tamperZoneIndex, command, 7, parameters);
                }
                else
                {
                    Dictionary<string, object> insertDefaults = GetDefaultValuesForZoneType(7);
                    Dictionary<string, int> conditions = new Dictionary<string, int>
                             {
                              {@"PanelId",panelId},
                              {@"zoneIndex",tamperZoneIndex}
                             };
                    createdZoneName = string.Empty;
                    PrepareUpdateCommandForItem(command, insertDefaults, conditions, zonesDev);
                }
                command.ExecuteNonQuery();
                DeviceDataAccess.DeleteDevice(panelId, ATSDevices.zones, tamperZoneIndex, command);

                idZone = GetDeviceId(tamperZoneIndex, command, zonesDev);
                SetAreasZonesAssign(command, idZone, areaIndex);
            }
            return createdZoneName;
        }
        /// <summary>
        /// Checks if filter created.
        /// </summary>
        /// <param name="transaction">The transaction.</param>
        /// <param name="filterId">The filter identifier.</param>
        /// <returns></returns>
        protected bool CheckIfFilterCreated(IDbTransaction transaction, int filterId)
        {
            return CheckIfDeviceCreated(transaction, filterId, filtersDev.Caption);
        }
        /// <summary>
        /// Checks if output created.
        /// </summary>
        /// <param name="transaction">The transaction.</param>
        /// <param name="outputId">The output identifier.</param>
        /// <returns></returns>
        protected bool CheckIfOutputCreated(IDbTransaction transaction, int outputId)
        {
            return CheckIfDeviceCreated(transaction, outputId, outputDev.Caption);
        }
        /// <summary>
        /// Checks if deviceis created.
        /// </summary>
        /// <param name="transaction">The transaction.</param>
        /// <param name="id">The identifier.</param>
        /// <param name="deviceName">Name of the device.</param>
        /// <returns></returns>
        private static bool CheckIfDeviceCreated(IDbTransaction transaction, int id, string deviceName)
        {
            if (id <= 0)
            {
                transaction.Rollback();
                MessageBox.Show(
                                string.Format(Resources.ErrorDeviceFailedToCreate + Environment.NewLine + Resources.LimitReached
                                + Environment.NewLine + Environment.NewLine + Resources.ErrorDeviceFailedTryAgain + Environment.NewLine + Environment.NewLine + Resources.askIfMax256Devices,
                                    deviceName),
                                Resources.GenBlocklockCap,
                                MessageBoxButtons.OK,
                                MessageBoxIcon.Exclamation);
            }
            return id > 0;
        }

        /// <summary>
        /// Creates the filter for other zones.
        /// </summary>
        /// <param name="areaIndex">Index of the area.</param>
        /// <param name="lockMonitorZoneIndex">Index of the lock monitor zone.</param>
        /// <param name="transaction">The transaction.</param>
        /// <param name="blocklockName">Name of the blocklock.</param>
        /// <returns></returns>
        protected int CreateFilterForOtherZones(int areaIndex, int lockMonitorZoneIndex, IDbTransaction transaction, string blocklockName)
        {
            int filterId = 0;
            int filterIndex;
            IDbCommand command = transaction.Connection.CreateCommand();
            command.Transaction = transaction;
            // The out index from this check is not used further; it is replaced by the index that
            // CreateFilter returns.
            if (propertyBuilder.GetFirstFreePosition(filtersDev, panelId, out filterIndex) == ERangeChecking.EndOfItems)
            {
                // NameD is required by CreateFilter for its record; kdesc is passed along but is
                // not written to the filter row.
                filterIndex = CreateFilter(transaction, new Dictionary<string, object>
                               {
                                {@"NameD",CreateName(blocklockName,Resources.TamperAndBD)},
                                {@"Type",2 },
                                {@"area",areaIndex},
                                {@"event",61},
                                {@"emask",1 },
                                {@"group_mask",false},
                                {@"kdesc",Config.CultureResources.GetString(Resources.BlocklockTamperFilterDesc)}
                               });

                command.Parameters.Clear();
                // The filter id comes from a query with no parameters. The first column of the
                // first row is parsed as text, so a non-numeric value makes int.Parse throw, and
                // no row leaves the id at 0.
                command.CommandText = Resources.SQLSelectFilterId;

                using (IDataReader reader = command.ExecuteReader())
                {
                    if (reader.Read())
                    {
                         filterId = int.Parse(reader[0].ToString());
                    }
                }
            }
            return filterId;
        }
        /// <summary>
        /// Creates the set confirm filter.
        /// </summary>
        /// <param name="areaIndex">Index of the area.</param>
        /// <param name="transaction">The transaction.</param>
        /// <param name="blocklockName">Name of the blocklock.</param>
        /// <returns></returns>
        protected int CreateSetConfirmFilter(int areaIndex, IDbTransaction transaction, string blocklockName)
        {
            int filterId = 0;
            IDbCommand command = transaction.Connection.CreateCommand();
            command.Transaction = transaction;
            filterId = CreateFilter(transaction, new Dictionary<string, object>
                           {
                            {@"NameD",CreateName(blocklockName,"Set Confirm")},
                            {@"Type",2 },
                            {@"area",areaIndex},
                            {@"event",62},
                            {@"emask",0 },
                            {@"group_mask",false},
                            {@"kdesc",Config.CultureResources.GetString(Resources.BlocklockSetConfirmFilterDesc)}
                           });

            command.Parameters.Clear();
            command.CommandText = Resources.SQLSelectFilterId;

            using (IDataReader reader = command.ExecuteReader())
            {
                if (reader.Read())
                {
                    filterId = int.Parse(reader[0].ToString());
                }
            }
            return filterId;
        }
        /// <summary>
        /// Creates the filter.
        /// </summary>
        /// <param name="transaction">The transaction.</param>
        /// <param name="parameters">The parameters.</param>
        /// <returns></returns>
        protected int CreateFilter(IDbTransaction transaction, Dictionary<string, object> parameters)
        {
            // Inserts a filter at the first free slot above lastFilterIndex and returns that slot.
            int newFilterIndex;
            // The search starts above lastFilterIndex, so two filters created in one run do not
            // get the same slot.
            if (propertyBuilder.GetFirstFreePositionAbove(filtersDev, panelId, lastFilterIndex, out newFilterIndex) == ERangeChecking.EndOfItems)
            {
                using (IDbCommand command = transaction.Connection.CreateCommand())
                {
                    command.Transaction = transaction;
                    IDictionary<string, object> insertDefaults = new Dictionary<string, object>();

                    // The empty dictionary created above is replaced by the defaults map.
                    insertDefaults = GetFilterDefaults(newFilterIndex, command);

                    foreach (KeyValuePair<string, object> par in parameters)
                    {
                        // kdesc is kept out of the row; it remains only in the caller's
                        // parameters.
                        if (par.Key != @"kdesc")
                        {
                            if (insertDefaults.ContainsKey(par.Key))
                            {
                                // Removing before adding replaces an existing default with the
                                // caller's value.
                                insertDefaults.Remove(par.Key);
                            }
                            insertDefaults.Add(par.Key, par.Value);
                        }
                    }

                    InsertSQLBuilder(command, insertDefaults, filtersDev.TableName);
                    command.ExecuteNonQuery();
                    // Called on the same command after the insert, with this panel, the filters
                    // kind and the new index.
                    DeviceDataAccess.DeleteDevice(panelId, ATSDevices.filters, newFilterIndex, command);
                }
                // Parameters must contain NameD, or First throws InvalidOperationException. The
                // format receives the name, the new index, and the name a second time.
                createdElements.filtersCreated.Add(string.Format(Resources.BlocklockElementalCreatedFilter, parameters.Where(par => par.Key == @"NameD").First().Value, newFilterIndex, parameters[@"NameD"].ToString()));
            }
            // Updated even when the search did not report EndOfItems; in that case nothing is
            // inserted and the out value is still returned.
            lastFilterIndex = newFilterIndex;
            return newFilterIndex;
        }

        /// <summary>
        /// Gets the filter defaults.
        /// </summary>
        /// <param name="newFilterIndex">New index of the filter.</param>
        /// <param name="command">The command.</param>
        /// <returns></returns>
        private IDictionary<string,object> GetFilterDefaults(int newFilterIndex,IDbCommand command)
        {
            // Starts from the filter type's bag defaults, then sets index and panel.
            IDictionary<string, object> insertDefaults;
            insertDefaults = propertyBuilder.PropertyBagCreator(filtersDev.DevType).GetDefaultsForDB();
            insertDefaults[filtersDev.IndexField] = newFilterIndex;
            insertDefaults[filtersDev.PanelField] = panelId;

            // For i from 1 to 4 an address and a mask column are zeroed, and the ool column is
            // zeroed for i from 1 to 3 only, which gives 11 entries in all.
            for (int i = 1; i <= 4; i++)
            {
                insertDefaults[string.Format(Resources.PrmAdrFormat, i)] = 0;
                insertDefaults[string.Format(Resources.PrmMaskFormat, i)] = 0;

                if (i < 4) insertDefaults[string.Format(Resources.ParamOolFormat, i)] = 0;
            }

            // ToDictionary builds a new Dictionary from the entries; keys stay unique because they
            // come from a dictionary.
            insertDefaults = insertDefaults.ToList().ToDictionary(x => x.Key, x => x.Value);
            return insertDefaults;
        }
        /// <summary>
        /// Updates the output for blocklock.
        /// </summary>
        /// <param name="outputIndex">Index of the output.</param>
        /// <param name="filterIndex">Index of the filter.</param>
        /// <param name="transaction">The transaction.</param>
        /// <param name="blocklockName">Name of the blocklock.</param>
        /// <returns></returns>
        protected string UpdateOutputForBlocklock(int outputIndex, int filterIndex, IDbTransaction transaction, string blocklockName)
        {
            using (IDbCommand command = transaction.Connection.CreateCommand())
            {
                command.Transaction = transaction;

                string createdOut;
                if (GetDeviceId(outputIndex, command, outputDev) == 0)
                {
                    IDictionary<string, object> insertDefaults = new Dictionary<string, object>();

                    insertDefaults = GetOutputsDefaults(outputIndex, command);
                    // Set after the defaults so that these values replace any bag values for the
                    // same keys.
                    insertDefaults["group_mask"] = 0;
                    insertDefaults["FilterIndex"] = filterIndex;
                    insertDefaults["NameD"] = CreateName(blocklockName,"CWM");
                    InsertSQLBuilder(command, insertDefaults, outputDev.TableName);
                    createdOut = insertDefaults["NameD"].ToString();
                }
                else
                {
                    Dictionary<string, object> insertDefaults = new Dictionary<string, object>
                                                                {
                                                                 {"group_mask",0},
                                                                 {"FilterIndex",filterIndex}
                                                                };
                    // The update matches rows on the PanelId and outputIndex columns named here.
                    Dictionary<string, int> conditions = new Dictionary<string, int>
                             {
                              {@"PanelId",panelId},
                              {@"outputIndex",outputIndex}
                             };
                    createdOut = string.Empty;
                    PrepareUpdateCommandForItem(command, insertDefaults, conditions, outputDev);
                }

                // Runs the prepared insert or update; the follow-up DeleteDevice call uses the
                // outputs kind and this output index.
                command.ExecuteNonQuery();
                DeviceDataAccess.DeleteDevice(panelId, ATSDevices.outputs, outputIndex, command);

                return createdOut;
            }
        }
        /// <summary>
        /// Same flow as UpdateOutputForBlocklock; the only difference is that the name suffix here
        /// is "Alarm SC".
        /// </summary>
        protected string UpdateSetConfirmOutput(int outputIndex, int filterIndex, IDbTransaction transaction, string blocklockName)
        {
            using (IDbCommand command = transaction.Connection.CreateCommand())
            {
                command.Transaction = transaction;

                string createdOut;
                if (GetDeviceId(outputIndex, command, outputDev) == 0)
                {
                    IDictionary<string, object> insertDefaults = new Dictionary<string, object>();

                    insertDefaults = GetOutputsDefaults(outputIndex, command);
                    insertDefaults["group_mask"] = 0;
                    insertDefaults["FilterIndex"] = filterIndex;
                    insertDefaults["NameD"] = CreateName(blocklockName, "Alarm SC");
                    InsertSQLBuilder(command, insertDefaults, outputDev.TableName);
                    createdOut = insertDefaults["NameD"].ToString();
                }
                else
                {
                    Dictionary<string, object> insertDefaults = new Dictionary<string, object>
                                                                {
                                                                 {"group_mask",0},
                                                                 {"FilterIndex",filterIndex}
                                                                };
                    Dictionary<string, int> conditions = new Dictionary<string, int>
                             {
                              {@"PanelId",panelId},
                              {@"outputIndex",outputIndex}
                             };
                    createdOut = string.Empty;
                    PrepareUpdateCommandForItem(command, insertDefaults, conditions, outputDev);
                }

                command.ExecuteNonQuery();
                DeviceDataAccess.DeleteDevice(panelId, ATSDevices.outputs, outputIndex, command);

                return createdOut;
            }
        }

        /// <summary>
        /// Gets the outputs defaults.
        /// </summary>
        /// <param name="outputIndex">Index of the output.</param>
        /// <param name="command">The command.</param>
        /// <returns></returns>
        protected IDictionary<string,object> GetOutputsDefaults(int outputIndex, IDbCommand command)
        {
            // Starts from the output type's bag defaults with index and panel set.
            IDictionary<string, object> insertDefaults = propertyBuilder.PropertyBagCreator(outputDev.DevType).GetDefaultsForDB();
            insertDefaults[outputDev.IndexField] = outputIndex;
            insertDefaults[outputDev.PanelField] = panelId;

            List<KeyValuePair<string, object>> l = insertDefaults.ToList();
            // FilterIndex is appended through a list. ToDictionary throws ArgumentException if the
            // bag already holds FilterIndex, so the defaults must not contain that key; callers
            // then assign the real filter index by indexer.
            l.Add(new KeyValuePair<string, object>("FilterIndex", 0));

            return l.ToDictionary(x => x.Key, x => x.Value);
        }
    }
}
