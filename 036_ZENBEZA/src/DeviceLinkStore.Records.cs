// Joined from DeviceLinkStore.TransactionQueries.cs (its GetDevices/GetLinkedRecords): the devices and records DeviceMappingEditor's
// EditValue asks DeviceLinkStore for, on the editor's command's connection.
using System;
using System.Collections.Generic;
using System.Data;
using ZalvaRel.Configuration;
using ZalvaRel.Extensions;

internal sealed partial class DeviceLinkStore
{
    protected override IEnumerable<UIDeviceData> GetDevices(IDbCommand command, int mode, int deviceId)
    {
        using (var query = command.Connection.CreateCommand())
        {
            // Only modes 0 and 1 set the query; any other mode leaves the command without text.
            if (mode == 0)
            {
                query.CommandText = StringTable.GetString2(908970547);
            }
            else if (mode == 1)
            {
                query.CommandText = StringTable.GetString2(908970886);
            }

            query.AddParameter("@OID", DbType.Int32).Value = deviceId;
            using (var reader = query.ExecuteReader())
            {
                while (reader.Read())
                {
                    yield return new UIDeviceData(reader.GetInt32(0), reader.GetInt32(1), reader.GetString(2));
                }
            }
        }
    }

    protected override IEnumerable<AccessRecord> GetAccessRecords(IDbCommand command, int deviceId)
    {
        using (var query = command.Connection.CreateCommand())
        {
            query.CommandText = StringTable.GetString2(908970840);
            query.AddParameter("@OID", DbType.Int32).Value = deviceId;

            // Records are buffered first so the reader is closed before the same command runs the count query.
            var records = new List<AccessRecord>();
            using (var reader = query.ExecuteReader())
            {
                while (reader.Read())
                {
                    records.Add(new AccessRecord(reader.GetInt32(0), reader.GetInt32(1), reader.GetString(2), reader.GetDateTime(3), reader.GetDateTime(4)));
                }
            }

            query.Parameters.Clear();
            query.CommandText = StringTable.GetString2(908981455);
            query.AddParameter("@OID", DbType.Int32).Value = deviceId;
            var type = query.AddParameter("@Type", DbType.Int32);
            foreach (var record in records)
            {
                type.Value = record.GetTypeId();
                // A record is kept only when the count for its type id is positive.
                if (Convert.ToInt32(query.ExecuteScalar()) > 0)
                {
                    yield return record;
                }
            }
        }
    }
}
