// Joined from DeviceDataLoader.TransactionQueries.cs (its GetDevices/GetAccessRecords): the two readers DeviceDataLoader.cs's
// GetDevices and GetAccessRecords hand out, on the editor's command's connection.
using System.Collections;
using System.Collections.Generic;
using System.Data;
using ZalvaRel.Configuration;
using ZalvaRel.Extensions;

internal sealed partial class DeviceDataLoader
{
    private sealed class DeviceDataEnumerator : IEnumerable<UIDeviceData>
    {
        public DeviceDataEnumerator(int state)
        {
        }

        public IDbCommand Command { get; set; }

        public int ControllerId { get; set; }

        public int DeviceId { get; set; }

        public IEnumerator<UIDeviceData> GetEnumerator()
        {
            using (IDbCommand command = Command.Connection.CreateCommand())
            {
                // Any mode other than 0 or 1 leaves CommandText unset, so ExecuteReader fails.
                if (ControllerId == 0)
                {
                    command.CommandText = StringTable.GetString2(908976852);
                }
                else if (ControllerId == 1)
                {
                    command.CommandText = StringTable.GetString2(908976804);
                }

                command.AddParameter("@OID", DbType.Int32).Value = DeviceId;
                using (IDataReader reader = command.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        yield return new UIDeviceData(reader.GetInt32(0), reader.GetInt32(1), reader.GetString(2));
                    }
                }
            }
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }

    private sealed class AccessRecordEnumerator : IEnumerable<AccessRecord>
    {
        public AccessRecordEnumerator(int state)
        {
        }

        public IDbCommand Command { get; set; }

        public int DeviceId { get; set; }

        public IEnumerator<AccessRecord> GetEnumerator()
        {
            using (IDbCommand command = Command.Connection.CreateCommand())
            {
                command.CommandText = StringTable.GetString2(908970840);
                command.AddParameter("@OID", DbType.Int32).Value = DeviceId;
                using (IDataReader reader = command.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        yield return new AccessRecord(reader.GetInt32(0), reader.GetInt32(1), reader.GetString(2), reader.GetDateTime(3), reader.GetDateTime(4));
                    }
                }
            }
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
