/*
 * Reads device rows and access records for one device inside a caller's open transaction. Both
 * methods are lazy iterators, so the query runs only when the caller starts enumerating. The
 * command and reader stay open until enumeration ends or is abandoned, so the transaction must
 * remain usable for that whole time.
 */
using System;
using System.Collections.Generic;
using System.Data;
using ZalvaRel.Configuration;
using ZalvaRel.Extensions;

/// <summary>
/// Defines the <see cref="DeviceDataLoader" />.
/// </summary>
internal sealed class DeviceDataLoader : DeviceMappingEditor {

    /// <summary>
    /// The GetDevices.
    /// </summary>
    /// <returns>The <see cref="IEnumerable{UIDeviceData}"/>.</returns>
    internal static IEnumerable<UIDeviceData> GetDevices(IDbTransaction transaction, int mode, int deviceId) {
        // The command is created from the transaction's connection and enlisted in the
        // transaction itself.
        using (IDbCommand command = transaction.Connection.CreateCommand()) {
            command.Transaction = transaction;

            // Only modes 0 and 1 pick a stored query text, looked up in StringTable by numeric
            // key. Any other mode assigns no text.
            if (mode == 0) {
                command.CommandText = StringTable.GetString2(908976852);
            } else if (mode == 1) {
                command.CommandText = StringTable.GetString2(908976804);
            }

            var parameter = command.AddParameter("@OID", DbType.Int32);
            parameter.Value = deviceId;

            // The reader lives inside the iterator, so stopping the enumeration early disposes it
            // and the command.
            using (IDataReader reader = command.ExecuteReader()) {
                while (reader.Read()) {
                    // Column order is fixed by the query: two integers, then the display string.
                    yield return new UIDeviceData(reader.GetInt32(0), reader.GetInt32(1), reader.GetString(2));
                }
            }
        }
    }

    /// <summary>
    /// The GetAccessRecords.
    /// </summary>
    /// <returns>The <see cref="IEnumerable{AccessRecord}"/>.</returns>
    internal static IEnumerable<AccessRecord> GetAccessRecords(IDbTransaction transaction, int deviceId) {
        using (IDbCommand command = transaction.Connection.CreateCommand()) {
            command.Transaction = transaction;
            // The query text comes from StringTable. The result columns are two integers, a string
            // and two timestamps, read in that order below.
            command.CommandText = StringTable.GetString2(908970840);

            var parameter = command.AddParameter("@OID", DbType.Int32);
            parameter.Value = deviceId;

            using (IDataReader reader = command.ExecuteReader()) {
                while (reader.Read()) {
                    yield return new AccessRecord(reader.GetInt32(0), reader.GetInt32(1), reader.GetString(2), reader.GetDateTime(3), reader.GetDateTime(4));
                }
            }
        }
    }
}
