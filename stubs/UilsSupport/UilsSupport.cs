// Stand-in for the report support namespace UdPluginApi.Framework.UilsSupport, which is not part of
// the sources: the XML tag names of the activity reports, and the report data source, which reads
// the activity log (actlog, as 069's ActivityLog stores it) of the application database the
// program's configuration names (its "Downloader" connection string, as cfgc writes it).
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using System.Data.Common;
using ZalvaRel.Extensions;

namespace UdPluginApi.Framework.UilsSupport
{
    internal static class XmlTags
    {
        internal const string TagReport = "Report";
        internal const string TagDefinitions = "Definitions";
        internal const string TagTitle = "Title";
        internal const string TagSignuture = "Signature";
        internal const string TagReportSignuture = "ActivityReport";
        internal const string TagBody = "Body";
        internal const string TagData = "Data";
        internal const string TagName = "Name";
        internal const string TagHeader = "Header";
        internal const string TagHeaderRow = "HeaderRow";
        internal const string TagRow = "Row";
        internal const string TagId = "Id";
        internal const string TagIdTitle = "IdTitle";
        internal const string TagDate = "Date";
        internal const string TagDateTitle = "DateTitle";
        internal const string TagOperator = "Operator";
        internal const string TagOperatorText = "OperatorTitle";
        internal const string TagPcId = "PcId";
        internal const string TagPcIdText = "PcIdTitle";
        internal const string TagDeviceId = "DeviceId";
        internal const string TagDeviceIdText = "DeviceIdTitle";
        internal const string TagDeviceName = "DeviceName";
        internal const string TagDeviceNameText = "DeviceNameTitle";
        internal const string TagEntityId = "EntityId";
        internal const string TagEntityIdText = "EntityIdTitle";
        internal const string TagIndex = "EntityIndex";
        internal const string TagEntityIndexText = "EntityIndexTitle";
        internal const string TagActivityType = "ActivityType";
        internal const string TagActivityTypeText = "ActivityTypeTitle";
        internal const string TagPlaceName = "SiteName";
        internal const string TagSiteNameText = "SiteNameTitle";
        internal const string TagOwnerName = "CustomerName";
        internal const string TagCustomerNameText = "CustomerNameTitle";
    }

    internal interface IUilsDatabaseReader : IDataRecord, IDisposable
    {
        bool Read();
    }

    internal static class DatabaseGenerator
    {
        /// <summary>
        /// The activity log's rows between the two dates (in either order), oldest first; null when the
        /// program's configuration names no application database.
        /// </summary>
        internal static IUilsDatabaseReader GetOperatorsActivityBackup(DateTime fromDate, DateTime toDate, int days)
        {
            ConnectionStringSettings database = ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None).ConnectionStrings.ConnectionStrings["Downloader"];
            if (database == null)
            {
                return null;
            }

            using (IDbConnection connection = DbProviderFactories.GetFactory(database.ProviderName).CreateConnection())
            using (IDbCommand command = connection.CreateCommand())
            {
                connection.ConnectionString = database.ConnectionString;
                connection.Open();
                command.CommandText = "SELECT EVENT_DATE, SOURCE_NAME, ORIGINATOR_USER_NAME, DATA_1, DATA_2 FROM actlog WHERE EVENT_DATE >= @From AND EVENT_DATE <= @To ORDER BY EVENT_DATE";
                command.AddParameter("@From", DbType.DateTime).Value = fromDate < toDate ? fromDate : toDate;
                command.AddParameter("@To", DbType.DateTime).Value = fromDate < toDate ? toDate : fromDate;
                var rows = new DataTable();
                using (IDataReader reader = command.ExecuteReader())
                {
                    rows.Load(reader);
                }
                return new Rows(rows.CreateDataReader());
            }
        }

        internal static IUilsDatabaseReader GetFilteredActivityHistory(DateTime date, string operatorName, DateTime fromDate, DateTime toDate,
            string filter, string pcId, string deviceName, List<string> operators, List<string> sites)
        {
            return null;
        }

        /// <summary>
        /// The rows read, after the connection has closed.
        /// </summary>
        private sealed class Rows : IUilsDatabaseReader
        {
            private readonly IDataReader rows;

            internal Rows(IDataReader rows) => this.rows = rows;

            public bool Read() => rows.Read();
            public void Dispose() => rows.Dispose();
            public int FieldCount => rows.FieldCount;
            public object this[int i] => rows[i];
            public object this[string name] => rows[name];
            public string GetName(int i) => rows.GetName(i);
            public string GetDataTypeName(int i) => rows.GetDataTypeName(i);
            public Type GetFieldType(int i) => rows.GetFieldType(i);
            public object GetValue(int i) => rows.GetValue(i);
            public int GetValues(object[] values) => rows.GetValues(values);
            public int GetOrdinal(string name) => rows.GetOrdinal(name);
            public bool GetBoolean(int i) => rows.GetBoolean(i);
            public byte GetByte(int i) => rows.GetByte(i);
            public long GetBytes(int i, long fieldOffset, byte[] buffer, int bufferOffset, int length) => rows.GetBytes(i, fieldOffset, buffer, bufferOffset, length);
            public char GetChar(int i) => rows.GetChar(i);
            public long GetChars(int i, long fieldOffset, char[] buffer, int bufferOffset, int length) => rows.GetChars(i, fieldOffset, buffer, bufferOffset, length);
            public Guid GetGuid(int i) => rows.GetGuid(i);
            public short GetInt16(int i) => rows.GetInt16(i);
            public int GetInt32(int i) => rows.GetInt32(i);
            public long GetInt64(int i) => rows.GetInt64(i);
            public float GetFloat(int i) => rows.GetFloat(i);
            public double GetDouble(int i) => rows.GetDouble(i);
            public string GetString(int i) => rows.GetString(i);
            public decimal GetDecimal(int i) => rows.GetDecimal(i);
            public DateTime GetDateTime(int i) => rows.GetDateTime(i);
            public IDataReader GetData(int i) => rows.GetData(i);
            public bool IsDBNull(int i) => rows.IsDBNull(i);
        }
    }
}
