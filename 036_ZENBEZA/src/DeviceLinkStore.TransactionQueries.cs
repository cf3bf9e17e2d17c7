/*
 * Reads device rows for a device, and access records filtered by a second per-record count query,
 * using the connection behind a caller's transaction. Both methods are lazy iterators.
 * GetLinkedRecords buffers the first result set before reusing the same command object for the
 * filter queries.
 */
using System;
using System.Collections.Generic;
using System.Data;
using ZalvaRel.Configuration;
using ZalvaRel.Extensions;

internal sealed class DeviceLinkStore : DeviceMappingEditor
{
	internal static IEnumerable<UIDeviceData> GetDevices(IDbTransaction transaction, int mode, int deviceId)
	{
		using( var command = transaction.Connection.CreateCommand() ) {

            // Only modes 0 and 1 pick a query text. Any other mode assigns none.
            if (mode == 0) {
                command.CommandText = StringTable.GetString2(908970547);
            } else if (mode == 1) {
                command.CommandText = StringTable.GetString2(908970886);
            }

			var parameter = command.AddParameter( "@OID", DbType.Int32 );
			parameter.Value = deviceId;

            using (var reader = command.ExecuteReader())
            {
                while (reader.Read())
                {
			        yield return new UIDeviceData(reader.GetInt32(0), reader.GetInt32(1), reader.GetString(2));
		        }
            }
		}
	}

	internal static IEnumerable<AccessRecord> GetLinkedRecords(IDbTransaction transaction, int deviceId)
	{
		using( var command = transaction.Connection.CreateCommand() ) {
            command.CommandText = StringTable.GetString2(908970840);
            command.AddParameter( "@OID", DbType.Int32 ).Value = deviceId;

            // The rows are collected into a list first so that the reader is closed before the
            // same command is reused for the count query.
            var records = new List<AccessRecord>();
            using (var reader = command.ExecuteReader())
            {
                while (reader.Read())
                {
                    records.Add(new AccessRecord(reader.GetInt32(0), reader.GetInt32(1), reader.GetString(2), reader.GetDateTime(3), reader.GetDateTime(4)));
                }
            }

            // The old parameters are cleared and @OID is added again, because the second query
            // text replaces the first.
            command.Parameters.Clear();
            command.CommandText = StringTable.GetString2(908981455);
            command.AddParameter( "@OID", DbType.Int32 ).Value = deviceId;
            // @Type is added once, and only its value changes for each record in the loop.
            var type = command.AddParameter( "@Type", DbType.Int32 );

            foreach (var record in records)
            {
                type.Value = record.GetTypeId();
                // A record is passed on only when the count query returns more than zero for its
                // type id. For example, a count of 0 drops it and a count of 2 keeps it.
                if (Convert.ToInt32(command.ExecuteScalar()) > 0)
                {
                    yield return record;
                }
            }
		}
	}
}
